/*
 * Provides script-level timing and action dispatch. Wait returns a state that stays executing
 * until enough scene update time has passed. RiseGameAction and RiseGuiAction look up a named
 * action on the current GameScene or its Gui event bus. They raise it with the script's
 * parameters.
 */
using Branonia.Framework.Objects.Models.Scenes;
using Branonia.Framework.Script;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace Branonia.Framework.Objects.Models.ScriptFunctions
{
    public class Script : ScriptExecutor
    {
        [Browsable(true)]
        public Script(ScriptFacade scriptFacade)
            : base(scriptFacade)
        {
        }

        [Browsable(true)]
        public ScriptCommandState Wait(float time)
        {
            // Each call uses a new Waiter, so several waits can run at once, each with its own
            // counter and state.
            var waiter = new Waiter();
            return waiter.Wait(time, ScriptFacade.ScriptScene);
        }

        [Browsable(true)]
        public void RiseGameAction(string name, ArrayList parameters)
        {
            // Actions are raised only while the current scene is a GameScene. With any other
            // scene, the call returns without error.
            var scene = ScriptFacade.Package.CurrentScene as GameScene;

            if (scene == null)
            {
                return;
            }

            // The first entry with a matching ActionName is used, so any later entries with the
            // same name are never raised.
            var ev = scene.EventBus.FirstOrDefault(e => e.ActionName == name);

            if (ev != null)
            {
                // The handler receives the scene and a dictionary whose only key, "params", holds
                // the script's list unchanged.
                ev.EventHandler.Rise(scene, new Dictionary<string, object>() { { "params", parameters } });
            }
            else
            {
                // An unknown action name is an error, unlike a scene that is not a GameScene.
                throw new ScriptException(string.Format("Action {0} not found in GameEventBus", name));
            }
        }

        [Browsable(true)]
        public void RiseGuiAction(string name, ArrayList parameters)
        {
            var scene = ScriptFacade.Package.CurrentScene as GameScene;

            if (scene == null)
            {
                return;
            }

            var guiScene = scene.Gui;
            var ev = guiScene.EventBus.FirstOrDefault(e => e.ActionName == name);

            if (ev != null)
            {
                ev.EventHandler.Rise(guiScene, new Dictionary<string, object>() { { "params", parameters } });
            }
            else
            {
                throw new ScriptException(string.Format("Action {0} not found in GuiEventBus", name));
            }
        }
    }
}
