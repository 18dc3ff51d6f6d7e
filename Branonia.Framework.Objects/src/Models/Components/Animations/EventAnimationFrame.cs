/*
 * Animation frame event type; its extra Rise overload passes the given time to the script as the
 * parameter "time".
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using Branonia.Framework.Objects.Models.Events;
using Branonia.Framework.Objects.Models.Editors;
using Branonia.Framework.Objects.Models.Abstracts;
using System.ComponentModel;

namespace Branonia.Framework.Objects.Models.Components.Animations
{
    [TypeConverter(typeof(ConverterEvent))]
    [Editor(typeof(EditorEvent), typeof(UITypeEditor))]
    public class EventAnimationFrame : Event
    {
        public void Rise(VisualControl control, float time) {
            Rise(control, new Dictionary<String, Object> {{"time", time}});
        }
    }
}
