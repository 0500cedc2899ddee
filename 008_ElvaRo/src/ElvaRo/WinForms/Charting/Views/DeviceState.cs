// Written from its callers (ViewBase.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Views
{
    internal enum DeviceState
    {
        Ok,
        Lost
    }
}
