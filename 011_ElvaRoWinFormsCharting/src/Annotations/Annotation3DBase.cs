using System;
using System.ComponentModel;
using ComponentModel = System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.Common.InternalEnums;

namespace ElvaRo.WinForms.Charting.Annotations
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
    /// <summary>
    /// Annotation base class for 3D views.
    /// </summary>
    [Serializable]
#if NETFRAMEWORK
    [ComponentModel.TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
#else
    [System.ComponentModel.TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
#endif
    [ComponentModel.Description("Annotation base class for 3D views.")]
    public class Annotation3DBase : AnnotationBase
    {
        // The owning 3D view (set by the constructors and on a parent change).
        [NonSerialized]
        internal View3DBase m_owner;
        // Hooks that the subclasses override; the base does nothing.
        internal virtual void wpahl() { }
        internal virtual void xqmdd(ref bool cancelRendering) { }

        #region fields
        [NonSerialized]
        internal double m_dWheelChangeValue;
        internal double m_dWheelChangeStep = 1d;
        internal PointDoubleXYZ m_pnTargetAxisValues;
        internal TargetCrossHair m_eTargetCrosshair;
        internal LineStyle m_lineStyleTargetCrosshair;
        internal Annotation3DSizing m_sizing;
        [NonSerialized]
        internal ElvaRo.RenderingEngine.DrawData _crosshairRenderer;
        /// <summary>
        /// Target projection draw data (m_ddTargetProjection); the chart's 3D annotation pass draws and frees it.
        /// </summary>
        [NonSerialized]
        internal ElvaRo.RenderingEngine.DrawData navef;
        [NonSerialized]
        private ResizedByUserEventHandler resizedByUserEvent;

        [NonSerialized]
        private TargetChangedByUserEventHandler targetChangedByUserEvent;
        [NonSerialized]
        internal PointDoubleXYZ m_pnValueOverTargetCenter = new PointDoubleXYZ(null, 0, 0, 0);
        [NonSerialized]
        internal PointDoubleXYZ m_pnTargetAxiValueOverTargetCenter = new PointDoubleXYZ(null, 0, 0, 0);
        #endregion

        /// <summary>
        /// The delegate to use for handlers that receive the ResizedByUser event.
        /// </summary>
        [ComponentModel.Description("The delegate to use for handlers that receive the ResizedByUser event.")]
        public delegate void ResizedByUserEventHandler(
            object sender, AnnotationResizedByUser3DBaseEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the TargetChangedByUser event.
        /// </summary>
        [ComponentModel.Description("The delegate to use for handlers that receive the TargetChangedByUser event.")]
        public delegate void TargetChangedByUserEventHandler(
            object sender, TargetChangedByUser3DEventArgs e);


        internal Annotation3DBase() : base()
        {
            init();
        }
        internal Annotation3DBase(View3DBase owner)
            : base(owner)
        {
            init();
        }

        void init()
        {
            if (navfi != null) navfi[0] = true;
            initTarget();
            initLineStyleTargetCrosshair();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_pnTargetAxisValues != null) m_pnTargetAxisValues.Dispose();
                if (m_pnValueOverTargetCenter != null) m_pnValueOverTargetCenter.Dispose();
                if(m_pnTargetAxiValueOverTargetCenter != null) m_pnTargetAxiValueOverTargetCenter.Dispose();
                if (m_lineStyleTargetCrosshair != null) m_lineStyleTargetCrosshair.Dispose();
            }
            m_pnTargetAxisValues = null;
            m_pnValueOverTargetCenter = null;
            m_pnTargetAxiValueOverTargetCenter = null;
            m_lineStyleTargetCrosshair = null;

            base.Dispose(disposing);
        }

        #region Event delegates
        /// <summary>
        /// Annotation has been resized by user.
        /// </summary>
        [ComponentModel.Description("Annotation has been resized by user.")]
        public event ResizedByUserEventHandler ResizedByUser
        {
            add
            {
                ResizedByUserEventHandler comparand = this.resizedByUserEvent;
                ResizedByUserEventHandler prev;
                do
                {
                    prev = comparand;
                    ResizedByUserEventHandler combined= (ResizedByUserEventHandler)System.Delegate.Combine(prev, value);
                    comparand = System.Threading.Interlocked.CompareExchange<ResizedByUserEventHandler>(ref this.resizedByUserEvent, combined, prev);
                } while (comparand != prev);
            }
            remove
            {
                ResizedByUserEventHandler comparand = this.resizedByUserEvent;
                ResizedByUserEventHandler prev;
                do
                {
                    prev = comparand;
                    ResizedByUserEventHandler removed= (ResizedByUserEventHandler)System.Delegate.Remove(prev, value);
                    comparand = System.Threading.Interlocked.CompareExchange<ResizedByUserEventHandler>(ref this.resizedByUserEvent, removed, prev);
                } while (comparand != prev);
            }
        }

        /// <summary>
        /// Target has been changed by user.
        /// </summary>
        [ComponentModel.Description("Target has been changed by user.")]
        public event TargetChangedByUserEventHandler TargetChangedByUser
        {
            add
            {
                TargetChangedByUserEventHandler comparand = this.targetChangedByUserEvent;
                TargetChangedByUserEventHandler prev;
                do
                {
                    prev = comparand;
                    TargetChangedByUserEventHandler combined= (TargetChangedByUserEventHandler)System.Delegate.Combine(prev, value);
                    comparand = System.Threading.Interlocked.CompareExchange<TargetChangedByUserEventHandler>(ref this.targetChangedByUserEvent, combined, prev);
                } while (comparand != prev);
            }
            remove
            {
                TargetChangedByUserEventHandler comparand = this.targetChangedByUserEvent;
                TargetChangedByUserEventHandler prev;
                do
                {
                    prev = comparand;
                    TargetChangedByUserEventHandler removed= (TargetChangedByUserEventHandler)System.Delegate.Remove(prev, value);
                    comparand = System.Threading.Interlocked.CompareExchange<TargetChangedByUserEventHandler>(ref this.targetChangedByUserEvent, removed, prev);
                } while (comparand != prev);
            }
        }

        #endregion

        /// <summary>
        /// Target as axis values.
        /// </summary>
        [ComponentModel.Description("Target as axis values.")]
        public PointDoubleXYZ TargetAxisValues
        {
            get { return m_pnTargetAxisValues; }
            set
            {
                initTarget(value);
                ExecPropertyChanged(this, this, 0, "");
            }
        }


        /// <summary>
        /// Show target location crosshair.
        /// </summary>
        [ComponentModel.Description("Show target location crosshair."),
        ComponentModel.DefaultValue(TargetCrossHair.Auto)]
        public TargetCrossHair ShowTargetCrosshair
        {
            get { return m_eTargetCrosshair; }
            set
            {
                m_eTargetCrosshair = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Define target crosshair line style.
        /// </summary>
        [ComponentModel.Description("Define target crosshair line style.")]
        public LineStyle TargetCrosshairLineStyle
        {
            get { return m_lineStyleTargetCrosshair; }
            set
            {
                setLineStyleTargetCrosshair(value);
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Annotation sizing type.
        /// </summary>
        [ComponentModel.Description("Annotation sizing type."),
        ComponentModel.DefaultValue(Annotation3DSizing.Automatic)]
        public Annotation3DSizing Sizing
        {
            get { return m_sizing; }
            set
            {
                m_sizing = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Wheel change step.
        /// </summary>
        [ComponentModel.Description("Wheel change step.")]
        public double WheelChangeStep
        {
            get { return m_dWheelChangeStep; }
            set { m_dWheelChangeStep = value; }
        }

        /// <summary>
        /// Adjust target z-position of selected annotation
        /// </summary>
        /// <param name="change">wheel change (positive/negative)</param>
        public void AdjustSelectedAnnotationTargetZ(int change)
        {
            HandleWheelStateChanged(change, UserInteractiveDeviceEventType.WheelScrolled);
        }
        void initTarget(PointDoubleXYZ pnTargetAxisValues)
        {
            if (m_pnTargetAxisValues != null && m_pnTargetAxisValues != pnTargetAxisValues)
                m_pnTargetAxisValues.Dispose();

            m_pnTargetAxisValues = pnTargetAxisValues;
            if (m_pnTargetAxisValues != null)
            {
                m_pnTargetAxisValues.ChangeParentChartNode(this);
            }
            else initTarget();
        }
        void initTarget()
        {
            m_pnTargetAxisValues = new PointDoubleXYZ(this, 0, 0, 0);
        }
        void setLineStyleTargetCrosshair(LineStyle value)
        {
            if (m_lineStyleTargetCrosshair != null && m_lineStyleTargetCrosshair != value)
                m_lineStyleTargetCrosshair.Dispose();

            m_lineStyleTargetCrosshair = value;
            if (m_lineStyleTargetCrosshair != null)
            {
                m_lineStyleTargetCrosshair.ChangeParentChartNode(this);
            }
            else initLineStyleTargetCrosshair();
        }
        void initLineStyleTargetCrosshair()
        {
            if (m_lineStyleTargetCrosshair != null) m_lineStyleTargetCrosshair.Dispose();
            m_lineStyleTargetCrosshair = new LineStyle(this);
        }

        virtual protected void ApplyWheelChangeOnTarget() { }


        internal void OnTargetBackgroundChanged()
        {
            if (m_owner == null)
            {
                return;
            }
            

            pabll(-1, -1, 0);

            if (this.m_eTargetCrosshair != TargetCrossHair.Off && m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                onDrawingBackgroundChanged();
            }
        }

        internal virtual void onDrawingBackgroundChanged() { }

        #region ISerializable Members
        [System.Runtime.Serialization.OnDeserialized]
        protected  void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_pnValueOverTargetCenter = new PointDoubleXYZ(null, 0, 0, 0);
            m_pnTargetAxiValueOverTargetCenter = new PointDoubleXYZ(null, 0, 0, 0);
        }
        #endregion

        #region override

        internal override PointFloat ywnjw(double vWidthDest, double vHeightDest, int zOrderType = 0)
        {
            PointFloat ptRst = new PointFloat();
            return ptRst;
        }
        internal override PointFloat ywnjv(double vWidthDest, double vHeightDest, int zOrderType = 0)
        {
            PointFloat ptRst = new PointFloat();
            return ptRst;
        }
        internal override SizeFloat svdgl(double vWidthDest, double vHeightDest, int zOrderType = 0)
        {
            SizeFloat szFloatTot = new SizeFloat();
            szFloatTot.Width = 0;
            szFloatTot.Height = 0;

            if (m_Chart == null) return szFloatTot;

            if (m_sizing == Annotation3DSizing.ScreenCoordinates)
            {
                szFloatTot.Width = (float)m_sizeScreenCoords.Width;
                szFloatTot.Height = (float)m_sizeScreenCoords.Height;
            }
            else if (m_sizing == Annotation3DSizing.Automatic)
            {
                if (m_textStyle.Visible && natzp.IsEmpty)
                {
                    if (m_Chart.m_rd != null) natzp = m_Chart.lmtgt(m_strText, m_textStyle.m_font);
                }
                if (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow)
                {
                    this.pabml(natzp, ref szFloatTot);
                }
                else
                {
                    szFloatTot.Width = (natzp.Width + 2 * m_iAutoSizePadding);
                    szFloatTot.Height = (natzp.Height + 2 * m_iAutoSizePadding);
                }
                if (m_textStyle.m_shadow.Style == TextShadowStyle.DropShadow)
                {
                    szFloatTot.Width += m_textStyle.m_shadow.m_offset.X;
                    szFloatTot.Height += m_textStyle.m_shadow.m_offset.Y;
                }
                else if (m_textStyle.m_shadow.Style == TextShadowStyle.HighContrast)
                {
                    szFloatTot.Width += 2f;
                    szFloatTot.Height += 2f;
                }
            }
            return szFloatTot;
        }

        internal override void ywnjx(ref bool vCancelRendering)
        {
            if (targetChangedByUserEvent != null)
            {
                TargetChangedByUser3DEventArgs e = new TargetChangedByUser3DEventArgs();
                e.Annotation = this;
                e.CancelRendering = vCancelRendering;
                e.XValue = this.m_pnTargetAxisValues.m_dX;
                e.YValue = this.m_pnTargetAxisValues.m_dY;
                e.ZValue = this.m_pnTargetAxisValues.m_dZ;
                targetChangedByUserEvent(this, e);
                vCancelRendering = e.CancelRendering;
            }
        }

        internal override void ywnjy(ref bool vCancelRendering)
        {
        }

        internal override void svdgm(PointFloat vptLocationCoord, PointFloat[] vptTargetCoords,
                                          SizeFloat vRenderSize, PointFloat vNewRenderSize, PointFloat vptNewLocationCoord,
                                          float pixYUp, float pixXLeft, float pixYDown, float pixXRight, bool shouldProcessAutomatic = true)
        {
            double valAngleMin = 0;
            double valAngleMax = 0;
            double valRadiusMin = 0;
            double valRadiusMax = 0;


            float valPixWidth = vRenderSize.Width + pixXRight + pixXLeft;
            float valPixHeight = vRenderSize.Height + pixYUp + pixYDown;
            if (valPixWidth < 0) valPixWidth = 10;
            if (valPixHeight < 0) valPixHeight = 10;


            m_sizing = Annotation3DSizing.ScreenCoordinates;
            m_sizeScreenCoords.Width = valPixWidth;
            m_sizeScreenCoords.Height = valPixHeight;

            SharpDX.Vector2 ptBkOrigo = new SharpDX.Vector2((float)((this.m_pnAnchor.X * pixXLeft) - (1.0f - this.m_pnAnchor.X) * pixXRight),
                (float)((this.m_pnAnchor.Y * pixYDown) - (1.0f - this.m_pnAnchor.Y) * pixYUp));
            SharpDX.Matrix mmx = SharpDX.Matrix.RotationZ((float)(-Math.PI * m_dAngle / 180.0f));
            ptBkOrigo = SharpDX.Vector2.TransformCoordinate(ptBkOrigo, mmx);
            if (this is Annotation3DPie) (this as Annotation3DPie).m_locationCoordSystem = CoordinateSystem3DPie.ScreenCoordinates;
            this.m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
            this.m_pnLocationScreenCoords.X = vptNewLocationCoord.X + ptBkOrigo.X;
            this.m_pnLocationScreenCoords.Y = vptNewLocationCoord.Y + ptBkOrigo.Y;

            UInt32 valParamToUpdate = 0;

            bool vCancelRendering = false;

            if (resizedByUserEvent != null)
            {
                AnnotationResizedByUser3DBaseEventArgs e = new AnnotationResizedByUser3DBaseEventArgs();
                e.AngleValueMax = valAngleMax;
                e.AngleValueMin = valAngleMin;
                e.Annotation = this;
                e.CancelRendering = vCancelRendering;
                e.NewSize = ChartExtensions.ToSizeFloat(new SizeFloat(valPixWidth, valPixHeight));
                e.OldSize = ChartExtensions.ToSizeFloat(vRenderSize);
                e.RadiusValueMax = valRadiusMax;
                e.RadiusValueMin = valRadiusMin;
                resizedByUserEvent(this, e);
                vCancelRendering = e.CancelRendering;
            }
            if (vCancelRendering) valParamToUpdate = 32768;

            ExecPropertyChanged(this, this, valParamToUpdate, "");
        }
        protected override void HandleUserOverResizeNib()
        {
            base.HandleUserOverResizeNib();
            if (m_pnValueOverTargetCenter == null) this.m_pnValueOverTargetCenter = new PointDoubleXYZ(this, 0, 0, 0);
            if (m_sizing == Annotation3DSizing.Automatic)
            {
                SizeFloat szFloatTot = this.svdgl(-1, -1);
                m_sizeScreenCoords.Width = szFloatTot.Width;
                m_sizeScreenCoords.Height = szFloatTot.Height;
                m_sizing = Annotation3DSizing.ScreenCoordinates;
            }
        }

        protected override void HandleUserOverTargetNib()
        {
            base.HandleUserOverTargetNib();
            if (m_pnTargetAxiValueOverTargetCenter == null) this.m_pnTargetAxiValueOverTargetCenter = new PointDoubleXYZ(this, 0, 0, 0);
            this.m_pnTargetAxiValueOverTargetCenter.m_dX = m_pnTargetAxisValues.m_dX;
            this.m_pnTargetAxiValueOverTargetCenter.m_dY = m_pnTargetAxisValues.m_dY;
            this.m_pnTargetAxiValueOverTargetCenter.m_dZ = m_pnTargetAxisValues.m_dZ;
        }

        protected override void MoveValueLocationByUser(
            float x, float y, Charting.PointFloat pnRenderLocationCoordOnMouseDown)
        {
            double zWidth = 1;
            float deltaLocationX = (float)(((x - this.navfu.X)) / zWidth);
            float deltaLocationY = (float)(((y - this.navfu.Y)) / zWidth);
            this.m_pnLocationScreenCoords.X = pnRenderLocationCoordOnMouseDown.X + deltaLocationX;
            this.m_pnLocationScreenCoords.Y = pnRenderLocationCoordOnMouseDown.Y + deltaLocationY;
        }

        internal override bool ywnjz()
        {
            return (this.m_sizing == Annotation3DSizing.Automatic);
        }

        internal override bool ChangeParentChartNode(IChartNodeInt newParentNode)
        {
            bool rst = base.ChangeParentChartNode(newParentNode);

            if (m_pnTargetAxisValues != null) rst |= m_pnTargetAxisValues.ChangeParentChartNode(this);
            if (m_lineStyleTargetCrosshair != null) rst |= m_lineStyleTargetCrosshair.ChangeParentChartNode(this);
            if (m_pnLocationScreenCoords != null) rst |= m_pnLocationScreenCoords.ChangeParentChartNode(this);
            if (m_owner == null)
            {
                m_owner = newParentNode as View3DBase;
                rst = true;
            }
            if (rst)
            {
                if (navfi != null) navfi[0] = true;
                else navfi = new bool[2];
            }
            return rst;
        }
        #endregion
    }


    /// <summary>
    /// Annotation for 3DPie view.
    /// </summary>
    [Serializable]
#if NETFRAMEWORK
    [ComponentModel.TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
#else
    [System.ComponentModel.TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
#endif
    [ComponentModel.Description("Annotation for 3DPie view.")]
    public class Annotation3DPie : Annotation3DBase
    {
        internal CoordinateSystem3DPie m_locationCoordSystem;
        [NonSerialized]
        private SharpDX.Vector3 m_ptMouseDirection;
        [NonSerialized]
        private SharpDX.Plane m_mousePlane;

        /// <summary>
        /// Constructor. Empty parameter list.
        /// </summary>
        public Annotation3DPie()
            : base()
        {
            init();
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Annotation owner</param>
        public Annotation3DPie(Views.ViewPie3D.ViewPie3D owner)
            : base(owner)
        {
            m_owner = owner;
            init();
        }

        void init()
        {
            ChartTools.AssignColor(ref m_lineStyleTargetCrosshair.natja, 
                ElvaRo.RenderingDefinitions.ColorRD.FromArgb(150, ElvaRo.RenderingDefinitions.ColorRD.Yellow),
                ref m_lineStyleTargetCrosshair.m_colorUI);
        }

        /// <summary>
        /// Get target coordinates as pixel.
        /// </summary>
        /// <returns>Target pixel location</returns>
        internal override PointFloat ywnjv(double vWidthDest, double vHeightDest, int zOrderType = 0)
        {
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                if (m_owner == null)
                {
                    return new PointFloat(0, 0);
                }
                SharpDX.Vector2 ptScrRel = (m_owner as View3DBase).Convert3DWorldCoordToScreenCoordVector(new SharpDX.Vector3(
                    (float)this.m_pnTargetAxisValues.X, (float)this.m_pnTargetAxisValues.Y, (float)this.m_pnTargetAxisValues.Z), false);
                return new PointFloat(ptScrRel.X, ptScrRel.Y);
            }
            return new PointFloat(
                        (float)m_targetScreenCoord.m_dX,
                        (float)m_targetScreenCoord.m_dY);
        }

        internal override PointFloat ywnjw(double vWidthDest, double vHeightDest, int zOrderType = 0)
        {
            PointFloat ptBk = new PointFloat();
            ptBk.X = 0;
            ptBk.Y = 0;
            if (m_locationCoordSystem == CoordinateSystem3DPie.ScreenCoordinates)
            {
                ptBk.X = (float)this.m_pnLocationScreenCoords.m_dX;
                ptBk.Y = (float)this.m_pnLocationScreenCoords.m_dY;
            }
            else if (m_locationCoordSystem == CoordinateSystem3DPie.RelativeCoordinatesToTarget)
            {
                ptBk = ywnjv(-1, -1);
                ptBk.X += (float)m_pnLocationRelativeOffset.X;
                ptBk.Y += (float)m_pnLocationRelativeOffset.Y;
            }
            return ptBk;
        }

        internal override void onDrawingBackgroundChanged()
        {
            float valX = (float)this.m_pnTargetAxisValues.m_dX;
            float valY = (float)this.m_pnTargetAxisValues.m_dY;
            float valZ = (float)this.m_pnTargetAxisValues.m_dZ;

            Views.ViewPie3D.ViewPie3D viewPie3D = (m_owner as Views.ViewPie3D.ViewPie3D);
            float valXmin = (float)(-viewPie3D.m_dimensions.m_dWidth / 2f);
            float valXmax = (float)(viewPie3D.m_dimensions.m_dWidth / 2f);
            float valYmin = (float)(-viewPie3D.m_dimensions.m_dHeight / 2f);
            float valYmax = (float)(viewPie3D.m_dimensions.m_dHeight / 2f);
            float valZmin = (float)(-viewPie3D.m_dimensions.m_dDepth / 2f);
            float valZmax = (float)(viewPie3D.m_dimensions.m_dDepth / 2f);
            SharpDX.Vector3[] ptArray = new SharpDX.Vector3[]
            {
                new SharpDX.Vector3(valXmin, valY, valZ), 
                new SharpDX.Vector3(valXmax, valY, valZ), 
                new SharpDX.Vector3(valX, valYmin, valZ), 
                new SharpDX.Vector3(valX, valYmax, valZ), 
                new SharpDX.Vector3(valX, valY, valZmin), 
                new SharpDX.Vector3(valX, valY, valZmax) 
            };
            int ptCount = ptArray.Length;
            ElvaRo.RenderingDefinitions.PointFloat[] pts = new ElvaRo.RenderingDefinitions.PointFloat[ptCount];
            for (int ptIndex = 0; ptIndex < ptCount; ptIndex++)
            {
                SharpDX.Vector2 ptScrRel = viewPie3D.Convert3DWorldCoordToScreenCoordVector(ptArray[ptIndex], false);
                pts[ptIndex] = new ElvaRo.RenderingDefinitions.PointFloat(ptScrRel.X, ptScrRel.Y);
            }
            _crosshairRenderer = viewPie3D.m_Chart.m_rd.MakeLineDrawData(
                pts, true, 
                (float)this.m_lineStyleTargetCrosshair.m_dWidth, (ElvaRo.RenderingDefinitions.LinePattern)m_lineStyleTargetCrosshair.m_enumPattern,
                m_lineStyleTargetCrosshair.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyleTargetCrosshair.m_enumAntiAliasing,
                this.m_lineStyleTargetCrosshair.natja.ToArgb(), m_lineStyleTargetCrosshair.natjn, false,
                false);
        }
        protected override void MoveTargetLocationByUser(float x, float y, Charting.PointFloat vButtonDownFromTargetRenderCenter)
        {
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                if (m_owner == null)
                {
                    return;
                }
                Views.ViewPie3D.ViewPie3D viewPie3D = (m_owner as Views.ViewPie3D.ViewPie3D);
                SharpDX.Vector3 ptRst = new SharpDX.Vector3((float)this.m_pnTargetAxisValues.m_dX,
                                                            (float)this.m_pnTargetAxisValues.m_dY,
                                                            (float)this.m_pnTargetAxisValues.m_dZ);
                viewPie3D.m_Chart.lmtbs = viewPie3D.m_Chart.m_viewPie3D;
                SharpDX.Ray ray = viewPie3D.CreatePickRay(new SharpDX.Vector2(x, y));
                m_ptMouseDirection = new SharpDX.Vector3(ray.Direction.X, ray.Direction.Y, ray.Direction.Z);
                m_ptMouseDirection.Normalize();
                object obj = viewPie3D.GetRayCastUserInteractableObjectOver((int)x, (int)y, default(ButtonState), ray, false);
                if (obj != null)
                {
                    Views.ViewPie3D.PieSlice pie = (Views.ViewPie3D.PieSlice)obj;
                    ptRst = new SharpDX.Vector3(m_ptMouseDirection.X * pie.m_fMouseCollisionDistance, m_ptMouseDirection.Y * pie.m_fMouseCollisionDistance, m_ptMouseDirection.Z * pie.m_fMouseCollisionDistance);
                    m_pnTargetAxisValues.m_dX = pie.m_vertexHitPoint.X;
                    m_pnTargetAxisValues.m_dY = pie.m_vertexHitPoint.Y;
                    m_pnTargetAxisValues.m_dZ = pie.m_vertexHitPoint.Z;
                    return;
                }

                float distance = SharpDX.Vector3.Distance(ptRst, viewPie3D.m_camera.relativeViewPos);
                m_ptMouseDirection *= distance * 1.5f;

                SharpDX.Vector3 dirDelta = ptRst - viewPie3D.m_camera.relativeViewPos;
                m_mousePlane = new SharpDX.Plane(ptRst, dirDelta);

                SharpDX.Vector3 mouseEndPoint = viewPie3D.m_camera.relativeViewPos + m_ptMouseDirection;


                SharpDX.Vector3 ptResultant;


                if (m_mousePlane.Intersects(ref ray, out ptResultant))
                {
                    m_pnTargetAxisValues.m_dX = ptResultant.X;
                    m_pnTargetAxisValues.m_dY = ptResultant.Y;
                    m_pnTargetAxisValues.m_dZ = ptResultant.Z;
                }
                return;
            }
            m_targetScreenCoord.m_dX = x;
            m_targetScreenCoord.m_dY = y;
        }

        protected override void HandleWheelStateChanged(int change, UserInteractiveDeviceEventType eventType)
        {
            if(eventType == UserInteractiveDeviceEventType.WheelScrolled)
            {
                this.m_dWheelChangeValue = change < 0 ? -m_dWheelChangeStep : m_dWheelChangeStep;
                ApplyWheelChangeOnTarget();
                return;
            }
        }

        protected override void ApplyWheelChangeOnTarget()
        {
            if (m_owner == null)
            {
                return;
            }

            Views.ViewPie3D.ViewPie3D viewPie3D = (m_owner as Views.ViewPie3D.ViewPie3D);
            float valX = (float)this.m_pnTargetAxisValues.m_dX;
            float valY = (float)this.m_pnTargetAxisValues.m_dY;
            float valZ = (float)this.m_pnTargetAxisValues.m_dZ;

            float distance = SharpDX.Vector3.Distance(new SharpDX.Vector3(valX, valY, valZ), viewPie3D.m_camera.relativeViewPos);
            SharpDX.Ray ray = viewPie3D.CreatePickRay(new SharpDX.Vector2(this.m_iMouseX, this.m_iMouseY));
            m_ptMouseDirection.X = ray.Direction.X;
            m_ptMouseDirection.Y = ray.Direction.Y;
            m_ptMouseDirection.Z = ray.Direction.Z;
            m_ptMouseDirection.Normalize();

            this.m_pnTargetAxisValues.m_dX += m_ptMouseDirection.X * m_dWheelChangeValue;
            this.m_pnTargetAxisValues.m_dY += m_ptMouseDirection.Y * m_dWheelChangeValue;
            this.m_pnTargetAxisValues.m_dZ += m_ptMouseDirection.Z * m_dWheelChangeValue;
            ExecPropertyChanged(this, this, 0, "");
        }

        internal override void FreeDrawData(FreeDrawDataReason vType = FreeDrawDataReason.None)
        {
            if (_crosshairRenderer != null)
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref _crosshairRenderer);

            base.FreeDrawData(vType);
        }
        internal override bool ChangeParentChartNode(IChartNodeInt newParentNode)
        {
            bool rst = base.ChangeParentChartNode(newParentNode);
            if (rst)
            {
                if (navfi != null) navfi[0] = true;
                else navfi = new bool[2];
            }
            return rst;
        }


        #region properties

        /// <summary>
        /// Owner view.
        /// </summary>
        [ComponentModel.Browsable(false)]
        [ComponentModel.Description("Owner view.")]
        public Views.ViewPie3D.ViewPie3D OwnerView
        {
            get { return m_owner as Views.ViewPie3D.ViewPie3D; }
        }
        /// <summary>
        /// Location coordinate system selection.
        /// </summary>
        [ComponentModel.Description("Location coordinate system selection."),
        ComponentModel.DefaultValue(CoordinateSystem3DPie.ScreenCoordinates)]
        public CoordinateSystem3DPie LocationCoordinateSystem
        {
            get { return m_locationCoordSystem; }
            set
            {
                m_locationCoordSystem = value;
                if (value == CoordinateSystem3DPie.ScreenCoordinates)
                {
                    base.m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
                }
                else if (value == CoordinateSystem3DPie.RelativeCoordinatesToTarget)
                {
                    base.m_locationCoordSystem = CoordinateSystem.RelativeCoordinatesToTarget;
                }
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        #endregion
    }
}
