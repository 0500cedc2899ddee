/*
 * Paints one chart rectangle through the renderer held in m_rd, in up to three layers, each
 * rotated counterclockwise by the same angle. The first layer is a fill drawn by amxky. The second
 * is a bitmap fill drawn as a textured quad. The third is a border. The caller's scissor rectangle
 * is applied only while a fill layer draws, and the previous clip is put back after each one.
 * Bitmap fills reuse a texture cached in the fill's resource id. A new texture is made only when
 * that id is negative or the renderer reports it disposed.
 */
namespace ElvaRo.WPF.ChartingMVVM
{
	using System.Drawing;
	using System.Windows;
	using System.Windows.Controls;
	using System;

	using ElvaRo.RenderingEngine;
	using ElvaRo.RenderingDefinitions;
	using ElvaRo.WPF.ChartingMVVM.Views;
	using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
	using ElvaRo.WPF.ChartingMVVM.Axes;
	using ElvaRo.WPF.ChartingMVVM.EventMarkers;
	using System.Windows.Markup;
	using ElvaRo.WPF.ChartingMVVM.SeriesXY;
	using static ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY;
	using Microsoft.Win32;


	/// <summary>
	///  Chart control.
	/// </summary>
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, System.Windows.Markup.IComponentConnector
	{
        #region RenderingRoutines

        /// <summary>
        /// Draws a rectangular fill using (or not using) bitmap and often with alpha blending
        /// </summary>
        internal void m_PaintRectangle(RectangleRD rcBounds, PointFloat pntRotationCenter, Fill fill,
                                bool bClipBeforeRotating, 
                                RectangleRD scissorRectangleClip, 
                                double dCounterclockwiseRotationAngleDegrees, BorderType enumBorderType, float fBorderThickness, ColorRD colorBorder, ColorRD colorShadow,  
                                bool bLinePrimitive)
        {
            // Without a renderer nothing can be drawn, so the call does nothing at all and no clip
            // or sampler state is touched.
            if (m_rd == null)
                return;

            // Early exit: with no fill and no visible border (type None or thickness zero or less)
            // there is nothing to paint.
            if (fill.m_enumStyle == RectFillStyle.None)
                if (enumBorderType == BorderType.None || fBorderThickness <= 0)
                    return;

            // Keep the current clip so it can be restored once the fill has drawn under the
            // caller's scissor rectangle.
            RectangleRD scissorRD = RectangleRD.Empty;
            if (bClipBeforeRotating)
            {
                scissorRD = m_rd.GetClipRect();
                m_rd.SetClipRect(scissorRectangleClip);
            }

            #region LGA_drawing_Fill

            // amxky runs for every style except None and ColorOverBitmap, so the Bitmap style
            // takes this call as well. ColorOverBitmap waits until after the texture so its fill
            // lands on top.
            if ((fill.m_enumStyle != RectFillStyle.None) && (fill.m_enumStyle != RectFillStyle.ColorOverBitmap)) 
                amxky(rcBounds, pntRotationCenter, dCounterclockwiseRotationAngleDegrees, fill, true, !bLinePrimitive);

            #endregion LGA_drawing_Fill

            // Size of the textured quad, which starts as the rectangle's own width and height.
            RenderingDefinitions.SizeFloat rcBitmapfillBounds = new RenderingDefinitions.SizeFloat(rcBounds.Width, rcBounds.Height);

            if ((enumBorderType != BorderType.None) && (0 < fBorderThickness))
            {
                // check if rectangle is thinner or smaller than one pixel
                if (enumBorderType == BorderType.Inner)
                {
                    // With an inner border, a side under one pixel is widened to exactly one
                    // pixel. For example, 0.3 x 20 becomes 1 x 20, and 0.3 x 0.4 becomes 1 x 1.
                    // Other border types keep the real size.
                    if ((rcBounds.Width < 1) && (rcBounds.Height < 1))
                    {
                        rcBitmapfillBounds = new RenderingDefinitions.SizeFloat(1.0f, 1.0f);
                    }
                    else if (rcBounds.Width < 1)
                    {
                        rcBitmapfillBounds = new RenderingDefinitions.SizeFloat(1.0f, rcBounds.Height);
                    }
                    else if (rcBounds.Height < 1)
                    {
                        rcBitmapfillBounds = new RenderingDefinitions.SizeFloat(rcBounds.Width, 1.0f);
                    }
                }
            }

            // The earlier clip is restored here, so the size calculation above and anything after
            // this point run unclipped until the bitmap branch clips again.
            if (bClipBeforeRotating)
            {
                m_rd.SetClipRect(scissorRD);
            }

            #region Fill Gradient / Bitmap / ColorOverBitmap

            if (fill.m_enumStyle == RectFillStyle.Bitmap || fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
            {
                if (fill.m_bitmapFill != null)
                {

                    RectangleRD scissorRD2 = RectangleRD.Empty;
                    if (bClipBeforeRotating)
                    {
                        scissorRD2 = m_rd.GetClipRect();
                        m_rd.SetClipRect(scissorRectangleClip);
                    }

                    // A negative id means no texture exists yet. The new id is written back into
                    // the fill object, so later paints of the same fill reuse it.
                    if ((fill.m_bitmapFill.m_iResourceId < 0) || (m_rd.IsTextureDisposed(fill.m_bitmapFill.m_iResourceId)))
                        fill.m_bitmapFill.m_iResourceId = m_rd.CreateTexture(fill.m_bitmapFill.m_imageSource, fill.m_bitmapFill.m_iImageAlpha);


                    // The chosen smoothing filter is used only when anti-aliasing is on. Otherwise
                    // point sampling keeps texels sharp.
                    if ((fill.m_bitmapSmoothingFilter != BitmapSmoothing.None) && (m_renderOptions.m_uiAntiAliasLevel != 0))
                    {
                        m_rd.SetSamplerState(0, SamplerState.MinFilter, (TextureFilter)fill.m_bitmapSmoothingFilter);
                        m_rd.SetSamplerState(0, SamplerState.MagFilter, (TextureFilter)fill.m_bitmapSmoothingFilter);
                    }
                    else
                    {
                        m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Point);
                        m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Point);
                    }

                    // With an inner border the border thickness is passed on as an offset, so the
                    // texture is set back by that amount. Other border types pass zero.
                    float fShadowOffset = 0.0f;
                    if (enumBorderType == BorderType.Inner)
                    {
                        fShadowOffset = fBorderThickness;
                    }

                    if(fill.m_bitmapFill.m_enumLayout == BitmapFillLayout.Tile)
                    {
                        // Tiled layout: the textured rect turns about its own middle, given as the
                        // relative point (0.5, 0.5). That middle is then moved to follow the
                        // requested pivot.
                        RenderingDefinitions.PointFloat rotationcenter = new RenderingDefinitions.PointFloat(rcBounds.X + rcBounds.Width / 2, rcBounds.Y + rcBounds.Height / 2);

                        // The pivot's offset from the middle is in pixels, with Y flipped. For a
                        // 100 x 50 rect and relative pivot (0,0), pivot = (50, -25). At 0 degrees
                        // X grows by 50 and Y by 25. The int casts drop any fractional part.
                        PointFloat pivot = new PointFloat(((0.5f - pntRotationCenter.X) * rcBounds.Width), ((pntRotationCenter.Y - 0.5f) * rcBounds.Height));
                        PointFloat pivotRotated = MathRoutines.Rotate(new PointFloat(pivot.X, pivot.Y), MathRoutines.DegreesAsRadians(dCounterclockwiseRotationAngleDegrees));
                        rotationcenter.X += (int)pivotRotated.X;
                        rotationcenter.Y -= (int)pivotRotated.Y;

                    
                        // Whatever the renderer returns is kept in m_bContainsBitmaps and replaces
                        // its value from any earlier call.
                        m_bContainsBitmaps=  m_rd.DrawRotatedTexturedRect(new RenderingDefinitions.PointFloat(0.5f, 0.5f), rotationcenter,
                            rcBitmapfillBounds, fill.m_bitmapFill.m_iResourceId,
                            (ElvaRo.RenderingDefinitions.BitmapFillLayout)fill.m_bitmapFill.m_enumLayout,
                            fill.m_bitmapFill.m_iImageWidth, fill.m_bitmapFill.m_iImageHeight,
                            fill.m_bitmapFill.m_imageTintColor,
                            dCounterclockwiseRotationAngleDegrees, fShadowOffset);
                    }
                    else
                    {
                        // Non-tiled layout: the caller's relative rotation point goes straight to
                        // the renderer, and no pixel offset is worked out.
                        RenderingDefinitions.PointFloat rotationcenter = new RenderingDefinitions.PointFloat(rcBounds.X + rcBounds.Width / 2, rcBounds.Y + rcBounds.Height / 2);
                       m_bContainsBitmaps=  m_rd.DrawRotatedTexturedRect(new RenderingDefinitions.PointFloat(pntRotationCenter.X, pntRotationCenter.Y), rotationcenter,
                            rcBitmapfillBounds, fill.m_bitmapFill.m_iResourceId,
                            (ElvaRo.RenderingDefinitions.BitmapFillLayout)fill.m_bitmapFill.m_enumLayout,
                            fill.m_bitmapFill.m_iImageWidth, fill.m_bitmapFill.m_iImageHeight,
                            fill.m_bitmapFill.m_imageTintColor,
                            dCounterclockwiseRotationAngleDegrees, fShadowOffset);

                    }

                    // Sampler filters are set back to None only after a smoothing filter was
                    // applied. After point sampling they are left as they are.
                    if ((fill.m_bitmapSmoothingFilter != BitmapSmoothing.None) && (m_renderOptions.m_uiAntiAliasLevel != 0))
                    {
                        m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.None);
                        m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.None);
                    }

                    if (bClipBeforeRotating)
                    {
                        m_rd.SetClipRect(scissorRD2);
                    }

                }
            }

            // ColorOverBitmap draws its fill last, on top of the texture, without the scissor clip
            // that the first fill call had.
            if (fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
            {
                amxky(rcBounds, pntRotationCenter, dCounterclockwiseRotationAngleDegrees, fill, true, !bLinePrimitive);
            }
            #endregion Fill Gradient / Bitmap / ColorOverBitmap
            #region Border

            // The border is drawn last so it lies over both fill layers. It uses the same relative
            // rotation point and angle as the fill.
            if ((enumBorderType != BorderType.None) && (0 < fBorderThickness))
            {
                m_rd.DrawRotatedBorder(rcBounds,
                    new RenderingDefinitions.PointFloat(pntRotationCenter.X, pntRotationCenter.Y),
                    dCounterclockwiseRotationAngleDegrees, (ElvaRo.RenderingDefinitions.BorderType)enumBorderType, fBorderThickness,
                    colorBorder, colorShadow);
            }
            #endregion Border
        }

        #endregion RenderingRoutines
    }
}
