namespace UHPC_Plot
{
    public partial class MainWindow
    {
    }
}
