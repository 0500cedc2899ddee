using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Axes;
using Color = System.Windows.Media.Color;
// The image-provider names are the engine's bitmap data classes (as in ChartTools.cs).
using IBaseProvider = ElvaRo.RenderingDefinitions.IBitmapData;
using AlignedProviderWPF = ElvaRo.RenderingEngine.BitmapDataWpf;

namespace ElvaRo.WPF.Charting
{
    public partial class ChartTools
    {
        /// <summary>
        /// Zooms the active view of the chart to fit data and labels area before next rendering.
        /// </summary>
        /// <param name="chart"></param>
        public static void ZoomToDataAndLabelsArea(LightningChart chart)
        {
            if (chart is null)
                return;
            // Removing before adding keeps repeated calls from stacking several subscriptions.
            chart.BeforeRendering -= Chart_BeforeRenderingZoomToFit;
            chart.BeforeRendering += Chart_BeforeRenderingZoomToFit;
            chart.InvalidateVisual();
        }

        private static void Chart_BeforeRenderingZoomToFit(object sender, BeforeRenderingEventArgs e)
        {
            LightningChart chart = sender as LightningChart;
            if (chart is null)
                return;
            // Unsubscribes first, so the zoom runs only on the next rendering pass.
            chart.BeforeRendering -= Chart_BeforeRenderingZoomToFit;
            // View kinds not listed here are left unzoomed.
            switch (chart.ActiveView)
            {
                case ActiveView.View3D:
                    if (chart.m_view3D != null)
                        chart.m_view3D.ZoomToFit(ZoomArea3D.DataAndLabelsArea);
                    break;
                case ActiveView.ViewPie3D:
                    if (chart.m_viewPie3D != null)
                        chart.m_viewPie3D.ZoomToFit(ZoomArea3D.DataAndLabelsArea);
                    break;
                case ActiveView.ViewPolar:
                    if (chart.m_viewPolar != null)
                        chart.m_viewPolar.ZoomToFit(ZoomAreaRound.LabelsArea);
                    break;
                case ActiveView.ViewSmith:
                    if (chart.m_viewSmith != null)
                        chart.m_viewSmith.ZoomToFit(ZoomAreaRound.LabelsArea);
                    break;
                case ActiveView.ViewXY:
                    if (chart.m_viewXY != null)
                        chart.m_viewXY.ZoomToFit();
                    break;
            }
        }

        /// <summary>
        /// Equal values count as not less, so point2 is returned first.
        /// </summary>
        internal static void SortPair<T>(T point1, T point2, out T sortedPoint1, out T sortedPoint2) where T : IComparable
        {
            if (point1.CompareTo(point2) < 0)
            {
                sortedPoint1 = point1;
                sortedPoint2 = point2;
                return;
            }
            sortedPoint1 = point2;
            sortedPoint2 = point1;

        }

        /// <summary>
        /// Fast atan2 approximation in radians over (-π, π]. Example: ratio 1 gives 1 / 1.28 =
        /// 0.781 against the exact 0.785.
        /// </summary>
        internal static float fxAtan2(float y, float x)
        {
            if (x == 0f)
            {
                if (y > 0f)
                    return PI_INV_2_FLOAT;
                else if (y == 0f)
                    return 0f;
                else
                    return -PI_INV_2_FLOAT;
            }
            float ratio = y / x;
            float angle;
            if ((ratio < 0 ? -ratio : ratio) < 1.0f)
            {
                angle = ratio / (1f + 0.28f * ratio * ratio);
                if (x < 0)
                    return angle + (y < 0 ? -(float)Math.PI : (float)Math.PI);
                else
                    return angle;
            }

            // For |ratio| ≥ 1 the complementary form keeps the approximation accurate near
            // vertical directions.
            angle = PI_INV_2_FLOAT - ratio / (ratio * ratio + 0.28f);
            if (y < 0)
            {
                angle -= (float)Math.PI;
            }
            return angle;
        }

        internal static IBaseProvider LoadMap(string filePath)
        {
            return new AlignedProviderWPF(BitmapFrame.Create(new Uri(filePath)));
        }

