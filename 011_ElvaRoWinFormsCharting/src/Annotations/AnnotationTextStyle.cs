/*
 * Holds the text settings of an annotation: visibility, font, alignments, color and shadow; each
 * public setter stores its value and then raises ExecPropertyChanged. Font and color are kept in
 * two forms, a managed Font or Color that is serialized and a rendering form (SharedFont m_font,
 * ColorRD m_colorRD) that is not and is rebuilt in OnDeserialized. The constructors run
 * Initialize, which sets a default font from the chosen font collection, a new shadow and black.
 * Replacing the font or shadow disposes the object held before, and re-parenting the style also
 * re-parents its shadow.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Runtime.Serialization;

using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.TypeConverters;

namespace ElvaRo.WinForms.Charting.Annotations
{
	/// <summary>
	/// Annotation text style.
	/// </summary>
	[
	Serializable,	
	TypeConverter(typeof(GeneralTypeConverter))
	,
	DescriptionAttribute("Annotation text style.")
	]
	public class AnnotationTextStyle : ChartNode
	{
		#region Class public

		/// <summary>
		/// Shadow drawn under the text; SetShadow replaces a null value with a new TextShadow, so
		/// it is only null after Dispose.
		/// </summary>
		internal TextShadow m_shadow;
		private Font m_ifontRef = null;
		internal Color m_colorUI;
		
		internal bool m_bVisible = true;
		internal Font FontReference
		{set{m_ifontRef = value;}get{return m_ifontRef;}}
		/// <summary>
		/// These initial values match the DefaultValue attributes on the alignment properties, so
		/// designers treat an untouched style as default.
		/// </summary>
		internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center;
		internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Center;
		internal AlignmentHorizontal m_textAlignmentMultiLine = AlignmentHorizontal.Left;

		[
		DescriptionAttribute("Defines if text is visible or not.")
		,
		DefaultValue(true)
		]
		public bool Visible
		{
			set
			{
				m_bVisible = value;
				ExecPropertyChanged(this, this, 0, "");
			}
			get { return m_bVisible; }
		}

		
		[
		DescriptionAttribute("Title font.")
		]
		public Font Font
		{
			set
			{
				// The GDI font is rebuilt before the managed Font is swapped. A null value leaves
				// the default font set by SetIfontArrow in place. The Font it already holds is
				// kept as it is.
				if(value == null || value != m_ifontRef)
					SetIfontArrow(ChartExtensions.ToFontInfo(value));
				if(value != null)
				{
					if(m_ifontRef != null && m_ifontRef != value)
					{
						m_ifontRef.Dispose();
					}
					m_ifontRef = value;
				}
				ExecPropertyChanged(this, this, 0, "");
			}
			get
			{
				return m_ifontRef;
			}
		}

		[
		DescriptionAttribute("Vertical alignment.")
		,
		DefaultValue(AlignmentVertical.Center)
		]
		public AlignmentVertical VerticalAlign
		{
			set
			{
				m_enumVertAlign = value;
				ExecPropertyChanged(this, this, 0, "");
			}
			get { return m_enumVertAlign; }
		}

		[
		DescriptionAttribute("Horizontal alignment.")
		,
		DefaultValue(AlignmentHorizontal.Center)
		]
		public AlignmentHorizontal HorizAlign
		{
			set
			{
				m_enumHorizAlign = value;
				ExecPropertyChanged(this, this, 0, "");
			}
			get { return m_enumHorizAlign; }
		}

		[
		DescriptionAttribute("Color.")
		,
		DefaultValue(typeof(Color), "Black")
		]
		public Color Color
		{
			set
			{
				// SetColorUI keeps m_colorRD in step with m_colorUI; writing the field directly
				// would leave the rendering color stale.
				SetColorUI(value);
				ExecPropertyChanged(this, this, 0, "");
			}
			get { return m_colorUI; }
		}

		[
		DescriptionAttribute("Shadow below the text.")
		]
		public TextShadow Shadow
		{
			set
			{
				SetShadow(value);
				ExecPropertyChanged(this, this, 0, "");
			}
			get { return m_shadow; }
		}

		[
		DescriptionAttribute("Multi-line text horizontal alignment.")
		,
		DefaultValue(AlignmentHorizontal.Left)
		]
		public AlignmentHorizontal MultiLineTextHorizontalAlign
		{
			set
			{
				m_textAlignmentMultiLine = value;
				ExecPropertyChanged(this, this, 0, "");
			}
			get { return m_textAlignmentMultiLine; }
		}

		#endregion

		#region Class internal
		/// <summary>
		/// These rendering-side fields are not serialized; OnDeserialized rebuilds m_font and
		/// m_colorRD from FontReference and m_colorUI.
		/// </summary>
		[NonSerialized]
		internal ElvaRo.RenderingDefinitions.SharedFont m_font = null;
		[NonSerialized] internal ElvaRo.RenderingDefinitions.ColorRD m_colorRD;
		[NonSerialized] internal global::gtaxp m_fontCollection = global::gtaxp.mytnx;
		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new instance of <see cref="AnnotationTextStyle"/>.
		/// </summary>
		public AnnotationTextStyle() : this(null){}
		public AnnotationTextStyle(AnnotationBase owner) : this(owner, global::gtaxp.mytnx){}
		/// <summary>
		/// Lets the caller choose the collection SetDefaultFont draws from; the public constructors
		/// pass gtaxp.mytnx.
		/// </summary>
		internal AnnotationTextStyle(AnnotationBase owner, global::gtaxp pfcw) : base(owner)
		{
			m_fontCollection = pfcw;
			Initialize();
		}

		#endregion

		/// <summary>
		/// Initialize.
		/// </summary>
		private void Initialize()
		{
			// SetDefaultFont reads m_fontCollection, so the constructor must assign that field
			// before calling Initialize.
			SetDefaultFont();
			CreateTextShadow();
			SetColorUI(ChartExtensions.ToColor(ElvaRo.RenderingDefinitions.ColorRD.Black));
		}

		/// <summary>
		/// Dispose.
		/// </summary>
		/// <param name="disposing">Disposing.</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				// Owned Font and shadow are disposed only when disposing is true; the references
				// are cleared either way.
				if(FontReference != null)
				{
					FontReference.Dispose();
				}
				if(m_shadow != null)
				{
					m_shadow.Dispose();
				}
			}
			FontReference = null;
			m_font = null;
			m_shadow = null;

			base.Dispose (disposing);
		}


		#region Private methods
		/// <summary>
		/// Builds m_font from m_fontCollection, then disposes the old managed Font and creates a
		/// new one from m_font, so both forms describe the same font.
		/// </summary>
		private void SetDefaultFont()
		{
			m_font = global::gtaxq.uwaha(m_fontCollection);
			if(FontReference != null)
			{
				FontReference.Dispose();
			}
			FontReference = ChartExtensions.ToFont(m_font, this);
		}

		private void CreateTextShadow()
		{
			if(m_shadow != null)
			{
				m_shadow.Dispose();
			}
			m_shadow = new TextShadow(this);
		}

		private void SetColorUI(Color k)
		{
			m_colorUI = k;
			m_colorRD = ChartExtensions.ColorToRD(m_colorUI);
		}

		/// <summary>
		/// Stores the new shared font and disposes the current managed Font; a null shared font, as
		/// from a null Font value, falls back to SetDefaultFont.
		/// </summary>
		private void SetIfontArrow(ElvaRo.RenderingDefinitions.SharedFont newArrow)
		{
			m_font = newArrow;
			if(FontReference != null)
			{
				FontReference.Dispose();
			}
			if(m_font == null)
			{
				SetDefaultFont();
			}
		}

		/// <summary>
		/// The old shadow is disposed only when a different object replaces it, the new one is
		/// re-parented to this style, and null is replaced by a fresh shadow.
		/// </summary>
		private void SetShadow(TextShadow shadow)
		{
			if(m_shadow != null && m_shadow != shadow)
			{
				m_shadow.Dispose();
			}
			m_shadow = shadow;
			if(m_shadow != null)
			{
				m_shadow.ChangeParentChartNode(this);
			}
			else
			{
				CreateTextShadow();	
			}
		}

		#endregion

		#region On deserialized
		/// <summary>
		/// Runs after deserialization, when m_colorUI and FontReference are restored but the
		/// non-serialized rendering forms are not.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			//Set color object:
			m_colorRD = ChartExtensions.ColorToRD(m_colorUI);
			//Set font:
			m_font = ChartExtensions.ToFontInfo(FontReference);
		}
		#endregion

		#region internal virtual method overrides

		///<summary>
		/// Initialize when annotation is moving from one view to another.
		///</summary>
		internal override bool ChangeParentChartNode(IChartNodeInt owner)
		{
			// The base re-parents first, then the shadow; |= makes the result true if either
			// changed.
			bool Changed = base.ChangeParentChartNode(owner);

			if(m_shadow != null)
			{
				Changed |= m_shadow.ChangeParentChartNode(this);
			}

			return Changed;
		}

		#endregion

		#region Misc
		/// <summary>
		/// Default ToString method.
		/// </summary>
		/// <returns>String.</returns>
		public override string ToString()
		{
			// Returns an empty string, so the node shows no summary text wherever its ToString is
			// used.
			return "";
		}
		#endregion
	}
}
