/*
 * Draws an event marker's fill through the renderer m_rd: a colour or gradient rectangle with its
 * border, plus an image for the bitmap styles. For ColorOverBitmap the colour pass is drawn after
 * the image, so the colour lies on top. A Transparent fill with no visible border draws nothing.
 * When clipToGraph is set, a rectangle is read from m_rd before the colour pass and the image pass
 * and is passed back to mcroc after each one.
 */
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.ScaleVisitors;
using ElvaRo.WinForms.Charting.SeriesCustom;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using System;
using System.Runtime.CompilerServices;

#pragma warning disable 1591

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, IDisposable
	{
		private void RenderMarkerFill(PointInt position, PointFloat origin, SizeInt size, EventMarkerFill fill, bool clipToGraph, double angle, BorderType borderType, float borderWidth, ColorRD borderColor1, ColorRD borderColor2)
		{
			// Nothing can be drawn without a renderer, so the method returns early.
			if (m_rd == null)
			{
				return;
			}

			// A transparent fill whose border type is None or whose width is zero or less leaves
			// nothing to draw.
			if (fill.m_enumStyle == RectFillStyle.Transparent)
			{
				if (borderType == BorderType.None || borderWidth <= 0f)
				{
					return;
				}
			}

			// Keeps the rectangle read by mcrjw so it can be handed back to mcroc after the colour
			// pass.
			RectangleRD value = RectangleRD.Empty;
			if (clipToGraph)
			{
				value = m_rd.mcrjw();
				m_rd.mcroc(m_viewXY.nvjly);
			}
			ColorRD colorRD = fill.nvjes;
			ColorRD colorRD2 = fill.nvjew;
			Direction enumDirection = fill.m_enumGradientDirection;
			// A Transparent fill still reaches the rectangle call so its border is drawn, but with
			// a transparent colour and no gradient.
			if (fill.m_enumStyle == RectFillStyle.Transparent)
			{
				colorRD = ColorRD.Transparent;
				enumDirection = Direction.None;
			}
			PointInt pointInt = new PointInt(position.X, position.Y);
			SizeInt sizeInt = new SizeInt(size.Width, size.Height);
			PointFloat pointFloat = new PointFloat(origin.X, origin.Y);
			// ColorOverBitmap skips this pass here and draws it after the image instead.
			if (fill.m_enumStyle != RectFillStyle.ColorOverBitmap)
			{
				m_rd.mcris(pointFloat, (PointFloat)pointInt, (SizeFloat)sizeInt, colorRD, colorRD2, (tcwsx)enumDirection, angle, (tcwtj)borderType, borderWidth, borderColor1, borderColor2);
			}
			if (clipToGraph)
			{
				m_rd.mcroc(value);
			}
			if (fill.m_enumStyle == RectFillStyle.Bitmap || fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
			{
				RectangleRD value2 = RectangleRD.Empty;
				if (clipToGraph)
				{
					value2 = m_rd.mcrjw();
					m_rd.mcroc(m_viewXY.nvjly);
				}
				// The image handle is rebuilt when it is negative or when mcrla returns true for
				// it, then stored in the fill for later calls.
				if (fill.m_bitmapFill.nvjej < 0 || m_rd.mcrla(fill.m_bitmapFill.nvjej))
				{
					fill.m_bitmapFill.nvjej = m_rd.mcrhi(fill.m_bitmapFill.nvjek, fill.m_bitmapFill.m_iImageAlpha);
				}
				// Only an Inner border passes its width to the image call; every other border type
				// passes zero.
				float innerBorderWidth = 0f;
				if (borderType == BorderType.Inner)
				{
					innerBorderWidth = borderWidth;
				}
				oapej = m_rd.mcriy(new PointFloat(origin.X, origin.Y), new PointFloat(pointInt.X, pointInt.Y), new SizeFloat(sizeInt.Width, sizeInt.Height), fill.m_bitmapFill.nvjej, (tcwth)fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.nvjeg, fill.m_bitmapFill.nvjeh, fill.m_bitmapFill.nvjef, angle, innerBorderWidth);
				if (clipToGraph)
				{
					m_rd.mcroc(value2);
				}
			}
			if (fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
			{
				m_rd.mcris(pointFloat, (PointFloat)pointInt, (SizeFloat)sizeInt, colorRD, colorRD2, (tcwsx)enumDirection, angle, (tcwtj)borderType, borderWidth, borderColor1, borderColor2);
			}
		}
	}
}
