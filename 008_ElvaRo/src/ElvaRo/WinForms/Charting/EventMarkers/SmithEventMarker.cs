using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesRound;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.ViewSmith;

namespace ElvaRo.WinForms.Charting.EventMarkers
{
    /// <summary>
    /// Real and Imaginary axis event marker
    /// </summary>
    [Serializable]
    [Description("Polar axis event marker class.")]
    public class SmithEventMarker : RoundEventMarkerBase
    {
        /// <name>SmithEventMarker.PositionChangedEventHandler</name>
        /// <proto>public delegate void PositionChangedEventHandler(object sender, SmithPositionChangedEventArgs e)</proto>
        /// <summary>
        /// Delegate for event OnPositionChanged
        /// </summary>
        /// <param name="sender">The chart that caused the event.</param>
        /// <param name="e">Argument.</param>
        [Description("Delegate for event OnPositionChanged.")]
        public delegate void PositionChangedEventHandler(object sender, SmithPositionChangedEventArgs e);

        /// <summary>
        /// Value-space position of the marker, as a real and an imaginary part. These fields are
        /// serialized, while the screen position is rebuilt from them after deserialization.
        /// </summary>
        internal double m_dReal;
        internal double m_dImg;

        /// <summary>A cached version of screenspace position in pixel coordinates. Reset by OnDeserialized.</summary>
        [NonSerialized]
        internal RenderingDefinitions.PointFloat m_DrawingPosition;
        /// <summary>
        /// Subscribers to PositionChanged. This is not serialized, so a deserialized marker starts
        /// with no handlers attached.
        /// </summary>
        [NonSerialized]
        private PositionChangedEventHandler _eventHandlerPositionChanged;
        /// <summary>True while the value-space coordinates (m_dReal/m_dImg) need to be resynced from the screenspace position (m_DrawingPosition). Computed lazily in the RealValue/ImgValue getters.</summary>
        [NonSerialized]
        private bool _needsDeferredUpdate = true;

        /// <name>SmithEventMarker(ViewSmith owner, AxisSmith axis, PointShapeStyle symbol, double RealValue, double ImgValue, EventMarkerTitle label, PointInt offset)</name>
        /// <proto>public SmithEventMarker(ViewSmith owner, AxisSmith axis, PointShapeStyle symbol, double RealValue, double ImgValue, EventMarkerTitle label, PointInt offset)</proto>
        /// <summary>
        /// Creates a Smith event marker using constructor that requires most necessary parameters.
        /// </summary>
        /// <param name="owner">View that the SmithEventMarker belongs to.</param>
        /// <param name="axis">AxisSmith that the SmithEventMarker belongs to.</param>
        /// <param name="symbol">Style of the marker shape.</param>
        /// <param name="RealValue">Real value location of the marker in user coordinates.</param>
        /// <param name="ImgValue">Imaginary value location of the marker in user coordinates.</param>
        /// <param name="label">Label attached to the marker.</param>
        /// <param name="offset">Screenspace offset for the label position.</param>
        public SmithEventMarker(ViewSmith owner, AxisSmith axis, PointShapeStyle symbol, double RealValue, double ImgValue, EventMarkerTitle label, PointInt offset)
            : base(owner)
        {
            // The axis is assigned before SetValue, because SetValue only converts a value to
            // screen coordinates when m_axisSmith is not null. Without an axis the marker would keep
            // its values but have no drawing position.
            m_axisSmith = axis;

            init();

            // at constructor axis, unlike other objects, is explicitly required as argument
            Label = label;
            Symbol = symbol;

            m_offset.m_iX = offset.X;
            m_offset.m_iY = offset.Y;

            // Here updatePosition and refresh are both true, so the screen position is computed
            // and Dirty runs even when the values equal the field defaults. One example
            // is a marker created at (0, 0).
            SetValue(RealValue, ImgValue, true, true);
        }

        /// <summary>
        /// Creates a Smith event marker using default constructor.
        /// </summary>
        public SmithEventMarker()
            : base(null)
        { }

        private void init()
        {
            m_bVisible = true;
        }

        /// <summary>
        /// Disposes the chart object.
        /// </summary>
        /// <param name="disposing">If true, unmanaged objects are freed.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns false at once for an invalid marker, without refreshing the base. When the Smith
        /// view has replaced its axis, the marker adopts the new axis and recomputes its pixel
        /// position from the stored values.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt sender)
        {
            if (m_bIsDisposed)
            {
                return false;
            }

            bool ret = base.ChangeParentChartNode(sender);

            if (ChartExtensions.IsValid(m_Chart, false))
            {
                // The comparison is by reference, so a new axis object triggers the resync even
                // when its settings match the old one.
                if (m_Chart.m_viewSmith != null && m_axisSmith != m_Chart.m_viewSmith.Axis)
                {
                    m_axisSmith = m_Chart.m_viewSmith.Axis;
                    RecalculatePosition(true);
                }
            }

            return ret;
        }

