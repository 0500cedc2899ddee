using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using ElvaRo;
using ElvaRo.Common;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.Licensing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Maps;
using ElvaRo.WPF.BindableCharting.Views;
using Microsoft.Win32;

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Class to create control that draws the chart.
	/// </summary>
	public sealed partial class LightningChart : System.Windows.Controls.ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		#region Non-viewXY Annotation rendering

		// Fills, borders, text and nibs for annotations. This is used for 3D and polar charts.
		private void RenderNonViewXYAnnotationFillBorderTextAndNibs(AnnotationBase annotation, List<BatchTextDrawItem> listAnnotationTexts)
		{
			// Passed as the highlight gradient position to each nib routine, which takes it as a
			// double; the same value is used for target, rotation, resize and anchor nibs.
			const float fNibAlpha = 50;

			DrawData ddArrowBeginTip0 = annotation.m_ddArrowBeginTip0;
			DrawData ddArrowEndTip0 = annotation.m_ddArrowEndTip0;

			DrawData ddBorder0 = annotation.m_ddBorder0;
			DrawData ddBorderFill0 = annotation.m_ddBorderFill0;
			DrawData ddFillStencil0 = annotation.m_ddFillStencil0;
			DrawData ddSelectedStateTargetNib0 = annotation.m_ddSelectedStateTargetNib0;
			DrawData ddSelectedStateRotationNib0 = annotation.m_ddSelectedStateRotationNib0;
			DrawData ddSelectedStateAnchorNib0 = annotation.m_ddSelectedStateAnchorNib0;
			DrawData[] aSelectedStateResizeNibsDD0 = annotation.m_aSelectedStateResizeNibsDD0;

			PointFloat pnRenderLocationCoord0 = annotation.m_pnRenderLocationCoord0.ToChartType();
			SizeFloat renderFillSize0 = annotation.m_renderFillSize0.ToChartType();
			PointFloat pnTextLocation0 = annotation.m_pnTextLocation0.ToChartType();
			PointFloat pnTextAnchor0 = annotation.m_pnTextAnchor0.ToChartType();

			bool bAnyBorder = ddBorder0 != null && annotation.m_bBorderVisible && annotation.m_style != AnnotationStyle.Arrow;
			bool bAnyFill = (ddFillStencil0 != null) && annotation.IsFilledStyle();
			bool bAnyShadow = annotation.m_shadow.m_bVisible && annotation.m_ddShadowFillStencil0 != null && annotation.m_style != AnnotationStyle.Arrow;


			// Shadow ////////////////////////////////////////////////////////////////////////////////
			if(bAnyShadow)
			{
				// If borders will not be drawn, plot target must be anti-aliased when rendering shadow.
				if(!bAnyBorder) m_rd.EnableAntiAlias(true);

				// The stencil is cleared before marking the shadow shape so that marks left from
				// an earlier annotation cannot let the shadow fill leak outside this shape.
				m_rd.ClearStencil(m_colorStencilClear, 0);
				var dd = annotation.m_ddShadowFillStencil0;
				m_rd.DrawDataAsStencil(dd);
				// The shadow rectangle is the fill rectangle centred on the render location,
				// shifted by the shadow offset. For example, location (100, 80), size 40×20 and
				// offset (3, 3) give a rectangle at (83, 73) of size 40×20.
				RectangleRD rcfDest = new RectangleRD(pnRenderLocationCoord0.X - (renderFillSize0.Width / 2.0f) + annotation.m_shadow.m_offset.m_iX, pnRenderLocationCoord0.Y - (renderFillSize0.Height / 2.0f) + annotation.m_shadow.m_offset.m_iY, renderFillSize0.Width, renderFillSize0.Height);
				Fill fill = new Fill(null);
				fill.m_color = annotation.m_shadow.m_color;
				fill.m_enumGradientFillType = GradientFill.Solid;
				// The same fill anchor and angle as the main fill are used, so the shadow rotates
				// together with the annotation.
				DrawRectFillRotatedBordered(rcfDest, annotation.m_pnRenderFillAnchor, fill, false, RectangleRD.Empty, annotation.m_dAngle, BorderType.None, 0, ColorRD.Transparent, ColorRD.Transparent, true);
				m_rd.DisableStencil();

				// Restore anti-aliasing status ( = off ).
				m_rd.EnableAntiAlias(false);

				// Dispose of temporary shadow fill object.
				fill.Dispose();
			}
			#region Arrow
			var ddArrowLineDrawData = annotation.m_ddArrowLineDrawData0;
			if (ddArrowLineDrawData != null && annotation.IsArrowStyled())
			{
				// The arrow line follows its own line style for anti-aliasing, and that style is
				// independent of the border style.
				bool bAlpha = (annotation.m_lineStyleArrow.m_enumAntiAliasing != LineAntialias.None);
				if(bAlpha) m_rd.EnableAntiAlias(true);

				// If line is within the filled shape, stencil out fill piece that are overlapping.
				if(bAnyFill)
				{
					// The chart fill stencil is marked first and then the annotation fill shape is
					// cleared from it. The arrow therefore draws everywhere except over this
					// annotation's own fill, which is painted afterwards and would otherwise
					// overlap the line.
					m_rd.ClearStencil(m_colorStencilClear, 0);
					m_rd.DrawDataAsStencil(m_ddFillChartStencil);
					m_rd.ClearDataFromStencil(ddFillStencil0);
				}

				// The tips are drawn after the line, under the same stencil and anti-alias state,
				// so that they sit on top of the line end.
				m_rd.DrawWithDrawData(annotation.m_ddArrowLineDrawData0);

				if (ddArrowBeginTip0 != null)
					m_rd.DrawWithDrawData(ddArrowBeginTip0);
				if (ddArrowEndTip0 != null)
					m_rd.DrawWithDrawData(ddArrowEndTip0);

				// The stencil is disabled only when it was set up above, which keeps the enable
				// and disable calls paired.
				if (bAnyFill) m_rd.DisableStencil();
				if(bAlpha) m_rd.EnableAntiAlias(false); // Restore anti-aliasing status ( = off ).
			}
			#endregion
			// Fill //////////////////////////////////////////////////////////////////////////////////
			if (bAnyFill)
			{
				// If annotation border is hidden, border anti-aliasing is not normal or bitmap smoothing is used,
				// apply antialiasing to the filling to get a nicer looking contour around the filling.
				if(!annotation.m_bBorderVisible ||
					(annotation.m_lineStyleBorder.m_enumAntiAliasing != LineAntialias.Normal) ||
					(annotation.m_fill.m_bitmapSmoothingFilter!=0) ) m_rd.EnableAntiAlias(true);

				// From here on the stencil limits the fill image to the fill shape and, for
				// rounded styles, to the integrated border shape. Without it the rectangular fill
				// would spill outside the annotation.
				m_rd.ClearStencil(m_colorStencilClear, 0);

				// All areas that either;
				// 1. would overlap with borders
				// 2. or would end up outside annotations border
				// must be removed.

				// Mark filling area with stencil:
				m_rd.DrawDataAsStencil(ddFillStencil0);
				// Mark also the integrated border shape of rounded styles (if available).
				if(ddBorderFill0 != null)
				{
					// The border fill data is added to the stencil only for the three rounded
					// styles. For the other styles it is left out even when present.
					if(annotation.m_style == AnnotationStyle.RoundedCallout
						|| annotation.m_style == AnnotationStyle.RoundedRectangle
						|| annotation.m_style == AnnotationStyle.RoundedRectangleArrow)
					{
						m_rd.DrawDataAsStencil(ddBorderFill0);
					}
				}
					
				// Disable anti-aliasing to prevent bluring of rendered fill image edges.
				if(bAnyBorder == false || annotation.m_fill.m_bitmapSmoothingFilter==0)
					m_rd.EnableAntiAlias(false);

				// This is the unshifted counterpart of the shadow rectangle, centred on the render
				// location. The highlight pass below reuses it, so both cover the same area.
				RectangleRD rcfDest = new RectangleRD(pnRenderLocationCoord0.X - (renderFillSize0.Width / 2.0f), pnRenderLocationCoord0.Y - (renderFillSize0.Height / 2.0f), renderFillSize0.Width, renderFillSize0.Height);
				DrawRectFillRotatedBordered(rcfDest, annotation.m_pnRenderFillAnchor, annotation.m_fill, false, RectangleRD.Empty, annotation.m_dAngle, BorderType.None, 0, ColorRD.Transparent, ColorRD.Transparent, true);

				// Check for mouse highlighting.
				if ((annotation.m_interactionState != UserInteractiveObject.InteractionState.None && annotation.m_bSelected) || annotation.m_bForceHighlight)
				{
					// Draw higlighting over the annotation, filling fill area.
					if (annotation.m_mouseHighlight == Highlight.Blink || annotation.m_mouseHighlight == Highlight.Simple)
					{
						// The initial value covers any highlight mode other than Blink and Simple,
						// although this block is entered only for those two.
						ColorRD eveCurrentGradient = DefaultColors.SimpleHighlightGradient.ToColorRD();
						if (annotation.m_mouseHighlight == Highlight.Blink)
						{
							eveCurrentGradient = m_colorBlinkGradient;
							// Each blink-highlighted item raises the active effect count, which
							// signals that animated effects are in progress.
							m_iActiveEffectCount++;
						}
						else if (annotation.m_mouseHighlight == Highlight.Simple)
							eveCurrentGradient = DefaultColors.SimpleHighlightGradient.ToColorRD();

						// Fill the filling area with the highlight.
						Fill fill = new Fill(null);
						// An alpha of 100 out of 255 is about 39 percent, so the fill stays
						// visible underneath.
						fill.m_color = ColorRD.FromArgb(100, eveCurrentGradient); // Set alpha to 38%
						fill.m_enumStyle = RectFillStyle.ColorOnly;
						fill.m_enumGradientFillType = GradientFill.Solid;
						// Do not apply optimization when filling higlighting effect color!
						// Optimization stretches the color badly, as color doesn't really use the area given to it.
						DrawRectFillRotatedBordered(rcfDest, annotation.m_pnRenderFillAnchor, fill, false, RectangleRD.Empty, annotation.m_dAngle, BorderType.None, 0, ColorRD.Transparent, ColorRD.Transparent, true);

						// Dispose of temporary fill object.
						fill.Dispose();
						// The local reference is cleared after disposal so the disposed fill
						// cannot be used again later in this block.
						fill = null;
					}
				}

				// This disable pairs with the ClearStencil call at the start of the fill block.
				// The highlight must be drawn before it so that the highlight is clipped to the
				// same shape.
				m_rd.DisableStencil();
			}

			// The sequence of clearing the borders and label must be in that order.
			if (bAnyBorder)
			{
				// If necessary, fix line end joints by rendering them as anti-aliased.
				bool bAlpha =  (annotation.m_lineStyleBorder.m_enumAntiAliasing != LineAntialias.None);
				// Anti-aliasing is toggled only when the border line style asks for it, and it is
				// restored before the text is drawn.
				if(bAlpha) m_rd.EnableAntiAlias(true);

				// Render borders with the customized draw routine (can use GradientBack).
				DrawAnnotationBorder(0, annotation, ddBorder0);

				// Dispose of border is not longer needed.
				ddBorder0 = null;

				// Restore anti-aliasing status ( = off ).
				if(bAlpha) m_rd.EnableAntiAlias(false);
			}

			// Text //////////////////////////////////////////////////////////////////////////////////
			if(annotation.m_textStyle.m_bVisible)
			{
				// The per-annotation batch is cleared before the title is drawn, so texts from the
				// previous frame are not appended to the shared list again.
				annotation.m_listBatchTexts.Clear();

				// Render the annotation passing information about which string collection
				// will be used to render this text.
				DrawAnnotationTitleAndShadow(annotation, pnTextLocation0.ToRenderingType(), pnTextAnchor0.ToRenderingType());

				// If layer grouping is being done and layer isn't empty (has contents), add to batch.
				if(annotation.m_bLayerGrouping)
					listAnnotationTexts.AddRange(annotation.m_listBatchTexts);
			}

			// Finalize the annotation after each underlying layer has been drawn. Nibs
			// must be drawn after all layers have been drawn to make them visible over the layers.
			// Following nibs may exist:
			// 1. Selected state target nib, if annotation is in editor state.
			// 2. Selected state rotation nib, if annotation is in editor state.
			// 3. Selected state resize nibs, if annotation is in editor state and has resize nibs.
			// 4. Selected state anchor nib, if annotation is in editor state.
			// If any of them is everlapping another one, then the GUI is nearly unusable to
			// operate the annotation. That is why they must be located in a way that
			// none of them overlaps.
			if (annotation.m_bSelected || annotation.m_eMouseOverState != AnnotationBase.MouseOverState.None)
			{
				// Nibs are always drawn anti-aliased, whatever the annotation's own line settings
				// are. They come last so that they stay on top of fill, border and text.
				m_rd.EnableAntiAlias(true);
				if (ddSelectedStateTargetNib0 != null)
					RenderAnnotationTargetNib(annotation, ref ddSelectedStateTargetNib0, fNibAlpha);

				// This call is made even when the rotation nib data is null, because the callee
				// checks both the rotation nib and the resize array for null itself.
				RenderAnnotationRotationAndResizeNibs(annotation, ref ddSelectedStateRotationNib0, aSelectedStateResizeNibsDD0, fNibAlpha);

				if (ddSelectedStateAnchorNib0 != null)
					RenderAnnotationAnchorNib(annotation, ref ddSelectedStateAnchorNib0, fNibAlpha);
				m_rd.EnableAntiAlias(false);
			}
		}

		/// <summary>
		/// The sweep page index chooses between the border rectangle of page 0 and that of page 1.
		/// It matters only on the gradient path, which is taken when the border colour is not fully
		/// opaque.
		/// </summary>
		private void DrawAnnotationBorder(Int32 sweepPageIndex, 
			AnnotationBase annotation, DrawData ddBorder, DrawData ddClearedAreas = null)
		{
			// Color coded fill assumes 255 alpha for borderer
			if (annotation.m_lineStyleBorder.m_color.A == 255)
			{
				// Cleared areas are optional. When they are given, the border is drawn through a
				// stencil with those areas removed; when they are not, it is drawn directly.
				if (ddClearedAreas != null)
				{
					m_rd.ClearStencil(this.m_colorStencilClear, 0);
					m_rd.DrawDataAsStencil(ddBorder);
					m_rd.ClearDataFromStencil(ddClearedAreas);
				}

				// Render normal borders.
				m_rd.DrawWithDrawData(ddBorder);

				// Restore stencil as loaded (=clear all stencil markings)
				if (ddClearedAreas != null) m_rd.DisableStencil();
			}
			else
			{
				// Render colorcoded borders.

				// Prepare StencilSweaper for rendering color coded borders.
				// Mark the target area.
				m_rd.ClearStencil(this.m_colorStencilClear, 0);
				// On this path the border shape serves only as a mask. A gradient fill painted
				// over its bounding rectangle supplies the visible colour.
				m_rd.DrawDataAsStencil(ddBorder);

				// Stencil out cerain areas, if necessary.
				// Erace border stencil where necessary.
				if (ddClearedAreas != null)
					m_rd.ClearDataFromStencil(ddClearedAreas);

				// Prepare the target rectangle to add line specific colors to rendered color gradient.
				RectangleRD rcfBorderGradient;
				// Any index other than 0 uses the page 1 rectangle.
				if (sweepPageIndex == 0)
					rcfBorderGradient = annotation.m_rectBorder0;
				else
					rcfBorderGradient = annotation.m_rectBorder1;

				// Draw the color gradient to the stencil markled sweeper piece.
				annotation.m_fillBorder.m_color = annotation.m_lineStyleBorder.m_color;
				// The anchor is placed at the centre and the angle is 0, so the gradient is not
				// rotated. The border colour is copied into the border fill on every call, so
				// later changes to the line colour take effect.
				DrawRectFillRotatedBordered(rcfBorderGradient, (new PointFloat(0.5f, 0.5f)).ToRenderingType(), annotation.m_fillBorder, false, RectangleRD.Empty, 0, BorderType.None, 0, ColorRD.Transparent, ColorRD.Transparent, true);

				// Restore StencilSweaper to initial state.
				m_rd.DisableStencil();
			}
		}

		/// <summary>
		/// If any of the three nibs is overlapped by the other, then the whole GUI for manipulating 
		/// the annotation is unusable. That is why the three nibs must be rendered so that 
		/// none of them overlaps.
		/// </summary>
		private void RenderAnnotationRotationAndResizeNibs(AnnotationBase annotation, 
			ref DrawData ddSelectedStateRotationNib, DrawData[] aSelectedStateResizeNibsDD, double cdHighLightGradientPosition)
		{
			// Each nib is drawn either in a temporary highlighted copy or in its original form,
			// never both. The highlighted copy is disposed straight after drawing.
			if (ddSelectedStateRotationNib != null)
			{
				DrawData ddSelectedStateRotationNib_highlighted = null;
				// The rotation nib is highlighted while the user is rotating or while the mouse is
				// over it. Any other highlight mode leaves it drawn normally.
				if (annotation.m_eSelectedState == AnnotationBase.SelectedState.Rotating
					|| annotation.m_eMouseOverState == AnnotationBase.MouseOverState.RotateNib)
				{
					if(annotation.m_mouseHighlight == Highlight.Simple)
						ddSelectedStateRotationNib_highlighted = m_rd.MakeHighlightedTriangleDrawData(ddSelectedStateRotationNib, DefaultColors.SimpleHighlightGradient.ToColorRD(), cdHighLightGradientPosition);
					else if (annotation.m_mouseHighlight == Highlight.Blink)
					{
						ddSelectedStateRotationNib_highlighted = m_rd.MakeHighlightedTriangleDrawData(ddSelectedStateRotationNib, m_colorBlinkGradient, cdHighLightGradientPosition);
						m_iActiveEffectCount++;
					}
				}
				if (ddSelectedStateRotationNib_highlighted != null)
				{
					m_rd.DrawWithDrawData(ddSelectedStateRotationNib_highlighted);
					DrawData.Dispose(ddSelectedStateRotationNib_highlighted);
				}
				else
				{
					m_rd.DrawWithDrawData(ddSelectedStateRotationNib);
					// Only the caller's reference is cleared here. The annotation still holds its
					// own drawing data for this nib.
					ddSelectedStateRotationNib = null;
				}
			}
			// Every resize nib is highlighted while resizing is in progress. Otherwise only the
			// nib whose index matches the mouse-over index is highlighted, so the counter must
			// advance in step with the array order.
			if (aSelectedStateResizeNibsDD != null)
			{
				Int32 i = 0;
				foreach (DrawData ddSelectedStateResizeNib in aSelectedStateResizeNibsDD) // For each selected state resize nib.
				{
					DrawData ddSelectedStateResizeNib_highlighted = null;
					if (annotation.m_eSelectedState == AnnotationBase.SelectedState.Resizing
						|| (annotation.m_iMouseOverResizeNibIndex == i
						&& annotation.m_eMouseOverState == AnnotationBase.MouseOverState.ResizeNib))
					{
						if(annotation.m_mouseHighlight == Highlight.Simple)
							ddSelectedStateResizeNib_highlighted = m_rd.MakeHighlightedTriangleDrawData(ddSelectedStateResizeNib, DefaultColors.SimpleHighlightGradient.ToColorRD(), cdHighLightGradientPosition);
						else if (annotation.m_mouseHighlight == Highlight.Blink)
						{
							ddSelectedStateResizeNib_highlighted = m_rd.MakeHighlightedTriangleDrawData(ddSelectedStateResizeNib, m_colorBlinkGradient, cdHighLightGradientPosition);
							m_iActiveEffectCount++;
						}
					}
					if (ddSelectedStateResizeNib_highlighted != null)
					{
						m_rd.DrawWithDrawData(ddSelectedStateResizeNib_highlighted);
						ddSelectedStateResizeNib_highlighted.Dispose();
					}
					else
						m_rd.DrawWithDrawData(ddSelectedStateResizeNib);
					i++;
				}
			}
		}

		/// <summary>
		/// This follows the same highlight rule as the rotation nib, but uses the moving-target
		/// state and the target-nib mouse-over state.
		/// </summary>
		private void RenderAnnotationTargetNib(AnnotationBase annotation, ref DrawData ddSelectedStateTargetNib, double cdHighLightGradientPosition)
		{
			DrawData ddSelectedStateTargetNib_highlighted = null;
			if (annotation.m_eSelectedState == AnnotationBase.SelectedState.MovingTarget
				|| annotation.m_eMouseOverState == AnnotationBase.MouseOverState.TargetNib)
			{
				if(annotation.m_mouseHighlight == Highlight.Simple)
					ddSelectedStateTargetNib_highlighted = m_rd.MakeHighlightedTriangleDrawData(ddSelectedStateTargetNib, DefaultColors.SimpleHighlightGradient.ToColorRD(), cdHighLightGradientPosition);
				else if (annotation.m_mouseHighlight == Highlight.Blink)
				{
					ddSelectedStateTargetNib_highlighted = m_rd.MakeHighlightedTriangleDrawData(ddSelectedStateTargetNib, m_colorBlinkGradient, cdHighLightGradientPosition);
					m_iActiveEffectCount++;
				}
			}
			if (ddSelectedStateTargetNib_highlighted != null)
			{
				m_rd.DrawWithDrawData(ddSelectedStateTargetNib_highlighted);
				DrawData.Dispose(ddSelectedStateTargetNib_highlighted);
			}
			else
				m_rd.DrawWithDrawData(ddSelectedStateTargetNib);
		}

		/// <summary>
		/// This follows the same highlight rule as the rotation nib, but uses the anchor-adjusting
		/// state and the anchor-nib mouse-over state.
		/// </summary>
		private void RenderAnnotationAnchorNib(AnnotationBase annotation, ref DrawData ddSelectedStateAnchorNib, double cdHighLightGradientPosition)
		{
			DrawData ddSelectedStateAnchorNib_highlighted = null;
			if (annotation.m_eSelectedState == AnnotationBase.SelectedState.AdjustingAnchor
				|| annotation.m_eMouseOverState == AnnotationBase.MouseOverState.AnchorNib)
			{
				if(annotation.m_mouseHighlight == Highlight.Simple)
					ddSelectedStateAnchorNib_highlighted = m_rd.MakeHighlightedTriangleDrawData(ddSelectedStateAnchorNib, DefaultColors.SimpleHighlightGradient.ToColorRD(), cdHighLightGradientPosition);
				else if (annotation.m_mouseHighlight == Highlight.Blink)
				{
					ddSelectedStateAnchorNib_highlighted = m_rd.MakeHighlightedTriangleDrawData(ddSelectedStateAnchorNib, m_colorBlinkGradient, cdHighLightGradientPosition);
					m_iActiveEffectCount++;
				}
			}
			if (ddSelectedStateAnchorNib_highlighted != null)
			{
				m_rd.DrawWithDrawData(ddSelectedStateAnchorNib_highlighted);
				DrawData.Dispose(ddSelectedStateAnchorNib_highlighted);
			}
			else
				m_rd.DrawWithDrawData(ddSelectedStateAnchorNib);
		}

		#endregion

		#region Save as File

		/// <summary>
		/// Saves chart to file, with outline size defined with 'width' and 'height'
		/// parameters.
		/// As a parameter, the 'fileName' variable must define both the location and the filename.
		/// The graphics file format is determined by the file extension.
		/// The function supports following file extensions:
		/// bmp, gif, jpg, png, tif, tiff, emf, svg, wmf
		/// </summary>
		/// <returns>
		/// The function will return TRUE only if saving path is correct and
		/// file format is supported. The function verifies the existence of the file
		/// at the end by checking if it exists.
		/// </returns>
		public bool SaveToFile(string fileName, int width, int height, bool AllowScreenCoordinateChanges = true)
		{
			return SaveToFile(fileName, null, width, height, AllowScreenCoordinateChanges);
		}

		public bool SaveToFile(string fileName)
		{
			return SaveToFile(fileName, null);
		}

		/// <summary>
		/// Restores the chart to its normal state.
		/// This must be done after saving to file using different frame dimensions is finished. 
		/// Used by LanneRen WPF version.
		/// </summary>
		internal void FinishChangedSizeRendering(int iOldWidth, int iOldHeight, Thickness oldMargin, 
			ChartUpdateTypes chartUpdateType, bool needToStartDrawTimer)
		{
			// Clearing the stored restore values marks that there is no longer any pending
			// changed-size capture to undo.
			m_changedSizeCaptureRestoreValues = null;

			m_bUpdateAutomaticMargins = true;

			ResetTitlePosition();

			// The restore steps run inside a single update bracket, so the margin and size changes
			// below trigger one refresh in EndUpdateInternal instead of several.
			BeginUpdateInternal();

			EndSaving(chartUpdateType);

			switch(m_chartType)
			{
				case ActiveView.ViewXY:
					// The axis title distances saved by PrepareChartForChangedSizeRendering are
					// copied back, which undoes any changes made during the export render.
					m_viewXY.Margins = oldMargin;
					if(m_viewXY.m_listYAxes != null)
					{
						var y_Axes = m_viewXY.m_listYAxes;
						foreach(AxisY axisY in y_Axes ?? EmptyList<AxisY>.Value)
						{
							axisY.m_title.m_iDistanceFromAxis = axisY.m_title.m_iDistanceFromAxisBackup;
						}
					}
					if(m_viewXY.m_listXAxes != null)
					{
						var x_Axes = m_viewXY.m_listXAxes;
						foreach(AxisX axisX in x_Axes ?? EmptyList<AxisX>.Value)
						{
							axisX.m_title.m_iDistanceFromAxis = axisX.m_title.m_iDistanceFromAxisBackup;
						}
					}
					break;
				case ActiveView.View3D:
					m_view3D.Margins = oldMargin;
					break;
				case ActiveView.ViewPie3D:
					m_viewPie3D.Margins = oldMargin;
					break;
				case ActiveView.ViewPolar:
					m_viewPolar.Margins = oldMargin;
					break;
				case ActiveView.ViewSmith:
					m_viewSmith.Margins = oldMargin;
					break;
				// A view type not listed here breaks into an attached debugger. Without a
				// debugger, the restore simply goes on without resetting margins.
				default: Debugger.Break();
					break;
			}
			// The exporting flag must be cleared before the control is resized back, so that the
			// resize is handled as a normal on-screen layout.
			m_bExporting = false;

			ChangeSizeWPF(iOldWidth, iOldHeight, false);

			EndUpdateInternal(true);

			// The draw timer is restarted only if it was running when the save started.
			if (needToStartDrawTimer)
				if (m_tDrawTimer != null)
					m_tDrawTimer.Start();
		}

		// Waits the time given and accounts for a following call to this method.
		// The time given may or may not be satisfied based on the previous call.
		private void WaitForLimitedFrameRateOnSave(long frameInterval)
		{
			// On the first call the stopwatch is only created and started, and no wait takes
			// place. Later calls wait for whatever part of the interval remains since that start.
			// The stopwatch is never restarted here, so once the elapsed time exceeds the
			// interval, no further waits happen.
			if (m_stopWatchSaveFrameTimeLimiter == null)
			{
				m_stopWatchSaveFrameTimeLimiter = new Stopwatch();
				m_stopWatchSaveFrameTimeLimiter.Start();
				return;
			}

			// For example, an interval of 100 ms with 30 ms elapsed gives a 70 ms sleep. With 120
			// ms elapsed the result is negative and no sleep happens.
			var waitTime = frameInterval - m_stopWatchSaveFrameTimeLimiter.ElapsedMilliseconds;

			if (0 < waitTime)
			{
				ChartTools.Sleep( (int)waitTime );
			}
		}

		// Prepares image buffers and chart for changed frame size rendering. 
		// This must be done before saving to file using different frame dimensions is started.
		// Return value is the old margin thickness variable for use in restoring.
		// Used by LanneRen WPF version.
		private Thickness PrepareChartForChangedSizeRendering(int width, int height, int oldWidth, int oldHeight, 
			bool AllowScreenCoordinateChanges,
			string fileName, TargetImageFormat imageFormat,
			out bool gdiRendering,
			out ChartUpdateTypes chartUpdateType, out bool needToStartDrawTimer)
		{
			// Setup output target GDI rendering for SVG and EMF and WMF formats
			m_bUseGDI = false;
			// All GDI output state is reset first, so a bitmap save never inherits a vector target
			// left over from an earlier save.
			m_bTriggerGDIRender = false;				// SVG and WMF saving in progress
			m_strDestinationGDIFilename = null;	// SVG and WMF
			m_destinationGDI = Destination.Form; // Screen render

			if (imageFormat == TargetImageFormat.Svg)
			{
				// Use GDI rendering for SVG
				m_bUseGDI = true;
				m_bTriggerGDIRender = true;
				m_strDestinationGDIFilename = fileName;
				// When no file name is given, for example when saving to a stream, the GDI output
				// goes to a temporary file. RenderFinishedSaveToStream deletes that file
				// afterwards.
				if (string.IsNullOrEmpty(fileName))
				{
					string tempFileName = System.IO.Path.GetTempFileName();
					m_strDestinationGDIFilename = tempFileName;
				}
				m_destinationGDI = Destination.FileSVG;
			}
			else if (imageFormat == TargetImageFormat.Emf)
			{
				// Use GDI rendering for EMF
				m_bUseGDI = true;
				m_bTriggerGDIRender = true;
				m_strDestinationGDIFilename = fileName;
				if (string.IsNullOrEmpty(fileName))
				{
					string tempFileName = System.IO.Path.GetTempFileName();
					m_strDestinationGDIFilename = tempFileName;
				}
				m_destinationGDI = Destination.FileEMF; // EMF render
			}
			else if (imageFormat == TargetImageFormat.Wmf)
			{
				// Use GDI rendering for WMF
				m_bUseGDI = true;
				m_bTriggerGDIRender = true;
				m_strDestinationGDIFilename = fileName;
				if (string.IsNullOrEmpty(fileName))
				{
					string tempFileName = System.IO.Path.GetTempFileName();
					m_strDestinationGDIFilename = tempFileName;
				}
				m_destinationGDI = Destination.FileWMF; // WMF render
			}

			gdiRendering = m_bUseGDI;

			// This may sleep to respect a limited frame rate, and it forces the update type to
			// synchronous for the rest of the save. The original type is returned so it can be
			// restored later.
			WaitFrameLimit(out chartUpdateType);

			// Stop current rendering operation if temporarily on.
			// After finishing save operation, the drawing is continued again, if needed.
			needToStartDrawTimer = false;
			m_bWaitingForRefresh = false;
			m_bWaitingForFrame = false;
			m_bExporting = true;
			// The draw timer is stopped so that no timed frame can run during the capture render;
			// whether it was running is reported back for the restore.
			if (ChartTools.IsTimerEnabled(m_tDrawTimer))
			{
				needToStartDrawTimer = true;
				m_tDrawTimer.Stop();
			}

			// Reset the event that frame rendering has finished.
			if (m_eventWaitForRenderToFinish == null)
			{
				m_eventWaitForRenderToFinish = new ManualResetEvent(false);
			}
			// The wait event is reused between saves and has to be reset, or else an earlier Set
			// would make the next wait return at once.
			m_eventWaitForRenderToFinish.Reset();

			// This is the ratio of the export size to the screen size. For example, saving a
			// 800×600 chart at 1600×1200 gives (2, 2). An old size of zero would divide by zero
			// and produce infinity.
			m_pfGdiLocationFactor = AllowScreenCoordinateChanges ? 
				new PointFloat((float)width/(float)oldWidth, (float)height/(float)oldHeight) : new PointFloat(1f, 1f);

			Thickness oldMargin = new Thickness();

			ViewBase _view = null;

			switch (m_chartType)
			{
				case ActiveView.ViewXY:
					_view = m_viewXY;
					break;
				case ActiveView.ViewPolar:
					_view = m_viewPolar;
					break;
				case ActiveView.ViewSmith:
					_view = m_viewSmith;
					break;
				case ActiveView.View3D:
					_view = m_view3D;
					break;
				case ActiveView.ViewPie3D:
					_view = m_viewPie3D;
					break;
			}

			if (_view != null)
			{
				oldMargin = _view.Margins;

				// The counter is raised around the assignment so that setting the margins does not
				// start a refresh of its own.
				m_iBeginEndUpdateCount++;
				_view.Margins = new Thickness(oldMargin.Left, oldMargin.Top, oldMargin.Right, oldMargin.Bottom);
				m_iBeginEndUpdateCount--;
			}

			if (m_chartType == ActiveView.ViewXY)
			{
				var y_Axes = m_viewXY.m_listYAxes;
				foreach (AxisY axisY in y_Axes ?? EmptyList<AxisY>.Value)
				{
					// Each axis title distance is backed up here, because the export layout may
					// change it. FinishChangedSizeRendering restores it.
					axisY.m_title.m_iDistanceFromAxisBackup = axisY.m_title.m_iDistanceFromAxis;
				}

				var x_Axes = m_viewXY.m_listXAxes;
				foreach (AxisX axisX in x_Axes ?? EmptyList<AxisX>.Value)
				{
					axisX.m_title.m_iDistanceFromAxisBackup = axisX.m_title.m_iDistanceFromAxis;
				}
			}

			// Set the capture image flag so that next frame is saved to the image.
			m_bCaptureImage = true;

			ResetTitlePosition();

			// Free all renderings.
			FreeAllDrawData(false);

			return oldMargin;
		}

		private void WaitFrameLimit(out ChartUpdateTypes chartUpdateType)
		{
			// Gets the interval and validates the license.
			int machineID;
			// Reads the machine ID, which is used together with the license status below.
			CheckLicense(out machineID);
			var licenseStatus = m_license != null ? m_license.Status : (int)ElvaRo.Licensing.LicenseProtected.Ok;

			chartUpdateType = ChartUpdateTypes.Sync;
			long renderFrameInterval = 0;

			if (m_renderOptions != null)
			{
				chartUpdateType = m_renderOptions.UpdateType;
				if (chartUpdateType == ChartUpdateTypes.LimitedFrameRate)
				{
					renderFrameInterval = m_renderOptions.FrameInterval;
				}

				// Set a minimum frame rate for unlicensed rendering (but license problem only).
				if (licenseStatus == (int)ElvaRo.Licensing.LicenseProtected.Unlicensed
					&& machineID == (int)ElvaRo.Licensing.LicenseProtected.LicenseNotValidForThisMachine)
				{
					// When the license is invalid for this machine, the interval is raised to at
					// least the license-problem interval.
					renderFrameInterval = renderFrameInterval < m_iLicenseProblemFrameInterval ?
						m_iLicenseProblemFrameInterval : renderFrameInterval;
				}
			}

			// Check temporary rendering frame rate overwrites and apply if so.
			// Limited framerate extra sleep
			if (0 < renderFrameInterval)
			{
				WaitForLimitedFrameRateOnSave(renderFrameInterval);
			}

			// Rest of the saving to file can be rendered now as fast as possible.
			if (m_renderOptions != null)
				m_renderOptions.UpdateType = ChartUpdateTypes.Sync;
		}

		// This is used when rendering was requested to another dimension than current chart size.
		// After rendering is completed, saving to file must be triggered.
		private void RenderFinishedSaveToFile()
		{
			// Capture and GDI flags are cleared and the handler unsubscribes itself, so it runs
			// only for the one save that attached it.
			m_bCaptureImage = false;
			m_bTriggerGDIRender = false;
			ImageDrawnOnChart -= RenderFinishedSaveToFile;
			if (m_spinLockAllowRendering.IsHeld)
			{
				m_spinLockAllowRendering.Exit();
			}

			m_bAskedSVGBitmapSaveByRenderFinish = true;
			// Success here means only that the target file exists after the render.
			m_bSaveFileSuccess = File.Exists(m_strFileNameOnSave);
			m_bAskedSVGBitmapSaveByRenderFinish = false;

			// This releases the thread that is waiting in SaveToFile.
			m_eventWaitForRenderToFinish.Set();
		}

		// This is used when rendering was requested to another dimension than current chart size.
		// After rendering is completed, saving to file must be triggered.
		private void RenderFinishedSaveToStream()
		{
			m_bCaptureImage = false;
			ImageDrawnOnChart -= RenderFinishedSaveToStream;
			if (m_spinLockAllowRendering.IsHeld)
			{
				m_spinLockAllowRendering.Exit();
			}

			m_bAskedSVGBitmapSaveByRenderFinish = true;
			// The stream save runs while the SVG bitmap flag is set, and the flag is cleared
			// afterwards so it applies to this call only.
			m_bSaveFileSuccess = this.SaveToStream(m_streamOnSave, m_imageFormatOnSave, m_antialiasOptionsOnSave);
			m_bAskedSVGBitmapSaveByRenderFinish = false;

			if (!String.IsNullOrEmpty(m_strDestinationGDIFilename))
			{
				ChartTools.DeleteFile(m_strDestinationGDIFilename); // For .SVG GDI files
				m_strDestinationGDIFilename = null;
			}

			m_eventWaitForRenderToFinish.Set();
		}

		// This is used when rendering was requested to another dimension than current chart size.
		// After rendering is completed, saving to file must be triggered.
		private void RenderFinishedSaveToClipboard()
		{
			m_bCaptureImage = false;
			ImageDrawnOnChart -= RenderFinishedSaveToClipboard;
			if (m_spinLockAllowRendering.IsHeld)
			{
				m_spinLockAllowRendering.Exit();
			}

			m_bSaveFileSuccess = this.CopyToClipboard(m_clipboardImageformat, m_antialiasOptionsOnSave);

			m_eventWaitForRenderToFinish.Set();
		}

		// Returns TargetImageFormat based on extension in filename.
		private TargetImageFormat GetTargetImageFormat(string fileName)
		{
			string ext = System.IO.Path.GetExtension(fileName);
			// Matching ignores case, so ".PNG" and ".png" are treated the same.
			ext = ext.ToLower();

			if (ext == ".bmp")
				return TargetImageFormat.Bmp;
			else if (ext == ".gif")
				return TargetImageFormat.Gif;
			else if (ext == ".jpg")
				return TargetImageFormat.Jpg;
			else if (ext == ".png")
				return TargetImageFormat.Png;
			else if (ext == ".tif" || ext == ".tiff")
				return TargetImageFormat.Tif;
			else if (ext == ".emf")
				return TargetImageFormat.Emf;
			else if (ext == ".svg")
				return TargetImageFormat.Svg;
			else if (ext == ".wmf")
				return TargetImageFormat.Wmf;
			else
				throw new Exception("Unsupported file format");
		}

		public bool SaveToFile(string fileName, BitmapAntialiasOptions antialiasOptions, int width, int height, bool AllowScreenCoordinateChanges = true)
		{
			if (string.IsNullOrEmpty(fileName))
				return false;
			if (width <= 0 || height <= 0)
				return false;

			// Return immediately if license is not granted and this is not the currently active instance.
			if (!CheckDrawingReady())
				return false;

			// The client size is truncated to whole pixels before it is compared with the
			// requested size.
			int currentWidth = (int)m_iClientSizeW;
			int currentHeight = (int)m_iClientSizeH;

			// If render canvas dimensions are the same as chart canvas, call SaveToFile(filename) method and return
			if (currentWidth == width && currentHeight == height)
			{
				// When the size is unchanged, no resize, margin backup or restore is needed.
				return SaveToFile(fileName, antialiasOptions);
			}

			// Check if SVG output format is allowed
			TargetImageFormat imageFormat = GetTargetImageFormat(fileName);
			if (!AllowSVGOutput(imageFormat))
				return false;

			bool gdiRendering = false;
			ChartUpdateTypes chartUpdateType = ChartUpdateTypes.Sync;
			// This initial value is overwritten by the out parameter of the preparation call.
			bool needToStartDrawTimer = m_bWaitingForRefresh;
			m_iBeginEndUpdateCount++;
			Thickness oldMargin = 
				PrepareChartForChangedSizeRendering(width, height, 
				currentWidth, currentHeight, 
				AllowScreenCoordinateChanges, 
				fileName, imageFormat, 
				out gdiRendering, out chartUpdateType, out needToStartDrawTimer);
			m_iBeginEndUpdateCount--;

			// Do the changed frame size render to a file.
			m_bSaveFileSuccess = false; // Place to store the result.
			m_strFileNameOnSave = fileName; // Parameter for delayed saveToOutput
			m_antialiasOptionsOnSave = antialiasOptions; // Parameter for delayed saveToOutput

			// The map optimization is saved before being disabled. Every return path after this
			// point has to put it back.
			Map.RenderingOptimization oldDrawOptimization = m_viewXY.m_map.m_drawOptimization;
			// Disable completely the map optimization while saving to target because we don't generate
			// the greenygrey image.
			m_viewXY.m_map.m_drawOptimization = Map.RenderingOptimization.None;

			// The handler has to be attached before rendering starts, because it is the handler
			// that sets the event waited on below.
			ImageDrawnOnChart += RenderFinishedSaveToFile;

			RenderOnSaveSurfaceWPF(width, height);

			// The wait lasts only 1 ms. If the render has not finished by then, false is returned
			// and the restore values stay stored: the next frame saves the file and restores the
			// chart layout.
			if (!m_eventWaitForRenderToFinish.WaitOne(1))
			{
				// The rendering operation did not finish in time.
				m_changedSizeCaptureRestoreValues = new ChangedSizeRenderingOldValues
				{
					RenderingOptimization = oldDrawOptimization,
					Width = currentWidth,
					Height = currentHeight,
					Margin = oldMargin,
					UpdateType = chartUpdateType,
					NeedToStartDrawTimer = needToStartDrawTimer,

					SavingToFile = true,
					GDIRendering = gdiRendering,
					FileName = fileName,
					AntialiasOptions = antialiasOptions,
				};

				return false;
			}

			if (!gdiRendering)
			{
				// Saving the rendered bitmap to the target file.
				m_bSaveFileSuccess = this.SaveToFile(fileName, antialiasOptions);
			}
			else
			{
				if (m_destinationGDI == Destination.FileEMF)
				{
					// EMF output gets a header adjustment after rendering, and this is done only
					// for the EMF target.
					FixEMFFileHeader(fileName);
				}
			}

			// Restore margins.
			m_viewXY.m_map.m_drawOptimization = oldDrawOptimization;
			FinishChangedSizeRendering(currentWidth, currentHeight, oldMargin, chartUpdateType, needToStartDrawTimer);

			// The result is true only when both the save step succeeded and the file exists on
			// disk.
			return m_bSaveFileSuccess && File.Exists(fileName);
		}

		#endregion
	}
}
