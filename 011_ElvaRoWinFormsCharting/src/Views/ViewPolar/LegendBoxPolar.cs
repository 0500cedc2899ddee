using System;
using System.ComponentModel;
using System.Drawing;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Views.ViewRound;

namespace ElvaRo.WinForms.Charting.Views.ViewPolar
{
	/// <summary>LegendBox shows the series names and line/point styles in a box.</summary>
	[Serializable]
	[TypeConverterAttribute(typeof(GeneralTypeConverter))]
	[Description("LegendBox shows the series names and line/point styles in a box.")]
	public class LegendBoxPolar : LegendBoxRound
	{
		/// <summary>
		/// Owned palette scales: disposed on replacement or disposal, and recreated when set to
		/// null.
		/// </summary>
		internal LegendBoxSurfaces m_scale;

		/// <summary>
		/// The SharedFont form is not serialized; OnDeserialized rebuilds it from the serialized Font.
		/// </summary>
		[NonSerialized] internal ElvaRo.RenderingDefinitions.SharedFont m_fontCategory;
		internal Font m_fontCategoryRef;

		[NonSerialized] internal string xElem0 = StringTable.Get(39912);
		[NonSerialized] internal string xElem1 = StringTable.Get(39908);
		[NonSerialized] internal string xElem2 = StringTable.Get(39891);

		/// <summary>Constructor.</summary>
		/// <param name="owner">Object that owns this LegendBox.</param>
		public LegendBoxPolar(IChartNode owner)
			: base(owner)
		{
			Construct_LegendBoxPolar();
		}

		/// <summary>Called after the object has been deserialized.</summary>
		/// <param name="context">Streaming context.</param>
		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			m_fontCategory = ChartExtensions.ToFontInfo(m_fontCategoryRef);
			xElem0 = StringTable.Get(39883);
			xElem1 = StringTable.Get(39879);
			xElem2 = StringTable.Get(39986);
		}

		/// <summary>Constructor.</summary>
		public LegendBoxPolar()
		{
			// This constructor sets its own text entries before running the shared construction.
			xElem0 = StringTable.Get(39978);
			xElem1 = StringTable.Get(39974);
			xElem2 = StringTable.Get(39965);

			Construct_LegendBoxPolar();
		}

		/// <summary>This method is called from constructors.</summary>
		private void Construct_LegendBoxPolar()
		{
			// A default category font is built first, and the palette scales are created
			// afterwards.
			Construct_ConstructCoordSys();

			Construct_Scale();
		}


		private void Construct_Scale()
		{
			m_scale = new LegendBoxSurfaces(this);
		}

		internal override bool IsTitleApplicableToViewType()
		{
			// A category title is shown only when a categorization is selected.
			return m_enumCategorization != PolarLegendBoxCategorization.None;
		}


		/// <summary>Release the resources associated with this object.</summary>
		/// <param name="disposing">true if the managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_fontCategoryRef != null)
				{
					// This box owns the category Font and disposes it here.
					m_fontCategoryRef.Dispose();
				}

				if (m_scale != null)
				{
					m_scale.Dispose();
				}
			}

			m_fontCategoryRef = null;
			m_fontCategory = null;
			m_scale = null;

			base.Dispose(disposing);
		}


		private void SetSurfaces(LegendBoxSurfaces vScale)
		{
			// The old scales are disposed only when a different instance is assigned.
			if (!ReferenceEquals(m_scale, vScale))
			{
				if (m_scale != null)
				{
					m_scale.Dispose();
				}
			}

			m_scale = vScale;

			if (m_scale != null)
			{
				m_scale.ChangeParentChartNode(this);
			}
			else
			{
				Construct_Scale();
			}
		}

		public override string ToString()
		{
			return "";
		}

		#region Properties

		/// <summary>Categorization.</summary>
		[Description("Categorization.")]
		[DefaultValue(PolarLegendBoxCategorization.None)]
		public PolarLegendBoxCategorization Categorization
		{
			get { return m_enumCategorization; }
			set
			{
				m_enumCategorization = value;
				ExecPropertyChanged(this, this, 16u, "");
			}
		}

		/// <summary>Category font.</summary>
		[Description("Category font.")]
		public Font CategoryFont
		{
			get { return m_fontCategoryRef; }
			set
			{
				if (m_fontCategoryRef != null && m_fontCategoryRef != value)
					m_fontCategoryRef.Dispose();
				m_fontCategoryRef = value;
				m_fontCategory = value != null ? ChartExtensions.ToFontInfo(value) : null;
				// With no font set, the default category font is rebuilt so the category
				// font is never missing.
				if (m_fontCategory == null)
				{
					Construct_ConstructCoordSys();
				}

				ExecPropertyChanged(this, this, 16u, "");
			}
		}

		/// <summary>Category title color.</summary>
		[Description("Category title color.")]
		[DefaultValue(typeof (Color), "White")]
		public Color CategoryColor
		{
			get { return m_colorCategoryUI; }
			set
			{
				ChartTools.AssignColorUI(ref m_colorCategoryUI, value, ref natnl);
				ExecPropertyChanged(this, this, 0u, "");
			}
		}

		/// <summary>Palatte scales.</summary>
		[Description("Palatte scales.")]
		public LegendBoxSurfaces PaletteScales
		{
			get { return m_scale; }
			set
			{
				SetSurfaces(value);
				ExecPropertyChanged(this, this, 0u, "");
			}
		}

		private void Construct_ConstructCoordSys()
		{
			m_fontCategory = DefaultFonts.Create(FontUsage.LegendBoxPolarCategory);
			// The Font is derived from the SharedFont, so both always describe the same typeface.
			m_fontCategoryRef = ChartExtensions.ToFont(m_fontCategory, this);
		}

		#endregion
	}
}
