// Written from its callers (View3D.5.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Views.View3D
{
    internal class _MouseOverDistance
    {
        internal object moused;
        internal float distance;
        internal ButtonState buttonState;
    }
}
