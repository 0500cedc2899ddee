/*
 * Value types that pair a rendering material with a texture and optional bitmap file data: a file
 * name plus an array of lines. A MaterialBuffer built through its constructor starts with an empty
 * BitmapInfo.
 */
using System.Windows.Media.Media3D;
using SharpDX;
using SharpDX.Direct3D11;
using ElvaRo.WPF.ChartingForWPF.Tools;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Marker;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.SeriesXY;

namespace ElvaRo.RenderingEngine
{
    struct BitmapInfo
    {
        public string Filename;
        public string[] LineSet;

        public BitmapInfo(string fileName, string[] lineSet)
        {
            Filename = fileName;
            LineSet = lineSet;
        }
    }

    struct MaterialBuffer
    {
        public RenderingEngineBase.Material material;
        public BitmapInfo BitmapInfo;
        public ElvaRo.RenderingDefinitions.IBitmapData texture;

        public MaterialBuffer(RenderingEngineBase.Material material,
                              ElvaRo.RenderingDefinitions.IBitmapData texture)
        {
            this.material = material;
            this.texture = texture;
            // Both BitmapInfo fields start null; only material and texture come from the
            // arguments.
            this.BitmapInfo = new BitmapInfo(null, null);
        }
    }
}
