/*
 * Runs script text through a ScriptMachine on a BranoniaScript engine and checks the calls it
 * makes on a Recorder, which is exposed to scripts as "rec". Commands are queued in order, and
 * each DoStep call advances the machine. DoStep returns false once nothing is left to run, so test
 * loops cap their step count and a machine that never finishes fails the test instead of hanging.
 * The tests cover if/while/return flow, waiting on an asyncResult across steps, keeping that wait
 * local to its machine, and passing a script array to an ArrayList parameter.
 */
using System.Collections;
using System.Collections.Generic;
using Branonia.Framework.Script;
using Xunit;

namespace Branonia.Tests
{
	public class ScriptTests
	{
		public class Recorder
		{
			public List<object> Calls = new List<object>();

			/// <summary>
			/// IsExecuting starts true, so a script that stores Pending in asyncResult keeps its
			/// machine waiting until the test clears the flag.
			/// </summary>
			public ScriptCommandState Pending = new ScriptCommandState { IsExecuting = true };

			public void Add(object value)
			{
				Calls.Add(value);
			}

			public int Count(ArrayList items)
			{
				return items.Count;
			}

			public ScriptCommandState Wait()
			{
				return Pending;
			}
		}

		private static ScriptCommand Command(string text)
		{
			return new ScriptCommand { ScriptText = text };
		}

		[Fact]
		public void MachineRunsIfWhileAndReturnThroughTheScriptEngine()
		{
			var engine = new BranoniaScript();
			var recorder = new Recorder();
			engine.SetObject("rec", recorder);

			var machine = new ScriptMachine();
			machine.Commands.Add(Command("var i = 0;"));
			var loop = new WhileScriptCommand { ScriptText = "i < 3" };
			loop.Add(Command("rec.Add(i); i = i + 1;"));
			machine.Commands.Add(loop);
			var branch = new IfScriptCommand { ScriptText = "i == 3" };
			branch.IfTrue.Add(Command("rec.Add('then');"));
			branch.IfFalse.Add(Command("rec.Add('else');"));
			machine.Commands.Add(branch);
			machine.Commands.Add(new ReturnScriptCommand { ScriptText = "'done'" });

			var steps = 0;
			// The steps < 100 guard ends the loop even if DoStep never returns false.
			while (machine.DoStep(engine) && steps < 100)
				steps++;

			// Script numbers arrive as doubles. The loop body records i = 0, 1 and 2, then stops
			// at i == 3, so the if takes its true branch and "else" is never recorded.
			Assert.Equal(new object[] { 0d, 1d, 2d, "then" }, recorder.Calls);
			Assert.Equal("done", machine.Result);
		}

		[Fact]
		public void CommandWaitsOnItsAsyncResultAcrossSteps()
		{
			var engine = new BranoniaScript();
			var recorder = new Recorder();
			engine.SetObject("rec", recorder);

			var machine = new ScriptMachine();
			machine.Commands.Add(Command("asyncResult = rec.Wait();"));
			machine.Commands.Add(Command("rec.Add('resumed');"));

			// Each step during the wait reports more work, but the second command must not run
			// yet.
			Assert.True(machine.DoStep(engine));
			Assert.True(machine.DoStep(engine));
			Assert.True(machine.DoStep(engine));
			Assert.Empty(recorder.Calls);

			recorder.Pending.IsExecuting = false;
			while (machine.DoStep(engine))
			{
			}

			Assert.Equal(new object[] { "resumed" }, recorder.Calls);
		}

		[Fact]
		public void AsyncResultOfAnEarlierCommandIsNotReadBackByTheNext()
		{
			var engine = new BranoniaScript();
			var recorder = new Recorder();
			engine.SetObject("rec", recorder);
			var waiting = new ScriptMachine();
			waiting.Commands.Add(Command("asyncResult = rec.Wait();"));
			// This machine is left waiting on an unfinished asyncResult of the same engine.
			waiting.DoStep(engine);
			waiting.DoStep(engine);

			var other = new ScriptMachine();
			other.Commands.Add(Command("rec.Add(1);"));
			other.Commands.Add(Command("rec.Add(2);"));
			var steps = 0;
			while (other.DoStep(engine) && steps < 10)
				steps++;

			Assert.Equal(new object[] { 1d, 2d }, recorder.Calls);
			// steps rises only while DoStep returns true, so 1 means both commands ran in two
			// steps, with no wait inherited from the other machine.
			Assert.Equal(1, steps);
		}

		[Fact]
		public void ScriptArrayReachesAnArrayListParameter()
		{
			var engine = new BranoniaScript();
			engine.SetObject("rec", new Recorder());

			// The three-element script array reaches Count as an ArrayList, and the count comes
			// back as the double 3.
			Assert.Equal(3d, engine.Run(engine.Compile("rec.Count(['a', 1, true]);")));
			Assert.Equal(true, engine.Run(engine.Compile("1 < 2")));
		}
	}
}
