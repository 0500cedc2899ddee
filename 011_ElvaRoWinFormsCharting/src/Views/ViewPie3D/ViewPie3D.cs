/*
 * Implements a 3D pie chart view on top of View3DBase. It holds the pie slices, annotations,
 * legend box, material and zoom/pan options, and reparents each of them to itself. Property
 * setters clamp their input and then call v_UserInteractiveDeviceMoveMarshal, which throws away
 * cached slice geometry through InvalidateCalculations unless a camera sent the change. The
 * pointer handlers (move, down, click, up, wheel) try targets in a fixed order: chart title, view
 * scrollbars, legend box, annotations from last to first, slice titles, and finally the slice hit
 * by a world-space mouse ray. They share the event manager's
 * m_interactiveObject_lastPossiblyOverDrawObject, which records the object currently tracked under
 * the pointer. GetInteractiveItemOnPosition fills m_listSnapCandidates, and DeviceButtonUp reads
 * that list right after calling it.
 */
using System;
using System.Collections.Generic;
using SharpDX;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Axis;
using ElvaRo.WinForms.Charting.Graphics;
using ElvaRo.WinForms.Charting.Cursors;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Views.View3D;
using SharpDX.Direct3D11;
using ElvaRo.WinForms.Charting.Annotations;

namespace ElvaRo.WinForms.Charting.Views.ViewPie3D
{
    /// <summary>
    /// Fields marked NonSerialized are not serialized and start empty after deserialization;
    /// OnDeserialized recreates the lock object, and the snap candidate list is created again on
    /// first use.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("3D pie view class.")]
    public class ViewPie3D : View3DBase
    {
        #region Internal fields.

        /// <summary>
        /// Default pie width, thickness and depth, passed to SizeDoubleXYZ by CreateDimensions. The
        /// Thickness property reads and writes the height, so Y is the thickness. X and Z are
        /// equal, which gives a circular pie with radius 75.
        /// </summary>
        internal const float PieDimensionsX = 150f;
        internal const float PieDimensionsY = 25f;
        internal const float PieDimensionsZ = 150f;

        #endregion

        #region Private fields.

        /// <summary>
        /// Pie draw style, written only through Style; until then it holds the enum's zero value.
        /// </summary>
        internal PieStyle3D m_enumPieStyle;
        /// <summary>
        /// Share of the radius added to an exploded slice in GetSceneWiseScreenVertices; at 10, a
        /// radius of 75 grows by 7.5 to 82.5. The setter clamps negatives to 0 and sets no upper
        /// limit.
        /// </summary>
        internal double m_dExplodePercent = 10.0;
        /// <summary>
        /// Inner hole size of the donut style, kept between 0 and 100 by DonutInnerPercents.
        /// </summary>
        internal double m_dDonutInnerPercent = 50.0;
        internal PieTitleStyle m_titlesStyle;
        /// <summary>
        /// Number format string for numeric slice titles; the TitlesNumberFormat setter accepts any
        /// string, including null.
        /// </summary>
        internal string m_strTitlesNumberFormat = "0.0";
        /// <summary>
        /// Edge rounding percentage, kept between 0 and 100 by the Rounding setter.
        /// </summary>
        internal double m_dRoundingPercentage = 5.0;
        /// <summary>
        /// Start angle of the first slice; the setter accepts any value without clamping.
        /// </summary>
        internal double m_dStartAngle;
        internal LightingScheme m_lightingScheme = LightingScheme.DirectionalFromCamera;
        internal MaterialPie3D m_material;
        /// <summary>
        /// Slices of the pie. The Values setter turns null into an empty list, but every method
        /// here still checks for null before iterating.
        /// </summary>
        internal List<PieSlice> m_listPieItems = new List<PieSlice>();
        /// <summary>
        /// Annotations of the view. The Annotations setter turns null into an empty list, and the
        /// pointer handlers walk it from the end.
        /// </summary>
        internal List<Annotation3DPie> m_listAnnotations = new List<Annotation3DPie>();

        /// <summary>
        /// Slice count recorded by the last AreThereNewLegendBoxItems call. SetParent compares
        /// against it but does not update it.
        /// </summary>
        [NonSerialized]
        internal int m_nOwnLegendBoxItemsCountLast;

        #endregion

        #region Private properties.

        /// <summary>
        /// Legend box of the pie. Unlike the material and zoom/pan options, it can be left null by
        /// the LegendBox3DPie setter, so every use checks it first.
        /// </summary>
        internal LegendBoxPie3D m_legendBox3DPie;
        /// <summary>
        /// Zoom, pan and rotation settings. DeviceButtonDown reads its per-button actions without a
        /// null check; SetZoomPan replaces null with a new default, so it stays non-null.
        /// </summary>
        internal ZoomPanOptionsPie3D m_zoomPanOptions;

        #endregion

        #region Event fields.

        /// <summary>
        /// Sum of the absolute values of all non-NaN slice values, rebuilt by CalculateSum and not
        /// serialized.
        /// </summary>
        [NonSerialized]
        internal double m_dSumOfValues;
        /// <summary>
        /// Annotation count seen by the last SetParent call, used to report a change when
        /// annotations are added or removed.
        /// </summary>
        [NonSerialized]
        private int m_nOwnAnnotationCountLast;

        /// <summary>
        /// Lock object used by CalculateSum. It is not serialized, so both Initdefault and
        /// OnDeserialized create it; without it, lock would throw on null.
        /// </summary>
        [NonSerialized]
        private object m_objectInteractiveItem;
        /// <summary>
        /// Hit slices with their ray distances, created on first use and refilled by each
        /// GetInteractiveItemOnPosition call.
        /// </summary>
        [NonSerialized]
        private List<CandidateObject> m_listSnapCandidates;

        #endregion

        #region Events.

        /// <summary> This event is raised when camera viewpoint has changed. </summary>
        [Description("Camera viewpoint has changed")]
        public event CameraViewChangedHandler CameraViewChanged;

        /// <summary> This event is raised when dimensions have changed. </summary>
        [Description("Dimensions have changed")]
        public event DimensionsChangedHandler DimensionsChanged;

        #endregion

        #region Constructors.

        /// <summary> Initializes a new instance of the ViewPie3D class. </summary>
        /// <param name="owner"> The parent LanneRen control. </param>
        public ViewPie3D(LanneRen owner) : base(owner)
        {
            // The base constructor runs first, so the camera and dimensions are set up before the
            // material, legend box, zoom/pan options and lights are created here.
            Initdefault();
        }

        /// <summary> Initializes a new instance of the ViewPie3D class. </summary>
        public ViewPie3D()
        {
            // Assigns the same defaults the field initializers give, then runs the same child
            // setup as the owner-taking constructor.
            m_dExplodePercent = 10.0;
            m_dDonutInnerPercent = 50.0;
            m_strTitlesNumberFormat = "0.0";
            m_dRoundingPercentage = 5.0;
            m_lightingScheme = LightingScheme.DirectionalFromCamera;
            m_listPieItems = new List<PieSlice>();
            m_listAnnotations = new List<Annotation3DPie>();
            Initdefault();
        }

        #region Dispose.

        /// <summary> Clean up any resources being used. </summary>
        /// <param name="disposing"> Specifies whether to dispose managed resources. </param>
        protected override void Dispose(bool disposing)
        {
            // Owned children are disposed only for an explicit Dispose. The lists are cleared, but
            // the slices and annotations in them are not disposed here.
            if (disposing)
            {
                if (m_material != null) { m_material.Dispose(); }
                if (m_legendBox3DPie != null) { m_legendBox3DPie.Dispose(); }
                if (m_listAnnotations != null) { m_listAnnotations.Clear(); }
                if (m_listSnapCandidates != null) { m_listSnapCandidates.Clear(); }
                if (m_listPieItems != null) { m_listPieItems.Clear(); }
                if (m_zoomPanOptions != null) { m_zoomPanOptions.Dispose(); }
            }

            // These references are cleared on both the disposing and the finalizer path, so a
            // second Dispose call finds null and skips them.
            m_material = null;
            m_legendBox3DPie = null;
            m_zoomPanOptions = null;

            // The base class is disposed last, after this view has released its own children.
            base.Dispose(disposing);
        }

        #endregion

        #endregion

        #region Init.

        private void Initdefault()
        {
            // Creating the lock object first makes sure it exists before anything can call
            // CalculateSum.
            m_objectInteractiveItem = new object();

            // Creates the material, legend box and zoom/pan options, each bound to this view. The
            // existing lights are then disposed and replaced with the default set.
            Initmaterial();
            Initlegendbox();
            InitzoomPan();

            // m_listLights belongs to the base class; its old lights are disposed before the list
            // is rebuilt from CreateDefaultLights.
            ExtensionsClass.DisposeAllAndClear(m_listLights);
            m_listLights = new List<Light3D>(CreateDefaultLights());
        }

        private void Initmaterial()
        {
            // Any earlier material is disposed before a new default material bound to this view
            // takes its place.
            if (m_material != null)
            {
                m_material.Dispose();
            }

            m_material = new MaterialPie3D(this);
        }

        private void Initlegendbox()
        {
            // Any earlier legend box is disposed before a new one bound to this view is created.
            if (m_legendBox3DPie != null)
            {
                m_legendBox3DPie.Dispose();
            }

            m_legendBox3DPie = new LegendBoxPie3D(this);
        }

        protected override void CreateCamera()
        {
            // The base camera is created first and then set to the pie perspective preset, so a
            // pie view starts from a different viewpoint than the base default.
            base.CreateCamera();

            m_camera.SetPredefinedCameraViewPoint(PredefinedCamera.PiePerspective);
        }

