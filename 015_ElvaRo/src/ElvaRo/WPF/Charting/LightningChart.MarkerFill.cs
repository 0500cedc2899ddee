/*
 * Draws one rotated event-marker rectangle through m_rd, combining a colour or gradient fill, an
 * optional bitmap texture and a border, all turned by angle about pivot. When clipToGraph is set,
 * each drawing pass swaps the clip rectangle for m_viewXY.rbluo and restores the saved clip
 * afterwards. For ColorOverBitmap the bitmap is drawn first and the colour and border over it. For
 * Bitmap the colour and border are drawn first and the bitmap over them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.EventMarkers;

namespace ElvaRo.WPF.Charting {
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        private void DrawMarkerFill(PointInt position, PointFloat pivot, SizeInt size, EventMarkerFill fill, bool clipToGraph, double angle, BorderType borderType, float borderWidth, ColorRD borderColor, ColorRD borderColor2)
        {
            // Nothing can be drawn without m_rd, so the call does nothing when it is null.
            if (m_rd == null) {
                return;
            }
            // With no fill and no visible border (type None, or width zero or less), there is
            // nothing to draw, so it returns before touching the clip.
            if (fill.m_enumStyle == RectFillStyle.None) {
                if (borderType == BorderType.None || borderWidth <= 0f) {
                    return;
                }
            }
            RectangleRD previousClip = RectangleRD.Empty;
            // The current clip is saved so it can be restored after drawing; when clipToGraph is
            // false, previousClip stays Empty and is not used.
            if (clipToGraph) {
                previousClip = m_rd.GetClipRect();
                m_rd.SetClipRect(m_viewXY.rbluo);
            }
            ColorRD fillColor = fill.m_color;
            ColorRD colorEnd = fill.m_colorGradient;
            Direction enumDirection = fill.m_enumGradientDirection;
            // Style None still reaches the border pass, drawn with a transparent fill and no
            // gradient.
            if (fill.m_enumStyle == RectFillStyle.None) {
                fillColor = ColorRD.Transparent;
                enumDirection = Direction.None;
            }
            PointInt location = new PointInt(position.X, position.Y);
            SizeInt markerSize = new SizeInt(size.Width, size.Height);
            PointFloat pivotPoint = new PointFloat(pivot.X, pivot.Y);
            // ColorOverBitmap skips this pass and draws the colour and border at the end, so they
            // sit on top of the bitmap.
            if (fill.m_enumStyle != RectFillStyle.ColorOverBitmap) {
                m_rd.DrawRotatedRectBordered(pivotPoint.ToRenderingType(), new ElvaRo.RenderingDefinitions.PointFloat(location.X, location.Y), new ElvaRo.RenderingDefinitions.SizeFloat(markerSize.Width, markerSize.Height), fillColor, colorEnd, (global::ElvaRo.RenderingDefinitions.Direction)enumDirection, angle, (global::ElvaRo.RenderingDefinitions.BorderType)borderType, borderWidth, borderColor, borderColor2);
            }
            if (clipToGraph) {
                m_rd.SetClipRect(previousClip);
            }
            if (fill.m_enumStyle == RectFillStyle.Bitmap || fill.m_enumStyle == RectFillStyle.ColorOverBitmap) {
                RectangleRD previousBitmapClip = RectangleRD.Empty;
                if (clipToGraph) {
                    previousBitmapClip = m_rd.GetClipRect();
                    m_rd.SetClipRect(m_viewXY.rbluo);
                }
                // A new texture is created from the bitmap data and alpha when the stored index is
                // negative or m_rd reports it disposed.
                if (fill.m_bitmapFill.m_texture < 0 || m_rd.IsTextureDisposed(fill.m_bitmapFill.m_texture)) {
                    fill.m_bitmapFill.m_texture = m_rd.CreateTexture(fill.m_bitmapFill.m_bitmapData, fill.m_bitmapFill.m_iImageAlpha);
                }
                float borderInset = 0f;
                // For an Inner border, borderWidth is passed as the inset; with width 2 the bitmap
                // gets an inset of 2, otherwise 0.
                if (borderType == BorderType.Inner) {
                    borderInset = borderWidth;
                }
                rbizs = m_rd.DrawRotatedTexturedRect(pivotPoint.ToRenderingType(), new ElvaRo.RenderingDefinitions.PointFloat(location.X, location.Y), new ElvaRo.RenderingDefinitions.SizeFloat(markerSize.Width, markerSize.Height), fill.m_bitmapFill.m_texture, (global::ElvaRo.RenderingDefinitions.BitmapFillLayout)fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.m_iImageWidth, fill.m_bitmapFill.m_iImageHeight, fill.m_bitmapFill.m_imageTintColor, angle, borderInset);
                if (clipToGraph) {
                    m_rd.SetClipRect(previousBitmapClip);
                }
            }
            if (fill.m_enumStyle == RectFillStyle.ColorOverBitmap) {
                m_rd.DrawRotatedRectBordered(pivotPoint.ToRenderingType(), new ElvaRo.RenderingDefinitions.PointFloat(location.X, location.Y), new ElvaRo.RenderingDefinitions.SizeFloat(markerSize.Width, markerSize.Height), fillColor, colorEnd, (global::ElvaRo.RenderingDefinitions.Direction)enumDirection, angle, (global::ElvaRo.RenderingDefinitions.BorderType)borderType, borderWidth, borderColor, borderColor2);
            }
        }
    }
}
