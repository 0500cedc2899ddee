// First-commit bodies from PointLineSeriesBase.cs, moved here verbatim (kept out of the build):
// ILegendBoxItem.whdex: its first-commit body (the legend icon on an engine API declared nowhere: CreateLineGeometry, SetSpaceAvailableForRendering, DrawPrimitive, RenderHelper…); PointLineSeriesBase.cs now runs 016 LanneRen.LegendBoxSeriesItem's PointLineSeriesBase legend-icon branch on 008's members.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using SharpDX;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
using PointColoringTarget = ElvaRo.WPF.BindableCharting.PointColoringTarget;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
	[Description("Base class for point line series.")]
{
		/// <summary>
		/// Draws the legend sample: a horizontal line segment and one point centred on it. The
		/// cached primitives are rebuilt only on first use or resize. Drawing is limited to the
		/// legend's temporary sample area, and the previous render area and alignment are restored
		/// afterwards.
		/// </summary>
		void ILegendBoxItem.whdex(int nLeft, int nTop, int nWidth, int nHeight, bool bFirstTimeOrResized, IRenderingEngine renderingEngine, LegendBoxBase legendBox)
		{
			if (!(this.m_Parent is ViewXY))
				return;

			RectangleRD rectStored = LightningChart.GetLegendSampleTemporarilyAvailableSpace(legendBox, true);

			if (this.m_bLineVisible)
			{
				if (m_legendLineSample == null || bFirstTimeOrResized)
				{
					PointFloat[] aPoints = new PointFloat[2] { new PointFloat(nLeft, nTop), new PointFloat(nLeft + nWidth, nTop) };
					RenderPrimitive.Free(ref this.m_legendLineSample);
					this.m_legendLineSample = renderingEngine.CreateLineGeometry(nWidth, aPoints, false, (float)m_lineStyle.m_dWidth, RenderHelper.ToPatternStyle(m_lineStyle.m_enumPattern), (RenderAntialias)m_lineStyle.m_enumAntiAliasing, m_lineStyle.natja.ToArgb(), LineJoinStyle.Miter, true, false);
				}

				if ((rectStored.Width > 0) && (rectStored.Height > 0))
				{
					RectangleRD rectForReset = renderingEngine.GetSpaceAvailableForRendering();
					renderingEngine.SetSpaceAvailableForRendering(rectStored);
					renderingEngine.DrawPrimitive(this.m_legendLineSample);
					renderingEngine.SetSpaceAvailableForRendering(rectForReset);
				}
			}

			if (this.m_bPointsVisible)
			{
				if (this.m_pointStyle.m_enumShape == Shape.Bitmap)
				{
					// A bitmap point needs a live bitmap id in this engine. It is recreated when
					// it is missing or the engine reports it invalid.
					if (this.m_pointStyle.m_iTextureResourceImage < 0 || renderingEngine.IsTextureDisposed(this.m_pointStyle.m_iTextureResourceImage))
					{
						this.m_pointStyle.m_iTextureResourceImage = renderingEngine.CreateTexture(this.m_pointStyle.m_bitmapImageRd, this.m_pointStyle.m_iBitmapAlphaLevel);
					}
				}

				// The point style is resized to fit the sample box while keeping its aspect ratio,
				// then restored, so the series keeps its real point size. Example: a 10 x 20 point
				// in a 40 x 16 box has ratio 0.5 and is drawn at 10 x 8.
				if (m_legendPointSample == null || bFirstTimeOrResized)
				{
					float fOldWidth = (float)m_pointStyle.m_dWidth;
					float fOldHeight = (float)m_pointStyle.m_dHeight;
					float fOldBorder = (float)m_pointStyle.m_dBorderWidth;

					float fWH = fOldWidth / fOldHeight;
					if (fWH < 1)
					{
						this.m_pointStyle.m_dWidth = 0.5f * nWidth * fWH;
						this.m_pointStyle.m_dHeight = 0.5f * nHeight;
					}
					else
					{
						this.m_pointStyle.m_dWidth = 0.5f * nWidth;
						this.m_pointStyle.m_dHeight = 0.5f * nHeight / fWH;
					}

					// Any nonzero border is drawn 2 px wide in the legend, whatever the series
					// uses.
					if (0 < this.m_pointStyle.m_dBorderWidth)
						this.m_pointStyle.m_dBorderWidth = 2;

					int nPointPointLeft = nLeft;
					int nPointPointTop = nTop;
					// A flag's anchor is at its pole foot, so the anchor is moved back by a
					// quarter of the rotated height vector to keep the flag visually centred.
					if (m_pointStyle.m_enumShape == Shape.Flag || m_pointStyle.m_enumShape == Shape.FlagLightning)
					{
						float fAngle = (float)MathRoutines.DegreesAsRadians(m_pointStyle.m_dAngle);
						Vector2 v1 = new Vector2(0.0f, (float)nHeight);
						Vector4 v = Vector2.Transform(v1, Matrix.RotationZ(fAngle));
						v1.X = v.X / 4.0f;
						v1.Y = v.Y / 4.0f;
						nPointPointLeft -= (int)v1.X;
						nPointPointTop += (int)v1.Y;
					}

					if (m_pointStyle.m_enumShape == Shape.Bitmap && m_pointStyle.m_iTextureResourceImage < 0)
					{
						m_pointStyle.m_iTextureResourceImage = renderingEngine.CreateTexture(m_pointStyle.m_bitmapImageRd, m_pointStyle.m_iBitmapAlphaLevel);
					}

					renderingEngine.CreatePointsGeometry(ref this.m_legendPointSample, new PointFloat[1] { new PointFloat(nPointPointLeft + nWidth / 2, nPointPointTop) }, RenderHelper.GetPointStyle(this.m_pointStyle), true, false, null, PointColoringTarget.Off);
					this.m_pointStyle.m_dWidth = fOldWidth;
					this.m_pointStyle.m_dHeight = fOldHeight;
					this.m_pointStyle.m_dBorderWidth = fOldBorder;
				}

				if (rectStored.Width > 0f && rectStored.Height > 0f)
				{
					RectangleRD rectForReset = renderingEngine.GetSpaceAvailableForRendering();
					bool bOldReversedAlign = renderingEngine.GetReversedAlign();
					// Point primitives are drawn with reversed alignment in the legend. The
					// previous setting is put back after drawing.
					renderingEngine.SetReversedAlign(true);
					renderingEngine.SetSpaceAvailableForRendering(rectStored);
					renderingEngine.DrawPrimitive(this.m_legendPointSample);
					renderingEngine.SetSpaceAvailableForRendering(rectForReset);
					renderingEngine.SetReversedAlign(bOldReversedAlign);
				}
			}
		}

}
}
