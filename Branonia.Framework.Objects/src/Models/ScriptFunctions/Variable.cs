using System.ComponentModel;

namespace Branonia.Framework.Objects.Models.ScriptFunctions
{
    /// <summary>
    /// Script access to package variables.
    /// </summary>
    public class Variable : ScriptExecutor
    {
        public Variable(ScriptFacade scriptFacade) : base(scriptFacade)
        {
        }

        /// <summary>
        /// Each set triggers a save right away, so ten SetValue calls write the variables ten
        /// times.
        /// </summary>
        [Browsable(true)]
        public void SetValue(string name, object value)
        {
            ScriptFacade.Package.SetVariable(name, value);
            Save();
        }

        [Browsable(true)]
        public object GetValue(string name)
        {
            return ScriptFacade.Package.GetVariable(name);
        }

        [Browsable(true)]
        public void Save()
        {
            ScriptFacade.Package.SaveVariables();
        }

        [Browsable(true)]
        public void Load()
        {
            ScriptFacade.Package.LoadVariables();
        }
    }
}
