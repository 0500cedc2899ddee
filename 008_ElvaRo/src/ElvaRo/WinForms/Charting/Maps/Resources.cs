using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace ElvaRo.WinForms.Charting.Maps
{
    public class Resources
    {
        /// <summary>
        /// Background tiles. Contains copyright info etc.
        /// </summary>
        [JsonPropertyName("background")] 
        public StyleContainer Background { get; set; }
        /// <summary>
        /// Base tiles. Contains copyright info etc.
        /// </summary>
        [JsonPropertyName("base")] 
        public StyleContainer Base { get; set; }

        /// <summary>
        /// Read by the serializer; no code here uses it.
        /// </summary>
        [JsonPropertyName("blank")]
        public StyleContainer Blank { get; set; }

        /// <summary>
        /// Read by the serializer; no code here uses it.
        /// </summary>
        [JsonPropertyName("label")]
        public StyleContainer Label { get; set; }
    }

    public class StyleContainer
    {
        [JsonPropertyName("styles")]
        /// <summary>
        /// Contains copyright info.
        /// </summary>
        public Dictionary<string, List<string>> CopyrightMap { get; set; }

    }
}