        /// <summary>
        /// Narrows [sortedPoint1, sortedPoint2] to its overlap with [point1, point2].
        /// </summary>
        internal static void NarrowRange<T>(T point1, T point2, ref T sortedPoint1, ref T sortedPoint2) where T : IComparable
        {
            if (sortedPoint1.CompareTo(point1) < 0)
            {
                sortedPoint1 = point1;
            }
            if (point2.CompareTo(sortedPoint2) < 0)
            {
                sortedPoint2 = point2;
            }
        }

        /// <summary>
        /// The "WithBorder" parameters receive the tile size without border, and the border is
        /// added here. Start = one border row plus one border pixel, plus the tile's row and column
        /// offset. Example: tile 10x10 in a 3-wide grid has a row stride of 144 bytes.
        /// </summary>
        private static void AddImageToComplexImage(int nImageNum, int nRowLength, int nWidthWithBorder, int nHeightWithBorder, byte[] imgBytes, byte[] result)
        {
            int rows = nImageNum / nRowLength;
            int column = nImageNum % nRowLength;
            int destStride = (nWidthWithBorder + 2) * 4;
            int destStrideLinear = (nWidthWithBorder + 2) * nRowLength * 4;
            int linearIndex = column * destStride + 4 + rows * destStrideLinear * (nHeightWithBorder + 2) + destStrideLinear;
            int dataArrayIndex = 0;
            int lineWidth = nWidthWithBorder * 4;
            for (int y = 0; y < nHeightWithBorder; y++)
            {
                int linearIndexTmp = linearIndex;

                Array.Copy(imgBytes, dataArrayIndex, result, linearIndex, lineWidth);
                dataArrayIndex += lineWidth;

                linearIndex = linearIndexTmp + destStrideLinear;
            }
        }

