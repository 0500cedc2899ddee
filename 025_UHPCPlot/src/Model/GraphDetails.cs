namespace UHPC_Plot.Model
{
    public class GraphDetails
    {
    }
}
