using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
using RDLight3DList = ElvaRo.WPF.BindableCharting.RDLight3DList;
namespace ElvaRo.WinForms.Charting {

	#region using

	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using ElvaRo.RenderingDefinitions;
	using ElvaRo.RenderingEngine;
	using ElvaRo.WinForms.Charting.Axes;
	using ElvaRo.WinForms.Charting.Views;
	using ElvaRo.WinForms.Charting.Views.ViewPie3D;
	using ElvaRo.WinForms.Charting.Views.ViewRound;
	using ElvaRo.WinForms.Charting.Views.ViewXY;

	#endregion

	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
	{
		#region METHODS

		#region DRAW

		/// <summary>
		/// Draws a legend box together with its highlighting and items.
		/// </summary>
		/// <param name="legendBox">A legend box.</param>
		/// <param name="x">Bounds.X</param>
		/// <param name="y">Bounds.Y</param>
		/// <param name="width">Width of the limiting rectangle.</param>
		/// <param name="height">Height of a limiting rectangle.</param>
		/// <param name="reserved">Not used.</param>
		/// <param name="bDeferred">When <c>true</c>, the bounds are passed to
		/// the graph engine instead of the rendering engine.</param>
		private void DrawLegendBox(LegendBoxBase legendBox, int x, int y,
			int width, int height, int reserved,
			bool bDeferred = false)
		{
			// Both fill colours are saved before any highlight change so that the restore after
			// drawing puts back the user's colours; without the restore, each redraw would tint
			// the fill again and the colour would drift.
			ColorRD eclNormalBrush = legendBox.m_fill.m_color; //store current normal brush color.
			ColorRD eclNormalBrush2 = legendBox.m_fill.m_colorGradient; //store current normal brush color.
			if(UserInteractiveObject.InteractionState.Idle != legendBox.m_eInteraction)
			{
				//to overwrite current normal brush color
				//if highlighting is enabled.
				if(Highlight.Blink == legendBox.m_mouseHighlight)
				{
					// Each highlighted draw advances the blink counter, and the fill is blended 50
					// percent toward the blink colour, so a blinking box changes tint from frame
					// to frame.
					this.lmtcq++;
					legendBox.m_fill.m_color = legendBox.m_fill.m_color.CalculateGradient(this.lmtby, 50d);
				}
				else if(Highlight.Simple == legendBox.m_mouseHighlight)
				{
					// Simple highlighting changes both gradient colours, whereas blinking changes
					// only the first.
					legendBox.m_fill.m_color = LegendBoxBase.xychw(legendBox.m_fill.m_color);
					legendBox.m_fill.m_colorGradient = LegendBoxBase.xychw(legendBox.m_fill.m_colorGradient);
				}
			}

			// draw the legend box
			this.DrawBoxWithShadow(x, y, width, height, reserved, ref legendBox.nvjhs,
				legendBox.m_shadow, legendBox.m_iBorderWidth, legendBox.natku,
				legendBox.m_borderType, legendBox.m_fill, bDeferred);

			// Update legend items.
			legendBox.clpms(x, y, width, height);

			// restore normal brush color
			legendBox.m_fill.m_color = eclNormalBrush;
			// The colours are restored after the box and its items are drawn, so the highlight
			// affects this frame only.
			legendBox.m_fill.m_colorGradient = eclNormalBrush2;

			// A deferred draw hands the box bounds to the graph engine and leaves the rendering
			// engine alone, so the two paths never receive the same rectangle twice.
			if(bDeferred)
			{
				this.lmtlq.dycla(new RectangleRD(x, y, width, height));
			}
			else
			{
				this.m_rd.SetClipRect(new RectangleRD(x, y, width,
					height));
			}
			// This step runs only when auto size is off and the draw is immediate, because it
			// needs the live rendering engine.
			if(!legendBox.m_bAutoSize && !bDeferred)
			{
				legendBox.clpmv(this.m_rd);
				legendBox.clpmw(this.m_rd);
			}
		}

		/// <summary><para>Draws a box with its shadow, fill and border.</para></summary>
		internal void DrawBoxWithShadow(int x, int y, int width, int height, 
			int reserved, ref RectangleRD rdBox, Shadow shadow,
			int borderWidth, ColorRD borderColor, BorderType borderType,
			Fill fill,
			bool bDeferred = false)
		{
			if(BorderType.Outer == borderType)
			{
				// An outer border is drawn outside the box, so the box is shrunk by the border on
				// each side to keep the overall size. For example, width 100 with border 2 becomes
				// 96, with x moved by 2.
				width -= borderWidth * 2;
				height -= borderWidth * 2;
				x += borderWidth;
				y += borderWidth;
			}

			// The minimum size is applied after the border shrink, so a very small or negative
			// size from a thick border still gives a drawable box.
			if(width < LegendBoxBase.MinWidth)
				width = LegendBoxBase.MinWidth;
			if(height < LegendBoxBase.MinHeight)
				height = LegendBoxBase.MinHeight;

			int iBoxWidth = width;
			int iBoxHeight = height;
			int iPosX = x;
			int iPosY = y;

			// This outer rectangle includes the border. It is replaced below when a shadow widens
			// the drawn area.
			RectangleRD rd = new RectangleRD(
				iPosX - borderWidth,
				iPosY - borderWidth,
				iBoxWidth + borderWidth * 2,
				iBoxHeight + borderWidth * 2);

			//Draw Shadow
			if(shadow.m_bVisible)
			{
				// The shadow adds its offset on each axis. A negative offset also moves the
				// origin, so the bounds cover both the box and its shadow. For example, with
				// offset (-4, 3), x moves by -4 and the width grows by 4.
				iBoxWidth += Math.Abs(shadow.m_offset.m_iX);
				iBoxHeight += Math.Abs(shadow.m_offset.m_iY);

				if(shadow.m_offset.m_iX < 0)
					iPosX += shadow.m_offset.m_iX;
				if(shadow.m_offset.m_iY < 0)
					iPosY += shadow.m_offset.m_iY;

				rd = new RectangleRD(
					iPosX - borderWidth,
					iPosY - borderWidth,
					iBoxWidth + borderWidth * 2,
					iBoxHeight + borderWidth * 2);

				// The shadow uses a temporary solid fill in the shadow colour and is disposed
				// right after drawing, so the caller's fill is never changed.
				Fill fgFill = new Fill(null);

				fgFill.m_color = shadow.color;
				fgFill.m_enumStyle = RectFillStyle.ColorOnly;
				fgFill.m_enumGradientFillType = GradientFill.Solid;
				// The shadow is drawn first, offset from the box, so the box painted next covers
				// it.
				this.ibivn(new RectangleRD(x + shadow.m_offset.m_iX,
					y + shadow.m_offset.m_iY, iBoxWidth, iBoxHeight),
					fgFill, true, rd, false, false);
				fgFill.Dispose();
			}

			if (bDeferred)
			{
				lmtlq.dycla(rd);
			}
			else
			{
				this.m_rd.SetClipRect(rd);
			}

			//Draw Box
			RenderingDefinitions.PointFloat pnHorizontalAlign = new RenderingDefinitions.PointFloat(0.5f, 0.5f);
			// The inner rectangle uses the adjusted position and size, so the fill stays inside an
			// outer border.
			RectangleRD rdInnerShow = new RectangleRD(x, y, width,
				height);

			this.DrawRect(rdInnerShow, pnHorizontalAlign, fill, true,
				RectangleRD.Empty, 0.0, borderType, borderWidth, borderColor, borderColor,
				bDeferred, bDeferred);

			// The caller's box rectangle receives the inner bounds, not the bounds that include
			// the shadow or border.
			rdBox = new RectangleRD(x, y, width, height);
			if (bDeferred)
			{
				lmtlq.dycla(rdBox);
			}
			else
			{
				this.m_rd.SetClipRect(rdBox);
			}
		}

		#region LegendBoxXY

		/// <summary>
		/// Clears the highlighting left over from a previous user interaction with a legend box.
		/// </summary>
		private void ClearLegendHighlighting(LegendBoxBase legendBox,
			IList<LegendBoxObject> items,
			bool bResetState = true)
		{
			//Disable Highlight from previous user interaction
			if(legendBox.m_bVisible &&
				legendBox.m_bUserInteraction &&
				legendBox.nvjii)
			{
				//this is used in mouse moving event
				legendBox.nvjhw = null;
				//this is used in mouse clicking event
				legendBox.nvjhx = null;
				// Only series whose own highlight flag is not set are unhighlighted, and the
				// legend box is marked for redraw whenever one changes.
				foreach(LegendBoxObject lbo_Series in items)
				{
					HighlightingItemBase seriesXY = lbo_Series.m_objSeries
						as HighlightingItemBase;
					if(null != seriesXY &&
						false == seriesXY.m_functionHighlightBool)
					{
						((IHighlightingItemInt)seriesXY).SetHighlighted(false);
						legendBox.m_bFireUserInteractiveEvent = true;
					}
				}
				// When callers pass false, the interaction state is kept, so a second list sharing
				// the same legend box can still be cleared.
				if(bResetState)
				{
					legendBox.nvjii = false;
				}
			}
		}

		/// <summary>
		/// Clears the legend highlighting of all views.
		/// </summary>
		private void ClearAllLegendHighlighting()
		{
			//2D views may have several legend boxes too.
			if(null != this.m_viewXY.m_listLegendBoxes &&
				0 < this.m_viewXY.m_listLegendBoxes.Count)
			{
				// The loop walks backwards from the last legend box, and null entries are skipped.
				for (int ixLB = this.m_viewXY.m_listLegendBoxes.Count - 1; 0 <= ixLB; --ixLB)
				{
					LegendBoxXY lb = this.m_viewXY.m_listLegendBoxes[ixLB];
					if(null != lb)
					{
						this.ClearLegendHighlighting(lb,
							ChartExtensions.ToLegendBoxObjects<SeriesXY.SeriesBaseXY>(this.m_viewXY.GetAll2DSeries()),
							true);
					}
				}
			}
			if(null != this.m_view3D.m_legendBox3D)
			{
				this.ClearLegendHighlighting(this.m_view3D.m_legendBox3D,
					ChartExtensions.ToTypedArray<LegendBoxObject>(this.m_view3D.GetAll3DSeries()),
					true);
			}
			if(null != this.m_viewPie3D.m_legendBox3DPie)
			{
				this.ClearLegendHighlighting(this.m_viewPie3D.m_legendBox3DPie,
					ChartExtensions.ToTypedArray<LegendBoxObject>(this.m_viewPie3D.m_listPieItems), true);
			}
			if(null != this.m_viewPolar.m_legendBox)
			{
				// The polar legend lists both round items and sectors, so the first pass keeps the
				// state and the second resets it.
				this.ClearLegendHighlighting(this.m_viewPolar.m_legendBox,
					ChartExtensions.ToLegendBoxObjects<RoundItemBase>(this.m_viewPolar.GetRoundSeries()),
					false);
				this.ClearLegendHighlighting(this.m_viewPolar.m_legendBox,
					ChartExtensions.ToTypedArray<LegendBoxObject>(this.m_viewPolar.m_listSectors), true);
			}
			if(null != this.m_viewSmith.m_legendBox)
			{
				this.ClearLegendHighlighting(this.m_viewSmith.m_legendBox,
					ChartExtensions.ToTypedArray<LegendBoxObject>(this.m_viewSmith.GetSeriesPalAndTitle()), true);
			}
		}

		/// <summary>
		/// Creates a fill according to a surface fill style.
		/// </summary>
		private static Fill CreateFillFromSurfaceFillStyle(SurfaceFillStyle fillStyle,
			ValueRangePalette palette, IList<PaletteStep> paletteSteps,
			ColorRD toneColor, int stepIndex, bool bHorizontal, bool bReversed)
		{
			//Create Fill for rectangle
			Fill fgFill = new Fill(null);

			// Both paletted styles use the same step logic, and only the colours taken from the
			// steps differ.
			if(SurfaceFillStyle.PalettedByY == fillStyle
				|| SurfaceFillStyle.PalettedByValue == fillStyle)
			{
				// With no palette steps the fill is transparent, so nothing visible is drawn.
				if(null == paletteSteps || 1 > paletteSteps.Count)
				{
					fgFill.m_color = ColorRD.Transparent;
					fgFill.m_colorGradient = fgFill.m_color;
					fgFill.m_enumGradientFillType = GradientFill.Solid;
				}
				else
				{
					// A stepped palette, a single step or the first step gives a solid colour,
					// because there is no previous step to blend from.
					if(PaletteType.Uniform == palette.m_type ||
						2 > paletteSteps.Count ||
						0 == stepIndex)
					{
						fgFill.m_color = paletteSteps[stepIndex].m_colorRD;
						fgFill.m_colorGradient = paletteSteps[stepIndex].m_colorRD;
						fgFill.m_enumGradientFillType = GradientFill.Solid;
					}
					else
					{
						// A gradient palette blends from the previous step into this one, so
						// stepIndex must be at least 1 here. Vertical gradients run at 90 degrees,
						// or at 270 when reversed.
						fgFill.m_color = paletteSteps[stepIndex - 1].m_colorRD;
						fgFill.m_colorGradient = paletteSteps[stepIndex].m_colorRD;
						if(bHorizontal)
							fgFill.m_dGradientDirection = 0;
						else
							fgFill.m_dGradientDirection = bReversed ? 270 : 90;
						fgFill.m_enumGradientFillType = GradientFill.Linear;
					}
				}
				fgFill.m_enumStyle = RectFillStyle.ColorOnly;
			}
			else if(SurfaceFillStyle.Toned == fillStyle)
			{
				fgFill.m_color = toneColor;
				fgFill.m_colorGradient = toneColor;
				fgFill.m_enumStyle = RectFillStyle.ColorOnly;
				fgFill.m_enumGradientFillType = GradientFill.Solid;
			}
			else if(SurfaceFillStyle.FromSurfacePoints == fillStyle)
			{
				fgFill.m_color = ColorRD.Red;
				fgFill.m_colorGradient = ColorRD.Violet;
				if(bHorizontal)
					fgFill.m_dGradientDirection = 90.0;
				else
					fgFill.m_dGradientDirection = 0;
				fgFill.m_enumGradientFillType = GradientFill.Linear;
			}
			else if(SurfaceFillStyle.None == fillStyle)
			{
				fgFill.m_enumStyle = RectFillStyle.None;
			}
			return fgFill;
		}

		/// <summary>
		/// Creates a solid fill from the middle palette step when needed.
		/// </summary>
		internal static void EnsurePaletteFill(ref Fill fill,
			IChartNode owner, bool bRecreate,
			ValueRangePalette palette)
		{
			// Any existing fill is released before it is replaced, so recreating the fill does not
			// leave the old one behind.
			if(fill == null || bRecreate)
			{
				ChartExtensions.SafeDispose(fill);

				//Create Fill for rectangle
				fill = new Fill(owner);
				fill.m_enumStyle = RectFillStyle.ColorOnly;
				fill.m_enumGradientFillType = GradientFill.Solid;
				// The palette colour is taken from the middle step. For example, 5 steps gives
				// index 2, and 4 steps also gives index 2.
				if(null != palette)
					fill.m_color = palette.m_listSortedPaletteStepsForLegendBox[palette.m_listSortedPaletteStepsForLegendBox.Count / 2].m_colorRD;
				else
					fill.m_color = ColorRD.Green;
			}
		}

		/// <summary>
		/// Draws a fill sample of a legend box item.
		/// </summary>
		internal static void DrawLegendFillSample(LightningChart chart, int x,
			int y, int width,
			int height,
			Fill fill, bool bUnused,
			IRenderingEngine renderingEngine, LegendBoxBase legendBox,
			bool bDeferred)
		{
			// The sample is centred vertically on y and drawn with a 3-pixel inset on each side,
			// but only when the clip against the legend box leaves an area.
			RectangleRD rd = new RectangleRD(x, y - height / 2, width, height);
			if(ibiqq(legendBox, ref rd, false))
			{
				chart.ibivn(
					new RectangleRD(x + 3, y - height / 2,
					width - 6, height), fill, true, rd,
					false, bDeferred);
			}
		}

		#endregion

		/// <summary>
		/// Draws the pie view.
		/// </summary>
		internal void DrawViewPie3D()
		{
			// Without a rendering engine or a pie view there is nothing to draw, so an error is
			// reported and drawing stops.
			if(null == this.m_rd || null == this.m_viewPie3D)
			{
				this.ReportChartMessage(MessageSeverity.RecoverableError,
					MessageType.NullReference, m_rd, global::gtbbp.ljpln(84965),
					null, false, null);
				return;
			}
			m_rd.InitializeXYDraw();

			//Update container for all slices.
			if(this.m_viewPie3D.m_enumFreeDrawDataTypeTarget.HasFlag(ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon))
			{
				this.m_viewPie3D.PendingFreeLegendBoxIconData();
			}
			RectangleRD rd = RectangleRD.Empty;
			m_rd.SetClipRect(rd);
			m_rd.SetRenderState<ElvaRo.RenderingDefinitions.ZBufferType>(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);
			this.DrawChartBackgroundFill();
			m_rd.SetRenderState<ElvaRo.RenderingDefinitions.ZBufferType>(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);
			// The legend item count must be known before the legend box is set up and the axes
			// rectangle is laid out, because both use it for sizing.
			int aLegendItemCount = this.GetScaledPadding();
			//Setup legendbox
			//Before calling DrawLegendBox2(), legendbox must
			//have been initialized
			this.LayoutLegendBox(this.m_viewPie3D.m_legendBox3DPie,
				this.m_viewPie3D, aLegendItemCount, 0, false);

			//Setup AxesRectangle with new dimensions.
			this.m_viewPie3D.CalcAutoMargins(m_title,
				this.m_viewPie3D.m_legendBox3DPie, ref lmtkp,
				ref lmtkq, ref lmtkr, ref lmtks);
			
			//Setup margins
			m_rd.SetMargins(this.m_viewPie3D.m_iMarginLeft,
				this.m_viewPie3D.m_iMarginTop,
				this.m_viewPie3D.m_iMarginRight,
				this.m_viewPie3D.m_iMarginBottom);

			if (m_viewPie3D != null)
			{
				m_viewPie3D.ChangeParentChartNode(this);
			}

			RectangleRD rdlegend = this.m_viewPie3D.MarginsRect;
			rd = m_rd.SetViewPort(rdlegend);

			m_rd.SetClipRect(rdlegend);
			this.m_viewPie3D.CalcCameraProjectionScaling();
			m_rd.PrepareFor3D(false);
			m_rd.SetViewAndProjectionMatrix(m_viewPie3D.m_camera.matViewProjection);
			m_rd.EnableAntiAlias(true);
			// Slices are drawn before the legend, so the legend ends up on top.
			this.DrawPieSlices();
			m_rd.InitializeXYDraw();

			//DRAW LEGENDBOX.
			
			//Draw Legendbox as the last item
			//to make it be always the topmost graphics.
			this.m_legendBoxLayoutCalculator.UpdatePosition(this,
				this.m_viewPie3D.m_legendBox3DPie,
				aLegendItemCount);
			this.m_viewPie3D.DrawMarginEdge();
			this.RenderAnnotations3D(rd);
			m_rd.InitializeXYDraw();
			this.DrawLegendBoxEntries(m_viewPie3D.m_legendBox3DPie, m_viewPie3D, 0, false);

			//Release existing DirectX resources from memory.
			this.m_viewPie3D.ProcessMarginsChanged();

			this.RenderCustomMessage(this.m_viewPie3D);
		}

		/// <summary>
		/// Draws the pie slices and their titles.
		/// </summary>
		private void DrawPieSlices()
		{
			//>Set-up light values as array
			m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_viewPie3D.m_camera.matView);
			m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_viewPie3D.m_camera.matProjection);

