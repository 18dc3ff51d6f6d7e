/*
 * Gives scripts access to scene objects by name: opacity, position, scale, rotation, visibility,
 * layer, drag receivers, images and collision tests. Timed setters apply the value at once when
 * the time is under 0.01 and return ScriptCommandState.Empty. Otherwise they start the object's
 * own animation component and return its state. Talk builds a script sequence on the speaking
 * object's TalkMachine and schedules it on ScriptFacade.ScriptScene. The per-scene record in
 * _talkObject lets SkipTalk and SkipGameTalk stop the sound that Talk started.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Branonia.Framework.Mathematics;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Components;
using Branonia.Framework.Objects.Models.Entities;
using Branonia.Framework.Objects.Models.Scenes;
using Branonia.Framework.Script;
using Branonia.Framework.Utilities;
using System.ComponentModel;

namespace Branonia.Framework.Objects.Models.ScriptFunctions
{
    public class Entity : ScriptExecutor
    {
        /// <summary>
        /// Maps a scene name to the name of the object that last started talking in it. Talk writes
        /// the entry, and the skip methods set it to null once they have stopped that sound.
        /// </summary>
        private Dictionary<string, String> _talkObject = new Dictionary<string, String>();

        public Entity(ScriptFacade scriptFacade)
            : base(scriptFacade)
        {
        }

        [Browsable(true)]
        public VisualObject Get(string objectName)
        {
            return ScriptFacade.GetObject(objectName);
        }

        [Browsable(true)]
        public ScriptCommandState Talk(string animationObject, string animationName, string talkObject, string talkName)
        {
            // Any sound still playing on the talking object is stopped first. The machine is then
            // reset so that its old command list is discarded before a new one is built.
            StopTalk(talkObject);
            var talkObj = ScriptFacade.GetObject(talkObject);
            var machine = talkObj.TalkMachine;
            machine.Reset();

            // The key is ScriptScene.Name, but SkipTalk reads Scene.Name and SkipGameTalk reads
            // Package.CurrentScene.Name, so a skip only finds this entry when those names match. A
            // second Talk in the same scene overwrites the entry instead of adding a duplicate
            // key.
            if (_talkObject.ContainsKey(ScriptFacade.ScriptScene.Name))
            {
                _talkObject[ScriptFacade.ScriptScene.Name] = talkObject;
            }
            else
            {
                _talkObject.Add(ScriptFacade.ScriptScene.Name, talkObject);
            }

            machine.Commands = new ScriptCommands();
            // The first native command raises the scene's StartTalk event. It then raises
            // StartGameTalk on the GUI scene: either Scene itself when it is a GuiScene, or the
            // Gui of the GameScene.
            machine.Commands.Add(new NativeCommand(() =>
            {
                if (ScriptFacade.Scene != null && ScriptFacade.Scene.StartTalk != null)
                {
                    ScriptFacade.Scene.StartTalk.Rise(ScriptFacade.ScriptScene);
                }

                var guiScene = ScriptFacade.Scene as GuiScene;
                if (guiScene == null)
                {
                    guiScene = (ScriptFacade.Scene as GameScene).Gui;
                }

                if (guiScene != null && guiScene.StartGameTalk != null)
                {
                    guiScene.StartGameTalk.Rise(guiScene);
                }
            }));
            // The commands below run in order. The talk sound is stopped again, and the optional
            // talk animation starts looping and unreversed. The talk sound plays with its state
            // stored in asyncResult. Then the animation stops, a 0.01 wait runs, the animation is
            // rewound to time 0, and the end-talk events fire.
            machine.Commands.Add(new ScriptCommand()
            {
                ScriptText =
                    "object.StopTalk (\"" +
                    talkObject + "\");",
            });

            // An empty or null animationObject skips all three animation commands, leaving only
            // the sound, the wait and the events.
            if (!string.IsNullOrEmpty(animationObject))
            {
                machine.Commands.Add(new ScriptCommand()
                {
                    ScriptText =
                        "animation.Play (\"" + animationObject + "\", \"" + animationName +
                        "\", false, true);",
                });
            }
            // The sound command uses talkObject and talkName, so the object that talks must own
            // the named sound.
            machine.Commands.Add(new ScriptCommand()
            {
                ScriptText =
                    "asyncResult = sound.Play(\"" + talkObject +
                    "\", \"" + talkName + "\", false);",
            });
            if (!string.IsNullOrEmpty(animationObject))
            {
                machine.Commands.Add(new ScriptCommand()
                {
                    ScriptText =
                        "animation.Stop (\"" + animationObject + "\", \"" + animationName +
                        "\");",
                });
            }
            // Like the sound command, the wait stores its state in asyncResult. Wait hooks into
            // ScriptFacade.ScriptScene updates.
            machine.Commands.Add(new ScriptCommand()
            {
                ScriptText =
                    "asyncResult = script.Wait(0.01);",
            });
            if (!string.IsNullOrEmpty(animationObject))
            {
                machine.Commands.Add(new ScriptCommand()
                {
                    ScriptText =
                        "animation.SetTime (\"" + animationObject + "\", \"" + animationName + "\", 0);",
                });
            }
            // Mirrors the opening native command: it raises EndTalk on the scene, then EndGameTalk
            // on the GUI scene found the same way.
            machine.Commands.Add(new NativeCommand(() =>
            {
                if (ScriptFacade.Scene != null && ScriptFacade.Scene.EndTalk != null)
                {
                    ScriptFacade.Scene.EndTalk.Rise(ScriptFacade.ScriptScene);
                }

                var guiScene = ScriptFacade.Scene as GuiScene;
                if (guiScene == null)
                {
                    guiScene = (ScriptFacade.Scene as GameScene).Gui;
                }

                if (guiScene != null && guiScene.EndGameTalk != null)
                {
                    guiScene.EndGameTalk.Rise(guiScene);
                }
            }));

            // The machine is handed to ScriptScene. The returned state follows the whole talk
            // sequence, not just the sound.
            return ScriptFacade.ScriptScene.AddScript(machine, null);
        }

        [Browsable(true)]
        public void SkipTalk()
        {
            // The sound is stopped with a fade of 0, and the entry is set to null. A second call
            // then finds null and does nothing.
            if (_talkObject.ContainsKey(ScriptFacade.Scene.Name) && _talkObject[ScriptFacade.Scene.Name] != null)
            {
                ScriptFacade.Sound.Stop(_talkObject[ScriptFacade.Scene.Name], 0);
                _talkObject[ScriptFacade.Scene.Name] = null;
            }
        }

        [Browsable(true)]
        public void SkipGameTalk()
        {
            if (_talkObject.ContainsKey(ScriptFacade.Package.CurrentScene.Name) && _talkObject[ScriptFacade.Package.CurrentScene.Name] != null)
            {
                var scriptScene = ScriptFacade.ScriptScene;

                // ScriptScene is switched to the package's current scene while the sound stops.
                // The earlier value is put back afterwards, so later script calls keep their own
                // scene.
                ScriptFacade.ScriptScene = ScriptFacade.Package.FindSceneByName(ScriptFacade.Package.CurrentScene.Name);

                ScriptFacade.Sound.Stop(_talkObject[ScriptFacade.Package.CurrentScene.Name], 0);
                _talkObject[ScriptFacade.Package.CurrentScene.Name] = null;

                ScriptFacade.ScriptScene = scriptScene;
            }
        }

        [Browsable(true)]
        public void StopTalk(string talkObject)
        {
            ScriptFacade.Sound.Stop(talkObject, 0);
        }

        [Browsable(true)]
        public ScriptCommandState SetOpacity(string objectName, float value, float time)
        {
            var obj = ScriptFacade.GetObject(objectName);

            // Times under 0.01 count as instant. For example, SetOpacity("a", 0.5, 0) sets ColorA
            // and raises Changed without starting AlphaAnimation.
            if (time < 0.01f)
            {
                obj.ColorA = value;
                obj.RiseChanged();
                return ScriptCommandState.Empty;
            }
            else
            {
                obj.AlphaAnimation.SetAlpha(value, time);
                return obj.AlphaAnimation.StartAsync();
            }
        }

        [Browsable(true)]
        public ScriptCommandState SetPosition(string objectName, float x, float y, float z, float time)
        {
            var obj = ScriptFacade.GetObject(objectName);
            if (time < 0.01f)
            {
                obj.PositionX = x;
                obj.PositionY = y;
                obj.PositionZ = z;
                obj.RiseChanged();
                return ScriptCommandState.Empty;
            }

            obj.TranslateAnimation.SetTranslate(new Vector(x, y, z), time);
            // SetTranslate has already stored the new target. If the translation is running, its
            // current state is returned and no second start is made.
            if (obj.TranslateAnimation.Executing)
            {
                return obj.TranslateAnimation.GetState();
            }
            else
            {
                return obj.TranslateAnimation.StartAsync();
            }
        }

        [Browsable(true)]
        public void AddDragReceiver(string objectName, string receiverName)
        {
            var obj = ScriptFacade.GetObject<VisualControl>(objectName);
            var receiver = ScriptFacade.GetObject(receiverName);
            // A receiver is added by name only. Calling this twice with the same name adds two
            // entries.
            obj.DragReceivers.Add(new DragReceiver() { ObjectName = receiverName });
        }

        [Browsable(true)]
        public void SetDragReceivers(string objectName, ArrayList receiverNames)
        {
            var obj = ScriptFacade.GetObject<VisualControl>(objectName);
            // The list is cleared first, so the receivers end up being exactly the given names.
            // Each item is turned into a string with ToString.
            obj.DragReceivers.Clear();
            foreach (var r in receiverNames)
            {
                var receiverName = r.ToString();
                var receiver = ScriptFacade.GetObject(receiverName);
                obj.DragReceivers.Add(new DragReceiver() { ObjectName = receiverName });
            }
        }

        [Browsable(true)]
        public void SetVisible(string objectName, bool value)
        {
            var obj = ScriptFacade.GetObject(objectName);
            obj.Visible = value;
            obj.RiseChanged();
        }

        [Browsable(true)]
        public void SetParent(string objectName, string parentName)
        {
            var obj = ScriptFacade.GetObject(objectName);
            var layer = ScriptFacade.GetLayer(parentName);

            // The object leaves both its parent and its layer before it is added to the layer
            // found by parentName, so it ends up with one owner.
            if (obj.Parent != null)
            {
                obj.Parent.RemoveObject(obj);
            }
            if (obj.Layer != null)
            {
                obj.Layer.RemoveObject(obj);
            }
            layer.AddObject(obj);
        }

        [Browsable(true)]
        public void SetLayer(string objectName, string layerPath)
        {
            var obj = ScriptFacade.GetObject(objectName);
            var layer = ScriptFacade.GetLayer(layerPath);

            obj.Layer.RemoveObject(obj);
            layer.AddObject(obj);
        }

        [Browsable(true)]
        public void SetEnabled(string objectName, bool value)
        {
            var obj = ScriptFacade.GetObject(objectName);
            obj.Enabled = value;
        }

        [Browsable(true)]
        public ScriptCommandState SetScale(string objectName, float value, float time)
        {
            var obj = ScriptFacade.GetObject(objectName);

            if (time < 0.01f)
            {
                obj.ScaleX = value;
                obj.ScaleY = value;
                // Uniform scale sets only X and Y. Z is always reset to 1, both here and in the
                // animated branch.
                obj.ScaleZ = 1;
                obj.RiseChanged();
                return ScriptCommandState.Empty;
            }
            else
            {
                obj.ScaleAnimation.SetScale(new Vector(value, value, 1), time);
                return obj.ScaleAnimation.StartAsync();
            }
        }

        [Browsable(true)]
        public void Reset(string objectName)
        {
            var obj = ScriptFacade.GetObject(objectName);
            obj.Reset();
            obj.RiseChanged();
        }

        [Browsable(true)]
        public ScriptCommandState SetScaleXY(string objectName, float x, float y, float time)
        {
            var obj = ScriptFacade.GetObject(objectName);

            if (time < 0.01f)
            {
                obj.ScaleX = x;
                obj.ScaleY = y;
                obj.ScaleZ = 1;
                obj.RiseChanged();
                return ScriptCommandState.Empty;
            }
            else
            {
                obj.ScaleAnimation.SetScale(new Vector(x, y, 1), time);
                return obj.ScaleAnimation.StartAsync();
            }
        }

        [Browsable(true)]
        public ScriptCommandState SetRotation(string objectName, float value, float time)
        {
            // Rotation is always animated. A time below 0.01 is raised to 0.01, so
            // SetRotation("a", 90, 0) turns over 0.01.
            if (time < 0.01f)
            {
                time = 0.01f;
            }

            var obj = ScriptFacade.GetObject(objectName);
            obj.RotateAnimation.SetRotate(value, time);
            return obj.RotateAnimation.StartAsync();
        }

        [Browsable(true)]
        public void SetHighlighted(string objectName, bool value)
        {
            var obj = ScriptFacade.GetObject(objectName);
            obj.HighLighted = value;
            obj.RiseChanged();
        }

        [Browsable(true)]
        public void SetImage(string objectName, string imageComponent)
        {
            var item = ScriptFacade.GetObject<SpriteItem>(objectName);
            var component = ScriptFacade.FindComponent<SpriteImage>(item, imageComponent);
            item.SpriteImage = component.Name;
            item.RiseChanged();
        }

        [Browsable(true)]
        public void SetInteractive(string objectName, bool value)
        {
            var obj = ScriptFacade.GetObject(objectName);
            obj.UserInteractions = value;
            // Changed is raised only when interaction is turned on. Turning it off just sets the
            // flag.
            if (value)
            {
                obj.RiseChanged();
            }
        }

        [Browsable(true)]
        public float GetOpacity(string objectName)
        {
            var obj = ScriptFacade.GetObject(objectName);
            // The cast to float happens before the division, so an alpha byte of 128 gives about
            // 0.502 rather than 0.
            return (float)obj.Color.A / 255;
        }

        [Browsable(true)]
        public bool IsVisible(string objectName)
        {
            var obj = ScriptFacade.GetObject(objectName);
            return obj.Visible;
        }

        [Browsable(true)]
        public bool AreCollided(string object1Name, string object2Name)
        {
            var obj = ScriptFacade.GetObject(object1Name);
            var obj2 = ScriptFacade.GetObject(object2Name);
            // Both colliders are updated from the current transforms before the test, so movement
            // made earlier in the same frame is counted.
            obj.UpdateCollider();
            obj2.UpdateCollider();
            return obj.Collider.HasCollision(obj2.Collider);
        }
    }
}
