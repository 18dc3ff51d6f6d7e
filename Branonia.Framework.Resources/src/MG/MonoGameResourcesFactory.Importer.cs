/*
 * Adds the importer factory method, building a MonoGameResourceImporter from the project and
 * output paths.
 */
namespace Branonia.Framework.Resources.MG
{
  partial class MonoGameResourcesFactory
  {
    public IResourceImporter CreateImporter(string projectPath, string outputPath, string intermediateDirectory)
    {
      return new MonoGameResourceImporter(projectPath, outputPath);
    }
  }
}
