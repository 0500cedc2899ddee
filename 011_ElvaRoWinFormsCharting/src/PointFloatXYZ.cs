using System;





using System.ComponentModel;

using System.ComponentModel.Design;

using System.ComponentModel.Design.Serialization;







using ElvaRo.WinForms.Charting.TypeConverters;



namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// This type is used in LightningCharts property arrays.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter)), Description("3D point.")]
    [Serializable()]
    public class PointFloatXYZ : ChartNode
    {
        #region Fields
        internal float m_fX;
        internal float m_fY;
        internal float m_fZ;
        #endregion

        /// <summary>
        /// Create new instance.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public PointFloatXYZ(IChartNode owner, float x, float y, float z)
            : base(owner)
        {
            // Field writes here do not raise the data-changed event, so building a point never
            // notifies an owner.
            this.m_fX = x;
            this.m_fY = y;
            this.m_fZ = z;
        }

        /// <summary>
        /// Create new instance.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public PointFloatXYZ(float x, float y, float z) : base(null)
        {
            this.m_fX = x;
            this.m_fY = y;
            this.m_fZ = z;
        }

        /// <summary>
        /// Create new instance.
        /// </summary>
        public PointFloatXYZ()
        {
            this.m_fX = 0F;
            this.m_fY = 0F;
            this.m_fZ = 0F;
        }

        /// <summary>
        /// Adds no cleanup of its own; the coordinates need none.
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
        public void SetValues(float x, float y, float z)
        {
            this.m_fX = x;
            this.m_fY = y;
            this.m_fZ = z;
            // One event after all three fields are set, so listeners never see a partly updated
            // point.
            ExecPropertyChanged(this, this, 0, "");
        }

        /// <summary>
        /// Get values of point as string.
        /// </summary>
        public override string ToString()
        {
            // Always returns an empty string, so the coordinates do not appear in text output.
            return "";
        }

        /// <summary>
        /// The designer treats 0 as the default, so a zero coordinate is not written out as a
        /// change.
        /// </summary>
        [Description("X value"), DefaultValue(typeof(float), "0")]
        public float X
        {
            get { return this.m_fX; }
            set
            {
                // Each single-axis setter raises its own event; setting X, Y and Z one after
                // another notifies three times, while SetValues notifies once.
                this.m_fX = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        [Description("Y value"), DefaultValue(typeof(float), "0")]
        public float Y
        {
            get { return this.m_fY; }
            set
            {
                this.m_fY = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        [Description("Z value"), DefaultValue(typeof(float), "0")]
        public float Z
        {
            get { return this.m_fZ; }
            set
            {
                this.m_fZ = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }
    }
}
