/*
 * Base command that runs one JavaScript snippet and can keep the machine waiting on asynchronous
 * work. Execute declares asyncResult, runs the snippet, then reads asyncResult back; if the
 * snippet stored a ScriptCommandState that is still executing, the command yields once per poll
 * until it finishes. The cached state keeps the snippet from running twice, so Reset must be
 * called before each new run, which ScriptCommands does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Branonia.Framework.Utilities;

namespace Branonia.Framework.Script
{
    public class ScriptCommand
    {
        public ScriptCommands Commands;
        public string DisplayName;
        public bool IsExecuting;
        /// <summary>
        /// State read from asyncResult; while it is non-null, Execute only polls it instead of
        /// rerunning the script.
        /// </summary>
        public ScriptCommandState scriptResult;

        public ScriptCommand()
        {
            Enabled = true;
        }

        public bool Enabled { get; set; }

        public string Id = Guid.NewGuid().ToString();

        /// <summary>
        /// Shared by all commands and run before and after each snippet to declare and then read
        /// the global asyncResult.
        /// </summary>
        public static BranoniaProgram declareAsyncResult = new BranoniaProgram("var asyncResult;");
        public static BranoniaProgram returnAsyncResult = new BranoniaProgram("asyncResult;");

        protected BranoniaProgram Program = new BranoniaProgram("");

        /// <summary>
        /// Fastest and slowest snippet run times in milliseconds, kept across all commands; a run
        /// that throws is not measured.
        /// </summary>
        public static int MaxTime = 0;
        public static int MinTime = int.MaxValue;

        public virtual IEnumerable Execute(BranoniaScript scriptEngine, ScriptMachine machine)
        {
            if (Enabled)
            {
                while (true)
                {
                    if (scriptResult == null)
                    {
                        try
                        {
                            int start = Environment.TickCount;
                            scriptEngine.Run(declareAsyncResult);
                            scriptEngine.Run(Program);
                            scriptResult = scriptEngine.Run(returnAsyncResult) as ScriptCommandState;
                            int end = Environment.TickCount;
                            if (MaxTime < (end - start))
                                MaxTime = (end - start);
                            if (MinTime > (end - start))
                                MinTime = (end - start);
                        }
                        catch (Exception e)
                        {
                            Log.Instance.Error("Script: \n\r" + Program.ScriptText + "\n\rfalled with exception:\n\r" + e.Message, e.StackTrace);
                        }
                    }

                    // Example: a snippet sets asyncResult to a state whose IsExecuting is true;
                    // each pass yields one step, and once it turns false the next pass ends. A
                    // thrown snippet leaves scriptResult null and ends at once.
                    if (scriptResult != null && scriptResult.IsExecuting)
                    {
                        yield return Continue();
                    }
                    else
                        yield break;
                }
            }
        }

        public IEnumerable Continue()
        {
            yield return 0;
        }

        public void Reset()
        {
            scriptResult = null;
            foreach (var child in this.GetChilds())
                child.Reset();
        }

        public string ScriptText
        {
            get { return Program.ScriptText; }
            set
            {
                if (Program != null && Program.ScriptText == value)
                    return;

                Program = new BranoniaProgram(value);
            }
        }

        public virtual string Name
        {
            get
            {
                if (DisplayName != null)
                    return DisplayName;
                if (string.IsNullOrEmpty(ScriptText))
                    return "<empty>";

                // For example, the text "a=1\nb=2" is shown as "a=1  b=2".
                return ScriptText.Replace("\n", "  ");
            }
        }

        public void Remove()
        {
            if (Commands != null)
            {
                Commands.Remove(this);
            }
        }

        public virtual ScriptCommand[] GetChilds()
        {
            return new ScriptCommand[] { };
        }
    }
}
