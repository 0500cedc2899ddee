/*
 * Draws the chart title and overlay labels through the rendering object m_rd, and places the
 * automatic series titles of an XY view. AddChartTitle gets the title's layout from CreateTitleRD,
 * which works out a centre point from the title alignment, view margins, edge X axes, legend
 * boxes, border and offset. The layout is cached in oapdi between calls. The title is measured,
 * given a filled background, a shadow and an optional highlight colour, then rendered, and the
 * limiting rectangle is restored afterwards. AddOverlayLabel sizes a label from its text or fill
 * bitmap, then draws its shadow, box and text, narrowing the limiting rectangle while it does so.
 */
using System;
using System.Collections.Generic;
using LightningChart.DirectX;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.OverlayElements;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart
	{
		/// <summary>
		/// Draws only when the view, m_rd and a visible title all exist. The limiting rectangle is
		/// cleared for the duration of the call, so the title is not held to any plot area.
		/// </summary>
		private void AddChartTitle(ViewBase viewBase)
		{
			if (viewBase != null && m_rd != null && m_title != null && m_title.m_bVisible)
			{
                if (m_title != null)
                {
                    m_title.UpdateLocation(this);
                }

				// Saved here and put back after rendering, so drawing that follows keeps the
				// limiting rectangle it had before.
				RectangleRD rectOrig = m_rd.GetLimitingRectangle();
				m_rd.SetLimitingRectangle(RectangleRD.Empty);
                m_title.chartTitleDrawingArea = RectangleRD.Empty;

                // viewHelper is dereferenced below for highlightedTitle, so it is created on
                // demand.
                if (viewBase.viewHelper == null)
                {
                    viewBase.CreateVHelper();
                }
                // The layout is rebuilt only when none is cached or when this title is the
                // highlighted one. In every other case the earlier layout in oapdi is reused.
                if (this.oapdi == null || (viewBase != null && m_title == viewBase.viewHelper.highlightedTitle))
                {
                    this.oapdi = CreateTitleRD(viewBase, oapfv);
                }
				List<IRenderingObject> rdObj = new List<IRenderingObject>();

				TextStyle style = m_title.RenderingTextStyle;
				// The text size is cached on the title and measured only while it is Empty.
				// CreateTitleRD also remeasures it when its height is zero.
				if (m_title.measuredTextRect == RectangleRD.Empty) m_title.measuredTextRect = oapfv(m_title.m_strTitleText, style);
				// measuredTextRect is passed by ref, so this constructor can write back into the
				// cached measurement that the lines below read.
				SimpleRoundAreaRD rect = new SimpleRoundAreaRD(m_title, m_title, m_title.m_strTitleText, this.oapdi.locationunrotatedtotalcenter, style, m_title.colorRD, (AlignmentRD)this.oapdi.alignmenthorizatfar, (AlignmentRD)this.oapdi.alignmenthoriz, m_title.m_dAngle, ref m_title.measuredTextRect);
				PointFloat pntCenter = CenterOfRotation(rect, oapfv);
				// Centres the measured size on the rotation centre. For example, centre (400,20)
				// with size 120x30 gives (340,5,120,30).
				RectangleRD chartTitleDrawingAreanew = new RectangleRD(pntCenter.X - m_title.measuredTextRect.Width / 2, pntCenter.Y - m_title.measuredTextRect.Height / 2, m_title.measuredTextRect.Width, m_title.measuredTextRect.Height);
				// Each component is cast to int, which truncates toward zero. So 340.6 becomes
				// 340, a width of 120.9 becomes 120, and -0.5 becomes 0.
				m_title.chartTitleDrawingArea = new RectangleRD((float)((int)chartTitleDrawingAreanew.Location.X), (float)((int)chartTitleDrawingAreanew.Location.Y), (float)((int)chartTitleDrawingAreanew.Size.Width), (float)((int)chartTitleDrawingAreanew.Size.Height));
				// The background uses the unrounded rectangle and the anchor (0.5,0.5), so any
				// rotation by m_dAngle turns it about its centre.
				AddFilledRectLayer(chartTitleDrawingAreanew, new PointFloat(0.5f, 0.5f), m_title.m_fill, false, RectangleRD.Empty, m_title.m_dAngle, m_title.m_border.m_style, (float)m_title.m_border.m_dWidth, m_title.m_border.colourBorder, m_title.m_border.dashstyle, false);

				// Shadow objects enter the list ahead of the title area added further down, so
				// they come first in what RenderObjects receives.
				rdObj.AddRange(m_title.m_shadow.GetRenderingObjShadow(rect));
				// The fill is replaced only while this title is the highlighted one and its
				// highlight mode is not Off.
				if (viewBase != null && m_title == viewBase.viewHelper.highlightedTitle && m_title.m_mouseHighlight != Highlight.Off)
				{
					rect.fill = ColorByChartTitleBackground(m_title);
				}

				// For XY views the title's pixel position is also turned into axis values. The
				// title's own axes are used first, then the first X and Y axes of the view.
				// Nothing is stored if either axis is still missing.
				if (viewBase != null && viewBase is ViewXY)
				{
					ViewXY viewXY = viewBase as ViewXY;
					double d;
					double d2;
					AxisX axisX = m_title.xaxis;
					AxisY axisY = m_title.yaxis;
					if (axisX == null && viewXY.m_listXAxes != null && 0 < viewXY.m_listXAxes.Count) axisX = viewXY.m_listXAxes[0];
					if (axisY == null && viewXY.m_listYAxes != null && 0 < viewXY.m_listYAxes.Count) axisY = viewXY.m_listYAxes[0];
					if (null != axisX && null != axisY)
					{
						// The pixel point is the layout centre plus half the drawing area's width
						// and height. The X value is cast to int before conversion.
						axisX.PositionPixelToValue((int)(this.oapdi.locationunrotatedtotalcenter.X + m_title.chartTitleDrawingArea.Width / 2), out d, false);
						axisY.PositionPixelToValue(this.oapdi.locationunrotatedtotalcenter.Y + m_title.chartTitleDrawingArea.Height / 2, out d2);
						m_title.chartTitlePositionValues = new PointDouble2D(d, d2);
					}
				}

				rdObj.Add(rect);
				m_rd.SetLimitingRectangle(RectangleRD.Empty);
				// The list is built anew on each call, so every object in it is disposed right
				// after rendering.
				m_rd.RenderObjects(rdObj, false);
				foreach (IRenderingObject rdObject in rdObj)
				{
					rdObject.Dispose();
				}
				m_rd.SetLimitingRectangle(rectOrig);
			}
		}
        /// <summary>
        /// Blink mode counts up oapcf and returns a highlighted version of the title colour, using
        /// oapbn and 50. A colour near mid grey turns white, because inverting it would give almost
        /// the same grey. Any other colour is inverted with its alpha kept.
        /// </summary>
        internal ColorRD ColorByChartTitleBackground(BorderedFilledTitle title)
        {
            int r = title.colorRD.R;
            int g = title.colorRD.G;
            int b = title.colorRD.B;

			// Blink is checked before the grey test, so a blinking grey title never turns white.
			if (title.m_mouseHighlight == Highlight.Blink)
			{
				this.oapcf++;
				return title.colorRD.GetHighlightedVersion(this.oapbn, 50d);
			}
			else
            if (Math.Abs((int)((int)r - (int)g)) < 5 &&
                Math.Abs((int)((int)r - (int)b)) < 5 &&
                Math.Abs((int)((int)r - 128)) < 10)
            {
                // Reached when R lies within 5 of both G and B and within 10 of 128, all strict.
                // For example, (128,130,126) becomes white, while (138,138,138) fails because the
                // difference is 10.
                return ColorRD.White;
            }
			else
			{
				// Example: (A,200,50,0) becomes (A,55,205,255).
				return ColorRD.FromArgb((int)title.colorRD.A, 255 - r, 255 - g, 255 - b);
			}
        }
        /// <summary>
        /// Does nothing unless auto placement is on and at least one series title exists. The
        /// scrolling flag must be set before CalculateLocations, which runs with oapbv switched to
        /// the scrolling label mode. The previous mode is put back straight after.
        /// </summary>
        private void AddAutoSeriesTitles(bool bXAxisScrolling)
        {
            if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
            {
                if (0 < m_viewXY.m_autoLabelLocator.SeriesTitles.Count)
                {
                    ChartLabelMode ctModePrev = this.oapbv;
                    this.oapbv = ChartLabelMode.CTLabelMode_ViewXY_ScrollingBehaviour;
                    m_viewXY.m_autoLabelLocator.m_bXAxisScrolling = bXAxisScrolling;
                    m_viewXY.m_autoLabelLocator.CalculateLocations();
                    this.oapbv = ctModePrev;

					// The labels are added while clipped to the view's inner limiting rectangle,
					// and the earlier rectangle is restored afterwards.
					RectangleRD rectPrev = m_rd.GetLimitingRectangle();
					m_rd.SetLimitingRectangle(m_viewXY.innerlimitingrectangle);
                    m_viewXY.m_autoLabelLocator.AddSeriesLabels();
					m_rd.SetLimitingRectangle(rectPrev);
                }
            }
        }
        /// <summary>
        /// Drawn only when visible. The order is shadow box, then filled box, then text, so later
        /// pieces come after earlier ones.
        /// </summary>
        void AddOverlayLabel(OverlayLabel label)
        {
            if (label.m_bVisible == true)
            {
                RectangleRD rd;
                // A non-empty text sets the box size from its measurement. An empty string sets it
                // from the fill bitmap's pixel size at DPI scaling.
                if (label.m_strText != "")
                {
					rd = oapfv(label.m_strText, label.m_textStyle.RenderingTextStyle);
                }
                else
                {
					rd = new RectangleRD(0, 0, label.m_fill.Bitmap.WidthPxAtDpiScaling, label.m_fill.Bitmap.HeightPxAtDpiScaling);
                }

                // label.m_size is overwritten on every call, so any size set on the label before
                // is replaced by the measured one.
                label.m_size.Width = rd.Width;
                float boxWidth = (float)label.m_size.Width;

                label.m_size.Height = rd.Height;
                float boxHeight = (float)label.m_size.Height;

                RectangleRD prevRect = RectangleRD.Empty;
                // Fallback bounds of oapci by oapch from the origin, replaced by the graph margins
                // rectangle whenever an XY view exists.
                RectangleRD gmRect = new RectangleRD(0, 0, oapci, oapch);
                if (m_viewXY != null)
                {
                    gmRect = m_viewXY.graphMarginsRectangle;
                }
                // prevRect stays Empty unless the label is limited to the graph margins. It is the
                // value restored at the end.
                if (label.m_bLimitInsideGraphMargins == true)
                {
                    prevRect = m_rd.GetLimitingRectangle();
                    m_rd.SetLimitingRectangle(gmRect);
                }

                //Object rotation center
                PointFloat rotationAnchor = new PointFloat((float)label.m_pnAnchor.m_dX, (float)label.m_pnAnchor.m_dY);

                #region shadow
                // The shadow is the label box shifted by the shadow offset. For example, location
                // (100,50), box 40x20 and offset (3,3) give (83,43,40,20). The temporary solid
                // fill is disposed once the shadow has been added.
                if (label.m_shadow.m_bVisible)
                {
                    RectangleRD shade;
                    Fill shadowFill = new Fill(null);
                    shadowFill.m_colorDefault = label.m_shadow.colorRD;
                    shadowFill.m_enumGradientFillType = GradientFill.Solid;
                    shade = new RectangleRD((float)(label.m_pnLocation.X - boxWidth / 2 + label.m_shadow.m_offset.m_iX), (float)(label.m_pnLocation.Y - boxHeight / 2 + label.m_shadow.m_offset.m_iY), boxWidth, boxHeight);
					AddShadowRect(shade, rotationAnchor, label.m_dAngle, shadowFill, true, true);
					shadowFill.Dispose();
                }
                #endregion shadow
                // The box is centred on the label location and kept in oapdy. It rotates about the
                // same anchor as the shadow.
                this.oapdy = new RectangleRD((float)(label.m_pnLocation.m_dX - boxWidth / 2), (float)(label.m_pnLocation.m_dY - boxHeight / 2), boxWidth, boxHeight);
                AddFilledRectLayer(this.oapdy, rotationAnchor, label.m_fill, label.m_bLimitInsideGraphMargins, gmRect, label.m_dAngle, label.m_border.m_style, (float)label.m_border.m_dWidth, label.m_border.colourBorder, label.m_border.dashstyle, false);
                

                #region text
                PointFloat location;
                PointFloat rotationPointabsolute;
                PointFloat rotatePointrelative = default(PointFloat);
                // Works out the text location and the rotation point from the box size, location,
                // anchor, text alignments, angle and distance.
                TextLayoutHelper.GetTextCenterPosition(new SizeFloat((float)label.m_size.m_dWidth, (float)label.m_size.m_dHeight), new PointFloat((float)label.m_pnLocation.m_dX, (float)label.m_pnLocation.m_dY), rotationAnchor, label.m_textStyle.m_enumHorizAlign, label.m_textStyle.m_enumVertAlign, label.m_dAngle, label.m_textStyle.m_iDistance, out location, out rotatePointrelative);
                rotationPointabsolute = new PointFloat(rotatePointrelative.X, rotatePointrelative.Y);
                // Clipping applies only when CutOnEdges is set and the angle is a whole multiple
                // of 90. So 0, 90 and 450 clip, but 45 does not.
                bool bwasLocationClipped = (label.m_textStyle.m_bCutOnEdges && label.m_dAngle % 90 == 0);
                if (label.m_textStyle.m_bVisible)
                {
                    if (bwasLocationClipped)
                    {
                        //Clip text using range: Left/Top - Rigth/Bottom
                        RectangleRD limLabel = m_rd.MeasureVisibleRange(new SizeFloat(boxWidth, boxHeight), label.m_dAngle, new PointFloat(rotationAnchor.X, rotationAnchor.Y), new PointFloat((float)label.m_pnLocation.m_dX, (float)label.m_pnLocation.m_dY));
                        if (label.m_bLimitInsideGraphMargins == true)
                        {
                            m_rd.SetLimitingRectangle(RectangleRD.GetIntersection(m_rd.GetLimitingRectangle(), limLabel));
                        }
                        else
                        {
                            m_rd.SetLimitingRectangle(limLabel);
                        }
                    }

                    // Passed by ref to every AddText call below. Its value is not read afterwards.
                    RectangleRD rectUnusedLabel = new RectangleRD();

                    //text style
                    TextStyle styleLabel = label.m_textStyle.RenderingTextStyle;

                    // A drop shadow is one extra copy of the text, moved by both the text offset
                    // and the shadow offset, drawn in the shadow font colour before the main text.
                    if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                    {
                        PointFloat pLoc = new PointFloat((location.X + label.m_textStyle.m_offset.m_iX + label.m_textStyle.m_shadow.m_offset.m_iX), (location.Y + label.m_textStyle.m_offset.m_iY + label.m_textStyle.m_shadow.m_offset.m_iY));
                        m_rd.AddText(label.m_strText, pLoc, rotationPointabsolute, styleLabel, label.m_textStyle.m_shadow.m_colorFont, label.m_textStyle.m_dAngle + label.m_dAngle, ref rectUnusedLabel);
                    }
                    else if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                    {
                        // The paired entries (1,-1), (1,0), (1,1), (0,1), (-1,1), (-1,0), (-1,-1),
                        // (0,-1) are the eight one-pixel neighbours. Drawn in the outline colour
                        // before the main text, they form an outline around it.
                        int[] ofsx = { 1, 1, 1, 0, -1, -1, -1, 0 };
                        int[] ofsy = { -1, 0, 1, 1, 1, 0, -1, -1 };

                        for (int i = 0; i < 8; i++)
                        {
                            PointFloat pLoc = new PointFloat((location.X + label.m_textStyle.m_offset.m_iX + ofsx[i]), (location.Y + label.m_textStyle.m_offset.m_iY + ofsy[i]));
                            m_rd.AddText(label.m_strText, pLoc, rotationPointabsolute, styleLabel, label.m_textStyle.m_shadow.colorOutline, label.m_textStyle.m_dAngle + label.m_dAngle, ref rectUnusedLabel);
                        }
                    }

					// The main text comes last, at the text offset, rotated by the text angle plus
					// the label angle.
					m_rd.AddText(label.m_strText, new PointFloat(location.X + label.m_textStyle.m_offset.m_iX, location.Y + label.m_textStyle.m_offset.m_iY), rotationPointabsolute, styleLabel, label.m_textStyle.m_fontColour, label.m_textStyle.m_dAngle + label.m_dAngle, ref rectUnusedLabel);
				}
                #endregion text
       
                // Restores prevRect whenever either branch above changed the limiting rectangle.
                // prevRect is Empty when the label was not limited to the margins.
                if (label.m_bLimitInsideGraphMargins == true || bwasLocationClipped)
                {
                    m_rd.SetLimitingRectangle(prevRect);
                }
            }
        }
		/// <summary>
		/// Returns a default TitleDataForRendering when the view or title is null. Otherwise it
		/// computes the title's unrotated centre: topadd for the vertical and pointx for the
		/// horizontal, along with how the text aligns to that point.
		/// </summary>
		private TitleDataForRendering CreateTitleRD(ViewBase viewBase, MeasureTextDelegate measureFunc)
		{
			TitleDataForRendering tdr = new TitleDataForRendering();
            if (viewBase == null || m_title == null)
            {
                return tdr;
            }

			// Stays Center unless GetChartTitleMovePosition changes it through its ref argument.
			tdr.alignmenthoriz = Alignment.Center;
			float fPdgTop = 0;
			float fPdgBtm = 0;
			float fPdgLeft = 0;
			float fPdgRight = 0;

			bool bPerCha = false;


            // XY and polar views supply their margins and set bPerCha. For XY views, oapkc is also
            // taken off the top margin.
            if (viewBase is ViewXY)
            {
                ViewXY viewXY = viewBase as ViewXY;
                bPerCha = true;
                fPdgTop = viewXY.m_iMarginTop;
                fPdgBtm = viewXY.m_iMarginBottom;
                fPdgLeft = viewXY.m_iMarginLeft;
                fPdgRight = viewXY.m_iMarginRight;

                fPdgTop -= oapkc;
            }
            else if (viewBase is ViewPolarBase)
            {
                ViewPolarBase vpp = viewBase as ViewPolarBase;
                bPerCha = true;
                fPdgTop = vpp.m_iMarginTop;
                fPdgBtm = vpp.m_iMarginBottom;
                fPdgLeft = vpp.m_iMarginLeft;
                fPdgRight = vpp.m_iMarginRight;
            }

			float topadd = 0;
			int axisThick = 0;
			int axisThickEnd = 0;
			float axisLoc = 0f;
            TextStyle style = m_title.RenderingTextStyle;
			
			
            // Measured again when the cache is Empty or has zero height.
            if (m_title.measuredTextRect == RectangleRD.Empty || m_title.measuredTextRect.Height == 0)
            {
                m_title.measuredTextRect = measureFunc(m_title.m_strTitleText, style);
            }
			// Height is cast to int, then halved. For example, 31.7 becomes 31, then 15.5. This
			// value bounds topadd at both ends.
			axisLoc = (int)m_title.measuredTextRect.Height / 2f;
            // Alignment values 0 to 4 go in the top group and 7 to 11 in the bottom group. Any
            // other value centres the title vertically at oapch/2.
            if (0 <= (int)m_title.m_enumAlign && (int)m_title.m_enumAlign <= 4)
			{
				if (bPerCha)
				{
                    if (viewBase is ViewXY)
                    {
                        ViewXY viewXY = viewBase as ViewXY;
                        if (null != viewXY.m_listXAxes)
                        {
                            // Only the first visible X axis at 0 percent counts. It adds its
                            // thickness, plus the major tick length for Near or Center ticks,
                            // plus, for Near labels, the label gap and the height of a measured
                            // sample string. For example, thickness 2, Near ticks 5, gap 3 and
                            // height 14 give 7, then 24.
                            foreach (AxisX enumAxis in viewXY.m_listXAxes)
                            {
                                if (enumAxis.m_bVisible)
								{
                                    if (enumAxis.m_dPositionInPercents == 0)
									{
										RectangleRD sizeChard = measureFunc(MiscChart.stringInternalTesting, enumAxis.m_textstyle);
										int chardHeight = (int)sizeChard.Height;
										axisThick += (int)enumAxis.m_dAxisThickness;

										if (enumAxis.m_majorTickStyle != null && enumAxis.m_majorTickStyle.m_bVisible)
										{
											if (enumAxis.m_majorTickStyle.m_bVisible && enumAxis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
											{
												axisThick += enumAxis.m_majorTickStyle.m_iLineLength;
											}
											else if (enumAxis.m_majorTickStyle.m_bVisible && enumAxis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
											{
												axisThick += enumAxis.m_majorTickStyle.m_iLineLength;
											}
										}

										axisThickEnd = axisThick;

										if (enumAxis.m_enumLabelsPos == Alignment.Near)
										{
											axisThick = axisThick + (int)enumAxis.m_dLabelTickGap + chardHeight;
										}
										else if (enumAxis.m_enumLabelsPos == Alignment.Center && enumAxis.labelsMaxHeight / 2 > axisThickEnd)
										{
											axisThick = axisThick + chardHeight / 2 - axisThickEnd;
										}
										break;
									}
                                }
                            }
                        }

						// A visible legend box at a top position, from TopLeft to TopRight in enum
						// order, centres the title at half its totalHeight. Otherwise the centre
						// is half the top margin less the axis band. For example, a margin of 60
						// with axisThick 24 gives 6 before clamping.
						if (null != viewXY.m_listLegendBoxes && viewXY.m_listLegendBoxes.Count > 0)
						{
							bool bLegendInsideChartTitle = false;
							if (null != viewXY.m_listLegendBoxes)
							{
								foreach (LegendBoxXY enumBox in viewXY.m_listLegendBoxes)
								{
									if (enumBox.m_bVisible && enumBox.m_position >= LegendBoxPositionXY.TopLeft && enumBox.m_position <= LegendBoxPositionXY.TopRight)
									{
										topadd = m_title.totalHeight / 2;
										bLegendInsideChartTitle = true;
										break;
									}
								}
							}
							if (bLegendInsideChartTitle == false)
							{
								topadd = fPdgTop / 2 - axisThick;
							}
						}
						else
						{
							topadd = fPdgTop / 2 - axisThick;
						}
                    }
                    else
                    {
                        topadd = fPdgTop / 2 - axisThick;
                    }
                    
				}
				else
				{
					// Views without margins centre the title half its text height below the top.
					topadd = m_title.measuredTextRect.Height / 2;
				}

				
			}
			else if (7 <= (int)m_title.m_enumAlign && (int)m_title.m_enumAlign <= 11)
			{
				// Mirrors the top case for the bottom edge. It uses the X axis at 100 percent, Far
				// or Center ticks and Far labels, and counts from oapch. For example, oapch 400,
				// bottom margin 60 and axisThick 24 give 394 before clamping.
				if (bPerCha)
				{
                    if (viewBase is ViewXY)
                    {
                        ViewXY viewXY = viewBase as ViewXY;
						if (null != viewXY.m_listXAxes)
						{
							foreach (AxisX enumAxis in viewXY.m_listXAxes)
							{
								if (enumAxis.m_bVisible)
								{
									if (enumAxis.m_dPositionInPercents == 100)
									{
										RectangleRD sizeChard = measureFunc(MiscChart.stringInternalTesting, enumAxis.m_textstyle);
										int chardHeight = (int)sizeChard.Height;
										axisThick += (int)enumAxis.m_dAxisThickness;

										if (enumAxis.m_majorTickStyle != null && enumAxis.m_majorTickStyle.m_bVisible)
										{
											if (enumAxis.m_majorTickStyle.m_bVisible && enumAxis.m_majorTickStyle.m_enumAlignment == Alignment.Far)
											{
												axisThick += enumAxis.m_majorTickStyle.m_iLineLength;
											}
											else if (enumAxis.m_majorTickStyle.m_bVisible && enumAxis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
											{
												axisThick += enumAxis.m_majorTickStyle.m_iLineLength;
											}
										}

										axisThickEnd = axisThick;

										if (enumAxis.m_enumLabelsPos == Alignment.Far)
										{
											axisThick = axisThick + (int)enumAxis.m_dLabelTickGap + chardHeight;
										}
										else if (enumAxis.m_enumLabelsPos == Alignment.Center && enumAxis.labelsMaxHeight / 2 > axisThickEnd)
										{
											axisThick = axisThick + chardHeight / 2 - axisThickEnd;
										}
										break;
									}
								}
							}
						}

						if (null != viewXY.m_listLegendBoxes && viewXY.m_listLegendBoxes.Count > 0)
						{
							bool bLegendInsideChartTitle = false;
							if (null != viewXY.m_listLegendBoxes)
							{
								foreach (LegendBoxXY enumBox in viewXY.m_listLegendBoxes)
								{
									// A visible legend box from BottomLeft to BottomRight places
									// the centre half the title's totalHeight above oapch.
									if (enumBox.m_bVisible && enumBox.m_position >= LegendBoxPositionXY.BottomLeft && enumBox.m_position <= LegendBoxPositionXY.BottomRight)
									{
										topadd = oapch - m_title.totalHeight / 2;
										bLegendInsideChartTitle = true;
										break;
									}
								}
							}
							if (bLegendInsideChartTitle == false)
							{
								topadd = oapch - fPdgBtm / 2 + axisThick;
							}
						}
						else
						{
							topadd = oapch - fPdgBtm / 2 + axisThick;
						}
                    }
                    else
                    {
                        topadd = oapch - fPdgBtm / 2 + axisThick;
                    }
					
				}
				else
				{
					topadd = oapch - m_title.measuredTextRect.Height / 2;
				}
			}
			else
			{
				topadd = oapch / 2f;
			}

			float pointx = 0;
			float pointy = 0;
			BorderType valBorder = m_title.m_border.m_style;
			// pointy holds the border width whenever a border is shown. Top cases add it once,
			// plus once more for Outer. Bottom cases subtract it only for Outer, and the two
			// centre sides ignore it vertically.
			if (valBorder != BorderType.Off)
			{
				pointy = (float)m_title.m_border.m_dWidth;
			}
			
            // Left positions align the text Far, centre positions Center, and right positions Near
            // from pointx. For example, TopLeft with offset (5,3) and an Outer border of 2 gives
            // pointx 7 and adds 7 to topadd.
            switch (m_title.m_enumAlign)
            {
				case ChartTitleAlignment.TopLeft:
					pointx = m_title.m_offset.m_iX + (valBorder == BorderType.Outer ? (float)pointy : 0);
					topadd = topadd + pointy + m_title.m_offset.m_iY + (valBorder == BorderType.Outer  ? (float)pointy : 0);
					tdr.alignmenthorizatfar = Alignment.Far;
					break;
				case ChartTitleAlignment.BottomLeft:
					pointx = m_title.m_offset.m_iX + (valBorder == BorderType.Outer ? (float)pointy : 0);
					topadd = topadd + m_title.m_offset.m_iY - (valBorder == BorderType.Outer ? (float)pointy : 0);
					tdr.alignmenthorizatfar = Alignment.Far;
					break;
				case ChartTitleAlignment.TopLeftMargin:
					pointx = fPdgLeft + m_title.m_offset.m_iX + (valBorder == BorderType.Outer ? (float)pointy : 0);
					topadd = topadd + pointy + m_title.m_offset.m_iY + (valBorder == BorderType.Outer ? pointy : 0.0f);
					tdr.alignmenthorizatfar = Alignment.Far;
					break;
				case ChartTitleAlignment.BottomLeftMargin:
					pointx = fPdgLeft + m_title.m_offset.m_iX + (valBorder == BorderType.Outer ? (float)pointy : 0);
					topadd = topadd + m_title.m_offset.m_iY - (valBorder == BorderType.Outer ? pointy : 0.0f);
					tdr.alignmenthorizatfar = Alignment.Far;
					break;
				case ChartTitleAlignment.TopCenter:
					pointx = oapci / 2f + m_title.m_offset.m_iX;
					topadd = topadd + pointy + m_title.m_offset.m_iY + (valBorder == BorderType.Outer ? pointy : 0.0f);
					tdr.alignmenthorizatfar = Alignment.Center;
					break;
				case ChartTitleAlignment.BottomCenter:
					pointx = oapci / 2f + m_title.m_offset.m_iX;
					topadd = topadd + m_title.m_offset.m_iY - (valBorder == BorderType.Outer ? pointy : 0.0f);
					tdr.alignmenthorizatfar = Alignment.Center;
					break;
				case ChartTitleAlignment.TopRightMargin:
					pointx = oapci - fPdgRight + m_title.m_offset.m_iX - (valBorder == BorderType.Outer ? (float)pointy : 0.0f);
					topadd = topadd + pointy + m_title.m_offset.m_iY + (valBorder == BorderType.Outer ? pointy : 0.0f);
					tdr.alignmenthorizatfar = Alignment.Near;
					break;
				case ChartTitleAlignment.BottomRightMargin:
					pointx = oapci - fPdgRight + m_title.m_offset.m_iX - (valBorder == BorderType.Outer ? (float)pointy : 0.0f);
					topadd = topadd + m_title.m_offset.m_iY - (valBorder == BorderType.Outer ? pointy : 0.0f);
					tdr.alignmenthorizatfar = Alignment.Near;
					break;
				case ChartTitleAlignment.TopRight:
					pointx = oapci + m_title.m_offset.m_iX - (valBorder == BorderType.Outer ? (float)pointy : 0.0f);
					topadd = topadd + pointy + m_title.m_offset.m_iY + (valBorder == BorderType.Outer ? pointy : 0.0f);
					tdr.alignmenthorizatfar = Alignment.Near;
					break;
				case ChartTitleAlignment.BottomRight:
					pointx = oapci + m_title.m_offset.m_iX - (valBorder == BorderType.Outer ? (float)pointy : 0.0f);
					topadd = topadd + m_title.m_offset.m_iY - (valBorder == BorderType.Outer ? pointy : 0.0f);
					tdr.alignmenthorizatfar = Alignment.Near;
					break;
				case ChartTitleAlignment.LeftCenter:
					pointx = m_title.m_offset.m_iX + (valBorder == BorderType.Outer ? (float)pointy : 0.0f);
					topadd = topadd + m_title.m_offset.m_iY;
					tdr.alignmenthorizatfar = Alignment.Far;
					break;
				case ChartTitleAlignment.RightCenter:
					pointx = oapci + m_title.m_offset.m_iX - (valBorder == BorderType.Outer ? (float)pointy : 0.0f);
					topadd = topadd + m_title.m_offset.m_iY;
					tdr.alignmenthorizatfar = Alignment.Near;
					break;
			}
			// Limit the title inside the view
			if (topadd < axisLoc)
			{
				topadd = axisLoc;
			}
			if ((oapch - axisLoc) < topadd)
			{
				topadd = (oapch - axisLoc);
			}
			// Both coordinates are truncated to whole pixels, so 384.5 is stored as 384.
			tdr.locationunrotatedtotalcenter.X = (int)pointx;
			tdr.locationunrotatedtotalcenter.Y = (int)topadd;
			// A movable title replaces the computed point with GetChartTitleMovePosition's result,
			// which can also change both alignments through ref.
			if (m_title.m_bMouseMove == true)
			{
				PointFloat pointrawlocationnew = GetChartTitleMovePosition(m_title, ref tdr.alignmenthoriz, ref tdr.alignmenthorizatfar);
				tdr.locationunrotatedtotalcenter.X = pointrawlocationnew.X;
				tdr.locationunrotatedtotalcenter.Y = pointrawlocationnew.Y;
			}
			return tdr;
		}
		/// <summary>
		/// Maps each alignment separately to an anchor fraction: Near gives 1, Far gives 0, and any
		/// other value gives 0.5. For example, (Near, Center) gives (1, 0.5).
		/// </summary>
		private PointFloat GetAlignmentPoint(Alignment ala_enumChartTitleHorizAlign, Alignment ala_enumChartTitleVertAlign)
		{
			PointFloat rotPoint = new PointFloat();
			if (ala_enumChartTitleHorizAlign == Alignment.Near)
			{
				rotPoint.X = 1.0f;
			}
			else if (ala_enumChartTitleHorizAlign == Alignment.Far)
			{
				rotPoint.X = 0;
			}
			else
			{
				rotPoint.X = 0.5f;
			}
			if (ala_enumChartTitleVertAlign == Alignment.Near)
			{
				rotPoint.Y = 1.0f;
			}
			else if (ala_enumChartTitleVertAlign == Alignment.Far)
			{
				rotPoint.Y = 0;
			}
			else
			{
				rotPoint.Y = 0.5f;
			}

			return rotPoint;
		}
	}
}
