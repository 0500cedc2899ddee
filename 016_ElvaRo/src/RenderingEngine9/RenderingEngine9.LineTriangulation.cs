namespace ElvaRo.RenderingEngine9
{
#if NETFULL
	using System;
	using System.Collections.Generic;
	using System.Windows.Threading;
	using System.Windows.Media;
	using System.Windows.Media.Effects;
	using System.Windows;
	using System.Windows.Controls;
	using SharpDX;
	using System.Diagnostics;
	using ElvaRo.RenderingDefinitions;
	using ElvaRo.RenderingEngine;
#endif
	using SharpDX.Direct3D9;
	using SharpDX.DXGI;
	using Matrix = SharpDX.Matrix;

	internal partial class RenderingEngine9 : RenderingEngineBase
	{
#region Line thin triangulation

		private FastColored2DVertexDirectX[] TriangulateLineThinSeparated(PointFloat[] polyLinePoints, float width, LinePattern linePattern, int patternScale, LineAntialias aa, LineJointMitering lineJointMetering, int color, int[] colors = null)
		{
			int nPoints = polyLinePoints.Length;
			if (nPoints < 2)
				return null;
			int nLines = nPoints - 1;
			FastColored2DVertexDirectX[] vertices = new FastColored2DVertexDirectX[nLines * 2 * 3];
			PointFloat pL1 = new PointFloat();
			PointFloat pR1 = new PointFloat();
			PointFloat pL2 = new PointFloat();
			PointFloat pR2 = new PointFloat();
			PointFloat p0 = new PointFloat();
			PointFloat p2 = new PointFloat();
			float theta = 0;
			float halfThick = width / 2f;
			int nPtDone = 0;
			for (int i = 0; i < nLines; i += 2)
			{
				p0 = polyLinePoints[i];
				p2 = polyLinePoints[i + 1];

				// Angle of next line segment
				if (p0.X != p2.X || p0.Y != p2.Y)
					theta = CalcAngleOfLineVectorFloat(p0.X, p0.Y, p2.X, p2.Y);

				// construct quad
				float dx = halfThick * (float)Math.Cos(theta - cfPI_Per2);
				float dy = halfThick * (float)Math.Sin(theta - cfPI_Per2);
				pL1.X = p0.X + dx;
				pL1.Y = p0.Y + dy;
				pR2.X = p2.X + dx;
				pR2.Y = p2.Y + dy;

				dx = halfThick * (float)Math.Cos(theta + cfPI_Per2);
				dy = halfThick * (float)Math.Sin(theta + cfPI_Per2);

				pR1.X = p0.X + dx;
				pR1.Y = p0.Y + dy;
				pL2.X = p2.X + dx;
				pL2.Y = p2.Y + dy;

				// Draw current segment
				if(colors != null)
				    color = colors[i];
				vertices[nPtDone + 0].X = pL1.X;
				vertices[nPtDone + 0].Y = pL1.Y;
				vertices[nPtDone + 0].Color = color;

				vertices[nPtDone + 1].X = pL2.X;
				vertices[nPtDone + 1].Y = pL2.Y;
				vertices[nPtDone + 1].Color = color;

				vertices[nPtDone + 2].X = pR1.X;
				vertices[nPtDone + 2].Y = pR1.Y;
				vertices[nPtDone + 2].Color = color;


				vertices[nPtDone + 3].X = pL1.X;
				vertices[nPtDone + 3].Y = pL1.Y;
				vertices[nPtDone + 3].Color = color;

				vertices[nPtDone + 4].X = pR2.X;
				vertices[nPtDone + 4].Y = pR2.Y;
				vertices[nPtDone + 4].Color = color;

				vertices[nPtDone + 5].X = pL2.X;
				vertices[nPtDone + 5].Y = pL2.Y;
				vertices[nPtDone + 5].Color = color;

				nPtDone += 6;
			}
			return vertices;
		}

		private FastPaletted2DVertexDirectX[] TriangulateLineThinSeparated(PointFloat[] polyLinePoints, float width, LinePattern linePattern, int patternScale, LineAntialias aa, LineJointMitering lineJointMetering, float[] value)
		{
			int nPoints = polyLinePoints.Length;
			if (nPoints < 2)
				return null;
			int nLines = nPoints - 1;
			FastPaletted2DVertexDirectX[] vertices = new FastPaletted2DVertexDirectX[nLines * 2 * 3];
			PointFloat pL1 = new PointFloat();
			PointFloat pR1 = new PointFloat();
			PointFloat pL2 = new PointFloat();
			PointFloat pR2 = new PointFloat();
			PointFloat p0 = new PointFloat();
			PointFloat p2 = new PointFloat();
			float theta = 0;
			float halfThick = width / 2f;
			int nPtDone = 0;
			for (int i = 0; i < nLines; i += 2)
			{
				p0 = polyLinePoints[i];
				p2 = polyLinePoints[i + 1];

				// Angle of next line segment
				if (p0.X != p2.X || p0.Y != p2.Y)
					theta = CalcAngleOfLineVectorFloat(p0.X, p0.Y, p2.X, p2.Y);

				// construct quad
				float dx = halfThick * (float)Math.Cos(theta - cfPI_Per2);
				float dy = halfThick * (float)Math.Sin(theta - cfPI_Per2);
				pL1.X = p0.X + dx;
				pL1.Y = p0.Y + dy;
				pR2.X = p2.X + dx;
				pR2.Y = p2.Y + dy;

				dx = halfThick * (float)Math.Cos(theta + cfPI_Per2);
				dy = halfThick * (float)Math.Sin(theta + cfPI_Per2);

				pR1.X = p0.X + dx;
				pR1.Y = p0.Y + dy;
				pL2.X = p2.X + dx;
				pL2.Y = p2.Y + dy;

				// Draw current segment
				vertices[nPtDone + 0].X = pL1.X;
				vertices[nPtDone + 0].Y = pL1.Y;
				vertices[nPtDone + 0].Value = value[i];

				vertices[nPtDone + 1].X = pL2.X;
				vertices[nPtDone + 1].Y = pL2.Y;
				vertices[nPtDone + 1].Value = value[i];

				vertices[nPtDone + 2].X = pR1.X;
				vertices[nPtDone + 2].Y = pR1.Y;
				vertices[nPtDone + 2].Value = value[i];


				vertices[nPtDone + 3].X = pL1.X;
				vertices[nPtDone + 3].Y = pL1.Y;
				vertices[nPtDone + 3].Value = value[i];

				vertices[nPtDone + 4].X = pR2.X;
				vertices[nPtDone + 4].Y = pR2.Y;
				vertices[nPtDone + 4].Value = value[i];

				vertices[nPtDone + 5].X = pL2.X;
				vertices[nPtDone + 5].Y = pL2.Y;
				vertices[nPtDone + 5].Value = value[i];

				nPtDone += 6;
			}
			return vertices;
		}

#endregion

#region line thick triangulation for Rounded

		private FastColored2DVertexDirectX[] TriangulateThickLineRoundedSeparated(PointFloat[] linePoints, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, int[] colors)
		{
			int nPoints = linePoints.Length;
			int clr = lineColor;
			if (colors == null || colors.Length != nPoints)
			{
				colors = new int[nPoints];
				for (int n = 0; n < nPoints; n++)
				{
					colors[n] = clr;
				}
			}

			float halfThick = width/2;
			
			if (nPoints < 2)
				return null;

			// Create default polygon
			int ptPolySize = 4 + (int)(2 * (int)(Math.Sqrt(width + width)));
			SharpDX.Vector2 startPt = new SharpDX.Vector2(1, 0);
			Matrix scaleOnly = Matrix.Scaling(halfThick, halfThick, 0);
			Matrix base_rot = Matrix.Identity;
			Vector2[] ptPoly = new Vector2[ptPolySize];
			for (int i = 0; i < ptPolySize; i++)
			{
				ptPoly[i] = startPt;
				ptPoly[i] = Vector2.TransformCoordinate(ptPoly[i], base_rot * scaleOnly);
				base_rot = Matrix.RotationZ((float)(i + 1) * (float)Math.PI * 2f / (float)ptPolySize);
			}

			int nLines = nPoints / 2;
			FastColored2DVertexDirectX[] vertices = new FastColored2DVertexDirectX[(nLines * 2 + (nLines + 1) * ptPolySize) * 3];

			PointFloat pL1, pR1, pL2, pR2, p0, p2;
			pL1 = new PointFloat();
			pR1 = new PointFloat();
			pL2 = new PointFloat();
			pR2 = new PointFloat();
			p0 = new PointFloat();
			p2 = new PointFloat();

			//Angle of line segment
			float fAngle = 0;
			int nPlotsDone = 0;

			int color = 0;
			int color2 = 0;
			for (int i = 0; i < nLines; i++)
			{
				p0 = linePoints[i * 2];
				p2 = linePoints[i * 2 + 1];
				color = colors[i * 2];
				color2 = colors[i * 2 + 1];
					// Joint slices
				for (int j = 0; j < ptPolySize; j++)
				{
						vertices[nPlotsDone].X = p0.X;
						vertices[nPlotsDone].Y = p0.Y;
						vertices[nPlotsDone].Color = color;
					    nPlotsDone++;

						vertices[nPlotsDone].X = p0.X + ptPoly[j].X;
						vertices[nPlotsDone].Y = p0.Y + ptPoly[j].Y;
						vertices[nPlotsDone].Color = color;
					    nPlotsDone++;

					int j_next = j + 1;
					if (j == ptPolySize - 1)
						j_next = 0;
						vertices[nPlotsDone].X = p0.X + ptPoly[j_next].X;
						vertices[nPlotsDone].Y = p0.Y + ptPoly[j_next].Y;
						vertices[nPlotsDone].Color = color;
					    nPlotsDone++;
				}
				

				// Draw segment
				
					if (p0.X != p2.X || p0.Y != p2.Y)
						fAngle = CalcAngleOfLineVectorFloat(p0.X, p0.Y, p2.X, p2.Y);

					float dx = halfThick * (float)Math.Cos(fAngle - cfPI_Per2);
					float dy = halfThick * (float)Math.Sin(fAngle - cfPI_Per2);
					pL1.X = p0.X + dx;
					pL1.Y = p0.Y + dy;
					pR2.X = p2.X + dx;
					pR2.Y = p2.Y + dy;

					dx = halfThick * (float)Math.Cos(fAngle + cfPI_Per2);
					dy = halfThick * (float)Math.Sin(fAngle + cfPI_Per2);
					pR1.X = p0.X + dx;
					pR1.Y = p0.Y + dy;
					pL2.X = p2.X + dx;
					pL2.Y = p2.Y + dy;

						vertices[nPlotsDone].X = pL1.X;
						vertices[nPlotsDone].Y = pL1.Y;
						vertices[nPlotsDone].Color = color;
					    nPlotsDone++;

						vertices[nPlotsDone].X = pL2.X;
						vertices[nPlotsDone].Y = pL2.Y;
						vertices[nPlotsDone].Color = color2;
					    nPlotsDone++;

						vertices[nPlotsDone].X = pR1.X;
						vertices[nPlotsDone].Y = pR1.Y;
						vertices[nPlotsDone].Color = color;
					    nPlotsDone++;


						vertices[nPlotsDone].X = pL1.X;
						vertices[nPlotsDone].Y = pL1.Y;
						vertices[nPlotsDone].Color = color;
					    nPlotsDone++;

						vertices[nPlotsDone].X = pR2.X;
						vertices[nPlotsDone].Y = pR2.Y;
						vertices[nPlotsDone].Color = color2;
					    nPlotsDone++;

						vertices[nPlotsDone].X = pL2.X;
						vertices[nPlotsDone].Y = pL2.Y;
						vertices[nPlotsDone].Color = color2;
						nPlotsDone++;
					

				// one remaining joint slice for last point
				if (i == nLines - 1)
				{
					
						for (int j = 0; j < ptPolySize; j++)
						{
							vertices[nPlotsDone].X = p2.X;
							vertices[nPlotsDone].Y = p2.Y;
							vertices[nPlotsDone].Color = color2;
						    nPlotsDone++;

							vertices[nPlotsDone].X = p2.X + ptPoly[j].X;
							vertices[nPlotsDone].Y = p2.Y + ptPoly[j].Y;
							vertices[nPlotsDone].Color = color2;
						    nPlotsDone++;

							var j_next = j + 1;
							if (j == ptPolySize - 1)
								j_next = 0;
							vertices[nPlotsDone].X = p2.X + ptPoly[j_next].X;
							vertices[nPlotsDone].Y = p2.Y + ptPoly[j_next].Y;
							vertices[nPlotsDone].Color = color2;
						    nPlotsDone++;
						}
					
				}
			}

			return vertices;
		}

		
#endregion

#region polyLine triangulation

		private FastColored2DVertexDirectX[] TriangulatePolyLineRounded(PointFloat[] polyLinePoints, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint, int[] colors)
		{
			int nPoints = polyLinePoints.Length;
			int clr = lineColor;
			if (colors == null || colors.Length != polyLinePoints.Length)
			{
				colors = new int[nPoints];
				for (int n = 0; n < nPoints; n++)
				{
					colors[n] = clr;
				}
			}

			float halfThick = width/2;
			
			if (nPoints < 2)
				return null;

			// Create default polygon
			int ptPolySize = 4 + (int)(2 * (int)(Math.Sqrt(width + width)));
			SharpDX.Vector2 startPt = new SharpDX.Vector2(1, 0);
			Matrix scaleOnly = Matrix.Scaling(halfThick, halfThick, 0);
			Matrix base_rot = Matrix.Identity;
			Vector2[] ptPoly = new Vector2[ptPolySize];
			for (int i = 0; i < ptPolySize; i++)
			{
				ptPoly[i] = startPt;
				ptPoly[i] = Vector2.TransformCoordinate(ptPoly[i], base_rot * scaleOnly);
				base_rot = Matrix.RotationZ((float)(i + 1) * (float)Math.PI * 2f / (float)ptPolySize);
			}

			int nLines = nPoints - 1;
			int ptCount = (nLines * 2 + (nLines - 1) * ptPolySize);
			if (allowEndJoint)
				ptCount = (nLines * 2 + nLines * ptPolySize);
			if (forceBeginJoint)
				ptCount += ptPolySize;
			FastColored2DVertexDirectX[] vertices = new FastColored2DVertexDirectX[ptCount * 3];

			PointFloat pL1, pR1, pL2, pR2, p0, p1, p2, p3, pR1Next, pL1Next, pL2Next, pR2Next;
			pL1 = new PointFloat();
			pR1 = new PointFloat();
			pL2 = new PointFloat();
			pR2 = new PointFloat();
			p0 = new PointFloat();
			p1 = new PointFloat();
			p2 = new PointFloat();
			p3 = new PointFloat();

			pR1Next = new PointFloat();
			pL1Next = new PointFloat();
			pL2Next = new PointFloat();
			pR2Next = new PointFloat();

			//Angle of previous and next line segment
			float fAngle = 0;
			float fAngleNext = 0;
			bool bIsLastSegment = false;
			int nPlotsDone = 0;

			int lastPoint = polyLinePoints.Length - 1;
			bool isSegment = polyLinePoints[0].X == polyLinePoints[lastPoint].X && polyLinePoints[0].Y == polyLinePoints[lastPoint].Y;

			int lastLine = nLines - 1;
			int color = 0;
			int color2 = 0;
			for (int i = 0; i < nLines; i++)
			{
				p0 = polyLinePoints[i];
				bIsLastSegment = i == lastLine;

				if (i == 0)
				{
					p2 = polyLinePoints[i + 1];
					color = colors[i];
					color2 = colors[i + 1];

					if (forceBeginJoint)
					{
						// Joint slices
						for (int j = 0; j < ptPolySize; j++)
						{
							vertices[nPlotsDone].X = p0.X;
							vertices[nPlotsDone].Y = p0.Y;
							vertices[nPlotsDone].Color = color2;
						    nPlotsDone++;

							vertices[nPlotsDone].X = p0.X + ptPoly[j].X;
							vertices[nPlotsDone].Y = p0.Y + ptPoly[j].Y;
							vertices[nPlotsDone].Color = color2;
						    nPlotsDone++;

							int j_next = j + 1;
							if (j == ptPolySize - 1)
								j_next = 0;
							vertices[nPlotsDone].X = p0.X + ptPoly[j_next].X;
							vertices[nPlotsDone].Y = p0.Y + ptPoly[j_next].Y;
							vertices[nPlotsDone].Color = color2;
						    nPlotsDone++;
						}
					}

					// Draw line for first segment

					if (p0.X != p2.X || p0.Y != p2.Y)
					{
						float dX = (float)(p2.X - p0.X);
						 fAngle = (float)Math.Atan2(p2.Y - p0.Y, dX);

					}

					float a = fAngle;

					float dx = halfThick * (float)Math.Sin(a);
					float dy = -halfThick * (float)Math.Cos(a);
					
					pL1.X = p0.X + dx;
					pL1.Y = p0.Y + dy;
					pR2.X = p2.X + dx;
					pR2.Y = p2.Y + dy;

					dx = -halfThick * (float)Math.Sin(a);
					dy = halfThick * (float)Math.Cos(a);
					
					pR1.X = p0.X + dx;
					pR1.Y = p0.Y + dy;
					pL2.X = p2.X + dx;
					pL2.Y = p2.Y + dy;
				}
				else
				{
					fAngle = fAngleNext;
					p2 = p3;
					pR1 = pR1Next;
					pL1 = pL1Next;
					pL2 = pL2Next;
					pR2 = pR2Next;

					color = color2;
					color2 = colors[i + 1];
				}

				// prepare the corner points of the next segment
				if (!bIsLastSegment)
				{
					p1 = p2;
					p3 = polyLinePoints[i + 2];
					// slope of next line
					if (p1.X != p3.X || p1.Y != p3.Y)
					{
						float dX = (float)(p3.X - p1.X);
						 fAngleNext = (float)Math.Atan2(p3.Y - p1.Y, dX);

					}

					float a = fAngleNext;
					float dx = halfThick * (float)Math.Sin(a);
					float dy = -halfThick * (float)Math.Cos(a);

					pL1Next.X = p1.X + dx;
					pL1Next.Y = p1.Y + dy;
					pR2Next.X = p3.X + dx;
					pR2Next.Y = p3.Y + dy;

					dx = -halfThick * (float)Math.Sin(a);
					dy = halfThick * (float)Math.Cos(a);

					pR1Next.X = p1.X + dx;
					pR1Next.Y = p1.Y + dy;
					pL2Next.X = p3.X + dx;
					pL2Next.Y = p3.Y + dy;
				}

				{

					vertices[nPlotsDone].X = pL1.X;
					vertices[nPlotsDone].Y = pL1.Y;
					vertices[nPlotsDone].Color = color;
				    nPlotsDone++;

					vertices[nPlotsDone].X = pL2.X;
					vertices[nPlotsDone].Y = pL2.Y;
					vertices[nPlotsDone].Color = color2;
				    nPlotsDone++;

					vertices[nPlotsDone].X = pR1.X;
					vertices[nPlotsDone].Y = pR1.Y;
					vertices[nPlotsDone].Color = color;
				    nPlotsDone++;


					vertices[nPlotsDone].X = pL1.X;
					vertices[nPlotsDone].Y = pL1.Y;
					vertices[nPlotsDone].Color = color;
				    nPlotsDone++;

					vertices[nPlotsDone].X = pR2.X;
					vertices[nPlotsDone].Y = pR2.Y;
					vertices[nPlotsDone].Color = color2;
				    nPlotsDone++;

					vertices[nPlotsDone].X = pL2.X;
					vertices[nPlotsDone].Y = pL2.Y;
					vertices[nPlotsDone].Color = color2;
				    nPlotsDone++;
				}
				
				// add joint slices
				if ((!bIsLastSegment && nPoints != 2) || (bIsLastSegment && isSegment && allowEndJoint) || (bIsLastSegment &&  allowEndJoint))
				{
					// Joint slices
					for (int j = 0; j < ptPolySize; j++)
					{

						vertices[nPlotsDone].X = p2.X;
						vertices[nPlotsDone].Y = p2.Y;
						vertices[nPlotsDone].Color = color2;
					    nPlotsDone++;

						vertices[nPlotsDone].X = p2.X + ptPoly[j].X;
						vertices[nPlotsDone].Y = p2.Y + ptPoly[j].Y;
						vertices[nPlotsDone].Color = color2;
					    nPlotsDone++;

						int j_next = j + 1;
						if (j == ptPolySize - 1)
							j_next = 0;
						vertices[nPlotsDone].X = p2.X + ptPoly[j_next].X;
						vertices[nPlotsDone].Y = p2.Y + ptPoly[j_next].Y;
						vertices[nPlotsDone].Color = color2;
					    nPlotsDone++;
					}
				}
			}

		    //Resize the array of vertices instead of recreating it
		    Array.Resize(ref vertices, nPlotsDone);
			return vertices;
		}

		private FastPaletted2DVertexDirectX[] TriangulatePolyLinePatterned(PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, float[] values)
		{
			int nPointCount = points.Length;
            // performance, re-allocating buffer.
			List<FastPaletted2DVertexDirectX> vertices = new List<FastPaletted2DVertexDirectX>(nPointCount * patternScale * 50);
			PatternStatus pattState = null;
			if (separateLines)
			{
				
				// draw separated line segments.
				PointFloat pFirstL1;
				PointFloat pFirstR1;
				PointFloat pLastL1;
				PointFloat pLastR1;
				for (int n = 0; n < nPointCount/2; n++)
				{
					var vlines = CalculateLineTriangles(points[n * 2], points[n * 2 + 1], width, linePattern, patternScale, values[n*2], values[n*2+1], ref pattState, out pFirstL1, out pFirstR1, out pLastL1, out pLastR1);
					vertices.AddRange(vlines);
				}
			}
			else
			{
				PointFloat p2Prev;
				PointFloat p2R1Prev;
				p2Prev = new PointFloat();
				p2R1Prev = new PointFloat();
				
				// Draw line segments as polyline, ensure continuous pattern segments.
				for (int n = 0; n < nPointCount - 1; n++)
				{
					PointFloat p1 = points[n];
					PointFloat p2 = points[n + 1];
					
					PointFloat pFirstL1;
					PointFloat pFirstR1;
					PointFloat pLastL1;
					PointFloat pLastR1;
					bool bCornerDrawn = pattState != null && pattState.bSlotDrawn;
					var vlines = CalculateLineTriangles(p1, p2, width, linePattern, patternScale, values[n], values[n+1], ref pattState, out pFirstL1, out pFirstR1, out pLastL1, out pLastR1);
					if (vlines.Length > 0)
						vertices.AddRange(vlines);

					/// There was a dash / gap started at end of previous line segment.
					if (bCornerDrawn)
					{
						/// Check for intersection between consequent slots.
						PointFloat pCrossing;
						if (LineIntersection(pFirstL1, pFirstR1, p2Prev, p2R1Prev, out pCrossing))
						{
							// Draw corner
							FastPaletted2DVertexDirectX[] ptsFull = new FastPaletted2DVertexDirectX[3];
							ptsFull[0].X = pCrossing.X;
							ptsFull[0].Y = pCrossing.Y;
							ptsFull[0].Value = ptsFull[1].Value = ptsFull[2].Value = values[n];
							ptsFull[1].X = p2Prev.X;
							ptsFull[1].Y = p2Prev.Y;
							ptsFull[2].X = pFirstL1.X;
							ptsFull[2].Y = pFirstL1.Y;
							vertices.AddRange(ptsFull);

							ptsFull[1].X = p2R1Prev.X;
							ptsFull[1].Y = p2R1Prev.Y;
							ptsFull[2].X = pFirstR1.X;
							ptsFull[2].Y = pFirstR1.Y;
							vertices.AddRange(ptsFull);
						}
					}
					// Prepare values for next iteration.
					p2Prev = pLastL1;
					p2R1Prev = pLastR1;
				}
			}
			return vertices.ToArray();
		}
		
		
		
		private FastPaletted2DVertexDirectX[] CalculateLineTriangles(
			PointFloat p1, 
			PointFloat p2,
			float width,
			LinePattern linePattern,
			int patternScale,
			float value1,
			float value2,
			ref PatternStatus state,
			out PointFloat firstL1,
			out PointFloat firstR1,
			out PointFloat lastL1,
			out PointFloat lastR1)
		{
			if (state == null)
				state = new PatternStatus();

            firstL1 = new PointFloat();
            firstR1 = new PointFloat();
            lastL1 = new PointFloat();
            lastR1 = new PointFloat();

			List<FastPaletted2DVertexDirectX> result = new List<FastPaletted2DVertexDirectX>();
			int[] pattern = null;
			if (linePattern == LinePattern.Dash) 
                pattern = new int[] { patternScale * 16, patternScale * 16 };
            else if (linePattern == LinePattern.DashDot) 
                pattern = new int[] { patternScale * 12, patternScale * 10, patternScale * 2, patternScale * 10 };
            else if(linePattern == LinePattern.Dot) 
                pattern = new int[] { patternScale * 4, patternScale * 4 };
            else if (linePattern == LinePattern.SmallDot) 
                pattern = new int[] { patternScale, patternScale };

            if (pattern != null)
			{
				float halfThick = width / 2;

				// Angle of next line segment
				float fAngle = CalcAngleOfLineVectorFloat(p1.X, p1.Y, p2.X, p2.Y);

				// Normalized direction vector.
				SharpDX.Vector2 diff = new SharpDX.Vector2(p2.X - p1.X, p2.Y - p1.Y);
				float fLenAll = diff.Length();
				diff.Normalize();

				// Expand triangle.
				float dx = halfThick * (float)Math.Cos(fAngle - cfPI_Per2);
				float dy = halfThick * (float)Math.Sin(fAngle - cfPI_Per2);
				float dx2 = halfThick * (float)Math.Cos(fAngle + cfPI_Per2);
				float dy2 = halfThick * (float)Math.Sin(fAngle + cfPI_Per2);

				PointFloat pL1 = new PointFloat();
				PointFloat pR1 = new PointFloat();
				PointFloat pL2 = new PointFloat();
				PointFloat pR2 = new PointFloat();

				// Process section of line between line start point p1 and line end p2
				float fDist = 0;
				bool addSegment = true;
				while (fDist < fLenAll)
				{
					float fSlotLen = pattern[state.iPatternSlotIndex];
					float fRemainingInCurrentSlot = fSlotLen - state.fProcessedPatternLength;
					state.fProcessedPatternLength = 0;
					fDist += fRemainingInCurrentSlot;
					PointFloat pA1 = p1;
					PointFloat pB1;
					if (fDist < fLenAll)
					{
						pB1.X = p1.X + fRemainingInCurrentSlot * diff.X;
						pB1.Y = p1.Y + fRemainingInCurrentSlot * diff.Y;
					}
					else
					{
						pB1.X = p2.X;
						pB1.Y = p2.Y;
						addSegment = false;
						state.fProcessedPatternLength = fSlotLen - (fDist - fLenAll);
					}

					if (state.bSlotDrawn)
					{
						pL1.X = pA1.X + dx;
						pL1.Y = pA1.Y + dy;
						pL2.X = pB1.X + dx;
						pL2.Y = pB1.Y + dy;
						pR1.X = pA1.X + dx2;
						pR1.Y = pA1.Y + dy2;
						pR2.X = pB1.X + dx2;
						pR2.Y = pB1.Y + dy2;

						if (result.Count == 0)
						{
							firstL1 = pL1;
							firstR1 = pR1;
						}
						lastL1 = pL2;
						lastR1 = pR2;

                        result.Add(new FastPaletted2DVertexDirectX(pL1.X, pL1.Y, value1));
						result.Add(new FastPaletted2DVertexDirectX(pL2.X, pL2.Y, value1));
						result.Add(new FastPaletted2DVertexDirectX(pR1.X, pR1.Y, value1));
						result.Add(new FastPaletted2DVertexDirectX(pL2.X, pL2.Y, value2));
						result.Add(new FastPaletted2DVertexDirectX(pR2.X, pR2.Y, value2));
						result.Add(new FastPaletted2DVertexDirectX(pR1.X, pR1.Y, value2));
					}
					else
					{
						pL2.X = pB1.X + dx;
						pL2.Y = pB1.Y + dy;
						pR1.X = pA1.X + dx2;
						pR1.Y = pA1.Y + dy2;
						pR2.X = pB1.X + dx2;
						pR2.Y = pB1.Y + dy2;
					}

					p1 = pB1;
					if(addSegment)
					{
						state.bSlotDrawn = !state.bSlotDrawn;
						state.iPatternSlotIndex++;
						if (pattern.Length <= state.iPatternSlotIndex)
							state.iPatternSlotIndex = 0;
					}
				}
			}

			return result.ToArray();
		}
		#endregion
	}
}
