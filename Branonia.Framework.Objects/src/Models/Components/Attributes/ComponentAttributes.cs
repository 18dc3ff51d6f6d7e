/*
 * Marker attributes for components: ComponentName carries a display name, while ComponentAdapter
 * and InternalComponent carry no data.
 */
using System;
using Branonia.Framework.Localization;

namespace Branonia.Framework.Objects.Models.Components.Attributes {
    public class ComponentNameAttribute : Attribute {
        public string Name { get; set; }

        public ComponentNameAttribute(string name) {
            Name = name;
        }

    }
    public class ComponentAdapterAttribute : Attribute {

    }
    public class InternalComponentAttribute : Attribute {

    }
}
