/*
 * Creates resource bundles for a path, and importers for a project and output location.
 */
namespace Branonia.Framework.Resources
{
    public interface IResourcesFactory
    {
        IResourceBundle CreateBundle(string path);
        IResourceImporter CreateImporter(string projectPath, string outputPath, string intermediateDirectory);
    }
}
