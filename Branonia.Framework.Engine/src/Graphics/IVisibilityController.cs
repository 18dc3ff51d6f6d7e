/*
 * Reports whether something is visible and gives its name.
 */
using System;

namespace Branonia.Framework.Engine.Graphics
{
    public interface IVisibilityController
    {
        Boolean IsVisible { get; }
        String GetName();
    }
}
