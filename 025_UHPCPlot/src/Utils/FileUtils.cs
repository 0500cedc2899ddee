namespace UHPC_Plot.Utils
{
    public static class FileUtils
    {
    }
}
