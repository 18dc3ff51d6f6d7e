/*
 * Four text alignments; Left comes first, so it is the default value zero.
 */
namespace Branonia.Framework.Objects.Models.Resources
{
    public enum TextAlign
    {
        Left,
        Center,
        Right,
        Justify
    }
}
