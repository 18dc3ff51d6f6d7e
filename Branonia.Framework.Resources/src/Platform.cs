/*
 * Target platforms that an IResourceImporter can be asked to import resources for.
 */
namespace Branonia.Framework.Resources
{
  public enum Platform
  {
    Windows,
    WindowsPhone8,
    iOS,
    Android,
  }
}
