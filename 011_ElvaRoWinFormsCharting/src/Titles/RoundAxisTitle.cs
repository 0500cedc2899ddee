/*
 * Title for a round axis that adds a vertical alignment, a distance from the axis line (default
 * 40), a radial offset as a percentage (default 50) and in pixels (default 0), and a draw angle.
 * Hit testing honours the draw angle: the probe point is rotated about the centre of the placement
 * rectangle and then tested against that rectangle with inclusive edges. The constructors add
 * nothing beyond the field initialisers, ToString returns an empty string, and every setter stores
 * its value and then raises Change with 0u.
 */
using System;
using System.ComponentModel;

using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Titles
{
    /// <summary>
    /// Round axes title class.
    /// </summary>
    [Description("Round axes title.")]
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class RoundAxisTitle : BorderedFilledTitle
    {
        #region Default variables members
        [NonSerialized]
        private const int DEFAULT_RADIALOFFSET = 50;
        [NonSerialized]
        private const int DEFAULT_RADIALOFFSETPIXELS = 0;
        internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center;
        /// <summary>
        /// Default distance from the axis line; DistanceToAxis reads and writes this field.
        /// </summary>
        internal int m_iDistanceFromAxis = 40;
        internal int m_iRadialOffsetPercentage = 50;

        internal int m_iRadialOffsetPixels = DEFAULT_RADIALOFFSETPIXELS;
        /// <summary>
        /// Angle in degrees, converted to radians for hit testing; at 0 the rotation step is
        /// skipped.
        /// </summary>
        internal double m_dDrawAngle = 0;
        #endregion
        #region Constructors
        /// <summary>
        /// Calls the base parameterless constructor, so only the field initialisers above apply.
        /// </summary>
        public RoundAxisTitle() { }	
        
        public RoundAxisTitle(IChartNode owner)
            : base(owner) { }
        
        internal RoundAxisTitle(IChartNode owner, ResourcesRD res)
            : base(owner, res) { }
        #endregion
        #region RenderTo method
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // With useDIP set, x and y are converted from DIP to pixel coordinates first, so the
            // test below runs in pixel coordinates.
            if (useDIP) UserInteractiveObject.DIPCoordToPixelCoordI(ref x, ref y);

            // The probe point is shifted so the rectangle centre becomes the origin, rotated
            // counter-clockwise by the draw angle, then shifted back, so it can be tested against
            // the unrotated rectangle.
            if (m_dDrawAngle != 0)
            {
                float originx = (m_rectPlacement.Left + m_rectPlacement.Right) / 2;
                float originy = (m_rectPlacement.Top + m_rectPlacement.Bottom) / 2;
                PointFloat pt = MathRoutines.RotatePointCounterClockWise(
                    new PointFloat(x - originx, y - originy),
                    MathRoutines.DegreesAsRadians(m_dDrawAngle));
                // The casts truncate toward zero, so a rotated point can move by less than one
                // unit before the test.
                x = (int)(pt.X + originx);
                y = (int)(pt.Y + originy);
            }

            // An empty placement rectangle never counts as a hit; all four edges are inclusive, so
            // with Left 10 and Right 20 an x of 20 still hits.
            if (m_rectPlacement != RectangleRD.Empty &&
                m_rectPlacement.Left <= x && x <= m_rectPlacement.Right &&
                m_rectPlacement.Top <= y && y <= m_rectPlacement.Bottom) return true;
            else return false;
        }
        public override string ToString() { return ""; }
        #endregion
        #region Title properties
        /// <summary>
        /// Vertical alignment.
        /// </summary>
        [Description("Vertical alignment.")]
        [DefaultValue(AlignmentVertical.Center)]
        public AlignmentVertical VerticalAlign
        {
            get { return m_enumVertAlign; }
            set { m_enumVertAlign = value; Change(this, this, 0u, ""); }
        }
        /// <summary>
        /// Title distance from axis line.
        /// </summary>
        [Description("Title distance from axis line.")]
        [DefaultValue(40)]
        public int DistanceToAxis
        {
            get { return m_iDistanceFromAxis; }
            set { m_iDistanceFromAxis = value; Change(this, this, 0u, ""); }
        }
        /// <summary>
        /// Radial offset of title as percentage. 0 = axis begin, 100 = axis end.
        /// </summary>
        [Description("Radial offset of title as percentage. 0 = axis begin, 100 = axis end.")]
        [DefaultValue(50)]
        public int RadialOffsetPercentage
        {
            get { return m_iRadialOffsetPercentage; }
            set { m_iRadialOffsetPercentage = value; Change(this, this, 0u, ""); }
        }
        /// <summary>
        /// Stored and notified separately from the percentage value above.
        /// </summary>
        [Description("Radial offset of title as percentage. 0 = axis begin, 100 = axis end.")]
        [DefaultValue(DEFAULT_RADIALOFFSETPIXELS)]
        public int RadialOffsetPixels
        {
            get { return m_iRadialOffsetPixels; }
            set { m_iRadialOffsetPixels = value; Change(this, this, 0u, ""); }
        }
        #endregion
    }
}
