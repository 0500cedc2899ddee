namespace UHPC_Plot
{
    public static class GlobalVariables
    {
    }
}
