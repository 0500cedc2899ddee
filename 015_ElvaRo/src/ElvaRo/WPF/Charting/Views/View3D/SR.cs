// Missing resource, filled in its plainest working form: Light3D's target setter reads its error text from a
// class SR with GetString.
namespace ElvaRo.WPF.Charting.Views.View3D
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
