/*
 * Keeps the matrices that map between scene coordinates and viewport pixels for a camera whose
 * projection and view matrices come from a subclass. Apply must run after any change to the
 * subclass parameters or to the viewport size: it rebuilds each cached matrix and its inverse, and
 * the conversion methods read only those cached values. The scene-to-viewport matrix follows the
 * projection with a Y flip, a shift by one and a scale by half the viewport size, which maps -1..1
 * onto 0..width and 0..height with Y pointing down.
 */
using Branonia.Framework.Mathematics;

namespace Branonia.Framework.Engine.Graphics
{
    public abstract class CameraBase
    {
        private Matrix _transformMatrix;
        private Matrix _transformWithViewPortMatrix;
        private Matrix _untransformWithViewPortMatrix;
        private Matrix _transformView;
        private Matrix _untransformView;

        protected abstract Matrix GetMatrix();
        protected abstract Matrix GetViewMatrix();

        public float ViewPortWidth
        {
            get; set;
        }

        public float ViewPortHeight
        {
            get; set;
        }

        public Vector ViewPortToScene(Vector viewPortCoords)
        {
            return viewPortCoords * _untransformWithViewPortMatrix;
        }

        public Vector SceneToViewPort(Vector sceneCoords)
        {
            return sceneCoords * _transformWithViewPortMatrix;
        }

        public Vector UpdateViewPortZ(Vector screenPosition, Vector sceneZOrigin)
        {
            // The viewport Z of sceneZOrigin is copied into the screen position, which gives a 2D
            // viewport point the depth of that scene point.
            float viewPortZ = SceneToViewPort(sceneZOrigin).Z;
            screenPosition.z = viewPortZ;
            return screenPosition;
        }

        /// <summary>
        /// Takes the same depth step as UpdateViewPortZ, then maps the result back into scene
        /// space.
        /// </summary>
        public Vector ViewPortToScene(Vector screenPosition, Vector sceneZOrigin)
        {
            float viewPortZ = SceneToViewPort(sceneZOrigin).Z;
            screenPosition.z = viewPortZ;
            return ViewPortToScene(screenPosition);
        }

        public Vector[] ViewPortToScene(Vector[] viewPortCoords)
        {
            return _untransformWithViewPortMatrix.TransformVectors(viewPortCoords);
        }

        public Vector[] SceneToViewPort(Vector[] sceneCoords)
        {
            return _transformWithViewPortMatrix.TransformVectors(sceneCoords);
        }

        public Branonia.Framework.Mathematics.Geometry.Bounds Bounds
        {
            get
            {
                return _bounds;
            }
        }

        public Matrix Transform
        {
            get; private set;
        }

        public Matrix ViewPortToSceneTransform
        {
            get; set;
        }

        public Matrix SceneToViewPortTransform
        {
            get; set;
        }

        public Matrix GetViewTransform()
        {
            return _transformView;
        }

        public Matrix GetViewUnTransform()
        {
            return _untransformView;
        }

        public void Apply()
        {
            _transformMatrix = GetMatrix();
            // Vectors multiply on the left, so the product reads left to right. With width 480, a
            // projected x of 0 becomes 0.5*480*(0+1) = 240, the centre, and a projected x of -1
            // becomes 0.
            _transformWithViewPortMatrix = GetMatrix() * Matrix.CreateScaling(1, -1) * Branonia.Framework.Mathematics.Matrix.CreateTranslate(1, 1) * Matrix.CreateScaling(0.5f * ViewPortWidth, 0.5f * ViewPortHeight);
            _untransformWithViewPortMatrix = _transformWithViewPortMatrix.Inverse();
            // These public properties can be set, but each Apply overwrites them with the freshly
            // computed matrices.
            ViewPortToSceneTransform = _untransformWithViewPortMatrix;
            SceneToViewPortTransform = _transformWithViewPortMatrix;
            Transform = _transformMatrix;
            _transformView = GetViewMatrix();
            _untransformView = _transformView.Inverse();
            // Bounds are reset to the same fixed box on every Apply, whatever the camera
            // parameters are.
            _bounds = new Branonia.Framework.Mathematics.Geometry.Bounds(-512, -768, 1536, 0);
        }

        private Branonia.Framework.Mathematics.Geometry.Bounds _bounds = new Branonia.Framework.Mathematics.Geometry.Bounds();
    }
}
