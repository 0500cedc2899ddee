// Stand-in for the Xceed data grid's ExporterBase, the base of its exporters. A file of 002 imports the
// Export namespace and calls none of its members, so the type is empty.
namespace Xceed.Wpf.DataGrid.Export
{
    public abstract class ExporterBase
    {
    }
}
