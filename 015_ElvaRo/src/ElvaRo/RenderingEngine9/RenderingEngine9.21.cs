/*
 * Builds Direct3D 9 draw data for a two-colour high/low area fill and for line end tips, recolours
 * the vertices of existing 2D and 3D draw data, picks the surface handed out as the render target,
 * and checks whether a hardware device can be created. MakeHighLowAreaStencilDrawData walks
 * neighbouring column pairs, sorts each pair into a case by where the high and low minimums lie at
 * each end, and puts every triangle into one of two lists. Each list is then merged into one draw
 * data. MakeLineAndArrowTips builds the tip geometry first, so a successful arrow can pull the
 * line's end back before the line is built. GetRenderTarget depends on flags that
 * PrepareRenderTargetSurfaceForSave sets and EndRenderingForSave clears, so those two calls must
 * bracket save rendering.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting;
using SharpDX;
using SharpDX.Direct3D9;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace ElvaRo.RenderingEngine9
{
	/// <summary>
	/// DirectX9 Rendering engine for LanneRen.
	/// </summary>
	partial class RenderingEngine9 : ElvaRo.RenderingEngine.RenderingEngineBase
	{
		#region Initializing
		#region DrawData structures.
		/// <summary>
		/// Fills the band between neighbouring columns. Fill-colour triangles go into dd and
		/// reverse-colour triangles go into reversedDrawData, and the caller gets both as ref
		/// outputs. With makeStencil set, both colours become white, so only coverage matters.
		/// </summary>
		public override void MakeHighLowAreaStencilDrawData(ref DrawData dd, DrawColumnForArea[] aCoords, float deceedCoordinate, float exceedCoordinate, bool xAxisReversed, bool makeStencil, ColorRD fillColor, ColorRD reverseFillColor, ref DrawData reversedDrawData)
		{
			// Both outputs are replaced before the length check, so an empty column array still
			// leaves two valid, empty draw data objects.
			DrawData.Dispose(reversedDrawData); reversedDrawData = new DrawDataDirectX(this);
			if (aCoords.Length < 1)
			{
				DrawData.Dispose(dd);
				dd = new DrawDataDirectX(this);
			}
			else
			{
				// Holds at most two triangle draw data per column pair. A single column gives
				// capacity 0 and no loop passes, so both outputs come back as combinations of
				// empty lists.
				List<DrawData> lstFillData = new List<DrawData>(((aCoords.Length-1) * 2));
				List<DrawData> lstReverseFillData = new List<DrawData>(((aCoords.Length-1) * 2));

				PointFloat[] aPoints = new PointFloat[6];
				PointFloat[] aPointsTri = new PointFloat[3];

				PointFloat lLowMaxPoint, lHighMinPoint, lHighMaxPoint, lLowMinPoint, xLowMaxPoint;

				int iPreCount = aCoords.Length-1;
				int iFillArgb = fillColor.ToArgb();
				int iReverseFillArgb = reverseFillColor.ToArgb();
				if (makeStencil) iFillArgb = iReverseFillArgb = ColorRD.White.ToArgb();
				for (int i = 0; i < iPreCount  ; ++i)
				{
					float fHighMinY = aCoords[i].fHighMinY;
					float fHighMaxY = aCoords[i].fHighMaxY;
					float fLowMinY = aCoords[i].fLowMinY;
					float fLowMaxY = aCoords[i].fLowMaxY;

					float fHighMinY1 = aCoords[i+1].fHighMinY;
					float fHighMaxY1 = aCoords[i+1].fHighMaxY;
					float fLowMinY1 = aCoords[i+1].fLowMinY;
					float fLowMaxY1 = aCoords[i+1].fLowMaxY;
					// On a reversed X axis the two ends swap roles. Their Y values are swapped
					// here to match the swapped X extents set further down.
					if (xAxisReversed)
					{
						float fTemp = fHighMinY;
						fHighMinY = fHighMinY1;
						fHighMinY1 = fTemp;

						fTemp = fHighMaxY;
						fHighMaxY = fHighMaxY1;
						fHighMaxY1 = fTemp;

						fTemp = fLowMinY;
						fLowMinY = fLowMinY1;
						fLowMinY1 = fTemp;

						fTemp = fLowMaxY;
						fLowMaxY = fLowMaxY1;
						fLowMaxY1 = fTemp;
					}
					float C1, B1, C2, B2;


					// Get these points out of way first
					C1 = fLowMinY;
					// C1 and B1 are the smallest and largest of the four Y values at the left
					// column. C2 and B2 are the same for the right column. For example, left
					// values 10, 20, 15 and 30 give C1 = 10 and B1 = 30. These use the values
					// before truncation.
					B1 = fLowMaxY;
					C2 = fHighMinY1;
					B2 = fHighMaxY1;

					if (fLowMaxY < C1) C1 = fLowMaxY;
					if (fHighMinY < C1) C1 = fHighMinY;
					if (fHighMaxY < C1) C1 = fHighMaxY;

					if (B1 < fLowMinY) B1 = fLowMinY;
					if (B1 < fHighMinY) B1 = fHighMinY;
					if (B1 < fHighMaxY) B1 = fHighMaxY;

					if (fLowMaxY1 < C2) C2 = fLowMaxY1;
					if (fLowMinY1 < C2) C2 = fLowMinY1;
					if (fHighMaxY1 < C2) C2 = fHighMaxY1;

					if (B2 < fLowMaxY1) B2 = fLowMaxY1;
					if (B2 < fLowMinY1) B2 = fLowMinY1;
					if (B2 < fHighMinY1) B2 = fHighMinY1;

					float deceedHere, exceedHere;

					// Reversed example: fX 100 and 110 give deceedHere 109.5 and exceedHere 100.5.
					deceedHere = aCoords[i].fX;
					exceedHere = aCoords[i+1].fX;
					if (xAxisReversed)
					{
						float fXTemp = deceedHere;
						deceedHere = exceedHere- 0.5f;
						exceedHere = fXTemp + 0.5f;
					}
					// Prevent deceedHere = exceedHere, as that is not possible
					if (exceedHere == deceedHere)
					{
						// Equal X values would collapse the quad to a line, so the segment is
						// widened to 0.5.
						exceedHere += 0.5f;
					}
					
					// Must use aliased rasterization rules here, or otherwise the result is different to that of the other rendering engines.
					fHighMinY = (int)fHighMinY;
					fLowMinY = (int)fLowMinY;
					fLowMinY1 = (int)fLowMinY1;
					fHighMinY1 = (int)fHighMinY1;

					// Check special cases, if possible.

					// First, special case (1.0) means two triangles; one high triangle, one low triangle. Also best-case in performance.
					if (fHighMinY <= fLowMinY && fHighMinY1 <= fLowMinY1)
					{
						aPoints[0].X = deceedHere; aPoints[0].Y = C1;
						aPoints[1].X = deceedHere; aPoints[1].Y = B1;
						aPoints[2].X = exceedHere; aPoints[2].Y = B2;

						aPoints[3].X = deceedHere; aPoints[3].Y = C1;
						aPoints[4].X = exceedHere; aPoints[4].Y = B2;
						aPoints[5].X = exceedHere; aPoints[5].Y = C2;

						DrawData dataFill = null;
						MakeTriangleDrawData(ref dataFill, aPoints, iFillArgb, false);
						lstFillData.Add(dataFill);
					}
					// Second special case, two triangles, surface parts reversed
					else if (fLowMinY < fHighMinY && fLowMinY1 < fHighMinY1)
					{
						aPoints[0].X = deceedHere; aPoints[0].Y = C1;
						aPoints[1].X = deceedHere; aPoints[1].Y = B1;
						aPoints[2].X = exceedHere; aPoints[2].Y = B2;

						aPoints[3].X = deceedHere; aPoints[3].Y = C1;
						aPoints[4].X = exceedHere; aPoints[4].Y = B2;
						aPoints[5].X = exceedHere; aPoints[5].Y = C2;

						DrawData dataFill = null;
						MakeTriangleDrawData(ref dataFill, aPoints, iReverseFillArgb, false);
						lstReverseFillData.Add(dataFill);
					}
					else if (fHighMinY < fLowMinY && fLowMinY1 < fHighMinY1)
					{
						// Two triangles
						lLowMaxPoint = new PointFloat(deceedHere, C1);
						lHighMinPoint = new PointFloat(deceedHere, B1);
						lHighMaxPoint = new PointFloat(exceedHere, B2);
						lLowMinPoint = new PointFloat(exceedHere, C2);

						// If LineIntersection reports no crossing, the split point sits at the
						// left X at the average of the four corner Ys.
						if (!LineIntersection(lLowMaxPoint, lHighMaxPoint, lHighMinPoint, lLowMinPoint, out xLowMaxPoint))
						{
							float value = (lLowMaxPoint.Y + lHighMinPoint.Y + lLowMinPoint.Y + lHighMaxPoint.Y) / 4;
							xLowMaxPoint = new PointFloat(deceedHere, value);
						}

						aPointsTri[0] = lLowMaxPoint;
						aPointsTri[1] = lHighMinPoint;
						aPointsTri[2] =xLowMaxPoint;

						DrawData dataFill = null;
						MakeTriangleDrawData(ref dataFill, aPointsTri, iFillArgb, false);
						lstFillData.Add(dataFill);


						aPointsTri[0] = xLowMaxPoint;
						aPointsTri[1] = lHighMaxPoint;
						aPointsTri[2] = lLowMinPoint;
						dataFill = null;
						MakeTriangleDrawData(ref dataFill, aPointsTri, iReverseFillArgb, false);
						lstReverseFillData.Add(dataFill);
					}
					else if (fHighMinY == fLowMinY)
					{
						lLowMaxPoint = new PointFloat(deceedHere, C1);
						lLowMinPoint = new PointFloat(exceedHere, C2);
						lHighMaxPoint = new PointFloat(exceedHere, B2);
						aPointsTri[0] = lLowMaxPoint;
						aPointsTri[1] = lHighMaxPoint;
						aPointsTri[2] = lLowMinPoint;
						if (fLowMinY1 < fHighMinY1)
						{
							DrawData dataFill = null;
							MakeTriangleDrawData(ref dataFill, aPointsTri, iReverseFillArgb, false);
							lstReverseFillData.Add(dataFill);
						}
						else
						{
							DrawData dataFill = null;
							MakeTriangleDrawData(ref dataFill, aPointsTri, iFillArgb, false);
							lstFillData.Add(dataFill);
						}
					}
					else if (fLowMinY1 == fHighMinY1)
					{
						lLowMaxPoint = new PointFloat(deceedHere, C1);
						lHighMinPoint = new PointFloat(deceedHere, B1);
						lLowMinPoint = new PointFloat(exceedHere, C2);
						aPointsTri[0] = lLowMaxPoint;
						aPointsTri[1] = lHighMinPoint;
						aPointsTri[2] = lLowMinPoint;
						if (fHighMinY < fLowMinY)
						{
							DrawData dataFill = null;
							MakeTriangleDrawData(ref dataFill, aPointsTri, iFillArgb, false);
							lstFillData.Add(dataFill);
						}
						else
						{
							DrawData dataFill = null;
							MakeTriangleDrawData(ref dataFill, aPointsTri, iReverseFillArgb, false);
							lstReverseFillData.Add(dataFill);
						}
					}
						// Only then let's do painful calculations
					else
					{
						lLowMaxPoint = new PointFloat(deceedHere, C1);
						lHighMinPoint = new PointFloat(deceedHere, B1);
						lHighMaxPoint = new PointFloat(exceedHere, B2);
						lLowMinPoint = new PointFloat(exceedHere, C2);

						if (LineIntersection(lLowMaxPoint, lHighMaxPoint, lHighMinPoint, lLowMinPoint, out xLowMaxPoint))
						{
							aPointsTri[0] = lLowMaxPoint;
							aPointsTri[1] = lHighMinPoint;
							aPointsTri[2] = xLowMaxPoint;
							DrawData dataFill = null;
							MakeTriangleDrawData(ref dataFill, aPointsTri, reverseFillColor, false);
							lstReverseFillData.Add(dataFill);

							aPointsTri[0] = xLowMaxPoint;
							aPointsTri[1] = lHighMaxPoint;
							aPointsTri[2] = lLowMinPoint;
							dataFill = null;
							MakeTriangleDrawData(ref dataFill, aPointsTri, fillColor, false);
							lstFillData.Add(dataFill);
						}
						else
						{
							// Without an intersection, only one triangle, spanning both left
							// corners and C2, is emitted in the reverse colour.
							aPointsTri[0] = lLowMaxPoint;
							aPointsTri[1] = lHighMinPoint;
							aPointsTri[2] = lLowMinPoint;
							DrawData dataFill = null;
							MakeTriangleDrawData(ref dataFill, aPointsTri, reverseFillColor, false);
							lstReverseFillData.Add(dataFill);
						}
					}
				} // for (int i = 0; i < iPrecount  ; ++i)

				// The placeholder created at the start is released before the merged reverse
				// triangles replace it.
				DrawData.Dispose(reversedDrawData);
				reversedDrawData = CombineDrawData(lstReverseFillData, false, true);

				DrawData.Dispose(dd);
				dd = CombineDrawData(lstFillData, false, true);
			}
		}

		/// <summary>
		/// Builds the optional begin and end tips and the line itself. With fewer than two points,
		/// none of the three ref outputs is touched.
		/// </summary>
		public override void MakeLineAndArrowTips(PointFloat[] coords, float width, LinePattern linePattern, int patternScale, LineAntialias aa, LineJointMitering lineJointMitering, 
			int lineColor, ArrowStyle beginArrowTip, ArrowStyle endArrowTip, float endArrowAspectRatio, ref DrawData ddLineDrawData, ref DrawData ddBeginArrowTip, ref DrawData ddEndArrowTip)
		{
			if (coords == null || coords.Length < 2) return;

			int coordCount = coords.Length;
			PointFloat point0 = coords[0];
			// These start as the real end points. An arrow or caliper tip that succeeds replaces
			// them, so the line stops at the tip's base instead of running under it.
			PointFloat point1 = coords[coordCount - 1];
			int iColor = lineColor;

			// Draw begin arrow tip
			if (beginArrowTip == ArrowStyle.Arrow || beginArrowTip == ArrowStyle.Caliper)
			{
				// The base is three times the line width, and the height is that of an equilateral
				// triangle, L·√3/2. For width 2: L = 6 and height ≈ 5.196.
				float fArrowLen = width * 3;
				float fArrowHt = (float)Math.Sqrt(fArrowLen * fArrowLen - (fArrowLen/2) * (fArrowLen / 2));
				PointFloat crossPoint;
				// The point at arrow-height distance from the first vertex toward the second
				// becomes the line's new start. If no such point is found, no begin tip is built
				// and the start stays unchanged.
				if (SolvePointBetweenPoints(coords[0], coords[1], fArrowHt, out crossPoint))
				{
					point0 = crossPoint;

					FastColored2DVertexDirectX[] triangle = new FastColored2DVertexDirectX[3];
					// Set the top point ot the triangle
					triangle[0].X = coords[0].X;
					triangle[0].Y = coords[0].Y;
					triangle[0].Color = iColor;

					// Calculate the transformation matrix
					float ang = CalcAngleOfLineVectorFloat(coords[0].X, coords[0].Y, coords[1].X, coords[1].Y);
					// The triangle is modelled with its apex at the origin and its base at
					// +height. It is rotated by the segment's angle less cfPI_Per2, then moved
					// onto the end point.
					Matrix transMatrix = Matrix.RotationZ(ang - cfPI_Per2) * Matrix.Translation(triangle[0].X, triangle[0].Y, 0);

					Vector2 newPoint = new Vector2();
					// Rotate right bottom
					newPoint.X = fArrowLen/2;
					newPoint.Y = fArrowHt;
					newPoint = Vector2.TransformCoordinate(newPoint, transMatrix);

					// Set the right bottom point of the triangle
					triangle[1].X = newPoint.X;
					triangle[1].Y = newPoint.Y;
					triangle[1].Color = iColor;

					//Rotate left bottom
					newPoint.X = -fArrowLen/2;
					newPoint.Y = fArrowHt;
					newPoint = Vector2.TransformCoordinate(newPoint, transMatrix);

					// Set the left bottom point of the triangle
					triangle[2].X = newPoint.X;
					triangle[2].Y = newPoint.Y;
					triangle[2].Color = iColor;

					DrawDataDirectX dataTri = new DrawDataDirectX(this);
					dataTri.Type = DrawDataType.TriangleListPrimitives;

					// Devices without fast vertex support get the same triangle converted to the
					// ordinary vertex format.
					if (m_bFastVerticesSupported)
					{
						dataTri.FastPrimitiveVertices = triangle;
					}
					else
					{
						dataTri.PrimitiveVertices = ConvertFastVerticesToVertices(triangle);
					}

					// Add the caliper
					if (beginArrowTip == ArrowStyle.Caliper)
					{
						DrawData ddCaliper = null;

						// A caliper is a 1-pixel-wide rectangle as long as the arrow base, turned
						// by the negated segment angle in degrees and centred on the tip. It is
						// merged with the arrow triangle.
						PointShapeData psdCaliper = new PointShapeData(Shape.Rectangle, 1, fArrowLen, lineColor, lineColor, lineColor, lineColor, 0, (float)RadiansAsDegrees(-ang), 1);
						psdCaliper.gradientFillPoint = GradientFillPoint.Solid;
						psdCaliper.gradientDirection = Direction.None;

						this.MakeShapeListDrawData(ref ddCaliper, new PointFloat[] { coords[0] }, psdCaliper, false, false, null, PointColoringTarget.Off);

						ddBeginArrowTip = CombineDrawData(new List<DrawData>() { dataTri, ddCaliper }, 0, false);
					}
					else
						ddBeginArrowTip = dataTri;
				}

			}
			else if (beginArrowTip == ArrowStyle.Circle)
			{
				// Circle and square tips are centred on the end point at three times the width.
				// They do not shorten the line.
				PointShapeData psdCircle = new PointShapeData(Shape.Circle, width * 3, width * 3, lineColor, lineColor, lineColor, lineColor, 0, 0, 1);
				psdCircle.gradientFillPoint = GradientFillPoint.Solid;
				psdCircle.gradientDirection = Direction.None;

				MakeShapeListDrawData(ref ddBeginArrowTip, new PointFloat[] { coords[0] }, psdCircle, true, false, null, PointColoringTarget.Off);
			}
			else if (beginArrowTip == ArrowStyle.Square)
			{
				PointShapeData psdSquare = new PointShapeData(Shape.Rectangle, width * 3, width * 3, lineColor, lineColor, lineColor, lineColor, 0, 0, 1);
				psdSquare.gradientFillPoint = GradientFillPoint.Solid;
				psdSquare.gradientDirection = Direction.None;

				MakeShapeListDrawData(ref ddBeginArrowTip, new PointFloat[] { coords[0] }, psdSquare, true, false, null, PointColoringTarget.Off);
			}

			// Draw end arrow tip
			if (endArrowTip == ArrowStyle.Arrow || endArrowTip == ArrowStyle.Caliper)
			{
				float fArrowLen = width * 3;
				float fArrowHt = (float)Math.Sqrt(fArrowLen * fArrowLen - (fArrowLen / 2) * (fArrowLen / 2));
				// The aspect ratio stretches the end arrow's height and shrinks its base by the
				// same factor. For width 2 and ratio 2: height ≈ 10.39 and base 3.
				fArrowHt *= endArrowAspectRatio;
				fArrowLen /= endArrowAspectRatio;
				PointFloat crossPoint;
				if (SolvePointBetweenPoints(coords[coordCount-1], coords[coordCount-2], fArrowHt, out crossPoint))
				{
					point1 = crossPoint;

					FastColored2DVertexDirectX[] triangle = new FastColored2DVertexDirectX[3];
					// Set the start point ot the triangle
					triangle[0].X = coords[coordCount -1].X;
					triangle[0].Y = coords[coordCount -1].Y;
					triangle[0].Color = iColor;

					// Calculate the transformation matrix
					float ang = CalcAngleOfLineVectorFloat(coords[coordCount-1].X, coords[coordCount-1].Y, coords[coordCount -2].X, coords[coordCount -2].Y);
					Matrix transMatrix = Matrix.RotationZ(ang - cfPI_Per2) * Matrix.Translation(triangle[0].X, triangle[0].Y, 0);
					
					Vector2 newPoint = new Vector2();
					// Rotate right bottom
					newPoint.X = fArrowLen/2;
					newPoint.Y = fArrowHt;
					newPoint = Vector2.TransformCoordinate(newPoint, transMatrix);

					// Set the right bottom point of the triangle
					triangle[1].X = newPoint.X;
					triangle[1].Y = newPoint.Y;
					triangle[1].Color = iColor;

					//Rotate left bottom
					newPoint.X = -fArrowLen/2;
					newPoint.Y = fArrowHt;
					newPoint = Vector2.TransformCoordinate(newPoint, transMatrix);

					// Set the left bottom point of the triangle
					triangle[2].X = newPoint.X;
					triangle[2].Y = newPoint.Y;
					triangle[2].Color = iColor;

					DrawDataDirectX dataTri = new DrawDataDirectX(this);
					dataTri.Type = DrawDataType.TriangleListPrimitives;

					if (m_bFastVerticesSupported)
					{
						dataTri.FastPrimitiveVertices = triangle;
					}
					else
					{
						dataTri.PrimitiveVertices = ConvertFastVerticesToVertices(triangle);
					}

					// Add the caliper
					if (endArrowTip == ArrowStyle.Caliper)
					{
						DrawData ddCaliper = null;

						// The extra 180 degrees turns the caliper to match the reversed direction
						// of the end segment.
						PointShapeData psdCaliper = new PointShapeData(Shape.Rectangle, 1, fArrowLen, lineColor, lineColor, lineColor, lineColor, 0, (float)RadiansAsDegrees(-ang)+180, 1);
						psdCaliper.gradientFillPoint = GradientFillPoint.Solid;
						psdCaliper.gradientDirection = Direction.None;

						this.MakeShapeListDrawData(ref ddCaliper, new PointFloat[] { coords[coordCount - 1] }, psdCaliper, false, false, null, PointColoringTarget.Off);
						ddEndArrowTip = CombineDrawData(new List<DrawData>() { dataTri, ddCaliper }, 0, false);
					}
					else
						ddEndArrowTip = dataTri;
				}
			}
			else if (endArrowTip == ArrowStyle.Circle)
			{
				// Circle and square end tips also honour the aspect ratio: for width 2 and ratio 2
				// the size is 3.
				float fSize = width * 3 / endArrowAspectRatio;
				PointShapeData psdCircle = new PointShapeData(Shape.Circle, fSize, fSize, lineColor, lineColor, lineColor, lineColor, 0, 0, 1);
				psdCircle.gradientFillPoint = GradientFillPoint.Solid;
				psdCircle.gradientDirection = Direction.None;

				MakeShapeListDrawData(ref ddEndArrowTip, new PointFloat[] { coords[coordCount-1] }, psdCircle, true, false, null, PointColoringTarget.Off);
			}
			else if (endArrowTip == ArrowStyle.Square)
			{
				float fSize = width * 3 / endArrowAspectRatio;
				PointShapeData psdSquare = new PointShapeData(Shape.Rectangle, fSize, fSize, lineColor, lineColor, lineColor, lineColor, 0, 0, 1);
				psdSquare.gradientFillPoint = GradientFillPoint.Solid;
				psdSquare.gradientDirection = Direction.None;

				MakeShapeListDrawData(ref ddEndArrowTip, new PointFloat[] { coords[coordCount - 1] }, psdSquare, true, false, null, PointColoringTarget.Off);
			}

			// Working on a copy keeps the caller's coordinate array unchanged when the end points
			// are replaced.
			PointFloat[] lineVertices = new PointFloat[coordCount];
			Array.Copy(coords, 0, lineVertices, 0, coordCount);

			// Replace the starting point with the cutting point
			lineVertices[0] = point0;

			// Replace the end point with the cutting point
			lineVertices[coordCount - 1] = point1;

			ddLineDrawData = MakeLineDrawData(lineVertices, false,
				width, linePattern, patternScale, aa, lineColor, lineJointMitering, false, false, false);
		}

		#endregion DrawData structures.
		#endregion Initializing


		#region Basic drawing functions.


		/// <summary>
		/// Recolours one 3D draw data or a linked chain of meshes. It returns the first vertex's
		/// colour from the last mesh that had vertices, 0 if none had any, or -1 for any other
		/// object type.
		/// </summary>
		public override int ChangeVerticeColors3D(object drawData3DDirectX, ColorRD colorHighlight)
		{
			DrawData3DDirectX	ddd = drawData3DDirectX as DrawData3DDirectX;
			if(ddd != null)	// One mesh
			{
				int iPrevCol = 0;
				ChangeVerticeColors3D(ref colorHighlight, ddd, ref iPrevCol);
				return iPrevCol;
			}
			else if(drawData3DDirectX is ElvaRo.RenderingEngine.EngineMesh)	// multiple meshes
			{
				ElvaRo.RenderingEngine.EngineMesh em = drawData3DDirectX as ElvaRo.RenderingEngine.EngineMesh;
				int iPrevCol = 0;
				while(em != null)
				{
					DrawData3DDirectX dd2 = em.DrawData as DrawData3DDirectX;
					if(dd2 == null)
					{
						// A mesh whose draw data is missing or is not DirectX 3D data gets it
						// rebuilt before recolouring.
						UpdateMeshDrawData(em);
						dd2 = em.DrawData as DrawData3DDirectX;
					}
					ChangeVerticeColors3D(ref colorHighlight, dd2, ref iPrevCol);
					em = em.Next;
				}
				return iPrevCol;
			}
			return -1;
		}
		/// <summary>
		/// The colour is read before anything is written, so the value returned through iPrevColor
		/// can later restore the old colour. Vertices with normals take priority over plain
		/// vertices. LineColor is updated even when there are no vertices.
		/// </summary>
		static void ChangeVerticeColors3D(ref ColorRD colorHighlight, DrawData3DDirectX dd, ref int iPrevColor)
		{
			int iColor = colorHighlight.ToArgb();
			if(dd != null)
			{
				dd.LineColor = System.Drawing.Color.FromArgb(colorHighlight.ToArgb());
				if(dd.PrimitiveVerticesWithNormals != null && dd.PrimitiveVerticesWithNormals.Length != 0)
				{
					iPrevColor = dd.PrimitiveVerticesWithNormals[0].Color;
					// Each index is written only once, so the loop can run in parallel without
					// locking.
					Parallel.For(0, dd.PrimitiveVerticesWithNormals.Length, SM.DefaultParallelOptions, i =>
					{
						dd.PrimitiveVerticesWithNormals[i].Color = iColor;
					});
				}
				else if(dd.PrimitiveVertices != null && dd.PrimitiveVertices.Length != 0)
				{
					iPrevColor = dd.PrimitiveVertices[0].Color;
					Parallel.For(0, dd.PrimitiveVertices.Length, SM.DefaultParallelOptions, i =>
					{
						dd.PrimitiveVertices[i].Color = iColor;
					});
				}
			}
		}

		/// <summary>
		/// Returns the old colour of the first vertex so the caller can undo the change. Fast
		/// vertices take priority, and non-DirectX or empty data returns 0.
		/// </summary>
		public override int ChangeVerticeColors2D(DrawData drawData, int color)
		{
			DrawDataDirectX dd = drawData as DrawDataDirectX;
			if(dd == null) return 0;
			int prevColor = 0;
			if(dd.FastPrimitiveVertices != null && dd.FastPrimitiveVertices.Length != 0)
			{
				prevColor = dd.FastPrimitiveVertices[0].Color;
				for (int i = 0; i < dd.FastPrimitiveVertices.Length; i++)
					dd.FastPrimitiveVertices[i].Color = color;
			}
			else if(dd.PrimitiveVertices != null && dd.PrimitiveVertices.Length != 0)
			{
				prevColor = dd.PrimitiveVertices[0].Color;
				for (int i = 0; i < dd.PrimitiveVertices.Length; i++)
					dd.PrimitiveVertices[i].Color = color;
			}
			return prevColor;
		}

		#endregion Basic drawing functions.


		#region Render targeting
		/// <summary>
		/// Wraps the chosen surface in a TextureUV and returns the container's handle for it. The
		/// save surface takes priority, then the auxiliary surface, then the device's current
		/// target.
		/// </summary>
		public override int GetRenderTarget()
		{
			if(m_bUseSaveSurface) return m_TextureUVContainer.AddItem(new TextureUV(m_surfaceSaveRenderTarget), true);
			else if(m_bUseAuxSurface) return m_TextureUVContainer.AddItem(new TextureUV(m_surfaceAuxRenderTarget), true);
			else
			{
				if(m_bIsWPFControl)
				{
					// Under WPF the back-buffer surface is kept in a field and refreshed only when
					// it is missing or disposed. When the cached surface is still valid, control
					// falls through to the fresh GetRenderTarget(0) call below.
					if(m_backBufferSurface == null || m_backBufferSurface.IsDisposed)
					{
						m_backBufferSurface = m_dxDevice.GetRenderTarget(0);
						return m_TextureUVContainer.AddItem(new TextureUV(m_backBufferSurface), true);
					}
				}
				return m_TextureUVContainer.AddItem(new TextureUV(m_dxDevice.GetRenderTarget(0)), true);
			}
		}

		public override void PrepareRenderTargetSurfaceForSave(int width, int height)
		{
			// The size counts as changed when either dimension differs from the stored back-buffer
			// size.
			m_bSizeChanged = m_iBackBufferW != width || !(m_iBackBufferH == height);
			m_iBackBufferW = width;
			m_iBackBufferH = height;

			// From here until EndRenderingForSave, GetRenderTarget hands out the save surface.
			if(m_bIsWPFControl) m_bUseSaveSurface = true;
		}

		public override void EndRenderingForSave(int width, int height)
		{
			m_bSizeChanged = m_iBackBufferW != width || !(m_iBackBufferH == height);
			m_iBackBufferW = width;
			m_iBackBufferH = height;

			if(m_bIsWPFControl) m_bUseSaveSurface = false;
		}
		#endregion Render targeting

		#region Check get capabilites
		public override bool IsUsingHardwareRendering()
		{
			return (m_deviceType == SharpDX.Direct3D9.DeviceType.Hardware);
		}
		public override bool IsFpuPrecisionPreserved()
		{
			return m_bFpuPrecisionPreserved;
		}
		public override bool StencilTestOnRenderTargetTextureNeedsDepthStencilSurface()
		{
			return m_bStencilTestOnRenderTargetTextureNeedsDepthStencilSurface;
		}
		public static bool IsHardwareRenderingSupported(bool WPF)
		{
			// A zero window handle skips monitor matching, so adapter 0 is checked.
			bool bRet = IsHardwareRenderingSupported(new IntPtr(0), WPF);
			return bRet;
		}
		/// <summary>
		/// For WPF this first tries the extended interface and records the outcome on the engine,
		/// if one is given. A failure there also turns off antialiasing support. Any remaining case
		/// falls back to plain Direct3D, and if that fails too, null is returned.
		/// </summary>
		static SharpDX.Direct3D9.Direct3D CreateDirect3D(bool wpf, RenderingEngine9 re = null)
		{
			SharpDX.Direct3D9.Direct3D d3d = null;
			if(wpf)
			{
				try
				{
					d3d = new SharpDX.Direct3D9.Direct3DEx();
					if (re != null)
					{
						re.m_bDirect3DIsEx = true;
					}
				}
				catch (Exception ex)
				{
					Debug.Print("{0} Direct3DEx creation failed: {1}", DateTime.Now.ToString(), ex.ToString());
					if (re != null)
					{
						re.m_bDirect3DIsEx = false;
						re.m_bIsAntiAliasSupported = false;
					}
				}
			}
			if(d3d == null)	// non-wpf or failed to crate Direct3DEx
			{
				try
				{
					d3d = new SharpDX.Direct3D9.Direct3D();
				}
				catch
				{
				}
			}
			return d3d;
		}
		/// <summary>
		/// Answers whether a hardware device can use an A8R8G8B8 back buffer in windowed mode at
		/// the adapter's current display format.
		/// </summary>
		static bool IsHardwareRenderingSupported(IntPtr handle, bool WPF, SharpDX.Direct3D9.Direct3D d3d = null)
		{
			bool bSelfCreate = false;
			if(d3d == null)
			{
				d3d = CreateDirect3D(WPF);
				bSelfCreate = true;
			}
			if(d3d == null) return false;	// Failed to create Direct3D context.

			// Get adapter ordinal - which adapter (graphics card) to use.
			// Supports multi-head systems through Screen.
			int iAdapterOrdinal = 0;
			try
			{
				// The monitor search runs only with a real window and more than one adapter. If it
				// throws, adapter 0 is used.
				if(handle.ToInt64() != 0)
				{
					if (1 < d3d.AdapterCount)
					{
						IntPtr hMonitor = MonitorFromWindow(handle, 2u);	// MONITOR_DEFAULTTONEAREST
						for (int i = 0; i < d3d.AdapterCount; ++i)
						{
							if (hMonitor == d3d.Adapters[i].Monitor)
							{
								iAdapterOrdinal = i;
								break;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Debug.Print("{0} IsHardwareRenderingSupported() failed: {1}, \nuse adapter ordinal 0", DateTime.Now.ToString(), ex.Message);
			}
			SharpDX.Direct3D9.DisplayMode dm = d3d.GetAdapterDisplayMode(iAdapterOrdinal);

			bool bRet = d3d.CheckDeviceType(iAdapterOrdinal, SharpDX.Direct3D9.DeviceType.Hardware, dm.Format, SharpDX.Direct3D9.Format.A8R8G8B8, true);
			// Only a context created here is disposed. A caller-supplied context stays owned by
			// the caller.
			if(bSelfCreate) d3d.Dispose();
			return bRet;
		}
		#endregion Check get capabilites



		public override void ClearStencil(ColorRD color, int stencil = 0)
		{
			if(m_dxDevice != null)
			{
				SharpDX.Mathematics.Interop.RawColorBGRA col;
				col.A = color.A;
				col.B = color.B;
				col.G = color.G;
				col.R = color.R;
				// Only the stencil buffer is cleared. The colour and depth values are ignored
				// because the flags name the stencil alone.
				m_dxDevice.Clear(
					SharpDX.Direct3D9.ClearFlags.Stencil,
					col,
					1,
					stencil);
			}
		}
		public override void SetRemoteDeskTopVendorId(int value)
		{
			m_iRemoteDeskTopVendorId = value;
		}
		public override void InitializeXYDraw()
		{
			// Maps pixel coordinates to clip space: x runs from 0 to the width, y from 0 at the
			// top to the height at the bottom, and depth from 0 to 1.
			m_viewAndProjectionMatrix = Matrix.OrthoOffCenterLH(0, m_iBackBufferW, m_iBackBufferH, 0, 0, 1);  
			CurrentEffectSet(null);
		}

		public override void EndDraw()
		{
		}

		/// <summary>
		/// Disposes any known DirectX draw data or mesh. Lists are walked recursively, so nested
		/// lists are released too. Null and other types are ignored.
		/// </summary>
		public static void DisposeDD(object data)
		{
			DrawDataDirectX dd = data as DrawDataDirectX;
			DrawData3DDirectX dd3 = data as DrawData3DDirectX;
			if(dd != null) dd.Dispose(); 
			else if(dd3 != null) dd3.Dispose();
			else if(data is SharpDX.Direct3D9.Mesh) {((SharpDX.Direct3D9.Mesh)data).Dispose();}
			else
			{
				if(data is IList)
				{
					foreach (var o in data as IList)
					{
						DisposeDD(o);
					}
				}
			}
		}
	}
}
