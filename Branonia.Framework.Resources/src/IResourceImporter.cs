/*
 * Contract for importing source resources into a bundle, optionally for a given platform.
 */
namespace Branonia.Framework.Resources
{
  public interface IResourceImporter
  {    
    void Import (Platform platform, string sourcePath, string targetBundlePath);
    
    void Import (string sourcePath, string targetBundlePath);
  }
}
