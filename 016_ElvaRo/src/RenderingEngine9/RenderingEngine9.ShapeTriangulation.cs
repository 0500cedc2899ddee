/*
 * Builds triangle-list vertex arrays of FastColored2DVertexDirectX for filled point shapes: a quad
 * from four supplied corner offsets, a four-wedge cross-hair, an elliptical ring, a filled ellipse
 * and a plus-shaped cross. Every method except the quad one first computes the shape's corner
 * offsets once, around the origin and rotated by -angle degrees. It then adds those offsets to
 * each centre point and emits three vertices per triangle. Each centre point owns a fixed-size
 * block of the output starting at pointIndex * verticesPerPoint, so Parallel.For iterations write
 * disjoint ranges and only read the shared offset arrays. Per-point colours come from
 * ArgbColorArray arguments indexed by the centre point's position.
 */
using System;

using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

using SharpDX;
using System.Threading.Tasks;

namespace ElvaRo.RenderingEngine9
{
	partial class RenderingEngine9 : RenderingEngineBase
	{
		/// <summary>
		/// Turns four sector offsets around one centre point into a filled quad. Linear and Wall
		/// fills, and any fill whose two colours match, take a two-triangle split along the
		/// diagonal from sector 0 to sector 2, with the gradient set by per-corner colours. Any
		/// other fill with two distinct colours takes a four-triangle fan from the centre, with
		/// color1 at the centre and color2 at the corners. aSectorVectors must hold at least four
		/// offsets; only indices 0 to 3 are read.
		/// </summary>
		private FastColored2DVertexDirectX[] TriangulateRectListInner(PointFloat centerPoint, Shape shape, TextureUVBase texture, bool antialiasing,
			float width, float height, float borderWidth, float angle, SharpDX.Vector2[] aSectorVectors, int color1, int color2, GradientFillPoint newFillPoint, Direction gradientDirection)
		{
			int iColor1 = color1;
			int iColor2 = color2;

			int iCenterPoints = 1;
			int iBranchCount = 4;

			FastColored2DVertexDirectX[] aPrimitiveVertices = null;

			// A Linear fill with no direction and a Wall fill are drawn in one colour, so color2
			// is overwritten with color1 before any corner colours are picked.
			if (newFillPoint == GradientFillPoint.Linear && gradientDirection == Direction.None ||
				newFillPoint == GradientFillPoint.Wall)
			{
				iColor2 = iColor1;
			}

			// Equal colours make a centre-to-corner gradient uniform, so such fills also take the
			// six-vertex layout instead of the twelve-vertex fan.
			if ((newFillPoint == GradientFillPoint.Linear || newFillPoint == GradientFillPoint.Wall) || color1 == color2)
			{
				// Wall1 names the corners at sectors 3 and 2, and Wall2 those at sectors 0 and 1.
				// Top names sectors 3 and 0, and Bottom sectors 2 and 1. The defaults equal the
				// Down case, so Direction.None and any direction not listed below give Top color1
				// and Bottom color2.
				int iColorWall1Top = iColor1;
				int iColorWall1Bottom = iColor2;

				int iColorWall2Top = iColor1;
				int iColorWall2Bottom = iColor2;

				// Worked example: Right gives sectors 3 and 2 color1 and sectors 0 and 1 color2, a
				// gradient across the walls. Up swaps Top and Bottom, so sectors 3 and 0 take
				// color2 and sectors 2 and 1 take color1.
				if (gradientDirection == Direction.Down || gradientDirection == Direction.Vertical)
				{
					iColorWall1Top = iColor1;
					iColorWall1Bottom = iColor2;

					iColorWall2Top = iColor1;
					iColorWall2Bottom = iColor2;
				}
				else if (gradientDirection == Direction.Up)
				{
					iColorWall1Top = iColor2;
					iColorWall1Bottom = iColor1;

					iColorWall2Top = iColor2;
					iColorWall2Bottom = iColor1;
				}
				else if (gradientDirection == Direction.Right || gradientDirection == Direction.Horizontal)
				{
					iColorWall1Top = iColor1;
					iColorWall1Bottom = iColor1;

					iColorWall2Top = iColor2;
					iColorWall2Bottom = iColor2;
				}
				else if (gradientDirection == Direction.Left)
				{
					iColorWall1Top = iColor2;
					iColorWall1Bottom = iColor2;

					iColorWall2Top = iColor1;
					iColorWall2Bottom = iColor1;
				}



				// Triangle one uses sectors 3, 0, 2 and triangle two uses sectors 0, 1, 2, so both
				// share the 0–2 diagonal. Sectors 0 and 2 get the same colour in both triangles,
				// so the shared edge interpolates identically on each side.
				float fxLeftMid = aSectorVectors[3].X;
				float fxLeftTop = aSectorVectors[0].X;
				float fxLeftBtm = aSectorVectors[2].X;

				float fyLeftMid = aSectorVectors[3].Y;
				float fyLeftTop = aSectorVectors[0].Y;
				float fyLeftBtm = aSectorVectors[2].Y;

				float fxRightMid = aSectorVectors[0].X;
				float fxRightTop = aSectorVectors[1].X;
				float fxRightBtm = aSectorVectors[2].X;

				float fyRightMid = aSectorVectors[0].Y;
				float fyRightTop = aSectorVectors[1].Y;
				float fyRightBtm = aSectorVectors[2].Y;

				// Two triangles of three vertices each give six vertices.
				int iTriangleS = 2;
				int iVectorsPerS = 3;
				aPrimitiveVertices = new FastColored2DVertexDirectX[iTriangleS * iVectorsPerS];

				int iCounter = 0;
				aPrimitiveVertices[iCounter].X = centerPoint.X + fxLeftMid;
				aPrimitiveVertices[iCounter].Y = centerPoint.Y + fyLeftMid;
				aPrimitiveVertices[iCounter].Color = iColorWall1Top;
				iCounter++;

				aPrimitiveVertices[iCounter].X = centerPoint.X + fxLeftTop;
				aPrimitiveVertices[iCounter].Y = centerPoint.Y + fyLeftTop;
				aPrimitiveVertices[iCounter].Color = iColorWall2Top;
				iCounter++;

				aPrimitiveVertices[iCounter].X = centerPoint.X + fxLeftBtm;
				aPrimitiveVertices[iCounter].Y = centerPoint.Y + fyLeftBtm;
				aPrimitiveVertices[iCounter].Color = iColorWall1Bottom;
				iCounter++;

				aPrimitiveVertices[iCounter].X = centerPoint.X + fxRightMid;
				aPrimitiveVertices[iCounter].Y = centerPoint.Y + fyRightMid;
				aPrimitiveVertices[iCounter].Color = iColorWall2Top;
				iCounter++;

				aPrimitiveVertices[iCounter].X = centerPoint.X + fxRightTop;
				aPrimitiveVertices[iCounter].Y = centerPoint.Y + fyRightTop;
				aPrimitiveVertices[iCounter].Color = iColorWall2Bottom;
				iCounter++;

				aPrimitiveVertices[iCounter].X = centerPoint.X + fxRightBtm;
				aPrimitiveVertices[iCounter].Y = centerPoint.Y + fyRightBtm;
				aPrimitiveVertices[iCounter].Color = iColorWall1Bottom;
				iCounter++;
			}
			else
			{
				// Fan path: one centre and four branches give 1 * 4 * 3 = 12 vertices, each
				// triangle being centre, sector i, sector i+1.
				int iColorCenter = color1;
				int iColorEdge = color2;

				aPrimitiveVertices = new FastColored2DVertexDirectX[iCenterPoints * iBranchCount * 3];

				int iCounter = 0;
				for (int iBranch = 0; iBranch < iBranchCount; iBranch++)
				{

					aPrimitiveVertices[iCounter].X = centerPoint.X;
					aPrimitiveVertices[iCounter].Y = centerPoint.Y;
					aPrimitiveVertices[iCounter].Color = iColorCenter;
					iCounter++;

					aPrimitiveVertices[iCounter].X = centerPoint.X + aSectorVectors[iBranch].X;
					aPrimitiveVertices[iCounter].Y = centerPoint.Y + aSectorVectors[iBranch].Y;
					aPrimitiveVertices[iCounter].Color = iColorEdge;
					iCounter++;

					// The last branch closes the fan back to sector 0, so branch 3 spans sectors 3
					// and 0.
					int iPointCounter = iBranch + 1;
					if (iBranch == iBranchCount - 1)
					{
						iPointCounter = 0;
					}

					aPrimitiveVertices[iCounter].X = centerPoint.X + aSectorVectors[iPointCounter].X;
					aPrimitiveVertices[iCounter].Y = centerPoint.Y + aSectorVectors[iPointCounter].Y;
					aPrimitiveVertices[iCounter].Color = iColorEdge;
					iCounter++;
				}
			}

			return aPrimitiveVertices;
		}

