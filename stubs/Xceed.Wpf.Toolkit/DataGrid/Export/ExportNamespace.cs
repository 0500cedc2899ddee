// Stand-in for the Xceed data grid's Export namespace: a file of 002 imports it and uses none of its types,
// so the namespace is declared empty.
namespace Xceed.Wpf.DataGrid.Export
{
}
