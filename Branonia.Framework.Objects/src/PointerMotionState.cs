/*
 * Pointer position paired with a MotionType state, as plain fields.
 */
namespace Branonia.Framework.Objects {
    public class PointerMotionState {
        public MotionType State;
        public float X;
        public float Y;
    }
}
