/*
 * Builds legend graphics for palette-colored series: a horizontal magnitude scale, plus small
 * wireframe, dot and fill samples. renderMagnitudeScale turns the palette steps into a GDI+
 * gradient brush over the scale rectangle. It also appends separator rectangles and their fills to
 * the caller's lists, places value labels (skipping those that would overlap earlier ones), and
 * submits the gradient figure through mtuzw.mttde. wireframeRenderer reads the wireframe type from
 * the series and passes it down through the wireframeGeometry overloads. Those overloads return
 * line figures or point-and-color figures, colored from the current palette step, the line style
 * or ColorSpectrumArray, and wireframeRenderer submits each figure. fillStyleRenderer draws a fill
 * sample, split into ColorSpectrumArray bands for surface-point fills.
 */
namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LanneRen: System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
	{
		#region Legend related
		/// <summary>
		/// Renders magnitude scale.
		/// </summary>
		/// <param name="iLeft">Scale begin X coordinate in pixels.</param>
		/// <param name="iTop">Scale begin Y coordinate in pixels.</param>
		/// <param name="iOffsetY">Scale begin offset from the value text.</param>
		/// <param name="series">Related series.</param>
		/// <param name="view">LegendBox base view.</param>
		/// <param name="thickness">The value's causing the scale size (x).</param>
		/// <param name="valueFormat">Value string format.</param>
		/// <param name="rectangle">Drawable area.</param>
		/// <param name="vrp">Magnitude visualization type.</param>
		/// <param name="paletteSteps">Color places.</param>
		/// <param name="offset">Offset.</param>
		/// <param name="minValueLegendLabels">Minimum value legend label information.</param>
		/// <param name="legendLabels">Legend labels information.</param>
		/// <param name="rectangles">Rectangles legend items.</param>
		/// <param name="fills">Fills of legend items.</param>
		private void renderMagnitudeScale(int iLeft, int iTop, int iOffsetY, object series, ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase view, double thickness, string valueFormat, ElvaRo.RenderingDefinitions.RectangleRD rectangle, ValueRangePalette vrp, System.Collections.Generic.List<PaletteStep> paletteSteps, PointInt offset, System.Collections.Generic.List<MinValueLabels> minValueLegendLabels, System.Collections.Generic.List<LegendLabels> legendLabels, System.Collections.Generic.List<ElvaRo.RenderingDefinitions.RectangleRD> rectangles, System.Collections.Generic.List<Fill> fills)
		{
			// svs supplies m_iScaleSizeDim2, which is used both as the separator height and in the
			// label offset below the scale, and m_iScaleBorderWidth, which adds to that offset
			// twice.
			var svs = getResposeSurfaces(view);

			//thickness and thicknessLine
			float thickness2 = (float)thickness;
			// thickness2 is the separator width between palette steps, and 0 means no separators
			// are added. Waterfall, grid and mesh series use the given thickness only when they
			// draw contour lines. Intensity series use 2 for a wireframe with contours, 1 for
			// contours alone and 0 for none. Any other series keeps the given thickness.
			if(series is ElvaRo.WPF.ChartingMVVM.Series3D.WaterfallSeries3D)
			{
				thickness2 = (series as ElvaRo.WPF.ChartingMVVM.Series3D.WaterfallSeries3D).m_contourLineStyle == ContourLineTypeWaterfall.None ? 0 : (float)thickness;
			}
			else if(series is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceGridSeries3D)
			{
				thickness2 = (series as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceGridSeries3D).m_contourLineType == ContourLineType3D.None ? 0 : (float)thickness;
			}
			else if(series is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceMeshSeries3D)
			{
				thickness2 = (series as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceMeshSeries3D).m_contourLineType == ContourLineType3D.None ? 0 : (float)thickness;
			}
			else if(series is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase)
			{
				var item = series as ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase;
				if(item.m_wireframeType == SurfaceWireframeType.Wireframe && item.m_contourLineType != ContourLineTypeXY.None)
				{
					thickness2 = 2;
				}
				else
				{
					thickness2 = item.m_contourLineType == ContourLineTypeXY.None ? 0 : 1.0f;
				}
				ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityMeshSeries.getActualFillStyle(item);
			}

			// The figure is described by two corners of the scale rectangle: its top-left and
			// bottom-right points.
			var points = new ElvaRo.RenderingDefinitions.PointFloat[]
			{
				new ElvaRo.RenderingDefinitions.PointFloat(rectangle.Location.X, rectangle.Location.Y),
				new ElvaRo.RenderingDefinitions.PointFloat(rectangle.Right, rectangle.Bottom)
			};

			var gfi = new GeneralFigureInformation(GeneralFigureInformation.RenderingFigureType.RFT_RectangleList2)
			{
				m_RectangleList2 = points,
			};

			int paletteStepCount = paletteSteps.Count;
			// paletteSteps must hold at least one step, since both index 0 and Count - 1 are read
			// here. The brush runs horizontally (angle 0) across the scale rectangle, from the
			// first step's color to the last step's color.
			var linBrush = new System.Drawing.Drawing2D.LinearGradientBrush(ElvaRo.WPF.ChartingMVVM.Utils.rectangleRDToRectangle(rectangle), ElvaRo.WPF.ChartingMVVM.Utils.colorToColor(paletteSteps[0].mtsnw), ElvaRo.WPF.ChartingMVVM.Utils.colorToColor(paletteSteps[paletteStepCount - 1].mtsnw), 0f);
			linBrush.WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipX;

			// The blend has one entry more than there are steps. Entry 0 pins the first step's
			// color at position 0, and entry i + 1 sits at the upper end of step i. Because entry
			// 1 also carries the first color, the first step's band is a solid color and blending
			// starts only from the second step.
			var colorBlend = new System.Drawing.Drawing2D.ColorBlend(paletteStepCount + 1);
			colorBlend.Colors[0] = ElvaRo.WPF.ChartingMVVM.Utils.colorToColor(paletteSteps[0].mtsnw);
			colorBlend.Positions[0] = 0;
			float left = offset.X, top = offset.Y;
			float fX = iLeft + left, fY = iTop + top;
			// maxDiv is the value span from the palette minimum to the last step's maximum; the
			// logarithmic case below replaces it with the same span in base-2 logarithms.
			double maxDiv = paletteSteps[paletteStepCount - 1].m_dMaxValue - vrp.m_dMinValue;
			// The scale runs along X, so its pixel length is taken from the rectangle's width and
			// every step's pixel width is a share of this value.
			double height = rectangle.Width;
			bool isLogarithmic = vrp.isLogarithmic();
			double diff = 1d, tickValue = 0;

			LegendLabelShowMode llsm = vrp.m_LegendLabelShowMode;
			// tickValue is the pixel offset of the first step boundary. Example in the default
			// mode: minimum 0, step maxima 10, 20 and 40, width 200, so maxDiv = 40, diff = 10 and
			// tickValue = 200 * 10 / 40 = 50.
			switch(llsm)
			{
					case LegendLabelShowMode.ValueDependedLogarithmical:
							// The logarithmic branch uses base-2 logarithms of the minimum and the
							// step maxima, so these values must be positive. Otherwise Math.Log
							// returns NaN or negative infinity and the positions and widths become
							// invalid.
							if(isLogarithmic)
							{
								maxDiv = System.Math.Log(paletteSteps[paletteStepCount - 1].m_dMaxValue, 2) - System.Math.Log(vrp.m_dMinValue, 2);
								diff = System.Math.Abs(System.Math.Log(paletteSteps[0].m_dMaxValue, 2) - System.Math.Log(vrp.m_dMinValue, 2));
								tickValue = height * diff / maxDiv;
							}
							else
							{
								maxDiv = paletteSteps[paletteStepCount - 1].m_dMaxValue - vrp.m_dMinValue;
								diff = System.Math.Abs(paletteSteps[0].m_dMaxValue - vrp.m_dMinValue);
								tickValue = height * diff / maxDiv;
							}
							break;
					case LegendLabelShowMode.EquidistantAllocation:
							// Equidistant allocation ignores the values entirely: for example, a
							// width of 200 with 4 steps gives each step 50 pixels.
							tickValue = height / paletteStepCount;
							break;
					default:
							maxDiv = paletteSteps[paletteStepCount - 1].m_dMaxValue - vrp.m_dMinValue;
							diff = System.Math.Abs(paletteSteps[0].m_dMaxValue - vrp.m_dMinValue);
							tickValue = height * diff / maxDiv;
							break;
			}

			float tick = (float)tickValue;
			// The separator added here sits one first-step width to the right of the scale's
			// start.
			if(0 < thickness2)
			{
				var item = new Fill(null)
				{
					mtsnw = getPaletteStepColor(series, paletteSteps, 0),
					m_enumGradientFillType = GradientFill.Solid,
					m_enumStyle = RectFillStyle.ColorOnly
				};

				rectangles.Add(new ElvaRo.RenderingDefinitions.RectangleRD(fX + tick, fY, thickness2, svs.m_iScaleSizeDim2));
				fills.Add(item);
			}

			// maxValue is the linear value span, used to normalise blend positions in the
			// non-logarithmic branches.
			double maxValue = paletteSteps[paletteStepCount - 1].m_dMaxValue - vrp.m_dMinValue;
			double minValue = vrp.m_dMinValue;

			// Each pass fills blend entry i + 1, gets the pixel width of step i, may add the
			// separator after that step, and places the label for the step's left boundary. left
			// accumulates step widths plus separator widths, so later separators and labels move
			// right by the width of every earlier separator.
			for(int i = 0; i < paletteStepCount; i++)
			{
				float relation;
				string text = valueFormat;
				llsm = vrp.m_LegendLabelShowMode;
				switch(llsm)
				{
					case LegendLabelShowMode.ValueDependedLogarithmical:
						if(isLogarithmic)
						{
							double value = System.Math.Log(paletteSteps[i].m_dMaxValue, 2);
							// In the logarithmic mode, the position is the step maximum's share of
							// the span in base-2 logarithms. For the last step, this share is the
							// span divided by itself, which gives 1.
							colorBlend.Positions[i + 1] = (float)((value - System.Math.Log(minValue, 2)) / maxDiv);

							// The step's pixel width is proportional to the distance from the
							// previous boundary, or from the minimum for the first step, in the
							// same units as maxDiv.
							diff = value - (i == 0 ? System.Math.Log(minValue, 2) : System.Math.Log(paletteSteps[i - 1].m_dMaxValue, 2));
							relation = (float)(diff * height / maxDiv);
						}
						else
						{
							// With the example values (minimum 0, maxima 10, 20 and 40, width
							// 200), positions come out as 0.25, 0.5 and 1.0 and step widths as 50,
							// 50 and 100 pixels. In every mode the last position works out to the
							// full span over itself, which GDI+ requires to be 1 when
							// InterpolationColors is set.
							colorBlend.Positions[i + 1] = (float)((paletteSteps[i].m_dMaxValue - minValue) / maxValue);
							diff = paletteSteps[i].m_dMaxValue - (i == 0 ? vrp.MinValue : paletteSteps[i - 1].m_dMaxValue);
							relation = (float)(diff * height / maxDiv);
						}
						break;
					case LegendLabelShowMode.EquidistantAllocation:
						// tick equals the equal step width here and stays unchanged through the
						// loop, so positions come out as (i + 1) / paletteStepCount.
						colorBlend.Positions[i + 1] = (tick * (i + 1 )) / rectangle.Width;
						relation = tick;
						break;
					default:
						colorBlend.Positions[i + 1] = (float)((paletteSteps[i].m_dMaxValue - minValue) / maxValue);
						diff = paletteSteps[i].m_dMaxValue - (i == 0 ? vrp.MinValue : paletteSteps[i - 1].m_dMaxValue);
						relation = (float)(diff * height / maxDiv);
						break;
				}
				colorBlend.Colors[i + 1] = ElvaRo.WPF.ChartingMVVM.Utils.colorToColor(paletteSteps[i].mtsnw);

				float controlWitdh = relation;
				tick = controlWitdh;
				// The first label shows the palette minimum formatted with valueFormat. Every
				// later label takes the text for index i - 1 from
				// ValueRangePaletteUtils.getLabelText, which marks the boundary between steps i -
				// 1 and i.
				if (i == 0)
				{
					text = vrp.m_dMinValue.ToString(valueFormat);
				}
				else
				{
					text = text = ValueRangePaletteUtils.getLabelText(series, vrp, i - 1);
				}

				// Separators go after every step except the last, so the end of the scale gets
				// none.
				if (0 < thickness2 && i < paletteStepCount - 1)
				{
					var item = new Fill(null)
					{
						mtsnw = getPaletteStepColor(series, paletteSteps, i),
						m_enumGradientFillType = GradientFill.Solid,
						m_enumStyle = RectFillStyle.ColorOnly
					};

					rectangles.Add(new ElvaRo.RenderingDefinitions.RectangleRD(iLeft + left + controlWitdh, fY, thickness2, svs.m_iScaleSizeDim2));
					fills.Add(item);
				}

				var min = mtuvd(text, view.m_fontValueText);
				
				// The label box is centered horizontally on the left boundary of step i and placed
				// below the scale. Its location is truncated to whole pixels for overlap tests,
				// while the legend label itself keeps the float coordinates.
				float xValue = iLeft + left - min.Width / 2;
				float yValue = iOffsetY + offset.Y + iTop + svs.m_iScaleBorderWidth * 2 + svs.m_iScaleSizeDim2;
				min.Location = new ElvaRo.RenderingDefinitions.PointFloat((int)xValue, (int)yValue);

				// A boundary label is kept only if its box does not overlap any label already
				// collected in minValueLegendLabels. After that, it also needs the minimum-label
				// flag (for i == 0) or step i's own flag to be set.
				if (i < paletteStepCount - 1 && !isOverridingLabel(minValueLegendLabels, min))
				{
					bool showValue = i == 0 ? vrp.m_bShowMinValueLegendLabel : paletteSteps[i].m_bShowLegendLabel;
					if(showValue)
					{
						minValueLegendLabels.Add(new MinValueLabels(text, min, false));
						// The new legend label is tied by ref to the mtsnr field of the entry just
						// appended to minValueLegendLabels, so that entry must be added first.
						legendLabels.Add(new LegendLabels(svs, null, text, new ElvaRo.RenderingDefinitions.PointFloat(xValue, yValue), view.m_fontValueText, view.m_colorValueText, StringAlignment.Far, StringAlignment.Far, 0d, ref minValueLegendLabels[minValueLegendLabels.Count-1].mtsnr)
						{ 
							mtsoa = mtuvd(text, view.m_fontValueText) 
						});
					}
				}
				else if (i == paletteStepCount - 1)
				{
					// The maximum's text box is used here only for overlap testing. It is placed
					// one step width plus one separator width to the right of the current label's
					// box.
					string maxValueStr = ValueRangePaletteUtils.getLabelText(series, vrp, paletteStepCount - 1);
					var max = mtuvd(maxValueStr, view.m_fontValueText);
					max.Location = new ElvaRo.RenderingDefinitions.PointFloat((int)(xValue + controlWitdh + thickness2), (int)yValue);

					if(paletteSteps[paletteStepCount - 1].m_bShowLegendLabel)
					{
						// On the last step, its left-boundary label is added only when the step's
						// label flag is set, the label clears all earlier labels, and it also
						// clears the box reserved for the maximum.
						if(!isOverridingLabel(minValueLegendLabels, min))
						{
							if(!isOverridingLabel(new System.Collections.Generic.List<MinValueLabels>(1) {new MinValueLabels(text, min, false)}, max))
							{
								minValueLegendLabels.Add(new MinValueLabels(text, min, false));
								legendLabels.Add(new LegendLabels(svs, null, text, new ElvaRo.RenderingDefinitions.PointFloat(xValue, yValue), view.m_fontValueText, view.m_colorValueText, StringAlignment.Far, StringAlignment.Far, 0d, ref minValueLegendLabels[minValueLegendLabels.Count - 1].mtsnr)
								{ 
									mtsoa = mtuvd(text, view.m_fontValueText) 
								});
							}
						}
					}
				}
				// Advancing by the step width plus the separator width keeps labels and separators
				// aligned with the separator rectangles added above.
				left += controlWitdh + thickness2;
			}

			// The maximum label is centered on the scale's end, at the final value of left. It is
			// added without an overlap test and registered with an empty rectangle.
			if(paletteSteps[paletteStepCount - 1].m_bShowLegendLabel)
			{
				var maxText = ValueRangePaletteUtils.getLabelText(series, vrp, paletteStepCount - 1);
				var maxSize = mtuvd(maxText, view.m_fontValueText);
				minValueLegendLabels.Add(new MinValueLabels(maxText, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
				legendLabels.Add(new LegendLabels(svs, null, maxText, new ElvaRo.RenderingDefinitions.PointFloat(iLeft + left - maxSize.Width / 2, iOffsetY + offset.Y + iTop + svs.m_iScaleBorderWidth * 2 + svs.m_iScaleSizeDim2), view.m_fontValueText, view.m_colorValueText, StringAlignment.Far, StringAlignment.Far, 0d, ref minValueLegendLabels[minValueLegendLabels.Count - 1].mtsnr)
				{ 
					mtsoa = mtuvd(maxText, view.m_fontValueText) 
				});
			}

			// The blend is applied only after every position and color is filled in. It replaces
			// the brush's two-color gradient with the per-step gradient before the figure is
			// submitted.
			linBrush.InterpolationColors = colorBlend;
			gfi.mttbl = linBrush;
			mtuzw.mttde(gfi, true);
		}
		#endregion

		#region Misc
		/// <summary>
		/// Renders wireframe for the palettized surface or waterfall.
		/// </summary>
		/// <param name="rX">X coordinate in pixels in the legend box.</param>
		/// <param name="rY">Y coordinate in pixels in the legend box.</param>
		/// <param name="rWidth">Width in pixels in the legend box.</param>
		/// <param name="rHeight">Height in pixels in the legend box.</param>
		/// <param name="iBorderThickness">Border thickness.</param>
		/// <param name="iDepth">Depth border line offset.</param>
		/// <param name="series">Series.</param>
		/// <param name="paletteSteps">Color places.</param>
		/// <param name="currentStep">Currently assessed color place.</param>
		private void wireframeRenderer(object series, float rX, float rY, float rWidth, float rHeight, float iBorderThickness, float iDepth, System.Collections.Generic.List<PaletteStep> paletteSteps, int currentStep)
		{
			// gfis stays null when the series is none of the four handled types or its wireframe
			// type is None, and then nothing is drawn.
			System.Collections.Generic.List<GeneralFigureInformation> gfis = null;
			if(series is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceGridSeries3D)
			{
				var item = series as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceGridSeries3D;
				if(item.m_wireframeType != SurfaceWireframeType3D.None)
				{
					// The arguments fill the overload's (iX, iY, width, height, stepX, stepY)
					// slots in the order given here. The palette counts as gradient only when its
					// type is PaletteType.Gradient.
					gfis = wireframeGeometry(rX, rY, iBorderThickness, iDepth, rWidth, rHeight, (LineStyle)item.m_lineStyleWireframe, item.m_wireframeType, paletteSteps, currentStep, item.m_palette.m_type == PaletteType.Gradient);
				}
			}
			else if(series is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceMeshSeries3D)
			{
				var item = series as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceMeshSeries3D;
				if(item.m_wireframeType != SurfaceWireframeType3D.None)
				{
					gfis = wireframeGeometry(rX, rY, iBorderThickness, iDepth, rWidth, rHeight, (LineStyle)item.m_lineStyleWireframe, item.m_wireframeType, paletteSteps, currentStep, item.m_palette.m_type == PaletteType.Gradient);
				}
			}
			else if(series is ElvaRo.WPF.ChartingMVVM.Series3D.WaterfallSeries3D)
			{
				var item = series as ElvaRo.WPF.ChartingMVVM.Series3D.WaterfallSeries3D;
				if(item.m_wireframeStyle != WaterfallWireframeType.None)
				{
					gfis = wireframeGeometry(rX, rY, iBorderThickness, iDepth, rWidth, rHeight, (LineStyle)item.m_lineStyleWireframe, item.m_wireframeStyle, paletteSteps, currentStep, item.m_palette.m_type == PaletteType.Gradient);
				}
			}
			else if(series is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase)
			{
				var item = series as ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase;
				if(item.m_wireframeType != SurfaceWireframeType.None)
				{
					// Intensity series convert their wireframe type through Utils.mttko, and the
					// type it returns decides which wireframeGeometry overload is called.
					gfis = wireframeGeometry(rX, rY, iBorderThickness, iDepth, rWidth, rHeight, item.m_lineStyleWireframe, ElvaRo.WPF.ChartingMVVM.Utils.mttko(item.m_wireframeType), paletteSteps, currentStep, item.m_palette.m_type == PaletteType.Gradient);
				}
			}

			if(gfis != null)
			{
				foreach (GeneralFigureInformation gfi in gfis)
				{
					mtuzw.mttde(gfi, true);
				}
			}
			
		}

		/// <summary>
		/// Works on a copy of the caller's line style, so the color change below does not reach the
		/// series' own style. A waterfall painted by Y takes the color of the current palette step.
		/// The waterfall type is then mapped onto the matching 3D wireframe builder, and None
		/// yields null.
		/// </summary>
		private System.Collections.Generic.List<GeneralFigureInformation> wireframeGeometry(float iX, float iY, float width, float height, float stepX, float stepY, LineStyle lineStyle, WaterfallWireframeType wireframeType, System.Collections.Generic.List<PaletteStep> paletteSteps, int currentStep, bool palettized)
		{
			var ls = new LineStyle(null)
			{
				mtsnw = lineStyle.mtsnw,
				m_enumPattern = lineStyle.m_enumPattern,
				m_dWidth = lineStyle.m_dWidth
			};

			if (wireframeType == WaterfallWireframeType.WireframePalettedByY)
				ls.mtsnw = paletteSteps[currentStep].mtsnw;

			System.Collections.Generic.List<GeneralFigureInformation> fig = null;
			switch(wireframeType)
			{
					case WaterfallWireframeType.Wireframe:
						fig = wireframeGeometry(iX, iY, width, height, stepX, stepY, SurfaceWireframeType3D.Wireframe, paletteSteps, currentStep, ls, palettized);
							break;
					case WaterfallWireframeType.WireframePalettedByY:
						fig = wireframeGeometry(iX, iY, width, height, stepX, stepY, SurfaceWireframeType3D.WireframePalettedByY, paletteSteps, currentStep, ls, palettized);
							break;
					case WaterfallWireframeType.WireframeSourcePointColored:
						fig = wireframeGeometry(iX, iY, width, height, stepX, stepY, SurfaceWireframeType3D.WireframeSourcePointColored, ls);
							break;
					case WaterfallWireframeType.None:
							break;
			}
			ls.Dispose();
			return fig;
		}

		/// <summary>
		/// Copies the line style with the anti-aliasing member mtwja set to AntiAliasing.mtskj,
		/// then dispatches by wireframe type. The plain, Y-painted and value-painted dot types go
		/// to the point builder with height reduced by half a step. Source-point-colored dots use
		/// the spectrum dot builder. The three plain or palette-painted wireframe types go to the
		/// palette line builder, and source-point-colored wireframes use the spectrum line builder.
		/// </summary>
		private System.Collections.Generic.List<GeneralFigureInformation> wireframeGeometry(float iX, float iY, float width, float height, float stepX, float stepY, LineStyle lineStyle, SurfaceWireframeType3D wireframeType, System.Collections.Generic.List<PaletteStep> paletteSteps, int currentStep, bool palettized)
		{
			var ls = new LineStyle(null)
			{
				mtsnw = lineStyle.mtsnw,
				m_enumPattern = lineStyle.m_enumPattern,
				mtwja = ElvaRo.WPF.ChartingMVVM.RenderingDefinitions.AntiAliasing.mtskj,
				m_dWidth = lineStyle.m_dWidth
			};

			System.Collections.Generic.List<GeneralFigureInformation> fig = null;
			switch(wireframeType)
			{
				case SurfaceWireframeType3D.Dots:
					// Plain dots are always built unpalettized, whatever the palette type.
					fig = wireframeGeometry(true, iX, iY, stepX, stepY, width, height - stepY / 2f, wireframeType, ls.mtsnw, paletteSteps, currentStep, false, false);
					break;
				case SurfaceWireframeType3D.DotsPalettedByY:
				case SurfaceWireframeType3D.DotsPalettedByValue:
					fig = wireframeGeometry(true, iX, iY, stepX, stepY, width, height - stepY / 2f, wireframeType, ls.mtsnw, paletteSteps, currentStep, palettized, false);
					break;
				case SurfaceWireframeType3D.DotsSourcePointColored:
					fig = wireframeGeometry(true, iX, iY, width, height, stepX, stepY);
					break;
				case SurfaceWireframeType3D.Wireframe:
				case SurfaceWireframeType3D.WireframePalettedByY:
				case SurfaceWireframeType3D.WireframePalettedByValue:
					fig = wireframeGeometry(iX, iY, width, height, stepX, stepY, wireframeType, paletteSteps, currentStep, ls, palettized);
					break;
				case SurfaceWireframeType3D.WireframeSourcePointColored:
					fig = wireframeGeometry(iX, iY, width, height, stepX, stepY, wireframeType, ls);
					break;
				case SurfaceWireframeType3D.None:
					break;
			}

			ls.Dispose();
			return fig;
		}

		/// <summary>
		/// Builds wireframe lines colored from ColorSpectrumArray, which needs at least two
		/// entries. The height is cut into Length - 1 equal bands, and each line takes its color
		/// from mtssg applied to the band's two bounding colors with a 0–100 percentage. Example:
		/// height 100 with 5 colors gives bands of 25 pixels. A line at y = iY + 30 falls in band 1
		/// at 20 percent, between entries 1 and 2.
		/// </summary>
		private System.Collections.Generic.List<GeneralFigureInformation> wireframeGeometry(float iX, float iY, float width, float height, float stepX, float stepY, SurfaceWireframeType3D wireframeType, LineStyle lineStyle)
		{
			var gfis = new System.Collections.Generic.List<GeneralFigureInformation>();
			var singlePoint = new ElvaRo.RenderingDefinitions.PointFloat[2];

			int div = ColorSpectrumArray.Length;
			float dim = height / (div - 1);
			float oldPal = iY;
			int iColorOffset = 0;

			//horizontal lines
			for (float y = iY; y < iY + height; y += stepY)
			{
				// The band index moves forward by at most one per line, so a step larger than a
				// band makes the color lag behind y without ever indexing past the end of the
				// array.
				if (oldPal + dim < y) 
				{
					oldPal += dim;
					iColorOffset++;
				}
				double percentage = (y - oldPal) / dim * 100f;
				var pColor = ColorSpectrumArray[iColorOffset];
				var cColor = ColorSpectrumArray[iColorOffset + 1];

				singlePoint[0] = new ElvaRo.RenderingDefinitions.PointFloat(iX, y);
				singlePoint[1] = new ElvaRo.RenderingDefinitions.PointFloat(iX + width, y);

				var ls = new LineStyle(null)
				{
					mtsnw = pColor.mtssg(cColor, percentage),
					m_enumAntiAliasing = lineStyle.m_enumAntiAliasing,
					mtwja = lineStyle.mtwja,
					m_enumPattern = lineStyle.m_enumPattern,
					m_dWidth = lineStyle.m_dWidth,
					m_iPatternScale = lineStyle.m_iPatternScale
				};
				gfis.Add(mtuzw.mttdo(singlePoint, true, ls, false));
				ls.Dispose();
			}

			//vertical lines
			for(float x = iX; x < iX + width; x += stepX)
			{
				oldPal = iY; 
				iColorOffset = 0;
				// Each column is drawn as stepY-long segments so that every segment can take its
				// own band color. The color is reset to the first band at the start of each
				// column.
				for(float y = iY; y < iY + height; y += stepY)
				{
					// The last segment is pulled back so that it ends exactly at the bottom edge.
					// The following increment then lands on iY + height and ends the loop.
					if(iY + height < y + stepY)
					{
						y = iY + height - stepY;
					}
					if (oldPal + dim < y) 
					{
						oldPal += dim;
						iColorOffset++;
					}
					double percentage = (y - oldPal) / dim * 100f;
					var pColor = ColorSpectrumArray[iColorOffset];
					var cColor = ColorSpectrumArray[iColorOffset + 1];

					singlePoint[0] = new ElvaRo.RenderingDefinitions.PointFloat(x, y);
					singlePoint[1] = new ElvaRo.RenderingDefinitions.PointFloat(x, y + stepY);

					var ls = new LineStyle(null)
					{
						mtsnw = pColor.mtssg(cColor, percentage),
						m_enumAntiAliasing = lineStyle.m_enumAntiAliasing,
						mtwja = lineStyle.mtwja,
						m_enumPattern = lineStyle.m_enumPattern,
						m_dWidth = lineStyle.m_dWidth,
						m_iPatternScale = lineStyle.m_iPatternScale
					};
					gfis.Add(mtuzw.mttdo(singlePoint, true, ls, false));
					ls.Dispose();
				}
			}

			return gfis;
		}

		/// <summary>
		/// Builds wireframe lines colored from the palette. c is the current step's color, and oldC
		/// is the previous step's color, or c for the first step. A plain wireframe turns
		/// palettizing off and uses the line style's own color. The palette-painted types set the
		/// style's color to c, which changes the copy made by the caller.
		/// </summary>
		private System.Collections.Generic.List<GeneralFigureInformation> wireframeGeometry(float iX, float iY, float width, float height, float stepX, float stepY, SurfaceWireframeType3D wireframeType, System.Collections.Generic.List<PaletteStep> paletteSteps, int currentStep, LineStyle ls, bool palettized)
		{
			var gfis = new System.Collections.Generic.List<GeneralFigureInformation>();

			var c = paletteSteps[currentStep].mtsnw;
			var oldC = currentStep >= 1? paletteSteps[currentStep - 1].mtsnw : c;

			if(wireframeType == SurfaceWireframeType3D.Wireframe)
			{
				palettized = false;
				c = ls.mtsnw;
			}
			else if(wireframeType == SurfaceWireframeType3D.WireframePalettedByY || wireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
			{
				ls.mtsnw = c;
			}
			var singlePoint = new ElvaRo.RenderingDefinitions.PointFloat[2];

			double iDiv = 0;
			// relation is the number of stepX intervals across the width. Segment or column k gets
			// percentage 100 * k / relation; for example, width 100 and stepX 20 give 0, 20, 40,
			// 60 and 80 percent.
			double relation = width / stepX;
			for(float y = iY; y < iY + height; y += stepY)
			{
				if(palettized)
				{
					iDiv = 0;						
					// When palettized, each horizontal line is split into stepX segments that run
					// from oldC toward c from left to right. The last segment is clamped to end
					// one pixel short of the right edge, and the next increment ends the loop.
					for(float x = iX; x < iX + width - 1; x += stepX)
					{
						if(iX + width - 1 < x + stepX)
						{
							x = iX + width - stepX - 1;
						}
						double percentage = 100 * iDiv / relation;
						singlePoint[0] = new ElvaRo.RenderingDefinitions.PointFloat(x, y);
						singlePoint[1] = new ElvaRo.RenderingDefinitions.PointFloat(x + stepX, y);
						var ls2 = new LineStyle(null)
						{
							mtsnw = oldC.mtssg(c, percentage),
							m_enumAntiAliasing = ls.m_enumAntiAliasing,
							mtwja = ls.mtwja,
							m_enumPattern = ls.m_enumPattern,
							m_dWidth = ls.m_dWidth,
							m_iPatternScale = ls.m_iPatternScale
						};
						gfis.Add(mtuzw.mttdo(singlePoint, true, ls2, false));
						ls2.Dispose();
						iDiv++;
					}

				}
				else
				{
					singlePoint[0] = new ElvaRo.RenderingDefinitions.PointFloat(iX, y);
					singlePoint[1] = new ElvaRo.RenderingDefinitions.PointFloat(iX + width, y);

					gfis.Add(mtuzw.mttdo(singlePoint, true, ls, false));
				}
			}

			iDiv = 0;
			relation = width / stepX;
			// Vertical lines span the full height. When palettized, each column gets its own blend
			// color, advancing left to right with the same percentages as the horizontal segments.
			for(float x = iX; x < iX + width; x += stepX)
			{
				singlePoint[0] = new ElvaRo.RenderingDefinitions.PointFloat(x, iY);
				singlePoint[1] = new ElvaRo.RenderingDefinitions.PointFloat(x, iY + height);
				if(palettized)
				{
					var ls2 = new LineStyle(null)
					{
						m_enumAntiAliasing = ls.m_enumAntiAliasing,
						mtwja = ls.mtwja,
						m_enumPattern = ls.m_enumPattern,
						m_dWidth = ls.m_dWidth,
						m_iPatternScale = ls.m_iPatternScale
					};
					
					double percentage = 100 * iDiv / relation;
					ls2.mtsnw = oldC.mtssg(c, percentage);
					gfis.Add(mtuzw.mttdo(singlePoint, true, ls2, false));
					ls2.Dispose();
					iDiv++;
				}
				else
				{
					gfis.Add(mtuzw.mttdo(singlePoint, true, ls, false));
				}
			}

			return gfis;
		}

		/// <summary>
		/// Builds one point figure colored from ColorSpectrumArray, with each dot placed at the
		/// center of a stepX by stepY cell. The arrays are sized as an upper bound on the cells the
		/// loops visit, one column and one row more than fit. byColumns walks columns left to right
		/// and rows top down, coloring by y band. Otherwise rows go from the bottom up and the
		/// color follows x bands across the width.
		/// </summary>
		private System.Collections.Generic.List<GeneralFigureInformation> wireframeGeometry(bool byColumns, float iX, float iY, float width, float height, float stepX, float stepY)
		{
			var gfis = new System.Collections.Generic.List<GeneralFigureInformation>();
			float columns = (int)(width / stepX + 1f);
			float rows = (int)(height / stepY + 1f);
			int count = (int)(System.Math.Max(1f, columns) * System.Math.Max(1f, rows));
			var points = new ElvaRo.RenderingDefinitions.PointFloat[count];
			var colors = new ElvaRo.RenderingDefinitions.ColorRD[count];
			int index = 0;
			int div = ColorSpectrumArray.Length;

			if(byColumns)
			{
				float dim = height / (div - 1);
				for(float x = 0f; x < width; x += stepX)
				{
					float oldPal = 0f;
					int iColorOffset = 0;
					for(float y = 0f; y < height - stepY / 2f; y += stepY)
					{
						if(oldPal + dim < y)
						{
							oldPal += dim;
							iColorOffset++;
						}
						double percentage = (y - oldPal) / dim * 100f;
						colors[index] = ColorSpectrumArray[iColorOffset].mtssg(ColorSpectrumArray[iColorOffset + 1], percentage);
						points[index++] = new ElvaRo.RenderingDefinitions.PointFloat(iX + x + stepX / 2f, iY + y + stepY / 2f);
					}
				}
			}
			else
			{
				float dim = width / (div - 1);
				for(float y = height; 0f < y - stepY / 2f; y -= stepY)
				{
					float oldPal = 0f;
					int iColorOffset = 0;
					for(float x = 0f; x < width; x += stepX)
					{
						if(oldPal + dim < x)
						{
							oldPal += dim;
							iColorOffset++;
						}
						double percentage = (x - oldPal) / dim * 100f;
						colors[index] = ColorSpectrumArray[iColorOffset].mtssg(ColorSpectrumArray[iColorOffset + 1], percentage);
						points[index++] = new ElvaRo.RenderingDefinitions.PointFloat(iX + x + stepX / 2f, iY + y - stepY / 2f);
					}
				}
			}

			gfis.Add(mtuzw.mttek(points, colors));
			return gfis;
		}

		/// <summary>
		/// Builds one point figure with a dot per stepX by stepY cell. Only DotsPalettedByY keeps
		/// palettizing. Plain Dots use the line style's color, and every other type uses the
		/// current step's color. The callers in this file always pass byColumns true and ascending
		/// false.
		/// </summary>
		private System.Collections.Generic.List<GeneralFigureInformation> wireframeGeometry(bool byColumns, float iX, float iY, float stepX, float stepY, float width, float height, SurfaceWireframeType3D wireframeType, ElvaRo.RenderingDefinitions.ColorRD lineStyleColor, System.Collections.Generic.List<PaletteStep> paletteSteps, int currentStep, bool palettized, bool ascending)
		{
			var c = paletteSteps[currentStep].mtsnw;
			var oldC = currentStep >= 1 ? paletteSteps[currentStep - 1].mtsnw : c;
			float columns = (int)(width / stepX + 1f);
			float rows = (int)(height / stepY + 1f);
			int count = (int)(System.Math.Max(1f, columns) * System.Math.Max(1f, rows));

			if(wireframeType != SurfaceWireframeType3D.DotsPalettedByY)
			{
				palettized = false;
			}

			var points = new ElvaRo.RenderingDefinitions.PointFloat[count];
			var colors = new ElvaRo.RenderingDefinitions.ColorRD[count];
			var color = c;
			if(wireframeType == SurfaceWireframeType3D.Dots)
			{
				color = lineStyleColor;
			}

			double iDiv = 0;
			int index = 0;
			if(byColumns)
			{
				// Columns are visited from the right edge down to 0 inclusive, which gives columns
				// iterations. When palettized, the colors blend from oldC toward c: width 40 and
				// stepX 10 give percentages 0, 20, 40, 60 and 80 for x = 40 down to 0.
				for(float x = width; 0f <= x; x -= stepX)
				{
					if(palettized)
					{
						double percentage = 100d * iDiv / columns;
						color = oldC.mtssg(c, percentage);
						iDiv++;
					}
					for(float y = 0f; y < height; y += stepY)
					{
						colors[index] = color;
						points[index++] = new ElvaRo.RenderingDefinitions.PointFloat(iX + x + stepX / 2f, iY + y + stepY / 2f);
					}
				}
			}
			else if(ascending)
			{
				for(float y = 0f; y < height; y += stepY)
				{
					if(palettized)
					{
						double percentage = 100d * iDiv / rows;
						color = oldC.mtssg(c, percentage);
						iDiv++;
					}
					for(float x = 0f; x < width; x += stepX)
					{
						colors[index] = color;
						points[index++] = new ElvaRo.RenderingDefinitions.PointFloat(iX + x + stepX / 2f, iY + y + stepY / 2f);
					}
				}
			}
			else
			{
				// Rows go from the bottom up and stop once less than half a step remains, so dot
				// centers stay inside the height.
				for(float y = height; 0f < y - stepY / 2f; y -= stepY)
				{
					if(palettized)
					{
						double percentage = 100d * iDiv / rows;
						color = oldC.mtssg(c, percentage);
						iDiv++;
					}
					for(float x = 0f; x < width; x += stepX)
					{
						colors[index] = color;
						points[index++] = new ElvaRo.RenderingDefinitions.PointFloat(iX + x + stepX / 2f, iY + y - stepY / 2f);
					}
				}
			}

			return new System.Collections.Generic.List<GeneralFigureInformation>(1) { mtuzw.mttek(points, colors) };
		}

		/// <summary>
		/// For surface-point fills, the region is split top to bottom into
		/// ColorSpectrumArray.Length - 1 equal bands. Each band is drawn with sFill set to run from
		/// spectrum entry i in mtuot to entry i + 1 in mtsnw. sFill is modified in place and keeps
		/// the last band's colors afterwards. Every other fill style draws the region as a single
		/// rectangle.
		/// </summary>
		private void fillStyleRenderer(SurfaceFillStyle surfaceFill, ElvaRo.RenderingDefinitions.RectangleRD pRegion, ElvaRo.WPF.ChartingMVVM.Fill sFill, ElvaRo.RenderingDefinitions.RectangleRD outputArea)
		{
			switch(surfaceFill)
			{
				case SurfaceFillStyle.FromSurfacePoints:
					float dim = pRegion.Height / (ColorSpectrumArray.Length - 1);
					float y = pRegion.Y;
					for(int i = 0; i < ColorSpectrumArray.Length - 1; i++)
					{
						var r2 = new ElvaRo.RenderingDefinitions.RectangleRD(pRegion.X, y, pRegion.Width, dim);
						sFill.mtsnw = ColorSpectrumArray[i+1];
						sFill.mtuot = ColorSpectrumArray[i];
						drawRectangle(r2, sFill, true);

						y += dim;
					}
					break;
				default:
					drawRectangle(pRegion, sFill, true);
					break;
			}
		}
		#endregion
	}
}
