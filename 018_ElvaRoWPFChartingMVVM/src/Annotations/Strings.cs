// Strings: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/Annotations/Strings.cs (written there from the same AnnotationXY
// callers; 017 and 018 hold none), with this flavour's namespace; 018 AnnotationXY reads the same 13 members.
// Written from its callers (AnnotationXY.cs): the names AnnotationXY registers its dependency properties under
// and the text ToString gives for an annotation without text (016 AnnotationXY writes the same literals);
// declared nowhere in any part.

namespace ElvaRo.WPF.ChartingMVVM.Annotations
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
