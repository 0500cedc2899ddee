// Written from its callers (VolumeModel.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Views.View3D
{
    internal class InputEventSource
    {
    }
}
