/*
 * Counts scene update time until a timeout passes, and exposes this through one
 * ScriptCommandState. Wait resets the counter, marks the state executing and subscribes to the
 * scene's UpdateHandler. The handler adds each frame's time and clears the state at the timeout.
 * For example, a 0.5 timeout with 0.2 frames ends on the third update, at 0.6.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Branonia.Framework.Objects.Models.Abstracts;
using Branonia.Framework.Objects.Models.Resources;
using Branonia.Framework.Objects.Models.Scenes;
using Branonia.Framework.Script;

namespace Branonia.Framework.Objects.Models.ScriptFunctions
{
    internal class Waiter : BasicObject
    {
        private BasicScene _scene;
        private float _timeout;
        private float _actualTime;
        private readonly ScriptCommandState _waitState = new ScriptCommandState();

        public Waiter()
        {
            _actualTime = 0;
        }

        [Browsable(true)]
        public ScriptCommandState Wait(float timeout, BasicScene scene)
        {
            _scene = scene;
            // With a null scene, no subscription is made and the state is returned as it is.
            if (scene != null)
            {
                _actualTime = 0;
                _timeout = timeout;
                _waitState.IsExecuting = true;
                // Unsubscribing first keeps the handler attached only once when the same Waiter is
                // reused.
                scene.UpdateHandler -= ActualSceneOnUpdateHandler;
                scene.UpdateHandler += ActualSceneOnUpdateHandler;
            }
            return _waitState;
        }

        private void ActualSceneOnUpdateHandler(object sender, UpdateArgs e)
        {
            _actualTime += e.Time;
            if (_actualTime >= _timeout)
            {
                _waitState.IsExecuting = false;
                // The handler detaches itself, so the state is not touched again after the
                // timeout.
                _scene.UpdateHandler -= ActualSceneOnUpdateHandler;
            }
        }

        public override DataPackage Package
        {
            get { return null; }
        }

        public override IEnumerable<Resource> GetResources()
        {
            return new Resource[]{};
        }
    }
}
