using System;
using System.ComponentModel;
using System.Drawing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Collections;
using ElvaRo.WinForms.Charting.TypeConverters;
using System.Runtime.Serialization;

namespace ElvaRo.WinForms.Charting.Titles
{
	/// <summary>
	/// LegendBox item title.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[DescriptionAttribute("LegendBox item title.")]
	[Serializable]
	public class LegendBoxItemTitle : ChartNode
	{
		/// <summary>
		/// Owns its text, color and font. It also keeps a hidden BorderedFilledTitle copy so
		/// drawing can reuse existing title code.
		/// </summary>
		internal string m_strTitleText = "Title";		
		[NonSerialized]
		internal BorderedFilledTitle nvjtw; //used to utilize already existing functionality
		
		[NonSerialized]
		internal ColorRD natja = ColorRD.White; //text color in RD form
		internal Color m_colorUI; //color in System.Drawing form

		[NonSerialized]
		internal RectangleRD nvjtv = RectangleRD.Empty; //this is set when calculated
		[NonSerialized]
		internal ElvaRo.RenderingDefinitions.SharedFont nvjet; //font in rendering form		
		internal Font m_fontRef; //font in System.Drawing form


		public LegendBoxItemTitle() : this(null)
		{}

		public LegendBoxItemTitle(IChartNode owner) : base(owner)
		{Construct();}
		
		
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(m_fontRef != null)
				{					
					m_fontRef.Dispose();
				}
				if(nvjtw != null)
				{
					nvjtw.Dispose();
				}
			}
			m_fontRef = null;
			nvjet = null;
			nvjtw = null;
			base.Dispose(disposing);
		}
	
		protected virtual void Construct()
		{
			CreateFont();
			m_colorUI = ChartExtensions.ToColor(natja);
			CreateMirrorTitle();
		}

		private void CreateMirrorTitle()
		{
			// The mirror title copies text, font and color. Every setter must update it as well,
			// or drawing will use stale values.
			nvjtw = new BorderedFilledTitle(this);
			//set same parameters for the BorderedFilledTitle
			nvjtw.m_strTitleText = m_strTitleText;
			nvjtw.m_font = nvjet;
			
			// The cast to object forces a reference null check, avoiding any overloaded equality.
			if(nvjtw.m_fontRef != null)
				nvjtw.m_fontRef.Dispose();

			nvjtw.m_fontRef = ChartExtensions.ToFont(nvjet, nvjtw);

			ChartTools.AssignColor(ref nvjtw.m_color, natja, ref nvjtw.m_colorUI);
		}

		protected virtual void CreateFont()
		{
			nvjet = DefaultFonts.Create(FontUsage.LegendBoxItemTitle);

			if(m_fontRef != null)
				m_fontRef.Dispose();
			m_fontRef = ChartExtensions.ToFont(nvjet, this);
		}
		
		//NOTE: DO NOT CALL m_colorUI = value in PROPETIES!!!

		private void SetColor(Color value)
		{
			m_colorUI = value;
			natja = ChartExtensions.ColorToRD(m_colorUI);
		}

		internal override bool ChangeParentChartNode(IChartNodeInt o)
		{
			bool bUpdate = base.ChangeParentChartNode(o);
			// A null rendering font means Construct has not run for this instance, so everything
			// is rebuilt and an update is reported.
			if(nvjet == null)
			{
				Construct();
				bUpdate = true;
			}
			else if(nvjtw == null)
			{
				// After deserialization only the mirror title is missing; the restored font and color are kept.
				CreateMirrorTitle();
				bUpdate = true;
			}
			return bUpdate;
		}

		// object uses deserialization - to be able to create UI items
	    [System.Runtime.Serialization.OnDeserialized]
	    protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
	    {
		    // Both rendering forms are rebuilt from the serialized System.Drawing color and font.
		    SetColor(m_colorUI);
		    nvjet = ChartExtensions.ToFontInfo(m_fontRef);
	    }

		/// <summary>
		/// Title font.
		/// </summary>
		[DescriptionAttribute("Title font.")]
		public Font Font
		{
			get {return m_fontRef;}
			set
			{
				// A previous font is disposed unless the same one is assigned again. The assigned
				// font is then owned here.
				if(m_fontRef != null && m_fontRef != value)
				{
					m_fontRef.Dispose();
				}
				m_fontRef = value;
				nvjet = ChartExtensions.ToFontInfo(m_fontRef);
				// If the font cannot be converted, it falls back to the default legend font.
				if(nvjet == null)
				{
					 CreateFont();
				}//extra copies, yes but saves some time when drawing
				nvjtw.m_font = nvjet;
				nvjtv = RectangleRD.Empty;//force a recalc
				// 0x10000 differs from the plain 0 redraw flag used elsewhere; the text setter
				// sends 0x10010.
				ExecPropertyChanged(this, this, 0x10000, "");
			}
		}
		/// <summary>
		/// Color.
		/// </summary>
		[DescriptionAttribute("Color.")]
		[DefaultValue(typeof(Color), "White")]
		public Color Color
		{
			get {return ChartExtensions.ToColor(natja);}
			set
			{
				SetColor(value); 
				nvjtw.m_color = natja; //extra copies, yes but saves some time when drawing                
				ExecPropertyChanged(this, this, 0, "");
			}
		}
		/// <summary>
		/// Title text.
		/// </summary>
		[DescriptionAttribute("Title text.")]
		[DefaultValue("Title")]
		public string Text
		{
			get {return m_strTitleText;}
			set
			{
				m_strTitleText = value;	//extra copies, yes but saves some time when drawing
				nvjtw.m_strTitleText = m_strTitleText;
				nvjtv = RectangleRD.Empty;//force a recalc
				ExecPropertyChanged(this, this, 0x10010, "");
			}
		}
	}
}
