/*
 * A process-wide singleton, created lazily on the first Instance access, that exposes the
 * resources factory, which is a MonoGame one by default.
 */
using System;
using Branonia.Framework.Rendering;
using Branonia.Framework.Resources.MG;
using Branonia.Framework.SoundAdapter;

namespace Branonia.Framework.Resources
{
  public class ResourcesFacade
  {
    private static Lazy<ResourcesFacade> _instance = new Lazy<ResourcesFacade>(() =>
    {
      return new ResourcesFacade();
    });

    public static ResourcesFacade Instance
    {
      get { return _instance.Value; }

    }
    /// <summary>
    /// Public and writable, so callers can swap in another factory after construction.
    /// </summary>
    public IResourcesFactory Factory;

    private ResourcesFacade()
    {
      Factory = new MonoGameResourcesFactory();
    }
  }
}
