namespace UHPC_Plot.Filters
{
    public class XYSelectionList
    {
    }
}
