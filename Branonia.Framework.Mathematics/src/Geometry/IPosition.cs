namespace Branonia.Framework.Mathematics.Geometry
{
    /// <summary>
    /// Defines a position (or origin) related behavior.
    /// </summary>
    public interface IPosition
    {
        /// <summary>
        /// Gets the flat <see cref="Vector"/> corresponding to the position.
        /// </summary>
        /// <returns> Returns the reference <see cref="Vector"/>. </returns>
        Vector GetPosition();
    }
}
