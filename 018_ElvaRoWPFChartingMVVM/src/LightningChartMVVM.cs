/*
 * Chart-control code for DPI refresh, print-time sizing, fill drawing and legend box layout. amxku
 * reads the system DPI and hands it to the renderer. UsePrintRectAsClientSize,
 * SaveViewMarginsForPrint and RestoreAfterPrint swap the client size and XY-view margins around a
 * print pass. The two amxky overloads build stencil and fill draw data for a Fill on m_rd and draw
 * it. The legend methods place margin and in-graph legend boxes by writing m_layoutResult. amxld
 * and amxle compute checkbox, icon, text and cell positions for one legend item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.ChartingMVVM
{
	using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Sets the helper's DPI awareness, refreshes its factors from the system, and stores the X
		/// factor in amxbu and the Y factor in m_fDPIYCoeff.
		/// </summary>
		internal void amxku()
		{
			DpiHelper.DpiAware = m_bIsDPIAware;
			DpiHelper.UpdateDpiFromSystem();
			amxbu = DpiHelper.DpiXFactor;
			m_fDPIYCoeff = DpiHelper.DpiYFactor;
			// With a renderer, the factors are applied at once and the method returns. Only when
			// there is no renderer yet is m_bIsDPIAwarenessHasChanged set, which records that the
			// new factors still have to be applied.
			if (m_rd != null)
			{
				m_rd.SetDpiFactor(amxbu, m_fDPIYCoeff, m_bIsDPIAware);
				return;
			}
			m_bIsDPIAwarenessHasChanged = true;
		}

		/// <summary>
		/// Makes the vector-print rectangle the client size. The size is cut to int, so a width of
		/// 800.6 becomes 800. Listeners are then told through NotifySizeChanged.
		/// </summary>
		private void UsePrintRectAsClientSize()
		{
			m_iClientSizeW = (int)m_rectForVectorPrint.Width;
			m_iClientSizeH = (int)m_rectForVectorPrint.Height;
			// amwzb/amwzc take the new size too, so the size-change check in RestoreAfterPrint sees no change
			// right after this call.
			m_iResizeWidth = m_iClientSizeW;
			m_iResizeHeight = m_iClientSizeH;
			NotifySizeChanged();
		}

		/// <summary>
		/// Must run before RestoreAfterPrint, which reads the margins back from m_formPadding. The
		/// stored Width and Height hold the right and bottom margins, not a size.
		/// </summary>
		private void SaveViewMarginsForPrint()
		{
			// The four margins are kept as X, Y, Width and Height, because RestoreAfterPrint runs while the
			// client size is still the print size.
			m_formPadding = new RectangleRD(m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginTop, m_viewXY.m_iMarginRight, m_viewXY.m_iMarginBottom);
		}

		/// <summary>
		/// Undoes the print-time setup: it syncs the resize size, puts back the saved margins,
		/// clears any GDI transform and clip, and notifies a size change.
		/// </summary>
		private void RestoreAfterPrint()
		{
			// A pending resize is raised when the last resize size differs from the current client
			// size. The |= keeps a flag that was already set.
			m_bResizePending |= m_iResizeWidth != m_iClientSizeW || m_iResizeHeight != m_iClientSizeH;
			m_iResizeWidth = m_iClientSizeW;
			m_iResizeHeight = m_iClientSizeH;
			// The saved margins are floats in RectangleRD and are cut back to int. Width maps to
			// the right margin and Height to the bottom margin.
			m_viewXY.m_iMarginLeft = (int)m_formPadding.Left;
			m_viewXY.m_iMarginTop = (int)m_formPadding.Top;
			m_viewXY.m_iMarginRight = (int)m_formPadding.Width;
			m_viewXY.m_iMarginBottom = (int)m_formPadding.Height;
			// The GDI graphics may be null, so only the clip rect is reset in that case.
			if (m_rdGDI != null)
			{
				if (m_rdGDI.m_graphics != null)
				{
					m_rdGDI.m_graphics.ResetTransform();
				}
				m_rdGDI.SetClipRect(RectangleRD.Empty);
			}
			NotifySizeChanged();
		}

		/// <summary>
		/// Builds and draws one Fill inside rect, rotated by angle degrees about origin, where
		/// origin is a 0..1 fraction of the rect. With useMask, a white or gradient shape is first
		/// written as a stencil, then the fill is drawn through it, and the stencil is disabled at
		/// the end. The draw data is stored back into fill.m_ddStencil and fill.m_ddFill through
		/// ref parameters.
		/// </summary>
		internal void amxky(RectangleRD rect, PointFloat origin, double angle, Fill fill, bool rectangular, bool useMask)
		{
			// A null fill or style None draws nothing and leaves the stencil untouched.
			if (fill == null || fill.m_enumStyle == RectFillStyle.None)
			{
				return;
			}
			float width = rect.Width;
			float height = rect.Height;
			PointFloat originalOrigin = origin;
			if (useMask)
			{
				PointFloat maskCenter = new PointFloat(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
				// The pivot is turned into a shift of the centre, so the mask can be built about
				// its own centre. Example: angle 0, origin (0, 0.5), width 100 gives offset (50,
				// 0), which moves the centre 50 px in X. The rotated offset is cut to int, and Y
				// is subtracted because it points up.
				PointFloat originOffset = new PointFloat((0.5f - origin.X) * width, (origin.Y - 0.5f) * height);
				PointFloat rotatedOffset = MathRoutines.Rotate(new PointFloat(originOffset.X, originOffset.Y), MathRoutines.DegreesAsRadians(angle));
				maskCenter.X += (int)rotatedOffset.X;
				maskCenter.Y -= (int)rotatedOffset.Y;
				PointFloat maskOrigin = new PointFloat(0.5f, 0.5f);
				if (rectangular)
				{
					// Fast path for quarter-turn angles with a centred pivot, including negative
					// multiples such as -180. The rect is passed as is.
					if (angle % 90d == 0d && originalOrigin.X == 0.5f && originalOrigin.Y == 0.5f)
					{
						m_rd.MakeRectangle(rect, angle, ColorRD.White, ColorRD.White, ref fill.m_ddStencil);
					}
					else
					{
						m_rd.MakeRectangle(maskOrigin.RDConv(), maskCenter.RDConv(), width, height, (float)angle, ColorRD.White, ColorRD.White, ref fill.m_ddStencil);
					}
				}
				else
				{
					// A round mask uses the shorter side, so a 100x60 rect gets a 60 px circle.
					float maskDiameter = width < height ? width : height;
					if (fill.m_enumGradientFillType == GradientFill.RadialStretched)
					{
						// Stretched radial scales each side by √2 plus 1, so 100 becomes 142.42.
						// These enlarged sizes must not reach the fill step below.
						width = (float)(width * Math.Sqrt(2d)) + 1f;
						height = (float)(height * Math.Sqrt(2d)) + 1f;
						m_rd.MakeEllipseSectorDrawData(maskCenter.RDConv(), 0d, 6.283185307179586d, MathRoutines.DegreesAsRadians(angle), width, height, fill.m_color, fill.m_colorGradient, maskDiameter, ref fill.m_ddStencil);
					}
					else
					{
						ElvaRo.RenderingDefinitions.PointFloat[] maskPoints = null;
						RectangleRD maskBounds = default;
						m_rd.MakeCircleSectorDrawData(maskCenter.RDConv(), 0d, 6.283185307179586d, 0d, 0d, maskDiameter / 2f, fill.m_color, fill.m_colorGradient, maskDiameter / 2f + 1f, ref maskPoints, ref maskBounds, ref fill.m_ddStencil);
					}
				}
				// The stencil is cleared before the mask is written, so a mask left from an
				// earlier fill does not stay in effect.
				m_rd.ClearStencil(m_colorStencilClear, 0);
				m_rd.DrawDataAsStencil(fill.m_ddStencil);
			}
			// The mask step may have enlarged width and height for RadialStretched.
			width = rect.Width;
			height = rect.Height;
			float fillWidth = rect.Width;
			float fillHeight = rect.Height;
			PointFloat center = new PointFloat(rect.X + fillWidth / 2f, rect.Y + fillHeight / 2f);
			GradientFill gradientType = fill.m_enumGradientFillType;
			// A gradient type of 0 skips to the solid-colour branch further down.
			if (gradientType != 0)
			{
				// Selects enum values 1 to 4 with one unsigned compare. Any other non-zero type
				// builds no new draw data here, so whatever fill.m_ddFill already holds is drawn.
				if ((uint)(gradientType - 1) <= 3u)
				{
					// As with the mask, the pivot is folded into the centre and origin is reset to
					// (0.5, 0.5). From here on every Make call rotates about the centre.
					PointFloat offset = new PointFloat((0.5f - origin.X) * width, (origin.Y - 0.5f) * height);
					PointFloat rotated = MathRoutines.Rotate(new PointFloat(offset.X, offset.Y), MathRoutines.DegreesAsRadians(angle));
					center.X += (int)rotated.X;
					center.Y -= (int)rotated.Y;
					origin.X = 0.5F;
					origin.Y = 0.5F;
					// The gradient angle adds the fill's own direction to the shape angle.
					// Example: angle 400 and direction 30 give (40 + 30) % 360 = 70.
					double direction = fill.m_dGradientDirection % 360.0;
					double totalAngle = (angle % 360.0 + direction) % 360.0;
					if (fill.m_enumGradientFillType == GradientFill.Cylindrical || fill.m_enumGradientFillType == GradientFill.Linear)
					{
						// A round fill in a square rect keeps the rect size.
						if (rectangular || rect.Width != rect.Height)
						{
							direction = fill.m_dGradientDirection % 360.0;
							totalAngle = (angle % 360.0 + direction) % 360.0;
							float sideA = rect.Width;
							float sideB = rect.Height;
							width = rect.Width;
							height = rect.Height;
							// The direction is folded into 0..90 degrees, and the sides are
							// swapped for the 90..180 and 270..360 quarters. A negative direction
							// is first moved up by 360.
							if (direction < 0d)
							{
								direction += 360d;
							}
							if (!(direction <= 90d))
							{
								if (direction <= 180d)
								{
									float swap = sideB;
									sideB = sideA;
									sideA = swap;
									direction -= 90d;
								}
								else if (direction <= 270d)
								{
									direction -= 180d;
								}
								else
								{
									float swap = sideB;
									sideB = sideA;
									sideA = swap;
									direction -= 270d;
								}
							}
							direction = MathRoutines.DegreesAsRadians(direction);
							double sin = Math.Sin(direction);
							double cos = Math.Cos(direction);
							// Size of the box that covers the rect when seen at the gradient
							// direction. Example: 100x50 at 30° gives ceil(86.6 + 25) = 112 by
							// ceil(50 + 43.3) = 94. At 120° the sides swap, which gives 94 by 112.
							fillWidth = (int)Math.Ceiling(sideA * cos + sideB * sin);
							fillHeight = (int)Math.Ceiling(sideA * sin + sideB * cos);
						}
					}
					if (fill.m_enumGradientFillType == GradientFill.Cylindrical)
					{
						m_rd.MakeCylinder(new PointFloat(origin.X, origin.Y).RDConv(), center.RDConv(), fillWidth, fillHeight, (float)totalAngle, fill.m_colorGradient, fill.m_color, fill.m_colorGradient, ref fill.m_ddFill);
					}
					else if (fill.m_enumGradientFillType == GradientFill.Linear)
					{
						m_rd.MakeRectangle(new PointFloat(origin.X, origin.Y).RDConv(), center.RDConv(), fillWidth, fillHeight, (float)totalAngle, fill.m_color, fill.m_colorGradient, ref fill.m_ddFill);
					}
					else
					{
						// A round radial fill uses the shorter side. A rectangular one uses the
						// diagonal plus 2 so the corners are covered: 30x40 gives 50 + 2 = 52.
						float diameter = width < height ? width : height;
						if (rectangular)
						{
							diameter = (int)Math.Sqrt((width * width) + (height * height)) + 2;
						}
						if (fill.m_enumGradientFillType == GradientFill.RadialStretched)
						{
							// Both sides are scaled by √2 and cut to int, then 1 is added: 100
							// becomes 142.
							width = (int)(width * Math.Sqrt(2.0)) + 1;
							height = (int)(height * Math.Sqrt(2.0)) + 1;
							m_rd.MakeEllipseSectorDrawData(center.RDConv(), 0d, 6.283185307179586d, MathRoutines.DegreesAsRadians(angle), width, height, fill.m_color, fill.m_colorGradient, diameter, ref fill.m_ddFill);
						}
						else
						{
							ElvaRo.RenderingDefinitions.PointFloat[] points = null;
							RectangleRD bounds = default;
							m_rd.MakeCircleSectorDrawData(center.RDConv(), 0d, 6.283185307179586d, 0d, 0d, diameter / 2f, fill.m_color, fill.m_colorGradient, diameter / 2f + 1f, ref points, ref bounds, ref fill.m_ddFill);
						}
					}
				}
			}
			else if (angle % 90d == 0d && originalOrigin.X == 0.5f && originalOrigin.Y == 0.5f)
			{
				// Solid colour with a quarter-turn angle and a centred pivot passes the rect
				// directly. Both colours are fill.m_color.
				m_rd.MakeRectangle(rect, angle, fill.m_color, fill.m_color, ref fill.m_ddFill);
			}
			else
			{
				// Solid colour with any other angle or pivot uses the shifted centre and the
				// rect's own size.
				m_rd.MakeRectangle(new PointFloat(origin.X, origin.Y).RDConv(), center.RDConv(), width, height, (float)angle, fill.m_color, fill.m_color, ref fill.m_ddFill);
			}
			// Draws whatever draw data ended up in fill.m_ddFill, whether it was built in this
			// call or left from an earlier one.
			if (fill.m_ddFill != null)
			{
				m_rd.DrawWithDrawData(fill.m_ddFill);
			}
			// The stencil is turned off only when this call enabled it.
			if (useMask)
			{
				m_rd.DisableStencil();
			}
		}

		/// <summary>
		/// Centre-pivot form of the fill drawer. It follows the same mask, gradient and solid
		/// steps, with origin fixed at (0.5, 0.5), so no centre shift is needed. The quarter-turn
		/// fast paths only test the angle.
		/// </summary>
		internal void amxky(RectangleRD rect, double angle, Fill fill, bool rectangular, bool useMask)
		{
			if (fill == null || fill.m_enumStyle == RectFillStyle.None)
			{
				return;
			}
			float width = rect.Width;
			float height = rect.Height;
			if (useMask)
			{
				PointFloat maskCenter = new PointFloat(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
				PointFloat maskOrigin = new PointFloat(0.5F, 0.5F);
				if (rectangular)
				{
					if (angle % 90d == 0d)
					{
						m_rd.MakeRectangle(rect, angle, ColorRD.White, ColorRD.White, ref fill.m_ddStencil);
					}
					else
					{
						m_rd.MakeRectangle(maskOrigin.RDConv(), maskCenter.RDConv(), width, height, (float)angle, ColorRD.White, ColorRD.White, ref fill.m_ddStencil);
					}
				}
				else
				{
					float maskDiameter = width < height ? width : height;
					if (fill.m_enumGradientFillType == GradientFill.RadialStretched)
					{
						width = (float)(width * Math.Sqrt(2d)) + 1f;
						height = (float)(height * Math.Sqrt(2d)) + 1f;
						m_rd.MakeEllipseSectorDrawData(maskCenter.RDConv(), 0d, 6.283185307179586d, MathRoutines.DegreesAsRadians(angle), width, height, fill.m_color, fill.m_colorGradient, maskDiameter, ref fill.m_ddStencil);
					}
					else
					{
						ElvaRo.RenderingDefinitions.PointFloat[] maskPoints = null;
						RectangleRD maskBounds = default;
						m_rd.MakeCircleSectorDrawData(maskCenter.RDConv(), 0d, 6.283185307179586d, 0d, 0d, maskDiameter / 2f, fill.m_color, fill.m_colorGradient, maskDiameter / 2f + 1f, ref maskPoints, ref maskBounds, ref fill.m_ddStencil);
					}
				}
				m_rd.ClearStencil(m_colorStencilClear, 0);
				m_rd.DrawDataAsStencil(fill.m_ddStencil);
			}
			// Here the covering box for the gradient direction is computed before the gradient
			// type is known.
			float sideA = rect.Width;
			float sideB = rect.Height;
			width = rect.Width;
			height = rect.Height;
			float fillWidth = sideA;
			float fillHeight = sideB;
			PointFloat center = new PointFloat(rect.X + fillWidth / 2f, rect.Y + fillHeight / 2f);
			double direction = fill.m_dGradientDirection % 360.0;
			double totalAngle = (angle % 360.0 + direction) % 360.0;
			// A round fill in a square rect keeps the rect size as the fill size, so no covering
			// box is computed.
			if (!rectangular && rect.Width == rect.Height)
			{
				direction = MathRoutines.DegreesAsRadians(direction);
			}
			else
			{
				// Same folding as above: a negative direction gets 360 added, then the quarters
				// above 90° are reduced, with the sides swapped for the odd quarters.
				if (direction < 0d)
				{
					direction += 360d;
				}
				if (!(direction <= 90d))
				{
					if (direction <= 180d)
					{
						float swap = sideB;
						sideB = sideA;
						sideA = swap;
						direction -= 90d;
					}
					else if (direction <= 270d)
					{
						direction -= 180d;
					}
					else
					{
						float swap = sideB;
						sideB = sideA;
						sideA = swap;
						direction -= 270d;
					}
				}
				direction = MathRoutines.DegreesAsRadians(direction);
				double sin = Math.Sin(direction);
				double cos = Math.Cos(direction);
				fillWidth = (int)Math.Ceiling(sideA * cos + sideB * sin);
				fillHeight = (int)Math.Ceiling(sideA * sin + sideB * cos);
			}
			GradientFill gradientType = fill.m_enumGradientFillType;
			if (gradientType != 0)
			{
				if ((uint)(gradientType - 1) <= 3u)
				{
					PointFloat origin = new PointFloat(0.5F, 0.5F);
					if (fill.m_enumGradientFillType == GradientFill.Cylindrical)
					{
						m_rd.MakeCylinder(origin.RDConv(), center.RDConv(), fillWidth, fillHeight, (float)totalAngle, fill.m_colorGradient, fill.m_color, fill.m_colorGradient, ref fill.m_ddFill);
					}
					else if (fill.m_enumGradientFillType == GradientFill.Linear)
					{
						m_rd.MakeRectangle(origin.RDConv(), center.RDConv(), fillWidth, fillHeight, (float)totalAngle, fill.m_color, fill.m_colorGradient, ref fill.m_ddFill);
					}
					else
					{
						// Diameter rule as in the other overload: the shorter side for round
						// shapes, the diagonal plus 2 for rectangular ones.
						float diameter = width < height ? width : height;
						if (rectangular)
						{
							diameter = (int)Math.Sqrt((width * width) + (height * height)) + 2;
						}
						if (fill.m_enumGradientFillType == GradientFill.RadialStretched)
						{
							width = (int)(width * Math.Sqrt(2.0)) + 1;
							height = (int)(height * Math.Sqrt(2.0)) + 1;
							m_rd.MakeEllipseSectorDrawData(center.RDConv(), 0d, 6.283185307179586d, MathRoutines.DegreesAsRadians(angle), width, height, fill.m_color, fill.m_colorGradient, diameter, ref fill.m_ddFill);
						}
						else
						{
							ElvaRo.RenderingDefinitions.PointFloat[] points = null;
							RectangleRD bounds = default;
							m_rd.MakeCircleSectorDrawData(center.RDConv(), 0d, 6.283185307179586d, 0d, 0d, diameter / 2f, fill.m_color, fill.m_colorGradient, diameter / 2f + 1f, ref points, ref bounds, ref fill.m_ddFill);
						}
					}
				}
			}
			else if (angle % 90d == 0d)
			{
				// Solid quarter-turn fill uses the rect directly.
				m_rd.MakeRectangle(rect, angle, fill.m_color, fill.m_color, ref fill.m_ddFill);
			}
			else
			{
				// Solid fill at any other angle rotates a rect-sized shape about the rect centre.
				PointFloat solidOrigin = new PointFloat(0.5F, 0.5F);
				m_rd.MakeRectangle(solidOrigin.RDConv(), center.RDConv(), width, height, (float)angle, fill.m_color, fill.m_color, ref fill.m_ddFill);
			}
			if (fill.m_ddFill != null)
			{
				m_rd.DrawWithDrawData(fill.m_ddFill);
			}
			if (useMask)
			{
				m_rd.DisableStencil();
			}
		}

		/// <summary>
		/// Lines up the visible, non-dragged legend boxes that sit in the left and right margins. A
		/// first pass finds each margin's horizontal span. A second pass sets each box's X from its
		/// m_alignmentInVerticalMargin. Boxes in TopCenter, BottomCenter and the positions inside
		/// the graph are left alone.
		/// </summary>
		private void AlignMarginLegendBoxes()
		{
			int leftStart = 0;
			int leftEnd = 0;
			// rightStart begins at int.MaxValue, so the first right-side box sets the minimum.
			int rightStart = int.MaxValue;
			int rightEnd = 0;
			for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++)
			{
				LegendBoxXY legendBox = m_viewXY.m_listLegendBoxes[i];
				if (legendBox.m_bVisible && !legendBox.m_bDraggedByUser)
				{
					switch (legendBox.m_position)
					{
					default:
						continue;
					case LegendBoxPosition.TopLeft:
					case LegendBoxPosition.LeftCenter:
					case LegendBoxPosition.BottomLeft:
					case LegendBoxPosition.GraphLeftMarginCenter:
						// leftStart takes the X of the last left-side box met in list order.
						// leftEnd keeps the greatest right edge.
						leftStart = legendBox.m_layoutResult.m_iX;
						if (leftEnd < legendBox.m_layoutResult.m_iX + legendBox.m_layoutResult.Width)
						{
							leftEnd = legendBox.m_layoutResult.m_iX + legendBox.m_layoutResult.Width;
						}
						continue;
					case LegendBoxPosition.TopCenter:
					case LegendBoxPosition.BottomCenter:
						continue;
					case LegendBoxPosition.TopRight:
					case LegendBoxPosition.RightCenter:
					case LegendBoxPosition.BottomRight:
						// rightEnd takes the right edge of the last right-side box. rightStart
						// keeps the smallest X.
						rightEnd = legendBox.m_layoutResult.m_iX + legendBox.m_layoutResult.Width;
						if (legendBox.m_layoutResult.m_iX < rightStart)
						{
							rightStart = legendBox.m_layoutResult.m_iX;
						}
						continue;
					case LegendBoxPosition.GraphRightMarginCenter:
						break;
					}
					// GraphRightMarginCenter alone pins the span's right end to the last client
					// pixel column. It widens rightStart so the box fits left of that column.
					rightEnd = m_iClientSizeW - 1;
					if (rightEnd - legendBox.m_layoutResult.Width < rightStart)
					{
						rightStart = rightEnd - legendBox.m_layoutResult.Width;
					}
				}
			}
			// With no right-side box, rightStart stays int.MaxValue. The second pass then changes
			// no right box, so that value is never used.
			int leftCenter = (leftStart + leftEnd) / 2;
			int rightCenter = (rightStart + rightEnd) / 2;
			for (int j = 0; j < m_viewXY.m_listLegendBoxes.Count; j++)
			{
				LegendBoxXY box = m_viewXY.m_listLegendBoxes[j];
				if (!box.m_bVisible || box.m_bDraggedByUser)
				{
					continue;
				}
				switch (box.m_position)
				{
				case LegendBoxPosition.TopLeft:
				case LegendBoxPosition.LeftCenter:
				case LegendBoxPosition.BottomLeft:
				case LegendBoxPosition.GraphLeftMarginCenter:
					// Example: left span 10..110 and box width 40. Left gives 10, Center gives 60
					// - 20 = 40, and Right gives 70.
					switch (box.m_alignmentInVerticalMargin)
					{
					case AlignmentInVerticalMargin.Left:
						box.m_layoutResult.m_iX = leftStart;
						break;
					case AlignmentInVerticalMargin.Center:
						box.m_layoutResult.m_iX = leftCenter - box.m_layoutResult.Width / 2;
						break;
					case AlignmentInVerticalMargin.Right:
						box.m_layoutResult.m_iX = leftEnd - box.m_layoutResult.Width;
						break;
					}
					break;
				case LegendBoxPosition.TopRight:
				case LegendBoxPosition.RightCenter:
				case LegendBoxPosition.BottomRight:
				case LegendBoxPosition.GraphRightMarginCenter:
					switch (box.m_alignmentInVerticalMargin)
					{
					case AlignmentInVerticalMargin.Left:
						box.m_layoutResult.m_iX = rightStart;
						break;
					case AlignmentInVerticalMargin.Center:
						box.m_layoutResult.m_iX = rightCenter - box.m_layoutResult.Width / 2;
						break;
					case AlignmentInVerticalMargin.Right:
						box.m_layoutResult.m_iX = rightEnd - box.m_layoutResult.Width;
						break;
					}
					break;
				}
			}
		}

		/// <summary>
		/// Places one in-graph legend box by its position and segment. Dragged boxes and positions
		/// outside GraphTopLeft..GraphBottomRight in enum order are skipped. Top and bottom
		/// positions set X here and Y in the helpers. The two margin-centre positions only get a Y.
		/// </summary>
		private void PositionLegendBoxInGraph(LegendBoxXY legendBox)
		{
			if (legendBox.m_bDraggedByUser || legendBox.m_position < LegendBoxPosition.GraphTopLeft || LegendBoxPosition.GraphBottomRight < legendBox.m_position)
			{
				return;
			}
			GraphSegmentInfo segments = m_viewXY.m_drawRoundGsdi;
			bool autoSpace = m_viewXY.m_bAutoSpaceLegendBoxes;
			int segmentIndex = legendBox.m_iSegmentIndex;
			YAxesLayout layout = m_viewXY.m_axisLayout.m_YAxesLayout;
			// Layered views, a negative index, and stacked or segmented views whose index passes the
			// last Y axis or segment, use segment 0. This keeps the SegmentTops/SegmentBottoms
			// lookups in range.
			if (layout == YAxesLayout.Layered || segmentIndex < 0 || (layout == YAxesLayout.Stacked && m_viewXY.m_listYAxes.Count - 1 < segmentIndex)
				|| (layout == YAxesLayout.Segmented && m_viewXY.m_axisLayout.m_listYAxisSegments.Count - 1 < segmentIndex))
			{
				segmentIndex = 0;
			}
			switch (legendBox.m_position)
			{
			case LegendBoxPosition.GraphTopLeft:
				// Sits 1 px right of the left Y axes, but never left of the margin plus 1.
				// Example: axes 40.7 wide and margin 50 give max(41, 51) = 51.
				legendBox.m_layoutResult.m_iX = (int)m_fTotalWidthOfYAxesOnLeft + 1;
				if (legendBox.m_layoutResult.m_iX < m_viewXY.m_iMarginLeft + 1)
				{
					legendBox.m_layoutResult.m_iX = m_viewXY.m_iMarginLeft + 1;
				}
				PlaceLegendBoxAtSegmentTop(legendBox, segments, autoSpace, segmentIndex, layout);
				break;
			case LegendBoxPosition.GraphTopCenter:
				// Centred in the inner graph rect. The box width is halved in integers first.
				legendBox.m_layoutResult.m_iX = (int)(m_viewXY.m_drawRoundGraphRectInside.X + m_viewXY.m_drawRoundGraphRectInside.Width / 2f - legendBox.m_layoutResult.Width / 2);
				PlaceLegendBoxAtSegmentTop(legendBox, segments, autoSpace, segmentIndex, layout);
				break;
			case LegendBoxPosition.GraphTopRight:
				legendBox.m_layoutResult.m_iX = (int)(m_viewXY.m_drawRoundGraphRectInside.Right - legendBox.m_layoutResult.Width);
				PlaceLegendBoxAtSegmentTop(legendBox, segments, autoSpace, segmentIndex, layout);
				break;
			case LegendBoxPosition.GraphLeftMarginCenter:
				// Centred on the segment. Example: top 100, bottom 300 and height 40 give 200 - 20
				// = 180.
				legendBox.m_layoutResult.m_iY = (int)((segments.SegmentTops[segmentIndex] + segments.SegmentBottoms[segmentIndex]) / 2f - legendBox.m_layoutResult.Height / 2);
				break;
			case LegendBoxPosition.GraphRightMarginCenter:
				legendBox.m_layoutResult.m_iY = (int)((segments.SegmentTops[segmentIndex] + segments.SegmentBottoms[segmentIndex]) / 2f - legendBox.m_layoutResult.Height / 2);
				break;
			case LegendBoxPosition.GraphBottomLeft:
				legendBox.m_layoutResult.m_iX = (int)m_fTotalWidthOfYAxesOnLeft + 1;
				if (legendBox.m_layoutResult.m_iX < m_viewXY.m_iMarginLeft + 1)
				{
					legendBox.m_layoutResult.m_iX = m_viewXY.m_iMarginLeft + 1;
				}
				PlaceLegendBoxAtSegmentBottom(legendBox, segments, autoSpace, segmentIndex, layout);
				break;
			case LegendBoxPosition.GraphBottomCenter:
				legendBox.m_layoutResult.m_iX = (int)(m_viewXY.m_drawRoundGraphRectInside.X + m_viewXY.m_drawRoundGraphRectInside.Width / 2f - legendBox.m_layoutResult.Width / 2);
				PlaceLegendBoxAtSegmentBottom(legendBox, segments, autoSpace, segmentIndex, layout);
				break;
			case LegendBoxPosition.GraphBottomRight:
				legendBox.m_layoutResult.m_iX = (int)(m_viewXY.m_drawRoundGraphRectInside.Right - legendBox.m_layoutResult.Width);
				PlaceLegendBoxAtSegmentBottom(legendBox, segments, autoSpace, segmentIndex, layout);
				break;
			}
		}

		/// <summary>
		/// Sets Y from the top of the chosen segment.
		/// </summary>
		private void PlaceLegendBoxAtSegmentTop(LegendBoxXY legendBox, GraphSegmentInfo segments, bool autoSpace, int segmentIndex, YAxesLayout layout)
		{
			legendBox.m_layoutResult.m_iY = (int)segments.SegmentTops[segmentIndex];
			if (autoSpace)
			{
				// With auto spacing, the box moves up into the gap above the segment. Example: top
				// 200, height 30, gap 10 and border 1 give 200 - 36 = 164. For layered views or
				// segment 0, half the gap is added back.
				legendBox.m_layoutResult.m_iY -= legendBox.m_layoutResult.Height + m_viewXY.m_axisLayout.m_iSegmentsGap / 2 + legendBox.m_iBorderWidth;
				if (layout == YAxesLayout.Layered || segmentIndex == 0)
				{
					legendBox.m_layoutResult.m_iY += m_viewXY.m_axisLayout.m_iSegmentsGap / 2;
				}
			}
			else if (segmentIndex == 0)
			{
				// Without auto spacing, the first segment's box moves 1 px down off the top line.
				legendBox.m_layoutResult.m_iY++;
			}
			// Near alignment, outside layered views, moves the box down by its border, and by
			// another half gap past the first segment.
			if (legendBox.m_alignmentInSegmentGap == AlignmentInSegmentGap.Near && layout != YAxesLayout.Layered)
			{
				legendBox.m_layoutResult.m_iY += legendBox.m_iBorderWidth;
				if (0 < legendBox.m_iSegmentIndex)
				{
					legendBox.m_layoutResult.m_iY += m_viewXY.m_axisLayout.m_iSegmentsGap / 2;
				}
			}
		}

		/// <summary>
		/// Sets Y from the bottom of the chosen segment.
		/// </summary>
		private void PlaceLegendBoxAtSegmentBottom(LegendBoxXY legendBox, GraphSegmentInfo segments, bool autoSpace, int segmentIndex, YAxesLayout layout)
		{
			legendBox.m_layoutResult.m_iY = (int)segments.SegmentBottoms[segmentIndex];
			if (autoSpace)
			{
				// With auto spacing, the box starts below the segment by half the gap plus its
				// border.
				legendBox.m_layoutResult.m_iY += m_viewXY.m_axisLayout.m_iSegmentsGap / 2 + legendBox.m_iBorderWidth;
				if (layout != YAxesLayout.Layered)
				{
					// Near alignment takes the same amount back, so the box starts right at the
					// segment bottom. Otherwise the last segment or axis takes back only half the
					// gap.
					if (legendBox.m_alignmentInSegmentGap == AlignmentInSegmentGap.Near)
					{
						legendBox.m_layoutResult.m_iY -= m_viewXY.m_axisLayout.m_iSegmentsGap / 2 + legendBox.m_iBorderWidth;
					}
					else if ((layout == YAxesLayout.Segmented && legendBox.m_iSegmentIndex == m_viewXY.m_axisLayout.m_listYAxisSegments.Count - 1) || (layout == YAxesLayout.Stacked && legendBox.m_iSegmentIndex == m_viewXY.m_listYAxes.Count - 1))
					{
						legendBox.m_layoutResult.m_iY -= m_viewXY.m_axisLayout.m_iSegmentsGap / 2;
					}
				}
				else
				{
					legendBox.m_layoutResult.m_iY -= m_viewXY.m_axisLayout.m_iSegmentsGap / 2;
				}
			}
			else
			{
				// Without auto spacing, the box is raised by its height so it ends at the segment
				// bottom. For the last Y-axis index outside layered views it goes 1 px higher.
				legendBox.m_layoutResult.m_iY -= legendBox.m_iHeight;
				if (layout != YAxesLayout.Layered && segmentIndex == m_viewXY.m_listYAxes.Count - 1)
				{
					legendBox.m_layoutResult.m_iY--;
				}
			}
		}

		/// <summary>
		/// Lays out one legend item in row and column. Positions run checkbox, then icon, then
		/// text, each followed by a 4 px step. offset is written only when skipOffset is false, and
		/// otherwise keeps the caller's value.
		/// </summary>
		private static void amxld(ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase legendBox, int x, int y, int padding, int scrollX, int scrollY, int row, int column, int rowHeight, int columnWidth, int itemHeight, bool skipOffset, bool iconHidden, out int textX, out int textY, out int checkboxX, out int checkboxY, out int iconX, out int iconY, out int cellX, out int cellY, ref PointInt offset)
		{
			// Example: x 10, padding 4, column 1, width 100, no scroll gives checkboxX 114. A 12
			// px checkbox then puts iconX at 130, and a 16 px icon puts textX at 150.
			checkboxX = x + padding + column * columnWidth - scrollX;
			if (legendBox.muegx())
			{
				// When muegx() (categorized) is true, content shifts 8 px right. offset.X gets the same 8 below.
				checkboxX += 8;
			}
			iconX = checkboxX;
			if (legendBox.m_bShowCheckboxes)
			{
				iconX += legendBox.m_iLegendBoxCheckBoxSize + 4;
			}
			textX = iconX;
			if (legendBox.m_bShowIcons)
			{
				textX += legendBox.m_iIconSizeWidth + 4;
			}
			// Example: y 20, padding 4, row 2, height 18 gives textY 62. An item height of 10
			// below the 12 px checkbox adds 1, which makes 63.
			textY = y + padding + row * rowHeight - scrollY + 2;
			if (skipOffset)
			{
				textY += 2;
			}
			if (legendBox.m_bShowCheckboxes && itemHeight < legendBox.m_iLegendBoxCheckBoxSize)
			{
				textY += (legendBox.m_iLegendBoxCheckBoxSize - itemHeight) / 2;
			}
			// Centres the checkbox on the text line less 4: 63 + 5 - 6 - 4 = 58. iconY is 6 lower,
			// at 64.
			checkboxY = textY + itemHeight / 2 - legendBox.m_iLegendBoxCheckBoxSize / 2 - 4;
			iconY = checkboxY + legendBox.m_iLegendBoxCheckBoxSize / 2;
			// The cell corner leaves out padding: 110, 56 in the example.
			cellX = x + column * columnWidth - scrollX;
			cellY = y + row * rowHeight - scrollY;
			if (!skipOffset)
			{
				if (legendBox.m_bShowCheckboxes && legendBox.m_bShowIcons)
				{
					// With both shown, the X offset is the checkbox-to-text distance: 36 in the
					// example. Y gets textY - checkboxY + padding when the item is shorter than
					// the checkbox, which is 5 + 4 = 9.
					offset = new PointInt(textX - checkboxX, ((itemHeight < legendBox.m_iLegendBoxCheckBoxSize) ? (textY - checkboxY + padding) : padding));
					if (iconHidden)
					{
						// iconHidden narrows only the offset. textX still leaves room for the
						// icon.
						offset.X -= legendBox.m_iIconSizeWidth;
					}
				}
				else if (legendBox.m_bShowCheckboxes && !legendBox.m_bShowIcons)
				{
					offset = new PointInt(textX - checkboxX + 4, (itemHeight < legendBox.m_iLegendBoxCheckBoxSize) ? (textY - checkboxY + padding) : padding);
				}
				else if (!legendBox.m_bShowCheckboxes && legendBox.m_bShowIcons)
				{
					// Icons without checkboxes use a plain padding offset for the Vertical and
					// HorizontalRowSpan layouts.
					if (legendBox.m_layout == LegendBoxLayout.Vertical || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
					{
						offset = new PointInt(padding, padding);
					}
					else
					{
						offset = new PointInt(textX - iconX, padding);
					}
				}
				else
				{
					offset = new PointInt(padding, padding);
				}
				if (legendBox.muegx())
				{
					offset.X += 8;
				}
			}
		}

		/// <summary>
		/// Variant of amxld in which iconHidden also takes the icon out of the text position. Here
		/// skipOffset moves the text 4 px down instead of 2, and the offsets differ. Without
		/// checkboxes or icons the X offset is a fixed 8 rather than the padding.
		/// </summary>
		private static void amxle(ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase legendBox, int x, int y, int padding, int scrollX, int scrollY, int row, int column, int rowHeight, int columnWidth, int itemHeight, bool skipOffset, bool iconHidden, out int textX, out int textY, out int checkboxX, out int checkboxY, out int iconX, out int iconY, out int cellX, out int cellY, ref PointInt offset)
		{
			// An icon counts as shown only when icons are enabled and not hidden for this item.
			bool showIcons = legendBox.m_bShowIcons && !iconHidden;
			checkboxX = x + padding + column * columnWidth - scrollX;
			if (legendBox.muegx())
			{
				checkboxX += 8;
			}
			iconX = checkboxX;
			if (legendBox.m_bShowCheckboxes)
			{
				iconX += legendBox.m_iLegendBoxCheckBoxSize + 4;
			}
			textX = iconX;
			if (showIcons)
			{
				textX += legendBox.m_iIconSizeWidth + 4;
			}
			textY = y + padding + row * rowHeight - scrollY + 2;
			if (skipOffset)
			{
				textY += 4;
			}
			if (legendBox.m_bShowCheckboxes && itemHeight < legendBox.m_iLegendBoxCheckBoxSize)
			{
				textY += (legendBox.m_iLegendBoxCheckBoxSize - itemHeight) / 2;
			}
			checkboxY = textY + itemHeight / 2 - legendBox.m_iLegendBoxCheckBoxSize / 2 - 4;
			iconY = checkboxY + legendBox.m_iLegendBoxCheckBoxSize / 2;
			cellX = x + column * columnWidth - scrollX;
			cellY = y + row * rowHeight - scrollY;
			if (!skipOffset)
			{
				if (legendBox.m_bShowCheckboxes && showIcons)
				{
					offset = new PointInt(textX - checkboxX, ((itemHeight < legendBox.m_iLegendBoxCheckBoxSize) ? (textY - checkboxY + padding) : padding));
				}
				else if (legendBox.m_bShowCheckboxes && !showIcons)
				{
					// The checkbox-only offset adds 8, against 4 in amxld.
					offset = new PointInt(textX - checkboxX + 8, (itemHeight < legendBox.m_iLegendBoxCheckBoxSize) ? (textY - checkboxY + padding) : padding);
				}
				else if (!legendBox.m_bShowCheckboxes && showIcons)
				{
					// The icon-only offset spans padding plus icon width plus 4, whatever the
					// layout.
					offset = new PointInt(4 + padding + legendBox.m_iIconSizeWidth, padding);
				}
				else
				{
					offset = new PointInt(8, padding);
				}
				if (legendBox.muegx())
				{
					offset.X += 8;
				}
			}
		}
	}
}
