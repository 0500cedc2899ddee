/*
 * Keeps a Smith-chart marker's real and imaginary values together with a cached screen coordinate,
 * m_coordDrag, and keeps the two in step through the owning axis. The value-to-coordinate
 * direction runs in SetSmithPosition, which the constructor, the value setters, LoadData and
 * deserialization all go through. The coordinate-to-value direction runs in SetItemDragPosition:
 * intermediate drag steps only store the coordinate, raise a flag and raise the drag event, while
 * the final step converts the coordinate to values. The RealValue and ImgValue getters check that
 * flag and convert a pending drag coordinate to values before they return.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Runtime = System.Runtime;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Security.Cryptography;

using ViewSmith = ElvaRo.WinForms.Charting.Views.ViewSmith.ViewSmith;
using AxisSmith = ElvaRo.WinForms.Charting.Axes.AxisSmith;
using SeriesBaseRound = ElvaRo.WinForms.Charting.SeriesRound.SeriesBaseRound;
using EventMarkerTitle = ElvaRo.WinForms.Charting.Titles.EventMarkerTitle;
using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;

namespace ElvaRo.WinForms.Charting.EventMarkers
{
    /// <summary>
    /// Event marker for Smith chart.
    /// </summary> 
    [Serializable]
    [Description("Polar axis event marker class.")]
    public class SmithEventMarker : RoundEventMarkerBase
    {
        #region Constructors and Destructor

        public SmithEventMarker(ViewSmith owner, AxisSmith axis, PointShapeStyle symbol, double RealValue, double ImgValue, EventMarkerTitle label, PointInt offset) : base(owner)
        {
            // The axis is assigned before SetSmithPosition runs, because SetSmithPosition skips
            // the coordinate conversion while m_axisX is null.
            m_axisX = axis;

            Initialize();


            SetTitle(label);
            SetSymbol(symbol);
            m_offset.m_iX = offset.X;
            m_offset.m_iY = offset.Y;

            // recalculateCoordinates is true so a marker placed at (0, 0) still gets a coordinate:
            // the stored values start at 0, so valueChanged alone would be false and no conversion
            // would happen.
            SetSmithPosition(RealValue, ImgValue, true, true);
        }

        public SmithEventMarker() : base(null)
        {
            // No axis is assigned here, so SetSmithPosition can only store values until LoadData
            // binds the chart's Smith axis.
            Initialize();
        }


        void Initialize()
        {
            m_bVisible = true;
        }




        /// <summary>
        /// Releases resources.
        /// </summary>
        protected override void  Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        internal override bool LoadData(IChartNodeInt sender)
        {
            if (DeserializeIsDeserializing)
            {
                // While deserialization is still running, the base load is skipped and false is
                // returned.
                return false;
            }

            bool bResult = base.LoadData(sender);
            // Rebinds to the chart's current Smith axis when it differs from the one held. The
            // stored values are then re-projected, so the marker keeps its value position on the
            // new axis.
            if (Helpers.IsValid(m_chart, false) && m_chart.m_viewSmith != null && m_axisX != m_chart.m_viewSmith.Axis)
            {
                m_axisX = m_chart.m_viewSmith.Axis;
                RefreshSmithValue();
            }


            return bResult;
        }

        internal void RefreshSmithValue(bool recalculateCoordinates = true)
        {
            // Reapplies the stored values. assignCoordDrag is true, so m_coordDrag is rebuilt from
            // them.
            SetSmithPosition(m_dReal, m_dImg, recalculateCoordinates, true);
        }

        #region ISerializable Members

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // m_coordDrag is not serialized, so it is recreated before RefreshSmithValue
            // recomputes it from the restored values.
            m_coordDrag = new PointFloat();
            RefreshSmithValue();
        }

        #endregion

        protected override void SetItemDragPosition(int x, int y, bool finalPosition)
        {
            if (m_axisX == null)
            {
                // Without an axis, no coordinate can be converted to a value, so the drag step is
                // ignored.
                return;
            }

            try
            {
                // The pointer position is shifted by the drag offsets. Snapping below looks up
                // from the raw pointer (x, y) instead and overwrites this value when it finds a
                // point.
                PointFloat value = new PointFloat(x + m_iDragOffsetX, y + m_iDragOffsetY);

                if (SnapToClosestPoint != MarkerSnapToType.None)
                {
                    if (SnapToClosestPoint == MarkerSnapToType.All)
                    {
                        //Snap to any series
                        m_axisX.m_ViewBase.CoordToSnappedCoordToAnySeries(new PointFloat(x, y), ref value);
                    }
                    else
                    {
                        SeriesBaseRound snapSeries = SnapSeries;
                        if (snapSeries != null && snapSeries.AllowMarkerSnapping)
                        {
                            //Snap to speciffic series
                            double unused;
                            // A NaN result means no point of snapSeries was close enough, so the
                            // offset position is kept.
                            PointFloat newValue = m_axisX.m_ViewBase.CoordToSnappedCoord(new PointFloat(x, y), snapSeries, out unused);
                            //newValue.IsNaN() == True if the marker isn't close enough to any point in the series
                            if (!newValue.IsNaN)
                            {
                                value = newValue;
                            }
                        }
                    }
                }

                // If position has changed...
                if (m_coordDrag != value | finalPosition)
                {
                    // The flag makes the value getters convert m_coordDrag lazily rather than
                    // converting on every mouse move. The non-short-circuit | evaluates both
                    // sides, so the final step is always handled even when the coordinate did not
                    // move.
                    m_bDragValueNeedsRefresh = true;
                    m_coordDrag = value;

                    if (finalPosition)
                    {
                        // Convert X, Y to value space
                        m_axisX.CoordToValue((float)value.X, (float)value.Y, out double ValueX, out double ValueY, false);

                        // assignCoordDrag is false, so the snapped coordinate stays as it is
                        // rather than being recomputed from the converted values. SetSmithPosition
                        // also clears the refresh flag.
                        SetSmithPosition(ValueX, ValueY, false, false);
                    }
                    else
                    {
                        // Inform about the new position...
                        EmitDragPositionChanged();
                    }
                }
            }
            catch
            {
                // Any failure in snapping or conversion is reported as this range exception, built
                // from the chart's resource strings.
                throw new Exception(Chart.GetResource_String("Value is not within a valid range") + " " + Chart.GetResource_String("Valid value range is") + " -1.8E308 ... 1.8E308.");
            }
        }

        void SetSmithPosition(double RealValue, double ImgValue, bool recalculateCoordinates = false, bool assignCoordDrag = true)
        {
            // Compared before storing. For example, stored (0.5, 0) and new (0.5, 0.2) gives true,
            // because the imaginary part differs.
            bool valueChanged = m_dReal != RealValue || m_dImg != ImgValue;
            UpdateSmithValue(RealValue, ImgValue);
            m_bDragValueNeedsRefresh = false;

            // Coordinates are not reprojected while a drag is in progress, so the user's drag
            // coordinate is not overwritten. Outside a drag they are reprojected when forced or
            // when either value changed.
            if (m_axisX != null && m_interactionState != InteractionState.Drag && (recalculateCoordinates || valueChanged))
            {
                if (assignCoordDrag)
                {
                    m_axisX.ValueToCoord( RealValue, ImgValue, out float coordX, out float coordY, false);
                    m_coordDrag = new PointFloat(coordX, coordY);
                }

                // The valueChanged flag is passed on, so an invalidation caused only by
                // recalculation can be told apart from a real move.
                Invalidate_Scope_View_And_Layout(valueChanged);
            }
        }

        void RefreshSmithPosition()
        {
            // Needs a non-null m_axisX. The flag that leads here is set only in
            // SetItemDragPosition, after its axis check.
            m_axisX.CoordToValue(m_coordDrag.X, m_coordDrag.Y, out double X, out double Y, false);
            UpdateSmithValue(X, Y);
            m_bDragValueNeedsRefresh = false;
        }


        
        /// <summary>
        /// Stores the real and imaginary values.
        /// </summary>
        /// <param name="RealValue">Real value.</param>
        /// <param name="ImgValue">Imaginary value.</param>
        void UpdateSmithValue(double RealValue, double ImgValue)
        {
            m_dReal = RealValue;
            m_dImg = ImgValue;
        }
        #region ToString() -override
        public override string ToString()
        {
            return "";
        }
        #endregion

        /// <summary>
        /// If current position changed while dragging...
        /// </summary>
        /// <returns></returns>
        bool EmitDragPositionChanged()
        {
            // If event handler exists...
            if (dPositionChanged != null)
            {
                // Call the event with new position..
                SmithPositionChangedEventArgs obEv;
                // NewPosition is a default PointSmith, not the dragged value. A handler that wants
                // the current position can read RealValue or ImgValue, which convert the pending
                // coordinate.
                obEv = new SmithPositionChangedEventArgs();
                obEv.CancelRendering = false;
                obEv.Marker = this;
                obEv.NewPosition = new PointSmith();

                dPositionChanged(this, obEv);
                return obEv.CancelRendering;
            }

            return false;
        }

        /// <summary>
        /// If current position changed...
        /// </summary>
        /// <returns></returns>
        protected override bool EmitPositionChanged()
        {
            // If event handler exists...
            if (dPositionChanged != null)
            {
                // Call the event with new position..
                SmithPositionChangedEventArgs obEv;
                obEv = new SmithPositionChangedEventArgs();
                obEv.CancelRendering = false;
                obEv.Marker = this;
                // Reads m_dReal and m_dImg directly, so a drag coordinate that has not been
                // converted yet is not reflected here.
                obEv.NewPosition = new PointSmith(m_dReal, m_dImg, null);

                dPositionChanged(this, obEv);
                return obEv.CancelRendering;
            }

            return false;
        }



        #region Public Methods

        #endregion

        #region Public Properties

        /// <summary>
        /// Event marker move event handler delegate.
        /// </summary>
        [Description("Delegate for event OnPositionChanged.")]
        public delegate void PositionChangedEventHandler(object sender, SmithPositionChangedEventArgs e);

        /// <summary>
        /// Occurs when the X-axis position of the event marker has changed.
        /// </summary>
        [Description("Occurs when the X-axis position of the event marker has changed.")]
        public event PositionChangedEventHandler PositionChanged
        {
            add
            {
                // Delegate.Combine and Delegate.Remove accept null on either side, so the first
                // subscription and the last removal need no special case.
                dPositionChanged = (PositionChangedEventHandler)Delegate.Combine(dPositionChanged, value);
            }
            remove
            {
                dPositionChanged = (PositionChangedEventHandler)Delegate.Remove(dPositionChanged, value);
            }
        }



        /// <summary>
        /// Real value position.
        /// </summary>
        [DefaultValue(typeof(double), "0")]
        [Description("Real Value of event.")]
        public double RealValue
        {
            get
            {
                if (m_bDragValueNeedsRefresh)
                {
                    // Converts any pending drag coordinate to values before returning, so callers
                    // never see values from before the drag.
                    RefreshSmithPosition();
                }
                return m_dReal;
            }
            set
            {
                // Keeps the current imaginary part. With recalculateCoordinates false, the
                // coordinate is recomputed only if the real part actually changes.
                SetSmithPosition(value, m_dImg);
            }
        }

        /// <summary>
        /// Imaginary value position.
        /// </summary>
        [DefaultValue(typeof(double), "0")]
        [Description("Imaginary value of event.")]
        public double ImgValue
        {
            get

            {
                if (m_bDragValueNeedsRefresh)
                {
                    RefreshSmithPosition();
                }
                return m_dImg;
            }
            set
            {
                // Keeps the current real part. The coordinate updates only when the imaginary part
                // actually differs.
                SetSmithPosition(m_dReal, value);
            }
        }
        #endregion

        #region Private Properties




        #endregion

        #region Private Constructors

        #endregion

        #region Private Methods




        #endregion

        #region Private Variables

        /// <summary>
        /// Position changed event.
        /// </summary>
        [NonSerialized]
        private PositionChangedEventHandler dPositionChanged;

        /// <summary>
        /// Real value position.
        /// </summary>
        internal double m_dReal;

        /// <summary>
        /// Imaginary value position.
        /// </summary>
        internal double m_dImg;
        
        /// <summary>
        /// Drag coordinates.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_coordDrag = new PointFloat();

        /// <summary>
        /// Drag coordinates have not yet been converted to the value.
        /// </summary>
        [NonSerialized]
        bool m_bDragValueNeedsRefresh = false;
        #endregion
    }

}