			bool bAntiAliasingBeforeDrawing = 11 == this.m_rd.GetDirectX();

			if(m_viewPie3D.UpdateValueCount())
				m_viewPie3D.FreePieImages();
			this.m_viewPie3D.UpdateValuesSum();
			int aLength = this.m_viewPie3D.m_iPieItemCount;
			// When there are no items or the total is not positive, drawing stops early. This also
			// prevents the division by the total below.
			if(1 > aLength || 0 >= this.m_viewPie3D.m_dValuesSum)
			{
				// No share has positive value.
				return;
			}

			// Container of slices and lazy-loaded metrics.
			List<ElvaRo.PieGraphicData> slices = new List<ElvaRo.PieGraphicData>(aLength);
			double fdPieWidth = m_viewPie3D.m_dimensions.m_dWidth;
			double iHeight = m_viewPie3D.m_dimensions.m_dHeight;
			double fdPieDepth = m_viewPie3D.m_dimensions.m_dDepth;

			double fdPartsSum = 0;
			double fdStartAngle = MathRoutines.DegreesAsRadians(
				m_viewPie3D.m_dStartAngle);

			if(double.IsNaN(fdStartAngle))
			{
				fdStartAngle = 0;
			}
			double fdLastAngle = fdStartAngle;

			double fdAngle;
			RDLight3DList lights;