        /// <summary>
        /// A marker leaves the owning view's list only once it has been invalidated. A removal
        /// notice for a marker that is still valid leaves the list unchanged.
        /// </summary>
        internal override void ImplDispose(ChartNode sender)
        {
            var viewSmith = m_Parent as ViewSmith;
            if (m_bIsDisposed && viewSmith != null)
            {
                if (viewSmith.m_listEventMarkers != null)
                {
                    // This cast throws when sender is not a SmithEventMarker.
                    viewSmith.m_listEventMarkers.Remove((SmithEventMarker)sender);
                }
            }
        }

        /// <summary>
        /// Re-projects the stored real and imaginary values onto the current axis. It does not
        /// change those values.
        /// </summary>
        internal void RecalculatePosition(bool force = true)
        {
            SetValue(m_dReal, m_dImg, force, true);
        }

        /// <summary>
        /// Runs after deserialization. The cached pixel position is cleared and rebuilt from the
        /// serialized values, because that pixel position depends on the current axis layout.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_DrawingPosition = default(RenderingDefinitions.PointFloat);
            RecalculatePosition(true);
        }

        /// <summary>
        /// Updates the item position by a mouse action.
        /// </summary>
        /// <param name="x">Motion event X (short).</param>
        /// <param name="y">Motion event Y (short).</param>
        protected override void SetItemDragPosition(int x, int y, bool finalPosition)
        {
            // Without an axis there is no mapping between pixels and values, so drag input is
            // ignored.
            if (m_axisSmith == null)
            {
                return;
            }

            try
            {
                // The unsnapped target keeps the grab offset recorded at the start of the drag.
                // The snapping queries below use the raw cursor point (x, y) instead.
                RenderingDefinitions.PointFloat snappedPosition = new RenderingDefinitions.PointFloat(x + m_iDraggedOffsetStartX, y + m_iDraggedOffsetStartY);
                if (SnapToClosestPoint != MarkerSnapToType.Off)
                {
                    if (SnapToClosestPoint == MarkerSnapToType.All)
                    {
                        // In All mode the snap search covers every series. The result is written
                        // back through ref, and the offset target is kept when nothing is found.
                        m_axisSmith.m_ViewBase.FindNearestMarker(new RenderingDefinitions.PointFloat(x, y), ref snappedPosition);
                    }
                    else
                    {
                        SeriesBaseRound s = SnapSeries;
                        if (s != null && s.AllowMarkerSnapping)
                        {
                            double intensity;
                            // A NaN result means no point of that series was close enough to snap
                            // to. In that case the unsnapped position is kept.
                            RenderingDefinitions.PointFloat pt = m_axisSmith.m_ViewBase.GetNearestMarker(new RenderingDefinitions.PointFloat(x, y), s, out intensity);
                            if (!pt.IsNaN)
                            {
                                snappedPosition = pt;
                            }
                        }
                    }
                }

                // Only update when the pixel position changed or the drag is finished.
                if (m_DrawingPosition != snappedPosition || finalPosition)
                {
                    // The pixel position now leads, and the stored values are stale until the next
                    // read or the final SetValue. During a drag, RealValue and ImgValue are
                    // recomputed from pixels whenever they are read.
                    _needsDeferredUpdate = true;
                    m_DrawingPosition = snappedPosition;

                    if (finalPosition)
                    {
                        double realv, imgv;
                        m_axisSmith.CoordToValue(snappedPosition.X, snappedPosition.Y, out realv, out imgv, false);

                        // On drop the values come from the final pixel position. With refresh
                        // false, SetValue keeps that pixel position and does not round-trip it
                        // through ValueToCoord, so the marker stays where it was dropped.
                        SetValue(realv, imgv, false, false);
                    }
                    else
                    {
                        // The item was moved by drag-n-drop, but the value-space coordinates haven't
                        // been recalculated. Emit PositionChanged notification during the drag.
                        EmitDragPositionChanged();
                    }
                }
            }
            catch
            {
                // Any failure during snapping or conversion is replaced by this generic exception.
                // The original exception is not kept.
                throw (new Exception("Invalid argument used for MoveItem method."));
            }
        }

        /// <summary>
        /// Stores the value position. The pixel position and change notification run only when an
        /// axis exists and no drag is in progress. The pixel position is recomputed only when
        /// refresh is true. Equal values with updatePosition false do nothing beyond storing.
        /// </summary>
        private void SetValue(double real, double img, bool updatePosition = false, bool refresh = true)
        {
            // The comparison is exact floating-point equality, so any tiny difference counts as a
            // change. A NaN component always counts as changed, because NaN never equals itself.
            var valueChanged = !(m_dReal == real && m_dImg == img);

            m_dReal = real;
            m_dImg = img;
            _needsDeferredUpdate = false;

            // During a drag, m_DrawingPosition belongs to the mouse. Overwriting it here would
            // make the marker jump back to its old value position.
            if (m_axisSmith != null && m_eInteraction != UserInteractiveObject.InteractionState.Drag)
            {
                if (updatePosition || valueChanged)
                {
                    if (refresh)
                    {
                        float x, y;
                        m_axisSmith.ValueToCoord(real, img, out x, out y, false);
                    
                        m_DrawingPosition = new RenderingDefinitions.PointFloat(x, y);
                    }

                    Dirty(valueChanged);
                }
            }
        }

