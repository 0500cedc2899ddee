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
    [TypeConverter(typeof(GeneralTypeConverter)), Description("XY point.")]
    [Serializable()]
    public class PointFloatXY : ChartNode
    {
        #region Fields
        /// <summary>
        /// Float precision; converting from double values loses digits.
        /// </summary>
        internal float m_fX;
        internal float m_fY;
        #endregion

        /// <summary>
        /// Create new instance.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public PointFloatXY(IChartNode owner, float x, float y)
            : base(owner)
        {
            // Construction never raises data-changed.
            this.m_fX = x;
            this.m_fY = y;
        }

        /// <summary>
        /// Create new instance.
        /// </summary>
        public PointFloatXY()
        {
            // These constructors do not call a base constructor with an owner.
            this.m_fX = 0;
            this.m_fY = 0;
        }

        /// <summary>
        /// Create new instance.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public PointFloatXY(float x, float y)
        {
            this.m_fX = x;
            this.m_fY = y;
        }

        /// <summary>
        /// Adds nothing to base disposal.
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
        public void SetValues(float x, float y)
        {
            this.m_fX = x;
            this.m_fY = y;
            // Event is raised only after both axes are updated.
            ExecPropertyChanged(this, this, 0, "");
        }

        /// <summary>
        /// Get value of point as string.
        /// </summary>
        public override string ToString()
        {
            // Always empty string.
            return "";
        }

        [Description("X value"), DefaultValue(typeof(float), "0")]
        public float X
        {
            get { return this.m_fX; }
            set
            {
                // The setter notifies even when the value does not change.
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
    }
}
