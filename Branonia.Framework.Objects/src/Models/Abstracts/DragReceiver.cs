/*
 * Holds the name of a target object, defaulting to "NewDragReceiver" and edited through
 * ConverterObjectName, plus a Scene reference; ToString returns the name.
 */
using System.ComponentModel;
using Branonia.Framework.Objects.Models.Editors;
using Branonia.Framework.Objects.Models.Scenes;

namespace Branonia.Framework.Objects.Models.Abstracts
{
    public class DragReceiver
    {
        public BasicScene Scene;

        [TypeConverter(typeof(ConverterObjectName))]
        public string ObjectName { get; set; }

        public DragReceiver()
        {
            ObjectName = "NewDragReceiver";
        }

        public override string ToString()
        {
            return ObjectName;
        }
    }
}
