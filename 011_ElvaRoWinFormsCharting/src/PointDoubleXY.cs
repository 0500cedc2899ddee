using System;





using System.ComponentModel;

using System.ComponentModel.Design;

using System.ComponentModel.Design.Serialization;

using System.ComponentModel.Design.ObjectModel;





using ElvaRo.WinForms.Definitions;

using ElvaRo.WinForms.Charting.TypeConverters;



namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// This type is used in LightningCharts property arrays.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter)), Description("XY point.")]
    [Serializable()]
    public class PointDoubleXY : ChartNode
    {
        #region Fields
        internal double m_dX;
        internal double m_dY;
        #endregion

        /// <summary>
        /// Create new instance.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public PointDoubleXY(IChartNode owner, double x, double y)
            : base(owner)
        {
            // Stores values without raising the data-changed event.
            this.m_dX = x;
            this.m_dY = y;
        }

        /// <summary>
        /// Create new instance.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public PointDoubleXY(double x, double y)
        {
            // Calls the parameterless base constructor, so no owner is attached here.
            this.m_dX = x;
            this.m_dY = y;
        }

        /// <summary>
        /// Create new instance.
        /// </summary>
        public PointDoubleXY()
        {
            this.m_dX = 0;
            this.m_dY = 0;
        }

        /// <summary>
        /// Adds nothing beyond base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Set X and Y coordinates of the point.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void SetValues(double x, double y)
        {
            this.m_dX = x;
            this.m_dY = y;
            // Single notification after both fields are assigned.
            SendEvent_Charting_DataChanged(this, this, 0, "");
        }

        /// <summary>
        /// Get values of point as string.
        /// </summary>
        public override string ToString()
        {
            // Always returns an empty string.
            return "";
        }

        [Description("X value"), DefaultValue(typeof(double), "0")]
        public double X
        {
            get { return this.m_dX; }
            set
            {
                // Every set notifies, even for the same value; batch edits go through SetValues to
                // notify once.
                this.m_dX = value;
                SendEvent_Charting_DataChanged(this, this, 0, "");
            }
        }

        [Description("Y value"), DefaultValue(typeof(double), "0")]
        public double Y
        {
            get { return this.m_dY; }
            set
            {
                this.m_dY = value;
                SendEvent_Charting_DataChanged(this, this, 0, "");
            }
        }
    }
}
