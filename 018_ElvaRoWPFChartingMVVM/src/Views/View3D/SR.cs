// Missing resource, filled in its plainest working form: Light3D's target setter reads its error text from a class SR with
// GetString that no part declares. Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/Views/View3D/SR.cs (the text is 016 Light3D's
// twin literal for the same check), namespace adapted.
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
