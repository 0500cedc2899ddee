// AxisSmithBase: joined from 018_ElvaRoWPFChartingMVVM/src/Axes/AxisSmithBase.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using ElvaRo.WPF.Charting.Views.ViewSmith;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Titles;

namespace ElvaRo.WPF.Charting.Axes
{
    /// <summary>Base class for smith axes.</summary>
	[TypeConverter(typeof(WPF.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
    [Description("Base class for smith axes.")]
    [Serializable()]
    public abstract class AxisSmithBase : AxisRoundBase
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal global::ElvaRo.WPF.Charting.UserInteractiveObject.InteractionState amzbq;
        internal bool amzbs;
        internal global::ElvaRo.WPF.Charting.Axes.AxisRoundBase.MouseOverState anfdh;
        internal bool anfdj;
        internal bool anfdk;

        internal ViewSmithBase m_View = null;
        internal AxisTickStyleRound m_AngularTickStyle = null;

        /// <summary>The delegate to use for handlers that receive the RangeChanged event.</summary>
        [Description("The delegate to use for handlers that receive the RangeChanged event.")]
        public delegate void RangeChangedEventHandler(object sender, RangeChangedSmithEventArgs e);

        /// <summary>The delegate to use for handlers that receive the SupplyCustomRealString event.</summary>
        [Description("The delegate to use for handlers that receive the SupplyCustomRealString event.")]
        public delegate void SupplyCustomRealStringEventHandler(object sender, SupplyCustomRealStringEventArgs e);

        /// <summary>The delegate to use for handlers that receive the SupplyCustomImgString event.</summary>
        [Description("The delegate to use for handlers that receive the SupplyCustomImgString event.")]
        public delegate void SupplyCustomImgStringEventHandler(object sender, SupplyCustomImgStringEventArgs e);

        internal static readonly double m_dMinRealVal = 0;
        internal static readonly double m_dMaxRealVal = double.MaxValue;
        protected internal double m_dRefValue = 50;
        internal const double m_dRefValueDefault = 50;


        // USING DEPENDENCY PROPERTIES TO TRIGGER REDRAW OF VIEW:

        /// <summary>
        /// Gridline options for the real-part grid. 
        /// </summary>
        [Description("Gridline options for the real-part grid.")]
        [DefaultValue(false)]
        public GridOptionsSmith GridReal
        {
            get { return (GridOptionsSmith)GetValue(GridRealProperty); }
            set { SetValue(GridRealProperty, value); }
        }
        ///<summary>Indetifies the <see cref="GridReal"/> dependency property.</summary>
        public static readonly DependencyProperty GridRealProperty = DependencyProperty.Register("GridReal", typeof(GridOptionsSmith), typeof(AxisSmithBase), new PropertyMetadata(null, GridRealPropertyChanged));


        /// <summary>
        /// Gridline options for the imaginary-part grid. 
        /// </summary>
        [Description("Gridline options for the imaginary-part grid.")]
        [DefaultValue(false)]
        public GridOptionsSmith GridImg
        {
            get { return (GridOptionsSmith)GetValue(GridImgProperty); }
            set { SetValue(GridImgProperty, value); }
        }
        ///<summary>Indetifies the <see cref="GridImg"/> dependency property.</summary>
        public static readonly DependencyProperty GridImgProperty = DependencyProperty.Register("GridImg", typeof(GridOptionsSmith), typeof(AxisSmithBase), new PropertyMetadata(null, GridImgPropertyChanged));

        /// <summary>
        /// Angular ticks style. 
        /// </summary>
        [Description("Angular ticks style.")]
        public AxisTickStyleRound AngularTickStyle
        {
            get { return (AxisTickStyleRound)GetValue(AngularTickStyleProperty); }
            set { SetValue(AngularTickStyleProperty, value); }
        }
        ///<summary>Indetifies the <see cref="AngularTickStyle"/> dependency property.</summary>
        public static readonly DependencyProperty AngularTickStyleProperty = DependencyProperty.Register("AngularTickStyle", typeof(AxisTickStyle), typeof(AxisSmithBase), new PropertyMetadata(null, AngularTickStylePropertyChanged));


        /// <summary>
        /// Axis reference value.
        /// </summary>
        [Description("Axis reference value.")]
        [DefaultValue(50.0)]
        public double ReferenceValue
        {
            get { return (double)GetValue(ReferenceValueProperty); }
            set { SetValue(ReferenceValueProperty, value); }
        }
        ///<summary>Indetifies the <see cref="ReferenceValue"/> dependency property.</summary>
        public static readonly DependencyProperty ReferenceValueProperty = DependencyProperty.Register("ReferenceValue", typeof(double), typeof(AxisSmithBase), new PropertyMetadata(m_dRefValueDefault, new PropertyChangedCallback(ReferenceValuePropertyChanged)));

        [NonSerialized]
        private double m_dRefValueAtDragStart = m_dRefValueDefault;


        /// <summary> 
        /// Defines if the gridline is visible outside the chart circle.
        /// </summary>
        [Description("Defines if the gridline is visible outside the chart circle.")]
        [DefaultValue(true)]
        public bool ClipGridInsideGraph
        {
            // The getter reads the inverted backing field, which the property callback keeps in
            // sync. It does not read the dependency property value.
            get { return !m_bDrawGridOutside; }
            set { SetValue(ClipGridInsideGraphProperty, value); }
        }
        ///<summary>Indetifies the <see cref="ClipGridInsideGraph"/> dependency property.</summary>
        public static readonly DependencyProperty ClipGridInsideGraphProperty = DependencyProperty.Register("ClipGridInsideGraph", typeof(bool), typeof(AxisSmithBase), new PropertyMetadata(true, ClipGridInsideGraphPropertyChanged));


        /// <summary>
        /// Gets or sets if Real axis is visible. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if Real axis is visible. This is a dependency property.")]
        [DefaultValue(true)]
        public bool RealAxisLineVisible
        {
            get { return (bool)GetValue(RealAxisLineVisibleProperty); }
            set { SetValue(RealAxisLineVisibleProperty, value); }
        }
        public static readonly DependencyProperty RealAxisLineVisibleProperty =
            DependencyProperty.Register("RealAxisLineVisible", typeof(bool), typeof(AxisRoundBase), new PropertyMetadata(true, AxisRoundBase.anfev));

        protected bool m_bDrawGridOutside = false;

        /// <summary>
        /// Defines how the grid is defined. .
        /// </summary>
        [Description(" Defines how the grid is defined. .")]
        [DefaultValue(GridTypeSmith.Distance)]
        public GridTypeSmith GridType
        {
            // This getter and the ones for GridDivSpacing and ShowAbsoluteValues return backing
            // fields that are updated only through the property callbacks.
            get { return m_GridType; }
            set { SetValue(GridTypeProperty,value); }
        }
        ///<summary>Indetifies the <see cref="GridType"/> dependency property.</summary>
        public static readonly DependencyProperty GridTypeProperty = DependencyProperty.Register("GridType", typeof(GridTypeSmith), typeof(AxisSmithBase), new PropertyMetadata(GridTypeSmith.Distance, GridTypePropertyChanged));
        
        [NonSerialized]
        private const GridTypeSmith m_GridTypeDefault = GridTypeSmith.Distance;
        GridTypeSmith m_GridType = GridTypeSmith.Distance;

        /// <summary>
        /// Approximate distance between gridlines.
        /// </summary>
        [Description("Approximate distance between gridlines.")]
        [DefaultValue(80.0)]
        public double GridDivSpacing
        {
            get { return m_dGridSpacing; }
            set { SetValue(GridDivSpacingProperty, value); }
        }
        ///<summary>Indetifies the <see cref="GridDivSpacing"/> dependency property.</summary>
        public static readonly DependencyProperty GridDivSpacingProperty = DependencyProperty.Register("GridDivSpacing", typeof(double), typeof(AxisSmithBase), new PropertyMetadata(m_dDefaultGridSpacing, GridDivSpacingPropertyChanged));

        const double m_dDefaultGridSpacing = 80.0;
        double m_dGridSpacing = m_dDefaultGridSpacing;

        /// <summary>
        /// Determines if the axis shows absolute or normalized values.
        /// </summary>
        [Description("Determines if the axis shows absolute or normalized values.")]
        [DefaultValue(true)]
        public bool ShowAbsoluteValues
        {
            get { return m_bShowAbsValues; }
            set { SetValue(ShowAbsoluteValuesProperty, value); }
        }
        ///<summary>Indetifies the <see cref="ShowAbsoluteValues"/> dependency property.</summary>
        public static readonly DependencyProperty ShowAbsoluteValuesProperty = DependencyProperty.Register("ShowAbsoluteValues", typeof(bool), typeof(AxisSmithBase), new PropertyMetadata(true, ShowAbsoluteValuesPropertyChanged));
        const bool m_bDefaultShowAbsoluteValues = true;
        protected bool m_bShowAbsValues = true;


        // LOCALS:  
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData anfgc = null;
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData anfgd = null;
        [NonSerialized]
        internal List<global::ElvaRo.RenderingEngine.DrawData> anfge = null;
        [NonSerialized]
        internal List<global::ElvaRo.RenderingEngine.DrawData> anfgf = null;
        [NonSerialized]
        internal List<tasjw> anfgg = null;
        [NonSerialized]
        internal List<tasjw> anfgh = null;
        internal GridOptionsSmith m_GridOptionsReal = null;
        internal GridOptionsSmith m_GridOptionsImg = null;

        [NonSerialized]
        RangeChangedEventHandler m_rangeChanged = null;


        protected AxisSmithBase(ViewSmithBase owner)
            : base(owner)
        {
            this.m_View = owner;
        }

        /// <summary>Parameterless constructor for AxisSmithBase.</summary>
        protected AxisSmithBase()
        {
        }


        /// <summary>Occurs after any value in the axis has been changed, giving you an opportunity to reset parameters that are dependent on other values in the axis.</summary>
        protected override void Construct()
        {
            // Order matters: CreateGridOptionsImg reads the real grid options, so the real options
            // are created first.
            CreateAngularTickStyle();
            CreateGridOptionsReal();
            CreateGridOptionsImg();

            // reset DP:s:
            SetCurrentValue(AxisSmithBase.AngularTickStyleProperty, m_AngularTickStyle);
            // The dependency properties are pointed at the newly created objects so that later
            // property callbacks see them as unchanged.
            SetCurrentValue(AxisSmithBase.GridRealProperty, m_GridOptionsReal);
            SetCurrentValue(AxisSmithBase.GridImgProperty, m_GridOptionsImg);

            base.Construct();

            return;
        }

        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // The drag start value is not serialized, so it is reset to the default after
            // deserialization.
            m_dRefValueAtDragStart = m_dRefValueDefault;
        }

        // DISPOSAL:
        protected override void Dispose(bool disposing)
        {
            // Child objects are disposed only on explicit disposal. The references are cleared in
            // both cases so that nothing is used after disposal.
            if(disposing)
            {          
                if (anfgg != null) { anfgg.DisposeAllAndClear(); }
                if (anfgh != null) { anfgh.DisposeAllAndClear(); }
                if (m_AngularTickStyle != null) { m_AngularTickStyle.Dispose(); }
                if (m_GridOptionsReal != null) { m_GridOptionsReal.Dispose(); }
                if (m_GridOptionsImg != null) { m_GridOptionsImg.Dispose(); }
            }
            anfgg = null;
            anfgh = null;
            m_GridOptionsReal = null;
            m_GridOptionsImg = null;
            m_cursorAxisDrag = null;
            m_AngularTickStyle = null;
            base.Dispose(disposing);
            return;
        }


        // FUNCTIONS REQUIRED BY OBJECT BASE :
        protected override void CreateLabelsFont()
        {
            m_labelsFont = taspg.amwqd(taspf.amyvi);
            if (m_labelsFontRef != null) { m_labelsFontRef.Dispose(); }
            m_labelsFontRef = tasnc.amtqa(m_labelsFont, this);
            SetCurrentValue(LabelsFontProperty, m_labelsFontRef);
        }

        void CreateAngularTickStyle()
        {
            if (m_AngularTickStyle != null) { m_AngularTickStyle.Dispose(); }
            m_AngularTickStyle = new AxisTickStyleRound(this);
            m_AngularTickStyle.m_iLineLength = 8;
            ChartTools.amypp(ref m_AngularTickStyle.m_colorUI, DefaultColors.AxisMajorDivTick, ref m_AngularTickStyle.amvlw);
            m_AngularTickStyle.m_enumAlignment = Alignment.Near;
            m_AngularTickStyle.SetCurrentValue(AxisTickStyle.LineLengthProperty, m_AngularTickStyle.m_iLineLength);
            m_AngularTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, m_AngularTickStyle.m_colorUI);
            m_AngularTickStyle.SetCurrentValue(AxisTickStyle.AlignmentProperty, m_AngularTickStyle.m_enumAlignment);
            SetCurrentValue(AxisSmithBase.AngularTickStyleProperty, (object)m_AngularTickStyle);
        }

        
        protected virtual void CreateGridOptionsReal()
        {
            if (m_GridOptionsReal != null)
            {
                m_GridOptionsReal.Dispose();
            }

            m_GridOptionsReal = new GridOptionsSmith(this);
            // The real grid uses the default axis colour at one third of its alpha.
            ColorRD colorGrid = ColorRD.FromArgb(DefaultColors.AxisMajorDivTick.A / 3, (int)DefaultColors.AxisMajorDivTick.R, (int)DefaultColors.AxisMajorDivTick.G, (int)DefaultColors.AxisMajorDivTick.B);
            ChartTools.SetColorAndUpdateColorWPF(ref m_GridOptionsReal.amvlw, colorGrid, ref m_GridOptionsReal.m_colorUI);
        }

        protected virtual void CreateGridOptionsImg()
        {
            if (m_GridOptionsImg != null)
            {
                m_GridOptionsImg.Dispose();
            }

            m_GridOptionsImg = new GridOptionsSmith(this);
            // The imaginary grid copies its colour from the real grid, so CreateGridOptionsReal
            // must run before this method. m_GridOptionsReal must not be null here.
            ChartTools.SetColorAndUpdateColorWPF(ref m_GridOptionsImg.amvlw, m_GridOptionsReal.amvlw, ref m_GridOptionsImg.m_colorUI);
        }
        

        /// <summary>
        /// Create a new default angular grid options.
        /// </summary>
        protected override void CreateGridOptionsAngular()
        {
            base.CreateGridOptionsAngular();
            // The angular grid uses a quarter of its own alpha and starts hidden.
            ChartTools.SetColorAndUpdateColorWPF(ref m_gridOptionsAngular.amvlw, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(m_gridOptionsAngular.amvlw.A / 4, m_gridOptionsAngular.amvlw), ref m_gridOptionsAngular.m_colorUI);
            m_gridOptionsAngular.Visible = false;
        }
        
        
        internal override void FreeDrawData()
        {
            anfdj = true;
            anfdk = true;

            // Both grid geometry caches and the label caches are released, and anfdj and anfdk are
            // set so that everything is regenerated on the next draw.
            tasnc.amwho(anfgc);
            anfgc = null;    
            tasnc.amwho(anfgd);
            anfgd = null;
            global::ElvaRo.RenderingEngine.DrawData.amuzh(anfge);
            global::ElvaRo.RenderingEngine.DrawData.amuzh(anfgf);
            anfge = null;
            anfgf = null;
            global::ElvaRo.RenderingEngine.DrawData.amwon(ref anfdm);
            global::ElvaRo.RenderingEngine.DrawData.amwon(ref anfdp);
            base.FreeDrawData();
            return;
        }


        internal override void OnPropertyChanged(object sender, object changedObject, uint changeFlags, string propertyName)
        {
            // A change in the angular tick style drops the cached anfdn so that the ticks are
            // rebuilt.
            if (changedObject == m_AngularTickStyle) 
            { 
                anfdj = true; 
                tasnc.amwho(anfdn); 
                anfdn = null; 
            } 
            if (sender == m_scaleNib) { anfdj = true; }
            base.OnPropertyChanged(this, changedObject, changeFlags, propertyName);
            return;
        }
        
        /// <summary>
        /// This returns false only if anfdk is clear, neither grid's gridline settings are dirty,
        /// the angular ticks are hidden or anfdn exists, and either the angular labels are hidden
        /// or anfdm exists. In every other case it returns true.
        /// </summary>
        internal bool anfhg
        {
            get
            {
                if (anfdk == false)
                {
                    if ((m_GridOptionsReal == null) || (m_GridOptionsReal.m_bIsGridlineSettingsDirty == false))
                    {
                        if ((m_GridOptionsImg == null) || (m_GridOptionsImg.m_bIsGridlineSettingsDirty == false))
                        {
                            if ((m_AngularTickStyle == null) || (m_AngularTickStyle.Visible == false) || (anfdn != null))
                            {
                                return (m_bAngularLabelsVisible == true) && (anfdm == null);
                            }
                        }
                    }
                }
                
                return true;
            }
        }

        void SetReferenceValue(double value)
        {          
            if (m_dRefValue != value)
            {
                m_dRefValue = value;
                bool flag = false;
                aneyz(ref flag);
                // angla runs only when the handled flag is still false after the RangeChanged
                // notification. The event is always raised before the axis is marked changed.
                if (!flag) { angla(this, this, 128u, ""); }            
            }
        }


        void SetShowAbsoluteValues(bool value)
        {
            m_bShowAbsValues = value;
            anfdk = true;
        }

       
        /// <summary>
        /// Passing null replaces the options with fresh defaults instead of clearing them. Any
        /// other new instance disposes the previous one and is attached to this axis.
        /// </summary>
        bool SetGridOptionsReal(GridOptionsSmith options)
        {
            if (m_GridOptionsReal != options)
            {
                if (options == null)
                {
                   CreateGridOptionsReal();
                }
                else
                {
                    if (m_GridOptionsReal != null)
                    {
                        m_GridOptionsReal.Dispose();
                    }
                
                    m_GridOptionsReal = options;
                    if (m_GridOptionsReal != null) { m_GridOptionsReal.SetNewParent(this); }
                }
                return true;
            }
            return false;
        }

        bool SetGridOptionsImg(GridOptionsSmith options)
        {
            if (m_GridOptionsImg != options)
            {
                if (options == null)
                {
                    CreateGridOptionsImg();
                }
                else
                {
                    if (m_GridOptionsImg != null)
                    {
                        m_GridOptionsImg.Dispose();
                    }

                    m_GridOptionsImg = options;         
                    if (m_GridOptionsImg != null) { m_GridOptionsImg.SetNewParent(this); }
                }
                return true;
            }
            return false;
        }
     
        /// <summary>
        /// A null tick style is stored but reports no change, so the property callback's view
        /// update is its only effect.
        /// </summary>
        bool SetAngularTickStyle(AxisTickStyleRound tickStyle)
        {
            if (m_AngularTickStyle == tickStyle) { return false; }
            m_AngularTickStyle = tickStyle;
            if (m_AngularTickStyle != null)
            {
                m_AngularTickStyle.SetNewParent(this);
                return true;
            }
            return false;
        }

        bool SetGridType(GridTypeSmith gridType)
        {
            if (m_GridType != gridType) 
            { 
                m_GridType = gridType; 
                anfdk = true; 
                return true; 
            }
            return false;
        }

        bool SetGridSpacing(double spacing)
        {
           if (m_dGridSpacing != spacing)
            {
                m_dGridSpacing = spacing;
                // Spacing affects the grid only in Distance mode. In other modes the value is
                // stored without forcing a grid rebuild.
                if (m_GridType == GridTypeSmith.Distance) { anfdk = true; }
                return true;
            } return false;
        }

        bool SetDrawGridOutside(bool drawOutside)
        {
            if (drawOutside != m_bDrawGridOutside)
            {
                m_bDrawGridOutside = drawOutside;
                anfdk = true;
                return true;
            }
            return false;
        }


        /// <summary>Event to format imaginary value as a custom string.</summary>
        [Description("Event to format imaginary value as a custom string.")]
        public event SupplyCustomImgStringEventHandler SupplyCustomImgString = null;

        /// <summary>Event to format Real as a custom string.</summary>
        [Description("Event to format Real as a custom string.")]
        public event SupplyCustomRealStringEventHandler SupplyCustomRealString = null;
        
        protected void AxisEventToString(object o, SupplyCustomImgStringEventArgs args)
        {
            if (SupplyCustomImgString != null) 
            {
                SupplyCustomImgString(this, args);
            }
        }

        protected void AxisEventToString(object o, SupplyCustomRealStringEventArgs args)
        {
            if (SupplyCustomRealString != null)
            {
                SupplyCustomRealString(this, args);
            }
        }

        internal override bool SetNewParent(IChartNodeInt owner)
        {
            bool flag = base.SetNewParent(owner);
            ViewSmithBase viewSmith = owner as ViewSmithBase;
            // An owner that is not null and not a ViewSmithBase is rejected. A null owner detaches
            // the axis from its view.
            if ((viewSmith == null) && (owner != null)) { throw new System.ArgumentException(tastd.anfys(95836)); }
            m_View = viewSmith;

            bool flag2 = false;

            if (m_AngularTickStyle != null) { flag |= m_AngularTickStyle.SetNewParent(this); }
            if (m_title != null) { flag |= m_title.SetNewParent(this); }
            if (m_units != null) { flag |= m_units.SetNewParent(this); }
            if (m_GridOptionsReal != null) { flag2 |= m_GridOptionsReal.SetNewParent(this); }
            if (m_GridOptionsImg != null) { flag2 |= m_GridOptionsImg.SetNewParent(this); }

            flag |= flag2;
            // Reattaching either grid options object forces the grid to be rebuilt, in addition to
            // reporting the change.
            if (flag2) { anfdk = true; }


            if (m_scaleNib != null) { flag |= m_scaleNib.SetNewParent(this); }

            
            return flag;
        }

        /// <summary>
        /// MOUSE INTERACTION HANDLER
        /// </summary>
        internal override bool anglq(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType enumEventType, tasnj mp, bool bLeftMouseButtonPressed, bool bOutside, bool bAxis)
        {
            // A hidden axis ignores all mouse input and reports no change.
            if (m_bVisible == false)
            {
                return false;
            }

            base.anglq(e, enumEventType, mp, true, bOutside, bAxis);

            anfdh = m_mouseOverState;
            m_mouseOverState = mbjvf.amtxn;

            if (!bOutside)
            {
                if ((m_bAllowMouseScaling) && (anfek(anfdu, e)))
                {
                    m_mouseOverState = mbjvf.anffh;
                }
                else if ((m_bDiamAxisLineVisible) && (anfel(m_iMouseX, m_iMouseY)))
                {
                    m_mouseOverState = mbjvf.anewz;
                }
                else if ((m_bAngularAxisCircleVisible) && (anfem(m_iMouseX, m_iMouseY)))
                {
                    m_mouseOverState = mbjvf.anfff;
                }
            }
            if (m_mouseOverState != mbjvf.amtxn)
            {
                // Being over a handle takes priority in this order: scale nib, diameter line,
                // angular circle.
                HandleOver(); // this will not change state if we're in a dragging something state
            }
            else
            {
                HandleNotOver();
            }

            // paint the visible handles if we're idling over axis
            if ((m_mouseOverState != mbjvf.amtxn) && (amzbq == InteractionState.Idle))
            {
                amzbq = InteractionState.IdleOver;
            }
            if (anfdh != m_mouseOverState)
            {
                amzbs = true;
            }

            if (amzbq == InteractionState.Selecting)
            {
                if (enumEventType == UserInteractiveDeviceEventType.Pressed)
                {
                    // The reference is captured on press. Both drag formulas scale from this
                    // value, so it has to be taken before the state can switch to Drag.
                    m_dRefValueAtDragStart = m_dRefValue;

                    switch (m_mouseOverState) {
                        case mbjvf.anewz:                            
                            if (m_bAllowMouseScaling) { anfdg = mbjve.anffb; }
                            break;
                        case mbjvf.anffh:
                            if (m_bAllowMouseScaling) { anfdg = mbjve.anffe; }
                            break;
                        default:
                            // Pressing outside a scalable part cancels the drag mode. It also
                            // drops back to IdleOver, so a later move cannot enter Drag from this
                            // press.
                            anfdg = mbjve.amwmd;
                            amzbq = UserInteractiveObject.InteractionState.IdleOver;
                            break;
                    }
                    
                    amzbs = true;
                    return true;
                }
                else if(enumEventType == UserInteractiveDeviceEventType.Moved)
                {
                    amzbq = UserInteractiveObject.InteractionState.Drag;
                }
            }
            if (amzbq == InteractionState.Drag)
            {
                // The distance is measured from amzbv, not from the previous move. Every drag step
                // therefore recomputes the reference from m_dRefValueAtDragStart instead of
                // compounding step by step.
                double dMouseDiff = amzbv - m_iMouseX;
                switch (anfdg)  
                {
                    case mbjve.anffb:
                    case mbjve.anffe:
                        // Only the anffe drag mode takes m_scaleNib.Reversed into account. Unless
                        // the nib is reversed, its direction is flipped so that it moves the
                        // opposite way to anffb.
                        if (anfdg != mbjve.anffb)
                        {
                            if (!m_scaleNib.Reversed) { dMouseDiff *= -1; }
                        }
                        if (m_bAllowMouseScaling)
                        {
                            // The pixel distance is divided by m_View.anaug to make the drag
                            // independent of chart size. Only the magnitude is used here; the sign
                            // of dMouseDiff picks the branch below.
                            var dNormalizedMouseDiff = Math.Abs(dMouseDiff / m_View.anaug);
                            if (dMouseDiff < 0)
                            {         
                                // Dragging one way shrinks the reference linearly: with a start
                                // value of 50 and a drag of a quarter of m_View.anaug, the new
                                // value is 50 * 0.75 = 37.5. Once the drag reaches the full anaug
                                // width the value hits 0, and the property callback then floors it
                                // at 1e-8.
                                ReferenceValue = m_dRefValueAtDragStart * (1 - dNormalizedMouseDiff);
                            }
                            else
                            {
                                // Dragging the other way grows the reference linearly by the same
                                // ratio, so 50 dragged by 0.1 of anaug becomes 50 * 1.1 = 55.
                                ReferenceValue = m_dRefValueAtDragStart * (1 + dNormalizedMouseDiff);
                            }
                        }
                        break;
                }
                amzbs = true;
                return true;
            }
            if (amzbq != InteractionState.Release)
            {
                anfdg = mbjve.amwmd;
                if (m_mouseOverState == mbjvf.amtxn)
                {
                    amzbq = InteractionState.Idle;
                }
            }
            else
            {
                if (m_mouseOverState == mbjvf.amtxn)
                {
                    amzbq = InteractionState.Idle;
                }
            }
            // A redraw is reported only if the interaction state differs from amzbr.
            return (amzbq != amzbr);
        }
        
        /// <summary>
        /// Converts value into the screen coordinates according to the axis values.
        /// </summary>
        /// <param name="value"> value that is converted.</param>
        /// <param name="useDIP"> If True then coordinates are in dips else in pixels.</param>
        /// <returns>Axis coordinates in DIPs in chart area.</returns>
        public override PointFloat ValueToCoord(IPointRound value, bool useDIP = true)
        {
            // PointSmith is tested first so that it is passed on as it is. Any other IPointSmith
            // is copied into a new PointSmith, and any other point type yields NaNPoint rather
            // than throwing.
            if ((value as PointSmith) != null)
            {
                var pointSmith = (PointSmith)value;
                return ValueToCoord(pointSmith, useDIP);
            }
            if((value as IPointSmith) != null)
            {
                var iPointSmith = (IPointSmith)value;
                return ValueToCoord(new PointSmith(iPointSmith.RealValue, iPointSmith.ImgValue), useDIP);
            }
            else
            {
                return PointFloat.NaNPoint;
            }
        }

        /// <summary>
        /// Converts value into the screen coordinates according to the axis values.
        /// </summary>
        /// <param name="value"> value that is converted.</param>
        /// <param name="useDIP"> If True then coordinates are in dips else in pixels.</param>
        /// <returns>Axis coordinates in DIPs in chart area.</returns>
        public PointFloat ValueToCoord(PointSmith value, bool useDIP = true)
        {
            if(m_View == null) 
            {
                throw new ArgumentException(tastd.anfys(95846)); 
            }

            // The point is converted to normalized form using the current reference and then
            // mapped. The temporary is disposed once its coordinates have been taken.
            var point = value.amwhh(m_dRefValue);
            var result = anfgw(point);
            m_View.UCValueToCoord(ref result, useDIP);
            point.Dispose();
            return result;
        }

        /// <summary>
        /// Converts value into the screen coordinates according to the smith axis values.
        /// </summary>
        /// <param name="real">Smith point's real-part value.</param>
        /// <param name="imaginary">Smith point's imaginary-part value.</param>
        /// <param name="x">X-coordinate of chart area in DIPs.</param>
        /// <param name="y">Y-coordinate of chart area in DIPs.</param>
        /// <param name="useDIP">If true then coordinates are in dips else in pixels.</param>
        public void ValueToCoord(double real, double imaginary, out float x, out float y, bool useDIP = true)
        {            
            using (PointSmith point = new PointSmith(real, imaginary))
            {
                var coords = ValueToCoord(point, useDIP);
                x = coords.X;
                y = coords.Y;
            }

            return;
        }

        /// <summary>
        /// Returns value of Smith point at given coordinates.
        /// </summary>
        /// <param name="coord"> value that is converted.</param>
        /// <param name="useDIP"> if True then coordinates are in dips else in pixels.</param>
        /// <returns>Axis coordinates in DIPs in chart area.</returns>
        public PointSmith CoordToValue(PointFloat coord, bool useDIP = true)
        {
            if(m_View == null) 
            {
                throw new ArgumentException(tastd.anfys(96141)); 
            }

            m_View.CoordsToUCValue(ref coord, useDIP);
            var point = anfgx(coord);
            point.amzev(m_dRefValue);
            return point;
        }

        /// <summary>
        /// Converts coordinates into the Smith axis values.
        /// </summary>
        /// <param name="x">X-coordinate in pixels.</param>
        /// <param name="y">Y-coordinate in pixels.</param>
        /// <param name="real">Smith point's real-part value.</param>
        /// <param name="imaginary">Smith point's imaginary-part value.</param>
        /// <param name="useDIP"> if True then coordinates are in dips else in pixels.</param>
        public void CoordToValue(float x, float y, out double real, out double imaginary, bool useDIP = true)
        {
            var point = CoordToValue(new PointFloat(x, y), useDIP);
            real = point.amzez;
            imaginary = point.amzey;

            return;
        }


        /// <summary>
        /// All four helpers scale by m_dRefValue. With the default of 50, NormReal(100) = 2 and
        /// AbsReal(2) = 100.
        /// </summary>
        protected internal double NormImg(double Img) { return Img / m_dRefValue; }
        protected internal double NormReal(double Real) { return Real / m_dRefValue; }
        protected double AbsImg(double Img) { return Img * m_dRefValue; }
        protected internal double AbsReal(double Real) { return Real * m_dRefValue; }


        /// <summary>
        /// Converts normalized value to absolute value.
        /// </summary>
        /// <param name="value"> Normalized value that is converted.</param>
        /// <returns>Converted absolute value.</returns>
        public double NormToAbs(double value)
        {
            return AbsReal(value);
        }

        /// <summary>
        /// Converts absolute value to normalized value.
        /// </summary>
        /// <param name="value"> Absolute value that is converted.</param>
        /// <returns>Converted normalized value.</returns>
        public double AbsToNorm(double value)
        {
            return NormReal(value);
        }


        /// <summary>
        /// Worked values with the default scale: anfgs(2) = 0.5, anfgt(1) = 0.5, anfgu(4) = 0.25,
        /// anfgv(0.5) = 1. anfgv undoes anfgt, and anfgu equals anfgs. An argument of 0 gives
        /// infinity, or NaN if both parts are 0.
        /// </summary>
        internal static double anfgs(double value, double scale = 1) { return 1 / value * scale; }
        internal static double anfgt(double value, double scale = 1) { return 1 / (1 + value) * scale; }
        internal static double anfgu(double value, double scale = 1) { return scale / value; }
        internal static double anfgv(double value, double scale = 1) { return (scale / value) - 1;}


        /// <summary>
        /// Converts a value of smith type into an equivalent axis coordinates.
        /// </summary>
        /// <param name="point">The value to be converted.</param>
        /// <returns>Axis coordinates in DIPs in chart area.</returns>
        public PointFloat ValueToUCValue(IPointSmith point)
        {
            PointSmith p;
            if(point is PointSmith)
            {
                p = point as PointSmith;
                // A PointSmith that is not yet normalized is scaled by the reference. Points of
                // other IPointSmith types are copied and then converted with amzeu.
                if(!p.m_bNormalized) 
                {
                    p = p.amwhh(m_dRefValue);
                }
            }
            else
            {
                p = new PointSmith(point);
                p.amzeu(m_dRefValue);
            }

            return anfgw(p);
        }

        internal PointFloat anfgw(PointSmith point)
        {          
            return anfgw(new PointDouble(point.amzez, point.amzey));
        }

        internal PointFloat anfgw(PointDouble point)
        {
            // This is the forward Smith mapping from normalized (real, imaginary) to a unit-circle
            // position. For example, (0, 0) gives realValue 1 and imgValue +∞, so the angle is π
            // and the result is (-1, 0). The point (1, 0) gives realValue 0.5 and lands at (0, 0),
            // the centre.
            double realValue = anfgt(point.X);
            double imgValue = anfgs(point.Y);
            // Doubling the Atan2 angle places the point on the constant-real circle of radius
            // realValue, which touches x = 1. The x value of 1 - realValue + xVal shifts that
            // circle's centre to 1 - realValue.
            double angle = 2.0 * Math.Atan2(imgValue, realValue);
            double xVal = Math.Cos(angle) * realValue;
            double yVal = Math.Sin(angle) * realValue;

            return new PointFloat((float)(1.0 - realValue + xVal), (float)yVal);
        }

        internal PointSmith anfgx(PointFloat coord)
        {
            // This inverts anfgw. The input is moved so that the tangent point (1, 0) becomes the
            // origin, and the real and imaginary circle diameters are recovered from the distance
            // and the angle. For example, coord (0, 0) gives temp 1 and angle 0, so realValue is
            // 0.5 and anfgv returns 1. The imaginary part comes out as scale/∞, which is 0.
            double x = (double)coord.X - 1.0;
            double y = (double)coord.Y;         
            double temp = Math.Sqrt(Math.Pow(x, 2.0) + Math.Pow(y, 2.0));
        
            double angle = Math.Atan2(y, -x);
            double cosAngle = Math.Cos(angle);
            double realValue = temp / 2.0 / cosAngle;
     
            angle = Math.PI / 2 - angle;
            cosAngle = Math.Cos(angle);
            double imgValue = temp / 2.0 / cosAngle;

            var point = new PointSmith(anfgv(realValue), anfgu(imgValue));
            // The result is in normalized units. CoordToValue scales it back with m_dRefValue
            // through amzev.
            point.m_bNormalized = true;

            return point;
        }


        public override string ToString()
        {
            return "";
        }


        /// <summary> 
        /// STRING RENDERING:
        /// </summary>
        internal override ElvaRo.RenderingDefinitions.PointFloat GetTitlePosition(BorderedFilledTitle title)
        {
            // The title position is treated as a Smith value and converted in pixels, not DIPs.
            return tasnc.amwgn(ValueToCoord(new PointSmith(title.amzcn.X, title.amzcn.Y), false));
        }
        
        internal override AngularGridSettings GetAngularGridSettings()
        {
            return new AngularGridSettings()
            {
                TicksVisible = m_AngularTickStyle != null && m_AngularTickStyle.m_bVisible,
                TickWidth = m_AngularTickStyle != null ? m_AngularTickStyle.TickMarkWidth : 1,
                TickColor = m_AngularTickStyle != null ? m_AngularTickStyle.amvlw.amvqd() : 0,
                TickLength = m_AngularTickStyle != null ? m_AngularTickStyle.m_iLineLength : 5,
                AxisLengthFactor = 0,
                KeepLabelsInView = false,
                TickAlignment = m_AngularTickStyle != null ? m_AngularTickStyle.m_enumAlignment : Alignment.Near
            };
        }


        internal override int GetOuterLabelsExtraSpace()
        {
            return m_AngularTickStyle != null ? m_AngularTickStyle.m_iLineLength : 0;
        }


        /// <summary>
        /// CALLBACKS:
        /// </summary>
        [Description("Range has changed.")]
        public event RangeChangedEventHandler RangeChanged
        {
            add
            {
                // The handler list is swapped with compare-and-exchange in a loop, so that
                // concurrent add and remove calls never lose a handler. If another thread changed
                // the field between the read and the exchange, the loop retries with a spin
                // back-off.
                System.Threading.SpinWait sw = new System.Threading.SpinWait();
                while (true)
                {
                    RangeChangedEventHandler current = m_rangeChanged;
                    RangeChangedEventHandler pHold = (RangeChangedEventHandler)Delegate.Combine(current, value);
                    RangeChangedEventHandler effectiveOld = System.Threading.Interlocked.CompareExchange<RangeChangedEventHandler>(ref m_rangeChanged, pHold, current);
                    if (ReferenceEquals(effectiveOld, current)) break;
                    sw.SpinOnce();
                }
            }
            remove
            {
                System.Threading.SpinWait sw = new System.Threading.SpinWait();
                while (true)
                {
                    RangeChangedEventHandler current = m_rangeChanged;
                    RangeChangedEventHandler pHold = (RangeChangedEventHandler)Delegate.Remove(current, value);                   
                    RangeChangedEventHandler effectiveOld = System.Threading.Interlocked.CompareExchange<RangeChangedEventHandler>(ref m_rangeChanged, pHold, current);
                    if (ReferenceEquals(effectiveOld, current)) break;
                    sw.SpinOnce();
                }
            }
        }

        internal void aneyz(ref bool handled)
        {
            // RangeChanged fires only while aneyd is set. It carries the reference value that was
            // just stored.
            if ((aneyd) && (m_rangeChanged != null)) { m_rangeChanged(this, new RangeChangedSmithEventArgs(this, m_dRefValue)); }
        }

        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return null;
        }

