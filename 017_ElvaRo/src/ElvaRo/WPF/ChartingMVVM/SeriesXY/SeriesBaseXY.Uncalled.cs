// Out of the build: first-commit members of SeriesBaseXY.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using ElvaRo.Common.InternalExtensions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
	public abstract partial class SeriesBaseXY
	{
		/// <summary>
		/// Finds the part of the point pairs nearest to position, where points holds start/end
		/// pairs. It updates the nearest point, index and count only when the distance is no larger
		/// than the minimum so far, so later pairs win ties.
		/// </summary>
		internal void muaog(List<PointFloat> points, List<bool> sourceFlags, float firstX, long firstIndex, int firstCount, float lastX, long lastIndex, int lastCount, PointFloat position, ref PointFloat nearestPoint, ref long nearestIndex, ref int nearestCount, ref float minDistSq)
		{
			// Line-type series interpolate Y at the cursor X instead of using perpendicular
			// distance.
			bool line = this is ProgressiveSingleLineSeriesBase || this is LiteLineSeries || this is SampleDataBlockSeries || this is DigitalLineSeries;

			int first = m_axisX.muddq(position.X);
			m_axisX.mudej((int)position.X, 0, first, true);

			for (int i = 0; i < points.Count; i += 2)
			{
				PointFloat p1 = points[i];
				PointFloat p2 = points[i + 1];

				if (p1 != p2)
				{
					#region Line

					if (line)
					{
						float x1 = p1.X;
						float y1 = p1.Y;
						float x2 = p2.X;
						float y2 = p2.Y;

						if (x2 < x1)
						{
							jjksy.mttzy(ref x1, ref x2);
							jjksy.mttzy(ref y1, ref y2);
						}

						float dCoordX = position.X;
						if (x1 <= dCoordX && dCoordX <= x2)
						{
							float dSlope = x2 - x1;
							float dSlopeY = y2 - y1;
							int iCoordY;
							// A segment under one pixel wide would make the slope division
							// unstable, so the midpoint Y is used instead.
							if (-1 < dSlope && dSlope < 1)
							{
								iCoordY = (int)((y1 + y2) / 2f);
							}
							else
							{
								iCoordY = (int)(y1 + (dCoordX - x1) / dSlope * dSlopeY);
								// If y1 is beyond int range, Y is interpolated from the other end
								// instead.
								if (y1 < int.MinValue || int.MaxValue < y1)
								{
									iCoordY = (int)(y2 - (x2 - dCoordX) / dSlope * dSlopeY);
								}
							}

							nearestPoint.X = position.X;
							nearestPoint.Y = iCoordY;
							// Only the vertical distance counts here, since X is forced to the
							// cursor X.
							minDistSq = position.Y - iCoordY;
							minDistSq *= minDistSq;
							nearestCount = 1;

							if (Math.Abs(firstX - p2.X) < Math.Abs(lastX - p2.X))
							{
								nearestIndex = firstIndex;
							}
							else
							{
								nearestIndex = lastIndex;
							}
						}
					}
					#endregion
					#region Progressive Line
					else
					{
						PointFloat p;
						float dSq, dTo;

						dSq = MathRoutines.PointDistanceFromLineSquared(p1, p2, position, out p, out dTo);
						// A NaN distance means the perpendicular foot falls outside the segment,
						// so each endpoint is tried directly.
						if (float.IsNaN(dSq))
						{
							dSq = MathRoutines.RelativeDistanceOfPoints(p1, position);
							if (dSq <= minDistSq)
							{
								minDistSq = dSq;
								nearestPoint = p1;

								if (Math.Abs(firstX - p1.X) < Math.Abs(lastX - p1.X))
								{
									// A negative index marks that the point stands for more than
									// one source point, or is not a source point.
									nearestIndex = sourceFlags != null && sourceFlags[i] && firstCount == 1 ? firstIndex : -firstIndex;
									nearestCount = firstCount;
								}
								else
								{
									nearestIndex = sourceFlags[i] && sourceFlags[i] && lastCount == 1 ? lastIndex : -lastIndex;
									nearestCount = lastCount;
								}
							}

							dSq = MathRoutines.RelativeDistanceOfPoints(p2, position);
							if (dSq <= minDistSq)
							{
								minDistSq = dSq;
								nearestPoint = p2;

								if (Math.Abs(firstX - p2.X) < Math.Abs(lastX - p2.X))
								{
									nearestIndex = sourceFlags[i] && sourceFlags[i] && firstCount == 1 ? firstIndex : -firstIndex;
									nearestCount = firstCount;
								}
								else
								{
									nearestIndex = sourceFlags[i] && sourceFlags[i] && lastCount == 1 ? lastIndex : -lastIndex;
									nearestCount = lastCount;
								}
							}
						}
						else if (dSq <= minDistSq)
						{
							minDistSq = dSq;
							nearestPoint = p;

							if (Math.Abs(firstX - p2.X) < Math.Abs(lastX - p2.X))
							{
								nearestIndex = firstIndex;
							}
							else
							{
								nearestIndex = lastIndex;
							}

							float x1 = MathRoutines.DistanceOfPoints(p1, p);
							float x2 = MathRoutines.DistanceOfPoints(p2, p);
							float len = x1 + x2;
							// The position along the segment is stored as a fraction, x2/(x1+x2).
							// For example, a foot 3 px from p1 and 1 px from p2 gives 0.25.
							muanq = x2 / len;
						}
					}
					#endregion
				}
			} // for i
		}
		/// <summary>
		/// For each point, marks whether it equals an endpoint of any segment pair. It returns null
		/// for an empty list.
		/// </summary>
		internal List<bool> muaoi(List<PointFloat> points, PointFloat[] segments)
		{
			if (points == null || points.Count < 1)
			{
				return null;
			}

			List<bool> retVal = new List<bool>(points.Count);

			if (0 < points.Count)
			{
				for (int i = 0; i < points.Count; i++)
				{
					bool match = false;
					for (int j = 0; j < segments.Length; j += 2)
					{
						PointFloat cmp1 = segments[j], cmp2 = segments[j + 1];
						if (points[i] == cmp1 || points[i] == cmp2)
						{
							match = true;
							break;
						}
					}
					retVal.Add(match);
				}
			}

			return retVal;
		}
	}
}