		/// <summary>
		/// Builds a cross-hair of four thin wedges per centre point, 90 degrees apart and rotated
		/// by -angle degrees. Each wedge has its tip at the centre and its base width/2 or height/2
		/// away, depending on the axis it points along. When borderWidth is positive, each wedge
		/// also gets a border quad beyond its base edge. Each point's block holds the 24 border
		/// vertices, if any, followed by the 12 fill vertices.
		/// </summary>
		private FastColored2DVertexDirectX[] TriangulateCrossAimList(PointFloat[] centerPoints, Shape shape, TextureUVBase texture, bool antialiasing,
			float width, float height, float borderWidth, ArgbColorArray colorBorder, float angle, ArgbColorArray color1, ArgbColorArray color2, GradientFillPoint gradientFill)
		{
			ArgbColorArray aiColorCenter = color1;
			ArgbColorArray aiColorEdge = color2;

			// With a Wall fill the edge colours are replaced by the centre colours, so each wedge
			// is flat-coloured.
			if (gradientFill == GradientFillPoint.Wall)
			{
				aiColorEdge = aiColorCenter;
			}

			ArgbColorArray aiColorBorder = colorBorder;

			int iBranchCount = 4;
			int iVectorsPerBranch = 3;

			// Coordinates for the vertices
			FastColored2DVertexDirectX[] aPrimitiveVertices = null;
			// Border thickness as a fraction of the half-height. Example: width = height = 20 and
			// borderWidth = 2 give 2 / 20 * 2 = 0.2, so border points sit at 1.2 times the base
			// distance, 12 instead of 10.
			float fBorderPortion = borderWidth / height * 2;
			bool bDrawBorder = false;

			if (borderWidth > 0)
			{
				bDrawBorder = true;
			}

			// Unit wedge in local space: tip at the origin and base from (-0.35, -1) to (0.35,
			// -1), pointing along negative Y before any branch turn.
			SharpDX.Vector2[] aStarPoints = new SharpDX.Vector2[iVectorsPerBranch];
			aStarPoints[0].X = 0f;
			aStarPoints[0].Y = 0f;
			aStarPoints[1].X = -0.35f;
			aStarPoints[1].Y = -1f;
			aStarPoints[2].X = 0.35f;
			aStarPoints[2].Y = -1f;

			Matrix mScale = Matrix.Scaling(width / 2, height / 2, 0f);
			Matrix mTranslate = Matrix.Identity;
			// -angle * pi / 180 converts the angle from degrees to radians with its sign flipped.
			Matrix mRotation = Matrix.RotationZ(-angle * 3.1415927f / 180f);

			Vector2[] aVectorsAim = new Vector2[iBranchCount * iVectorsPerBranch];
			// 2 * pi split over four branches gives 90 degrees between branches.
			float fbranchAngle = 6.2831855f / iBranchCount;
			for (int iBranch = 0; iBranch < iBranchCount; iBranch++)
			{
				aVectorsAim[iBranch * iVectorsPerBranch] = aStarPoints[0];
				aVectorsAim[iBranch * iVectorsPerBranch + 1] = aStarPoints[1];
				aVectorsAim[iBranch * iVectorsPerBranch + 2] = aStarPoints[2];

				// SharpDX multiplies row vectors, so mTranslate * mScale * mRotation applies the
				// branch turn first, then the elliptical scaling, then the shape rotation. Turning
				// before scaling is what makes sideways branches reach width/2 and vertical ones
				// height/2.
				aVectorsAim[iBranch * iVectorsPerBranch] = Vector2.TransformCoordinate(aVectorsAim[iBranch * iVectorsPerBranch], mTranslate * mScale * mRotation);
				aVectorsAim[iBranch * iVectorsPerBranch + 1] = Vector2.TransformCoordinate(aVectorsAim[iBranch * iVectorsPerBranch + 1], mTranslate * mScale * mRotation);
				aVectorsAim[iBranch * iVectorsPerBranch + 2] = Vector2.TransformCoordinate(aVectorsAim[iBranch * iVectorsPerBranch + 2], mTranslate * mScale * mRotation);

				// The turn for the next branch is set at the end of the loop, so branch 0 uses the
				// identity and branch k is turned by k * 90 degrees.
				mTranslate = Matrix.RotationZ((iBranch + 1) * fbranchAngle);
			}

			Vector2[] aVectorsBorder = null;
			if (bDrawBorder)
			{
				// Only the two base points of each wedge get border copies. They are scaled by (1
				// + fBorderPortion) with the same branch turns and rotation, so aVectorsBorder
				// holds 4 * 2 = 8 offsets.
				Matrix mScaleBorder = Matrix.Scaling(width / 2 * (1 + fBorderPortion), height / 2 * (1 + fBorderPortion), 0f);
				int iBorderVectorsPerBranch = iVectorsPerBranch - 1;
				aVectorsBorder = new Vector2[iBranchCount * iBorderVectorsPerBranch];
				mTranslate = Matrix.Identity;
				for (int iBranch = 0; iBranch < iBranchCount; iBranch++)
				{
					aVectorsBorder[iBranch * iBorderVectorsPerBranch] = aStarPoints[1];
					aVectorsBorder[iBranch * iBorderVectorsPerBranch + 1] = aStarPoints[2];

					aVectorsBorder[iBranch * iBorderVectorsPerBranch] = Vector2.TransformCoordinate(aVectorsBorder[iBranch * iBorderVectorsPerBranch], mTranslate * mScaleBorder * mRotation);
					aVectorsBorder[iBranch * iBorderVectorsPerBranch + 1] = Vector2.TransformCoordinate(aVectorsBorder[iBranch * iBorderVectorsPerBranch + 1], mTranslate * mScaleBorder * mRotation);

					mTranslate = Matrix.RotationZ((iBranch + 1) * fbranchAngle);
				}
			}


			// CREATE VERTICES:
			int iTriangleCount = centerPoints.Length * iBranchCount * iVectorsPerBranch;

			// If border color is set, add two more triangles (6 new vertices) per each normal triangle (= three vertices, one tip point + two border points):
			if (bDrawBorder)
			{
				// Per point there are 4 * 3 = 12 fill vertices, plus 4 * 2 * 3 = 24 border
				// vertices when a border is drawn, 36 in all; this variable counts vertices.
				iTriangleCount += (centerPoints.Length * iBranchCount * 2 * iVectorsPerBranch);
			}


			// Reallocate & recreate:
			aPrimitiveVertices = new FastColored2DVertexDirectX[iTriangleCount];

			// centerPoints must be non-empty: with zero points this integer division throws
			// DivideByZeroException. Example: 3 points with a border give 108 / 3 = 36.
			int iVertexCountPerPoint = iTriangleCount / centerPoints.Length;

			// Each iteration writes only its own block, starting at iCenterPoint * 36 with a
			// border or * 12 without, and reads the shared offset arrays, so the parallel writes
			// never overlap.
			Parallel.For(0, centerPoints.Length, SM.DefaultParallelOptions, iCenterPoint =>
			{
				int iCounter = iCenterPoint * iVertexCountPerPoint;

				// Add border?
				if (bDrawBorder)
				{
					// iVectorCounter walks the wedge base points in aVectorsAim (indices 1 and 2
					// of each triple, stepping by 3), while iBorderVectorCounter walks the
					// matching pair in aVectorsBorder (stepping by 2). The triangles (border 0,
					// border 1, base 2) and (border 0, base 2, base 1) fill the quad between the
					// base edge and its scaled copy, all in the border colour.
					int iVectorCounter = 1;
					int iBorderVectorCounter = 0;

					// border vertices per individual star branch:
					for (int iBranch = 0; iBranch < iBranchCount; iBranch++)
					{
						// Border vertices:
						aPrimitiveVertices[iCounter].X = centerPoints[iCenterPoint].X + aVectorsBorder[iBorderVectorCounter].X;
						aPrimitiveVertices[iCounter].Y = centerPoints[iCenterPoint].Y + aVectorsBorder[iBorderVectorCounter].Y;
						aPrimitiveVertices[iCounter].Color = aiColorBorder[iCenterPoint];
						iCounter++;

						aPrimitiveVertices[iCounter].X = centerPoints[iCenterPoint].X + aVectorsBorder[iBorderVectorCounter + 1].X;
						aPrimitiveVertices[iCounter].Y = centerPoints[iCenterPoint].Y + aVectorsBorder[iBorderVectorCounter + 1].Y;
						aPrimitiveVertices[iCounter].Color = aiColorBorder[iCenterPoint];
						iCounter++;

						aPrimitiveVertices[iCounter].X = centerPoints[iCenterPoint].X + aVectorsAim[iVectorCounter + 1].X;
						aPrimitiveVertices[iCounter].Y = centerPoints[iCenterPoint].Y + aVectorsAim[iVectorCounter + 1].Y;
						aPrimitiveVertices[iCounter].Color = aiColorBorder[iCenterPoint];
						iCounter++;

						aPrimitiveVertices[iCounter].X = centerPoints[iCenterPoint].X + aVectorsBorder[iBorderVectorCounter].X;
						aPrimitiveVertices[iCounter].Y = centerPoints[iCenterPoint].Y + aVectorsBorder[iBorderVectorCounter].Y;
						aPrimitiveVertices[iCounter].Color = aiColorBorder[iCenterPoint];
						iCounter++;

						aPrimitiveVertices[iCounter].X = centerPoints[iCenterPoint].X + aVectorsAim[iVectorCounter + 1].X;
						aPrimitiveVertices[iCounter].Y = centerPoints[iCenterPoint].Y + aVectorsAim[iVectorCounter + 1].Y;
						aPrimitiveVertices[iCounter].Color = aiColorBorder[iCenterPoint];
						iCounter++;

						aPrimitiveVertices[iCounter].X = centerPoints[iCenterPoint].X + aVectorsAim[iVectorCounter].X;
						aPrimitiveVertices[iCounter].Y = centerPoints[iCenterPoint].Y + aVectorsAim[iVectorCounter].Y;
						aPrimitiveVertices[iCounter].Color = aiColorBorder[iCenterPoint];
						iCounter++;

						iBorderVectorCounter += 2;
						iVectorCounter += 3;
					}
				}

				//Inner vertices per different star branch 
				for (int iBranch = 0; iBranch < iBranchCount; iBranch++)
				{
					// Fill triangle per branch: the tip takes the centre colour and both base
					// points take the edge colour, so non-Wall fills blend from the centre out to
					// each wedge base.
					aPrimitiveVertices[iCounter].X = centerPoints[iCenterPoint].X + aVectorsAim[iBranch * iVectorsPerBranch].X;
					aPrimitiveVertices[iCounter].Y = centerPoints[iCenterPoint].Y + aVectorsAim[iBranch * iVectorsPerBranch].Y;
					aPrimitiveVertices[iCounter].Color = aiColorCenter[iCenterPoint];
					iCounter++;

					aPrimitiveVertices[iCounter].X = centerPoints[iCenterPoint].X + aVectorsAim[iBranch * iVectorsPerBranch + 1].X;
					aPrimitiveVertices[iCounter].Y = centerPoints[iCenterPoint].Y + aVectorsAim[iBranch * iVectorsPerBranch + 1].Y;
					aPrimitiveVertices[iCounter].Color = aiColorEdge[iCenterPoint];
					iCounter++;

					aPrimitiveVertices[iCounter].X = centerPoints[iCenterPoint].X + aVectorsAim[iBranch * iVectorsPerBranch + 2].X;
					aPrimitiveVertices[iCounter].Y = centerPoints[iCenterPoint].Y + aVectorsAim[iBranch * iVectorsPerBranch + 2].Y;
					aPrimitiveVertices[iCounter].Color = aiColorEdge[iCenterPoint];
					iCounter++;
				}
			});


			return aPrimitiveVertices;
		}

