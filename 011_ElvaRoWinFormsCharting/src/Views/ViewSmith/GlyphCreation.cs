namespace ElvaRo.WinForms.Charting.Views.ViewSmith
{
    internal class GlyphCreation
    {
        internal int ColumnCount;
        internal int RowCount;
        internal int ColumnWidth;
        internal int RowHeight;
        internal int MaxTextWidth;
        internal int BoxLeft;
        internal int BoxTop;
        internal int BoxWidth;
        internal int BoxHeight;
        internal int Margin;
    }
}
