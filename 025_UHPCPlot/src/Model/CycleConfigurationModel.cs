namespace UHPC_Plot.Model
{
    public class CycleConfigurationModel
    {
    }
}
