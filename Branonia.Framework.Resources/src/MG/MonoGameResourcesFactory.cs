/*
 * Creates resource bundles. CreateBundle ignores its path and always returns an Android bundle
 * that reads through the shared static provider.
 */
using Microsoft.Xna.Framework.Content;

namespace Branonia.Framework.Resources.MG
{
  partial class MonoGameResourcesFactory : IResourcesFactory
  {
    #region IResourcesFactory implementation

    public IResourceBundle CreateBundle (string path)
    {
      return new Android.AndroidResourceBundle();
    }
    #endregion
  }
}
