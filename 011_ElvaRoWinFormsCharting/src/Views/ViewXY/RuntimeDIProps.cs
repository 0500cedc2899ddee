// Written from its callers (LineSeriesCursor_Fields.cs, LineSeriesCursor.Dispose): declared nowhere in any part; only what they use.
// Nothing creates one; the cursor disposes it when set.
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    internal class RuntimeDIProps : System.IDisposable
    {
        public void Dispose()
        {
        }
    }
}
