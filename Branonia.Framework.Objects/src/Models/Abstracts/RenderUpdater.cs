/*
 * Base for scene controls that hand sprite batches to the renderer: a subclass fills vertices and
 * a texture through the protected setters, and SetSpriteBatch then captures the scene's render
 * queue and recomputes the bounds from those vertices. The bounds box, its lowest z kept as
 * ZOrder, and the batch-item array are the shared state that GetBounds, GetFullBounds and the
 * renderer read. GeometryNodeId stays -1 until a node id is assigned through its setter.
 */
using Branonia.Framework.Engine.Graphics;
using Branonia.Framework.Engine.Graphics.GeometryTree;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Mathematics.Geometry;
using Branonia.Framework.Rendering;
using System;
using System.ComponentModel;
using Branonia.Framework.Engine.Serialization.Attributes;

namespace Branonia.Framework.Objects.Models.Abstracts
{
	public abstract class RenderUpdater : VisualControl,  IRenderUpdater
	{
		#region Fields
		protected RenderUpdater()
		{
		}
		protected RenderUpdater(Layer layer, String name)
			: base(layer, name)
		{
		}

		/// <summary>
		/// Widens the base bounds with this object's own box, but skips that box while its IsValid
		/// check reports false.
		/// </summary>
		public override Bounds GetFullBounds()
		{
			var bounds = base.GetFullBounds();
			var myBounds = GetBounds();
			if (myBounds.IsValid())
			{
				bounds.Test(myBounds.Min);
				bounds.Test(myBounds.Max);
			}

			return bounds;
		}




		[BrowsableAttribute(false)]
		public Matrix[] Tranfsorms { get; protected set; }

		private int _renderQueue;
		[BrowsableAttribute(false)]
		public int RenderQueue { get { return (_renderQueue); } }

		private Bounds _bounds = new Bounds();

		private BatchItem[] _batchItems = new[] { new BatchItem() };
		[BrowsableAttribute(false)]
		public IBatchItem[] BatchItems { get { return (_batchItems); } }


		private float _zOrder;
		[BrowsableAttribute(false)]
		public float ZOrder { get { return (_zOrder); } }


		public abstract void UpdateRender(IRenderEngine renderEngine);




		public Bounds GetBounds()
		{
			return _bounds;
		}



		private int _geometryNodeId = -1;
		[BrowsableAttribute(false)]
		[BranoniaPropertyIgnore]
		public int GeometryNodeId
		{
			get
			{
				return (_geometryNodeId);
			}
			set
			{
				_geometryNodeId = value;
			}
		}

		public bool GetVisibility()
		{
			return (IsVisible); // устновлена ли видимость
		}


		/// <summary>
		/// Writes only into the first batch item, so the array must hold at least one item,
		/// including after SetSpriteBatchItems replaces it.
		/// </summary>
		protected void SetSpriteBatchedVertices(SpriteBatchedVertex[] value)
		{
			_batchItems[0].Vertices = value;
		}

		protected void SetSpriteBatchItems(BatchItem[] value)
		{
			_batchItems = value;

		}

		/// <summary>
		/// Rebuilds the box from every vertex of every batch item, so each item needs Vertices set
		/// or this throws; ZOrder becomes the lowest z found.
		/// </summary>
		protected void SetBounds()
		{

			_bounds.Clear();
			for (var i = 0; i < _batchItems.Length; i++)
				for (var j = 0; j < _batchItems[i].Vertices.Length; j++)
					_bounds.Test(_batchItems[i].Vertices[j].Position);
			_zOrder = _bounds.Min.z;
		}

		protected void SetBounds(Bounds bounds)
		{
			_bounds = bounds;
			_zOrder = _bounds.Min.z;
		}

		/// <summary>
		/// Builds a square of half-size r around center in x and y, flattened to center's z; for
		/// example center (1,2,3) and r 5 give min (-4,-3,3), max (6,7,3) and ZOrder 3.
		/// </summary>
		protected void SetBounds(Vector center, Single r)
		{
			_bounds.Min = center - r;
			_bounds.Max = center + r;
			_bounds.Min.z = _bounds.Max.z = center.z;
			_zOrder = _bounds.Min.z;
		}

		protected void SetSpriteBatchedTexture(Texture texture)
		{
			_batchItems[0].Texture = texture;
		}

		protected void UpdateRenderQueue()
		{
			// RenderQueue is a copy taken here and does not follow later scene changes until this
			// runs again.
			_renderQueue = ActualScene.RenderQueue;
		}

		/// <summary>
		/// Bounds come last because SetBounds reads the vertices stored just before.
		/// </summary>
		protected void SetSpriteBatch(SpriteBatchedVertex[] value, Texture texture)
		{
			SetSpriteBatchedVertices(value);
			SetSpriteBatchedTexture(texture);
			UpdateRenderQueue();
			SetBounds();
		}

		/// <summary>
		/// The optimize argument is replaced by whether GetParentTransformIndex() is above zero.
		/// </summary>
		public override Matrix GetFullTransform(bool useAnchors = true, bool optimize = false)
		{
			return base.GetFullTransform(useAnchors, GetParentTransformIndex() > 0);
		}
		#endregion
	}
}
