/*
 * Lets a script report asynchronous work: while IsExecuting is true, the owning command keeps
 * yielding.
 */
using System;

namespace Branonia.Framework.Script
{
    public class ScriptCommandState
    {
        public static ScriptCommandState Empty = new ScriptCommandState {IsExecuting = false};
        public Action Callback;
        private bool _isExecuting;

        public virtual bool IsExecuting
        {
            get { return _isExecuting; }
            set
            {
                if (_isExecuting == value)
                    return;

                _isExecuting = value;

                // execute the rest of the script
                if (!value && Callback != null)
                {
                    // The callback is cleared before it runs, so it fires once per change to
                    // false, and a new callback set inside it is kept.
                    Action callback = Callback;
                    Callback = null;
                    callback();
                }
            }
        }
    }
}
