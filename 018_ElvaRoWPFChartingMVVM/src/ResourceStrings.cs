/*
 * Serves strings by integer id from a table built once, on first use, by reading an embedded
 * manifest resource stream as consecutive length-prefixed strings; GetString forwards to that
 * single table.
 */
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.IO;

internal sealed class ResourceStrings
{
    private delegate string NameDecoder(int key);

    public static string GetString(int id) { return StringTable.Instance.GetString(id); }

    public static string DecodeName(int key)
    {
        char[] chars = "".ToCharArray();
        int i = chars.Length;
        while (--i >= 0) { chars[i] = (char)(chars[i] ^ 86 ^ key); }
        return new string(chars);
    }

    private sealed class StringTable
    {
        private static readonly NameDecoder nameDecoder = DecodeName;
        public static readonly StringTable Instance = new StringTable();
        private Dictionary<int, string> strings;

        private StringTable()
        {
            Stream stream = tastl.anfys(Assembly.GetExecutingAssembly().GetManifestResourceStream(nameDecoder(0)));
            long length = stream.Length;
            BinaryReader reader = new BinaryReader(stream);
            strings = new Dictionary<int, string>();
            // Each key is the string's starting stream position plus 67, XORed with 32404; the
            // first string, at position 0, gets (0+67)^32404 = 32471.
            while (stream.Position < length) { strings.Add(((int)stream.Position + 67) ^ 32404, reader.ReadString()); }
        }

        /// <summary>
        /// An id absent from the table makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public string GetString(int id) { return strings[id]; }
    }
}
