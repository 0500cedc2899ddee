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
    [TypeConverter(typeof(GeneralTypeConverter)), Description("XYZ point.")]
    [Serializable()]
    public class PointDoubleXYZ : ChartNode
    {
        #region Fields
        /// <summary>
        /// Internal fields: writing them directly skips the owner notification that the properties
        /// raise.
        /// </summary>
        internal double m_dX;
        internal double m_dY;
        internal double m_dZ;
        #endregion

        /// <summary>
        /// Create new instance.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public PointDoubleXYZ(double x, double y, double z)
            : this(null, x, y, z)
        {
        }

        /// <summary>
        /// Create new instance.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public PointDoubleXYZ(IChartNode owner, double x, double y, double z)
            : base(owner)
        {
            // No event in the constructor; notification starts only with later edits.
            this.m_dX = x;
            this.m_dY = y;
            this.m_dZ = z;
        }

        /// <summary>
        /// Create new instance.
        /// </summary>
        public PointDoubleXYZ()
        {
            // These constructors do not chain to the owner constructor, so no owner is attached
            // here.
            this.m_dX = 0;
            this.m_dY = 0;
            this.m_dZ = 0;
        }

        /// <summary>
        /// Only forwards to base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Set X, Y and Z coordinates of the point.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public void SetValues(double x, double y, double z)
        {
            this.m_dX = x;
            this.m_dY = y;
            this.m_dZ = z;
            // Fired once after all three coordinates are stored, so listeners see the whole new
            // point.
            SendEvent_Charting_DataChanged(this, this, 0, "");
        }

        /// <summary>
        /// Get values of point as string.
        /// </summary>
        public override string ToString()
        {
            // Always empty, so the point has no text form.
            return "";
        }

        [Description("X value"), DefaultValue(typeof(double), "0")]
        public double X
        {
            get { return this.m_dX; }
            set
            {
                // One event per axis; changing several axes through properties notifies several
                // times.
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

        [Description("Z value"), DefaultValue(typeof(double), "0")]
        public double Z
        {
            get { return this.m_dZ; }
            set
            {
                this.m_dZ = value;
                SendEvent_Charting_DataChanged(this, this, 0, "");
            }
        }
    }
}
