using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Media;

using CoolMuscle.Joysticks;
using CoolMuscle.Spline;
using log4net;
using CommonServiceLocator;
using CyreNia.Localization;
using CyreNia.Model;
using CyreNia.Services;

namespace CyreNia
{
    /// <summary>
    /// Provides shared helper functions for the application
    /// </summary>
    class Utilities
    {
        #region Static Constants
        private const string AxisCopySuffix = "Copy";
        #endregion

        #region Static Fields

        private static readonly ILog Log = LogManager.GetLogger(typeof(Utilities));
        #endregion

        #region Static Methods
        /// <summary>
        /// Determines if one double value is approximately equal to another double value.
        /// Added to the is separate class to be easily replaced with a lambda function in the future
        /// http://msdn.microsoft.com/en-us/library/ms229177%28v=vs.110%29.aspx?cs-save-lang=1&cs-lang=csharp#code-snippet-1
        /// </summary>
        /// <param name="d1">First double value to compare</param>
        /// <param name="d2">Second double value to compare</param>
        /// <returns>True if d1 and d2 are approximately equal</returns>
        static public bool AboutEqual(double d1, double d2)
        {
            double epsilon = Math.Abs(d1 - d2);
            // Fixed absolute tolerance of 1e-11, so it does not scale with the size of the values
            // compared.
            return (epsilon < .00000000001);
        }

        /// <summary>
        /// Gets the default file path for projects
        /// </summary>
        /// <returns>the directory path for projects</returns>
        static public string GetProjectDefaultFilePath()
        {
            var path = Properties.Settings.Default.ProjectFilePath;
            // An empty setting is replaced by the user's documents folder and saved, so later
            // calls return the stored value.
            if (path.Length == 0)
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                SetProjectDefaultFilePath(path);
            }
            return path;
        }

        /// <summary>
        /// Sets the persisted default file path for projects.
        /// Updating the value causes the settings to be written to disk
        /// </summary>
        /// <param name="path">The path for projects</param>
        static public void SetProjectDefaultFilePath(string path)
        {
            Properties.Settings.Default.ProjectFilePath = path;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Gets the default file path for axies
        /// </summary>
        /// <returns>the directory path for axies</returns>
        static public string GetAxisDefaultFilePath()
        {
            var path = Properties.Settings.Default.AxisFilePath;
            if (path.Length == 0)
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                SetAxisDefaultFilePath(path);
            }
            return path;
        }

        /// <summary>
        /// Sets the persisted default file path for axies.
        /// </summary>
        /// <param name="path">The path for axies</param>
        static public void SetAxisDefaultFilePath(string path)
        {
            Properties.Settings.Default.AxisFilePath = path;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Gets the file path for profiles
        /// </summary>
        /// <returns>the directory path for profiles</returns>
        static public string GetProfileDefaultFilePath()
        {
            var path = Properties.Settings.Default.ProfileFilePath;
            if (path.Length == 0)
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                SetProfileDefaultFilePath(path);
            }
            return path;
        }

