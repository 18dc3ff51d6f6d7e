/*
 * Thrown by ScriptFacade lookups when a named item is missing.
 */
using System;

namespace Branonia.Framework.Objects.Models.ScriptFunctions
{
    public class ScriptException : Exception
    {
        public ScriptException(string message) : base(message)
        {
        }
    }
}
