// Stand-in for the Facebook.Unity SDK's internal Utilities (the game calls TryGetValue, so the Stubs
// assembly lets Assembly-CSharp see its internals).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Assembly-CSharp")]

namespace Facebook.Unity
{
    internal static class Utilities
    {
        public static bool TryGetValue<T>(IDictionary<string, object> dictionary, string key, out T value)
        {
            if (dictionary.TryGetValue(key, out var found) && found is T typed)
            {
                value = typed;
                return true;
            }
            value = default(T);
            return false;
        }
    }
}