		/// <summary>
		/// Builds an elliptical ring per centre point in a single colour. The inner ellipse is
		/// pointShapeWidth by pointShapeHeight and the outer one width by height, both rotated by
		/// -angle degrees. The two are joined sector by sector with two triangles each. The inner
		/// offsets are returned through edgePoints, relative to the origin rather than to any
		/// centre point.
		/// </summary>
		internal static FastColored2DVertexDirectX[] TriangulateSector(PointFloat[] centerPoints, float pointShapeWidth, float pointShapeHeight, float width, float height, float angle, ArgbColorArray color1, out SharpDX.Vector2[] edgePoints)
		{
			// Sector count grows with the square root of the size: width = height = 50 gives 4 + 2
			// * (int)Math.Sqrt(100) = 24 sectors. The count stays 4 when width + height is below
			// 1.
			int iSectorCount = 4 + 2 * (int)Math.Sqrt((height + width));

			ArgbColorArray aiColorEdge = color1;

			// Coordinates for the vertices
			FastColored2DVertexDirectX[] aPrimitiveVertices = null;

			SharpDX.Vector2 vStart = new SharpDX.Vector2(1f, 0f);

			Matrix originalMatrix2 = Matrix.Scaling(pointShapeWidth / 2, pointShapeHeight / 2, 0f);

			Matrix mScale = Matrix.Scaling(width / 2, height / 2, 0f);
			Matrix mTranslate = Matrix.Identity;
			Matrix mRotation = Matrix.RotationZ(-angle * 3.1415927f / 180f);

			SharpDX.Vector2[] aSectorVectorsOuter = new SharpDX.Vector2[iSectorCount];
			SharpDX.Vector2[] aSectorVectorsInner = new SharpDX.Vector2[iSectorCount];
			for (int iSector = 0; iSector < iSectorCount; iSector++)
			{
				// Rotating the unit vector before scaling puts sector i on the ellipse with
				// semi-axes w/2 and h/2, at angle i * 2 * pi / iSectorCount. The shape rotation is
				// applied only after that.
				aSectorVectorsInner[iSector] = Vector2.TransformCoordinate(vStart, mTranslate * originalMatrix2 * mRotation);

				aSectorVectorsOuter[iSector] = Vector2.TransformCoordinate(vStart, mTranslate * mScale * mRotation);

				mTranslate = Matrix.RotationZ((iSector + 1) * 2 * 3.1415927f / iSectorCount);
			}

			// The caller receives the inner rim offsets, the same array used for the triangles
			// below.
			edgePoints = aSectorVectorsInner;

			// CREATE VERTICES:
			int iPointCount = centerPoints.Length;
			// Two triangles, six vertices, per sector: 24 sectors give 144 vertices per centre
			// point.
			int iTriangleCount = iPointCount * iSectorCount * 3 * 2;

			// Reallocate & recreate:
			aPrimitiveVertices = new FastColored2DVertexDirectX[iTriangleCount];

			// centerPoints must be non-empty, or this integer division throws
			// DivideByZeroException.
			int iVertexCountPerPoint = iTriangleCount / iPointCount;

			Action<int> createVertices = iCenter =>
			{
				int iCounter = iCenter * iVertexCountPerPoint;
				for (int iSector = 0; iSector < iSectorCount; iSector++)
				{
					PointFloat centerPoint = centerPoints[iCenter];

					// The last sector pairs with sector 0 to close the ring.
					int iOuterSector = iSector + 1;
					if (iSector == iSectorCount - 1)
					{
						iOuterSector = 0;
					}

					// Each sector emits (inner i, outer i, inner i+1) and (outer i, outer i+1,
					// inner i+1), covering the quad between the two ellipses over that sector.
					aPrimitiveVertices[iCounter].X = centerPoint.X + aSectorVectorsInner[iSector].X;
					aPrimitiveVertices[iCounter].Y = centerPoint.Y + aSectorVectorsInner[iSector].Y;
					// iCounter / iVertexCountPerPoint always equals iCenter here, because iCounter
					// stays inside iCenter's block when read. With 144 per point, centre 2 reads
					// indices 288 to 431, all of which map to 2.
					aPrimitiveVertices[iCounter].Color = aiColorEdge[iCounter / iVertexCountPerPoint];
					iCounter++;

					aPrimitiveVertices[iCounter].X = centerPoint.X + aSectorVectorsOuter[iSector].X;
					aPrimitiveVertices[iCounter].Y = centerPoint.Y + aSectorVectorsOuter[iSector].Y;
					aPrimitiveVertices[iCounter].Color = aiColorEdge[iCounter / iVertexCountPerPoint];
					iCounter++;

					aPrimitiveVertices[iCounter].X = centerPoint.X + aSectorVectorsInner[iOuterSector].X;
					aPrimitiveVertices[iCounter].Y = centerPoint.Y + aSectorVectorsInner[iOuterSector].Y;
					aPrimitiveVertices[iCounter].Color = aiColorEdge[iCounter / iVertexCountPerPoint];
					iCounter++;

					aPrimitiveVertices[iCounter].X = centerPoint.X + aSectorVectorsOuter[iSector].X;
					aPrimitiveVertices[iCounter].Y = centerPoint.Y + aSectorVectorsOuter[iSector].Y;
					aPrimitiveVertices[iCounter].Color = aiColorEdge[iCounter / iVertexCountPerPoint];
					iCounter++;

					aPrimitiveVertices[iCounter].X = centerPoint.X + aSectorVectorsOuter[iOuterSector].X;
					aPrimitiveVertices[iCounter].Y = centerPoint.Y + aSectorVectorsOuter[iOuterSector].Y;
					aPrimitiveVertices[iCounter].Color = aiColorEdge[iCounter / iVertexCountPerPoint];
					iCounter++;

					aPrimitiveVertices[iCounter].X = centerPoint.X + aSectorVectorsInner[iOuterSector].X;
					aPrimitiveVertices[iCounter].Y = centerPoint.Y + aSectorVectorsInner[iOuterSector].Y;
					aPrimitiveVertices[iCounter].Color = aiColorEdge[iCounter / iVertexCountPerPoint];
					iCounter++;
				}
			};

			// More than one point runs through Parallel.For; a single point runs inline in the
			// plain loop.
			if (1 < iPointCount)
				Parallel.For(0, iPointCount, SM.DefaultParallelOptions, iCenter => createVertices(iCenter));
			else
				for (int iCenter = 0; iCenter < iPointCount; iCenter++)
					createVertices(iCenter);

			return aPrimitiveVertices;
		}