			#region ORDER SLICES.

			// The angles accumulate from the start angle using absolute values. For example,
			// values 1 and 3 with a total of 4 span 90 and 270 degrees. NaN values are skipped and
			// take up no angle.
			for (int i = 0; i < aLength; i++)
			{
				PieSlice slice = m_viewPie3D.m_listPieItems[i];

				//Getting function of items created earlier than chart's creation
				if(null != slice)
				{
					slice.ChangeParentChartNode(m_viewPie3D);
				}

				//If part value is invalid skip part
				if(!Double.IsNaN(slice.m_dValue))
				{
					fdPartsSum += Math.Abs(slice.m_dValue);

					// A NaN result keeps the previous angle, so the slice has zero width and does
					// not corrupt the later slices.
					fdAngle = 2.0 * Math.PI * fdPartsSum /
						m_viewPie3D.m_dValuesSum + fdStartAngle;

					//Verify that not NaN
					if(double.IsNaN(fdAngle))
						fdAngle = fdLastAngle;

					//Update slice geometry
					if(slice.m_bPropertiesChanged)
						slice.SetDistanceAndAngles(fdLastAngle, fdAngle, fdPieWidth,
							iHeight, fdPieDepth);

					//Update camera metrics.
					slice.m_pieGraphicData.CalculateZDistance(m_viewPie3D.m_camera.relativeViewPos);

					slices.Add(slice.m_pieGraphicData);

					fdLastAngle = fdAngle;
				}
			}

