/*
 * Contract for a set of loaded resources: sounds, textures from a path or a stream, raw byte
 * streams, and Unload to release them.
 */
using System.IO;
using Branonia.Framework.SoundAdapter;
using Branonia.Framework.Rendering;

namespace Branonia.Framework.Resources
{
  public interface IResourceBundle
  {
    ISoundTrack LoadSoundTrack(string path);
    ISoundEffect LoadSoundEffect(string path);
    ITexture LoadTexture (IRenderDriver driver, string path);
    ITexture LoadTexture(IRenderDriver driver, Stream stream);
    Stream LoadBytes (string path);

    void Unload();
  }

}
