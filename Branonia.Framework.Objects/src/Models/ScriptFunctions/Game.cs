/*
 * Lets scripts reach platform services and package state: platform name, opening links, exiting,
 * and the current scene's name, highlighting, loading and pausing. Platform calls go through
 * BranoniaContext.Platform. Scene calls go through ScriptFacade.Package.
 */
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Script;
using System.ComponentModel;

namespace Branonia.Framework.Objects.Models.ScriptFunctions
{
    public class Game : ScriptExecutor
    {
        public Game(ScriptFacade scriptFacade)
            : base(scriptFacade)
        {
        }

        [Browsable(true)]
        public string GetPlatform()
        {
            return BranoniaContext.Platform.Platform.ToString();
        }

        [Browsable(true)]
        public void OpenUrl(string url)
        {
            BranoniaContext.Platform.OpenUrl(url);
        }

        [Browsable(true)]
        public void Exit()
        {
            BranoniaContext.Platform.Exit();
        }

        [Browsable(true)]
        public string GetSceneName()
        {
            return ScriptFacade.Package.CurrentScene.Name;
        }

        [Browsable(true)]
        public void EnableHighlighting(bool value)
        {
            ScriptFacade.Package.EnableHighlighting = value;
        }

        [Browsable(true)]
        public void LoadScene(string sceneName)
        {
            // Loading a scene only sets CurrentScene to the scene found by name. The Package
            // property decides what happens after the switch.
            ScriptFacade.Package.CurrentScene = ScriptFacade.GetScene(sceneName);
        }

        [Browsable(true)]
        public void SetPause(bool value)
        {
            // Pausing needs a current scene and throws ScriptException without one. A value of
            // true pauses and false resumes.
            if (ScriptFacade.Package.CurrentScene == null)
            {
                throw new ScriptException("No current scene");
            }
            if (!value)
            {
                ScriptFacade.Package.CurrentScene.Resume();
            }
            else
            {
                ScriptFacade.Package.CurrentScene.Pause();
            }
        }
    }
}
