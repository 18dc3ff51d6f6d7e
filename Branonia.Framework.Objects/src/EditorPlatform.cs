/*
 * Editor-side IPlatform: the platform value comes from settings, OpenUrl does nothing, and Exit
 * invokes the static OnExit handler, if one is set, with null sender and arguments.
 */
using System;
using Branonia.Framework.Utilities;

namespace Branonia.Framework.Objects
{
    public class EditorPlatform : IPlatform
    {
        public EventHandler BackPressed { get; set; }

        public Platform Platform
        {
            get { return Settings.Default.Platform; }
        }

        public void OpenUrl(string url)
        {
        }

        public static EventHandler OnExit { get; set; }

        public void Exit()
        {
            if (OnExit != null)
            {
                OnExit(null, null);
            }
        }
    }
}
