/*
 * Declares a named object exposing a read-only ResourceImage that changes an
 * IResourceImageContainer through Modify; the TypeConverter attribute ties it to
 * ConverterSpriteImage for conversion.
 */
using System.ComponentModel;
using Branonia.Framework.Objects.Models.Editors;
using Branonia.Framework.Objects.Models.Resources;

namespace Branonia.Framework.Objects.Models.Components
{
    [TypeConverter(typeof(ConverterSpriteImage))]
    public interface ISpriteModifier
    {
        string GetName();

        ResourceImage Image { get; }

        void Modify(IResourceImageContainer item);
    }
}
