using System;
using System.Windows;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.DataCursor;
using ElvaRo.WPF.Charting.Diag;
using ElvaRo.WPF.Charting.SeriesSmith;
using ElvaRo.WPF.Charting.TypeConverters;
using System.ComponentModel;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.Views.ViewSmith
{
    [Serializable]
    [TypeConverter(typeof (GeneralTypeConverter))]
    public class ViewSmith : ViewSmithBase
    {
        private void DisposeDataCursorItemsDD(bool disposing)
        {
            if (m_dataCursor != null)
            {
                m_dataCursor.UpdateVisibility(disposing);
            }
        }

        /// <summary>
        /// The previous cursor is disposed only when it is being replaced by a different instance,
        /// so setting the same cursor again keeps it alive.
        /// </summary>
        internal void SetDataCursor(DataCursorSmith value)
        {
            if (m_dataCursor != null && m_dataCursor != value)
            {
                m_dataCursor.Dispose();
            }

            m_dataCursor = value;

            if (m_dataCursor != null)
            {
                m_dataCursor.SetNewParent(this);
            }
        }

        internal DataCursorSmith m_dataCursor;

        internal override DataCursor.DataCursor GetActiveDataCursor()
        {
            return m_dataCursor;
        }

        #region Dependency properties

        public static readonly DependencyProperty AxisProperty =
            DependencyProperty.Register("Axis", typeof (AxisSmith), typeof (ViewSmith),
                                        new PropertyMetadata(null, AxesChanged)
                );

        [Category("Chart"), Description("Gets or sets pan Smith axis. This is a dependency property..")]
        public AxisSmith Axis
        {
            get { return (AxisSmith) GetValue(AxisProperty); }
            set
            {
                SetValue(AxisProperty, value);
            }
        }

        internal AxisSmith m_Axis;

        public static readonly DependencyProperty ZoomCenterProperty =
            DependencyProperty.Register("ZoomCenter", typeof (PointSmith), typeof (ViewSmith),
                                        new PropertyMetadata(null, ZoomCenterChanged)
                );

        [Category("Chart"), Description("View center coordinates")]
        public PointSmith ZoomCenter
        {
            get { return (PointSmith) GetValue(ZoomCenterProperty); }
            set
            {
                SetValue(ZoomCenterProperty, value);
            }
        }

        [NonSerialized]
        private PointSmith m_pointZoomCenter;
        private bool m_bSettingZoomCenter;

        [Description("The delegate to use for handlers that receive the BeforePanning event.")]
        public delegate void BeforePanningEventHandler(object sender, BeforePanningSmithEventArgs e);

        [Category("Chart"), Description("Panning is about to start.")]
        [field: NonSerialized]
        public event BeforePanningEventHandler BeforePanning;

        [Description("The delegate to use for handlers that receive the Panned event.")]
        public delegate void PannedEventHandler(object sender, PannedSmithEventArgs e);

        [Category("Chart"), Description("Panning has ended.")]
        [field: NonSerialized]
        public event PannedEventHandler Panned;

        public static readonly DependencyProperty DataCursorProperty =
            RegisterDependencyProperty<DataCursorSmith, ViewSmith>(
                "DataCursor", null, DataCursorChanged, null, null);

        [Description("Axis value indicator length. This is a dependency property.")]
        public DataCursorSmith DataCursor
        {
            get { return (DataCursorSmith) GetValue(DataCursorProperty); }
            set
            {
                SetValue(DataCursorProperty, value);
            }
        }

        #endregion

        internal static void DataCursorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewSmith view = (ViewSmith) d;
            if (e.NewValue != e.OldValue)
            {
                // Only the field is swapped here. Unlike SetDataCursor, the old cursor is not
                // disposed or re-owned.
                view.m_dataCursor = (DataCursorSmith) e.NewValue;
                view.OnPropertyChanged(view, view, 1024);
            }
        }

        /// <summary>
        /// Swapping the axis disposes the old one, except when the same non-null axis is set again.
        /// Null is replaced by a fresh default axis, so m_Axis is never null after this callback.
        /// Cached axis draw data is then dropped and the chart redrawn.
        /// </summary>
        internal static void AxesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewSmith view = (ViewSmith) d;
            AxisSmith axis = (AxisSmith) e.NewValue;

            if (view.m_Axis == axis && view.m_Axis != null)
            {
                return;
            }

            if (view.m_Axis != null)
                view.m_Axis.Dispose(); // NOTE via DependencyProperty free the old axis.

            if (axis != null)
            {
                axis.SetNewParent(view);
            }
            else
            {
                axis = new AxisSmith(view);
            }

            view.m_Axis = axis;

            view.FreeAxesDrawData();
            view.SetProperty(0);
        }

        private static void ZoomCenterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ViewSmith).SetZoomCenter(e.NewValue as PointSmith);
        }

        public ViewSmith()
        {
        }

        public ViewSmith(LightningChart owner) : base(owner)
        {
        }

        /// <summary>
        /// The data cursor is created before base.Construct. The zoom center starts at (50, 0) and
        /// the axis is set last through SetCurrentValue, which keeps any local binding on the
        /// property.
        /// </summary>
        protected override void Construct()
        {
            CreateDataCursor();
            base.Construct();
            m_pointZoomCenter = new PointSmith(50, 0, this);

            SetCurrentValue(AxisProperty, new AxisSmith(this));
        }

        protected override Freezable CreateInstanceCore()
        {
            return new ViewSmith();
        }

        internal override void CreateDataCursor()
        {
            m_dataCursor = new DataCursorSmith(this);
            SetCurrentValue(DataCursorProperty, m_dataCursor);
        }

        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // The zoom center field is not serialized, so it is rebuilt after deserialization with
            // the same (50, 0) default as Construct.
            m_pointZoomCenter = new PointSmith(50, 0, this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_Axis != null)
                {
                    m_Axis.Dispose();
                    m_Axis = null;
                }

                if (m_dataCursor != null)
                {
                    m_dataCursor.Dispose();
                }

                m_pointZoomCenter.NullSafeDispose();
            }

            // The fields are cleared even on the finalizer path, where nothing is disposed.
            m_pointZoomCenter = null;
            m_Axis = null;
            m_dataCursor = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Children are re-owned to this view. The view geometry is recomputed only when the owning
        /// chart actually changed.
        /// </summary>
        internal override bool SetNewParent(IChartNodeInt ownerNode)
        {
            LightningChart oldOwner = m_Chart;
            bool req = base.SetNewParent(ownerNode);
            bool isNewOwner = oldOwner != m_Chart;
            if (m_Axis != null)
            {
                req |= m_Axis.SetNewParent(this);
            }

            if (m_pointZoomCenter != null)
            {
                req |= m_pointZoomCenter.SetNewParent(this);
            }

            if (isNewOwner)
            {
                HandleViewChanged();
            }

            return req;
        }

        internal override void FreeAxesDrawData()
        {
            if (m_Axis != null)
            {
                m_Axis.FreeDrawData();
            }
        }

        /// <summary>
        /// The reason passed on tells the cursor whether the rendering control is being recreated
        /// or the engine count changed.
        /// </summary>
        internal override void FreeAllSeriesDrawData(bool engineChanged = false)
        {
            if (m_dataCursor != null)
            {
                m_dataCursor.FreeDrawData(engineChanged
                                              ? FreeDrawDataReason.EngineChanged
                                              : FreeDrawDataReason.None);
            }
        }

        internal override void OnPropertyChanged(object relayer, object source, uint flags, string param = null)
        {
            if (relayer == m_Axis)
            {
                // Flags 1024 and 524288 are cleared before relaying a change from the axis, so
                // those two bits from the axis never reach the base class.
                if ((flags & 1024u) != 0 || (flags & 524288u) != 0)
                {
                    flags &= ~(1024u | 524288u);
                }

                // After any axis change, the Smith-value zoom center is recomputed from the
                // unit-circle center, because the mapping depends on the axis (for example its
                // reference value).
                UpdateLocalZoomCenter(m_pointZoomCenter, m_pucZoomCenter);
            }

            // A user edit of the zoom center point is pushed into the view, wrapped in a chart
            // update so the graph is resized once. The flag check skips echoes raised while
            // DeliverZoomCenter is writing the center itself.
            if (source == m_pointZoomCenter && !m_bSettingZoomCenter)
            {
                m_Chart.BeginUpdateInternal();
                DeliverZoomCenter(m_pointZoomCenter);
                m_Chart.EndUpdateInternal(true);
            }

            base.OnPropertyChanged(relayer, source, flags, param);
        }

        /// <summary>
        /// The log line calls CalcRadius a second time, so the radius is computed twice on each
        /// call.
        /// </summary>
        protected override double CalcRadius(double zoomFactor)
        {
            if (m_Axis == null)
            {
                return 0;
            }
            DbgOut.LogFormat("prefind - {0} / {2} to radius {1}", m_fDiameterNaturalPx, CalcRadius(zoomFactor, m_Axis),
                             zoomFactor);
            return CalcRadius(zoomFactor, m_Axis);
        }

        /// <summary>
        /// The content diameter is the part of the zoomed natural diameter that lies inside the
        /// outermost grid line; the radius is half of it. The outer radius is kept squared for fast
        /// hit tests. After the base update, the axis draw center follows DrawingCenter and every
        /// series is marked dirty.
        /// </summary>
        protected override void HandleViewChanged()
        {
            if (m_Axis != null)
            {
                AxisSmith axis = m_Axis;
                double reqDiameter = m_fDiameterNaturalPx*m_dZoomScale;
                double insideDiameater = axis.CalculateAxisDiameter(reqDiameter);
                m_dContentDiameter = insideDiameater;
                mtyiw = (float) (m_dContentDiameter/2);

                axis.m_dGridDiameterMax = insideDiameater;

                // An infinite content diameter means the axis could not fit the grid. Throwing
                // stops it from spreading into the radius and drawing.
                if (Double.IsInfinity(m_dContentDiameter))
                {
                    throw new ArgumentException("Failed to calculate content diameter. Some input parameter must be faulty.");
                }

                m_dOuterDiameter = reqDiameter;
                m_dOuterRadSq = Math.Pow(m_dOuterDiameter/2, 2);

                // Axis line draw data needs rebuilding only when the diameter axis line is drawn
                // at all.
                m_Axis.m_bUpdateGraphicsData = m_Axis.m_bDiamAxisLineVisible;
                m_Axis.m_bUpdateMeshedGrid = true;
                m_bContentMaskDirty = true;
            }

            base.HandleViewChanged();
            UpdateEventMarkerPositions();

            if (m_Axis != null)
            {
                m_Axis.CenterPoint = DrawingCenter;
            }

            if (m_listSmithLineSeries != null)
            {
                foreach (PointLineSeriesSmith series in m_listSmithLineSeries)
                {
                    series.rbmdm = true;
                }
            }
        }

        protected override void UserDeviceCheckStarting()
        {
            m_Axis.m_mouseOverState = AxisRoundBase.MouseOverState.None;

            base.UserDeviceCheckStarting();
        }

        protected override bool HandleDeviceMoved(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments,
            bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front = true)
        {
            if (type == View2D.ObjectType.Axis)
            {
                AxisSmithBase candidate = m_Axis;
                if (candidate != mibHandled &&
                    HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, candidate))
                    return true;
            }

            return base.HandleDeviceMoved(type, eventArguments, bIsOutsideGraphArea, mibHandled, front: true);
        }

        protected override bool DeviceButtonDownCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments,
            bool bIsOutsideGraphArea, bool front = true)
        {
            if (type == View2D.ObjectType.Axis)
            {
                AxisSmithBase candidate = m_Axis;
                // An axis hidden this way still takes the press when neither its diameter line nor
                // its angular circle is shown.
                if (candidate.m_bVisible ||
                    (!candidate.m_bDiamAxisLineVisible && !candidate.m_bAngularAxisCircleVisible))
                {
                    if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, candidate))
                        return true;
                }
            }

            return base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea, front: true);
        }

        protected override void DeviceButtonUpCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst,
            ref bool bExit, bool front = true)
        {
            if (type == View2D.ObjectType.Axis)
            {
                AxisSmithBase candidate = m_Axis;
                if (candidate.m_bVisible || (!candidate.m_bDiamAxisLineVisible && !candidate.m_bAngularAxisCircleVisible))
                {
                    HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst,
                        ref bExit, candidate);

                    if (bExit)
                        return;
                }
            }

            base.DeviceButtonUpCheck(type, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst,
                ref bExit, front: true);
        }

        protected override bool DeviceButtonClickCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments,
           UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool Front = true)
        {
            if (base.DeviceButtonClickCheck(type, eventArguments, eventType, bIsOutsideGraphArea, Front))
            {
                return true;
            }

            if (type == View2D.ObjectType.Axis)
            {
                // The click is passed to the axis directly. The axis takes it only when it enters
                // an interaction state.
                m_Axis.InteractiveDeviceStateChanged(
                    eventArguments, eventType, PositionOverStatus.Unknown,
                    false, bIsOutsideGraphArea, false);

                if (m_Axis.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    mibMouseOn.Item = m_Axis;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The proposed unit-circle center is turned into an un-normalized Smith value for the
        /// handlers. The method returns true when a handler cancels the pan, and false when there
        /// are no handlers or no axis.
        /// </summary>
        protected override bool FireBeforePanningEvent(PointUnitCircle newCenter)
        {
            if (BeforePanning != null && m_Axis != null)
            {
                PointSmith ps = m_Axis.UCValueToNormedValue(newCenter.ToPointFloat_Internal().RDConv());
                ps.Denormalize_Internal(m_Axis.m_dRefValue);

                BeforePanningSmithEventArgs eventData = new BeforePanningSmithEventArgs
                                                            {
                                                                Cancel = false,
                                                                NewValue = ps,
                                                                OldValue = m_pointZoomCenter,
                                                            };

                BeforePanning(this, eventData);
                return eventData.Cancel;
            }
            return false;
        }

        /// <summary>
        /// By the time this runs, m_pointZoomCenter already holds the new center; only the old
        /// center is converted here. It returns whether a handler asked to cancel rendering.
        /// </summary>
        protected override bool FirePannedEvent(PointUnitCircle oldCenter)
        {
            if (Panned != null && m_Axis != null)
            {
                PointSmith ps = m_Axis.UCValueToNormedValue(oldCenter.ToPointFloat_Internal().RDConv());
                ps.Denormalize_Internal(m_Axis.m_dRefValue);

                PannedSmithEventArgs eventData = new PannedSmithEventArgs
                                               {
                                                   CancelRendering = false,
                                                   NewValue = m_pointZoomCenter,
                                                   OldValue = ps,
                                               };

                Panned(this, eventData);
                return eventData.CancelRendering;
            }
            return false;
        }

        /// <summary>
        /// Points of series excluded from auto-fit are skipped. Clipped series also skip points
        /// outside the content circle. With no point left, min and max stay at the default
        /// PointFloat and the result is a zero-size rectangle there.
        /// </summary>
        protected override RectangleXYF GetDataBounds()
        {
            PointFloat min = new PointFloat(), max = min;
            PointFloat pf;
            bool first = true;
            PointFloat centerP = DrawingCenter.ToChartType();
            Double drawingDSq = Math.Pow(m_dContentDiameter/2, 2);

            foreach (PointLineSeriesSmith series in m_listSmithLineSeries)
            {
                if (series.IncludeInAutoFit)
                {
                    foreach (SmithSeriesPoint ss in series.Points)
                    {
                        pf = ((AxisRoundBase) m_Axis).ValueToCoord(ss, false);
                        if (series.ClipInsideGraph && pf.DistanceSquareTo(centerP.ToRenderingType()) > drawingDSq)
                            continue;

                        if (first)
                        {
                            first = false;
                            min = max = pf;
                        }
                        else
                        {
                            if (pf.X < min.X) min.X = pf.X;
                            if (pf.Y < min.Y) min.Y = pf.Y;
                            if (pf.X > max.X) max.X = pf.X;
                            if (pf.Y > max.Y) max.Y = pf.Y;
                        }
                    }
                }
            }

            pf = max - min;

            return new RectangleXYF(min.X, min.Y, pf.X, pf.Y);
        }


        /// <summary>
        /// The rectangle between the two corners is widened to the view aspect ratio before
        /// zooming, so the chart is not stretched. Nothing happens when there is no axis.
        /// </summary>
        public void Zoom(PointSmith corner1, PointSmith corner2)
        {
            if (m_Axis == null)
            {
                return;
            }

            PointFloat p1 = m_Axis.ValueToCoord(corner1, false);
            PointFloat p2 = m_Axis.ValueToCoord(corner2, false);

            // The width or height is negative when corner2 lies left of or above corner1;
            // FixAspectRatio and ZoomToCoordRect receive it unchanged.
            RectangleXYF rect = new RectangleXYF(p1.X, p1.Y, p2.X - p1.X, p2.Y - p1.Y);
            FixAspectRatio(ref rect, true);
            ZoomToCoordRect(rect);
        }

        public void GetViewCornerValues(out PointSmith leftTopCorner,
                                        out PointSmith rightBottomCorner)
        {
            leftTopCorner = m_Axis.CoordToValue(new PointFloat(0, 0), false);
            rightBottomCorner = m_Axis.CoordToValue(m_pfViewArea, false);
        }

        public void GetViewCornerValues(out PointSmith leftTopCorner, out PointSmith rightTopCorner,
                                        out PointSmith rightBottomCorner, out PointSmith leftBottomCorner)
        {
            PointFloat p = m_pfViewArea;

            leftTopCorner = m_Axis.CoordToValue(new PointFloat(0, 0), false);
            rightTopCorner = m_Axis.CoordToValue(new PointFloat(p.X, 0), false);
            rightBottomCorner = m_Axis.CoordToValue(p, false);
            leftBottomCorner = m_Axis.CoordToValue(new PointFloat(0, p.Y), false);
        }

        /// <summary>
        /// A null value becomes the point (reference value, 0). A point still in its default state
        /// takes the current center's values quietly instead of moving the view. Otherwise the view
        /// is moved first, and only then is the point adopted and made owned.
        /// </summary>
        private void SetZoomCenter(PointSmith value)
        {
            if (value == m_pointZoomCenter)
                return;

            if (m_Axis == null)
            {
                // This throws if ZoomCenter is set before Construct has created the axis.
                throw new ArgumentException("Can't set zoom center before we have axis.");
            }

            if (value == null)
                value = new PointSmith(m_Axis.m_dRefValue, 0, null);

            if (value.m_bDefaultState)
            {
                // m_pointZoomCenter is read here, so it must not be null. Construct and
                // OnDeserialized both create it.
                value.Init(m_pointZoomCenter.RealValue, m_pointZoomCenter.ImgValue);
            }
            else
            {
                DeliverZoomCenter(value);
            }

            value.SetNewParent(this);
            m_pointZoomCenter = value;
        }

        /// <summary>
        /// Conversion chain: the Smith value is normalized by the axis reference value, mapped to
        /// the unit circle and handed to the base view. If the base rejects it, the value is reset
        /// to the current unit-circle center, so the property never holds a center the view does
        /// not show.
        /// </summary>
        private bool DeliverZoomCenter(PointSmith value)
        {
            if (m_Axis == null)
            {
                throw new ArgumentException("Can not deliver zoom center as the view does not have valid axis available.");
            }
            // 1. normalize
            PointSmith psn = new PointSmith(value);
            psn.Normalize_Internal(m_Axis.m_dRefValue);

            // 2. to unitcircle
            PointUnitCircle puc = new PointUnitCircle(m_Axis.NormValueToUCValue(psn));

            // 3. use it to smithing view.
            m_bSettingZoomCenter = true;
            bool b = base.SetZoomCenter(puc, true);
            m_bSettingZoomCenter = false;
            if (!b)
            {
                UpdateLocalZoomCenter(value, m_pucZoomCenter);
            }
            return b;
        }

        protected override void ZoomCenterChanged()
        {
            base.ZoomCenterChanged();
            if (m_Axis == null)
            {
                return;
            }
            if (m_bSettingZoomCenter)
            {
                return;
            }
            UpdateLocalZoomCenter(m_pointZoomCenter, m_pucZoomCenter);
        }

        /// <summary>
        /// Writes the Smith value of the unit-circle center puc into ps without raising change
        /// notifications, and only when the two differ. This keeps ChildPropertyChanged from going
        /// round again.
        /// </summary>
        private void UpdateLocalZoomCenter(PointSmith ps, PointUnitCircle puc)
        {
            if (m_Axis == null)
            {
                throw new ArgumentException(
                    "Can not convert zoom center as the view does not have valid axis available.");
            }

            PointSmith pn = m_Axis.UCValueToNormedValue(puc.ToPointFloat_Internal().RDConv());
            pn.Denormalize_Internal(m_Axis.m_dRefValue);

            if (pn != ps)
            {
                ps.Init(pn.RealValue, pn.ImgValue);
            }
        }

        internal override bool UpdateViewItemCount()
        {
            return false;
        }

        internal override void FreeAllBitmapFillTextures()
        {
            if (m_listAnnotations != null)
            {
                foreach (var annotation in m_listAnnotations)
                {
                    if (annotation.m_fill != null && annotation.m_fill.m_bitmapFill != null)
                    {
                        annotation.m_fill.m_bitmapFill.DisposeTexture();
                    }
                }
            }

            if (m_listEventMarkers != null)
            {
                foreach (var eventMarker in m_listEventMarkers)
                {
                    if (eventMarker.m_symbol != null)
                    {
                        eventMarker.m_symbol.DeleteBitmaps();
                    }
                }
            }

            if (m_listSmithLineSeries != null)
            {
                foreach (var polarLineSeries in m_listSmithLineSeries)
                {
                    if (polarLineSeries.m_title != null
                            && polarLineSeries.m_title.m_fill != null
                                && polarLineSeries.m_title.m_fill.m_bitmapFill != null)
                    {
                        polarLineSeries.m_title.m_fill.m_bitmapFill.DisposeTexture();
                    }
                }
            }

            base.FreeAllBitmapFillTextures();
        }

        protected override void HandleMarginsChanged()
        {
            base.HandleMarginsChanged();
        }

        internal global::LegendBoxLayout CalculateLegendBoxRenderingSpecs(float dpiCoeff, LightningChart.MeasureTextHandler measureString)
        {
            LightningChart chart = m_Parent as LightningChart;
            if (chart == null)
            {
                return null;
            }

            var lb = m_legendBox;
            var series = GetChildsList();
            var list = new System.Collections.Generic.List<string>();

            int maxHTitle = 0;
            // Collect dimension info from titles (series/trace/indicator or surface title).
            foreach (var title in series)
            {
                if (title.IsDisposed || !title.m_bShowInLegendBox)
                {
                    continue;
                }

                int h = global::LegendBoxLayout.MeasureTextHeight(
                    m_legendBox.m_fontSeriesTitle, measureString);
                if (maxHTitle < h)
                    maxHTitle = h;

                list.Add(title.m_title.m_strTitleText);
            }

            var rs = new global::LegendBoxLayout(m_legendBox, measureString, dpiCoeff, maxHTitle);

            if (lb.m_layout == LegendBoxLayout.Horizontal
                || lb.m_layout == LegendBoxLayout.HorizontalRowSpan)
            {
                int col = 0;
                foreach (string item in list)
                {
                    col++;

                    MeasureLegendEntry(measureString, lb, rs, item);
                }

                rs.ColumnWidth = (int)rs.Scale + 4;
                rs.ColumnCount = col;
                rs.RowCount = 1;

                if (rs.ColumnWidth * col > chart.rbixd
                    && lb.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {

                    // When the columns overflow the client width, rows = ceil(total width / client
                    // width), capped at the item count; e.g. 10 items of 120 px in 500 px gives
                    // ceil(1200/500) = 3 rows and floor(10/3) = 3 columns.
                    rs.RowCount = (int)Math.Ceiling(rs.ColumnWidth * (float)col / chart.rbixd);
                    if (rs.RowCount > col)
                        rs.RowCount = col;
                    rs.ColumnCount = (int)Math.Floor(col / (float)rs.RowCount);

                    if (0 < rs.ColumnCount)
                    {
                        // Rows grow until every item has a cell, so 3 columns by 3 rows becomes 3
                        // by 4 for 10 items. The loop is skipped when the column count is zero,
                        // because it would never end.
                        while (rs.ColumnCount * rs.RowCount < col)
                            rs.RowCount++;
                    }
                }
            }
            else if (
                lb.m_layout == LegendBoxLayout.Vertical
                || lb.m_layout == LegendBoxLayout.VerticalColumnSpan)
            {
                int rows = 0;
                foreach (string item in list)
                {
                    MeasureLegendEntry(measureString, lb, rs, item);
                    rows += rs.RowHeight;
                }
                const int margin = 0;
                int bottom = rows + margin;

                rs.ColumnWidth = (int)rs.Scale + 4; //NOTE: 4 is magic ;(
                rs.ColumnCount = 1;
                // Here bottom is a sum of iRowH values, so dividing by iRowH gives back the item
                // count. This assumes iRowH stays the same for every title.
                rs.RowCount = (int)(bottom / (float)rs.RowHeight);
                if (bottom > chart.rbixc
                    && lb.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    // When the stacked rows are taller than the client height, columns =
                    // ceil(total height / client height); e.g. 600 px of rows in 250 px gives 3
                    // columns.
                    rs.ColumnCount = (int)Math.Ceiling(bottom / (float)chart.rbixc);
                    rs.RowCount = (int) (bottom / (float) rs.ColumnCount / rs.RowHeight);
                    if (0 < rs.RowCount)
                    {
                        // Columns grow until columns times rows covers all rows. The loop is
                        // skipped when the row count is zero, because it would never end.
                        while (rs.ColumnCount*rs.RowCount < bottom/rs.RowHeight)
                            rs.ColumnCount++;
                    }
                }
            }

            taweo.rblmb(
                chart,
                lb,
                rs.ColumnCount, rs.ColumnWidth, rs.RowCount, rs.RowHeight,
                out rs.X, out rs.Y, out rs.Width, out rs.Height, rs.Padding);

            return rs;
        }
    }
}
