// Written from its callers (AxisSmith.cs): declared nowhere in any part; only what they use.
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Axes
{
    internal class Styles
    {
        internal double mGridSpacing;
        internal double mLimitFactor;
        internal double mLimitInc;
        internal int mLimitSkip;
        internal double mRadius;
        internal double mRefValue;
        internal bool mShowSignedValues;
        internal bool mDrawCircle;
        internal bool mDrawingCustomGridLines;
    }
}
