/*
 * Loads resources through a MonoGame ContentManager rooted at the bundle path, so songs and
 * textures loaded by name must be content-pipeline assets under that directory. Each loader
 * catches every exception and returns null instead of throwing. Unload releases what this
 * instance's content manager has loaded.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


using Branonia.Framework.Rendering;
using Branonia.Framework.Rendering.MG;
using Branonia.Framework.SoundAdapter;
using Branonia.Framework.SoundAdapter.MG;
using Branonia.Framework.SoundAdapter.Android;

namespace Branonia.Framework.Resources.MG
{
  public class MonoGameResourceBundle : IResourceBundle
  {
    public static ContentManager ContentManager;
    private ContentManager _contentManager;
    private string _path;

    public MonoGameResourceBundle (string path)
      : base()
    {
      _path = path;
      // ServiceContainer.Default serves as the service provider, so it must hold the graphics
      // device service before textures are loaded.
      _contentManager = new ContentManager(ServiceContainer.Default,path);
    }
    public ISoundTrack LoadSoundTrack(string path)
    {
      try
      {
        Song song = _contentManager.Load<Song>(path);
        return new MonoGameSoundTrack(song);
      }
      catch (Exception e)
      {
        return null;
      }
    }
    public ISoundEffect LoadSoundEffect(string path)
    {
      try
      {
        // Unlike the other loaders, this one passes path to the sound effect unchanged, without
        // resolving it against the bundle directory.
        return new AndroidSoundEffect(path);
      }
      catch (Exception e)
      {
        return null;
      }
    }
    public int MakePowerOfTwo(int value)
    {
      int result = 1;
      while(result < value) result <<= 1;
      return result;
    }
    public ITexture LoadTexture(IRenderDriver driver, string path)
    {
      try
      {
        Texture2D texture = _contentManager.Load<Texture2D>(path);
        return new MonoGameTexture(texture);
      }
      catch (Exception e)
      {
        return null;
      }
    }
    public ITexture LoadTexture(IRenderDriver driver, Stream stream)
    {
      try
      {
        // The device is looked up through the content manager's service provider, which is the
        // ServiceContainer.Default passed in the constructor.
        Texture2D texture = Texture2D.FromStream(((IGraphicsDeviceService)_contentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice, stream);
        return new MonoGameTexture(texture);
      }
      catch (Exception e)
      {
        return null;
      }
    }
    public Stream LoadBytes(string path)
    {
      try
      {
        return TitleContainer.OpenStream(Path.Combine(_path,path));
      }
      catch (Exception e)
      {
        return null;
      }
    }

    public void Unload()
    {
      _contentManager.Unload();
    }
  }
}