		/// <summary>
		/// Fills an ellipse of width by height, rotated by -angle degrees, around each centre point
		/// with a triangle fan. The centre vertex takes color1 and the rim vertices take color2, or
		/// color1 again for a Wall fill.
		/// </summary>
		private FastColored2DVertexDirectX[] TriangulateCircleList(PointFloat[] centerPoints, Shape shape, TextureUVBase texture, bool antialiasing,
			float width, float height, float borderWidth, float angle, ArgbColorArray color1, ArgbColorArray color2, GradientFillPoint gradientFillPoint)
		{
			// Same size-based sector count as TriangulateSector, so equal width and height give
			// rims with matching segment counts.
			int iSectorCount = 4 + 2 * (int)Math.Sqrt((height + width));

			ArgbColorArray aiColorCenter = color1;
			ArgbColorArray aiColorEdge = color2;

			if (gradientFillPoint == GradientFillPoint.Wall)
			{
				aiColorEdge = aiColorCenter;
			}

			// Coordinates for the vertices
			FastColored2DVertexDirectX[] aPrimitiveVertices = null;

			SharpDX.Vector2 vStart = new SharpDX.Vector2(1f, 0f);

			Matrix mScale = Matrix.Scaling(width / 2, height / 2, 0f);
			Matrix mTranslate = Matrix.Identity;
			Matrix mRotation = Matrix.RotationZ(-angle * 3.1415927f / 180f);

			SharpDX.Vector2[] aSectorVectors = new SharpDX.Vector2[iSectorCount];
			for (int iSector = 0; iSector < iSectorCount; iSector++)
			{
				// Rim offsets lie on the ellipse with semi-axes width/2 and height/2; the
				// per-sector turn is applied before scaling, as in TriangulateSector.
				aSectorVectors[iSector] = Vector2.TransformCoordinate(vStart, mTranslate * mScale * mRotation);

				mTranslate = Matrix.RotationZ((iSector + 1) * 2 * 3.1415927f / iSectorCount);
			}

			// CREATE VERTICES:
			int iCenterPoints = centerPoints.Length;
			// Three vertices per sector: 24 sectors give 72 vertices per point. centerPoints must
			// be non-empty for the division below.
			int iTriangleCount = iCenterPoints * iSectorCount * 3;

			// Reallocate & recreate:
			aPrimitiveVertices = new FastColored2DVertexDirectX[iTriangleCount];

			int iVertexCountPerPoint = iTriangleCount / iCenterPoints;
			// Each iteration fills only the block starting at iCenterPoint * iVertexCountPerPoint,
			// so parallel writes stay disjoint.
			Parallel.For(0, iCenterPoints, SM.DefaultParallelOptions, iCenterPoint =>
			{
				int iCounter = iCenterPoint * iVertexCountPerPoint;
				for (int iSector = 0; iSector < iSectorCount; iSector++)
				{
					aPrimitiveVertices[iCounter].X = centerPoints[iCenterPoint].X;
					aPrimitiveVertices[iCounter].Y = centerPoints[iCenterPoint].Y;
					aPrimitiveVertices[iCounter].Color = aiColorCenter[iCenterPoint];
					iCounter++;

					aPrimitiveVertices[iCounter].X = centerPoints[iCenterPoint].X + aSectorVectors[iSector].X;
					aPrimitiveVertices[iCounter].Y = centerPoints[iCenterPoint].Y + aSectorVectors[iSector].Y;
					aPrimitiveVertices[iCounter].Color = aiColorEdge[iCenterPoint];
					iCounter++;

					// The last sector closes the fan back to sector 0.
					int iPointCounter = iSector + 1;
					if (iSector == iSectorCount - 1)
					{
						iPointCounter = 0;
					}

					aPrimitiveVertices[iCounter].X = centerPoints[iCenterPoint].X + aSectorVectors[iPointCounter].X;
					aPrimitiveVertices[iCounter].Y = centerPoints[iCenterPoint].Y + aSectorVectors[iPointCounter].Y;
					aPrimitiveVertices[iCounter].Color = aiColorEdge[iCenterPoint];
					iCounter++;
				}
			});
			return aPrimitiveVertices;
		}

