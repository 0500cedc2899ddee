/*
 * Holds the pointer-button actions for a pie 3D view and computes an auto-fit range over that
 * view's series. The constructor that takes a ViewPie3D passes it to the base and also keeps it in
 * rjsdr; Dispose clears it, and the parameterless constructor leaves it null. GetAutoFitRange asks
 * each series for its minimum and maximum, merges them axis by axis, and widens the Y range to
 * include each bar series' base level. The three button actions are plain stored values, and their
 * setters raise no change notification.
 */
using SharpDX;
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.Views.ViewPie3D
{
    [Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Zoom, pan and rotation options for View3D")]
    public class ZoomPanOptionsPie3D : ZoomPanOptions3DBase
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal global::ElvaRo.WPF.Charting.Views.ViewPie3D.ViewPie3D rjsdr;

		#region Constructor.
		/// <summary>
		/// Constructor.
		/// </summary>
        public ZoomPanOptionsPie3D()
		{
			Construct();
		}
		/// <summary>
		/// Constructor.
		/// </summary>
        [Description("Constructor.")]
        public ZoomPanOptionsPie3D(ViewPie3D owner)
            : base(owner)
		{
            rjsdr = owner;

			Construct();
		}
		///<summary>
		/// Destroy all resources.
		///</summary>
		protected override void Dispose(bool disposing)
		{
            rjsdr = null;

			base.Dispose(disposing);
		}
        /// <summary>
        /// Construct common components.
        /// </summary>
		private void Construct()
		{
			
		}
		#endregion

  
		#region Functional

        /// <summary>
        /// By default the primary (left) button rotates, while the tertiary (middle) and secondary
        /// (right) buttons pan.
        /// </summary>
        internal UserInteractiveDeviceButtonAction3DPie m_mouseButtonActionLeft = UserInteractiveDeviceButtonAction3DPie.Rotate;
        internal UserInteractiveDeviceButtonAction3DPie m_mouseButtonActionMiddle = UserInteractiveDeviceButtonAction3DPie.Pan;
        internal UserInteractiveDeviceButtonAction3DPie m_mouseButtonActionRight = UserInteractiveDeviceButtonAction3DPie.Pan;


        /// <summary>
        /// Gets the combined value range of the view's series.
        /// </summary>
        /// <param name="minimum">Minimum of the range.</param>
        /// <param name="maximum">Maximum of the range.</param>
        /// <returns>True if any series gave a range.</returns>
        public bool GetAutoFitRange(out PointDouble3D minimum, out PointDouble3D maximum)
        {
            // With no owner, minimum is set to double.MaxValue and maximum to double.MinValue on
            // every axis, and the method reports no range.
            if (m_owner == null)
            {
                minimum = new PointDouble3D(double.MaxValue, double.MaxValue, double.MaxValue);
                maximum = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
                return false;
            }

            minimum = new PointDouble3D();
            maximum = new PointDouble3D();

            List<Series3D.SeriesBase3D> seriesList = rjsdr.GetAllSeries();
            if (0 < seriesList.Count)
            {
                // The accumulators start inverted, so the first series that reports a range
                // replaces every bound.
                double xMin = double.MaxValue;
                double yMin = double.MaxValue;
                double zMin = double.MaxValue;
                double xMax = double.MinValue;
                double yMax = double.MinValue;
                double zMax = double.MinValue;
                int cnt = seriesList.Count;
                bool bFitReady = false;
                for (int i = 0; i < cnt; i++)
                {
                    Series3D.SeriesBase3D series = seriesList[i];
                    // minimum and maximum serve as scratch space for each series' own range. They
                    // are overwritten on every call here and hold the merged result only after the
                    // loop.
                    if (series.GetMinMaxValues(out minimum, out maximum) == true)
                    {
                        if (minimum.X < xMin)
                        {
                            xMin = minimum.X;
                        }
                        if (minimum.Y < yMin)
                        {
                            yMin = minimum.Y;
                        }
                        if (minimum.Z < zMin)
                        {
                            zMin = minimum.Z;
                        }
                        if (xMax < maximum.X)
                        {
                            xMax = maximum.X;
                        }
                        if (yMax < maximum.Y)
                        {
                            yMax = maximum.Y;
                        }
                        if (zMax < maximum.Z)
                        {
                            zMax = maximum.Z;
                        }
                        bFitReady = true;
                    }

                    // The base level widens Y even for a series that gave no range, but it never
                    // sets bFitReady. For example, a bar series with Y from 2 to 8 and base level
                    // 0 gives yMin 0 and yMax 8; with base level 10 it gives yMin 2 and yMax 10.
                    if (series is Series3D.BarSeries3D) //! Include the bar base level in the Y range.
                    {
                        double dBarBase = (series as Series3D.BarSeries3D).m_dBaseLevel;
                        if (dBarBase < yMin)
                        {
                            yMin = dBarBase;
                        }
                        else if (yMax < dBarBase)
                        {
                            yMax = dBarBase;
                        }
                    }
                }
                // Writes the merged bounds back to the outputs. Any bound that no series touched
                // keeps its starting MaxValue or MinValue.
                minimum.X = xMin;
                minimum.Y = yMin;
                minimum.Z = zMin;
                maximum.X = xMax;
                maximum.Y = yMax;
                maximum.Z = zMax;
                // True only if at least one series' GetMinMaxValues returned true.
                return bFitReady;
            }
            // An empty series list returns false with both outputs at default PointDouble3D
            // values, not the inverted values used when there is no owner.
            return false;
        }


		#endregion


        /// <summary>
        /// Returns an empty string.
        /// </summary>
        /// <returns>Empty string.</returns>
        public override string ToString()
        {
            return "";
        }

        #region Properties

        /// <summary>
        /// Device primary button action
        /// </summary>
        [Description("Device primary button action.")]
        public UserInteractiveDeviceButtonAction3DPie DevicePrimaryButtonAction
        {
            // The primary action maps to the left-button field, the secondary to the right-button
            // field, and the tertiary to the middle-button field.
            get { return m_mouseButtonActionLeft; }
            set { m_mouseButtonActionLeft = value; }
        }

        /// <summary>
        /// Device tertiary button action.
        /// </summary>
        [Description("Device tertiary button action.")]
        public UserInteractiveDeviceButtonAction3DPie DeviceTertiaryButtonAction
        {
            get { return m_mouseButtonActionMiddle; }
            set { m_mouseButtonActionMiddle = value; }
        }

        /// <summary>
        /// Device secondary button action.
        /// </summary>
        [Description("Device secondary button action.")]
        public UserInteractiveDeviceButtonAction3DPie DeviceSecondaryButtonAction
        {
            get { return m_mouseButtonActionRight; }
            set { m_mouseButtonActionRight = value; }
        }

        #endregion


    }
}
