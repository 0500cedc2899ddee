// Chart fields that the X/Y axis layout (LanneRen.MainRender.cs, LanneRen.XGridsAndMargins.cs, LanneRen.AxisPlacement.cs, LanneRen.XAxes.cs) uses (LightningChart.Fields.cs
// holds the others). Each list's element type is the member that the layout adds to it (AxisX/AxisXTitle/AxisTickStyle alignments, the
// visible Y axes, their measured widths); each is cleared and refilled before it is read, so each is created with the chart.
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

        // lmted is the lock that the licence messages (LanneRen.RenderFrame) and the deployment/custom-data callbacks (LanneRenWinForms) take;
        // lmtep/lmteq/lmter take the frame's stopwatch ticks (LanneRen.RenderFrame).
        internal readonly object lmted = new object();
        internal long lmtep;
        internal long lmteq;
        internal long lmter;

        // Licence result codes that LanneRen.RenderFrame and LanneRenWinForms set and compare: 21 = AlfErrorLevel.AsyncOperStarted (the temporary
        // code while a deployment check runs), WM_PAINT 0x000F = AlfErrorLevel.MonkeyBusiness (the error the frame loop forces after
        // 4000 ms). No key passes.
        private const int FeatureNumberTraderPro = 21;
        private const int WM_PAINT = 0x000F;

        // The colour with its alpha replaced, as an ARGB value that ColorRD takes (LanneRen.ColorTheme colour themes:
        // `(ColorRD)SetColorAlpha(c.ToColor(), alpha)`).
        internal static int SetColorAlpha(System.Drawing.Color color, int alpha)
        {
            return System.Drawing.Color.FromArgb(alpha, color).ToArgb();
        }
    }
}
