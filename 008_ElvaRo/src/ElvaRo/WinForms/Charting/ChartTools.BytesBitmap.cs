// Written from its callers (Views/View3D/VolumeModel.cs): ChartTools.BytesBitmap is declared nowhere in any part; only what they use.
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
    public partial class ChartTools
    {
        /// <summary>
        /// An image read as raw bytes, slice by slice (volume model source).
        /// </summary>
        internal interface BytesBitmap
        {
            byte[] GetBytes(bool preMultiplied);

            SizeFloat GetSize();
        }
    }
}
