/*
 * Computes screen positions and draws the XY view's decorations: series title anchors,
 * margin-spanning line segments, the mini scale ruler beside a Y axis, bordered plates, the graph
 * border, background and graph fills, and the legend boxes. Nearly all drawing goes through mtuzw,
 * and several steps change its clip and then restore it, defaulting to mtvaa. RenderPlate2 and the
 * three-argument FillRectangle both reach the five-argument FillRectangle, which builds a linear
 * gradient primitive and draws it. RenderBackground and RenderLegendBoxes copy
 * m_viewXY.m_rectangleRGraphBackground before drawing and assign the copy back afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Threading;

using Brush = System.Windows.Media.Brush;

using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.LegendBoxes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Styles;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Tools;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Views._3D;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Calculate the position for the series title reference points.
        /// </summary>
        private PointFloat CalcTitlePosition(BorderedFilledTitle title, ref Alignment enumHoriAlign, ref Alignment enumVertAlign)
        {
            // Horizontal alignment is always reported as Center. Vertical alignment is set near
            // the end, so the early returns below leave enumVertAlign as the caller passed it.
            enumHoriAlign = Alignment.Center;
            // Default anchor is the reference point plus its offset; it is kept when CalcRealNum
            // reports true for the auto reference X.
            PointFloat pointFloat = new PointFloat(title.m_pointR.X + title.m_offset.X, title.m_pointR.Y + title.m_offset.Y);
            if (!ChartTools.CalcRealNum(title.m_referencePointAuto.m_X))
            {
                // Fallback Y is a fraction of mturb minus the bottom margin; e.g. mturb 400,
                // bottom margin 40, ratio 0.5 gives 180.
                float fRY = (mturb - m_viewXY.m_iMarginBottom) * title.m_fRatioMargin;

                // The first X axis is the default for non-series titles and for series without an
                // assigned X axis.
                AxisX axis = null;
                if (m_viewXY.m_listXAxes != null && m_viewXY.m_listXAxes.Count > 0)
                    axis = m_viewXY.m_listXAxes[0];

                bool bAutoright = false;
                // A series title needs both an X axis and an assigned Y axis; without either it
                // returns a zero point.
                if (title.m_source is SeriesBaseXY)
                {
                    SeriesBaseXY series = title.m_source as SeriesBaseXY;
                    if (series.m_axisXAssigned != null)
                        axis = series.m_axisXAssigned;
                    if (axis == null)
                        return new PointFloat();
                    if (series.m_axisYAssigned != null)
                        fRY = series.m_axisYAssigned.ConvToScreen(title.m_referencePointAuto.m_Y);
                    else
                        return new PointFloat();

                    if (title is SeriesTitle)
                        bAutoright = (title as SeriesTitle).m_bLockAutoPosition;
                    else if (title is PolygonSeriesTitle)
                        bAutoright = (title as PolygonSeriesTitle).m_bLockAutoPosition;
                }

                // A locked auto position centres the title horizontally on the reference X
                // converted through the X axis.
                if (bAutoright)
                    pointFloat = new PointFloat(axis.ConvToScreen(title.m_referencePointAuto.m_X, false) - title.m_rectangleBounds.Width / 2, fRY);
                else
                {
                    // Auto-centre places the title inside the left margin; e.g. ratio 0.5, left
                    // margin 60, width 40 gives x = 30 - 20 = 10.
                    if (title.m_bAutoCenter)
                        pointFloat = new PointFloat(title.m_fRatioAutoCenter * m_viewXY.m_iMarginLeft - title.m_rectangleBounds.Width / 2, fRY);
                    else if (title.m_bAutoCenterRight)
                        pointFloat = new PointFloat(mturc - m_viewXY.m_iMarginRight + title.m_fRatioAutoCenter * m_viewXY.m_iMarginRight - title.m_rectangleBounds.Width / 2, fRY);
                    else
                    {
                        // In this branch Y is recomputed on the first Y axis when one exists;
                        // otherwise the earlier fRY is kept.
                        if (m_viewXY.m_listYAxes != null && m_viewXY.m_listYAxes.Count > 0)
                            fRY = m_viewXY.m_listYAxes[0].ConvToScreen(title.m_referencePointAuto.m_Y);
                        pointFloat = new PointFloat(axis.ConvToScreen(title.m_referencePointAuto.m_X, false) - title.m_rectangleBounds.Width / 2, fRY);
                    }
                }
            }
            
            // Any rotation that is not a multiple of 360 (e.g. 90) shifts the anchor right by half
            // the title width and centres it vertically; 0 or 360 leaves Far vertical alignment.
            if (title.m_dAngle % 360 != 0)
            {
                pointFloat.X += (float)(title.m_rectangleBounds.Width / 2);
                enumVertAlign = Alignment.Center;
            }
            else
                enumVertAlign = Alignment.Far;

            // mtuqz is incremented once per call while the title is being dragged.
            if (title.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                mtuqz++;
            return pointFloat;
        }

        /// <summary>
        /// Convert point pairs to lines spanning the area between the margins.
        /// </summary>
        PointFloat[] ConvertToMarginPoints(PointFloat[] points, bool bIsVertical)
        {
            // Pairs consecutive points (0-1, 2-3, …) and stretches each pair across the plot area
            // between the margins.
            if (points == null) return null;
            int iPointCount = points.Length;

            float fBegin = 0;
            float fEnd = 0;
            if (bIsVertical)
            {
                fBegin = m_viewXY.m_iMarginTop;
                // Vertical lines run from the top margin down to mturb minus the bottom margin;
                // horizontal lines run from the left margin to mturc minus the right margin.
                fEnd = mturb - m_viewXY.m_iMarginBottom;
            }
            else
            {
                fBegin = m_viewXY.m_iMarginLeft;
                fEnd = mturc - m_viewXY.m_iMarginRight;
            }

            // An odd trailing point is dropped: 5 input points give 2 pairs and a 4-point result.
            // Fewer than 2 points gives null.
            int iPointWanted = iPointCount / 2;
            PointFloat[] pointsNoMargin = null;
            if (iPointWanted != 0)
            {
                pointsNoMargin = new PointFloat[iPointWanted * 2];
                int k = 0;
                for (int i = 0; i + 1 < iPointCount; i += 2)
                {
                    if (bIsVertical)
                    {
                        // Vertical example: top margin 10, mturb 300, bottom margin 20; the pair
                        // with X 50 and 60 becomes (50,10) and (60,280). Each line keeps only X
                        // from its input points.
                        pointsNoMargin[k].X = points[i].X;
                        pointsNoMargin[k++].Y = fBegin;
                        pointsNoMargin[k].X = points[i + 1].X;
                        pointsNoMargin[k++].Y = fEnd;
                    }
                    else
                    {
                        // Horizontal lines keep only the Y of each input point and take X from the
                        // margins.
                        pointsNoMargin[k].X = fBegin;
                        pointsNoMargin[k++].Y = points[i].Y;
                        pointsNoMargin[k].X = fEnd;
                        pointsNoMargin[k++].Y = points[i + 1].Y;
                    }
                }
            }

            return pointsNoMargin;
        }
        
        void RenderMiniScale(AxisY axis, float fRXEnd, float fRYEnd, int referencePointX, int referencePointY, ref List<DataStructLabel> annotations)
        {
            // Only the first X axis is used for the horizontal half of the ruler.
            AxisX axisx = m_viewXY.m_listXAxes != null ? (m_viewXY.m_listXAxes[0] as AxisX) : null;

            // Ranges are recomputed only while either format string is empty. Both are written
            // through the out parameters, so later calls can reuse the stored ranges.
            if (string.IsNullOrEmpty(axis.m_miniScale.m_strMatrixRangeX) || string.IsNullOrEmpty(axis.m_miniScale.m_strMatrixRangeY))
            {
                // Half the preferred width or height in pixels is converted to an axis value. The
                // Y value is made positive because it can come out negative.
                axis.m_miniScale.m_dMatrixValueX = m_viewXY.PixelsToAxisValue(axisx, (int)axis.m_miniScale.m_preferredSize.m_dWidth / 2, 0);

                axis.m_miniScale.m_dMatrixValueY = m_viewXY.PixelsToAxisValue(axis, 0, (int)axis.m_miniScale.m_preferredSize.m_dHeight / 2);
                if (axis.m_miniScale.m_dMatrixValueY < 0)
                    axis.m_miniScale.m_dMatrixValueY = -(axis.m_miniScale.m_dMatrixValueY);

                // Each raw value is rounded to a friendly scale range, and its format string is
                // stored for the labels.
                axis.m_miniScale.m_dMatrixRangeX = AxisBase.CalculateUserFriendlyScaleRange(axis.m_miniScale.m_dMatrixValueX, out axis.m_miniScale.m_strMatrixRangeX, UserFriendlyScaleCalcCondition.Nearest, ScaleMultipleFlags.All);
                axis.m_miniScale.m_dMatrixRangeY = AxisBase.CalculateUserFriendlyScaleRange(axis.m_miniScale.m_dMatrixValueY, out axis.m_miniScale.m_strMatrixRangeY, UserFriendlyScaleCalcCondition.Nearest, ScaleMultipleFlags.All);
            }

            // Pixel lengths come from the screen distance between the range and zero; e.g. range
            // 10 at 150 px and 0 at 100 px gives 50. Negative results are flipped.
            int iMatrixLengthX = (int)(axisx.ConvToScreen(axis.m_miniScale.m_dMatrixRangeX,false) - axisx.ConvToScreen(0, false));
            int iMatrixLengthY = (int)(axis.ConvToScreen(axis.m_miniScale.m_dMatrixRangeY) - axis.ConvToScreen(0));

            if (iMatrixLengthX < 0)
                iMatrixLengthX = -iMatrixLengthX;

            if (iMatrixLengthY < 0)
                iMatrixLengthY = -iMatrixLengthY;

            int iStartX = 0;
            float fStartY = 0; 
            // determine Start X
            if (ChartTools.CalcRealNum(axis.m_miniScale.m_dStartXAxis))
            {
                // Left, Center and Right alignments position the ruler relative to the plot
                // margins plus the offset and referencePointX. Any other alignment, or a start
                // value rejected by CalcRealNum, converts m_dStartXAxis through the X axis.
                if (axis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left || axis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center || axis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
                {
                    if (axis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left)
                        iStartX = m_viewXY.m_iMarginLeft + axis.m_miniScale.m_offset.X;
                    else if (axis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center)
                        iStartX = (int)((m_viewXY.m_iMarginLeft + mturc - m_viewXY.m_iMarginRight) / 2) + axis.m_miniScale.m_offset.X - iMatrixLengthX / 2;
                    else if (axis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
                        iStartX = mturc - m_viewXY.m_iMarginRight + axis.m_miniScale.m_offset.X - iMatrixLengthX;
                    iStartX += referencePointX;
                }
                else
                    iStartX = (int)axisx.ConvToScreen(axis.m_miniScale.m_dStartXAxis,false);
            }
            else
                iStartX = (int)axisx.ConvToScreen(axis.m_miniScale.m_dStartXAxis, false);

            // determine Start Y
            if (ChartTools.CalcRealNum(axis.m_miniScale.m_dStartYAxis))
            {
                // Vertical alignment uses fRXEnd as the top edge and fRYEnd as the bottom edge,
                // plus the offset and referencePointY.
                if (axis.m_miniScale.m_enumVertAlign == AlignmentVertical.Top || axis.m_miniScale.m_enumVertAlign == AlignmentVertical.Center || axis.m_miniScale.m_enumVertAlign == AlignmentVertical.Bottom)
                {
                    if (axis.m_miniScale.m_enumVertAlign == AlignmentVertical.Top)
                        fStartY = fRXEnd + axis.m_miniScale.m_offset.Y;
                    else if (axis.m_miniScale.m_enumVertAlign == AlignmentVertical.Center)
                        fStartY = (fRXEnd + fRYEnd) / 2 + axis.m_miniScale.m_offset.Y - iMatrixLengthY / 2;
                    else if (axis.m_miniScale.m_enumVertAlign == AlignmentVertical.Bottom)
                        fStartY = fRYEnd + axis.m_miniScale.m_offset.Y - iMatrixLengthY;
                    fStartY += referencePointY;
                }
                else
                    fStartY = axis.ConvToScreen(axis.m_miniScale.m_dStartYAxis);
            }
            else
                fStartY = axis.ConvToScreen(axis.m_miniScale.m_dStartYAxis);


            // Ticks are 1 px long in Y and 2 px in X. iTick is the ruler thickness plus 4;
            // thickness 3 gives 7.
            int iMatrixYSize = 1;
            int iMatrixXSize = 2;
            int iTick = axis.m_miniScale.m_iThickness + 2 * iMatrixXSize;

            if (axis.m_miniScale.m_bShowY)
            {
                // A logarithmic Y axis raises an information message and skips only the vertical
                // ruler; the horizontal ruler is still attempted.
                if (axis.m_scaleType == ScaleType.Logarithmic)
                {
                    Raise(MessageSeverity.Information, MessageType.InvalidLogAxisOperation, this,
                        "The \"Ruler\" scale is not available on logarithmic axis ", "", false, null);
                }
                else
                {
                    //draw scale
                    int iLength = iMatrixLengthY - iMatrixYSize;
                    // The vertical bar starts 1 px below fStartY. Its length loses 1 px, and one
                    // more when the direction is Center.
                    if (axis.m_miniScale.m_enumDirection == VerticalDirection.Center)
                        iLength -= iMatrixYSize;

                    //main line
                    mtuzw.FillXY(new RectangleRD(iStartX, fStartY + iMatrixYSize, axis.m_miniScale.m_iThickness, iLength),
                        axis.m_miniScale.m_fillScale);
                    //head line
                    mtuzw.FillXY(new RectangleRD(iStartX - iTick / 2 + axis.m_miniScale.m_iThickness / 2, fStartY, iTick, iMatrixYSize),
                        axis.m_miniScale.m_fillScale);
                    //end line
                    int iEnd = iMatrixXSize;
                    // The end tick is 2 px long, or the full iTick when the X ruler is hidden or
                    // the direction is Center.
                    if (!axis.m_miniScale.m_bShowX || axis.m_miniScale.Direction == VerticalDirection.Center)
                        iEnd = iTick;
                    mtuzw.FillXY(new RectangleRD(iStartX - iTick / 2 + axis.m_miniScale.m_iThickness / 2, fStartY + iMatrixLengthY - iMatrixYSize, iEnd, iMatrixYSize),
                        axis.m_miniScale.m_fillScale);

                    //draw annota y
                    if (axis.m_miniScale.m_labelY.m_bVisible)
                    {
                        // The label text is the range formatted with its stored format string,
                        // followed by the axis unit title.
                        string strLabel = axis.m_miniScale.m_dMatrixRangeY.ToString(axis.m_miniScale.m_strMatrixRangeY) + " " + axis.m_units.m_strTitleText;

                        // horiz
                        Alignment enumHoriAlign = Alignment.Center;
                        Alignment enumVertAlign = Alignment.Near;

                        // The label sits m_iDistance pixels left of the ruler. Near aligns it at
                        // the top, Center at the middle and Far at the bottom, with horizontal
                        // alignment reversed (Far, Center, Near).
                        int x = iStartX - axis.m_miniScale.m_labelY.m_iDistance;
                        float y = 0;
                        if (axis.m_miniScale.m_labelY.m_enumAlign == Alignment.Near)
                        {
                            enumHoriAlign = Alignment.Far;
                            y = fStartY;
                        }
                        else if (axis.m_miniScale.m_labelY.m_enumAlign == Alignment.Center)
                        {
                            enumHoriAlign = Alignment.Center;
                            y = fStartY + iMatrixLengthY / 2;
                        }
                        else if (axis.m_miniScale.m_labelY.m_enumAlign == Alignment.Far)
                        {
                            enumHoriAlign = Alignment.Near;
                            y = fStartY + iMatrixLengthY;
                        }

                        TextDisplay tbAxisYTitle = axis.m_miniScale.m_labelY.m_textDisplay;
                        DataStructLabel txtTitle = new DataStructLabel(axis.m_miniScale.m_labelY, null, strLabel,
                            new PointFloat(x, y), tbAxisYTitle, axis.m_miniScale.m_labelY.m_color, (LabelAlignment)enumVertAlign, (LabelAlignment)enumHoriAlign, axis.m_miniScale.m_labelY.m_dAngle, ref axis.m_miniScale.m_labelY.m_rectangleBounds);

                        // Shadow labels are added before the label itself, so they come earlier in
                        // the annotation list.
                        annotations.AddRange(axis.m_miniScale.m_labelY.m_shadow.CreateShadowLabels(txtTitle));
                        annotations.Add(txtTitle);

                        // Bounds are measured after the label is created and are then used to
                        // centre the plate on the anchor ComputeAnchor returns.
                        axis.m_miniScale.m_labelY.m_rectangleBounds = mtuvd(strLabel, axis.m_miniScale.m_labelY.m_textDisplay);
                        PointFloat pointTitle = ComputeAnchor(txtTitle, mtuvd);
                        RectangleRD rectangleTitlePosition = new RectangleRD(pointTitle.X - axis.m_miniScale.m_labelY.m_rectangleBounds.Width / 2, pointTitle.Y - axis.m_miniScale.m_labelY.m_rectangleBounds.Height / 2,
                            axis.m_miniScale.m_labelY.m_rectangleBounds.Width, axis.m_miniScale.m_labelY.m_rectangleBounds.Height);
                        RenderPlate2(rectangleTitlePosition, new PointFloat(0.5f, 0.5f), axis.m_miniScale.m_labelY.m_fill, false, RectangleRD.Empty, axis.m_miniScale.m_labelY.m_dAngle, axis.m_miniScale.m_labelY.m_border.m_style, (float)axis.m_miniScale.m_labelY.m_border.m_dWidth,
                           axis.m_miniScale.m_labelY.m_border.m_bMouseInteraction, axis.m_miniScale.m_labelY.m_border.m_bMouseDraggable);
                    }
                }
            }

            if (axis.m_miniScale.m_bShowX)
            {
                // A logarithmic X axis raises the message and ends the method, after any vertical
                // ruler has been drawn.
                if (axisx.m_scaleType == ScaleType.Logarithmic)
                {
                    Raise(MessageSeverity.Information, MessageType.InvalidLogAxisOperation, this,
                        "The \"Ruler\" scale is not available on logarithmic axis ", "", false, null);
                    return;
                }

                //draw scale
                float fHeadLine = fStartY;
                bool bIsLineHeadEnabled = true;
                // The horizontal bar's Y depends on direction. With fStartY 100, length 40 and
                // thickness 4: Center (with Y shown) gives 100 + 20 - 2 = 118 and no head tick;
                // Down gives 100 + 40 - 4 = 136.
                if (axis.m_miniScale.m_enumDirection == VerticalDirection.Center && axis.m_miniScale.m_bShowY)
                {
                    fHeadLine = fStartY + iMatrixLengthY / 2 - axis.m_miniScale.m_iThickness / 2;
                    bIsLineHeadEnabled = false;
                }
                else if (axis.m_miniScale.m_enumDirection == VerticalDirection.Down)
                {
                    fHeadLine = fStartY + iMatrixLengthY - axis.m_miniScale.m_iThickness;
                }

                // With Y shown, the bar starts after the vertical bar's thickness, and the 2 px
                // head tick hangs from the bottom of the Y ruler.
                int iLength = iMatrixLengthX - axis.m_miniScale.m_iThickness - iMatrixYSize;
                int iStart = iStartX + axis.m_miniScale.m_iThickness;
                float fEnd = fStartY + iMatrixLengthY;
                int iEnd = iMatrixXSize;

                // Without Y, the bar is inset 1 px at each end, and the head tick is a full iTick
                // centred on the bar.
                if (!axis.m_miniScale.m_bShowY)
                {
                    iStart = iStartX + iMatrixYSize;
                    iLength = iMatrixLengthX - 2 * iMatrixYSize;
                    fEnd = fHeadLine - iTick / 2 + axis.m_miniScale.m_iThickness / 2;
                    iEnd = iTick;
                }
                //main line
                mtuzw.FillXY(new RectangleRD(iStart, fHeadLine, iLength, axis.m_miniScale.m_iThickness),
                    axis.m_miniScale.m_fillScale);
                //head line
                if (bIsLineHeadEnabled)
                    mtuzw.FillXY(new RectangleRD(iStartX, fEnd, iMatrixYSize, iEnd), axis.m_miniScale.m_fillScale);
                //end line
                mtuzw.FillXY(new RectangleRD(iStartX + iMatrixLengthX - iMatrixYSize, fHeadLine - iTick / 2 + axis.m_miniScale.m_iThickness / 2, iMatrixYSize, iTick),
                    axis.m_miniScale.m_fillScale);

                //draw annota x
                if (axis.m_miniScale.m_labelX.m_bVisible)
                {
                    string strLabel = axis.m_miniScale.m_dMatrixRangeX.ToString(axis.m_miniScale.m_strMatrixRangeX) + " " + axisx.m_units.m_strTitleText;

                    // horiz
                    Alignment enumHoriAlign = axis.m_miniScale.m_labelX.m_enumAlign;
                    Alignment enumVertAlign = Alignment.Center;

                    // The X label is centred on the ruler. Near places it m_iDistance above the
                    // bar, Center at mid-thickness and Far m_iDistance below the bar.
                    int x = iStartX + iMatrixLengthX / 2;
                    float y = 0;
                    if (axis.m_miniScale.m_labelX.m_enumAlign == Alignment.Near)
                    {
                        y = fHeadLine - axis.m_miniScale.m_labelX.m_iDistance;
                    }
                    else if (axis.m_miniScale.m_labelX.m_enumAlign == Alignment.Center)
                    {
                        y = fHeadLine + axis.m_miniScale.m_iThickness / 2;
                    }
                    else if (axis.m_miniScale.m_labelX.m_enumAlign == Alignment.Far)
                    {
                        y = fHeadLine + axis.m_miniScale.m_iThickness + axis.m_miniScale.m_labelX.m_iDistance;
                    }

                    TextDisplay tbAxisXTitle = axis.m_miniScale.m_labelX.m_textDisplay;
                    DataStructLabel txtTitle = new DataStructLabel(axis.m_miniScale.m_labelX, null, strLabel,
                        new PointFloat(x, y), tbAxisXTitle, axis.m_miniScale.m_labelX.m_color, (LabelAlignment)enumVertAlign, (LabelAlignment)enumHoriAlign, axis.m_miniScale.m_labelX.m_dAngle, ref axis.m_miniScale.m_labelX.m_rectangleBounds);

                    annotations.AddRange(axis.m_miniScale.m_labelX.m_shadow.CreateShadowLabels(txtTitle));
                    annotations.Add(txtTitle);

                    // Unlike the Y label, these bounds are measured with
                    // mtuzw.MeasureDisplayString, while ComputeAnchor still receives mtuvd.
                    axis.m_miniScale.m_labelX.m_rectangleBounds = mtuzw.MeasureDisplayString(strLabel, axis.m_miniScale.m_labelX.m_textDisplay);
                    PointFloat pointTitle = ComputeAnchor(txtTitle, mtuvd);
                    RectangleRD rectangleTitlePosition = new RectangleRD(pointTitle.X - axis.m_miniScale.m_labelX.m_rectangleBounds.Width / 2, pointTitle.Y - axis.m_miniScale.m_labelX.m_rectangleBounds.Height / 2,
                        axis.m_miniScale.m_labelX.m_rectangleBounds.Width, axis.m_miniScale.m_labelX.m_rectangleBounds.Height);
                    RenderPlate2(rectangleTitlePosition, new PointFloat(0.5f, 0.5f), axis.m_miniScale.m_labelX.m_fill, false, RectangleRD.Empty, axis.m_miniScale.m_labelX.m_dAngle, axis.m_miniScale.m_labelX.m_border.m_style, (float)axis.m_miniScale.m_labelX.m_border.m_dWidth,
                        axis.m_miniScale.m_labelX.m_border.m_bMouseInteraction, axis.m_miniScale.m_labelX.m_border.m_bMouseDraggable);
                }
            }
        }

        /// <summary>
        /// Render plate.
        /// </summary>
        internal void RenderPlate2(RectangleRD rectangle, PointFloat ptRatioRotate, Fill fill, bool bRenderClip, RectangleRD clipRectangle, double dAngle,
            BorderType enumBorderType, float dblWidth, ColorRD colorStroke, ColorRD colorShadow)
        {
            //---1. check overall visibility
            if (mtuzw == null)
                return;

            // With no fill, the method draws nothing unless there is a positive-width border of a
            // type other than None.
            if (fill.m_enumStyle == RectFillStyle.None)
            {
                if (dblWidth <= 0 || enumBorderType == BorderType.None)
                    return;
            }

            //---2. set up clipping temporarily
            RectangleRD rectPicClip = mtvaa;
            if (bRenderClip)
            {
                rectPicClip = mtuzw.GetClip();
                mtuzw.SetClip(clipRectangle);
            }

            // fill background
            if (fill.m_enumStyle != RectFillStyle.None)
                FillRectangle(rectangle, ptRatioRotate, (int)dAngle, fill, true);


            // set up variables
            SizeFloat szRegion = new SizeFloat(rectangle.Width, rectangle.Height);

            //---3. draw border 
            if (enumBorderType != BorderType.None && 0 < dblWidth)
            {
                // For Inner borders, the bitmap region is kept at least 1 px in each dimension;
                // e.g. width 0.5 and height 20 become (1, 20).
                mtuzw.RectangleXY(rectangle, ptRatioRotate, dAngle, enumBorderType, dblWidth, colorStroke, colorShadow);
                if (enumBorderType == BorderType.Inner)
                {
                    if (rectangle.Width < 1 && rectangle.Height < 1)
                        szRegion = new SizeFloat(1, 1);
                    else if (rectangle.Width < 1)
                        szRegion = new SizeFloat(1, rectangle.Height);
                    else if (rectangle.Height < 1)
                        szRegion = new SizeFloat(rectangle.Width, 1);
                }
            }

            // The saved clip is restored before the bitmap pass, so bitmaps are drawn under the
            // caller's clip rather than clipRectangle.
            if (bRenderClip)
                mtuzw.SetClip(rectPicClip);

            //---4. fill texture
            if (fill.m_enumStyle == RectFillStyle.Bitmap)
            {
                RectangleRD rectPicClip1 = RectangleRD.Empty;
                if (bRenderClip)
                {
                    rectPicClip1 = mtuzw.GetClip();
                    mtuzw.SetClip(rectPicClip);
                }

                // Inner borders pass their width so the bitmap can be inset by it; other border
                // types pass 0.
                float fBorderWidth = 0;
                if (enumBorderType == BorderType.Inner)
                    fBorderWidth = dblWidth;

                if (fill.m_bitmapFill.m_enumLayout == RectFillBitmpaLayout.Normal)
                {
                    // Normal layout moves the centre by the pivot offset rotated by dAngle,
                    // truncated to ints. Pivot (0, 0.5), width 100 and angle 0 give an offset of
                    // (50, 0), moving the centre 50 px right; pivot (0.5, 0.5) leaves it
                    // unchanged.
                    PointFloat pointTemp = new PointFloat(rectangle.X + rectangle.Width / 2, rectangle.Y + rectangle.Height / 2);
                    PointFloat ptRatioRotateTemp = new PointFloat((0.5f - ptRatioRotate.X) * rectangle.Width, (ptRatioRotate.Y - 0.5f) * rectangle.Height);
                    PointFloat pointTemp2 = MathRoutines.Rotate(new PointFloat(ptRatioRotateTemp.X, ptRatioRotateTemp.Y), MathRoutines.DegreesAsRadians(dAngle));
                    pointTemp.X += (int)pointTemp2.X;
                    pointTemp.Y -= (int)pointTemp2.Y;
                    mtuzw.DrawBitmpaXY(new PointFloat(0.5f, 0.5f), pointTemp, szRegion, fill.m_bitmapFill, dAngle, fBorderWidth);
                }
                else
                {
                    // Other layouts pass the pivot ratio through and use the unshifted rectangle
                    // centre.
                    PointFloat pointTemp = new PointFloat(rectangle.X + rectangle.Width / 2, rectangle.Y + rectangle.Height / 2);
                    mtuzw.DrawBitmpaXY(ptRatioRotate, pointTemp, szRegion, fill.m_bitmapFill, dAngle, fBorderWidth);
                }

                if (bRenderClip)
                    mtuzw.SetClip(rectPicClip1);
            }
        }

        void RenderMajorGridLines(AxisX axis)
        {
        }

        void RenderMinorGridLines(AxisX axis)
        {
        }

        /// <summary>
        /// Render graph area border.
        /// </summary>
        void RenderGraphBorder()
        {
            // The stroke takes its colour from mtuqc's margin border and its width from m_viewXY's
            // margin border.
            LineStyle lineStyle = new LineStyle();
            lineStyle.m_colorRD = mtuqc.m_tbMarginBorder.m_colorBorder;
            lineStyle.m_dWidth = m_viewXY.m_tbMarginBorder.m_iWidth;
            lineStyle.m_enumPattern = LinePattern.Solid;
            lineStyle.m_enumAntiAliasing = LineAntialias.None;
            lineStyle.m_dblHalfCornerLength = ChartDefaults.CornerHalfLength;

            // Points are inset by half the line width so the stroke stays inside the graph
            // rectangle. Width 2 on a 0..100 rectangle gives x0_1 = 1, x1_1 = 99, x0_3half = 2 and
            // x1_1half = 98.
            float halfWidth = m_viewXY.m_tbMarginBorder.m_iWidth * 0.5f;
            float x0 = (float)m_viewXY.m_rectangleRGraph.Left;
            float y0 = (float)m_viewXY.m_rectangleRGraph.Top;
            float x1 = (float)m_viewXY.m_rectangleRGraph.Right;
            float y1 = (float)m_viewXY.m_rectangleRGraph.Bottom;
            float x0_1 = x0 + halfWidth;
            float x1_1 = x1 - halfWidth;
            float y0_1 = y0 + halfWidth;
            float y1_1 = y1 - halfWidth;
            float y1_1half = y0_1 - halfWidth;
            float y1_3half = y1_1 + halfWidth;
            float x0_3half = x0_1 + halfWidth;
            float x1_1half = x1_1 - halfWidth;

            // Anti-aliasing is turned off before the border points are built.
            mtuzw.PixelConvAntiAliasing(false);

            // The 13 points form a closed loop that starts and ends at (x0_3half, y0_1), with
            // extra points beside each corner.
            PointFloat[] arrayPoints = new PointFloat[13];
            arrayPoints[0] = new PointFloat(x0_3half, y0_1);
            arrayPoints[1] = new PointFloat(x1_1half, y0_1);
            arrayPoints[2] = new PointFloat(x1_1, y0_1);
            arrayPoints[3] = new PointFloat(x1_1, y1_1half);
            arrayPoints[4] = new PointFloat(x1_1, y1_3half);
            arrayPoints[5] = new PointFloat(x1_1, y1_1);
            arrayPoints[6] = new PointFloat(x1_1half, y1_1);
            arrayPoints[7] = new PointFloat(x0_3half, y1_1);
            arrayPoints[8] = new PointFloat(x0_1, y1_1);
            arrayPoints[9] = new PointFloat(x0_1, y1_3half);
            arrayPoints[10] = new PointFloat(x0_1, y1_1half);
            arrayPoints[11] = new PointFloat(x0_1, y0_1);
            arrayPoints[12] = new PointFloat(x0_3half, y0_1);
            mtuzw.DrawPrimitive(mtuzw.GenerateTPoints(arrayPoints, true, lineStyle, false), true);

            // The line style is disposed after the primitive is drawn.
            lineStyle.Dispose();
        }

        /// <summary>
        /// Fill the graph area.
        /// </summary>
        void RenderGraphFill()
        {
            // Passing true clips the fill to m_viewXY.m_rectangleRGraphBackground while it is
            // drawn.
            FillRectangle(new RectangleRD(m_viewXY.m_rectangleRGraph.X, m_viewXY.m_rectangleRGraph.Y,
                m_viewXY.m_rectangleRGraph.Width, m_viewXY.m_rectangleRGraph.Height), m_viewXY.m_fillGraph, true);
        }

        /// <summary>
        /// Render fill background.
        /// </summary>
        void RenderBackground()
        {
            if (m_fillBackground != null)
            {
                // The fill rectangle starts at (-1, -1) and is 1 px wider and taller than mturc by
                // mturb.
                RectangleRD rectangleOld = new RectangleRD(0, 0, (float)mturc, (float)mturb);
                RectangleRD rectangleRFull = new RectangleRD(-1, -1,
                    (int)(rectangleOld.Width + 1), (int)(rectangleOld.Height + 1));

                // The graph background rectangle is copied here and assigned back at the end, so
                // the field holds its entry value when the method returns.
                RectangleRD rectangleChart = new RectangleRD(m_viewXY.m_rectangleRGraphBackground.X,
                    m_viewXY.m_rectangleRGraphBackground.Y,
                    m_viewXY.m_rectangleRGraphBackground.Width,
                    m_viewXY.m_rectangleRGraphBackground.Height);

                // Fill the full area first instead of using scissors.
                if (mtuqp == RenderingMode.Export)
                {
                    // In Export mode, the GDI+ transform is saved and reset, mturw is filled, and
                    // the transform is put back.
                    System.Drawing.Drawing2D.Matrix matrix = mtuzw.Graphics.Transform;
                    mtuzw.Graphics.ResetTransform();
                    FillRectangle(mturw, m_fillBackground, false);
                    mtuzw.Graphics.Transform = matrix;
                }
                else
                {
                    FillRectangle(rectangleRFull, m_fillBackground, false);
                }
                m_viewXY.m_rectangleRGraphBackground = rectangleChart;
            }
        }
      
        /// <summary>
        /// Fill rectangle for graph area.
        /// </summary>
        /// <param name="rectF">the size of the rectangle</param>
        private void FillRectangle(RectangleRD rectF, Fill fill, bool bCenterRotation)
        {
            // Nothing is drawn without mtuzw, without a fill, or for fill style None.
            if (mtuzw == null || fill == null)
                return;

            if (fill.m_enumStyle == RectFillStyle.None)
                return;

            RectangleRD rectPicClip = mtvaa;
            // When bCenterRotation is set, the fill is clipped to the graph background and the
            // earlier clip is restored afterwards. The inner call always gets a centre pivot,
            // angle 0 and true.
            if (bCenterRotation)
            {
                rectPicClip = mtuzw.GetClip();
                mtuzw.SetClip(m_viewXY.m_rectangleRGraphBackground);
            }

            PointFloat ptRatioRotate = new PointFloat(0.5f, 0.5f);
            FillRectangle(rectF, ptRatioRotate, 0, fill, true);

            if (bCenterRotation)
                mtuzw.SetClip(rectPicClip);
        }

        /// <summary>
        /// Fill rectangle for graph area.
        /// </summary>
        private void FillRectangle(RectangleRD rectangle, PointFloat ptRatioRotate, double dAngle, Fill fill, bool bCenterRotation)
        {
            // There is no null check here, so callers must ensure mtuzw and fill are set; both
            // current callers check mtuzw first.
            PointFloat pointTemp = new PointFloat(rectangle.X + rectangle.Width / 2, rectangle.Y + rectangle.Height / 2);

            //---1. Fill fillBrush following direction with COLOR
            float fWidth = rectangle.Width;
            float fHeight = rectangle.Height;

            PointFloat ptRatioRotate2 = ptRatioRotate;
            // The centre is shifted by the pivot offset from the middle after rotation, the same
            // way RenderPlate2 shifts bitmaps. Pivot (0.5, 0.5) gives no shift.
            PointFloat ptRatioRotateTemp = new PointFloat((0.5f - ptRatioRotate.X) * fWidth, (ptRatioRotate.Y - 0.5f) * fHeight);
            PointFloat pointTemp2 = MathRoutines.Rotate(new PointFloat(ptRatioRotateTemp.X, ptRatioRotateTemp.Y), -MathRoutines.DegreesAsRadians(-dAngle));
            pointTemp.X += (int)pointTemp2.X;
            pointTemp.Y -= (int)pointTemp2.Y;

            PointFloat ptRatioRotateTemp2 = new PointFloat(0.5f, 0.5f);

            GradientPrimitive brush = null;
            double dGradientAngleTemp = fill.m_dGradientDirection % 360;

            // Gradient angle is the sum of both angles modulo 360; e.g. dAngle 30 and direction
            // 350 give 20.
            double dGradientAngle = (dAngle % 360 + dGradientAngleTemp) % 360;
            if (bCenterRotation)
            {
                // Right angles with a centred pivot use the rectangle-based brush; any other angle
                // or pivot uses the centre, size and angle overload.
                if (dAngle % 90 == 0 && ptRatioRotate2.X == 0.5f && ptRatioRotate2.Y == 0.5f)
                    brush = mtuzw.CreateLinearGradientBrush(rectangle, dAngle, fill.m_colors.m_ColorBegin.m_color,
                        (fill.m_enumGradientFillType == LinearGradientFillType.None) ? fill.m_colors.m_ColorBegin.m_color : fill.m_colors.m_ColorEnd.m_color, dGradientAngle);
                else
                    brush = mtuzw.CreateLinearGradientBrush(ptRatioRotateTemp2, pointTemp, fWidth, fHeight,
                        (float)dAngle, fill.m_colors.m_ColorBegin.m_color,
                        (fill.m_enumGradientFillType == LinearGradientFillType.None) ? fill.m_colors.m_ColorBegin.m_color : fill.m_colors.m_ColorEnd.m_color);
            }

            else
                brush = mtuzw.CreateLinearGradientBrush(rectangle, 0, fill.m_colors.m_ColorBegin.m_color,
                    (fill.m_enumGradientFillType == LinearGradientFillType.None) ? fill.m_colors.m_ColorBegin.m_color : fill.m_colors.m_ColorEnd.m_color, dGradientAngle);

            mtuzw.DrawPrimitive(brush, true);
        }

        /// <summary>
        /// Render the legend boxes of the XY view.
        /// </summary>
        void RenderLegendBoxes()
        {
            // Returns without drawing when the list is missing or empty, mtuzw is null, or no
            // legend box is visible.
            if (m_viewXY.m_listLegendBoxes == null || m_viewXY.m_listLegendBoxes.Count < 1 || mtuzw == null)
                return;

            bool bAnyVisible = false;
            RectangleRD rectangleBackground;
            if (m_viewXY.m_listLegendBoxes != null)
            {
                foreach (LegendBoxXY legendBox in m_viewXY.m_listLegendBoxes)
                {
                    if (legendBox.m_bVisible)
                    {
                        bAnyVisible = true;
                        break;
                    }
                }
            }

            if (!bAnyVisible)
                return;

            rectangleBackground = new RectangleRD(m_viewXY.m_rectangleRGraphBackground.X,
                m_viewXY.m_rectangleRGraphBackground.Y,
                m_viewXY.m_rectangleRGraphBackground.Width,
                m_viewXY.m_rectangleRGraphBackground.Height);

            // Boxes are arranged first, then RenderLegendBox is called for every index, including
            // hidden boxes.
            ArrangeLegendBoxes();
            for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++)
                RenderLegendBox(i);

            // The graph background rectangle copied before arranging is assigned back, and the
            // clip is reset to mtvaa.
            m_viewXY.m_rectangleRGraphBackground = rectangleBackground;
            mtuzw.SetClip(mtvaa);
        }
    }

}
