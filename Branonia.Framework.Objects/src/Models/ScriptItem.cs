using System;
using System.Collections.Generic;
using Branonia.Framework.Objects.Models;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Components;
using Branonia.Framework.Script;
using Branonia.Framework.Utilities;

namespace Branonia.Framework.Objects.Models
{
    /// <summary>
    /// A named piece of script text that runs against the package's shared script engine.
    /// </summary>
    public class ScriptItem
    {
        public string Name { get; set; }

        public ScriptItem Clone()
        {
            return new ScriptItem
            {
                Name = Name,
                ScriptText = ScriptText
            };
        }

        /// <summary>
        /// Values are bound in order: caller parameters first, then each component under its name,
        /// then "this" and "log". Compile sits outside the try, so compile errors reach the caller,
        /// while errors thrown while the script runs are logged and swallowed.
        /// </summary>
        public void Run(BasicSceneObject control, Dictionary<string, object> parameters)
        {
            foreach (var keyValuePair in parameters)
            {
                control.Package.Script.SetObject(keyValuePair.Key, keyValuePair.Value);
            }

            if (control is VisualObject)
            {
                foreach (var objectComponent in (control as VisualObject).Components)
                {
                    control.Package.Script.SetObject(objectComponent.Name, objectComponent);
                }
            }

            control.Package.Script.SetObject("this", control);
            control.Package.Script.SetObject("log", Log.Instance);

            var currentScript = control.Package.Script.Compile(ScriptText);
            try
            {
                control.Package.Script.Run(currentScript);
            }
            catch (Exception e)
            {
                Log.Instance.Exception(e);
            }
        }


        /// <summary>
        /// Empty by default, so a new item compiles an empty script.
        /// </summary>
        public string ScriptText = "";
    }
}
