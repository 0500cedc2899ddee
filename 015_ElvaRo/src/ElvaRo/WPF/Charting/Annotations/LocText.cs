// LocText: its only caller, AnnotationPolar.SetAxisIndex, passes the plain message and a lookup key;
// no localised text table ships, so the message itself is returned.
namespace ElvaRo.WPF.Charting.Annotations
{
    internal static class LocText
    {
        /// <summary>
        /// The text for the key: the given plain text (no translations are shipped).
        /// </summary>
        internal static string Get(string text, string key)
        {
            return text;
        }
    }
}
