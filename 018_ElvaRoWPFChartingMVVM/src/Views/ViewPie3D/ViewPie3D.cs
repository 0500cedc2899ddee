/*
 * Implements a 3D pie chart view. It owns the pie slices, pie annotations, material, legend box
 * and zoom/pan options, keeps them parented to itself, and turns property changes into freed draw
 * data and chart invalidation. Pointer events go through the move, down, click, up and wheel
 * handlers. Each handler offers the event in turn to the chart title, the scroll bars, the legend
 * box, the annotations, the slice titles and finally the slices hit by a pick ray, and it stops at
 * the first that consumes the event. The hit list refilled by GetPositionInAllPiesAbsolute, the
 * stored m_pickRay and m_mousedObject carry state between these handlers. The view also lays out
 * the legend box for each frame (anazk), gathers zoom-to-fit points from slice angles, and raises
 * camera and dimension change events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D
{
    /// <summary>
    /// Serializable, but the runtime-only fields are marked NonSerialized, so the lock object has
    /// to be rebuilt after deserialization (see OnDeserialized).
    /// </summary>
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Serializable]
    [Description("3D pie view class.")]
    public class ViewPie3D: View3D.View3DBase
    {
        /// <summary>
        /// Default pie width, height and depth used by CreateDimensions. The height of 25 equals
        /// the Thickness property default, and width equals depth, so the rim radius used in
        /// GetZoomToFitPoints starts at 75.
        /// </summary>
        internal const float PieDimensionsX = 150f;
        internal const float PieDimensionsY = 25f;
        internal const float PieDimensionsZ = 150f;
        // PieSlice.UpdateAngles reads it into a local it never uses.
        [NonSerialized] internal double RenderingQuality = 1.0;

        /// <summary>
        /// These backing fields are copied from the dependency properties by their changed
        /// callbacks, so code can read them without GetValue. They change only when a callback
        /// runs.
        /// </summary>
        internal PieStyle3D m_enumPieStyle;
        internal PieTitleStyle m_titlesStyle;
        internal double m_dStartAngle;
        internal MaterialPie3D m_material;
        internal LegendBoxPie3D m_legendBox3DPie;
        internal ZoomPanOptionsPie3D m_zoomPanOptions;
        /// <summary>
        /// Slice count stored by the last FetchPieItemAmount call. SetSubNodeOwners compares
        /// against it but never writes it.
        /// </summary>
        [NonSerialized]
        internal int m_iPrevPieItemCount;
        /// <summary>
        /// Sum of the absolute slice values with NaN skipped, rebuilt from zero by _UpdatePieSum
        /// while holding m_lockObject.
        /// </summary>
        [NonSerialized]
        internal double m_dPieSum;
        /// <summary>
        /// Annotation count stored by SetSubNodeOwners, so that an added or removed annotation is
        /// reported once as a change.
        /// </summary>
        [NonSerialized]
        private int m_iPrevAnnotationCount;
        /// <summary>
        /// Lock used by _UpdatePieSum. It is not serialized, so both _viewPie3D_Init and
        /// OnDeserialized create it.
        /// </summary>
        [NonSerialized]
        private object m_lockObject;
        /// <summary>
        /// Hit list reused across calls and refilled by GetPositionInAllPiesAbsolute.
        /// DeviceButtonUp reads the entries after index 0 right after that call.
        /// </summary>
        [NonSerialized]
        private List<View3D.UserInteractiveObjectHitInfo3D> m_listPositionInPie;
        /// <summary>
        /// Invocation lists behind the two events, replaced lock-free by the add and remove
        /// accessors.
        /// </summary>
        [NonSerialized]
        private CameraViewChangedHandler m_cameraViewChanged;
        [NonSerialized]
        private DimensionsChangedHandler m_dimensionsChanged;
        /// <summary>
        /// Both collections are assigned only through the Values and Annotations property
        /// callbacks, which also set their owner and hook their change handlers.
        /// </summary>
        internal PieSliceCollection m_listPieItems;
        internal Annotation3DPieCollection m_listAnnotations;
        /// <summary>
        /// Percent by which an exploded slice's radius grows. Its property coerces negative values
        /// to 0 and sets no upper bound.
        /// </summary>
        internal double m_dExplodePercent = 10.0;
        /// <summary>
        /// Donut hole size in percent, clamped to 0..100 by _donutInnerPercent_Coerce.
        /// </summary>
        internal double m_dDonutInnerPercent = 50.0;
        internal string m_strTitlesNumberFormat = "0.0";
        /// <summary>
        /// Edge rounding percent, also clamped to 0..100 because RoundingProperty reuses the donut
        /// coerce callback.
        /// </summary>
        internal double m_dRoundingPercentage = 5.0;
        internal LightingScheme m_lightingScheme = LightingScheme.DirectionalFromCamera;

        #region Constructor
        /// <summary>
        /// The base receives the owner chart first, then the pie parts are built by
        /// _viewPie3D_Init.
        /// </summary>
        public ViewPie3D(LightningChart owner): base(owner)
        {
            _viewPie3D_Init();
        }
        /// <summary>
        /// The parameterless constructor is also what CreateInstanceCore uses for Freezable
        /// cloning. It repeats the field-initializer defaults and then builds the pie parts.
        /// </summary>
        public ViewPie3D()
        {
            m_dExplodePercent = 10.0;
            m_dDonutInnerPercent = 50.0;
            m_strTitlesNumberFormat = "0.0";
            m_dRoundingPercentage = 5.0;
            m_lightingScheme = LightingScheme.DirectionalFromCamera;
            _viewPie3D_Init();
        }
        /// <summary>
        /// When disposing, the owned material, legend box and zoom options are disposed and the
        /// three collections emptied. The three references are dropped in either case before the
        /// base disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_material != null)
                {
                    m_material.Dispose();
                }
                if (m_legendBox3DPie != null)
                {
                    m_legendBox3DPie.Dispose();
                }
                if (m_listAnnotations != null)
                {
                    m_listAnnotations.Clear();
                }
                if (m_listPositionInPie != null)
                {
                    m_listPositionInPie.Clear();
                }
                if (m_listPieItems != null)
                {
                    m_listPieItems.Clear();
                }
                if (m_zoomPanOptions != null)
                {
                    m_zoomPanOptions.Dispose();
                }
            }
            m_material = null;
            m_legendBox3DPie = null;
            m_zoomPanOptions = null;
            base.Dispose(disposing);
        }
        /// <summary>
        /// Initialize _viewPie3D
        /// </summary>
        private void _viewPie3D_Init()
        {
            // The lock must exist before Values is assigned below: the Values callback calls
            // _UpdatePieSum, which locks on this object.
            m_lockObject = new object();
            _viewPie3D_InitMaterial();
            _viewPie3D_InitLegendBox();
            _viewPie3D_InitZoomPanOptions();
            // Disposes the lights the base set up and replaces them with this view's default set.
            m_listLights.DisposeAllAndClear();
            m_listLights = CreateDefaultLights();
            // Both properties default to null, so assigning fresh collections fires their changed
            // callbacks, which set this view as owner and hook the change handlers.
            Annotations = new Annotation3DPieCollection();
            Values = new PieSliceCollection();
        }
        /// <summary>
        /// Initialize material
        /// </summary>
        private void _viewPie3D_InitMaterial()
        {
            // Any previous material is disposed first. The SetCurrentValue below re-enters
            // _pieMaterial_PropertyChanged, which finds the new instance already in m_material and
            // only re-parents it before invalidating.
            if (m_material != null)
            {
                m_material.Dispose();
            }
            m_material = new MaterialPie3D(this);
            SetCurrentValue(MaterialProperty, m_material);
        }
        /// <summary>
        /// Initialize legendBox
        /// </summary>
        private void _viewPie3D_InitLegendBox()
        {
            // Same pattern as the material: dispose the old box, create one owned by this view,
            // then publish it through the property so its callback re-parents it.
            if (m_legendBox3DPie != null)
            {
                m_legendBox3DPie.Dispose();
            }
            m_legendBox3DPie = new LegendBoxPie3D(this);
            SetCurrentValue(LegendBox3DPieProperty, m_legendBox3DPie);
        }
        /// <summary>
        /// Create camera
        /// </summary>
        protected override void CreateCamera()
        {
            // The base camera is created first, then the pie perspective preset overwrites its
            // view parameters.
            base.CreateCamera();
            m_camera.UpdateViewParameters(PredefinedCamera.PiePerspective);
        }
        /// <summary>
        /// Create dimensions
        /// </summary>
        protected override void CreateDimensions()
        {
            // Starts at 150 x 25 x 150. Thickness is set from the height so the two agree, and
            // _pieThickness_PropertyChanged keeps the height following later Thickness changes.
            m_dimensions = new SizeDoubleXYZ(this, PieDimensionsX, PieDimensionsY, PieDimensionsZ);
            SetCurrentValue(View3D.View3DBase.DimensionsProperty, m_dimensions);
            SetCurrentValue(ThicknessProperty, m_dimensions.m_dHeight);
        }
        /// <summary>
        /// Initialize zoomPanOptions
        /// </summary>
        private void _viewPie3D_InitZoomPanOptions()
        {

            // SetCurrentValue triggers _zoomPanOptions_PropertyChanged, which returns at once
            // because m_zoomPanOptions already holds this same non-null instance.
            m_zoomPanOptions = new ZoomPanOptionsPie3D(this);
            SetCurrentValue(ZoomPanOptionsProperty, m_zoomPanOptions);
        }


        /// <summary>
        /// Set 3DPie material
        /// </summary>
        /// <param name="New3DPieMaterial"></param>
        private void _SetPieMaterial(MaterialPie3D New3DPieMaterial)
        {
            // A non-null material is adopted and re-parented to this view. Null is replaced
            // through _viewPie3D_InitMaterial, so m_material holds an instance when this returns.
            m_material = New3DPieMaterial;
            if (m_material != null)
            {
                m_material.SetSubNodeOwners(this);
                return;
            }
            _viewPie3D_InitMaterial();
        }


        /// <summary>
        /// Set 3DPie legend box
        /// </summary>
        /// <param name="NewPieLegend3D"></param>
        private void _SetPieLegend3DPie(LegendBoxPie3D NewPieLegend3D)
        {
            // A null legend box is stored as null here, with no default created; the input
            // handlers, FreePieDrawData and SetSubNodeOwners test for null before using it.
            m_legendBox3DPie = NewPieLegend3D;
            if (m_legendBox3DPie != null)
            {
                m_legendBox3DPie.SetSubNodeOwners(this);
            }
        }

        /// <summary>
        /// Set zoom pan options
        /// </summary>
        /// <param name="newZoomPanOptions"></param>
        private void _ChangeZoomPanOptions(ZoomPanOptionsPie3D newZoomPanOptions)
        {
            // A null value is replaced by a fresh default through _viewPie3D_InitZoomPanOptions,
            // like the material. A non-null value is re-parented and kept.
            m_zoomPanOptions = newZoomPanOptions;
            if (m_zoomPanOptions != null)
            {
                m_zoomPanOptions.SetSubNodeOwners(this);
                return;
            }
            _viewPie3D_InitZoomPanOptions();
        }

        #endregion
        /// <summary>
        /// Gets dimensions of the 3D view
        /// </summary>
        [Browsable(false)]
        [Description("Dimensions (size) of the 3D chart view.")]
        public override SizeDoubleXYZ Dimensions
        {
            get
            {
                // Read-only here; SetPieSize and the Thickness callback change the fields of the
                // object returned.
                return m_dimensions;
            }
        }

        #region Pie methods
        /// <summary>
        /// Update the sum of pie slice values
        /// </summary>
        internal void _UpdatePieSum()
        {
            // bChanged turns true for any non-null slice, not only when the sum differs. For
            // example, values 3, -2 and NaN give a sum of 5, and the draw data is freed.
            bool bChanged = false;
            lock (m_lockObject)
            {
                // The reset and the summing happen under the lock as one step.
                m_dPieSum = 0;
                if (m_listPieItems != null)
                {
                    foreach (PieSlice pieItem in (IList<PieSlice>)m_listPieItems ?? new PieSlice[ 0 ])
                    {
                        if (pieItem != null)
                        {
                            // Each slice is re-parented while summing, so slices added to the
                            // collection get this view as owner here as well.
                            pieItem.SetSubNodeOwners(this);
                            bChanged = true;
                            if (!double.IsNaN(pieItem.m_dValue))
                            {
                                // Absolute values are added, so a slice of -2 adds 2, the same as
                                // a slice of 2. NaN values add nothing.
                                m_dPieSum += Math.Abs(pieItem.m_dValue);
                            }
                        }
                    }
                }
            }
            if (bChanged)
            {
                // The draw data is freed after the lock is released, once every slice has been
                // visited.
                FreePieDrawData();
            }
        }


        /// <summary>
        /// Set the free draw data type
        /// </summary>
        /// <param name="freeDrawDataType"></param>
        internal void SetFreeDrawDataType(FreeDrawDataReason freeDrawDataType)
        {
            // The reason is recorded before freeing because FreePieDrawData hands
            // m_freeDrawDataReason to every annotation.
            m_freeDrawDataReason = freeDrawDataType;
            FreeDrawData();
        }

        #endregion

        // The reason overload that FreeAllSeriesDrawData calls; it records the reason (ViewBase.m_freeDrawDataReason) and
        // frees as FreeDrawData().
        internal void FreeDrawData(FreeDrawDataReason reason)
        {
            m_freeDrawDataReason = reason;
            FreeDrawData();
        }

        /// <summary>
        /// The reasonless override frees with whatever reason was recorded last.
        /// </summary>
        internal override void FreeDrawData()
        {
            FreePieDrawData();
        }
        internal void FreePieDrawData()
        {
            // Frees in order the legend box draw data, the per-slice resources, then the
            // annotation draw data. Nothing is rebuilt here; the mesh flag defers that to the next
            // render.
            if (m_legendBox3DPie != null)
            {
                m_legendBox3DPie.FreeDrawData();
            }
            if (m_listPieItems != null)
            {
                foreach (PieSlice pieItem in (IList<PieSlice>)m_listPieItems ?? new PieSlice[ 0 ])
                {
                    // Marks the slice mesh for rebuilding and releases its legend icon and
                    // geometry.
                    pieItem.m_mustUpdateMesh = true;
                    global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref pieItem.m_ddLegendIcon);
                    pieItem.m_ddLegendIcon = null;
                    if (pieItem.m_vp != null)
                    {
                        pieItem.m_vp.ReleaseGeometry();
                    }
                }
            }
            if (m_listAnnotations != null)
            {
                foreach (ElvaRo.WPF.ChartingMVVM.Annotations.Annotation3DPie annotation in (IList<ElvaRo.WPF.ChartingMVVM.Annotations.Annotation3DPie>)m_listAnnotations ?? new ElvaRo.WPF.ChartingMVVM.Annotations.Annotation3DPie[ 0 ])
                {
                    // Annotations receive the last recorded reason, for example SizeChanged after
                    // FreeAllSeriesDrawData(false).
                    annotation.FreeDrawData(m_freeDrawDataReason);
                }
            }
        }
        /// <summary>
        /// Free draw data for auto refresh
        /// </summary>
        internal override void FreeAllSeriesDrawData(bool bDirectXModeForShaderEffect = false)
        {
            // true maps to RenderingEngineChanged and false to SizeChanged. The reason reaches the
            // annotations through FreePieDrawData.
            FreeDrawData(bDirectXModeForShaderEffect ? FreeDrawDataReason.RenderingEngineChanged : FreeDrawDataReason.SizeChanged);
        }

        #region overrides from View3DBase

        /// <summary>
        /// Empty override: this view frees no axis draw data.
        /// </summary>
        internal override void FreeAxesDrawData()
        {
        }

        /// <summary>
        /// Base annotations are freed first, then each pie annotation with the same flags. A null
        /// pie annotation collection stops after the base call.
        /// </summary>
        internal override void FreeAnnotationsDrawData(FreeDrawDataReason eDFreeDataTypeFlags = FreeDrawDataReason.None)
        {
            base.FreeAnnotationsDrawData(eDFreeDataTypeFlags);
            if (m_listAnnotations == null)
            {
                return;
            }
            foreach (ElvaRo.WPF.ChartingMVVM.Annotations.Annotation3DPie annotation3DPie in m_listAnnotations)
            {
                annotation3DPie.FreeDrawData(eDFreeDataTypeFlags);
            }
        }


        protected override void HandleMarginsChanged()
        {
            base.HandleMarginsChanged();
        }


        /// <summary>
        /// Offers a pointer move to targets in a fixed priority order and returns true at the first
        /// that consumes it. The order is the base view, the object already in an active
        /// interaction, the chart title, the scroll bars, the legend box, the annotations from last
        /// to first, the slice titles, the first-ranked slice under the pick ray, and, when no
        /// slice is hit, every slice.
        /// </summary>
        protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Without an owner chart nothing is hit-tested and the move is reported as unhandled.
            if (m_owner == null)
            {
                return false;
            }
            if (m_legendBox3DPie != null)
            {
                m_legendBox3DPie.mtxgb = null;
                m_legendBox3DPie.mtxgc = null;
            }
            if (base.UserInteractiveDeviceMoved(eventArguments, eventType, chart))
            {
                return true;
            }
            // Passed to each handler below: true while the pointer is not over the graph area.
            bool handleDeviceMoveAction = !m_bUserInteractiveDeviceIsOverGraph;
            var deviceCoords = m_chart.m_d2UserInteractiveDeviceEventCoord;
            // Coordinates are truncated to whole pixels for all hit tests in this method.
            int num = (int) deviceCoords.X;
            int num2 = (int) deviceCoords.Y;
            // A further move on the same pixel is ignored and reported as unhandled.
            if (MoveOnSameCoordinate(num, num2))
            {
                return false;
            }
            UserInteractiveObject userInteractiveObjectFromDeviceState = null;
            // This block is skipped while a rotation runs. Otherwise an object in an active state
            // (not Idle, IdleOver or Release), such as one being dragged, gets the move first and
            // is released as moused object if it no longer consumes it.
            if (!m_bRotationInProgress && m_mousedObject.Item is UserInteractiveObject)
            {
                UserInteractiveObject userInteractiveObject = m_mousedObject.Item as UserInteractiveObject;
                if (userInteractiveObject.m_interactionState != UserInteractiveObject.InteractionState.IdleOver && userInteractiveObject.m_interactionState != UserInteractiveObject.InteractionState.Idle && userInteractiveObject.m_interactionState != UserInteractiveObject.InteractionState.Release)
                {
                    userInteractiveObjectFromDeviceState = userInteractiveObject;
                    if (HandleDeviceMoveAction(eventArguments, handleDeviceMoveAction, userInteractiveObject))
                    {
                        return true;
                    }
                    m_mousedObject.Item = null;
                }
                else if (userInteractiveObject.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                {
                    m_mousedObject.Item = null;
                }
            }
            // userInteractiveObjectFromDeviceState is excluded from the later checks, so an active
            // object is not offered the same move twice.
            if (m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction && m_chart.m_title != userInteractiveObjectFromDeviceState && HandleDeviceMoveAction(eventArguments, handleDeviceMoveAction, m_chart.m_title))
            {
                return true;
            }
            if (HandleHorizontalScrollBarsDeviceMove(eventArguments, handleDeviceMoveAction, userInteractiveObjectFromDeviceState))
            {
                return true;
            }
            if (HandleVerticalScrollBarsDeviceMove(eventArguments, handleDeviceMoveAction, userInteractiveObjectFromDeviceState))
            {
                return true;
            }
            // Legend branch: the first slice entry under the pointer gets a permanent highlight,
            // every other entry loses it, and any change in a slice's title hover flag is passed
            // to the legend box.
            if (m_legendBox3DPie != null && m_legendBox3DPie.m_bVisible && m_legendBox3DPie.m_bUserInteraction && m_legendBox3DPie != userInteractiveObjectFromDeviceState)
            {
                m_legendBox3DPie.mtxgb = null;
                m_legendBox3DPie.mtxgc = null;
                bool flag = false;
                if (m_legendBox3DPie.LegendBoxTitleStateUpdateEnabled())
                {
                    bool flag2 = false;
                    m_legendBox3DPie.mtxgn = false;
                    if (m_listPieItems != null)
                    {
                        foreach (PieSlice item in (IList<PieSlice>)m_listPieItems ?? new PieSlice[ 0 ])
                        {
                            LegendBoxObject legendBoxObject = (LegendBoxObject)item;
                            PieSlice pieSlice = legendBoxObject.m_obj as PieSlice;
                            if (pieSlice != null)
                            {
                                bool bHighlighted = pieSlice.m_bMoveOverTitle;
                                IHighlightingItemInt highlightingItemInt = pieSlice;
                                // flag2 lets only one entry be highlighted even if several report
                                // the pointer over them. flag records that something visible
                                // changed.
                                if (!flag2 && legendBoxObject.IsOverOnMove(num, num2, m_legendBox3DPie, this))
                                {
                                    if (highlightingItemInt != null)
                                    {
                                        highlightingItemInt.SetLegendBoxPermanentHighlight(true);
                                    }
                                    flag = true;
                                    flag2 = true;
                                }
                                else if (highlightingItemInt != null)
                                {
                                    highlightingItemInt.SetLegendBoxPermanentHighlight(false);
                                }
                                // The hover flag is compared with the value saved before the hit
                                // test, so _UpdatePieState runs only on a real change.
                                if (bHighlighted != pieSlice.m_bMoveOverTitle)
                                {
                                    _UpdatePieState(pieSlice.m_bMoveOverTitle, pieSlice);
                                    flag = true;
                                }
                            }
                        }
                    }
                    // A hovered entry makes the legend box the moused object if none is set, asks
                    // for a legend redraw, and sets mtxgn as the highlight marker.
                    if (flag2)
                    {
                        m_legendBox3DPie.m_enumPrevState = m_legendBox3DPie.m_interactionState;
                        m_legendBox3DPie.mtxgn = true;
                        if (m_mousedObject.Item == null)
                        {
                            m_mousedObject.Item = m_legendBox3DPie;
                        }
                        m_legendBox3DPie.m_bRefreshDraw = true;
                        return true;
                    }
                }
                // Once no entry is hovered and the legend box is idle, every highlight set earlier
                // is cleared and mtxgn is reset, so the clearing happens once.
                if (m_legendBox3DPie.mtxgn && m_legendBox3DPie.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                {
                    if (m_listPieItems != null)
                    {
                        foreach (PieSlice item2 in (IList<PieSlice>)m_listPieItems ?? new PieSlice[ 0 ])
                        {
                            PieSlice pieSlice2 = ((LegendBoxObject)item2).m_obj as PieSlice;
                            if (pieSlice2 != null)
                            {
                                IHighlightingItemInt highlightingItemInt2 = pieSlice2;
                                if (highlightingItemInt2 != null)
                                {
                                    highlightingItemInt2.SetLegendBoxPermanentHighlight(false);
                                }
                            }
                        }
                    }
                    m_legendBox3DPie.mtxgn = false;
                }
                // A highlight change still forces a legend redraw when the scroll bars or the box
                // itself take the move.
                if (HandleDeviceMoveOnLegendBoxScrollBars(m_legendBox3DPie, eventArguments, handleDeviceMoveAction))
                {
                    if (flag)
                    {
                        m_legendBox3DPie.m_bRefreshDraw = true;
                    }
                    return true;
                }
                if (HandleDeviceMoveAction(eventArguments, handleDeviceMoveAction, m_legendBox3DPie))
                {
                    if (flag)
                    {
                        m_legendBox3DPie.m_bRefreshDraw = true;
                    }
                    return true;
                }
                // A highlight change counts as handled even when nothing else consumed the move.
                if (flag)
                {
                    return true;
                }
            }
            // Annotations are tried from the highest index down, so a later annotation takes the
            // move before an earlier one. Hidden ones and the active object are skipped.
            for (int num3 = ((m_listAnnotations != null) ? m_listAnnotations.Count : 0) - 1; 0 <= num3; num3--)
            {
                ElvaRo.WPF.ChartingMVVM.Annotations.Annotation3DPie annotation = m_listAnnotations[ num3 ];
                if (annotation.Visible && annotation != userInteractiveObjectFromDeviceState && HandleDeviceMoveAction(eventArguments, handleDeviceMoveAction, annotation))
                {
                    return true;
                }
            }
            if (m_listPieItems != null)
            {
                // Slice titles are tried before the 3D slices themselves.
                foreach (PieSlice item3 in (IList<PieSlice>)m_listPieItems ?? new PieSlice[ 0 ])
                {
                    if (HandleDeviceMoveAction(eventArguments, handleDeviceMoveAction, item3.m_title))
                    {
                        return true;
                    }
                }
            }
            // The pick ray is stored in m_pickRay because the PieSlice branch of
            // HandleDeviceMoveAction reads it from there.
            m_pickRay = CreatePickRay(new SharpDX.Vector2(num, num2));
            object positionInAllPiesAbsolute = GetPositionInAllPiesAbsolute(num, num2, eventArguments.ButtonsState, m_pickRay);
            // Only the first-ranked slice hit is offered the move. When no slice is hit, each
            // slice other than the active one is offered it in turn.
            if (positionInAllPiesAbsolute is PieSlice)
            {
                if (HandleDeviceMoveAction(eventArguments, eventType, positionInAllPiesAbsolute as PieSlice, PositionOverStatus.Unknown))
                {
                    return true;
                }
            }
            else if (m_listPieItems != null)
            {
                foreach (PieSlice item4 in (IList<PieSlice>)m_listPieItems ?? new PieSlice[ 0 ])
                {
                    if (item4 != userInteractiveObjectFromDeviceState && HandleDeviceMoveAction(eventArguments, eventType, item4, PositionOverStatus.Unknown))
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Called only from the legend branch of UserInteractiveDeviceMoved, where m_legendBox3DPie
        /// has already been checked as non-null. A null slice is ignored.
        /// </summary>
        private void _UpdatePieState(bool bState, PieSlice pieItem)
        {
            if (pieItem != null)
            {
                m_legendBox3DPie.OnSeriesTitleMouseMove(bState, pieItem);
            }
        }



        /// <summary>
        /// Offers a press in this order: the chart title (only if dragging is allowed), the scroll
        /// bars, the legend entries and the legend box, the annotations from last to first, the
        /// slice titles, and the first-ranked slice under the pick ray. If none consumes it, the
        /// pressed buttons may start a camera rotate or pan. The base result is ignored.
        /// </summary>
        protected override bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            if (m_owner == null)
            {
                return false;
            }
            base.DeviceButtonDown(eventArguments, eventType, chart);
            bool handleDeviceMoveAction = !m_bUserInteractiveDeviceIsOverGraph;
            var deviceCoords = m_chart.m_d2UserInteractiveDeviceEventCoord;
            int num = (int) deviceCoords.X;
            int num2 = (int) deviceCoords.Y;
            // The title takes part in presses only when it is visible, interactive and allows
            // dragging.
            if (m_chart.m_title != null && m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction && m_chart.m_title.m_bAllowDragging && HandleDeviceButtonDownAction(eventArguments, handleDeviceMoveAction, m_chart.m_title))
            {
                return true;
            }
            if (HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, handleDeviceMoveAction))
            {
                return true;
            }
            if (HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, handleDeviceMoveAction))
            {
                return true;
            }
            if (m_legendBox3DPie != null && m_legendBox3DPie.m_bVisible && m_legendBox3DPie.m_bUserInteraction)
            {
                // Inclusive test against the legend border rectangle: x equal to Right or y equal
                // to Bottom still counts as inside.
                if (num >= m_legendBox3DPie.m_borderRect.X && num <= m_legendBox3DPie.m_borderRect.Right && num2 >= m_legendBox3DPie.m_borderRect.Y && num2 <= m_legendBox3DPie.m_borderRect.Bottom)
                {
                    m_legendBox3DPie.mtxgb = null;
                    m_legendBox3DPie.mtxgc = null;
                    // With checkboxes shown the checkbox-aware hit test is used, otherwise the
                    // plain one. The first slice entry that reports a hit ends the press as
                    // handled.
                    if (m_legendBox3DPie.m_bShowCheckboxes && m_listPieItems != null)
                    {
                        foreach (PieSlice item in (IList<PieSlice>)m_listPieItems ?? new PieSlice[ 0 ])
                        {
                            if (((LegendBoxObject)item).HandleDeviceButtonClickedOnLegendBox(num, num2, m_legendBox3DPie, this))
                            {
                                return true;
                            }
                        }
                    }
                    else if (m_listPieItems != null)
                    {
                        foreach (PieSlice item2 in (IList<PieSlice>)m_listPieItems ?? new PieSlice[ 0 ])
                        {
                            if (((LegendBoxObject)item2).HandleDeviceButtonClickedOnLegendBoxNoCheckBox(num, num2, m_legendBox3DPie, this))
                            {
                                return true;
                            }
                        }
                    }
                }
                // Legend scroll bars and the box itself are tried even when the pointer is outside
                // the border rectangle.
                if (HandleDeviceButtonDownOnLegendBoxScrollBars(m_legendBox3DPie, eventArguments, eventType, handleDeviceMoveAction))
                {
                    return true;
                }
                if (HandleDeviceButtonDownAction(eventArguments, handleDeviceMoveAction, m_legendBox3DPie))
                {
                    return true;
                }
            }
            // Annotations are tried from the highest index down, matching the move handler.
            int num3 = (m_listAnnotations != null) ? m_listAnnotations.Count : 0;
            if (0 < num3)
            {
                for (int num4 = num3 - 1; 0 <= num4; num4--)
                {
                    ElvaRo.WPF.ChartingMVVM.Annotations.Annotation3DPie annotation = m_listAnnotations[ num4 ];
                    if (HandleDeviceButtonDownAction(eventArguments, handleDeviceMoveAction, annotation))
                    {
                        return true;
                    }
                }
            }
            if (m_listPieItems != null)
            {
                foreach (PieSlice item3 in (IList<PieSlice>)m_listPieItems ?? new PieSlice[ 0 ])
                {
                    if (HandleDeviceButtonDownAction(eventArguments, handleDeviceMoveAction, item3.m_title))
                    {
                        return true;
                    }
                }
            }
            // The ray is rebuilt for this press position and stored for later slice handling.
            m_pickRay = CreatePickRay(new SharpDX.Vector2(num, num2));
            object positionInAllPiesAbsolute = GetPositionInAllPiesAbsolute(num, num2, eventArguments.ButtonsState, m_pickRay);
            if (positionInAllPiesAbsolute is UserInteractiveObject && HandleDeviceButtonDownAction(eventArguments, handleDeviceMoveAction, positionInAllPiesAbsolute as UserInteractiveObject))
            {
                return true;
            }
            // Each button is checked against its own mapping in the zoom/pan options. For example,
            // a primary press with the left action set to Rotate starts a rotation.
            bool flag = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bool num5 = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Secondary);
            bool flag2 = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Tertiary);
            if (((flag && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3DPie.Rotate) || (num5 && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3DPie.Rotate)) || (flag2 && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3DPie.Rotate))
            {
                // Rotation start: the camera target, relative location, view and projection
                // matrices and the three rotation angles are saved as the starting state.
                RotateCamera(new Double2(num, num2), eventArguments.PointerId);
                m_userInteractiveDeviceLastPositionForTouch = new PointInt(num, num2);
                m_vPanZoomStartCamTarget = new SharpDX.Vector3((float)m_camera.m_target.m_dX, (float)m_camera.m_target.m_dY, (float)m_camera.m_target.m_dZ);
                m_vPanZoomStartCamLocation = m_camera.relativeViewPos;
                m_matPanZoomStartCamRotation = m_camera.matView;
                m_matPanZoomStartProjection = m_camera.matProjection;
                m_dCamRotationXOnStart = m_camera.m_dRotationX;
                m_dCamRotationYOnStart = m_camera.m_dRotationY;
                m_dCamRotationZOnStart = m_camera.m_dRotationZ;
            }
            // Pan start saves the same camera snapshot without the angles. Both blocks run if one
            // pressed button maps to Rotate and another to Pan.
            if (((flag && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3DPie.Pan) || (num5 && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3DPie.Pan)) || (flag2 && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3DPie.Pan))
            {
                m_userInteractiveDeviceAction = UserInteractiveDeviceButtonAction3D.Pan;
                m_userInteractiveDeviceLastPositionForTouch = new PointInt(num, num2);
                m_vPanZoomStartCamTarget = new SharpDX.Vector3((float)m_camera.m_target.m_dX, (float)m_camera.m_target.m_dY, (float)m_camera.m_target.m_dZ);
                m_vPanZoomStartCamLocation = m_camera.relativeViewPos;
                m_matPanZoomStartCamRotation = m_camera.matView;
                m_matPanZoomStartProjection = m_camera.matProjection;
            }
            // Returns false even when a rotation or pan has started.
            return false;
        }


        /// <summary>
        /// Unlike the down and up handlers, this one has no owner check. Each candidate gets the
        /// click through InteractiveDeviceStateChanged, and the first one left in a non-Idle state
        /// becomes m_mousedObject and ends the click.
        /// </summary>
        protected override bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            base.DeviceButtonClicked(eventArguments, eventType, chart);
            bool handleDeviceMoveAction = !m_bUserInteractiveDeviceIsOverGraph;
            var deviceCoords = m_chart.m_d2UserInteractiveDeviceEventCoord;
            int num = (int) deviceCoords.X;
            int num2 = (int) deviceCoords.Y;
            // The title is tested by its resulting interaction state rather than by a hit test
            // here.
            if (m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction)
            {
                m_chart.m_title.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, true, handleDeviceMoveAction, false);
                if (m_chart.m_title.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    m_mousedObject.Item = m_chart.m_title;
                    return true;
                }
            }
            if (HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, handleDeviceMoveAction))
            {
                return true;
            }
            if (HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, handleDeviceMoveAction))
            {
                return true;
            }
            if (m_legendBox3DPie != null && m_legendBox3DPie.m_bVisible && m_legendBox3DPie.m_bUserInteraction)
            {
                // Same inclusive border-rectangle test and the same checkbox and no-checkbox split
                // as in DeviceButtonDown.
                if (num >= m_legendBox3DPie.m_borderRect.X && num <= m_legendBox3DPie.m_borderRect.Right && num2 >= m_legendBox3DPie.m_borderRect.Y && num2 <= m_legendBox3DPie.m_borderRect.Bottom)
                {
                    m_legendBox3DPie.mtxgb = null;
                    m_legendBox3DPie.mtxgc = null;
                    if (m_legendBox3DPie.m_bShowCheckboxes && m_listPieItems != null)
                    {
                        foreach (PieSlice item in (IList<PieSlice>)m_listPieItems ?? new PieSlice[ 0 ])
                        {
                            if (((LegendBoxObject)item).HandleDeviceButtonClickedOnLegendBox(num, num2, m_legendBox3DPie, this))
                            {
                                return true;
                            }
                        }
                    }
                    else if (m_listPieItems != null)
                    {
                        foreach (PieSlice item2 in (IList<PieSlice>)m_listPieItems ?? new PieSlice[ 0 ])
                        {
                            if (((LegendBoxObject)item2).HandleDeviceButtonClickedOnLegendBoxNoCheckBox(num, num2, m_legendBox3DPie, this))
                            {
                                return true;
                            }
                        }
                    }
                }
                if (HandleDeviceButtonClickedOnLegendBoxScrollBars(m_legendBox3DPie, eventArguments, eventType, handleDeviceMoveAction))
                {
                    return true;
                }
                // The legend box itself gets the click when no entry or scroll bar took it.
                m_legendBox3DPie.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, handleDeviceMoveAction, false);
                if (m_legendBox3DPie.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    m_mousedObject.Item = m_legendBox3DPie;
                    return true;
                }
            }
            // Annotations from last to first; each one receives false for the last three flags of
            // the state change.
            for (int num3 = ((m_listAnnotations != null) ? m_listAnnotations.Count : 0) - 1; 0 <= num3; num3--)
            {
                ElvaRo.WPF.ChartingMVVM.Annotations.Annotation3DPie annotation = m_listAnnotations[ num3 ];
                annotation.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, false, false);
                if (annotation.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    m_mousedObject.Item = annotation;
                    // An annotation that keeps its state after the click becomes the only one that
                    // does: every other keeping annotation is cleared and its draw data freed. A
                    // single change notice follows if any were cleared.
                    if (annotation.m_bKeepCurrentState)
                    {
                        bool flag = false;
                        foreach (ElvaRo.WPF.ChartingMVVM.Annotations.Annotation3DPie annotation2 in m_listAnnotations)
                        {
                            if (annotation2 != annotation && annotation2.m_bKeepCurrentState)
                            {
                                annotation2.m_bKeepCurrentState = false;
                                annotation2.FreeDrawData(FreeDrawDataReason.None);
                                flag = true;
                            }
                        }
                        if (flag)
                        {
                            // ChildPropertyChanged with 0u frees the pie draw data, because the
                            // source is not a camera, and forwards the change.
                            ChildPropertyChanged(this, this, 0u);
                        }
                    }
                    return true;
                }
            }
            if (m_listPieItems != null)
            {
                foreach (PieSlice item3 in (IList<PieSlice>)m_listPieItems ?? new PieSlice[ 0 ])
                {
                    // Slice titles get the click with the same flags as the chart title.
                    ElvaRo.WPF.ChartingMVVM.Titles.SeriesTitle3D title = item3.m_title;
                    title.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, true, handleDeviceMoveAction, false);
                    if (title.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_mousedObject.Item = title;
                        return true;
                    }
                }
            }
            // The first-ranked slice receives the click together with the pick ray, and it becomes
            // m_mousedObject if that leaves it non-Idle.
            m_pickRay = CreatePickRay(new SharpDX.Vector2(num, num2));
            object positionInAllPiesAbsolute = GetPositionInAllPiesAbsolute(num, num2, eventArguments.ButtonsState, m_pickRay);
            if (positionInAllPiesAbsolute is UserInteractiveObject)
            {
                UserInteractiveObject userInteractiveObject = (UserInteractiveObject)positionInAllPiesAbsolute;
                if (userInteractiveObject is PieSlice)
                {
                    (userInteractiveObject as PieSlice).InteractiveDeviceStateChanged(eventArguments, eventType, m_pickRay, PositionOverStatus.IsOver);
                }
                if (userInteractiveObject.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    m_mousedObject.Item = userInteractiveObject;
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Every target gets the release, with no early return except for a legend entry hit.
        /// bRenderRequired and flag pass by reference through every release handler, and flag is
        /// the return value.
        /// </summary>
        protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Without an owner chart the release is reported as unhandled.
            if (m_owner == null)
            {
                return false;
            }
            bool handleDeviceMoveAction = !m_bUserInteractiveDeviceIsOverGraph;
            // Both values start here and may be changed by any of the handlers below. The slice
            // branch reads bRenderRequired.
            bool bRenderRequired = true;
            bool flag = false;
            var deviceCoords = m_chart.m_d2UserInteractiveDeviceEventCoord;
            int num = (int) deviceCoords.X;
            int num2 = (int) deviceCoords.Y;
            if (m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction)
            {
                HandleDeviceButtonUpAction(eventArguments, eventType, handleDeviceMoveAction, ref bRenderRequired, ref flag, m_chart.m_title);
            }
            // Scroll bars get the release unconditionally, unlike the title and the legend box,
            // which need to be visible and interactive.
            HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, handleDeviceMoveAction, ref bRenderRequired, ref flag);
            HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, handleDeviceMoveAction, ref bRenderRequired, ref flag);
            if (m_legendBox3DPie != null && m_legendBox3DPie.m_bVisible && m_legendBox3DPie.m_bUserInteraction)
            {
                if (num >= m_legendBox3DPie.m_borderRect.X && num <= m_legendBox3DPie.m_borderRect.Right && num2 >= m_legendBox3DPie.m_borderRect.Y && num2 <= m_legendBox3DPie.m_borderRect.Bottom)
                {
                    m_legendBox3DPie.mtxgb = null;
                    m_legendBox3DPie.mtxgc = null;
                    if (m_legendBox3DPie.m_bShowCheckboxes && m_listPieItems != null)
                    {
                        foreach (PieSlice item in (IList<PieSlice>)m_listPieItems ?? new PieSlice[ 0 ])
                        {
                            if (((LegendBoxObject)item).HandleDeviceButtonUpOnLegendBox(num, num2, m_legendBox3DPie, this))
                            {
                                // Explode toggles only when the release actually lands on the same
                                // legend item (mtxgb set by HandleDeviceButtonUpOnLegendBox). Both the
                                // field and the dependency property are updated so they stay in
                                // step.
                                if (m_legendBox3DPie.mtxgb != null)
                                {
                                    item.m_bExplode = !item.m_bExplode;
                                    item.SetCurrentValue(PieSlice.ExplodeProperty, item.m_bExplode);
                                }
                                return true;
                            }
                        }
                    }
                    else if (m_listPieItems != null)
                    {
                        foreach (PieSlice item2 in (IList<PieSlice>)m_listPieItems ?? new PieSlice[ 0 ])
                        {
                            if (((LegendBoxObject)item2).HandleDeviceButtonUpOnLegendBoxNoCheckboxes(num, num2, m_legendBox3DPie, this))
                            {
                                return true;
                            }
                        }
                    }
                }
                // The scroll bars and the legend box itself get the release even when the pointer
                // is outside the legend rectangle.
                HandleDeviceButtonUpOnLegendBoxScrollBars(m_legendBox3DPie, eventArguments, eventType, handleDeviceMoveAction, ref bRenderRequired, ref flag);
                HandleDeviceButtonUpAction(eventArguments, eventType, handleDeviceMoveAction, ref bRenderRequired, ref flag, m_legendBox3DPie);
            }
            int num3 = (m_listAnnotations != null) ? m_listAnnotations.Count : 0;
            if (0 < num3)
            {
                for (int num4 = num3 - 1; 0 <= num4; num4--)
                {
                    ElvaRo.WPF.ChartingMVVM.Annotations.Annotation3DPie annotation = m_listAnnotations[ num4 ];
                    // Annotations are all offered the release from last to first, with no early
                    // exit.
                    HandleDeviceButtonUpAction(eventArguments, eventType, handleDeviceMoveAction, ref bRenderRequired, ref flag, annotation);
                }
            }
            if (m_listPieItems != null)
            {
                foreach (PieSlice item3 in (IList<PieSlice>)m_listPieItems ?? new PieSlice[ 0 ])
                {
                    HandleDeviceButtonUpAction(eventArguments, eventType, handleDeviceMoveAction, ref bRenderRequired, ref flag, item3.m_title);
                }
            }
            // The first-ranked slice gets the release. If it reports a change it becomes the
            // moused object when none is set, and it is put back to Idle first when an earlier
            // handler had left bRenderRequired false.
            m_pickRay = CreatePickRay(new SharpDX.Vector2(num, num2));
            object positionInAllPiesAbsolute = GetPositionInAllPiesAbsolute(num, num2, eventArguments.ButtonsState, m_pickRay);
            if (positionInAllPiesAbsolute is UserInteractiveObject)
            {
                UserInteractiveObject userInteractiveObject = (UserInteractiveObject)positionInAllPiesAbsolute;
                bool flag2 = false;
                if (userInteractiveObject is PieSlice)
                {
                    flag2 = ((PieSlice)userInteractiveObject).InteractiveDeviceStateChanged(eventArguments, eventType, m_pickRay, PositionOverStatus.IsOver);
                }
                if (flag2)
                {
                    if (!bRenderRequired)
                    {
                        ViewBase.SetInteractiveObjectToIdle(userInteractiveObject);
                    }
                    if (m_mousedObject.Item == null)
                    {
                        m_mousedObject.Item = userInteractiveObject;
                    }
                    bRenderRequired = false;
                    flag = true;
                }
            }
            // Hits ranked behind the first (from index 1 of the list just refilled) are forced to
            // Idle, so a slice behind the front one keeps no interaction state from this release.
            int count = m_listPositionInPie.Count;
            if (1 < count)
            {
                for (int i = 1; i < count; i++)
                {
                    ViewBase.SetInteractiveObjectToIdle(m_listPositionInPie[i].UserInteractiveObject as UserInteractiveObject);
                }
            }
            return flag;
        }


        /// <summary>
        /// An object in an active interaction (neither Idle nor IdleOver) gets the wheel first and
        /// consumes it if it stays non-Idle. Otherwise the base view handles the wheel.
        /// </summary>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            bool handleDeviceMoveAction = !m_bUserInteractiveDeviceIsOverGraph;
            if (!m_bRotationInProgress && m_mousedObject.Item is UserInteractiveObject)
            {
                UserInteractiveObject userInteractiveObject = m_mousedObject.Item as UserInteractiveObject;
                if (userInteractiveObject.m_interactionState != UserInteractiveObject.InteractionState.IdleOver && userInteractiveObject.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    userInteractiveObject.InteractiveDeviceStateChanged(eventArguments, UserInteractiveDeviceEventType.WheelScrolled, PositionOverStatus.Unknown, false, handleDeviceMoveAction, false);
                    if (userInteractiveObject.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        return true;
                    }
                }
            }
            if (base.WheelScrolled(eventArguments, chart))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Slices use their own state update with the stored m_pickRay; any other object goes
        /// straight to the base. The slice's resulting state then decides the return value and
        /// m_mousedObject.
        /// </summary>
        internal override bool HandleDeviceMoveAction(UserInteractiveDeviceEventArgs deviceState, UserInteractiveDeviceEventType deviceEvent, UserInteractiveObject obj, PositionOverStatus sizeActionScheme)
        {
            bool result = false;
            if (obj is PieSlice)
            {
                (obj as PieSlice).InteractiveDeviceStateChanged(deviceState, deviceEvent, m_pickRay, sizeActionScheme);
            }
            else
            {
                return base.HandleDeviceMoveAction(deviceState, deviceEvent, obj, sizeActionScheme);
            }
            // Active states, or IdleOver on the object already moused, ask for a redraw and count
            // as handled. The object becomes moused only if none is set.
            if ((obj == m_mousedObject.Item && obj.m_interactionState == UserInteractiveObject.InteractionState.IdleOver) || obj.m_interactionState == UserInteractiveObject.InteractionState.Drag || obj.m_interactionState == UserInteractiveObject.InteractionState.Resize || obj.m_interactionState == UserInteractiveObject.InteractionState.Rotate || obj.m_interactionState == UserInteractiveObject.InteractionState.Selecting || obj.m_interactionState == UserInteractiveObject.InteractionState.ContextMenuSelecting || obj.m_interactionState == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting || obj.m_interactionState == UserInteractiveObject.InteractionState.Selected)
            {
                obj.m_bRefreshDraw = true;
                result = true;
                if (m_mousedObject.Item == null)
                {
                    m_mousedObject.Item = obj;
                }
            }
            else if (obj.m_interactionState == UserInteractiveObject.InteractionState.IdleOver || obj.m_interactionState == UserInteractiveObject.InteractionState.Release)
            {
                if (m_mousedObject.Item == null)
                {
                    m_mousedObject.Item = obj;
                }
                result = true;
            }
            else if (obj.m_interactionState == UserInteractiveObject.InteractionState.Idle && m_mousedObject.Item == obj)
            {
                if (obj is ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationBase)
                {
                    if (!(obj as ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationBase).m_bKeepCurrentState)
                    {
                        m_mousedObject.Item = null;
                    }
                }
                else
                {
                    m_mousedObject.Item = null;
                }
            }
            return result;
        }


        /// <summary>
        /// After the base reset, the pan action and rotation flag of the chart's pie view are
        /// cleared.
        /// </summary>
        internal override void ResetViewPanAndRotateState()
        {
            base.ResetViewPanAndRotateState();
            m_chart.m_viewPie3D.m_userInteractiveDeviceAction = UserInteractiveDeviceButtonAction3D.None;
            m_chart.m_viewPie3D.m_bRotationInProgress = false;
        }


        /// <summary>
        /// Ray-casts against every slice and returns the first hit after sorting by
        /// ComparisonOfCastedRays, or null when nothing is hit. The hits stay in
        /// m_listPositionInPie for DeviceButtonUp.
        /// </summary>
        internal object GetPositionInAllPiesAbsolute(int iScreenX, int iScreenY, ButtonState buttonState, SharpDX.Ray graphicsHitTestRay, bool positionAbsolute = false)
        {
            object result = null;
            if (m_listPositionInPie == null)
            {
                // Created on first use with room for 10 hits and cleared on later calls, so it
                // holds only this call's hits.
                m_listPositionInPie = new List<View3D.UserInteractiveObjectHitInfo3D>(10);
            }
            else
            {
                m_listPositionInPie.Clear();
            }
            // Reset to -1 before the loop. Each IsPositionOver call writes its own distance
            // through the out parameter before it is stored.
            float sourceDistance = -1f;
            if (m_listPieItems != null)
            {
                foreach (PieSlice item in (IList<PieSlice>)m_listPieItems ?? new PieSlice[ 0 ])
                {
                    // Each slice reports whether the screen point and ray are over it and at what
                    // distance, which is stored with the button state.
                    if (item.IsPositionOver(iScreenX, iScreenY, graphicsHitTestRay, out sourceDistance))
                    {
                        View3D.UserInteractiveObjectHitInfo3D item2 = default(View3D.UserInteractiveObjectHitInfo3D);
                        item2.UserInteractiveObject = item;
                        item2.HitDistance = sourceDistance;
                        item2.ButtonStates = buttonState;
                        m_listPositionInPie.Add(item2);
                    }
                }
            }
            if (m_listPositionInPie.Count > 0)
            {
                Comparison<View3D.UserInteractiveObjectHitInfo3D> comparison = View3D.View3D.ComparisonOfCastedRays;
                // Sorted with View3D.ComparisonOfCastedRays, and entry 0 becomes the result.
                m_listPositionInPie.Sort(comparison);
                result = m_listPositionInPie[ 0 ].UserInteractiveObject;
            }
            else
            {
                result = null;
            }
            return result;
        }



        /// <summary>
        /// Set pieceSize size
        /// </summary>
        /// <param name="size"></param>
        public void SetPieSize(float size)
        {
            // Sizes below 1 are raised to 1. Width and depth take the new size and the height
            // scales by the same ratio: from 150 x 25 x 150, a size of 300 gives ratio 2 and 300 x
            // 50 x 300.
            if (size < 1f)
            {
                size = 1f;
            }
            double num = (double)size / m_dimensions.m_dWidth;
            m_dimensions.m_dWidth = size;
            m_dimensions.m_dDepth = size;
            m_dimensions.m_dHeight *= num;
            // Dimension dependents are raised first. ChildPropertyChanged with 1024u then frees
            // the pie draw data, since the source is not a camera.
            m_dimensions.RaiseDependenciesInternally();
            ChildPropertyChanged(this, this, 1024u);
        }
        /// <summary>
        /// Get ZoomPanOptions instance
        /// </summary>
        /// <returns></returns>
        internal override View3D.ZoomPanOptions3DBase GetZoomPanOptions()
        {
            return m_zoomPanOptions;
        }

        /// <summary>
        /// Fetch all local axis vertices
        /// </summary>
        internal override List<SharpDX.Vector3> GetZoomToFitPoints()
        {
            // Adds, to the base points, points on each slice's outer rim at the top and bottom
            // faces, so zoom-to-fit covers the whole pie including exploded slices.
            List<SharpDX.Vector3> list = base.GetZoomToFitPoints();
            float num = (float)m_dimensions.m_dWidth;
            float num2 = (float)m_dimensions.m_dHeight;
            float num3 = (float)m_dimensions.m_dDepth;
            float num4 = num / 2f;
            float num5 = num3 / 2f;
            // The radius is the smaller half of width and depth: 75 for the default 150 x 150.
            float num6 = ((num4 < num5) ? num4 : num5);
            // Every angle is shifted by 90 degrees before sin and cos. num8 is the 10-degree step
            // in radians.
            double num7 = MathRoutines.DegreesAsRadians(90.0);
            double num8 = 0.17453292519943295;
            for (int i = 0; m_listPieItems != null && i < m_listPieItems.Count; i++)
            {
                // Slices with a NaN angle or an empty angle range add no points.
                if (!double.IsNaN(m_listPieItems[i].m_dAngleFrom) && !double.IsNaN(m_listPieItems[i].m_dAngleTo) && m_listPieItems[i].m_dAngleFrom != m_listPieItems[i].m_dAngleTo)
                {
                    float num9 = num6;
                    if (m_listPieItems[i].m_bExplode)
                    {
                        // An exploded slice's radius grows by ExplodePercent: 75 + 75 * 10 / 100 =
                        // 82.5.
                        num9 += (float)((double)num9 * m_dExplodePercent / 100.0);
                    }
                    double num10 = m_listPieItems[i].m_dAngleFrom;
                    double num11 = m_listPieItems[i].m_dAngleTo;
                    // The step count comes from the angle range, and the do-while runs one more
                    // pass than that, adding a top and a bottom point each pass. If AngleDiffRad
                    // gives 0.95 rad: 5 steps, 6 passes, 12 points, at y = 12.5 and -12.5 for
                    // height 25.
                    int num12 = (int)(MathRoutines.AngleDiffRad(num10, num11) / num8);
                    do
                    {
                        float num13 = (float)Math.Sin(num10 + num7);
                        float num14 = (float)Math.Cos(num10 + num7);
                        list.Add(new SharpDX.Vector3(num13 * num9, num2 / 2f, num14 * num9));
                        list.Add(new SharpDX.Vector3(num13 * num9, (0f - num2) / 2f, num14 * num9));
                        num10 += num8;
                        num12--;
                    }
                    while (0 <= num12);
                }
            }
            return list;
        }
        #endregion
        #region Internal methods

        /// <summary>
        /// Handle onPropertyChanged
        /// </summary>
        /// <param name="whatChanged"></param>
        internal override void ChildPropertyChanged(object changeSource, object chart, uint whatChanged, string nameProperty = "")
        {
            // Any change not coming from the camera frees the pie draw data, so camera moves keep
            // the meshes. The base is always called with this view as the source.
            if (!(changeSource is View3D.Camera3D))
            {
                FreePieDrawData();
            }
            base.ChildPropertyChanged(this, chart, whatChanged, nameProperty);
        }
        /// <summary>
        /// Re-parents the zoom options, material, legend box, every slice and every annotation to
        /// this view and ORs their results. The result is also true when the annotation or slice
        /// count differs from the stored one.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt toChart)
        {
            bool flag = base.SetSubNodeOwners(toChart);
            if (m_zoomPanOptions != null)
            {
                flag |= m_zoomPanOptions.SetSubNodeOwners(this);
            }
            if (m_material != null)
            {
                flag |= m_material.SetSubNodeOwners(this);
            }
            if (m_legendBox3DPie != null)
            {
                flag |= m_legendBox3DPie.SetSubNodeOwners(this);
            }
            if (m_listPieItems != null)
            {
                foreach (PieSlice item in (IList<PieSlice>)m_listPieItems ?? new PieSlice[ 0 ])
                {
                    if (item != null)
                    {
                        flag |= item.SetSubNodeOwners(this);
                    }
                }
            }
            if (m_listAnnotations != null)
            {
                foreach (ElvaRo.WPF.ChartingMVVM.Annotations.Annotation3DPie item2 in (IList<ElvaRo.WPF.ChartingMVVM.Annotations.Annotation3DPie>)m_listAnnotations ?? new ElvaRo.WPF.ChartingMVVM.Annotations.Annotation3DPie[ 0 ])
                {
                    if (item2 != null)
                    {
                        flag |= item2.SetSubNodeOwners(this);
                    }
                }
            }
            int num = ((m_listAnnotations != null) ? m_listAnnotations.Count : 0);
            // The annotation count is stored here. Going from 2 to 3 annotations returns true
            // once, and false on the next call if nothing else changed.
            if (m_iPrevAnnotationCount != num)
            {
                flag = true;
                m_iPrevAnnotationCount = num;
            }
            // The slice count is only compared, not stored, so a change keeps being reported until
            // FetchPieItemAmount updates m_iPrevPieItemCount.
            if (m_iPrevPieItemCount != ((m_listPieItems != null) ? m_listPieItems.Count : 0))
            {
                flag = true;
            }
            return flag;
        }

        #endregion


        #region "CameraViewChanged event"
        /// <summary>
        /// Handler arguments are the camera, this view and the owner chart, in the order
        /// RaiseCameraViewChangedEvent builds them.
        /// </summary>
        [Description("Delegate for CameraViewChanged event")]
        public delegate void CameraViewChangedHandler(ElvaRo.WPF.ChartingMVVM.Views.View3D.Camera3D newCameraViewPoint, ViewPie3D view, LightningChart chart);
        [Description("Camera viewpoint has changed")]
        public event CameraViewChangedHandler CameraViewChanged
        {
            add
            {
                // Lock-free add: combine with the current list, publish with CompareExchange, and
                // retry if another thread replaced the list in between.
                CameraViewChangedHandler cameraViewChangedHandler = m_cameraViewChanged;
                CameraViewChangedHandler value2;
                do
                {
                    value2 = cameraViewChangedHandler;
                    CameraViewChangedHandler value3 = (CameraViewChangedHandler)Delegate.Combine(value2, value);
                    cameraViewChangedHandler = Interlocked.CompareExchange(ref m_cameraViewChanged, value3, value2);
                }
                while (((object)cameraViewChangedHandler) != value2);
            }
            remove
            {
                // Lock-free remove with the same compare-and-retry loop as add.
                CameraViewChangedHandler cameraViewChangedHandler = m_cameraViewChanged;
                CameraViewChangedHandler value2;
                do
                {
                    value2 = cameraViewChangedHandler;
                    CameraViewChangedHandler value3 = (CameraViewChangedHandler)Delegate.Remove(value2, value);
                    cameraViewChangedHandler = Interlocked.CompareExchange(ref m_cameraViewChanged, value3, value2);
                }
                while (((object)cameraViewChangedHandler) != value2);
            }
        }
        #endregion
        #region "DimensionsChanged event"
        /// <summary>
        /// Handler arguments are width, height, depth, this view and the owner chart, in the order
        /// RaiseDimensionsChangedEvent builds them.
        /// </summary>
        [Description("Delegate for DimensionsChanged event")]
        public delegate void DimensionsChangedHandler(double newWidth, double newHeight, double newDepth, ViewPie3D view, LightningChart chart);
        [Description("Dimensions have changed")]
        public event DimensionsChangedHandler DimensionsChanged
        {
            add
            {
                // Same compare-and-retry add as CameraViewChanged, on the dimensions list.
                DimensionsChangedHandler dimensionsChangedHandler = m_dimensionsChanged;
                DimensionsChangedHandler value2;
                do
                {
                    value2 = dimensionsChangedHandler;
                    DimensionsChangedHandler value3 = (DimensionsChangedHandler)Delegate.Combine(value2, value);
                    dimensionsChangedHandler = Interlocked.CompareExchange(ref m_dimensionsChanged, value3, value2);
                }
                while (((object)dimensionsChangedHandler) != value2);
            }
            remove
            {
                // Same compare-and-retry remove, on the dimensions list.
                DimensionsChangedHandler dimensionsChangedHandler = m_dimensionsChanged;
                DimensionsChangedHandler value2;
                do
                {
                    value2 = dimensionsChangedHandler;
                    DimensionsChangedHandler value3 = (DimensionsChangedHandler)Delegate.Remove(value2, value);
                    dimensionsChangedHandler = Interlocked.CompareExchange(ref m_dimensionsChanged, value3, value2);
                }
                while (((object)dimensionsChangedHandler) != value2);
            }
        }
        #endregion
        #region OnDeserialized method
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Runtime serialization skips m_lockObject, so it is recreated here. Without it, the
            // lock statement in _UpdatePieSum would throw on a null object.
            m_lockObject = new object();
        }
        #endregion


        #region Raise event methods

        protected override void RaiseCameraViewChangedEvent()
        {
            // Raised through the chart only when there are subscribers.
            if (m_cameraViewChanged != null)
            {
                m_chart.RaiseEvent(m_cameraViewChanged, new object[] { m_camera, this, m_owner });
            }
        }


        protected override void RaiseDimensionsChangedEvent()
        {
            // Passes the current width, height and depth from m_dimensions, boxed into the
            // argument array.
            if (m_dimensionsChanged != null)
            {
                m_chart.RaiseEvent(m_dimensionsChanged, new object[] { m_dimensions.m_dWidth, m_dimensions.m_dHeight, m_dimensions.m_dDepth, this, m_owner });
            }
        }
        #endregion


        /// <summary>
        /// Fetch amount of pie items
        /// </summary>
        /// <returns></returns>
        internal bool FetchPieItemAmount()
        {
            // Returns whether the slice count changed since the previous call and stores the new
            // count. Going 3 then 5 returns true, and a second call at 5 returns false. A null
            // collection counts as 0.
            int num = ((m_listPieItems != null) ? m_listPieItems.Count : 0);
            bool result = m_iPrevPieItemCount != num;
            m_iPrevPieItemCount = num;
            return result;
        }




        /// <summary>
        /// Initialize rendering
        /// </summary>
        /// <param name="iiWidth"></param>
        /// <param name="iiHeight"></param>
        internal override void SizeChanged(int iiWidth, int iiHeight)
        {
            // Projection scaling is recomputed for the new size before the pie draw data is freed.
            base.SizeChanged(iiWidth, iiHeight);
            CalcCameraProjectionScaling();
            FreePieDrawData();
        }




        /// <summary>
        /// Lays out the pie legend box for one frame (the chart's pie pass draws it). The layout members: row height
        /// amzlh, row count amzlg, column width amzlj, column count amzli, position and size amvmf/amzlc/amzld/amzle,
        /// bounds amzlf. LegendBoxLayoutUtils.UpdateMouseActivePosition places the box.
        /// </summary>
        internal global::tasql anazk(float dpiCoeff, LightningChart.TextMeasureHandler measureString)
        {
            // Layout needs the owner chart's client size, so with no LanneRen owner no specs are
            // produced.
            if (!(m_owner is LightningChart chart)) return null;

            // The tallest series title text among all slices, shown in the legend or not, sets the
            // title height given to the specs.
            LegendBoxBase lb = m_legendBox3DPie;
            int iTitleH = 0;

            foreach(PieSlice slice in (IEnumerable<PieSlice>)m_listPieItems ?? Array.Empty<PieSlice>())
            {
                int h = LegendBoxRenderingSpecsBase.TextHeight(m_legendBox3DPie.m_fontSeriesTitle, measureString, slice.m_title.m_strTitleText);

                if(iTitleH < h)
                {
                    iTitleH = h;
                }
            }

            // The specs object is built from the legend box, text measurer, DPI factor and title
            // height. The branches below fill in its column width, column count and row count.
            global::tasql lrs = new global::tasql(m_legendBox3DPie, measureString, dpiCoeff, iTitleH);

            // Horizontal layouts: one column per slice shown in the legend and a single row. The
            // column width comes from fSeriesLBWidth after each visible title has been measured
            // into the specs.
            if (lb.m_layout == LegendBoxLayout.Horizontal || lb.m_layout == LegendBoxLayout.HorizontalRowSpan)
            {
                int nVisibleSeries = 0;

                if (m_listPieItems != null)
                {
                    foreach (PieSlice slice in m_listPieItems)
                    {
                        ElvaRo.WPF.ChartingMVVM.Titles.SeriesTitle3DBase t = slice.m_title;
                        if (slice.m_bShowInLegendBox)
                        {
                            nVisibleSeries++;
                            UpdateRenderingSpecsForSeriesLBWidthFromSeriesTitle(
                                measureString: measureString,
                                legendBox: lb,
                                specs: lrs,
                                text: t.m_strTitleText);
                        }
                    }
                }

                lrs.amzlj = (int)lrs.fSeriesLBWidth;
                lrs.amzli = nVisibleSeries;
                lrs.amzlg = 1;

                // Row span applies only when the columns overflow the client width. With column
                // width 100, 7 visible entries and client width 300: 700 > 300, rows =
                // ceil(700/300) = 3, columns = floor(7/3) = 2, and the rows grow to 4 so 2 x 4
                // covers 7.
                if (lrs.amzlj * nVisibleSeries > chart.m_iClientSizeW && lb.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    lrs.amzlg = (int)Math.Ceiling(lrs.amzlj * (float)nVisibleSeries / chart.m_iClientSizeW);

                    // Rows are capped at the entry count, so the column count below stays at least
                    // 1.
                    if (lrs.amzlg > nVisibleSeries)
                    {
                        lrs.amzlg = nVisibleSeries;
                    }

                    lrs.amzli = (int)Math.Floor((float)nVisibleSeries / lrs.amzlg);

                    // The growth loop runs only with at least one column, so it always ends.
                    if (0 < lrs.amzli)
                    {
                        while (lrs.amzli * lrs.amzlg < nVisibleSeries)
                        {
                            lrs.amzlg++;
                        }
                    }
                }
            }
            else if (lb.m_layout == LegendBoxLayout.Vertical || lb.m_layout == LegendBoxLayout.VerticalColumnSpan)
            {
                // Vertical layouts: each visible entry adds one row height (amzlh) to the total
                // height.
                int iVisibleSeriesHeight = 0;

                if (m_listPieItems != null)
                {
                    foreach (PieSlice slice in m_listPieItems)
                    {
                        ElvaRo.WPF.ChartingMVVM.Titles.SeriesTitle3DBase t = slice.m_title;
                        if (slice.m_bShowInLegendBox)
                        {
                            UpdateRenderingSpecsForSeriesLBWidthFromSeriesTitle(
                                measureString: measureString,
                                legendBox: lb,
                                specs: lrs,
                                text: t.m_strTitleText);
                            iVisibleSeriesHeight += lrs.amzlh;
                        }
                    }
                }

                if(lb.m_bShowCheckboxes)
                {
                    // Checkboxes widen each column by the box size plus twice its border width.
                    lrs.fSeriesLBWidth += lb.m_iLegendBoxCheckBoxSize + lb.m_iLegendBoxCheckBoxBorderWidth * 2;
                }

                int iCategoryAndSeriesAreaH = iVisibleSeriesHeight;
                // The column width is the wider of the measured series width and
                // iCategoryWidthMax.
                lrs.amzlj = Math.Max((int)lrs.fSeriesLBWidth, lrs.iCategoryWidthMax);
                // Rows = total height / row height; 10 entries of height 20 give 10 rows.
                lrs.amzlg = (int)((float)iVisibleSeriesHeight / lrs.amzlh);

                // Column span applies only when the total height exceeds the client height. With a
                // total of 200 and client height 90: columns = ceil(200/90) = 3, rows = (200/3)/20
                // = 3, and the columns grow to 4 so 4 x 3 covers 10 entries.
                if (iCategoryAndSeriesAreaH > chart.m_iClientSizeH &&
                    lb.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    // Possibly create more columns, where it is not possible to have all in one column.
                    lrs.amzli = (int)Math.Ceiling((float)iCategoryAndSeriesAreaH / chart.m_iClientSizeH);
                    lrs.amzlg = (int)(((float)iCategoryAndSeriesAreaH / lrs.amzli) / lrs.amzlh);

                    // The growth loop runs only with at least one row, so it always ends.
                    if (0 < lrs.amzlg)
                    {
                        while (lrs.amzli * lrs.amzlg < iVisibleSeriesHeight / lrs.amzlh)
                        {
                            lrs.amzli++;
                        }
                    }
                }
            }

            // Creates rectangle, dependant on the position and current columnCount/rowCount.
            LegendBoxLayoutUtils.UpdateMouseActivePosition(chart, m_legendBox3DPie,
                lrs.amzlj, lrs.amzli, lrs.amzlh, lrs.amzlg,
                out lrs.amvmf, out lrs.amzlc, out lrs.amzld, out lrs.amzle, lrs.amzlf);

            // The position and size fields are filled by UpdateMouseActivePosition just above.
            return lrs;
        }

        public override string ToString()
        {
            return "ViewPie3D";
        }
        #region Interface

        #region Pie
        #region Property changed callbacks
        /// <summary>
        /// The style, explode, donut, values, thickness, rounding, start angle, lighting, material
        /// and legend callbacks invalidate with 1024u. The title style, number format, annotations
        /// and zoom option callbacks use 0u.
        /// </summary>
        internal static void _pieStyle_PropertyChanged(DependencyObject sourceDp, DependencyPropertyChangedEventArgs e)
        {
            if (sourceDp == null)
            {
                return;
            }
            ViewPie3D viewPie35 = (ViewPie3D)sourceDp;
            PieStyle3D vpp = (PieStyle3D)e.NewValue;
            // The field is written and the chart invalidated only when the style really changes.
            if (viewPie35.m_enumPieStyle != vpp)
            {
                viewPie35.m_enumPieStyle = vpp;
                viewPie35.InvalidateChart(1024u, null);
            }
        }
        ////////////////////////////////////
        internal static void _explodePercent_PropertyChanged(DependencyObject sourceDp, DependencyPropertyChangedEventArgs e)
        {
            if (sourceDp == null)
            {
                return;
            }
            ViewPie3D viewPie34 = (ViewPie3D)sourceDp;
            double num3 = (double)e.NewValue;
            // The value is compared before storing, so setting the same explode percent does not
            // invalidate.
            if (viewPie34.m_dExplodePercent != num3)
            {
                viewPie34.m_dExplodePercent = num3;
                viewPie34.InvalidateChart(1024u, null);
            }
        }
        ////////////////////////////////////
        internal static void _donutInnerPercent_PropertyChanged(DependencyObject sourceDp, DependencyPropertyChangedEventArgs e)
        {
            if (sourceDp == null)
            {
                return;
            }
            ViewPie3D viewPie33 = (ViewPie3D)sourceDp;
            double num2 = (double)e.NewValue;
            // The value arrives already clamped to 0..100 and is stored only on a change.
            if (viewPie33.m_dDonutInnerPercent != num2)
            {
                viewPie33.m_dDonutInnerPercent = num2;
                viewPie33.InvalidateChart(1024u, null);
            }
        }
        ////////////////////////////////////
        internal static void _pieList_PropertyChanged(DependencyObject sourceDp, DependencyPropertyChangedEventArgs e)
        {
            if (sourceDp == null)
            {
                return;
            }
            ViewPie3D viewPie32 = sourceDp as ViewPie3D;
            PieSliceCollection pieSliceCollection = e.NewValue as PieSliceCollection;
            PieSliceCollection chartObjects = e.OldValue as PieSliceCollection;
            // Only a different collection is processed. The field is switched first, the old
            // collection loses its owner and change hook, the new one gets both and each of its
            // slices is re-parented, then the sum is rebuilt.
            if (chartObjects != pieSliceCollection)
            {
                viewPie32.m_listPieItems = pieSliceCollection;
                if (chartObjects != null)
                {
                    chartObjects.Owner.Target = null;
                    chartObjects.UnHookCollectionChangedHandler();
                }
                if (pieSliceCollection != null)
                {
                    pieSliceCollection.Owner.Target = viewPie32;
                    pieSliceCollection.HookCollectionChangedHandler();
                    foreach (PieSlice item in pieSliceCollection)
                    {
                        item.SetSubNodeOwners(viewPie32);
                    }
                }
                // _UpdatePieSum also frees the draw data when the new collection has any non-null
                // slice.
                viewPie32._UpdatePieSum();
                viewPie32.InvalidateChart(1024u, null);
            }
        }
        ////////////////////////////////////
        internal static void _pieThickness_PropertyChanged(DependencyObject sourceDp, DependencyPropertyChangedEventArgs e)
        {
            if (sourceDp == null)
            {
                return;
            }
            ViewPie3D viewPie31 = (ViewPie3D)sourceDp;
            double num = (double)e.NewValue;
            // There is no change check: the height always takes the coerced Thickness, and the
            // Height property of the dimensions is synced with SetCurrentValue, which keeps any
            // binding on it.
            viewPie31.m_dimensions.m_dHeight = num;
            viewPie31.m_dimensions.SetCurrentValue(SizeDoubleXYZ.HeightProperty, viewPie31.m_dimensions.m_dHeight);
            viewPie31.InvalidateChart(1024u, null);
        }
        ////////////////////////////////////
        internal static void _titlesStyle_PropertyChanged(DependencyObject sourceDp, DependencyPropertyChangedEventArgs e)
        {
            if (sourceDp == null)
            {
                return;
            }
            ViewPie3D viewPie30 = (ViewPie3D)sourceDp;
            // No equality check; the new title style is stored and the chart invalidated with 0u.
            viewPie30.m_titlesStyle = (PieTitleStyle)e.NewValue;
            viewPie30.InvalidateChart(0u, null);
        }
        ////////////////////////////////////
        internal static void _titlesNumberFormat_PropertyChanged(DependencyObject sourceDp, DependencyPropertyChangedEventArgs e)
        {
            if (sourceDp == null)
            {
                return;
            }
            ViewPie3D viewPie29 = (ViewPie3D)sourceDp;
            // The format string is stored as given, and the chart is invalidated with 0u.
            viewPie29.m_strTitlesNumberFormat = (string)e.NewValue;
            viewPie29.InvalidateChart(0u, null);
        }
        ////////////////////////////////////
        internal static void _pieRounding_PropertyChanged(DependencyObject sourceDp, DependencyPropertyChangedEventArgs e)
        {
            if (sourceDp == null)
            {
                return;
            }
            ViewPie3D viewPie28 = (ViewPie3D)sourceDp;
            double num = (double)e.NewValue;
            // The value arrives already clamped to 0..100 by _donutInnerPercent_Coerce, which
            // RoundingProperty registers.
            viewPie28.m_dRoundingPercentage = num;
            viewPie28.InvalidateChart(1024u, null);
        }
        ////////////////////////////////////
        internal static void _pieFirstStartAngle_PropertyChanged(DependencyObject sourceDp, DependencyPropertyChangedEventArgs e)
        {
            if (sourceDp == null)
            {
                return;
            }
            ViewPie3D viewPie27 = (ViewPie3D)sourceDp;
            // The angle is stored as given; no normalisation happens here.
            viewPie27.m_dStartAngle = (double)e.NewValue;
            viewPie27.InvalidateChart(1024u, null);
        }
        ////////////////////////////////////
        internal static void _pieLightingScheme_PropertyChanged(DependencyObject sourceDp, DependencyPropertyChangedEventArgs e)
        {
            if (sourceDp == null)
            {
                return;
            }
            ViewPie3D viewPie26 = (ViewPie3D)sourceDp;
            viewPie26.m_lightingScheme = (LightingScheme)e.NewValue;
            // The predefined lights for the scheme are applied before invalidating.
            viewPie26.SetPredefinedLightingScheme(viewPie26.m_lightingScheme);
            viewPie26.InvalidateChart(1024u, null);
        }
        ////////////////////////////////////
        internal static void _pieAnnotationList_PropertyChanged(DependencyObject sourceDp, DependencyPropertyChangedEventArgs e)
        {
            if (sourceDp == null)
            {
                return;
            }
            ViewPie3D viewPie25 = sourceDp as ViewPie3D;
            Annotation3DPieCollection annotation3DPieCollection = e.NewValue as Annotation3DPieCollection;
            Annotation3DPieCollection chartObjects = e.OldValue as Annotation3DPieCollection;
            // Same swap as the Values callback: the field is switched, the old collection is
            // released and unhooked, and the new one is owned and hooked with each annotation
            // re-parented. No sum is involved.
            if (chartObjects != annotation3DPieCollection)
            {
                viewPie25.m_listAnnotations = annotation3DPieCollection;
                if (chartObjects != null)
                {
                    chartObjects.Owner.Target = null;
                    chartObjects.UnHookCollectionChangedHandler();
                }
                if (annotation3DPieCollection != null)
                {
                    annotation3DPieCollection.Owner.Target = viewPie25;
                    annotation3DPieCollection.HookCollectionChangedHandler();
                    foreach (ElvaRo.WPF.ChartingMVVM.Annotations.Annotation3DPie item in annotation3DPieCollection)
                    {
                        item.SetSubNodeOwners(viewPie25);
                    }
                }
                viewPie25.InvalidateChart(0u, null);
            }
        }
        ////////////////////////////////////
        internal static void _pieMaterial_PropertyChanged(DependencyObject sourceDp, DependencyPropertyChangedEventArgs e)
        {
            if (sourceDp == null)
            {
                return;
            }
            ViewPie3D viewPie24 = (ViewPie3D)sourceDp;
            // A null material is replaced by a default inside _SetPieMaterial before invalidating.
            viewPie24._SetPieMaterial((MaterialPie3D)e.NewValue);
            viewPie24.InvalidateChart(1024u, null);
        }
        ////////////////////////////////////
        internal static void _3dPieLegend_PropertyChanged(DependencyObject sourceDp, DependencyPropertyChangedEventArgs e)
        {
            if (sourceDp == null)
            {
                return;
            }
            ViewPie3D viewPie23 = (ViewPie3D)sourceDp;
            // A null legend box is stored as null and the chart still invalidates.
            viewPie23._SetPieLegend3DPie((LegendBoxPie3D)e.NewValue);
            viewPie23.InvalidateChart(1024u, null);
        }
        ////////////////////////////////////
        internal static void _zoomPanOptions_PropertyChanged(DependencyObject sourceDp, DependencyPropertyChangedEventArgs e)
        {
            if (sourceDp == null)
            {
                return;
            }
            ViewPie3D viewPie22 = (ViewPie3D)sourceDp;
            ZoomPanOptionsPie3D zoomPanOptionsPie3D = (ZoomPanOptionsPie3D)e.NewValue;
            // Returns early for the same non-null instance, which happens when
            // _viewPie3D_InitZoomPanOptions publishes the object it has just stored. Null passes
            // through and is replaced by a default.
            if (viewPie22.m_zoomPanOptions == zoomPanOptionsPie3D && zoomPanOptionsPie3D != null)
            {
                return;
            }
            viewPie22._ChangeZoomPanOptions(zoomPanOptionsPie3D);
            viewPie22.InvalidateChart(0u, null);
        }

        #endregion 
        #region Property coerce callbacks

        internal static object _explodePercent_Coerce(DependencyObject sourceDp, object value)
        {
            // A negative explode percent is raised to 0; there is no upper bound.
            double num = (double)value;
            if (num < 0.0)
            {
                num = 0.0;
            }
            return num;
        }
        ////////////////////////////////////


        internal static object _donutInnerPercent_Coerce(DependencyObject sourceDp, object value)
        {
            // Clamps to 0..100: -5 gives 0 and 130 gives 100. RoundingProperty reuses this
            // callback.
            double num = (double)value;
            if (num < 0.0)
            {
                num = 0.0;
            }
            else if (100.0 < num)
            {
                num = 100.0;
            }
            return num;
        }
        ////////////////////////////////////


        internal static object _pieThickness_Coerce(DependencyObject sourceDp, object value)
        {
            // Negative thickness becomes 0, so the height written by _pieThickness_PropertyChanged
            // is never negative.
            double num = (double)value;
            if (num < 0.0)
            {
                num = 0.0;
            }
            return num;
        }

        #endregion 
        #region Dependency properties
        /// <summary>
        /// Pie style property
        /// </summary>
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style", typeof(PieStyle3D), typeof(ViewPie3D), new PropertyMetadata(PieStyle3D.Pie, _pieStyle_PropertyChanged));
        
        /// <summary>
        /// Pie explode percent property
        /// </summary>
        public static readonly DependencyProperty ExplodePercentsProperty = ChartNode.RegisterDependencyProperty<double, ViewPie3D>("ExplodePercent", 10.0, _explodePercent_PropertyChanged, _explodePercent_Coerce, null);
        /// <summary>
        /// Pie donut diameter percent property
        /// </summary>
        public static readonly DependencyProperty DonutInnerPercentsProperty = ChartNode.RegisterDependencyProperty<double, ViewPie3D>("DonutInnerPercent", 50.0, _donutInnerPercent_PropertyChanged, _donutInnerPercent_Coerce, null);
        /////////////////////////////////////

        /// <summary>
        /// Pie list property
        /// </summary>
        public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register("Values", typeof(PieSliceCollection), typeof(ViewPie3D), new PropertyMetadata(null, _pieList_PropertyChanged));
        /////////////////////////////////////
        /// <summary>
        /// Thickness property
        /// </summary>
        public static readonly DependencyProperty ThicknessProperty = ChartNode.RegisterDependencyProperty<double, ViewPie3D>("Thickness", 25.0, _pieThickness_PropertyChanged, _pieThickness_Coerce, null);
        /////////////////////////////////////
        /// <summary>
        /// Pie titles style property
        /// </summary>
        public static readonly DependencyProperty TitlesStyleProperty = DependencyProperty.Register("TitlesStyle", typeof(PieTitleStyle), typeof(ViewPie3D), new PropertyMetadata(PieTitleStyle.Titles, _titlesStyle_PropertyChanged));
        /////////////////////////////////////
        /// <summary>
        /// Pie titles number format property
        /// </summary>
        public static readonly DependencyProperty TitlesNumberFormatProperty = DependencyProperty.Register("TitlesNumberFormat", typeof(string), typeof(ViewPie3D), new PropertyMetadata("0.0", _titlesNumberFormat_PropertyChanged));
        /////////////////////////////////////
        /// <summary>
        /// Pie rounding percentage property
        /// </summary>
        public static readonly DependencyProperty RoundingProperty = ChartNode.RegisterDependencyProperty<double, ViewPie3D>("Rounding", 5.0, _pieRounding_PropertyChanged, _donutInnerPercent_Coerce, null);
        /// <summary>
        /// Pie first item start angle property
        /// </summary>
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register("StartAngle", typeof(double), typeof(ViewPie3D), new PropertyMetadata(0.0, _pieFirstStartAngle_PropertyChanged));
        /// <summary>
        /// Lighting scheme property
        /// </summary>
        public static readonly DependencyProperty LightingSchemeProperty = DependencyProperty.Register("LightingScheme", typeof(LightingScheme), typeof(ViewPie3D), new PropertyMetadata(LightingScheme.DirectionalFromCamera, _pieLightingScheme_PropertyChanged));
        /////////////////////////////////////
        /// <summary>
        /// Pie annotations list property
        /// </summary>
        public static readonly DependencyProperty AnnotationsProperty = DependencyProperty.Register("Annotations", typeof(Annotation3DPieCollection), typeof(ViewPie3D), new PropertyMetadata(null, _pieAnnotationList_PropertyChanged));
        /// <summary>
        /// Pie material property
        /// </summary>
        public static readonly DependencyProperty MaterialProperty = DependencyProperty.Register("Material", typeof(MaterialPie3D), typeof(ViewPie3D), new PropertyMetadata(null, _pieMaterial_PropertyChanged));
        /////////////////////////////////////
        /// <summary>
        /// 3D Pie legend box property
        /// </summary>
        public static readonly DependencyProperty LegendBox3DPieProperty = DependencyProperty.Register("LegendBox3DPie", typeof(LegendBoxPie3D), typeof(ViewPie3D), new PropertyMetadata(null, _3dPieLegend_PropertyChanged));
        /////////////////////////////////////
        /// <summary>
        /// Zoom pan options property
        /// </summary>
        public static readonly DependencyProperty ZoomPanOptionsProperty = DependencyProperty.Register("ZoomPanOptions", typeof(ZoomPanOptionsPie3D), typeof(ViewPie3D), new PropertyMetadata(null, _zoomPanOptions_PropertyChanged));
        #endregion 
        #region Exported property definitions
        /// <summary>
        /// Gets or sets 3D pie draw style
        /// </summary>
        [Description("Gets or sets 3D pie draw style. This is a dependency property.")]
        [DefaultValue(PieStyle3D.Pie)]
        public PieStyle3D Style
        {
            get
            {
                // Reads the dependency property; m_enumPieStyle is what the rest of the view
                // reads.
                return (PieStyle3D)GetValue(StyleProperty);
            }
            set
            {
                SetValue(StyleProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets explode percent
        /// </summary>
        [Description("Gets or sets explode percent. This is a dependency property.")]
        [DefaultValue(typeof(double), "10")]
        public double ExplodePercents
        {
            get
            {
                // Values set here pass _explodePercent_Coerce, so -3 reads back as 0.
                return (double)GetValue(ExplodePercentsProperty);
            }
            set
            {
                SetValue(ExplodePercentsProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets donut inner diameter, in percents
        /// </summary>
        [Description("Gets or sets donut inner diameter, in percents. This is a dependency property.")]
        [DefaultValue(typeof(double), "50")]
        public double DonutInnerPercents
        {
            get
            {
                return (double)GetValue(DonutInnerPercentsProperty);
            }
            set
            {
                SetValue(DonutInnerPercentsProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets pie values collection.
        /// </summary>
        [Description("Gets or sets pie slice values. This is a dependency property.")]
        public PieSliceCollection Values
        {
            get
            {
                // The as-cast returns null when no PieSliceCollection is set.
                return GetValue(ValuesProperty) as PieSliceCollection;
            }
            set
            {
                SetValue(ValuesProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets 3D pie thickness in machine units
        /// </summary>
        [Description("Gets or sets pie thickness. This is a dependency property.")]
        [DefaultValue(typeof(double), "25")]
        public double Thickness
        {
            get
            {
                // A negative value set here reads back as 0 after coercion, and the same value
                // lands in the dimensions height.
                return (double)GetValue(ThicknessProperty);
            }
            set
            {
                SetValue(ThicknessProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets title style
        /// </summary>
        [Description("Gets or sets titles style. This is a dependency property.")]
        [DefaultValue(PieTitleStyle.Titles)]
        public PieTitleStyle TitlesStyle
        {
            get
            {
                return (PieTitleStyle)GetValue(TitlesStyleProperty);
            }
            set
            {
                SetValue(TitlesStyleProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets number formatting string used when a numeric titles style is selected
        /// </summary>
        [Description("Gets or sets number formatting string used when a numeric titles style is selected. This is a dependency property.")]
        [DefaultValue("0.0")]
        public string TitlesNumberFormat
        {
            get
            {
                return (string)GetValue(TitlesNumberFormatProperty);
            }
            set
            {
                SetValue(TitlesNumberFormatProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets edge rounding percentage
        /// </summary>
        [Description("Gets or sets edge rounding percentage. This is a dependency property.")]
        [DefaultValue(typeof(double), "5")]
        public double Rounding
        {
            get
            {
                // Reads back clamped to 0..100, for example 150 becomes 100.
                return (double)GetValue(RoundingProperty);
            }
            set
            {
                SetValue(RoundingProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets pie first item start angle
        /// </summary>
        [Description("Gets or sets pie first item start angle. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double StartAngle
        {
            get
            {
                // Setting a new angle stores it in m_dStartAngle and invalidates with 1024u.
                return (double)GetValue(StartAngleProperty);
            }
            set
            {
                SetValue(StartAngleProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets lighting scheme
        /// </summary>
        [Description("Gets or sets lighting scheme. This is a dependency property.")]
        [DefaultValue(LightingScheme.DirectionalFromCamera)]
        public LightingScheme LightingScheme
        {
            get
            {
                // Setting the scheme also replaces the lights through SetPredefinedLightingScheme.
                return (LightingScheme)GetValue(LightingSchemeProperty);
            }
            set
            {
                SetValue(LightingSchemeProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets pie annotations list
        /// </summary>
        [Description("Gets or sets list of annotations. This is a dependency property.")]
        public Annotation3DPieCollection Annotations
        {
            get
            {
                return GetValue(AnnotationsProperty) as Annotation3DPieCollection;
            }
            set
            {
                SetValue(AnnotationsProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets pie material
        /// </summary>
        [Description("Gets or sets pie material. This is a dependency property.")]
        public MaterialPie3D Material
        {
            get
            {
                // Setting null ends with a fresh default material as the current value, because
                // the changed callback installs one through SetCurrentValue.
                return (MaterialPie3D)GetValue(MaterialProperty);
            }
            set
            {
                SetValue(MaterialProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets pie legend box
        /// </summary>
        [Description("Gets or sets pie legend box. This is a dependency property.")]
        public LegendBoxPie3D LegendBox3DPie
        {
            get
            {
                // May return null, since a null legend box is kept as null.
                return (LegendBoxPie3D)GetValue(LegendBox3DPieProperty);
            }
            set
            {
                SetValue(LegendBox3DPieProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets zoom, pan and rotation options.
        /// </summary>
        [Description("Gets or sets zoom, pan and rotation options. This is a dependency property.")]
        public ZoomPanOptionsPie3D ZoomPanOptions
        {
            get
            {
                // Setting null ends with a fresh default options object, installed by the changed
                // callback.
                return (ZoomPanOptionsPie3D)GetValue(ZoomPanOptionsProperty);
            }
            set
            {
                SetValue(ZoomPanOptionsProperty, value);
            }
        }
        #endregion
        // Frees the bitmap fill textures under the chart's name for it (LightningChart.OverlaysAndHighlights m_viewPie3D.anbcg(); View2D's anbcg
        // is the same step, and ViewPie3D does not derive from View2D); a bitmap fill's texture is freed with
        // BitmapFill.FreeResources, as View2D.anbcg does.
        internal void anbcg()
        {
            // Only annotations whose fill has a bitmap fill are touched; a null collection does
            // nothing.
            if (m_listAnnotations != null)
            {
                foreach (Annotations.Annotation3DPie annotation in m_listAnnotations)
                {
                    if (annotation.m_fill != null && annotation.m_fill.m_bitmapFill != null)
                    {
                        annotation.m_fill.m_bitmapFill.FreeResources();
                    }
                }
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning creates the copy through the parameterless constructor, which
            // builds the default parts that ClonePrivates then replaces.
            return new ViewPie3D();
        }

        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            // Clones the material, legend box and zoom options when the source has them, and
            // copies the rotation flag and the interaction counters. A null part in the source
            // leaves the default built by the constructor in place.
            base.ClonePrivates(sourceFreezable);
            ViewPie3D obj = sourceFreezable as ViewPie3D;
            // The material, legend box and zoom options are cloned.
            if (obj.m_material != null)
            {
                m_material = (MaterialPie3D)obj.m_material.Clone();
            }
            m_bRotationInProgress = obj.m_bRotationInProgress;
            m_iPrevAnnotationCount = obj.m_iPrevAnnotationCount;
            m_iCountOfOnMouseMoveCoordOnSameLocation = obj.m_iCountOfOnMouseMoveCoordOnSameLocation;
            m_iPrevPieItemCount = obj.m_iPrevPieItemCount;
            if (obj.m_legendBox3DPie != null)
            {
                m_legendBox3DPie = (LegendBoxPie3D)obj.m_legendBox3DPie.Clone();
            }
            if (obj.m_zoomPanOptions != null)
            {
                m_zoomPanOptions = (ZoomPanOptionsPie3D)obj.m_zoomPanOptions.Clone();
            }
        }

        #endregion

        #endregion

    }
}
