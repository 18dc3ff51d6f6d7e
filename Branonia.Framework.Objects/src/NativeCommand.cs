/*
 * Wraps delegates as script commands that a ScriptMachine steps through. The async form polls the
 * state its delegate returns, yielding each step until that state stops executing. The plain form
 * runs its action once.
 */
using System;
using System.Collections;
using Branonia.Framework.Script;

namespace Branonia.Framework.Objects
{
	public class NativeAsyncCommand : ScriptCommand
	{
		private readonly AsyncCommand _action;

		public NativeAsyncCommand(AsyncCommand action)
		{
			_action = action;
		}

		public override IEnumerable Execute(BranoniaScript scriptEngine, ScriptMachine machine)
		{
            // The delegate runs on the first advance of the enumerator, not when Execute is
            // called.
            ScriptCommandState state = _action();
            while (state.IsExecuting)
            {
                yield return 0;
            }
		}

	}

    public class NativeCommand : ScriptCommand
    {
        private readonly Action _action;

        public NativeCommand(Action action)
        {
            _action = action;
        }

        private int DoAction()
        {
            _action();
            return 0;
        }

        public override IEnumerable Execute(BranoniaScript scriptEngine, ScriptMachine machine)
        {
            // The yielded 0 is a placeholder step value; the action runs during this first and
            // only step.
            yield return DoAction();
        }
    }
}
