/*
 * Shared base for event markers on round views. It holds the marker's point-shape symbol, its
 * snapping mode and an optional series to snap to, and passes position changes on to the chart's
 * change notification. Symbol and snap mode are dependency properties whose change callbacks copy
 * the new value into fields and request a redraw, skipping equal values. Derived markers override
 * EmitPositionChanged to publish their own position; EmitPosChanged calls it and reports the
 * result upward as flags.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Extensions;
using ElvaRo.WPF.BindableCharting.SeriesRound;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views.ViewRound;

using Colors = System.Windows.Media.Colors;

namespace ElvaRo.WPF.BindableCharting.EventMarkers
{
    /// <summary>
    /// Polar event marker base class.
    /// </summary>
    [Description("Polar event marker base class.")]
    [Serializable]
    public abstract class RoundEventMarkerBase : EventMarkerCommonBase<PointShapeStyle>
    {
        internal const Single cfFlagStickThickness = 1f;

        /// <summary>
        /// Mirrors SnapToClosestPoint: SnapToClosestPointChanged writes it and the property getter
        /// reads it.
        /// </summary>
        private MarkerSnapToType m_snapMode;
        /// <summary>
        /// A weak reference, so the marker does not keep the snap series alive; once that series is
        /// collected, SnapSeries returns null.
        /// </summary>
        private WeakReference m_snapeSeries = new WeakReference(null);

        #region Dependency Properties
        /// <summary>
        /// This is a dependency property for <see cref="SnapToClosestPoint"/>
        /// </summary>
        public static readonly DependencyProperty SnapToClosestPointProperty = DependencyProperty.Register(
            nameof(SnapToClosestPoint),
            typeof(MarkerSnapToType),
            typeof(RoundEventMarkerBase),
            new PropertyMetadata(MarkerSnapToType.None, SnapToClosestPointChanged));

        /// <summary>
        /// Gets or sets marker snap type.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets marker snap type. This is a dependency property.")]
        public MarkerSnapToType SnapToClosestPoint
        {
            // Returns the mirrored field, not the property store.
            get { return m_snapMode; }
            set
            {
                SetValue(SnapToClosestPointProperty, value);
            }
        }

        /// <summary>
        /// This is a dependency property for <see cref="Symbol"/>
        /// </summary>
        public static readonly DependencyProperty SymbolProperty = DependencyProperty.Register(
            nameof(Symbol),
            typeof(PointShapeStyle),
            typeof(RoundEventMarkerBase),
            new PropertyMetadata(null, SymbolChanged));

        /// <summary>
        /// Gets or sets marker symbol.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets marker symbol. This is a dependency property.")]
        public PointShapeStyle Symbol
        {
            get { return (PointShapeStyle)GetValue(SymbolProperty); }
            set
            {
                SetValue(SymbolProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Off is an alias with the same value as None, so a comparison against either name matches
        /// the same value.
        /// </summary>
        public enum MarkerSnapToType
        {
            None,
            Selected,
            All,
            /// <summary> The name SmithEventMarker compares against for "no snapping" (same value as None). </summary>
            Off = None
        }
        
        internal override Shape GetBasicShape()
        {
            // With no symbol assigned, the shape falls back to Rectangle.
            return m_symbol != null ? m_symbol.m_enumShape : Shape.Rectangle;
        }

        internal override MarkerSymbolData SymbolData
        {
            get
            {
                // The holder is created once and then refreshed from the current symbol on every
                // read.
                if (m_symbolData == null)
                    m_symbolData = new MarkerSymbolData();
                m_symbol.ToMarkerSymbolData(ref m_symbolData);
                return m_symbolData;
            }
        }

        internal override Int32 SymbolTextureID
        {
            get
            {
                // -1 is returned when there is no symbol, and the setter does nothing in that
                // case.
                return m_symbol != null ? m_symbol.m_texture : -1;
            }
            set
            {
                if (m_symbol != null)
                    m_symbol.m_texture = value;
            }
        }

        public RoundEventMarkerBase(ViewRoundBase owner) : base(owner)
        {
            Construct();
        }
        private void Construct()
        {
        }

        /// <summary>
        /// Disposes any previous symbol and builds a default 10 by 10 rectangle in red, black and
        /// yellow. Each field is then mirrored into the symbol's properties. The final push of
        /// SymbolProperty runs SymbolChanged, which finds the same instance and returns without a
        /// redraw.
        /// </summary>
        protected override void CreateSymbol()
        {
            base.CreateSymbol();
            if (m_symbol != null)
                m_symbol.Dispose();
            m_symbol = new PointShapeStyle(this) { };
            ChartTools.SetColor(ref m_symbol.m_color1UI, Colors.Red, ref m_symbol.m_color1);
            ChartTools.SetColor(ref m_symbol.m_color2UI, Colors.Black, ref m_symbol.m_color2);
            ChartTools.SetColor(ref m_symbol.m_color3UI, Colors.Yellow, ref m_symbol.m_color3);
            m_symbol.m_enumLinearGradientDirection = Direction.Right;
            m_symbol.m_enumShape = Shape.Rectangle;
            m_symbol.m_dHeight = 10;
            m_symbol.m_dWidth = 10;
            m_symbol.SetCurrentValue(PointShapeStyle.Color1Property, m_symbol.m_color1UI);
            m_symbol.SetCurrentValue(PointShapeStyle.Color2Property, m_symbol.m_color2UI);
            m_symbol.SetCurrentValue(PointShapeStyle.Color3Property, m_symbol.m_color3UI);
            m_symbol.SetCurrentValue(PointShapeStyle.LinearGradientDirectionProperty, m_symbol.m_enumLinearGradientDirection);
            m_symbol.SetCurrentValue(PointShapeStyle.ShapeProperty, m_symbol.m_enumShape);
            m_symbol.SetCurrentValue(PointShapeStyle.HeightProperty, m_symbol.m_dHeight);
            m_symbol.SetCurrentValue(PointShapeStyle.WidthProperty, m_symbol.m_dWidth);
            SetCurrentValue(SymbolProperty, m_symbol);
        }
        internal override bool IsSymbolFlag()
        {
            // True for both flag shapes, plain and lightning.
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

        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            return base.SetSubNodeOwners(ownerNode);
        }

        private void SetSnapMode(MarkerSnapToType value)
        {
            m_snapMode = value;
        }
        /// <summary>
        /// Stores the series without the owner check that the SnapSeries setter applies.
        /// </summary>
        public void SetSnapSeries(SeriesBaseRound snapSeries)
        {
            m_snapeSeries.Target = snapSeries;
        }
        public SeriesBaseRound GetSnapSeries()
        {
            return SnapSeries;
        }

        protected SeriesBaseRound SnapSeries
        {
            get
            {
                return m_snapeSeries.IsAlive ? m_snapeSeries.Target as SeriesBaseRound : null;
            }
            set
            {
                // Accepts only a series whose OwnerView is this marker's owner; any other series
                // is ignored without notice.
                if (value.OwnerView == m_owner)
                    m_snapeSeries.Target = value;
            }
        }

        protected virtual bool EmitPositionChanged()
        {
            return false;
        }
        /// <summary>
        /// Flag 32 is always sent. Flag 32768 is added only when a chart is attached, ValueChanged
        /// is true and EmitPositionChanged returns true, which happens when a handler set
        /// CancelRendering.
        /// </summary>
        internal void EmitPosChanged(bool ValueChanged = true)
        {
            UInt32 getFlags = 32;
            if (m_chart != null && ValueChanged && EmitPositionChanged())
                getFlags |= 32768;
            ChildPropertyChanged(this, this, getFlags);
        }

        internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, PositionOverStatus mouseOverStatus, bool dontAllowMouseCursorChange, bool bIsOutsideGraphArea, Boolean isMouseCursorInsideResizingMargin)
        {
            return base.InteractiveDeviceStateChanged(eventArgs, eventType, mouseOverStatus, dontAllowMouseCursorChange, bIsOutsideGraphArea, isMouseCursorInsideResizingMargin);
        }
        public override string ToString()
        {
            return "";
        }

        internal static void SnapToClosestPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RoundEventMarkerBase mark = (RoundEventMarkerBase)d;
            MarkerSnapToType val = (MarkerSnapToType)e.NewValue;
            // An unchanged mode returns early; otherwise the mode is stored and a redraw is
            // requested.
            if (mark.m_snapMode == val) return;
            mark.SetSnapMode(val);
            mark.InvalidateChart(0);
        }
        internal static void SymbolChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RoundEventMarkerBase series = (RoundEventMarkerBase)d;
            PointShapeStyle val = (PointShapeStyle)e.NewValue;
            // Reference equality: assigning the same instance again skips SetSymbol and the
            // redraw.
            if (series.m_symbol == val) return;
            series.SetSymbol(val);
            series.InvalidateChart(0);
        }
    }
}
