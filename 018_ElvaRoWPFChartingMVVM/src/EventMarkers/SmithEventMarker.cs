/*
 * Places an event marker on a Smith chart at a real and an imaginary value. The values are kept in
 * m_dReal and m_dImg and mirrored in the RealValue and ImgValue dependency properties. Changing
 * either property runs SetPosition, which converts the values to screen coordinates in m_pPos
 * through the axis's ValueToCoord. Dragging goes the other way: SetItemDragPosition takes pixel
 * coordinates, optionally snaps them to a data point, and converts them back with CoordToValue.
 * Subscribers to PositionChanged receive the current values during drags and from
 * EmitPositionChanged.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Runtime.Serialization;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.ChartingMVVM.EventMarkers
{
    /// <summary>
    /// Polar axis event marker class.
    /// </summary>
    [Serializable, Description("Polar axis event marker class.")]
	public class SmithEventMarker : RoundEventMarkerBase
	{
        #region Fields (private)

        /// <summary>
        /// Delegate for event OnPositionChanged.
        /// </summary>
        [Description("Delegate for event OnPositionChanged.")]
        public delegate void PositionChangedEventHandler(object sender, SmithPositionChangedEventArgs e);
        /// <summary>
        /// The backing event is not serialized, so a deserialized marker starts with no
        /// subscribers.
        /// </summary>
        [field: NonSerialized]
        private event PositionChangedEventHandler PositionChangedLcEvent = null;

        /// <summary>
        /// Real value of position.
        /// </summary>
        internal double m_dReal;

        /// <summary>
        /// Imaginary value of position.
        /// </summary>
        internal double m_dImg;

        /// <summary>
        /// Marker position at origin (will not be serialized).
        /// </summary>
        [NonSerialized]
        internal PointFloat m_pPos;

        /// <summary>
        /// Field initializers do not run for a deserialized object. OnDeserialized calls
        /// SetPosition, which sets this flag to false in any case.
        /// </summary>
        [NonSerialized]
        private bool m_bPositionNeedsUpdating = true;

        #endregion

      
        #region Properties (public)

        /// <summary>
        /// Gets or sets Imaginary value of event. This is a dependency property.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(typeof(double), "0"), Description("Gets or sets Imaginary value of event. This is a dependency property.")]
        public double ImgValue
        {
            get { return (double)GetValue(ImgValueProperty); }
            set { SetValue(ImgValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets RealValue value of event. This is a dependency property.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(typeof(double), "0"), Description("Gets or sets RealValue value of event. This is a dependency property.")]
        public double RealValue
        {
            get { return (double)GetValue(RealValueProperty); }
            set { SetValue(RealValueProperty, value); }
        }

        #endregion

        #region EventsBase

        // PositionChanged : 
        [Description("Occurs when the X-axis position of the event marker has changed.")]
        public event PositionChangedEventHandler PositionChanged
        { add { PositionChangedLcEvent += value; } remove { PositionChangedLcEvent -= value; } }

        #endregion

        #region Dependency properties

        /// <summary>
        /// Both properties default to 0. Their callbacks call SetPosition, pairing the new value
        /// with the current field value of the other coordinate.
        /// </summary>
        public static readonly DependencyProperty ImgValueProperty = DependencyProperty.Register(
           StringTable.GetString(34458) //"ImgValue"
           , typeof(double), typeof(SmithEventMarker), new PropertyMetadata((double)0, new PropertyChangedCallback(OnImgValueChanged)));

        public static readonly DependencyProperty RealValueProperty = DependencyProperty.Register(
          StringTable.GetString(34408) // "RealValue"
          , typeof(double), typeof(SmithEventMarker), new PropertyMetadata((double)0, new PropertyChangedCallback(OnRealValueChanged)));

        /// <summary>
        /// Passes andSignal false, so coordinates are recomputed only when the pair really differs
        /// from the stored fields.
        /// </summary>
        internal static void OnImgValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SmithEventMarker marker = (SmithEventMarker)d;
            double value = (double)e.NewValue;
            marker.SetPosition(marker.m_dReal, value, false, true);
        }

        internal static void OnRealValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SmithEventMarker marker = (SmithEventMarker)d;
            double value = (double)e.NewValue;
            marker.SetPosition(value, marker.m_dImg, false, true);
        }

        #endregion

        #region Constructor & Finalizer

        /// <summary>
        /// Constructor.
        /// </summary>
        public SmithEventMarker(ViewSmith owner, AxisSmith axis, PointShapeStyle symbol, double RealValue, double ImgValue, EventMarkerTitle label, PointInt offset)
            : base(owner)
        {
            // The axis is stored first because the closing SetPosition call needs it to turn the
            // values into coordinates.
            m_axisSmith = axis;
            CommonEventMarkerInit();

            anekw(label);
            anekx(symbol);
            // The offset is written to its fields here and then copied into its X and Y properties
            // with SetCurrentValue.
            m_offset.m_iX = offset.X;
            m_offset.m_iY = offset.Y;          
            SetCurrentValue(RoundEventMarkerBase.SymbolProperty, m_symbol);

            m_offset.SetCurrentValue(PointIntXY.XProperty, m_offset.m_iX);
            m_offset.SetCurrentValue(PointIntXY.YProperty, m_offset.m_iY);

            // Passing andSignal true makes SetPosition compute m_pPos and invalidate even when the
            // values equal the fields' initial zeros, as for a marker created at 0, 0.
            SetPosition(RealValue, ImgValue, true);
		}

        /// <summary>
        /// Constructor for serialization.
        /// </summary>
        public SmithEventMarker():base(null)
        {
            // No axis is set by this constructor. Until one is assigned, SetPosition stores values
            // without computing coordinates.
            CommonEventMarkerInit();
        }
        #endregion

        #region Common init

        private void CommonEventMarkerInit()
        {
            m_bVisible = true; //To avoid error: EmitPositionChanged - Unable to cast object of type 'System.Boolean' to type 'System.Double'.

            SetCurrentValue(EventMarkerCommonBase<PointShapeStyle>.VisibleProperty, m_bVisible);
        }
        #endregion

        #region Methods (protected)

        protected override void Dispose(bool disposing)
        {   
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns false for a disposed marker. When the chart's Smith view has a different axis,
        /// the marker adopts it and recomputes its screen position from the stored values, with
        /// signalling.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt node)
        {
            if (IsDisposed)
                return false;

            bool bRet = base.SetSubNodeOwners(node);

            if (m_chart.IsValidRef(false) && m_chart.m_viewSmith != null && m_axisSmith != m_chart.m_viewSmith.Axis)
            {
                m_axisSmith = m_chart.m_viewSmith.Axis;
                SetPosition(true);
            }
            return bRet;
        }

        internal void SetPosition(bool andSignal = true)
        {
           SetPosition(m_dReal, m_dImg, andSignal);
        }

        //[OnDeserializing] was not working since not a direct serializable class
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // m_pPos is not serialized, so it is recreated here before SetPosition recomputes it
            // from the restored values.
            m_pPos = new PointFloat();
            SetPosition(true); //Here a serialized object is initialized (object constructor never called)
         }

        protected override void SetItemDragPosition(int x, int y, bool finalPosition)
        {
            // Without an axis, pixels cannot be converted to values, so the drag is ignored.
            if (m_axisSmith == null)
                return;

            try
            {
                // The unsnapped point is the pointer position shifted by anbyn and anbyo. The
                // snapping cases below may replace it.
                ElvaRo.RenderingDefinitions.PointFloat rD = new ElvaRo.RenderingDefinitions.PointFloat(x + anbyn, y + anbyo);

                switch (SnapToClosestPoint)
                {
                    case RoundEventMarkerBase.MarkerSnapToType.None: break;
                    //=================================
                    case RoundEventMarkerBase.MarkerSnapToType.All:  //All
                        // Snaps to the closest point across the view; the result is written into
                        // rD by reference.
                        m_axisSmith.m_ViewBase.FindClosestPoint(new ElvaRo.RenderingDefinitions.PointFloat(x, y), ref rD);
                        break;
                    //====
                    default:
                        SeriesBaseRound series = SnapSeries;

                        // Snaps only to SnapSeries, and only when that series allows marker
                        // snapping. A NaN result keeps the unsnapped point.
                        if (series != null && series.AllowMarkerSnapping == true)
                        {
                            double value;
                            ElvaRo.RenderingDefinitions.PointFloat newPos = m_axisSmith.m_ViewBase.FindClosestPoint(new ElvaRo.RenderingDefinitions.PointFloat(x, y), series, out value);// adapt x&y to closest data point
                            if (!newPos.IsNaN)
                                rD = newPos;
                        }
                        break;
                }

                // The non-short-circuit | evaluates both sides. The block runs when the point
                // moved, and also on the final drop even without movement.
                if (m_pPos.RDConv() != rD | finalPosition) 
                {
                    //Actually position changed:
                    m_bPositionNeedsUpdating = true;
                    m_pPos = rD.RDConv();

                    if (finalPosition)
                    {
                        //set number values
                        Double dX, dY;
                        // Converts the dropped position into real and imaginary values, which
                        // SetValues stores in the fields and the properties.
                        m_axisSmith.CoordToValue(rD.X, rD.Y, out dX, out dY);

                        // m_pPos stays as snapped or dragged. The drag steps already stored these
                        // values, so the final PositionChanged is raised here directly.
                        SetValues(dX, dY);
                        m_bPositionNeedsUpdating = false;
                        invalidate(true);
                    }
                    else
                    {
                        //Position changed
                        UpdateValuesFromPosition();
                        // Intermediate steps notify subscribers with the values just stored.
                        RaisePositionChanged();
                    }
                }
            }
            catch 
            {
                // Any exception raised in the drag handling is replaced by a new Exception
                // carrying a StringTable message, and the original is not attached to it.
                throw new System.Exception(StringTable.GetString(35186)); //"EventMarker - internal error setting item drag position");
            }
        }

        /// <summary>
        /// Always stores the values. It recomputes m_pPos (when retrieveNewPosition is set) and
        /// invalidates only when an axis exists, no drag is in progress, and either andSignal or a
        /// real change applies. During a drag, m_pPos keeps the dragged point. reallyChanged must
        /// be computed before SetValues overwrites the fields; afterwards the comparison would
        /// always be false.
        /// </summary>
        private void SetPosition(double real, double img, bool andSignal = false, bool retrieveNewPosition = true)
        {
            bool reallyChanged = m_dReal != real || m_dImg != img;

            // set the positions
            SetValues(real, img); // Set fields instantly

            m_bPositionNeedsUpdating = false;

            if (m_axisSmith != null && m_interactionState != UserInteractiveObject.InteractionState.Drag && ((andSignal || reallyChanged)))
            {
                // update position from values (e.g.not related to user interaction)
                if (retrieveNewPosition)
                {
                    float x, y;
                    m_axisSmith.ValueToCoord(real, img, out x, out y);
                    m_pPos = new PointFloat(x,y);
                }

                invalidate(reallyChanged);
            }
        }

        /// <summary>
        /// Expects m_axisSmith to be set; the drag path checks this before calling. CoordToValue
        /// writes straight into the fields, and SetValues then copies them into the properties.
        /// </summary>
        internal void UpdateValuesFromPosition()
        {
            m_axisSmith.CoordToValue(m_pPos.X, m_pPos.Y, out m_dReal, out m_dImg);
            SetValues(m_dReal, m_dImg);

            m_bPositionNeedsUpdating = false;
        }

        /// <summary>
        /// Fields are written before the properties so the property callbacks see them already
        /// updated. For example, SetValues(2, 3) over old values 1, 1 sets the fields to 2 and 3,
        /// and RealValue then changes. OnRealValueChanged calls SetPosition(2, 3), where
        /// reallyChanged is false and andSignal is false, so nothing is recomputed.
        /// </summary>
        private void SetValues(double dX, double dY)
        {
            m_dReal = dX;
            m_dImg = dY;
            SetCurrentValue(RealValueProperty, m_dReal);
            SetCurrentValue(ImgValueProperty, m_dImg);
        }

        #endregion


        // ToString:
        public override string ToString()
        {
            // Returns an empty string, so the marker shows no text of its own wherever ToString is
            // used.
            return "";
        }

        /// <summary>
        /// Returns the CancelRendering flag that handlers may set, or false when there are no
        /// subscribers.
        /// </summary>
        private bool RaisePositionChanged()
        {
            if (PositionChangedLcEvent != null)
            {
                SmithPositionChangedEventArgs arg = new SmithPositionChangedEventArgs();
                arg.CancelRendering = false;
                arg.Marker = this; 
                arg.NewPosition = new PointSmith(m_dReal, m_dImg);
                PositionChangedLcEvent?.Invoke(this, arg);
                
                return arg.CancelRendering;
            }

            return false;
        }

        /// <summary>
        /// Pushes the fields into the properties before notifying, so handlers that read RealValue
        /// or ImgValue see the same values as NewPosition.
        /// </summary>
        protected override bool EmitPositionChanged()
        {
            SetCurrentValue(RealValueProperty, m_dReal);
            SetCurrentValue(ImgValueProperty, m_dImg);
            
            if (PositionChangedLcEvent != null)
            {
                SmithPositionChangedEventArgs arg = new SmithPositionChangedEventArgs();
                arg.CancelRendering = false;

                arg.Marker = this; //this is needed for quick remove - faster than find with value.. (when adding)
                arg.NewPosition = new PointSmith(m_dReal, m_dImg);
                PositionChangedLcEvent.Invoke(this, arg);
                return arg.CancelRendering;
            }
            return false;
        }        
    }
}
