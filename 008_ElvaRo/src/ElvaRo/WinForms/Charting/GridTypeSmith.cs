namespace ElvaRo.WinForms.Charting
{
    public enum GridTypeSmith
    {
        /// <summary>
        /// Find best grid distance with given line count.
        /// </summary>
        Distance,
        /// <summary>
        /// Set gird line counts.
        /// </summary>
        DivCount
    }
}
