using Newtonsoft.Json;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting.Maps
{
    public class Resources
    {
        private StyleContainer _background, _base, _blank, _label;

        [JsonProperty("background")]
        public StyleContainer Background
        {
            get { return _background; }
            set { _background = value; }
        }

        [JsonProperty("base")]
        public StyleContainer Base
        {
            get { return _base; }
            set { _base = value; }
        }

        [JsonProperty("blank")]
        public StyleContainer Blank
        {
            get { return _blank; }
            set { _blank = value; }
        }

        [JsonProperty("label")]
        public StyleContainer Label
        {
            get { return _label; }
            set { _label = value; }
        }
    }

    /// <summary>
    /// Maps a style name to the region keys it covers; StyleMatches looks for a region key in each
    /// list.
    /// </summary>
    public class StyleContainer
    {
        private Dictionary<string, List<string>> copyrightMap;

        [JsonProperty("styles")]
        public Dictionary<string, List<string>> CopyrightMap
        {
            get { return copyrightMap; }
            set { copyrightMap = value; }
        }
    }
}
