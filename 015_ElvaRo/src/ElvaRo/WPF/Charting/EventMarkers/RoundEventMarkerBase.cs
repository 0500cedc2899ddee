/*
 * Shared base for event markers on round views that draw a PointShapeStyle symbol. It supplies a
 * default 10×10 red rectangle symbol. It reads the shape, size and flag state from the symbol for
 * the common base's drag logic, and it keeps the symbol texture index on the symbol itself. It
 * also holds the snap mode and a weakly referenced snap series for derived markers. rbpif turns
 * position changes into a property change whose flags the derived EmitPositionChanged can extend.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Views.ViewRound;
using ElvaRo.WPF.Charting.SeriesRound;


namespace ElvaRo.WPF.Charting.EventMarkers
{
	/// <summary>
	/// Polar event marker base class.
	/// </summary>
	[Serializable]
	[Description("Polar event marker base class.")]
	public abstract class RoundEventMarkerBase : EventMarkerCommonBase<PointShapeStyle>
    {
        internal const float cfFlagStickThickness = 1.0f;

        /// <summary>
        /// The weak series reference that should be used in snapping mode
        /// </summary>
        private WeakReference m_snapeSeries = new WeakReference(null);

        /// <summary>
        /// Falls back to Rectangle when no symbol is set.
        /// </summary>
        internal override Shape GetBasicShape()
        {
            if (m_symbol != null)
                return m_symbol.m_enumShape;
            else
                return Shape.Rectangle;
        }

        /// <summary>
        /// Allocated only once, but refilled from the current symbol on every read, so callers get
        /// the same instance with up-to-date values.
        /// </summary>
        internal override MarkerSymbolData SymbolData
        {
            get
            {
                if (m_symbolData == null)
                    m_symbolData = new MarkerSymbolData();
                ElvaRo.Common.InternalExtensions.InternalExtensions.ToMarkerSymbolData(m_symbol, ref m_symbolData);
                return m_symbolData;
            }
        }

        /// <summary>
        /// The texture index is stored as the symbol's bitmap resource index. It reads as -1
        /// without a symbol, and writes are ignored then. The common base disposes the texture only
        /// when this value is zero or more.
        /// </summary>
        internal override int SymbolTextureID
        {
            get
            {
                if (m_symbol != null)
                    return m_symbol.m_iBitmapResourceIndex;
                else
                    return -1;
            }
            set
            {
                if (m_symbol != null)
                    m_symbol.m_iBitmapResourceIndex = value;
            }
        }

        private MarkerSnapToType m_snapMode = MarkerSnapToType.None;

        /// <summary>
        /// Initializes the event marker. 
        /// </summary>
        /// <param name="owner">Owner of this instance.</param>
        public RoundEventMarkerBase(ViewRoundBase owner)
            : base(owner)
        {
            Initialize();
        }

        private void Initialize()
        { }

        /// <summary>
        /// Disposes any previous symbol and builds the default: colors red, black and yellow, a
        /// gradient to the right, and a 10×10 rectangle.
        /// </summary>
        protected override void CreateSymbol()
        {
            base.CreateSymbol();
            if (m_symbol != null)
                m_symbol.Dispose();
            m_symbol = new PointShapeStyle(this);

            ChartTools.SetColorAndUpdateColorRD(ref m_symbol.m_color1UI, System.Windows.Media.Colors.Red, ref m_symbol.m_color1RD);
            ChartTools.SetColorAndUpdateColorRD(ref m_symbol.m_color2UI, System.Windows.Media.Colors.Black, ref m_symbol.m_color2RD);
            ChartTools.SetColorAndUpdateColorRD(ref m_symbol.m_color3UI, System.Windows.Media.Colors.Yellow, ref m_symbol.m_color3RD);
            m_symbol.m_enumLinearGradientDirection = Direction.Right;
            m_symbol.m_enumShape = Shape.Rectangle;
            m_symbol.m_dHeight = 10.0;
            m_symbol.m_dWidth = 10.0;
        }

        /// <summary>
        /// Flag shapes move the drag anchor in the common base. For a 10×10 symbol, a flag adds 0
        /// to X and 10 to Y, while any other shape adds 5 to each.
        /// </summary>
        internal override bool IsSymbolFlag()
        {
            return m_symbol.m_enumShape == Shape.Flag || m_symbol.m_enumShape == Shape.FlagLightning;
        }

        internal override float SymbolWidth()
        {
            return (float)m_symbol.m_dWidth;
        }

        internal override float SymbolHeight()
        {
            return (float)m_symbol.m_dHeight;
        }

        internal override bool SetNewParent(IChartNodeInt owner)
        {
            return base.SetNewParent(owner);
        }

        private void SetSnapMode(MarkerSnapToType mode)
        {
            m_snapMode = mode;
        }

        #region Public methods 

        /// <summary>
        /// Set the weak series reference that should be used in snapping mode
        /// </summary>
        /// <param name="snapSeries">REference series.</param>
        public void SetSnapSeries(SeriesBaseRound snapSeries)
        {
            // Unlike the SnapSeries setter, this stores the series without checking that its view
            // is this marker's parent.
            m_snapeSeries.Target = snapSeries;
        }

        /// <summary>
        /// Returns the snapping series
        /// definition.
        /// </summary>
        /// <returns>Snapping series.</returns>
        public SeriesBaseRound GetSnapSeries()
        {
            return SnapSeries;
        }
        #endregion   


        #region Protected methods and members
        /// <summary>
        /// The weak referenge series to use in snapping operations. Can be null.
        /// </summary>
        protected SeriesBaseRound SnapSeries
        {
            get
            {
                // Returns null when nothing was set or the series has been collected. The weak
                // reference means the marker does not keep the series alive.
                if (m_snapeSeries.IsAlive)
                    return m_snapeSeries.Target as SeriesBaseRound;
                else
                    return null;
            }
            set
            {
                //assign only if the series belongs to the same chart instance with the marker
                if (value.OwnerView == m_Parent)
                    m_snapeSeries.Target = value;
            }
        }

        protected virtual bool EmitPositionChanged()
        {
            return false;
        }

        internal void rbpif(bool emitEvent = true)
        {
            // Always sends flag 32. Flag 32768 is added only when there is a chart, emitEvent is
            // true, and EmitPositionChanged returns true. Without a chart, or with emitEvent
            // false, EmitPositionChanged is not called at all.
            uint flags = 32;
            if (m_Chart != null && emitEvent && EmitPositionChanged())
                flags |= 32768u;
            OnPropertyChanged(this, this, flags, "");
        }

        #region Mouse interaction
        internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs deviceArgs, UserInteractiveDeviceEventType eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus interactionKind, bool option1, bool option2, bool option3)
        {
            // Forwards the interaction kind, but the common base replaces it with Unknown and
            // ignores input while the marker is hidden or user interaction is off.
            return base.InteractiveDeviceStateChanged(deviceArgs, eventType, interactionKind, option1, option2, option3);
        } 
        #endregion
        #endregion



        #region Public methods
        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        ///   </returns>
        public override string ToString()
        {
            return "";
        } 
        #endregion

        #region Public properties

        /// <summary>
        /// Defines the snapping mode.
        /// </summary>
        public RoundEventMarkerBase.MarkerSnapToType SnapToClosestPoint
        {
            get { return m_snapMode; }
            set { SetSnapMode(value); }
        }

        /// <summary>
        /// Types of <see cref="RoundEventMarkerBase"/> snap modes.
        /// </summary>
        public enum MarkerSnapToType : int
        {
            /// <summary>
            /// None keeps the dragged position. Selected snaps to the series set through
            /// SetSnapSeries. All lets the view find the nearest data point and adopts that series'
            /// axis.
            /// </summary>
            None = 0,
            Selected = 1,
            All = 2
        }

        #endregion
    }

}
