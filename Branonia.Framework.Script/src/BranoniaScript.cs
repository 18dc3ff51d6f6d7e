/*
 * Wraps one Jint engine so script commands can run JavaScript text against shared global state.
 * SetObject exposes host objects under a name, Compile only wraps text in a BranoniaProgram, and
 * Run hands that text to the engine. Because the engine lives as long as the wrapper, variables
 * set by one Run stay visible to later runs.
 */
using Jint;
using Jint.Debugger;
using Jint.Expressions;
using Branonia.Framework.Utilities;

namespace Branonia.Framework.Script
{
    public class BranoniaScript
    {
        private readonly JintEngine _jint = new JintEngine();

        public BranoniaScript()
        {
            // Lifts Jint's permission checks for every script this engine runs.
            _jint.DisableSecurity();
            _jint.SetDebugMode(false);
        }

        private void JintOnStep(object sender, DebugInformation debugInformation)
        {
            Log.Instance.Message("executing js: " + debugInformation.CurrentStatement.Source.Code);
        }

        public void SetObject(string name, object value)
        {
            _jint.SetParameter(name, value);
        }

        /// <summary>
        /// Parses and runs the text on every call; the Program field of BranoniaProgram is never used
        /// here.
        /// </summary>
        public object Run(BranoniaProgram program)
        {
            return _jint.Run(program.ScriptText);
        }

        public BranoniaProgram Compile(string scriptText)
        {
            return new BranoniaProgram(scriptText);
        }
    }

    public class BranoniaProgram
    {
        private readonly string _scriptText;
        public Program Program;

        internal BranoniaProgram(string scriptText)
        {
            _scriptText = scriptText;
        }

        internal string ScriptText
        {
            get { return _scriptText; }
        }
    }
}
