namespace ElvaRo.WinForms.Charting.SeriesXY
{
    internal class SeriesRenderData
    {
        internal int[] FirstBlockIndices;
        internal int[] Offsets;
    }
}
