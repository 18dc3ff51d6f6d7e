namespace Branonia.Framework.Objects
{
	/// <summary>
	/// Типы движений
	/// </summary>
	public enum MotionType : int
	{
		/// <summary>
		/// The members have no explicit values, so they number from 0: None = 0, Down = 1, Up = 2,
		/// Hover = 3, Move = 4. Inserting or reordering members changes these numbers.
		/// </summary>
		None,
		Down,
		Up,
		Hover,
		Move
	}
}
