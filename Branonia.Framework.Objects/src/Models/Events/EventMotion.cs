/*
 * A motion event that hands its script the window, scene and object positions as named parameters,
 * and offers those names plus their Vector members for script auto-complete.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Editors;
using System.Drawing.Design;

namespace Branonia.Framework.Objects.Models.Events
{
    [TypeConverter(typeof(ConverterEvent))]
    [Editor(typeof(EditorEvent), typeof(UITypeEditor))]
    public class EventMotion :Event
    {
        /// <summary>
        /// Each call builds a new dictionary with exactly these three keys and passes it to the
        /// base Rise together with the control.
        /// </summary>
        public void Rise(VisualControl control, Vector positionWindow, Vector positionScene, Vector positionObject)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            d.Add("positionWindow", positionWindow);
            d.Add("positionScene", positionScene);
            d.Add("positionObject", positionObject);
            Rise(control, d);
        }

        /// <summary>
        /// Adds the three parameter names to the base list, then gives ProcessObject each name with
        /// a trailing dot and an empty Vector, so members reached through that name can be listed.
        /// </summary>
        public override string[] GetAutoComplete(DataPackage package)
        {
            List<string> list = new List<string>(base.GetAutoComplete(package))
            {
                "positionWindow",
                "positionScene",
                "positionObject"
            };
            ProcessObject("positionWindow.", Vector.Empty, list);
            ProcessObject("positionScene.", Vector.Empty, list);
            ProcessObject("positionObject.", Vector.Empty, list);

            return list.ToArray();
        }

        public void StopRising()
        {
        }
    }
}