		/// <summary>
		/// Builds a plus-shaped cross per centre point: two bars of fixed half-thickness 1.5
		/// reaching width/2 and height/2 from the centre, rotated by -angle degrees. The cross is
		/// filled by a 12-triangle fan from the centre. A positive borderWidth adds a frame of 24
		/// triangles around the outline, offset outward by borderWidth in the same units as width
		/// and height. Border vertices come first in each point's block.
		/// </summary>
		internal static FastColored2DVertexDirectX[] TriangulateCrossList(PointFloat[] centerPoints, float width, float height, float borderWidth, float angle, ArgbColorArray color1, ArgbColorArray color2, ArgbColorArray colorBorder, GradientFillPoint gradientFillPoint)
		{
			// Arm half-thickness is 1.5 whatever width and height are; the arms extend past the
			// central square only when width/2 and height/2 exceed 1.5.
			float fShapePortion = 1.5f;
			float fShapePortionH = height / 2;
			float fShapePortionW = width / 2;

			ArgbColorArray aiColorCenter = color1;
			ArgbColorArray aiColorEdge = color2;

			if (gradientFillPoint == GradientFillPoint.Wall)
			{
				aiColorEdge = aiColorCenter;
			}

			bool bDrawBorder = false;
			if (borderWidth > 0)
			{
				bDrawBorder = true;
			}

			ArgbColorArray aiBorderColor = colorBorder;
			float fBorder = borderWidth;


			// Coordinates for the vertices
			FastColored2DVertexDirectX[] aPrimitiveVertices = null;
			int iCrossCorners = 12;
			// The 12 corners trace the outline in order. The arm ends are at -height/2 (1, 2),
			// +width/2 (4, 5), +height/2 (7, 8) and -width/2 (10, 11), with 0, 3, 6 and 9 the
			// inner corners where arms meet. Every corner is visible from the centre, so a fan
			// over consecutive corners fills the outline without spilling outside it.
			SharpDX.Vector2[] aVectors = new SharpDX.Vector2[iCrossCorners];
			aVectors[0].X = -fShapePortion; aVectors[0].Y = -fShapePortion;
			aVectors[1].X = -fShapePortion; aVectors[1].Y = -fShapePortionH;
			aVectors[2].X = fShapePortion; aVectors[2].Y = -fShapePortionH;
			aVectors[3].X = fShapePortion; aVectors[3].Y = -fShapePortion;
			aVectors[4].X = fShapePortionW; aVectors[4].Y = -fShapePortion;
			aVectors[5].X = fShapePortionW; aVectors[5].Y = fShapePortion;
			aVectors[6].X = fShapePortion; aVectors[6].Y = fShapePortion;
			aVectors[7].X = fShapePortion; aVectors[7].Y = fShapePortionH;
			aVectors[8].X = -fShapePortion; aVectors[8].Y = fShapePortionH;
			aVectors[9].X = -fShapePortion; aVectors[9].Y = fShapePortion;
			aVectors[10].X = -fShapePortionW; aVectors[10].Y = fShapePortion;
			aVectors[11].X = -fShapePortionW; aVectors[11].Y = -fShapePortion;

			// Rotation is about the origin, before any centre point is added.
			Matrix mRotation = Matrix.RotationZ(-angle * 3.1415927f / 180f);
			for (int iVector = 0; iVector < iCrossCorners; iVector++)
			{
				aVectors[iVector] = Vector2.TransformCoordinate(aVectors[iVector], mRotation);
			}

			SharpDX.Vector2[] aBorderVectors = null;
			// Border color?
			int iBorderVertexCount = iCrossCorners;
			if (bDrawBorder)
			{
				// Adding borderWidth to every coordinate's magnitude pushes each corner outward on
				// both axes. With borderWidth 2 and height 20, corner 0 moves from (-1.5, -1.5) to
				// (-3.5, -3.5) and corner 1 from (-1.5, -10) to (-3.5, -12), so every edge shifts
				// out by borderWidth.
				float fShapeBorder = fShapePortion + fBorder;
				float fShapeBorderW = fShapePortionW + fBorder;
				float fShapeBorderH = fShapePortionH + fBorder;
				aBorderVectors = new SharpDX.Vector2[iBorderVertexCount];
				aBorderVectors[0].X = -fShapeBorder; aBorderVectors[0].Y = -fShapeBorder;
				aBorderVectors[1].X = -fShapeBorder; aBorderVectors[1].Y = -fShapeBorderH;
				aBorderVectors[2].X = fShapeBorder; aBorderVectors[2].Y = -fShapeBorderH;
				aBorderVectors[3].X = fShapeBorder; aBorderVectors[3].Y = -fShapeBorder;
				aBorderVectors[4].X = fShapeBorderW; aBorderVectors[4].Y = -fShapeBorder;
				aBorderVectors[5].X = fShapeBorderW; aBorderVectors[5].Y = fShapeBorder;
				aBorderVectors[6].X = fShapeBorder; aBorderVectors[6].Y = fShapeBorder;
				aBorderVectors[7].X = fShapeBorder; aBorderVectors[7].Y = fShapeBorderH;
				aBorderVectors[8].X = -fShapeBorder; aBorderVectors[8].Y = fShapeBorderH;
				aBorderVectors[9].X = -fShapeBorder; aBorderVectors[9].Y = fShapeBorder;
				aBorderVectors[10].X = -fShapeBorderW; aBorderVectors[10].Y = fShapeBorder;
				aBorderVectors[11].X = -fShapeBorderW; aBorderVectors[11].Y = -fShapeBorder;

				for (int iVector = 0; iVector < iBorderVertexCount; iVector++)
				{
					aBorderVectors[iVector] = Vector2.TransformCoordinate(aBorderVectors[iVector], mRotation);
				}
			}

			// CREATE VERTICES:
			int iCrossTriangleCount = iCrossCorners;
			int iBorderTriangleCount = 0;
			// If border color is set, add two more triangles (2*3=6 vertices) per each normal triangle (= three vertices)
			if (bDrawBorder)
			{
				// Each of the 12 outline edges gets a quad of two triangles, 24 border triangles.
				iBorderTriangleCount = iCrossCorners * 2;
			}

			// Reallocate & recreate:
			aPrimitiveVertices = new FastColored2DVertexDirectX[centerPoints.Length * (iCrossTriangleCount + iBorderTriangleCount) * 3];

			// Must match the length of aPoints below: 24 border triangles * 3 = 72.
			int iBorderVertexCountPerPoint = 72;
			Parallel.For(0, centerPoints.Length, SM.DefaultParallelOptions, iCenterPoint =>
			{
				// Block start: (12 + 24) * 3 = 108 vertices per point with a border and 36
				// without, so point 2 starts at 216 or 72.
				int iCounter = iCenterPoint * (iCrossTriangleCount + iBorderTriangleCount) * 3;

				if (bDrawBorder)
				{
					// Border triangles listed edge by edge. For each outline edge from corner i to
					// i+1 (wrapping 11 to 0), two triangles cover the quad between that edge and
					// its offset copy. Each labelled group of four triangles covers two
					// consecutive edges. The contents depend only on the shared offsets, not on
					// the centre point.
					SharpDX.Vector2[] aPoints = new SharpDX.Vector2[]
				{
					// 2
					aBorderVectors[1],
					aBorderVectors[2],
					aVectors[2],

					aBorderVectors[1],
					aVectors[2],
					aVectors[1],

					aBorderVectors[2],
					aBorderVectors[3],
					aVectors[2],

					aVectors[2],
					aBorderVectors[3],
					aVectors[3],

					// 4
					aBorderVectors[3],
					aBorderVectors[4],
					aVectors[4],

					aBorderVectors[3],
					aVectors[4],
					aVectors[3],

					aBorderVectors[4],
					aBorderVectors[5],
					aVectors[4],

					aVectors[4],
					aBorderVectors[5],
					aVectors[5],

					// 6
					aVectors[5],
					aBorderVectors[5],
					aBorderVectors[6],

					aVectors[6],
					aVectors[5],
					aBorderVectors[6],

					aBorderVectors[6],
					aBorderVectors[7],
					aVectors[7],

					aVectors[6],
					aBorderVectors[6],
					aVectors[7],

					// 8
					aVectors[8],
					aBorderVectors[7],
					aBorderVectors[8],

					aVectors[8],
					aVectors[7],
					aBorderVectors[7],

					aBorderVectors[9],
					aVectors[8],
					aBorderVectors[8],

					aVectors[9],
					aVectors[8],
					aBorderVectors[9],

					// 10
					aVectors[10],
					aBorderVectors[9],
					aBorderVectors[10],

					aVectors[10],
					aVectors[9],
					aBorderVectors[9],

					aBorderVectors[11],
					aVectors[10],
					aBorderVectors[10],

					aBorderVectors[11],
					aVectors[11],
					aVectors[10],

					// 12
					aBorderVectors[11],
					aBorderVectors[0],
					aVectors[11],

					aBorderVectors[0],
					aVectors[0],
					aVectors[11],

					aBorderVectors[1],
					aVectors[1],
					aBorderVectors[0],

					aVectors[1],
					aVectors[0],
					aBorderVectors[0]
				};


					for (int iVertexCounter = 0; iVertexCounter < iBorderVertexCountPerPoint; iVertexCounter++)
					{
						aPrimitiveVertices[iCounter].X = centerPoints[iCenterPoint].X + aPoints[iVertexCounter].X;
						aPrimitiveVertices[iCounter].Y = centerPoints[iCenterPoint].Y + aPoints[iVertexCounter].Y;
						aPrimitiveVertices[iCounter].Color = aiBorderColor[iCenterPoint];
						iCounter++;
					}
				}

				// Fan over the 12 corners: the centre takes the centre colour and the corners take
				// the edge colour.
				for (int iCross = 0; iCross < iCrossTriangleCount; iCross++)
				{
					aPrimitiveVertices[iCounter].X = centerPoints[iCenterPoint].X;
					aPrimitiveVertices[iCounter].Y = centerPoints[iCenterPoint].Y;
					aPrimitiveVertices[iCounter].Color = aiColorCenter[iCenterPoint];
					iCounter++;

					aPrimitiveVertices[iCounter].X = centerPoints[iCenterPoint].X + aVectors[iCross].X;
					aPrimitiveVertices[iCounter].Y = centerPoints[iCenterPoint].Y + aVectors[iCross].Y;
					aPrimitiveVertices[iCounter].Color = aiColorEdge[iCenterPoint];
					iCounter++;

					// Corner 11 closes the fan back to corner 0.
					int iSectorOffset = iCross + 1;
					if (iCross == iCrossCorners - 1)
					{
						iSectorOffset = 0;
					}

					aPrimitiveVertices[iCounter].X = centerPoints[iCenterPoint].X + aVectors[iSectorOffset].X;
					aPrimitiveVertices[iCounter].Y = centerPoints[iCenterPoint].Y + aVectors[iSectorOffset].Y;
					aPrimitiveVertices[iCounter].Color = aiColorEdge[iCenterPoint];
					iCounter++;
				}
			});

			return aPrimitiveVertices;
		}
	}
}
