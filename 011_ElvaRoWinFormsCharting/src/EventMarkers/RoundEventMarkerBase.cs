using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using ElvaRo.WinForms.Charting.SeriesRound;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.EventMarkers
{
    /// <summary>Polar event marker base class.</summary>
    [Serializable]
    [Description("Polar event marker base class.")]
    public abstract class RoundEventMarkerBase : EventMarkerCommonBase<PointShapeStyle>
    {
        #region --Constructors.
        /// <summary>Default constructor.</summary>
        /// <param name="owner">Owner chart.</param>
        public RoundEventMarkerBase(ViewRoundBase owner) : base(owner)
        {
            RoundEventMarkerBaseDefaults();
        }

        private void RoundEventMarkerBaseDefaults() { }
        #endregion

        #region --Methods
        internal override Shape GetShapeShape()
        {
            if (m_symbol != null) { return m_symbol.m_enumShape; }
            return Shape.Rectangle;
        }

        internal override ElvaRo.WinForms.Charting.MarkerSymbolData UniformData
        {
            get
            {
                // Created lazily once, then refreshed from the symbol on every read.
                if (m_uniformData == null) { m_uniformData = new ElvaRo.WinForms.Charting.MarkerSymbolData(); }
                ChartExtensions.CopyTo(m_symbol, ref m_uniformData);
                return m_uniformData;
            }
        }

        internal override int Index
        {
            get
            {
                // The index is kept on the symbol; it reads as -1 when there is no symbol.
                if (m_symbol != null) { return m_symbol.m_iTextureResourceImage; }
                return -1;
            }
            set
            {
                if (m_symbol != null) { m_symbol.m_iTextureResourceImage = value; }
            }
        }

        /// <summary>Creates the symbol object.</summary>
        protected override void CreateSymbol()
        {
            // Replaces any existing symbol with a 10x10 rectangle using red, black and yellow
            // colours and a rightward gradient.
            base.CreateSymbol();

            // Free resources.
            if (m_symbol != null) { m_symbol.Dispose(); }
            // Create.
            m_symbol = new PointShapeStyle(this);
            ChartTools.AssignColorUI(ref m_symbol.m_color1UI, System.Drawing.Color.Red, ref m_symbol.m_color1);
            ChartTools.AssignColorUI(ref m_symbol.m_color2UI, System.Drawing.Color.Black, ref m_symbol.m_color2);
            ChartTools.AssignColorUI(ref m_symbol.m_color3UI, System.Drawing.Color.Yellow, ref m_symbol.m_color3);
            m_symbol.m_enumLinearGradientDirection = Direction.Right;
            m_symbol.m_enumShape = Shape.Rectangle;
            m_symbol.m_dHeight = 10;
            m_symbol.m_dWidth = 10;
        }

        /// <summary>
        /// Flag shapes are treated as anchored by their stick, which affects the drag offset; this
        /// assumes m_symbol is non-null.
        /// </summary>
        internal override bool IsUseAmplitudeForScaling() { return m_symbol.m_enumShape == Shape.Flag || m_symbol.m_enumShape == Shape.FlagLightning; }
        internal override float GetShapeWidth() { return (float)m_symbol.m_dWidth; }
        internal override float GetShapeHeight() { return (float)m_symbol.m_dHeight; }

        internal override bool ChangeParentChartNode(IChartNodeInt parent)
        {
            return base.ChangeParentChartNode(parent);
        }

        private void ValSetSnapAmpToBeUsed(MarkerSnapToType markerSnapMode)
        {
            this.m_snapMode = markerSnapMode;
        }

        /// <summary>
        /// Held weakly so the marker does not keep a removed series alive; when it is collected, it
        /// reads as null.
        /// </summary>
        private WeakReference m_snapeSeries = new WeakReference(null);
        /// <summary>Sets the series on which the closest data point is searched when allowing snapping.</summary>
        public void SetSnapSeries(SeriesBaseRound snapSeries)
        {
            m_snapeSeries.Target = snapSeries;
        }
        /// <summary>Gets the series on which the closest data point is being searched when allowing snapping.</summary>
        public SeriesBaseRound GetSnapSeries()
        {
            return SnapSeries;
        }
        /// <summary>Series on which the closest data point is being searched when allowing snapping.</summary>
        protected SeriesBaseRound SnapSeries
        {
            get
            {
                if (m_snapeSeries.IsAlive)
                    return m_snapeSeries.Target as SeriesBaseRound;
                else
                    return null;
            }
            set
            {
                // A snap series from another view is ignored; throws if value is null.
                if (value.OwnerView == this.nvjep)
                {
                    this.m_snapeSeries.Target = value;
                }
            }
        }

        #region --EmitPositionChanged
        protected virtual bool EmitPositionChanged() { return false; }
        #endregion
        #region --Dirty
        internal void Dirty(bool emitPositionChanged = true)
        {
            uint dirtyFlags = 32;
            // Position handlers run only when the marker is attached; if a handler cancels
            // rendering, flag 32768 is added to the dirty flags.
            if (m_Chart != null && emitPositionChanged && EmitPositionChanged()) { dirtyFlags |= 32768; }
            ExecPropertyChanged(this, this, dirtyFlags);
        }
        #endregion

        internal override bool ProcessUserInteraction(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType eventType, ElvaRo.Common.InternalEnums.PositionOverStatus isZ, bool dblclk, bool dblclkCatchExt, bool runScripts)
        {
            return base.ProcessUserInteraction(e, eventType, isZ, dblclk, dblclkCatchExt, runScripts);
        }

        /// <summary>Returns a string that represents the current object.</summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
			return "ToStringMethodNotImplemented";
        }
        #endregion
        #region --Public properties.
        /// <summary>Defines if the markers value snaps to the closest point on the series</summary>
        public MarkerSnapToType SnapToClosestPoint { get { return m_snapMode; } set { ValSetSnapAmpToBeUsed(value); } }
        /// <summary>Defines the snapping mode</summary>
        public enum MarkerSnapToType
        {
            /// <summary>
            /// The markers position is user drag based
            /// </summary>
            None = 0,
            /// <summary>
            /// The markers amplitude is automatically calculated as per the Selected series
            /// </summary>
            Selected = 1,
            /// <summary>
            /// The markers amplitude is selected as per the closest point calculated from all series
            /// </summary>
            All = 2,
            /// <summary>The name SmithEventMarker tests for None (an alias).</summary>
            Off = None
        }
        #endregion
        #region --Fields
        internal const float cfFlagStickThickness = 1.0f;
        private RoundEventMarkerBase.MarkerSnapToType m_snapMode = RoundEventMarkerBase.MarkerSnapToType.None;
        #endregion
    }
}
