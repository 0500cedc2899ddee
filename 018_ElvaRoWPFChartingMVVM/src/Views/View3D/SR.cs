// Light3D's target setter reads its error text from SR.GetString; this holds that one text.
namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    internal static class SR
    {
        internal const string VALUE_SHOULD_BE_DOUBLE = "Invalid point defined as light target.";

        internal static string GetString(string text)
        {
            return text;
        }
    }
}