        private static bool IsImageFile(string filename)
        {
            if (String.IsNullOrEmpty(filename))
            {
                return false;
            }

            // Extension matching is case-insensitive. Files without an extension give an empty
            // string and are rejected.
            String ext = Path.GetExtension(filename).ToUpper();
            switch (ext)
            {
                case (".BMP"):
                case (".JPG"):
                case (".GIF"):
                case (".JPEG"):
                case (".PNG"):
                case (".TIFF"):
                case (".TIF"):
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Creates copy of an array.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="src"></param>
        /// <param name="dst"></param>
        internal static void ArrayCopy<T>(T[] src, ref T[] dst)
        {
            // A null source leaves dst untouched. dst is reused when the lengths match and
            // reallocated otherwise.
            if (src != null)
            {
                int nSize = src.Length;
                if (dst == null || dst.Length != nSize)
                {
                    dst = new T[nSize];
                }
                Array.Copy(src, dst, nSize);
            }
        }

        /// <summary>
        /// Disposes and sets to null
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        internal static void DisposeAndNull<T>(ref T value) where T : IDisposable
        {
            if (value != null)
            {
                // Setting the reference to default after disposing prevents a second Dispose
                // through the same variable.
                value.Dispose();
                value = default(T);
            }
        }

        internal static void SetColorAndUpdateColorRD(ref System.Windows.Media.Color wpfColor, System.Windows.Media.Color colorToSet, ref ColorRD colorRD)
        {
            wpfColor = colorToSet;
            colorRD = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(wpfColor);
        }

        internal static void SetColorAndUpdateColorWPF(ref ColorRD colorRD, ColorRD colorToSet, ref System.Windows.Media.Color wpfColor)
        {
            colorRD = colorToSet;
            wpfColor = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorRD);
        }

        // SetColor and SetColorRD are the callers' other names for the two above.
        internal static void SetColor(ref System.Windows.Media.Color wpfColor, System.Windows.Media.Color colorToSet, ref ColorRD colorRD) { SetColorAndUpdateColorRD(ref wpfColor, colorToSet, ref colorRD); }

        internal static void SetColor(ref ColorRD colorRD, ColorRD colorToSet, ref System.Windows.Media.Color wpfColor) { SetColorAndUpdateColorWPF(ref colorRD, colorToSet, ref wpfColor); }

        internal static void SetColorRD(ref ColorRD colorRD, ColorRD colorToSet, ref System.Windows.Media.Color wpfColor) { SetColorAndUpdateColorWPF(ref colorRD, colorToSet, ref wpfColor); }
        internal static void SetColorAndUpdateColorRD(ref ColorRD colorRD, ColorRD colorToSet, ref System.Windows.Media.Color wpfColor) { SetColorAndUpdateColorWPF(ref colorRD, colorToSet, ref wpfColor); }

        /// <summary>
        /// Converts RectangleRD to RectangleXY helper structure.
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        internal static RectangleXY FromRD(RectangleRD rect)
        {
            // Coordinates and size are truncated toward zero: 2.9 becomes 2 and -2.9 becomes -2.
            return new RectangleXY()
            {
                Height = (int)rect.Height,
                Width = (int)rect.Width,
                X = (int)rect.X,
                Y = (int)rect.Y
            };
        }

        /// <summary>
        /// Converts RectangleXY to RectangleRD helper structure.
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        internal static RectangleRD FromWpf(RectangleXY rect)
        {
            return new RectangleRD()
            {
                Height = rect.Height,
                Width = rect.Width,
                X = rect.X,
                Y = rect.Y
            };
        }

        /// <summary>
        /// Sets the sorted collection.
        /// </summary>
        /// <param name="sourceMainchart">The sourcemainchart.</param>
        /// <param name="destinationCopy">The destinationcopy.</param>
        internal static void AxisCustomTickCollection_SortCopyListItems(CustomAxisTickCollection sourceMainchart, ref IList<CustomAxisTick> destinationCopy)
        {
            if (destinationCopy == null)
            {
                destinationCopy = new System.Collections.Generic.List<CustomAxisTick>(sourceMainchart.Count);
            }
            else
            {
                destinationCopy.Clear();
            }
            foreach (CustomAxisTick ca in sourceMainchart)
            {
                destinationCopy.Add(ca);
            }

            // insertion sorting
            for (int i = 1; i < destinationCopy.Count; ++i)
            {
                var key = destinationCopy[i];
                int j;
                for (j = i - 1; j >= 0;)
                {
                    if (!(key.m_dValue < destinationCopy[j].m_dValue))
                    {
                        break;
                    }
                    destinationCopy[j + 1] = destinationCopy[j];
                    --j;
                    destinationCopy[j + 1] = key;
                }
            }
        }

        /// <summary>
        /// Returns the optimized items.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        internal static CustomAxisTickCollection AxisCustomTickCollection_Optimize(IList<CustomAxisTick> source)
        {
            CustomAxisTickCollection copy = new CustomAxisTickCollection();
            copy.AddRange(source);
            // Drops invisible ticks, Grid-only ticks and duplicates of the same value and
            // visibility whose styles match or are a Tick/TickAndGrid pair. RemoveAt(i--) re-checks the
            // item that moved into slot i.
            for (int i = 1; i < copy.Count; i++)
            {
                if (copy[i].m_dValue == copy[i - 1].m_dValue &&
                    copy[i].m_bVisible == copy[i - 1].m_bVisible &&
                    (copy[i].m_style == copy[i - 1].m_style ||
                    (copy[i].m_style == CustomTickStyle.Tick && copy[i - 1].m_style == CustomTickStyle.TickAndGrid) ||
                    (copy[i].m_style == CustomTickStyle.TickAndGrid && copy[i - 1].m_style == CustomTickStyle.Tick)) ||
                    (!copy[i].m_bVisible || copy[i].m_style == CustomTickStyle.Grid))
                {
                    copy.RemoveAt(i--);
                }
            }
            // The loop starts at 1, so the first item's visibility and style are checked
            // separately.
            if (copy.Count > 0)
            {
                if (!copy[0].m_bVisible || copy[0].m_style == CustomTickStyle.Grid)
                {
                    copy.RemoveAt(0);
                }
            }
            return copy;
        }

        internal static CustomAxisTickCollection AxisCustomTickCollection_GridOptimize(IList<CustomAxisTick> source)
        {
            CustomAxisTickCollection copy = new CustomAxisTickCollection();
            copy.AddRange(source);
            // Mirror of the tick version with the roles swapped: Tick-only entries are dropped and
            // a Grid/TickAndGrid pair counts as a duplicate.
            for (int i = 1; i < copy.Count; i++)
            {
                if (copy[i].m_dValue == copy[i - 1].m_dValue &&
                    copy[i].m_bVisible == copy[i - 1].m_bVisible &&
                    (copy[i].m_style == copy[i - 1].m_style ||
                    (copy[i].m_style == CustomTickStyle.Grid && copy[i - 1].m_style == CustomTickStyle.TickAndGrid) ||
                    (copy[i].m_style == CustomTickStyle.TickAndGrid && copy[i - 1].m_style == CustomTickStyle.Grid)) ||
                    (!copy[i].m_bVisible || copy[i].m_style == CustomTickStyle.Tick))
                {
                    copy.RemoveAt(i--);
                }
            }
            if (copy.Count > 0)
            {
                if (!copy[0].m_bVisible || copy[0].m_style == CustomTickStyle.Tick)
                {
                    copy.RemoveAt(0);
                }
            }
            return copy;
        }

        internal static CustomAxisTickCollection AxisCustomTickCollection_OptimizedLabels(CustomAxisTickCollection src)
        {
            CustomAxisTickCollection copy = new CustomAxisTickCollection();
            copy.AddRange(src);
            // For labels only visibility and exact duplicates matter. Style is compared only to
            // detect duplicates.
            for (int i = 1; i < copy.Count; i++)
            {
                if (copy[i].m_dValue == copy[i - 1].m_dValue &&
                    copy[i].m_bVisible == copy[i - 1].m_bVisible &&
                    copy[i].m_style == copy[i - 1].m_style ||
                    !copy[i].m_bVisible)
                {
                    copy.RemoveAt(i--);
                }
            }

            if (copy.Count > 0 && !copy[0].m_bVisible)
            {
                copy.RemoveAt(0);
            }

            return copy;
        }

        /// <summary>
        /// Sync and set the color of pen from WPF to handle object.
        /// </summary>
        /// <param name="colorToSet"></param>
        /// <param name="wpfColor"></param>
        /// <returns></returns>
        internal ColorRD UpdateColor(ColorRD colorToSet, ref System.Windows.Media.Color wpfColor)
        {
            wpfColor = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorToSet);
            return colorToSet;
        }

