// The WinForms base of the licence notices that the chart creates (under the scrambled names gtbaf, gtbag, gtbah, gtbaj,
// gtbak, label field ybddz) and draws on its unlicensed, trial and subscription paths.
using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.OverlayElements;
using ElvaRo.WinForms.Charting.Titles;

namespace ElvaRo.WinForms.Charting.Nags
{
	internal class Nag : IDDContainer, IDisposable
	{
		protected internal OverlayLabel _label;

		public Nag()
		{
			this._label = new OverlayLabel();
			this._label.m_dAngle = 0;
			ChartTools.AssignColor(ref this._label.m_fill.m_color, ColorRD.Transparent, ref this._label.m_fill.m_colorUI);
			this._label.m_fill.m_enumGradientFillType = GradientFill.Solid;
			// An anchor of 0.5, 0.5 with centre alignment places the notice in the middle.
			this._label.m_pnAnchor.m_dX = 0.5;
			this._label.m_pnAnchor.m_dY = 0.5;
			this._label.m_shadow.Visible = false;
			this._label.m_strText = string.Empty;
			this._label.m_textStyle.m_enumHorizAlign = AlignmentHorizontal.Center;
			this._label.m_textStyle.m_enumVertAlign = AlignmentVertical.Center;
			ChartTools.AssignColor(ref this._label.m_textStyle.m_color, ColorRD.FromArgb(120, 255, 255, 255), ref this._label.m_textStyle.m_colorUI);
			ChartTools.AssignColor(ref this._label.m_textStyle.m_shadow.m_color, ColorRD.FromArgb(120, ColorRD.Black), ref this._label.m_textStyle.m_shadow.m_colorUI);
			this._label.m_textStyle.m_shadow.m_style = TextShadowStyle.DropShadow;

			if (this._label.m_size != null)
			{
				this._label.m_size.Dispose();
				this._label.m_size = null;
			}

			if (this._label.m_textStyle.m_fontRef != null)
			{
				this._label.m_textStyle.m_fontRef.Dispose();
				this._label.m_textStyle.m_fontRef = null;
			}

			this._label.m_size = new SizeDoubleXY(550, 200);
			this._label.m_textStyle.Font = DefaultFonts.Create(FontUsage.EvaluationNag).ToFont(this._label.m_textStyle);
		}

		void IDDContainer.FreeDrawData()
		{
			if (this._label != null)
			{
				((IDDContainer)this._label).FreeDrawData();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing && this._label != null)
			{
				this._label.Dispose();
			}

			// After this, repeated Dispose calls and FreeDrawData do nothing.
			this._label = null;
		}
	}
}
