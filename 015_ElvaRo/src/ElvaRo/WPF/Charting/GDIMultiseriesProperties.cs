/*
 * Groups per-series layout data as parallel arrays: segment top and height, X axis range, and X
 * and Y axis assignment with a limit style. The constructor sizes each array to seriesCount, so
 * index i in every array describes the same series, and slots hold default values until callers
 * fill them.
 */
using ElvaRo.WPF.Charting.Axes;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Per-series segment and axis properties.
    /// </summary>
    internal class GDIMultiseriesProperties
    {
        public float[] SegmentTop;
        public float[] SegmentHeight;
        public double[] XAxisMin;
        public double[] XAxisMax;
        public AxisX[] XAxis;
        public AxisY[] YAxis;
        public LimitYToSegment[] LimitStyle;

        public GDIMultiseriesProperties(int seriesCount)
        {
            SegmentTop = new float[seriesCount];
            SegmentHeight = new float[seriesCount];
            XAxisMin = new double[seriesCount];
            XAxisMax = new double[seriesCount];
            XAxis = new AxisX[seriesCount];
            YAxis = new AxisY[seriesCount];
            LimitStyle = new LimitYToSegment[seriesCount];
        }
    }
}
