/*
 * Drives a command tree one step per DoStep call and holds the value a return command sets, plus
 * an opaque context object.
 */
using System.Collections;
using System.Collections.Generic;

namespace Branonia.Framework.Script
{
    public class ScriptMachine
    {
        public IEnumerator ActualStep;

        public ScriptCommands Commands = new ScriptCommands();
        public object Result;

        private object _context;

        public object GetContext()
        {
            return _context;
        }

        public void SetContext(object context)
        {
            _context = context;
        }

        /// <summary>
        /// The first call only creates the enumerator and returns true; each later call advances
        /// one step. It returns false and clears ActualStep once Result is set or the steps run
        /// out, so a further call starts over from the first command.
        /// </summary>
        public bool DoStep(BranoniaScript scriptEngine)
        {
            if (Result != null)
            {
                ActualStep = null;
                return false;
            }

            if (ActualStep == null)
            {
                ActualStep = Execute(scriptEngine).GetEnumerator();
            }
            else if (!ActualStep.MoveNext())
            {
                ActualStep = null;
                return false;
            }

            return true;
        }

        public void Reset()
        {
            ActualStep = null;
            Result = null;
            if (Commands == null)
            {
                Commands = new ScriptCommands();
            }
            Commands.Reset();
        }
        public IEnumerable Execute(BranoniaScript scriptEngine)
        {
            return Commands.Execute(scriptEngine, this);
        }
    }
}
