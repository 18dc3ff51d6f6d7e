/*
 * Delegate type for a parameterless command that returns a ScriptCommandState when invoked.
 */
using Branonia.Framework.Script;


namespace Branonia.Framework.Objects
{
	public delegate ScriptCommandState AsyncCommand();
}
