using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    public class HereApiResponse
    {
        private Copyrights copyrights;
        private Resources resources;

        [Newtonsoft.Json.JsonProperty("copyrights")]
        public Copyrights Copyrights { get => copyrights; set => copyrights = value; }

        [Newtonsoft.Json.JsonProperty("resources")]
        public Resources Resources { get => resources; set => resources = value; }
    }

    /// <summary>
    /// Each list maps to the JSON key named in its attribute; a key absent from the JSON leaves its
    /// list null.
    /// </summary>
    public class Copyrights
    {
        private List<CopyrightDetails> cr;
        private List<CopyrightDetails> dtm;
        /// <summary>
        /// The @ prefix lets the C# keyword in serve as a field name; the JSON key stays "in".
        /// </summary>
        private List<CopyrightDetails> @in;
        private List<CopyrightDetails> jp;
        private List<CopyrightDetails> sat;

        [Newtonsoft.Json.JsonProperty("cr")]
        public List<CopyrightDetails> Cr { get => cr; set => cr = value; }

        [Newtonsoft.Json.JsonProperty("dtm")]
        public List<CopyrightDetails> Dtm { get => dtm; set => dtm = value; }

        [Newtonsoft.Json.JsonProperty("in")]
        public List<CopyrightDetails> In { get => @in; set => @in = value; }

        [Newtonsoft.Json.JsonProperty("jp")]
        public List<CopyrightDetails> Jp { get => jp; set => jp = value; }

        [Newtonsoft.Json.JsonProperty("sat")]
        public List<CopyrightDetails> Sat { get => sat; set => sat = value; }
    }

    /// <summary>
    /// These properties carry no JsonProperty attribute, so Newtonsoft.Json matches JSON keys to
    /// them by property name.
    /// </summary>
    public class CopyrightDetails
    {
        private List<BoundingBox> boundingBoxes;
        private string copyrightText;
        private string label;
        private int maxLevel;
        private int minLevel;

        public List<BoundingBox> BoundingBoxes { get => boundingBoxes; set => boundingBoxes = value; }
        public string CopyrightText { get => copyrightText; set => copyrightText = value; }
        public string Label { get => label; set => label = value; }
        public int MaxLevel { get => maxLevel; set => maxLevel = value; }
        public int MinLevel { get => minLevel; set => minLevel = value; }
    }

    public class BoundingBox
    {
        private float east;
        private float north;
        private float south;
        private float west;

        public float East { get => east; set => east = value; }
        public float North { get => north; set => north = value; }
        public float South { get => south; set => south = value; }
        public float West { get => west; set => west = value; }
    }
}
