/*
 * Places an event marker on a Smith chart at a complex value given as real and imaginary parts.
 * The value is held in m_dReal and m_dImg and mirrored into the RealValue and ImgValue dependency
 * properties. m_coord holds the matching screen point, computed through the axis's ValueToCoord.
 * Dragging runs the other way, turning a screen point into values with CoordToValue. Property
 * changes, owner updates and deserialization all funnel into SetValues, and drags report progress
 * through the PositionChanged event.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Utils;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;

namespace ElvaRo.WPF.ChartingMVVM.EventMarkers
{
    [Serializable, Description("Polar axis event marker class.")]
    public class SmithEventMarker : RoundEventMarkerBase
    {
        #region --- private fields ---

        /// <summary>
        /// The marker's complex value; these fields are serialized, while m_coord is rebuilt from
        /// them.
        /// </summary>
        internal double m_dReal, m_dImg;

        /// <summary>
        /// Screen point for the current value, either computed by SetValues or set directly by
        /// dragging.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_coord;

        /// <summary>
        /// Handlers are not serialized, so subscribers must attach again after loading.
        /// </summary>
        [NonSerialized]
        private PositionChangedEventHandler m_positionChanged;

        /// <summary>
        /// Set while a dragged coordinate has not yet been turned into values, and cleared once the
        /// values are stored.
        /// </summary>
        [NonSerialized]
        private bool m_bPositionDirty = true;
        #endregion --- private fields ---

        #region --- Constructor ---

        /// <summary>
        /// The axis must be set before SetValues, which needs it to compute m_coord. Forcing the
        /// update matters for a marker at 0,0: those values match the field defaults and count as
        /// unchanged, yet the marker still gets its coordinate and its UpdateAfterValueChange call.
        /// </summary>
        public SmithEventMarker(ViewSmith owner, AxisSmith axis, PointShapeStyle symbol, double RealValue, double ImgValue, EventMarkerTitle label, PointInt offset)
          : base(owner)
        {
            m_axis = axis;

            Init();

            InitLabel(label);
            InitSymbol(symbol);

            // The offset goes into the fields first and is then pushed into the PointIntXY
            // dependency properties with SetCurrentValue.
            m_offset.m_iX = offset.X;
            m_offset.m_iY = offset.Y;
            this.SetCurrentValue(RoundEventMarkerBase.SymbolProperty, m_symbol);
            m_offset.SetCurrentValue(PointIntXY.XProperty, m_offset.m_iX);
            m_offset.SetCurrentValue(PointIntXY.YProperty, m_offset.m_iY);

            SetValues(RealValue, ImgValue, true);
        }

        #endregion --- Constructor ---

        #region --- properties ---

        #region --- public ---

        /// <summary>
        /// Doesn't set m_axis, so values given to this instance are only stored until UpdateOwner
        /// supplies the Smith view's axis.
        /// </summary>
        public SmithEventMarker() : base(null)
        {
        }

        #endregion --- public ---
        #endregion --- properties ---

        #region --- methods ---

        #region --- Ctor and Init ---

        private void Init()
        {
            m_bVisible = true;
            this.SetCurrentValue(EventMarkerCommonBase<PointShapeStyle>.VisibleProperty, m_bVisible);
        }
        #endregion --- Ctor and Init ---

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        internal override bool UpdateOwner(IChartNodeInt node)
        {
            if (m_bDisposing)
                return false;

            bool bChanged = base.UpdateOwner(node);

            // When the owning chart's Smith view has a different axis, the marker adopts it and
            // rebuilds m_coord from the stored values; the returned flag still reflects only the
            // base update.
            if (InternalUtils.IsValid(m_chart, false) && m_chart.m_viewSmith != null && m_axis != m_chart.m_viewSmith.Axis)
            {
                m_axis = m_chart.m_viewSmith.Axis;
                SetValues(true);
            }

            return bChanged;
        }

        internal override void RemoveFromOwner(ChartNode node)
        {
            // Acts only during disposal; otherwise the marker stays in the view's list.
            if (!m_bDisposing)
                return;

            if (m_ownerView != null && m_ownerView.Chart != null && m_ownerView.Chart.m_viewSmith.m_listEventMarkers != null)
            {
                // The cast throws InvalidCastException if node is not a SmithEventMarker.
                m_ownerView.Chart.m_viewSmith.m_listEventMarkers.Remove((SmithEventMarker)node);
            }
        }
        /// <summary>
        /// Re-runs the mapping for the stored values, for example after the axis has been replaced.
        /// </summary>
        internal void SetValues(bool forceUpdate = true)
        {
            SetValues(this.m_dReal, this.m_dImg, forceUpdate);
        }


        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // m_coord is NonSerialized, so it is cleared and then recomputed from the restored
            // real and imaginary values.
            m_coord = default(PointFloat);
            SetValues(true);
        }


        #region --- Drag support ---

        protected override void SetItemDragPosition(Int32 x, Int32 y, bool finalPosition)
        {
            if (m_axis == null)
                return;

            try
            {
                // The drag offsets keep the point where the marker was grabbed under the pointer.
                PointFloat ppt = new PointFloat(x + m_dragOffsetX, y + m_dragOffsetY);

                // Snapping searches from the raw x, y rather than the offset point. With All,
                // FindClosestPoint may replace ppt from any series; otherwise only SnapSeries is
                // searched, and only if it allows snapping.
                if (SnapToClosestPoint != MarkerSnapToType.Off)
                {
                    if (SnapToClosestPoint == MarkerSnapToType.All)
                    {
                        m_axis.m_ViewBase.FindClosestPoint(new PointFloat(x, y), ref ppt);
                    }
                    else
                    {
                        SeriesBaseRound sbr = SnapSeries;
                        if (sbr != null && sbr.AllowMarkerSnapping)
                        {
                            double mouseCoord;
                            PointFloat res = m_axis.m_ViewBase.FindClosestPoint(new PointFloat(x, y), sbr, out mouseCoord);
                            // A NaN result means no point was found, so the unsnapped point stays.
                            if (!res.IsNaN)
                            {
                                ppt = res;
                            }
                        }
                    }
                }

                // A mid-drag call that lands on the same coordinate does nothing, while the final
                // call always runs so the release is processed.
                if (m_coord != ppt || finalPosition)
                {
                    m_bPositionDirty = true;
                    m_coord = ppt;

                    if (finalPosition)
                    {
                        double real, img;
                        m_axis.CoordToValue(ppt.X, ppt.Y, out real, out img, false);
                        // The snapped or dragged coordinate stays as it is. The drag steps already
                        // stored these values, so the final update is raised here directly.
                        StoreValues(real, img);
                        m_bPositionDirty = false;
                        UpdateAfterValueChange(true);
                    }
                    else
                    {
                        // Converts m_coord into values and stores them without moving m_coord.
                        UpdateValuesFromCoord();
                        // Mid-drag notices carry the values just stored.
                        RaiseDragPositionChanged();
                    }
                }
            }
            catch
            {
                // Any failure above, including one thrown by a PositionChanged handler, surfaces
                // as a plain Exception with a message from the string table.
                throw new Exception(StringTable.Get(80098));
            }
        }

        #endregion --- Drag support ---


        /// <summary>
        /// Always stores the values. The coordinate and UpdateAfterValueChange run only when an
        /// axis exists, no drag is in progress, and either the values changed or forceUpdate is
        /// set.
        /// </summary>
        private void SetValues(double Real, double Img, bool forceUpdate = false, bool updateCoord = true)
        {
            // Compared before StoreValues overwrites the fields, so bChanged reflects the old
            // pair.
            bool bChanged = this.m_dReal != Real || this.m_dImg != Img;
            StoreValues(Real, Img);

            m_bPositionDirty = false;

            // During a drag the drag code owns m_coord, so property changes only store values
            // then.
            if (m_axis != null && m_interactionState != UserInteractiveObject.InteractionState.Drag
                                  && (forceUpdate || bChanged))
            {
                if (updateCoord)
                {
                    float x, y;
                    m_axis.ValueToCoord(Real, Img, out x, out y, false);
                    m_coord = new PointFloat(x, y);
                }

                UpdateAfterValueChange(bChanged);
            }
        }

        private void UpdateValuesFromCoord()
        {
            if (m_axis != null)
            {
                double real, img;
                m_axis.CoordToValue(m_coord.X, m_coord.Y, out real, out img, false);
                StoreValues(real, img);
            }
            m_bPositionDirty = false;
        }

        /// <summary>
        /// The order matters. For SetValues(3, 4), SetCurrentValue on RealValueProperty fires
        /// OnRealValueChanged, which calls SetValues(3, m_dImg) with both fields already new.
        /// bChanged is then false and forceUpdate is false, so the nested call stops after
        /// re-storing equal values.
        /// </summary>
        private void StoreValues(double Real, double Img)
        {
            m_dReal = Real;
            m_dImg = Img;
            this.SetCurrentValue(RealValueProperty, m_dReal);
            this.SetCurrentValue(ImgValueProperty, m_dImg);
        }

        public override String ToString()
        {
            return String.Empty;
        }

        /// <summary>
        /// Returns the CancelRendering flag as the handlers left it, or false when nobody
        /// subscribes; the drag code ignores the result.
        /// </summary>
        private bool RaiseDragPositionChanged()
        {
            if (m_positionChanged != null)
            {
                SmithPositionChangedEventArgs args = new SmithPositionChangedEventArgs()
                {
                    CancelRendering = false,
                    Marker = this,
                    NewPosition = new PointSmith(m_dReal, m_dImg, null)
                };

                m_positionChanged(this, args);
                return args.CancelRendering;
            }
            return false;
        }

        protected override bool EmitPositionChanged()
        {
            // Re-publishes the values before notifying; when they are unchanged, no property
            // callback runs.
            this.SetCurrentValue(RealValueProperty, m_dReal);
            this.SetCurrentValue(ImgValueProperty, m_dImg);
            if (m_positionChanged != null)
            {
                SmithPositionChangedEventArgs ppc = new SmithPositionChangedEventArgs()
                {
                    CancelRendering = false,
                    Marker = this,
                    NewPosition = new PointSmith(m_dReal, m_dImg, null)
                };

                m_positionChanged(this, ppc);
                return ppc.CancelRendering;
            }
            return false;
        }
        #endregion --- methods ---

        #region --- Events, example ---
        [Description("Occurs when the X-axis position of the event marker has changed.")]
        public event PositionChangedEventHandler PositionChanged
        {
            // Custom accessors keep the handlers in the non-serialized field.
            add
            {
                m_positionChanged += value;
            }
            remove
            {
                m_positionChanged -= value;
            }
        }
        #endregion --- Events, example---

        #region --- RealValue / ImgValue ---

        /// <summary>
        /// Both callbacks take the other part from its field and pass forceUpdate false, so an
        /// unchanged pair does not redo the mapping.
        /// </summary>
        internal static void OnImgValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SmithEventMarker marker = (SmithEventMarker)d;
            double img = (double)e.NewValue;
            marker.SetValues(marker.m_dReal, img, false, true);
        }

        internal static void OnRealValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SmithEventMarker marker = (SmithEventMarker)d;
            double real = (double)e.NewValue;
            marker.SetValues(real, marker.m_dImg, false, true);
        }

        [Description("Gets or sets Imaginary value of event. This is a dependency property.")]
        public double ImgValue
        {
            get { return (double)this.GetValue(ImgValueProperty); }
            set { this.SetValue(ImgValueProperty, value); }
        }

        [Description("Gets or sets RealValue value of event. This is a dependency property.")]
        public double RealValue
        {
            get { return (double)this.GetValue(RealValueProperty); }
            set { this.SetValue(RealValueProperty, value); }
        }

        /// <summary>
        /// Both properties default to 0, matching the field defaults; their names come from
        /// StringTable by number.
        /// </summary>
        public static readonly DependencyProperty ImgValueProperty = DependencyProperty.Register(StringTable.Get(80071), typeof(double), typeof(SmithEventMarker), new PropertyMetadata(0d, new PropertyChangedCallback(OnImgValueChanged)));
        public static readonly DependencyProperty RealValueProperty = DependencyProperty.Register(StringTable.Get(80682), typeof(double), typeof(SmithEventMarker), new PropertyMetadata(0d, new PropertyChangedCallback(OnRealValueChanged)));

        #endregion --- RealValue / ImgValue ---

        /// <summary>
        /// Handler signature for PositionChanged, receiving the marker and its new position as a
        /// PointSmith.
        /// </summary>
        [Description("Delegate for event OnPositionChanged.")]
        public delegate void PositionChangedEventHandler(object sender, SmithPositionChangedEventArgs e);
    }
}
