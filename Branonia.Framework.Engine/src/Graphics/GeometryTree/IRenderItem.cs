/*
 * A batch group that also supplies transform matrices and a render queue number.
 */
using Branonia.Framework.Mathematics;

namespace Branonia.Framework.Engine.Graphics.GeometryTree
{
    public interface IRenderItem : IBatchGroup
    {
        #region Properties

        Matrix[] Tranfsorms { get; }

        int RenderQueue { get; }

        #endregion
    }
}
