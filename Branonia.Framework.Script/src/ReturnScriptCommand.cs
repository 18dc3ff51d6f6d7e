/*
 * Evaluates its script and stores the value in the machine's Result, which makes the next DoStep
 * call stop the whole machine; a null result, including one from a thrown script, leaves it
 * running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Branonia.Framework.Utilities;

namespace Branonia.Framework.Script
{
    public class ReturnScriptCommand : ScriptCommand
    {
        public override string Name
        {
            get { return "return " + ScriptText; }
        }

        public override IEnumerable Execute(BranoniaScript scriptEngine, ScriptMachine machine)
        {
            if (!Enabled) yield break;

            object result = null;
            try
            {
                result = scriptEngine.Run(Program);
            }
            catch (Exception e)
            {
                Log.Instance.Exception(e);
            }
            machine.Result = result;
        }
    }
}
