// Stand-in for the localisation table `language` that AutoYFit.cs (AxisLayout) reads: only the three messages it uses. The
// segment-gap message is a token made from its name.
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    internal static class language
    {
        internal const string LOCCHART_MSG_TOOMUCH_YAXES_GAP = "[LOCCHART_MSG_TOOMUCH_YAXES_GAP]";
        internal const string LOCCHART_MSG_AXISLAYOUT_NEED_FREE_ASPECT_RATIO = "Stacked Y-axis layout is not supported for aspect ratio: ";
        internal const string LOCCHART_MSG_AXISLAYOUT_NEED_FREE_ASPECT_RATIO2 = ". Setting Layout to Layered.";
    }
}
