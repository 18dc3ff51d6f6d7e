using System.ComponentModel;
using Branonia.Framework.Objects.Models.Entities;

namespace Branonia.Framework.Objects.Models.ScriptFunctions
{
    /// <summary>
    /// Script command that sets the text of a TextItem found by name.
    /// </summary>
    public class Text : ScriptExecutor
    {
        public Text(ScriptFacade scriptFacade) : base(scriptFacade)
        {
        }

        [Browsable(true)]
        public void SetText(string objectName, object text)
        {
            var o = ScriptFacade.GetObject<TextItem>(objectName);

            // Any value is accepted and converted with ToString, so SetText("score", 42) shows
            // "42"; a null value throws NullReferenceException.
            o.Text = text.ToString();
            o.RiseChanged();
        }
    }
}
