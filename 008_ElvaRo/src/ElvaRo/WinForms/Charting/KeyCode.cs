// Written from its callers (ScrollBarBase.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting
{
    internal enum KeyCode
    {
        None
    }
}
