/*
 * Carries a scene switch for the package's current-scene notifications: the package, the previous
 * scene and the new scene, either of which may be null.
 */
using Branonia.Framework.Objects.Models.Scenes;

namespace Branonia.Framework.Objects.Models {
    public class ChangeCurrentEventArgs {

        public DataPackage Package { get; private set; }

        public BasicScene PrevValue { get; private set; }

        public BasicScene NewValue { get; private set; }

        public ChangeCurrentEventArgs(DataPackage package, BasicScene prevValue, BasicScene newValue) {
            Package = package;
            PrevValue = prevValue;
            NewValue = newValue;
        }

    }
}
