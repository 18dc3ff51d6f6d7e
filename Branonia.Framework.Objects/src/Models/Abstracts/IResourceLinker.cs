/*
 * Declares a single method through which an implementer yields a sequence of Resource objects.
 */
using System.Collections.Generic;
using Branonia.Framework.Objects.Models.Resources;

namespace Branonia.Framework.Objects.Models.Abstracts
{
    public interface IResourceLinker
    {
        IEnumerable<Resource> GetResources();
    }
}
