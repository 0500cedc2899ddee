/*
 * Models one slice of a 3D pie or donut chart as a WPF dependency object whose public properties
 * are mirrored into internal fields that rendering and hit testing read. Each property-changed
 * callback compares the new value with its mirror field, returns if they are equal, and otherwise
 * updates the field and invalidates the chart. UpdateAngles takes the slice's angular span and the
 * pie sizes, places the title, midpoint and explode points, and rebuilds the slice geometry
 * through the chart's rendering object. Hit testing casts a pick ray against that geometry. After
 * deserialization, OnDeserialized and SetSubNodeOwners rebuild the non-serialized state and the
 * link to the owning view.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using SharpDX;
using D3D = SharpDX.Direct3D;
using DXGI = SharpDX.DXGI;
using D3D11 = SharpDX.Direct3D11;

using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Titles;

using ElvaRo.RenderingDefinitions;

using Color = System.Windows.Media.Color;
using Matrix = SharpDX.Matrix;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D
{
    /// <summary>
    /// The fields marked NonSerialized hold render, legend and owner-link state; they are rebuilt
    /// after deserialization rather than stored.
    /// </summary>
    [Serializable()]
    [Description("Pie slice.")]
    public class PieSlice : HighlightingItemBase, ILegendBoxObjectContainer
    {
        internal SharpDX.Vector3 m_vMouseCollisionPoint;

        /// <summary>
        /// Pie slice title.
        /// </summary>
        [Description("Pie slice title.")]
        public SeriesTitle3D Title
        {
            // The getter reads the dependency property; the setter fires OnTitlePropertyChanged,
            // which mirrors the new title into m_title.
            get { return (SeriesTitle3D)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Name alignment.
        /// </summary>
        [Description("Name alignment.")]
        public AlignmentPie3DTitle TitleAlignment
        {
            get { return (AlignmentPie3DTitle)GetValue(TitleAlignmentProperty); }
            set { SetValue(TitleAlignmentProperty, value); }
        }

        /// <summary>
        /// Pie slice color.
        /// </summary>
        [Description("Pie slice color.")]
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        /// Pie slice value.
        /// </summary>
        [Description("Pie slice value.")]
        public double Value
        {
            // Setting a different value goes through SetPieValue, which flags the mesh for rebuild
            // and makes the owning view free its pie draw data.
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Expand slice a bit further from center.
        /// </summary>
        [Description("Expand slice a bit further from center.")]
        public bool Explode
        {
            // The flag is read by UpdateAngles, which shifts the title and midpoint outward, and
            // by the hit test, which receives the explode offset.
            get { return (bool)GetValue(ExplodeProperty); }
            set { SetValue(ExplodeProperty, value); }
        }

        /// <summary>
        /// Blinks the pie color when user interactive device is over it.
        /// </summary>
        [Description("Blinks the pie color when user interactive device is over it.")]
        public bool BlinkOnOver
        {
            get { return (bool)GetValue(BlinkOnOverProperty); }
            set { SetValue(BlinkOnOverProperty, value); }
        }

        /// <summary>
        /// Gets or sets if enlists the series title text in Legend box of the chart. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if enlists the series title text in Legend box of the chart. This is a dependency property.")]
        public bool ShowInLegendBox
        {
            get { return (bool)GetValue(ShowInLegendBoxProperty); }
            set { SetValue(ShowInLegendBoxProperty, value); }
        }

        #region Internal

        // DEPENDENCY PROPERTIES

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(jjkxj.mudtt(47700), typeof(SeriesTitle3D), typeof(PieSlice), new PropertyMetadata(null, new PropertyChangedCallback(OnTitlePropertyChanged)));

        /// <summary>
        /// Each registration pairs a default with a callback that copies changes into the matching
        /// m_ field; the defaults are Center alignment, green, 0.0, not exploded, shown in legend
        /// and no blinking.
        /// </summary>
        public static readonly DependencyProperty TitleAlignmentProperty = DependencyProperty.Register(jjkxj.mudtt(47805), typeof(AlignmentPie3DTitle), typeof(PieSlice),
        new PropertyMetadata(AlignmentPie3DTitle.Center, new PropertyChangedCallback(OnTitleAlignmentPropertyChanged)));

        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(jjkxj.mudtt(47756), typeof(Color), typeof(PieSlice),
        new PropertyMetadata(Colors.Green, new PropertyChangedCallback(OnColorPropertyChanged)));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(jjkxj.mudtt(47746), typeof(double), typeof(PieSlice),
        new PropertyMetadata(0.0, new PropertyChangedCallback(OnValuePropertyChanged)));

        public static readonly DependencyProperty ExplodeProperty = DependencyProperty.Register(jjkxj.mudtt(47768), typeof(bool), typeof(PieSlice),
        new PropertyMetadata(false, new PropertyChangedCallback(OnExplodePropertyChanged)));

        /// <summary>
        /// The default true matches the initial value of m_bShowInLegendBox, so the field and the
        /// property agree before any change.
        /// </summary>
        public static readonly DependencyProperty ShowInLegendBoxProperty = DependencyProperty.Register(jjkxj.mudtt(47760), typeof(bool), typeof(PieSlice),
        new PropertyMetadata(true, new PropertyChangedCallback(OnShowInLegendBoxPropertyChanged)));

        public static readonly DependencyProperty BlinkOnOverProperty = DependencyProperty.Register(jjkxj.mudtt(47840), typeof(bool), typeof(PieSlice),
        new PropertyMetadata(false, new PropertyChangedCallback(OnBlinkPropertyChanged)));

        // END DEPENDENCY PROPERTIES

        internal SeriesTitle3D m_title;
        /// <summary>
        /// Mirror of TitleAlignmentProperty, written only by its changed callback.
        /// </summary>
        internal AlignmentPie3DTitle m_titleAlign;
        /// <summary>
        /// WPF-side slice color; m_colorPie holds the same color as the rendering type, and the two
        /// are updated together through ChartTools.
        /// </summary>
        internal Color m_colorPieUI;
        [NonSerialized]
        internal ColorRD m_colorPie = ColorRD.Green;
        /// <summary>
        /// Mirror of ValueProperty; the constructor writes it before calling SetCurrentValue so
        /// that the callback's equality check returns early.
        /// </summary>
        internal double m_dValue;
        internal bool m_bExplode;
        internal bool m_bShowInLegendBox = true;
        internal bool m_bBlinkOnMouseOver;

        /// <summary>
        /// Owning view, used for rendering quality, pie style, percentages and the camera;
        /// UpdateAngles and the hit test dereference it, so it must be set first.
        /// </summary>
        [NonSerialized]
        private ViewPie3D m_viewPie;
        [NonSerialized]
        internal LegendBoxObject m_objLegendBoxObject;

        /// <summary>
        /// Disposed and nulled at the start of UpdateAngles and in Dispose.
        /// </summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_mesh;
        // The legend-box icon (ViewPie3D and the chart read it).
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_ddLegendIcon;
        /// <summary>
        /// Start and end of the slice in radians: UpdateAngles divides their difference by 2π and
        /// rotates about Y by their mean.
        /// </summary>
        [NonSerialized]
        internal double m_dAngleFrom;
        [NonSerialized]
        internal double m_dAngleTo;
        /// <summary>
        /// Holds the slice geometry and the reference points that the renderer fills in
        /// UpdateAngles; recreated in Init, OnDeserialized and SetSubNodeOwners if missing.
        /// </summary>
        [NonSerialized]
        internal PieSliceDrawData m_vp;
        /// <summary>
        /// Cleared by UpdateAngles; set again by a value change, an owner change or
        /// deserialization.
        /// </summary>
        [NonSerialized]
        internal bool m_mustUpdateMesh = true;

        /// <summary>
        /// Picked during mouse eent.
        /// </summary>
        internal float m_fMouseCollisionDistance = -1;
        /// <summary>
        /// Filled by the 3D hit test with the picked point.
        /// </summary>
        [NonSerialized]
        internal Vector3 m_vPickedPosition;
        /// <summary>
        /// Distance to origo after explode. Valid only if this is exploded pie.
        /// </summary>
        [NonSerialized]
        internal Vector3 m_vAfterExplode = new Vector3(0, 0, 0);
        /// <summary>
        /// Midpoint.
        /// </summary>
        [NonSerialized]
        internal Vector3 m_vMidpoint = new Vector3(0, 0, 0);
        /// <summary>
        /// Title point.
        /// </summary>
        [NonSerialized]
        internal Vector3 m_vTitle = new Vector3(0, 0, 0);
        [NonSerialized]
        internal bool m_bMeshCreated;
        /// <summary>
        /// Last ray handed in by InteractiveDeviceStateChanged.
        /// </summary>
        [NonSerialized]
        private Ray m_ray;

        #region Constructor(s), dtor.

        public PieSlice()
        {
            // Init creates the title and sets TitleProperty, so the property already refers to
            // m_title when later code runs.
            Init();

            // Derives the WPF color from the green render-side default, then pushes it into
            // ColorProperty; the callback sees an equal field and returns without invalidating.
            m_colorPieUI = ChartTools.CalcColor(m_colorPie);
            SetCurrentValue(ColorProperty, m_colorPieUI);
        }

        /// <summary>
        /// Creates a new instance of PieSlice and gives it some properties.
        /// </summary>
        public PieSlice(string title, Color color, double value, ViewPie3D owner, bool addToOwner) : base(owner)
        {
            // The fields are assigned before the SetCurrentValue calls below. For example, with
            // value 5, OnValuePropertyChanged finds m_dValue already 5 and returns, so neither
            // SetPieValue nor a chart invalidation runs during construction.
            Init();

            m_title.m_strTitleText = title;
            m_dValue = value;
            m_viewPie = owner;
            if (addToOwner && m_viewPie != null)
            {
                // The slice is added to the owner's Values only when both addToOwner is true and
                // an owner was given.
                m_viewPie.Values.Add(this);
            }

            ChartTools.SetColorAndUpdateColorRD(ref m_colorPieUI, color, ref m_colorPie);

            m_title.SetCurrentValue(TitleBase.TextProperty, m_title.m_strTitleText);
            SetCurrentValue(ColorProperty, m_colorPieUI);
            SetCurrentValue(ValueProperty, m_dValue);
        }

        /// <summary>
        /// Managed resources (legend object, title, mesh and geometry) are released only when
        /// disposing; the references to the view, title and legend object are nulled in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_objLegendBoxObject != null)
                {
                    m_objLegendBoxObject.Dispose();
                }
                if (m_title != null)
                {
                    m_title.Dispose();
                }

                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_mesh);
                m_vp.ReleaseGeometry();
            }

            m_viewPie = null;
            m_title = null;
            m_objLegendBoxObject = null;

            base.Dispose(disposing);
        }

        #endregion Constructor(s), dtor.

        /// <summary>
        /// After this slice is disposed, removes the given node from the owning chart's pie view
        /// list, if that list exists; a node that is not a PieSlice is passed to Remove as null.
        /// </summary>
        internal override void muegk(ChartNode node)
        {
            if (IsDisposed && m_owner != null && m_owner.Chart != null && m_owner.Chart.m_viewPie3D.m_listPieItems != null)
            {
                m_owner.Chart.m_viewPie3D.m_listPieItems.Remove(node as PieSlice);
            }
        }

        /// <summary>
        /// Builds the title, the draw-data holder and the legend object; both constructors call it
        /// before touching m_title or m_vp.
        /// </summary>
        void Init()
        {
            CreateSubNodes();
            m_vp = new PieSliceDrawData(this);

            m_objLegendBoxObject = new LegendBoxObject(this);
        }

        /// <summary>
        /// Allows a slice to be used where a LegendBoxObject is expected; after Dispose this
        /// returns null, because Dispose clears the field.
        /// </summary>
        public static implicit operator LegendBoxObject(PieSlice s)
        {
            return s.m_objLegendBoxObject;
        }

        LegendBoxObject ILegendBoxObjectContainer.getLegendBoxObject()
        {
            return m_objLegendBoxObject;
        }

        /// <summary>
        /// Creates a fresh title with white text and makes it visible, then writes those values
        /// into the title's own dependency properties. Setting TitleProperty last makes
        /// OnTitlePropertyChanged return at once, because m_title already equals the new value.
        /// </summary>
        private void CreateSubNodes()
        {
            //Initialize design objects.

            m_title = new SeriesTitle3D(this, FontUsage.PieSliceTitle);
            m_title.m_strTitleText = jjkxj.mudtt(47686);
            ChartTools.SetColorAndUpdateColorWPF(ref m_title.m_color, ColorRD.White, ref m_title.m_colorUI);
            m_title.m_bVisible = true;

            m_title.SetCurrentValue(TitleBase.TextProperty, m_title.m_strTitleText);
            m_title.SetCurrentValue(TitleBase.ColorProperty, ChartTools.CalcColor(m_title.m_color));
            m_title.SetCurrentValue(TitleBase.VisibleProperty, m_title.m_bVisible);
            SetCurrentValue(TitleProperty, m_title);
        }

        /// <summary>
        /// Rebuilds the slice for the span xFrom..xTo. Example with radius 100, depth 60, width 20,
        /// 50% rounding and a span of π/2: rx = min(50, 30) = 30, nSlices = 0.25 × 360 = 90,
        /// edgeSize = 20 × 50 / 200 = 5, and for a pie the vertex count is 5 × 4 + 2 = 22.
        /// </summary>
        internal void UpdateAngles(double xFrom, double xTo, double xRadius, double xSliceWidth, double xDepth)
        {
            m_dAngleFrom = xFrom;
            m_dAngleTo = xTo;

            m_mustUpdateMesh = false;
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_mesh);

            // m_viewPie and m_chart are dereferenced here and below; calling this before an owner
            // is set throws.
            double renderingQuality = m_viewPie.RenderingQuality;

            float rx = (float)xRadius / 2;
            rx = System.Math.Min(rx, (float)xDepth / 2);

            float height = (float)xSliceWidth;

            // Evaluate tesselation at this view and zoom level.

            int nSlices = (int)((m_dAngleTo - m_dAngleFrom) / (System.Math.PI * 2.0) * 360.0);
            // A span under one degree gives 0 and is raised to 1, so the mesh always has at least
            // one segment.
            if (nSlices < 1) { nSlices = 1; }
            float edgeSize = (float)(height * m_viewPie.m_dRoundingPercentage / 200.0);

            // Every point below is first built on the +X axis and then rotated onto the slice's
            // bisector by this rotation about Y.
            var rYTot = Matrix.RotationY((float)(m_dAngleFrom + m_dAngleTo) / 2.0f);
            float donutInnerRadius = (float)(rx * m_viewPie.m_dDonutInnerPercent / 100.0);
            // The donut ring runs from the inner radius to rx, and this is half of its thickness.
            // For example, with rx 30 and a 40% inner radius: inner = 12 and half-thickness = 9,
            // so the donut midpoint sits at 12 + 9 = 21, the middle of the ring.
            float donutInnerHeight = (rx - donutInnerRadius) / 2;

            if (m_bExplode)
            {
                // With rx 30 and 10% explode, rxExplode = 3; the title point then lies at 3 + 36 =
                // 39 along the bisector and a pie midpoint at 3 + 15 = 18.
                float rxExplode = (float)(rx * m_viewPie.m_dExplodePercent / 100.0);

                // Origin to "pie midpoint" vector, - for huge fonts.
                m_vAfterExplode = new Vector3(rxExplode, 0, 0);
                Vector3.TransformCoordinate(ref m_vAfterExplode, ref rYTot, out m_vAfterExplode);

                // Origin to "pie title point" vector.
                m_vTitle = new Vector3(rxExplode + rx * 1.2f, 0, 0);
                Vector3.TransformCoordinate(ref m_vTitle, ref rYTot, out m_vTitle);

                if (m_viewPie.m_enumPieStyle == PieStyle3D.Donut)
                {
                    m_vMidpoint = new Vector3(rxExplode + donutInnerRadius + donutInnerHeight, 0, 0);
                    Vector3.TransformCoordinate(ref m_vMidpoint, ref rYTot, out m_vMidpoint);
                }
                else
                {
                    m_vMidpoint = new Vector3(rxExplode + rx / 2, 0, 0);
                    Vector3.TransformCoordinate(ref m_vMidpoint, ref rYTot, out m_vMidpoint);
                }
            }
            else
            {
                // Origin to "pie title point" vector.
                m_vTitle = new Vector3(rx * 1.2f, 0, 0);
                Vector3.TransformCoordinate(ref m_vTitle, ref rYTot, out m_vTitle);

                if (m_viewPie.m_enumPieStyle == PieStyle3D.Donut)
                {
                    m_vMidpoint = new Vector3(donutInnerRadius + donutInnerHeight, 0, 0);
                    Vector3.TransformCoordinate(ref m_vMidpoint, ref rYTot, out m_vMidpoint);
                }
                else
                {
                    // Origin to "pie midpoint" vector.
                    m_vMidpoint = new Vector3(rx / 2, 0, 0);
                    Vector3.TransformCoordinate(ref m_vMidpoint, ref rYTot, out m_vMidpoint);
                }
            }

            // The old geometry is released before the new one is assigned; a style other than Pie
            // or Donut leaves it null.
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_vp.Geometry);

            switch (m_viewPie.m_enumPieStyle)
            {
                case PieStyle3D.Pie:
                    int vertexCountPie = (int)(edgeSize * 4) + 2;
                    m_vp.Geometry = m_chart.m_rd.MakePieSliceDrawData3D(rx, height, edgeSize, nSlices, vertexCountPie, m_dAngleFrom, m_dAngleTo, new Vector3(0, 0, 0), m_colorPie, out m_vp.ReferencePoint, out m_vp.SecondaryPoint, out m_vp.TertiaryPoint);
                    break;

                case PieStyle3D.Donut:
                    // Rounding is capped at half the ring thickness so that the rounded edges
                    // cannot exceed the ring.
                    edgeSize = System.Math.Min(edgeSize, donutInnerHeight);
                    int vertexCountDonut = (int)(edgeSize * 4) + 2;
                    m_vp.Geometry = m_chart.m_rd.MakePieSliceDrawData3DTorus(rx, donutInnerRadius, height, edgeSize, nSlices, vertexCountDonut, m_dAngleFrom, m_dAngleTo, new Vector3(0, 0, 0), m_colorPie, out m_vp.ReferencePoint, out m_vp.SecondaryPoint, out m_vp.TertiaryPoint);
                    break;
            }
        }

        /// <summary>
        /// Non-serialized fields are not restored by the serializer, so the legend object,
        /// draw-data holder and points are recreated here. The render-side colors are derived again
        /// from the serialized WPF colors of the slice and its title.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            m_objLegendBoxObject = new LegendBoxObject(this);
            m_mustUpdateMesh = true;
            m_vp = new PieSliceDrawData(this);

            m_vAfterExplode = new Vector3(0, 0, 0);
            m_vMidpoint = new Vector3(0, 0, 0);
            m_vTitle = new Vector3(0, 0, 0);

            m_colorPie = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorPieUI);
            m_title.m_color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_title.m_colorUI);
        }

        #region Tree logic.

        [Description("Set subnode owners.")]
        internal override bool SetSubNodeOwners(IChartNodeInt xNewOwner)
        {
            // A change of owner is OR-ed into m_mustUpdateMesh below, so the next layout rebuilds
            // the mesh.
            bool change = base.SetSubNodeOwners(xNewOwner);

            // De-serialized instance etc., creates connections.

            if (m_vp == null)
                m_vp = new PieSliceDrawData(this);
            // The first owner is cast to ViewPie3D, which throws if it is another type. The early
            // return then skips the title wiring and the mesh flag for that call.
            if (m_viewPie == null)
            {
                // Avoid stack overflow.
                if (m_viewPie == null && xNewOwner != this)
                {
                    m_viewPie = (ViewPie3D)xNewOwner;
                    return true;
                }
            }
            if (m_title != null)
            {
                change |= m_title.SetSubNodeOwners(this);
            }

            m_mustUpdateMesh |= change;
            return change;
        }

        #endregion Tree logic.

        #region Rendering.

        /// <summary>
        /// Stores the pick ray for this slice, then forwards the event to the base handler with
        /// fixed flags.
        /// </summary>
        internal virtual bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, Ray ray, global::ElvaRo.Common.InternalEnums.PositionOverStatus interactiveObject)
        {
            m_ray = ray;
            return base.InteractiveDeviceStateChanged(args, eventType, interactiveObject, true, false, false);
        }

        /// <summary>
        /// Screen coordinates, converted from DIPs when asked, become a pick ray through the active
        /// 3D view; without a chart or 3D view the result is false.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (m_chart == null || m_chart.m_activeView3D == null)
                return false;

            float distance = 0;
            if(useDIP)
                UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);
          
            Ray ray = m_chart.m_activeView3D.CreatePickRay(new Vector2(x, y));

            return IsPositionOver(x, y, ray, out distance);
        }

        /// <summary>
        /// The distance is reset to -1 on both the out value and the field first, so every early
        /// exit and every miss leaves -1. Slices with user interaction disabled never report a hit.
        /// </summary>
        internal virtual bool IsPositionOver(int x, int y, Ray ray, out float distance1)
        {
            Ray ray1 = ray;

            distance1 = -1;
            m_fMouseCollisionDistance = distance1;

            if (!m_bUserInteraction)
            {
                return false;
            }

            if (m_chart == null)
            {
                return false;
            }
            if (m_chart.m_rd == null)
            {
                return false;
            }

            // The hit test gets the explode offset, so an exploded slice is tested where it is
            // drawn. It writes the picked point and collision distance into fields and returns
            // float.MaxValue for a miss.
            float flag = m_chart.m_rd.IsMouseOver3DPieSlice(m_bExplode, m_vAfterExplode, m_vp.Geometry, ref ray1, m_viewPie.m_camera.relativeViewPos, out m_vPickedPosition, out m_fMouseCollisionDistance);

            if (flag < float.MaxValue)
            {
                distance1 = (float)flag;
                return true;
            }
            return false;
        }

        #endregion Rendering.

        #region Property changed events, property value changes.

        /// <summary>
        /// A null title is not kept: CreateSubNodes builds a default one and stores it back into
        /// TitleProperty.
        /// </summary>
        private void SetTitleValue(SeriesTitle3D newvalue)
        {
            m_title = newvalue;

            if (m_title != null)
            {
                m_title.SetSubNodeOwners(this);
            }
            else
            {
                CreateSubNodes();
            }
        }

        /// <summary>
        /// Besides this slice's mesh flag, the owning view, if any, is told to free its pie draw
        /// data.
        /// </summary>
        private void SetPieValue(double newvalue)
        {
            m_dValue = newvalue;
            m_mustUpdateMesh = true;

            if (m_viewPie != null)
            {
                m_viewPie.FreePieDrawData();
            }
        }

        internal static void OnTitlePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PieSlice sender = (PieSlice)d;
            SeriesTitle3D value = (SeriesTitle3D)e.NewValue;

            // This equality guard stops the loop when CreateSubNodes writes TitleProperty back
            // from inside this callback.
            if (sender.m_title == value)
                return;

            sender.SetTitleValue(value);

            sender.InvalidateChart(1024, null);
        }

        internal static void OnTitleAlignmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PieSlice sender = (PieSlice)d;
            AlignmentPie3DTitle value = (AlignmentPie3DTitle)e.NewValue;

            if (sender.m_titleAlign == value)
                return;

            sender.m_titleAlign = value;

            sender.InvalidateChart(1024, null);
        }

        internal static void OnColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PieSlice sender = (PieSlice)d;
            Color value = (Color)e.NewValue;

            if (sender.m_colorPieUI == value)
                return;

            // Updates the WPF color and the render-side color together, so the mesh built by
            // UpdateAngles picks up the new color.
            ChartTools.SetColorAndUpdateColorRD(ref sender.m_colorPieUI, value, ref sender.m_colorPie);

            sender.InvalidateChart(1024, null);
        }

        internal static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PieSlice sender = (PieSlice)d;
            double value = (double)e.NewValue;

            if (sender.m_dValue == value)
                return;

            sender.SetPieValue(value);

            sender.InvalidateChart(1024, null);
        }

        internal static void OnShowInLegendBoxPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PieSlice sender = (PieSlice)d;
            bool value = (bool)e.NewValue;

            if (sender.m_bShowInLegendBox == value)
                return;

            sender.m_bShowInLegendBox = value;

            // The legend flag passes 16 to InvalidateChart, unlike the other callbacks here, which
            // pass 1024.
            sender.InvalidateChart(16, null);
        }

        internal static void OnExplodePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PieSlice sender = (PieSlice)d;
            bool value = (bool)e.NewValue;

            if (sender.m_bExplode == value)
                return;

            // Only the field changes here; the offset takes effect when UpdateAngles next runs.
            sender.m_bExplode = value;

            sender.InvalidateChart(1024, null);
        }

        internal static void OnBlinkPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PieSlice sender = (PieSlice)d;
            bool value = (bool)e.NewValue;

            if (sender.m_bBlinkOnMouseOver == value)
                return;

            sender.m_bBlinkOnMouseOver = value;

            sender.InvalidateChart(1024, null);
        }

        #endregion Property changed events, property value changes.

        #endregion Internal

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Freezable cloning calls this for a new blank instance, which the default constructor
        /// builds with its own title and legend object.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new PieSlice();
        }
    }

    /// <summary>
    /// Typed child collection of slices, with no members of its own.
    /// </summary>
    public class PieSliceCollection : ChildObjectCollection<PieSlice>
    {
    }
}
