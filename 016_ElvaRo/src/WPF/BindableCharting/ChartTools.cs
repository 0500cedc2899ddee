using ElvaRo.RenderingDefinitions;
using System;
using System.Globalization;
using System.IO;
using System.Windows.Media;
using System.Windows.Threading;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Helpers shared by the chart's classes: colours, numbers, timers and the CSV separators.
    /// </summary>
    internal static partial class ChartTools
    {
        #region Numbers

        internal static bool IsNaN(double value)
        {
            return double.IsNaN(value);
        }

        internal static bool IsNaN(float value)
        {
            return float.IsNaN(value);
        }

        public static double RoundToNearestInterval(double value, double interval)
        {
            // vv is the multiple of interval at or below value. 0.7 with interval 0.5 gives
            // candidates 0.5 and 1.0 and returns 0.5. A tie picks the upper candidate.
            double vv = Math.Floor(value / interval) * interval;
            double vv2 = vv + interval;
            return value - vv < vv2 - value ? vv : vv2;
        }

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
        /// The point at the given fraction of the way from point1 to point2; the fraction is
        /// kept within 0 to 1.
        /// </summary>
        internal static PointFloat SolvePointBetweenPoints(PointFloat point1, PointFloat point2, float fPointPositionFromP1)
        {
            if (fPointPositionFromP1 < 0)
            {
                fPointPositionFromP1 = 0;
            }
            else if (fPointPositionFromP1 > 1)
            {
                fPointPositionFromP1 = 1;
            }
            return new PointFloat((1 - fPointPositionFromP1) * point1.X + fPointPositionFromP1 * point2.X,
                (1 - fPointPositionFromP1) * point1.Y + fPointPositionFromP1 * point2.Y);
        }

        #endregion

        #region Colors

        /// <summary>
        /// Sets the WPF colour and the rendering colour that mirrors it.
        /// </summary>
        internal static void SetColor(ref Color wpfColor, Color colorToSet, ref ColorRD colorRD)
        {
            wpfColor = colorToSet;
            colorRD = colorToSet;
        }

        /// <summary>
        /// Sets the rendering colour and the WPF colour that mirrors it.
        /// </summary>
        internal static void SetColorRD(ref ColorRD colorRD, ColorRD colorToSet, ref Color wpfColor)
        {
            colorRD = colorToSet;
            wpfColor = colorToSet;
        }

        // SetColorAndUpdateColorRD, ColorToRGBForShader, SetNode, CopyWPFColorToRDColor, CalcUIColor,
        // AssignColor, AssignColorRD, SetColors and ConvertFromNetColor are the callers' other names for SetColor and SetColorRD, in both orders.
        internal static void SetColorAndUpdateColorRD(ref Color wpfColor, Color colorToSet, ref ColorRD colorRD) { SetColor(ref wpfColor, colorToSet, ref colorRD); }

        internal static void SetColorAndUpdateColorRD(ref ColorRD colorRD, ColorRD colorToSet, ref Color wpfColor) { SetColorRD(ref colorRD, colorToSet, ref wpfColor); }

        internal static void ColorToRGBForShader(ref Color wpfColor, Color colorToSet, ref ColorRD colorRD) { SetColor(ref wpfColor, colorToSet, ref colorRD); }

        internal static void ColorToRGBForShader(ref ColorRD colorRD, ColorRD colorToSet, ref Color wpfColor) { SetColorRD(ref colorRD, colorToSet, ref wpfColor); }

        internal static void SetNode(ref Color wpfColor, Color colorToSet, ref ColorRD colorRD) { SetColor(ref wpfColor, colorToSet, ref colorRD); }

        internal static void SetNode(ref ColorRD colorRD, ColorRD colorToSet, ref Color wpfColor) { SetColorRD(ref colorRD, colorToSet, ref wpfColor); }

        internal static void CopyWPFColorToRDColor(ref Color wpfColor, Color colorToSet, ref ColorRD colorRD) { SetColor(ref wpfColor, colorToSet, ref colorRD); }

        internal static void CalcUIColor(ref ColorRD colorRD, ColorRD colorToSet, ref Color wpfColor) { SetColorRD(ref colorRD, colorToSet, ref wpfColor); }

        internal static void AssignColor(ref Color wpfColor, Color colorToSet, ref ColorRD colorRD) { SetColor(ref wpfColor, colorToSet, ref colorRD); }

        internal static void AssignColorRD(ref ColorRD colorRD, ColorRD colorToSet, ref Color wpfColor) { SetColorRD(ref colorRD, colorToSet, ref wpfColor); }

        internal static void SetColors(ref ColorRD colorRD, ColorRD colorToSet, ref Color wpfColor) { SetColorRD(ref colorRD, colorToSet, ref wpfColor); }

        internal static void ConvertFromNetColor(ref ColorRD colorRD, ColorRD colorToSet, ref Color wpfColor) { SetColorRD(ref colorRD, colorToSet, ref wpfColor); }

        /// <summary>
        /// Converts a WPF colour to the rendering colour.
        /// </summary>
        internal static ColorRD CalcColor(Color color) { return color; }

        /// <summary>
        /// Converts color text (e.g. "#FF00FF00" or a color name) to color.
        /// </summary>
        public static Color ConvertFromString(string hex)
        {
            // Accepts "#AARRGGBB", "#RRGGBB" and named colours. Unrecognised text throws from
            // ColorConverter.
            return (Color)System.Windows.Media.ColorConverter.ConvertFromString(hex);
        }

        /// <summary>
        /// Converts a rendering colour to the WPF colour.
        /// </summary>
        internal static Color CalcColor(ColorRD color) { return color; }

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

        #endregion

        #region CSV

        /// <summary>
        /// The value separator and the decimal separator of a CSV file.
        /// </summary>
        internal static void GetCSVSeparatorChars(SeparatorCSV separator, out char valueSeparator, out char decimalSeparator)
        {
            if (separator == SeparatorCSV.Semicolon)
            {
                valueSeparator = ';';
                decimalSeparator = ',';
            }
            else
            {
                valueSeparator = ',';
                decimalSeparator = '.';
            }
        }

        /// <summary>
        /// A value as a CSV file writes it: full precision, no thousands separators, and the
        /// given decimal separator.
        /// </summary>
        internal static string FormatValueForCSV(double value, char decimalSeparator)
        {
            string text = value.ToString("R", CultureInfo.InvariantCulture);
            return decimalSeparator == '.' ? text : text.Replace('.', decimalSeparator);
        }

        /// <summary>
        /// A value as a CSV file holds it, written with the given decimal separator (FormatValueForCSV's
        /// inverse). A text that is not a number throws (SeriesBase3D.ParseDouble/ParseFloat catch it).
        /// </summary>
        internal static void GetValueFromCSV(string value, char decimalSeparator, out double result)
        {
            result = double.Parse(decimalSeparator == '.' ? value : value.Replace(decimalSeparator, '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        internal static void GetValueFromCSV(string value, char decimalSeparator, out float result)
        {
            result = float.Parse(decimalSeparator == '.' ? value : value.Replace(decimalSeparator, '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Handles one line of a CSV file; false means the line is not valid.
        /// </summary>
        internal delegate bool CSVLoadHelperMethod(string line);

        /// <summary>
        /// Reads the file line by line and hands each line that is not empty to the handler.
        /// Item1 tells if every line was valid, Item2 how many lines were handled.
        /// </summary>
        internal static Tuple<bool, int> LoadFromCSVHelper(string file, SeparatorCSV separator, CSVLoadHelperMethod lineHandler)
        {
            int lineCount = 0;
            if (lineHandler == null)
            {
                return new Tuple<bool, int>(false, lineCount);
            }
            try
            {
                using (StreamReader reader = new StreamReader(file))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Trim().Length == 0)
                        {
                            continue;
                        }
                        if (!lineHandler(line))
                        {
                            return new Tuple<bool, int>(false, lineCount);
                        }
                        lineCount++;
                    }
                }
            }
            catch (IOException)
            {
                return new Tuple<bool, int>(false, lineCount);
            }
            catch (UnauthorizedAccessException)
            {
                return new Tuple<bool, int>(false, lineCount);
            }
            return new Tuple<bool, int>(true, lineCount);
        }

        #endregion

        #region Files

        /// <summary>
        /// True when the file exists and can be opened for reading.
        /// </summary>
        internal static bool FileReadyForAccess(string file)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return false;
            }
            try
            {
                using (FileStream stream = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    return true;
                }
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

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

        #endregion

        #region Threads and timers

        internal static void Sleep(int milliseconds)
        {
            System.Threading.Thread.Sleep(milliseconds);
        }

        internal static bool IsTimerEnabled(DispatcherTimer timer)
        {
            if (timer is null)
                return false;
            return timer.IsEnabled;
        }

        /// <summary>
        /// Disposes the object, if any, and clears the reference.
        /// </summary>
        internal static void DisposeAndSetToNull<T>(ref T disposable) where T : class, IDisposable
        {
            if (disposable != null)
            {
                disposable.Dispose();
                disposable = null;
            }
        }

        #endregion

        #region Reflection and ranges

        /// <summary>
        /// Limits the value to the range [min, max].
        /// </summary>
        /// <summary>
        /// Picks the nearer of the two neighbouring powers by linear distance, not log distance.
        /// Example: 30 in base 10 lies between 10 and 100, 20 &lt; 70, so the result is 10.
        /// </summary>
        /// <summary>
        /// Area in square pixels of a polygon (PolygonSeries' triangulation tests its sign), on the
        /// engine points PolygonSeries holds.
        /// </summary>
        internal static double CalcPolygonArea(ElvaRo.RenderingDefinitions.PointFloat[] points)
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
        /// Polygon center of gravity (PolygonSeries passes its coordinates with the first point repeated
        /// at the end).
        /// </summary>
        internal static ElvaRo.RenderingDefinitions.PointFloat CalcPolygonCenterOfGravity(ElvaRo.RenderingDefinitions.PointFloat[] points)
        {
            int points_number = points.Length;
            ElvaRo.RenderingDefinitions.PointFloat center = new ElvaRo.RenderingDefinitions.PointFloat(0, 0);
            double temp = 0;
            double re = 0;
            double im = 0;
            double cross = 0;
            // The edge from the last point back to the first is only included when the last point
            // repeats the first.
            for (int i = 0; i < points_number - 1; i++)
            {
                cross = (double)points[i].X * points[i + 1].Y - (double)points[i + 1].X * points[i].Y;
                temp += cross;
                re += ((double)points[i].X + points[i + 1].X) * cross;
                im += ((double)points[i].Y + points[i + 1].Y) * cross;
            }

            double area = temp / 2;
            // A zero-area polygon, including fewer than three distinct points, returns (0, 0).
            if (area != 0)
            {
                center.X = (float)(re / area / 6);
                center.Y = (float)(im / area / 6);
            }
            return center;
        }

        internal static double RoundToNearestLog(double d, double logBase)
        {
            double log = Math.Log(d, logBase);
            double v1 = Math.Pow(logBase, (int)Math.Floor(log));
            double v2 = Math.Pow(logBase, (int)Math.Ceiling(log));

            return d - v1 < v2 - d ? v1 : v2;
        }

        internal static void FixDoubleValueToRange(ref double value, double min, double max)
        {
            if (value < min)
                value = min;
            else if (value > max)
                value = max;
        }

        /// <summary>
        /// Gets the assembly that declares the object's class, with its title (its name when it
        /// has no title attribute) and its version.
        /// </summary>
        internal static System.Reflection.Assembly GetAssembly(object obj, out string title, out string version)
        {
            System.Reflection.Assembly assembly = obj.GetType().Assembly;
            System.Reflection.AssemblyName name = assembly.GetName();
            var titleAttribute = (System.Reflection.AssemblyTitleAttribute)Attribute.GetCustomAttribute(assembly, typeof(System.Reflection.AssemblyTitleAttribute));
            title = titleAttribute != null && titleAttribute.Title.Length > 0 ? titleAttribute.Title : name.Name;
            version = name.Version.ToString();
            return assembly;
        }

        /// <summary>
        /// Writes the header and then one "name: value" line for each public field and readable
        /// property of the object.
        /// </summary>
        internal static string WriteStructToString(string header, object obj)
        {
            var sb = new System.Text.StringBuilder(header);
            foreach (var field in obj.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                sb.Append(Environment.NewLine).Append(field.Name).Append(": ").Append(field.GetValue(obj));
            foreach (var property in obj.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                if (property.CanRead && property.GetIndexParameters().Length == 0)
                    sb.Append(Environment.NewLine).Append(property.Name).Append(": ").Append(property.GetValue(obj, null));
            return sb.ToString();
        }

        #endregion

        #region Maps

        /// <summary>
        /// Metres per degree of latitude (and of longitude on the equator), on a sphere of the
        /// WGS 84 equatorial radius, 6,378,137 m.
        /// </summary>
        private const double MetresPerDegree = 6378137.0 * Math.PI / 180.0;

        /// <summary>
        /// Converts a north-south distance in metres to degrees of latitude.
        /// </summary>
        internal static double LatMetresToDegrees(double metres)
        {
            return metres / MetresPerDegree;
        }

        /// <summary>
        /// Converts an east-west distance in metres to degrees of longitude at the given latitude.
        /// </summary>
        internal static double LonMetresToDegrees(double metres, double latitude)
        {
            return metres / (MetresPerDegree * Math.Cos(latitude * Math.PI / 180.0));
        }

        #endregion

        /// <summary>
        /// The image as 32-bit bitmap data, the form that the engine makes textures from.
        /// </summary>
        internal static IBitmapData Make32BitBitmapData(System.Windows.Media.Imaging.BitmapFrame image)
        {
            return new ElvaRo.RenderingEngine.BitmapDataWpf(image, true);
        }
    }
}
