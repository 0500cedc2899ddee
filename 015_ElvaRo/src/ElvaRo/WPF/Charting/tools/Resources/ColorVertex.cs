// ColorVertex: joined from 018_ElvaRoWPFChartingMVVM/src/tools/Resources/ColorVertex.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System.Windows.Media;
using System.Windows;

using ElvaRo.WPF.Charting.tools.Resources;

using System.Windows.Media.Effects;

using SD_Brush = System.Drawing.Brush;
using SD_Color = System.Drawing.Color;
using SD_Line = System.Drawing.Point;
using SD_Line_F =
  System.Drawing.PointF;
using SD_Drawing_Image =
  System.Drawing.Image;
using SD_Drawing_Bitmap =
  System.Drawing.Bitmap;
using SD_Drawing_Rectangle =
  System.Drawing.Rectangle;
using SD_Font = System.Drawing.Font;

using SWG = System.Windows.Media;
using SWM3D =
  System.Windows.Media.Media3D;

using SD_Graphics =
  System.Drawing.Graphics;
using SD_StringFormat =
  System.Drawing.StringFormat;
using SD_Drawing_GraphicsUnit =
  System.Drawing.GraphicsUnit;

using System.Drawing;
using SharpDX;
using SharpDX.Mathematics;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.tools.Resources
{
    /// <summary>
    /// Packs a position and an ARGB colour; 12 bytes for the Vector3 plus 4 for the int gives
    /// SizeInBytes 16.
    /// </summary>
    internal struct ColorVertex :
      tasod
    {
        public Vector3 Position;

        public int ArgbColor;

        /// <summary>
        /// Must stay equal to the marshalled struct size if the struct is used as a vertex buffer
        /// stride.
        /// </summary>
        public const int SizeInBytes =
          16;

        public ColorVertex(float x, float y, float z, int color)
        {
            this.Position.X =
              x;
            this.Position.Y =
              y;
            this.Position.Z =
              z;
            this.ArgbColor =
              color;
        }

        public ColorVertex(Vector3 coords, int color)
        {
            this.Position =
              coords;
            this.ArgbColor =
              color;
        }

        /// <summary>
        /// Explicit implementation, so the position can be reached through the interface without
        /// boxing-specific code.
        /// </summary>
        Vector3
          tasod.angqf
        {
            get
            {
                return
                  this.Position;
            }
            set
            {
                this.Position =
                  value;
            }
        }
    }
}
