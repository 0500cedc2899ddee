/*
 * Abstract base for round-chart points that keeps a coordinate in the protected fields m_X and
 * m_Y. Derived classes supply SetValues and UpdateDPValues, so they decide how those fields reach
 * their own dependency properties.
 */
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.RenderingDefinitions;
using System;
using System.ComponentModel;
using System.Xaml;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Round chart point.
    /// </summary>
    [Serializable, TypeConverter(typeof(GeneralTypeConverter)), Description("Round chart point.")]
    public abstract class PointRound : ChartNode, IPointRound
    {
        protected double m_X;
        protected double m_Y;
        public abstract void SetValues(double X, double Y);
        internal abstract void UpdateDPValues();
        #region Constructor

        /// <summary>Creates new XY point.</summary>
        public PointRound() : base(null) { }
        /// <summary>Creates new XY point.</summary>
        public PointRound(IChartNode owner) : base(owner) { }
        /// <summary>Creates new XY point.</summary>
        internal PointRound(double X, double Y, IChartNode owner = null) : base(owner) 
        {
            m_X = X;
            m_Y = Y;
            // The fields are assigned first, so the derived UpdateDPValues copies X and Y rather
            // than zeros.
            UpdateDPValues();
        }
        #endregion Constructor

        /// <summary>Disposes resources of this object.</summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public override string ToString()
        {
            return "";
        }
    }
}
