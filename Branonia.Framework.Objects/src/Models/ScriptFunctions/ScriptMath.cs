/*
 * Random integer helper exposed to scripts.
 */
using System;
using System.ComponentModel;

namespace Branonia.Framework.Objects.Models.ScriptFunctions
{
    public class ScriptMath : ScriptExecutor
    {
        public Random Random = new Random();

        public ScriptMath(ScriptFacade scriptFacade) : base(scriptFacade)
        {
        }

        /// <summary>
        /// The upper bound is exclusive: Rand(2, 5) returns 2, 3 or 4. Equal bounds return that
        /// value. If to is less than from, Random.Next gets a negative argument and throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        [Browsable(true)]
        public int Rand(int from, int to)
        {
            if (from == to)
            {
                return from;
            }

            return from + Random.Next(to - from);
        }
    }
}