        /// <summary>
        /// Brings the value fields back in line with the cached pixel position after a drag. The
        /// flag is cleared even without an axis, and in that case the old values stand.
        /// </summary>
        private void GetDeferredValue()
        {
            if (m_axisSmith != null)
            {
                double realV, imgv;
                m_axisSmith.CoordToValue(m_DrawingPosition.X, m_DrawingPosition.Y, out realV, out imgv, false);

                SetValueInternalWOUpdate(realV, imgv);
            }
            _needsDeferredUpdate = false;
        }

        /// <summary>
        /// Writes the values without a pixel update or notification. A call to SetValue here could
        /// fire change events from inside a property getter.
        /// </summary>
        private void SetValueInternalWOUpdate(double Real, double Img)
        {
            m_dReal = Real;
            m_dImg = Img;
        }

        /// <summary>
        /// Transforms the event object to a string.
        /// </summary>
        /// <returns>The string result.</returns>
        public override string ToString()
        {
            return "";
        }

        private bool EmitDragPositionChanged()
        {
            if (_eventHandlerPositionChanged != null)
            {
                // Mid-drag notification: the values have not been converted yet, so NewPosition is
                // an empty PointSmith rather than the marker's position. Handlers that need the
                // value should read RealValue or ImgValue, which resync from pixels.
                SmithPositionChangedEventArgs e = new SmithPositionChangedEventArgs { CancelRendering = false, Marker = this, NewPosition = new PointSmith() };
               _eventHandlerPositionChanged(this, e);
               // Returns the handler's request to skip rendering.
               return e.CancelRendering;
            }
            return false;
        }

        /// <summary>
        /// Emits the PositionChanged event with the current real and imaginary values.
        /// </summary>
        /// <returns>True if rendering should be cancelled.</returns>
        protected override bool EmitPositionChanged()
        {
            if (_eventHandlerPositionChanged != null)
            {
                SmithPositionChangedEventArgs e = new SmithPositionChangedEventArgs { CancelRendering = false, Marker = this, NewPosition = new PointSmith(m_dReal, m_dImg, null) };
                _eventHandlerPositionChanged(this, e);
                return e.CancelRendering;
            }
            return false;
        }

        #region Events

        /// <summary>
        /// Occurs when the X-axis position of the event marker has changed.
        /// </summary>
        [Description("Occurs when the X-axis position of the event marker has changed.")]
        public event PositionChangedEventHandler PositionChanged
        {
            // The lock-free add swaps the delegate in with CompareExchange and retries if another
            // thread changed it in between.
            add
            {
                PositionChangedEventHandler eventHandler = _eventHandlerPositionChanged;
                PositionChangedEventHandler compareValue;
                do
                {
                    compareValue = eventHandler;
                    PositionChangedEventHandler newValue = (PositionChangedEventHandler)Delegate.Combine(compareValue, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref _eventHandlerPositionChanged, newValue, compareValue);
                }
                while (eventHandler != compareValue);
            }
            // Removal uses the same retry loop as add, so concurrent add and remove calls cannot
            // lose each other's handlers.
            remove
            {
                PositionChangedEventHandler eventHandler = _eventHandlerPositionChanged;
                PositionChangedEventHandler compareValue;
                do
                {
                    compareValue = eventHandler;
                    PositionChangedEventHandler newValue = (PositionChangedEventHandler)Delegate.Remove(compareValue, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref _eventHandlerPositionChanged, newValue, compareValue);
                }
                while (eventHandler != compareValue);
            }
        }

        #endregion

        #region properties

        /// <name>SmithEventMarker.RealValue</name>
        /// <proto>public double RealValue {get;set;}</proto>
        /// <summary>
        /// Real Value of event.
        /// </summary>
        [Description("Real Value of event.")]
        public double RealValue
        {
            get
            { 
                // After a drag the stored value can lag the screen position. It is recomputed on
                // first read and then cached until the next move.
                if (_needsDeferredUpdate)
                {
                    GetDeferredValue();
                }
                return m_dReal; 
            }
            set
            {
                // Passes the cached m_dImg, not ImgValue. If a deferred update is pending, the
                // imaginary part set here is the stale pre-drag value.
                SetValue(value, m_dImg, false, true);
            }
        }

        /// <name>SmithEventMarker.ImgValue</name>
        /// <proto>public double ImgValue {get;set;}</proto>
        /// <summary>
        /// Imaginary value of event.
        /// </summary>
        [Description("Imaginary value of event.")]
        public double ImgValue
        {
            get 
            { 
                if (_needsDeferredUpdate)
                {
                    GetDeferredValue();
                }
                return m_dImg; 
            }
            set 
            {
                // Passes the cached m_dReal, not RealValue. A pending deferred update leaves the
                // real part at its stale pre-drag value.
                SetValue(m_dReal, value, false, true);
            }
        }

        #endregion
    }
}
