/*
 * Keeps a Smith chart marker's position in two forms, data values (m_dReal, m_dImg) and a pixel
 * point (m_posPixel), and converts between them through m_axis. Setting values goes through
 * SetPosition, which stores them and, outside a drag, recomputes the pixel point with
 * ValueToCoord. Dragging goes through SetItemDragPosition, which may snap to a data point, stores
 * the pixel point and marks the values stale so the property getters later recompute them with
 * CoordToValue. PositionChanged carries the stored values from EmitPositionChanged, or an empty
 * point while a drag is under way.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ElvaRo.RenderingDefinitions;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using ElvaRo.WPF.Charting.Views.ViewSmith;
using System.Runtime.Serialization;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Axes;

namespace ElvaRo.WPF.Charting.EventMarkers
{
    /// <summary>
    /// Polar axis event marker class.
    /// </summary>
    [Serializable]
    [Description("Polar axis event marker class.")]
    public class SmithEventMarker : RoundEventMarkerBase
    {
        // The Smith axis that the marker is placed on; the constructor and the view switch set it.
        internal ElvaRo.WPF.Charting.Axes.AxisSmith m_axis;

        #region Cosntructors, Destructor, Dispose
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner view</param>
        /// <param name="axis">Smith axis</param>
        /// <param name="symbol">Symbol style</param>
        /// <param name="RealValue">Real value</param>
        /// <param name="ImgValue">Imaginary value</param>
        /// <param name="label">Marker label</param>
        /// <param name="offset">Offset</param>
        public SmithEventMarker
            (ViewSmith owner, AxisSmith axis,
            PointShapeStyle symbol, double RealValue, double ImgValue, EventMarkerTitle label, PointInt offset)
            : base(owner)
        {
            // The axis is assigned before SetPosition runs, because SetPosition skips the pixel
            // conversion when m_axis is null.
            m_axis = axis;
            Construct();
            rbpic(label);
            rbpid(symbol);
            m_offset.m_iX = offset.X;
            m_offset.m_iY = offset.Y;
            // updatePixelPosition is true so the pixel point is computed even when nothing
            // changed; for example, values 0 and 0 match the field defaults, which leaves
            // valChanged false.
            SetPosition(RealValue, ImgValue, true, true);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SmithEventMarker()
            : base(null)
        {
        }

        /// <summary>
        /// Only the axis-taking constructor calls this.
        /// </summary>
        void Construct()
        { 
             m_bVisible = true;
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing); 
        }
        #endregion

        #region IStorable
        /// <summary>
        /// After reparenting, the marker adopts the Smith view's axis if it differs from its own,
        /// so later conversions use the axis it is now drawn on.
        /// </summary>
        internal override bool SetNewParent(IChartNodeInt node)
        {
            if (IsDisposed) return false; /* no actions if this marker was discarded  */
            bool set = base.SetNewParent(node);

            if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.m_viewSmith != null && m_axis != m_Chart.m_viewSmith.Axis)
            {
                m_axis = m_Chart.m_viewSmith.Axis;   /* Switch to the Smith view's axis */
                // Reuses the stored values and forces a pixel update, so the marker keeps its data
                // position and its pixel point is moved to match the new axis.
                SetPosition(true);
            }
            return set;
        }
        #endregion

        #region Deletion
        /// <summary>
        /// The cast requires node to be a SmithEventMarker. Removal from the view's list happens
        /// only for markers disposed by their owner.
        /// </summary>
        internal override void rbriy(ChartNode node)
        {
            if (m_bIsDisposedByOwner && m_Parent != null && m_Parent.Chart != null && m_Parent.Chart.m_viewSmith.m_listEventMarkers != null)
                m_Parent.Chart.m_viewSmith.m_listEventMarkers.Remove((SmithEventMarker)node);
        }
        #endregion

        #region Position handling
        internal void SetPosition(bool finalPos = true)
        {
            SetPosition(m_dReal, m_dImg, finalPos, true);
        }
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // m_posPixel is not serialized, so it is rebuilt here and recomputed from the restored
            // values.
            m_posPixel = new PointFloat();
            SetPosition(true);
        }
        protected override void SetItemDragPosition(int x, int y, bool finalPosition)
        {
            if (m_axis == null) return;
            try
            {
                // The drag start offset keeps the marker from jumping so that its centre sits
                // under the pointer.
                PointFloat newPosition = new PointFloat(x + m_iDraggedOffsetStartX, y + m_iDraggedOffsetStartY);

                //check new position if it is on a data point
                if(SnapToClosestPoint != MarkerSnapToType.None)
                {
                    if (SnapToClosestPoint == MarkerSnapToType.All)
                    {
                        // snapPosition starts as the unsnapped point and is passed by ref for the
                        // view to replace. The search itself uses the raw pointer (x, y), not the
                        // offset-corrected point.
                        var snapPosition = newPosition.ToRenderingType();
                        m_axis.m_ViewBase.GetNearestDataPointCoord(new PointFloat(x, y).ToRenderingType(), ref snapPosition);
                        newPosition = snapPosition.ToChartType();
                    }
                    else
                    {
                        Charting.SeriesRound.SeriesBaseRound snapToSeries = SnapSeries;
                        // Snapping to a single series needs both a series and its
                        // AllowMarkerSnapping flag. A NaN result means no point was found, so the
                        // unsnapped position is kept.
                        if (snapToSeries != null && snapToSeries.AllowMarkerSnapping)
                        {
                            double dist;
                            PointFloat pointToSnap = m_axis.m_ViewBase.GetNearestDataPointCoord(new PointFloat(x, y).ToRenderingType(), snapToSeries,  out dist).ToChartType();
                            if (!pointToSnap.IsNaN)
                                newPosition = pointToSnap;
                        }
                    }
                }
                // The non-short-circuit | evaluates both sides, so a final drop is processed even
                // when the pixel point did not move.
                if (m_posPixel != newPosition | finalPosition)
                {
                    // The values are now stale. RealValue and ImgValue recompute them on the next
                    // read.
                    m_bDataPosChanged = true;
                    m_posPixel = newPosition;
                    
                    if (finalPosition)
                    {
                        double valX, valY;
                        m_axis.CoordToValue(newPosition.X, newPosition.Y, out valX, out valY, false);
                        // finalPos false stops SetPosition from replacing the dropped pixel point
                        // with a ValueToCoord round trip of the converted values.
                        SetPosition(valX, valY, finalPos: false);
                    }
                    else
                        EmitDragPositionChanged();
                }
            }
            catch
            {

                // Any failure is replaced by a plain Exception with a looked-up message. The
                // original exception is not attached.
                throw new Exception(tawgm.rbqwg(56453));
            }
        }
        void SetPosition(double RealValue, double ImgValue, bool updatePixelPosition = false, bool finalPos = true)
        {
            // This must be computed before SetInternalValues overwrites the fields.
            bool valChanged = m_dReal != RealValue || m_dImg != ImgValue;

            SetInternalValues(RealValue, ImgValue);
            m_bDataPosChanged = false;

            // During a drag the pixel point belongs to the drag code, so only the values are
            // stored.
            if (m_axis != null && m_interactionState != InteractionState.Drag && (updatePixelPosition || valChanged))
            {
                if (finalPos)
                {
                    float valX, valY;
                    m_axis.ValueToCoord(RealValue, ImgValue, out valX, out valY, false);
                    m_posPixel = new PointFloat(valX, valY);
                }
                rbpif(valChanged);
                
            }
        }
        /// <summary>
        /// With no axis, this only clears the stale flag and the old values remain.
        /// </summary>
        void UpdateDataPosition()
        {
            if (m_axis != null)
            {
                double valX, valY;
                m_axis.CoordToValue(m_posPixel.X, m_posPixel.Y, out valX, out valY, false);
                SetInternalValues(valX, valY);
            }
            m_bDataPosChanged = false;
        }
        void SetInternalValues(double RealValue, double ImgValue)
        {
            m_dReal = RealValue;
            m_dImg = ImgValue;
        }
        #endregion

        #region Misc methods

        /// <summary>
        /// Converts to a string the value of this instance
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }
        #endregion

        #region Events
        [Description("Delegate for event OnPositionChanged.")]
        public delegate void PositionChangedEventHandler(object sender, SmithPositionChangedEventArgs e);

        /// <summary>
        /// Occurs when the X-axis position of the event marker has changed.
        /// </summary>
        [Description("Occurs when the X-axis position of the event marker has changed.")]
        [field: NonSerialized]
        public event PositionChangedEventHandler PositionChanged;

        bool EmitDragPositionChanged()
        {
            if (PositionChanged != null)
            {
                SmithPositionChangedEventArgs e = new SmithPositionChangedEventArgs();
                e.CancelRendering = false;
                e.Marker = this;
                // While dragging, NewPosition is an empty PointSmith rather than the dragged
                // position, because the values have not been recomputed yet.
                e.NewPosition = new PointSmith();

                PositionChanged(this, e);
                // Handlers can set CancelRendering, and the method passes that flag back to its
                // caller.
                return e.CancelRendering;
            }
            return false;
        }

        protected override bool EmitPositionChanged()
        {

            if (PositionChanged != null)
            {
                SmithPositionChangedEventArgs e = new SmithPositionChangedEventArgs();
                e.CancelRendering = false;
                PointSmith position = new PointSmith(m_dReal, m_dImg);    
                e.NewPosition = position;
                e.Marker = this;

               PositionChanged(this,e);
                return e.CancelRendering;
            }
            return false;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Real Value of event.
        /// </summary>
        [Description("Real Value of event.")]
        public double RealValue
        {
            get
            {
                // For example, after a non-final drag m_bDataPosChanged is true, so this read
                // converts m_posPixel into values before returning m_dReal.
                if (m_bDataPosChanged)
                    UpdateDataPosition();
                return m_dReal;
            }
            set
            {

               // With updatePixelPosition false, the pixel point moves only when the value
               // actually differs.
               SetPosition(value, m_dImg, false);
            }
        }
        internal double m_dReal;
        /// <summary>
        /// Imaginary value of event.
        /// </summary>
        [Description("Imaginary value of event.")]
        public double ImgValue
        {
            get
            {
                if (m_bDataPosChanged)
                    UpdateDataPosition();
                return m_dImg;
            }
            set
            {
                SetPosition(m_dReal, value, false);

            }
        }
        internal double m_dImg;

        [NonSerialized]
        internal PointFloat m_posPixel = new PointFloat();
        /// <summary>
        /// This starts as true, but the axis-taking constructor clears it through SetPosition.
        /// After a parameterless construction it stays true until the first read, which with no
        /// axis only clears it.
        /// </summary>
        [NonSerialized]
        bool m_bDataPosChanged = true;
        #endregion

        


    }
}
