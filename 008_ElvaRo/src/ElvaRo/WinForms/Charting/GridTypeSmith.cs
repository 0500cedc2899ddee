// GridTypeSmith: joined from 018_ElvaRoWPFChartingMVVM/src/GridTypeSmith.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.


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
