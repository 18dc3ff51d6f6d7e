using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Branonia.Framework.Resources.MG
{
  /// <summary>
  /// Writes a folder of resources into a bundle. Sources are found under the project path and
  /// bundles written under the output path; a rooted path is taken as it is.
  /// </summary>
  internal class MonoGameResourceImporter : IResourceImporter
  {
    private const int NameLength = 239;
    private const int RecordSize = 1 + NameLength + 8 + 8;

    private readonly string _projectPath;
    private readonly string _outputPath;

    public MonoGameResourceImporter(string projectPath, string outputPath)
    {
      _projectPath = projectPath;
      _outputPath = outputPath;
    }

    public void Import(string sourcePath, string targetBundlePath)
    {
      Import(Platform.Android, sourcePath, targetBundlePath);
    }

    /// <summary>
    /// Android bundles are expansion files: a 4-byte entry count, one 256-byte record an entry (a
    /// name-length byte, a 239-byte ASCII name with forward slashes, an 8-byte offset and an
    /// 8-byte size), then the entries' data. The other platforms need MonoGame's content
    /// pipeline.
    /// </summary>
    public void Import(Platform platform, string sourcePath, string targetBundlePath)
    {
      if (platform != Platform.Android)
        throw new NotSupportedException(platform + " bundles are built by MonoGame's content pipeline, which is not on this machine; only Android bundles can be imported.");

      var source = Path.Combine(_projectPath, sourcePath);
      var target = Path.Combine(_outputPath, targetBundlePath);
      var files = Directory.GetFiles(source, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).ToArray();

      Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target)));
      using (var output = new BinaryWriter(File.Create(target)))
      {
        output.Write(files.Length);
        long offset = 4 + (long)files.Length * RecordSize;
        foreach (var file in files)
        {
          var name = Encoding.ASCII.GetBytes(Path.GetRelativePath(source, file).Replace('\\', '/'));
          if (name.Length > NameLength)
            throw new ArgumentException("Resource name longer than " + NameLength + " bytes: " + file);

          var size = new FileInfo(file).Length;
          output.Write((byte)name.Length);
          output.Write(name);
          output.Write(new byte[NameLength - name.Length]);
          output.Write(offset);
          output.Write(size);
          offset += size;
        }

        foreach (var file in files)
          using (var input = File.OpenRead(file))
            input.CopyTo(output.BaseStream);
      }
    }
  }
}
