/*
 * Defines an abstract chart point holding X and Y in protected fields, plus three closed Range<T>
 * types whose bounds are int, PointRGB or PointDoubleXYZ. Only the internal coordinate constructor
 * stores the values and then calls the derived type's SyncDependencyProperties at once. Each range
 * type offers a parameterless constructor, one taking an owner, and one that passes a null owner
 * to the base.
 */
using ElvaRo.WPF.Charting.TypeConverters;
using System;
using System.ComponentModel;

namespace ElvaRo.WPF.Charting {

    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Round chart point.")]
    [Serializable]
    public abstract class PointRound : ChartNode, IPointRound {
        #region Members
        protected double m_X;
        protected double m_Y;
        #endregion
        #region virtual
        public abstract void SetValues(double X, double Y);
        /// <summary>
        /// Pushes the stored coordinates to the dependency properties.
        /// </summary>
        internal abstract void SyncDependencyProperties();
        #endregion
        #region Constructor
        /// <summary>
        /// Builds an unowned point with both coordinates left at 0, and skips the sync.
        /// </summary>
        public PointRound() : base(null) { }

        public PointRound(IChartNode owner) : base(owner) { }

        /// <summary>
        /// The sync call runs inside the base constructor, before any derived constructor body, so
        /// an override can rely only on m_X, m_Y and the derived field initializers.
        /// </summary>
        internal PointRound(double x, double y, IChartNode owner = null) : base(owner) {
            m_X = x;
            m_Y = y;
            // The derived points push these to their properties.
            SyncDependencyProperties();
        }
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
        }

        #endregion

        #region To string
        public override string ToString() {
            return "";
        }
        #endregion
    }

    [TypeConverter(typeof(GeneralTypeConverter))]
    [Serializable]
    public class RangeInt : Range<int> {
        public RangeInt() {
        }
        public RangeInt(IChartNode owner, int min, int max) : base(owner, min, max) {
        }
        /// <summary>
        /// Same as the owner overload with owner null, e.g. new RangeInt(0, 10) has no parent node.
        /// </summary>
        public RangeInt(int min, int max) : base(null, min, max) {
        }
    }
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Serializable]
    public class RangeRGB : Range<PointRGB> {
        public RangeRGB() {
        }
        public RangeRGB(IChartNode owner, PointRGB min, PointRGB max) : base(owner, min, max) {
        }
        public RangeRGB(PointRGB min, PointRGB max) : base(null, min, max) {
        }
    }

    [TypeConverter(typeof(GeneralTypeConverter))]
    [Serializable]
    public class RangeXYZ : Range<PointDoubleXYZ> {
        public RangeXYZ() {
        }
        public RangeXYZ(IChartNode owner, PointDoubleXYZ min, PointDoubleXYZ max) : base(owner, min, max) {
        }
        public RangeXYZ(PointDoubleXYZ min, PointDoubleXYZ max) : base(null, min, max) {
        }
    }
}
