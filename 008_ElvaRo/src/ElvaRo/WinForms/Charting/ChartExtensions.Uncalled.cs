// First-commit bodies of ChartExtensions.cs, moved here verbatim (kept out of the build): IsCompatibleDevice tested device-type names that no part
// declares (D3DColoredTriangles, D3DSurfaceDots, ...); ChartExtensions.cs keeps the method with 016's IsIncluded body on the chart's RendererDeviceType.
// CenterAtD: called by nothing; it divides the core's PointDouble2D, which declares no operators.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WinForms.Charting
    {
    internal static partial class ChartExtensions
        {

        internal static bool IsCompatibleDevice(this RendererDeviceType deviceType, RendererDeviceType other)
            {
            // None, D3DColoredTriangles and D3DDiscreteLine accept any device type except None.
            // The other listed types accept only the identical type. Any value not listed throws
            // ArgumentException.
            switch(deviceType)
                {
                case RendererDeviceType.None:
                case RendererDeviceType.D3DColoredTriangles:
                case RendererDeviceType.D3DDiscreteLine:
                    return RendererDeviceType.None != other;
                case RendererDeviceType.D3DLineStripWithMarkers:
                case RendererDeviceType.D3DPointMarkers:
                case RendererDeviceType.D3DSurfaceColorMaps:
                case RendererDeviceType.D3DSurfaceDots:
                case RendererDeviceType.D3DSurfaceWireframe:
                    return other == deviceType;
                default: throw new ArgumentException(gtbbp.ljpln(28359));
                }
            }

        internal static RectangleRDD CenterAtD(this RectangleRDD rect, RenderingDefinitions.PointDouble2D center)
            {
            // Double-precision form of CenterAt. For example, a size of (6, 6) centred at (0, 0)
            // gives a corner at (-3, -3).
            var corner = center - (rect.SizeD() / 2);
            rect.X = corner.X;
            rect.Y = corner.Y;
            return rect;
            }
    }
}
