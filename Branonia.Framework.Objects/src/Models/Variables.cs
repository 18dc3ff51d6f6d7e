/*
 * Stores named variables as a plain list that DataPackage searches by name. Each Variable also
 * exposes its public name and value fields through properties that read and write those same
 * fields.
 */
using System.Collections.Generic;

namespace Branonia.Framework.Objects.Models {
    public class Variables {
        public List<Variable> Items = new List<Variable>();
    }

    public class Variable {
        public string Name;
        public object Value;

        public string NameProperty { 
            get {
                return Name;
            } 
            set {
                Name = value;
            }
        }

        public object ValueProperty {
            get {
                return Value;
            }
            set {
                Value = value;
            }
        }
    }
}
