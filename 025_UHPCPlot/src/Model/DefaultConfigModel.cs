namespace UHPC_Plot.Model
{
    /// <summary>
    /// The four graphs of a saved configuration and whether the single graph panel was shown.
    /// </summary>
    public class DefaultConfigModel
    {
        public GraphModel TopLeft { get; set; }
        public GraphModel TopRight { get; set; }
        public GraphModel BottomLeft { get; set; }
        public GraphModel BottomRight { get; set; }
        public bool SingleGraphMode { get; set; }
    }
}
