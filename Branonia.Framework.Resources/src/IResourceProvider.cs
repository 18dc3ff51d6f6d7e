/*
 * Contract for a mounted source that opens and caches resources by kind and path and reports its
 * mount path.
 */
using System;
using System.IO;

namespace Branonia.Framework.Resources
{
  public interface IResourceProvider
  {
    string GetMountPath();
    Stream OpenResource(string resourceExt, string path);
    void CacheResource(string resourceExt, string path);
    bool ExistsObb();
    bool MountIfNeed(Action<bool> callback);
  }
}
