// Stand-in for the chart's hidden string lookup SL (the first commit's LanneRen.2 calls SL(id) for its message and request texts;
// declared in no part): it decodes nothing and returns a token made from the id, unique per id.
namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart
    {
        private static string SL(int id)
        {
            return "SL#" + id;
        }
    }
}