        protected override void CreateDimensions()
        {
            // Uses the constants above, so a new pie view is 150 wide, 25 thick and 150 deep.
            m_dimensions = new SizeDoubleXYZ(this, PieDimensionsX, PieDimensionsY, PieDimensionsZ);
        }

        private void InitzoomPan()
        {
            // Creates zoom/pan options bound to this view, without disposing whatever was there
            // before.
            m_zoomPanOptions = new ZoomPanOptionsPie3D(this);
        }

        private void Setmaterial(MaterialPie3D value)
        {
            // A non-null material is adopted and reparented. A null value is replaced with a new
            // default material, so m_material does not stay null after this call.
            m_material = value;
            if (m_material != null)
            {
                m_material.SetParent(this);
            }
            else
            {
                Initmaterial();
            }
        }

        private void Setlegendbox(LegendBoxPie3D value)
        {
            // Unlike Setmaterial and SetZoomPan, a null legend box is stored as null, which turns
            // off every legend-box branch in the pointer handlers.
            m_legendBox3DPie = value;
            if (m_legendBox3DPie != null)
            {
                m_legendBox3DPie.SetParent(this);
            }
        }

        private void SetZoomPan(ZoomPanOptionsPie3D value)
        {
            // A null value is replaced with new default options, because DeviceButtonDown reads
            // the button actions without checking for null.
            m_zoomPanOptions = value;
            if (m_zoomPanOptions != null)
            {
                m_zoomPanOptions.SetParent(this);
            }
            else
            {
                InitzoomPan();
            }
        }

        #endregion

        #region Object behaviour.

        #region Object state.

        #region Dimensions.

        /// <summary> Dimensions (size) of the 3D chart view. </summary>
        [Browsable(false)]
        [Description("Dimensions (size) of the 3D chart view.")]
        public override SizeDoubleXYZ Dimensions { get { return m_dimensions; } }

        #endregion

        #region Pie.

        /// <summary>
        /// Calculates sum of pie values.
        /// </summary>
        internal void CalculateSum()
        {
            // Set only when at least one non-null slice exists, so an empty or all-null list
            // leaves the cached geometry untouched.
            bool bSomethingHappened = false;

            // The lock covers only the summation and reparenting, so the invalidation below runs
            // outside it.
            lock (m_objectInteractiveItem)
            {
                // Each slice is reparented to this view, and the absolute value of each non-NaN
                // value is added. For the values 3, -2 and NaN the sum is 5.
                m_dSumOfValues = 0;

                if (m_listPieItems != null)
                    foreach (PieSlice pieSlice in m_listPieItems)
                    {
                        if (pieSlice != null)
                        {
                            pieSlice.SetParent(this);
                            bSomethingHappened = true;

                            if (!double.IsNaN(pieSlice.m_dValue))
                            {
                                m_dSumOfValues += Math.Abs(pieSlice.m_dValue);
                            }
                        }
                    }
            }

            // Changed slice values make the cached slice geometry, labels and legend data stale,
            // so they are freed once the sum is done.
            if (bSomethingHappened)
            {
                InvalidateCalculations();
            }
        }

        #endregion

        #endregion

        #region Validation.

        internal void ViewRequestsOneTimeCalculationObjectRecalc(ViewForChildObjectInvalidation calculationObject)
        {
            // Stores the invalidation kind that InvalidateCalculations later passes to every
            // annotation. It stays in effect until the next call replaces it.
            m_viewPie3DOneTimeCalculationObject = calculationObject;
            FreeDrawData();
        }

        internal override void FreeDrawData()
        {
            // For this view, freeing draw data means dropping every cached calculation through
            // InvalidateCalculations.
            InvalidateCalculations();
        }

        /// <summary>
        /// Drops cached results so the next draw rebuilds them: the legend box layout, each slice's
        /// geometry and label renderer, and each annotation's draw data, freed with the last stored
        /// one-time invalidation kind.
        /// </summary>
        internal void InvalidateCalculations()
        {
            //  Legend box.
            if (m_legendBox3DPie != null) { m_legendBox3DPie.FreeDrawData(); }

            //  Pie.
            if (m_listPieItems != null)
                foreach (PieSlice item in m_listPieItems)
                {
                    // The flag is set and the old geometry is disposed and cleared, so the slice
                    // rebuilds its points on the next draw instead of reusing freed buffers.
                    item.m_bPiePointsCalculationIsNeeded = true;
                    DisposeHelper.Dispose(item.m_piePoints);
                    item.m_piePoints = null;
                    if (item.m_labelRenderer != null)
                    {
                        item.m_labelRenderer.FreeDrawData();
                    }
                }

            //  Annotations.
            if (m_listAnnotations != null)
                foreach (Annotation3DPie annotation in m_listAnnotations)
                {
                    annotation.FreeDrawData(m_viewPie3DOneTimeCalculationObject);
                }
        }

        internal override void InvalidateDrawingObjects(bool ownOnly = false)
        {
            // Maps the boolean overload to the enum overload: true frees this view's objects only,
            // false frees the chart and the view.
            InvalidateDrawingObjects(ownOnly ? ViewForChildObjectInvalidation.ObjectsOnly : ViewForChildObjectInvalidation.ChartAndView);
        }

        /// <summary>
        /// This view has nothing to free for non-parent objects, so the override is empty.
        /// </summary>
        internal override void InvalidateDrawingObjectsOfNonParent()
        {
        }

        internal override void InvalidateDrawingObjects(ViewForChildObjectInvalidation view = ViewForChildObjectInvalidation.ChartAndView)
        {
            // The base view is invalidated first, then each annotation is freed with the same
            // kind. A null annotation list ends the call after the base work.
            base.InvalidateDrawingObjects(view);

            if (m_listAnnotations == null) { return; }

            foreach (Annotation3DPie annotation in m_listAnnotations)
            {
                annotation.FreeDrawData(view);
            }
        }

        protected override void HandleMarginsChanged()
        {
            // Adds no pie-specific work; margin changes are handled entirely by the base class.
            base.HandleMarginsChanged();
        }

        #endregion

        #region Device interaction.

