using System;
using System.IO;
using System.IO.Compression;

namespace Branonia.Framework.Resources.MG.Android
{
  /// <summary>
  /// The same resources as AndroidResourceBundle, decoded the same way, read from a zip archive:
  /// the bundle is its own provider. Sounds are extracted to the cache dir of Context.
  /// </summary>
  public partial class AndroidResourceZipBundle : AndroidResourceBundle, IResourceProvider
  {
    private readonly string _archivePath;

    public AndroidResourceZipBundle(string archivePath)
    {
      _archivePath = archivePath;
    }

    protected override IResourceProvider BundleProvider
    {
      get { return this; }
    }

    public string GetMountPath()
    {
      return Context.ExternalCacheDir.AbsolutePath;
    }

    /// <summary>
    /// The path names the entry with its extension, as with the expansion file; an unknown entry
    /// gives null.
    /// </summary>
    public Stream OpenResource(string resourceExt, string path)
    {
      using (var archive = ZipFile.OpenRead(_archivePath))
      {
        var entry = archive.GetEntry(path.Replace('\\', '/'));
        if (entry == null)
          return null;

        var memoryStream = new MemoryStream();
        using (var stream = entry.Open())
          stream.CopyTo(memoryStream);
        memoryStream.Position = 0;
        return memoryStream;
      }
    }

    /// <summary>
    /// Writes the entry path.resourceExt to the mount path; an unknown entry writes nothing.
    /// </summary>
    public void CacheResource(string resourceExt, string path)
    {
      using (var stream = OpenResource(resourceExt, path + "." + resourceExt))
      {
        if (stream == null)
          return;

        using (var file = File.Create(Path.Combine(GetMountPath(), path + "." + resourceExt)))
          stream.CopyTo(file);
      }
    }

    public bool ExistsObb()
    {
      return File.Exists(_archivePath);
    }

    public bool MountIfNeed(Action<bool> callback)
    {
      callback(true);
      return true;
    }
  }
}
