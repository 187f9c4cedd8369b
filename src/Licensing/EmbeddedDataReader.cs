/*
 * Loads tab-separated offset and value tables from resources embedded in this assembly into
 * dictionaries, each table read once when its owning static class is first used. ReadInt32 parses
 * the stored text of data.txt again on each call.
 */
using System.Collections.Generic;
using System.IO;

namespace Licensing
{
    public static class EmbeddedDataReader
    {
        private static readonly Dictionary<int, string> Numbers = Load("data.txt");

        public static int ReadInt32(int offset)
        {
            return int.Parse(Numbers[offset]);
        }

        // Reads an embedded table: one entry a line, the offset, a tab, the value.
        internal static Dictionary<int, string> Load(string name)
        {
            Dictionary<int, string> table = new Dictionary<int, string>();
            using (StreamReader reader = new StreamReader(typeof(EmbeddedDataReader).Assembly.GetManifestResourceStream(name)))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Splitting into at most two parts keeps any further tabs inside the value.
                    string[] parts = line.Split('\t', 2);
                    // A repeated offset keeps the value from its last line.
                    table[int.Parse(parts[0])] = parts[1];
                }
            }
            return table;
        }
    }
}
