/*
 * Defines chart setting nodes for a 3D view: the base 3D legend box position, a frame box with a
 * line color and style, a light and a material. Light3D and Material3D keep serialized UI values,
 * such as Color or double, next to NonSerialized render-side values, and an OnDeserialized handler
 * rebuilds those from the UI values. Most setters update both halves and then reset a rendering
 * cache. FrameBox instead stores its line color as a packed int and skips the reset when a value
 * is unchanged. Light3D owns two PointDoubleXYZ children. It disposes a replaced child and builds
 * a default again when null is assigned.
 */
namespace ElvaRo.WinForms.Charting.Views.View3D
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Runtime.Serialization;

    using ElvaRo.MathTools;
    using RenderingAPI;
    using RenderingEngine;
    using Series3D;
    using TypeConverters;
    using ElvaRo.RenderingDefinitions;

    #region LegendBox3DBase
    /// <summary>
    /// LegendBox shows the series names and draw styles in a box.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ElvaRo.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("LegendBox shows the series names and draw styles in a box.")]
    public class LegendBox3DBase : LegendBoxBase
    {
        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public LegendBox3DBase() 
        {
            // Construct is empty, so this class adds no state beyond LegendBoxBase.
            Construct();
        }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner.</param>
        public LegendBox3DBase(IChartNode owner) : base(owner)
        {
            Construct();
        }
        #endregion
        #region Construct & Dispose
        void Construct()
        {
        }
        /// <summary>
        /// Disposes of user allocations.
        /// </summary>
        /// <param name="disposing">Indicates if the execution is being called from a Dispose method call.</param>
        protected override void Dispose( bool disposing )
        {
            base.Dispose(disposing); 
        }
        #endregion Construct & Dispose
        #region SetOrTryToSetMethods
        internal override void SetPosition(LegendBoxPosition value)
        {
            // Override that only forwards to the base implementation.
            base.SetPosition(value);
        }
        #endregion
        #region DefaultValues
        /// <summary>
        /// Position of the legend box in relation to rest of the chart.
        /// </summary>
        [Description("Position of the legend box in relation to rest of the chart.")]
        [DefaultValue(LegendBoxPosition.BottomRight)]
        public LegendBoxPosition Position
        {
            get 
            { 
                return m_position;
            }
            set
            {
                // The old value is checked before it is overwritten, so the user-moved flag is
                // cleared whenever the previous position was Manual, including when Manual is
                // assigned again.
                if(m_position == LegendBoxPosition.Manual) m_bUserHasMovedLegendBox = false;
                m_position = value;
                ResetRenderingCache(this, this, Files.RenderStyles.ALL, "");
            }
        }

        #endregion DefaultValues
    }
    #endregion
    
    #region FrameBox
    /// <summary>
    /// Frame box is the box (quad) that is drawn around the 3D scene...
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ElvaRo.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("Framebox that shows the 3D area we're focusing, as addition to walls. ")]
    public class FrameBox : UiSettings
    {
        /// <summary>
        /// Line color as a packed ARGB int; the setter returns early on an equal value, so
        /// repeating a color does not trigger ResetAllRendering.
        /// </summary>
        internal int InternalLineColor
        {
            get
            {
                return m_iLineColorInt;
            }
            private set
            {
                if(InternalLineColor == value) return;
                m_iLineColorInt = value;
                ResetAllRendering();
            }
        }
        /// <summary>
        /// Framebox styling...
        /// </summary>
        public enum FrameBoxStyle
        {
            /// <summary>
            /// Off, framebox is not drawn at all.
            /// </summary>
            Off,
            /// <summary>
            /// Framebox's all sides are drawn around the data view.
            /// </summary>
            AllEdges,
        }
        /// <summary>
        /// Same early-return rule as InternalLineColor: only a real style change resets rendering.
        /// </summary>
        internal FrameBoxStyle InternalStyle 
        {
            get
            {
                return m_eStyleInt;
            }
            private set
            {
                if(m_eStyleInt == value) return;
                m_eStyleInt = value;
                ResetAllRendering();
            }
        }
        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public FrameBox()
        {
            Construct();
        }
        #endregion
        #region ConstructDestructMethods
        private void Construct()
        {
            
        }
        /// <summary>
        /// Disposes of user allocations.
        /// </summary>
        /// <param name="disposing">Dispose resources.</param>
        protected override void Dispose( bool disposing )
        {
            base.Dispose(disposing);
        }
        #endregion
        #region PublicApiInternal
        /// <summary>
        /// Return the String that represents the current object.
        /// </summary>
        /// <returns>String that represents the current object.</returns>
        public override string ToString()
        {
            return "";
        }
        #endregion
        #region Variables
        /// <summary>
        /// Default is ColorRD.White packed into an int; LineColor writes Color.ToArgb into this
        /// field and reads it back through ColorRD, so the round trip depends on ColorRD reading
        /// the int in the same ARGB layout.
        /// </summary>
        private int m_iLineColorInt = ColorRD.White.ToPackedColor();
        /// <summary>
        /// Used by the DefaultValue attribute on Style; m_eStyleInt also starts as Off because Off
        /// is the enum's first member, value 0.
        /// </summary>
        private const FrameBoxStyle m_eStyleDefault = FrameBoxStyle.Off;
        private FrameBoxStyle m_eStyleInt;
        #endregion
        #region Properties
        /// <summary>
        /// Color of the FrameBox line color.
        /// </summary>
        [DefaultValue(typeof(Color), "White")]
        [Description("Color of the FrameBox line color. ")]
        public Color LineColor
        {
            get
            {
                // Unpacks the stored int into channels, e.g. Color.Red stored as -65536
                // (0xFFFF0000) comes back as A=255, R=255, G=0, B=0.
                ColorRD col = new RenderingDefinitions.ColorRD(m_iLineColorInt);
                return Color.FromArgb(col.A,col.R,col.G,col.B);
            }
            set
            {
                // Goes through InternalLineColor so an equal color does not reset rendering.
                InternalLineColor = value.ToArgb();
            }
        }
        /// <summary>
        /// Style that we want to show the FrameBox...
        /// </summary>
        [DefaultValue(m_eStyleDefault)]
        [Description("Style that defines how the FrameBox is presented. ")]
        public FrameBoxStyle Style
        {
            get 
            { 
                return InternalStyle; 
            }
            set 
            { 
                // Routed through InternalStyle for the same unchanged-value check.
                InternalStyle = value;
            }
        }

        #endregion
    }
    #endregion
    
    #region Light3D
    /// <summary>
    /// Light in 3D.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ElvaRo.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("Light in 3D.")]
    public class Light3D : ChartNode
    {
        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public Light3D() : this(null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner of the light.</param>
        public Light3D(IChartNode owner) : base(owner)
        { 
            // Only the public constructors set the user-code flag; the internal constructor leaves
            // it false and records its own flag instead.
            m_bIsCreatedByUserCode = true;
            Construct();
        }
        internal bool m_bIsCreatedByContructor;
        internal bool m_bIsCreatedByUserCode;
        internal Light3D( IChartNode owner, bool constructed_by_constructor) : base(owner)
        {
            // Marks lights created internally by passing true here.
            m_bIsCreatedByContructor = constructed_by_constructor;
            Construct();
        }
        #endregion Constructors

        #region Creation

        private void Construct()
        {
            // Target starts at the origin and location at (-30, 50, -100); the UI colors are then
            // derived from the render defaults black, white and white.
            ConstructTarget();
            ConstructLocation();
            m_ambientColorUI = m_ambientColorInt.ToDrawingColor();
            m_diffuseColorUI = m_diffuseColorInt.ToDrawingColor();
            m_specularColorUI = m_specularColorInt.ToDrawingColor();
        }
        /// <summary>
        /// Disposes of user allocations.
        /// </summary>
        /// <param name="disposing">Indicates if the execution is being called from a Dispose method call.</param>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                // The two points are owned by this light, so they are disposed only on the
                // disposing path and cleared on both paths.
                if (m_target != null) m_target.Dispose();
                if (m_location != null) m_location.Dispose();
            }
            m_target = null;
            m_location = null;
            base.Dispose(disposing);
        }

        #endregion Creation
        #region SetOrTryToSetMethods
        private void ConstructTarget()
        {
            // Disposes any previous target first, since this also runs as the null fallback in
            // SetTarget.
            if (m_target != null) m_target.Dispose();
            m_target = new PointDoubleXYZ(this, 0, 0, 0 );
        }
        private void ConstructLocation()
        {
            if (m_location != null) m_location.Dispose();
            // Default location, also used as the fallback when Location is set to null.
            m_location = new PointDoubleXYZ(this, -30, 50, -100);
        }
        private void SetTarget(PointDoubleXYZ value)
        {
            // The old target is disposed only when a different object is assigned, so assigning
            // the current instance again does not dispose the point being kept.
            if (m_target != null && m_target != value)
            {
                m_target.Dispose();
            }
            m_target = value;
            // A point with any NaN coordinate, e.g. (1, NaN, 0), throws ArgumentException; null
            // skips this check and leads to the default origin target below.
            if (value != null
                && (double.IsNaN(value.X) 
                || double.IsNaN(value.Y)
                || double.IsNaN(value.Z)))
            {
                throw new ArgumentException("Light3D.Target is NaN. This is invalid");
            }
            if (m_target != null)
            {
                // Re-parents the accepted point under this light.
                m_target.IAttachToParentAndCollections(this);
            }
            else
            {
                ConstructTarget();
            }
        }
        private void SetLocation(PointDoubleXYZ value)
        {
            // Same dispose-if-different rule as SetTarget, but location coordinates are not
            // checked for NaN.
            if (m_location != null && m_location != value)
            {
                m_location.Dispose();
            }
            m_location = value;
            if (m_location != null)
            {
                m_location.IAttachToParentAndCollections(this);
            }
            else
            {
                ConstructLocation();
            }
        }
        internal override bool IAttachToParentAndCollections(IChartNodeInt parent)
        {
            // The result is true if the base or either child reports true; |= always evaluates its
            // right side, so both children are attached whatever the earlier results.
            bool bPropagateToAllChildNodes = base.IAttachToParentAndCollections(parent);
            if(m_target != null) bPropagateToAllChildNodes |= m_target.IAttachToParentAndCollections(this);
            if(m_location != null) bPropagateToAllChildNodes |= m_location.IAttachToParentAndCollections(this);
            return bPropagateToAllChildNodes;
        }
        #endregion
        #region XmlDeserializationMethods
        [OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // The render colors are NonSerialized, so they are rebuilt from the serialized UI
            // colors after loading.
            m_ambientColorInt = m_ambientColorUI.ToNormalColor();
            m_diffuseColorInt = m_diffuseColorUI.ToNormalColor();
            m_specularColorInt = m_specularColorUI.ToNormalColor();
        }
        #endregion
        #region PublicApiInternal
        /// <summary>
        /// Return the String that represents the current object.
        /// </summary>
        /// <returns>String that represents the current object.</returns>
        public override string ToString()
        {
            return "";
        }
        #endregion
        #region Variables
        /// <summary>
        /// UI-facing colors that get serialized; the matching m_...ColorInt fields hold the
        /// render-side values.
        /// </summary>
        internal Color m_ambientColorUI,
                        m_diffuseColorUI,
                        m_specularColorUI;

        internal bool m_bEnabled = true;
        internal LightType m_type = LightType.PointOfLight;
        [NonSerialized]
        internal ColorRD m_ambientColorInt = ColorRD.Black,
                         m_diffuseColorInt = ColorRD.White,
                         m_specularColorInt = ColorRD.White;
        internal double m_dSpotlightConeAngle = 45;
        internal double m_dSpotlightDistribution = 50; 
        internal PointDoubleXYZ m_target,
                            m_location;
        internal bool m_bLocationFromCamera = true;

        /// <summary>
        /// Defaults sit inside the 0 to 1 range that the attenuation setters enforce.
        /// </summary>
        internal double m_dAttn0 = 0.5, // constant attenuation
                        m_dAttn1 = 0.10, // linear distance attenutation value
                        m_dAttn2 = 0.05;  // quadratic distance attenutation value
        #endregion
        #region DefaultValues
        
        /// <summary>
        /// Is the light switched on.
        /// </summary>
        [Description("Is the light switched on."), 
             DefaultValue(true)]
        public bool Enabled
        {
            get 
            { 
                return m_bEnabled; 
            }
            set 
            { 
                m_bEnabled = value;
                ResetRenderingCache(this, this);
            }
        }

        /// <summary>
        /// Palette coloring type.
        /// </summary>
        [Description("Palette coloring type."), 
             DefaultValue(LightType.PointOfLight)]
        public LightType Type
        {
            get 
            { 
                return m_type; 
            }
            set 
            { 
                m_type = value;
                ResetRenderingCache(this, this);
            }
        }

        /// <summary>
        /// Ambient color of the light.
        /// </summary>
        [Description("Ambient color of the light."), 
             DefaultValue(typeof(Color), "Black")]
        public Color AmbientColor
        {
            // Returns the render-side color converted back, not m_ambientColorUI.
            get { return m_ambientColorInt.ToDrawingColor(); }
            set
            {
                // Both the UI field and the render field are passed by reference so the pair is
                // updated together.
                ChartTools.SetColor(ref m_ambientColorUI, value, ref m_ambientColorInt);
                ResetRenderingCache(this, this);
            }
        }

        /// <summary>
        /// Diffuse color of the light.
        /// </summary>
        [Description("Diffuse color of the light."),
             DefaultValue(typeof(Color), "LightGray")]
        public Color DiffuseColor
        {
            get { return m_diffuseColorInt.ToDrawingColor(); }
            set
            {
                ChartTools.SetColor(ref m_diffuseColorUI, value, ref m_diffuseColorInt);
                ResetRenderingCache(this, this);
            }
        }

        /// <summary>
        /// Specular color of the light.
        /// </summary>
        [Description("Specular color of the light."),
             DefaultValue(typeof(Color), "Gray")]
        public Color SpecularColor
        {
            get { return m_specularColorInt.ToDrawingColor(); }
            set
            {
                ChartTools.SetColor(ref m_specularColorUI, value, ref m_specularColorInt);
                ResetRenderingCache(this, this);
            }
        }

        /// <summary>
        /// Target coordinates. Applies to Directional light and Spotlight types.
        /// </summary>
        [Description("Target coordinates. Applies to Directional light and Spotlight types.")]
        public PointDoubleXYZ Target
        {
            get { return m_target; }
            set
            {
                // SetTarget can throw for NaN coordinates, in which case the cache reset below is
                // not reached.
                SetTarget(value);
                ResetRenderingCache(this, this);
            }
        }

        /// <summary>
        /// Light location.
        /// </summary>
        [Description("Light location.")]
        public PointDoubleXYZ Location
        {
            get { return m_location; }
            set
            {
                SetLocation(value);
                ResetRenderingCache(this, this);
            }
        }

        /// <summary>
        /// Use the view camera location as the location of the light.
        /// </summary>
        [Description("Use the view camera location as the location of the light."),
             DefaultValue(true)]
        public bool LocationFromCamera
        {
            get { return m_bLocationFromCamera; }
            set 
            { 
                m_bLocationFromCamera = value;
                ResetRenderingCache(this, this);
            }
        }

        /// <summary>
        /// Lighting attenuation, constant.
        /// </summary>
        [Description("Lighting attenuation, constant."),
             DefaultValue(typeof(Double), "0.5")]
        public double AttenuationConstant
        {
            get { return m_dAttn0; }
            set
            {
                // Clamps to the range 0 to 1: for example -0.2 becomes 0.0, 1.7 becomes 1.0, and
                // 0.3 is stored unchanged.
                if (value < 0)
                {
                    value = 0.0;
                }
                if (value > 1)
                {
                    value = 1.0;
                }
                m_dAttn0 = value;
                ResetRenderingCache(this, this);
            }
        }

        /// <summary>
        /// Lighting attenuation, linear factor.
        /// </summary>
        [Description("Lighting attenuation, linear factor."),
             DefaultValue(typeof(Double), "0.1")]
        public double AttenuationLinear
        {
            get { return m_dAttn1; }
            set
            {
                // Same 0 to 1 clamp as AttenuationConstant.
                if (value < 0)
                {
                    value = 0.0;
                }
                if (value > 1)
                {
                    value = 1.0;
                }
                m_dAttn1 = value;
                ResetRenderingCache(this, this);
            }
        }

        /// <summary>
        /// Lighting attenuation, quadratic factor.
        /// </summary>
        [Description("Lighting attenuation, quadratic factor."),
             DefaultValue(typeof(Double), "0.05")]
        public double AttenuationQuadratic
        {
            get { return m_dAttn2; }
            set
            {
                // Same 0 to 1 clamp as AttenuationConstant.
                if (value < 0)
                {
                    value = 0.0;
                }
                if (value > 1)
                {
                    value = 1.0;
                }
                m_dAttn2 = value;
                ResetRenderingCache(this, this);
            }
        }
        #endregion DefaultValues
    }
    #endregion
    #region Material3D
    /// <summary>
    /// Material for 3D objects.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ElvaRo.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("Material for 3D objects.")]
    public class Material3D : ChartNode
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public Material3D(){
            // Parameterless constructor with no owner; runs the same defaults as the owned
            // constructor.
            Construct();
		}
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner of the material.</param>
        public Material3D(IChartNode owner) : base(owner)
        {
            Construct();
		}
        #endregion

        #region ConstructDestruct
        /// <summary>
        /// Disposes of user allocations.
        /// </summary>
        /// <param name="disposing">Indicates if the execution is being called from a Dispose method call.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        void Construct()
        {
            // The render material is filled first and each UI value is derived from it: ambient
            // black, diffuse light gray, emissive black, specular gray.
            m_internalMaterial.AmbientColor = ColorRD.Black;
            m_ambientColorUI = m_internalMaterial.AmbientColor.ToDrawingColor();
            m_internalMaterial.DiffuseColor = ColorRD.LightGray;
            m_diffuseColorUI = m_internalMaterial.DiffuseColor.ToDrawingColor();
            m_internalMaterial.EmissiveColor = ColorRD.Black;
            m_emissiveColorUI = m_internalMaterial.EmissiveColor.ToDrawingColor();
            m_internalMaterial.SpecularColor = ColorRD.Gray;
            m_specularColorUI = m_internalMaterial.SpecularColor.ToDrawingColor();

            // Specular power starts at 5 in both the material and the UI field.
            m_internalMaterial.SpecularPower = 5;
            m_dSpecularPowerUI = m_internalMaterial.SpecularPower;
        }
        #endregion ConstructDestruct
        #region SetOrTryToSetMethods
        /// <summary>
        /// The color setters update the UI field and the material; of the public setters, only
        /// SpecularPower also calls ResetRenderingCache.
        /// </summary>
        void SetMaterial3DAmbientColor(Color value)
        {
            m_ambientColorUI = value;
            m_internalMaterial.AmbientColor = m_ambientColorUI.ToNormalColor();
        }
        void SetMaterial3DDiffuseColor(Color value)
        {
            m_diffuseColorUI = value;
            m_internalMaterial.DiffuseColor = m_diffuseColorUI.ToNormalColor();
        }
        void SetMaterial3DEmissiveColor(Color value)
        {
            m_emissiveColorUI = value;
            m_internalMaterial.EmissiveColor = m_emissiveColorUI.ToNormalColor();
        }
        void SetMaterial3DSpecularColor(Color value)
        {
            m_specularColorUI = value;
            m_internalMaterial.SpecularColor = m_specularColorUI.ToNormalColor();
        }
        internal void SetMaterial3DSpecularPower(double value)
        {
            m_dSpecularPowerUI = value;
            // The material stores specular power as float, so the double is narrowed, e.g. 5.1
            // becomes the nearest float value.
            m_internalMaterial.SpecularPower = (float)m_dSpecularPowerUI;
        }
        /// <summary>
        /// Internal counterparts of the private color setters, callable from other classes; they
        /// update the same UI and material pair.
        /// </summary>
        internal void SetMaterial3DEmissiveColorUI( Color oCol )
        {
            m_emissiveColorUI = oCol;
            m_internalMaterial.EmissiveColor = oCol.ToNormalColor();
        }
        internal void SetMaterial3DDiffuseColorUI(Color oCol)
        {
            m_diffuseColorUI = oCol;
            m_internalMaterial.DiffuseColor = oCol.ToNormalColor();
        }
        internal void SetMaterial3DSpecularColorUI(Color oCol)
        {
            m_specularColorUI = oCol;
            m_internalMaterial.SpecularColor = oCol.ToNormalColor();
        }
        #endregion
        #region XmlDeserializationMethods
        [OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // The material is NonSerialized, so a new one is created and filled from the five
            // serialized UI values.
            m_internalMaterial = new ElvaRo.RenderingEngine.RenderingEngineBase.Material();
            m_internalMaterial.AmbientColor = m_ambientColorUI.ToNormalColor();
            m_internalMaterial.DiffuseColor = m_diffuseColorUI.ToNormalColor();
            m_internalMaterial.EmissiveColor = m_emissiveColorUI.ToNormalColor();
            m_internalMaterial.SpecularColor = m_specularColorUI.ToNormalColor();
            m_internalMaterial.SpecularPower = (float)m_dSpecularPowerUI;
        }
        #endregion
        #region PublicApiInternal
        /// <summary>
        /// Return the String that represents the current object.
        /// </summary>
        /// <returns>String that represents the current object.</returns>
        public override string ToString() 
        {
            return "";
        }
        #endregion
        #region Variables
        /// <summary>
        /// Render-side material, rebuilt in OnDeserialized; the UI fields below are what gets
        /// persisted.
        /// </summary>
        [NonSerialized]
        internal ElvaRo.RenderingEngine.RenderingEngineBase.Material m_internalMaterial;
        internal Color m_ambientColorUI;
        internal Color m_diffuseColorUI;
        internal Color m_emissiveColorUI;
        internal Color m_specularColorUI;
        internal double m_dSpecularPowerUI;
        #endregion

        #region DefaultValues
        /// <summary>
        /// Ambient color.
        /// </summary>
        [Description("Ambient color."), 
             DefaultValue(typeof(Color), "LightGray")]
        public Color AmbientColor
        {
            get 
            { 
                return m_ambientColorUI;
            }
            set
            {
                SetMaterial3DAmbientColor(value);
            }
        }
        /// <summary>
        /// Material main color.
        /// </summary>
        [Description("Material main color."), 
             DefaultValue(typeof(Color), "LightGray")]
        public Color DiffuseColor
        {
            get 
            { 
                return m_diffuseColorUI;
            }
            set
            {
                SetMaterial3DDiffuseColor(value);
            }
        }
        /// <summary>
        /// Emissive color.
        /// </summary>
        [Description("Emissive color."), 
             DefaultValue(typeof(Color), "Black")]
        public Color EmissiveColor
        {
            get 
            { 
                return m_emissiveColorUI;
            }
            set 
            { 
                SetMaterial3DEmissiveColor(value);
            }
        }
        /// <summary>
        /// Specular color.
        /// </summary>
        [Description("Specular color."), 
             DefaultValue(typeof(Color), "Gray")]
        public Color SpecularColor
        {
            get 
            { 
                return m_specularColorUI;
            }
            set 
            {
                SetMaterial3DSpecularColor(value);
            }
        }
        /// <summary>
        /// Specular power.
        /// </summary>
        [Description("Specular power."), 
             DefaultValue(typeof(Double), "5")]
        public double SpecularPower
        {
            get { return m_dSpecularPowerUI; }
            set 
            {
                m_dSpecularPowerUI = value;
                // Updates the render material as well as the UI value before resetting the cache,
                // with the same float narrowing as SetMaterial3DSpecularPower.
                m_internalMaterial.SpecularPower = (float)m_dSpecularPowerUI;
                ResetRenderingCache(this, this);
            }
        }
        #endregion
    }
    #endregion
}
