namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    internal class UserInteractiveObjectEventArgs : System.EventArgs
    {
    }
}
