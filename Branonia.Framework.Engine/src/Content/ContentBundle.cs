/*
 * Loads sound effects, sound tracks and textures through one resource bundle made from a path,
 * wraps each raw resource in an engine object and caches that wrapper under its path string.
 * Loading the same path again returns the cached instance, so callers share one object per path.
 * PauseSounds and ResumeSounds work as a pair: the first records which effect instances were still
 * playing, and the second resumes those instances and empties the record. ReleaseResources stops
 * sounds, frees effects and releasable textures, and empties the effect cache, so later loads of
 * those paths build fresh objects.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Branonia.Framework.Engine.Graphics;
using Branonia.Framework.Engine.Sound;
using Branonia.Framework.Rendering;
using Branonia.Framework.Resources;
using Branonia.Framework.Utilities;

namespace Branonia.Framework.Engine.Content
{
    public class ContentBundle
    {
        private readonly GraphicsManager _graphicsManager;
        private readonly IResourceBundle _resourceBundle;
        public string Path { get; private set; }
        private List<SoundEffectInstance> _paused = new List<SoundEffectInstance>();
        private List<SoundTrack> _pausedSoundTracks = new List<SoundTrack>();

        private readonly Dictionary<string, Texture> _texturesCache = new Dictionary<string, Texture>();
        private readonly Dictionary<string, SoundEffect> _soundEffectsCache = new Dictionary<string, SoundEffect>();
        private readonly Dictionary<string, SoundTrack> _soundTracksCache = new Dictionary<string, SoundTrack>();

        public ContentBundle()
        {

        }

        public ContentBundle(GraphicsManager graphicsManager, string path)
        {
            this._graphicsManager = graphicsManager;
            this.Path = path;
            // The bundle is created once here; every later load and OpenStream call goes through
            // it.
            _resourceBundle = ResourcesFacade.Instance.Factory.CreateBundle(Path);
        }

        public SoundEffect LoadSoundEffect(string path)
        {
            // A null or empty path returns null without touching the cache or the bundle.
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            if (_soundEffectsCache.ContainsKey(path))
            {
                return _soundEffectsCache[path];
            }
            // A failed load returns null and caches nothing, so the next call with the same path
            // asks the bundle again.
            var pureSoundEffect = _resourceBundle.LoadSoundEffect(path);
            if (pureSoundEffect == null)
            {
                return null;
            }
            var soundEffect = new SoundEffect(pureSoundEffect);
            _soundEffectsCache.Add(path, soundEffect);
            return soundEffect;
        }

        public SoundTrack LoadSoundTrack(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            if (_soundTracksCache.ContainsKey(path))
            {
                return _soundTracksCache[path];
            }
            var pureSoundTrack = _resourceBundle.LoadSoundTrack(path);
            if (pureSoundTrack == null)
            {
                return null;
            }
            var soundTrack = new SoundTrack(pureSoundTrack);
            _soundTracksCache.Add(path, soundTrack);
            return soundTrack;
        }

        /// <summary>
        /// Stream textures are never cached: each call makes a new Texture, so ReleaseResources and
        /// ReloadResources do not reach it.
        /// </summary>
        public Texture LoadTexture(Stream pngStream, bool unreleasable)
        {
            var pureTexture = _resourceBundle.LoadTexture(_graphicsManager.Driver, pngStream);
            if (pureTexture == null)
            {
                return null;
            }
            var texture = new Texture(_graphicsManager, pureTexture)
                              {
                                  Releasable = !unreleasable
                              };
            return texture;
        }

        public Texture LoadTexture(string path, bool unreleasable)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            if (_texturesCache.ContainsKey(path))
            {
                // A cached texture can only change from releasable to unreleasable here. Loading
                // path p with unreleasable true and then with false keeps Releasable false.
                if (_texturesCache[path].Releasable)
                {
                    _texturesCache[path].Releasable = !unreleasable;
                }
                return _texturesCache[path];
            }
            var pureTexture = _resourceBundle.LoadTexture(_graphicsManager.Driver, path);
            if (pureTexture == null)
            {
                return null;
            }
            var texture = new Texture(_graphicsManager, pureTexture);
            _texturesCache.Add(path, texture);
            texture.Releasable = !unreleasable;
            // The statistic mirrors the cache size, so textures loaded from streams are not
            // counted.
            Statistics.Instance.Graphics.TexturesCount = _texturesCache.Count;
            return texture;
        }

        public Stream OpenStream(string path)
        {
            return _resourceBundle.LoadBytes(path);
        }

        public void PauseSounds()
        {
            // Each call starts a fresh record and discards any earlier pause lists.
            _paused.Clear();
            _pausedSoundTracks.Clear();
            foreach (var soundTrackPair in _soundTracksCache)
            {
                soundTrackPair.Value.Pause();
                _pausedSoundTracks.Add(soundTrackPair.Value);
            }
            foreach (var soundEffect in _soundEffectsCache)
            {
                // Stop is called on the effect before its instances are checked; only instances
                // that are still not stopped afterwards are recorded, and a separate pass then
                // pauses them.
                soundEffect.Value.Stop();
                foreach (var soundEffectInstance in soundEffect.Value.Instances)
                {
                    if (!soundEffectInstance.IsStopped)
                    {
                        _paused.Add(soundEffectInstance);
                    }
                }
            }
            foreach (var soundEffectInstance in _paused)
            {
                soundEffectInstance.Pause();
            }
        }

        public void ResumeSounds()
        {
            // Only the instances that PauseSounds recorded are resumed. Every cached sound track
            // gets Resume, whether or not it was paused, and both lists are then emptied.
            foreach (var soundEffectInstance in _paused)
            {
                soundEffectInstance.Resume();
            }
            foreach (var soundTrackPair in _soundTracksCache)
            {
                soundTrackPair.Value.Resume();
            }
            _pausedSoundTracks.Clear();
            _paused.Clear();
        }

        public void ReloadResources()
        {
            // ToArray snapshots the cache so entries can be removed inside the loop. Afterwards
            // the cache is empty, and the next LoadTexture for each path reloads it from the
            // bundle.
            foreach (var texture in _texturesCache.ToArray())
            {
                texture.Value.RenderTexture.ReleaseRenderResources();
                _texturesCache.Remove(texture.Key);
            }
        }

        public void ReleaseResources(object[] except, bool all = false)
        {
            // Effects and instances that appear in except are stopped but not released. The
            // comparison is reference equality on object.
            foreach (var soundEffect in _soundEffectsCache)
            {
                soundEffect.Value.Stop();
                foreach (var soundEffectInstance in soundEffect.Value.Instances)
                {
                    soundEffectInstance.Stop();
                    if (except.FirstOrDefault(e => e == soundEffectInstance) == null)
                    {
                        soundEffectInstance.ReleaseResources();
                    }
                }
                if (except.FirstOrDefault(e => e == soundEffect.Value) == null)
                {
                    soundEffect.Value.ReleaseResources();
                }
            }
            // Unreleasable textures stay unless all is set; sound tracks stay cached.
            foreach (var texture in _texturesCache.ToArray())
            {
                if (!all && !texture.Value.Releasable)
                    continue;
                texture.Value.RenderTexture.ReleaseRenderResources();
                _texturesCache.Remove(texture.Key);
            }
            // The whole effect cache is cleared, including effects kept through except, so
            // LoadSoundEffect no longer returns them for their path; GC.Collect then forces a full
            // collection.
            _soundEffectsCache.Clear();
            System.GC.Collect();
        }

        public void ReleaseResources()
        {
            // With an empty array, every effect and instance can be released, and all stays false,
            // so unreleasable textures remain.
            ReleaseResources(new object[] {});
        }
    }
}
