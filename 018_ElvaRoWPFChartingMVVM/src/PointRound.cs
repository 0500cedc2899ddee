using System;
using System.ComponentModel;
using System.Windows;
using System.Resources;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Round chart point.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Round chart point.")]
    public abstract class PointRound : ChartNode, IPointRound
    {
        /// <summary>
        /// Derived types give this field its meaning. PointPolar keeps the amplitude here.
        /// </summary>
        protected double m_X;

        /// <summary>
        /// PointPolar keeps the angle here in radians.
        /// </summary>
        protected double m_Y;

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public PointRound()
            : base(null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner object</param>
        public PointRound(IChartNode owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="x">X value</param>
        /// <param name="y">Y value</param>
        /// <param name="owner">Owner object</param>
        internal PointRound(double x, double y, IChartNode owner = null)
            : base(owner)
        {
            // Only m_X and m_Y are set before the derived override runs.
            this.m_X = x;
            this.m_Y = y;

            // This is called from the base constructor, so a derived override runs before the
            // derived constructor body. It sees only m_X and m_Y, and its own fields still hold
            // default values.
            updatePropertyValues();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Public methods

        /// <summary>
        /// Sets point values.
        /// </summary>
        /// <param name="X">X value</param>
        /// <param name="Y">Y value</param>
        public abstract void SetValues(double X, double Y);

        /// <summary>
        /// Gets a string representing the properties' values of this class.
        /// </summary>
        public override string ToString()
        {
            string strRetVal = "";
            return strRetVal;
        }
        #endregion

        /// <summary>
        /// Updates dependency property values from the stored values.
        /// </summary>
        internal abstract void updatePropertyValues();
    }
}
