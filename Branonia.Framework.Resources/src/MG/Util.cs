/*
 * Decodes an image file or stream into a Texture2D on the given device, using
 * Texture2D.FromStream.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Branonia.Framework.Rendering.MG;

namespace Branonia.Framework.Resources.MG
{
  public static class Util
  {
    public static Texture2D LoadTexture(GraphicsDevice device, string path)
    {
      // Only decoding errors are wrapped with the file path. A missing or unreadable file throws
      // from the FileStream constructor, which sits outside the try, so that exception is not
      // wrapped.
      using (Stream input = new FileStream(path, FileMode.Open, FileAccess.Read))
      {
        try
        {
          return Util.LoadTexture(device, input);
        }
        catch (System.Exception ex)
        {
          throw new System.Exception("Error reading texture file: " + path, ex);
        }
      }
    }
    
    public static Texture2D LoadTexture(GraphicsDevice device, Stream input)
    {
      return Texture2D.FromStream(device, input);
    }
    }

}
