/*
 * Records draw calls as a list of graphics objects, built from the canvas's current Color,
 * Texture, HighlightLevel and Transform, and replays them on Render with the canvas's blend mode.
 * Every draw also lowers Z to the smallest z among its points, transformed first when UseTransform
 * is set. GraphicsManager.ReorderCanvas uses Z to place the canvas in a depth layer of its render
 * queue. Z changes do not move the canvas by themselves, so Reorder is called after drawing. Clear
 * resets the drawing state, releases the recorded objects and files the canvas again.
 */
using System.Collections.Generic;
using System.Linq;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Rendering;


namespace Branonia.Framework.Engine.Graphics
{
    public class GraphicsCanvas : ICanvas, ICanvasParameters
    {
        private readonly GraphicsManager _graphicsManager;
        private readonly List<GraphicsObject> _graphicsObjects = new List<GraphicsObject>();
        private Matrix _transform;

        public string Name;
        /// <summary>
        /// When this is null, the canvas counts as visible.
        /// </summary>
        public IVisibilityController VisibilityController;

        internal GraphicsCanvas(GraphicsManager graphicsManager, bool useTransform, bool useFirstZ)
        {
            _graphicsManager = graphicsManager;
            UseFirstZ = useFirstZ;
            UseTransform = useTransform;
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Re-files the canvas under its current RenderQueue and Z.
        /// </summary>
        public void Reorder()
        {
            _graphicsManager.ReorderCanvas(this);
        }

        public Matrix Transform
        {
            get { return _transform; }
            set
            {
                _transform = value;
            }
        }

        public bool UseTransform { get; set; }

        public bool UseFirstZ { get; set; }

        public Color Color { get; set; }

        public float HighlightLevel { get; set; }

        public void DrawTriangles(RenderVertex[] vertices,  ushort[] indices, Texture texture)
        {
            // With UseFirstZ, only the first vertex's position updates Z; otherwise every vertex does.
            if (UseFirstZ)
                TestZ(vertices[0].Position);
            else
                foreach (var vertex in vertices)
                    TestZ(vertex.Position);
            // HighlightLevel and Color are read now, at draw time, not when the canvas renders.
            _graphicsObjects.Add(new TrianglesBuffer(_graphicsManager, vertices, indices, texture, HighlightLevel, Color));
        }

        public int RenderQueue { get; set; }

        public bool AdditiveBlend { get; set; }

        public Texture Texture { get; set; }

        /// <summary>
        /// Only ever decreases between Clears. Before the first Clear it starts at 0, and Clear
        /// sets it to 1e10 so that the next draw lowers it.
        /// </summary>
        public float Z { get; private set; }

        /// <summary>
        /// Example: with Z at 1e10, a point at z 5 sets Z to 5, and a later point at z 7 leaves it
        /// at 5.
        /// </summary>
        private void TestZ(Vector p)
        {
            if (UseTransform)
                p *= Transform;
            if (p.z < Z)
                Z = p.z;
        }

        /// <summary>
        /// An empty array would fail on points[0] when UseFirstZ is set, so the callers below
        /// return early on empty input.
        /// </summary>
        private void TestZ(Vector[] points)
        {
            if (UseFirstZ) TestZ(points[0]);
            else foreach (var point in points)
                TestZ(point);
        }

        public void DrawEdges(Vector[] points)
        {
            if (points.Length == 0)
                return;
            
            TestZ(points);
            _graphicsObjects.Add(new Edges(_graphicsManager, points, Color));
        }


        public void DrawTriangles(Vector[] points, Vector[] textureCoords, ushort[] indexes)
        {
            if (points.Length == 0)
                return;
            
            TestZ(points);
            // With UseTransform, Render sets the driver's model-view matrix, so the object gets no
            // matrix. Otherwise the driver is not set, and the current Transform is handed to the
            // object.
            if (UseTransform)
                _graphicsObjects.Add(new Triangles(_graphicsManager, points, textureCoords, indexes,
                                                   Texture, Color));
            else
                _graphicsObjects.Add(new Triangles(_graphicsManager, points, textureCoords, indexes,
                                                   Texture, Color, Transform));
        }


        public void DrawTriangles(Vector[] points)
        {
            if (points.Length == 0)
                return;
            
            TestZ(points);
            if (UseTransform)
                _graphicsObjects.Add(new Triangles(_graphicsManager, points, Color));
            else
                _graphicsObjects.Add(new Triangles(_graphicsManager, points, Color, Transform));
        }

        public void DrawPolyline(Vector[] points, bool loop = false)
        {
            if (points.Length == 0)
                return;

            TestZ(points);
            if (loop)
            {
                // Closing the loop appends the first point: three points become four, with the
                // last equal to the first.
                var list = new List<Vector>(points);
                list.Add(points[0]);
                _graphicsObjects.Add(new PolylineGraphics(_graphicsManager, list.ToArray(), Color));
            }
            else
                _graphicsObjects.Add(new PolylineGraphics(_graphicsManager, points, Color));
        }

        public void DrawSprite(Vector leftTop, Vector rightTop, Vector leftBottom, Vector rightBottom)
        {
            if (UseFirstZ)
                TestZ(leftTop); else
                    TestZ(new[] { leftTop, rightTop, leftBottom, rightBottom });
            _graphicsObjects.Add(new SpriteGraphics(_graphicsManager, leftTop, rightTop, leftBottom, rightBottom,
                                                    Texture, Color, HighlightLevel));
        }

        public void DrawSprite(Vector leftTop, Vector rightTop, Vector leftBottom, Vector rightBottom,
                               Vector textureLeftTop, Vector textureRightTop, Vector textureLeftBottom,
                               Vector textureRightBottom)
        {
            if (UseFirstZ)
                TestZ(leftTop); else
                    TestZ(new[] { leftTop, rightTop, leftBottom, rightBottom });
            if (UseTransform)
                _graphicsObjects.Add(new SpriteGraphics(_graphicsManager, leftTop, rightTop, leftBottom, rightBottom,
                                                        Texture,
                                                        textureLeftTop, textureRightTop, textureLeftBottom,
                                                        textureRightBottom,
                                                        Color, HighlightLevel));
            else
                _graphicsObjects.Add(new SpriteGraphics(_graphicsManager, leftTop, rightTop, leftBottom, rightBottom,
                                                        Texture,
                                                        textureLeftTop, textureRightTop, textureLeftBottom,
                                                        textureRightBottom,
                                                        Color, HighlightLevel, Transform));
        }

        /// <summary>
        /// An invisible canvas draws nothing. Blend mode is set before the objects are replayed in
        /// the order they were drawn.
        /// </summary>
        public void Render(IRenderDriver driver)
        {
            if (!IsVisible) return;
            if (AdditiveBlend)
                driver.SetAdditiveBlend();
            else
                driver.SetAlphaBlend();
            if (UseTransform)
                driver.ModelViewTransform = Transform;

            foreach (var sprite in _graphicsObjects)
                sprite.Render(_graphicsManager, driver);
        }

        public void Clear()
        {
            _transform = Matrix.Identity;
            Color = Color.White;
            // Z goes back to 1e10 so the next draw call lowers it from there.
            Z = 1e+10f;
            Texture = null;
            foreach (var graphicsObject in _graphicsObjects)
                graphicsObject.Release();
            _graphicsObjects.Clear();
            // Removes the canvas from the layer it was filed under, then files it again using the
            // reset Z.
            _graphicsManager.ReorderCanvas(this);
        }

        public bool IsVisible
        {
            get { return VisibilityController == null || VisibilityController.IsVisible; }
        }

        /// <summary>
        /// ZOrderKey and RenderQueueKey record where GraphicsManager last filed the canvas. A
        /// RenderQueueKey of -1 means it is not filed, so ReorderCanvas has nothing to remove.
        /// </summary>
        internal float ZOrderKey = 1e+10f;
        internal int RenderQueueKey = -1;
    }
}
