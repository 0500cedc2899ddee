/*
 * Draws the polar view's layers: axes with their titles, units, needle, scale nibs and labels;
 * series and intensity grids; sectors; event markers; annotations; and the round-view zoom
 * rectangles. Every layer method loops over m_viewPolar.m_listAxesPolar and draws only the items
 * bound to the current axis, so items are drawn grouped by axis order. Highlight colours are
 * written into a series' line style or fill for one draw and written back afterwards. Stencil
 * clipping is set up and disabled around each item. Flags such as m_bRenderDataDirty and natsc
 * carry a highlight into the next frame, so the frame after a highlight ends still refreshes that
 * item's data. DrawPolarSeries uses GetPaletteStepValues, and DrawPolarEventMarkers uses
 * DrawPolarEventMarker.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElvaRo.Common.InternalExtensions;
namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl
    {
        /// <summary>
        /// Draws each visible polar axis. It draws the title and units boxes, rebuilds the axis
        /// draw data when needed, then draws the diameter drawings, the needle and the scale nibs.
        /// The axis's grid labels (nauzq) and its title and units texts are drawn last, as rotated
        /// string batches.
        /// </summary>
        void DrawPolarAxes()
		{
			// With no axes there is nothing to draw, and m_vecTitleItems keeps whatever the
			// previous call left in it.
			if (this.m_viewPolar.m_listAxesPolar == null || this.m_viewPolar.m_listAxesPolar.Count < 1)
			{
				return;
			}
			ElvaRo.WinForms.Charting.Views.ViewPolar.ViewPolar view = this.m_viewPolar;
			ElvaRo.RenderingDefinitions.PointFloat centerPoint = view.CenterPoint;
			// The title items are rebuilt on every call, and only from visible axes, so a hidden
			// axis leaves no title items behind.
			view.m_vecTitleItems.Clear();
			int axisIndex = 0;
			foreach (ElvaRo.WinForms.Charting.Axes.AxisPolar axPolar in view.m_listAxesPolar)
			{
				axisIndex += 1;
				// A hidden axis skips everything below, including the draw-data rebuild done by
				// CreateAngularAxis.
				if (!axPolar.m_bVisible)
				{
					continue;
				}
				{
					if (axPolar != null)
					{
						axPolar.ChangeParentChartNode(view);
					}
					// The same list is passed by ref for both the title and the units. Whatever
					// CreateAxisTitleSolid leaves in it is drawn in one batch at the end of this
					// axis.
					List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> listTexts = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
					double dAmplitudeAngleRad = axPolar.m_dAmplitudeAxisRenderedAngleRad;
					double dAngularAngleRad = axPolar.m_dAngularAxisRenderedAngleRad;
					if (axPolar.m_title != null && axPolar.m_title.m_bVisible)
					{
						// An Empty m_rectText means the text has not been measured yet. The size
						// from lmtgt is cached, so later frames skip the measurement.
						if (axPolar.m_title.m_rectText == ElvaRo.RenderingDefinitions.RectangleRD.Empty)
						{
							axPolar.m_title.m_rectText = this.lmtgt(axPolar.m_title.m_strTitleText, axPolar.m_title.m_font);
						}
						ElvaRo.RenderingDefinitions.BatchTextDrawItem titleText = this.CreateAxisTitleSolid(view, axPolar, axPolar.m_title, centerPoint, axPolar.m_dAxisDiameter, dAmplitudeAngleRad, axPolar.m_innerCircleRadiusPercentage, ref listTexts);
						view.m_vecTitleItems.AddRange(listTexts);
						ElvaRo.RenderingDefinitions.PointFloat titlePos = this.ibimb(titleText, this.lmtgt);
						// The box is centred on the text position returned by ibimb. For example,
						// an 80x20 text at (200,150) gives a box with left 160, top 140, width 80
						// and height 20.
						ElvaRo.RenderingDefinitions.RectangleRD rectTitle = new RectangleRD(titlePos.X - axPolar.m_title.m_rectText.Width / 2, titlePos.Y - axPolar.m_title.m_rectText.Height / 2, axPolar.m_title.m_rectText.Width, axPolar.m_title.m_rectText.Height);
						// m_rectDraw keeps an integer-truncated copy of the box, while drawing
						// uses the float rectangle.
						axPolar.m_title.m_rectDraw = new ElvaRo.RenderingDefinitions.RectangleRD(((int)rectTitle.Left), ((int)rectTitle.Top), ((int)rectTitle.Width), ((int)rectTitle.Height));
						double dTitleAngle = axPolar.m_title.m_dAngle;
						// On a reversed axis the title's own angle offset is negated. The box is
						// rotated by the amplitude axis angle in degrees plus this offset: an axis
						// at π/2 rad with offset 10 draws at 80° when reversed and at 100°
						// otherwise. m_dDrawAngle stores only the offset.
						if (axPolar.m_bReversed)
						{
							dTitleAngle = -axPolar.m_title.m_dAngle;
						}
						this.DrawRect(rectTitle, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), axPolar.m_title.m_fill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, ElvaRo.WinForms.Charting.Extensions.Extensions.RadToDeg(dAmplitudeAngleRad) + dTitleAngle, axPolar.m_title.m_border.m_style, (float)axPolar.m_title.m_border.m_dWidth, axPolar.m_title.m_border.m_color1, axPolar.m_title.m_border.m_color2, false, false);
						axPolar.m_title.m_dDrawAngle = dTitleAngle;
					}
					// The units box follows the same steps as the title, but it is rotated with
					// the angular axis angle instead of the amplitude axis angle.
					if (axPolar.m_units != null && axPolar.m_units.m_bVisible)
					{
						if (axPolar.m_units.m_rectText == ElvaRo.RenderingDefinitions.RectangleRD.Empty)
						{
							axPolar.m_units.m_rectText = this.lmtgt(axPolar.m_units.m_strTitleText, axPolar.m_units.m_font);
						}
						ElvaRo.RenderingDefinitions.BatchTextDrawItem unitsText = this.CreateAxisTitleSolid(view, axPolar, axPolar.m_units, centerPoint, axPolar.m_dAxisDiameter, dAngularAngleRad, axPolar.m_innerCircleRadiusPercentage, ref listTexts);
						view.m_vecTitleItems.AddRange(listTexts);
						ElvaRo.RenderingDefinitions.PointFloat unitsPos = this.ibimb(unitsText, this.lmtgt);
						ElvaRo.RenderingDefinitions.RectangleRD rectUnits = new RectangleRD(unitsPos.X - axPolar.m_units.m_rectText.Width / 2, unitsPos.Y - axPolar.m_units.m_rectText.Height / 2, axPolar.m_units.m_rectText.Width, axPolar.m_units.m_rectText.Height);
						axPolar.m_units.m_rectDraw = new ElvaRo.RenderingDefinitions.RectangleRD(((int)rectUnits.Left), ((int)rectUnits.Top), ((int)rectUnits.Width), ((int)rectUnits.Height));
						double dUnitsAngle = axPolar.m_units.m_dAngle;
						if (axPolar.m_bReversed)
						{
							dUnitsAngle = -axPolar.m_units.m_dAngle;
						}
						this.DrawRect(rectUnits, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), axPolar.m_units.m_fill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, ElvaRo.WinForms.Charting.Extensions.Extensions.RadToDeg(dAngularAngleRad) + dUnitsAngle, axPolar.m_units.m_border.m_style, (float)axPolar.m_units.m_border.m_dWidth, axPolar.m_units.m_border.m_color1, axPolar.m_units.m_border.m_color2, false, false);
						axPolar.m_units.m_dDrawAngle = dUnitsAngle;
					}
					// The axis drawing data is rebuilt when it is dirty or the layout changed. It
					// is also rebuilt on every frame while mouse scaling is allowed.
					if (axPolar.m_bIsAxisDrawDataDirty || axPolar.m_bAllowMouseScaling || axPolar.m_bLayoutDirty)
					{
						axPolar.CreateAngularAxis();
					}
					if (axPolar.m_bDiamAxisLineVisible)
					{
						// Draw axes diameter
						this.m_rd.EnableAntiAlias(axPolar.m_bAntialiasing);
						// The drawings nauzp, nauzo and m_ddAxis are each optional and are drawn
						// in this order, under the axis's own antialiasing setting.
						if (axPolar.nauzp != null)
						{
							this.m_rd.DrawWithDrawData(axPolar.nauzp);
						}
						if (axPolar.nauzo != null)
						{
							this.m_rd.DrawWithDrawData(axPolar.nauzo);
						}
						if (axPolar.m_ddAxis != null)
						{
							this.m_rd.DrawWithDrawData(axPolar.m_ddAxis);
						}
						// Draw diameter needle
						ElvaRo.RenderingDefinitions.PointFloat origin = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
						ElvaRo.RenderingDefinitions.PointFloat location = new ElvaRo.RenderingDefinitions.PointFloat(axPolar.m_rectAxisLine.X, axPolar.m_rectAxisLine.Y);
						ElvaRo.RenderingDefinitions.SizeFloat size = new ElvaRo.RenderingDefinitions.SizeFloat(axPolar.m_rectAxisLine.Width, axPolar.m_rectAxisLine.Height);
						// Every branch mixes the axis colour 50% toward another colour. Simple
						// highlight mixes toward white, any other highlight mode toward lmtby, and
						// no highlight toward black.
						ElvaRo.RenderingDefinitions.ColorRD color;
						// The needle is highlighted while it is hovered, or while the mouse is
						// over it in the Idle state with scrolling allowed.
						if (axPolar.m_bUserInteraction && axPolar.m_mouseHighlight != Highlight.None &&
							(
							axPolar.m_cursorState == ElvaRo.WinForms.Charting.Axes.AxisRoundBase.CursorState.OverAxis ||
							(axPolar.m_mouseOverState == ElvaRo.WinForms.Charting.Axes.AxisRoundBase.MouseOverState.Axis && axPolar.m_cursorState == ElvaRo.WinForms.Charting.Axes.AxisRoundBase.CursorState.None && axPolar.m_bAllowMouseScrolling)
							))
						{
							if (axPolar.m_mouseHighlight == Highlight.Simple)
							{
								color = axPolar.m_axisColor.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.White, 50);
							}
							else
							{
								this.lmtcq++;
								color = axPolar.m_axisColor.CalculateGradient(this.lmtby, 50);
							}
						}
						else
						{
							color = axPolar.m_axisColor.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.Black, 50);
						}
						// The needle is filled with the mixed colour and rotated by
						// AmplitudeAxisRenderedAngle. BorderType.None with width 0 means no border
						// is requested.
						this.m_rd.DrawRotatedRectBordered(origin, location, size, color, color, ElvaRo.RenderingDefinitions.Direction.None, axPolar.AmplitudeAxisRenderedAngle, ElvaRo.RenderingDefinitions.BorderType.None, 0, axPolar.m_axisColor, axPolar.m_axisColor);
						// The two scale nibs appear only while mouse scaling is allowed. Both use
						// m_dAngleScaleNib as rotation and the origin set just above.
						if (axPolar.m_bAllowMouseScaling)
						{
							// Scale nib for angle range
							origin = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
							location = new ElvaRo.RenderingDefinitions.PointFloat(axPolar.m_scaleNibMinRect.Left, axPolar.m_scaleNibMinRect.Top);
							size = new ElvaRo.RenderingDefinitions.SizeFloat(axPolar.m_scaleNibMinRect.Size.Width, axPolar.m_scaleNibMinRect.Size.Height);

							// Each nib is highlighted while it is hovered, or while it is under
							// the mouse in the Idle state.
							if (axPolar.m_bUserInteraction &&
								(
								axPolar.m_cursorState == ElvaRo.WinForms.Charting.Axes.AxisRoundBase.CursorState.OverScaleNib ||
								(axPolar.m_mouseOverState == ElvaRo.WinForms.Charting.Axes.AxisRoundBase.MouseOverState.ScaleNib && axPolar.m_cursorState == ElvaRo.WinForms.Charting.Axes.AxisRoundBase.CursorState.None)))
							{
								// The nib colour is m_scaleNib.natja mixed 50% toward white when
								// highlighted, or toward black otherwise.
								color = axPolar.m_scaleNib.natja.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.White, 50);
							}
							else
							{
								color = axPolar.m_scaleNib.natja.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.Black, 50);
							}

							this.m_rd.DrawRotatedRectBordered(origin, location, size, color, color, ElvaRo.RenderingDefinitions.Direction.None, axPolar.m_dAngleScaleNib, ElvaRo.RenderingDefinitions.BorderType.None, 1, axPolar.m_scaleNib.natja, axPolar.m_scaleNib.natja);

							// Scale nib for radial range
							location = new ElvaRo.RenderingDefinitions.PointFloat(axPolar.m_scaleNibMaxRect.Left, axPolar.m_scaleNibMaxRect.Top);
							// The second nib is brightened while the cursor state is
							// DraggingScaleNib, or while the cursor is idle over ScaleNibMax.
							if (axPolar.m_bUserInteraction &&
								(
								axPolar.m_cursorState == ElvaRo.WinForms.Charting.Axes.AxisRoundBase.CursorState.DraggingScaleNib ||
								(axPolar.m_mouseOverState == ElvaRo.WinForms.Charting.Axes.AxisRoundBase.MouseOverState.ScaleNibMax && axPolar.m_cursorState == ElvaRo.WinForms.Charting.Axes.AxisRoundBase.CursorState.None)))
							{
								color = axPolar.m_scaleNib.natja.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.White, 50);
							}
							else
							{
								color = axPolar.m_scaleNib.natja.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.Black, 50);
							}

							// The size is taken from m_scaleNibMaxRect, because size still held
							// the first nib's dimensions.
							size = new ElvaRo.RenderingDefinitions.SizeFloat(axPolar.m_scaleNibMaxRect.Size.Width, axPolar.m_scaleNibMaxRect.Size.Height);
							this.m_rd.DrawRotatedRectBordered(origin, location, size, color, color, ElvaRo.RenderingDefinitions.Direction.None, axPolar.m_dAngleScaleNib, ElvaRo.RenderingDefinitions.BorderType.None, 1, axPolar.m_scaleNib.natja, axPolar.m_scaleNib.natja);
						}
					}
					// Draw conventional grid
					if (axPolar.nauzq != null && 0 < axPolar.nauzq.Count)
					{
						// Grid labels are drawn before the title and units texts, so those texts
						// end up on top of the labels.
						this.m_rd.DrawRotatedStringBatch(axPolar.nauzq, false);
					}
					if (0 < listTexts.Count)
					{
						this.m_rd.DrawRotatedStringBatch(listTexts, false);
					}
				}
			}
		}

        /// <summary>
        /// Draws every visible round item, axis by axis. For each item it applies the highlight
        /// colour, sets up optional stencil clipping and an optional palette shader, then draws
        /// area, line, intensity grid and point data. It then draws the title, restores the colours
        /// and clears the stencil. Items whose m_axisPolar is not one of the listed axes are never
        /// drawn.
        /// </summary>
        void DrawPolarSeries()
		{
			if (this.m_viewPolar == null || this.m_viewPolar.m_listAxesPolar == null)
			{
				return;
			}
			IList<ElvaRo.WinForms.Charting.Views.ViewRound.RoundItemBase> listRoundItems = this.m_viewPolar.GetRoundSeries();

			ElvaRo.WinForms.Charting.Views.ViewRound.RoundItemBase roundItemActive = null;
			// If the highlighted item is any RoundItemBase, roundItemActive is set. That forces
			// OnRangeChanged on every item drawn in this call, not just the highlighted one.
			if (this.m_viewPolar.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is ElvaRo.WinForms.Charting.Views.ViewRound.RoundItemBase)
			{
				roundItemActive = (ElvaRo.WinForms.Charting.Views.ViewRound.RoundItemBase)this.m_viewPolar.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem;
			}

			for (int axisIndex = 0; axisIndex < this.m_viewPolar.m_listAxesPolar.Count; axisIndex++)
			{
				ElvaRo.WinForms.Charting.Axes.AxisPolar axPolar = this.m_viewPolar.m_listAxesPolar[axisIndex];
				for (int itemIndex = 0; itemIndex < listRoundItems.Count; itemIndex++)
				{
					ElvaRo.WinForms.Charting.Views.ViewRound.RoundItemBase item = listRoundItems[itemIndex];

					if (item != null)
					{
						item.ChangeParentChartNode(this.m_viewPolar);
					}
					// Items bound to another axis are skipped here and drawn when the outer loop
					// reaches their axis.
					if (!item.m_bVisible || item.m_axisPolar != axPolar)
					{
						continue;
					}
					// Store render need flag
					bool bItemNeededRedraw = false;

					// Item highlight extra fill color
					ElvaRo.RenderingDefinitions.ColorRD colorItemHighlight = ElvaRo.RenderingDefinitions.ColorRD.Violet;

					bool bHighlight = item.IsHighlighted();
					ElvaRo.RenderingDefinitions.ColorRD colorItemHightlightBlink = colorItemHighlight;

					// Series category
					ElvaRo.WinForms.Charting.SeriesPolar.SeriesBasePolar seriesPolar = item as ElvaRo.WinForms.Charting.SeriesPolar.SeriesBasePolar;

					// Highlight blending only applies to polar series. For a blink highlight the
					// mix target is lmtby, for a simple highlight it is
					// DefaultColors.SimpleHighlightGradient. Any other mode clears bHighlight so
					// palette colours stay unmixed, yet bItemNeededRedraw is still set.
					if (bHighlight && seriesPolar != null)
					{
						bItemNeededRedraw = true;

						colorItemHighlight = seriesPolar.m_lineStyle.natja;
						if (item.m_mouseHighlight == Highlight.Blink)
						{
							this.lmtcq += 1;
							item.natjj = true;
							colorItemHightlightBlink = this.lmtby;
						}
						else if (item.m_mouseHighlight == Highlight.Simple)
						{
							item.natjj = true;
							colorItemHightlightBlink = ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient);
						}
						else
						{
							item.natjj = false;
							colorItemHightlightBlink = colorItemHighlight;
							bHighlight = false;
						}
						// An area series gets its fill colour mixed 50% toward the target, and
						// other series get their line colour mixed. The original value stays in
						// colorItemHighlight until the restore step after the title.
						if (item is ElvaRo.WinForms.Charting.SeriesPolar.AreaSeriesPolar)
						{
							colorItemHighlight = ((ElvaRo.WinForms.Charting.SeriesPolar.AreaSeriesPolar)item).m_fillColorRD;
							if (item.IsHighlighted())
							{
								((ElvaRo.WinForms.Charting.SeriesPolar.AreaSeriesPolar)item).m_fillColorRD = colorItemHighlight.CalculateGradient(colorItemHightlightBlink, 50);
							}
						}
						else
						{
							// Blend
							if (item.IsHighlighted())
							{
								seriesPolar.m_lineStyle.natja = colorItemHighlight.CalculateGradient(colorItemHightlightBlink, 50);
							}
						}
					}
					else
					{
						item.natjj = false;
					}
					// A non-series item is always treated as valid; a series is valid only when
					// m_bStateFlag is set.
					bool bSeriesValid = seriesPolar == null || seriesPolar.m_bStateFlag;
					// Context item changed?
					if (item.m_bRenderDataDirty || !bSeriesValid || roundItemActive != null || bHighlight)
					{
						item.OnRangeChanged(0);							// Needed to update possible animation
					}

					// The stencil is set up when the item clips to the graph or excludes the inner
					// circle. With ClipInsideGraph, the graph circle from GetGraphCircle is the
					// drawable area. With only InnerCircle, lmtkf is drawn into the stencil and
					// the circle is then cleared out of it, so drawing is blocked inside it.
					if (item.ClipInsideGraph || item.m_centerClipping == CenterClipping.InnerCircle)
					{
						this.m_viewPolar.SetCircleDirty();
						ElvaRo.RenderingDefinitions.ColorRD colorScale = lmtfs;
						var clipArea = this.ViewPolar.GetGraphCircle(axPolar, item.ClipInsideGraph, item.m_centerClipping == CenterClipping.InnerCircle);
						this.m_rd.ClearStencil(colorScale, 0);

						if (item.ClipInsideGraph)
						{
							// Set clipping
							this.m_rd.DrawDataAsStencil(clipArea);
						}
						else
						{
							// Set clipping
							this.m_rd.DrawDataAsStencil(this.lmtkf);
							// Exclude clipping area
							this.m_rd.ClearDataFromStencil(clipArea);
						}
					}
					// Turn series antialiasing ON
					this.m_rd.EnableAntiAlias(true);
					// A palette counts only when it has at least one step. For a polar series it
					// also requires a ColorStyle other than LineStyle.
					bool palColorsEnabled = (item.m_palette != null && 0 < item.m_palette.Steps.Count);
					if (seriesPolar != null)
					{
						if (seriesPolar.m_areaData != null)
						{
							// Area data is drawn before the palette effect starts, so it never
							// gets palette shading. It is drawn even when the amplitude range test
							// below fails.
							this.m_rd.DrawWithDrawData(seriesPolar.m_areaData);
						}
						palColorsEnabled &= seriesPolar.ColorStyle != PolarColorStyle.LineStyle;
					}

					ElvaRo.WinForms.Charting.SeriesPolar.IntensityGridSeriesPolar iGrid = item as ElvaRo.WinForms.Charting.SeriesPolar.IntensityGridSeriesPolar;
					// Every visible intensity grid is marked modified on each draw.
					if (iGrid != null)
						iGrid.WorldObjectModified();
					if (palColorsEnabled)
                    {
						// The effect is loaded with the palette step count, so the shader knows
						// how many Value{n} parameters to expect. UpdateStepsActual runs first so
						// that step count and list are current.
						this.m_rd.SetPrimitiveVerticesPalettedByValue(true);
						item.m_palette.UpdateStepsActual();
						this.m_rd.CurrentEffectSet(m_rd.LoadEffect(RenderingDefinitions.EffectFlags.MultiColorLineEffect, new int[] { item.m_palette.m_listSortedScaledPaletteSteps.Count }));

						// Intensity grids under DirectX 11 use the PolarHeatmap technique with
						// Style 0 for a gradient palette and 1 otherwise. All other cases use
						// PolarPalette with Style 6 or 7.
						if (m_rd.GetDirectX() == 11 && iGrid != null)
                        {
							m_rd.CurrentEffectSetTechnique("PolarHeatmap");
							m_rd.CurrentEffectSetValue("Style", item.m_palette.m_type == PaletteType.Gradient ? 0 : 1);
							// The orthographic matrix has left 0, right lmtct, bottom lmtcs and
							// top 0, so y grows downward as in screen coordinates.
							m_rd.CurrentEffectSetValue("Matrix", SharpDX.Matrix.OrthoOffCenterLH(0, (float)this.lmtct, (float)this.lmtcs, 0, 0, 1));
							
							// The grid's geometry values go to shader parameters named Center,
							// CenterDiameter, ThicknessOuter, ColorCount and SectorInfo. The same
							// values are passed to RenderIntensityPolarDrawData below.
							m_rd.CurrentEffectSetValue("Center", new SharpDX.Vector2(iGrid.m_ptfTranslationXYStart.X, iGrid.m_ptfTranslationXYStart.Y));
							m_rd.CurrentEffectSetValue("CenterDiameter", iGrid.m_fDxRenderedBeginAngle);
							m_rd.CurrentEffectSetValue("ThicknessOuter", iGrid.m_fDxCellSizeAngle);
							m_rd.CurrentEffectSetValue("ColorCount", (float)iGrid.m_dMinRadius);
							m_rd.CurrentEffectSetValue("SectorInfo", iGrid.m_fDxCellSizeRadius);
						}
						else
                        {
							m_rd.CurrentEffectSetTechnique("PolarPalette");
							m_rd.CurrentEffectSetValue("Style", item.m_palette.m_type == PaletteType.Gradient ? 6 : 7);
						}

						// Thresholds and colours are indexed by step position. With 3 steps the
						// shader gets Value0Threshold through Value2Threshold and Value0Color
						// through Value2Color. When highlighted, every step colour is mixed 50%
						// toward the highlight target.
						float[] valueThresholds = GetPaletteStepValues(item.m_palette);
						m_rd.CurrentEffectSetValue("CorrespondingValuesCount", item.m_palette.m_listSortedScaledPaletteSteps.Count);
						for (int step = 0; step < item.m_palette.m_listSortedScaledPaletteSteps.Count; step++)
						{
							m_rd.CurrentEffectSetValue("Value" + step + "Threshold", valueThresholds[step]);
							ElvaRo.RenderingDefinitions.ColorRD col = item.m_palette.m_listSortedScaledPaletteSteps[step].m_colorRD;
							if (bHighlight)
								col = col.CalculateGradient(colorItemHightlightBlink, 50);
							m_rd.CurrentEffectSetValue("Value" + step + "Color", ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(col));
						}

						// Each begin here must be matched by CurrentEffectEndPass and
						// CurrentEffectEnd further down. Everything drawn in between goes through
						// this effect.
						m_rd.CurrentEffectCommitChanges(); // apply
						m_rd.CurrentEffectBegin(); // begin rendering batch
						m_rd.CurrentEffectBeginPass(0);
					}
					if (seriesPolar != null)
					{
						// The line style's antialias setting replaces the true set above for the
						// series' line and point drawing.
						this.m_rd.EnableAntiAlias(seriesPolar.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
					}
					double dAmplitudeMin, dAmplitudeMax;
					// The item's min and max amplitude are taken over the widest possible angle
					// range, so the whole item is considered.
					item.GetMinMaxFromAngleRange(out dAmplitudeMin, out dAmplitudeMax, double.MinValue, double.MaxValue);
					double pointCenterX, pointCenterY;
					axPolar.GetValueToCoordConversionValues(out pointCenterX, out pointCenterY);
					// The test hides line, points and title when center clipping pushes the item's
					// amplitudes wholly out of view. With InnerCircle on a non-reversed axis whose
					// min is 0, an item with max −5 fails the test. The Center cases compare
					// against a limit built from the axis diameter, pointCenterY and the axis max
					// or min.
					bool bInAmplitudeRange = (item.m_centerClipping != CenterClipping.InnerCircle || axPolar.m_bAmplitudeReversed || !(dAmplitudeMax < axPolar.m_dMinAmplitude))
						&& (item.m_centerClipping != CenterClipping.InnerCircle || !axPolar.m_bAmplitudeReversed || !(dAmplitudeMin > axPolar.m_dMaxAmplitude))
						&& (item.m_centerClipping != CenterClipping.Center || axPolar.m_bAmplitudeReversed || !(dAmplitudeMax < axPolar.m_dAxisDiameter / 2.0 / -pointCenterY + axPolar.m_dMaxAmplitude))
						&& (item.m_centerClipping != CenterClipping.Center || !axPolar.m_bAmplitudeReversed || !(dAmplitudeMin > axPolar.m_dAxisDiameter / 2.0 / pointCenterY + axPolar.m_dMinAmplitude));

                    // m_lineData is drawn while the palette effect is still active, so it gets the
                    // palette shading; m_pointsData is drawn after the effect is cleared and does not.
                    if (seriesPolar != null && seriesPolar.m_lineData != null && bInAmplitudeRange)
					{
						this.m_rd.DrawWithDrawData(seriesPolar.m_lineData);
					}
					// The intensity grid is drawn while the palette effect is active, and it is
					// drawn whether or not bInAmplitudeRange holds.
					if (iGrid != null)
					{
						this.m_rd.RenderIntensityPolarDrawData(
							ref iGrid.m_objDxIntensityGrid,
							iGrid.m_ptfTranslationXYStart,
							(float)iGrid.m_fDxRenderedBeginAngle,
							iGrid.m_fDxCellSizeAngle,
							(float)iGrid.m_dMinRadius,
							iGrid.m_fDxCellSizeRadius);
					}
					// The batch must end and the effect be cleared before m_pointsData, the title and the
					// next item are drawn.
					if (palColorsEnabled)
					{
						// Per-value vertex palette mode is switched off together with the effect,
						// so later draws use plain vertex colours.
						this.m_rd.SetPrimitiveVerticesPalettedByValue(false);
						this.m_rd.CurrentEffectEndPass(); // end batch
						this.m_rd.CurrentEffectEnd(); // clear effect
					}
					if (seriesPolar != null && seriesPolar.m_pointsData != null && bInAmplitudeRange)
					{
						this.m_rd.DrawWithDrawData(seriesPolar.m_pointsData);
					}
					// Turn series antialiasing OFF
					this.m_rd.EnableAntiAlias(false);
					// Draw title
					if (item.m_title.m_bVisible && bInAmplitudeRange)
					{
						if (item.m_title != null)
						{
							item.m_title.ChangeParentChartNode(item);
						}
						this.DrawSeriesTitle(axPolar, item);
					}
					// Restore old fill color
					if (item.IsHighlighted() && seriesPolar != null)
					{
						if (item is ElvaRo.WinForms.Charting.SeriesPolar.AreaSeriesPolar)
						{
							((ElvaRo.WinForms.Charting.SeriesPolar.AreaSeriesPolar)item).m_fillColorRD = colorItemHighlight;
						}
						else
						{
							// Restore
							seriesPolar.m_lineStyle.natja = colorItemHighlight;
						}
					}
					// Uses the same condition as the stencil setup, so the stencil is disabled
					// only when it was enabled for this item.
					if (item.ClipInsideGraph || item.m_centerClipping == CenterClipping.InnerCircle)
					{
						// Clear clipping
						this.m_rd.DisableStencil();
					}
					// m_bRenderDataDirty keeps whether the item was highlighted this frame, so the frame after
					// a highlight ends still forces one animation update.
					item.m_bRenderDataDirty = bItemNeededRedraw;
				}
			}
		}

        /// <summary>
        /// Returns each step's m_dMaxValue as a float, in the order of
        /// m_listSortedScaledPaletteSteps, so index n matches the Value{n} shader parameters. A
        /// null palette gives an empty array.
        /// </summary>
        private float[] GetPaletteStepValues(ValueRangePalette palette)
        {
			if (palette == null)
				return new float[0];
			float[] palams = new float[palette.m_listSortedScaledPaletteSteps.Count];
			for (int i = 0; i < palette.m_listSortedScaledPaletteSteps.Count; i++)
				palams[i] = (float)palette.m_listSortedScaledPaletteSteps[i].m_dMaxValue;
			return palams;
        }

        /// <summary>
        /// Draws the sectors whose m_bIsBehind equals bBehind, grouped by axis. Sectors whose axis
        /// is unknown or hidden are skipped. Each sector may get a highlight colour, fresh data
        /// from DrawSectorData, a fill, an optionally clipped border and a title.
        /// </summary>
        void DrawPolarSectors(bool bBehind)
		{
			if (this.m_viewPolar == null || this.m_viewPolar.m_listAxesPolar == null)
			{
				return;
			}
			foreach (ElvaRo.WinForms.Charting.Axes.AxisPolar axPolar in this.m_viewPolar.m_listAxesPolar)
			{
				// Without a sector list there is nothing to draw for any axis, so the whole loop
				// stops.
				if (this.m_viewPolar.m_listSectors == null)
				{
					break;
				}
				foreach (ElvaRo.WinForms.Charting.SeriesPolar.Sector sector in this.m_viewPolar.m_listSectors)
				{
					if (sector == null)
					{
						continue;
					}
					sector.ChangeParentChartNode(this.m_viewPolar);
					// A sector without an axis is bound to the axis at m_iAssignPolarAxisIndex,
					// but only when that index lies within the axis list. Once bound, it keeps
					// that axis on later calls.
					if (sector.m_axisPolar == null && sector.m_iAssignPolarAxisIndex >= 0 && sector.m_iAssignPolarAxisIndex < this.m_viewPolar.m_listAxesPolar.Count)
					{
						sector.m_axisPolar = this.m_viewPolar.m_listAxesPolar[sector.m_iAssignPolarAxisIndex];
					}
					if (sector.m_axisPolar == null || sector.m_axisPolar != axPolar || !sector.m_bVisible || sector.m_bIsBehind != bBehind)
					{
						continue;
					}
					// Store render need flag
					bool bItemNeededRedraw = false;

					// A sector with a nonzero m_eInteraction becomes the highlighted item only
					// when nothing else is highlighted. So the first such sector in list order
					// takes it.
					if (sector.m_eInteraction != 0)
					{
						if (this.m_viewPolar.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == null)
						{
							this.m_viewPolar.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = sector;
						}
					}
					// Item highlight extra fill color
					if (sector.IsHighlighted())
					{
						bItemNeededRedraw = true;
						if (sector.m_mouseHighlight == Highlight.Blink)
						{
							sector.natjj = true;
							this.lmtcn.m_color = sector.Fill.m_color.CalculateGradient(this.lmtcb, 50);
						}
						else
						{
							sector.natjj = true;
							this.lmtcn.m_color = sector.Fill.m_color.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.White, 50);
						}
					}
					else
					{
						sector.natjj = false;
					}
					// Sector data is rebuilt when the sector was highlighted in the previous frame
					// (natsc), an interactive event is pending, or it is highlighted now.
					if (sector.natsc || sector.m_bFireUserInteractiveEvent || bItemNeededRedraw)
					{
						// Update animation
						sector.DrawSectorData();
					}
					// Draw item fill
					if (sector.naumt != null)
					{
						// Render the fill
						bool bUseFastRectFill = (sector.m_fill.m_enumStyle != RectFillStyle.Bitmap && sector.m_fill.m_enumGradientFillType == GradientFill.Solid);
						this.m_rd.EnableAntiAlias(true);
						if (bUseFastRectFill)
						{
							if (sector.IsHighlighted())
							{
								this.m_rd.ChangeVerticeColors2D(sector.naumt, this.lmtcn.m_color.Color);
							}
							else
							{
								this.m_rd.ChangeVerticeColors2D(sector.naumt, sector.m_fill.m_color.Color);
							}
							this.m_rd.DrawWithDrawData(sector.naumt);
						}
						else
						{
							ElvaRo.RenderingDefinitions.ColorRD transperentWindowHolder = this.lmtfs;
							this.m_rd.ClearStencil(transperentWindowHolder, 0);

							this.m_rd.DrawDataAsStencil(sector.naumt);
							
							// The fill rectangle's coordinates and size are truncated to whole
							// numbers before being passed to ibivn.
							ElvaRo.RenderingDefinitions.RectangleRD outerRect = new RectangleRD((float)(int)sector.naumq.X, (float)(int)sector.naumq.Y, (float)(int)sector.naumq.Width, (float)(int)sector.naumq.Height);
							this.ibivn(sector.naumq, sector.m_fill, false, outerRect, false, false);
							
							if (sector.IsHighlighted())
							{
								this.ibivn(sector.naumq, this.lmtcn, false, outerRect, false, false);
							}
							
							this.m_rd.DisableStencil();
						}
					}
					if (sector.naumu != null)
					{
						this.m_rd.EnableAntiAlias(sector.m_lineStyleBorder.m_enumAntiAliasing == LineAntialias.Normal);
						// Only the border is clipped to the graph circle here. The stencil is
						// cleared, filled from the circle, and disabled again right after the
						// border.
						bool bClipInside = sector.ClipInsideGraph;
						if (bClipInside)
						{
							// Set clipping
							this.m_viewPolar.SetCircleDirty();
							var clipArea = this.ViewPolar.GetGraphCircle(axPolar, true, false);
							this.m_rd.ClearStencil(this.lmtfs, 0);
							this.m_rd.DrawDataAsStencil(clipArea);
						}

						this.m_rd.DrawWithDrawData(sector.naumu);
						
						if (bClipInside)
						{
							// Clear clipping
							this.m_rd.DisableStencil();
						}
						this.m_rd.EnableAntiAlias(false);
					}
					// Title rendering
					ElvaRo.WinForms.Charting.Titles.PolarSectorTitle title = sector.m_title;
					double pointCenterX, pointCenterY;
					axPolar.GetValueToCoordConversionValues(out pointCenterX, out pointCenterY);
					float pointRadialBeginX;
					float pointRadialBeginY;
					float pointRadialEndX;
					float pointRadialEndY;
					//Calculate minimum and maximum radial point from sector start and end angle
					axPolar.ValueToCoord(0, sector.m_dMinAmplitude, pointCenterX, pointCenterY, out pointRadialBeginX, out pointRadialBeginY, false);
					axPolar.ValueToCoord(0, sector.m_dMaxAmplitude, pointCenterX, pointCenterY, out pointRadialEndX, out pointRadialEndY, false);
					// With ClipInsideGraph, the title is hidden when the relevant radial point
					// maps outside the unit circle: a point at (0.8,0.7) has squared sum
					// 0.64+0.49=1.13 > 1. The center-clipping terms apply the same amplitude
					// checks as the series.
					if (title.m_bVisible
						&& (!sector.ClipInsideGraph || axPolar.m_bAmplitudeReversed || !(axPolar.m_ViewBase.CoordsToUCValue(new PointFloat(pointRadialBeginX, pointRadialBeginY), false).ToPF().SqSum() > 1.0))
						&& (!sector.ClipInsideGraph || !axPolar.m_bAmplitudeReversed || !(axPolar.m_ViewBase.CoordsToUCValue(new PointFloat(pointRadialEndX, pointRadialEndY), false).ToPF().SqSum() > 1.0))
						&& (sector.CenterClipping != CenterClipping.InnerCircle || axPolar.m_bAmplitudeReversed || !(sector.m_dMaxAmplitude < axPolar.m_dMinAmplitude))
						&& (sector.CenterClipping != CenterClipping.InnerCircle || !axPolar.m_bAmplitudeReversed || !(sector.m_dMinAmplitude > axPolar.m_dMaxAmplitude))
						&& (sector.CenterClipping != CenterClipping.Center || axPolar.m_bAmplitudeReversed || !(sector.m_dMaxAmplitude < axPolar.m_dAxisDiameter / 2.0 / -pointCenterY + axPolar.m_dMaxAmplitude))
						&& (sector.CenterClipping != CenterClipping.Center || !axPolar.m_bAmplitudeReversed || !(sector.m_dMinAmplitude > axPolar.m_dAxisDiameter / 2.0 / pointCenterY + axPolar.m_dMinAmplitude)))
					{
						// Texts go into the view's shared m_vecElementItems list rather than a
						// local list, and that whole list is drawn in the batch below.
						List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> listTexts = this.m_viewPolar.m_vecElementItems;

						ElvaRo.RenderingDefinitions.SharedFont titleFont = title.m_font;
						
						if (title.m_rectText == ElvaRo.RenderingDefinitions.RectangleRD.Empty)
						{
							// The text size is measured once and cached, with Empty meaning not
							// measured.
							title.m_rectText = this.lmtgt(title.m_strTitleText, titleFont);
						}
						
						// A title the user has dragged takes its corner from the axis's
						// GetTitlePosition result, replacing the stored corner.
						if (title.m_bDraggedByUser)
						{
							sector.m_pointFloatTitleCorner = axPolar.GetTitlePosition(title).ToChartPoint();
						}
						ElvaRo.RenderingDefinitions.BatchTextDrawItem textHandle1 = new ElvaRo.RenderingDefinitions.BatchTextDrawItem(sector, title, title.m_strTitleText, sector.m_pointFloatTitleCorner.ToRenderPoint(), titleFont, title.m_color, ElvaRo.RenderingDefinitions.Alignment.Center, ElvaRo.RenderingDefinitions.Alignment.Center, title.m_dAngle, ref title.m_rectText);

						if (this.m_viewPolar.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == title && title.m_mouseHighlight != Highlight.None)
						{
							textHandle1.m_color = this.ibivs(title);
						}
						// Shadow items are added before the title text, so they come first in the
						// batch.
						listTexts.AddRange(title.m_shadow.CreateShadowStackItems(textHandle1));
						listTexts.Add(textHandle1);
						ElvaRo.RenderingDefinitions.PointFloat titlePos = this.ibimb(textHandle1, this.lmtgt);
						ElvaRo.RenderingDefinitions.RectangleRD rectTitle = new RectangleRD(titlePos.X - title.m_rectText.Width / 2f, titlePos.Y - title.m_rectText.Height / 2f, title.m_rectText.Width, title.m_rectText.Height);
						title.m_rectDraw = new ElvaRo.RenderingDefinitions.RectangleRD((int)rectTitle.Left, (int)rectTitle.Top, (int)rectTitle.Width, (int)rectTitle.Height);
						this.DrawRect(rectTitle, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), title.m_fill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.m_color1, title.m_border.m_color2, false, false);
						// Draw all titles I have generated
						this.m_rd.DrawRotatedStringBatch(listTexts, false);
					}
					// natsc carries this frame's highlight into the next call, so one more data
					// rebuild happens after the highlight ends.
					sector.natsc = bItemNeededRedraw;
				}
			}
		}

        /// <summary>
        /// Collects the texts of every visible event marker, axis by axis, and draws them in a
        /// single batch. After drawing, each text item is disposed.
        /// </summary>
        void DrawPolarEventMarkers()
		{
			if (this.m_viewPolar.m_listAxesPolar == null)
			{
				return;
			}
			List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> listAllTexts = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
			for (int iAxIndx = 0; iAxIndx < this.m_viewPolar.m_listAxesPolar.Count; iAxIndx++)
			{
				ElvaRo.WinForms.Charting.Axes.AxisPolar axPolar = this.m_viewPolar.m_listAxesPolar[iAxIndx];
				foreach (ElvaRo.WinForms.Charting.EventMarkers.PolarEventMarker polarEvent in this.m_viewPolar.m_listEventMarkers)
				{
					if (polarEvent != null)
					{
						polarEvent.ChangeParentChartNode(this.m_viewPolar);
					}
					if (polarEvent.natkr != axPolar || !polarEvent.m_bVisible)
					{
						continue;
					}
					{
						// Each marker fills its own temporary list, which is then appended to the
						// shared batch.
						List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> collTempText = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
						this.DrawPolarEventMarker(polarEvent, collTempText);
						listAllTexts.AddRange(collTempText);
                    }
				}
			}
			if (0 < listAllTexts.Count)
			{
				// Draw all titles I have generated
				this.m_rd.DrawRotatedStringBatch(listAllTexts, false);
			}
			// The text items are disposed only after the batch has drawn them.
			foreach (ElvaRo.RenderingDefinitions.BatchTextDrawItem curText in listAllTexts)
			{
				curText.Dispose();
			}
		}

        void DrawPolarEventMarker(ElvaRo.WinForms.Charting.EventMarkers.PolarEventMarker marker, List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> listTexts)
		{
			// A marker without an axis draws nothing and leaves its drag offsets unchanged.
			ElvaRo.WinForms.Charting.Axes.AxisPolar axPolar = marker.natkr;
			if (axPolar != null)
			{
				ElvaRo.RenderingDefinitions.PointFloat pointText;
				double pointCenterX, pointCenterY;
				axPolar.GetValueToCoordConversionValues(out pointCenterX, out pointCenterY);
				float pointEventMarkerX, pointEventMarkerY;
				// The marker angle is stored in radians and converted to degrees for ValueToCoord.
				// The marker's offset is then added to the resulting point.
				axPolar.ValueToCoord(ElvaRo.WinForms.Charting.Extensions.Extensions.RadToDeg(marker.m_dAngleRad), marker.m_dAmplitude, pointCenterX, pointCenterY, out pointEventMarkerX, out pointEventMarkerY, false);
				pointText.X = pointEventMarkerX;
				pointText.Y = pointEventMarkerY;
				ElvaRo.RenderingDefinitions.PointFloat offExtra = ChartExtensions.IntPointToRenderPoint(marker.m_offset);
				ElvaRo.RenderingDefinitions.PointFloat pointEvent = pointText + offExtra;
				// The same clipping rules as series and sectors apply. With ClipInsideGraph, the
				// offset point is tested against the unit circle, and center clipping compares the
				// marker amplitude with the axis range.
				if ((!marker.ClipInsideGraph || !(axPolar.m_ViewBase.CoordsToUCValue(pointEvent.ToChartPoint(), false).ToPF().SqSum() > 1.0)) && (marker.m_CenterClipping != CenterClipping.InnerCircle || axPolar.m_bAmplitudeReversed || !(marker.m_dAmplitude < axPolar.m_dMinAmplitude)) && (marker.m_CenterClipping != CenterClipping.InnerCircle || !axPolar.m_bAmplitudeReversed || !(marker.m_dAmplitude > axPolar.m_dMaxAmplitude)) && (marker.m_CenterClipping != CenterClipping.Center || axPolar.m_bAmplitudeReversed || !(marker.m_dAmplitude < axPolar.m_dAxisDiameter / 2.0 / -pointCenterY + axPolar.m_dMaxAmplitude)) && (marker.m_CenterClipping != CenterClipping.Center || !axPolar.m_bAmplitudeReversed || !(marker.m_dAmplitude > axPolar.m_dAxisDiameter / 2.0 / pointCenterY + axPolar.m_dMinAmplitude)))
				{
					this.RenderMarkerShape<PointShapeStyle>(pointEvent.X, pointEvent.Y, marker, 0, ref listTexts, false, true, null);
					// The drag offsets are copied from m_valueRect, truncated to int, and only
					// when the marker is drawn.
					marker.m_iDragOffsetX = (int)marker.m_valueRect.X;
					marker.m_iDragOffsetY = (int)marker.m_valueRect.Y;
				}
			}
		}

		/// <summary>
		/// Draws every visible annotation that has a polar axis. Their texts are gathered through
		/// DrawAnnotation and drawn in one batch, even when the list ends up empty.
		/// </summary>
		void DrawPolarAnnotations()
		{
			if (this.m_viewPolar.m_listAnnotations == null)
			{
				return;
			}
			List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> textHandles = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
			foreach (ElvaRo.WinForms.Charting.Annotations.AnnotationBase annotation in this.m_viewPolar.m_listAnnotations)
			{
				if (annotation != null)
				{
					annotation.ChangeParentChartNode(this.m_viewPolar);
				}
				if (!annotation.m_bVisible || annotation.m_axisPolar == null)
				{
					continue;
				}
				this.DrawAnnotation(annotation, ref textHandles);
			}
			// Draw all titles I have generated
			this.m_rd.DrawRotatedStringBatch(textHandles, false);
		}

        /// <summary>
        /// Draws the zoom rectangle and the zoom-out rectangle, but only while view.anabi equals
        /// trkou.anabk. Each rectangle is drawn only when it is not Empty, and its fill is skipped
        /// for the NoFill style.
        /// </summary>
        void DrawRoundZoomRectangles(ElvaRo.WinForms.Charting.Views.ViewRound.ViewRoundBase view)
		{
			if (view.anabi == ElvaRo.WinForms.Charting.Views.View2D.trkou.anabk)
			{
				ElvaRo.WinForms.Charting.Views.ViewRound.ZoomPanOptionsRound optionsZoomPan = view.GetZoomPanOptionsView();
				// The zoom rectangle gets its fill and then the anabd border drawing.
				if (view.m_rctZoomRectangle != ElvaRo.RenderingDefinitions.RectangleRD.Empty)
				{
					// Fill the rect
					if (optionsZoomPan.m_zoomRectFill.m_enumStyle != RectFillStyle.NoFill)
					{
						this.ibivn(view.m_rctZoomRectangle, optionsZoomPan.m_zoomRectFill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false, false);
					}
					// Draw a border
					this.m_rd.DrawWithDrawData(view.anabd);
				}
				// The zoom-out rectangle is shown only when a right-to-left zoom action is set,
				// and gets both the anabd and anabe borders.
				if (optionsZoomPan.m_rightToLeftZoomAction != RightToLeftZoomActionRound.Off && view.m_rctCanvasSelectRect != ElvaRo.RenderingDefinitions.RectangleRD.Empty)
				{
					// Fill the rect
					if (optionsZoomPan.m_zoomOutRectFill.m_enumStyle != RectFillStyle.NoFill)
					{
						this.ibivn(view.m_rctCanvasSelectRect, optionsZoomPan.m_zoomOutRectFill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false, false);
					}
					// Draw a border
					this.m_rd.DrawWithDrawData(view.anabd);
					this.m_rd.DrawWithDrawData(view.anabe);
				}
			}
		}
    }
}
