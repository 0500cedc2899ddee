namespace UHPC_Plot.Model
{
    public class GroupStatisticsConfigurationModel
    {
    }
}
