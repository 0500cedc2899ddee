// Chart fields that the X/Y axis layout pieces (LanneRen.19.cs, LanneRen.21.cs, LanneRen.22.cs, LanneRen.27.cs) use and no piece of
// the chart class in 008 or 011 declares (beside LightningChart.Fields.cs, which holds the others). Written from their uses: each
// list's element type is the member that the pieces add to it (AxisX/AxisXTitle/AxisTickStyle alignments, the visible Y axes,
// their measured widths); each is cleared and refilled before it is read, so each is created with the chart.
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart
    {
        internal List<Alignment> lmtkv = new List<Alignment>();
        internal List<XAxisTitleAlignmentVertical> lmtkw = new List<XAxisTitleAlignmentVertical>();
        internal List<XAxisTitleAlignmentVertical> lmtkx = new List<XAxisTitleAlignmentVertical>();
        internal List<AlignmentVertical> lmtky = new List<AlignmentVertical>();
        internal List<Alignment> lmtkz = new List<Alignment>();
        internal List<Alignment> lmtla = new List<Alignment>();
        internal AxisYList lmtlf = new AxisYList();
        internal List<float> lmtlg = new List<float>();

        // Declared nowhere in any part; written from their uses: lmted is the lock that the licence messages (LanneRen.3) and the
        // deployment/custom-data callbacks (LanneRenWinForms) take; lmtep/lmteq/lmter take the frame's stopwatch ticks (LanneRen.3).
        internal readonly object lmted = new object();
        internal long lmtep;
        internal long lmteq;
        internal long lmter;

        // Licence result codes that LanneRen.3 and LanneRenWinForms set and compare, declared in no 008/011 piece; values as 015/016
        // LightningChart.Fields declare them: 21 = this flavour's AlfErrorLevel.AsyncOperStarted (the temporary code while a deployment
        // check runs), WM_PAINT 0x000F = AlfErrorLevel.MonkeyBusiness (the error the frame loop forces after 4000 ms). No key passes.
        private const int FeatureNumberTraderPro = 21;
        private const int WM_PAINT = 0x000F;

        // Declared nowhere in any part; written from its callers (LanneRen.6 colour themes: `(ColorRD)SetColorAlpha(c.ToColor(), alpha)`):
        // the colour with its alpha replaced, as an ARGB value that ColorRD takes.
        internal static int SetColorAlpha(System.Drawing.Color color, int alpha)
        {
            return System.Drawing.Color.FromArgb(alpha, color).ToArgb();
        }
    }
}
