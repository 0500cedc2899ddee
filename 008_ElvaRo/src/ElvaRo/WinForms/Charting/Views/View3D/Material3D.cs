/*
 * Keeps the surface colours and specular power of a 3D material in two forms: System.Drawing
 * values that are serialized and shown to users, and a renderer material structure that is not
 * serialized. Every setter writes both forms at once so that they stay equal. The public setters
 * then raise a property change through ExecPropertyChanged, while the internal Silent setters skip
 * that step. After deserialization, the renderer structure is rebuilt from the serialized values.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
	/// <summary>
	/// Material3D defines some properties for the surface color of 3D objects.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	[Description("Material for 3D objects.")]
	public class Material3D : ChartNode
	{
		/// <summary>
		/// Material structure used by the renderer.
		/// </summary>
		[NonSerialized]
		internal RenderingEngineBase.Material m_3DMaterial;

		/// <summary>
		/// Ambient color.
		/// </summary>
		internal Color m_ambientColorUI;
		/// <summary>
		/// Diffuse color.
		/// </summary>
		internal Color m_diffuseColorUI;
		/// <summary>
		/// Emissive color.
		/// </summary>
		internal Color m_emissiveColorUI;
		/// <summary>
		/// Specular color.
		/// </summary>
		internal Color m_specularColorUI;
		/// <summary>
		/// Specular power.
		/// </summary>
		internal double m_dSpecularPowerUI;


		#region Constructors and Init

		/// <param name="owner"></param>
		public Material3D(IChartNode owner)
			: base(owner)
		{
			// Both constructors run the same default set-up, so a material starts with the same
			// values whether or not it has an owner.
			this.this_init();
		}

		/// <summary>
		/// Called when the object is disposed.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			// The material holds no disposable members of its own, so the call is only passed to
			// the base class.
			base.Dispose(disposing);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public Material3D()
		{
			this.this_init();
		}

		/// <summary>
		/// Fills the renderer structure first and then derives each UI copy from it, so the two
		/// forms agree from the start.
		/// </summary>
		private void this_init()
		{
			#region Backup in Device Dependent Format
			this.m_3DMaterial.m_ambientColor = ElvaRo.RenderingDefinitions.ColorRD.Black;
			this.m_ambientColorUI = ChartExtensions.ToColor(this.m_3DMaterial.m_ambientColor);
			this.m_3DMaterial.m_diffuseColor = ElvaRo.RenderingDefinitions.ColorRD.LightGray;
			this.m_diffuseColorUI = ChartExtensions.ToColor(this.m_3DMaterial.m_diffuseColor);
			this.m_3DMaterial.m_emissiveColor = ElvaRo.RenderingDefinitions.ColorRD.Black;
			this.m_emissiveColorUI = ChartExtensions.ToColor(this.m_3DMaterial.m_emissiveColor);
			this.m_3DMaterial.m_specularColor = ElvaRo.RenderingDefinitions.ColorRD.Gray;
			this.m_specularColorUI = ChartExtensions.ToColor(this.m_3DMaterial.m_specularColor);
			// Renderer defaults are black ambient and emissive, light gray diffuse, gray specular
			// and a power of 5.
			this.m_3DMaterial.m_fSpecularPower = 5.0f;
			// The float 5.0f widens to the double 5.0 exactly, so the UI value matches the
			// renderer value.
			this.m_dSpecularPowerUI = m_3DMaterial.m_fSpecularPower;
			#endregion
		}


		#endregion
		#region Public
		#region Public Properties

		/// <summary>
		/// Shadow color of 3D object.
		/// </summary>
		[Description("Ambient color.")]
		public Color AmbientColor
		{
			get
			{
				// Returns the stored UI copy rather than converting the renderer colour back; both
				// are written together, so they agree.
				return this.m_ambientColorUI;
			}
			set
			{
				this.SetAmbientColor(value);
			}
		}

		/// <summary>
		/// Main color of 3D object.
		/// </summary>
		[Description("Material main color.")]
		public Color DiffuseColor
		{
			get
			{
				return this.m_diffuseColorUI;
			}
			set
			{
				this.SetDiffuseColor(value);
			}
		}

        /// <summary>
        /// Emissive color of 3D object, the color that the 3D object itself emits.
        /// </summary>
        [Description("Emissive color.")] 
        public Color EmissiveColor
        {
			get
			{
				return this.m_emissiveColorUI;
			}
			set
			{
				this.SetEmissiveColor(value);
			}
        }

		/// <summary>
		/// Color of specularity for material.
		/// </summary>
        [Description("Specular color.")]
		public Color SpecularColor
		{
			get
			{
				return this.m_specularColorUI;
			}
			set
			{
				this.SetSpecularColor(value);
			}
		}

		/// <summary>
		/// Specular power of material.
		/// </summary>
        [Description("Specular power.")]
		public double SpecularPower
		{
			get
			{
				return this.m_dSpecularPowerUI;
			}
			set
			{
				// The double is kept as the user gave it, and only the renderer copy is narrowed.
				// For example, setting 5.1 makes the getter return 5.1, while the renderer holds
				// the nearest float, about 5.0999999.
				this.m_dSpecularPowerUI = value;
				this.m_3DMaterial.m_fSpecularPower = (float)this.m_dSpecularPowerUI;
                // Only this public setter notifies listeners; SetSpecularPowerSilent stores the
                // same two values without doing so.
                this.ExecPropertyChanged(this, this, 0, ""); 
			}
		}

		#endregion
		#endregion

		#region Internal
		#region Internal Methods

		/// <param name="dValueNew"></param>
		internal void SetSpecularPowerSilent(double dValueNew)
		{
			// Internal callers use the Silent setters to change values without raising a property
			// change, so nothing is told that the material changed.
			this.m_dSpecularPowerUI = dValueNew;
			this.m_3DMaterial.m_fSpecularPower = (float)this.m_dSpecularPowerUI;
		}

		/// <param name="cValueNew"></param>
		internal void SetEmissiveColorSilent(Color cValueNew)
		{
			// The same pattern as the public setter: the UI colour is stored and its converted
			// renderer colour is stored with it.
			this.m_emissiveColorUI = cValueNew;
			m_3DMaterial.m_emissiveColor = ChartExtensions.ColorToRD(cValueNew);			
		}

		/// <param name="cValueNew"></param>
		internal void SetDiffuseColorSilent(Color cValueNew)
		{
			this.m_diffuseColorUI = cValueNew;
			m_3DMaterial.m_diffuseColor = ChartExtensions.ColorToRD(cValueNew);			
		}

		/// <param name="cValueNew"></param>
		internal void SetSpecularColorSilent(Color cValueNew)
		{
			this.m_specularColorUI = cValueNew;
			m_3DMaterial.m_specularColor = ChartExtensions.ColorToRD(cValueNew);
		}

		#endregion


		#region Internal and Private Methods

		/// <param name="objIn"></param>
		private void SetAmbientColor(Color objIn)
		{
			// The UI colour is stored first because the renderer colour on the next line is
			// converted from this field.
			this.m_ambientColorUI = objIn;
			m_3DMaterial.m_ambientColor = ChartExtensions.ColorToRD(this.m_ambientColorUI);
            // Notifies only after both copies hold the new colour, so a listener reading either
            // copy sees the new value.
            this.ExecPropertyChanged(this, this, 0, "");
        }

        /// <param name="objIn"></param>
        private void SetDiffuseColor(Color objIn)
        {
            this.m_diffuseColorUI = objIn;
            m_3DMaterial.m_diffuseColor = ChartExtensions.ColorToRD(this.m_diffuseColorUI);
            this.ExecPropertyChanged(this, this, 0, "");
        }

        /// <param name="objIn"></param>
        private void SetEmissiveColor(Color objIn)
        {
            this.m_emissiveColorUI = objIn;
            m_3DMaterial.m_emissiveColor = ChartExtensions.ColorToRD(this.m_emissiveColorUI);
            this.ExecPropertyChanged(this, this, 0, "");
        }

        /// <param name="objIn"></param>
        private void SetSpecularColor(Color objIn)
        {
            this.m_specularColorUI = objIn;
            m_3DMaterial.m_specularColor = ChartExtensions.ColorToRD(this.m_specularColorUI);
            this.ExecPropertyChanged(this, this, 0, "");
        }


		#endregion
		#endregion

		/// <param name="sc"></param>
		[System.Runtime.Serialization.OnDeserialized()]
		private void This_OnDeserialized(System.Runtime.Serialization.StreamingContext sc)
		{
			// The renderer structure is marked NonSerialized, so after deserialization it is
			// created again and filled from the serialized UI fields below.
			m_3DMaterial = new RenderingEngineBase.Material();
			this.m_3DMaterial.m_ambientColor = ChartExtensions.ColorToRD(this.m_ambientColorUI);
			this.m_3DMaterial.m_diffuseColor = ChartExtensions.ColorToRD(this.m_diffuseColorUI);
			this.m_3DMaterial.m_emissiveColor = ChartExtensions.ColorToRD(this.m_emissiveColorUI);
			this.m_3DMaterial.m_specularColor = ChartExtensions.ColorToRD(this.m_specularColorUI);
			// The specular power is narrowed from the serialized double to float here, the same
			// way SpecularPower does.
			this.m_3DMaterial.m_fSpecularPower = (float)m_dSpecularPowerUI;
		}

        /// <summary>
        /// Returns reference to object as string.
        /// </summary>
        public override string ToString()
        {
            // An empty string is returned whatever the material's values are.
            return "";
        }
	}
}
