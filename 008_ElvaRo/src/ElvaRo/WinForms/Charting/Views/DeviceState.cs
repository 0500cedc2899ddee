namespace ElvaRo.WinForms.Charting.Views
{
    internal enum DeviceState
    {
        Ok,
        Lost
    }
}
