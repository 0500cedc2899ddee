using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using ElvaRo;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
	/// <summary>
	/// Light3D defines a "stage light" in 3D view. Light3D defines both reflections on the surfaces and colors in 3D view.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	[Description("Light in 3D.")]
	public class Light3D : ChartNode
	{
		/// <summary>
		/// Light was created internally by a constructor.
		/// </summary>
		internal bool m_bIsCreatedByContructor;

		/// <summary>
		/// Light was created by user code.
		/// </summary>
		internal bool m_bIsCreatedByUserCode;

		/// <summary>
		///	Is the light on or off.
		/// </summary>
		internal bool m_bEnabled = true;

		/// <summary>
		/// What type of lighting effect is selected.
		/// </summary>
		internal LightType m_type = LightType.PointOfLight;

		/// <summary>
		/// Ambient color in rendering format.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_ambientColorRD = ElvaRo.RenderingDefinitions.ColorRD.Black;
		/// <summary>
		/// Diffuse color in rendering format.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_diffuseColorRD = ElvaRo.RenderingDefinitions.ColorRD.White;
		/// <summary>
		/// Specular color in rendering format.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_specularColorRD = ElvaRo.RenderingDefinitions.ColorRD.White;

		/// <summary>
		/// Color that is seen in the shadow.
		/// </summary>
		internal Color m_ambientColorUI;
		/// <summary>
		/// Main color.
		/// </summary>
		internal Color m_diffuseColorUI;
		/// <summary>
		/// Color of specularity.
		/// </summary>
		internal Color m_specularColorUI;

		/// <summary>
		///	Denotes the target coordinates, when reflection effect is counted. 
		///	This member is valid for ligth type DirectionalLight and SpotLight.
		/// </summary>
		internal PointDoubleXYZ m_target;
		/// <summary>
		///	Denotes the Lighter coordinates, when reflection effect is counted. For directional lights the all rays project 
		///	following the direction LPos to LTarget. The location matters for spotlights.
		/// </summary>
		internal PointDoubleXYZ m_location;
		/// <summary>
		///	Cone angle of spotlights.
		/// </summary>
		internal double m_dSpotlightConeAngle = 45.0;
		/// <summary>
		///	Distribution effects the in-cone intensity of spotlights.
		/// </summary>
		internal double m_dSpotlightDistribution = 50.0;

		/// <summary>
		/// Init use of 3D-view location as the location of the light source.
		/// </summary>
		internal bool m_bLocationFromCamera = true;
		/// <summary>
		/// Attenuation constant.
		/// </summary>
		internal double m_dAttn0 = 0.5;
		/// <summary>
		/// Attenuation linear.
		/// </summary>
		internal double m_dAttn1 = 0.1;
		/// <summary>
		/// Attenuation quadratic.
		/// </summary>
		internal double m_dAttn2 = 0.05;

		#region Constructors and Init

		/// <summary>
		/// Constructor for default light.
		/// </summary>
		public Light3D()
			: this(null)
		{
		}

	/// <param name="owner"></param>
	public Light3D(IChartNode owner)
		: base(owner)
		{
			// Only the public constructors mark the light as created by user code.
			this.m_bIsCreatedByUserCode = true;
			this.this_init();
		}

		/// <param name="owner"></param>
		/// <param name="bIsByConstructor"></param>
		internal Light3D(IChartNode owner, bool bIsByConstructor)
			: base(owner)
		{
			// The internal constructor sets this flag instead, and the user-code flag stays false.
			this.m_bIsCreatedByContructor = bIsByConstructor;
			this.this_init();
		}

		/// <param name="nodeToBeRemoved"></param>
		internal override void ImplDispose(ChartNode nodeToBeRemoved)
		{
			// The light is taken out of the owner's light list for either a View3D or a ViewPie3D
			// owner, and only while a removal is in progress.
			if (this.m_bIsDisposed && this.m_Parent != null && (this.m_Parent as View3D) != null && (this.m_Parent as View3D).m_listLights != null)
				(this.m_Parent as View3D).m_listLights.Remove((Light3D)nodeToBeRemoved);
			if (this.m_bIsDisposed && this.m_Parent != null && (this.m_Parent as ElvaRo.WinForms.Charting.Views.ViewPie3D.ViewPie3D) != null && (this.m_Parent as ElvaRo.WinForms.Charting.Views.ViewPie3D.ViewPie3D).m_listLights != null)
				(this.m_Parent as ElvaRo.WinForms.Charting.Views.ViewPie3D.ViewPie3D).m_listLights.Remove((Light3D)nodeToBeRemoved);
		}

		private void this_init()
		{
			this.this_inittarget();
			this.this_initlocation();
			// The UI colors start from the rendering defaults: ambient black, diffuse and specular
			// white.
			this.m_ambientColorUI = ChartExtensions.ToColor(this.m_ambientColorRD);
			this.m_diffuseColorUI = ChartExtensions.ToColor(this.m_diffuseColorRD);
			this.m_specularColorUI = ChartExtensions.ToColor(this.m_specularColorRD);
		}

		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (this.m_target != null) this.m_target.Dispose();
				if (this.m_location != null) this.m_location.Dispose();
			}
            this.m_target = null;
            this.m_location = null;
			base.Dispose( disposing );
		}

		private void this_inittarget()
		{
			if (this.m_target != null) this.m_target.Dispose();
			this.m_target = new PointDoubleXYZ(this, 0.0, 0.0, 0.0);
		}

		private void this_initlocation()
		{
			if (this.m_location != null) this.m_location.Dispose();
			// The default location is (-30, 50, -100); the default target is the origin.
			this.m_location = new PointDoubleXYZ(this, -30.0, 50.0, -100.0);
		}
		#endregion
		#region Private Methods

		/// <param name="objNewValue"></param>
		private void ___set_Target(PointDoubleXYZ objNewValue)
		{
			// The old point is disposed only when a different object is given, so assigning the
			// current point again keeps it alive.
			if (this.m_target != null && this.m_target != objNewValue)
                this.m_target.Dispose();
			this.m_target = objNewValue;

			// This check runs after the field is set, so on NaN the new point is already stored
			// and the old one is already disposed.
			if (objNewValue != null && (Double.IsNaN(objNewValue.X) || Double.IsNaN(objNewValue.Y) || Double.IsNaN(objNewValue.Z)))
			{
				throw new ArgumentException("Fatal internal error: light class, invalid target point.");
			}

			if (this.m_target != null)
			{
				// On a null value, a default target is rebuilt only when m_isCreatedByContructor
				// is set; otherwise Target stays null.
				this.m_target.ChangeParentChartNode(this);
			}
			else if(this.m_bIsCreatedByContructor)
			{
				this.this_inittarget();
			}
		}

		/// <param name="objNewValue"></param>
		private void ___set_Location(PointDoubleXYZ objNewValue)
		{
			// Same ownership rules as ___set_Target, without the NaN check.
			if (this.m_location != null && this.m_location != objNewValue)
                this.m_location.Dispose();
			this.m_location = objNewValue;
			if (this.m_location != null)
			{
				this.m_location.ChangeParentChartNode(this);
			}
			else if(this.m_bIsCreatedByContructor)
			{
				this.this_initlocation();
			}
		}

		/// <summary>
		/// Sets the owner of this node and its child nodes.
		/// </summary>
		/// <param name="objThis"></param>
		internal override bool ChangeParentChartNode(IChartNodeInt objThis)
		{
			bool bRet = base.ChangeParentChartNode (objThis);
			// Returns true if the owner of the light or of either point changed.
			if (this.m_target != null) bRet |= this.m_target.ChangeParentChartNode(this);
			if (this.m_location != null) bRet |= this.m_location.ChangeParentChartNode(this);
			return bRet;
		}

		/// <param name="sc"></param>
		[System.Runtime.Serialization.OnDeserialized()]
		private void This_OnDeserialized(System.Runtime.Serialization.StreamingContext sc)
		{
			// The rendering colors are not serialized, so they are rebuilt from the serialized UI
			// colors.
			this.m_ambientColorRD = ChartExtensions.ColorToRD(m_ambientColorUI);
			this.m_diffuseColorRD = ChartExtensions.ColorToRD(m_diffuseColorUI);
			this.m_specularColorRD = ChartExtensions.ColorToRD(m_specularColorUI);
		}

        /// <summary>
        /// Returns reference to object as string.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

		#endregion
		#region Public
		#region Public Properties

        /// <summary>
        /// Switch the light on or off.
        /// </summary>
        [Description("Is the light switched on.")]
        public bool Enabled
        {
            get { return m_bEnabled; }
            set
            {
                // Always notifies, even when the value is unchanged.
                m_bEnabled = value;
                this.ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Type of the light. Affects the coloring of 3D objects
        /// </summary>
        [Description("Palette coloring type.")]
        public LightType Type
        {
            get { return m_type; }
            set
            {
                m_type = value;
                this.ExecPropertyChanged(this, this, 0, "");
            }
        }

		/// <summary>
		/// Ambient color of the light.
		/// </summary>
        [Description("Ambient color of the light.")]
		public Color AmbientColor
		{
			get
			{
				// The getter reads the rendering color rather than the UI field, so the value
				// comes back after conversion.
				return ChartExtensions.ToColor(m_ambientColorRD);
			}
			set
			{
				ChartTools.AssignColorUI(ref m_ambientColorUI, value, ref m_ambientColorRD);
                this.ExecPropertyChanged(this, this, 0, "");
			}
		}

        /// <summary>
        /// Diffuse color of the light.
        /// </summary>
        [Description("Diffuse color of the light.")]
        public Color DiffuseColor
        {
            get
            {
                return ChartExtensions.ToColor(m_diffuseColorRD);
            }
            set
            {
                ChartTools.AssignColorUI(ref m_diffuseColorUI, value, ref m_diffuseColorRD); 
                this.ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Specular color of the light
        /// </summary>
        [Description("Specular color of the light.")]
        public Color SpecularColor
        {
            get
            {
                return ChartExtensions.ToColor(m_specularColorRD);
            }
            set
            {
                ChartTools.AssignColorUI(ref m_specularColorUI, value, ref m_specularColorRD);
                this.ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Position where the light is pointed at.
        /// </summary>
        [Description("Target coordinates. Applies to Directional light and Spotlight types.")]
        public PointDoubleXYZ Target
        {
            get { return m_target; }
            set
            {
                this.___set_Target(value);
                this.ExecPropertyChanged(this, this, 0, "");
            }
        }

		/// <summary>
		/// Location of the pointing light. Relevant for directively pointing lights only.
		/// </summary>
        [Description("Light location.")]
		public PointDoubleXYZ Location
		{
			get
			{
				return this.m_location;
			}
			set
			{
				this.___set_Location(value);
                this.ExecPropertyChanged(this, this, 0, "");
			}
		}

        /// <summary>
        /// When True give the view camera location as the location of the light source.
        /// </summary>
        [Description("Use the view camera location as the location of the light.")]        
		public bool LocationFromCamera
        {
            get { return m_bLocationFromCamera; }
            set
            {
                m_bLocationFromCamera = value;
                this.ExecPropertyChanged(this, this, 0, "");
            }
        }

		/// <summary>
		///  Constant attenuation factor of the light, limited to 0...1.
		/// </summary>
        [Description("Lighting attenuation, constant.")]
		public double AttenuationConstant
		{
			get
			{
				return this.m_dAttn0;
			}
			set
			{
				// Clamped instead of rejected, for example 1.5 is stored as 1.0 and -0.2 as 0.0.
				if (value < 0.0) value = 0.0;
				if (value > 1.0) value = 1.0;
				this.m_dAttn0 = value;
                this.ExecPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		///  Linear attenuation factor of the light, limited to 0...1.
		/// </summary>
        [Description("Lighting attenuation, linear factor.")]
		public double AttenuationLinear
		{
			get
			{
				return this.m_dAttn1;
			}
			set
			{
				if (value < 0.0) value = 0.0;
				if (value > 1.0) value = 1.0;
				this.m_dAttn1 = value;
                this.ExecPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		///  Quadratic attenuation factor of the light, limited to 0...1.
		/// </summary>
        [Description("Lighting attenuation, quadratic factor.")]
		public double AttenuationQuadratic
		{
			get
			{
				return this.m_dAttn2;
			}
			set
			{
				if (value < 0.0) value = 0.0;
				if (value > 1.0) value = 1.0;
				this.m_dAttn2 = value;
                this.ExecPropertyChanged(this, this, 0, ""); 
			}
		}
		#endregion


		#endregion
	}
}
