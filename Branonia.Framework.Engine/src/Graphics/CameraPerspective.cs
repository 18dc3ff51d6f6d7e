/*
 * Builds a perspective camera from a position, three rotation angles and a field of view. Read
 * left to right, the projection chain translates in X and Y, rotates around Y and then X,
 * translates in Z, rotates around Z and then projects. The view matrix is only a translation by
 * the negated position. The setters only store values, so Apply must be called afterwards before
 * the base class conversions see them.
 */
using System;
using Branonia.Framework.Mathematics;

namespace Branonia.Framework.Engine.Graphics
{
    public class CameraPerspective : CameraBase
    {
        private Vector _position;

        public float XRotation
        {
            get; set;
        }

        public float YRotation
        {
            get; set;
        }

        public float ZRotation
        {
            get; set;
        }

        public float Fov
        {
            get; set;
        }

        public float ZFar
        {
            get; set;
        }

        public float ZNear
        {
            get; set;
        }

        public Vector Position
        {
            get { return _position;}
            set { _position = value; }
        }

        public float X
        {
            get { return _position.X;}
            set { _position.X = value;}
        }

        public float Y
        {
            get { return _position.Y;}
            set { _position.Y = value;}
        }

        public float Z
        {
            get { return _position.Z;}
            set { _position.Z = value;}
        }

        public CameraPerspective()
        {
            // Fov is about pi/2, so tan(Fov/2) is about 1 and the projection scale is about 1. The
            // constructor ends with Apply, so the cached matrices are valid right away for a 1 by
            // 1 viewport.
            Fov = 1.5707964f;
            X = 1024 * 0.5f;
            Y = -768 * 0.5f;
            Z = -768;
            ViewPortWidth = 1.0f;
            ViewPortHeight = 1.0f;
            ZFar = 2048;
            ZNear = 0.01f;
            Apply();
        }

        protected override Branonia.Framework.Mathematics.Matrix GetMatrix()
        {
            // The X and Y rotations come before the Z shift, so they pivot around the point (X, Y,
            // 0) rather than around the camera position.
            return GetTranslationXY() *
                   Matrix.CreateRotationY(YRotation) *
                   Matrix.CreateRotationX(XRotation) *
                   GetTranslationZ() *
                   Matrix.CreateRotationZ(ZRotation) *
                   GetProjection();
        }

        protected override Branonia.Framework.Mathematics.Matrix GetViewMatrix()
        {
            return GetTranslation();
        }

        private Matrix GetTranslationXY()
        {
            return Branonia.Framework.Mathematics.Matrix.CreateTranslate(-X, -Y, 0.0f);
        }

        private Matrix GetTranslationZ()
        {
            return Branonia.Framework.Mathematics.Matrix.CreateTranslate(0, 0, -Z);
        }

        private Matrix GetTranslation()
        {
            return Branonia.Framework.Mathematics.Matrix.CreateTranslate(-X, -Y, -Z);
        }

        private Matrix GetProjection()
        {
            // The scale is the reciprocal of tan(Fov/2): a narrower Fov zooms in. X is also scaled
            // by the height-to-width ratio; with a 480 by 800 viewport and fovTan 1 this is 0.6.
            float fovTan = 1 / MathF.Tan(Fov / 2);
            float xScale = (fovTan * ViewPortHeight) / ViewPortWidth;

            float zNear = ZNear;
            float zFar = ZFar;
            // The 1 in the fourth column makes w equal the incoming z, so after the divide ZNear
            // maps to depth 0 and ZFar to 1. For example, z = zFar gives
            // zFar*(zFar-zNear)/(zFar-zNear)/zFar = 1.
            return new Matrix(xScale, 0, 0, 0,
                              0, fovTan, 0, 0,
                              0, 0, zFar/(zFar-zNear), 1.0f, 
                              0, 0, -zNear*zFar/(zFar-zNear), 0);
        }
    }
}
