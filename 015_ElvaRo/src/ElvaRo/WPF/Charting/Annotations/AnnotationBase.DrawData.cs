using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Linq;

// ElvaRo
using ElvaRo;
using ElvaRo.WPF;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

// SharpDX
using SharpDX;

namespace ElvaRo.WPF.Charting.Annotations
{
    // The engine-side point and size types.
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
    using LinePattern = ElvaRo.RenderingDefinitions.LinePattern;
    using LineAntialias = ElvaRo.RenderingDefinitions.LineAntialias;
    using ArrowStyle = ElvaRo.RenderingDefinitions.ArrowStyle;
	/// <summary>
	/// Annotation base class.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Annotation base class.")]
	public abstract partial class AnnotationBase: DraggableObject, IDDContainer
	{

		/// <summary>
		/// Managed members are released only when disposing is true, but every reference is cleared
		/// in both cases so that nothing stays reachable after disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_pnAnchor != null)
				{
					m_pnAnchor.Dispose();	
				}
				
				if (m_pnLocationAsAxisValueForGDI != null)
				{
					m_pnLocationAsAxisValueForGDI.Dispose();	
				}

				if (m_pnLocationRelativeOffset != null)
				{
					m_pnLocationRelativeOffset.Dispose();	
				}

				if (m_pnLocationScreenCoords != null)
				{
					m_pnLocationScreenCoords.Dispose();	
				}

				if (m_pnTargetLocationAsAxisValueForGDI != null)
				{
					m_pnTargetLocationAsAxisValueForGDI.Dispose();	
				}

				if (m_targetScreenCoord != null)
				{
					m_targetScreenCoord.Dispose();	
				}
				
				if (m_sizeScreenCoords != null)
				{
					m_sizeScreenCoords.Dispose();	
				}

				if (m_fill != null)
				{
					m_fill.Dispose();	
				}

				if (m_fillBorder != null)
				{
					m_fillBorder.Dispose();	
				}

				if (m_lineStyleArrow != null)
				{
					m_lineStyleArrow.Dispose();	
				}

				if (m_lineStyleBorder != null)
				{
					m_lineStyleBorder.Dispose();	
				}

				if (m_listBatchTexts != null)
				{
					m_listBatchTexts.DisposeAllAndClear();	
				}

				if (m_lsFillBorder != null)
				{
					m_lsFillBorder.Dispose();	
				}

				if (m_nibStyle != null)
				{
					m_nibStyle.Dispose();	
				}

				if (m_shadow != null)
				{
					m_shadow.Dispose();	
				}

				if (m_textStyle != null)
				{
					m_textStyle.Dispose();	
				}



				// Draw-dependent stuff

				DisposeTempDrawData();
				
			}

			
			
			m_pnLocationScreenCoords = null;
			m_pnLocationRelativeOffset = null;
			m_pnAnchor = null;
			m_targetScreenCoord = null;
			m_sizeScreenCoords = null;

			// GDI and sweep page data are released after the temporary arrow data has already been
			// disposed and nulled above, so the page fields are what remain to release here.
			FreeDrawDataGDI(disposing);
			DestroyDrawData(0, disposing);
			DestroyDrawData(1, disposing);

			m_aMouseDownRenderCorners0 = null;
			m_aMouseDownRenderCorners1 = null;
			m_aRenderCorners0 = null;
			m_aRenderCorners1 = null;
			m_aSelectedStateResizeNibsDD0 = null;
			m_aSelectedStateResizeNibsDD1 = null;

			m_fill = null;
			m_fillBorder = null;
			m_lineStyleArrow = null;
			m_lineStyleBorder = null;
			m_listBatchTexts = null;
			m_lsFillBorder = null;
			m_nibStyle = null;
			m_ownerView = null;
			m_shadow = null;
			m_textStyle = null;

			m_ddArrowBeginTipTemp = null;
			m_ddArrowEndTipTemp = null;
			m_ddArrowLineTemp = null;

