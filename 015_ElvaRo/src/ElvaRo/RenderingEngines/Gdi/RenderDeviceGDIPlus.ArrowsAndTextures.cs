/*
 * Builds and draws chart decorations with GDI+: bitmap or vector point markers, arrow tips at the
 * ends of a polyline, and bitmap fills inside a rotated rectangle. MakeLineAndArrowTips converts a
 * line style and two arrow styles into lists of DrawDataGdi objects and shortens the first and
 * last coordinates so the line stops at each triangular tip's base. DrawRotatedTexturedRect and
 * the bitmap branch of DrawPointShape share one pattern. Each saves the current Graphics
 * transform, rebuilds it from a rotation plus the saved translation, draws, then restores the
 * saved matrix. Fit layout crops the source image through UpdateTextureCoordinatesForFit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using ElvaRo.Common;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting;
using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
using ArrowStyle = ElvaRo.RenderingDefinitions.ArrowStyle;
using BitmapFillLayout = ElvaRo.WPF.Charting.BitmapFillLayout;
using Direction = ElvaRo.WPF.Charting.Direction;
using GradientFillPoint = ElvaRo.WPF.Charting.GradientFillPoint;
using Shape = ElvaRo.WPF.Charting.Shape;

namespace ElvaRo.RenderingEngines.Gdi
{
    internal partial class RenderDeviceGDIPlus : IDisposable
    {
        #region methods

        /// <summary>
        /// Draw a point shape.<br />
        /// The coordinates are in temporary drawing canvas space. The origin point of the shape<br />
        /// is at the upper left corner of it's size rectangle.
        /// </summary>
        internal void DrawPointShape(MarkerSymbolData pointShape, int x, int y)
        {
            // Bitmap markers are drawn straight to the Graphics; every other shape goes through
            // the shared shape draw-data path.
            if (pointShape.m_enumShape == Shape.Bitmap)
            {
                // The whole matrix is saved for restoring later, but only its translation offsets
                // are carried into the new transform. Any scale or rotation already on the
                // Graphics is dropped while the bitmap is drawn.
                Matrix mRememberMatrix = m_graphics.Transform;
                float prevOffsetX = m_graphics.Transform.OffsetX;
                float prevOffsetY = m_graphics.Transform.OffsetY;

                // Starting from identity means the rotation below turns the image about its own
                // upper-left corner, which is then moved to (x, y) plus the saved offset. The
                // negated angle turns the marker in the opposite direction from a positive
                // m_dAngle under GDI+'s clockwise rotation.
                m_graphics.Transform = new Matrix();
                m_graphics.RotateTransform((float)(-pointShape.m_dAngle));
                m_graphics.TranslateTransform(x + prevOffsetX, y + prevOffsetY, MatrixOrder.Append);
                m_graphics.DrawImage(BitmapDataWinForms.GetImage(pointShape.m_bitmapImage), 0, 0, pointShape.m_iBitmapImageWidth, pointShape.m_iBitmapImageHeight);
                // Restoring the saved matrix keeps this temporary rotation from leaking into later
                // drawing calls on the same Graphics.
                m_graphics.Transform = mRememberMatrix;
            }
            else
            {
                // The single point is wrapped in a one-element array so the list-based shape
                // builder can be reused. Coloring is off, so the shape's own colors are used.
                DrawDataGdi dd = MakeShapeListDrawData(new PointFloat[] { new PointFloat(x, y) }, pointShape, PointColoringTarget.Off, null);
                DrawWithDrawData(dd, true);
                // The draw data is disposed right after use because it is built fresh for this one
                // marker.
                dd.Dispose();
            }
        }

        /// <summary>
        /// Make line and arrow tips<br />
        /// NOTE 2: coords and ddLineDrawData references now point to the same memory area.
        /// </summary>
        internal void MakeLineAndArrowTips(PointFloat[] coords, LineStyle lineStyle, ArrowStyle beginArrowTip, ArrowStyle endArrowTip,
            out List<DrawDataGdi> ddLineDrawData, out List<DrawDataGdi> ddBeginArrowTip, out List<DrawDataGdi> ddEndArrowTip)
        {
            // The outputs are nulled first, so on the early return below the caller gets null for
            // all three lists and coords is left untouched.
            ddLineDrawData = null;
            ddBeginArrowTip = null;
            ddEndArrowTip = null;
            if (coords == null || coords.Length < 2 || lineStyle == null) return;
            int coordsArrayLast = coords.Length - 1;
            // By default the line keeps its original endpoints. Only the Arrow and Caliper tips
            // that succeed replace these base points, which makes the line end at the back of the
            // triangle instead of running under its point.
            PointFloat beginArrowBasePoint = new PointFloat(coords[0].X, coords[0].Y);
            PointFloat endArrowBasePoint = new PointFloat(coords[coordsArrayLast].X, coords[coordsArrayLast].Y);
            // Every tip uses the line color, so tips always match the line they end.
            ColorRD arrowTipColor = lineStyle.m_color;

            //begin
            if (beginArrowTip == ArrowStyle.Arrow || beginArrowTip == ArrowStyle.Caliper)
            {
                // The triangle is equilateral with side height = 3 × line width, and width is its
                // altitude, h·√3/2. For a line width of 2: height = 6, width = √(36 − 9) ≈ 5.196.
                float height = (float)(lineStyle.m_dWidth * 3.0);
                float width = (float)(System.Math.Sqrt(height * height - (height / 2) * (height / 2)));

                PointFloat arrowSubPoint;
                PointFloat pt_UL = new PointFloat(coords[0].X, coords[0].Y);
                PointFloat pt_UR = new PointFloat(coords[1].X, coords[1].Y);
                // The base point is sought on the segment from the first to the second coordinate,
                // at distance width. If the solver returns false, no begin tip is produced and the
                // line start is left unchanged.
                if (ChartTools.SolvePointBetweenPoints(pt_UL, pt_UR, width, out arrowSubPoint))
                {
                    beginArrowBasePoint = arrowSubPoint;
                    PointFloat[] arrowTriangle = new PointFloat[3];
                    // The triangle is built in a local frame with its point at the origin. Its
                    // base corners sit at (±height/2, width), so the figure points along −Y with
                    // its base down the +Y axis.
                    arrowTriangle[0].X = 0f; arrowTriangle[0].Y = 0f;
                    float lineVectorAngle = MathRoutines.CalcAngleOfLineVectorFloat(pt_UL, pt_UR);

                    //matrix for rotation
                    Matrix mrixMatrix = new Matrix();
                    // Rotating by the line angle minus 90 degrees turns the local +Y axis onto the
                    // line direction. The base therefore lies toward the second coordinate.
                    // Translating afterwards (Append) places the point exactly on coords[0]. With
                    // width 2 the local corners are (3, 5.196) and (−3, 5.196).
                    mrixMatrix.Rotate((float)MathRoutines.RadiansAsDegrees(lineVectorAngle) - 90F);
                    mrixMatrix.Translate(coords[0].X, coords[0].Y, MatrixOrder.Append);
                    arrowTriangle[1].X = height / 2; arrowTriangle[1].Y = width;
                    arrowTriangle[2].X = -height / 2; arrowTriangle[2].Y = width;

                    //make an array of points for matrix transformation
                    PointF[] pointfs = new PointF[3];
                    // The tip vertex is copied as (0, 0), so it lands on coords[0] after the
                    // translation.
                    pointfs[0].X = arrowTriangle[0].X; pointfs[0].Y = arrowTriangle[0].X;
                    pointfs[1].X = arrowTriangle[1].X; pointfs[1].Y = arrowTriangle[1].Y;
                    pointfs[2].X = arrowTriangle[2].X; pointfs[2].Y = arrowTriangle[2].Y;

                    // TransformPoints rewrites the array in place, so pointfs holds canvas
                    // coordinates after this call.
                    mrixMatrix.TransformPoints(pointfs);
                    PointFloat[] _arrowTriangle = new PointFloat[] { new PointFloat(pointfs[0].X, pointfs[0].Y), new PointFloat(pointfs[1].X, pointfs[1].Y), new PointFloat(pointfs[2].X, pointfs[2].Y) };

                    ddBeginArrowTip = new List<DrawDataGdi>();
                    // The triangle is always the first entry, and the caliper bar, when present,
                    // is the second. Callers that index the list can rely on this order.
                    ddBeginArrowTip.Add(MakeTriangleDrawData(_arrowTriangle, arrowTipColor, false));
                    // A caliper is the arrow triangle plus a bar one unit wide and height long,
                    // centred on the line end.
                    if (beginArrowTip == ArrowStyle.Caliper)
                    {
                        MarkerSymbolData caliperLineShape = new MarkerSymbolData();
                        caliperLineShape.m_bAntialiasing = false;
                        caliperLineShape.m_bitmapImage = null;
                        caliperLineShape.m_iBitmapAlphaLevel = 255;
                        caliperLineShape.m_bUseImageSize = false;
                        caliperLineShape.m_color1 = lineStyle.m_color;
                        caliperLineShape.m_color2 = lineStyle.m_color;
                        caliperLineShape.m_color3 = lineStyle.m_color;
                        caliperLineShape.m_colorBorder = lineStyle.m_color;
                        caliperLineShape.m_enumGradientFill = GradientFillPoint.Solid;
                        caliperLineShape.m_enumLinearGradientDirection = Direction.None;
                        caliperLineShape.m_enumShape = Shape.Rectangle;
                        // The negated line angle, in degrees, sets the bar orientation. The end
                        // caliper below adds 180 to this value because its angle is measured from
                        // the opposite end of the line.
                        caliperLineShape.m_dAngle = (float)MathRoutines.RadiansAsDegrees(-lineVectorAngle);
                        caliperLineShape.m_dBodyThickness = 1;
                        caliperLineShape.m_dBorderWidth = 0;
                        caliperLineShape.m_dHeight = height;
                        caliperLineShape.m_dWidth = 1;
                        ddBeginArrowTip.Add(MakeShapeListDrawData(new PointFloat[] { coords[0] }, caliperLineShape, PointColoringTarget.Off, null));
                    }
                }
            }
            else if (beginArrowTip == ArrowStyle.Circle)
            {
                MarkerSymbolData arrowTipCircle = new MarkerSymbolData();
                arrowTipCircle.m_bAntialiasing = false;
                arrowTipCircle.m_bitmapImage = null;
                arrowTipCircle.m_iBitmapAlphaLevel = 255;
                arrowTipCircle.m_bUseImageSize = false;
                arrowTipCircle.m_color1 = lineStyle.m_color;
                arrowTipCircle.m_color2 = lineStyle.m_color;
                arrowTipCircle.m_color3 = lineStyle.m_color;
                arrowTipCircle.m_colorBorder = lineStyle.m_color;
                arrowTipCircle.m_enumGradientFill = GradientFillPoint.Solid;
                arrowTipCircle.m_enumLinearGradientDirection = Direction.None;
                arrowTipCircle.m_enumShape = Shape.Circle;
                arrowTipCircle.m_dAngle = 0;
                arrowTipCircle.m_dBodyThickness = 1;
                arrowTipCircle.m_dBorderWidth = 0;
                arrowTipCircle.m_dHeight = lineStyle.m_dWidth * 3;
                arrowTipCircle.m_dWidth = lineStyle.m_dWidth * 3;

                ddBeginArrowTip = new List<DrawDataGdi>();
                ddBeginArrowTip.Add(MakeShapeListDrawData(new PointFloat[] { coords[0] }, arrowTipCircle, PointColoringTarget.Off, null));
            }
            else if (beginArrowTip == ArrowStyle.Square)
            {
                MarkerSymbolData arrowTipSquare = new MarkerSymbolData();
                arrowTipSquare.m_bAntialiasing = false;
                arrowTipSquare.m_bitmapImage = null;
                arrowTipSquare.m_iBitmapAlphaLevel = 255;
                arrowTipSquare.m_bUseImageSize = false;
                arrowTipSquare.m_color1 = lineStyle.m_color;
                arrowTipSquare.m_color2 = lineStyle.m_color;
                arrowTipSquare.m_color3 = lineStyle.m_color;
                arrowTipSquare.m_colorBorder = lineStyle.m_color;
                arrowTipSquare.m_enumGradientFill = GradientFillPoint.Solid;
                arrowTipSquare.m_enumLinearGradientDirection = Direction.None;
                arrowTipSquare.m_enumShape = Shape.Rectangle;
                arrowTipSquare.m_dAngle = 0;
                arrowTipSquare.m_dBodyThickness = 1;
                arrowTipSquare.m_dBorderWidth = 0;
                arrowTipSquare.m_dHeight = lineStyle.m_dWidth * 3;
                arrowTipSquare.m_dWidth = lineStyle.m_dWidth * 3;

                ddBeginArrowTip = new List<DrawDataGdi>();
                ddBeginArrowTip.Add(MakeShapeListDrawData(new PointFloat[] { coords[0] }, arrowTipSquare, PointColoringTarget.Off, null));
            }

            //end
            if (endArrowTip == ArrowStyle.Arrow || endArrowTip == ArrowStyle.Caliper)
            {
                // The end tip repeats the begin-tip geometry with the last point as the vertex and
                // the second-to-last point as the direction. For a two-point line that direction
                // point is the original coords[0], because the array is not rewritten until both
                // tips are built.
                float height = (float)(lineStyle.m_dWidth * 3.0);
                float width = (float)(System.Math.Sqrt(height * height - (height / 2) * (height / 2)));

                PointFloat arrowSubPoint;
                PointFloat pt_UL = new PointFloat(coords[coordsArrayLast].X, coords[coordsArrayLast].Y);
                PointFloat pt_UR = new PointFloat(coords[coordsArrayLast - 1].X, coords[coordsArrayLast - 1].Y);
                // On failure no end tip is created and the last coordinate keeps its original
                // position.
                if (ChartTools.SolvePointBetweenPoints(pt_UL, pt_UR, width, out arrowSubPoint))
                {
                    endArrowBasePoint = new PointFloat(arrowSubPoint.X, arrowSubPoint.Y);
                    // A PointF array is used here instead of PointFloat; only the values copied
                    // into pointfs below feed the transform.
                    PointF[] arrowTriangle = new PointF[3];
                    arrowTriangle[0].X = 0f; arrowTriangle[0].Y = 0f;
                    float lineVectorAngle = MathRoutines.CalcAngleOfLineVectorFloat(pt_UL, pt_UR);

                    //matrix for rotation
                    Matrix mrixMatrix = new Matrix();
                    mrixMatrix.Rotate((float)MathRoutines.RadiansAsDegrees(lineVectorAngle) - 90F);
                    mrixMatrix.Translate(coords[coordsArrayLast].X, coords[coordsArrayLast].Y, MatrixOrder.Append);
                    arrowTriangle[1].X = height / 2; arrowTriangle[1].Y = width;
                    arrowTriangle[2].X = -height / 2; arrowTriangle[2].Y = width;

                    //make an array of points for matrix transformation
                    PointF[] pointfs = new PointF[3];
                    pointfs[0].X = arrowTriangle[0].X; pointfs[0].Y = arrowTriangle[0].X;
                    pointfs[1].X = arrowTriangle[1].X; pointfs[1].Y = arrowTriangle[1].Y;
                    pointfs[2].X = arrowTriangle[2].X; pointfs[2].Y = arrowTriangle[2].Y;

                    mrixMatrix.TransformPoints(pointfs);
                    PointFloat[] _arrowTriangle = new PointFloat[] { new PointFloat(pointfs[0].X, pointfs[0].Y), new PointFloat(pointfs[1].X, pointfs[1].Y), new PointFloat(pointfs[2].X, pointfs[2].Y) };

                    ddEndArrowTip = new List<DrawDataGdi>();
                    ddEndArrowTip.Add(MakeTriangleDrawData(_arrowTriangle, arrowTipColor, false));
                    if (endArrowTip == ArrowStyle.Caliper)
                    {
                        MarkerSymbolData pointShapeRectangle = new MarkerSymbolData();
                        pointShapeRectangle.m_bAntialiasing = false;
                        pointShapeRectangle.m_bitmapImage = null;
                        pointShapeRectangle.m_iBitmapAlphaLevel = 255;
                        pointShapeRectangle.m_bUseImageSize = false;
                        pointShapeRectangle.m_color1 = lineStyle.m_color;
                        pointShapeRectangle.m_color2 = lineStyle.m_color;
                        pointShapeRectangle.m_color3 = lineStyle.m_color;
                        pointShapeRectangle.m_colorBorder = lineStyle.m_color;
                        pointShapeRectangle.m_enumGradientFill = GradientFillPoint.Solid;
                        pointShapeRectangle.m_enumLinearGradientDirection = Direction.None;
                        pointShapeRectangle.m_enumShape = Shape.Rectangle;
                        // The extra 180 degrees matches the begin caliper's orientation, because
                        // the direction vector here runs from the last point back into the line.
                        pointShapeRectangle.m_dAngle = MathRoutines.RadiansAsDegrees(-lineVectorAngle) + 180;
                        pointShapeRectangle.m_dBodyThickness = 1;
                        pointShapeRectangle.m_dBorderWidth = 0;
                        pointShapeRectangle.m_dHeight = height;
                        pointShapeRectangle.m_dWidth = 1;
                        ddEndArrowTip.Add(MakeShapeListDrawData(new PointFloat[] { coords[coordsArrayLast] }, pointShapeRectangle, PointColoringTarget.Off, null));
                    }
                }
            }
            else if (endArrowTip == ArrowStyle.Circle)
            {
                // The end circle and square use the short MarkerSymbolData constructor with
                // colour, fill, shape and the same three-line-width size. The begin tips set their
                // fields one by one instead.
                MarkerSymbolData arrowTipCircle = new MarkerSymbolData(lineStyle.m_color, GradientFillPoint.Solid, Shape.Circle, lineStyle.m_dWidth * 3, lineStyle.m_dWidth * 3);
                ddEndArrowTip = new List<DrawDataGdi>();
                ddEndArrowTip.Add(MakeShapeListDrawData(new PointFloat[] { coords[coordsArrayLast] }, arrowTipCircle, PointColoringTarget.Off, null));
            }
            else if (endArrowTip == ArrowStyle.Square)
            {
                MarkerSymbolData arrowTipSquare = new MarkerSymbolData(lineStyle.m_color, GradientFillPoint.Solid, Shape.Rectangle, lineStyle.m_dWidth * 3, lineStyle.m_dWidth * 3);
                ddEndArrowTip = new List<DrawDataGdi>();
                ddEndArrowTip.Add(MakeShapeListDrawData(new PointFloat[] { coords[coordsArrayLast] }, arrowTipSquare, PointColoringTarget.Off, null));
            }

            // The endpoints are written only after both tips are computed, so each tip's direction
            // is taken from unmodified coordinates. Because coords is the caller's array, the
            // shortened endpoints stay visible to the caller after the call.
            coords[0].X = beginArrowBasePoint.X; coords[0].Y = beginArrowBasePoint.Y;
            coords[coordsArrayLast].X = endArrowBasePoint.X; coords[coordsArrayLast].Y = endArrowBasePoint.Y;

            ddLineDrawData = new List<DrawDataGdi>();
            // The line draw data is always produced once the input checks pass, even when neither
            // style adds a tip.
            ddLineDrawData.Add(MakeLineDrawData(coords, false, lineStyle, true));
        }

        /// <summary>
        /// Draws bitmapFill's image into a size-sized rectangle rotated by -angle about location,
        /// with anchor giving the fraction of the drawn size that is shifted up and left of
        /// location. Center, Stretch and Fit add borderInset to their image offset; Tile ignores
        /// it. Each layout has an SVG branch and a plain Graphics branch that differ only in the
        /// Graphics object they use.
        /// </summary>
        internal void DrawRotatedTexturedRect(PointFloat anchor, PointFloat location, SizeFloat size, BitmapFill bitmapFill, double angle, float borderInset)
        {
            // Nothing is drawn without an image, a device context or a chart.
            if (bitmapFill.m_image == null || m_dc == null || m_chart == null) return;
            // For SVG output, bitmaps are skipped unless the chart allows them in saved SVG files.
            if (m_dc.m_destination == Destination.FileSVG && !m_chart.m_bAllowBitmapSaveOnSVG) return;
            float fW = size.Width;
            float fH = size.Height;
            float fImageWidth = bitmapFill.m_image.PixelWidth;
            float fImageHeight = bitmapFill.m_image.PixelHeight;
            int numberOfNewTiles = 0;
            // A negative inset is clamped to zero, so the image can only be pushed inward.
            if (borderInset < 0) borderInset = 0;
            switch (bitmapFill.m_enumLayout)
            {
                // Center draws the image at most at its own size, clipped to the target size. With
                // anchor (0.5, 0.5), a 100×80 image and a 300×200 target give a draw size of
                // 100×80 at offset (−50, −40), which centres it on location.
                case BitmapFillLayout.Center:
                    {
                        //temp values
                        float _x1 = System.Math.Min(fImageWidth, fW);
                        float _y1 = System.Math.Min(fImageHeight, fH);
                        float px1 = -anchor.X * _x1 + borderInset;
                        float py1 = -anchor.Y * _y1 + borderInset;

                        // The transform is rebuilt as a rotation followed by a translation that
                        // keeps the previous translation offsets. The saved matrix is restored
                        // after the image is drawn.
                        if (m_destination == Destination.FileSVG)
                        {
                            Matrix mRememberMatrix = m_graphicsSVG.Transform;
                            float prevOffsetX = m_graphicsSVG.Transform.OffsetX;
                            float prevOffsetY = m_graphicsSVG.Transform.OffsetY;

                            m_graphicsSVG.Transform = new Matrix();
                            m_graphicsSVG.RotateTransform((float)(-angle));
                            m_graphicsSVG.TranslateTransform(location.X + prevOffsetX, location.Y + prevOffsetY, MatrixOrder.Append);
                            m_graphicsSVG.DrawImage(ConversionRoutines.BitmapFrameToWinFormsImage(bitmapFill.m_image), px1, py1, _x1, _y1);
                            m_graphicsSVG.Transform = mRememberMatrix;
                        }
                        else
                        {
                            Matrix mRememberMatrix = m_graphics.Transform;
                            float prevOffsetX = m_graphics.Transform.OffsetX;
                            float prevOffsetY = m_graphics.Transform.OffsetY;

                            m_graphics.Transform = new Matrix();
                            m_graphics.RotateTransform((float)(-angle));
                            m_graphics.TranslateTransform(location.X + prevOffsetX, location.Y + prevOffsetY, MatrixOrder.Append);
                            m_graphics.DrawImage(ConversionRoutines.BitmapFrameToWinFormsImage(bitmapFill.m_image), px1, py1, _x1, _y1);
                            m_graphics.Transform = mRememberMatrix;
                        }
                    }
                    break;
                // When the image is smaller than the target in either direction, the scale
                // transform enlarges the image-sized draw to fW×fH. Because ScaleTransform here
                // multiplies in before the existing rotation and translation, the _px2/_py2
                // offsets are scaled as well. Otherwise the image is drawn directly at the target
                // size.
                case BitmapFillLayout.Stretch:
                    {
                        float _x2 = System.Math.Min(fImageWidth, fW);
                        float _y2 = System.Math.Min(fImageHeight, fH);
                        float _px2 = -anchor.X * _x2 + borderInset;
                        float _py2 = -anchor.Y * _y2 + borderInset;

                        if (m_destination == Destination.FileSVG)
                        {
                            Matrix mRemmemberMatrix = m_graphicsSVG.Transform;
                            float prevOffsetX = m_graphicsSVG.Transform.OffsetX;
                            float prevOffsetY = m_graphicsSVG.Transform.OffsetY;

                            m_graphicsSVG.Transform = new Matrix();
                            m_graphicsSVG.RotateTransform((float)(-angle));
                            m_graphicsSVG.TranslateTransform(location.X + prevOffsetX, location.Y + prevOffsetY, MatrixOrder.Append);

                            if (fImageHeight < fH || fImageWidth < fW)
                            {
                                // Both axes are scaled whenever either one is short, so an image
                                // shorter in one axis and longer in the other is stretched in one
                                // and shrunk in the other.
                                m_graphicsSVG.ScaleTransform(fW / fImageWidth, fH / fImageHeight);
                                m_graphicsSVG.DrawImage(ConversionRoutines.BitmapFrameToWinFormsImage(bitmapFill.m_image), _px2, _py2, fImageWidth, fImageHeight);
                            }
                            else
                            {
                                m_graphicsSVG.DrawImage(ConversionRoutines.BitmapFrameToWinFormsImage(bitmapFill.m_image), _px2, _py2, fW, fH);
                            }
                            m_graphicsSVG.Transform = mRemmemberMatrix;
                        }
                        else
                        {
                            Matrix mRemmemberMatrix = m_graphics.Transform;
                            float prevOffsetX = m_graphics.Transform.OffsetX;
                            float prevOffsetY = m_graphics.Transform.OffsetY;

                            m_graphics.Transform = new Matrix();
                            m_graphics.RotateTransform((float)(-angle));
                            m_graphics.TranslateTransform(location.X + prevOffsetX, location.Y + prevOffsetY, MatrixOrder.Append);

                            if (fImageHeight < fH || fImageWidth < fW)
                            {
                                m_graphics.ScaleTransform(fW / fImageWidth, fH / fImageHeight);
                                m_graphics.DrawImage(ConversionRoutines.BitmapFrameToWinFormsImage(bitmapFill.m_image), _px2, _py2, fImageWidth, fImageHeight);
                            }
                            else
                            {
                                m_graphics.DrawImage(ConversionRoutines.BitmapFrameToWinFormsImage(bitmapFill.m_image), _px2, _py2, fW, fH);
                            }
                            m_graphics.Transform = mRemmemberMatrix;
                        }
                    }
                    break;
                case BitmapFillLayout.Tile:
                    {
                        // At least one tile is drawn on each axis, even when the image dimension
                        // is not positive.
                        int horzTileCount = 1;
                        // When the rectangle is rotated, the tile step is shrunk by half a pixel
                        // here and the drawn size is grown by one pixel below. Each tile is then
                        // drawn half a pixel larger than the image and one pixel larger than the
                        // step, so neighbours overlap by one pixel.
                        if (angle != 0) //eliminate issues with fractions when rotated
                        {
                            fImageWidth = fImageWidth - .5f;
                            fImageHeight = fImageHeight - .5f;
                        }

                        // Tile counts round up so the tiles cover the whole rectangle. For
                        // example, fW = 250 with an image 100 wide gives 3 columns, and the last
                        // column runs past the rectangle; nothing here clips it.
                        if (fImageWidth > 0) horzTileCount = (int)System.Math.Ceiling(fW / fImageWidth);
                        int vertTileCount = 1;
                        if (fImageHeight > 0) vertTileCount = (int)System.Math.Ceiling(fH / fImageHeight);
                        numberOfNewTiles = vertTileCount * horzTileCount * 2;   //2 means 2x
                        int totalTiles = horzTileCount * vertTileCount;
                        PointF[] tileLocations = new PointF[totalTiles];
                        int tl = 0;
                        // Tiles are offset by the anchor fraction of the full target size, not of
                        // the image size, and borderInset is not applied.
                        float pxOffset = -anchor.X * fW;
                        float pyOffset = -anchor.Y * fH;
                        //load the locations array with top corner offset values
                        if (numberOfNewTiles > 0)
                        {
                            float px, py;
                            // Locations are filled column by column: for each x, every row y. tl
                            // runs from 0 to totalTiles − 1.
                            for (int x = 0; x < horzTileCount; x++)
                            {
                                for (int y = 0; y < vertTileCount; y++)
                                {
                                    px = pxOffset + fImageWidth * x;
                                    py = pyOffset + fImageHeight * y;
                                    tileLocations[tl].X = px;
                                    tileLocations[tl++].Y = py;
                                }
                            }
                            if (!(angle == 0))
                            {
                                // This is the one-pixel growth of the drawn size that pairs with
                                // the half-pixel shrink of the step above.
                                fImageWidth = fImageWidth + 1;
                                fImageHeight = fImageHeight + 1;
                            }

                            //drawing
                            if (m_destination == Destination.FileSVG)
                            {
                                Matrix mRemmemberMatrix = m_graphicsSVG.Transform;
                                float prevOffsetX = m_graphicsSVG.Transform.OffsetX;
                                float prevOffsetY = m_graphicsSVG.Transform.OffsetY;

                                m_graphicsSVG.Transform = new Matrix();
                                m_graphicsSVG.RotateTransform((float)(-angle));
                                m_graphicsSVG.TranslateTransform(location.X + prevOffsetX, location.Y + prevOffsetY, MatrixOrder.Append);
                                for (int i = 0; i < totalTiles; i++)
                                {
                                    float x1 = tileLocations[i].X;
                                    float y1 = tileLocations[i].Y;
                                    // Each tile uses the same size and differs only in its
                                    // top-left corner.
                                    m_graphicsSVG.DrawImage(ConversionRoutines.BitmapFrameToWinFormsImage(bitmapFill.m_image), x1, y1, fImageWidth, fImageHeight);
                                }
                                m_graphicsSVG.Transform = mRemmemberMatrix;
                            }
                            else
                            {
                                Matrix mRemmemberMatrix = m_graphics.Transform;
                                float prevOffsetX = m_graphics.Transform.OffsetX;
                                float prevOffsetY = m_graphics.Transform.OffsetY;

                                m_graphics.Transform = new Matrix();
                                m_graphics.RotateTransform((float)(-angle));
                                m_graphics.TranslateTransform(location.X + prevOffsetX, location.Y + prevOffsetY, MatrixOrder.Append);
                                for (int i = 0; i < totalTiles; i++)
                                {
                                    float x1 = tileLocations[i].X;
                                    float y1 = tileLocations[i].Y;
                                    m_graphics.DrawImage(ConversionRoutines.BitmapFrameToWinFormsImage(bitmapFill.m_image), x1, y1, fImageWidth, fImageHeight);
                                }
                                m_graphics.Transform = mRemmemberMatrix;
                            }
                        }                        
                        break;
                    }
                // Fit crops the source image so its aspect ratio matches the target, then draws
                // that crop into the fW×fH rectangle. Texture coordinates start as the full image
                // (0,0)-(1,1) and are narrowed by UpdateTextureCoordinatesForFit.
                case BitmapFillLayout.Fit:
                        {
                            float _x1 = System.Math.Min(fImageWidth, fW);
                            float _y1 = System.Math.Min(fImageHeight, fH);
                            float _px1 = -anchor.X * _x1 + borderInset;
                            float _py1 = -anchor.Y * _y1 + borderInset;

                            float f_UTL, f_VTL, f_UBR, f_VBR;
                            f_UTL = 0; f_VTL = 0; f_UBR = 1; f_VBR = 1;
                            UpdateTextureCoordinatesForFit(fW, fH, ref f_UTL, ref f_VTL, ref f_UBR, ref f_VBR, fImageWidth, fImageHeight);

                            // The normalised texture coordinates are turned into a pixel source
                            // rectangle. A 200×100 image fitted to a 100×100 target gives u from
                            // 0.25 to 0.75, so the rectangle is (50, 0, 100, 100).
                            RectangleF src = new RectangleF(f_UTL * fImageWidth, f_VTL * fImageHeight, (f_UBR - f_UTL) * fImageWidth,
                                (f_VBR - f_VTL) * fImageHeight);
                            // One converted image is shared by all branches and disposed after
                            // drawing.
                            Image image = ConversionRoutines.BitmapFrameToWinFormsImage(bitmapFill.m_image);

                            if (m_destination == Destination.FileSVG)
                            {
                                Matrix mRemmemberMatrix = m_graphicsSVG.Transform;
                                float prevOffsetX = m_graphicsSVG.Transform.OffsetX;
                                float prevOffsetY = m_graphicsSVG.Transform.OffsetY;

                                m_graphicsSVG.Transform = new Matrix();
                                m_graphicsSVG.RotateTransform((float)(-angle));
                                m_graphicsSVG.TranslateTransform(location.X + prevOffsetX, location.Y + prevOffsetY, MatrixOrder.Append);

                                //base height/width on fits
                                if (fImageHeight < fH && fImageWidth < fW)
                                {
                                    m_graphicsSVG.ScaleTransform(fW / fImageWidth, fH / fImageHeight);
                                    src.Width = src.Width * fW / fImageWidth;
                                    src.Height = src.Height * fH / fImageHeight;
                                    m_graphicsSVG.DrawImage(image, new RectangleF(_px1, _py1, fW, fH), src, GraphicsUnit.Pixel);
                                }
                                else if (fImageHeight < fH)
                                {
                                    m_graphicsSVG.ScaleTransform(1, fH / fImageHeight);
                                    src.Height = src.Height * fH / fImageHeight;
                                    m_graphicsSVG.DrawImage(image, new RectangleF(_px1, _py1, fW, fH), src, GraphicsUnit.Pixel);
                                }
                                else if (fImageWidth < fW)
                                {
                                    m_graphicsSVG.ScaleTransform(fW / fImageWidth, 1);
                                    src.Width = src.Width * fW / fImageWidth;
                                    m_graphicsSVG.DrawImage(image, new RectangleF(_px1, _py1, fW, fH), src, GraphicsUnit.Pixel);
                                }
                                else
                                {
                                    m_graphicsSVG.DrawImage(image, new RectangleF(_px1, _py1, fW, fH), src, GraphicsUnit.Pixel);
                                }
                                m_graphicsSVG.Transform = mRemmemberMatrix;
                            }
                            else
                            {
                                Matrix mRemmemberMatrix = m_graphics.Transform;
                                float prevOffsetX = m_graphics.Transform.OffsetX;
                                float prevOffsetY = m_graphics.Transform.OffsetY;

                                m_graphics.Transform = new Matrix();
                                m_graphics.RotateTransform((float)(-angle));
                                m_graphics.TranslateTransform(location.X + prevOffsetX, location.Y + prevOffsetY, MatrixOrder.Append);

                                //base height/width on fits
                                if (fImageHeight < fH && fImageWidth < fW)
                                {
                                    m_graphics.ScaleTransform(fW / fImageWidth, fH / fImageHeight);
                                    src.Width = src.Width * fW / fImageWidth;
                                    src.Height = src.Height * fH / fImageHeight;
                                    m_graphics.DrawImage(image, new RectangleF(_px1, _py1, fW, fH), src, GraphicsUnit.Pixel);
                                }
                                else if (fImageHeight < fH)
                                {
                                    m_graphics.ScaleTransform(1, fH / fImageHeight);
                                    src.Height = src.Height * fH / fImageHeight;
                                    m_graphics.DrawImage(image, new RectangleF(_px1, _py1, fW, fH), src, GraphicsUnit.Pixel);
                                }
                                else if (fImageWidth < fW)
                                {
                                    m_graphics.ScaleTransform(fW / fImageWidth, 1);
                                    src.Width = src.Width * fW / fImageWidth;
                                    m_graphics.DrawImage(image, new RectangleF(_px1, _py1, fW, fH), src, GraphicsUnit.Pixel);
                                }
                                else
                                {
                                    m_graphics.DrawImage(image, new RectangleF(_px1, _py1, fW, fH), src, GraphicsUnit.Pixel);
                                }
                                m_graphics.Transform = mRemmemberMatrix;
                            }
                            // The converted image is released once the transform has been
                            // restored.
                            image.Dispose();
                            break;
                        }
            }
        }

        /// <summary>
        /// Narrows the normalised texture rectangle (fUTL, fVTL)-(fUBR, fVBR) symmetrically so that
        /// the part of the image kept has the target's aspect ratio. Only one axis is ever changed:
        /// V when the image is relatively narrower than the target, otherwise U.
        /// </summary>
        protected static void UpdateTextureCoordinatesForFit(float fW, float fH, ref float fUTL, ref float fVTL, ref float fUBR, ref float fVBR, float fImageWidth, float fImageHeight)
        {
            float aspectRatio = fImageWidth / fImageHeight;
            float currentAspectRatio = fW / fH;

            // The image is narrower relative to its height than the target. For a 100×100 image
            // (ratio 1) and a 200×100 target (ratio 2): width = 200, du = ((200 − 100) / 200) / 2
            // = 0.25, giving V from 0.25 to 0.75.
            if (aspectRatio < currentAspectRatio)
            {
                float width = fW / aspectRatio;
                float du = ((width - fH) / width) / 2.0f;
                fVTL = du;
                fVBR = 1.0f - du;
            }
            else
            {
                // The image is wider relative to its height than the target, or the ratios are
                // equal. For a 200×100 image (ratio 2) and a 100×100 target: height = 200, dv =
                // 0.25, giving U from 0.25 to 0.75. Equal ratios give dv = 0 and leave the full
                // image.
                float height = fH * aspectRatio;
                float dv = ((height - fW) / height) / 2.0f;
                fUTL = dv;
                fUBR = 1.0f - dv;
            }
        }
        #endregion
    }
}
