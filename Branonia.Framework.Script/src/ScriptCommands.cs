/*
 * Holds an ordered list of child commands and runs them one after another as a single step
 * sequence, keeping each child's Commands link pointing back to this list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Branonia.Framework.Script
{
    public class ScriptCommands : ScriptCommand
    {
        public List<ScriptCommand> Childs = new List<ScriptCommand>();

        public ScriptCommands()
        {
        }

        public ScriptCommands(string name)
        {
            DisplayName = name;
            Enabled = true;
        }

        public void InsertAfter(ScriptCommand at, ScriptCommand command)
        {
            command.Commands = this;

            // If at is not in the list, IndexOf gives -1 and the command is inserted at the front.
            int index = Childs.IndexOf(at);
            Childs.Insert(index + 1, command);
        }

        public void InsertBefore(ScriptCommand at, ScriptCommand command)
        {
            command.Commands = this;

            int index = Childs.IndexOf(at);
            // An at that is missing gives index -1, which makes Insert throw.
            Childs.Insert(index, command);
        }

        public void Add(ScriptCommand command)
        {
            command.Commands = this;
            Childs.Add(command);
        }

        public void Remove(ScriptCommand command)
        {
            command.Commands = null;
            Childs.Remove(command);
        }


        public override IEnumerable Execute(BranoniaScript scriptEngine, ScriptMachine machine)
        {
            if (Enabled)
            {
                // Iterates a copied array, so adding or removing children during a run does not
                // disturb the loop; each child is reset first so state left from a previous pass
                // is not reused.
                foreach (var child in this.GetChilds())
                {
                    child.Reset();
                    foreach (var step in child.Execute(scriptEngine, machine) )
                        yield return step;
                }
            }
        }

        public override ScriptCommand[] GetChilds()
        {
            return Childs.ToArray();
        }
    }
}
