// Stand-in for the chart's hidden string lookups SL and SLT (LanneRen.ViewsAndUpdates calls SL(id) for its message and request
// texts and SLT(id) for the Version format): they decode nothing and return a token made from the id, unique per id.
namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart
    {
        private static string SL(int id)
        {
            return "SL#" + id;
        }

        private static string SLT(int id)
        {
            return "SLT#" + id;
        }
    }
}
