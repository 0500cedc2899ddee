using System;
using System.ComponentModel;
using ElvaRo.WPF.Charting.Views.View3D;

namespace ElvaRo.WPF.Charting.Axes
{
    /// <summary>
    /// X-axis of a 3D view. The owner may be null (the parameterless constructor passes null and
    /// makes it primary); the base class receives AxisDimension3D.X so it treats this as the X
    /// dimension.
    /// </summary>
    [Serializable]
    [Description("3D X-axis.")]
	public class AxisX3D : Axis3DBase
    {
        #region private fields
        /// <summary>
        /// Internal so assembly code can set it without the setter's redraw side effects; such
        /// writes leave cached draw data stale until something else frees it.
        /// </summary>
        internal AxisXLocation3D m_location;
        internal PlaneXAxis3D m_orientationPlane;
        #endregion

        #region constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public AxisX3D() : base(null, true, AxisDimension3D.X)
        {
        }

        /// <summary>
        /// Constructor with owner and primary axis.
        /// </summary>
        public AxisX3D(View3DBase owner, bool isPrimary) : base(owner, isPrimary, AxisDimension3D.X)
        {
        }

        #endregion
        #region public properties
        /// <summary>
        /// Manually set location. This selection is ignored when AutoLocation is used.
        /// </summary>
        [Description("Manually set location. This selection is ignored when AutoLocation is used.")]
		public AxisXLocation3D Location
        {
            get
            {
                return m_location;
            }
            set
            {
                m_location = value;
                // Cached geometry depends on location, so it is dropped before the chart is
                // notified; otherwise the redraw could reuse the old placement.
                FreeDrawData();
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Orientation plane of the axis bar and ticks.
        /// </summary>
        [Description("Orientation plane of the axis bar and ticks.")]
		public PlaneXAxis3D Orientation
        {
            get
            {
                return m_orientationPlane;
            }
            set
            {
                // Every assignment, even of the current value, frees draw data and raises a change
                // notification.
                m_orientationPlane = value;
                FreeDrawData();
                OnPropertyChanged(this, this, 0u, "");
            }
        }
        #endregion
    }
}
