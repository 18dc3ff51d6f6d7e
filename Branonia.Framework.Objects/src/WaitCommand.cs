/*
 * Pauses a script, yielding once per step, until the given state stops executing; an already
 * finished state yields nothing.
 */
using System.Collections;
using Branonia.Framework.Script;

namespace Branonia.Framework.Objects
{
	public class WaitCommand : ScriptCommand
	{
		private readonly ScriptCommandState _state;

		public WaitCommand(ScriptCommandState state)
		{
			_state = state;
		}

		public override IEnumerable Execute(BranoniaScript scriptEngine, ScriptMachine machine)
		{
			while (_state.IsExecuting)
			{
				yield return 0;
			}
		}
	}
}
