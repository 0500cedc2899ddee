// The names AnnotationXY registers its dependency properties under and the text ToString gives for an annotation without
// text.

namespace ElvaRo.WinForms.Charting.Annotations
{
    internal static class Strings
    {
        internal const string AssignXAxisIndexProperty = "AssignXAxisIndex";
        internal const string AssignYAxisIndexProperty = "AssignYAxisIndex";
        internal const string AxisValuesBoundariesProperty = "AxisValuesBoundaries";
        internal const string BehindProperty = "Behind";
        internal const string ClipInsideGraphProperty = "ClipInsideGraph";
        internal const string ClipOnScaleBreakProperty = "ClipOnScaleBreak";
        internal const string ClipWhenSweepingProperty = "ClipWhenSweeping";
        internal const string KeepVisibleProperty = "KeepVisible";
        internal const string LocationAxisValuesProperty = "LocationAxisValues";
        internal const string RenderBehindAxesProperty = "RenderBehindAxes";
        internal const string SizingProperty = "Sizing";
        internal const string TargetAxisValuesProperty = "TargetAxisValues";

        /// <summary>
        /// ToString of an annotation that has no text.
        /// </summary>
        internal new const string ToString = "AnnotationXY:";
    }
}
