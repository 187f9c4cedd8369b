/*
 * Looks up strings by offset in the embedded strings.txt table, which is loaded once, and returns
 * them interned.
 */
using System.Collections.Generic;

namespace Licensing
{
    public static class EmbeddedStringTable
    {
        private static readonly Dictionary<int, string> Strings = EmbeddedDataReader.Load("strings.txt");

        public static string ReadInternedString(int offset)
        {
            return string.Intern(Strings[offset]);
        }
    }
}
