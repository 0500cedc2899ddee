// Written from its callers (LineSeriesCursor.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    internal class UserInteractiveObjectEventArgs : System.EventArgs
    {
    }
}
