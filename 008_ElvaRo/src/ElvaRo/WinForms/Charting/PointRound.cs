/*
 * Base for round-chart points: it keeps two raw coordinates in m_X and m_Y on a ChartNode, and
 * each subclass decides what they mean. PointPolar treats m_X as amplitude and m_Y as the angle in
 * radians, while PointUnitCircle uses them directly as X and Y.
 */
using System;
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Round chart point.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("Round chart point.")]
    public abstract class PointRound : ChartNode, IPointRound
    {
        // Hooks that the subclasses override; the base does nothing.
        internal virtual void SyncDependencyProperties() { }

        internal double m_X;
        internal double m_Y;

        public PointRound() : base(null)
        {
        }

        public PointRound(IChartNode owner) : base(owner)
        {
        }

        internal PointRound(double X, double Y, IChartNode owner = null) : base(owner)
        {
            m_X = X;
            m_Y = Y;
        }

        /// <summary>
        /// Normal Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each subclass maps its two arguments onto m_X and m_Y itself and raises its own change
        /// notification.
        /// </summary>
        public abstract void SetValues(double X, double Y);

        public override string ToString()
        {
            return "";
        }
    }
}
