// XAxisDrawingSettings: AxisX holds it under the scrambled names jjkur (the class) and jjkus (its page
// settings, AxisPageSettings), and the chart reads it as AxisX.m_drawingSettings. There is no Clone:
// nothing calls it (and the AxisRange type, tasqq, has no Clone).
using System.Collections.Generic;

using AxisRange = global::tasqq;
namespace ElvaRo.WPF.ChartingMVVM
{
    internal class XAxisDrawingSettings
    {
        public List<AxisRange> ListVisibleRangePage0;
        public List<AxisRange> ListVisibleRangePage1;
        public AxisPageSettings PageSettings0, PageSettings1;
        public bool PanningOverMinGap, PanningOverMaxGap;
        public float MouseXOnMinForPanStart, MouseXOnMaxForPanStart;

        /// <summary>
        /// Clear assigns new lists and page settings instead of emptying the old ones, so a
        /// reference taken before Clear keeps its contents. The panning flags and mouse positions
        /// keep their values.
        /// </summary>
        public void Clear()
        {
            this.ListVisibleRangePage0 = new List<AxisRange>();
            this.ListVisibleRangePage1 = new List<AxisRange>();

            this.PageSettings0 = new AxisPageSettings();
            this.PageSettings1 = new AxisPageSettings();
        }

        public XAxisDrawingSettings()
        {
            Clear();
        }
    }
}
