/*
 * Carries one changed object for change handlers, together with the package raising the change and
 * the container holding the object, which may be null.
 */
using System;

namespace Branonia.Framework.Objects.Models {
    public class ChangeObjectEventArgs<T> : EventArgs {

        public object Container;

        public DataPackage Package { get; private set; }
        
        public T Value { get; private set; }

        public ChangeObjectEventArgs(DataPackage package, object container, T value) {
            Container = container;
            Package = package;
            Value = value;
        }

    }
}
