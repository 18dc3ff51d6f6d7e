/*
 * Pairs a serialized object with a numeric index, and carries type index and size slots that the
 * constructor leaves at zero; ToString gives a readable label.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Branonia.Framework.Serialization
{
    internal class ObjectIndexer
    {
        #region Fields

        public object Value;
        public UInt64 Index;
        public UInt64 TypeIndex;
        public Int64 Size;

        #endregion


        #region Constructor

        public ObjectIndexer(object value, UInt64 index)
        {
            this.Value = value;
            this.Index = index;
        }

        #endregion


        #region Methods

        public override string ToString()
        {
            if (Value == null)
                return "null";

            // A public property named Name supplies the label when present, and Convert.ToString
            // turns a null Name into an empty string.
            PropertyInfo prop = Value.GetType().GetProperties().FirstOrDefault( p => p.Name == "Name");
            if (prop != null)
                return Convert.ToString(prop.GetValue(Value));

            return Value.ToString();
        }

        #endregion
    }
}
