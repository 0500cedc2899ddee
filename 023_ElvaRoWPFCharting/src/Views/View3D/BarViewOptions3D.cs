/*
 * Holds the bar layout settings for a 3D view as a chart node: grouping mode, stack sum, spacing
 * between bars in a group, and the group distance and side margins used when grouping is fitted.
 * Each public setter stores its value and then calls OnPropertyChanged with zero flags and an
 * empty string. Every assignment therefore raises a change notification, even when the value is
 * unchanged. StackSum is the only setter that checks its input.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.WPF.Charting.Views.ViewXY;

namespace ElvaRo.WPF.Charting.Views.View3D
{
    [Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("3D Bar view options.")]
    public class BarViewOptions3D : ChartNode
    {
        #region Constructor.
        /// <summary>
        /// Constructor.
        /// </summary>
        public BarViewOptions3D()
            : base()
        {

        }
        /// <summary>
        /// Constructor.
        /// </summary>
        public BarViewOptions3D(IChartNode owner)
            : base(owner)
        {

        }
        ///<summary>
        /// Destroy all resources.
        ///</summary>
        protected override void Dispose(bool disposing)
        {

            base.Dispose(disposing);
        }
        #endregion

        #region Fields

        

        /// <summary>
        /// Defaults are Manhattan grouping, a stack sum of 100, zero bar spacing, a fitted group
        /// distance of 5 and fitted side margins of 10.
        /// </summary>
        internal BarViewGrouping3D m_enumViewGrouping = BarViewGrouping3D.Manhattan;
        internal double m_dStackSum = 100;
        internal double m_dBarSpacing;

        internal double m_dIndexGroupingFitGroupDistance = 5;
        internal double m_dIndexGroupingFitGroupSideMargins = 10;

        #endregion

        /// <summary>
        /// These five counters start at zero, and no member of this class assigns them. They are
        /// internal, so other code in the assembly can read and write them.
        /// </summary>
        internal int m_iBarSeriesVisibleCount = 0;
        internal int m_iBarSeriesMaxValueCount = 0;
        internal double m_dBarSeriesTotalWidth = 0;
        internal double m_dBarSeriesTotalBarCount = 0;
        internal double m_dBarSeriesTotalBarGapCount = 0;


		#region Methods

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        /// <returns>Empty string.</returns>
        public override string ToString()
        {
            // Returns an empty string whatever the node's state.
            return "";
        }

		#endregion
		#region Properties

        /// <summary>
        /// Grouping series to view.
        /// </summary>
        [Description("Grouping series to view.")]
		public BarViewGrouping3D ViewGrouping
		{
			get 
			{
				return m_enumViewGrouping;
			}
			set 
			{
				m_enumViewGrouping = value;
                OnPropertyChanged(this, this, 0u, "");
			}
		}

        /// <summary>
        /// Stack sum.
        /// </summary>
        [Description("Stack sum.")]
        public double StackSum
        {
            get
            {
                return m_dStackSum;
            }
            set
            {
                // Negative sums are clamped to zero, so setting -5 stores 0. There is no upper
                // limit.
                if (value < 0) value = 0;
                m_dStackSum = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Space between bars in same group as world values.
        /// </summary>
        [Description("Space between bars in same group as world values.")]
        public double BarSpacing
        {
            get { 
                return m_dBarSpacing; 
            }
            // The value is stored as given with no clamping, so a negative spacing is accepted.
            // The two fit settings below behave the same way.
            set { 
                m_dBarSpacing = value; 
                OnPropertyChanged(this, this, 0u, "");
            }
        }


        /// <summary>
        /// Space between bar groups as world values, when grouping is fitted.
        /// </summary>
        [Description("Space between bar groups as world values, when grouping is fitted.")]
        public double IndexGroupingFitGroupDistance
        {
            get { return m_dIndexGroupingFitGroupDistance; }
            set { 
                m_dIndexGroupingFitGroupDistance = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Space between edge and nearest groups as world values, when grouping is fitted.
        /// </summary>
        [Description("Space between edge and nearest groups as world values, when grouping is fitted.")]
        public double IndexGroupingFitGroupSideMargins
        {
            get { return m_dIndexGroupingFitGroupSideMargins; }
            set { 
                m_dIndexGroupingFitGroupSideMargins = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        #endregion
    }
}
