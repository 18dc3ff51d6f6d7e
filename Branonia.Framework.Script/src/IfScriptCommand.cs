/*
 * Runs a JavaScript condition and hands execution to one of two nested command lists, then or
 * else. Execute is not an iterator, so the condition is evaluated as soon as Execute is called,
 * and the step sequence of the chosen branch is returned for the caller to drive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Branonia.Framework.Utilities;

namespace Branonia.Framework.Script
{
    public class IfScriptCommand : ScriptCommand
    {
        public ScriptCommands IfTrue = new ScriptCommands("then");
        public ScriptCommands IfFalse = new ScriptCommands("else");

        public override string Name
        {
            get { return "if (" + ScriptText + ")"; }
        }

        public override IEnumerable Execute(BranoniaScript scriptEngine, ScriptMachine machine)
        {
            if (!Enabled) return new object[] {};

            object result = null;
            try
            {
                result = scriptEngine.Run(Program);
            }
            catch (Exception e)
            {
                Log.Instance.Exception(e);
            }

            // Only a real boolean picks a branch; a null from a thrown script, a number or a
            // string skips both and yields no steps.
            if (result is bool)
            {
                if ((bool) result)
                {
                    if (IfTrue != null) return IfTrue.Execute(scriptEngine, machine);
                }
                else if (IfFalse != null) return IfFalse.Execute(scriptEngine, machine);
            }

            return new object[] {};
        }

        public override ScriptCommand[] GetChilds()
        {
            return new ScriptCommand[] {IfTrue, IfFalse};
        }
    }
}
