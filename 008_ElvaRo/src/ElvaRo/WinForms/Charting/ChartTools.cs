// ChartTools. Its colours are System.Drawing.Color, converted with ToArgb or with ChartExtensions.ColorToRD/ToColor.
using Color = System.Drawing.Color;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Axes;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System;

namespace ElvaRo.WinForms.Charting
{
    public partial class ChartTools
    {
        /// <summary>
        /// When using Chart.GatherApplicationInformation, only selected application information will be gathered.
        /// </summary>
        [Flags]
        public enum GatherDataOptions
        {
            /// <summary>
            /// Gather no application data at all.
            /// </summary>
            None = 0,
            GetSystemInfo = 1,
            GetChartInfo = 2,
            GetProcessInfo = 4,
            GetDxDiagInfo = 8,
            GetHotfixInfo = 16,
            /// <summary>
            /// Gather all application data.
            /// </summary>
            All = 31
        }

        internal static ExceptionInfo GatherApplicationInformation(ExceptionInfo exceptionInfo,
            GatherDataOptions queryOptions, LightningChart chart = null)
        {
            try
            {
                if (queryOptions.HasFlag(GatherDataOptions.GetSystemInfo))
                {
                    exceptionInfo.SystemInfo = new SystemInfo();
                    exceptionInfo.SystemInfo.GatherSystemInfo(false);
                }

                if (queryOptions.HasFlag(GatherDataOptions.GetChartInfo) && chart is not null)
                {
                    exceptionInfo.ChartInfo = new ChartInfo();
                    exceptionInfo.ChartInfo.GatherChartInfo(chart);
                }

                exceptionInfo.DataGatheringSuccessful = true;
                return exceptionInfo;
            }
            catch
            {
                exceptionInfo.DataGatheringSuccessful = false;
                return exceptionInfo;
            }
        }

        /// <summary>
        /// Gathers various information about application and system into text.
        /// </summary>
        /// <param name="options"></param>
        /// <param name="chart"></param>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
#if !NETFRAMEWORK
        [System.Security.SecurityCritical]
#endif
        public static string GatherApplicationInformation(GatherDataOptions options, LightningChart chart = null, string path = null, string fileName = null)
        {
            string retValue = "";
            if (options.HasFlag(GatherDataOptions.GetSystemInfo))
            {
                try
                {
                    string info = nameof(SystemInfo);
                    retValue = info;
                    SystemInfo systemInfo = new SystemInfo();
                    systemInfo.GatherSystemInfo(true);
                    retValue = GetAllProperties(retValue, systemInfo);
                }
                catch (Exception ex)
                {
                    retValue = retValue + Environment.NewLine + Environment.NewLine + "Failed to get system info " + Environment.NewLine + ex;
                }
            }

            if (options.HasFlag(GatherDataOptions.GetChartInfo))
            {
                try
                {
                    retValue = retValue + Environment.NewLine + Environment.NewLine + nameof(ChartInfo);
                    ChartInfo chartInfo = new ChartInfo();
                    chartInfo.GatherChartInfo(chart);
                    retValue = GetAllProperties(retValue, chartInfo);
                }
                catch (Exception ex)
                {
                    retValue = retValue + Environment.NewLine + Environment.NewLine + "Failed to get chart info " + Environment.NewLine + ex;
                }
            }

            if (options.HasFlag(GatherDataOptions.GetProcessInfo))
            {
                try
                {
                    retValue = retValue + Environment.NewLine + Environment.NewLine + "Processes:";
                    foreach (var process in System.Diagnostics.Process.GetProcesses())
                    {
                        retValue = retValue + Environment.NewLine + "Process name: " + process.ProcessName;
#if NETFRAMEWORK
                        process.Close();
#else
                        process.Dispose();
#endif
                    }
                }
                catch (Exception ex)
                {
                    retValue = retValue + Environment.NewLine + Environment.NewLine + "Failed to get process info " + Environment.NewLine + ex;
                }
            }

            if (options.HasFlag(GatherDataOptions.GetDxDiagInfo))
            {
                try
                {
                    retValue = retValue + Environment.NewLine + Environment.NewLine + "DirectX Diagnostics " + Environment.NewLine;
                    retValue += GetDirectXDiagnosticsInfo();
                }
                catch (Exception ex)
                {
                    retValue = retValue + Environment.NewLine + Environment.NewLine + "Failed to get dxDiag info " + Environment.NewLine + ex;
                }
            }

            if (options.HasFlag(GatherDataOptions.GetHotfixInfo))
            {
                try
                {
                    retValue = retValue + Environment.NewLine + Environment.NewLine + "Windows System Hotfix Info " + Environment.NewLine;
                    retValue += GetWindowsSystemHotfixInfo();

                }
                catch (Exception ex)
                {
                    retValue = retValue + Environment.NewLine + Environment.NewLine + "Failed to get windows system hotifx info " + Environment.NewLine + ex;
                }
            }

            if (path is not null)
            {
                try
                {
                    DateTime dateTime = DateTime.Now;
                    if (fileName is not null)
                    {
                        if (!fileName.ToLowerInvariant().EndsWith(".txt"))
                            path = System.IO.Path.Combine(path, String.Format("{0}.txt", fileName));
                        else
                            path = System.IO.Path.Combine(path, fileName);
                    }
                    else
                        path = System.IO.Path.Combine(path, String.Format("chartDiagnostics({0}).txt", dateTime.ToString("yyyy-MM-dd HH-mm-ss", System.Globalization.CultureInfo.InvariantCulture)));

                    // Create a file to write to.
                    using (System.IO.StreamWriter sw = new System.IO.StreamWriter(System.IO.File.Create(path)))
                    {
                        sw.WriteLine(retValue);
                    }
                }
                catch (Exception ex)
                {
                    retValue = retValue + Environment.NewLine + Environment.NewLine + "Diagnostics file could not be created. " + Environment.NewLine + ex;
                }
            }
            return retValue;
        }

        internal static string GetAllProperties(string retVal, object s)
        {
            var properties = s.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var property in properties)
            {
                var val = property.GetValue(s, null);
                if (val is not null)
                    retVal = GetPropertyValue(retVal, property.Name, val);
                else
                {
                    retVal = retVal + Environment.NewLine + property.Name + "=> property is Null.";
                }
            }
            var fields = s.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
            foreach (var field in fields)
            {
                var val = field.GetValue(s);
                if (val is not null)
                    retVal = GetPropertyValue(retVal, field.Name, val);
                else
                {
                    retVal = retVal + Environment.NewLine + field.Name + "=> property is Null.";
                }
            }
            return retVal;
        }

        private static string GetPropertyValue(string retValue, string name, object val)
        {
            if (val is System.Collections.IList list)
            {
                retValue = retValue + Environment.NewLine + name.ToString();
                foreach (var val2 in list)
                {
                    retValue = retValue + Environment.NewLine + val2.ToString();
                    var properties2 = val2.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                    foreach (var property2 in properties2)
                    {
                        var val3 = property2.GetValue(val2, null);
                        retValue = GetPropertyValue(retValue, property2.Name, val3);
                    }
                }
            }
            else
            {
                retValue = retValue + Environment.NewLine + name + " value: " + val.ToString();
            }
            return retValue;
        }

        private static string GetDirectXDiagnosticsInfo()
        {
            var startInfo = new System.Diagnostics.ProcessStartInfo
            {
                FileName = System.IO.Path.Combine(Environment.SystemDirectory, "dxdiag.exe")
            };
            var outputPath = System.IO.Path.GetTempFileName();
            try
            {
                startInfo.Arguments = @"/t " + outputPath;
                using (var dxDiagProcess = System.Diagnostics.Process.Start(startInfo))
                {
                    dxDiagProcess.WaitForExit();
                    if (dxDiagProcess.ExitCode != 0)
                        throw new Exception("DirectX diagnosic tool could not complete. Error code: " + dxDiagProcess.ExitCode);
                }
                return System.IO.File.ReadAllText(outputPath);
            }
            finally
            {
                try { TryDelete(outputPath); } catch { }
            }
        }