        /// <summary>
        /// Returns true as soon as one target consumes the move. A currently active object is
        /// served first, then the chart title, scrollbars, legend box, annotations, slice titles,
        /// and finally the slice under the mouse ray.
        /// </summary>
        protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LanneRen chart)
        {
            // Without a main view there is nothing to hit-test, so the move is ignored.
            if (m_objectMainView == null)
            {
                return false;
            }

            if (m_legendBox3DPie != null)
            {
                // The legend box's sticky slice references are cleared on every move, so a stale
                // reference cannot carry over to the next hit test.
                m_legendBox3DPie.m_pieSliceItemStickyLast = null;
                m_legendBox3DPie.m_listPieItemsStickyLast = null;
            }

            //  Critical scrollbars mouse move handling.
            if (base.UserInteractiveDeviceMoved(eventArguments, eventType, chart))
            {
                // The base handles critical scrollbar movement first; if it consumes the event, no
                // pie object sees it.
                return true;
            }

            //  Remember if we are over the own chart so we can optimize device up and device click events later.
            bool bUserInteractiveDeviceIsOverGraphCurrent = !m_bUserInteractiveDeviceIsOverGraph;

            // Re-team mouse point in relation to the chart area
            Double2 pnt = m_objectOwner.m_pointsMouse;
            // The mouse position is a Double2 and is truncated to whole pixels for hit testing;
            // 10.7 becomes 10.
            int nMouseX = (int)pnt.X, nMouseY = (int)pnt.Y;

            // Moving on same coordinate
            if (MoveOnSameCoordinate(nMouseX, nMouseY))
            {
                // A move that does not change the pixel coordinates is ignored and reported as not
                // handled.
                return false;
            }

            // An object handled in the block below is remembered here, so the later title,
            // scrollbar, legend, annotation and slice title checks skip it and do not process it
            // twice in one move.
            UserInteractiveObject removedInteractiveItem = null;

            //  Pie related.
            if (!m_bCameraInUse
                && m_eventManager.m_interactiveObject_lastPossiblyOverDrawObject is UserInteractiveObject)
            {
                // An object still in an active state (anything except Idle, IdleOver or Release,
                // such as a drag or resize) gets the move first, so a drag continues even after
                // the pointer leaves it.
                UserInteractiveObject interactiveObjectLastPossiblyOverDrawObject = m_eventManager.m_interactiveObject_lastPossiblyOverDrawObject as UserInteractiveObject;
                if (interactiveObjectLastPossiblyOverDrawObject.m_interactionState != UserInteractiveObject.InteractionState.IdleOver
                    && interactiveObjectLastPossiblyOverDrawObject.m_interactionState != UserInteractiveObject.InteractionState.Idle
                    && interactiveObjectLastPossiblyOverDrawObject.m_interactionState != UserInteractiveObject.InteractionState.Release
                    )
                {
                    removedInteractiveItem = interactiveObjectLastPossiblyOverDrawObject;
                    if (HandleDeviceMoveAction(eventArguments, bUserInteractiveDeviceIsOverGraphCurrent, interactiveObjectLastPossiblyOverDrawObject))
                    {
                        return true;
                    }

                    // The active object did not consume the move, so tracking is released and
                    // later handlers can claim the pointer.
                    m_eventManager.m_interactiveObject_lastPossiblyOverDrawObject = null;
                }
                else if (interactiveObjectLastPossiblyOverDrawObject.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                {
                    // An idle tracked object is released at once, so hover tracking does not stick
                    // to it.
                    m_eventManager.m_interactiveObject_lastPossiblyOverDrawObject = null;
                }
            }

            //  Title.
            if (m_objectOwner.m_title.m_bVisible && m_objectOwner.m_title.m_bUserInteraction && m_objectOwner.m_title != removedInteractiveItem)
            {
                // The chart title is tried only when visible, interactive and not already handled
                // above.
                if (HandleDeviceMoveAction(eventArguments, bUserInteractiveDeviceIsOverGraphCurrent, m_objectOwner.m_title))
                {
                    return true;
                }
            }

            //  View's scrollbars.
            if (HandleHorizontalScrollBarsDeviceMove(eventArguments, bUserInteractiveDeviceIsOverGraphCurrent, removedInteractiveItem))
            {
                return true;
            }
            if (HandleVerticalScrollBarsDeviceMove(eventArguments, bUserInteractiveDeviceIsOverGraphCurrent, removedInteractiveItem))
            {
                return true;
            }

            //  Legend box.
            if (m_legendBox3DPie != null && m_legendBox3DPie.m_bVisible && m_legendBox3DPie.m_bUserInteraction && m_legendBox3DPie != removedInteractiveItem)
            {
                // The sticky references are cleared again before the legend items are checked.
                m_legendBox3DPie.m_pieSliceItemStickyLast = null;
                m_legendBox3DPie.m_listPieItemsStickyLast = null;

                bool bSomething = false;

                //  Legend box title.
                if (m_legendBox3DPie.LegendBoxTitleStateUpdateEnabled())
                {
                    // Only the first legend item under the pointer is highlighted; once it is
                    // found, every later item is unhighlighted, even if it overlaps.
                    bool bLabelchk = false;

                    m_legendBox3DPie.m_bShowTip = false;

                    //  Legend box's items.
                    if (m_listPieItems != null)
                        foreach (PieSlice sli in m_listPieItems)
                        {
                            // Each slice is viewed as a legend box entry, and only entries whose
                            // owner is a PieSlice are handled.
                            if (((LegendBoxObject)sli).m_objectOwner is PieSlice pie)
                            {
                                bool bIsOverLast = pie.m_bIsOver;

                                IHighlightingItemInt hl = pie as IHighlightingItemInt;
                                if (!bLabelchk && sli.Item_CheckIsOver(nMouseX, nMouseY, m_legendBox3DPie, this))
                                {
                                    if (hl != null)
                                    {
                                        hl.SetHighLighting(true);
                                    }

                                    bSomething = true;
                                    bLabelchk = true;
                                }
                                else if (hl != null)
                                {
                                    hl.SetHighLighting(false);
                                }

                                // When a slice's over state flips, its title position in the
                                // legend box is recomputed, and the move counts as handled.
                                if (bIsOverLast != pie.m_bIsOver)
                                {
                                    InvalidateObjectTitlePositionInLegendBox(pie.m_bIsOver, pie);
                                    bSomething = true;
                                }
                            }
                        }

                    if (bLabelchk)
                    {
                        // When an item was hit, the legend box copies its interaction state, shows
                        // the tooltip, claims tracking if no other object holds it, and ends the
                        // move.
                        m_legendBox3DPie.m_i32InteractionState = m_legendBox3DPie.m_interactionState;
                        m_legendBox3DPie.m_bShowTip = true;
                        if (m_eventManager.m_interactiveObject_lastPossiblyOverDrawObject == null)
                        {
                            m_eventManager.m_interactiveObject_lastPossiblyOverDrawObject = m_legendBox3DPie;
                        }

                        m_legendBox3DPie.m_havePointInside = true;
                        return true;
                    }
                }
                // If the tooltip was showing and the legend box is idle, nothing is hovered any
                // more, so every slice's highlight is removed and the tooltip hidden.
                if (m_legendBox3DPie.m_bShowTip == true && m_legendBox3DPie.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                {
                    if (m_listPieItems != null)
                        foreach (var legend in m_listPieItems)
                        {
                            if (((LegendBoxObject)legend).m_objectOwner is PieSlice pie)
                            {
                                IHighlightingItemInt hl = pie as IHighlightingItemInt;
                                if (hl != null)
                                {
                                    hl.SetHighLighting(false);
                                }
                            }
                        }

                    m_legendBox3DPie.m_bShowTip = false;
                }

                //  Other.
                if (HandleDeviceMoveOnLegendBoxScrollBars(m_legendBox3DPie, eventArguments, bUserInteractiveDeviceIsOverGraphCurrent))
                {
                    // Scrollbar or general legend handling ends the move. If an item's over state
                    // also changed, the point is marked as inside the legend box.
                    if (bSomething) { m_legendBox3DPie.m_havePointInside = true; }
                    return true;
                }
                if (HandleDeviceMoveAction(eventArguments, bUserInteractiveDeviceIsOverGraphCurrent, m_legendBox3DPie))
                {
                    if (bSomething) { m_legendBox3DPie.m_havePointInside = true; }
                    return true;
                }
                // A changed over state alone is enough to count the move as handled.
                if (bSomething) { return true; }
            }

            //  Annotations.
            int nAnnotationsCount = m_listAnnotations != null ? m_listAnnotations.Count : 0;
            // Annotations are walked from the end of the list, so a later annotation is tried
            // before an earlier one that overlaps it.
            for (int nAnnotations = nAnnotationsCount - 1; 0 <= nAnnotations; nAnnotations--)
            {
                Annotation3DPie annotation = m_listAnnotations[nAnnotations];
                if (annotation.m_bVisible && annotation != removedInteractiveItem)
                {
                    if (HandleDeviceMoveAction(eventArguments, bUserInteractiveDeviceIsOverGraphCurrent, annotation))
                    {
                        return true;
                    }
                }
            }

            // Slice titles come after annotations and before the 3D hit test of the slices
            // themselves.
            if (m_listPieItems != null)
                foreach (PieSlice pie in m_listPieItems)
                {
                    if (HandleDeviceMoveAction(eventArguments, bUserInteractiveDeviceIsOverGraphCurrent, pie.m_title))
                    {
                        return true;
                    }
                }

            // The ray is stored in m_vMouseRayWorld because HandleDeviceMoveAction passes this
            // field, not a parameter, to PieSlice.DeviceClick.
            m_vMouseRayWorld = ScreenPixel2WorldRay(new Vector2(nMouseX, nMouseY));
            object objectInteractiveItem = GetInteractiveItemOnPosition(nMouseX, nMouseY, eventArguments.ButtonsState, m_vMouseRayWorld);

            // Only the nearest hit slice is handled. When no slice is hit, every slice still gets
            // the move so any slice that was hovered can update its state.
            if (objectInteractiveItem is PieSlice)
            {
                if (HandleDeviceMoveAction(eventArguments, eventType, objectInteractiveItem as PieSlice, InteractionRegion.XLargeYLarge))
                {
                    return true;
                }
            }
            else
            {
                //  Pie item title behaviour.
                if (m_listPieItems != null)
                    foreach (PieSlice item in m_listPieItems)
                    {
                        // The cast to object gives a reference comparison against the item already
                        // handled in the active-object branch.
                        if ((object)item != removedInteractiveItem && HandleDeviceMoveAction(eventArguments, eventType, item, InteractionRegion.XLargeYLarge))
                        {
                            return true;
                        }
                    }
            }

            return false;
        }

        private void InvalidateObjectTitlePositionInLegendBox(bool bIsOverLast, PieSlice pie)
        {
            // The legend box is called without a null check here; callers reach this only from
            // inside the non-null legend branch.
            if (pie != null)
            {
                m_legendBox3DPie.InvalidateObjectTitlePositionInLegendBox(bIsOverLast, pie);
            }
        }

        /// <summary>
        /// Returns true once a target takes the press. Otherwise it may start camera rotation or
        /// panning and still returns false.
        /// </summary>
        protected override bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LanneRen chart)
        {
            if (m_objectMainView == null)
            {
                // No main view means nothing to press, so the event is reported as not handled.
                return false;
            }

            // The base result is ignored, and the pie-specific targets are always checked after
            // it.
            base.DeviceButtonDown(eventArguments, eventType, chart);

            //  Remember if we are over the own chart so we can optimize device up and device click events later.
            bool bUserInteractiveDeviceIsOverGraphCurrent = !m_bUserInteractiveDeviceIsOverGraph;

            // Re-team mouse point in relation to the chart area
            Double2 pnt = m_objectOwner.m_pointsMouse;
            // The mouse position is truncated to whole pixels, as in the move handler.
            int nMouseX = (int)pnt.X, nMouseY = (int)pnt.Y;


            //  Title.
            if (m_objectOwner.m_title != null && m_objectOwner.m_title.m_bVisible && m_objectOwner.m_title.m_bUserInteraction && m_objectOwner.m_title.m_bAllowDragging)
            {
                // The chart title takes the press only when it is visible, interactive and can be
                // dragged.
                if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverGraphCurrent, m_objectOwner.m_title))
                {
                    return true;
                }
            }

