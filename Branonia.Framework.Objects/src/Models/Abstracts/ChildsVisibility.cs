namespace Branonia.Framework.Objects.Models.Abstracts
{
	/// <summary>
	/// Stored as a byte, so each value must fit in the range 0 to 255.
	/// </summary>
	public enum ChildsVisibility : byte
	{
		/// <summary>
		/// Отрисовываются все дочернии объектов 
		/// </summary>
		All = 0,
		
		/// <summary>
		/// The counterpart to All; the name says only one child is involved.
		/// </summary>
		One = 1,
	}
}
