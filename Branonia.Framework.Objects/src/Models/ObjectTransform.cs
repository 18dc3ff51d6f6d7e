/*
 * Stores an object's position, scale, pivot and rotation and builds transformation matrices from
 * them. The per-axis properties read and write single components of the same backing vectors for
 * the property grid. Both constructors start the scale at (1, 1, 1); pivot and rotation keep their
 * default values. The matrix methods differ in which parts they include and whether Z is kept.
 */
using System.ComponentModel;
using System.Drawing.Design;
using Branonia.Framework.Engine.Serialization.Attributes;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects.Models.Editors;

namespace Branonia.Framework.Objects.Models
{
    [Editor(typeof(EditorTransform), typeof(UITypeEditor))]
    [TypeConverter(typeof(ConverterTransform))]
    public class ObjectTransform
	{
		#region Fields

		private Vector _position;
		private Vector _scale;
		private Vector _pivot;
		private float _rotation;

		#endregion // Fields

		#region Properties

		/// <summary>
		/// Per-axis views for the property grid. BranoniaPropertyIgnore keeps them out of
		/// serialisation, since the vectors below are already saved.
		/// </summary>
		[Browsable(true)]
		[BranoniaPropertyIgnore]
		public float PositionX
		{
			get { return _position.X; }
			set { _position.X = value; }
		}

		[Browsable(true)]
		[BranoniaPropertyIgnore]
		public float PositionY
		{
			get { return _position.Y; }
			set { _position.Y = value; }
		}

		[Browsable(true)]
		[BranoniaPropertyIgnore]
		public float PositionZ
		{
			get { return _position.Z; }
			set { _position.Z = value; }
		}

		[Browsable(true)]
		[BranoniaPropertyIgnore]
		public float PivotX
		{
			get { return _pivot.X; }
			set { _pivot.X = value; }
		}

		[Browsable(true)]
		[BranoniaPropertyIgnore]
		public float PivotY
		{
			get { return _pivot.Y; }
			set { _pivot.Y = value; }
		}

		[Browsable(true)]
		[BranoniaPropertyIgnore]
		public float PivotZ
		{
			get { return _pivot.Z; }
			set { _pivot.Z = value; }
		}

		[Browsable(true)]
		[BranoniaPropertyIgnore]
		public float ScaleX
		{
			get { return _scale.X; }
			set { _scale.X = value; }
		}

		[Browsable(true)]
		[BranoniaPropertyIgnore]
		public float ScaleY
		{
			get { return _scale.Y; }
			set { _scale.Y = value; }
		}

		[Browsable(true)]
		[BranoniaPropertyIgnore]
		public float ScaleZ
		{
			get { return _scale.Z; }
			set { _scale.Z = value; }
		}

		/// <summary>Relative position</summary>
		[Browsable(true)]
        public Vector Position
		{
			get { return _position; }
			set { _position = value; }
		}

		/// <summary>Scaling</summary>
		[Browsable(true)]
        public Vector Scale
		{
			get { return _scale; }
			set { _scale = value; }
		}

		public Vector PositionWithPivot
		{
			// Position and pivot added together, with no scaling or rotation.
			get { return Position + Pivot; }
		}

		/// <summary>Pivot position</summary>
        [Browsable(true)]
        public Vector Pivot
		{
			get { return _pivot; }
			set { _pivot = value; }
		}

		/// <summary>Rotating (radians)</summary>
        [Browsable(true)]
        public float Rotation
		{
			get { return _rotation; }
			set { _rotation = value; }
		}

		#endregion // Properties

		#region Constructors

		public ObjectTransform()
		{
			// Scale starts at 1 on every axis so the scaling step changes nothing until it is
			// edited.
			Scale = new Vector(1, 1, 1);
		}

		/// <summary>
		///		Создает новый <see cref="ObjectTransform"/>.
		/// </summary>
		/// <param name="position">Смещение.</param>
		public ObjectTransform(Vector position)
		{
			Scale = new Vector(1, 1, 1);
			Position = position;
		}

		#endregion // Constructors

		#region Public methods
		/// <summary>
		///		Получает матрицу смещения указанного <see cref="ObjectTransform"/>.
		/// </summary>
		/// <returns>Матрица смещения.</returns>
		public Matrix ToTranslation()
		{
			return Matrix.CreateTranslate(Position);
		}

		/// <summary>
		/// Translation from X and Y only; Z is ignored.
		/// </summary>
		public Matrix ToTranslationXY()
		{
			return Matrix.CreateTranslate(Position.X, Position.Y);
		}

		public Matrix ToMatrixXYNonScale()
		{
			// Rotation about Z followed by the XY translation; scale and pivot are left out.
			return Matrix.CreateRotationZ(Rotation) * Matrix.CreateTranslate(Position.X, Position.Y);
		}

		public Matrix ToMatrixXYNonRotate()
		{
			// The pivot shift is undone after scaling, so with scale 1 a point (5, 5) only moves
			// by Position, whatever the pivot.
			return Matrix.CreateTranslate(-Pivot.X, -Pivot.Y) * Matrix.CreateScaling(Scale) * Matrix.CreateTranslate(Pivot.X, Pivot.Y) * Matrix.CreateTranslate(Position.X, Position.Y);
		}

		public Matrix ToMatrixXY()
		{
			// Z is zeroed only while ToMatrix runs and then restored, so the matrix has no Z
			// translation and the stored position is unchanged.
			float backup = _position.Z;
			_position.Z = 0;
			Matrix matrix = ToMatrix();
			_position.Z = backup;
			return matrix;
		}

		/// <summary>
		///		Получает матрицу преобразований указанного <see cref="ObjectTransform"/>.
		/// </summary>
		/// <returns>Матрица преобразований.</returns>
		public Matrix ToMatrix()
		{
			// Composed as translate by -Pivot, scale, rotate about Z, translate by Position. The
			// pivot shift is not undone: with pivot (5, 5), scale 1, rotation 0 and position 0,
			// the point (5, 5) maps to (0, 0).
			return Matrix.CreateTranslate(Pivot * -1) * Matrix.CreateScaling(Scale) * Matrix.CreateRotationZ(Rotation) * Matrix.CreateTranslate(Position);
        }

		public ObjectTransform CreateClone()
		{
			// The new transform gets the same four values through its setters.
			return new ObjectTransform
			{
				Pivot = Pivot,
                Position = Position,
				Scale = Scale,
				Rotation = Rotation
			};
		}

		#endregion // Public methods
	}
}
