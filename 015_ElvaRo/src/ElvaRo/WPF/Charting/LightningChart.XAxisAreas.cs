using System;							// General .Net Framework features.
using System.Collections;				// List structures.
using System.Collections.Generic;
using System.Drawing;					// Rendering related .Net features.
using System.Drawing.Text;				// Rendering related .Net features.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;    // Bitmaps.
using System.ComponentModel;			// Component model attributes.
using System.Reflection;				// General .Net Framework features.
using System.Runtime.InteropServices;	// DLL imports.
using System.Runtime.CompilerServices;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : System.Windows.Controls.ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
        #region X-axis rendering
        /// <summary>
        /// Renders an X-axis area. When sweeping, the area is split into a stationary part and a sweeping part.
        /// </summary>
        /// <param name="renderOverlays">Render overlay items of the axis.</param>
        /// <param name="skipScaleRendering">Skip rendering the axis scale.</param>
        /// <param name="axisIndex">Index of the axis.</param>
        /// <param name="axis">X-axis to render.</param>
        /// <param name="sweeping">Axis is in sweeping mode.</param>
        /// <param name="annotationsOnly">Render only the annotations.</param>
        private void RenderPagesGDI(bool renderOverlays, bool skipScaleRendering, int axisIndex, ElvaRo.WPF.Charting.Axes.AxisX axis, bool sweeping, bool annotationsOnly = false)
        {
            int i = 1;
            if (sweeping)
            {
                // Worked example: with a minimum of 0, a maximum of 100 and a 10 % gap, b is 100
                // and s is 10. A scroll position of 95 is greater than 90, so the axis is drawn in
                // two parts.
                double b = axis.m_dMaximum - axis.m_dMinimum;
                double s = axis.m_dSweepingGapPercents * b / 100;
                // When the scroll position has entered the sweeping gap at the right end of the
                // range, the view has wrapped around, and the axis is drawn in two parts instead
                // of one.
                if (axis.m_dScrollPos > axis.m_dMaximum - s)
                {
                    i = 2;
                }

                if (i == 1)
                {
                    // In the single-part case the axis area starts as the whole graph area and is
                    // widened by one pixel on each side when the margin border is drawn, so the
                    // border stays inside the clip.
                    axis.m_rectPrimaryRange = this.m_viewXY.rblup;
                    if (this.m_viewXY.m_tbMarginBorder.IsRenderBehindSeriesEnabled())
                    {
                        axis.m_rectPrimaryRange.X -= 1;
                        axis.m_rectPrimaryRange.Y -= 1;
                        axis.m_rectPrimaryRange.Width += 2;
                        axis.m_rectPrimaryRange.Height += 2;
                    }
                    // A grid segment index outside 0..SegmentCount-1 means the axis is not bound
                    // to a segment, so the clip falls back to the full axis rectangle.
                    int c = axis.m_iGridSegmentIndex;
                    // Check if segmented grid was rendered and axis can be assigned on one segment.
                    if (c >= 0 && c < this.m_viewXY.rblum.SegmentCount)
                    {
                        // Modify available rendering rectangle to fit grid segment area.
                        var rect = new ElvaRo.RenderingDefinitions.RectangleRD(axis.m_rectPrimaryRange.Left, this.m_viewXY.rblum.SegmentTops[c], axis.m_rectPrimaryRange.Width, this.m_viewXY.rblum.SegmentBottoms[c] - this.m_viewXY.rblum.SegmentTops[c]);
                        this.m_rdGDI.SetClipRect(rect);
                    }
                    else
                    {
                        this.m_rdGDI.SetClipRect(axis.m_rectPrimaryRange);
                    }
                    if (annotationsOnly)
                    {
                        this.RenderAnnotationsGDI(axis, 0, 1, axis.m_segments.ListVisibleRangePage0, false, false);
                    }
                    else
                    {
						this.RenderSweepPagesGDI(0, 1, renderOverlays, skipScaleRendering, axisIndex, axis, axis.m_segments.ListVisibleRangePage0);
                    }
                }
                else
                {
                    // This is the value at the left edge of the stationary part. Example: scroll
                    // 95, b 100, s 10 gives 5.
                    double scMin = axis.m_dScrollPos - b + s;

                    /* part 1: "sub" lower stationary cache, upper sweeping cache */
                    axis.m_rectPrimaryRange.X = MathRoutines.RoundToInt(axis.ValueToCoord(scMin, false));
                    axis.m_rectPrimaryRange.Y = this.m_viewXY.rblup.Y;
                    axis.m_rectPrimaryRange.Height = this.m_viewXY.rblup.Height;
                    axis.m_rectPrimaryRange.Width = this.rbixd - this.m_viewXY.m_iMarginRight - axis.m_rectPrimaryRange.X - 1;
                    // Check inversion.
                    if (axis.m_bReversed)
                    {
                        int limit = (int)this.m_viewXY.rblup.X;
                        axis.m_rectPrimaryRange.X = limit;
                        axis.m_rectPrimaryRange.Width = MathRoutines.RoundToInt(axis.ValueToCoord(scMin, false)) - limit - 1;
                    }
                    axis.m_rectPrimaryRange.Y = this.m_viewXY.rblup.Y;
                    axis.m_rectPrimaryRange.Height = this.m_viewXY.rblup.Height;

                    // Only Y, Height and Width grow here. X stays put so part 1 does not move over
                    // the gap to its left.
                    if (this.m_viewXY.m_tbMarginBorder.IsRenderBehindSeriesEnabled())
                    {
                        axis.m_rectPrimaryRange.Y -= 1;
                        axis.m_rectPrimaryRange.Height += 2;
                        axis.m_rectPrimaryRange.Width += 1;
                    }

                    /* part 2: "add" lower sweeping cache, upper stationary cache */
                    var maxRC = this.m_viewXY.rblup;

                    // This is the gap converted to pixels across the width between the margins.
                    // Example: 1000 px between the margins with a 10 % gap gives 100.
                    int gapPc = MathRoutines.RoundToInt((this.rbixd - this.m_viewXY.m_iMarginLeft - this.m_viewXY.m_iMarginRight) * axis.m_dSweepingGapPercents / 100);

                    // Check inversion.
                    if (axis.m_bReversed)
                    {
                        // Part 2 is the freshly swept data. Its edge is the coordinate of the
                        // value one full range behind the scroll position.
                        int rXmax = MathRoutines.RoundToInt(axis.ValueToCoordPx(axis.m_dScrollPos - b, false, null));

                        axis.m_rectSecondaryRange.X = rXmax;
                        // If the gap would run past the left edge, part 2 is shortened by the gap
                        // instead of reaching to rXmax.
                        if (rXmax - gapPc < maxRC.Left)
                        {
                            axis.m_rectSecondaryRange.Width = maxRC.Right - maxRC.Left - gapPc;
                        }
                        else
                        {
                            axis.m_rectSecondaryRange.Width = maxRC.Right - rXmax;
                        }
                    }
                    else
                    {
                        int rXmax = MathRoutines.RoundToInt(axis.ValueToCoordPx(axis.m_dScrollPos - b, false, null));

                        axis.m_rectSecondaryRange.X = maxRC.X;
                        // If the gap would run past the right margin, the start of part 2 moves
                        // right by that overflow. Without this, part 2 would draw over the data
                        // still visible behind the gap.
                        if (rXmax + gapPc > this.rbixd - this.m_viewXY.m_iMarginRight)
                        {
                            axis.m_rectSecondaryRange.X += rXmax + gapPc - (this.rbixd - this.m_viewXY.m_iMarginRight);
                        }
                        // The width can come out zero or negative when the sweep edge is at or
                        // left of the start. The check at line 176 then skips part 2.
                        axis.m_rectSecondaryRange.Width = rXmax - axis.m_rectSecondaryRange.X;
                    }
                    axis.m_rectSecondaryRange.Y = maxRC.Y;
                    axis.m_rectSecondaryRange.Height = maxRC.Height;

                    if (this.m_viewXY.m_tbMarginBorder.IsRenderBehindSeriesEnabled())
                    {
                        axis.m_rectSecondaryRange.X -= 1;
                        axis.m_rectSecondaryRange.Y -= 1;
                        axis.m_rectSecondaryRange.Height += 2;
                        axis.m_rectSecondaryRange.Width += 1;
                    }

                    int c = axis.m_iGridSegmentIndex;
                    // Check if segmented grid was rendered and axis can be assigned on one segment.
                    if (c >= 0 && c < this.m_viewXY.rblum.SegmentCount)
                    {
                        // Modify available rendering rectangle to fit grid segment area.
                        var rect = new ElvaRo.RenderingDefinitions.RectangleRD(axis.m_rectPrimaryRange.Left, this.m_viewXY.rblum.SegmentTops[c], axis.m_rectPrimaryRange.Width, this.m_viewXY.rblum.SegmentBottoms[c] - this.m_viewXY.rblum.SegmentTops[c]);
                        this.m_rdGDI.SetClipRect(rect);
                    }
                    else
                    {
                        this.m_rdGDI.SetClipRect(axis.m_rectPrimaryRange);
                    }

                    // The segment index of part 0 is reset before the parts are drawn. The loops
                    // below set it again for each segment.
                    axis.m_iVisibleRangeIndex0 = 0;
                    // When part 1 has no width, only its annotations are drawn. Otherwise the
                    // annotations go through the behind-axes flag set to the opposite of
                    // annotationsOnly.
                    if (annotationsOnly || axis.m_rectPrimaryRange.Width <= 0)
                    {
                        this.RenderAnnotationsGDI(axis, 0, 2, axis.m_segments.ListVisibleRangePage0, false, !annotationsOnly);
                    }
                    else
                    {
						this.RenderSweepPagesGDI(0, 2, renderOverlays, skipScaleRendering, axisIndex, axis, axis.m_segments.ListVisibleRangePage0);
                    }

                    // Part 1 is given back the full control height after drawing, so later users
                    // of rbqim are not limited to the graph area.
                    axis.m_rectPrimaryRange.Y = 0;
                    axis.m_rectPrimaryRange.Height = this.rbixc;
                    // Restore canvas.
                    this.m_rdGDI.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
					
                    // Part 2 is drawn only when it has a positive width, which also keeps its clip
                    // from being set to an empty or inverted rectangle.
                    if (axis.m_rectSecondaryRange.Width > 0)
                    {
                        int c1 = axis.m_iGridSegmentIndex;
                        // Check if segmented grid was rendered and axis can be assigned on one segment.
                        if (c1 >= 0 && c1 < this.m_viewXY.rblum.SegmentCount)
                        {
                            // Modify available rendering rectangle to fit grid segment area.
                            var rect = new ElvaRo.RenderingDefinitions.RectangleRD(axis.m_rectSecondaryRange.Left, this.m_viewXY.rblum.SegmentTops[c1], axis.m_rectSecondaryRange.Width, this.m_viewXY.rblum.SegmentBottoms[c1] - this.m_viewXY.rblum.SegmentTops[c1]);
                            this.m_rdGDI.SetClipRect(rect);
                        }
                        else
                        {
                            this.m_rdGDI.SetClipRect(axis.m_rectSecondaryRange);
                        }
                        if (annotationsOnly || axis.m_rectSecondaryRange.Width <= 0)
                        {
                            this.RenderAnnotationsGDI(axis, 1, 2, axis.m_segments.ListVisibleRangePage1, false, !annotationsOnly);
                        }
                        else
                        {
							this.RenderSweepPagesGDI(1, 2, renderOverlays, skipScaleRendering, axisIndex, axis, axis.m_segments.ListVisibleRangePage1);
                        }
                        // Like part 1, part 2 goes back to the full control height once it has
                        // been drawn.
                        axis.m_rectSecondaryRange.Height = this.rbixc;
                        // Restore canvas.
                        this.m_rdGDI.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                    }
                }
            }
            else
            {
                // Without sweeping there is one part, whose rectangle comes from MakeInitialClippingRectangleForXAxis.
                axis.m_rectPrimaryRange = this.MakeInitialClippingRectangleForXAxis(axis);

                int c = axis.m_iGridSegmentIndex;
                // Check if segmented grid was rendered and axis can be assigned on one segment.
                if (c >= 0 && c < this.m_viewXY.rblum.SegmentCount)
                {
                    // Modify available rendering rectangle to fit grid segment area.
                    var rect = new ElvaRo.RenderingDefinitions.RectangleRD(axis.m_rectPrimaryRange.Left, this.m_viewXY.rblum.SegmentTops[c], axis.m_rectPrimaryRange.Width, this.m_viewXY.rblum.SegmentBottoms[c] - this.m_viewXY.rblum.SegmentTops[c]);
                    this.m_rdGDI.SetClipRect(rect);
                }
                else
                {
                    this.m_rdGDI.SetClipRect(axis.m_rectPrimaryRange);
                }

                // Without sweeping, nothing is drawn when the axis has no segments in its first
                // list.
                if (axis.m_segments.ListVisibleRangePage0 != null && 0 < axis.m_segments.ListVisibleRangePage0.Count)
                {
                    // rbjki and the segment loops overwrite these margins, so they are saved here
                    // and put back after drawing.
                    int tmpMarginLeftX = this.rbjex;
                    int tmpMarginRightX = this.rbjez;
                    int tmpMarginLeft = this.m_viewXY.m_iMarginLeft;
                    int tmpMarginRight = this.m_viewXY.m_iMarginRight;

                    this.FreeViewsDrawData();

                    if (annotationsOnly)
                    {
                        this.RenderAnnotationsGDI(axis, 0, 1, axis.m_segments.ListVisibleRangePage0, false, false);
                    }
                    else
                    {
						this.RenderSweepPagesGDI(0, 1, renderOverlays, skipScaleRendering, axisIndex, axis, axis.m_segments.ListVisibleRangePage0);
                    }

                    // Restore the status prior to X-axis segments check.
                    this.rbjex = tmpMarginLeftX;
                    this.rbjez = tmpMarginRightX;
                    this.m_viewXY.m_iMarginLeft = tmpMarginLeft;
                    this.m_viewXY.m_iMarginRight = tmpMarginRight;
                }
            }
        }

		/// <summary>
		/// Renders the annotations of an X-axis part, segment by segment.
		/// </summary>
		/// <param name="axis">X-axis.</param>
		/// <param name="part">Part of the axis area, 0 or 1.</param>
		/// <param name="partCount">Number of parts in the axis area.</param>
		/// <param name="segments">Segments of the axis part.</param>
		/// <param name="behind">Render annotations set behind.</param>
		/// <param name="behindAxes">Render annotations set behind the axes.</param>
		private void RenderAnnotationsGDI(ElvaRo.WPF.Charting.Axes.AxisX axis, int part, int partCount, System.Collections.Generic.List<AxisRange> segments, bool behind, bool behindAxes)
		{
			if (segments != null && 0 < segments.Count)
			{
				// The segment loop below changes the margins and the clip, so both are saved here
				// and restored once all segments are done.
				int tmpMarginLeftX = this.rbjex;
				int tmpMarginRightX = this.rbjez;
				int tmpMarginLeft = this.m_viewXY.m_iMarginLeft;
				int tmpMarginRight = this.m_viewXY.m_iMarginRight;
				var bkup = this.m_rdGDI.GetClipRect();
				// When the split area is active, each segment is clipped to its own X range.
				// Otherwise the whole part rectangle is used.
				var isSplitAreaActive = axis.HasScaleBreaksInRange(part);
				// Scan each segment of X-axis in at least given axis.
				for (int i = 0; i < segments.Count; i++)
				{
					AxisRange seg = segments[i];

					// Set X-axis scroller-margin values to segment bounds.
					this.rbjex = this.m_viewXY.m_iMarginLeft = (int)seg.DrawRectangle.Left;
					this.rbjez = this.m_viewXY.m_iMarginRight = (int)(this.rbixd - seg.DrawRectangle.Right);
					
					ElvaRo.RenderingDefinitions.RectangleRD rect;
					if(part == 0)
					{
						// The segment index is recorded per part (rbqio for part 0, rbqip for part
						// 1), so the code called below knows which segment is active.
						axis.m_iVisibleRangeIndex0 = i;
						if (isSplitAreaActive)
						{
							// Segment X limits
							rect = new ElvaRo.RenderingDefinitions.RectangleRD((int)seg.DrawRectangle.X, (int)axis.m_rectPrimaryRange.Y, (int)seg.DrawRectangle.Width, (int)axis.m_rectPrimaryRange.Height);
						}
						else
						{
							// Axis limits
							rect = axis.m_rectPrimaryRange;
						}
					}
					else
					{
						axis.m_iVisibleRangeIndex1 = i;
						if (isSplitAreaActive)
						{
							// Segment X limits
							rect = new ElvaRo.RenderingDefinitions.RectangleRD((int)seg.DrawRectangle.X, (int)axis.m_rectPrimaryRange.Y, (int)seg.DrawRectangle.Width, (int)axis.m_rectPrimaryRange.Height);
						}
						else
						{
							// Axis limits
							rect = axis.m_rectSecondaryRange;
						}
					}
					AxisRange activeSeg = UpdateAxisSettingsAndActiveAxisRange(part, axis, i);
					var listAnnotations = this.m_viewXY.m_listAnnotations;
					if (listAnnotations != null)
					{
						foreach (ElvaRo.WPF.Charting.Annotations.AnnotationXY annotation in listAnnotations)
						{
							// Only visible annotations whose behind flag and behind-axes flag both
							// match the requested layer are drawn in this pass.
							if (annotation.m_bVisible == true && annotation.m_bBehind == behind && annotation.m_bRenderBehindAxes == behindAxes)
							{
								if (annotation.m_axisX != null)
								{
									if (annotation.m_axisX == axis)
									{
										this.RenderAnnotation(annotation.m_axisX.m_dMinimum, annotation.m_axisX.m_dMaximum, part, partCount, rect, annotation, activeSeg);
									}
								}
								else
								{
									// For compatibility, possible null axis will be rendered only on the first axis.
									this.RenderAnnotation(this.m_viewXY.m_listXAxes[0].m_dMinimum, this.m_viewXY.m_listXAxes[0].m_dMaximum, part, partCount, rect, annotation, null);
								}
							}
						}
					}
				}
				
				// Restore the status prior to X-axis segments check.
				this.rbjex = tmpMarginLeftX;
				this.rbjez = tmpMarginRightX;
				this.m_viewXY.m_iMarginLeft = tmpMarginLeft;
				this.m_viewXY.m_iMarginRight = tmpMarginRight;
				this.m_rdGDI.SetClipRect(bkup);
			}
		}

		/// <summary>
		/// Renders an X-axis part segment by segment.
		/// </summary>
		/// <param name="part">Part of the axis area, 0 or 1.</param>
		/// <param name="partCount">Number of parts in the axis area.</param>
		/// <param name="renderOverlays">Render overlay items of the axis.</param>
		/// <param name="skipScaleRendering">Skip rendering the axis scale.</param>
		/// <param name="axisIndex">Index of the axis.</param>
		/// <param name="axis">X-axis.</param>
		/// <param name="segments">Segments of the axis part.</param>
		private void RenderSweepPagesGDI(int part, int partCount, bool renderOverlays, bool skipScaleRendering, int axisIndex, ElvaRo.WPF.Charting.Axes.AxisX axis, System.Collections.Generic.List<AxisRange> segments)
		{
			if (segments != null && 0 < segments.Count)
			{
				int tmpMarginLeftX = this.rbjex;
				int tmpMarginRightX = this.rbjez;
				int tmpMarginLeft = this.m_viewXY.m_iMarginLeft;
				int tmpMarginRight = this.m_viewXY.m_iMarginRight;
				// rbjki and rblyx run once before the loop, not once per segment.
				var isSplitAreaActive = axis.HasScaleBreaksInRange(part);
				FreeViewsDrawData();
				this.m_viewXY.UpdateYAxesPositions();

				// Scan each segment of X-axis in at least given axis.
				for (int i = 0; i < segments.Count; i++)
				{
					var seg = segments[i];

					// Set X-axis scroller-margin values to segment bounds.
					this.rbjex = this.m_viewXY.m_iMarginLeft = (int)seg.DrawRectangle.Left;
					this.rbjez = this.m_viewXY.m_iMarginRight = (int)(this.rbixd - seg.DrawRectangle.Right);

					ElvaRo.RenderingDefinitions.RectangleRD rect;
					if (part == 0)
					{
						axis.m_iVisibleRangeIndex0 = i;
						if (isSplitAreaActive)
						{
							// Segment X limits
							rect = new ElvaRo.RenderingDefinitions.RectangleRD((int)seg.DrawRectangle.X, (int)axis.m_rectPrimaryRange.Y, (int)seg.DrawRectangle.Width, (int)axis.m_rectPrimaryRange.Height);
						}
						else
						{
							// Axis limits
							rect = axis.m_rectPrimaryRange;
						}
					}
					else // part == 1
					{
						axis.m_iVisibleRangeIndex1 = i;
						if (isSplitAreaActive)
						{
							// Segment X limits
							rect = new ElvaRo.RenderingDefinitions.RectangleRD((int)seg.DrawRectangle.X, (int)axis.m_rectPrimaryRange.Y, (int)seg.DrawRectangle.Width, (int)axis.m_rectPrimaryRange.Height);
						}
						else
						{
							// Axis limits
							rect = axis.m_rectSecondaryRange;
						}
					}
					
					// The segment minimum is passed twice, as both the minimum and the origin.
					this.RenderPageGDI(part, partCount, renderOverlays, skipScaleRendering, axisIndex, seg.Minimum, seg.Maximum, seg.Minimum, rect, axis, i);
				}
				
				// Restore the status prior to X-axis segments check.
				this.rbjex = tmpMarginLeftX;
				this.rbjez = tmpMarginRightX;
				this.m_viewXY.m_iMarginLeft = tmpMarginLeft;
				this.m_viewXY.m_iMarginRight = tmpMarginRight;
			}
		}

		/// <summary>
		/// Renders one segment of an X-axis part with its annotations, overlays and series.
		/// </summary>
		/// <param name="part">Part of the axis area, 0 or 1.</param>
		/// <param name="partCount">Number of parts in the axis area.</param>
		/// <param name="renderOverlays">Render overlay items of the axis.</param>
		/// <param name="skipScaleRendering">Skip rendering the axis scale.</param>
		/// <param name="axisIndex">Index of the axis.</param>
		/// <param name="min">Segment minimum.</param>
		/// <param name="max">Segment maximum.</param>
		/// <param name="origin">Segment origin value.</param>
		/// <param name="area">Rendering area of the segment.</param>
		/// <param name="axis">X-axis.</param>
		/// <param name="segmentIndex">Index of the segment.</param>
		private void RenderPageGDI(int part, int partCount, bool renderOverlays, bool skipScaleRendering, int axisIndex, double min, double max, double origin, ElvaRo.RenderingDefinitions.RectangleRD area, ElvaRo.WPF.Charting.Axes.AxisX axis, int segmentIndex)
		{
			// These fields are changed while the segment is drawn. They are saved here and
			// restored on both exit paths.
			int tmpRbixd = this.rbixd;
			int tmpRbjex = this.rbjex;
			int tmpRbjez = this.rbjez;
			var isSplitAreaActive = axis.HasScaleBreaksInRange(part);

            #region Advanced XAxis Features

            var activeSeg = UpdateAxisSettingsAndActiveAxisRange(part, axis, segmentIndex);
			if (skipScaleRendering == false)
			{
				RenderXAxisMajorGrid(axis, part, partCount, min, max, axisIndex, activeSeg);
				this.m_rdGDI.SetClipRect(area);
			}

			// Annotations flagged both behind and behind-axes are drawn before the width check, so
			// they appear even for a segment too narrow to draw.
			this.RenderAnnotationsGDI(axis, min, max, part, partCount, area, true, true, activeSeg);
			// A segment under 1 px wide skips the features and series. The margins are restored
			// from the saved values before returning, as at the normal end.
			if (area.Width < 1)
			{
				//Skip segment if width is zero or negative
				this.rbixd = tmpRbixd;
				this.rbjex = tmpRbjex;
				this.rbjez = tmpRbjez;
				this.m_viewXY.m_iMarginLeft = this.rbjex;
				this.m_viewXY.m_iMarginRight = this.rbjez;
				return;
			}
			this.RenderAnnotationsGDI(axis, min, max, part, partCount, area, false, true, activeSeg);

            // Feature slot 8 gates all of the grid, band, line and series drawing below.
            if (this._featureNumbers[8] > 0)
            {
                this.m_rdGDI.SetClipRect(area);
                this.DrawCursorsGDI(axis, min, max, true, part);
                
                this.m_rdGDI.SetClipRect(area);
                this.DrawPolygonSeriesGDI(axis, global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter.Behind, min, max, part, area);
                this.DrawBands(false, axis, global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter.Behind, min, max, part, area, segmentIndex);
                
                this.RenderConstantLines(axis, global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter.Behind, part, area);

                this.DrawLineCollectionsGDI(axis, min, max, part, area, true, isSplitAreaActive);

                // This call runs only when the axis is drawn as a single part, never for either
                // half of a wrapped sweep.
                if (part != 1 && partCount != 2)
                {
                    this.DrawBarSeries(axis, area, activeSeg);
                }
            }

            this.m_rdGDI.SetClipRect(area);
			if(renderOverlays == true)
			{
                if (this._featureNumbers[8] > 0)
                {
                    this.DrawIntensitySeriesGDI(axis, min, max, part, origin, partCount, isSplitAreaActive);
                }
                if (this._featureNumbers[9] > 0)
                {
                    this.DrawMapPointsGDI(axis);
                }
                if (part != 1 && partCount != 2)
                {
                    this.m_rdGDI.SetClipRect(area);
                }
			}

            #endregion

            #region Series related methods

            if (this._featureNumbers[8] > 0)
            {
                this.DrawHighLowSeries(axis, min, max, part, origin, partCount, false);
                this.DrawStockSeriesGDI(axis, min, max, part, origin, partCount, true);
                this.DrawLineSeriesGDI(axis, min, max, part, origin, partCount);

                // The three lite series lists are wrapped by tawak.rbhsn before they are drawn, in
                // this fixed order.
                this.DrawBlockSeriesGDI(ElvaRo.Common.InternalExtensions.InternalExtensions.ToBlockSeriesList(this.m_viewXY.m_listSampleDataBlockSeries), axis, min, max, part, partCount);
                this.DrawBlockSeriesGDI(ElvaRo.Common.InternalExtensions.InternalExtensions.ToBlockSeriesList(this.m_viewXY.m_listLiteLineSeries), axis, min, max, part, partCount);
                this.DrawBlockSeriesGDI(ElvaRo.Common.InternalExtensions.InternalExtensions.ToBlockSeriesList(this.m_viewXY.m_listLiteFreeformLineSeries), axis, min, max, part, partCount);
                this.DrawDigitalLineSeries(axis, min, max, part, partCount, true);

                this.DrawStockSeriesGDI(axis, min, max, part, origin, partCount, false);

                this.DrawLineCollectionsGDI(axis, min, max, part, area, false, isSplitAreaActive);

                this.RenderConstantLines(axis, global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter.OnFront, part, area);

                // This rectangle covers the segment's X range at full control height. It is used
                // as the clip after the images, so later items are not cut at the graph edges.
                var upperRec = new ElvaRo.RenderingDefinitions.RectangleRD(area.X, 0, area.Width, this.rbixc);

                //Set full XAxis Area
                this.m_rdGDI.SetClipRect(area);
                this.DrawBands(false, axis, global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter.OnFront, min, max, part, area, segmentIndex);
                this.DrawPolygonSeriesGDI(axis, global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter.OnFront, min, max, part, area);
                foreach (var imageDesignBackground in this.m_viewXY.m_listPolygonSeriesTitles)
                {
                    this.DrawPolygonSeriesTitleGDI(area, imageDesignBackground);
                }
                //Reset
                this.m_rdGDI.SetClipRect(upperRec);

                this.DrawChartEventMarkersGDI(axis, min, max, part);
                //Reset
                this.m_rdGDI.SetClipRect(upperRec);

                this.DrawCursorsGDI(axis, min, max, false, part);

                // Annotations in front of the series, with behind-axes set and behind cleared, are
                // drawn last.
                this.RenderAnnotationsGDI(axis, min, max, part, partCount, area, true, false, activeSeg);
            }

            #endregion

            // The clip is cleared before the fields are restored, so the next segment starts
            // without a clip.
            this.m_rdGDI.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
			this.rbixd = tmpRbixd;
			this.rbjex = tmpRbjex;
			this.rbjez = tmpRbjez;
			this.m_viewXY.m_iMarginLeft = this.rbjex;
			this.m_viewXY.m_iMarginRight = this.rbjez;
		}

		/// <summary>
		/// Renders the scales of the given number of X-axes, segment by segment.
		/// </summary>
		/// <param name="axisCount">Number of X-axes to render.</param>
		private void DrawXAxisGridsInBatchGDI(int axisCount)
		{
			for (int i = 0; i < axisCount; i++)
			{
				ElvaRo.WPF.Charting.Axes.AxisX a = this.m_viewXY.m_listXAxes[i];
                var gridSegmentIndex = a.m_iGridSegmentIndex;
                var doSegmentedXArea = false;
                this.m_rdGDI.SetClipRect(this.rbjgb);
                if (gridSegmentIndex >= 0 && gridSegmentIndex < this.m_viewXY.rblum.SegmentCount)
                {
                    a.m_rectPrimaryRange = this.MakeInitialClippingRectangleForXAxis(a);
                    // Modify available rendering rectangle to fit grid segment area.
                    var rect = new ElvaRo.RenderingDefinitions.RectangleRD(a.m_rectPrimaryRange.Left, this.m_viewXY.rblum.SegmentTops[gridSegmentIndex], a.m_rectPrimaryRange.Width, this.m_viewXY.rblum.SegmentBottoms[gridSegmentIndex] - this.m_viewXY.rblum.SegmentTops[gridSegmentIndex]);
                    this.m_rdGDI.SetClipRect(rect);
                    doSegmentedXArea = true;
                }
                // A null or empty list goes to the else branch, which draws the whole axis range.
                if (a.m_segments.ListVisibleRangePage0 != null && 0 < a.m_segments.ListVisibleRangePage0.Count)
				{
					for (int j = 0; j < a.m_segments.ListVisibleRangePage0.Count; j++)
					{
						a.m_iVisibleRangeIndex0 = j;
						this.RenderXAxisMajorGrid(a, 0, 1, a.m_segments.ListVisibleRangePage0[j].Minimum, a.m_segments.ListVisibleRangePage0[j].Maximum, i, a.m_segments.ListVisibleRangePage0[j]);
					}
				}
				else 
				{
					a.m_iVisibleRangeIndex0 = 0;
					this.RenderXAxisMajorGrid(a, 0, 1, a.m_dMinimum, a.m_dMaximum, i, null);
				}
                if (doSegmentedXArea)
                {
                    // Restore canvas.
                    this.m_rdGDI.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                }
			}
		}

		/// <summary>
		/// Switches the rendering to the given graphics.
		/// </summary>
		/// <param name="graphics">New graphics.</param>
		/// <param name="notify">Send the notification before switching.</param>
		private void rbjzw(global::ElvaRo.Common.InternalEnums.Destination graphics, bool notify)
		{
			if (notify == true)
			{
				// The licence message is drawn before the current graphics is released.
				this.RenderTextOverlay(global::tawgm.rbqwg(78359));
			}

			this.rbjid(null);
			// The old graphics is released and the field set to null before the new one is stored
			// and the view is initialised again. This way nothing keeps drawing to the released
			// object.
			this.m_rdGDI.Flush();
			this.m_rdGDI = null;
			this.rbiwq = graphics;
			this.m_viewXY.FreeAllSeriesDrawData(false);
			this.ResetTitlePosition();
			// A new graphics can measure text differently, so the cached title sizes are reset.
			this.ClearMarginSourceObjectData();
		}

		// Whether the process is DPI aware (read by the DPI update in LanneRen.LayoutAndGradients and the engine options).
		internal bool rbjah;

		private ElvaRo.RenderingDefinitions.RectangleRD GetDPIRectangle(ElvaRo.RenderingDefinitions.RectangleRD source)
		{
			ElvaRo.RenderingDefinitions.RectangleRD rect = source;
			if (this.rbjah == true)
			{
				// When scaling is on, the size is multiplied by the scale factors and truncated.
				// The position is kept. Example: a width of 101 at 0.5 gives 50.
				rect.Width = (int)(source.Width * this.rbjaj);
				rect.Height = (int)(source.Height * this.rbjak);
			}
			return rect;
		}

        /// <summary>
        /// Renders the annotations assigned to the given X-axis.
        /// </summary>
        /// <param name="axis">X-axis.</param>
        /// <param name="min">Segment minimum.</param>
        /// <param name="max">Segment maximum.</param>
        /// <param name="part">Part of the axis area, 0 or 1.</param>
        /// <param name="partCount">Number of parts in the axis area.</param>
        /// <param name="area">Rendering area.</param>
        /// <param name="behindAxes">Render annotations set behind the axes.</param>
        /// <param name="behind">Render annotations set behind.</param>
        /// <param name="segment">Active segment.</param>
        private void RenderAnnotationsGDI(ElvaRo.WPF.Charting.Axes.AxisX axis, double min, double max, int part, int partCount, ElvaRo.RenderingDefinitions.RectangleRD area, bool behindAxes, bool behind, AxisRange segment = null)
		{
			var listBackAndFore = new System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
			var listAnnotations = this.m_viewXY.m_listAnnotations;
			
			foreach (ElvaRo.WPF.Charting.Annotations.AnnotationXY annotation in listAnnotations)
			{
				// Each annotation gets the view before its flags are tested.
				if (annotation != null) annotation.SetNewParent(this.m_viewXY);
                if (annotation.m_bVisible == true && annotation.m_axisX == axis && annotation.m_bBehind == behind && annotation.m_bRenderBehindAxes == behindAxes)
                {
					annotation.m_listBatchTexts.Clear();

					// Only annotations that use layer grouping and actually drew something add
					// their items to the shared list.
					if (this.RenderAnnotation(min, max, part, partCount, area, annotation, segment) != ElvaRo.RenderingDefinitions.RectangleRD.Empty && (annotation.m_bLayerGrouping == true))
					{
						listBackAndFore.AddRange(annotation.m_listBatchTexts);
					}
				}
			}
			
			// The grouped back and front items of all annotations are handed over together after
			// the loop.
			this.m_rdGDI.DrawRotatedStringBatch(listBackAndFore);
		}

		/// <summary>
		/// Resets available title sizes.
		/// </summary>
		private void ClearMarginSourceObjectData()
		{
			if (this.m_viewXY != null)
			{
				if (this.m_viewXY.m_listXAxes != null)
				{
					foreach (ElvaRo.WPF.Charting.Axes.AxisX axis in this.m_viewXY.m_listXAxes)
					{
						if (axis.m_bVisible == true)
						{
							// A size of -1 by -1 replaces the cached title size. Invisible axes
							// keep theirs.
							axis.m_title.rbnbf = new ElvaRo.RenderingDefinitions.SizeFloat(-1, -1);
						}
					}
				}
				if (this.m_viewXY.m_listYAxes != null)
				{
					foreach (ElvaRo.WPF.Charting.Axes.AxisY axis in this.m_viewXY.m_listYAxes)
					{
						if (axis.m_bVisible == true)
						{
							axis.m_title.rbnbf = new ElvaRo.RenderingDefinitions.SizeFloat(-1, -1);
						}
					}
				}
			}
		}
		#endregion

		#region Drawing methods
		/// <summary>
		/// Renders the visible map tile layers.
		/// </summary>
		/// <param name="aboveVectorMap">Render the layers set above the vector map.</param>
		private void DrawMapTileLayersGDI(bool aboveVectorMap)
		{
			if (this.m_viewXY != null && this.m_viewXY.m_map != null && this.m_viewXY.m_map.m_listTileLayers != null)
			{
                var bkupClient = this.m_rdGDI.GetClipRect();
                this.m_rdGDI.SetClipRect(this.m_viewXY.rblup);

                // Store old transform
                System.Drawing.Drawing2D.Matrix oldTransform;
                // Which kind of transform is saved depends on the active graphics type, and the
                // same type decides how it is restored.
                if (this.rbjfw.m_destination == global::ElvaRo.Common.InternalEnums.Destination.FileSVG)
                {
                    oldTransform = this.m_rdGDI.m_graphicsSVG.Transform;
                }
                else
                {
                    oldTransform = this.m_rdGDI.m_graphics.Transform;
                }

                // The transform is reset, except for the rbhwb graphics type, so the tiles are
                // drawn without the chart's current transform.
                if (this.rbjfw.m_destination != global::ElvaRo.Common.InternalEnums.Destination.Print)
                {
                    if (this.rbjfw.m_destination == global::ElvaRo.Common.InternalEnums.Destination.FileSVG)
                    {
                        this.m_rdGDI.m_graphicsSVG.ResetTransform();
                    }
                    else
                    {
                        this.m_rdGDI.m_graphics.ResetTransform();
                    }
                }

                foreach (var tileLayer in this.m_viewXY.m_map.m_listTileLayers)
				{
					if(tileLayer.m_bVisible == true && tileLayer.m_bAboveVectorMap == aboveVectorMap)
					{
						tileLayer.Draw(false);
					}
				}

                // Restore transform.
                if (this.rbjfw.m_destination == global::ElvaRo.Common.InternalEnums.Destination.FileSVG)
                {
                    this.m_rdGDI.m_graphicsSVG.Transform = oldTransform;
                }
                else
                {
                    this.m_rdGDI.m_graphics.Transform = oldTransform;
                }
                this.m_rdGDI.SetClipRect(bkupClient);
			}
		}
		#endregion

		#region BackgroundMap
		/// <summary>
		/// Renders map background (if exists).
		/// </summary>
		private void DrawMapGeometryGDI()
		{
			if (this.m_viewXY == null || this.m_rdGDI == null)
			{
				return;
			}
			ElvaRo.WPF.Charting.Maps.Map map = this.m_viewXY.m_map;

			// Checking map not even initialized
			if (map.m_aLayers == null)
			{
				return;
			}

			//Render the Background for Map
			this.DrawMapBackgroundGDI(map);

			// Render the chart and its objects.
			this.m_rdGDI.SetClipRect(this.m_viewXY.rblup);
			// The map is drawn over the whole index range of rborv, clipped to the graph area.
			this.DrawMapToCurrentSurfaceGDI(map, 0, map.m_aLayers.Length - 1);

			// Draw map scale renderable.
			this.DrawMapPointsToCurrentSurfaceGDI(map);
		}

		/// <summary>
		/// Renders map background if any.
		/// </summary>
		/// <param name="map">Map.</param>
		private void DrawMapBackgroundGDI(ElvaRo.WPF.Charting.Maps.Map map)
		{
			#region drawing background of map
			ElvaRo.WPF.Charting.Axes.AxisX axis = map.m_axisX;
			// The count is read once before the loop, so the loop runs over the items present when
			// it started.
			for (int i = map.m_listBackground.Count, j = 0; j < i; j ++)
			{
				ElvaRo.WPF.Charting.Maps.MapBackground mb = map.m_listBackground[j];
				if (mb != null && mb.m_bVisible == true)
				{
					if (mb.m_image != null)
					{
						float xMin = axis.ValueToCoord(mb.m_dLongitudeMin, true);
						float xMax = axis.ValueToCoord(mb.m_dLongitudeMax, true);
						float yMin = map.m_axisY.ValueToCoordNonDPI(mb.m_dLatitudeMin);
						float yMax = map.m_axisY.ValueToCoordNonDPI(mb.m_dLatitudeMax);

						// The values are swapped so that yMin is the larger screen coordinate.
						// This keeps the height below positive whichever way the latitude axis is
						// oriented.
						if (yMin < yMax)
						{
							var temp = yMin;
							yMin = yMax;
							yMax = temp;
						}

						ElvaRo.RenderingDefinitions.PointFloat angle = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
						// The image is placed by its centre and its size, both taken from the
						// corner coordinates.
						ElvaRo.RenderingDefinitions.PointFloat center = new ElvaRo.RenderingDefinitions.PointFloat((xMin + xMax) / 2, (yMin + yMax) / 2);
						ElvaRo.RenderingDefinitions.SizeFloat size = new ElvaRo.RenderingDefinitions.SizeFloat(xMax - xMin, yMin - yMax);
						
						BitmapFill fill = new BitmapFill(null);
						System.Drawing.Bitmap originalBitmap = global::ElvaRo.RenderingEngine.BitmapDataWinForms.GetImage(mb.m_imageV);
						fill.m_enumLayout = BitmapFillLayout.Stretch;
						fill.m_imageTintColor = ElvaRo.RenderingDefinitions.ColorRD.White;
						global::ElvaRo.RenderingDefinitions.IBitmapData image = new global::ElvaRo.RenderingEngine.BitmapDataWinForms(originalBitmap, false);
						fill.m_image = System.Windows.Media.Imaging.BitmapFrame.Create(new global::ElvaRo.RenderingEngine.BitmapDataWpf(image).GetImage(image));

                        // The clip is set to the graph area again for each image, because drawing
                        // may change it.
                        this.m_rdGDI.SetClipRect(this.m_viewXY.rblup);
                        this.m_rdGDI.DrawRotatedTexturedRect(angle, center, size, fill, 0, 0);
                        // Each image builds its own fill, and the fill is disposed right after
                        // that image is drawn.
                        fill.Dispose();
					}
				}
			}
			#endregion
		}
		#endregion
	}
}
