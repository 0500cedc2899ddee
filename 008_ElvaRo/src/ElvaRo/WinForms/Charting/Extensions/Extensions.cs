// Angle and DIP conversions (used by ChartExtensions, InternalExtensions, AxisRoundBase, SmithGridLine, Views), the DIP ones
// on the core's DPI factors (extensions on float).
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WinForms.Charting.Extensions
{
    internal static class Extensions
    {
        internal static double RadToDeg(double rad)
        {
            return ChartExtensions.RadToDeg(rad);
        }

        internal static double DegToRad(double deg)
        {
            return ChartExtensions.DegToRad(deg);
        }

        internal static float PxToDip(this float px, bool useXDirection = true)
        {
            return DpiHelper.PxToDip(px, useXDirection);
        }

        internal static float DipToPx(this float dip, bool useXDirection = true)
        {
            return DpiHelper.DipToPx(dip, useXDirection);
        }
    }
}
