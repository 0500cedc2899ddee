/*
 * Lets callers read and set a line's width and a named color, check visibility, and fetch its
 * style.
 */
using System.Windows.Media;

namespace ElvaRo.WPF.Charting.Tools
{
    internal interface ILineStyleSource
    {
        void SetWidth(float width);
        float GetWidth();
        void SetColor(Color color, string name);
        bool IsVisible();
        hugcl GetStyle();
    }
}