			base.Dispose(disposing);
		}

		private void DisposeTempDrawData()
		{
			m_ddArrowBeginTipTemp.NullSafeDispose();
			m_ddArrowEndTipTemp.NullSafeDispose();
			m_ddArrowLineTemp.NullSafeDispose();


			m_ddArrowBeginTipTemp = null;
			m_ddArrowEndTipTemp = null;
			m_ddArrowLineTemp = null;
		}


		/// <summary>
		/// Any index other than 0 is treated as sweep page 1. Nothing is released unless disposing
		/// is true.
		/// </summary>
		internal void DestroyDrawData(int sweepPageIndex, bool disposing)
		{
			if (sweepPageIndex == 0)
			{
				if (disposing)
				{
					DrawData.Dispose(m_aSelectedStateResizeNibsDD0);

					m_ddFillStencil0.NullSafeDispose();
					m_ddShadowFillStencil0.NullSafeDispose();

					m_ddArrowLineDrawData0.NullSafeDispose();
					m_ddArrowBeginTip0.NullSafeDispose();
					m_ddArrowEndTip0.NullSafeDispose();
					m_ddBorder0.NullSafeDispose();
					m_ddBorderFill0.NullSafeDispose();

					m_ddSelectedStateRotationNib0.NullSafeDispose();
					m_ddSelectedStateAnchorNib0.NullSafeDispose();
					m_ddSelectedStateTargetNib0.NullSafeDispose();

					// Marks only this page for rebuild. When the dirty array does not exist yet,
					// it is created with both pages set to false.
					if (m_aIsDrawDataDirty != null)
					{
						m_aIsDrawDataDirty[0] = true;
					}
					else
					{
						m_aIsDrawDataDirty = new bool[2];
					}

					m_ddFillStencil0 = null;
					m_ddShadowFillStencil0 = null;
					m_ddArrowLineDrawData0 = null;
					// The temporary arrow fields are cleared along with page 0 because
					// BuildDrawData hands them to page 0 and page 1 by reference, so they may
					// point to objects that were just disposed.
					m_ddArrowLineTemp = null;
					m_ddArrowBeginTip0 = null;
					m_ddArrowBeginTipTemp = null;
					m_ddArrowEndTip0 = null;
					m_ddArrowEndTipTemp = null;
					m_ddBorder0 = null;
					m_ddBorderFill0 = null;
					m_aSelectedStateResizeNibsDD0 = null;
					m_ddSelectedStateRotationNib0 = null;
					m_ddSelectedStateAnchorNib0 = null;
					m_ddSelectedStateTargetNib0 = null;
				}
			}
			else
			{
				if (disposing)
				{
					DrawData.Dispose(m_aSelectedStateResizeNibsDD1);
					m_ddFillStencil1.NullSafeDispose();
					m_ddShadowFillStencil1.NullSafeDispose();

					m_ddArrowLineDrawData1.NullSafeDispose();
					m_ddArrowBeginTip1.NullSafeDispose();
					m_ddArrowEndTip1.NullSafeDispose();
					m_ddBorder1.NullSafeDispose();
					m_ddBorderFill1.NullSafeDispose();

					m_ddSelectedStateRotationNib1.NullSafeDispose();
					m_ddSelectedStateAnchorNib1.NullSafeDispose();
					m_ddSelectedStateTargetNib1.NullSafeDispose();

					if (m_aIsDrawDataDirty != null)
					{
						m_aIsDrawDataDirty[1] = true;
					}
					else
					{
						m_aIsDrawDataDirty = new bool[2];
					}

					m_ddFillStencil1 = null;
					m_ddShadowFillStencil1 = null;
					m_ddArrowLineDrawData1 = null;
					m_ddArrowLineTemp = null;
					m_ddArrowBeginTip1 = null;
					m_ddArrowBeginTipTemp = null;
					m_ddArrowEndTip1 = null;
					m_ddArrowEndTipTemp = null;
					m_ddBorder1 = null;
					m_ddBorderFill1 = null;
					m_aSelectedStateResizeNibsDD1 = null;
					m_ddSelectedStateRotationNib1 = null;
					m_ddSelectedStateAnchorNib1 = null;
					m_ddSelectedStateTargetNib1 = null;
				}
			}
		}
	
		void IDDContainer.FreeDrawData()
		{
			 FreeDrawData();
		}
		
		/// <summary>
		/// Any reason other than EngineChanged only marks page 0 dirty and requests a redraw, and
		/// existing draw data is kept. PropertyChanged also clears the measured text rectangle so
		/// that the text is measured again.
		/// </summary>
		internal virtual void FreeDrawData(FreeDrawDataReason reason = FreeDrawDataReason.None)
		{
			if (reason != FreeDrawDataReason.EngineChanged)
			{
				m_bCurrentStateChanged = true;
				
				if (m_aIsDrawDataDirty != null)
				{
					m_aIsDrawDataDirty[0] = true;
				}
			
				if (reason == FreeDrawDataReason.PropertyChanged)
				{
					m_rectTextMeasured = RectangleRD.Empty;
				}
			}
			else
			{
				m_rectTextMeasured = RectangleRD.Empty;
				DisposeTempDrawData();

				// Inside this branch the reason is always EngineChanged, so this flag is always
				// true and both pages are fully released.
				bool contsRendIndependentDDs = reason == FreeDrawDataReason.Disposing | reason == FreeDrawDataReason.EngineChanged | reason ==  FreeDrawDataReason.Resize;
				DestroyDrawData(0, contsRendIndependentDDs);
				DestroyDrawData(1, contsRendIndependentDDs);

				DisposeFillTexture();
			}
		}

		internal void DisposeFillTexture()
		{
			if (m_fill != null)
			{
				m_fill.FreeDrawData();
			}

			if (m_fillBorder != null)
			{
				m_fillBorder.FreeDrawData();
			}
		}

		/// <summary>
		/// Only references are cleared here, and the GDI draw data objects are not disposed.
		/// </summary>
		internal virtual void FreeDrawDataGDI(bool disposing)
		{
			if (disposing)
			{
				m_aIsDrawDataDirty[0] = true;
				m_aIsDrawDataDirty[1] = true;

				m_bCurrentStateChanged = true;
			}

			m_ddGDIFillStencil = null;
			m_ddGDIShadowFillStencil = null;
			m_ddGDIArrowLineDrawData = null;
			m_ddGDIArrowBeginTip = null;
			m_ddGDIArrowEndTip = null;
			m_ddGDIBorder = null;
		}


		/// <summary>
		/// Throws when both an owner and a view are set and they differ. Returns true only for the
		/// owner view with a valid chart reference.
		/// </summary>
		internal bool OwnerAndChartValid(ViewBase view)
		{
			if (m_Parent != null && view != null && m_Parent != view)
			{
				throw new ChartException(this, MessageType.InvalidOwnerViewForItem, "Drawing View not same as owner view for annotation.", true);
			}

			return m_Parent != null && view != null && m_Parent == view && m_Chart.IsValidRef();
		}


		internal bool IsTargetEnabled()
		{
			return m_style == AnnotationStyle.Arrow || m_style == AnnotationStyle.Callout || m_style == AnnotationStyle.EllipseArrow || 
				   m_style == AnnotationStyle.RectangleArrow || m_style == AnnotationStyle.RoundedRectangleArrow || m_style == AnnotationStyle.RoundedCallout || 
				   m_style == AnnotationStyle.TriangleArrow;
		}


		/// <summary>
		/// Returns without measuring when the chart or the renderer for the requested path (GDI or
		/// not) is missing.
		/// </summary>
		internal void MeasureAnnotation(bool GDI = false)
		{
			SharedFont font = m_textStyle.m_font;

			if (m_Chart == null || (GDI && m_Chart.m_rdGDI == null) || (!GDI && m_Chart.m_rd == null))
			{
				return;
			}
			// Starts from the previous row count, so with empty text the height below is still
			// computed from that earlier count.
			int distinctDrawCount = m_iRowCount;

			m_sRowStrings = null;
			m_iRowCount = 0;
			if (m_strText != null && m_strText.Length > 0)
			{
				// The two-character separators come before "\r" and "\n" so that a pair counts as
				// one line break rather than two. Empty rows are kept, so "a\n\nb" gives three
				// rows.
				m_sRowStrings = m_strText.Split(new string[] { Environment.NewLine, "\n\r", "\r", "\n" }, StringSplitOptions.None);
				m_iRowCount = distinctDrawCount = m_sRowStrings.Length;
			}
			
			m_fRowHeight = global::LegendBoxLayout.MeasureTextHeight(font, m_Chart.rbjbe);
			if (distinctDrawCount == 1)
			{
				m_fRowWidths = new float[] { m_rectTextMeasured.Width };
			}
			if (distinctDrawCount >= 1 || m_rectTextMeasured.Height <= 0 || m_rectTextMeasured.Width <= 0)
			{
				if (m_strText != null && m_strText.Length > 0)
				{
					m_rectTextMeasured = new RectangleRD();
					m_fRowWidths = new float[m_iRowCount];
					for (int rowIdx = 0; rowIdx < m_iRowCount; rowIdx++)
					{
						string row = m_sRowStrings[rowIdx];
						// Blank or whitespace-only rows are not measured and get width 0, but they
						// still add a row height.
						if (string.IsNullOrWhiteSpace(row))
						{
							m_fRowWidths[rowIdx] = 0;
						}
						else
						{
							RectangleRD rectObtToStr = m_Chart.rbjbe(row, font);
							m_fRowWidths[rowIdx] = rectObtToStr.Width;
							m_rectTextMeasured.Width = Math.Max(m_rectTextMeasured.Width, rectObtToStr.Width);
						}
					}
				}
			}
			// For example, 3 rows with a row height of 14 give a text height of 42.
			m_rectTextMeasured.Height = m_fRowHeight * distinctDrawCount;
		}


		internal void RebuildDrawData(double xAxisMin, double xAxisMax, int sweepPageIndex)
		{
			if (m_Chart == null || m_Chart.m_rd == null)
			{
				return;
			}

			bool renderArrowLine;
			bool renderMainBox;

			CalculateDrawArrowAndMainBoxFlags(out renderArrowLine, out renderMainBox, xAxisMin, xAxisMax, sweepPageIndex);
			PointFloat renderTargetCoord;
			PointFloat renderLocationCoord;
			SizeFloat renderSizeBox;
			SizeFloat renderFillSize;
			CalculateCoordinatesAndSizes(xAxisMin, xAxisMax, sweepPageIndex, out renderTargetCoord, out renderLocationCoord, out renderSizeBox, out renderFillSize, false);
			BuildDrawData(sweepPageIndex, renderArrowLine, renderMainBox, renderTargetCoord, renderLocationCoord, renderSizeBox, renderFillSize);
		}


		internal void BuildDrawData(int sweepPageIndex, bool bDrawArrowLine, bool bDrawMainBox, PointFloat pnRenderTargetCoord, PointFloat pnRenderLocationCoord, SizeFloat renderSizeBox, SizeFloat renderFillSize)
		{
			// By default the fill anchor equals the shape anchor. Callout styles may rescale it
			// below when the fill area is stretched toward the target.
			m_pnRenderFillAnchor.X = (float)m_pnAnchor.m_dX;
			m_pnRenderFillAnchor.Y = (float)m_pnAnchor.m_dY;
			if (bDrawArrowLine)
			{
				// The square root is computed once and cached. A zero value means it has not been
				// computed yet.
				if (m_dArrowEndAspectRatioSquareRooted == 0)
				{
					m_dArrowEndAspectRatioSquareRooted = Math.Sqrt(m_dArrowEndAspectRatio);
				}
				m_Chart.m_rd.MakeLineAndArrowTips(new PointFloat[] { new PointFloat(pnRenderLocationCoord.X, pnRenderLocationCoord.Y), new PointFloat(pnRenderTargetCoord.X, pnRenderTargetCoord.Y) },
				    (float)m_lineStyleArrow.m_dWidth,
				    (LinePattern)m_lineStyleArrow.m_enumPattern,
				    m_lineStyleArrow.m_iPatternScale,
				    (LineAntialias)m_lineStyleArrow.m_enumAntiAliasing,
				    m_lineStyleArrow.m_dashStyle,
				    m_lineStyleArrow.m_color.ToArgb(),
				    (ArrowStyle)m_arrowStyleBegin,
				    (ArrowStyle)m_arrowStyleEnd,
				    (float)m_dArrowEndAspectRatioSquareRooted,
				    ref this.m_ddArrowLineTemp, ref this.m_ddArrowBeginTipTemp, ref this.m_ddArrowEndTipTemp);
			}
			else
			{
				// Without an arrow line, leftover temporary arrow data is released so that it is
				// not handed to the page fields below.
				if (m_ddArrowLineTemp != null || m_ddArrowBeginTipTemp != null || m_ddArrowEndTipTemp != null)
				{
					DisposeTempDrawData();	
				}
			}

			Vector2[] aCornerVectors = new Vector2[4];
			PointFloat[] aRenderCorners = new PointFloat[4];
			Vector2 vCenter;
			SharpDX.Matrix mtxAllOps;
			Vector2 vTL;
			Vector2 vTR;
			Vector2 vBL;
			CalculateShapeRenderingParameters(pnRenderLocationCoord, renderSizeBox, aCornerVectors, aRenderCorners, out vCenter, out mtxAllOps, out vTL, out vTR, out vBL);

			// The center is computed in unrotated box space, and this moves it through the anchor
			// shift, rotation and location translation.
			vCenter = Vector2.TransformCoordinate(vCenter, mtxAllOps);
			Vector2 pnRenderBoxCenter = vCenter;

			DrawData ddFillStencil = null;
			DrawData ddBorder = null;
			DrawData ddBorderFill = null;

			if (sweepPageIndex == 0)
			{
				ddFillStencil = m_ddFillStencil0;
				ddBorder = m_ddBorder0;
				ddBorderFill = m_ddBorderFill0;
			}
			else
			{
				ddFillStencil = m_ddFillStencil1;
				ddBorder = m_ddBorder1;
				ddBorderFill = m_ddBorderFill1;
			}
			

			// The shape is built when the main box is shown or when only the border is visible.
			if (bDrawMainBox || m_bBorderVisible)
			{
				switch (m_style)
				{
					case AnnotationStyle.Rectangle:
					case AnnotationStyle.RectangleArrow:
					case AnnotationStyle.Arrow:
					case AnnotationStyle.Callout:
						// Normal rectangle.
						MakeBoxAnnotationDrawData(new PointFloat(pnRenderBoxCenter.X, pnRenderBoxCenter.Y), aCornerVectors, pnRenderTargetCoord, ref ddFillStencil, ref ddBorder);
						break;
					case AnnotationStyle.RoundedRectangle:
					case AnnotationStyle.RoundedRectangleArrow:
					case AnnotationStyle.RoundedCallout:
						// Rounded rectangle shape.
						MakeRoundedAnnotationDrawData(mtxAllOps, new PointFloat(pnRenderBoxCenter.X, pnRenderBoxCenter.Y), pnRenderTargetCoord, renderSizeBox, ref ddFillStencil, ref ddBorder, ref ddBorderFill);
						break;
					case AnnotationStyle.Ellipse:
					case AnnotationStyle.EllipseArrow:
						// Ellipse shape
						MakeEllipseAnnotationDrawData(mtxAllOps, new PointFloat(pnRenderBoxCenter.X, pnRenderBoxCenter.Y), aCornerVectors, pnRenderTargetCoord, renderSizeBox, ref ddFillStencil, ref ddBorder);
						break;
					case AnnotationStyle.Triangle:
					case AnnotationStyle.TriangleArrow:
						// Triangle shape
						MakeTriangleAnnotationDrawData(mtxAllOps, new PointFloat(pnRenderBoxCenter.X, pnRenderBoxCenter.Y), aCornerVectors, pnRenderTargetCoord, renderSizeBox, ref ddFillStencil, ref ddBorder);
						break;
				}

				if (m_style == AnnotationStyle.RoundedCallout || m_style == AnnotationStyle.Callout)
				{
					// The target offset from the center is projected onto the half-width and
					// half-height axes. A projection above 1 in magnitude means the target lies
					// outside the box on that axis.
					Vector2 vLocationMinusCenter = new Vector2(pnRenderTargetCoord.X - vCenter.X, pnRenderTargetCoord.Y - vCenter.Y);
					// Enrich the shade fill data for both callout shapes.
					Vector2 vHorizBranch2 = new Vector2((aCornerVectors[3].X + aCornerVectors[1].X) / 2f, (aCornerVectors[3].Y + aCornerVectors[1].Y) / 2f);
					Vector2 vHorizBranch2Relative = new Vector2(vHorizBranch2.X - vCenter.X, vHorizBranch2.Y - vCenter.Y);
                    float fScalarHorz = Tools2D.CalculateScalarVectorProjection(vLocationMinusCenter, vHorizBranch2Relative);
				    Vector2 vVertBranch2 = new Vector2((aCornerVectors[0].X + aCornerVectors[1].X) / 2f, (aCornerVectors[0].Y + aCornerVectors[1].Y) / 2f);
					Vector2 vVertBranch2Relative = new Vector2(vVertBranch2.X - vCenter.X, vVertBranch2.Y - vCenter.Y);
                    float fScalarVert = Tools2D.CalculateScalarVectorProjection(vLocationMinusCenter, vVertBranch2Relative);
					
					float fStretchWidth = renderSizeBox.Width / 2f;
					float fStretchHeight;
					
					if (fScalarHorz > 1f)
					{
						// The fill is stretched toward the target. For example, a projection of
						// 1.5 on a box 100 wide adds 0.5 × 50 = 25, giving a fill width of 125.
						renderFillSize.Width += (fScalarHorz - 1) * fStretchWidth;
						if (renderFillSize.Width != 0)
						{
						    // The anchor is rescaled so that it stays at the same pixel position
						    // inside the larger fill. With an anchor of 0.5, a box width of 100
						    // and a fill width of 125, the result is 0.4.
						    m_pnRenderFillAnchor.X = (float)(m_pnAnchor.m_dX * renderSizeBox.Width / renderFillSize.Width);	
						}
					}
					else if (fScalarHorz < -1f)
					{
						float fScalarHorzCorrited = fScalarHorz * -1f;
						renderFillSize.Width += (fScalarHorzCorrited - 1) * fStretchWidth;
						if (renderFillSize.Width != 0)
						{
						    // When stretching to the other side, the anchor is measured from the
						    // far edge. With an anchor of 0.5, a box of 100 and a fill of 125, the
						    // result is 1 − 0.4 = 0.6.
						    m_pnRenderFillAnchor.X = (float)(1 - ((1 - m_pnAnchor.m_dX) * renderSizeBox.Width / renderFillSize.Width));
						}  
					}
					
					fStretchHeight = renderSizeBox.Height / 2f;
					if (fScalarVert > 1f)
					{
						renderFillSize.Height += (fScalarVert - 1)* fStretchHeight;
                        if (renderFillSize.Height != 0)
						{
						    m_pnRenderFillAnchor.Y = (float)(1 - ((1 - m_pnAnchor.m_dY) * renderSizeBox.Height / renderFillSize.Height));
						}
					}
					else if (fScalarVert < -1f)
					{
						float fScalarVertCorrited = fScalarVert * -1f;
						renderFillSize.Height += (fScalarVertCorrited - 1) * fStretchHeight;
                        if (renderFillSize.Height != 0)
						{
						    m_pnRenderFillAnchor.Y = (float)(m_pnAnchor.m_dY * renderSizeBox.Height / renderFillSize.Height);
						}
					}
				}
			}

			DrawData ddShadowFillStencil = null;

			if (ddFillStencil != null)
			{
				float fPlusX = this.m_shadow.m_offset.m_iX;
				float fPlusY = this.m_shadow.m_offset.m_iY;
				// The shadow is the fill stencil shifted by the shadow offset, so there is no
				// shadow when no fill stencil was built.
				ddShadowFillStencil = m_Chart.m_rd.ShiftDrawData2D(ddFillStencil, fPlusX, fPlusY);
			}

			AlignmentHorizontal enumHoriz = m_textStyle.m_enumHorizAlign;
			AlignmentVertical enumVert = m_textStyle.m_enumVertAlign;

			// An autosized triangle always places its text centered at the top, whatever alignment
			// the text style sets.
			if (IsAutosizedTriangle())
			{
				enumHoriz = AlignmentHorizontal.Center;
				enumVert = AlignmentVertical.Top;
			}

			PointFloat pnTextLocation;
			PointFloat pnTextAnchor;
			
			Tools2D.CalcLabelTextLocationForRotatedRect(renderSizeBox, pnRenderLocationCoord, 
			                                            new PointFloat((float)m_pnAnchor.m_dX, (float)m_pnAnchor.m_dY), 
			                                            enumHoriz, 
			                                            enumVert, 
			                                            m_dAngle, m_iAutoSizePadding,
			                                            out pnTextLocation, 
			                                            out pnTextAnchor);

			// Nibs.
			DrawData[] aSelectedStateResizeNibsDD = null;
			DrawData ddSelectedStateRotationNib = null;
			DrawData ddSelectedStateAnchorNib = null;
			DrawData ddSelectedStateTargetNib = null;

			if (m_bUserInteraction)
			{
				MakeSelectedStateNibsDrawData(aCornerVectors, pnRenderLocationCoord, pnRenderTargetCoord,
				                              out aSelectedStateResizeNibsDD, out ddSelectedStateRotationNib, 
				                              out ddSelectedStateAnchorNib, out ddSelectedStateTargetNib);
			}

			if (sweepPageIndex == 0)
			{
				// Ownership of the temporary arrow data passes to this page. The temporary fields
				// still reference the same objects.
				m_ddArrowLineDrawData0 = this.m_ddArrowLineTemp;
				m_ddArrowBeginTip0 = this.m_ddArrowBeginTipTemp;
				m_ddArrowEndTip0 = this.m_ddArrowEndTipTemp;
				
				m_pnRenderTargetCoord0 = pnRenderTargetCoord;
				m_pnRenderLocationCoord0 = pnRenderLocationCoord;
				m_renderSizeBox0 = renderSizeBox;
				m_renderFillSize0 = renderFillSize;

				m_aRenderCorners0 = aRenderCorners;
				m_pnRenderBoxCenter0 = new PointFloat(pnRenderBoxCenter.X, pnRenderBoxCenter.Y);
				m_ddFillStencil0 = ddFillStencil;
				// The old border is disposed only when a different object replaced it, because a
				// builder may return the same instance it was given.
				if (m_ddBorder0 != ddBorder)
				{
					m_ddBorder0.NullSafeDispose();
				}
				m_ddBorder0 = ddBorder;
				m_ddBorderFill0 = ddBorderFill;
				m_rectBorder0 = this.m_rectBorderTemp;
				if (m_ddShadowFillStencil0 != ddShadowFillStencil)
				{
					m_ddShadowFillStencil0.NullSafeDispose();
				}
				m_ddShadowFillStencil0 = ddShadowFillStencil;

				m_pnTextLocation0 = pnTextLocation;
				m_pnTextAnchor0 = pnTextAnchor;

				// All old resize nibs are disposed without checking for reuse, since
				// MakeSelectedStateNibsDrawData produces them as output values.
				if (m_aSelectedStateResizeNibsDD0 != null)
				{
					for (int i = 0; i < m_aSelectedStateResizeNibsDD0.Length; i++)
					{
						m_aSelectedStateResizeNibsDD0[i].NullSafeDispose();
					}
				}

				m_aSelectedStateResizeNibsDD0 = aSelectedStateResizeNibsDD;
				if (m_ddSelectedStateRotationNib0 != ddSelectedStateRotationNib)
				{
					m_ddSelectedStateRotationNib0.NullSafeDispose();
				}
				m_ddSelectedStateRotationNib0 = ddSelectedStateRotationNib;

				if (m_ddSelectedStateAnchorNib0 != ddSelectedStateAnchorNib)
				{
					m_ddSelectedStateAnchorNib0.NullSafeDispose();
				}
				m_ddSelectedStateAnchorNib0 = ddSelectedStateAnchorNib;

				if (m_ddSelectedStateTargetNib0 != ddSelectedStateTargetNib)
				{
					m_ddSelectedStateTargetNib0.NullSafeDispose();
				}
				m_ddSelectedStateTargetNib0 = ddSelectedStateTargetNib;

				// The box rectangle uses the unrotated size, centered on the transformed center.
				m_rectMainBox0 = new RectangleRD(vTL.X, vTL.Y, vTR.X - vTL.X, vBL.Y - vTL.Y);
				m_rectMainBox0.X += vCenter.X;
				m_rectMainBox0.Y += vCenter.Y;
				m_rectMainBox0.X -= m_rectMainBox0.Width / 2f;
				m_rectMainBox0.Y -= m_rectMainBox0.Height / 2f;
			}
			else
			{
				m_ddArrowLineDrawData1 = this.m_ddArrowLineTemp;
				m_ddArrowBeginTip1 = this.m_ddArrowBeginTipTemp;
				m_ddArrowEndTip1 = this.m_ddArrowEndTipTemp;

				m_pnRenderTargetCoord1 = pnRenderTargetCoord;
				m_pnRenderLocationCoord1 = pnRenderLocationCoord;
				m_renderSizeBox1 = renderSizeBox;
				m_renderFillSize1 = renderFillSize;

				m_aRenderCorners1 = aRenderCorners;
				m_pnRenderBoxCenter1 = new PointFloat(pnRenderBoxCenter.X, pnRenderBoxCenter.Y);
				m_ddFillStencil1 = ddFillStencil;
				if (m_ddBorder1 != ddBorder)
				{
					m_ddBorder1.NullSafeDispose();
				}
				m_ddBorder1 = ddBorder;
				m_ddBorderFill1 = ddBorderFill;
				m_rectBorder1 = this.m_rectBorderTemp;
				if (m_ddShadowFillStencil1 != ddShadowFillStencil)
				{
					m_ddShadowFillStencil1.NullSafeDispose();
				}
				m_ddShadowFillStencil1 = ddShadowFillStencil;

				m_pnTextLocation1 = pnTextLocation;
				m_pnTextAnchor1 = pnTextAnchor;

				if (m_aSelectedStateResizeNibsDD1 != null)
				{
					for (int i = 0; i < m_aSelectedStateResizeNibsDD1.Length; i++)
					{
						m_aSelectedStateResizeNibsDD1[i].NullSafeDispose();
					}
				}

				m_aSelectedStateResizeNibsDD1 = aSelectedStateResizeNibsDD;
				if (m_ddSelectedStateRotationNib1 != ddSelectedStateRotationNib)
				{
					m_ddSelectedStateRotationNib1.NullSafeDispose();
				}
				m_ddSelectedStateRotationNib1 = ddSelectedStateRotationNib;

				if (m_ddSelectedStateAnchorNib1 != ddSelectedStateAnchorNib)
				{
					m_ddSelectedStateAnchorNib1.NullSafeDispose();
				}
				m_ddSelectedStateAnchorNib1 = ddSelectedStateAnchorNib;

				if (m_ddSelectedStateTargetNib1 != ddSelectedStateTargetNib)
				{
					m_ddSelectedStateTargetNib1.NullSafeDispose();
				}
				m_ddSelectedStateTargetNib1 = ddSelectedStateTargetNib;

				// The page 1 rectangle is taken from the rounded, possibly rotated corners.
				m_rectMainBox1 = new RectangleRD(aCornerVectors[0].X, aCornerVectors[0].Y, aCornerVectors[1].X - aCornerVectors[0].X, aCornerVectors[2].Y - aCornerVectors[0].Y);
			}

			// Indexing requires that the dirty array already exists with two entries.
			m_aIsDrawDataDirty[sweepPageIndex] = false;
		}


		/// <summary>
		/// Fills aCornerVectors and aRenderCorners, which must each hold at least four entries, in
		/// the order top-left, top-right, bottom-left, bottom-right.
		/// </summary>
		internal void CalculateShapeRenderingParameters(PointFloat pnRenderLocationCoord, 
		                                                SizeFloat renderSizeBox, 
		                                                Vector2[] aCornerVectors, 
		                                                PointFloat[] aRenderCorners, 
		                                                out Vector2 vCenter, 
		                                                out SharpDX.Matrix mtxAllOps,
		                                                out Vector2 vTL,
		                                                out Vector2 vTR,
		                                                out Vector2 vBL)
		{
			vTL.X = 0;
			vTL.Y = 0;
			vTR.X = renderSizeBox.Width;
			vTR.Y = 0;
			vBL.X = 0;
			vBL.Y = renderSizeBox.Height;
			Vector2 vBR = new Vector2();
			vBR.X = renderSizeBox.Width;
			vBR.Y = renderSizeBox.Height;
			vCenter.X = (vTL.X + vTR.X) / 2f;
			vCenter.Y = (vTL.Y + vBL.Y) / 2f;
			
			// Moves the anchor point to the origin so that rotation happens around it. For
			// example, an anchor of (0.5, 0.5) on a 100 × 40 box shifts by (−50, −20).
			SharpDX.Matrix mtxObtToStr = SharpDX.Matrix.Translation((float)-(m_pnAnchor.m_dX * renderSizeBox.Width), (float)-(m_pnAnchor.m_dY * renderSizeBox.Height), 0f);
			SharpDX.Matrix mtxObtRot = SharpDX.Matrix.Identity;
			if (m_dAngle != 0)
			{
				// The angle is negated so that positive angles turn the shape the same way on a
				// screen whose Y axis points down.
				mtxObtRot = SharpDX.Matrix.RotationZ ((float)-(MathRoutines.DegreesAsRadians(m_dAngle)));
			}
			SharpDX.Matrix mtxObtZShift = SharpDX.Matrix.Translation(pnRenderLocationCoord.X, pnRenderLocationCoord.Y, 0f);
			// SharpDX multiplies row vectors, so these are applied left to right: anchor shift,
			// then rotation, then translation to the location.
			mtxAllOps = mtxObtToStr * mtxObtRot * mtxObtZShift;


			Vector2.TransformCoordinate(new Vector2[] {vTL, vTR, vBL, vBR}, ref mtxAllOps, aCornerVectors);

			for (int v = 0; v < 4; v++)
			{
				// Corners are rounded to whole pixels, and the rounded values are used for both
				// arrays.
				aCornerVectors[v].X = MathRoutines.RoundToInt(aCornerVectors[v].X);
				aCornerVectors[v].Y = MathRoutines.RoundToInt(aCornerVectors[v].Y);
			    
				aRenderCorners[v].X = aCornerVectors[v].X;
				aRenderCorners[v].Y = aCornerVectors[v].Y;
			}
		}

		/// <summary>
		/// The arrow line is skipped when the target coordinate has a NaN component. Of the styles
		/// listed here, only Arrow has no main box.
		/// </summary>
		internal virtual void CalculateDrawArrowAndMainBoxFlags(out bool renderArrowLine, out bool renderMainBox, double xAxisMin, double xAxisMax, int sweepPageIndex = 0)
		{
			renderArrowLine = IsArrowStyled();
			if (renderArrowLine)
			{
				PointFloat targetCoord = GetTargetCoordinate(xAxisMin, xAxisMax, sweepPageIndex);
				renderArrowLine = !(float.IsNaN(targetCoord.X) || float.IsNaN(targetCoord.Y));
			}

			renderMainBox =  m_style == AnnotationStyle.Rectangle || m_style == AnnotationStyle.RectangleArrow || m_style == AnnotationStyle.Callout || 
							 m_style == AnnotationStyle.RoundedCallout || m_style == AnnotationStyle.RoundedRectangle ||
							 m_style == AnnotationStyle.RoundedRectangleArrow || m_style == AnnotationStyle.Ellipse || m_style == AnnotationStyle.EllipseArrow || 
							 m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow;
		}
	}
}
