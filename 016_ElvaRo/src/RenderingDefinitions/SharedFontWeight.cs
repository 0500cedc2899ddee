namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// Font weight of a SharedFont.
    /// </summary>
    internal enum SharedFontWeight
    {
        Normal,
        Bold
    }
}
