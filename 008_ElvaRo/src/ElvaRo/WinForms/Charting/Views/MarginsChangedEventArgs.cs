namespace ElvaRo.WinForms.Charting.Views
{
    /// <summary>
    /// Each side carries old and new values so a handler can tell which margins moved.
    /// </summary>
    public class MarginsChangedEventArgs : ChartEventArgs
    {
        public int NewMarginLeft;
        public int OldMarginLeft;

        public int NewMarginTop;
        public int OldMarginTop;

        public int NewMarginBottom;
        public int OldMarginBottom;

        public int NewMarginRight;
        public int OldMarginRight;
    }
}
