/*
 * Draws rotated text and rotated rectangular borders onto either a raster GDI+ surface
 * (m_graphics) or an SVG graphics surface (m_graphicsSVG), choosing the target by m_destination.
 * The text methods measure the string, set up a rotate-then-translate transform so the text turns
 * about its own origin before moving to the requested location, draw, and then restore the
 * previous transform. On the SVG path, multi-line text is split on '\n' and drawn row by row with
 * manual row offsets; on the raster path, the whole string goes to a single DrawString call. The
 * clip rectangle is kept in m_drawRect and applied to whichever surface exists. The border method
 * builds a quad around the rectangle's center, offsets a second quad by the border width, and
 * fills the band between the two quads with triangles.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using ElvaRo.RenderingDefinitions;
using Font = System.Drawing.Font;
using ElvaRo.WPF.Charting;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using PointF = System.Drawing.PointF;
using RectangleF = System.Drawing.RectangleF;
using Graphics = System.Drawing.Graphics;
using GraphicsState = System.Drawing.Drawing2D.GraphicsState;
using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
using ChartPointFloat = ElvaRo.WPF.Charting.PointFloat;
using Alignment = ElvaRo.RenderingDefinitions.Alignment;
using BorderType = ElvaRo.RenderingDefinitions.BorderType;

namespace ElvaRo.RenderingEngines.Gdi
{
    internal partial class RenderDeviceGDIPlus : IDisposable
    {
        #region DrawString_and_DrawRotatedString

        /// <summary>
        /// Places the text so that `location` sits on an edge or center of the rotated text's
        /// axis-aligned bounding box, as chosen by the two alignments; the text itself is drawn
        /// center-aligned around the shifted point.
        /// </summary>
        internal void DrawRotatedAnchoredString(string text, PointFloat location, PointFloat anchor, Alignment enumHorizontalAlign,
            Alignment enumVerticalAlign, SharedFont font, ColorRD color, double angle, ref RectangleRD rectTextMeasured)
        {
            Brush textBrush = new SolidBrush(color.ToWinFormsColor());

            SharedFont sharedFont = font.ToRDSharedFont();
            RectangleRD rectMeasured = MeasureString(text, sharedFont);
            float textWidth = rectMeasured.Width;
            float textHeight = rectMeasured.Height;

            // Rotating the four corners of a box centered on the origin gives the rotated text's
            // extents. For example, text 100 wide and 20 high at 90 degrees yields corners at
            // about (±10, ±50), so minX = -10 and maxX = 10.
            double angleRadians = MathRoutines.DegreesAsRadians(angle);
            //text's corners
            ChartPointFloat[] textCornerPoints =
            {
                MathRoutines.Rotate(new ChartPointFloat(-textWidth/2, -textHeight/2), angleRadians),
                MathRoutines.Rotate(new ChartPointFloat(+textWidth/2, -textHeight/2), angleRadians),
                MathRoutines.Rotate(new ChartPointFloat(+textWidth/2, +textHeight/2), angleRadians),
                MathRoutines.Rotate(new ChartPointFloat(-textWidth/2, +textHeight/2), angleRadians)
            };

            // Start the extents at opposite extremes so the first corner replaces all four values.
            float maxX = float.MinValue;
            float minX = float.MaxValue;
            float maxY = float.MinValue;
            float minY = float.MaxValue;
            int numberOfTextCornerPoints = textCornerPoints.Length;
            for (int i = 0; i < numberOfTextCornerPoints; i++)
            {
                if (textCornerPoints[i].X > maxX) maxX = textCornerPoints[i].X;
                if (textCornerPoints[i].X < minX) minX = textCornerPoints[i].X;

                if (textCornerPoints[i].Y > maxY) maxY = textCornerPoints[i].Y;
                if (textCornerPoints[i].Y < minY) minY = textCornerPoints[i].Y;
            }

            // offset from give point (where text is displayed relative to the point)
            float offsetX = 0, offsetY = 0;
            // Near shifts by -maxX, so the box's right edge lands on the location and the text
            // lies to its left; Far does the opposite. Any other alignment keeps offset 0, leaving
            // the text centered on the point. In the 90-degree example, Near gives offsetX = -10.
            if (enumHorizontalAlign == Alignment.Near) offsetX = -maxX;
            else if (enumHorizontalAlign == Alignment.Far) offsetX = -minX;

            if (enumVerticalAlign == Alignment.Near) offsetY = -maxY;
            else if (enumVerticalAlign == Alignment.Far) offsetY = -minY;

            Font font1 = sharedFont.ToSystemDrawingFont();
            // Family metrics are in design units and are scaled by size / emHeight. For example,
            // size 10, ascent 1854 and emHeight 2048 give 9.05, which truncates to 9, plus 2 makes
            // 11.
            int emHeight = font1.FontFamily.GetEmHeight(font1.Style);
            float originalFontSize = font1.Size;

            int originalCellAscent = font1.FontFamily.GetCellAscent(font1.Style);
            int originalCellDescent = font1.FontFamily.GetCellDescent(font1.Style);

            float intFontDescent = originalCellDescent;
            // text height of first row
            int firstRowHeight = (int)((originalFontSize * originalCellAscent) / emHeight) + 2;
            int firstRowDescent = (int)((originalFontSize * originalCellDescent) / emHeight) + 2;

            // The SVG surface draws each row separately, so row positions are computed here
            // instead of by DrawString.
            if (m_destination == Destination.FileSVG)
            {
                PointF firstRowPoint = new PointF(0, firstRowDescent);

                Matrix saveMatrix = m_graphicsSVG.Transform;
                SharedFontStyle origFontStyle = sharedFont.Style;

                // Create string formatting options (used for alignment)
                using (StringFormat stringFormat = (StringFormat)StringFormat.GenericTypographic.Clone())
                {
                    stringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                    stringFormat.Alignment = StringAlignment.Center;
                    stringFormat.LineAlignment = StringAlignment.Center;

                    string[] textRows = text.Split('\n');

                    // maxNewPointX ends up as half the width of the widest row; every row is then
                    // drawn centered on X = -maxNewPointX.
                    float maxNewPointX = (MeasureString(textRows[0], sharedFont).Width) / 2;

                    //move row locations so that they are all displaying from the top
                    for (int i = 1; i < textRows.Length; i++)
                    {
                        // Each row after the first moves the start up by half of (descent + ascent
                        // height) scaled by 72/96. With row height 11 and descent 4, each extra
                        // row moves it up by 15 * 0.75 / 2 = 5.625.
                        firstRowPoint.Y -= ((firstRowDescent) + firstRowHeight) * 72f / 96f / 2;
                        float tempMaxX = (MeasureString(textRows[i], sharedFont).Width) / 2;

                        if (maxNewPointX < tempMaxX) maxNewPointX = tempMaxX;
                    }

                    for (int j = 0; j < textRows.Length; j++)
                    {
                        RectangleRD rectMeasuredRow = MeasureString(textRows[j], sharedFont);
                        // The transform is rebuilt for every row: reset, rotate, then append the
                        // translation, so rotation happens about the text origin before the move.
                        // The extra 2 nudges SVG text along X.
                        m_graphicsSVG.ResetTransform();
                        m_graphicsSVG.RotateTransform((float)(-angle));

                        firstRowPoint.X = -maxNewPointX;

                        m_graphicsSVG.TranslateTransform(location.X + offsetX + 2, location.Y + offsetY,
                            MatrixOrder.Append);

                        m_graphicsSVG.DrawString(textRows[j], font1, textBrush, firstRowPoint, stringFormat);

                        // The next row starts one measured row height lower, scaled by 96/72, in
                        // the rotated frame.
                        firstRowPoint.Y += (rectMeasuredRow.Height) * 96f / 72f;
                    }

                    // Puts back the transform captured before the row loop, so later drawing is
                    // not rotated.
                    m_graphicsSVG.Transform = saveMatrix;
                }
            }
            else
            {
                // The raster path draws the whole string once. Save/Restore brings back the
                // transform and the rest of the graphics state afterwards.
                PointF firstRowPoint = new PointF(0, -firstRowDescent);
                GraphicsState save = m_graphics.Save();
                m_graphics.ResetTransform();
                m_graphics.RotateTransform((float)(-angle));
                m_graphics.TranslateTransform(location.X + offsetX, location.Y + offsetY, MatrixOrder.Append);

                // Create string formatting options (used for alignment)
                using (StringFormat stringFormat = (StringFormat)StringFormat.GenericTypographic.Clone())
                {
                    stringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                    stringFormat.Alignment = StringAlignment.Center;
                    stringFormat.LineAlignment = StringAlignment.Center;

                    m_graphics.DrawString(text, font1, textBrush, firstRowPoint, stringFormat);
                }
                m_graphics.Restore(save);
            }
            // font1 was created from sharedFont at the start of the method and is used by both
            // branches, so it is released only here.
            font1.Dispose();
        }


        /// <summary>
        /// Positions the text by an anchor given as a fraction of the text's size: the text origin
        /// is -anchor times the size, rounded. For example, anchor (0.5, 1) on text 80 by 16 gives
        /// (-40, -16), which puts `location` at the bottom center of the unrotated text.
        /// </summary>
        internal void DrawRotatedString(string text, PointFloat location, PointFloat anchor, SharedFont font, ColorRD color,
            double angle, ref RectangleRD rectTextMeasured)
        {
            RectangleRD rectMeasured = MeasureString(text, font);

            float x = location.X;
            float y = location.Y;

            float textWidth = rectMeasured.Width;
            float textHeight = rectMeasured.Height;

            // This offset is applied in the rotated frame, so the anchor point stays fixed at
            // `location` while the text turns around it.
            PointF textLocation = new PointF(MathRoutines.RoundToInt(-anchor.X * textWidth), MathRoutines.RoundToInt(-anchor.Y * textHeight));

            Brush textBrush = new SolidBrush(color.ToWinFormsColor());
            SharedFont sharedFont = font.ToRDSharedFont();

            if (m_destination == Destination.FileSVG)
            {
                Matrix saveMatrix = m_graphicsSVG.Transform;

                SharedFont tempFont = sharedFont;

                using (Font font2 = tempFont.ToSystemDrawingFont())
                {
                    //Match SVG baseline with GDI
                    float baselineOffset = font2.FontFamily.GetCellAscent(font2.Style) * font2.GetHeight() / font2.FontFamily.GetLineSpacing(font2.Style);
                    // The SVG output needs the baseline pushed down by the ascent to line up with
                    // the raster output.
                    textLocation.Y += baselineOffset;

                    using (StringFormat stringFormat = (StringFormat)StringFormat.GenericTypographic.Clone())
                    {
                        stringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;

                        string[] textRows = text.Split('\n');


                        // Every row uses the same rotate-then-translate transform; only
                        // textLocation.Y changes between rows.
                        for (int i = 0; i < textRows.Length; i++)
                        // Draw text for the chart SVG image
                        {
                            m_graphicsSVG.ResetTransform();
                            m_graphicsSVG.RotateTransform((float)(-angle));
                            m_graphicsSVG.TranslateTransform(x, y, MatrixOrder.Append);
                            m_graphicsSVG.DrawString(textRows[i], font2, textBrush, textLocation, stringFormat);
                            // Rows advance by their own measured height in the rotated Y, so for
                            // a non-zero angle they step along the rotated axis.
                            textLocation.Y += (MeasureString(textRows[i], tempFont)).Height;
                        }
                    }

                    m_graphicsSVG.Transform = saveMatrix;
                }
            }
            else
            // Image
            {
                // Multi-line text here is laid out by DrawString itself, so no per-row loop is
                // needed.
                GraphicsState save = m_graphics.Save();
                m_graphics.ResetTransform();
                m_graphics.RotateTransform((float)(-angle));
                m_graphics.TranslateTransform(x, y, MatrixOrder.Append);

                // Create string formatting options (used for alignment)
                using (StringFormat stringFormat = (StringFormat)StringFormat.GenericTypographic.Clone())
                {
                    stringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                    // The rotation is about `location`, and textLocation carries the anchor offset
                    // computed above.
                    m_graphics.DrawString(text, sharedFont.ToSystemDrawingFont(), textBrush, textLocation, stringFormat);
                }

                m_graphics.Restore(save);
            }
        }
        #endregion

        #region SetClipRect and GetClipRect Methods

        /// <summary>
        /// Returns the rectangle last passed to SetClipRect; it is not read back from the graphics
        /// object.
        /// </summary>
        internal RectangleRD GetClipRect()
        {
            return m_drawRect;
        }

        /// <summary>
        /// An empty rectangle clears and re-applies the stencil and removes any clip; otherwise,
        /// the clip is set to the rectangle. m_graphics takes priority when both surfaces exist,
        /// and when neither exists the rectangle is only stored.
        /// </summary>
        internal void SetClipRect(RectangleRD rectangleF)
        {
            m_drawRect = rectangleF;

            if (m_graphics != null)
            {
                if (m_drawRect.IsEmpty)
                {
                    ClearStencil();
                    ApplyStencil();
                    m_graphics.ResetClip();
                }
                else m_graphics.SetClip(new RectangleF(m_drawRect.X, m_drawRect.Y, m_drawRect.Width, m_drawRect.Height));
            }
            else if (m_graphicsSVG != null)
            {
                if (m_drawRect.IsEmpty)
                {
                    ClearStencil();
                    ApplyStencil();
                    m_graphicsSVG.ResetClip();
                }
                else m_graphicsSVG.SetClip(new RectangleF(m_drawRect.X, m_drawRect.Y, m_drawRect.Width, m_drawRect.Height));
            }
        }

        /// <summary>
        /// Builds draw data for the rectangle with the same color in both color slots and draws it
        /// right away.
        /// </summary>
        internal void DrawRect(RectangleRD rectangleF, ColorRD color)
        {
            DrawDataGdi rect = MakeRectangle(rectangleF, 0, color, color, 0);
            DrawWithDrawData(rect, true);
        }

        #endregion

        /// <summary>
        /// Always returns RectangleRD.Empty. The border is drawn as triangles in a frame rotated
        /// about the rectangle's center; the Inner style fills inside the edge, and the Outer style
        /// fills outside it.
        /// </summary>
        internal RectangleRD DrawRotatedBorder(RectangleRD rect, PointFloat anchor, double angle, BorderType borderStyle, float borderW, ColorRD colorBorderStart, ColorRD colorBorderStop)
        {
            RectangleRD ret = RectangleRD.Empty;
            if (m_graphics == null && m_graphicsSVG == null) return ret;

            float width = rect.Width;
            float height = rect.Height;

            // The rectangle's center is the translation target, so every corner below is relative
            // to the center.
            PointF anchorPoint = new PointF(rect.X + width / 2, rect.Y + height / 2);

            float angleRotation = (float)(-angle);

            PointF tempPoint = new PointF(anchorPoint.X, anchorPoint.Y);

            int pointCount = 4;
            PointF[] points = new PointF[pointCount];

            // The general formula puts the rectangle's anchor fraction at the center. For example,
            // anchor (0, 0) on a 100 by 40 rectangle gives (0,0), (100,0), (100,40) and (0,40).
            // The else branch gives the same corners the formula gives for anchor (0.5, 0.5).
            if (anchor.X != 0.5f || anchor.Y != 0.5f || angle % 90 != 0)
            {
                points[0].X = (-anchor.X) * width;
                points[0].Y = (-anchor.Y) * height;

                points[1].X = (1 - anchor.X) * width;
                points[1].Y = (-anchor.Y) * height;

                points[2].X = (1 - anchor.X) * width;
                points[2].Y = (1 - anchor.Y) * height;

                points[3].X = (-anchor.X) * width;
                points[3].Y = (1 - anchor.Y) * height;
            }
            else
            {
                points[0].X = -width / 2;
                points[0].Y = -height / 2;

                points[1].X = width / 2;
                points[1].Y = -height / 2;

                points[2].X = width / 2;
                points[2].Y = height / 2;

                points[3].X = -width / 2;
                points[3].Y = height / 2;
            }

            PointF[] outer = null;
            PointF[] inner = null;

	        // An inner border shrinks the quad by borderW on each side. For example, corners at
	        // ±50, ±20 with borderW 5 become ±45, ±15.
	        if (borderStyle == BorderType.Inner && borderW > 0)
	        {
		        inner = new PointF[pointCount];

		        inner[0].X = points[0].X + borderW;
		        inner[0].Y = points[0].Y + borderW;

		        inner[1].X = points[1].X - borderW;
		        inner[1].Y = points[1].Y + borderW;

		        inner[2].X = points[2].X - borderW;
		        inner[2].Y = points[2].Y - borderW;

		        inner[3].X = points[3].X + borderW;
		        inner[3].Y = points[3].Y - borderW;
	        }
	        else if (borderStyle == BorderType.Outer && borderW > 0)
	        {
		        // An outer border grows the quad by borderW on each side. For example, ±50, ±20
		        // with borderW 5 becomes ±55, ±25.
		        outer = new PointF[pointCount];

		        outer[0].X = points[0].X - borderW;
		        outer[0].Y = points[0].Y - borderW;

		        outer[1].X = points[1].X + borderW;
		        outer[1].Y = points[1].Y - borderW;

		        outer[2].X = points[2].X + borderW;
		        outer[2].Y = points[2].Y + borderW;

		        outer[3].X = points[3].X - borderW;
		        outer[3].Y = points[3].Y + borderW;
	        }

	        // Each band uses two triangles per side, 8 in total, at 3 vertices each. Only one of
	        // inner and outer can be set, so the array holds either 0 or 24 vertices.
	        int numberOfLines = 0;
	        if (outer != null) numberOfLines += 4 * 2;
	        if (inner != null) numberOfLines += 4 * 2;

	        int length = numberOfLines * 3;

	        PointFloat[] triangles = new PointFloat[length];
	        int retIndex = 0;

	        PointF[] pointsA = null;
	        PointF[] pointsB = null;

	        // pointsA is the inner ring of the band and pointsB the outer ring. When borderW is
	        // not positive, outer stays null, so the Outer case also leaves pointsB null and
	        // nothing is filled.
	        if (borderStyle == BorderType.Inner && borderW > 0)
	        {
		        pointsA = inner;
		        pointsB = points;
	        }
	        else if (borderStyle == BorderType.Outer)
	        {
		        pointsA = points;
		        pointsB = outer;
	        }
	        else
	        {
		        pointsA = points;
	        }

	        if (pointsB != null)
	        {
		        int colorStartARGB = colorBorderStart.ToArgb();
		        int colorStopARGB = colorBorderStop.ToArgb();

		        // Top side: the triangles (B0, A1, A0) and (B0, B1, A1) span the edge between
		        // corners 0 and 1.
		        triangles[retIndex].X = pointsB[0].X;
		        triangles[retIndex++].Y = pointsB[0].Y;

		        triangles[retIndex].X = pointsA[1].X;
		        triangles[retIndex++].Y = pointsA[1].Y;

		        triangles[retIndex].X = pointsA[0].X;
		        triangles[retIndex++].Y = pointsA[0].Y;

		        triangles[retIndex].X = pointsB[0].X;
		        triangles[retIndex++].Y = pointsB[0].Y;

		        triangles[retIndex].X = pointsB[1].X;
		        triangles[retIndex++].Y = pointsB[1].Y;

		        triangles[retIndex].X = pointsA[1].X;
		        triangles[retIndex++].Y = pointsA[1].Y;


		        // Right side: the triangles (A1, B1, A2) and (B1, B2, A2).
		        triangles[retIndex].X = pointsA[1].X;
		        triangles[retIndex++].Y = pointsA[1].Y;

		        triangles[retIndex].X = pointsB[1].X;
		        triangles[retIndex++].Y = pointsB[1].Y;

		        triangles[retIndex].X = pointsA[2].X;
		        triangles[retIndex++].Y = pointsA[2].Y;


		        triangles[retIndex].X = pointsB[1].X;
		        triangles[retIndex++].Y = pointsB[1].Y;

		        triangles[retIndex].X = pointsB[2].X;
		        triangles[retIndex++].Y = pointsB[2].Y;

		        triangles[retIndex].X = pointsA[2].X;
		        triangles[retIndex++].Y = pointsA[2].Y;


		        // Bottom side: the triangles (B2, A3, A2) and (B2, B3, A3).
		        triangles[retIndex].X = pointsB[2].X;
		        triangles[retIndex++].Y = pointsB[2].Y;

		        triangles[retIndex].X = pointsA[3].X;
		        triangles[retIndex++].Y = pointsA[3].Y;

		        triangles[retIndex].X = pointsA[2].X;
		        triangles[retIndex++].Y = pointsA[2].Y;


		        triangles[retIndex].X = pointsB[2].X;
		        triangles[retIndex++].Y = pointsB[2].Y;

		        triangles[retIndex].X = pointsB[3].X;
		        triangles[retIndex++].Y = pointsB[3].Y;

		        triangles[retIndex].X = pointsA[3].X;
		        triangles[retIndex++].Y = pointsA[3].Y;


		        // Left side: the triangles (B0, A0, B3) and (A0, A3, B3) close the band.
		        triangles[retIndex].X = pointsB[0].X;
		        triangles[retIndex++].Y = pointsB[0].Y;

		        triangles[retIndex].X = pointsA[0].X;
		        triangles[retIndex++].Y = pointsA[0].Y;

		        triangles[retIndex].X = pointsB[3].X;
		        triangles[retIndex++].Y = pointsB[3].Y;


		        triangles[retIndex].X = pointsA[0].X;
		        triangles[retIndex++].Y = pointsA[0].Y;

		        triangles[retIndex].X = pointsA[3].X;
		        triangles[retIndex++].Y = pointsA[3].Y;

		        triangles[retIndex].X = pointsB[3].X;
		        triangles[retIndex++].Y = pointsB[3].Y;
	        }

	        // With no triangles (for example, a style other than Inner or Outer, or a zero width),
	        // nothing is drawn.
	        if (triangles.Length == 0) return ret;
	        // Unlike the text methods, this adds the rotation on top of the current transform
	        // instead of resetting it first, then appends the move to the center. The triangles
	        // are filled with colorBorderStart only, and the saved transform is restored
	        // afterwards.
	        if (m_destination == Destination.FileSVG)
	        {
		        Matrix matrix = m_graphicsSVG.Transform;

		        m_graphicsSVG.RotateTransform(angleRotation);
		        m_graphicsSVG.TranslateTransform(tempPoint.X, tempPoint.Y, MatrixOrder.Append);
		        DrawWithDrawData(MakeTriangleDrawData(triangles, colorBorderStart, true), true);
		        m_graphicsSVG.Transform = matrix;
	        }
	        else
	        {
		        Matrix matrix = m_graphics.Transform;

		        m_graphics.RotateTransform(angleRotation);
		        m_graphics.TranslateTransform(tempPoint.X, tempPoint.Y, MatrixOrder.Append);
		        DrawWithDrawData(MakeTriangleDrawData(triangles, colorBorderStart, true), true);
		        m_graphics.Transform = matrix;
	        }

	        return ret;
        }
    }
}