        private static string GetWindowsSystemHotfixInfo()
        {
            var startInfo = new System.Diagnostics.ProcessStartInfo
            {
                WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                FileName = "systeminfo.exe",
                Arguments = @"/fo LIST",
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };
            using (var dxDiagProcess = System.Diagnostics.Process.Start(startInfo))
            {
                string output = dxDiagProcess.StandardOutput.ReadToEnd();
                dxDiagProcess.WaitForExit();
                if (dxDiagProcess.ExitCode != 0)
                    throw new Exception("Windows System Hotfix info tool could not complete. Error code: " + dxDiagProcess.ExitCode);
                return output;
            }
        }
    }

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
            // The WinForms control's repaint request (the WPF copy's InvalidateVisual).
            chart.Invalidate();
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

        internal static void SetColorAndUpdateColorRD(ref System.Drawing.Color wpfColor, System.Drawing.Color colorToSet, ref ColorRD colorRD)
        {
            wpfColor = colorToSet;
            colorRD = wpfColor.ColorToRD();
        }

        internal static void SetColorAndUpdateColorWPF(ref ColorRD colorRD, ColorRD colorToSet, ref System.Drawing.Color wpfColor)
        {
            colorRD = colorToSet;
            wpfColor = colorRD.ToColor();
        }

        internal static void AssignColor(ref ColorRD colorRD, ColorRD colorToSet, ref System.Drawing.Color color)
        {
            colorRD = colorToSet;
            color = colorRD.ToDrawingColor();
        }

        internal static void AssignColorUI(ref System.Drawing.Color color, System.Drawing.Color colorToSet, ref ColorRD colorRD)
        {
            color = colorToSet;
            colorRD = color.ColorToRD();
        }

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
        internal static void AxisCustomTickCollection_SortCopyListItems(CustomAxisTickList sourceMainchart, ref IList<CustomAxisTick> destinationCopy)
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
        internal static CustomAxisTickList AxisCustomTickCollection_Optimize(IList<CustomAxisTick> source)
        {
            CustomAxisTickList copy = new CustomAxisTickList();
            copy.AddRange(source);
            // Drops invisible ticks, Grid-only ticks and duplicates of the same value and
            // visibility whose styles match or are a Tick/None pair. RemoveAt(i--) re-checks the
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

        internal static CustomAxisTickList AxisCustomTickCollection_GridOptimize(IList<CustomAxisTick> source)
        {
            CustomAxisTickList copy = new CustomAxisTickList();
            copy.AddRange(source);
            // Mirror of the tick version with the roles swapped: Tick-only entries are dropped and
            // a Grid/None pair counts as a duplicate.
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

        internal static CustomAxisTickList AxisCustomTickCollection_OptimizedLabels(CustomAxisTickList src)
        {
            CustomAxisTickList copy = new CustomAxisTickList();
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
        internal ColorRD UpdateColor(ColorRD colorToSet, ref System.Drawing.Color wpfColor)
        {
            wpfColor = colorToSet.ToColor();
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
        /// Checks whether the given WinForms timer (the chart's own timers) is running.
        /// </summary>
        internal static bool IsTimerEnabled(System.Windows.Forms.Timer timer)
        {
            return timer != null && timer.Enabled;
        }

        // GetMinAndMaxFromValues (both) and LimitMinAndMaxToValues: the view code orders and limits ranges with them.
        /// <summary>
        /// Puts the two values in order: the smaller to min, the larger to max.
        /// </summary>
        internal static void GetMinAndMaxFromValues(double value1, double value2, out double min, out double max)
        {
            if (value1 <= value2)
            {
                min = value1;
                max = value2;
            }
            else
            {
                min = value2;
                max = value1;
            }
        }

        internal static void GetMinAndMaxFromValues(int value1, int value2, out int min, out int max)
        {
            min = Math.Min(value1, value2);
            max = Math.Max(value1, value2);
        }

        /// <summary>
        /// Keeps min and max inside the limits.
        /// </summary>
        internal static void LimitMinAndMaxToValues(int lowLimit, int highLimit, ref int min, ref int max)
        {
            if (min < lowLimit)
            {
                min = lowLimit;
            }
            if (max > highLimit)
            {
                max = highLimit;
            }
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
            return System.Drawing.ColorTranslator.FromHtml(hex);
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

    /// <summary>
    /// Chart tools provides versatile static methods.
    /// </summary>
    [Description("Chart tools provides versatile static methods.")]
    public partial class ChartTools
    {
        /// <summary>
        /// Quarter turn in radians (π/2), kept as a float for fxAtan2 and as a double for the
        /// great-circle inclination check.
        /// </summary>
        private const float PI_INV_2_FLOAT = (float)(Math.PI / 2);
        private const double PI_INV_2 = Math.PI / 2;

        [DllImport("gdi32.dll")]
        static extern bool BitBlt(IntPtr hdcDest, int xDest, int yDest,
           int wDest, int hDest, IntPtr hdcSource, int xSrc, int ySrc, int RasterOp);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool IsWow64Process(
            IntPtr processHandle,
            ref bool wow64Process);
        [DllImport("kernel32.dll")]
        internal static extern uint GetSystemWow64Directory(
            [In, Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpBuffer,
            [MarshalAs(UnmanagedType.U4)] UInt32 uSize);

        internal static readonly string nCycle_bug_text_warning;


        /// <summary>Converts arbitrary image to 32bitPARGB image</summary>
        /// <param name="sourceImage"></param>
        /// <returns>Image</returns>
        public static System.Drawing.Image ConvertImageToFormat32bppArgb(System.Drawing.Image sourceImage)
        {
            // create bitmap of same size and format
            System.Drawing.Image convertedImage = new Bitmap(sourceImage.Width, sourceImage.Height, PixelFormat.Format32bppArgb);
            // The source is drawn onto a fresh 32bpp ARGB canvas, so paletted, 24bpp and other
            // formats all come out as BGRA bytes in memory.
            Graphics graphics = Graphics.FromImage(convertedImage);
            // draw original image over it, 
            // doing conversion from palette to RGB
            graphics.DrawImage(sourceImage, new System.Drawing.Rectangle(0, 0, convertedImage.Width, convertedImage.Height),
                0, 0, sourceImage.Width, sourceImage.Height, GraphicsUnit.Pixel);
            graphics.Dispose();
            return convertedImage;
        }

        /// <summary>
        /// Creates System.Drawing.Bitmap from given image resource.
        /// May return null.
        /// </summary>
        /// <param name="resourceName">Name of resource that you want to retrieve.</param>
        /// <param name="resourceAssembly">Assembly where you want to retrieve resource from.</param>
        /// <returns></returns>
        public static System.Drawing.Image ImageFromResource(string resourceName, Assembly resourceAssembly)
        {
            // create fully-qualified resource name
            // note that you need to use proper details for your own setup!
            string name = resourceAssembly.GetName().Name + ".Resources." + resourceName;
            // The stream is handed to Image.FromStream and not disposed here, because a GDI+ image
            // decoded from a stream keeps reading from it for its lifetime.
            Stream resourceStream = resourceAssembly.GetManifestResourceStream(name);
            if (resourceStream == null)
            {
                return null;
            }
            return System.Drawing.Image.FromStream(resourceStream);
        }

        /// <summary>Creates System.Drawing.Bitmap from given image resource. Resource name needs to be fully qualified without an assembly name.
        /// May return null.
        /// </summary>
        /// <param name="resourceAssembly"></param>
        /// <param name="fullyQualifiedName">Name of resource that you want to retrieve (without assembly name)</param>        
        /// <returns></returns>
        public static System.Drawing.Image ImageFromResourceFullName(string fullyQualifiedName, Assembly resourceAssembly)
        {
            Stream resourceStream = resourceAssembly.GetManifestResourceStream(fullyQualifiedName);
            if (resourceStream == null)
                return null;
            return System.Drawing.Image.FromStream(resourceStream);
        }

        /// <summary>
        /// Capture/Snapshot ANY WindowsForms control to Bitmap.
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public static Bitmap CaptureControlToBitmap(System.Windows.Forms.Control control)
        {
            Bitmap ret;
            using var g1 = control.CreateGraphics();
            // Passing the control's Graphics makes the new bitmap take the screen resolution of
            // the control.
            ret = new Bitmap(control.Width, control.Height, g1);
            using var g2 = Graphics.FromImage(ret);
            var dc1 = g1.GetHdc();
            var dc2 = g2.GetHdc();
            // 0x00CC0020 is the GDI SRCCOPY raster operation: a straight copy of the on-screen
            // pixels of the control into the bitmap.
            BitBlt(dc2, 0, 0, control.Width, control.Height, dc1, 0, 0, 0x00CC0020);
            // Both device contexts must be released before the using declarations dispose the
            // Graphics objects at the end of the method.
            g1.ReleaseHdc(dc1);
            g2.ReleaseHdc(dc2);
            return ret;
        }


        /// <summary>
        /// Writes string entry to log file (c:\log.txt)
        /// </summary>
        /// <param name="entry"></param>
        public static void WriteLog(string entry)
        {
            string filePath = "c:\\log.txt";
            StreamWriter log;
            if (!File.Exists(filePath))
            {
                log = File.CreateText(filePath);
            }
            else
            {
                log = File.AppendText(filePath);
            }
            if (log != null)
            {
                log.WriteLine(entry + " - " + DateTime.Now.ToLongTimeString() + " , ");
                log.Close();
            }
        }

        /// <summary>
        /// Writes string entry to defined log file (e.g. c:\temp\data.txt)
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="fileName"></param>
        public static void WriteLog(string entry, string fileName)
        {
            string filePath = fileName;
            StreamWriter log;
            if (!File.Exists(filePath))
            {
                log = File.CreateText(filePath);
            }
            else
            {
                log = File.AppendText(filePath);
            }
            if (log != null)
            {
                log.WriteLine(entry + " (" + DateTime.Now.ToLongTimeString() + ")");
                log.Close();
            }
        }

        /// <summary>
        /// Converts two-dimensional array to one-dimensional array.May return null.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="array"></param>
        /// <returns></returns>
        public static T[] Convert2DArrayTo1D<T>(T[,] array) where T : struct
        {
            // Dimension 0 is treated as width and dimension 1 as height. The output is row by row,
            // so element [j, i] lands at i * width + j. Example: width 3, height 2, so [2, 1] goes
            // to index 5.
            int width = array.GetLength(0);
            // An array with either dimension zero yields null, not an empty array.
            if (width == 0)
            {
                return null;
            }
            int height = array.GetLength(1);
            if (height == 0)
            {
                return null;
            }
            T[] linearArray = new T[width * height];
            int index = 0;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    linearArray[index++] = array[j, i];
                }
            }
            return linearArray;
        }



        /// <summary>
        /// Gets Colors from Pixels from a Bitmap.
        /// </summary>
        /// <param name="bitmapIn">Bitmap</param>
        /// <returns></returns>
        public static System.Drawing.Color[,] GetPixelColors(Bitmap bitmapIn)
        {
            if (bitmapIn == null)
                return null;

            Bitmap bmp = bitmapIn;
            if (bitmapIn.PixelFormat != PixelFormat.Format32bppArgb)
                bmp = (Bitmap)ConvertImageToFormat32bppArgb(bitmapIn);

            int width = bmp.Width;
            int height = bmp.Height;

            // The result is indexed [x, y], column first.
            System.Drawing.Color[,] ret = new System.Drawing.Color[width, height];

            BitmapData bmpData = bmp.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
                ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            unsafe
            {
                byte* ptrFirstPixel = (byte*)bmpData.Scan0;
                int nLineStride = bmpData.Stride;
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // In memory a 32bpp ARGB pixel is stored as B, G, R, A, which is why
                        // offsets 0 to 3 map to blue, green, red and alpha.
                        byte blue = ptrFirstPixel[y * nLineStride + x * 4];
                        byte green = ptrFirstPixel[y * nLineStride + x * 4 + 1];
                        byte red = ptrFirstPixel[y * nLineStride + x * 4 + 2];
                        byte alpha = ptrFirstPixel[y * nLineStride + x * 4 + 3];
                        ret[x, y] = System.Drawing.Color.FromArgb(alpha, red, green, blue);
                    }
                }
            }
            bmp.UnlockBits(bmpData);
            return ret;
        }

        /// <summary>
        /// Create grayscale Bitmap from RGBA Bitmap, which alpha channel may be used for PointSpriteSeried3D as MapImage.
        /// </summary>
        /// <param name="bitmapIn"></param>
        /// <returns></returns>
        public static Bitmap CreateGrayscaleAlphaMap(Bitmap bitmapIn)
        {
            // The alpha of each source pixel is written into B, G and R, and the output alpha is
            // always 255. Transparency therefore becomes brightness: fully transparent gives
            // black, opaque gives white.
            Bitmap bmp = bitmapIn;
            if (bitmapIn.PixelFormat != PixelFormat.Format32bppArgb)
                bmp = (Bitmap)ConvertImageToFormat32bppArgb(bitmapIn);

            int width = bmp.Width;
            int height = bmp.Height;

            BitmapData bmpData = bmp.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
                ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            Bitmap retBitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            BitmapData retBitmapData = retBitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
                ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

            unsafe
            {
                byte* ptrFirstPixel = (byte*)bmpData.Scan0;
                byte* ptrFirstPixelRet = (byte*)retBitmapData.Scan0;
                // The source stride is reused for the destination offsets. Both bitmaps share the
                // same size and 32bpp format, so their rows line up.
                int nLineStride = bmpData.Stride;
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        byte alpha;
                        int nOffset = y * nLineStride + x * 4;
                        alpha = ptrFirstPixel[nOffset + 3];
                        ptrFirstPixelRet[nOffset] = alpha;
                        ptrFirstPixelRet[nOffset + 1] = alpha;
                        ptrFirstPixelRet[nOffset + 2] = alpha;
                        ptrFirstPixelRet[nOffset + 3] = 255;
                    }
                }
            }
            bmp.UnlockBits(bmpData);
            retBitmap.UnlockBits(retBitmapData);
            return retBitmap;
        }


        /// <summary>
        /// Sets Bitmap alpha channel value.
        /// </summary>
        /// <param name="bitmapIn"></param>
        /// <param name="alpha"></param>
        /// <returns></returns>
        public static Bitmap AdjustBitmapAlpha(Bitmap bitmapIn, int alpha)
        {
            // Keeps B, G and R and replaces every pixel's alpha with the given value. The int is
            // cast to byte unchecked, so only its low 8 bits are kept (256 becomes 0).
            Bitmap bmp = bitmapIn;
            if (bitmapIn.PixelFormat != PixelFormat.Format32bppArgb)
                bmp = (Bitmap)ConvertImageToFormat32bppArgb(bitmapIn);

            int width = bmp.Width;
            int height = bmp.Height;

            BitmapData bmpData = bmp.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
                ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            Bitmap retBitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            BitmapData retBitmapData = retBitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
                ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

            unsafe
            {
                byte* ptrFirstPixel = (byte*)bmpData.Scan0;
                byte* ptrFirstPixelRet = (byte*)retBitmapData.Scan0;
                int nLineStride = bmpData.Stride;
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        int nOffset = y * nLineStride + x * 4;
                        var blue = ptrFirstPixel[nOffset];
                        var green = ptrFirstPixel[nOffset + 1];
                        var red = ptrFirstPixel[nOffset + 2];
                        ptrFirstPixelRet[nOffset] = blue;
                        ptrFirstPixelRet[nOffset + 1] = green;
                        ptrFirstPixelRet[nOffset + 2] = red;
                        ptrFirstPixelRet[nOffset + 3] = (byte)alpha;
                    }
                }
            }
            bmp.UnlockBits(bmpData);
            retBitmap.UnlockBits(retBitmapData);
            return retBitmap;
        }

        /// <summary>
        /// Gets Wpf Colors from Pixels from a Bitmap.
        /// </summary>
        /// <param name="bitmapIn"></param>
        /// <returns></returns>
        public static Color[][] GetPixelWpfColors(Bitmap bitmapIn)
        {
            if (bitmapIn == null)
                return null;

            Bitmap bmp = bitmapIn;
            if (bitmapIn.PixelFormat != PixelFormat.Format32bppArgb)
                bmp = (Bitmap)ConvertImageToFormat32bppArgb(bitmapIn);

            int width = bmp.Width;
            int height = bmp.Height;

            BitmapData bmpData = bmp.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            // Jagged result indexed [x][y], one inner array per column.
            Color[][] wpfColors = new Color[width][];
            for (int i = 0; i < width; i++)
                wpfColors[i] = new Color[height];

            unsafe
            {
                byte* ptrFirstPixel = (byte*)bmpData.Scan0;
                int nLineStride = bmpData.Stride;
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        byte blue = ptrFirstPixel[y * nLineStride + x * 4];
                        byte green = ptrFirstPixel[y * nLineStride + x * 4 + 1];
                        byte red = ptrFirstPixel[y * nLineStride + x * 4 + 2];
                        byte alpha = ptrFirstPixel[y * nLineStride + x * 4 + 3];
                        wpfColors[x][y] = Color.FromArgb(alpha, red, green, blue);
                    }
                }
            }
            bmp.UnlockBits(bmpData);
            return wpfColors;
        }

        public static Bitmap BitmapSegmentFromBitmap(Bitmap bitmapIn, int firstColumnIndex, int segmentWidth, int firstRowIndex, int segmentHeight)
        {
            if (bitmapIn == null)
                return null;

            Bitmap bmp = bitmapIn;
            if (bitmapIn.PixelFormat != PixelFormat.Format32bppArgb)
                bmp = (Bitmap)ConvertImageToFormat32bppArgb(bitmapIn);

            int width = bmp.Width;
            int height = bmp.Height;
            if (width < 1 || height < 1)
                return null;
            // The segment is shortened so it stops at the right and bottom image edges. Example:
            // width 100, first column 90 and segment width 20 give 10.
            if (firstColumnIndex + segmentWidth > width)
                segmentWidth = width - firstColumnIndex;
            if (firstRowIndex + segmentHeight > height)
                segmentHeight = height - firstRowIndex;

            Bitmap retBitmap = new Bitmap(segmentWidth, segmentHeight, bmp.PixelFormat);

            BitmapData bmpData = bmp.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
            ImageLockMode.ReadOnly, bmp.PixelFormat);

            BitmapData retBitmapData = retBitmap.LockBits(new System.Drawing.Rectangle(0, 0, segmentWidth, segmentHeight),
                ImageLockMode.WriteOnly, retBitmap.PixelFormat);

            unsafe
            {
                byte* ptrFirstPixel = (byte*)bmpData.Scan0;
                byte* ptrFirstPixelRet = (byte*)retBitmapData.Scan0;
                var stride = bmpData.Stride;
                var bytesPerPix = stride / width;
                var targetStride = segmentWidth * bytesPerPix;
                for (int y = firstRowIndex; y < firstRowIndex + segmentHeight; y++)
                {
                    for (int x = firstColumnIndex; x < firstColumnIndex + segmentWidth; x++)
                    {
                        var offsetY = y - firstRowIndex;
                        var offsetX = x - firstColumnIndex;
                        (*(int*)&ptrFirstPixelRet[offsetY * targetStride + offsetX * 4]) = (int)(*(uint*)&ptrFirstPixel[y * stride + x * 4]);
                    }
                }
            }
            bmp.UnlockBits(bmpData);
            retBitmap.UnlockBits(retBitmapData);
            return retBitmap;
        }

        /// <summary>
        /// Helper method for retrieving all controls/subcontrols from the specified parent control.
        /// </summary>
        /// <param name="control">Parent control</param>
        /// <param name="getSubControls">Specifies if sub controls shall also been retrieved.</param>
        /// <returns></returns>
        public static List<System.Windows.Forms.Control> GetAllControls(System.Windows.Forms.Control control, bool getSubControls)
        {
            // Order is depth-first: each child is followed immediately by all of its descendants.
            List<System.Windows.Forms.Control> foundControls = new List<System.Windows.Forms.Control>();
            foreach (System.Windows.Forms.Control childControl in control.Controls)
            {
                foundControls.Add(childControl);
                if (getSubControls)
                {
                    List<System.Windows.Forms.Control> foundSubControls = GetAllControls(childControl, getSubControls);
                    foundControls.AddRange(foundSubControls);
                }
            }
            return foundControls;
        }


        /// <summary>
        ///  Rotate 3D-coordinate about origin of global coordinate system.
        ///  Angles must be given in degrees [deg].
        /// </summary>
        /// <param name="point"></param>
        /// <param name="angleAboutXAxis"></param>
        /// <param name="angleAboutYAxis"></param>
        /// <param name="angleAboutZAxis"></param>
        /// <returns></returns>
        public static PointDouble3D Rotate3DCoordinate(PointDouble3D point, double angleAboutXAxis, double angleAboutYAxis, double angleAboutZAxis)
        {
            // Degrees are converted to radians and passed as yaw = Y, pitch = X, roll = Z. The
            // math is done in float, so precision drops to about 7 digits.
            var vector = new SharpDX.Vector3((float)point.X, (float)point.Y, (float)point.Z);
            var rotation = SharpDX.Matrix.RotationYawPitchRoll((float)(Math.PI * angleAboutYAxis / 180.0),
                (float)(Math.PI * angleAboutXAxis / 180.0),
                (float)(Math.PI * angleAboutZAxis / 180.0));

            var rotatedVector = SharpDX.Vector3.Transform(vector, rotation);
            return new PointDouble3D(rotatedVector.X, rotatedVector.Y, rotatedVector.Z);
        }


        /// <summary>
        /// Round value to nearest positive or negative interval. (e.g. 0.7 to 0.5, -0.8 to -1.0)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="interval"></param>
        /// <returns></returns>
        public static double RoundToNearestInterval(double value, double interval)
        {
            // vv is the multiple of interval at or below value. 0.7 with interval 0.5 gives
            // candidates 0.5 and 1.0 and returns 0.5. A tie picks the upper candidate.
            double vv = Math.Floor(value / interval) * interval;
            double vv2 = vv + interval;
            return value - vv < vv2 - value ? vv : vv2;
        }

        /// <summary>
        /// Picks the nearer of the two neighbouring powers by linear distance, not log distance.
        /// Example: 30 in base 10 lies between 10 and 100, 20 &lt; 70, so the result is 10.
        /// </summary>
        internal static double RoundToNearestLog(double d, double baseee)
        {
            double log = Math.Log(d, baseee);
            double v1 = Math.Pow(baseee, (int)Math.Floor(log));
            double v2 = Math.Pow(baseee, (int)Math.Ceiling(log));

            return d - v1 < v2 - d ? v1 : v2;
        }

        /// <summary>
        /// Convert Ticks to Seconds.
        /// </summary>
        /// <param name="ticks"></param>
        /// <returns></returns>
        public static double ConvertTicksToSeconds(long ticks)
        {
            // One tick is 100 ns, so 10,000,000 ticks make a second.
            double dSeconds = ticks / 10000000.0;
            return Convert.ToDouble(dSeconds.ToString());
        }

        /// <summary>
        /// Calculate Gradient Color in between given two colors by given position percents.
        /// </summary>
        /// <param name="colorFrom"></param>
        /// <param name="colorTo"></param>
        /// <param name="positionPercents"></param>
        /// <returns></returns>
        public static Color CalcGradient(Color colorFrom, Color colorTo, double positionPercents)
        {
            // Percentages are clamped: 0 or less returns the start colour, 100 or more returns the
            // end colour.
            if (positionPercents <= 0)
                return colorFrom;
            else if (positionPercents >= 100)
                return colorTo;

            // Each channel moves linearly and truncates toward zero. Example: R from 0 to 255 at
            // 50 % gives 127.
            Color ret = Color.FromArgb(
                (byte)(colorFrom.A + (int)(positionPercents * (colorTo.A - colorFrom.A) / 100.0)),
                (byte)(colorFrom.R + (int)(positionPercents * (colorTo.R - colorFrom.R) / 100.0)),
                (byte)(colorFrom.G + (int)(positionPercents * (colorTo.G - colorFrom.G) / 100.0)),
                (byte)(colorFrom.B + (int)(positionPercents * (colorTo.B - colorFrom.B) / 100.0))
                );
            return ret;
        }

        /// <summary>
        /// Same blend on packed ARGB ints. Example: 0xFF000000 to 0xFFFFFFFF at 50 % gives
        /// 0xFF7F7F7F.
        /// </summary>
        internal static int CalcGradientUInt32(int colorFrom32int, int colorTo32, double positionPercents)
        {
            if (positionPercents <= 0)
                return colorFrom32int;
            else if (positionPercents >= 100)
                return colorTo32;

            float fracPercents = (float)positionPercents / 100.0f;
            int intColor = colorFrom32int;
            uint ucColorFrom = (uint)colorTo32;
            // Alpha is masked as uint so the sign bit of a packed int does not make the shifted
            // value negative.
            int colorFromA = (int)(((uint)intColor & 0xFF000000) >> 24);
            int colorFromR = (intColor & 0x00FF0000) >> 16;
            int colorFromG = (intColor & 0x0000FF00) >> 8;
            int colorFromB = (intColor & 0x000000FF);

            int colorToA = (int)((ucColorFrom & 0xFF000000) >> 24);
            int colorToR = (((int)ucColorFrom) & 0x00FF0000) >> 16;
            int colorToG = (((int)ucColorFrom) & 0x0000FF00) >> 8;
            int colorToB = (((int)ucColorFrom) & 0x000000FF);

            int A = colorFromA + (int)(fracPercents * (colorToA - colorFromA));
            uint R = (uint)(colorFromR + (int)(fracPercents * (colorToR - colorFromR)));
            uint G = (uint)(colorFromG + (int)(fracPercents * (colorToG - colorFromG)));
            uint B = (uint)(colorFromB + (int)(fracPercents * (colorToB - colorFromB)));


            int ret = (int)((A << 24) | (int)(R << 16) | (int)(G << 8) | (int)B);
            return ret;
        }

        /// <summary>
        /// Calculates area in square-pixels of a given polygon.
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public static double CalcPolygonArea(PointDouble2D[] points)
        {
            // Shoelace formula. The result is signed, positive for counter-clockwise order with Y
            // up. Example: the unit square (0,0), (1,0), (1,1), (0,1) gives 1.
            int N = points.Length;
            double a = 0.0;
            for (int p = N - 1, q = 0; q < N; p = q++)
            {
                a += points[p].X * points[q].Y - points[q].X * points[p].Y;
            }
            return a * 0.5;
        }

        /// <summary>
        /// Get polygon center of gravity from given points.
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public static PointDouble2D CalcPolygonCenterOfGravity(PointDouble2D[] points)
        {
            int points_number = points.Length;
            PointDouble2D center = new PointDouble2D(0, 0);
            double temp = 0;
            double re = 0;
            double im = 0;
            double cross = 0;
            // The edge from the last point back to the first is only included when the last point
            // repeats the first.
            for (int i = 0; i < points_number - 1; i++)
            {
                cross = points[i].X * points[i + 1].Y - points[i + 1].X * points[i].Y;
                temp += cross;
                re += (points[i].X + points[i + 1].X) * cross;
                im += (points[i].Y + points[i + 1].Y) * cross;
            }

            double area = temp / 2;
            // A zero-area polygon, including fewer than three distinct points, returns (0, 0).
            if (area != 0)
            {
                center.X = re / area / 6;
                center.Y = im / area / 6;
            }
            return center;
        }

        /// <summary>See also "intensity heatmap"</summary>
        public static int[] ConvertDataToColorsByFixedIntervalPalette(double[] dataValues, double[] paletteStepValues, Color[] paletteStepColors)
        {
            if (paletteStepColors == null || paletteStepValues == null || dataValues == null)
                return null;
            int COnLength = dataValues.Length;
            int paletteStepsCount = paletteStepColors.Length;
            // Step values are assumed evenly spaced. Only the first and last are read, and at
            // least two colours are needed. Example: values 0 to 30 with 4 colours give a step of
            // 10.
            double paletteStep = (paletteStepValues[paletteStepsCount - 1] - paletteStepValues[0]) / (paletteStepsCount - 1);
            int[] paletteStepsAlsoNeededColors = new int[paletteStepsCount];
            // converting System.Windows.Media.Color to BGRA integer
            for (int i = 0; i < paletteStepsCount; i++)
            {
                paletteStepsAlsoNeededColors[i] = paletteStepColors[i].ToArgb();
            }
            int colorBlack = paletteStepsAlsoNeededColors[0];
            int colorWhite = paletteStepsAlsoNeededColors[paletteStepsCount - 1];
            double valueSmallest = paletteStepValues[0];
            double valueBiggest = paletteStepValues[paletteStepsCount - 1];
            int[] colorBitmapAlsoNeededIntegers = new int[COnLength];
            // colors computing
            for (int i = 0; i < COnLength; i++)
            {
                double val = dataValues[i];
                if (val <= valueSmallest)
                {
                    colorBitmapAlsoNeededIntegers[i] = colorBlack;
                }
                else if (val >= valueBiggest)
                {
                    colorBitmapAlsoNeededIntegers[i] = colorWhite;
                }
                else
                {
                    var val2 = val - valueSmallest;
                    // Example: step 10 and value 17 give interval 1 and a blend of 0.7 toward
                    // colour 2.
                    int intervalNum = (int)(val2 / paletteStep);
                    float deltaLeft = (float)(val2 % paletteStep / paletteStep);
                    uint leftColor = (uint)paletteStepsAlsoNeededColors[intervalNum];
                    int rightColor = paletteStepsAlsoNeededColors[intervalNum + 1];
                    // Channels are blended at their packed bit positions without shifting, and the
                    // final masks trim carry into neighbouring channels.
                    int leftA = (int)leftColor & unchecked((int)0xFF000000);
                    int leftR = (int)leftColor & 0x00FF0000;
                    int leftG = (int)leftColor & 0x0000FF00;
                    int leftB = (int)leftColor & 0x000000FF;

                    int deltaA = ((int)(rightColor & 0xFF000000)) - leftA;
                    int deltaR = ((int)(rightColor & 0x00FF0000)) - leftR;
                    int deltaG = ((int)(rightColor & 0x0000FF00)) - leftG;
                    int deltaB = ((int)(rightColor & 0x000000FF)) - leftB;
                    uint a = (uint)(leftA + (int)(deltaLeft * deltaA));
                    uint r = (uint)(leftR + (int)(deltaLeft * deltaR));
                    uint g = (uint)(leftG + (int)(deltaLeft * deltaG));
                    uint b = (uint)(leftB + (int)(deltaLeft * deltaB));
                    colorBitmapAlsoNeededIntegers[i] = (int)(a & 0xFF000000 | r & 0x00FF0000 | g & 0x0000FF00 | b & 0x000000FF);
                }
            }
            return colorBitmapAlsoNeededIntegers;
        }

        /// <summary>Gets values of Intensity Gid points.</summary>
        /// <param name="data">Intensity Grid data</param>
        /// <returns>Intensity Grid values</returns>
        public static double[][] ExtractValues(IntensityPoint[,] data)
        {
            if (data == null)                   // checking if array exists
                return null;
            int width = data.GetLength(0);      // getting width of array
            int height = data.GetLength(1);     // getting height of array
            // Either dimension being zero yields null, not an empty array.
            if (width == 0 || height == 0)      // if array sides are equal to zero, returning null
                return null;
            double[][] values = new double[width][];
            for (int i = 0; i < width; i++)
            {
                values[i] = new double[height];
            }
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    values[i][j] = data[i, j].Value;
                }
            }
            return values;
        }

        /// <summary>
        /// Converts double array of values to IntesityPoint array.
        /// </summary>
        /// <param name="values">Intensity Grid values</param>
        /// <returns>Intensity Grid data</returns>
        public static IntensityPoint[,] IntensityValuesToIntensityGridPoints(double[][] values)
        {
            if (values == null)                      // checking if array exists
                return null;
            // Row length is taken from the first row, and every row is assumed at least that long.
            int COnLength = values.GetLength(0);    // getting length of array
            if (COnLength == 0)                      // if array length is equal to zero, returning null
                return null;
            if (values[0] == null)                  // checking if array exists
                return null;
            int CLength = values[0].Length;         // getting length of array
            IntensityPoint[,] data = new IntensityPoint[COnLength, CLength];

            for (int i = 0; i < COnLength; i++)
            {
                for (int j = 0; j < CLength; j++)
                {
                    data[i, j].Value = values[i][j];
                }
            }
            return data;
        }

        /// <summary>
        /// Creates an interpolated matrix with bilinear interpolation method.
        /// </summary>
        /// <param name="sourceArray">The source matrix</param>
        /// <param name="factorX">The intensity grid width divider. Defines the dimensions of the target matrix.</param>
        /// <param name="factorY">The intensity grid height divider. Defines the dimensions of the target matrix</param>
        /// <returns>Intensity Grid values</returns>
        public static double[][] InterpolateBilinear(double[][] sourceArray, int factorX, int factorY)
        {
            if (sourceArray == null)                    // checking if array exists
                return null;
            // Factors below 1 are raised to 1, so the output is never smaller than the input.
            if (factorX < 1)// factors must be positive integers
                factorX = 1;
            if (factorY < 1)
                factorY = 1;
            int widthOriginal = sourceArray.GetLength(0);   // getting width of original array
            if (widthOriginal == 0)                         // if width is zero, returning null
                return null;
            if (sourceArray[0] == null)                     // checking if array exists
                return null;
            int heightOriginal = sourceArray[0].Length;     // getting height of original array
            double valueDistWidth = 1;
            double valueDistHeight = 1;
            double multX = valueDistWidth / factorX;
            double multY = valueDistHeight / factorY;
            // The original points are kept and factor - 1 points are inserted between neighbours.
            // Example: 3 points with factor 4 give 9.
            int newWidth = (widthOriginal - 1) * factorX + 1;
            int newHeight = (heightOriginal - 1) * factorY + 1;
            double[][] ret = new double[newWidth][];
            for (int i = 0; i < newWidth; i++)
            {
                ret[i] = new double[newHeight];
            }
            for (int v1 = 0; v1 < newWidth; v1++)
            {
                int x1 = v1 / factorX;
                int x2 = Math.Min(x1 + 1, widthOriginal - 1);
                // Fraction of the way from x1 to x2, in steps of 1/factor. Example: factor 4 and
                // v1 = 6 give x1 = 1 and 0.5.
                double fractalX = (v1 % factorX) * multX;
                for (int v2 = 0; v2 < newHeight; v2++)
                {
                    int y1 = v2 / factorY;
                    int y2 = Math.Min(y1 + 1, heightOriginal - 1);
                    double fractalY = (v2 % factorY) * multY;
                    double dataValue = PerformBilinearInterpolation(fractalX, fractalY,
                        sourceArray[x1][y1],
                        sourceArray[x2][y1],
                        sourceArray[x1][y2],
                        sourceArray[x2][y2]);
                    ret[v1][v2] = dataValue;
                }
            }
            return ret;
        }

        private static double PerformBilinearInterpolation(double x, double y, double x1, double x2, double y1, double y2, double z11, double z12, double z21, double z22)
        {
            // General form over arbitrary corner coordinates. Equal x1 and x2, or equal y1 and y2,
            // divide by zero.
            double w = (y2 - y) / (y2 - y1) * ((x2 - x) / (x2 - x1) * z11 + (x - x1) / (x2 - x1) * z21);
            double e = (y - y1) / (y2 - y1) * ((x2 - x) / (x2 - x1) * z12 + (x - x1) / (x2 - x1) * z22);
            return w + e;
        }

        private static double PerformBilinearInterpolation(double x, double y, double z11, double z12, double z21, double z22)
        {
            // Unit-square form: x and y run from 0 to 1 between the corner values.
            return (1 - y) * ((1 - x) * z11 + x * z21) + y * ((1 - x) * z12 + x * z22);
        }

        /// <summary>
        /// Solves coordinate result between two points according to the given distance from point 1.
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="distanceFromP1"></param>
        /// <param name="result"></param>
        /// <returns>True if calculation was probable.</returns>
        public static bool SolvePointBetweenPoints(PointFloat point1, PointFloat point2, float distanceFromP1, out PointFloat result)
        {
            result = new PointFloat();

            // The distance is not clamped, so values beyond the segment extrapolate past p2 or
            // behind p1. Example: (0,0) to (10,0) at distance 3 gives (3,0).
            float wholeDistance = (float)Math.Sqrt((point1.X - point2.X) * (point1.X - point2.X) + (point1.Y - point2.Y) * (point1.Y - point2.Y));
            // Coincident points have no direction, so the method reports failure with a default
            // result.
            if (wholeDistance == 0)
                return false;
            float distanceDifference = wholeDistance - distanceFromP1;

            result.X = (distanceDifference * point1.X + distanceFromP1 * point2.X) / wholeDistance;
            result.Y = (distanceDifference * point1.Y + distanceFromP1 * point2.Y) / wholeDistance;

            return true;
        }

        internal static bool SolvePointBetweenPoints(ElvaRo.RenderingDefinitions.PointFloat point1, ElvaRo.RenderingDefinitions.PointFloat point2, float distanceFromP1, out ElvaRo.RenderingDefinitions.PointFloat result)
        {
            result = new ElvaRo.RenderingDefinitions.PointFloat();

            float wholeDistance = (float)Math.Sqrt((point1.X - point2.X) * (point1.X - point2.X) + (point1.Y - point2.Y) * (point1.Y - point2.Y));
            if (wholeDistance == 0)
                return false;
            float distanceDifference = wholeDistance - distanceFromP1;

            result.X = (distanceDifference * point1.X + distanceFromP1 * point2.X) / wholeDistance;
            result.Y = (distanceDifference * point1.Y + distanceFromP1 * point2.Y) / wholeDistance;

            return true;
        }

        internal static ElvaRo.RenderingDefinitions.PointFloat SolvePointBetweenPointsSimple(ElvaRo.RenderingDefinitions.PointFloat p1, ElvaRo.RenderingDefinitions.PointFloat p2, float fract)
        {
            // fract is clamped to [0,1]: 0 gives p1 and 1 gives p2.
            if (fract < 0)
                fract = 0;
            else if (fract > 1)
                fract = 1;
            ElvaRo.RenderingDefinitions.PointFloat p;
            p.X = ((1 - fract) * p1.X + fract * p2.X);
            p.Y = ((1 - fract) * p1.Y + fract * p2.Y);
            return p;
        }


        /// <summary>
        /// Calculate point between two existing points (the 2D engine-point form AnnotationBase calls).
        /// </summary>
        internal static ElvaRo.RenderingDefinitions.PointFloat SolvePointBetweenPoints(
            ElvaRo.RenderingDefinitions.PointFloat point1, ElvaRo.RenderingDefinitions.PointFloat point2, float fPercentFromP1)
        {
            // The fraction is clamped to 0..1, so the result always lies on the segment.
            if (fPercentFromP1 < 0.0f)
                fPercentFromP1 = 0.0f;
            if (fPercentFromP1 > 1.0f)
                fPercentFromP1 = 1.0f;

            ElvaRo.RenderingDefinitions.PointFloat result;
            result.X = (1.0f - fPercentFromP1) * point1.X + fPercentFromP1 * point2.X;
            result.Y = (1.0f - fPercentFromP1) * point1.Y + fPercentFromP1 * point2.Y;
            return result;
        }

        /// <summary>
        /// Solves coordinate result between two points according to the given distance from point 1.
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="fPointPositionFromP1"> Value between [0,1]: How far the solved result is from P1 normalized between two points: 0 is at P1, 1 is at P2 and 0.5 is the point at middle.</param>
        /// <returns></returns>
        public static PointFloatXYZ SolvePointBetweenPoints(PointFloatXYZ point1, PointFloatXYZ point2, float fPointPositionFromP1)
        {
            PointFloatXYZ pointRet = new PointFloatXYZ();
            if (fPointPositionFromP1 < 0)
                fPointPositionFromP1 = 0;
            else if (fPointPositionFromP1 > 1)
                fPointPositionFromP1 = 1;

            pointRet.X = ((1 - fPointPositionFromP1) * point1.X + fPointPositionFromP1 * point2.X);
            pointRet.Y = ((1 - fPointPositionFromP1) * point1.Y + fPointPositionFromP1 * point2.Y);
            pointRet.Z = ((1 - fPointPositionFromP1) * point1.Z + fPointPositionFromP1 * point2.Z);

            return pointRet;
        }

        internal static void SeparatorCSV_GetValuesForSeries(SeparatorCSV separatorCSV, out char separatorCellLocal, out char separatorCellAnotherType)
        {
            separatorCellLocal = ',';
            separatorCellAnotherType = '.';

            // Semicolon cells pair with a comma decimal and comma cells with a point, so the two
            // never clash. Auto follows the current culture's decimal separator.
            if (separatorCSV == SeparatorCSV.Semicolon)
            {
                separatorCellLocal = ';';
                separatorCellAnotherType = ',';
                return;
            }
            else if (separatorCSV == SeparatorCSV.Comma)
            {
                separatorCellLocal = ',';
                separatorCellAnotherType = '.';
                return;
            }
            else
            {
                if (separatorCSV == SeparatorCSV.Auto)
                {
                    string separator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                    if (separator.Length >= 0 && separator[0] == ',')
                    {
                        separatorCellLocal = ';';
                        separatorCellAnotherType = ',';
                    }
                }
            }
        }

        internal static string DoubleValueToLineCSV(double value, char separatorLocal)
        {
            // Invariant formatting always uses '.', which is then swapped for the chosen decimal
            // character. Example: 1.5 with ',' gives "1,5".
            string str = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            str = str.Replace(',', separatorLocal);
            str = str.Replace('.', separatorLocal);

            return str;
        }
        internal static string FloatValueToLineCSV(float value, char separatorLocal)
        {
            string str = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            str = str.Replace(',', separatorLocal);
            str = str.Replace('.', separatorLocal);

            return str;
        }

        internal static bool TextToDoubleNumber(string strText, char separatorCellLocal, out double outputDouble)
        {
            // replace .. with just one and both commas with selected type
            strText = strText.Replace(',', separatorCellLocal);
            strText = strText.Replace('.', separatorCellLocal);
            strText = strText.Replace(separatorCellLocal, '.');
            outputDouble = double.NaN;
            try
            {
                // TryParse does not throw on bad text. It sets the output to 0, so the method
                // sets NaN and returns false.
                if (!double.TryParse(strText,
                        System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint
        , System.Globalization.CultureInfo.InvariantCulture, out outputDouble))
                {
                    outputDouble = double.NaN;
                    return false;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }
        internal static bool TextToFloatNumber(string strText, char separatorCellLocal, out float outputFloat)
        {
            // replace .. with just one and both commas with selected type
            strText = strText.Replace(',', separatorCellLocal);
            strText = strText.Replace('.', separatorCellLocal);
            strText = strText.Replace(separatorCellLocal, '.');
            outputFloat = float.NaN;
            try
            {
                if (!float.TryParse(strText,
                        System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint
        , System.Globalization.CultureInfo.InvariantCulture, out outputFloat))
                {
                    outputFloat = float.NaN;
                    return false;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }
        internal static double TextToDoubleNumber(string strText, char separatorCellLocal)
        {
            // replace .. with just one and both commas with selected type
            strText = strText.Replace(',', separatorCellLocal);
            strText = strText.Replace('.', separatorCellLocal);
            strText = strText.Replace(separatorCellLocal, '.');
            double outputDouble = double.NaN;
            try
            {
                if (!double.TryParse(strText,
                        System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint
        , System.Globalization.CultureInfo.InvariantCulture, out outputDouble))
                    outputDouble = double.NaN;
            }
            catch
            {
            }

            return outputDouble;
        }

        /// <summary>
        /// Output follows the current culture's short date pattern.
        /// </summary>
        internal static string DateTimeToValueLine(DateTime dateTime)
        {
            // format like  in excel, only limited by current system settings...                
            return dateTime.ToShortDateString();
        }

        internal static string ColorToValueLine(Color color)
        {
            return (color.ToArgb()).ToString();
        }

        /// <summary>
        /// Detects, if running under Win64 application framework whether directly or in WOW64.
        /// </summary>
        /// <returns></returns>
        public static bool Is64BitProcess()
        {
            bool isWow64 = false;

            Process p = Process.GetCurrentProcess();
            bool retVal = false;
            // A WOW64 process is 32-bit code on a 64-bit OS, so it reports false.
            if (!IsWow64Process(p.Handle, ref isWow64))
            {
                return false;
            }
            if (isWow64)
            {
                retVal = false;
                return retVal;
            }

            StringBuilder sb = new StringBuilder(256);
            // A zero return means the OS has no WOW64 system directory, meaning a 32-bit OS.
            // Otherwise a non-WOW64 process on a 64-bit OS is 64-bit.
            if (GetSystemWow64Directory(sb, (uint)sb.Length) == 0)
            {
                retVal = false;
                return retVal;
            }
            retVal = true;

            return retVal;
        }

        #region Map Tools
        /// <summary>
        ///  Calculation will return exact measure in KILOMETERS.
        /// </summary>
        /// <param name="coord1"></param>
        /// <param name="coord2"></param>
        /// <returns></returns>
        public static double CalculateMapDistance(PointFloat coord1, PointFloat coord2)
        {
            return CalculateMapDistance(coord1.X, coord1.Y, coord2.X, coord2.Y);
        }

        /// <summary>
        /// Calculation will return exact measure in KILOMETERS.
        /// </summary>
        /// <param name="coord1">Coord in (x) longitude, (y) latitude form</param>
        /// <param name="coord2"></param>
        /// <returns></returns>
        public static double CalculateMapDistance(System.Drawing.PointF coord1, System.Drawing.PointF coord2)
        {
            return CalculateMapDistance(coord1.X, coord1.Y, coord2.X, coord2.Y);
        }

        /// <summary>
        ///  Calculation will return exact measure in KILOMETERS.
        /// </summary>
        /// <param name="coordinate1"></param>
        /// <param name="coordinate2"></param>
        /// <returns></returns>
        public static double CalculateMapDistance(MapCoordinate coordinate1, MapCoordinate coordinate2)
        {
            return CalculateMapDistance(coordinate1.Longitude, coordinate1.Latitude, coordinate2.Longitude, coordinate2.Latitude);
        }

        /// <summary>
        /// Calculation will return exact measure in KILOMETERS.
        /// </summary>
        /// <param name="longitude1"></param>
        /// <param name="latitude1"></param>
        /// <param name="longitude2"></param>
        /// <param name="latitude2"></param>
        /// <returns></returns>
        public static double CalculateMapDistance(double longitude1, double latitude1, double longitude2, double latitude2)
        {
            // Haversine great-circle distance on a sphere of radius 6371 km. Example: 1 degree of
            // longitude along the equator is about 111.19 km.
            longitude1 = Math.PI * longitude1 / 180;
            longitude2 = Math.PI * longitude2 / 180;
            latitude1 = Math.PI * latitude1 / 180;
            latitude2 = Math.PI * latitude2 / 180;

            var dLat = latitude2 - latitude1;
            var dLong = longitude2 - longitude1;
            var value1 = Math.Sin(dLat/2);
            var value2 = Math.Sin(dLong/2);
            var value3 = value1 * value1 + Math.Cos(latitude1)*Math.Cos(latitude2)*value2*value2;
            // Math.Min keeps rounding error from pushing the Asin argument above 1 for
            // near-antipodal points.
            return 2 * Math.Asin(Math.Min(1, Math.Sqrt(value3)))* 6371;
        }  

        /// <summary>
        /// Converts MapCoordinate (degrees) to 3D point on a sphere of given radius.
        /// </summary>
        /// <param name="mapCoordinate"></param>
        /// <param name="sphereRadius"></param>
        /// <returns></returns>
        public static PointDouble3D ConvertMapCoordTo3DPointOnSphere(MapCoordinate mapCoordinate, double sphereRadius)
        {
            // Y is the polar axis. Latitude 0, longitude 0 maps to (0, 0, -r), and longitude 90
            // east maps to (r, 0, 0).
            PointDouble3D point;
            point = new PointDouble3D();
            double lati = mapCoordinate.Latitude * Math.PI / 180;
            double longi = mapCoordinate.Longitude * Math.PI / 180;

            var theta = lati;
            point.Y = sphereRadius * Math.Sin(theta);

            var value1 = Math.Cos(theta) * sphereRadius;
            var phi = longi;
            point.X = value1 * Math.Sin(phi);
            point.Z = -value1 * Math.Cos(phi);
            return point;
        }
        /// <summary>
        /// Calculates sphere alpha and theta zoom angles from MapCoordinate.
        /// </summary>
        /// <param name="coordinate"></param>
        /// <param name="sphereRadius"></param>
        /// <param name="theta"></param>
        /// <param name="phi"></param>
        public static void CalculateMapCoordSphericalAngles(MapCoordinate coordinate, double sphereRadius, out double phi, out double theta)
        {
            var xyz = ConvertMapCoordTo3DPointOnSphere(coordinate, sphereRadius);
            phi = Math.Asin(xyz.Z / sphereRadius) * 180 / Math.PI;
            theta = -Math.Acos(xyz.X / Math.Sqrt(xyz.X * xyz.X + xyz.Y * xyz.Y)) * 180 / Math.PI;
        }
        private static MapCoordinate[] CalculateLatitudeCoords(MapCoordinate beginPoint, MapCoordinate endPoint, double angleStep, bool ignoreLatitudeRange)
        {
            double minLat = Math.Min(beginPoint.Latitude, endPoint.Latitude);
            double maxLat = Math.Max(beginPoint.Latitude, endPoint.Latitude);
            double longitude = beginPoint.Longitude;
            if (ignoreLatitudeRange)
            {
                minLat = -180;
                maxLat = 180;
            }

            var coords = new List<MapCoordinate>();
            // The loop runs one step past maxLat and clamps, so the last point is exactly maxLat.
            // Example: 10 to 25 with step 10 gives 10, 20, 25.
            for (double lat = minLat; lat < maxLat + angleStep; lat += angleStep)
            {
                // final point should be maxLat
                double currentLat = lat;
                if (currentLat > maxLat)
                    currentLat = maxLat;
                coords.Add(new MapCoordinate(currentLat, longitude));
            }
            return coords.ToArray();
        }

        /// <summary>
        /// Get all full great circle <see cref="MapCoordinate"/> breakpoints. Suppose we have two beginpoints with different latitudes that lies on parallel (ortodrome) course anyway
        /// </summary>
        /// <param name="beginPoint"><see cref="MapCoordinate"/> of the begin point</param>
        /// <param name="endPoint"><see cref="MapCoordinate"/> of the end point</param>
        /// <param name="angleStep">Route regeherated every angleStep. Depends on the beginPoint longitude and endPoint longitude</param>
        /// <returns></returns>
        public static MapCoordinate[] CalculateSphereFullGreatCircleCoords(MapCoordinate beginPoint, MapCoordinate endPoint, double angleStep)
        {
            // Equal longitudes mean the route is a meridian, so only latitude varies. The full
            // circle ignores the endpoints' latitude span.
            if (beginPoint.Longitude == endPoint.Longitude)
            {
                return CalculateLatitudeCoords(beginPoint, endPoint, angleStep, true);
            }
            else
            {
                double aa, bb, maxLong;
                if (!CalcCommonCircularRouteData(beginPoint, endPoint,
                    out aa, out bb, out maxLong))
                { return null; }

                var coords = CalcFullRouteFromBeginPoint(-180, 180, angleStep, aa, bb);
                return coords;
            }
        }

        /// <summary>
        /// Produces the ascending-node longitude (aa) and tan of the inclination (bb) of the great
        /// circle through both points. Latitude along it is then atan(bb * sin(lon - aa)).
        /// </summary>
        private static bool CalcCommonCircularRouteData(MapCoordinate beginPoint, MapCoordinate endPoint,
            out double aa, out double bb, out double maximalLong)
        {
            var lat1 = beginPoint.Latitude;
            var long1 = beginPoint.Longitude;
            var lat2 = endPoint.Latitude;
            var long2 = endPoint.Longitude;

            aa = 0; bb = 0; maximalLong = 0;
            // Identical points, and antipodal points (omega of 180 degrees), do not define a
            // unique circle, so both return false.
            if (lat1 == lat2 && long1 == long2)
            {
                return false;
            }

            // longitudinal difference between longitudes given on west and east
            double longDelta = long2 - long1;
            // The longitude difference is taken the short way around. Example: 170 to -170 gives
            // -340, which becomes +20.
            double sig = 0.0 - longDelta / Math.Abs(longDelta);
            if (Math.Abs(longDelta) > 180)
                longDelta = (360 - Math.Abs(longDelta)) * sig;

            // convert degree latitudes and longitudes to radians
            double alfa1 = lat1 * Math.PI / 180;
            double beta1 = long1 * Math.PI / 180;
            double alfa2 = lat2 * Math.PI / 180;
            double beta2 = longDelta * Math.PI / 180; // longDelta is difference between original longitudes

            // calculation of omega angle: 0 <= omega <= pi
            double omega = Math.Sin(alfa1) * Math.Sin(alfa2) + Math.Cos(alfa1) * Math.Cos(alfa2) *
                Math.Cos(beta2);
            omega = Math.Acos(omega);

            if (omega * 180 / Math.PI == 180)
            {
                return false;
            }

            // calculation of angular measure psi
            double cosPsi = (Math.Sin(alfa2) - Math.Cos(omega) * Math.Sin(alfa1)) / (Math.Sin(omega) *
                Math.Cos(alfa1));
            double psi = Math.Acos(cosPsi);

            maximalLong = psi * 180 / Math.PI;
            if (beta2 < 0)
                maximalLong = 360 - (maximalLong);

            psi = maximalLong * Math.PI / 180;

            // calculating final result
            var fullValMinusArctan = Math.Atan(Math.Sin(alfa1) * Math.Tan(psi));
            if (Math.Tan(psi) < 0)
                fullValMinusArctan += Math.PI;

            double beta1Mod = beta1;
            if (beta1 < 0)
                beta1Mod = beta1 + 2 * Math.PI;
            var delta = beta1Mod - fullValMinusArctan;
            if (delta < 0)
                delta = delta + 2 * Math.PI;
            if (delta > 2 * Math.PI)
                delta = delta - 2 * Math.PI;

            // An inclination of exactly π/2 is a polar circle, whose tangent is unbounded, so it
            // is rejected.
            var tempOmega = Math.Acos(Math.Sin(psi) * Math.Cos(alfa1));
            if (tempOmega == PI_INV_2)
                return false;
            tempOmega = Math.Abs(Math.Tan(tempOmega));

            // delta is delta step from original longitude (beta1) and lattitude is calculated anyway in a draw loop with increasing next longitude (east or west)
            aa = delta;
            bb = tempOmega;

            return true; // full great-circle way
        }

        /// <summary>
        /// Longitudes are clamped to maxLong on the last step and wrapped into 0 to 360.
        /// MapCoordinate is built with latitude first.
        /// </summary>
        private static MapCoordinate[] CalcFullRouteFromBeginPoint(double minLong, double maxLong, double angleStep, double aa, double bb)
        {
            var coords = new List<MapCoordinate>();
            // calculate result, step step degrees
            for (double dd = minLong; dd < maxLong + angleStep; dd += angleStep)
            {
                double ddTemp = dd;
                if (ddTemp > maxLong)
                    ddTemp = maxLong;
                if (ddTemp < 0)
                    ddTemp += 360.0;

                double tempValue = ddTemp * Math.PI / 180 - aa;
                if (tempValue < 0)
                    tempValue += 2 * Math.PI;
                var tempValue2 = Math.Atan(Math.Sin(tempValue) * bb)
                        * 180 / Math.PI;

                coords.Add(new MapCoordinate(tempValue2, ddTemp));
            }
            return coords.ToArray();
        }

        /// <summary>
        /// Get all <see cref="MapCoordinate"/> breakpoints from one longitude difference. Create pinwheel-routes.
        /// </summary>
        /// <param name="beginPoint"><see cref="MapCoordinate"/> of the begin point</param>
        /// <param name="endPoint"><see cref="MapCoordinate"/> of the end point</param>
        /// <param name="sphereRadius">Earth radiues for calculations. Default is 6371 km</param>
        /// <param name="angleStep">Route regeherated every angleStep. Depends on the beginPoint longitude and endPoint longitude</param>
        /// <returns></returns>
        public static MapCoordinate[] CalculateSphericalRoute(MapCoordinate beginPoint, MapCoordinate endPoint, double sphereRadius, double angleStep)
        {
            if (beginPoint.Longitude == endPoint.Longitude)
            {
                return CalculateLatitudeCoords(beginPoint, endPoint, angleStep, false);
            }
            else
            {
                double aa, bb, maximalLong;
                if (!ChartTools.CalcCommonCircularRouteData(beginPoint, endPoint,
                    out aa, out bb, out maximalLong))
                { return null; }

                double minLong = Math.Min(beginPoint.Longitude, endPoint.Longitude);
                double maxLong = Math.Max(beginPoint.Longitude, endPoint.Longitude);

                // while large regions?
                if (maxLong - minLong > 180)
                {
                    minLong = Math.Max(beginPoint.Longitude, endPoint.Longitude);
                    maxLong = Math.Min(beginPoint.Longitude, endPoint.Longitude) + 360;
                }

                var coords = CalcFullRouteFromBeginPoint(minLong, maxLong, angleStep, aa, bb);
                return coords;
            }
        }

        /// <summary>
        /// Get degree-arcminute-arcsecond-postfix(N,E,S,W) decimal format value. Example: 54,20,15,15,CoordPostfix.N. 
        /// </summary>
        /// <param name="degrees"></param>
        /// <param name="arcMinutes"></param>
        /// <param name="arcSeconds"></param>
        /// <param name="postfix"></param>
        /// <returns></returns>
        public static double ConvertMapCoordDMSToDegrees(uint degrees, uint arcMinutes, double arcSeconds, CoordPostfix postfix)
        {
            // negative negative
            if (arcSeconds < 0)
                arcSeconds = -arcSeconds;
            // Example: 54, 20, 15 with N gives 54 + 1215 / 3600 = 54.3375. W and S negate the
            // result.
            double arcMinutesConvedred = (arcMinutes * 60 + arcSeconds) / 3600.0;
            double retVal = (degrees + arcMinutesConvedred);
            if (postfix == CoordPostfix.W || postfix == CoordPostfix.S)
                return -retVal;
            else
                return retVal;
        }

        /// <summary>
        /// Get degree-arcminute-arcsecond-postfix decimal format value. Example: -54,20,15. 
        /// </summary>
        /// <param name="degrees"></param>
        /// <param name="arcMinutes"></param>
        /// <param name="arcSeconds"></param>
        /// <returns></returns>
        public static double ConvertMapCoordDMSToDegrees(int degrees, uint arcMinutes, double arcSeconds)
        {
            if (arcSeconds < 0) // negative negative
                arcSeconds = -arcSeconds;

            double arcMinutesConvedred = (arcMinutes * 60 + arcSeconds) / 3600.0;
            // Minutes and seconds take the sign of degrees. Example: -54, 20, 15 gives -54.3375.
            double retVal = degrees < 0 ? degrees - arcMinutesConvedred : degrees + arcMinutesConvedred;

            return retVal;
        }



        #endregion Map Tools

        /// <summary>
        /// Checks whether two points are near each other (less than 0.1 apart in both X and Y).
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static bool SamePoint(PointFloat p1, PointFloat p2)
        {
            // Points count as equal when both X and Y differ by less than 0.1.
            if (Math.Abs(p1.X - p2.X) >= 0.1f)
                return false;
            if (Math.Abs(p1.Y - p2.Y) >= 0.1f)
                return false;
            return true;
        }


        /// <summary>
        /// Shows assemblies how they are loaded into App Domain.
        /// </summary>
        public static void ShowLoadedAssemblies()
        {
            StringBuilder str = new StringBuilder();
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var assembly in assemblies)
            {
                str.AppendLine(assembly.GetName().Name);
            }
            System.Windows.Forms.MessageBox.Show(str.ToString(), "Loaded Assemblies");
        }

        /// <summary>
        /// Calculates angles in 360 deg-based angle between point on sphere surface
        /// </summary>
        /// <param name="arcLength"></param>
        /// <param name="lat"></param>
        /// <returns></returns>
        internal static double ChangeLatitudeToDeg(double arcLength, double lat)
        {
            // A latitude at a pole (an odd multiple of 90) returns 0. Otherwise, metres
            // along a parallel are turned into degrees with Earth radius 6371000 m scaled by
            // cos(lat).
            if (Math.Abs(lat % 180) == 90)
                return 0;
            // alpha = L * 360/(2*PI*r*cos(lat*PI/180))
            return (360 * arcLength) / (Math.Cos(MathRoutines.DegreesAsRadians(lat))
                * 6371000.0 * 2 * Math.PI);
        }

        internal static double ChangeLongitudeToDeg(double arcLength)
        {
            // Metres along a meridian to degrees. Example: about 111195 m is 1 degree.
            return (360 * arcLength) / (2 * Math.PI * 6371000.0); // = (360/formula)*L
        }

        internal static double CalculateAngleByCoordinates(PointFloat[] m_RoutePoints, bool makeNegative)
        {
            // using slower more complicated method that counts for smaller deviations:                
            int N = m_RoutePoints.Length;
            // Least-squares slope over all points, returned as an angle in degrees. If all X
            // values are equal the denominator is zero. makeNegative flips the sign, for example
            // for a Y-down axis.
            double n = N;
            double xxsum, xysum, xisum, yisum, slope;
            xxsum = xysum = xisum = yisum = 0;
            for (int i = 0; i < N; i++)
            {
                double xval = m_RoutePoints[i].X;
                double yval = m_RoutePoints[i].Y;
                xxsum += xval * xval;
                xysum += xval * yval;
                xisum += xval;
                yisum += yval;
            }
            double m_Slope = n * xxsum - xisum * xisum;
            slope = (n * xysum - xisum * yisum) / m_Slope;
            double arctan = Math.Atan2(makeNegative ? -slope : slope, 1);
            return 180d * arctan / Math.PI;
        }


        /// <summary>
        /// Converts System.Drawing color to ARGB integer.
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static int ColorToInt(System.Drawing.Color color)
        {
            return color.ToArgb();
        }

        internal static bool IsNaN(double value)
        {
            return double.IsNaN(value);
        }

        internal static bool IsNaN(float value)
        {
            return float.IsNaN(value);
        }

        internal static void Sleep(int milliseconds)
        {
            System.Threading.Thread.Sleep(milliseconds);
        }

        internal static bool FileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        internal static void TryDelete(string filePath)
        {
            // Delete failures such as a locked file are ignored, so callers cannot tell if the
            // file remains.
            if (File.Exists(filePath))
            {
                try
                {
                    File.Delete(filePath);
                }
                catch
                {
                }
            }
        }

        internal static Assembly GetAssemblyInfo(object obj, out string typeName, out string version)
        {
            Type type = obj.GetType();
            typeName = type.Name;
            Assembly assembly = Assembly.GetAssembly(type);
            version = assembly.GetName().Version.ToString();
            return assembly;
        }

        /// <summary>
        /// The first line is returned as the header and never passed to the reader. Reading stops
        /// at the first line the reader rejects. A missing file gives (false, ""), and an I/O error
        /// gives false with whatever header was read.
        /// </summary>
        internal static Tuple<bool, string> ReadCsvFile(string filePath, SeparatorCSV separator, CsvLineReader lineReader)
        {
            if (!FileExists(filePath))
            {
                return new Tuple<bool, string>(false, "");
            }
            bool success = true;
            string header = "";
            try
            {
                using (StreamReader reader = new StreamReader(filePath))
                {
                    header = reader.ReadLine();
                    string line = reader.ReadLine();
                    bool lineOk = true;
                    while (lineOk && line != null)
                    {
                        lineOk = lineReader(line);
                        line = reader.ReadLine();
                    }
                    success = lineOk;
                }
            }
            catch
            {
                success = false;
            }
            return new Tuple<bool, string>(success, header);
        }



        // BarSeries.SaveToCSV calls it.
        /// <summary>
        /// Creates the folder of the file if it does not exist yet.
        /// </summary>
        internal static void SaveFileCreateFolder(string file)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(file));
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }

        // AxisBase's coerce callbacks call it.
        internal static void FixDoubleValueToRange(ref double value, double min, double max)
        {
            if (value < min)
                value = min;
            else if (value > max)
                value = max;
        }

        // Called at the SaveToFile/EMF sites.
        internal static void DeleteFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch
                {
                }
            }
        }

        internal delegate bool CsvLineReader(string line);
    }
}