        /// <summary>
        /// Sets the persisted default file path for profiles
        /// </summary>
        /// <param name="path">The path for profiles</param>
        static public void SetProfileDefaultFilePath(string path)
        {
            Properties.Settings.Default.ProfileFilePath = path;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// true if the fileName has a path, default extension and name
        /// </summary>
        static public bool ValidateFileName(string fileName)
        {
            try
            {
                // Each check fails fast; any exception from path parsing is treated as invalid
                // rather than propagated.
                if (!Path.IsPathRooted(fileName))
                {
                    return false;
                }

                if (string.IsNullOrWhiteSpace(Path.GetFileName(fileName)))
                {
                    return false;
                }

                if (string.IsNullOrWhiteSpace(Path.GetExtension(fileName)))
                {
                    return false;
                }

                // The folder must exist already; the file itself does not have to.
                if (!Directory.Exists(Path.GetDirectoryName(fileName)))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Debug("ValidateFileName", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Find the next available axis numbers
        /// </summary>
        /// <returns>Axis Name</returns>
        public static string GetUniqueAxisName()
        {
            //Initialize counter with possible name
            int iCounter = 1;


            //Get the ObservableCollection<Axis> list
            IDataService ds = ServiceLocator.Current.GetInstance<IDataService>();

            //Extra guard
            if (ds != null && ds.SelectedProject != null && ds.SelectedProject.Axes.Count > 0)
            {
                //Find the next unique name
                while (ds.SelectedProject.Axes.Where(x => string.Equals(x.Name,
                    string.Format("{0} {1}", UIStrings.DefaultAxisPropertyName, iCounter))).DefaultIfEmpty(null).FirstOrDefault() != null)
                {
                    // Counts up from 1 until "<default name> N" is unused; gaps are filled, e.g.
                    // with names 1 and 3 taken this yields 2.
                    iCounter++;
                }
            }

            //Return the unique name
            return string.Format("{0} {1}", UIStrings.DefaultAxisPropertyName, iCounter);
        }

        /// <summary>
        /// Find the name to use for a deep copy of an axis.
        /// </summary>
        /// <returns>Axis Name</returns>
        public static string GetCopyAxisName(string sourceName)
        {
            //No name given, generate a default unique axis name
            if (string.IsNullOrWhiteSpace(sourceName))
            {
                return GetUniqueAxisName();
            }

            string copyName = string.Format("{0} {1}", sourceName, Utilities.AxisCopySuffix);

            IDataService ds = ServiceLocator.Current.GetInstance<IDataService>();

            //Safeguard. If no project available, simply return a copy name
            if (ds == null || ds.SelectedProject == null)
            {
                return copyName;
            }

            ObservableCollection<Axis> axes = ds.SelectedProject.Axes;

            //Check if copy name already exists or not
            if (axes.All(x => string.Equals(x.Name, copyName) == false))
            {
                // The plain "<name> Copy" is preferred; numbering starts at 2 only when it is
                // already taken, e.g. "Axis 1 Copy 2".
                return copyName;
            }

            //Initialize counter with possible name
            int iCounter = 2;

            //Find the next unique name
            while (axes.Any(x => string.Equals(x.Name, string.Format("{0} {1}", copyName, iCounter))))
            {
                iCounter++;
            }

            //Return the unique name
            return string.Format("{0} {1}", copyName, iCounter);
        }

        /// <summary>
        /// Find the next available show numbers
        /// </summary>
        /// <returns>Show Name</returns>
        public static string GetUniqueShowName()
        {
            //Initialize counter with possible name
            int iCounter = 1;


            //Get the ObservableCollection<Show> list
            IDataService ds = ServiceLocator.Current.GetInstance<IDataService>();

            //Extra guard
            if (ds != null && ds.SelectedProject != null && ds.SelectedProject.Shows.Count > 0)
            {
                //Find the next unique name
                while (ds.SelectedProject.Shows.Where(x => string.Equals(x.Name,
                    string.Format("{0} {1}", UIStrings.DefaultShowPropertyName, iCounter))).DefaultIfEmpty(null).FirstOrDefault() != null)
                {
                    iCounter++;
                }
            }

            //Return the unique name
            return string.Format("{0} {1}", UIStrings.DefaultShowPropertyName, iCounter);
        }

        /// <summary>
        /// Create a Catmull-Rom spline representing one axis of a Profile. Which tracked source
        /// generates the spline is named by the profile's SplineSource. Any unexpected failure
        /// returns an empty array.
        /// </summary>
        /// <param name="profile">Profile of data to create spline from</param>
        /// <returns>Array of double values representing the points in 1 axis</returns>
        public static double[] CreateSplineData(Profile profile)
        {
            var data = new double[0];
            if (profile == null)
            {
                return data;
            }
            try
            {
                if (profile.SplineSource == SplineGenerationSource.FixedInterval
                    && profile.Fis != null && profile.Fis.Count > 0 && profile.Fis.MarkerInterval > 0)
                {
                    // Example: 100 Hz with a marker every 10 samples gives 10 markers per second,
                    // so 100 ms between markers.
                    double millisecondsPerMarker = 1000d / (profile.Fis.Frequency / profile.Fis.MarkerInterval);
                    // Only every MarkerInterval-th sample is used as a spline marker, starting
                    // with index 0.
                    return CMSpline.DrawCatmullRom(profile.Fis.YValues
                        .Where((value, index) => index % profile.Fis.MarkerInterval == 0).ToArray(), (int)Math.Round(millisecondsPerMarker));
                }
                if (profile.SplineSource == SplineGenerationSource.Recorded
                    && profile.RecordedSample != null && profile.RecordedSample.Count > 0)
                {
                    return CMSpline.DrawCatmullRom(profile.RecordedSample.YValues.ToArray(),
                        (int)Math.Round(1000d / profile.RecordedSample.Frequency));
                }
            }
            catch
            {
                // Any failure in the spline library or in the data yields an empty array instead
                // of an exception.
                return data;
            }

            return data;
        }

        /// <summary>
        /// Create the default Catmull-Rom spline representing one axis of a Profile.
        /// No slope/offset and no FIS marker undecimation — just the markers as drawn.
        /// </summary>
        /// <param name="splinemarkers">Array of double values representing the marker Y-axis value</param>
        /// <param name="time">The amount of time in millseconds between spline markers in data</param>
        /// <returns>Array of double values representing the points in 1 axis</returns>
        public static double[] CreateSplineData(double[] splinemarkers, int time)
        {
            return CMSpline.DrawCatmullRom(splinemarkers, time);
        }

        /// <summary>
        /// Derive a Speed curve from a Position curve: each marker's speed is the
        /// position change from the previous marker divided by the marker interval.
        /// </summary>
        /// <param name="positionmarkers">Position (Y-axis) values per marker period</param>
        /// <param name="time">Marker interval in milliseconds</param>
        /// <returns>Speed (Y-axis) values per marker period</returns>
        public static double[] SetSpeedFromPosition(double[] positionmarkers, int time)
        {
            // Example: time 100 ms gives 10 markers per second, so a rise of 0.5 between markers
            // is a speed of 5.
            double markersPerSecond = 1000.0 / time;
            double[] speedmarkers = new double[positionmarkers.Length];
            if (positionmarkers.Length == 0)
            {
                return speedmarkers;
            }
            // The first marker has no predecessor, so its speed is defined as zero.
            speedmarkers[0] = 0;
            for (int i = 1; i < positionmarkers.Length; i++)
            {
                speedmarkers[i] = (positionmarkers[i] - positionmarkers[i - 1]) * markersPerSecond;
            }
            return speedmarkers;
        }

        /// <summary>
        /// Derive a Position curve from a Speed curve: each marker's position is the
        /// previous position plus speed × marker interval (in seconds).
        /// </summary>
        /// <param name="speedmarkers">Speed (Y-axis) values per marker period</param>
        /// <param name="startposition">Position value of the first marker</param>
        /// <param name="time">Marker interval in milliseconds</param>
        /// <returns>Position (Y-axis) values per marker period</returns>
        public static double[] SetPositionFromSpeed(double[] speedmarkers, double startposition, int time)
        {
            double secondsPerMarker = time / 1000.0;
            double[] positionmarkers = new double[speedmarkers.Length];
            if (speedmarkers.Length == 0)
            {
                return positionmarkers;
            }
            positionmarkers[0] = startposition;
            for (int i = 1; i < speedmarkers.Length; i++)
            {
                // Speed at marker i drives the step into marker i, so speed[0] is ignored and this
                // inverts SetSpeedFromPosition up to rounding.
                positionmarkers[i] = positionmarkers[i - 1] + speedmarkers[i] * secondsPerMarker;
            }
            return positionmarkers;
        }

        /// <summary>
        /// Create a Moving average filtered representing one axis of a Profile
        /// </summary>
        /// <param name="splinemarkers">Array of double values representing the marker Y-axis value</param>
        /// <param name="point">Number of points to average</param>
        /// <param name="gain">Percentage of  the contribution of the mean points</param>
        /// <returns>Array of double values representing the points in 1 axis</returns>      
        public static double[] MovingAverageFilter(double[] splinemarkers, int point, double gain)
        {
            double[] filtered = new double[splinemarkers.Length];

            //number of points in falloff region, different at start and end.
            int regionsize = 0;

            //sum moving in both directions, producing weighted moving average. weights of outermost points get cut-off on one side.
            double sum = 0;
            for (int i = 0; i < splinemarkers.Length; i++)
            {
                // Near either end the window shrinks so it never reaches past the array; the end
                // values stay unfiltered.
                if (i < point)
                {
                    regionsize = i;
                }
                else if (i >= splinemarkers.Length - point)
                {
                    regionsize = (splinemarkers.Length - i - 1);
                }
                else
                {
                    regionsize = point;
                }
                // Also caps the window when point exceeds half the length, so both neighbours i-j
                // and i+j stay in range.
                regionsize = Math.Min(regionsize, Math.Min(i, splinemarkers.Length - i - 1));

                sum = splinemarkers[i];
                for (int j = 1; j <= regionsize; j++)
                {
                    sum += splinemarkers[i - j] * gain;
                    sum += splinemarkers[i + j] * gain;
                }

                // Divides by the total weight, centre 1 plus 2×regionsize×gain; e.g. regionsize 2
                // and gain 0.5 gives 3.
                sum = sum / ((2 * regionsize * gain) + 1);

                filtered[i] = sum;
            }
            return filtered;
        }

        /// <summary>
        /// Sets the alpha transparency value of a color.
        /// </summary>
        /// <param name="a">The required alpha value.</param>
        /// <param name="color">The original color for which we want to apply
        /// the alpha value to.</param>
        /// <returns>A color that represents the color with changed alpha value.</returns>
        public static System.Windows.Media.Color SetTransparency(byte a, System.Windows.Media.Color color)
        {
            return System.Windows.Media.Color.FromArgb(a, color.R, color.G, color.B);
        }

        /// <summary>
        /// Converts a gdi color into a windows color value
        /// </summary>
        /// <param name="c">Gdi color value</param>
        /// <returns> Windows color value</returns>
        public static System.Windows.Media.Color ConvertColour(System.Drawing.Color c)
        {
            return System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
        }

        /// <summary>
        /// Given the data service, find the currently selected Joystick
        /// </summary>
        /// <param name="ds">The data service</param>
        /// <returns>The currently selected Joystick, or Joystick with Guid of Empty</returns>
        public static JoystickInformation FindJoystick(IDataService ds)
        {
            Guid guid;
            try
            {
                // A missing or unparsable setting falls back to the empty Guid, meaning no saved
                // choice.
                guid = System.Guid.Parse(Properties.Settings.Default.JoyStick);
            }
            catch
            {
                guid = Guid.Empty;
            }


            JoystickInformation joystick = new JoystickInformation();

            // An empty list yields a placeholder named "None" with an empty Guid.
            if (ds.Joysticks.Count == 0)
            {
                // no joystick list
                return new JoystickInformation()
                {
                    InstanceGuid = Guid.Empty,
                    InstanceName = "None",
                };
            }

            // The first joystick is the fallback whenever no saved choice matches.
            joystick = ds.Joysticks.First();  // in case guid is empty

            // if no current selection
            if (object.Equals(guid, Guid.Empty))
            {
                return joystick;
            }

            // find the default joystick
            joystick = ds.Joysticks.FirstOrDefault(x => object.Equals(x.InstanceGuid, guid));

            // Reads InstanceGuid on the FirstOrDefault result, so an unmatched Guid only falls
            // back to the first joystick when the default is non-null.
            if (object.Equals(joystick.InstanceGuid, Guid.Empty))
            {
                return ds.Joysticks.First();
            }
            else
            {
                return joystick;
            }
        }
        #endregion

    }

}
