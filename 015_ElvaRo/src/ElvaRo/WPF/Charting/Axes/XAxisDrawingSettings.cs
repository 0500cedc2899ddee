// XAxisDrawingSettings: the type of the X axis's m_segments.
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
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

        /// <summary>
        /// Deep copy: every range and both page settings are cloned, so changing the copy leaves
        /// this instance unchanged.
        /// </summary>
        internal XAxisDrawingSettings Clone()
        {
            XAxisDrawingSettings x = new XAxisDrawingSettings();

            foreach (var item in this.ListVisibleRangePage0)
                x.ListVisibleRangePage0.Add(item.Clone());
            foreach (var item in this.ListVisibleRangePage1)
                x.ListVisibleRangePage1.Add(item.Clone());

            x.PageSettings0 = this.PageSettings0.Clone();
            x.PageSettings1 = this.PageSettings1.Clone();

            x.PanningOverMinGap = this.PanningOverMinGap;
            x.PanningOverMaxGap = this.PanningOverMaxGap;
            x.MouseXOnMinForPanStart = this.MouseXOnMinForPanStart;
            x.MouseXOnMaxForPanStart = this.MouseXOnMaxForPanStart;

            return x;
        }
    }
}
