/*
 * Reports a batch count, runs an action over render items, builds batch renders and returns one by
 * index.
 */
using System;

namespace Branonia.Framework.Engine.Graphics.GeometryTree
{
    public interface IRenderQueue
    {
        #region Properties

        int BatchCount { get; }

        #endregion


        #region Methods

        void Foreach(Action<IRenderItem> action);
        void BuildBatchRender();

        IBatchRender GetBatchRender(int i);

        #endregion
    }
}
