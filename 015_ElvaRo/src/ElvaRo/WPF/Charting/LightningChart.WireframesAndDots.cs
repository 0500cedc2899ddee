/*
 * Builds 3D wireframe and dot-grid draw data for surface and waterfall series, and picks legend
 * colours and draws legend boxes. The dispatchers CreateWaterfallWireframe and the two
 * CreateSurfaceWireframe overloads copy the caller's line style, choose a builder by wireframe
 * type and dispose the copy once the builder returns. Each builder walks the grid in fixed X and Z
 * steps and asks m_rd for one line record per line or segment, or one point batch for dots. Colour
 * comes from the style colour, from a gradient between the current and previous palette steps, or
 * from ColorSpectrumArray swept across width or depth. The paletted wireframe builders write their
 * step colour into the LineStyle they receive, which is why they are handed a copy. DrawLegendBox
 * alters the box fill for mouse highlight, draws the box through one of two renderers, restores
 * the fill and clips to the box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Input;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Markers;
using System.ComponentModel.Design;

namespace ElvaRo.WPF.Charting
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		#region LightningChart Private Methods

		#region Draw Surface Grid

		/// <summary>
		/// Creates waterfall wireframe with palette matching with height
		/// </summary>
		/// <param name="i_hStart">surface left side (X)</param>
		/// <param name="i_kStart">surface front (Z)</param>
		/// <param name="i_hLength">surface width (X)</param>
		/// <param name="i_kLength">surface depth (Z)</param>
		/// <param name="i_hScale">horizontal scale (X)</param>
		/// <param name="i_kScale">depthwise scale (Z)</param>
		/// <param name="i_lineStyle">line style </param>
		/// <param name="surfaceWireframeType">Wireframe type</param>
		private List<global::ElvaRo.RenderingEngine.DrawData> CreateWaterfallWireframe(float i_hStart, float i_kStart,
			float i_hLength, float i_kLength, float i_hScale, float i_kScale,
			LineStyle i_lineStyle,
			WaterfallWireframeType surfaceWireframeType,
			List<PaletteStep> stepColors, int paletteStep,
			float stepMinValue, float stepMaxValue,
			bool reversedPalette, bool pointLineSpectralDrawMode)
		{
			// The builders get a fresh style rather than the caller's, because
			// CreateWaterfallPalettedWireframe overwrites m_color for the paletted types. Only
			// colour, pattern and width are copied, and m_dashStyle is set to Mitered; pattern
			// scale and antialiasing stay as the LineStyle(null) constructor leaves them.
			LineStyle ls = new LineStyle(null);
			ls.m_color = i_lineStyle.m_color;
			ls.m_enumPattern = i_lineStyle.m_enumPattern;
			ls.m_dashStyle = global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
			ls.m_dWidth = i_lineStyle.m_dWidth;
			// For the by-Y palette the whole wireframe takes the current palette step's colour. An
			// index at or past stepColors.Count keeps the caller's colour here, but for this type
			// the waterfall builder then falls back to red.
			if (surfaceWireframeType == WaterfallWireframeType.WireframePalettedByY
				&& paletteStep < stepColors.Count)
			{
				ls.m_color = stepColors[paletteStep].m_color;
			}
			List<global::ElvaRo.RenderingEngine.DrawData>
			wireframeEntity = null;
			// The plain and by-Y types share CreateWaterfallPalettedWireframe, the source-colored
			// type sweeps the spectrum along X, and any other value leaves the result null, which
			// is returned as is.
			switch (surfaceWireframeType)
			{
				case WaterfallWireframeType.Wireframe:
					wireframeEntity = CreateWaterfallPalettedWireframe(i_hStart, i_kStart,
						i_hLength, i_kLength,
						i_hScale, i_kScale,
						SurfaceWireframeType3D.Wireframe,
						stepColors, paletteStep, ls,
						reversedPalette, pointLineSpectralDrawMode);
					break;
				case WaterfallWireframeType.WireframePalettedByY:
					// pointLineSpectralDrawMode is passed into the builder's reversedLegend
					// parameter, which swaps the two gradient end colours only for the paletted
					// types.
					wireframeEntity = CreateWaterfallPalettedWireframe(i_hStart, i_kStart,
						i_hLength, i_kLength,
						i_hScale, i_kScale,
						SurfaceWireframeType3D.WireframePalettedByY,
						stepColors, paletteStep, ls,
						reversedPalette, pointLineSpectralDrawMode);
					break;
				case WaterfallWireframeType.WireframeSourcePointColored:
					wireframeEntity = CreateSpectrumWireframeAlongX(i_hStart, i_kStart,
						i_hLength, i_kLength,
						i_hScale, i_kScale,
						SurfaceWireframeType3D.WireframeSourcePointColored,
						ls);
					break;
			}
			ls.Dispose();
			return wireframeEntity;
		}

		/// <summary>
		/// Creates surface wireframe or dots with palette matching with height (Surface/Mesh)
		/// </summary>
		/// <param name="i_hStart">surface left side (X)</param>
		/// <param name="i_kStart">surface front (Z)</param>
		/// <param name="i_hLength">surface width (X)</param>
		/// <param name="i_kLength">surface depth (Z)</param>
		/// <param name="i_hScale">horizontal scale (X)</param>
		/// <param name="i_kScale">depthwise scale (Z)</param>
		/// <param name="i_lineStyle">line style </param>
		/// <param name="surfaceWireframeType">Wireframe type</param>
		private List<global::ElvaRo.RenderingEngine.DrawData> CreateSurfaceWireframe(float i_hStart, float i_kStart,
			float i_hLength, float i_kLength, float i_hScale, float i_kScale,
			LineStyle i_lineStyle,
			SurfaceWireframeType3D surfaceWireframeType,
			List<PaletteStep> stepColors, int paletteStep,
			bool reversedPalette)
		{
			// Same copy as in the waterfall dispatcher, because CreatePalettedWireframe writes the
			// step colour into the style it receives for the paletted types.
			LineStyle ls = new LineStyle(null);
			ls.m_color = i_lineStyle.m_color;
			ls.m_enumPattern = i_lineStyle.m_enumPattern;
			ls.m_dashStyle = global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
			ls.m_dWidth = i_lineStyle.m_dWidth;
			List<global::ElvaRo.RenderingEngine.DrawData>
			wireframeEntity = null;
			// Dot types go to the dot builders and wireframe types to the surface wireframe
			// builders. None, and any value not listed, leave the result null.
			switch (surfaceWireframeType)
			{
				case SurfaceWireframeType3D.Dots:
					// Dots are laid out row by row, and the depth is trimmed by half a step so the
					// point count computed in CreatePalettedDots matches its inner loop. Example:
					// kLength 10 and kScale 1 become 9.5, so columns = (int)(9.5 + 1) = 10,
					// exactly the offsets 0 to 9 the loop visits. Plain dots pass false for
					// reversedPalette, so every dot is ls.m_color.
					wireframeEntity = CreatePalettedDots(true,
						i_hStart, i_kStart,
						i_hScale, i_kScale,
						i_hLength, i_kLength - i_kScale / 2,
						surfaceWireframeType, ls.m_color,
						stepColors, paletteStep, false,
						false);
					break;
				case SurfaceWireframeType3D.DotsPalettedByY:
					// Both paletted dot types start from the palette step colour instead of
					// ls.m_color, and CreatePalettedDots keeps reversedPalette only for these two
					// types.
					wireframeEntity = CreatePalettedDots(true,
						i_hStart, i_kStart,
						i_hScale, i_kScale,
						i_hLength, i_kLength - i_kScale / 2,
						surfaceWireframeType, ls.m_color,
						stepColors, paletteStep,
						reversedPalette,
						false);
					break;
				case SurfaceWireframeType3D.DotsPalettedByValue:
					wireframeEntity = CreatePalettedDots(true,
						i_hStart, i_kStart,
						i_hScale, i_kScale,
						i_hLength, i_kLength - i_kScale / 2,
						surfaceWireframeType, ls.m_color,
						stepColors, paletteStep,
						reversedPalette,
						false);
					break;
				case SurfaceWireframeType3D.DotsSourcePointColored:
					// Spectrum dots get the untrimmed depth because CreateSpectrumDots trims half
					// a step in its own loop bound. Its arguments take lengths before scales, the
					// reverse of CreatePalettedDots.
					wireframeEntity = CreateSpectrumDots(true,
						i_hStart, i_kStart,
						i_hLength, i_kLength,
						i_hScale, i_kScale);
					break;
				case SurfaceWireframeType3D.Wireframe:
					wireframeEntity = CreatePalettedWireframe(i_hStart, i_kStart,
						i_hLength, i_kLength,
						i_hScale, i_kScale,
						SurfaceWireframeType3D.Wireframe,
						stepColors, paletteStep, ls,
						reversedPalette);
					break;
				case SurfaceWireframeType3D.WireframePalettedByY:
					wireframeEntity = CreatePalettedWireframe(i_hStart, i_kStart,
						i_hLength, i_kLength,
						i_hScale, i_kScale,
						SurfaceWireframeType3D.WireframePalettedByY,
						stepColors, paletteStep, ls,
						reversedPalette);
					break;
				case SurfaceWireframeType3D.WireframePalettedByValue:
					wireframeEntity = CreatePalettedWireframe(i_hStart, i_kStart,
						i_hLength, i_kLength,
						i_hScale, i_kScale,
						SurfaceWireframeType3D.WireframePalettedByValue,
						stepColors, paletteStep, ls,
						reversedPalette);
					break;
				case SurfaceWireframeType3D.WireframeSourcePointColored:
					// Source-point colouring on a surface sweeps the spectrum along depth (Z),
					// while the waterfall dispatcher sweeps along X.
					wireframeEntity = CreateSpectrumWireframeAlongZ(i_hStart, i_kStart,
						i_hLength, i_kLength,
						i_hScale, i_kScale,
						SurfaceWireframeType3D.WireframeSourcePointColored,
						ls);
					break;
				case SurfaceWireframeType3D.None:
					break;
			}
			ls.Dispose();
			return wireframeEntity;
		}

		/// <summary>
		/// Creates waterfall wireframe with palette matching with height
		/// </summary>
		/// <param name="i_hStart">surface left side (X)</param>
		/// <param name="i_kStart">surface front (Z)</param>
		/// <param name="i_hLength">surface width (X)</param>
		/// <param name="i_kLength">surface depth (Z)</param>
		/// <param name="i_hScale">horizontal scale (X)</param>
		/// <param name="i_kScale">depthwise scale (Z)</param>
		/// <param name="i_lineStyle">line style </param>
		/// <param name="i_surfaceWireframeType">Wireframe type</param>
		private List<global::ElvaRo.RenderingEngine.DrawData> CreateSurfaceWireframe(float i_hStart, float i_kStart,
			float i_hLength, float i_kLength, float i_hScale, float i_kScale,
			LineStyle i_lineStyle,
			WaterfallWireframeType i_surfaceWireframeType,
			List<PaletteStep> stepColors, int paletteStep,
			bool reversedPalette)
		{

			// Unlike the other overload, m_dashStyle is not set here, so it keeps what the
			// LineStyle(null) constructor gives it.
			LineStyle ls = new LineStyle(null);
			ls.m_color = i_lineStyle.m_color;
			ls.m_enumPattern = i_lineStyle.m_enumPattern;
			ls.m_dWidth = i_lineStyle.m_dWidth;
			// As in the waterfall builder, a paletteStep past the end of stepColors leaves the
			// line colour as given.
			if (i_surfaceWireframeType == WaterfallWireframeType.WireframePalettedByY
				&& paletteStep < stepColors.Count)
			{
				ls.m_color = stepColors[paletteStep].m_color;
			}
			List<global::ElvaRo.RenderingEngine.DrawData>
			wireframeEntity = null;
			// Waterfall types go to the surface builders here, so lines run forward from i_kStart
			// to i_kStart + i_kLength instead of backwards as in CreateWaterfallPalettedWireframe,
			// and no legend swap is applied.
			switch (i_surfaceWireframeType)
			{
				case WaterfallWireframeType.Wireframe:
					wireframeEntity = CreatePalettedWireframe(i_hStart, i_kStart,
						i_hLength, i_kLength,
						i_hScale, i_kScale,
						SurfaceWireframeType3D.Wireframe,
						stepColors, paletteStep, ls,
						reversedPalette);
					break;
				case WaterfallWireframeType.WireframePalettedByY:
					wireframeEntity = CreatePalettedWireframe(i_hStart, i_kStart,
						i_hLength, i_kLength,
						i_hScale, i_kScale,
						SurfaceWireframeType3D.WireframePalettedByY,
						stepColors, paletteStep, ls,
						reversedPalette);
					break;
				case WaterfallWireframeType.WireframeSourcePointColored:
					wireframeEntity = CreateSpectrumWireframeAlongZ(i_hStart, i_kStart,
						i_hLength, i_kLength,
						i_hScale, i_kScale,
						SurfaceWireframeType3D.WireframeSourcePointColored,
						ls);
					break;
				case WaterfallWireframeType.None:
					break;
			}
			ls.Dispose();
			return wireframeEntity;
		}

		/// <summary>
		/// Creates surface wireframe colored by spectrum along width (X)
		/// </summary>
		/// <param name="i_hStart">surface left side (X)</param>
		/// <param name="i_kStart">surface front (Z)</param>
		/// <param name="i_hLength">surface width (X)</param>
		/// <param name="i_kLength">surface depth (Z)</param>
		/// <param name="i_hScale">horizontal scale (X)</param>
		/// <param name="i_kScale">depthwise scale (Z)</param>
		/// <param name="i_surfaceWireframeType">Wireframe type</param>
		/// <param name="i_lineStyle">line style </param>
		private List<global::ElvaRo.RenderingEngine.DrawData> CreateSpectrumWireframeAlongX(float i_hStart, float i_kStart,
			float i_hLength, float i_kLength, float i_hScale, float i_kScale,
			SurfaceWireframeType3D i_surfaceWireframeType,
			LineStyle i_lineStyle)
		{
			List<global::ElvaRo.RenderingEngine.DrawData> wireframeEntity =
				new List<global::ElvaRo.RenderingEngine.DrawData>();

			ColorRD color1 = ColorRD.Red;
			ColorRD color2 = ColorRD.Violet;

			RenderingDefinitions.PointFloat[] line = new RenderingDefinitions.PointFloat[2];

			// horizontal length ( measured in color) where a color transition ends
			float transitionScale = i_hLength / (ColorSpectrumArray.Length - 1);
			// The sweep is split into ColorSpectrumArray.Length - 1 equal segments of
			// transitionScale; currentHStartColor marks where the current segment starts and
			// stepColor indexes its first colour. Example: hLength 60 with seven spectrum colours
			// gives segments 10 wide.
			float currentHStartColor = i_hStart;
			int stepColor = 0;

			i_kStart--; // due to roundings (1. & 2. line scwirks)

			// First pass: one full-depth line at each X step, running from the front edge
			// backwards to i_kStart - i_kLength, coloured by its X position.
			for (float h = i_hStart; h < i_hStart + i_hLength; h += i_hScale)
			{
				// The segment advances at most once per step, so colours keep up only while
				// i_hScale is no larger than transitionScale. Example with segments 10 wide and a
				// step of 5: h = 10 still reads segment 0 at index 100, and h = 15 moves to
				// segment 1 at index 50.
				if (currentHStartColor + transitionScale < h)
				{
					currentHStartColor += transitionScale;
					stepColor++;
				}

				// colorIndex is the position inside the current segment as a percentage, 0 at its
				// start and 100 at its end, given to CalculateGradient as the blend amount between
				// the segment's two colours.
				double colorIndex = ((h - currentHStartColor) / transitionScale) * 100;
				color1 = ColorSpectrumArray[stepColor];
				// stepColor + 1 has to remain a valid index into ColorSpectrumArray, so the sweep
				// must end inside the last segment.
				color2 = ColorSpectrumArray[stepColor + 1];
				line[0] = new RenderingDefinitions.PointFloat(h, i_kStart);
				line[1] = new RenderingDefinitions.PointFloat(h, i_kStart - i_kLength);

				// Each line is its own draw record, so the list grows by one per grid step; the
				// colour is packed to ARGB for the renderer.
				wireframeEntity.Add(m_rd.MakeLineDrawData(line, true, (float)i_lineStyle.m_dWidth,
				global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(i_lineStyle.m_enumPattern),
				i_lineStyle.m_iPatternScale,
				(global::ElvaRo.RenderingDefinitions.LineAntialias)i_lineStyle.m_enumAntiAliasing,
				color1.CalculateGradient(color2, colorIndex).ToArgb(),
				i_lineStyle.m_dashStyle,
				true, false, true));
			}

			// Second pass: each depth row is drawn as segments one X step long, each coloured for
			// its own start, so the spectrum shows along the row; the colour state restarts per
			// row.
			for (float k = i_kStart; k > i_kStart - i_kLength; k -= i_kScale)
			{
				currentHStartColor = i_hStart;
				stepColor = 0;
				for (float h = i_hStart; h < i_hStart + i_hLength; h += i_hScale)
				{
					// Clamps the last segment so it ends exactly at i_hStart + i_hLength; the loop
					// increment then reaches the end and the row stops. Example: start 0, length
					// 10, step 4 gives 0 to 4, 4 to 8, then h = 8 is moved to 6 for 6 to 10.
					if (i_hStart + i_hLength < h + i_hScale)
						h = i_hStart + i_hLength - i_hScale;
					if (currentHStartColor + transitionScale < h)
					{
						currentHStartColor += transitionScale;
						stepColor++;
					}
					double colorIndex = ((h - currentHStartColor) / transitionScale) * 100;
					color1 = ColorSpectrumArray[stepColor];
					color2 = ColorSpectrumArray[stepColor + 1];
					line[0] = new RenderingDefinitions.PointFloat(h, k);
					line[1] = new RenderingDefinitions.PointFloat(h + i_hScale, k);

					wireframeEntity.Add(m_rd.MakeLineDrawData(line, true, (float)i_lineStyle.m_dWidth,
					global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(i_lineStyle.m_enumPattern),
					i_lineStyle.m_iPatternScale,
					(global::ElvaRo.RenderingDefinitions.LineAntialias)i_lineStyle.m_enumAntiAliasing,
					color1.CalculateGradient(color2, colorIndex).ToArgb(),
					i_lineStyle.m_dashStyle,
					true, false, true));
				}
			}
			return wireframeEntity;
		}

		/// <summary>
		/// Creates surface wireframe colored by spectrum along depth (Z)
		/// </summary>
		/// <param name="i_hStart">surface left side (X)</param>
		/// <param name="i_kStart">surface front (Z)</param>
		/// <param name="i_hLength">surface width (X)</param>
		/// <param name="i_kLength">surface depth (Z)</param>
		/// <param name="i_hScale">horizontal scale (X)</param>
		/// <param name="i_kScale">depthwise scale (Z)</param>
		/// <param name="i_surfaceWireframeType">Wireframe type</param>
		/// <param name="i_lineStyle">line style </param>
		private List<global::ElvaRo.RenderingEngine.DrawData> CreateSpectrumWireframeAlongZ(float i_hStart, float i_kStart,
			float i_hLength, float i_kLength, float i_hScale, float i_kScale,
			SurfaceWireframeType3D i_surfaceWireframeType,
			LineStyle i_lineStyle)
		{
			List<global::ElvaRo.RenderingEngine.DrawData> wireframeEntity =
				new List<global::ElvaRo.RenderingEngine.DrawData>();

			ColorRD color1 = ColorRD.Red;
			ColorRD color2 = ColorRD.Violet;

			RenderingDefinitions.PointFloat[] line = new RenderingDefinitions.PointFloat[2];

			// vertical length ( measured in color) where a color transition ends
			int stepColorCount = ColorSpectrumArray.Length;
			// Same segment scheme as the X sweep but measured over depth; currentHStartColor holds
			// a Z position in this method.
			float transitionScale = i_kLength / (stepColorCount - 1);
			float currentHStartColor = i_kStart;
			int stepColor = 0;

			// Unlike the X sweep, depth runs forward from i_kStart to i_kStart + i_kLength and
			// i_kStart is not shifted; each full-width line takes the spectrum colour of its Z.
			for (float h = i_kStart; h < i_kStart + i_kLength; h += i_kScale)
			{
				if (currentHStartColor + transitionScale < h)
				{
					currentHStartColor += transitionScale;
					stepColor++;
				}

				double colorIndex = ((h - currentHStartColor) / transitionScale) * 100;
				color1 = ColorSpectrumArray[stepColor];
				color2 = ColorSpectrumArray[stepColor + 1];
				line[0] = new RenderingDefinitions.PointFloat(i_hStart, h);
				line[1] = new RenderingDefinitions.PointFloat(i_hStart + i_hLength, h);

				wireframeEntity.Add(m_rd.MakeLineDrawData(line, true, (float)i_lineStyle.m_dWidth,
				global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(i_lineStyle.m_enumPattern),
				i_lineStyle.m_iPatternScale,
				(global::ElvaRo.RenderingDefinitions.LineAntialias)i_lineStyle.m_enumAntiAliasing,
				color1.CalculateGradient(color2, colorIndex).ToArgb(),
				i_lineStyle.m_dashStyle,
				true, false, true));
			}

			// For each X column, segments one Z step long are drawn from front to back with the
			// colour state reset per column, so the spectrum shows along every column.
			for (float h = i_hStart; h < i_hStart + i_hLength; h += i_hScale)
			{
				currentHStartColor = i_kStart;
				stepColor = 0;
				for (float j = i_kStart; j < i_kStart + i_kLength; j += i_kScale)
				{
					// Pulls the final segment back so it ends exactly at the back edge, the same
					// clamp as in the X sweep.
					if (i_kStart + i_kLength < j + i_kScale)
						j = i_kStart + i_kLength - i_kScale;
					if (currentHStartColor + transitionScale < j)
					{
						currentHStartColor += transitionScale;
						stepColor++;
					}
					double colorIndex = ((j - currentHStartColor) / transitionScale) * 100;
					color1 = ColorSpectrumArray[stepColor];
					color2 = ColorSpectrumArray[stepColor + 1];
					line[0] = new RenderingDefinitions.PointFloat(h, j);
					line[1] = new RenderingDefinitions.PointFloat(h, j + i_kScale);

					wireframeEntity.Add(m_rd.MakeLineDrawData(line, true, (float)i_lineStyle.m_dWidth,
					global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(i_lineStyle.m_enumPattern),
					i_lineStyle.m_iPatternScale,
					(global::ElvaRo.RenderingDefinitions.LineAntialias)i_lineStyle.m_enumAntiAliasing,
					color1.CalculateGradient(color2, colorIndex).ToArgb(),
					i_lineStyle.m_dashStyle,
					true, false, true));
				}
			}
			return wireframeEntity;
		}

		/// <summary>
		/// Creates surface dots colored by a single color or by palette steps
		/// </summary>
		/// <param name="row_dots">whether dots are generated row by row</param>
		/// <param name="i_hStart">surface left side (X)</param>
		/// <param name="i_kStart">surface front (Z)</param>
		/// <param name="i_hScale">horizontal scale (X)</param>
		/// <param name="i_kScale">depthwise scale (Z)</param>
		/// <param name="i_hLength">surface width (X)</param>
		/// <param name="i_kLength">surface depth (Z)</param>
		/// <param name="i_surfaceWireframeType">Wireframe type</param>
		/// <param name="dotsColor">color of plain dots</param>
		private List<global::ElvaRo.RenderingEngine.DrawData> CreatePalettedDots(
			bool row_dots,
			float i_hStart, float i_kStart,
			float i_hScale, float i_kScale,
			float i_hLength, float i_kLength,
			SurfaceWireframeType3D i_surfaceWireframeType,
			ColorRD dotsColor,
			List<PaletteStep> stepColors,
			int currentStep, bool reversedPalette, bool
			pointLineSpectralDrawMode)
		{
			List<global::ElvaRo.RenderingEngine.DrawData> dotsEntity =
				new List<global::ElvaRo.RenderingEngine.DrawData>();

			// Gradient end points: the current step colour, or the fallback ColorRD(255, 255, 0,
			// 0) when currentStep is past the list, and the previous step colour, or color1 again
			// at step 0, which makes the gradient one colour. The previous step is read without a
			// bounds check, so currentStep may be at most stepColors.Count.
			ColorRD color1 = currentStep < stepColors.Count
							? new ColorRD(stepColors[currentStep].m_color.Color)
							: new ColorRD(255, 255, 0, 0);
			ColorRD nextColor = 1 <= currentStep
								? new ColorRD(stepColors[currentStep - 1].m_color.Color)
								: color1;

			// find how many dots there are
			float rows = (int)(i_hLength / i_hScale + 1);
			// rows counts X positions and columns Z positions, each as the truncated ratio plus
			// one, and both also serve as gradient divisors below. Example: hLength 10 and hScale
			// 5 give rows = 3, matching the row loop's 10, 5 and 0.
			float columns = (int)(i_kLength / i_kScale + 1);
			// Each count is raised to at least one so an empty extent still allocates a point.
			// counter indexes the arrays directly, so they must hold every point the chosen loop
			// writes.
			int datapoints
				= (int)(Math.Max(1, rows) * Math.Max(1, columns));
			// Only the two paletted dot types may draw a gradient; every other type clears
			// reversedPalette so all dots share one colour.
			switch (i_surfaceWireframeType)
			{
				case SurfaceWireframeType3D.DotsPalettedByY:
					break;
				case SurfaceWireframeType3D.DotsPalettedByValue:
					break;
				default:
					reversedPalette = false;
					break;
			}
			RenderingDefinitions.PointFloat[] points = new RenderingDefinitions.PointFloat[datapoints];
			RenderingDefinitions.ColorRD[] colors = new RenderingDefinitions.ColorRD[datapoints];
			// Paletted types start from the step colour; plain dots use the colour the caller
			// passed.
			ColorRD i_dotsColor = color1;
			if (i_surfaceWireframeType == SurfaceWireframeType3D.Dots)
				i_dotsColor = dotsColor;
			double step = 0;
			// We have 3 possible different drawing directions. First is defined by
			// user, and the later ones are for when the colors wont fit into a single
			// line
			int counter = 0;
			// Row mode walks X from the far edge down to zero inclusive, so it visits rows
			// positions, and in each row fills Z offsets below i_kLength; each point sits half a
			// step inside its cell in both directions.
			if (row_dots)
			{
				// COLUMNS  _____________
				//         |             |
				// ROWS    |             |
				//         |_____________|
				//
				for (float rowCounter = i_hLength; rowCounter >= 0; rowCounter -= i_hScale)
				{
					// With a reversed palette each row gets its own colour from
					// nextColor.CalculateGradient(color1, ...) at step / rows as a percentage.
					// Example: rows 3 gives 0, 33.3 and 66.7, so the last row stops short of 100.
					if (reversedPalette)
					{
						double colorIndex = ((step / rows) * 100);
						i_dotsColor = nextColor.CalculateGradient(color1, colorIndex);
						step++;
					}

					for (float columnCounter = 0; columnCounter < i_kLength; columnCounter += i_kScale)
					{

						colors[counter] = i_dotsColor;
						points[counter++] = new RenderingDefinitions.PointFloat(
							i_hStart + rowCounter + i_hScale / 2,
							i_kStart + columnCounter + i_kScale / 2);
					}
				}
			}
			else
			{
				// Spectral draw mode walks Z forward from zero and shifts each point half a step
				// back in Z, where row mode shifts it forward.
				if (pointLineSpectralDrawMode)
				{
					// ROW      -----------
					//          |  |  |  |  |
					// COLUMN   |  |  |  |  |
					//          ------------
					//							
					for (float columnCounter = 0; columnCounter < i_kLength; columnCounter += i_kScale)
					{
						if (reversedPalette)
						{
							double colorIndex = ((step / columns) * 100);
							i_dotsColor = nextColor.CalculateGradient(color1, colorIndex);
							step++;
						}

						for (float rowCounter = 0; rowCounter < i_hLength; rowCounter += i_hScale)
						{
							colors[counter] = i_dotsColor;
							points[counter++] = new RenderingDefinitions.PointFloat(
								i_hStart + rowCounter + i_hScale / 2,
								i_kStart + columnCounter - i_kScale / 2);
						}
					}
				}
				else
				{
					// Default column mode walks Z down from i_kLength and stops once no more than
					// half a step remains. Example: kLength 10 and kScale 4 visit 10 and 6 and
					// place points at Z offsets 8 and 4.
					for (float columnCounter = i_kLength; 0 < columnCounter - i_kScale / 2; columnCounter -= i_kScale)
					{
						if (reversedPalette)
						{
							// Each Z column takes one gradient colour, with columns rather than
							// rows as the divisor.
							double colorIndex = ((step / columns) * 100);
							i_dotsColor = nextColor.CalculateGradient(color1, colorIndex);
							step++;
						}

						for (float rowCounter = 0; rowCounter < i_hLength; rowCounter += i_hScale)
						{
							colors[counter] = i_dotsColor;
							points[counter++] = new RenderingDefinitions.PointFloat(
								 i_hStart + rowCounter + i_hScale / 2,
								 i_kStart + columnCounter - i_kScale / 2);
						}
					}
				}
			}
			// datapoints.Length == i_hLength / i_hScale * i_kLength / i_kScale
			dotsEntity.Add(m_rd.MakePointDrawData(points, colors));

			// The result is a one-element list holding a single point batch.
			return dotsEntity;

		}

		/// <summary>
		/// Creates surface dots colored by spectrum
		/// </summary>
		/// <param name="row_dots">whether dots are generated row by row</param>
		/// <param name="i_hStart">surface left side (X)</param>
		/// <param name="i_kStart">surface front (Z)</param>
		/// <param name="i_hLength">surface width (X)</param>
		/// <param name="i_kLength">surface depth (Z)</param>
		/// <param name="i_hScale">horizontal scale (X)</param>
		/// <param name="i_kScale">depthwise scale (Z)</param>
		private List<global::ElvaRo.RenderingEngine.DrawData> CreateSpectrumDots(bool row_dots, float i_hStart, float i_kStart,
			float i_hLength, float i_kLength, float i_hScale, float i_kScale)
		{
			List<global::ElvaRo.RenderingEngine.DrawData> dotsEntity =
				new List<global::ElvaRo.RenderingEngine.DrawData>();

			ColorRD color1 = ColorRD.Red;
			ColorRD color2 = ColorRD.Violet;

			// find how many dots there are
			int rows = (int)(i_kLength / i_kScale + 1);
			// rows counts Z positions and columns X positions here, the reverse of
			// CreatePalettedDots. As truncated ratio plus one they are an upper bound on what the
			// loops write; entries past counter keep their default values.
			int columns = (int)(i_hLength / i_hScale + 1);
			int datapoints
				= (int)(Math.Max(1, rows) * Math.Max(1, columns));

			RenderingDefinitions.PointFloat[] points = new RenderingDefinitions.PointFloat[datapoints];
			RenderingDefinitions.ColorRD[] colors = new RenderingDefinitions.ColorRD[datapoints];
			int counter = 0;

			int stepColorCount = ColorSpectrumArray.Length;

			// Row mode sweeps the spectrum along Z: transitionScale splits i_kLength into
			// ColorSpectrumArray.Length - 1 segments, and each X column restarts at the first
			// colour.
			if (row_dots)
			{
				// COLUMNS  _____________
				//         |             |
				// ROWS    |             |
				//         |_____________|
				//
				//          /// only ROWS ///
				float transitionScale = i_kLength / (stepColorCount - 1);
				for (float columnCounter = 0;
				columnCounter < i_hLength; columnCounter += i_hScale)
				{
					float currentHStartColor = 0;
					int stepColor = 0;

					// Rows stop half a step short of i_kLength, so kLength 3 and kScale 1 give
					// offsets 0, 1 and 2. The colour segment advances at most once per row, as in
					// the wireframe sweeps.
					for (float rowCounter = 0;
					rowCounter < i_kLength - i_kScale / 2; rowCounter += i_kScale)
					{
						if (currentHStartColor + transitionScale < rowCounter)
						{
							currentHStartColor += transitionScale;
							stepColor++;
						}

						double colorIndex = ((rowCounter - currentHStartColor) / transitionScale) * 100;
						color1 = ColorSpectrumArray[stepColor];
						color2 = ColorSpectrumArray[stepColor + 1];

						colors[counter] = color1.CalculateGradient(color2, colorIndex);

						points[counter++] = new RenderingDefinitions.PointFloat(
							i_hStart + columnCounter + i_hScale / 2,
							i_kStart + rowCounter + i_kScale / 2);
					}
				}
			}
			else
			{
				// ROW      -----------
				//          |  |  |  |  |
				// COLUMN   |  |  |  |  |
				//          ------------
				//							
				float transitionScale = i_hLength / (stepColorCount - 1);

				// Column mode sweeps the spectrum along X instead, walking Z down from the far
				// edge and stopping once no more than half a step remains; points sit half a step
				// back in Z from each offset.
				for (float columnCounter = i_kLength;
				0 < columnCounter - i_kScale / 2; columnCounter -= i_kScale)
				{
					float currentHStartColor = 0;
					int stepColor = 0;
					for (float rowCounter = 0;
					rowCounter < i_hLength; rowCounter += i_hScale)
					{
						if (currentHStartColor + transitionScale < rowCounter)
						{
							currentHStartColor += transitionScale;
							stepColor++;
						}
						double colorIndex = ((rowCounter - currentHStartColor) / transitionScale) * 100;
						color1 = ColorSpectrumArray[stepColor];
						color2 = ColorSpectrumArray[stepColor + 1];

						colors[counter] = color1.CalculateGradient(color2, colorIndex);

						points[counter++] = new RenderingDefinitions.PointFloat(
							i_hStart + rowCounter + i_hScale / 2,
							i_kStart + columnCounter - i_kScale / 2);
					}
				}
			}
			// datapoints.Length == i_hLength / i_hScale * i_kLength / i_kScale
			dotsEntity.Add(m_rd.MakePointDrawData(points, colors));
			return dotsEntity;
		}

		/// <summary>
		/// Draws wireframe for waterfall series where transition colors are read from the
		/// palette steps.
		/// </summary>
		/// <param name="i_hStart"> left side of the area where the surface/mesh is</param>
		/// <param name="i_kStart">front of the area where the surface/mesh is</param>
		/// <param name="i_hLength">width of the area where the surface/mesh is</param>
		/// <param name="i_kLength">depth of the area where the surface/mesh is</param>
		/// <param name="i_hScale">step for width</param>
		/// <param name="i_kScale">step for depth</param>
		/// <param name="i_surfaceWireframeType">wireframe type enumerator</param>
		/// <param name="i_stepColors">palettepoints</param>
		/// <param name="i_currentSurfaceStep">current "y"</param>
		private List<global::ElvaRo.RenderingEngine.DrawData> CreateWaterfallPalettedWireframe(
			float i_hStart, float i_kStart, float i_hLength, float i_kLength,
			float i_hScale, float i_kScale, SurfaceWireframeType3D i_surfaceWireframeType,
			List<PaletteStep> i_stepColors, int i_currentSurfaceStep, LineStyle i_lineStyle,
			bool i_reversedPalette, bool reversedLegend)
		{
			// frontline list
			List<global::ElvaRo.RenderingEngine.DrawData>
				frontLineEntity = new List<global::ElvaRo.RenderingEngine.DrawData>();

			// color1 is the current step colour, or red when the index is past the list; color2 is
			// the previous step, or color1 at step 0. Gradient lines are made with
			// color2.CalculateGradient(color1, ...).
			ColorRD color1 =
				(i_stepColors.Count <= i_currentSurfaceStep)
				? ColorRD.Red
				: i_stepColors[i_currentSurfaceStep].m_color;

			ColorRD color2 =
				(1 <= i_currentSurfaceStep)
				? i_stepColors[i_currentSurfaceStep - 1].m_color
				: color1;

			double step = 0;
			// Number of depth steps, used to turn a segment count into a percentage; kLength 10
			// and kScale 4 give 2.5.
			double stepDivisor = i_kLength / i_kScale;

			// Plain wireframes never use the gradient and draw in the style colour. The paletted
			// types write color1 into the passed style, so their non-gradient lines take the step
			// colour; the dispatcher hands over a copy for this reason.
			if (i_surfaceWireframeType == SurfaceWireframeType3D.Wireframe)
			{
				i_reversedPalette = false;
				color1 = i_lineStyle.m_color;
			}
			else if (i_surfaceWireframeType == SurfaceWireframeType3D.WireframePalettedByY
					|| i_surfaceWireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
			{
				i_lineStyle.m_color = color1;

				// Swapping the ends makes the gradient run the opposite way along depth.
				if (reversedLegend)
				{
					ColorRD tmp = color1;
					color1 = color2;
					color2 = tmp;
				}
			}

			RenderingDefinitions.PointFloat[] line = new RenderingDefinitions.PointFloat[2];

			i_kStart--; // LEFT/BACK corner, so -1

			// i_kScale can shrink inside the X loop, so the original is kept and restored before
			// the depth pass.
			float initial_kScale = i_kScale;

			for (float h = i_hStart; h < i_hStart + i_hLength; h += i_hScale)
			{
				// With a gradient each X line is cut into depth segments, and step restarts per
				// line so every line fades the same way from front to back.
				if (i_reversedPalette)
				{
					step = 0;
					// A depth shorter than one step becomes a single segment covering the whole
					// depth.
					if (i_kLength < i_kScale)
					{
						i_kScale = i_kLength;
					}

					bool loopDeterminator = true;

					// loopDeterminator ends the loop after a clamped segment. Trace with i_kStart
					// 0 (-1 after the shift), kLength 10, kScale 4: -1 to -5 at 0 %, -5 to -9 at
					// 40 %, then k = -9 would pass the back edge -11, so it moves to -7, draws -7
					// to -11 at 80 % and stops; that last segment overlaps the one before it.
					for (float k = i_kStart; i_kStart - i_kLength < k && loopDeterminator; k -= i_kScale)
					{
						if (k - i_kScale < i_kStart - i_kLength)
						{
							k = i_kStart - i_kLength + i_kScale;
							loopDeterminator = false;
						}
						double colorIndex = ((100 * step) / stepDivisor);
						line[0] = new RenderingDefinitions.PointFloat(h, k);
						line[1] = new RenderingDefinitions.PointFloat(h, k - i_kScale);

						frontLineEntity.Add(m_rd.MakeLineDrawData(line,
							true, (float)i_lineStyle.m_dWidth,
							global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(i_lineStyle.m_enumPattern),
							i_lineStyle.m_iPatternScale,
							(global::ElvaRo.RenderingDefinitions.LineAntialias)i_lineStyle.m_enumAntiAliasing,
							color2.CalculateGradient(color1, colorIndex).ToArgb(),
							i_lineStyle.m_dashStyle,
							true, false, true));
						step++;
					}
				}
				else
				{
					// Without a gradient a single line spans the full depth in the style colour.
					line[0] = new RenderingDefinitions.PointFloat(h, i_kStart);
					line[1] = new RenderingDefinitions.PointFloat(h, i_kStart - i_kLength);

					frontLineEntity.Add(m_rd.MakeLineDrawData(line,
						true, (float)i_lineStyle.m_dWidth,
						global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(i_lineStyle.m_enumPattern),
						i_lineStyle.m_iPatternScale,
						(global::ElvaRo.RenderingDefinitions.LineAntialias)i_lineStyle.m_enumAntiAliasing,
						i_lineStyle.m_color.ToArgb(),
						i_lineStyle.m_dashStyle,
						true, false, true));
				}
			}

			// Resets the gradient counter and restores the depth step for the cross lines.
			step = 0;
			i_kScale = initial_kScale;

			// Depth pass: a full-width line at each Z step from the shifted front backwards; with
			// a gradient each line is one colour, so the colour changes along depth only.
			for (float k = i_kStart; i_kStart - i_kLength < k; k -= i_kScale)
			{
				line[0] = new RenderingDefinitions.PointFloat(i_hStart, k);
				line[1] = new RenderingDefinitions.PointFloat(i_hStart + i_hLength, k);
				if (i_reversedPalette)
				{
					double colorIndex = ((100 * step) / stepDivisor);

					frontLineEntity.Add(m_rd.MakeLineDrawData(line,
						true, (float)i_lineStyle.m_dWidth,
						global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(i_lineStyle.m_enumPattern),
						i_lineStyle.m_iPatternScale,
						(global::ElvaRo.RenderingDefinitions.LineAntialias)i_lineStyle.m_enumAntiAliasing,
						color2.CalculateGradient(color1, colorIndex).ToArgb(),
						i_lineStyle.m_dashStyle,
						true, false, true));
					step++;
				}
				else
				{
					frontLineEntity.Add(m_rd.MakeLineDrawData(line,
						true, (float)i_lineStyle.m_dWidth,
						global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(i_lineStyle.m_enumPattern),
						i_lineStyle.m_iPatternScale,
						(global::ElvaRo.RenderingDefinitions.LineAntialias)i_lineStyle.m_enumAntiAliasing,
						i_lineStyle.m_color.ToArgb(),
						i_lineStyle.m_dashStyle,
						true, false, true));
				}
			}
			return frontLineEntity;
		}

		/// <summary>
		/// Draws wireframe for surface/mesh-series where transition colors are read from the
		/// palette steps.
		/// </summary>
		/// <param name="i_hStart"> left side of the area where the surface/mesh is</param>
		/// <param name="i_kStart">front of the area where the surface/mesh is</param> 
		/// <param name="i_hLength">width of the area where the surface/mesh is</param>
		/// <param name="i_kLength">depth of the area where the surface/mesh is</param>
		/// <param name="i_hScale">step for width</param>
		/// <param name="i_kScale">step for depth</param>
		/// <param name="i_surfaceWireframeType">wireframe type enumerator</param>
		/// <param name="i_stepColors">palettepoints</param>
		/// <param name="i_currentSurfaceStep">current "y"</param>
		private List<global::ElvaRo.RenderingEngine.DrawData> CreatePalettedWireframe(float i_hStart, float i_kStart,
		float i_hLength, float i_kLength, float i_hScale, float i_kScale,
		SurfaceWireframeType3D i_surfaceWireframeType,
		List<PaletteStep> i_stepColors, int i_currentSurfaceStep, LineStyle i_lineStyle,
		bool i_reversedPalette)
		{
			// frontline list
			List<global::ElvaRo.RenderingEngine.DrawData>
				frontLineEntity = new List<global::ElvaRo.RenderingEngine.DrawData>();

			// Same end colours as the waterfall builder, but with no legend swap and no shift of
			// i_kStart; the grid spans i_kStart to i_kStart + i_kLength.
			ColorRD color1 =
				(i_stepColors.Count <= i_currentSurfaceStep)
				? ColorRD.Red
				: i_stepColors[i_currentSurfaceStep].m_color;

			ColorRD color2 =
				(1 <= i_currentSurfaceStep)
				? i_stepColors[i_currentSurfaceStep - 1].m_color
				: color1;

			if (i_surfaceWireframeType == SurfaceWireframeType3D.Wireframe)
			{
				i_reversedPalette = false;
				color1 = i_lineStyle.m_color;
			}
			else if (i_surfaceWireframeType == SurfaceWireframeType3D.WireframePalettedByY
					|| i_surfaceWireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
			{
				// Writes the step colour into the received style so plain lines take it;
				// CreateSurfaceWireframe passes a copy for this reason.
				i_lineStyle.m_color = color1;
			}

			RenderingDefinitions.PointFloat[] line = new RenderingDefinitions.PointFloat[2];

			double step = 0;
			// The gradient runs along X here, so the divisor is the number of X steps; hLength 10
			// and hScale 2 give 5, which is 20 % per segment.
			double stepDivisor = i_hLength / i_hScale;

			// First pass: one row per Z step; with a gradient each row is cut into X segments,
			// otherwise it is one full-width line.
			for (float y = i_kStart; y < i_kStart + i_kLength; y += i_kScale)
			{
				if (i_reversedPalette)
				{
					step = 0;
					// Segments are drawn while x stays below one unit short of the right edge, and
					// step restarts per row so each row fades the same way.
					for (float x = i_hStart; x < i_hStart + i_hLength - 1; x += i_hScale)
					{
						// Pulls the final segment back so it ends at i_hStart + i_hLength - 1.
						// Example: start 0, length 10, step 4 gives 0 to 4, 4 to 8, then x = 8
						// moves to 5 for 5 to 9, and the loop ends at x = 9.
						if (i_hStart + i_hLength - 1 < x + i_hScale)
							x = i_hStart + i_hLength - i_hScale - 1;

						double colorIndex = ((100 * step) / stepDivisor);

						line[0] = new RenderingDefinitions.PointFloat(x, y);
						line[1] = new RenderingDefinitions.PointFloat(x + i_hScale, y);

						frontLineEntity.Add(m_rd.MakeLineDrawData(line,
							true, (float)i_lineStyle.m_dWidth,
							global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(i_lineStyle.m_enumPattern),
							i_lineStyle.m_iPatternScale,
							(global::ElvaRo.RenderingDefinitions.LineAntialias)i_lineStyle.m_enumAntiAliasing,
							color2.CalculateGradient(color1, colorIndex).ToArgb(),
							i_lineStyle.m_dashStyle,
							true, false, true));
						step++;
					}
				}
				else
				{
					line[0] = new RenderingDefinitions.PointFloat(i_hStart, y);
					line[1] = new RenderingDefinitions.PointFloat(i_hStart + i_hLength, y);

					frontLineEntity.Add(m_rd.MakeLineDrawData(line,
						true, (float)i_lineStyle.m_dWidth,
						global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(i_lineStyle.m_enumPattern),
						i_lineStyle.m_iPatternScale,
						(global::ElvaRo.RenderingDefinitions.LineAntialias)i_lineStyle.m_enumAntiAliasing,
						i_lineStyle.m_color.ToArgb(),
						i_lineStyle.m_dashStyle,
						true, false, true));
				}
			}

			step = 0;

			// Second pass: a full-depth line at each X step; with a gradient each line is one
			// colour picked by its X position on the same percentage scale.
			for (float x = i_hStart; x < i_hStart + i_hLength; x += i_hScale)
			{
				line[0] = new RenderingDefinitions.PointFloat(x, i_kStart);
				line[1] = new RenderingDefinitions.PointFloat(x, i_kStart + i_kLength);

				if (i_reversedPalette)
				{
					double colorIndex = ((100 * step) / stepDivisor);

					frontLineEntity.Add(m_rd.MakeLineDrawData(line,
						true, (float)i_lineStyle.m_dWidth,
						global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(i_lineStyle.m_enumPattern),
						i_lineStyle.m_iPatternScale,
						(global::ElvaRo.RenderingDefinitions.LineAntialias)i_lineStyle.m_enumAntiAliasing,
						color2.CalculateGradient(color1, colorIndex).ToArgb(),
						i_lineStyle.m_dashStyle,
						true, false, true));
					step++;
				}
				else
				{
					frontLineEntity.Add(m_rd.MakeLineDrawData(line,
						true, (float)i_lineStyle.m_dWidth,
						global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(i_lineStyle.m_enumPattern),
						i_lineStyle.m_iPatternScale,
						(global::ElvaRo.RenderingDefinitions.LineAntialias)i_lineStyle.m_enumAntiAliasing,
						i_lineStyle.m_color.ToArgb(),
						i_lineStyle.m_dashStyle,
						true, false, true));
				}
			}

			return frontLineEntity;
		}

		#endregion

		/// <summary>
		/// Gets the legend marker color.
		/// </summary>
		/// <param name="i_model">Object whose color or primary color the legend marker color is
		/// set to.</param>
		/// <param name="stepColors">Step colors.</param>
		/// <param name="stepIndex">The index for the step color.</param>
		/// <returns>Returns the legend marker color.</returns>
		private static RenderingDefinitions.ColorRD GetLegendMarkerColor(object i_model, List<PaletteStep> stepColors, int stepIndex)
		{
			// White is returned for any model not matched below.
			RenderingDefinitions.ColorRD color =
				RenderingDefinitions.ColorRD.White;

			// Surface mesh and grid series use rbogc unless usesPaletteForContourLinesNonFast
			// returns true, in which case the palette step colour is used; stepIndex must then be
			// a valid index into stepColors.
			if (i_model is Series3D.SurfaceMeshSeries3D)
			{
				Series3D.SurfaceMeshSeries3D series
					= i_model as Series3D.SurfaceMeshSeries3D;
				color = series.rbogc;
				if (series.usesPaletteForContourLinesNonFast())
					color = stepColors[stepIndex].m_color;
			}
			else if (i_model is Series3D.SurfaceGridSeries3D)
			{
				Series3D.SurfaceGridSeries3D series
					= i_model as Series3D.SurfaceGridSeries3D;
				color = series.rbogc;
				if (series.usesPaletteForContourLinesNonFast())
					color = stepColors[stepIndex].m_color;
			}
			else if (i_model is Series3D.WaterfallSeries3D)
			{
				Series3D.WaterfallSeries3D series
					= i_model as Series3D.WaterfallSeries3D;
				color = series.rbogc;
				// Waterfall series switch to the step colour only for the FastPalettedZones
				// contour line style.
				if (series.m_contourLineStyle ==
					WaterfallContourLineType.FastPalettedZones)
					color = stepColors[stepIndex].m_color;
			}
			else if (i_model is Series3D.SurfaceSeries3DBase)
			{
				// The base surface type is tested after the three specific ones, so any of those
				// that also derive from it keep their palette handling.
				color = (i_model as Series3D.SurfaceSeries3DBase).rbogc;
			}
			else if (i_model is SeriesXY.IntensitySeriesBase)
			{
				SeriesXY.IntensitySeriesBase series =
					i_model as SeriesXY.IntensitySeriesBase;

				// Intensity series default to their contour line colour and switch to the step
				// colour for fast paletted zones or paletted lines.
				color = series.m_contourLineStyle.m_color;

				if (series.m_contourLineType == ContourLineTypeXY.FastPalettedZones ||
				series.m_contourLineType == ContourLineTypeXY.PalettedLine)
					color = stepColors[stepIndex].m_color;
			}
			return color;
		}

		/// <summary>
		/// Returns the title colour for the model's type, or defaultCol for any other model. XY
		/// series take the colour from GetLegendBoxColor instead of a title field, and types are
		/// tested in the order shown, so the first match wins.
		/// </summary>
		private ColorRD GetTitleColor(object i_model, ColorRD defaultCol)
		{
			if (i_model is SeriesXY.SeriesBaseXY)
				return (i_model as SeriesXY.SeriesBaseXY).GetLegendBoxColor();
			else if (i_model is Series3D.BarSeries3D)
				return (i_model as Series3D.BarSeries3D).m_title.m_color;
			else if (i_model is Series3D.PointLineSeries3D)
				return (i_model as Series3D.PointLineSeries3D).m_title.m_color;
			else if (i_model is Series3D.SurfaceSeries3DBase)
				return (i_model as Series3D.SurfaceSeries3DBase).m_title.m_color;
			else if (i_model is PersistentSeriesRenderingIntensityLayer)
				return (i_model as PersistentSeriesRenderingIntensityLayer).m_titleItem.m_color;

			return defaultCol;
		}

		/// <summary>
		/// Draw legendbox.
		/// </summary>
		private void DrawLegendBox(LegendBoxBase i_legendBox,
			int i_x, int i_y, int i_w, int i_h, int i_borderWidthTemp, bool is_DefferredModeSeries = false)
		{
			// The fill colours are saved and put back after drawing, because the highlight below
			// writes straight into the box's fill; without the restore the blink blend would build
			// on itself every redraw.
			RenderingDefinitions.ColorRD oldFillColor =
				i_legendBox.m_fill.m_color;
			RenderingDefinitions.ColorRD oldGradient =
				i_legendBox.m_fill.m_colorGradient;

			// Mouse highlight blink or simple.
			if (i_legendBox.m_interactionState != UserInteractiveObject.InteractionState.Idle)
			{
				// Blink increments rbixa and blends the fill halfway toward rbiwi; only the main
				// fill colour changes, the gradient stays.
				if (i_legendBox.m_mouseHighlight == Highlight.Blink)
				{
					rbixa++;
					i_legendBox.m_fill.m_color = i_legendBox.m_fill.m_color.CalculateGradient(rbiwi, 50);
				}
				else if (i_legendBox.m_mouseHighlight == Highlight.Simple)
				{
					// Simple highlight replaces both the fill colour and its gradient with their
					// contrast colours.
					i_legendBox.m_fill.m_color = LegendBoxBase.GetContrastColor(i_legendBox.m_fill.m_color);
					i_legendBox.m_fill.m_colorGradient = LegendBoxBase.GetContrastColor(i_legendBox.m_fill.m_colorGradient);
				}
			}

			// Deferred mode series draw through rbkcc and clip with m_rdGDI, while others use m_rd.
			// The two paths must stay paired.
			if (is_DefferredModeSeries)
			{
				rbkcc(i_x, i_y, i_w, i_h,
					i_borderWidthTemp,
					ref i_legendBox.m_rectLegendBox, i_legendBox.m_shadow,
					i_legendBox.m_iBorderWidth, i_legendBox.m_colorBorder,
					i_legendBox.m_fill);
			}
			else
			{
				// The rectangle is passed by ref so the drawer can write back into
				// m_rectLegendBox; the box is drawn while the highlighted fill is still in place.
				DrawBoxOfLegendBox(i_x, i_y, i_w, i_h,
					i_borderWidthTemp,
					ref i_legendBox.m_rectLegendBox, i_legendBox.m_shadow,
					i_legendBox.m_iBorderWidth, i_legendBox.m_colorBorder,
					i_legendBox.m_fill
					);
			}


			i_legendBox.SetRenderedRect(i_x, i_y, i_w, i_h);

			i_legendBox.m_fill.m_color = oldFillColor;
			i_legendBox.m_fill.m_colorGradient = oldGradient;

			// The clip is set to the box area only after the box is drawn, so the scroll bars
			// below, and whatever is drawn on that renderer afterwards until the clip changes, are
			// cut to the box.
			if (is_DefferredModeSeries)
			{
				m_rdGDI.SetClipRect(new RenderingDefinitions.RectangleRD(i_x, i_y, i_w, i_h));
			}
			else
			{
				m_rd.SetClipRect(new RenderingDefinitions.RectangleRD(i_x, i_y, i_w, i_h));
			}

			// Scroll bars are drawn only for boxes that are not auto-sized and only on the m_rd
			// path; deferred-mode boxes never get them here.
			if (!i_legendBox.m_bAutoSize && !is_DefferredModeSeries)
			{
				i_legendBox.DrawHorizontalScrollBar(m_rd);
				i_legendBox.DrawVerticalScrollBar(m_rd);
			}
		}

		#endregion
	}
}
