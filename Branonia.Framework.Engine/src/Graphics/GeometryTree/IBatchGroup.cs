/*
 * Describes a set of batch items drawn together, with a shared additive-blend flag and Z order.
 */
namespace Branonia.Framework.Engine.Graphics.GeometryTree
{
    public interface IBatchGroup 
    {
        #region Properties

        IBatchItem[] BatchItems { get; }

        bool AdditiveBlend { get; }

        float ZOrder { get; }
        #endregion
    }
}
