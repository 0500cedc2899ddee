/*
 * Defines a chart node that owns a fill, border, shadow, location, size and anchor, each created
 * as a child of this element with default values in Construct. Every property setter stores the
 * value and then raises OnPropertyChanged with flags 0 and empty info, so each change goes through
 * the same notification path. Assigning a different child object disposes the old one, but
 * reassigning the same instance keeps it. SetNewParent passes the new parent on to each child, and
 * Dispose releases the children before the base cleanup runs.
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
using ElvaRo.RenderingEngine;


namespace ElvaRo.WPF.Charting.OverlayElements
{
	[Serializable, Description("Overlay element base class")]
	public class OverlayElement : ChartNode, IDDContainer, IDisposable
	{

		public OverlayElement(IChartNode owner) : base(owner)
		{
			Construct();
		}

		public OverlayElement()
		{
			Construct();
		}

		/// <summary>
		/// Both constructors call this. Because the base constructor makes the call, a subclass
		/// override runs before the subclass constructor body. Each child is disposed first if it
		/// already exists, so a second call rebuilds the defaults without keeping the previous
		/// objects.
		/// </summary>
		protected virtual void Construct()
		{
			if (m_shadow != null)
			{
				m_shadow.Dispose();
			}
			m_shadow = new Shadow(this);
			// Shadow defaults are black at alpha 100, offset by 2 in X and in Y, and visible.
			ChartTools.SetColorAndUpdateColorWPF(ref m_shadow.m_color, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(100, ElvaRo.RenderingDefinitions.ColorRD.Black), ref m_shadow.m_colorUI);
			m_shadow.m_offset.m_iX = 2;
			m_shadow.m_offset.m_iY = 2;
			m_shadow.m_bVisible = true;

			if (m_fill != null)
			{
				m_fill.Dispose();
			}
			// The fill is a single semi-transparent white colour under the ColorOnly style. A
			// gradient colour and a 270 degree direction are also set on it.
			m_fill = new Fill(this);
			m_fill.m_enumStyle = RectFillStyle.ColorOnly;
			ChartTools.SetColorAndUpdateColorWPF(ref m_fill.m_color, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(150, ElvaRo.RenderingDefinitions.ColorRD.White), ref m_fill.m_colorUI);
			ChartTools.SetColorAndUpdateColorWPF(ref m_fill.m_colorGradient, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(150, ElvaRo.RenderingDefinitions.ColorRD.Orange), ref m_fill.m_colorGradientUI);
			m_fill.m_dGradientDirection = 270.0;
			if (m_border != null)
			{
				m_border.Dispose();
			}
			// Border colours and a width of 2 are set, but the style is BorderType.None.
			m_border = new Border(this);
			ChartTools.SetColorAndUpdateColorWPF(ref m_border.m_color1, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(150, ElvaRo.RenderingDefinitions.ColorRD.Gray), ref m_border.m_color1UI);
			ChartTools.SetColorAndUpdateColorWPF(ref m_border.m_color2, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(150, ElvaRo.RenderingDefinitions.ColorRD.Black), ref m_border.m_color2UI);
			m_border.m_dWidth = 2.0;
			m_border.m_style = BorderType.None;

			if (m_pnLocation != null)
			{
				m_pnLocation.Dispose();
			}
			// Default placement is location (10, 10), size 40 by 20 and anchor (0.5, 0.5).
			m_pnLocation = new PointDoubleXY(this, 10.0, 10.0);

			if (m_size != null)
			{
				m_size.Dispose();
			}
			m_size = new SizeDoubleXY(this, 40.0, 20.0);

			if (m_pnAnchor != null)
			{
				m_pnAnchor.Dispose();
			}
			m_pnAnchor = new PointDoubleXY(this, 0.500000, 0.500000);
		}

		/// <summary>
		/// Children are disposed only when disposing is true, but the references are cleared in
		/// both cases, so later access finds null rather than a disposed object. Base cleanup runs
		/// last.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_fill != null)
				{
					m_fill.Dispose();
				}
				if (m_border != null)
				{
					m_border.Dispose();
				}
				if (m_shadow != null)
				{
					m_shadow.Dispose();
				}
				if (m_size != null)
				{
					m_size.Dispose();
				}
				if (m_pnAnchor != null)
				{
					m_pnAnchor.Dispose();
				}
				if (m_pnLocation != null)
				{
					m_pnLocation.Dispose();
				}
			}
			m_border = null;
			m_shadow = null;
			m_size = null;
			m_fill = null;
			m_pnAnchor = null;
			m_pnLocation = null;

			base.Dispose(disposing);
		}

		[Description("Element rotation angle, in degrees.")]
		public double RotateAngle
		{
			get
			{
				return this.m_dAngle;
			}
			set
			{
				this.m_dAngle = value;
				this.OnPropertyChanged(this, this, 0U, "");
			}
		}

		[Description("Location where the anchor point is placed.")]
		public PointDoubleXY Anchor
		{
			get
			{
				return this.m_pnAnchor;
			}
			set
			{
				// The old anchor is disposed only when a different instance is assigned. Assigning
				// null stores null after disposing the previous anchor.
				if (this.m_pnAnchor != null && this.m_pnAnchor != value)
				{
					this.m_pnAnchor.Dispose();
				}
				this.m_pnAnchor = value;
				this.OnPropertyChanged(this, this, 0U, "");
			}
		}

		[Description("Location where the anchor point is placed.")]
		public PointDoubleXY Location
		{
			get
			{
				return this.m_pnLocation;
			}
			set
			{
				if (this.m_pnLocation != null && this.m_pnLocation != value)
				{
					this.m_pnLocation.Dispose();
				}
				this.m_pnLocation = value;
				this.OnPropertyChanged(this, this, 0U, "");
			}
		}

		[Description("Size.")]
		public SizeDoubleXY Size
		{
			get
			{
				return this.m_size;
			}
			set
			{
				if (this.m_size != null && this.m_size != value)
				{
					this.m_size.Dispose();
				}
				this.m_size = value;
				this.OnPropertyChanged(this, this, 0U, "");
			}
		}

		[Description("If set, limits the element graph margins area.")]
		public bool LimitInsideGraphMargins
		{
			get
			{
				return this.m_bLimitInsideGraphMargins;
			}
			set
			{
				this.m_bLimitInsideGraphMargins = value;
				this.OnPropertyChanged(this, this, 0U, "");
			}
		}

		[Description("Is element visible.")]
		public bool Visible
		{
			get
			{
				return this.m_bVisible;
			}
			set
			{
				this.m_bVisible = value;
				this.OnPropertyChanged(this, this, 0U, "");
			}
		}

		[Description("Shadow beneath the object.")]
		public Shadow Shadow
		{
			get
			{
				return this.m_shadow;
			}
			set
			{
				if (this.m_shadow != null && this.m_shadow != value)
				{
					this.m_shadow.Dispose();
				}
				this.m_shadow = value;
				this.OnPropertyChanged(this, this, 0U, "");
			}
		}

		[Description("Border around the object.")]
		public Border Border
		{
			get
			{
				return this.m_border;
			}
			set
			{
				if (this.m_border != null && this.m_border != value)
				{
					this.m_border.Dispose();
				}
				this.m_border = value;
				this.OnPropertyChanged(this, this, 0U, "");
			}
		}

		[Description("Fill.")]
		public Fill Fill
		{
			get
			{
				return this.m_fill;
			}
			set
			{
				// When a different fill is assigned, the old one is disposed and the new one is
				// re-parented to this element. The notification is raised even when the same fill
				// is assigned again.
				if (this.m_fill != value)
				{
					if (this.m_fill != null)
					{
						this.m_fill.Dispose();
					}
					this.m_fill = value;
					this.m_fill.SetNewParent(this);
				}
				this.OnPropertyChanged(this, this, 0U, "");
			}
		}

		internal override void OnPropertyChanged(object sender, object target, uint flags, string info)
		{
			base.OnPropertyChanged(sender, target, flags, info);
		}

		/// <summary>
		/// Uses |= rather than || so that every child is re-parented even after one reports a
		/// change. The result is true if the base or any child changed.
		/// </summary>
		internal override bool SetNewParent(IChartNodeInt owner)
		{
			bool changed = base.SetNewParent(owner);
			if (this.m_shadow != null)
			{
				changed |= this.m_shadow.SetNewParent(this);
			}
			if (this.m_fill != null)
			{
				changed |= this.m_fill.SetNewParent(this);
			}
			if (this.m_border != null)
			{
				changed |= this.m_border.SetNewParent(this);
			}
			if (this.m_pnLocation != null)
			{
				changed |= this.m_pnLocation.SetNewParent(this);
			}
			if (this.m_size != null)
			{
				changed |= this.m_size.SetNewParent(this);
			}
			if (this.m_pnAnchor != null)
			{
				changed |= this.m_pnAnchor.SetNewParent(this);
			}
			return changed;
		}


		/// <summary>
		/// Frees only the fill's drawing data: the fill is disposed, and its bitmap fill texture is
		/// released too when one exists. The other children are left untouched.
		/// </summary>
		void IDDContainer.FreeDrawData()
		{
			if (this.m_fill != null)
			{
				this.m_fill.Dispose();
				if (this.m_fill.m_bitmapFill != null)
				{
					this.m_fill.m_bitmapFill.DisposeTexture();
				}
			}
		}

		public override string ToString()
		{
			return "";
		}

		/// <summary>
		/// Owned child, disposed when it is replaced and in Dispose.
		/// </summary>
		internal Fill m_fill;

		/// <summary>
		/// Rotation in degrees, read and written through RotateAngle. No range is enforced.
		/// </summary>
		internal double m_dAngle;

		internal PointDoubleXY m_pnAnchor;

		internal PointDoubleXY m_pnLocation;

		internal SizeDoubleXY m_size;

		internal bool m_bLimitInsideGraphMargins;

		internal Shadow m_shadow;

		internal Border m_border;

		/// <summary>
		/// Elements start out visible.
		/// </summary>
		internal bool m_bVisible = true;
	}
}