			// Slices are sorted by how much they face the camera, then by the third key, and drawn
			// from the last to the first, so the later draws end on top.
			Comparison<ElvaRo.PieGraphicData> compareParts = this.ComparePieItems;

			slices.Sort(compareParts);

			#endregion
			
			lights = CreateRELightsList(this.m_viewPie3D);
			m_rd.SetLighting(lights, m_viewPie3D.m_camera.relativeViewPos);

			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, true);

			int count = slices.Count;

			SharpDX.Matrix matExplodeTranslation = m_mtxIdentity;
			for(int i = count - 1; i >= 0; i-- )
			{
				ElvaRo.PieGraphicData slice = slices[i];
				
				PieSlice part = slice.PieSlice;

				//Update pie-part translation by exploding it.
				if(part.m_bExplode)
				{
					// Exploded slices are moved by their explode offset, and all other slices use
					// the identity matrix.
					matExplodeTranslation = SharpDX.Matrix.Translation(part.m_vertexExplodeCenter);
				}
				else
				{
					matExplodeTranslation = m_mtxIdentity;
				}
				m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, matExplodeTranslation);

				RenderingEngineBase.Material shape = m_viewPie3D.m_material.mt_rcpie3d;
				// The material colour is saved and restored after each slice, so a highlight tint
				// never carries over to the next slice.
				ColorRD belandPirayaPurple = shape.m_emissiveColor;
				if(part.IsHighlighted())
				{
					part.natjj = (Highlight.Off != part.m_mouseHighlight);
					ColorRD dunce = ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient);
					if(part.m_bBlinkOnMouseOver)
					{
						this.lmtcq++;
						dunce = this.lmtby;
					}
					// A highlighted slice is blended 50 percent toward the highlight colour, or
					// toward the blink colour when blinking is on.
					shape.m_emissiveColor = shape.m_emissiveColor.CalculateGradient(dunce, 50);
				}
				else
				{
					part.natjj = false;
				}

				m_rd.SetMaterial(shape);
				m_rd.DrawWith3DDrawData(slice._VertexBuffer);
				shape.m_emissiveColor = belandPirayaPurple;
			}

			// Dismiss lighting transformations.
			m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, this.m_mtxIdentity);
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, false);
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.Ambient, ColorRD.Black.ToArgb());
			m_rd.SetMaterial(this.m_viewPie3D.m_materialDefault);

			m_rd.DisableAuxDepthStencilSurface();

			if (bAntiAliasingBeforeDrawing)
			{
				m_rd.InitializeXYDraw();
			}
			// The viewport is reset to the whole control before the 2D titles are placed.
			m_rd.SetViewPort(new RectangleRD(0f, 0f, lmtct, lmtcs));

			this.m_viewPie3D.CalcCameraProjectionScaling();
			//Reset world matrix
			m_rd.SetViewAndProjectionMatrix(m_viewPie3D.m_camera.matViewProjection);

			// Percentages & titles of each sector.
			for(int i = 0; i < aLength; i++)
			{
				PieSlice item = m_viewPie3D.m_listPieItems[i];

				if(item.m_title.m_bVisible)
				{
					SharpDX.Vector3 dockPosition;
					dockPosition = default(SharpDX.Vector3);

					switch(item.m_titleAlign)
					{
						case AlignmentPie3DTitle.Center:
						{
							dockPosition = item.m_vertexDonutCenter;
							break;
						}
						case AlignmentPie3DTitle.Outside:
						{
							dockPosition = item.m_vertexGroundCenter;
							break;
						}
					}

					double fromWorld = item.m_title.m_worldOffset.m_dX;
					dockPosition.X += (float)fromWorld;
					
					// Titles are raised by half the pie height, so they sit on the top face of the
					// slice.
					dockPosition.Y += (float) (item.m_title.m_worldOffset.m_dY + 0.5 * this.m_viewPie3D.m_dimensions.m_dHeight);
					fromWorld = item.m_title.m_worldOffset.m_dZ;
					dockPosition.Z += (float)fromWorld;

					this.m_viewPie3D.CalcCameraProjectionScaling();

					//Visible Titles
					SharpDX.Vector2 mapped = this.lmtbs.Convert3DWorldCoordToScreenCoordVector(dockPosition, false);
					PointFloat ptTitleLocation =
						new PointFloat(mapped.X, mapped.Y);

					// The user's title text is saved and restored after drawing, so value and
					// percent labels are shown only during this draw.
					string temporaryTitle = item.m_title.m_strTitleText;

					//Update title rectangle to be 2D location
					item.m_title.m_rectText = RectangleRD.Empty;

					if(PieTitleStyle.Values == this.m_viewPie3D.m_titlesStyle)
					{
						item.m_title.m_strTitleText = item.m_dValue.ToString(
							this.m_viewPie3D.m_strTitlesNumberFormat);
					}
					else if(PieTitleStyle.Percents == this.m_viewPie3D.m_titlesStyle)
					{
						// For example, a value of 25 with a total of 200 gives 12.5 before
						// formatting.
						double percentValue = item.m_dValue / this.m_viewPie3D.m_dValuesSum * 100.0;
						item.m_title.m_strTitleText = percentValue.ToString(
							this.m_viewPie3D.m_strTitlesNumberFormat) + global::gtbbp.ljpln(84791);
					}

					this.DrawSeriesTitle3D(ptTitleLocation, item.m_title);
					item.m_title.m_strTitleText = temporaryTitle;
				}
			} // for(int i = 0; i < aLength; i++ )

			this.m_viewPie3D.CalcCameraProjectionScaling();
			m_rd.SetViewAndProjectionMatrix(m_viewPie3D.m_camera.matViewProjection);
		}

		/// <summary>
		/// Orders pie items for drawing by their facing towards the camera.
		/// </summary>
		private int ComparePieItems(ElvaRo.PieGraphicData first, ElvaRo.PieGraphicData second)
		{
			// for camera view direction.
			float fdot1 = SharpDX.Vector3.Dot(first._ShapeTopCenter,
				m_viewPie3D.m_camera.relativeViewPos);
			float fdot2 = SharpDX.Vector3.Dot(second._ShapeTopCenter,
				this.m_viewPie3D.m_camera.relativeViewPos);
			float fdot3 = SharpDX.Vector3.Dot(first._ShapeSideCenter,
				this.m_viewPie3D.m_camera.relativeViewPos);
			float fdot4 = SharpDX.Vector3.Dot(
				second._ShapeSideCenter,
				this.m_viewPie3D.m_camera.relativeViewPos);

			// Each slice counts how many of its two vectors point along the camera direction,
			// giving 0, 1 or 2. A lower count sorts first.
			int iCount1 = 0, iCount2 = 0;
			iCount1 += 0 < fdot1 ? 1 : 0;
			iCount1 += 0 < fdot3 ? 1 : 0;
			iCount2 += 0 < fdot2 ? 1 : 0;
			iCount2 += 0 < fdot4 ? 1 : 0;

			if(iCount1 < iCount2)
			{
				return -1;
			}
			if(iCount2 < iCount1)
			{
				return 1;
			}
			if(first._CalculatedZDistance < second._CalculatedZDistance)
			{
				return -1;
			}
			else if(second._CalculatedZDistance < first._CalculatedZDistance)
			{
				return 1;
			}
			return 0;
		}

		#endregion

		#region PolarViewDraw

		/// <summary>
		/// Draws the polar view.
		/// </summary>
		private void DrawViewPolar()
		{
			this.m_rd.InitializeXYDraw();

			if(null == this.m_viewPolar)
				return;

			//Getting function of items created earlier than chart's creation
			this.m_viewPolar.ChangeParentChartNode(this);

			//Update RDAngleInterval from AngleInterval().
			this.m_viewPolar.ProcessSizingDirty();

			//Update container for all sectors.
			if(this.m_viewPolar.m_enumFreeDrawDataTypeTarget.HasFlag(ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon))
				this.m_viewPolar.PendingFreeLegendBoxIconData();

			// Anti-aliasing is turned on only for levels above 1.
			m_rd.EnableAntiAlias((1u < this.m_renderOptions.m_uiAntiAliasLevel));

			//Check if PixelPointToWorldValue() is ready to work, if not, update axis.
			if(this.m_viewPolar.UpdateViewItemCount())
			{
				this.m_viewPolar.FreeAllLegendBoxIconData();
			}

			// Any failure while drawing is reported as a warning, and the cleanup after the try
			// block still runs.
			try
			{
				this.m_viewPolar.m_vecElementItems.Clear();
				int aLegendItemCount = this.GetScaledPadding();

				//Setup legendbox
				//Before calling DrawLegendBox2(), legendbox must
				//have been initialized
				this.LayoutLegendBox(this.m_viewPolar.m_legendBox,
					this.m_viewPolar, aLegendItemCount, 0, false);

				//Setup AxesRectangle.
				this.m_viewPolar.CalcAutoMargins(m_title,
					this.m_viewPolar.m_legendBox, ref lmtkp,
					ref lmtkq, ref lmtkr, ref lmtks);
			
				//Draw Legendbox before drawing graphics to calculate its width and height.
				this.m_legendBoxLayoutCalculator.UpdatePosition(this,
					this.m_viewPolar.m_legendBox, aLegendItemCount);

				this.DrawChartBackgroundFill();

				//Setup margins
				m_rd.SetMargins(this.m_viewPolar.m_iMarginLeft, this.m_viewPolar.m_iMarginTop,
					this.m_viewPolar.m_iMarginRight, this.m_viewPolar.m_iMarginBottom);

				this.UpdateRoundViewValue();
				RectangleRD rdInner = this.m_viewPolar.SetMarginClipping();

				this.DrawImage_ViewRound_FillGraph(this.m_viewPolar);

				//Grid
				this.DrawPolarGrids(true);

				//Update metrics before making drawings, but after drawing the grid lines.
				m_rd.EnableAntiAlias((1u < this.m_renderOptions.m_uiAntiAliasLevel));
				this.DrawPolarSectors(true);
				this.DrawPolarSeries();
				this.DrawRoundZoomRectangles(this.m_viewPolar);
				this.DrawPolarSectors(false);
				//Grid
				this.DrawPolarGrids(false);

				this.DrawPolarAxes();
				this.DrawPolarEventMarkers();

				//Reset plug-in values
				this.m_viewPolar.SetMarginClipping(rdInner);
				this.m_viewPolar.DrawMarginEdge();

				#region DRAW THE USER INTERFACE CONTROLS.

				this.DrawPolarAnnotations();
				this.DrawLegendBoxEntries(this.m_viewPolar.m_legendBox,
					this.m_viewPolar, 0, false);
				#endregion

				//Update display.
				if(null != this.m_rd && this.m_rd.IsValidDevice() && null != this.m_viewPolar
					&& null != this.m_viewPolar.m_dataCursor
					&& this.m_viewPolar.m_dataCursor.m_bVisible && lmtjb)
				{
					RenderingDefinitions.PointFloat actual =
						new RenderingDefinitions.PointFloat((float)this.lmtfd.X, (float)this.lmtfd.Y);
					this.m_viewPolar.m_dataCursor.ChangeParentChartNode(m_viewPolar);
					this.RenderDataCursor(this.m_viewPolar.m_dataCursor, actual, false);
				}

				this.m_viewPolar.ClearZoomScaleDirty();
			}
			catch(System.Exception e)
			{
				this.ReportChartMessage(MessageSeverity.Warning,
					MessageType.DrawingOfImageFailed, this, e.ToString(),
					e.StackTrace, false, e);
			}

			m_rd.EnableAntiAlias(false);
			this.m_viewPolar.ProcessMarginsChanged();

			this.RenderCustomMessage(this.m_viewPolar);		
		}

		/// <summary>
		/// Stores a value of the polar view when the current view is a round view.
		/// </summary>
		private void UpdateRoundViewValue()
		{
			if(!(this.lmtbt is ViewRoundBase))
			{
				return;
			}

			this.lmtjo = this.m_viewPolar.Diameter;
		}

		// lmtjo: the polar view's diameter kept for the frame (m_dPolarAvailableDiameterPx).
		internal double lmtjo;

		/// <summary>
		/// Draws the grids of the polar axes.
		/// </summary>
		/// <param name="bBehindSeries">Specify <c>true</c> to draw the grids that are not in front of the series.</param>
		private void DrawPolarGrids(bool bBehindSeries)
		{
			if(null == this.m_viewPolar || null == this.m_viewPolar.m_listAxesPolar)
			{
				return;
			}

			for(int i = 0; i < this.m_viewPolar.m_listAxesPolar.Count; i++)
			{
				AxisPolar axisPolar = this.m_viewPolar.m_listAxesPolar[i];

				// An axis draws its grid in this pass only when its front-of-series setting is the
				// opposite of bBehindSeries, so each visible axis is drawn exactly once across the
				// two passes.
				if(axisPolar.m_bVisible &&
					GridVisibilityOrder.FrontOfSeries ==
						axisPolar.GridVisibilityOrder != bBehindSeries)
				{
					if(axisPolar.m_bLayoutDirty)
					{ //refresh metrics in case of axis zoom reset
						axisPolar.UpdateLabelHeight();
					}
					if(axisPolar.m_bIsGridDrawDataDirty)
					{ //refresh metrics in case of axis zoom reset
						axisPolar.CreateGridLines();
					}

					//Update metrics of grid items if needed.
					axisPolar.PosAngularTicks(false);

					m_rd.EnableAntiAlias(axisPolar.m_bAntialiasing);

					//Update grid

					//Concentric circles.
					if(null != axisPolar.m_gridOptionsAngular
						&& axisPolar.m_gridOptionsAngular.m_bVisible
						&& null != axisPolar.m_ddGridAngular)
					{
						this.m_rd.DrawWithDrawData(axisPolar.m_ddGridAngular);
					}

					//Unit circle.
					if(axisPolar.m_bAngularAxisCircleVisible
						&& null != axisPolar.m_circleBuffer)
					{
						this.m_rd.DrawWithDrawData(axisPolar.m_circleBuffer);
					}

					//Radial Lines.
					if(null != axisPolar.natma)
					{
						foreach(global::ElvaRo.RenderingEngine.DrawData lineRD in axisPolar.natma)
						{
							this.m_rd.DrawWithDrawData(lineRD);
						}
					}

					//Axis tick marks.
					if(null != axisPolar.m_ddMajorGrid)
					{
						foreach(global::ElvaRo.RenderingEngine.DrawData lineRD in axisPolar.m_ddMajorGrid)
						{
							this.m_rd.DrawWithDrawData(lineRD);
						}
					}

					if(null != axisPolar.m_ddAngularTicks)
					{
						this.m_rd.DrawWithDrawData(axisPolar.m_ddAngularTicks);
					}
					if(null != axisPolar.m_angularLabels)
					{
						this.m_rd.DrawRotatedStringBatch(axisPolar.m_angularLabels, false);
					}
				}
			}
		}
		#endregion

		#endregion // METHODS

	}

}
