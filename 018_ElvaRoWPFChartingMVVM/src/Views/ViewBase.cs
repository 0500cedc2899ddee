using System;
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Maps;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalEnums;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using System.Runtime.Serialization;

namespace ElvaRo.WPF.ChartingMVVM.Views
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
    #region ViewBase
    /// <summary>View base class.</summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("View base class.")]
    public abstract class ViewBase : ChartNode, IDDContainer
    {
        /// <summary>
        /// Delegate used for handlers that receive the Margins changed event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">MarginsChangedEventArgs instance containing the event data.</param>
        [Description("The delegate to use for handlers that receive the Margins changed event.")]
        public delegate void MarginsChangedEventHandler(object sender, MarginsChangedEventArgs e);

        #region PRIVATE AND INTERNAL VARIABLES

        internal bool m_bAutoSizeMargins;

        internal ThinBorder m_tbMarginBorder;

        [NonSerialized] internal RectangleRD m_rectfMarginArea;

        [NonSerialized] internal RectangleRD m_rectZoomPadArea;

        [NonSerialized] internal PointFloat m_pfMarginCenter;

        [NonSerialized] internal RectangleRD m_marginsUI;

        internal Thickness m_margins = cMargins;
        protected static Thickness cMargins = new Thickness(80.0, 30.0, 30.0, 60.0);

        internal int m_iMarginLeft = (int)cMargins.Left;

        internal int m_iMarginRight = (int)cMargins.Right;

        internal int m_iMarginTop = (int)cMargins.Top;

        internal int m_iMarginBottom = (int)cMargins.Bottom;

        internal int m_iOldMarginLeft = (int)cMargins.Left;

        internal int m_iOldMarginRight = (int)cMargins.Right;

        internal int m_iOldMarginTop = (int)cMargins.Top;

        internal int m_iOldMarginBottom = (int)cMargins.Bottom;

        /// <summary>Available length of 'x' and 'y' axes in client coordinates.</summary>
        [NonSerialized]
        private PointFloat m_pfViewSize = new PointFloat(0.0f, 0.0f);


        [NonSerialized] internal FreeDrawDataTypeTarget m_enumFreeDrawDataTypeTarget;

        [NonSerialized] internal FreeDrawDataReason m_freeDrawDataReason;

        internal int m_iViewID = -1;
        internal string m_DebugString = "";

        private static int m_iViewItemsCount = 0;

        internal PointInt m_pnMouseDownCoord;

        internal PointInt m_pnMouseClickedCoord;

        internal PointInt m_pnLastMouseMove = new PointInt(-1, -1);

        internal PointInt m_pnPrevMouseMove = new PointInt(-1, -1);

        internal int m_iCountOfOnMouseMoveCoordOnSameLocation;

        [NonSerialized] internal object m_prevMousedObject;

        [NonSerialized] internal UserInteractiveObjectInt m_mousedObject = new UserInteractiveObjectInt();

        [NonSerialized] internal UserInteractiveObject m_activeMousedObject;

        [NonSerialized] internal UserInteractiveObject m_lastActiveMousedObject;

        [NonSerialized]
        internal List<BatchTextDrawItem> m_listSeriesTitles =
            new List<BatchTextDrawItem>(50);

        protected bool m_bUserInteractiveDeviceIsOverGraph = false;

        #endregion

        #region STATIC

        /// <summary>
        /// Identifies the Margins dependency property.
        /// </summary>
        public static readonly DependencyProperty MarginsProperty = RegisterDependencyProperty<Thickness, ViewBase>("Margins", new Thickness(80.0, 30.0, 30.0, 60.0),
            ChangeMargins, CoerceMargins
            );

        #endregion

        /// <summary>Occurs when margins are changed.</summary>
        [field: NonSerialized]
        [Category("Chart")]
        [Description("Margins changed.")]
        public event MarginsChangedEventHandler MarginsChanged;

        /// <summary>
        /// Prepares DXEngine resources and variables for using this object.
        /// </summary>
        protected ViewBase()
        {
            // Each view gets the next number from a static counter shared by all views.
            this.m_iViewID = ViewBase.m_iViewItemsCount++;
            Initialize();
        }

        /// <summary>
        /// Prepares DXEngine resources and variables for using this object.
        /// </summary>
        ///<param name="owner">The graph this object belongs to.</param>
        public ViewBase(LightningChart owner)
            : base(owner)
        {
            this.m_iViewID = ViewBase.m_iViewItemsCount++;
            Initialize();
        }

        #region PROTECTED AND INTERNAL SUBS

        /// <summary>
        /// Disposes native library resources created by the Initialize subroutine.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Managed members are disposed only when disposing. The references are cleared in
                // both cases.
                if (this.m_mousedObject != null)
                    this.m_mousedObject.Dispose();

                if (m_listSeriesTitles != null)
                {
                    m_listSeriesTitles.DisposeAllAndClear();
                }
                if (m_tbMarginBorder != null)
                {
                    m_tbMarginBorder.Dispose();
                }
            }

            m_tbMarginBorder = null;

            m_listSeriesTitles = null;

            m_activeMousedObject = null;

            m_lastActiveMousedObject = null;

            m_mousedObject = null;

            m_prevMousedObject = null;

            base.Dispose(disposing);
        }

        internal virtual void CreateDataCursor()
        {
            throw new NotImplementedException("DataCursor not implemented for this view.");
        }

        internal void DrawMarginEdge()
        {
            if (m_tbMarginBorder.anglw())
            {
                // Anti-aliasing is off while the one-pixel border is drawn and is turned back on
                // afterwards.
                m_chart.m_rd.EnableAntiAlias(false);
                var drawLines = m_chart.m_rd.MakeLineDrawData(new[] {
                new PointFloat(m_iMarginLeft, m_iMarginTop),
                new PointFloat(m_chart.m_iClientSizeW - m_iMarginRight - 1, m_iMarginTop),
                new PointFloat(m_chart.m_iClientSizeW - m_iMarginRight - 1, m_iMarginTop),
                new PointFloat(m_chart.m_iClientSizeW - m_iMarginRight - 1,
                               m_chart.m_iClientSizeH - m_iMarginBottom - 1),
                new PointFloat(m_chart.m_iClientSizeW - m_iMarginRight - 1,
                               m_chart.m_iClientSizeH - m_iMarginBottom - 1),
                new PointFloat(m_iMarginLeft, m_chart.m_iClientSizeH - m_iMarginBottom - 1),
                new PointFloat(m_iMarginLeft, m_chart.m_iClientSizeH - m_iMarginBottom - 1),
                new PointFloat(m_iMarginLeft, m_iMarginTop)
            }, true, 1.0f, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None,
                    m_tbMarginBorder.anaba.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, false, false);
                m_chart.m_rd.DrawWithDrawData(drawLines);
                drawLines.Dispose();
                m_chart.m_rd.EnableAntiAlias(true);
            }
        }

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // These fields are not serialized, so they are rebuilt after deserialization.
            m_mousedObject = new UserInteractiveObjectInt();
            m_listSeriesTitles = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>(50);

            m_pfViewSize = new ElvaRo.RenderingDefinitions.PointFloat(0.0f, 0.0f);
            m_rectfMarginArea = new ElvaRo.RenderingDefinitions.RectangleRD();
            m_rectZoomPadArea = new ElvaRo.RenderingDefinitions.RectangleRD();
            m_pfMarginCenter = new ElvaRo.RenderingDefinitions.PointFloat();
        }

        [OnDeserializing]
        internal void OnDeserializing(StreamingContext context)
        {
            // Initialize runs before the fields are filled.
            Initialize();
        }

        /// <summary>
        /// Free all library native drawing data of the container.
        /// </summary>
        void IDDContainer.FreeDrawData()
        {
            FreeDrawData();
        }

        internal virtual void FreeDataCursorDrawData(bool engineChanged)
        {
            // Defined in ViewXY
        }

        /// <summary>
        /// Free all library native data for child objects of this object.
        /// </summary>
        internal virtual void FreeDrawData()
        {
            FreeAllLegendBoxIconData();

            // Engine-bound data cursor data is freed only when the engine changed.
            FreeDataCursorDrawData(m_freeDrawDataReason == FreeDrawDataReason.EngineChanged);
        }

        /// <summary>
        /// Free all library native icon data for contains of this object.
        /// </summary>
        internal virtual void FreeAllLegendBoxIconData()
        {
            // Legend icon data is marked for freeing, not freed here.
            m_enumFreeDrawDataTypeTarget |= FreeDrawDataTypeTarget.LegendBoxIcon;
        }

        internal virtual void PendingFreeLegendBoxIconData()
        {
        }

        /// <summary>
        /// Initializes internal variables and library native objects.
        /// </summary>
        internal virtual void Initialize()
        {
            if (this.m_mousedObject != null)
                this.m_mousedObject.Dispose();
            // Any previous hovered-item tracker and title list are disposed before being replaced,
            // so calling this twice releases the native items.
            this.m_mousedObject = new UserInteractiveObjectInt();

            if (m_listSeriesTitles != null)
            {
                m_listSeriesTitles.DisposeAllAndClear();
            }
            m_listSeriesTitles = new List<BatchTextDrawItem>(50);
        }

        /// <summary>
        /// Sets chart view size.
        /// </summary>
        ///<param name="width">View width.</param>
        ///<param name="height">View height.</param>
        internal virtual void SizeChanged(int width, int height)
        {
            if (this.m_chart != null)
            {
                // Without a chart the size is set to -1 by -1, so the margin area computed next
                // has a negative width and height.
                m_pfViewSize = new PointFloat(width, height);
            }
            else
            {
                m_pfViewSize = new PointFloat(-1.0f, -1.0f);
            }
            CalcMarginEffects();
        }

        /// <summary>
        /// Checks if the given position is over the graph.
        /// </summary>
        protected virtual bool PositionOverGraph(CoordXY coord)
        {
            return false;
        }

        #endregion

        #region PUBLIC

        /// <summary>
        /// Gets the instance of LanneRen object which owns this View.
        /// </summary>
        [Browsable(false)]
        public LightningChart OwnerChart
        {
            get { return m_chart; }
        }

        /// <summary>
        /// Gets view size.
        /// </summary>
        internal PointFloat ViewSize
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_pfViewSize; }
        }

        /// <summary>
        /// Gets or sets margins between control's edges and for example graph area borders in DIPs. If using ViewXY, AxisLayout.AutoAdjustMargins must be disabled this to apply. This is a dependency property.
        /// </summary>
        [Category("Chart")]
        [Description(
            "Gets or sets margins between control's edges and for example graph area borders in DIPs. If using ViewXY, AxisLayout.AutoAdjustMargins must be disabled this to apply. This is a dependency property.")]
        public Thickness Margins
        {
            get { return (Thickness)this.GetValue(ViewBase.MarginsProperty); }
            set { this.SetValue(ViewBase.MarginsProperty, value); }
        }

        #endregion

        #region INTERNAL METHODS

        /// <summary>
        /// Calculates margin areas.
        /// </summary>
        protected virtual void CalcMarginEffects()
        {
            // The margin area is the view size minus the opposing margins. For an 800 by 600 view
            // with margins 80, 30, 30, 60 (left, top, right, bottom), it starts at (80, 30) and is
            // 690 by 510. Its center is the top-left corner plus half the size, which is (425,
            // 285).
            m_rectfMarginArea = new RectangleRD((float)m_margins.Left, (float)m_margins.Top,
                                                  ViewSize.X - (float)(m_margins.Right + m_margins.Left),
                                                  ViewSize.Y - (float)(m_margins.Bottom + m_margins.Top));
            m_pfMarginCenter = m_rectfMarginArea.SizeToPF() / 2f +
                               m_rectfMarginArea.LTC();
        }


        #endregion

        internal virtual DataCursor.DataCursor GetDataCursor()
        {
            return null;
        }

        internal virtual bool DataCursorCauseRefresh(DataCursor.DataCursor dataCursor)
        {
            return (dataCursor != null && dataCursor.m_bVisible && !dataCursor.m_bRealtimeTracking && dataCursor.m_bCursorPointFound);
          
        }
        internal virtual bool InteractiveDeviceStateChanged(
            UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Input is ignored while the rendering device is not available. The update counter is
            // not touched on this path.
            if (this.m_chart.IsValidRef() && this.m_chart.m_deviceState != LightningChart.DeviceState.DeviceAvailable)
                return false;

            bool bRetVal = false;

            if (this.m_owner == null)
                return bRetVal;

            bool bDoRender = IsViewActive();

            // The previous hovered item is captured before any handler replaces it. It is used
            // later to clear highlights on the item the pointer left.
            m_prevMousedObject = m_mousedObject.Item;

            lock (m_chart.m_renderingStateLock)
            {
                // The update counter stays raised while the event is dispatched. It is lowered
                // again before the rendering decision below, and every path between the increment
                // and the decrement must return only after that decrement.
                m_chart.m_iBeginEndUpdateCount += 1;
            }

            // Handle case of graph covering other objects when mouse was left on one of those covered items.
            if (m_mousedObject.Item != null && eventType == UserInteractiveDeviceEventType.Moved)
            {
                UserInteractiveObject interObj = m_mousedObject.Item as UserInteractiveObject;
                if (interObj != null)
                {
                    if (interObj.m_interactionState != UserInteractiveObject.InteractionState.Drag &&
                        interObj.m_interactionState != UserInteractiveObject.InteractionState.Resize &&
                        interObj.m_interactionState != UserInteractiveObject.InteractionState.Rotate &&
                        interObj.m_interactionState != UserInteractiveObject.InteractionState.Selecting &&
                        interObj.m_interactionState !=
                        UserInteractiveObject.InteractionState.ContextMenuSelecting &&
                        interObj.m_interactionState !=
                        UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting)
                    {
                        this.m_mousedObject.Item = null;
                    }
                }
                else
                {
                    this.m_mousedObject.Item = null;
                }
            }

            // handle this context
            m_bUserInteractiveDeviceIsOverGraph = PositionOverGraph(eventArguments.Position);

            // Restore last focused item
            UserInteractiveObject lastInteractedObject = m_prevMousedObject as UserInteractiveObject;

            UserInteractiveObject mousedObject = null;

            bool bSkipCursorUpdate = true;

            #region Handle event

            if (eventType == UserInteractiveDeviceEventType.Moved)
            {
                if (UserInteractiveDeviceMoved(eventArguments, eventType, chart))
                {
                    bRetVal = true;

                    if (m_mousedObject.Item is UserInteractiveObject)
                    {
                        UserInteractiveObject interactiveObject =
                            (UserInteractiveObject)m_mousedObject.Item;
                        // An idle item has no state to restore, so the previous item is forgotten.
                        // The lost-highlight handling further down then skips it.
                        if (interactiveObject.m_interactionState ==
                            UserInteractiveObject.InteractionState.Idle)
                        {
                            this.m_prevMousedObject = null;
                        }
                        interactiveObject.SetProperCursor();
                        if (interactiveObject.m_bRefreshDraw)
                        {
                            bDoRender = true;
                        }
                    }
                }

                // Dictates if user interaction in charted data refreshes data view. 
                if (this.m_chart.m_chartType == ActiveView.ViewXY)
                {
                    if (this.m_chart.m_viewXY.ZoomPanState == View2D.ZoomPanState2D.Zooming)
                    {
                        bDoRender |= this.m_chart.m_viewXY.m_bAllowRenderingAfterZoomEvent;
                    }
                }

                if (DataCursorCauseRefresh(GetDataCursor()))
                {
                    bDoRender = true;
                }
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonDown)
            {
                // Each button event clears the hovered item first, so the view handlers below find
                // the item under the pointer from scratch.
                m_mousedObject.Item = null;

                // The active item is remembered before the handler may replace it. Reset and idle
                // handling can then reach the item that was active before the press.
                this.m_lastActiveMousedObject = this.m_activeMousedObject;

                // Checking mouse click on DataView
                if (DeviceButtonDown(eventArguments, eventType, chart))
                {
                    bRetVal = true;

                    // Handle case when clicked to empty area.
                    if (m_mousedObject.Item == null)
                    {
                        SetInteractiveObjectToIdle(this.m_activeMousedObject);

                        if (this.m_activeMousedObject is AnnotationBase)
                            (this.m_activeMousedObject as AnnotationBase).m_bKeepCurrentState = false;

                        this.m_activeMousedObject = null;

                        if (this.m_chart.m_chartType == ActiveView.ViewXY)
                        {
                            if (this.m_chart.m_viewXY.ZoomPanState == View2D.ZoomPanState2D.ZoomByFactor &&
                                this.m_chart.m_viewXY.m_bAllowRenderingAfterZoomEvent)
                                bDoRender = true;
                        }
                    }
                }
                else
                {
                    this.m_activeMousedObject = null;
                }
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonUp)
            {
                m_mousedObject.Item = null;

                if (DeviceButtonUp(eventArguments, eventType, chart))
                {
                    bRetVal = true;
                }
                else
                {
                    // Handle case when clicked to empty area.
                    m_activeMousedObject = null;
                }

                // Dictates if user interaction in charted data refreshes data view.
                if (this.m_chart.m_chartType == ActiveView.ViewXY)
                {
                    var sd = this.m_chart.m_viewXY;
                    // Finishing a zoom redraws only if the view allows rendering after zoom
                    // events. The same flag decides whether the cursor update below also requests
                    // a render.
                    if (sd.ZoomPanState == View2D.ZoomPanState2D.Zoomed)
                    {
                        bDoRender = sd.m_bAllowRenderingAfterZoomEvent;
                        bSkipCursorUpdate = bDoRender;
                    }

                    // A button release always ends any zoom or pan state of the XY view.
                    sd.ZoomPanState = View2D.ZoomPanState2D.Idle;
                }

                ResetViewPanAndRotateState();

                // This removes highlights etc still active
                if (m_mousedObject.Item is UserInteractiveObject)
                {
                    UserInteractiveObject interactiveObject = (UserInteractiveObject)m_mousedObject.Item;
                    if (interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                    {
                        FreeDrawDataOfMousedItem(interactiveObject);
                    }
                }
                // The item hovered before the release is also released from its highlight when it
                // is no longer the hovered one and has become idle.
                if (m_prevMousedObject != m_mousedObject.Item && m_prevMousedObject is UserInteractiveObject)
                {
                    UserInteractiveObject interactiveObject = (UserInteractiveObject)m_prevMousedObject;
                    if (interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                    {
                        FreeDrawDataOfMousedItem(interactiveObject);
                    }
                }
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonClicked)
            {
                m_mousedObject.Item = null;

                this.m_lastActiveMousedObject = this.m_activeMousedObject;

                if (DeviceButtonClicked(eventArguments, eventType, chart))
                {
                    // A click moves the active item to the clicked one and stores the event
                    // arguments on it, so that its own handlers can read them.
                    if (this.m_activeMousedObject != m_mousedObject.Item)
                    {
                        this.m_activeMousedObject = m_mousedObject.Item as UserInteractiveObject;
                    }

                    if (this.m_activeMousedObject != null)
                    {
                        this.m_activeMousedObject.m_userInteractiveDeviceEventArgs = eventArguments;
                    }

                    bRetVal = true;
                }
                else
                {
                    this.m_activeMousedObject = null;
                }

                ResetViewPanAndRotateState();
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
            {
                this.m_mousedObject.Item = null;

                this.m_lastActiveMousedObject = this.m_activeMousedObject;

                if (this.DeviceButtonDoubleClicked(eventArguments, eventType, chart))
                {
                    this.m_activeMousedObject = m_mousedObject.Item as UserInteractiveObject;

                    if (this.m_activeMousedObject != null)
                    {
                        this.m_activeMousedObject.m_userInteractiveDeviceEventArgs = eventArguments;
                    }

                    bRetVal = true;
                }
                else
                {
                    this.m_activeMousedObject = null;
                }
            }
            else if (eventType == UserInteractiveDeviceEventType.WheelScrolled)
            {
                // The wheel handler picks its target itself. A handled wheel always requests a
                // render.
                m_mousedObject.Item = null;

                if (WheelScrolled(eventArguments, chart))
                {
                    bRetVal = true;

                    bDoRender = true;
                }
            }

            #endregion

            lock (this.m_chart.m_renderingStateLock)
            {
                m_chart.m_iBeginEndUpdateCount -= 1;
            }

            if (bRetVal)
            {
                // Handle events related to SeriesTitle events
                if (CheckMousedItemForSeriesEventInLegendBox(m_mousedObject.Item, eventType))
                {
                    // A plain move over the legend redraws only when rendering was already asked
                    // for. Any other event always redraws.
                    if (bDoRender || eventType != UserInteractiveDeviceEventType.Moved)
                        this.ChildPropertyChanged(this, this, InvalidateFlags.None,
                                                  "");

                    // return old value to support "event capture"
                    if (m_mousedObject.Item is LegendBoxBase)
                    {
                        LegendBoxBase legendBox = m_mousedObject.Item as LegendBoxBase;
                        eventArguments.Handled = legendBox.m_bMouseEventHandled;
                    }

                    return true;
                }

                // Handle new event
                mousedObject = m_mousedObject.Item as UserInteractiveObject;
                if (mousedObject != null)
                {
                    // Handle case of lost highlights.
                    if (lastInteractedObject != null && lastInteractedObject != mousedObject)
                    {
                        bDoRender |= lastInteractedObject.m_bRefreshDraw;

                        if (lastInteractedObject.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            SetInteractiveObjectToIdle(lastInteractedObject);
                            lastInteractedObject.m_enumPrevState =
                                UserInteractiveObject.InteractionState.IdleOver;
                        }

                        lastInteractedObject.RaiseUserInteractiveDeviceEvent();

                        FreeDrawDataOfMousedItem(lastInteractedObject);
                    }

                    // Update status
                    if (!mousedObject.RaiseUserInteractiveDeviceEvent() && mousedObject is AnnotationBase)
                    {
                        AnnotationBase annotationXY = mousedObject as AnnotationBase;
                        if (annotationXY.m_interactionState == UserInteractiveObject.InteractionState.Resize
                            || annotationXY.m_interactionState == UserInteractiveObject.InteractionState.Rotate)
                        {
                            if (eventType == UserInteractiveDeviceEventType.ButtonDown)
                            {
                                annotationXY.InvokeMouseDown();
                            }
                        }
                    }

                    mousedObject.SetProperCursor();
                    bDoRender |= mousedObject.m_bRefreshDraw;

                    // Draw data is freed so that the item is rebuilt with its new state on the
                    // next render.
                    if (bDoRender)
                    {
                        FreeDrawDataOfMousedItem(mousedObject);
                    }
                }
                else
                {
                    if (m_mousedObject.Item is MapItem)
                    {
                        // A map item redraws only when the hovered map item changed.
                        bDoRender |= (m_mousedObject.Item != m_prevMousedObject);
                    }
                    else
                    {
                        UpdateCursor(bRetVal, mousedObject);
                        // bSkipCursorUpdate starts true, so this redraws unless a finished zoom
                        // set it to false.
                        bDoRender |= bSkipCursorUpdate;
                    }
                }
            }
            else
            {
                if (lastInteractedObject != null)
                {
                    if (CheckMousedItemForSeriesEventInLegendBox(lastInteractedObject, eventType))
                    {
                        SetInteractiveObjectToIdle(lastInteractedObject);
                        lastInteractedObject.SetProperCursor();

                        // return old value to support "event capture"
                        if (lastInteractedObject is LegendBoxBase)
                        {
                            LegendBoxBase legendBox = lastInteractedObject as LegendBoxBase;
                            eventArguments.Handled = legendBox.m_bMouseEventHandled;
                        }

                        ChildPropertyChanged(this, this, InvalidateFlags.None, "");

                        return true;
                    }

                    bDoRender = true;

                    // A move releases the hover of the old item unless it is being dragged. Other
                    // events release every item except annotations, which keep their selection.
                    if (eventType == UserInteractiveDeviceEventType.Moved &&
                       lastInteractedObject.m_interactionState != UserInteractiveObject.InteractionState.Drag)
                    {
                        SetInteractiveObjectToIdle(lastInteractedObject);
                    }
                    else if (!(lastInteractedObject is AnnotationBase))
                    {
                        if (eventType != UserInteractiveDeviceEventType.Moved)
                        {
                            SetInteractiveObjectToIdle(lastInteractedObject);
                        }
                    }
                    if (lastInteractedObject.m_bRefreshDraw)
                    {
                        FreeDrawDataOfMousedItem(lastInteractedObject);
                    }
                    lastInteractedObject.RaiseUserInteractiveDeviceEvent();
                    lastInteractedObject.SetProperCursor();
                }
                else
                {
                    UpdateCursor(bRetVal, mousedObject);
                }
            }

            // Do not render if rendering is blocked
            if (bDoRender && m_chart.IsValidRef())
                bDoRender = !(m_chart.m_iActiveEffectCount != 0
                              && m_chart.m_iBeginEndUpdateCount > 0);

            // Render
            if (bDoRender || (m_chart.IsValidRef() && m_chart.m_bRenderingPending))
            {
                ChildPropertyChanged(this, this, InvalidateFlags.None, "");
            }

            return bRetVal;
        }

        internal virtual void ResetViewPanAndRotateState()
        {
            // Defined in view types
        }

        private bool CheckMousedItemForSeriesEventInLegendBox(object item, UserInteractiveDeviceEventType eventType)
        {
            if (item is LegendBoxBase)
            {
                LegendBoxBase lb = item as LegendBoxBase;
                if (lb.mtxgc != null)
                {
                    lb.mtxha(eventType, lb.m_userInteractiveDeviceEventArgs);
                    return true;
                }
                if (lb.mtxgb != null)
                {
                    lb.mtxgz();
                    return true;
                }
            }

            return false;
        }

        private void UpdateCursor(bool bHandled, UserInteractiveObject mousedObjectItem)
        {
            // Update cursor
            if (mousedObjectItem != null && bHandled)
            {
                // While an XY series is active, for example being dragged, hovering another axis
                // shows whether it can be dropped there. The drop is allowed only when the axis
                // accepts dragged series, its line is under the pointer and the series may be
                // dragged.
                if (m_activeMousedObject is SeriesBaseXY)
                {
                    SeriesBaseXY _series = m_activeMousedObject as SeriesBaseXY;

                    if (mousedObjectItem is AxisY)
                    {
                        AxisY axis = mousedObjectItem as AxisY;

                        if (axis != _series.m_axisY && axis.m_bAllowSeriesDragDrop &&
                            axis.m_eOverlapState == AxisXYBase.OverlapState.RectLine &&
                            !_series.m_bDisableDragging)
                        {
                            SetChartCursor(MouseCursors.DragDrop);
                        }
                        else if (m_activeMousedObject.m_interactionState ==
                                 UserInteractiveObject.InteractionState.Drag ||
                                 m_activeMousedObject.m_interactionState ==
                                 UserInteractiveObject.InteractionState.Selecting)
                        {
                            SetChartCursor(MouseCursors.No);
                        }
                        else
                        {
                            SetChartCursor(MouseCursors.Default);
                        }
                    }
                    else if (mousedObjectItem is AxisX)
                    {
                        AxisX axis = mousedObjectItem as AxisX;

                        if (axis != _series.m_axisX && axis.m_bAllowSeriesDragDrop &&
                            axis.m_eOverlapState == AxisXYBase.OverlapState.RectLine &&
                            !_series.m_bDisableDragging)
                        {
                            SetChartCursor(MouseCursors.DragDrop);
                        }
                        else if (m_activeMousedObject.m_interactionState ==
                                 UserInteractiveObject.InteractionState.Drag ||
                                 m_activeMousedObject.m_interactionState ==
                                 UserInteractiveObject.InteractionState.Selecting)
                        {
                            SetChartCursor(MouseCursors.No);
                        }
                        else
                        {
                            SetChartCursor(MouseCursors.Default);
                        }
                    }
                    else
                    {
                        mousedObjectItem.SetProperCursor();
                    }
                }
                else
                {
                    mousedObjectItem.SetProperCursor();
                }
            }
            else if (m_activeMousedObject != null)
            {
                if (m_activeMousedObject.m_interactionState ==
                    UserInteractiveObject.InteractionState.Idle)
                {
                    SetChartCursor(MouseCursors.Default);
                }
                else
                {
                    m_activeMousedObject.SetProperCursor();
                }
            }
            else if (this is ViewXY.ViewXY)
            {
                var viewXY = this as ViewXY.ViewXY;

                // The zoom cursor is used only while zooming, or over empty space when a mouse
                // button is set to zoom.
                bool _isZoomButton =
                    viewXY.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom ||
                    viewXY.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom;

                bool bContinueSetCursor = false;

                // The modifier keys are read now. The zoom and pan cursors depend on them.
                ModKeys _modKeysWhenDragStarted = m_chart.getKeyboardModifiers();

                if (viewXY.ZoomPanState == View2D.ZoomPanState2D.Zooming ||
                    (_isZoomButton && mousedObjectItem == null))
                {
                    bContinueSetCursor = viewXY.UpdateZoomCursor(_modKeysWhenDragStarted);
                }
                // The pan cursor appears only after the pan threshold has been passed, so a small
                // jitter keeps the default cursor.
                if (!bContinueSetCursor && viewXY.ZoomPanState == View2D.ZoomPanState2D.Panning && viewXY.m_bPanThresholdExceeded)
                {
                    bContinueSetCursor = viewXY.UpdatePanCursor(_modKeysWhenDragStarted);
                }
                if (!bContinueSetCursor && mousedObjectItem == null)
                {
                    SetChartCursor(MouseCursors.Default);
                }
            }
            else if (this is ViewRoundBase)
            {
                (this as ViewRoundBase).mtxnt(mousedObjectItem);
            }
            else if (this is View3D.View3D)
            {
                View3D.View3D _view3D = this as View3D.View3D;
                if (_view3D.m_bRotationInProgress)
                {
                    SetChartCursor(MouseCursors.Rotate);
                }
                else if (_view3D.m_userInteractiveDeviceAction != UserInteractiveDeviceButtonAction3D.None)
                {
                    if (_view3D.m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.Pan ||
                        _view3D.m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXY ||
                        _view3D.m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ ||
                        _view3D.m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ
                    )
                    {
                        SetChartCursor(MouseCursors.Pan);
                    }
                    else if (_view3D.m_eZoomBoxStyle != ZoomBoxStyle.None)
                    {
                        SetChartCursor(MouseCursors.Cross);
                    }
                }
                else
                {
                    SetChartCursor(MouseCursors.Default);
                }
            }
            else if (this is ViewPie3D.ViewPie3D)
            {
                ViewPie3D.ViewPie3D _viewPie3D = this as ViewPie3D.ViewPie3D;
                if (_viewPie3D.m_bRotationInProgress)
                {
                    SetChartCursor(MouseCursors.Rotate);
                }
                else if (_viewPie3D.m_userInteractiveDeviceAction != UserInteractiveDeviceButtonAction3D.None)
                {
                    SetChartCursor(MouseCursors.Pan);
                }
                else
                {
                    SetChartCursor(MouseCursors.Default);
                }
            }
            else
            {
                SetChartCursor(MouseCursors.Default);
            }
        }

        internal virtual void SetChartCursor(Cursor cursor)
        {
            // The cursor is set only when it differs and the chart options allow internal cursor
            // changes. This avoids needless assignments and respects a cursor set by the user.
            if (this.m_chart.IsValidRef() && m_chart.Cursor != cursor && m_chart.m_chartOptions.m_bAllowInternalMouseCursorChange)
            {
                m_chart.Cursor = cursor;
            }
        }

        internal virtual bool IsViewActive()
        {
            return false;
        }

        private static void FreeDrawDataOfMousedItem(UserInteractiveObject mib)
        {
            if (mib is SeriesBaseXY)
            {
                (mib as SeriesBaseXY).FreeDrawData(false);
            }
            else if (mib is SeriesBaseRound)
            {
                (mib as RoundItemBase).FreeDrawData(false);
            }
            else if (mib is ElvaRo.WPF.ChartingMVVM.Axes.AxisBase)
            {
                (mib as ElvaRo.WPF.ChartingMVVM.Axes.AxisBase).FreeDrawData();
            }
        }

        /// <summary>
        /// This command is used to forward the device move event onto proper library for processing.
        /// </summary>
        /// <param name="eventArguments">Information about the user interactive object.</param>
        /// <param name="eventType">The type of device event.</param>
        /// <param name="chart">The instance of the chart object.</param>
        /// <returns>True if redraw is requested for the graph.</returns>
        protected virtual bool UserInteractiveDeviceMoved(
            UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            return false;
        }

        /// <summary>
        /// Checks if the mouse is in the same position again and 2 times in a row. 
        /// If this is true, then cursor change because of the effect timer must happen (cursor change handling is
        /// done on mouse moved events).
        /// </summary>
        /// <param name="iMouseX"></param>
        /// <param name="iMouseY"></param>
        /// <returns></returns>
        protected bool MoveOnSameCoordinate(int iMouseX, int iMouseY)
        {
            bool bRetVal = false;

            // Each move at the same spot increments a counter, and two repeats restore the cursor
            // saved by the effect timer. Any move elsewhere resets the count.
            if (iMouseX == m_pnLastMouseMove.X && iMouseY == m_pnLastMouseMove.Y)
            {
                this.m_iCountOfOnMouseMoveCoordOnSameLocation++;

                if (this.m_iCountOfOnMouseMoveCoordOnSameLocation >= 2)
                {
                    if (this.m_chart.m_cursorStoredByEffectTimer != null)
                    {
                        SetChartCursor(this.m_chart.m_cursorStoredByEffectTimer);
                    }

                    bRetVal = true;
                }
            }
            else
            {
                this.m_iCountOfOnMouseMoveCoordOnSameLocation = 0;
            }

            // store
            m_pnLastMouseMove.X = iMouseX;
            m_pnLastMouseMove.Y = iMouseY;

            return bRetVal;
        }

        protected bool HandleDeviceMoveOnLegendBoxScrollBars(LegendBoxBase legendBox,
            UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea)
        {
            if (legendBox.m_horizontalScrollBar != null &&
                HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, legendBox.m_horizontalScrollBar))
            {
                if (legendBox.m_horizontalScrollBar.m_interactionState ==
                    UserInteractiveObject.InteractionState.Drag)
                {
                    m_chart.m_scrollBarUnderDragging = legendBox.m_horizontalScrollBar;
                }
                return true;
            }

            if (legendBox.m_verticalScrollBar != null &&
                HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, legendBox.m_verticalScrollBar))
            {
                if (legendBox.m_verticalScrollBar.m_interactionState ==
                    UserInteractiveObject.InteractionState.Drag)
                {
                    m_chart.m_scrollBarUnderDragging = legendBox.m_verticalScrollBar;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Handles device move action related with HorizontalScrollBars.
        /// </summary>
        protected virtual bool HandleHorizontalScrollBarsDeviceMove(UserInteractiveDeviceEventArgs eventArguments,
            bool bIsOutsideGraphArea, UserInteractiveObject mibHandled)
        {
            if (this.m_owner != null && m_chart.m_listHorizontalScrollBars != null)
            {
                int nCount = this.m_chart.m_listHorizontalScrollBars.Count;
                IList<HorizontalScrollBar> list = this.m_chart.m_listHorizontalScrollBars;

                // Scroll bars are tested from last to first, so the topmost, most recently added
                // bar wins. The item already handled is skipped so it is not processed twice.
                for (int i = nCount - 1; 0 <= i; i--)
                {
                    HorizontalScrollBar scrollbar = list[i];

                    if (mibHandled != scrollbar && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, scrollbar))
                    {
                        // A bar whose thumb is being dragged is recorded on the chart, so that
                        // later moves reach it even outside its bounds.
                        if (scrollbar.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                        {
                            m_chart.m_scrollBarUnderDragging = scrollbar;
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Handles device move action related with VerticalScrollBars.
        /// </summary>
        protected virtual bool HandleVerticalScrollBarsDeviceMove(UserInteractiveDeviceEventArgs eventArguments,
            bool bIsOutsideGraphArea, UserInteractiveObject mibHandled)
        {
            if (this.m_owner != null && m_chart.m_listVerticalScrollBars != null)
            {
                int nCount = this.m_chart.m_listVerticalScrollBars.Count;
                IList<VerticalScrollBar> list = this.m_chart.m_listVerticalScrollBars;

                for (int i = nCount - 1; i >= 0; i--)
                {
                    VerticalScrollBar scrollbar = list[i];

                    if (mibHandled != scrollbar && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, scrollbar))
                    {
                        if (scrollbar.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                        {
                            m_chart.m_scrollBarUnderDragging = scrollbar;
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Handles device button down status.
        /// </summary>
        protected virtual bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType,
            LightningChart chart)
        {
            this.m_pnMouseDownCoord = new PointInt((int)this.m_chart.m_d2UserInteractiveDeviceEventCoord.X, (int)this.m_chart.m_d2UserInteractiveDeviceEventCoord.Y); // Direct: truncates

            m_mousedObject.Item = null;

            return false;
        }

        /// <summary>
        /// Handles device button up status.
        /// </summary>
        protected virtual bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType,
            LightningChart chart)
        {
            return false;
        }

        protected void HandleHorizontalScrollBarsDeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType,
            bool bIsOutsideGraphArea,
            ref bool mousedObjectFirst, ref bool exit)
        {
            if (this.m_owner != null && m_chart.m_listHorizontalScrollBars != null)
            {
                int nCount = this.m_chart.m_listHorizontalScrollBars.Count;
                IList<HorizontalScrollBar> list = this.m_chart.m_listHorizontalScrollBars;

                // Every scroll bar receives the release, not only the first hit, so all of them
                // leave their pressed states. The drag record is then cleared.
                for (int i = nCount - 1; 0 <= i; i--)
                {
                    HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref mousedObjectFirst, ref exit, list[i]);
                }

                m_chart.m_scrollBarUnderDragging = null;
            }
        }

        protected void HandleDeviceButtonUpOnLegendBoxScrollBars(LegendBoxBase legendBox,
           UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType,
           bool bIsOutsideGraphArea, ref bool mousedObjectFirst, ref bool exit)
        {
            if (legendBox.m_horizontalScrollBar != null)
            {
                HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref mousedObjectFirst, ref exit, legendBox.m_horizontalScrollBar);

                m_chart.m_scrollBarUnderDragging = null;
            }

            if (legendBox.m_verticalScrollBar != null)
            {
                HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref mousedObjectFirst, ref exit, legendBox.m_verticalScrollBar);

                m_chart.m_scrollBarUnderDragging = null;
            }
        }
        protected void HandleVerticalScrollBarsDeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments,
           UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea,
           ref bool mousedObjectFirst, ref bool exit)
        {
            if (this.m_owner != null && m_chart.m_listVerticalScrollBars != null)
            {
                int nCount = this.m_chart.m_listVerticalScrollBars.Count;
                IList<VerticalScrollBar> list = this.m_chart.m_listVerticalScrollBars;

                for (int i = nCount - 1; i >= 0; i--)
                {
                    HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref mousedObjectFirst, ref exit, list[i]);
                }

                m_chart.m_scrollBarUnderDragging = null;
            }
        }

        /// <summary>
        /// Handles device button clicked status.
        /// </summary>
        protected virtual bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType,
            LightningChart chart)
        {
            this.m_pnMouseClickedCoord = new PointInt((int)chart.m_d2UserInteractiveDeviceEventCoord.X, (int)chart.m_d2UserInteractiveDeviceEventCoord.Y);

            return false;
        }

        /// <summary>
        /// Handles device button clicked status related with HorizontalScrollBars.
        /// </summary>
        protected bool HandleHorizontalScrollBarsDeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            if (this.m_owner != null && m_chart.m_listHorizontalScrollBars != null)
            {
                int nCount = this.m_chart.m_listHorizontalScrollBars.Count;
                IList<HorizontalScrollBar> list = this.m_chart.m_listHorizontalScrollBars;

                for (int i = nCount - 1; 0 <= i; i--)
                {
                    if (list[i].m_bUserInteraction)
                    {
                        list[i].InteractiveDeviceStateChanged(
                            eventArguments, eventType, PositionOverStatus.Unknown,
                            true, bIsOutsideGraphArea, false);

                        // A scroll bar that leaves the idle state has taken the click and stops
                        // the search.
                        if (list[i].m_interactionState !=
                            UserInteractiveObject.InteractionState.Idle)
                        {
                            this.m_mousedObject.Item = list[i];

                            return true;
                        }
                    }
                }

                // When no bar took the click, any recorded thumb drag is cleared.
                m_chart.m_scrollBarUnderDragging = null;
            }

            return false;
        }

        protected bool HandleDeviceButtonClickedOnLegendBoxScrollBars(LegendBoxBase legendBox,
                       UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType,
                       bool bIsOutsideGraphArea)
        {
            bool bRetVal = false;

            if (legendBox.m_horizontalScrollBar != null && legendBox.m_horizontalScrollBar.m_bUserInteraction)
            {
                legendBox.m_horizontalScrollBar.InteractiveDeviceStateChanged(
                        eventArguments, eventType, PositionOverStatus.Unknown,
                        true, bIsOutsideGraphArea, false);

                if (legendBox.m_horizontalScrollBar.m_interactionState !=
                    UserInteractiveObject.InteractionState.Idle)
                {
                    this.m_mousedObject.Item = legendBox.m_horizontalScrollBar;

                    bRetVal = true;
                }
                else
                {
                    m_chart.m_scrollBarUnderDragging = null;
                }
            }

            if (bRetVal)
            {
                return true;
            }

            // The vertical bar is tried only when the horizontal bar did not take the click.
            if (legendBox.m_verticalScrollBar != null)
            {
                if (legendBox.m_verticalScrollBar.m_bUserInteraction)
                {
                    legendBox.m_verticalScrollBar.InteractiveDeviceStateChanged(
                            eventArguments, eventType, PositionOverStatus.Unknown,
                            true, bIsOutsideGraphArea, false);

                    if (legendBox.m_verticalScrollBar.m_interactionState !=
                        UserInteractiveObject.InteractionState.Idle)
                    {
                        this.m_mousedObject.Item = legendBox.m_verticalScrollBar;

                        bRetVal = true;
                    }
                }
                else
                {
                    m_chart.m_scrollBarUnderDragging = null;
                }
            }

            if (bRetVal)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Handles device button clicked status related with VerticalScrollBars.
        /// </summary>
        protected bool HandleVerticalScrollBarsDeviceButtonClicked(
            UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            if (this.m_owner != null && m_chart.m_listVerticalScrollBars != null)
            {
                int nCount = this.m_chart.m_listVerticalScrollBars.Count;
                IList<VerticalScrollBar> list = this.m_chart.m_listVerticalScrollBars;

                for (int i = nCount - 1; 0 <= i; i--)
                {
                    if (list[i].m_bUserInteraction)
                    {
                        list[i].InteractiveDeviceStateChanged(
                            eventArguments, eventType, PositionOverStatus.Unknown,
                            true, bIsOutsideGraphArea, false);

                        if (list[i].m_interactionState !=
                            UserInteractiveObject.InteractionState.Idle)
                        {
                            this.m_mousedObject.Item = list[i];

                            return true;
                        }
                    }
                }

                m_chart.m_scrollBarUnderDragging = null;
            }

            return false;
        }

        /// <summary>
        /// Handles device button doubleclicked status.
        /// </summary>
        protected virtual bool DeviceButtonDoubleClicked(
            UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType,
            LightningChart chart)
        {
            // A double click is handled as a click unless a derived view overrides this.
            return this.DeviceButtonClicked(eventArguments, eventType, chart);
        }

        /// <summary>
        /// Handles device wheel scrolled status.
        /// </summary>
        public virtual bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            return false;
        }

        /// <summary>
        /// Internal subroutine to make easier handling in derived classes.
        /// </summary>
        protected virtual bool HandleDeviceMoveAction(UserInteractiveDeviceEventArgs eventArguments,
            bool bIsOutsideGraphArea,
            UserInteractiveObject item)
        {
            if (!item.m_bUserInteraction)
            {
                return false;
            }

            bool bRetVal = false;

            // Solves bug: axis can't be changed when mouse is on some annotation
            if (item is AnnotationXY && !(item as AnnotationXY).m_bLimitInsideGraphMargins)
            {
                bIsOutsideGraphArea = false;
            }

            item.InteractiveDeviceStateChanged(
                eventArguments, UserInteractiveDeviceEventType.Moved,
                PositionOverStatus.Unknown, true, bIsOutsideGraphArea, false);

            // Any active or hover state makes the item count as handled. Only the first such item
            // becomes the hovered one, so earlier-tested items have priority.
            if (item.m_interactionState == UserInteractiveObject.InteractionState.IdleOver ||
                item.m_interactionState == UserInteractiveObject.InteractionState.Drag ||
                item.m_interactionState == UserInteractiveObject.InteractionState.Resize ||
                item.m_interactionState == UserInteractiveObject.InteractionState.Rotate ||
                item.m_interactionState == UserInteractiveObject.InteractionState.Selecting ||
                item.m_interactionState == UserInteractiveObject.InteractionState.ContextMenuSelecting ||
                item.m_interactionState ==
                                           UserInteractiveObject.InteractionState.
                                               OtherUserInteractiveDeviceButtonSelecting ||
                item.m_interactionState == UserInteractiveObject.InteractionState.Selected)
            {
                bRetVal = true;

                if (this.m_mousedObject.Item == null)
                {
                    this.m_mousedObject.Item = item;
                }
            }
            else if (item.m_interactionState == UserInteractiveObject.InteractionState.IdleOver ||
                     item.m_interactionState == UserInteractiveObject.InteractionState.Release)
            {
                if (this.m_mousedObject.Item == null)
                {
                    this.m_mousedObject.Item = item;
                }

                bRetVal = true;
            }
            else if (item.m_interactionState == UserInteractiveObject.InteractionState.Idle)
            {
                // An item that went idle loses the hover, except a selected annotation, which
                // keeps it.
                if (this.m_mousedObject.Item == item)
                {
                    if (item is AnnotationBase) // fix annotations vanishes on second mouse down attempt
                    {
                        if (!(item as AnnotationBase).m_bKeepCurrentState)
                        {
                            m_mousedObject.Item = null;
                        }
                    }
                    else
                    {
                        m_mousedObject.Item = null;
                    }
                }
            }

            return bRetVal;
        }

        protected virtual bool HandleDeviceButtonDownAction(UserInteractiveDeviceEventArgs eventArguments,
            bool bIsOutsideGraphArea,
            UserInteractiveObject item)
        {
            if (!item.m_bUserInteraction)
            {
                return false;
            }

            if (item is AnnotationXY && !(item as AnnotationXY).m_bLimitInsideGraphMargins)
            {
                bIsOutsideGraphArea = false;
            }

            item.InteractiveDeviceStateChanged(eventArguments,
                UserInteractiveDeviceEventType.ButtonDown, PositionOverStatus.Unknown,
                true, bIsOutsideGraphArea, false);

            if (item.m_interactionState != UserInteractiveObject.InteractionState.Idle)
            {
                // fix Series resize mouse cursor changes back to default if it was under other object at some time
                if ((this.m_mousedObject.Item == null || (item is Band && (item as Band).m_bMouseOverResizeEdge)))
                {
                    this.m_mousedObject.Item = item;

                    // The previously active item is set idle before the new one takes over, so
                    // only one item is active at a time.
                    if (this.m_activeMousedObject != item)
                    {
                        SetInteractiveObjectToIdle(this.m_activeMousedObject);
                    }

                    this.m_activeMousedObject = item;

                    return true;
                }
            }

            return false;
        }

        protected bool HandleDeviceButtonDownOnLegendBoxScrollBars(LegendBoxBase legendBox,
            UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType,
            bool bIsOutsideGraphArea)
        {
            if (legendBox.m_horizontalScrollBar != null)
            {
                if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, legendBox.m_horizontalScrollBar))
                {
                    if (legendBox.m_horizontalScrollBar.m_interactionState ==
                        UserInteractiveObject.InteractionState.Drag)
                    {
                        m_chart.m_scrollBarUnderDragging = legendBox.m_horizontalScrollBar;
                    }
                    return true;
                }
            }

            if (legendBox.m_verticalScrollBar != null)
            {
                if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, legendBox.m_verticalScrollBar))
                {
                    if (legendBox.m_verticalScrollBar.m_interactionState ==
                        UserInteractiveObject.InteractionState.Drag)
                    {
                        m_chart.m_scrollBarUnderDragging = legendBox.m_verticalScrollBar;
                    }
                    return true;
                }
            }

            return false;
        }

        protected bool HandleHorizontalScrollBarsDeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            if (this.m_owner != null && m_chart.m_listHorizontalScrollBars != null)
            {
                int nCount = this.m_chart.m_listHorizontalScrollBars.Count;
                IList<HorizontalScrollBar> list = this.m_chart.m_listHorizontalScrollBars;

                for (int i = nCount - 1; 0 <= i; i--)
                {
                    HorizontalScrollBar scrollbar = list[i];

                    if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, scrollbar))
                    {
                        if (scrollbar.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                        {
                            m_chart.m_scrollBarUnderDragging = scrollbar;
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        protected bool HandleVerticalScrollBarsDeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            if (this.m_owner != null && m_chart.m_listVerticalScrollBars != null)
            {
                int nCount = this.m_chart.m_listVerticalScrollBars.Count;
                IList<VerticalScrollBar> list = this.m_chart.m_listVerticalScrollBars;

                for (int i = nCount - 1; i >= 0; i--)
                {
                    VerticalScrollBar scrollbar = list[i];

                    if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, scrollbar))
                    {
                        if (scrollbar.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                        {
                            m_chart.m_scrollBarUnderDragging = scrollbar;
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        protected virtual void HandleDeviceButtonUpAction(
            UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType,
            bool bIsOutsideGraphArea,
            ref bool interactedObjectFirst,
            ref bool bExit,
            UserInteractiveObject item)
        {
            if (!item.m_bUserInteraction)
            {
                return;
            }

            // bExit is set when the hovered item receives the release.
            bExit |= this.m_mousedObject.Item == item;

            if (item.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false))
            {
                // Only the first item that accepts the release keeps its state. Later ones are set
                // idle.
                if (!interactedObjectFirst)
                {
                    SetInteractiveObjectToIdle(item);
                }

                interactedObjectFirst = false;
                bExit = true;

                if (this.m_mousedObject.Item == null)
                {
                    this.m_mousedObject.Item = item;
                }
            }
        }

        protected static void SetInteractiveObjectToIdle(UserInteractiveObject mib)
        {
            if (mib == null)
                return;

            // The previous state is saved only on a real change, so a repeated call keeps the
            // state the item had before it went idle.
            if (mib.m_interactionState != UserInteractiveObject.InteractionState.Idle)
            {
                mib.m_enumPrevState = mib.m_interactionState;
                mib.m_interactionState = UserInteractiveObject.InteractionState.Idle;
            }

            // Setting the refresh flag makes the idle item redraw, for example to remove a
            // highlight.
            mib.m_bRefreshDraw = true;

            // Handle some events
            if (mib is AxisXYBase)
            {
                (mib as AxisXYBase).m_enumMouseActionState = AxisXYBase.AxisAction.Idle;
                (mib as AxisXYBase).m_eOverlapState = AxisXYBase.OverlapState.NotOver;
            }
            else if (mib is Axis3DBase)
            {
                (mib as Axis3DBase).m_dragMode = Axis3DBase.DragMode.None;
                (mib as Axis3DBase).m_hitPart = Axis3DBase.HitPart.None;
                (mib as Axis3DBase).m_bNeedsRedraw = true;
            }
            else if (mib is AnnotationBase)
            {
                (mib as AnnotationBase).m_bRefreshDraw = true;
            }
            else if (mib is Band)
            {
                (mib as Band).m_bMouseOverResizeEdge = false;
            }
            else
                if (mib is SeriesBaseXY)
            {
                (mib as SeriesBaseXY).FreeDrawData(false);
            }
        }

        internal virtual void ResetInteractedObjectState()
        {
            if (m_mousedObject != null && m_mousedObject.Item is UserInteractiveObject)
            {
                UserInteractiveObject mibItem = (UserInteractiveObject)m_mousedObject.Item;

                ViewBase.SetInteractiveObjectToIdle(mibItem);

                mibItem.RaiseUserInteractiveDeviceEvent();

                m_mousedObject.Item = null;
            }

            // The minimum int is used as the last move position, so the next move never counts as
            // a repeat at the same spot.
            m_pnLastMouseMove = new PointInt(int.MinValue, int.MinValue);

            ViewBase.SetInteractiveObjectToIdle(m_prevMousedObject as UserInteractiveObject);

            ViewBase.SetInteractiveObjectToIdle(m_lastActiveMousedObject);

            ViewBase.SetInteractiveObjectToIdle(m_activeMousedObject);

            m_prevMousedObject = null;

            m_lastActiveMousedObject = null;

            m_activeMousedObject = null;
        }

        /// <summary>
        /// The annotation list is copied, reordered by the action name and written back in its new
        /// order. A later index draws on top. An annotation that is not in the list, or an unknown
        /// view type, leaves everything unchanged.
        /// </summary>
        internal void ChangeAnnotationOrder(AnnotationBase annotation, string action, ViewBase view)
        {
            List<AnnotationBase> list = null;
            int indexOfAnnotation = -1;

            if (view is ViewXY.ViewXY)
            {
                var chartXY = view as ViewXY.ViewXY;

                int count = (chartXY.m_listAnnotations != null) ? chartXY.m_listAnnotations.Count : 0;
                list = new List<AnnotationBase>(count);

                for (int i = 0; i < count; i++)
                {
                    list.Add(chartXY.m_listAnnotations[i]);
                }
            }
            else if (view is ViewPolarBase)
            {
                ViewPolarBase chartPolar = view as ViewPolarBase;

                int count = chartPolar.m_listAnnotations.Count;
                list = new List<AnnotationBase>(count);

                for (int i = 0; i < count; i++)
                {
                    list.Add(chartPolar.m_listAnnotations[i]);
                }
            }
            else if (view is View3D.View3D)
            {
                View3D.View3D view3d = view as View3D.View3D;

                int count = view3d.m_listAnnotations.Count;
                list = new List<AnnotationBase>(count);

                for (int i = 0; i < count; i++)
                {
                    list.Add(view3d.m_listAnnotations[i]);
                }
            }
            else if (view is ViewPie3D.ViewPie3D)
            {
                ViewPie3D.ViewPie3D view3d = view as ViewPie3D.ViewPie3D;

                int count = (view3d.m_listAnnotations != null) ? view3d.m_listAnnotations.Count : 0;
                list = new List<AnnotationBase>(count);

                for (int i = 0; i < count; i++)
                {
                    list.Add(view3d.m_listAnnotations[i]);
                }
            }

            if (list == null)
                return;

            indexOfAnnotation = list.IndexOf(annotation);

            if (indexOfAnnotation < 0)
            {
                return;
            }

            // Bringing to front moves the annotation to the end. In a list of A, B, C, moving A
            // gives B, C, A.
            if (action == OrderChangeAction.BringToFront.ToString())
            {
                list.RemoveAt(indexOfAnnotation);

                list.Add(annotation);
            }
            else if (action == OrderChangeAction.MoveBack.ToString())
            {
                // The first item cannot move further back, and the last one cannot move further
                // forward.
                if (indexOfAnnotation > 0)
                {
                    list.RemoveAt(indexOfAnnotation);

                    list.Insert(indexOfAnnotation - 1, annotation);
                }
            }
            else if (action == OrderChangeAction.MoveFront.ToString())
            {
                if (indexOfAnnotation < list.Count - 1)
                {
                    list.RemoveAt(indexOfAnnotation);

                    list.Insert(indexOfAnnotation + 1, annotation);
                }
            }
            else if (action == OrderChangeAction.SendToBack.ToString())
            {
                if (indexOfAnnotation > 0)
                {
                    list.RemoveAt(indexOfAnnotation);

                    list.Insert(0, annotation);
                }
            }

            if (view is ViewXY.ViewXY)
            {
                var chartXY = view as ViewXY.ViewXY;

                if (chartXY.m_listAnnotations != null)
                {
                    chartXY.m_listAnnotations.Clear();
                }

                for (int i = list.Count, j = 0; j < i; j++)
                {
                    chartXY.m_listAnnotations.Add(list[j] as AnnotationXY);
                }
            }
            else if (view is ViewPolarBase)
            {
                ViewPolarBase chartPolar = view as ViewPolarBase;

                chartPolar.m_listAnnotations.Clear();

                for (int i = list.Count, j = 0; j < i; j++)
                {
                    chartPolar.m_listAnnotations.Add(list[j] as AnnotationPolar);
                }
            }
            else if (view is View3D.View3D)
            {
                View3D.View3D view3d = view as View3D.View3D;

                view3d.m_listAnnotations.Clear();

                for (int i = list.Count, j = 0; j < i; j++)
                {
                    view3d.m_listAnnotations.Add(list[j] as Annotation3D);
                }
            }
            else if (view is ViewPie3D.ViewPie3D)
            {
                ViewPie3D.ViewPie3D view3d = view as ViewPie3D.ViewPie3D;

                if (view3d.m_listAnnotations != null)
                {
                    view3d.m_listAnnotations.Clear();
                }
                for (int i = list.Count, j = 0; j < i; j++)
                {
                    view3d.m_listAnnotations.Add(list[j] as Annotation3DPie);
                }
            }
        }

        protected virtual void ItemListChanged(object sender, ListChangedEventArgs e)
        {
            if (this is ViewXY.ViewXY)
            {
                var viewXY = this as ViewXY.ViewXY;

                // Changes to the X axes list renumber the triggering series index of every axis.
                if (sender == viewXY.m_listXAxes && viewXY.m_listXAxes != null)
                {
                    foreach (AxisX axis in viewXY.m_listXAxes)
                    {
                        if (axis.m_triggering != null)
                        {
                            axis.m_triggering.UpdateTriggerIndex();
                        }
                    }
                }
            }

            ChildPropertyChanged(this, sender, InvalidateFlags.None, "");
        }

        #region INTERNAL METHODS

        /// <summary>
        /// Measures a legend box category caption in the layout's category font into the caption's
        /// rectangle and counts it as an item (in the form that LegendBoxLayoutCalculator calls).
        /// </summary>
        internal static void MeasureCategoryCaption(LightningChart.TextMeasureHandler measureText, string text, LegendBoxXYLayoutResult layout, ref RectangleRD captionRect, ref int iTextCount)
        {
            // The counter is incremented for every call.
            iTextCount++;
            captionRect = measureText(text, layout.m_fontCategory);
        }

        // The next two: the 3D and pie views' legend layout (anazk) calls them.
        internal static RectangleRD UpdateRenderingSpecsForSeriesLBWidthFromSeriesTitle(LightningChart.TextMeasureHandler measureString, LegendBoxBase legendBox, LegendBoxRenderingSpecsBase specs, string text)
        {
            RectangleRD drawnRect = measureString(text, specs.amzlx);

            // The legend entry width is 4 plus the checkbox with its borders plus 4, plus the icon
            // plus 4, plus the text plus 4. With a 12 checkbox, border 1, icon 16 and text 50,
            // that gives 4 + 18 + 20 + 54 = 96.
            int iSSLBWidth = 4;

            if (legendBox.m_bShowCheckboxes)
            {
                iSSLBWidth += legendBox.m_iLegendBoxCheckBoxSize + 2 * legendBox.m_iLegendBoxCheckBoxBorderWidth + 4;
            }

            if (legendBox.m_bShowIcons)
            {
                iSSLBWidth += legendBox.m_iIconSizeWidth + 4;
            }

            iSSLBWidth += (int)drawnRect.Width + 4;

            // The width only grows, so the widest title among all entries sets it.
            if (specs.fSeriesLBWidth < iSSLBWidth)
            {
                specs.fSeriesLBWidth = iSSLBWidth * 1.0f;
            }
            return drawnRect;
        }

        internal static void UpdateCategoryWidthMax(LightningChart.TextMeasureHandler measureString, string text, LegendBoxRenderingSpecsBase specs, ref bool showCategory, ref int iTextCount)
        {
            // The counter is incremented for every call, whether or not the width changes.
            iTextCount++;

            var drawnRect = measureString(text, specs.amzlw);
            if (drawnRect.Width > specs.iCategoryWidthMax)
            {
                specs.iCategoryWidthMax = (int)drawnRect.Width;
            }
            showCategory = true;
        }

        internal void AdjustMarginsByLegendBoxPosition(int lbWidth, int lbHeight, LegendBoxBase legendBox)
        {
            // Each call starts from the margins last set through the Margins property, so a legend
            // box adjustment never builds on an earlier one. Only the sides that the legend
            // position touches are replaced below.
            m_iMarginLeft = (int)m_marginsUI.Left;
            m_iMarginTop = (int)m_marginsUI.Top;
            m_iMarginRight = (int)m_marginsUI.Right;
            m_iMarginBottom = (int)m_marginsUI.Bottom;

            if (legendBox.m_bVisible)
            {
                // When a side is taken by the legend box, its margin is replaced by the legend
                // size, not added to it. A TopLeft legend of 120 by 40 sets the left margin to 120
                // and the top margin to 40, whatever they were before.
                switch (legendBox.m_position)
                {
                    case LegendBoxPosition.TopLeft:
                        m_iMarginLeft = lbWidth;
                        m_iMarginTop = lbHeight;
                        break;
                    case LegendBoxPosition.TopCenter:
                        m_iMarginTop = lbHeight;
                        break;
                    case LegendBoxPosition.TopRight:
                        m_iMarginRight = lbWidth;
                        m_iMarginTop = lbHeight;
                        break;
                    case LegendBoxPosition.BottomLeft:
                        m_iMarginLeft = lbWidth;
                        m_iMarginBottom = lbHeight;
                        break;
                    case LegendBoxPosition.BottomCenter:
                        m_iMarginBottom = lbHeight;
                        break;
                    case LegendBoxPosition.BottomRight:
                        m_iMarginRight = lbWidth;
                        m_iMarginBottom = lbHeight;
                        break;
                    case LegendBoxPosition.LeftCenter:
                        m_iMarginLeft = lbWidth;
                        break;
                    case LegendBoxPosition.RightCenter:
                        m_iMarginRight = lbWidth;
                        break;
                    case LegendBoxPosition.GraphTopLeft:
                    case LegendBoxPosition.GraphTopCenter:
                    case LegendBoxPosition.GraphTopRight:
                        m_iMarginTop = lbHeight;
                        break;
                    case LegendBoxPosition.GraphBottomLeft:
                    case LegendBoxPosition.GraphBottomCenter:
                    case LegendBoxPosition.GraphBottomRight:
                        m_iMarginBottom = lbHeight;
                        break;
                    case LegendBoxPosition.GraphLeftMarginCenter:
                        m_iMarginLeft = lbWidth;
                        break;
                    case LegendBoxPosition.GraphRightMarginCenter:
                        m_iMarginRight = lbWidth;
                        break;
                }
            }

            // The margins are rebuilt from the adjusted ints before the change handler runs.
            // HandleMarginsChanged reads m_margins, or overwrites it from m_marginsUI when
            // auto-sizing is off.
            m_margins = new Thickness(m_iMarginLeft, m_iMarginTop, m_iMarginRight, m_iMarginBottom);

            HandleMarginsChanged();
        }

        /// <summary>
        /// Fires MarginsChanged event if margins have changed.
        /// </summary>
        internal void FireMarginChangeEvent()
        {
            // The event fires only when at least one side differs from the snapshot taken at the
            // last firing. Repeated calls with the same margins therefore do nothing.
            if (this.m_iOldMarginLeft != this.m_iMarginLeft ||
                this.m_iOldMarginTop != this.m_iMarginTop ||
                this.m_iOldMarginRight != this.m_iMarginRight ||
                this.m_iOldMarginBottom != this.m_iMarginBottom)
            {
                if (this.MarginsChanged != null)
                {
                    MarginsChangedEventArgs eventArgs = new MarginsChangedEventArgs();

                    eventArgs.NewMarginLeft = this.m_iMarginLeft;
                    eventArgs.OldMarginLeft = this.m_iOldMarginLeft;
                    eventArgs.NewMarginTop = this.m_iMarginTop;
                    eventArgs.OldMarginTop = this.m_iOldMarginTop;
                    eventArgs.NewMarginBottom = this.m_iMarginBottom;
                    eventArgs.OldMarginBottom = this.m_iOldMarginBottom;
                    eventArgs.NewMarginRight = this.m_iMarginRight;
                    eventArgs.OldMarginRight = this.m_iOldMarginRight;
                    this.MarginsChanged(this, eventArgs);
                }

                // The snapshot is updated even when no handler is attached. A handler subscribed
                // later therefore never sees a change that happened earlier.
                this.m_iOldMarginLeft = this.m_iMarginLeft;
                this.m_iOldMarginTop = this.m_iMarginTop;
                this.m_iOldMarginRight = this.m_iMarginRight;
                this.m_iOldMarginBottom = this.m_iMarginBottom;

                // Scroll bar draw data is freed only when margins really changed, because the
                // positions of the scroll bars depend on the margins.
                this.ResetScrollbarsDrawData();
            }
        }

        internal void ResetScrollbarsDrawData()
        {
            foreach (HorizontalScrollBar s in m_chart.HorizontalScrollBars)
            {
                s.ReleaseRenderResources();
            }
            foreach (VerticalScrollBar s in m_chart.VerticalScrollBars)
            {
                s.ReleaseRenderResources();
            }
        }

        internal void MarginChangeByClipping()
        {
            CalcMarginEffects();
        }

        protected virtual void HandleMarginsChanged()
        {
            this.FreeAllSeriesDrawData(false);
            this.FreeAxesDrawData();

            // When margins are not auto-sized, m_margins is reset to the values set by the user.
            // This discards any legend-driven adjustment made just before.
            if (!m_bAutoSizeMargins)
            {
                m_margins = new Thickness((float)m_marginsUI.Left,
                                   (float)m_marginsUI.Top,
                                   (float)m_marginsUI.Right,
                                   (float)m_marginsUI.Bottom);
            }

            CalcMarginEffects();
        }

        internal abstract void FreeAxesDrawData();

        internal abstract void FreeAllSeriesDrawData(bool engineChanged = false);

        internal static void ChangeMargins(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var vb = (ViewBase)d;
            var newMargins = (Thickness)e.NewValue;
            // This compares against the already scaled pixel margins. At a DPI coefficient of 1 it
            // returns early when nothing changed; at other coefficients the DIP value rarely
            // equals the pixel value, so the handler goes on.
            if (vb.m_margins == newMargins)
            {
                return;
            }

            float fCoeffX = vb.m_chart != null ? vb.m_chart.amxbu : 1f;
            float fCoeffY = vb.m_chart != null ? vb.m_chart.m_fDPIYCoeff : 1f;
            // The incoming margins are in DIPs and are scaled by the chart's DPI coefficients, so
            // with a coefficient of 1.5 a left margin of 80 becomes 120 pixels. Without a chart
            // the coefficient is 1 and the values pass through unchanged.
            vb.m_margins = new Thickness(newMargins.Left * fCoeffX,
                                         newMargins.Top * fCoeffY,
                                         newMargins.Right * fCoeffX,
                                         newMargins.Bottom * fCoeffY);

            vb.m_iMarginLeft = (int)vb.m_margins.Left;
            vb.m_iMarginRight = (int)vb.m_margins.Right;
            vb.m_iMarginTop = (int)vb.m_margins.Top;
            vb.m_iMarginBottom = (int)vb.m_margins.Bottom;
            vb.m_marginsUI = new RectangleRD(vb.m_iMarginLeft, vb.m_iMarginTop,
                                             (float)(vb.m_iMarginRight - vb.m_iMarginLeft),
                                             (float)(vb.m_iMarginBottom - vb.m_iMarginTop));
            // m_margins is rebuilt from the truncated integers, so it holds whole pixels only. A
            // scaled value of 120.75 is stored as 120, which keeps the Thickness equal to the int
            // fields.
            vb.m_margins = new Thickness(vb.m_iMarginLeft, vb.m_iMarginTop,
                                             vb.m_iMarginRight , vb.m_iMarginBottom);

            if (vb.m_chart.IsValidRef())
            {
                vb.m_chart.InvalidateTitleLayout();
                // The minimum control size is the sum of the opposing margins converted back to
                // DIPs. The control can therefore never shrink below the space the margins take.
                vb.m_chart.MinWidth = DpiHelper.PxToDip(vb.m_iMarginLeft + vb.m_iMarginRight, true);
                vb.m_chart.MinHeight = DpiHelper.PxToDip(vb.m_iMarginTop + vb.m_iMarginBottom, false);
            }

            vb.HandleMarginsChanged();
            vb.InvalidateChart(512u, null);
        }


        internal static object CoerceMargins(DependencyObject d, object value)
        {
            // Coercion runs before ChangeMargins and clamps each negative side to 0. Later code
            // can then assume that no margin is below zero.
            Thickness t = (Thickness)value;
            if (t.Left < 0) t.Left = 0;
            if (t.Right < 0) t.Right = 0;
            if (t.Top < 0) t.Top = 0;
            if (t.Bottom < 0) t.Bottom = 0;

            return t;
        }

        internal static void ReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion

        protected override Freezable CreateInstanceCore()
        {
            // ViewBase cannot be cloned as a Freezable. Derived views override this.
            throw new Exception("Can't create ViewBase as ViewBase.CreateInstanceCore()");
        }

        protected abstract Thickness GetZoomPadding();
    }
    #endregion
}
