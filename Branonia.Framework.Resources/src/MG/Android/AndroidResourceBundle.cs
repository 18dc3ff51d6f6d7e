/*
 * Loads sounds, raw bytes and textures on Android through the IResourceProvider held in the static
 * Provider field, unless a subclass overrides BundleProvider. Textures loaded by path are decoded
 * from PNG into ARGB pixels, premultiplied by alpha, channel-reordered, and copied into a
 * zero-filled buffer whose sides are rounded up to powers of two, then uploaded as a Texture2D. If
 * anything on that path throws, the same pipeline is retried against the app's packaged assets via
 * Context, and null comes back if that fails too. Provider, Context and a graphics device service
 * in ServiceContainer.Default must all be set before loading.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Branonia.Framework.Rendering;
using Branonia.Framework.Rendering.MG;
using Branonia.Framework.SoundAdapter;
using Branonia.Framework.SoundAdapter.Android;
using Android.Graphics;
using Android.Content;

namespace Branonia.Framework.Resources.MG.Android
{
  public class AndroidResourceBundle : IResourceBundle
  {
      /// <summary>
      /// Shared by every instance and read through BundleProvider by every load, so it must be
      /// assigned before the first load.
      /// </summary>
      public static IResourceProvider Provider;
      /// <summary>
      /// Used only by TryLoadTextureFromAssets, to open packaged assets when the provider path
      /// fails.
      /// </summary>
      public static Context Context;

      public AndroidResourceBundle()
    {
    }

      /// <summary>
      /// The provider this bundle reads from: the shared Provider, unless a subclass has its own.
      /// </summary>
      protected virtual IResourceProvider BundleProvider
      {
        get { return Provider; }
      }
      public ISoundTrack LoadSoundTrack(string path)
      {
        // Sounds are cached by name without extension, then handed to the player as a file path:
        // the mount path joined with path plus ".mp3". No exception is caught here.
        BundleProvider.CacheResource("mp3", path);
        return new AndroidSoundTrack(System.IO.Path.Combine(BundleProvider.GetMountPath(),path + ".mp3"));
      }
      public ISoundEffect LoadSoundEffect(string path)
      {
        BundleProvider.CacheResource("mp3", path);
        return new AndroidSoundEffect(System.IO.Path.Combine(BundleProvider.GetMountPath(),path + ".mp3"));
      }
      /// <summary>
      /// Smallest power of two not below value: 100 gives 128, 64 stays 64, and 0 or any negative
      /// value gives 1.
      /// </summary>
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
          // The extension appears twice: "png" as the resource kind and ".png" appended to the
          // name. An exception from opening, decoding or uploading lands in the catch below.
          using(var baseStream = BundleProvider.OpenResource("png", path+".png"))
          {
            Stream stream = baseStream;
          using (Bitmap bitmap = global::Android.Graphics.BitmapFactory.DecodeStream(stream, null, new BitmapFactory.Options() { InScaled = false }))
          {
            //load the bitmap
            int width = bitmap.Width;
            int height = bitmap.Height;
            int[] pixels = new int[width * height];

            //handle an odd bitmap format that has shown up
            if (width != bitmap.Width || height != bitmap.Height)
            {
              using (Bitmap argbBitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888))
              {
                Canvas canvas = new Canvas(argbBitmap);
                canvas.DrawARGB(0, 0, 0, 0);
                canvas.DrawBitmap(bitmap, 0.0f, 0.0f, null);
                argbBitmap.GetPixels(pixels, 0, width, 0, 0, width, height);
                argbBitmap.Recycle();
              }
            }
            else
            {
              bitmap.GetPixels(pixels, 0, width, 0, 0, width, height);
            }
            bitmap.Recycle();

            //requantize array to accommodate the new dimensions.
            int fixedWidth = MakePowerOfTwo(bitmap.Width);
            int fixedHeight = MakePowerOfTwo(bitmap.Height);
            uint[] fixedPixels = new uint[fixedWidth * fixedHeight];

            int oldWidth = width; //simplify my brain, makes more sense to "Come from" the new texture
            int oldHeight = height;

            //adapted from http://forums.create.msdn.com/forums/p/64503/399995.aspx
            var sourceIndex = 0;
            var destIndex = 0;
            // Row y starts at y*oldWidth in the source but at y*fixedWidth in the padded buffer,
            // so each row is copied left-aligned and the padding sits to the right and below.
            for (int y = 0; y < oldHeight; y++)
            {
              sourceIndex = y * oldWidth;
              destIndex = y * fixedWidth;
              for (int x = 0; x < oldWidth; x++)
              {
                uint pixel = (uint)pixels[sourceIndex];
                uint alpha = ((pixel >> 24) & 0xFF);

                //premultiply alpha
                uint blue = ((pixel & 0x000000FF) * alpha) / 255;
                uint green = (((pixel & 0x0000FF00) >> 8) * alpha) / 255;
                uint red = (((pixel & 0x00FF0000) >> 16) * alpha) / 255;

                //set pixel
                pixel &= 0xFF000000;
                pixel |= (blue << 16);
                pixel |= (green << 8);
                pixel |= red;

                fixedPixels[destIndex] = pixel;
                ++sourceIndex;
                ++destIndex;
              }
            }
 
            //create a texture
            Texture2D texture = null;
            // The device comes from ServiceContainer.Default, so an IGraphicsDeviceService must be
            // registered there.
            texture = new Texture2D(ServiceContainer.Default.GetService<IGraphicsDeviceService>().GraphicsDevice, fixedWidth, fixedHeight);
            
            //load pixels
            texture.SetData<uint>(fixedPixels);
            // The ratios give the share of the padded texture the image fills: 100/128 = 0.78125
            // and 60/64 = 0.9375 in the example above.
            return new MonoGameTexture(texture, (float)oldWidth / fixedWidth, (float)oldHeight / fixedHeight);
          }
        }
        }
        catch (Exception e)
        {
          // Any failure on the provider path retries the same name from the packaged assets, which
          // returns null instead of throwing.
          return TryLoadTextureFromAssets(driver, path);
        }
      }

      /// <summary>
      /// Same decode, premultiply and padding pipeline as LoadTexture, but it opens path plus
      /// ".png" from Context.Assets and returns null on any exception.
      /// </summary>
      public ITexture TryLoadTextureFromAssets(IRenderDriver driver, string path)
      {
        try
        {
          using(var baseStream = Context.Assets.Open(path+".png"))
          {
            Stream stream = baseStream;
            using (Bitmap bitmap = global::Android.Graphics.BitmapFactory.DecodeStream(stream, null, new BitmapFactory.Options() { InScaled = false }))
            {
              //load the bitmap
              int width = bitmap.Width;
              int height = bitmap.Height;
              int[] pixels = new int[width * height];
  
              //handle an odd bitmap format that has shown up
              if (width != bitmap.Width || height != bitmap.Height)
              {
                using (Bitmap argbBitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888))
                {
                  Canvas canvas = new Canvas(argbBitmap);
                  canvas.DrawARGB(0, 0, 0, 0);
                  canvas.DrawBitmap(bitmap, 0.0f, 0.0f, null);
                  argbBitmap.GetPixels(pixels, 0, width, 0, 0, width, height);
                  argbBitmap.Recycle();
                }
              }
              else
              {
                bitmap.GetPixels(pixels, 0, width, 0, 0, width, height);
              }
              bitmap.Recycle();
  
              //requantize array to accommodate the new dimensions.
              int fixedWidth = MakePowerOfTwo(bitmap.Width);
              int fixedHeight = MakePowerOfTwo(bitmap.Height);
              uint[] fixedPixels = new uint[fixedWidth * fixedHeight];
  
              int oldWidth = width; //simplify my brain, makes more sense to "Come from" the new texture
              int oldHeight = height;
  
              //adapted from http://forums.create.msdn.com/forums/p/64503/399995.aspx
              var sourceIndex = 0;
              var destIndex = 0;
              for (int y = 0; y < oldHeight; y++)
              {
                sourceIndex = y * oldWidth;
                destIndex = y * fixedWidth;
                for (int x = 0; x < oldWidth; x++)
                {
                  uint pixel = (uint)pixels[sourceIndex];
                  uint alpha = ((pixel >> 24) & 0xFF);
  
                  //premultiply alpha
                  uint blue = ((pixel & 0x000000FF) * alpha) / 255;
                  uint green = (((pixel & 0x0000FF00) >> 8) * alpha) / 255;
                  uint red = (((pixel & 0x00FF0000) >> 16) * alpha) / 255;
  
                  //set pixel
                  pixel &= 0xFF000000;
                  pixel |= (blue << 16);
                  pixel |= (green << 8);
                  pixel |= red;
  
                  fixedPixels[destIndex] = pixel;
                  ++sourceIndex;
                  ++destIndex;
                }
              }
   
              //create a texture
              Texture2D texture = null;
              texture = new Texture2D(ServiceContainer.Default.GetService<IGraphicsDeviceService>().GraphicsDevice, fixedWidth, fixedHeight);
              
              //load pixels
              texture.SetData<uint>(fixedPixels);
              return new MonoGameTexture(texture, (float)oldWidth / fixedWidth, (float)oldHeight / fixedHeight);
            }
          }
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
          // Decoded as-is by Texture2D.FromStream, with no premultiplication and no power-of-two
          // padding, so no scale ratios are passed; returns null on failure.
          Texture2D texture = Texture2D.FromStream(ServiceContainer.Default.GetService<IGraphicsDeviceService>().GraphicsDevice, stream);
          return new MonoGameTexture(texture);
        }
        catch (Exception e)
        {
          return null;
        }
      }
      public Stream LoadBytes(string path)
      {       
        // Raw data is opened under the "raw" kind with the name unchanged, and exceptions from the
        // provider reach the caller.
        return BundleProvider.OpenResource("raw", path);
      }

      /// <summary>
      /// Nothing is released here, because this bundle keeps no references to the textures and
      /// sounds it creates.
      /// </summary>
      public void Unload()
      {
      }
  }
}
