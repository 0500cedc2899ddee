// The state half of LightningChart.fn (LightningChart.DelegatesAndEnums.cs holds its methods): the X-axis label
// pass's locals that AddEndPointLabel and EstimateLabelWidth read and write, typed as that pass
// declares them (LightningChart.XAxis.cs / LightningChart.XAxisGdi.cs).
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Axes;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart
    {
        private sealed partial class fn
        {
            internal AxisX axisX;
            internal double xAxisMin;
            internal double xAxisMax;
            internal double dXFactor;
            internal int iGraphWidth;
            internal float fLeftEdge;
            internal float fRightEdge;
            internal float fX;
            internal int iX;
            internal bool drawTicksAndAxis;
            internal string strValue;
            internal string strTimeFormat;
            internal int iTextW;
            internal int iLenOfLastLabelInChars;
            internal int iLenOfLastLabelInPixels;
            internal float fLabelBaseY;
            internal ElvaRo.RenderingDefinitions.PointFloat labelLocation;
            internal SharedFont font;
            internal ColorRD colorLabels;
            internal RectangleRD rectUnknownDim;
        }
    }
}