            //  View's scrollbars.
            if (HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, bUserInteractiveDeviceIsOverGraphCurrent))
            {
                return true;
            }
            if (HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, bUserInteractiveDeviceIsOverGraphCurrent))
            {
                return true;
            }

            //  Legend box.
            if (m_legendBox3DPie != null && m_legendBox3DPie.m_bVisible && m_legendBox3DPie.m_bUserInteraction)
            {
                //  LegendBox.
                if (nMouseX >= m_legendBox3DPie.m_rectangle.X && nMouseX <= m_legendBox3DPie.m_rectangle.Right &&
                    nMouseY >= m_legendBox3DPie.m_rectangle.Y && nMouseY <= m_legendBox3DPie.m_rectangle.Bottom)
                {
                    // The legend rectangle check includes its edges. Sticky references are reset
                    // before the item clicks below.
                    m_legendBox3DPie.m_pieSliceItemStickyLast = null;
                    m_legendBox3DPie.m_listPieItemsStickyLast = null;

                    // With checkboxes shown, presses go to item checkboxes; without them, presses
                    // go to the item markers.
                    if (m_legendBox3DPie.m_bShowCheckboxes && m_listPieItems != null)
                    {
                        foreach (var legend in m_listPieItems)
                        {
                            if (legend.CheckBoxClick(nMouseX, nMouseY, m_legendBox3DPie, this))
                            {
                                return true;
                            }
                        }
                    }
                    else if (m_listPieItems != null)
                        foreach (var legend in m_listPieItems)
                        {
                            if (legend.MarkerClick(nMouseX, nMouseY, m_legendBox3DPie, this))
                            {
                                return true;
                            }
                        }
                }

                //  Legend box's scrollbars.
                if (HandleDeviceButtonDownOnLegendBoxScrollBars(m_legendBox3DPie, eventArguments, eventType, bUserInteractiveDeviceIsOverGraphCurrent))
                {
                    // Legend scrollbar presses are handled after item presses and before the
                    // general legend-box handling.
                    return true;
                }


                //  Other.
                if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverGraphCurrent, m_legendBox3DPie))
                {
                    return true;
                }
            }


            //  Pie annotations.
            int nCount = m_listAnnotations != null ? m_listAnnotations.Count : 0;
            if (nCount > 0)
            {
                // Annotations are tried from the end of the list, matching the move handler.
                for (int nAnnotations = nCount - 1; 0 <= nAnnotations; nAnnotations--)
                {
                    Annotation3DPie annotation = m_listAnnotations[nAnnotations];
                    if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverGraphCurrent, annotation))
                    {
                        return true;
                    }
                }
            }

            // Each slice title can take the press before the 3D hit test.
            if (m_listPieItems != null)
                foreach (PieSlice pie in m_listPieItems)
                {
                    //  Pie item title behaviour.
                    if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverGraphCurrent, pie.m_title))
                    {
                        return true;
                    }
                }

            // The ray is refreshed here so the hit test and later slice calls use the pressed
            // position, not the last move position.
            m_vMouseRayWorld = ScreenPixel2WorldRay(new Vector2(nMouseX, nMouseY));
            UserInteractiveObject objectInteractiveItem = GetInteractiveItemOnPosition(nMouseX, nMouseY, eventArguments.ButtonsState, m_vMouseRayWorld, false) as UserInteractiveObject;
            // The nearest hit slice, if any, gets the press as an interactive object.
            if (objectInteractiveItem != null &&
                HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverGraphCurrent, objectInteractiveItem))
            {
                return true;
            }

            //  Camera rotation via left click.
            bool bLeftDown = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bool bRightDown = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Secondary);
            bool bMiddleDown = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Tertiary);

            // Each button's configured action decides the camera behaviour. For rotation, the
            // pointer position and the full camera state (target, location, distance, zoom,
            // rotations) are recorded, so later moves can be measured against them.
            if (bLeftDown && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3DPie.Rotate ||
                bRightDown && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3DPie.Rotate ||
                bMiddleDown && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3DPie.Rotate)
            {
                // Registers the start of camera control for this pointer, so later moves can be
                // tied to the same pointer id.
                SetCameraControlStart(new Double2(nMouseX, nMouseY), eventArguments.PointerId);
                m_ptPanZoomStart = new PointInt(nMouseX, nMouseY);
                m_vPanZoomStartCamTarget = new Vector3((float)m_camera.m_target.m_dX, (float)m_camera.m_target.m_dY, (float)m_camera.m_target.m_dZ);
                m_vPanZoomStartCamLocation = m_camera.m_location_privateCalcPurposes;
                m_dCamDistanceOnStart = m_camera.m_distance_privateCalcPurposes;
                m_dCamZoomOnStart = m_camera.m_dZoomFactor;
                m_dCamRotationXOnStart = m_camera.m_dRotationX;
                m_dCamRotationYOnStart = m_camera.m_dRotationY;
                m_dCamRotationZOnStart = m_camera.m_dRotationZ;
            }

            // Panning records the same start values except the rotations. Its own action is set to
            // Pan, and both blocks can run in one press if two buttons are mapped to different
            // actions.
            if (bLeftDown && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3DPie.Pan ||
                bRightDown && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3DPie.Pan ||
                bMiddleDown && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3DPie.Pan)
            {
                m_ownActionStarted = UserInteractiveDeviceButtonAction3D.Pan;
                m_ptPanZoomStart = new PointInt(nMouseX, nMouseY);
                m_vPanZoomStartCamTarget = new Vector3((float)m_camera.m_target.m_dX, (float)m_camera.m_target.m_dY, (float)m_camera.m_target.m_dZ);
                m_vPanZoomStartCamLocation = m_camera.m_location_privateCalcPurposes;
                m_dCamDistanceOnStart = m_camera.m_distance_privateCalcPurposes;
                m_dCamZoomOnStart = m_camera.m_dZoomFactor;
            }

            // Starting a camera action does not count as handled, so the press is still reported
            // as unconsumed.
            return false;
        }

        protected override bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LanneRen chart)
        {
            // The base result is ignored; every pie target below is still checked.
            base.DeviceButtonClicked(eventArguments, eventType, chart);

            //  Remember if we are over the own chart so we can optimize device up and device click events later.
            bool bUserInteractiveDeviceIsOverGraphCurrent = !m_bUserInteractiveDeviceIsOverGraph;

            // Re-team mouse point in relation to the chart area
            Double2 pnt = m_objectOwner.m_pointsMouse;
            // The click position is truncated to whole pixels.
            int nMouseX = (int)pnt.X, nMouseY = (int)pnt.Y;

            //  Title.
            if (m_objectOwner.m_title.m_bVisible && m_objectOwner.m_title.m_bUserInteraction)
            {
                // After the click, a title left in any state other than Idle becomes the tracked
                // object and consumes the click.
                m_objectOwner.m_title.DeviceClick(eventArguments, eventType, InteractionRegion.XLargeYLarge, true, bUserInteractiveDeviceIsOverGraphCurrent, false);

                if (m_objectOwner.m_title.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    m_eventManager.m_interactiveObject_lastPossiblyOverDrawObject = m_objectOwner.m_title;
                    return true;
                }
            }

            //  View's scrollbars.
            if (HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, bUserInteractiveDeviceIsOverGraphCurrent))
            {
                return true;
            }
            if (HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, bUserInteractiveDeviceIsOverGraphCurrent))
            {
                return true;
            }


            //  Legend box.
            if (m_legendBox3DPie != null && m_legendBox3DPie.m_bVisible && m_legendBox3DPie.m_bUserInteraction)
            {
                //  LegendBox.
                if (nMouseX >= m_legendBox3DPie.m_rectangle.X && nMouseX <= m_legendBox3DPie.m_rectangle.Right &&
                    nMouseY >= m_legendBox3DPie.m_rectangle.Y && nMouseY <= m_legendBox3DPie.m_rectangle.Bottom)
                {
                    // The legend rectangle test, the sticky reset and the checkbox versus marker
                    // choice mirror DeviceButtonDown.
                    m_legendBox3DPie.m_pieSliceItemStickyLast = null;
                    m_legendBox3DPie.m_listPieItemsStickyLast = null;

                    if (m_legendBox3DPie.m_bShowCheckboxes && m_listPieItems != null)
                    {
                        foreach (var legend in m_listPieItems)
                        {
                            if (legend.CheckBoxClick(nMouseX, nMouseY, m_legendBox3DPie, this))
                            {
                                return true;
                            }
                        }
                    }
                    else if (m_listPieItems != null)
                        foreach (var legend in m_listPieItems)
                        {
                            if (legend.MarkerClick(nMouseX, nMouseY, m_legendBox3DPie, this))
                            {
                                return true;
                            }
                        }
                }

                //  Legend box's scrollbars.
                if (HandleDeviceButtonClickedOnLegendBoxScrollBars(m_legendBox3DPie, eventArguments, eventType, bUserInteractiveDeviceIsOverGraphCurrent))
                {
                    return true;
                }

                // After items and scrollbars, the legend box itself gets the click and, if it
                // leaves the Idle state, becomes the tracked object.
                m_legendBox3DPie.DeviceClick(eventArguments, eventType, InteractionRegion.XLargeYLarge, false, bUserInteractiveDeviceIsOverGraphCurrent, false);

                if (m_legendBox3DPie.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    m_eventManager.m_interactiveObject_lastPossiblyOverDrawObject = m_legendBox3DPie;
                    return true;
                }
            }


            // Annotations are walked from the end of the list; the first one that leaves the Idle
            // state wins the click.
            int nAnnotationsCount = m_listAnnotations != null ? m_listAnnotations.Count : 0;

            for (int nAnnotations = nAnnotationsCount - 1; 0 <= nAnnotations; nAnnotations--)
            {
                Annotation3DPie annotation = m_listAnnotations[nAnnotations];
                annotation.DeviceClick(eventArguments, eventType, InteractionRegion.XLargeYLarge, false, false, false);

                if (annotation.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    m_eventManager.m_interactiveObject_lastPossiblyOverDrawObject = annotation;

                    // When the clicked annotation is selected on click, every other annotation
                    // with that flag loses its selection and draw data, so only one annotation
                    // stays selected.
                    if (annotation.m_i_bSelectedOnClick)
                    {
                        bool bDeselectedSomething = false;

                        foreach (Annotation3DPie annotation1 in m_listAnnotations)
                        {
                            if (annotation1 != annotation && annotation1.m_i_bSelectedOnClick)
                            {
                                annotation1.m_i_bSelectedOnClick = false;
                                annotation1.FreeDrawData(ViewForChildObjectInvalidation.ObjectsOnly);
                                bDeselectedSomething = true;
                            }
                        }

                        if (bDeselectedSomething)
                        {
                            // Sent with change flag 0 only when another selection was removed.
                            // This goes through InvalidateCalculations and the base refresh.
                            v_UserInteractiveDeviceMoveMarshal(this, this, (uint)0, "");
                        }
                    }

                    return true;
                }
            }

            //  Pie item title behaviour.
            if (m_listPieItems != null)
                foreach (PieSlice item in m_listPieItems)
                {
                    // The fully qualified title type is used here; each slice title gets the
                    // click, and the first that leaves the Idle state is tracked.
                    ElvaRo.WinForms.Charting.Titles.SeriesTitle3D pieTitle = item.m_title;
                    pieTitle.DeviceClick(eventArguments, eventType, InteractionRegion.XLargeYLarge, true, bUserInteractiveDeviceIsOverGraphCurrent, false);

                    if (pieTitle.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_eventManager.m_interactiveObject_lastPossiblyOverDrawObject = pieTitle;
                        return true;
                    }
                }

            // The ray is rebuilt for the click position, and the nearest slice is found through
            // the same hit test as the move handler.
            m_vMouseRayWorld = ScreenPixel2WorldRay(new Vector2(nMouseX, nMouseY));
            UserInteractiveObject objectInteractiveItem = GetInteractiveItemOnPosition(nMouseX, nMouseY, eventArguments.ButtonsState, m_vMouseRayWorld) as UserInteractiveObject;
            if (objectInteractiveItem != null)
            {
                // Slices get the click with the YLarge region, unlike the titles and annotations
                // above, which use XLargeYLarge.
                if (objectInteractiveItem is PieSlice)
                {
                    (objectInteractiveItem as PieSlice).DeviceClick(eventArguments, eventType, m_vMouseRayWorld, InteractionRegion.YLarge);
                }
                if (objectInteractiveItem.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    m_eventManager.m_interactiveObject_lastPossiblyOverDrawObject = objectInteractiveItem;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike the other handlers, almost every target gets the release, and the results are
        /// collected through bInvalidateCurrent and bHitCurrent. Only legend item releases end the
        /// call early. The return value is bHitCurrent.
        /// </summary>
        protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LanneRen chart)
        {
            // Without a main view there is nothing to release over.
            if (m_objectMainView == null)
            {
                return false;
            }

            // Starts by expecting an invalidation and no hit; each release handler may change
            // these by reference.
            bool bUserInteractiveDeviceIsOverGraphCurrent = !m_bUserInteractiveDeviceIsOverGraph, bInvalidateCurrent = true, bHitCurrent = false;

            // Re-team mouse point in relation to the chart area
            Double2 pnt = m_objectOwner.m_pointsMouse;
            int nMouseX = (int)pnt.X, nMouseY = (int)pnt.Y;

            //  Title.
            if (m_objectOwner.m_title.m_bVisible && m_objectOwner.m_title.m_bUserInteraction)
            {
                // Title and scrollbar releases run unconditionally, unlike the early-return chains
                // in the other handlers.
                HandleDeviceButtonUpAction(eventArguments, eventType, bUserInteractiveDeviceIsOverGraphCurrent, ref bInvalidateCurrent, ref bHitCurrent, m_objectOwner.m_title);
            }

            //  View's scrollbars.
            HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, bUserInteractiveDeviceIsOverGraphCurrent, ref bInvalidateCurrent, ref bHitCurrent);
            // The vertical scrollbar release uses the same shared flags after the horizontal one.
            HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, bUserInteractiveDeviceIsOverGraphCurrent, ref bInvalidateCurrent, ref bHitCurrent);

            //  Legend box.
            if (m_legendBox3DPie != null && m_legendBox3DPie.m_bVisible && m_legendBox3DPie.m_bUserInteraction)
            {
                //  LegendBox.
                if (nMouseX >= m_legendBox3DPie.m_rectangle.X && nMouseX <= m_legendBox3DPie.m_rectangle.Right &&
                    nMouseY >= m_legendBox3DPie.m_rectangle.Y && nMouseY <= m_legendBox3DPie.m_rectangle.Bottom)
                {
                    // The sticky references are cleared on entering the legend rectangle, so the
                    // check after CheckBoxUp sees only a value that CheckBoxUp itself set.
                    m_legendBox3DPie.m_pieSliceItemStickyLast = null;
                    m_legendBox3DPie.m_listPieItemsStickyLast = null;

                    if (m_legendBox3DPie.m_bShowCheckboxes && m_listPieItems != null)
                    {
                        foreach (var legend in m_listPieItems)
                        {
                            if (legend.CheckBoxUp(nMouseX, nMouseY, m_legendBox3DPie, this))
                            {
                                // A checkbox release toggles the slice's explode flag only when a
                                // sticky item was recorded during the release; either way the
                                // release ends here.
                                if (m_legendBox3DPie.m_pieSliceItemStickyLast != null)
                                {
                                    legend.m_bExplode = !legend.m_bExplode;
                                }

                                return true;
                            }
                        }
                    }
                    else if (m_listPieItems != null)
                        foreach (var legend in m_listPieItems)
                        {
                            // Without checkboxes, a marker release ends the call as handled, with
                            // no change to explode.
                            if (legend.MarkerUp(nMouseX, nMouseY, m_legendBox3DPie, this))
                            {
                                return true;
                            }
                        }
                }

                //  Legend box's scrollbars.
                HandleDeviceButtonUpOnLegendBoxScrollBars(m_legendBox3DPie, eventArguments, eventType, bUserInteractiveDeviceIsOverGraphCurrent, ref bInvalidateCurrent, ref bHitCurrent);

                //  Other.
                HandleDeviceButtonUpAction(eventArguments, eventType, bUserInteractiveDeviceIsOverGraphCurrent, ref bInvalidateCurrent, ref bHitCurrent, m_legendBox3DPie);
            }


            // Every annotation gets the release, from the end of the list, with no early exit.
            int nAnnotationsCount = m_listAnnotations != null ? m_listAnnotations.Count : 0;
            if (nAnnotationsCount > 0)
            {
                for (int nAnnotations = nAnnotationsCount - 1; 0 <= nAnnotations; nAnnotations--)
                {
                    Annotation3DPie annotation = m_listAnnotations[nAnnotations];
                    HandleDeviceButtonUpAction(eventArguments, eventType, bUserInteractiveDeviceIsOverGraphCurrent, ref bInvalidateCurrent, ref bHitCurrent, annotation);
                }
            }


            // Each slice title gets the release and may change the shared flags.
            if (m_listPieItems != null)
                foreach (PieSlice pie in m_listPieItems)
                {
                    //  Pie item title behaviour.
                    HandleDeviceButtonUpAction(eventArguments, eventType, bUserInteractiveDeviceIsOverGraphCurrent, ref bInvalidateCurrent, ref bHitCurrent, pie.m_title);
                }

            // The ray is rebuilt for the release position, and GetInteractiveItemOnPosition
            // refills m_listSnapCandidates, which is read further down.
            m_vMouseRayWorld = ScreenPixel2WorldRay(new Vector2(nMouseX, nMouseY));
            UserInteractiveObject objectInteractiveItem = GetInteractiveItemOnPosition(nMouseX, nMouseY, eventArguments.ButtonsState, m_vMouseRayWorld) as UserInteractiveObject;
            if (objectInteractiveItem != null)
            {
                bool bHitInteractive = false;

                if (objectInteractiveItem is PieSlice)
                {
                    // Only a PieSlice reports a hit here; other object types leave bHitInteractive
                    // false.
                    bHitInteractive = (objectInteractiveItem as PieSlice).DeviceClick(eventArguments, eventType, m_vMouseRayWorld, InteractionRegion.YLarge);
                }

                if (bHitInteractive)
                {
                    // If an earlier handler already cleared bInvalidateCurrent, the slice is put
                    // back to idle while its hit is still recorded.
                    if (!bInvalidateCurrent)
                    {
                        ViewBase.SetInteractiveObjectToIdle(objectInteractiveItem);
                    }

                    // The slice becomes the tracked object only if nothing else was tracked.
                    if (m_eventManager.m_interactiveObject_lastPossiblyOverDrawObject == null)
                    {
                        m_eventManager.m_interactiveObject_lastPossiblyOverDrawObject = objectInteractiveItem;
                    }

                    bInvalidateCurrent = false;
                    bHitCurrent = true;
                }
            }

            // The list is non-null here because the hit test above creates it. Entry 0 is the
            // chosen slice; every later candidate is set back to idle, so only one slice keeps a
            // non-idle state.
            int nSnapCandidatesCount = m_listSnapCandidates.Count;
            if (1 < nSnapCandidatesCount)
            {
                for (int nItemIndex = 1; nItemIndex < nSnapCandidatesCount; nItemIndex++)
                {
                    ViewBase.SetInteractiveObjectToIdle(m_listSnapCandidates[nItemIndex].m_objectItem as UserInteractiveObject);
                }
            }

            return bHitCurrent;
        }

        /// <summary>
        /// An object still in an active state gets the wheel first, as a click of type
        /// WheelScrolled. If it stays non-idle it consumes the wheel; otherwise the base scrollbar
        /// handling runs.
        /// </summary>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LanneRen chart)
        {
            bool bUserInteractiveDeviceIsOverGraphCurrent = !m_bUserInteractiveDeviceIsOverGraph;

            //  Previous object.
            if (!m_bCameraInUse
                && m_eventManager.m_interactiveObject_lastPossiblyOverDrawObject is UserInteractiveObject)
            {
                UserInteractiveObject interactiveObjectLastPossiblyOverDrawObject = m_eventManager.m_interactiveObject_lastPossiblyOverDrawObject as UserInteractiveObject;
                // Only objects outside the Idle and IdleOver states qualify, so hovered but
                // inactive objects do not take the wheel.
                if (interactiveObjectLastPossiblyOverDrawObject.m_interactionState != UserInteractiveObject.InteractionState.IdleOver
                    && interactiveObjectLastPossiblyOverDrawObject.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    interactiveObjectLastPossiblyOverDrawObject.DeviceClick(eventArguments, UserInteractiveDeviceEventType.WheelScrolled, InteractionRegion.XLargeYLarge, false, bUserInteractiveDeviceIsOverGraphCurrent, false);
                    if (interactiveObjectLastPossiblyOverDrawObject.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        return true;
                    }
                }
            }

            //  View (scrollbars).
            if (base.WheelScrolled(eventArguments, chart))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Non-slice objects go to the base version. A slice gets a DeviceClick with the stored
        /// m_vMouseRayWorld, so callers must set that ray first. The return value is true when the
        /// slice's new state calls for a redraw.
        /// </summary>
        internal override bool HandleDeviceMoveAction(
            UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType,
            UserInteractiveObject interactiveObject,
            InteractionRegion region)
        {
            // Stays false when the slice ends up idle or is not the tracked object, meaning no
            // redraw.
            bool bInvalidate = false;

            if (interactiveObject is PieSlice)
            {
                ((PieSlice)interactiveObject).DeviceClick(eventArguments, eventType, m_vMouseRayWorld, region);
            }
            else
            {
                return base.HandleDeviceMoveAction(eventArguments, eventType, interactiveObject, region);
            }

            //  Mouse dragged or mouse click but not released over the object, but _possibly_ is over the object anyway.
            if ((interactiveObject == m_eventManager.m_interactiveObject_lastPossiblyOverDrawObject && interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.IdleOver) ||
                interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Drag ||
                interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Resize ||
                interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Rotate ||
                interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Selecting ||
                interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.ContextMenuSelecting ||
                interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting ||
                interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Selected)
            {
                // Active states (drag, resize, rotate, selecting, selected, or a hover that is
                // already tracked) mark the point as inside and claim tracking if it is free.
                interactiveObject.m_havePointInside = true;
                bInvalidate = true;

                if (m_eventManager.m_interactiveObject_lastPossiblyOverDrawObject == null)
                {
                    m_eventManager.m_interactiveObject_lastPossiblyOverDrawObject = interactiveObject;
                }
            }
            else if (interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.IdleOver
                     || interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Release)
            {
                // A hover or release also requests a redraw and claims tracking only when nothing
                // is tracked yet.
                if (m_eventManager.m_interactiveObject_lastPossiblyOverDrawObject == null)
                {
                    m_eventManager.m_interactiveObject_lastPossiblyOverDrawObject = interactiveObject;
                }

                bInvalidate = true;
            }
            else if (interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Idle
                     && m_eventManager.m_interactiveObject_lastPossiblyOverDrawObject == interactiveObject)
            {
                // An idle object loses tracking, except an annotation still selected on click,
                // which stays tracked so its selection state lasts.
                if (interactiveObject is AnnotationBase)
                {
                    if (!(interactiveObject as AnnotationBase).m_i_bSelectedOnClick)
                    {
                        m_eventManager.m_interactiveObject_lastPossiblyOverDrawObject = null;
                    }
                }
                else
                {
                    m_eventManager.m_interactiveObject_lastPossiblyOverDrawObject = null;
                }
            }

            return bInvalidate;
        }

        internal override void SetMouseWheelTimerToElapse()
        {
            // Once the wheel timer has run out, the pie view's own camera action and camera-in-use
            // flag are reset. This goes through the owner's m_viewPie3D reference, not through
            // this.
            base.SetMouseWheelTimerToElapse();
            m_objectOwner.m_viewPie3D.m_ownActionStarted = UserInteractiveDeviceButtonAction3D.None;
            m_objectOwner.m_viewPie3D.m_bCameraInUse = false;
        }

        #endregion

        /// <summary>
        /// Clears or creates m_listSnapCandidates, adds each slice whose IsPositionOver reports a
        /// hit along with its distance, sorts the list with the View3D distance comparer, and
        /// returns the first entry or null. The list is left filled for DeviceButtonUp.
        /// </summary>
        internal object GetInteractiveItemOnPosition(int nMouseX, int nMouseY, ButtonState ntButtons, Ray rayMouseWorldEdge, bool bFindSnapCandidates = false)
        {
            object objectItem = null;

            if (m_listSnapCandidates == null)
            {
                m_listSnapCandidates = new List<CandidateObject>(10);
            }
            else
            {
                m_listSnapCandidates.Clear();
            }

            // Placeholder value; IsPositionOver writes the real distance through its out
            // parameter.
            float fT = -1;

            if (m_listPieItems != null)
                foreach (PieSlice pieSlice in m_listPieItems)
                {
                    if (pieSlice.IsPositionOver(nMouseX, nMouseY, rayMouseWorldEdge, out fT))
                    {
                        // CandidateObject is a value type, so setting its fields on an unassigned
                        // local is enough, and each Add stores its own copy.
                        CandidateObject candidOb;
                        candidOb.m_objectItem = pieSlice;
                        candidOb.m_fDistance = fT;
                        candidOb.m_buttonState = ntButtons;
                        m_listSnapCandidates.Add(candidOb);
                    }
                }

            if (m_listSnapCandidates.Count > 0)
            {
                // The order of the list decides which slice wins: whatever the comparer puts at
                // index 0 is returned.
                Comparison<CandidateObject> distanceComparer = new Comparison<CandidateObject>(View3D.View3D.v_SortAsendingByDistanceFromScreen);
                m_listSnapCandidates.Sort(distanceComparer);
                objectItem = m_listSnapCandidates[0].m_objectItem;
            }
            else
                objectItem = null;

            return objectItem;
        }

        #region POSITIONING PIE

        /// <summary>
        /// Sets the diameter.
        /// </summary>
        /// <param name="size"> The size.</param>
        public void SetPieSize(float size)
        {

            // Sizes below 1 are raised to 1. Width and depth both become the size, and height is
            // scaled by the same ratio to keep proportions; from 150×25×150, size 300 gives ratio
            // 2 and height 50.
            if (size < 1)
                size = 1;
            // The ratio is taken before width is overwritten, because it needs the old width.
            double ratio = size / m_dimensions.m_dWidth;
            m_dimensions.m_dWidth = size;
            m_dimensions.m_dDepth = size;
            m_dimensions.m_dHeight *= ratio;
            // Reported as a DimensionsX change, so cached slice geometry is freed through the
            // marshal override.
            v_UserInteractiveDeviceMoveMarshal(this, this, (uint)UserChange.DimensionsX, "");
        }

        internal override ZoomPanOptions3DBase GetZoomPanOptions()
        {
            // Gives the base class the pie-specific options for shared zoom and pan handling.
            return m_zoomPanOptions;
        }

        #endregion

        /// <summary>
        /// Adds rim points of each slice to the base vertex list, a top and a bottom point about
        /// every 10 degrees, so the scene bounds cover the whole pie, exploded slices included.
        /// </summary>
        internal override List<Vector3> GetSceneWiseScreenVertices()
        {
            List<Vector3> vertices = base.GetSceneWiseScreenVertices();

            float fWidth = (float)m_dimensions.m_dWidth;
            float fHeight = (float)m_dimensions.m_dHeight;
            float fDepth = (float)m_dimensions.m_dDepth;

            float fHalfWidth = fWidth / 2;
            float fHalfDepth = fDepth / 2;

            // The radius is half of the smaller horizontal dimension; at the default 150 by 150 it
            // is 75.
            float nRadius = fHalfWidth < fHalfDepth ? fHalfWidth : fHalfDepth;

            // Every angle is shifted by 90 degrees before taking sin and cos; at a slice angle of
            // 0 this gives x = 1 and z close to 0.
            double qRes = MathRoutines.DegreesAsRadians(90);
            double qStep = MathRoutines.DegreesAsRadians(10);

            for (int i = 0; m_listPieItems != null && i < m_listPieItems.Count; i++)
            {
                // Slices with a NaN angle or with equal start and end angles add no vertices.
                if (!double.IsNaN(m_listPieItems[i].m_dAngleFrom) && !double.IsNaN(m_listPieItems[i].m_dAngleTo) && m_listPieItems[i].m_dAngleFrom != m_listPieItems[i].m_dAngleTo)
                {
                    float nRadiusPart = nRadius;

                    if (m_listPieItems[i].m_bExplode)
                    {
                        // Exploded slices use the larger radius; with the default 10 percent, 75
                        // becomes 82.5.
                        nRadiusPart += (float)(nRadiusPart * m_dExplodePercent / 100.0);
                    }

                    double qStart = m_listPieItems[i].m_dAngleFrom;
                    double qEnd = m_listPieItems[i].m_dAngleTo;

                    // The count is the AngleDiffRad result divided by the 10 degree step,
                    // truncated. The do-while runs count + 1 times, so if AngleDiffRad returns 90
                    // degrees in radians, 10 top/bottom pairs are added.
                    int nVerticesCount = (int)(MathRoutines.AngleDiffRad(qStart, qEnd) / qStep);

                    do
                    {
                        float x = (float)Math.Sin(qStart + qRes);
                        float z = (float)Math.Cos(qStart + qRes);

                        // The top and bottom points sit at half the thickness above and below the
                        // centre plane.
                        vertices.Add(new Vector3(x * nRadiusPart, fHeight / 2, z * nRadiusPart));
                        vertices.Add(new Vector3(x * nRadiusPart, -fHeight / 2, z * nRadiusPart));

                        qStart += qStep;
                        nVerticesCount--;
                    } while (0 <= nVerticesCount);
                }
            }

            return vertices;
        }

        protected override void RaiseCameraViewChangedEvent()
        {
            // The event is raised through the owner's marshaling helper, and only when it has
            // subscribers.
            if (CameraViewChanged != null)
            {
                m_objectOwner.v_RaiseMarshalingRequiredEvent(CameraViewChanged, m_camera, this, m_objectMainView);
            }
        }

        protected override void RaiseDimensionsChangedEvent()
        {
            if (DimensionsChanged != null)
            {
                // Passes the current width, height and depth along with this view and the main
                // view to subscribers.
                m_objectOwner.v_RaiseMarshalingRequiredEvent(DimensionsChanged, m_dimensions.m_dWidth, m_dimensions.m_dHeight, m_dimensions.m_dDepth, this, m_objectMainView);
            }
        }

        #region DELEGATES

        /// <summary> Delegate for CameraViewChanged event </summary>
        [Description("Delegate for CameraViewChanged event")]
        public delegate void CameraViewChangedHandler(
            Camera3D newCameraViewPoint,
            ViewPie3D view,
            LanneRen chart);

        /// <summary> Delegate for DimensionsChanged event </summary>
        [Description("Delegate for DimensionsChanged event")]
        public delegate void DimensionsChangedHandler(
            double newWidth,
            double newHeight,
            double newDepth,
            ViewPie3D view,
            LanneRen chart);

        #endregion

        #region Serialization.

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // The lock object is not serialized, so it is rebuilt here; otherwise CalculateSum
            // would lock on null after deserialization.
            m_objectInteractiveItem = new object();
        }

        #endregion

        #region Validation methods.

        /// <summary>
        /// Any sender other than a Camera3D frees cached slice geometry, because camera moves do
        /// not change the pie's shape. The base always gets this view as the sender.
        /// </summary>
        internal override void v_UserInteractiveDeviceMoveMarshal(object sender, object clickedObject, uint uiChangeFlag, string strChangedProperty)
        {
            if (!(sender is Camera3D))
            {
                InvalidateCalculations();
            }

            base.v_UserInteractiveDeviceMoveMarshal(this, clickedObject, uiChangeFlag, strChangedProperty);
        }

        /// <summary>
        /// Reparents the zoom/pan options, material, legend box, slices and annotations, and ORs
        /// together their change results. A change is also reported when the annotation count
        /// changed since the last call, or when the slice count differs from the recorded legend
        /// item count.
        /// </summary>
        internal override bool SetParent(IChartNodeInt parent)
        {
            bool bValueChanged = base.SetParent(parent);

            //  ZoomPanOptions.
            if (m_zoomPanOptions != null)
            {
                bValueChanged |= m_zoomPanOptions.SetParent(this);
            }

            //  Material.
            if (m_material != null)
            {
                bValueChanged |= m_material.SetParent(this);
            }

            //  LegendBox.
            if (m_legendBox3DPie != null)
            {
                bValueChanged |= m_legendBox3DPie.SetParent(this);
            }

            //  Pie items (PieSlice).
            if (m_listPieItems != null)
                foreach (var item in m_listPieItems)
                {
                    if (item != null)
                    {
                        bValueChanged |= item.SetParent(this);
                    }
                }

            //  Annotations.
            if (m_listAnnotations != null)
                foreach (Annotation3DPie item in m_listAnnotations)
                {
                    if (item != null)
                    {
                        bValueChanged |= item.SetParent(this);
                    }
                }

            // The annotation count snapshot is updated here, so a given count change is reported
            // once.
            int nAnnotationsCountNew = m_listAnnotations != null ? m_listAnnotations.Count : 0;
            if (m_nOwnAnnotationCountLast != nAnnotationsCountNew)
            {
                bValueChanged = true;
                m_nOwnAnnotationCountLast = nAnnotationsCountNew;
            }

            // The legend item count is only compared here, not updated, so this keeps reporting a
            // change until AreThereNewLegendBoxItems records the new count.
            if (m_nOwnLegendBoxItemsCountLast != (m_listPieItems != null ? m_listPieItems.Count : 0))
            {
                bValueChanged = true;
            }

            return bValueChanged;
        }

        #endregion

        #region Internal methods.

        /// <summary>
        /// Compares the current slice count with the stored one and then stores it. Going from 3 to
        /// 5 slices returns true once, and the next call returns false.
        /// </summary>
        internal bool AreThereNewLegendBoxItems()
        {
            int nOwnLegendBoxItemsNow = m_listPieItems != null ? m_listPieItems.Count : 0;
            bool bSomethingChanged = m_nOwnLegendBoxItemsCountLast != nOwnLegendBoxItemsNow;
            m_nOwnLegendBoxItemsCountLast = nOwnLegendBoxItemsNow;
            return bSomethingChanged;
        }

        internal void ValidateAnnotationsRecalculation()
        {
            if (m_listAnnotations != null)
                foreach (Annotation3DPie annotation in m_listAnnotations)
                {
                    // Only annotations with a bitmap fill are affected; their bitmap calculations
                    // are marked for rebuilding.
                    if (annotation.m_fill != null && annotation.m_fill.m_bitmapFill != null)
                    {
                        annotation.m_fill.m_bitmapFill.InvalidateCalculations();
                    }
                }
        }

        internal override void SetScreenLayoutSize(int nWidthActualPixels, int nHeightActualPixels)
        {
            // After a resize, the DirectX 11 device properties are linked to the active camera
            // again, and cached geometry is freed so it is rebuilt for the new size.
            base.SetScreenLayoutSize(nWidthActualPixels, nHeightActualPixels);
            v_LinkDirectX11DevicePropertiesToActiveCamera();
            InvalidateCalculations();
        }

        internal LegendBoxLayoutInfo CalculateInteractionStateLegendBox(float nWidthMaximum, LanneRen.TextRenderer textRenderer)
        {
            // The layout object is created before the owner check, but when the owner check fails,
            // null is returned instead of this object.
            LegendBoxLayoutInfo layoutInfo = new LegendBoxLayoutInfo(m_legendBox3DPie, textRenderer, nWidthMaximum);

            LanneRen objectOwner = m_objectMainView as LanneRen;
            // Without a LanneRen owner, no layout is produced and null is returned.
            if (objectOwner == null)
            {
                return null;
            }

            LegendBoxBase legendBox = m_legendBox3DPie;

            // Horizontal layouts measure each slice title shown in the legend box, start with one
            // column the width of a measured row, and set one row per shown label. Vertical
            // layouts are handled in the else branch; any other layout skips both and keeps the
            // values layoutInfo was built with.
            if (legendBox.m_layout == LegendBoxLayout.Horizontal
                || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
            {
                int nLabels = 0;
                if (m_listPieItems != null)
                    foreach (PieSlice pieSlice in m_listPieItems)
                    {
                        SeriesTitle3DBase ptXYLabel = pieSlice.m_title;

                        if (pieSlice.m_bShowInLegendBox)
                        {
                            nLabels++;

                            // Main texts.
                            ViewBase.v_MeasureTextStringDimensionSingleRow(textRenderer, legendBox,
                                layoutInfo, ptXYLabel.m_strTitleText);
                        }
                    }

                // The measured single-row width, truncated to an int, becomes the column width.
                layoutInfo.m_nColumnWidth = (int)layoutInfo.m_nSingleRowWidth;
                layoutInfo.m_nRows = nLabels;
                layoutInfo.m_nColumns = 1;

                // The row-span layout rearranges items only when all columns side by side would be
                // wider than the render target.
                if (layoutInfo.m_nColumnWidth * nLabels > objectOwner.m_nGeneralRenderTargetWidth
                    && legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // Example: column width 100, 7 labels, target width 300 gives ceil(700 / 300)
                    // = 3 columns, capped at the label count.
                    layoutInfo.m_nColumns = (int)Math.Ceiling((float)(layoutInfo.m_nColumnWidth * (float)nLabels
                        / objectOwner.m_nGeneralRenderTargetWidth));
                    if (layoutInfo.m_nColumns > nLabels)
                    {
                        layoutInfo.m_nColumns = nLabels;
                    }

                    // Continuing the example, rows = floor(7 / 3) = 2. Since 2 × 3 = 6 is less
                    // than 7, the loop below raises the columns to 4, so 2 rows by 4 columns hold
                    // every label.
                    layoutInfo.m_nRows = (int)Math.Floor((float)nLabels / layoutInfo.m_nColumns);
                    if (0 < layoutInfo.m_nRows)
                    {
                        // The loop runs only when at least one row exists, because a zero row
                        // count could never reach the label count.
                        while (layoutInfo.m_nRows * layoutInfo.m_nColumns < nLabels)
                        {
                            layoutInfo.m_nColumns++;
                        }
                    }
                }
            }
            else if (legendBox.m_layout == LegendBoxLayout.Vertical
                     || legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
            {
                int nAccumWidth = 0;
                if (m_listPieItems != null)
                    foreach (PieSlice pieSlice in m_listPieItems)
                    {
                        SeriesTitle3DBase ptXYLabel = pieSlice.m_title;

                        if (pieSlice.m_bShowInLegendBox)
                        {
                            // Main texts.
                            ViewBase.v_MeasureTextStringDimensionSingleRow(textRenderer, legendBox,
                                layoutInfo, ptXYLabel.m_strTitleText);

                            // Adds the measured row count of each shown title to the total height
                            // in rows.
                            nAccumWidth += layoutInfo.m_nFinalRows;
                        }
                    }
                if (legendBox.m_bShowCheckboxes)
                {
                    // With checkboxes shown, each row gains the checkbox width plus a text margin
                    // on both sides.
                    layoutInfo.m_nSingleRowWidth += legendBox.m_nCheckBoxWidth + 2 * legendBox.m_nTextHorizontalMargin;
                }

                int nFinalRows = nAccumWidth;
                // The column is as wide as the wider of the measured row and the widest measured
                // text.
                layoutInfo.m_nColumnWidth = Math.Max((int)layoutInfo.m_nSingleRowWidth, layoutInfo.m_nTextMaximumWidth);
                // The column count is the accumulated row total divided by the last measured
                // m_nFinalRows, truncated.
                layoutInfo.m_nColumns = (int)((float)nFinalRows / layoutInfo.m_nFinalRows);
                // The column-span layout splits into more columns only when the accumulated rows
                // exceed the render target height.
                if (nFinalRows > objectOwner.m_nGeneralRenderTargetHeight
                    && legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    // Example: 600 accumulated rows, target height 250 and m_nFinalRows 20 give
                    // rows = ceil(2.4) = 3 and columns = (int)(600 / 3 / 20) = 10.
                    layoutInfo.m_nRows = (int)Math.Ceiling((float)(nFinalRows) / objectOwner.m_nGeneralRenderTargetHeight);
                    layoutInfo.m_nColumns = (int)((float)nFinalRows / layoutInfo.m_nRows / layoutInfo.m_nFinalRows);
                    if (0 < layoutInfo.m_nColumns)
                    {
                        // Rows are added until rows times columns reaches the accumulated total
                        // divided by m_nFinalRows (integer division). In the example, 3 × 10 = 30
                        // already reaches 600 / 20 = 30, so no row is added.
                        while (layoutInfo.m_nRows * layoutInfo.m_nColumns < nFinalRows / layoutInfo.m_nFinalRows)
                        {
                            layoutInfo.m_nRows++;
                        }
                    }
                }
            }

            // The final box size and content size come from the chosen rows, columns and column
            // width, plus the title height.
            LegendBoxLayoutCalculator.CalcLegendBoxWidthAndHeight(objectOwner, m_legendBox3DPie,
                layoutInfo.m_nRows, layoutInfo.m_nColumnWidth,
                layoutInfo.m_nColumns, layoutInfo.m_nFinalRows,
                out layoutInfo.m_nWidth, out layoutInfo.m_nHeight,
                out layoutInfo.m_nContentWidth, out layoutInfo.m_nContentHeight,
                layoutInfo.m_nTitleHeight);

            return layoutInfo;
        }

        #endregion

        #endregion

        /// <summary> Returns a string that represents the current object. </summary>
        /// <returns> A string that represents the current object. </returns>
        public override string ToString()
        {
            // Returns a fixed display name whatever the view's contents.
            return "Pie 3D";
        }

        #region Properties.

        /// <summary> 3D pie draw style. </summary>
        [Description("3D pie draw style.")]
        [DefaultValue(PieStyle3D.Pie)]
        public PieStyle3D Style
        {
            get { return m_enumPieStyle; }
            set
            {
                // Style changes are reported as DimensionsX changes, so slice geometry is rebuilt.
                m_enumPieStyle = value;
                v_UserInteractiveDeviceMoveMarshal(this, this, (uint)UserChange.DimensionsX, "");
            }
        }

        /// <summary> Explode percent. </summary>
        [Description("Explode percent.")]
        [DefaultValue(typeof(double), "10")]
        public double ExplodePercents
        {
            get { return m_dExplodePercent; }
            set
            {
                // Negative explode values are clamped to 0, with no upper limit.
                m_dExplodePercent = value < 0 ? 0 : value;
                v_UserInteractiveDeviceMoveMarshal(this, this, (uint)UserChange.DimensionsX, "");
            }
        }

        /// <summary> Donut inner diameter, in percents. </summary>
        [Description("Donut inner diameter, in percents.")]
        [DefaultValue(typeof(double), "50")]
        public double DonutInnerPercents
        {
            get { return m_dDonutInnerPercent; }
            set
            {
                // Values are clamped to the range 0 to 100; 120 becomes 100 and -5 becomes 0.
                m_dDonutInnerPercent = value < 0 ? 0 : 100 < value ? 100 : value;
                v_UserInteractiveDeviceMoveMarshal(this, this, (uint)UserChange.DimensionsX, "");
            }
        }

        /// <summary> Pie slice values. </summary>
        [Description("Pie slice values.")]
        public List<PieSlice> Values
        {
            // The getter returns the live list, so adding items to it bypasses the reparenting and
            // CalculateSum that the setter performs.
            get { return m_listPieItems; }
            set
            {
                // A null assignment is replaced with an empty list. The sum is then rebuilt, which
                // reparents the slices again, and geometry is invalidated.
                m_listPieItems = value;

                if (m_listPieItems != null)
                {
                    foreach (PieSlice item in m_listPieItems)
                    {
                        if (item != null)
                        {
                            item.SetParent(this);
                        }
                    }
                }
                else
                {
                    m_listPieItems = new List<PieSlice>();
                }

                CalculateSum();
                v_UserInteractiveDeviceMoveMarshal(this, this, (uint)UserChange.DimensionsX, "");
            }
        }

        /// <summary> Pie thickness. </summary>
        [Description("Pie thickness.")]
        [DefaultValue(typeof(double), "25")]
        public double Thickness
        {
            // Thickness is the pie's height dimension; negative values are clamped to 0.
            get { return m_dimensions.Height; }
            set
            {
                m_dimensions.m_dHeight = value < 0 ? 0 : value;
                v_UserInteractiveDeviceMoveMarshal(this, this, (uint)UserChange.DimensionsX, "");
            }
        }

        /// <summary> Titles style </summary>
        [Description("Titles style")]
        [DefaultValue(PieTitleStyle.Titles)]
        public PieTitleStyle TitlesStyle
        {
            get { return m_titlesStyle; }
            set
            {
                // Title settings are reported as GeneralOptions changes rather than DimensionsX
                // changes.
                m_titlesStyle = value;
                v_UserInteractiveDeviceMoveMarshal(this, this, (uint)UserChange.GeneralOptions, "");
            }
        }

        /// <summary> Number formatting string used when a numeric titles style is selected</summary>
        [Description("Number formatting string used when a numeric titles style is selected")]
        [DefaultValue("0.0")]
        public string TitlesNumberFormat
        {
            get { return m_strTitlesNumberFormat; }
            set
            {
                // The format string is stored as given, with no validation.
                m_strTitlesNumberFormat = value;
                v_UserInteractiveDeviceMoveMarshal(this, this, (uint)UserChange.GeneralOptions, "");
            }
        }

        /// <summary> Edge rounding percentage. </summary>
        [Description("Edge rounding percentage.")]
        [DefaultValue(typeof(double), "5")]
        public double Rounding
        {
            get { return m_dRoundingPercentage; }
            set
            {
                // Rounding is clamped to 0 to 100, like DonutInnerPercents.
                m_dRoundingPercentage = value < 0 ? 0 : 100 < value ? 100 : value;
                v_UserInteractiveDeviceMoveMarshal(this, this, (uint)UserChange.DimensionsX, "");
            }
        }

        /// <summary> Pie first item start angle. </summary>
        [Description("Pie first item start angle.")]
        [DefaultValue(typeof(double), "0")]
        public double StartAngle
        {
            get { return m_dStartAngle; }
            set 
            { 
                // Stored unclamped and reported as a DimensionsX change so slices are re-laid out.
                m_dStartAngle = value;
                v_UserInteractiveDeviceMoveMarshal(this, this, (uint)UserChange.DimensionsX, "");
            }
        }

        /// <summary> Lighting scheme. </summary>
        [Description("Lighting scheme.")]
        [DefaultValue(LightingScheme.DirectionalFromCamera)]
        public LightingScheme LightingScheme
        {
            get { return m_lightingScheme; }
            set
            {
                // The predefined lighting for the new scheme is applied before the change is
                // reported.
                m_lightingScheme = value;
                SetPredefinedLightingScheme(m_lightingScheme);
                v_UserInteractiveDeviceMoveMarshal(this, this, (uint)UserChange.DimensionsX, "");
            }
        }

        /// <summary> List of annotations. </summary>
        [Description("List of annotations.")]
        public List<Annotation3DPie> Annotations
        {
            get { return m_listAnnotations; }
            set
            {
                // A null assignment becomes an empty list. The change is reported with 0 as the
                // clicked object instead of this view.
                m_listAnnotations = value;

                if (m_listAnnotations != null)
                {
                    foreach (Annotation3DPie annotation in m_listAnnotations)
                    {
                        if (annotation != null)
                        {
                            annotation.SetParent(this);
                        }
                    }
                }
                else
                {
                    m_listAnnotations = new List<Annotation3DPie>();
                }

                v_UserInteractiveDeviceMoveMarshal(this, 0, (uint)UserChange.GeneralOptions, "");
            }
        }

        /// <summary> Pie material. </summary>
        [Description("Pie material.")]
        public MaterialPie3D Material
        {
            get { return m_material; }
            set
            {
                // A null material is replaced with a new default by Setmaterial.
                Setmaterial(value);
                v_UserInteractiveDeviceMoveMarshal(this, this, (uint)UserChange.DimensionsX, "");
            }
        }

        /// <summary> Pie legend box. </summary>
        [Description("Pie legend box.")]
        public LegendBoxPie3D LegendBox3DPie
        {
            get { return m_legendBox3DPie; }
            set
            {
                // A null legend box is stored as null by Setlegendbox.
                Setlegendbox(value);
                v_UserInteractiveDeviceMoveMarshal(this, this, (uint)UserChange.DimensionsX, "");
            }
        }

        /// <summary> Zoom, pan and rotation options. </summary>
        [Description("Zoom, pan and rotation options.")]
        public ZoomPanOptionsPie3D ZoomPanOptions
        {
            get { return m_zoomPanOptions; }
            set
            {
                // Null options are replaced with new defaults by SetZoomPan. The change is
                // reported as GeneralOptions.
                SetZoomPan(value);
                v_UserInteractiveDeviceMoveMarshal(this, this, (uint)UserChange.GeneralOptions, "");
            }
        }

        #endregion
    }
}
