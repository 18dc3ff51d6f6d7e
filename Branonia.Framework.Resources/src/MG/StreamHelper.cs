/*
 * Copies a stream into a byte array in 1 MiB chunks until Read returns 0. An empty stream gives an
 * empty array, and the input stream is not disposed.
 */
using System.IO;

namespace Branonia.Framework.Resources.MG
{
  internal static class StreamHelper
  {
    public static byte[] ReadStreamBytes(Stream input)
    {
      byte[] buffer = new byte[1048576];
     
      using(MemoryStream ms = new MemoryStream())
      {
        int read;
        while((read = input.Read(buffer, 0, buffer.Length)) > 0)
        {
          ms.Write(buffer, 0, read);
        }
        return ms.ToArray();     
      }      
    }
  }
}
