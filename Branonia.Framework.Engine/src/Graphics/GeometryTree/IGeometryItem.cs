/*
 * Combines a render item with bounds, a string Id, a visibility check and a settable integer
 * GeometryNodeId.
 */
using System;
using Branonia.Framework.Mathematics.Geometry;

namespace Branonia.Framework.Engine.Graphics.GeometryTree
{
    public interface IGeometryItem : IRenderItem, IBatchGroup
    {
        #region Methods

        Bounds GetBounds();

        #endregion


        #region Properties

        string Id { get; }

        Int32 GeometryNodeId { get; set; }

        Boolean GetVisibility();

        #endregion
    }
}
