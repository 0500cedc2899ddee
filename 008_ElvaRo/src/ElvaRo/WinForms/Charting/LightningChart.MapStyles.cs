/*
 * Resolves how map layer borders are drawn and tests whether a polyline touches a rectangle, as
 * parts of chart map rendering. AssignDrawingStyles writes its results only through ref arguments,
 * so callers must set default values first. The intersection test walks a polyline segment by
 * segment against the given bounds and stops at the first hit.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.SeriesXY;
using static ElvaRo.WinForms.Charting.Views.RenderOptionsCommon;
using static ElvaRo.WinForms.Charting.Views.View2D;
using ElvaRo.WinForms.Charting.Views.ViewPie3D;
using static ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
	{
		#region Process Map Area  
		/// <summary>
		/// Chooses line visibility by layer type, and takes the line style from that type's options
		/// only when the layer's draw style is Options; in every other case the caller's values
		/// stay. A null layer leaves both refs unchanged.
		/// </summary>
		private static void AssignDrawingStyles(Map map, Region region, MapLayer mapLayer, ref bool bShowLine, ref LineStyle lineStyle)
		{
			//Configure layer specific line display and line style
			if (mapLayer != null)
			{
				switch (mapLayer.m_layerType)
				{
					case MapLayer.LayerType.Lake:
						bShowLine = map.m_lakeOptions.m_bShowLine;
						if ((mapLayer as RegionLayer).m_lineDrawStyle == Map.DrawStyle.Options)
						{
							lineStyle = map.m_lakeOptions.m_lineStyle;
						}
						break;
					case MapLayer.LayerType.Land:
						bShowLine = map.m_landOptions.m_bShowLine;
						if ((mapLayer as RegionLayer).m_lineDrawStyle == Map.DrawStyle.Options)
						{
							lineStyle = map.m_landOptions.m_lineStyle;
						}
						break;
					// For rivers and roads, visibility comes from the layer's own draw style
					// rather than the map options: any value but Off shows the line.
					case MapLayer.LayerType.River:
						bShowLine = ((mapLayer as LineLayer).m_lineDrawStyle != Map.DrawStyle.Off);
						if ((mapLayer as LineLayer).m_lineDrawStyle == Map.DrawStyle.Options)
						{
							lineStyle = map.m_riverOptions.m_lineStyle;
						}
						break;
					case MapLayer.LayerType.Road:
						bShowLine = ((mapLayer as LineLayer).m_lineDrawStyle != Map.DrawStyle.Off);
						if ((mapLayer as LineLayer).m_lineDrawStyle == Map.DrawStyle.Options)
						{
							lineStyle = map.m_roadOptions.m_lineStyle;
						}
						break;
					// Other layers may be either line or region layers, so the type is checked
					// before the draw style is read.
					case MapLayer.LayerType.Other:
						bShowLine = map.m_otherOptions.m_bShowLine;
						if (mapLayer is LineLayer && (mapLayer as LineLayer).m_lineDrawStyle == Map.DrawStyle.Options)
						{
							lineStyle = map.m_otherOptions.m_lineStyle;
						}
						else if (mapLayer is RegionLayer && (mapLayer as RegionLayer).m_lineDrawStyle == Map.DrawStyle.Options)
						{
							lineStyle = map.m_otherOptions.m_lineStyle;
						}
						break;
				}
			}
			// Individual draw style replaces any style chosen above with the region's own border
			// style, while visibility stays as the switch set it.
			LineLayer il = mapLayer as LineLayer;
			RegionLayer il2 = mapLayer as RegionLayer;
			if (il != null && il.m_lineDrawStyle == Map.DrawStyle.Individual)
			{
				lineStyle = region.m_lineStyleBorder;
				return;
			}
			else if (il2 != null && il2.m_lineDrawStyle == Map.DrawStyle.Individual)
			{
				lineStyle = region.m_lineStyleBorder;
			}
		}
		#endregion

		#region Update Map Line/Region Offset

		/// <summary>
		/// Tests intersection of polyline with rectangle.
		/// </summary>
		/// <param name="aptptgeomOrig">Tested polyline.</param>
		/// <param name="ptTester">First polyline point.</param>
		/// <param name="fAxisMin">Chart's geometric rectangle bounds.</param>
		/// <param name="fYMax">Chart's geometric rectangle bounds.</param>
		/// <param name="fAxisMax">Chart's geometric rectangle bounds.</param>
		/// <param name="fYMin">Chart's geometric rectangle bounds.</param>
		/// <returns>True if the polyline touches the rectangle.</returns>
		private static bool UpdatePathGeometry_GeometryIntersectsWithRectangle(RenderingDefinitions.PointFloat[] aptptgeomOrig, RenderingDefinitions.PointFloat ptTester, float fAxisMin, float fYMax, float fAxisMax, float fYMin)
		{
			bool bInside = false;
			PointFloat ptTopLeft = new PointFloat(fAxisMin, fYMax);
			PointFloat ptTopRight = new PointFloat(fAxisMax, fYMax);
			PointFloat ptBottomLeft = new PointFloat(fAxisMin, fYMin);
			PointFloat ptBottomRight = new PointFloat(fAxisMax, fYMin);
			PointFloat ptIntersection;
			// Each step tests the segment from ptTester to point p, then advances ptTester to p.
			// The first point is only used as a segment end and is never tested on its own. With
			// fewer than two points the loop does not run, and the result is false.
			for (int p = 1; p < aptptgeomOrig.Length && !bInside; p++)
			{
				RenderingDefinitions.PointFloat ptPolylinePointFloat = aptptgeomOrig[p];
				//check first since vary often case is when the second point is belong to rect, for example 1 point at corner and 2 point inside rect
				if (fAxisMin <= ptPolylinePointFloat.X && ptPolylinePointFloat.X <= fAxisMax && fYMin <= ptPolylinePointFloat.Y && ptPolylinePointFloat.Y <= fYMax)
				{
					return true;
				}
				else if (ptTester.X <= fAxisMin && ptPolylinePointFloat.X <= fAxisMin || fAxisMax <= ptTester.X && fAxisMax <= ptPolylinePointFloat.X || ptTester.Y <= fYMin && ptPolylinePointFloat.Y <= fYMin || fYMax <= ptTester.Y && fYMax <= ptPolylinePointFloat.Y)
				{
					ptTester = ptPolylinePointFloat;
					continue;
				}
				else //test intersection with rect sides
				{
					// Neither end is inside, so the segment is checked against each of the four
					// sides in turn. For example, (-1,20) to (15,5) meets the top side y=10 near
					// x=9.7, and the result is true.
					bInside = MathRoutines.CalcTwoLinesIntersection(ptTester.ToChartPoint(), ptPolylinePointFloat.ToChartPoint(), ptTopLeft, ptTopRight, out ptIntersection);
					if (bInside) break;
					bInside = MathRoutines.CalcTwoLinesIntersection(ptTester.ToChartPoint(), ptPolylinePointFloat.ToChartPoint(), ptTopRight, ptBottomRight, out ptIntersection);
					if (bInside) break;
					bInside = MathRoutines.CalcTwoLinesIntersection(ptTester.ToChartPoint(), ptPolylinePointFloat.ToChartPoint(), ptBottomLeft, ptBottomRight, out ptIntersection);
					if (bInside) break;
					bInside = MathRoutines.CalcTwoLinesIntersection(ptTester.ToChartPoint(), ptPolylinePointFloat.ToChartPoint(), ptBottomLeft, ptTopLeft, out ptIntersection);
					if (bInside) break;
					// No side was hit, so the current point becomes the start of the next segment.
					ptTester = ptPolylinePointFloat;
				}
			}
			return bInside;
		}
		#endregion

	}
}
