namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Requires that measurements have been made for screen segments...
    /// </summary>
    public enum LimitYToSegment
    {
        /// <summary>
        /// No limiting by segment is made.
        /// </summary>
        None,
        /// <summary>
        /// Points are clipped at the limits of the segment.
        /// </summary>
        Clip,
        /// <summary>
        /// Points are clamped to the segment limits visually, the points won't be visible.
        /// </summary>
        ClampToSegment
    }
}
