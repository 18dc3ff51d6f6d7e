/*
 * Base type that keeps the ScriptFacade passed to its constructor for derived executors to use.
 */
using Branonia.Framework.Rendering;
using Branonia.Framework.Script;

namespace Branonia.Framework.Objects.Models.ScriptFunctions
{
	public class ScriptExecutor
	{
		protected ScriptFacade ScriptFacade;
		public ScriptExecutor(ScriptFacade scriptFacade)
		{
			ScriptFacade = scriptFacade;
		}
	}
}
