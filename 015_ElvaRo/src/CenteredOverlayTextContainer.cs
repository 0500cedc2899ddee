/*
 * Wraps one OverlayLabel set up as centered, semi-transparent white text with a drop shadow over a
 * transparent solid fill, sized 550 by 200. The container owns the label: FreeDrawData passes
 * through to it, and Dispose releases it and clears the field, after which both calls do nothing.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.OverlayElements;
using System;
using ElvaRo.RenderingEngine;

internal class CenteredOverlayTextContainer : IDDContainer, IDisposable
{
	protected internal OverlayLabel m_label;

	public CenteredOverlayTextContainer()
	{
		this.m_label = new OverlayLabel();
		this.m_label.m_dAngle = 0.0;
		ChartTools.rbimz(ref this.m_label.m_fill.m_color, ElvaRo.RenderingDefinitions.ColorRD.Transparent, ref this.m_label.m_fill.m_colorUI);
		this.m_label.m_fill.m_enumGradientFillType = GradientFill.Solid;
		this.m_label.m_pnAnchor.m_dX = 0.5;
		this.m_label.m_pnAnchor.m_dY = 0.5;
		this.m_label.m_shadow.Visible = false;
		this.m_label.m_strText = string.Empty;
		this.m_label.m_textStyle.m_enumHorizAlign = AlignmentHorizontal.Center;
		this.m_label.m_textStyle.m_enumVertAlign = AlignmentVertical.Center;
		// Alpha 120 of 255 makes the text about 47% opaque.
		ChartTools.rbimz(ref this.m_label.m_textStyle.m_color, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(120, 255, 255, 255), ref this.m_label.m_textStyle.m_colorUI);
		ChartTools.rbimz(ref this.m_label.m_textStyle.m_shadow.m_color, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(120, ElvaRo.RenderingDefinitions.ColorRD.Black), ref this.m_label.m_textStyle.m_shadow.m_colorUI);
		this.m_label.m_textStyle.m_shadow.m_style = TextShadowStyle.DropShadow;
		// Any size or font already on the label is disposed before being replaced, so those
		// objects are released rather than just dropped.
		if (this.m_label.m_size != null)
		{
			this.m_label.m_size.Dispose();
			this.m_label.m_size = null;
		}
		if (this.m_label.m_textStyle.m_fontRef != null)
		{
			this.m_label.m_textStyle.m_fontRef.Dispose();
			this.m_label.m_textStyle.m_fontRef = null;
		}
		this.m_label.m_size = new SizeDoubleXY(550.0, 200.0);
		this.m_label.m_textStyle.Font = tawak.rbfbc(tawcn.rbibu(tawcm.rbisd), this.m_label.m_textStyle);
	}

	void IDDContainer.FreeDrawData()
	{
		if (this.m_label != null)
		{
			((IDDContainer)this.m_label).FreeDrawData();
		}
	}

	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}

	protected virtual void Dispose(bool disposing)
	{
		if (disposing && this.m_label != null)
		{
			this.m_label.Dispose();
		}
		// Clearing the field makes later Dispose and FreeDrawData calls skip the label.
		this.m_label = null;
	}
}
