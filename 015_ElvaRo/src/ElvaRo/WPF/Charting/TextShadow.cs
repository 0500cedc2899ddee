/*
 * Holds the shadow settings for a chart text and turns a master text draw item into extra draw
 * items painted behind it. Each color is kept twice: a serialized WPF color exposed by the public
 * properties, and a non-serialized ColorRD render copy that the setters, the constructor and
 * OnDeserialized keep in step. The drop offset is a child node owned by the shadow: setting null
 * replaces it with a (1,1) default, and it is re-parented and disposed together with the shadow.
 * Generate uses the style to choose between one offset copy, eight one-pixel outline copies, or
 * none.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting
{

	#region TextShadow(internal)

	/// <summary>
	/// TextShadow class shows a shadow behind it's master text.
	/// </summary>
	[Serializable]
	[Description( "TextShadow class shows a shadow behind it's master text.")]
	public class TextShadow : ChartNode
	{
		/// <summary>
		/// Drop shadow offset in pixels; the constructor creates it as (1,1) with this shadow as
		/// parent.
		/// </summary>
		internal PointIntXY m_offset;
		/// <summary>
		/// Drop shadow color.
		/// </summary>
		[Description( "Drop shadow color.")]
		public System.Windows.Media.Color DropColor
		{
			get { return m_colorUI; }
			// SetColor updates both the WPF color and its render copy before the change is
			// announced.
			set { SetColor(value); OnPropertyChanged(this, this, 0u, ""); }
		}
		/// <summary>
		/// Serialized WPF form of the drop color; OnDeserialized rebuilds m_color from it.
		/// </summary>
		internal System.Windows.Media.Color m_colorUI;

		/// <summary>
		/// High-contrast shadow color.
		/// </summary>
		[Description("High-contrast shadow color.")]
		public System.Windows.Media.Color ContrastColor
		{
			get { return m_contrastColorUI; }
			set { SetContrastColor(value); OnPropertyChanged(this, this, 0u, ""); }
		}
		/// <summary>
		/// Serialized WPF form of the high-contrast color; OnDeserialized rebuilds m_contrastColor
		/// from it.
		/// </summary>
		internal System.Windows.Media.Color m_contrastColorUI;

		/// <summary>
		/// Text shadow style
		/// </summary>
		[Description( "Text shadow style")]
		public TextShadowStyle Style 
		{
			get { return m_style; }
			set { m_style = value; OnPropertyChanged(this, this, 0u, ""); }
		}
		/// <summary>
		/// Selects the branch Generate runs; DropShadow by default.
		/// </summary>
		internal TextShadowStyle m_style = TextShadowStyle.DropShadow;

		/// <summary>
		/// Render-side drop color read by Generate; it is not serialized, so after deserialization
		/// it is recomputed from m_colorUI. Its default, black at alpha 160, matches the
		/// DropColorProperty default.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_color = ColorRD.FromArgb(160, ColorRD.Black);
		/// <summary>
		/// Render-side contrast color, white at alpha 100 by default; also rebuilt from
		/// m_contrastColorUI after deserialization.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_contrastColor = ColorRD.FromArgb(100, ColorRD.White);        

		/// <summary>
		/// Drop-shadow offset from the object.
		/// </summary>
		[Description( "Drop-shadow offset from the object.")]
		public PointIntXY DropOffset 
		{
			get { return m_offset; }
			// SetDropOffset takes ownership of the given point, or restores a (1,1) default when
			// given null.
			set { SetDropOffset(value); OnPropertyChanged(this, this, 0u, ""); }
		}

		// The dependency properties that the titles push their shadow defaults through (SetCurrentValue): each change
		// runs the property's own setter.
		public static readonly System.Windows.DependencyProperty DropColorProperty =
			RegisterDependencyProperty<System.Windows.Media.Color, TextShadow>("DropColor", System.Windows.Media.Color.FromArgb(160, 0, 0, 0),
				(d, e) => ((TextShadow)d).DropColor = (System.Windows.Media.Color)e.NewValue);
		public static readonly System.Windows.DependencyProperty ContrastColorProperty =
			RegisterDependencyProperty<System.Windows.Media.Color, TextShadow>("ContrastColor", System.Windows.Media.Color.FromArgb(100, 255, 255, 255),
				(d, e) => ((TextShadow)d).ContrastColor = (System.Windows.Media.Color)e.NewValue);
		public static readonly System.Windows.DependencyProperty StyleProperty =
			RegisterDependencyProperty<TextShadowStyle, TextShadow>("Style", TextShadowStyle.DropShadow,
				(d, e) => ((TextShadow)d).Style = (TextShadowStyle)e.NewValue);
		/// <summary>
		/// The default is null; a null value pushed through this property reaches SetDropOffset and
		/// ends up as a new (1,1) offset.
		/// </summary>
		public static readonly System.Windows.DependencyProperty DropOffsetProperty =
			RegisterDependencyProperty<PointIntXY, TextShadow>("DropOffset", null,
				(d, e) => ((TextShadow)d).DropOffset = (PointIntXY)e.NewValue);

		#region Life cycle

		/// <summary>
		/// Constructs a new TextShadow instance.
		/// </summary>
		public TextShadow() : this(null)
		{	
		}

		/// <summary>
		/// Constructs a new TextShadow instance.
		/// </summary>
		/// <param name="owner">Chart.</param>
		public TextShadow(IChartNode owner) : base(owner)
		{   
			// Generate reads m_offset directly, so the offset must exist once construction
			// finishes.
			InitDropOffset();
			// Field initializers run before this body, so the UI colors are derived here from the
			// render defaults.
			m_colorUI = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_color);
			m_contrastColorUI = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_contrastColor);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The offset is disposed only on the disposing path, but the reference is dropped
				// in both cases.
				if (m_offset != null) m_offset.Dispose();
			}
			m_offset = null;
			base.Dispose(disposing);
		}

		#endregion Life cycle

		private void InitDropOffset()
		{
			// Releases any previous offset before creating the default one.
			if (m_offset != null) m_offset.Dispose();
			m_offset = new PointIntXY(this, 1, 1);
		}

		private void SetDropOffset(PointIntXY offset)
		{
			// The old offset is disposed only when a different value replaces it, so assigning the
			// current object again keeps it alive.
			if (m_offset != null && m_offset != offset) m_offset.Dispose();
			m_offset = offset;
			// The new offset is attached to this shadow; a null argument falls through to a fresh
			// (1,1) offset.
			if (m_offset != null) m_offset.SetNewParent(this);
			else InitDropOffset();		
		}


		private void SetColor(System.Windows.Media.Color color)
		{
			m_colorUI = color;
			// Keeps the render copy in step with the UI color.
			m_color = color.ToColorRD();
		}

		private void SetContrastColor(System.Windows.Media.Color color)
		{
			m_contrastColorUI = color;
			m_contrastColor = m_contrastColorUI.ToColorRD();
		}

		/// <summary>
		/// Generates the master text shadow.
		/// </summary>
		/// <param name="t">Master text render target.</param>
		internal BatchTextDrawItem[] Generate(BatchTextDrawItem t)
		{
			BatchTextDrawItem[] trArray;
			// DropShadow produces one copy shifted by m_offset, e.g. location (10,20) with offset
			// (1,1) draws at (11,21) in m_color.
			if (m_style == TextShadowStyle.DropShadow)
			{
				trArray = new BatchTextDrawItem[1];
				// Each copy reuses the master's text, font, alignment and angle, and receives the
				// master's measured rectangle by reference.
				trArray[0] = new BatchTextDrawItem(t, t.m_titleRelated as Titles.TitleBase, t.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(t.m_pnLocation.X + m_offset.m_iX, t.m_pnLocation.Y + m_offset.m_iY),
					t.m_font, m_color, t.m_enumHorizontalAlign, t.m_enumVerticalAlign, t.m_dAngle, ref t.m_rectFTextMeasured);
			}
			else if (m_style == TextShadowStyle.HighContrast)
			{
				// HighContrast produces eight copies, one at each one-pixel neighbour (diagonals,
				// then horizontal, then vertical), in m_contrastColor; m_offset is not used.
				trArray = new BatchTextDrawItem[8];
				trArray[0] = new BatchTextDrawItem(t, t.m_titleRelated as Titles.TitleBase, t.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(t.m_pnLocation.X + 1, t.m_pnLocation.Y + 1),
					t.m_font, m_contrastColor, t.m_enumHorizontalAlign, t.m_enumVerticalAlign, t.m_dAngle, ref t.m_rectFTextMeasured);
				trArray[1] = new BatchTextDrawItem(t, t.m_titleRelated as Titles.TitleBase, t.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(t.m_pnLocation.X - 1, t.m_pnLocation.Y + 1),
					t.m_font, m_contrastColor, t.m_enumHorizontalAlign, t.m_enumVerticalAlign, t.m_dAngle, ref t.m_rectFTextMeasured);
				trArray[2] = new BatchTextDrawItem(t, t.m_titleRelated as Titles.TitleBase, t.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(t.m_pnLocation.X + 1, t.m_pnLocation.Y - 1),
					t.m_font, m_contrastColor, t.m_enumHorizontalAlign, t.m_enumVerticalAlign, t.m_dAngle, ref t.m_rectFTextMeasured);
				trArray[3] = new BatchTextDrawItem(t, t.m_titleRelated as Titles.TitleBase, t.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(t.m_pnLocation.X - 1, t.m_pnLocation.Y - 1),
					t.m_font, m_contrastColor, t.m_enumHorizontalAlign, t.m_enumVerticalAlign, t.m_dAngle, ref t.m_rectFTextMeasured);
				trArray[4] = new BatchTextDrawItem(t, t.m_titleRelated as Titles.TitleBase, t.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(t.m_pnLocation.X + 1, t.m_pnLocation.Y),
					t.m_font, m_contrastColor, t.m_enumHorizontalAlign, t.m_enumVerticalAlign, t.m_dAngle, ref t.m_rectFTextMeasured);
				trArray[5] = new BatchTextDrawItem(t, t.m_titleRelated as Titles.TitleBase, t.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(t.m_pnLocation.X - 1, t.m_pnLocation.Y),
					t.m_font, m_contrastColor, t.m_enumHorizontalAlign, t.m_enumVerticalAlign, t.m_dAngle, ref t.m_rectFTextMeasured);
				trArray[6] = new BatchTextDrawItem(t, t.m_titleRelated as Titles.TitleBase, t.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(t.m_pnLocation.X, t.m_pnLocation.Y + 1),
					t.m_font, m_contrastColor, t.m_enumHorizontalAlign, t.m_enumVerticalAlign, t.m_dAngle, ref t.m_rectFTextMeasured);
				trArray[7] = new BatchTextDrawItem(t, t.m_titleRelated as Titles.TitleBase, t.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(t.m_pnLocation.X, t.m_pnLocation.Y - 1),
					t.m_font, m_contrastColor, t.m_enumHorizontalAlign, t.m_enumVerticalAlign, t.m_dAngle, ref t.m_rectFTextMeasured);
			} else {
				// Any other style yields an empty array, not null.
				trArray = new BatchTextDrawItem[0];
			}
			return trArray;
		}

		#region Serialization

		[OnDeserialized]
		private void OnDeserialized(StreamingContext s)
		{
			// Rebuilds the non-serialized render colors from the serialized UI colors.
			SetColor(m_colorUI);
			SetContrastColor(m_contrastColorUI);
		}

		/// <summary>
		/// The shadow items of a master text item, which the chart's title and label passes call: Generate builds them.
		/// </summary>
		internal BatchTextDrawItem[] MakeShadowBatchTextDrawItems(BatchTextDrawItem masterItem)
		{
			return Generate(masterItem);
		}

		internal override bool SetNewParent(IChartNodeInt owner)
		{
			// Re-parents this node first, then re-attaches the offset to this shadow; returns true
			// if either changed.
			bool bChanged = base.SetNewParent(owner);
			if (m_offset != null)
			{
				bChanged |= m_offset.SetNewParent(this);
			}
			return bChanged;
		}

		#endregion Serialization

		public override string ToString()
		{
			return "";
		}
	}
	#endregion
}
