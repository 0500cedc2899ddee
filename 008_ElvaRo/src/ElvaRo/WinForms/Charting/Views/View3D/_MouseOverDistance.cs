namespace ElvaRo.WinForms.Charting.Views.View3D
{
    internal class _MouseOverDistance
    {
        internal object moused;
        internal float distance;
        internal ButtonState buttonState;
    }
}
