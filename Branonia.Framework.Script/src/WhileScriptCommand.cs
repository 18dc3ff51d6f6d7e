/*
 * A command list that repeats its children while a JavaScript condition is true, re-evaluating the
 * condition before every pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Branonia.Framework.Utilities;

namespace Branonia.Framework.Script
{
    public class WhileScriptCommand : ScriptCommands
    {
        public override string Name
        {
            get { return "while (" + ScriptText + ")"; }
        }
        public override IEnumerable Execute(BranoniaScript scriptEngine, ScriptMachine machine)
        {
            if (Enabled)
            {
                object result=null;
                do
                {
                    result = null;
                    try
                    {
                        result = scriptEngine.Run(base.Program);
                    }
                    catch (Exception e)
                    {
                        Log.Instance.Exception(e);
                    }

                    // Only a boolean true runs the body; false, a non-bool value or a thrown
                    // condition ends the loop. Each child is reset before it runs, so an async
                    // command inside the body starts over on each pass instead of reusing the
                    // previous pass's state.
                    if (result is bool && (bool)result)
                    {
                        foreach (var child in this.GetChilds())
                        {
                            child.Reset();
                            foreach (var step in child.Execute(scriptEngine, machine))
                            {
                                yield return step;
                            }
                        }
                    }
                    else
                        yield break;

                } while (true);
            }
        }
    }
}