        protected override void SetGridDivCount(int iNew)
        {
            m_iGridDivCount = iNew;
            // A zero or negative count is stored but does not request a view update.
            if (m_iGridDivCount > 0) { RequestViewUpdate(1024u); }
        }

        void RequestViewUpdate(uint updateType)
        {
            if (m_ViewBase != null) { m_ViewBase.amxoy(updateType, null); }
        }

        internal static void AngularTickStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (AxisSmithBase)d;
            var v = (AxisTickStyleRound)e.NewValue;
            // Setting the same tick style instance again causes neither a reattach nor a view
            // update.
            if (obj.m_AngularTickStyle == v) { return; }
            obj.SetAngularTickStyle(v);
            obj.RequestViewUpdate(1024u);
        }

        static void GridRealPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as AxisSmithBase;
            // The view is updated only when the options actually changed and the axis has a view.
            if (obj.SetGridOptionsReal(e.NewValue as GridOptionsSmith))
            {
                if (obj.m_View != null) { obj.RequestViewUpdate(0u); }
            }
        }

        static void GridImgPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as AxisSmithBase;
            if (obj.SetGridOptionsImg(e.NewValue as GridOptionsSmith))
            {
                if (obj.m_View != null) { obj.RequestViewUpdate(0u); }

            }
        }


        static void ReferenceValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as AxisSmithBase;
            if (e.NewValue != e.OldValue)
            {
                // The new value is floored at 1e-8 before it is stored, so a zero or negative
                // reference never reaches the divisions in NormReal and NormImg or the Math.Pow in
                // the drag handler. For example, setting -5 stores 1e-8.
                obj.SetReferenceValue(System.Math.Max((double)e.NewValue, 0.00000001));
                obj.RequestViewUpdate(0u);
            }
        }

        static void ClipGridInsideGraphPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as AxisSmithBase;
            if (e.NewValue != e.OldValue)
            {
                if (obj.SetDrawGridOutside(!(bool)e.NewValue)) { obj.RequestViewUpdate(0u); }   
            }
        }

        static void GridTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as AxisSmithBase;
            if (e.NewValue != e.OldValue)
            {
                if (obj.SetGridType((GridTypeSmith)e.NewValue)) { obj.RequestViewUpdate(0u); }
            }
        }

        static void GridDivSpacingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as AxisSmithBase;
            if (e.NewValue != e.OldValue)
            {
                if (obj.SetGridSpacing((double)e.NewValue)) { obj.RequestViewUpdate(0u); }
            }
        }

        static void ShowAbsoluteValuesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as AxisSmithBase;
            if (e.NewValue != e.OldValue)
            {
                obj.SetShowAbsoluteValues((bool)e.NewValue);
                obj.RequestViewUpdate(0u);
            }
        }

    }
}
