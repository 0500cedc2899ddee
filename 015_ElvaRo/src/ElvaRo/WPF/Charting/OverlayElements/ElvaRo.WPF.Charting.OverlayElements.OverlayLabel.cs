/*
 * Extends the overlay element with a text string and an owned text style created in Construct,
 * where the style's text shadow is switched off. Setting Text resets the style's cached measured
 * rectangle to empty. Re-parenting and disposal both extend to the text style.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using ElvaRo.WPF.Charting.Views.ViewSmith;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.WPF.Charting.Views.ViewPie3D;
using ElvaRo.WPF.Charting.Views.ViewRound;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Ink;
using System;
using ElvaRo.WPF.Charting.OverlayElements;
using ElvaRo.WPF.Charting.Titles;
using System.Windows.Threading;


namespace ElvaRo.WPF.Charting.OverlayElements
{
	[Serializable, Description("Overlay label shows text with background and border.")]
	public class OverlayLabel : OverlayElement
	{

		public OverlayLabel(IChartNode owner) : base(owner)
		{
		}

		/// <summary>
		/// Order of initialisation: the field initializer sets the placeholder text, then the base
		/// constructor's call to Construct replaces it with a resource string, and finally this
		/// body sets "Text". The owner constructor keeps the resource string.
		/// </summary>
		public OverlayLabel()
		{
			this.m_strText = "Text";
		}

		/// <summary>
		/// Runs inside the base constructor, before either constructor body of this class. The null
		/// check covers later calls.
		/// </summary>
		protected override void Construct()
		{
			base.Construct();
			if (this.m_textStyle != null)
			{
				this.m_textStyle.Dispose();
			}
			this.m_textStyle = new ElvaRo.WPF.Charting.Titles.OverlayElementTextStyle(this);
			this.m_strText = global::tawgm.rbqwg(58182);
			this.m_textStyle.m_shadow.m_style = TextShadowStyle.Off;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.m_textStyle != null)
			{
				this.m_textStyle.Dispose();
			}
			this.m_textStyle = null;
			base.Dispose(disposing);
		}

		[Description("Text style.")]
		public ElvaRo.WPF.Charting.Titles.OverlayElementTextStyle TextStyle
		{
			get
			{
				return this.m_textStyle;
			}
			set
			{
				if (this.m_textStyle != null && this.m_textStyle != value)
				{
					this.m_textStyle.Dispose();
				}
				this.m_textStyle = value;
				this.OnPropertyChanged(this, this, 0U, "");
			}
		}

		[Description("Text.")]
		public string Text
		{
			get
			{
				return this.m_strText;
			}
			set
			{
				this.m_strText = value;
				// The cached measurement is cleared on every assignment, including an unchanged
				// string.
				this.m_textStyle.m_rectTextMeasured = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
				this.OnPropertyChanged(this, this, 0U, "");
			}
		}

		/// <summary>
		/// The base children are re-parented first, then the text style. Either one reporting a
		/// change makes the result true.
		/// </summary>
		internal override bool SetNewParent(IChartNodeInt owner)
		{
			bool changed = false;
			changed |= base.SetNewParent(owner);
			if (this.m_textStyle != null)
			{
				changed |= this.m_textStyle.SetNewParent(this);
			}
			return changed;
		}

		internal ElvaRo.WPF.Charting.Titles.OverlayElementTextStyle m_textStyle;

		internal string m_strText = "This is some text...";
	}
}
