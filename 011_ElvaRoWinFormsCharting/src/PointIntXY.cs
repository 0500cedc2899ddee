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
    [TypeConverter(typeof(GeneralTypeConverter)), Description("XY point, integer.")]
    [Serializable()]
    public class PointIntXY : ChartNode
    {
        #region Fields
        /// <summary>
        /// These fields are internal and skip the event, so internal code that writes them directly
        /// must notify the owner itself.
        /// </summary>
        internal int m_iX;
        internal int m_iY;
        #endregion

        /// <summary>
        /// Create new instance.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public PointIntXY(IChartNode owner, int x, int y)
            : base(owner)
        {
            this.m_iX = x;
            this.m_iY = y;
        }

        /// <summary>
        /// Create new instance.
        /// </summary>
        public PointIntXY()
        {
            // These constructors do not call a base constructor with an owner, so the point starts
            // with whatever the parameterless base constructor sets.
            this.m_iX = 0;
            this.m_iY = 0;
        }

        /// <summary>
        /// Create new instance.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public PointIntXY(int x, int y)
        {
            this.m_iX = x;
            this.m_iY = y;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Set X and Y coordinates of the point.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void SetValues(int x, int y)
        {
            this.m_iX = x;
            this.m_iY = y;
            // Notify only after both coordinates are stored, so a handler reads a consistent pair.
            ExecPropertyChanged(this, this, 0, "");
        }

        /// <summary>
        /// Get value of point as string. 
        /// </summary>
        public override string ToString()
        {
            // Always empty; the point does not describe itself as text.
            return "";
        }

        [Description("X value"), DefaultValue(0)]
        public int X
        {
            get { return this.m_iX; }
            set
            {
                // Raises data-changed on every assignment, even when the value is unchanged.
                this.m_iX = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        [Description("Y value"), DefaultValue(0)]
        public int Y
        {
            get { return this.m_iY; }
            set
            {
                this.m_iY = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }
    }
}
