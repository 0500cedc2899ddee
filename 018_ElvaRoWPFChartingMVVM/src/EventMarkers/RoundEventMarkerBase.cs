/*
 * Shared base for round-view event markers: it holds the marker symbol, the snap mode and the snap
 * series, and provides the invalidation path that subclasses use when the position changes. A
 * change to the symbol or the snap mode, made through the dependency properties, is copied into
 * fields by static callbacks, and the chart is invalidated. invalidate asks the subclass, through
 * EmitPositionChanged, whether rendering should be cancelled, and adds a flag to the change
 * notification when it should. The snap series is held through a weak reference, so the marker
 * does not keep a series alive.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;

using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Titles;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;

using Axis = ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar;
namespace ElvaRo.WPF.ChartingMVVM.EventMarkers
{
    /// <summary>
    /// Polar event marker base class.
    /// </summary>
    [Serializable]
    [Description("Polar event marker base class.")]
    public abstract partial class RoundEventMarkerBase : EventMarkerCommonBase<PointShapeStyle>
    {
        /// <summary>
        /// Falls back to Rectangle when no symbol is set.
        /// </summary>
        internal override Shape angox()
        {
            if (m_symbol != null)
                return m_symbol.m_enumShape;
            return Shape.Rectangle;
        }
        internal override int SymbolTextureID
        {
            // Returns -1 when there is no symbol; the setter silently ignores writes in that case.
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
        #region Dependency properties
        public static readonly DependencyProperty SnapToClosestPointProperty =
        DependencyProperty.Register("SnapToClosestPoint", typeof(MarkerSnapToType), typeof(RoundEventMarkerBase), new PropertyMetadata(MarkerSnapToType.None, OnSnapToClosestPointChanged));
        public static readonly DependencyProperty SymbolProperty =
        DependencyProperty.Register("Symbol", typeof(PointShapeStyle), typeof(RoundEventMarkerBase), new PropertyMetadata(null, OnSymbolPropertyChanged));
        internal const float cfFlagStickThickness = 1;
        public enum MarkerSnapToType
        {
            None,
            Selected,
            All
        }
        #endregion

        /// <summary>
        /// Weak reference, so a series the chart no longer holds can be collected; SnapSeries then
        /// returns null.
        /// </summary>
        private WeakReference m_snapeSeries = new WeakReference(null);
        /// <summary>
        /// Backing field that the SnapToClosestPoint getter reads directly, kept in step by
        /// OnSnapToClosestPointChanged.
        /// </summary>
        private MarkerSnapToType m_snapMode;

        /// <summary>
        /// Event Marker Constructor
        /// </summary>
        public RoundEventMarkerBase(ViewRoundBase owner) :
            base(owner)
        {
            Init();
        }
        private void Init()
        { 
        }

        
        /// <summary>
        /// Initialize the symbol that should be created when this marked is added to the chart
        /// </summary>
        protected override void CreateSymbol()
        {
            // Any previous symbol is disposed before it is replaced, so only one default symbol
            // stays alive.
            base.CreateSymbol();
            if (m_symbol != null)
                m_symbol.Dispose();
            // Builds the default symbol: a 10 by 10 rectangle with red, black and yellow colours
            // and a rightward gradient.
            m_symbol = new PointShapeStyle(this);
            ChartTools.SetColorAndUpdateColorRD(ref m_symbol.m_color1UI, Colors.Red, ref m_symbol.m_color1RD);
            ChartTools.SetColorAndUpdateColorRD(ref m_symbol.m_color2UI, Colors.Black, ref m_symbol.m_color2RD);
            ChartTools.SetColorAndUpdateColorRD(ref m_symbol.m_color3UI, Colors.Yellow, ref m_symbol.m_color3RD);
            m_symbol.m_enumLinearGradientDirection = Direction.Right;
            m_symbol.m_enumShape = Shape.Rectangle;
            m_symbol.m_dHeight = 10;
            m_symbol.m_dWidth = 10;


            // Fields are set first and then mirrored into the symbol's properties, so the
            // properties report the same defaults.
            m_symbol.SetCurrentValue(PointShapeStyle.Color1Property, m_symbol.m_color1UI);
            m_symbol.SetCurrentValue(PointShapeStyle.Color2Property, m_symbol.m_color2UI);
            m_symbol.SetCurrentValue(PointShapeStyle.Color3Property, m_symbol.m_color3UI);
            m_symbol.SetCurrentValue(PointShapeStyle.LinearGradientDirectionProperty, m_symbol.m_enumLinearGradientDirection);
            m_symbol.SetCurrentValue(PointShapeStyle.ShapeProperty, m_symbol.m_enumShape);
            m_symbol.SetCurrentValue(PointShapeStyle.HeightProperty, m_symbol.m_dHeight);
            m_symbol.SetCurrentValue(PointShapeStyle.WidthProperty, m_symbol.m_dWidth);




            // m_symbol already holds this object, so OnSymbolPropertyChanged sees no change and
            // does not redraw.
            SetCurrentValue(RoundEventMarkerBase.SymbolProperty, m_symbol);

        }

        
        internal override bool IsSymbolFlag()
        {
            // Expects m_symbol to be set, unlike angox and SymbolTextureID, which handle a null
            // symbol.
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
        internal override bool SetSubNodeOwners(IChartNodeInt owner)
        {
            return base.SetSubNodeOwners(owner);
        }

        /// <summary>
        /// Enable the marker to snap to a suitable part of a series when dragged
        /// </summary>
        private void setSnapToClosestPoint(MarkerSnapToType snap)
        {
            m_snapMode = snap;
        }
        /// <summary>
        /// Give the series for the marker to snap to
        /// </summary>
        public void SetSnapSeries(SeriesBaseRound snapSeries)
        {
            // Unlike the SnapSeries setter, this stores any series without checking which view
            // owns it.
            m_snapeSeries.Target = snapSeries;
        }

        /// <summary>
        /// Return snap series for this marker
        /// </summary>
        public SeriesBaseRound GetSnapSeries()
        {
            return this.SnapSeries;
        }
        protected SeriesBaseRound SnapSeries
        {
            get
            {
                if (m_snapeSeries.IsAlive)
                    return m_snapeSeries.Target as SeriesBaseRound;
                return null;
            }
            set
            {
                // Accepts only a series that belongs to this marker's owner view, compared by
                // reference; other series are ignored.
                if ((object)value.OwnerView == (object)this.m_owner)
                {
                    m_snapeSeries.Target = value;
                }
            }
        }
        protected virtual bool EmitPositionChanged()
        {
            // The base class has no event to raise and never asks for rendering to be cancelled.
            return false;
        }
        internal void invalidate(bool bEmitPositionChanged = true)
        {
            // Flag 32 is always sent. The PositionChanged handler is consulted only when the
            // marker is attached to a chart and emitting is requested, and flag 32768 is added
            // only when that handler cancels rendering.
            uint flags = 32;
            if (m_chart != null)
                if (bEmitPositionChanged)
                    if (EmitPositionChanged())
                        flags = flags | 32768;
            ChildPropertyChanged(this, this, flags, ""); 
        }



        /// <summary>
        /// Gets string value.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
        /// <summary>
        /// Gets or sets marker snap type. This is a dependency property.
        /// </summary>
        [DefaultValue(typeof(double), "0")]
        [Description("Gets or sets marker snap type. This is a dependency property.")]
        public MarkerSnapToType SnapToClosestPoint
        {
            // Reads the field rather than the property, which matches because the change callback
            // updates m_snapMode.
            get { return m_snapMode; }
            set { SetValue(SnapToClosestPointProperty, value); }
        }
        /// <summary>
        /// Gets or sets marker symbol. This is a dependency property.
        /// </summary>
        [Description("Gets or sets marker symbol. This is a dependency property.")]
        public PointShapeStyle Symbol
        {
            get { return (PointShapeStyle)GetValue(SymbolProperty); }
            set { SetValue(SymbolProperty, value); }
        }

        #region DP changed
        private static void OnSnapToClosestPointChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
        {
            RoundEventMarkerBase that = (RoundEventMarkerBase)dobj;
            MarkerSnapToType e1 = (MarkerSnapToType)e.NewValue;
            // Compares against the field so that an unchanged mode does not redraw the chart.
            if (that.m_snapMode != e1)
            {
                that.setSnapToClosestPoint(e1);
                that.InvalidateChart(0, null);
            }
        }
        private static void OnSymbolPropertyChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
        {
            RoundEventMarkerBase that = (RoundEventMarkerBase)dobj;
            PointShapeStyle e1 = (PointShapeStyle)e.NewValue;
            // Reference comparison: a new symbol object is applied through anekx and the chart is
            // redrawn; the current object is ignored.
            if (that.m_symbol != e1)
            {
                that.anekx(e1);
                that.InvalidateChart(0, null);
            }
        }
        #endregion
    }
}
