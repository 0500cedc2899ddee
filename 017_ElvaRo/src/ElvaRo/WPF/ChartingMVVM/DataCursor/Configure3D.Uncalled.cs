// Out of the build: a first-commit member of Configure3D.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any
// name); its parameter type RenderContext3D is declared nowhere, and the body is empty.
namespace ElvaRo.WPF.ChartingMVVM.DataCursor
{
    public partial class Configure3D
    {
        internal void Render(RenderContext3D context)
        {
        }
    }
}
