/*
 * Produces numbered names from per-type counters kept in one static dictionary shared by all
 * callers.
 */
using System;
using System.Collections.Generic;

namespace Branonia.Framework.Objects.Models.Abstracts
{
    public class NameGenerator
    {
        static private Dictionary<string, int> _increments = new Dictionary<string, int>();

        static public string GenerateName(Type type)
        {
            return GenerateName(type.Name);
        }

        /// <summary>
        /// Each type name counts from 1, zero-padded to at least three digits, e.g. "Sprite" gives
        /// "Sprite001" and then "Sprite002"; past 999 the number simply gets longer.
        /// </summary>
        static public string GenerateName(string typeName)
        {
            int index = 1;

            if(_increments.ContainsKey(typeName))
            {
                index = _increments[typeName];
                _increments[typeName] = index + 1;
            }else
            {
                _increments.Add(typeName, index + 1);
            }

            return string.Format("{0}{1:000}",typeName,index);
        }
    }
}
