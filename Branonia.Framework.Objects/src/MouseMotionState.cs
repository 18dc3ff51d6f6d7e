/*
 * Mouse position plus a pressed flag, held as plain fields.
 */
namespace Branonia.Framework.Objects
{
    public class MouseMotionState
    {
        public bool Pressed;
        public float X;
        public float Y;
    }
}
