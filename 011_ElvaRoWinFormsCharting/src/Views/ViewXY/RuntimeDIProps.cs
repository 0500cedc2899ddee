// Used by LineSeriesCursor_Fields.cs and LineSeriesCursor.Dispose. Nothing creates one; the cursor disposes it when set.
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    internal class RuntimeDIProps : System.IDisposable
    {
        public void Dispose()
        {
        }
    }
}
