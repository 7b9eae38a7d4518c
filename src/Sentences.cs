using System.Collections.Generic;
using UnityEngine;

namespace Localize
{
    /// <summary>
    /// The sentence table that ships with the game (Resources/Sentences): one "code=sentence" line
    /// a code, read once.
    /// </summary>
    public static class Sentences
    {
        private static Dictionary<int, string> table;

        public static string Get(int code)
        {
            if (table == null)
            {
                table = new Dictionary<int, string>();
                foreach (string line in Resources.Load<TextAsset>("Sentences").text.Split('\n'))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0)
                    {
                        table[int.Parse(line.Substring(0, eq))] = line.Substring(eq + 1).TrimEnd('\r');
                    }
                }
            }
            return table[code];
        }
    }
}
