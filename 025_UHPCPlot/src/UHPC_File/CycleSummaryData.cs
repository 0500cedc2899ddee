namespace UHPC_Plot.UHPC_File
{
    public class CycleSummaryData
    {
    }
}
