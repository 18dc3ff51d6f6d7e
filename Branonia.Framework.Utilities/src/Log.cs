/*
 * Routes log text to subscribers through one shared instance. Message, Warning and Error each
 * raise their own handler and then AnyLogHandler with the same text, so a listener on
 * AnyLogHandler sees every entry. Error(object) and Exception both pass through Error(string,
 * string), the only path that carries a stack trace.
 */
using System;
using System.ComponentModel;

namespace Branonia.Framework.Utilities
{
    public class Log
    {
        #region Instance

        /// <summary>
        /// Lazy in its default mode builds the single instance on first access, once even if
        /// threads race, and the private constructor stops other code from making more.
        /// </summary>
        private static readonly Lazy<Log> _instance = new Lazy<Log>(() => new Log());

        public static Log Instance
        {
            get { return _instance.Value;}
        }

        #endregion

        #region Log Handlers

        /// <summary>
        /// These are public delegate fields rather than events, so any caller can replace or invoke
        /// them as well as attach with +=.
        /// </summary>
        public EventHandler<MessageEventArgs> MessageHandler;
        public EventHandler<MessageEventArgs> WarningHandler;
        public EventHandler<MessageEventArgs> ErrorHandler;
        public EventHandler<MessageEventArgs> AnyLogHandler;

        #endregion

        /// <summary>
        /// Null becomes an empty string, so handlers never receive a null Value.
        /// </summary>
        string ObjectToString(object value)
        {
            return value != null ? value.ToString() : string.Empty;
        }

        Log()
        {
        }

        [Browsable(true)]
        public void Message(object value)
        {
            // Each handler gets its own args object, and if MessageHandler throws, AnyLogHandler
            // is not reached.
            if (MessageHandler != null)
                MessageHandler(this, new MessageEventArgs(ObjectToString(value), string.Empty));

            if (AnyLogHandler != null)
                AnyLogHandler(this, new MessageEventArgs(ObjectToString(value), string.Empty));
        }

        [Browsable(true)]
        public void Warning(object value)
        {
            if (WarningHandler != null)
                WarningHandler(this, new MessageEventArgs(ObjectToString(value), string.Empty));

            if (AnyLogHandler != null)
                AnyLogHandler(this, new MessageEventArgs(ObjectToString(value), string.Empty));        
        }

        [Browsable(true)]
        public void Error(object value)
        {
            Error(ObjectToString(value), string.Empty);
        }

        public void Error(string value, string stackTrace)
        {
            if (ErrorHandler != null)
                ErrorHandler(this, new MessageEventArgs(value, stackTrace));

            if(AnyLogHandler != null)
                AnyLogHandler(this, new MessageEventArgs(value, stackTrace));
        }
        
        public void Exception(Exception e)
        {
            Error(e.Message, e.StackTrace);
        }
    }

    public class MessageEventArgs : EventArgs
    {
        public string Value { get; private set; }
        public string StackTrace { get; private set; }

        public MessageEventArgs(string value, string stackTrace)
        {
            Value = value;
            StackTrace = stackTrace;
        }
    }
}
