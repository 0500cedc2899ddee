/*
 * Maps integer keys to the strings the map readers use as element names. Get passes the key to
 * qrepn.Get; the nested Table, built once by its static constructor, fills a dictionary from an
 * embedded resource stream, keyed by each string's offset.
 */
using System.Collections.Generic;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Maps;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.IO;
using System.Reflection;

namespace ElvaRo.WPF.Charting.Maps
{
    sealed class ResourceStrings
    {
        public static string Get(int key)
        {
            return qrepn.Get(key); // hidden-string stand-in (qrepn.cs); the resource table is not decoded
        }

        public static string DecodeName(int key)
        {
            char[] array = new char[] { };
            for (int i = array.Length - 1; i >= 0; i--)
            {
                array[i] = (char)(array[i] ^ 7232 ^ key);
            }
            return new string(array);
        }

        private delegate string NameDecoder(int key);
        private sealed class Table
        {
            /// <summary>
            /// s_decoder must be set before Instance is built, since the private constructor calls
            /// it; reversing the two would throw.
            /// </summary>
            static Table()
            {
                Table.s_decoder = new NameDecoder(ResourceStrings.DecodeName);
                Table.Instance = new ResourceStrings.Table();
            }

            private Table()
            {
                Stream manifestResourceStream = qrepn.axwio(Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceStrings.Table.s_decoder(0)));
                long position = manifestResourceStream.Length;
                BinaryReader binaryReader = new BinaryReader(manifestResourceStream);
                this.m_strings = new Dictionary<int, string>();
                while (manifestResourceStream.Position < position)
                {
                    // Position is read before ReadString advances the stream, and + binds tighter
                    // than ^, so the string at offset 0 gets key (0 + 51) ^ 10127 = 10172; a
                    // repeated key would make Add throw.
                    this.m_strings.Add((int)manifestResourceStream.Position + 51 ^ 10127, binaryReader.ReadString());
                }
            }

            public string Lookup(int key)
            {
                return this.m_strings[key];
            }

            private static readonly NameDecoder s_decoder;
            public static readonly Table Instance;
            private Dictionary<int, string> m_strings;
        }
    }
}