        /// <summary>
        /// Checks whether the given timer is running.
        /// </summary>
        /// <returns></returns>
        internal static bool IsTimerEnabled(System.Windows.Threading.DispatcherTimer timer)
        {
            if (timer is null)
                return false;
            return timer.IsEnabled;
        }

        /// <summary>
        /// Converts color text (e.g. "#FF00FF00" or a color name) to color.
        /// </summary>
        /// <param name="hex"></param>
        /// <returns></returns>
        public static Color ConvertFromString(string hex)
        {
            // Accepts "#AARRGGBB", "#RRGGBB" and named colours. Unrecognised text throws from
            // ColorConverter.
            return (Color)System.Windows.Media.ColorConverter.ConvertFromString(hex);
        }

        /// <summary>
        /// Creates color from hue (degrees), saturation, value and alpha (0...1).
        /// </summary>
        /// <param name="hue"></param>
        /// <param name="saturation"></param>
        /// <param name="value"></param>
        /// <param name="alfa"></param>
        /// <returns></returns>
        public static Color ColorHSVA(double hue, double saturation = 1d, double value = 1d, double alfa = 1d)
        {
            hue /= 360d;
            double red, green, blue;
            // Hue is split into six 60-degree sectors. Example: hue 120 is sector 2 with fraction
            // 0, which with full saturation and value is pure green.
            double sector = Math.Floor(hue * 6);
            double fraction = hue * 6 - sector;
            double p = value * (1 - saturation);
            double q = value * (1 - fraction * saturation);
            double t = value * (1 - (1 - fraction) * saturation);
            double sectorIndex = sector % 6;
            if (sectorIndex == 0)
            {
                red = value; green = t; blue = p;
            }
            else if (sectorIndex == 1)
            {
                red = q; green = value; blue = p;
            }
            else if (sectorIndex == 2)
            {
                red = p; green = value; blue = t;
            }
            else if (sectorIndex == 3)
            {
                red = p; green = q; blue = value;
            }
            else if (sectorIndex == 4)
            {
                red = t; green = p; blue = value;
            }
            else
            {
                red = value; green = p; blue = q;
            }
            // Channels are expected in 0 to 1. Larger values wrap when cast to byte.
            return Color.FromArgb((byte)(alfa * 255), (byte)(red * 255), (byte)(green * 255), (byte)(blue * 255));
        }
    }
}
