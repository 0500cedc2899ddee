using System;
using System.IO;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using Stream = System.IO.Stream;

namespace ElvaRo.RenderingEngine
{
	/// <summary>
	/// Rendering engine for LanneRen.
	/// </summary>
	internal abstract partial class RenderingEngineBase : IRenderingEngine, IDisposable
	{
		public abstract void RenderVertexBuffers(JobDisplayVertexBuffers vertexBuffers);

		#region CreatePolygonVertices
		/// <summary>
		/// Calculates filled area polygon's DisplayVertex data.
		/// </summary>
		/// <param name="center">Center point of the polygon.</param>
		/// <param name="polygonType">Polygon type.</param>
		/// <param name="width">Width of the polygon.</param>
		/// <param name="height">Height of the polygon.</param>
		/// <param name="shadowWidth">Width of the shadow.</param>
		/// <param name="angle">Angle of rotation in degrees.</param>
		/// <param name="headColor">Color of the head.</param>
		/// <param name="stemColor">Color of the stem.</param>
		/// <param name="symbolColor">Color of the symbol.</param>
		/// <param name="shadowColor">Color of the shadow.</param>
		/// <param name="stemWidth">Width of the stem.</param>
		/// <returns>DisplayVertex data of the polygon.</returns>
		public static DisplayVertex[] CreatePolygonVertices(PointFloat center, PolygonEngineePolygonType polygonType, float width, float height, float shadowWidth, float angle, PackedColor headColor, PackedColor stemColor, PackedColor symbolColor, PackedColor shadowColor, float stemWidth)
		{
			// This is the stem width. The head width is width minus this.
			float lfMaxBackCurvature = stemWidth;

			// Head and stem take two triangles each. The array is sized from this count, so the
			// writes below must match it exactly.
			int liNumOfTriangles = 4;
			bool llBorder = false;
			bool llShadowBorder = false;

			//PolygonEngine shadow coordinates.
			Vector2 lP1 = new Vector2(0.0f, 0.0f);
			Vector2 lP2 = new Vector2(0.0f, 0.0f);
			Vector2 lP3 = new Vector2(0.0f, 0.0f);
			Vector2 lP4 = new Vector2(0.0f, 0.0f);
			Vector2 lP5 = new Vector2(0.0f, 0.0f);
			Vector2 lP6 = new Vector2(0.0f, 0.0f);
			Vector2 lP9 = new Vector2(0.0f, 0.0f);
			Vector2 lP11 = new Vector2(0.0f, 0.0f);
			Vector2 lP12 = new Vector2(0.0f, 0.0f);
			Vector2 lP13 = new Vector2(0.0f, 0.0f);
			Vector2 lP14 = new Vector2(0.0f, 0.0f);
			Vector2 lP21 = new Vector2(0.0f, 0.0f);
			Vector2 lP22 = new Vector2(0.0f, 0.0f);
			Vector2 lP23 = new Vector2(0.0f, 0.0f);
			Vector2 lP24 = new Vector2(0.0f, 0.0f);
			Vector2 lP31 = new Vector2(0.0f, 0.0f);
			Vector2 lP32 = new Vector2(0.0f, 0.0f);
			Vector2 lP33 = new Vector2(0.0f, 0.0f);
			Vector2 lP34 = new Vector2(0.0f, 0.0f);
			Vector2 lP61 = new Vector2(0.0f, 0.0f);
			Vector2 lP62 = new Vector2(0.0f, 0.0f);
			Vector2 lP63 = new Vector2(0.0f, 0.0f);
			Vector2 lP64 = new Vector2(0.0f, 0.0f);
			Vector2 lP65 = new Vector2(0.0f, 0.0f);
			Vector2 lP66 = new Vector2(0.0f, 0.0f);

			Vector2 lP0 = new Vector2(0, 0);

			Matrix lMatrix = Matrix.RotationZ(-angle * MathUtil.Pi / 180);

			//The polygon near the (0,0) point.

			float lfInnerWidth = width - lfMaxBackCurvature;
			// The head takes half the height, at the end with smaller Y.
			float lfInnerHeight = height / 2;

			// The stem runs from Y = -height to 0 and is centred on X = 0. (0,0) is the bottom
			// middle of the stem; rotation turns about this point, and it is the point placed on
			// center.
			lP1 = new Vector2(-lfMaxBackCurvature / 2, -height);
			lP2 = new Vector2(lfMaxBackCurvature / 2, -height);
			lP3 = new Vector2(lfMaxBackCurvature / 2, 0);
			lP4 = new Vector2(-lfMaxBackCurvature / 2, 0);

			// The head's top-left corner coincides with the stem's top-right corner.
			lP0 = lP2;
			lP5 = new Vector2(lP0.X + lfInnerWidth, lP0.Y);
			lP6 = new Vector2(lP5.X, lP0.Y + lfInnerHeight);
			lP9 = new Vector2(lP0.X, lP0.Y + lfInnerHeight);

			if (shadowWidth > 0)
			{
				// 14 triangles correspond to the 42 entries of liDepthPoints.
				liNumOfTriangles += 14;
				llShadowBorder = true;

				float lfShadowWidth = shadowWidth;
				lP11 = new Vector2(lP1.X - lfShadowWidth, lP1.Y - lfShadowWidth);
				lP12 = new Vector2(lP2.X + lfShadowWidth, lP2.Y - lfShadowWidth);
				lP13 = new Vector2(lP3.X + lfShadowWidth, lP3.Y + lfShadowWidth);
				lP14 = new Vector2(lP4.X - lfShadowWidth, lP4.Y + lfShadowWidth);
				lP21 = lP12;
				lP22 = new Vector2(lP5.X + lfShadowWidth, lP5.Y - lfShadowWidth);
				lP23 = new Vector2(lP22.X, lP6.Y + lfShadowWidth);
				lP24 = new Vector2(lP21.X, lP23.Y);
				// The head's left edge moves right by shadowWidth only after the outer shadow
				// corners are fixed. lP32, lP33 and lP50 read the shifted values, so this must
				// stay before them.
				lP0.X += lfShadowWidth;
				lP9.X += lfShadowWidth;

				// lP31–lP34 bound the gap between the stem's right edge and the shifted head. The
				// last two shadow triangles fill it with the shadow colour.
				lP31.X = lP2.X;
				lP31.Y = lP2.Y;
				lP32.X = lP0.X;
				lP32.Y = lP0.Y;
				lP33.X = lP9.X;
				lP33.Y = lP9.Y;
				lP34.X = lP3.X;
				lP34.Y = lP9.Y;
			}

			// The symbol is drawn only for eptrect with a positive inner size; otherwise its 6
			// vertices are neither allocated nor written.
			if (polygonType == PolygonEngineePolygonType.eptrect && lfInnerWidth > 0 && lfInnerHeight > 0)
			{
				liNumOfTriangles += 2;
				llBorder = true;

				//Scaling needs to be done to calculate the length that multiplies height since the ideal for height is 28 at width 18.
				float lfLineLength;
				float lfIdealWidth = 18;
				float lfIdealHeight = 28;
				float lfRatio = lfIdealWidth / lfIdealHeight;

				// Example: height 56 gives an inner height of 28 and a length of 18, so lfMul = 1
				// and the offsets below apply as written. A narrow head caps the length at its
				// inner width.
				lfLineLength = lfInnerHeight * lfRatio;
				if (lfLineLength > lfInnerWidth)
				{
					lfLineLength = lfInnerWidth;
				}

				// This is the centre of the visible head, after any shadow shift.
				Vector2 lP50 = new Vector2((lP0.X + lP5.X) / 2, (lP0.Y + lP9.Y) / 2);

				float lfMul = lfLineLength / lfIdealWidth;
				// lP64–lP66 are lP61–lP63 mirrored through lP50, so the two triangles are
				// point-symmetric.
				lP61 = new Vector2(-0.25f * lfMul, 1 * lfMul) + lP50;
				lP62 = new Vector2(-8 * lfMul, 3 * lfMul) + lP50;
				lP63 = new Vector2(2 * lfMul, -11 * lfMul) + lP50;
				lP64 = new Vector2(0.25f * lfMul, -1 * lfMul) + lP50;
				lP65 = new Vector2(8 * lfMul, -3 * lfMul) + lP50;
				lP66 = new Vector2(-2 * lfMul, 11 * lfMul) + lP50;
			}

			PackedColor colorHead = headColor;
			PackedColor colorStem = stemColor;
			PackedColor colorSymbol = symbolColor;
			PackedColor colorShadow = shadowColor;

			// With a shadow and a symbol this is 20 triangles, 60 vertices.
			DisplayVertex[] lbDisplayVertices = new DisplayVertex[liNumOfTriangles * 3];

			//Matrix that rotates the PolygonEngine.
			if (angle != 0)
			{
				lP1 = Vector2.TransformCoordinate(lP1, lMatrix);
				lP2 = Vector2.TransformCoordinate(lP2, lMatrix);
				lP3 = Vector2.TransformCoordinate(lP3, lMatrix);
				lP4 = Vector2.TransformCoordinate(lP4, lMatrix);
				lP0 = Vector2.TransformCoordinate(lP0, lMatrix);
				lP5 = Vector2.TransformCoordinate(lP5, lMatrix);
				lP6 = Vector2.TransformCoordinate(lP6, lMatrix);
				lP9 = Vector2.TransformCoordinate(lP9, lMatrix);

				if (llShadowBorder == true)
				{
					lP11 = Vector2.TransformCoordinate(lP11, lMatrix);
					lP12 = Vector2.TransformCoordinate(lP12, lMatrix);
					lP13 = Vector2.TransformCoordinate(lP13, lMatrix);
					lP14 = Vector2.TransformCoordinate(lP14, lMatrix);
					lP21 = Vector2.TransformCoordinate(lP21, lMatrix);
					lP22 = Vector2.TransformCoordinate(lP22, lMatrix);
					lP23 = Vector2.TransformCoordinate(lP23, lMatrix);
					lP24 = Vector2.TransformCoordinate(lP24, lMatrix);
					lP31 = Vector2.TransformCoordinate(lP31, lMatrix);
					lP32 = Vector2.TransformCoordinate(lP32, lMatrix);
					lP33 = Vector2.TransformCoordinate(lP33, lMatrix);
					lP34 = Vector2.TransformCoordinate(lP34, lMatrix);
				}
				if (llBorder == true)
				{
					lP61 = Vector2.TransformCoordinate(lP61, lMatrix);
					lP62 = Vector2.TransformCoordinate(lP62, lMatrix);
					lP63 = Vector2.TransformCoordinate(lP63, lMatrix);
					lP64 = Vector2.TransformCoordinate(lP64, lMatrix);
					lP65 = Vector2.TransformCoordinate(lP65, lMatrix);
					lP66 = Vector2.TransformCoordinate(lP66, lMatrix);
				}
			}

			//The default position, which is (0,0) will be changed to the value of center.
			//So the PolygonEngine will be placed on the value of center.
			Vector2[] liDepthPoints = null;
			if (llShadowBorder == true)
			{
				// Shadow vertices come first in the buffer, followed by head, stem and symbol.
				liDepthPoints = new Vector2[] { lP11, lP22, lP5, lP11, lP5, lP1,
												lP22, lP23, lP5, lP5, lP23, lP6,
												lP6, lP23, lP24, lP34, lP6, lP24,
												lP24, lP13, lP3, lP34, lP24, lP3,
												lP3, lP13, lP14, lP4, lP3, lP14,
												lP11, lP4, lP14, lP11, lP1, lP4,
												lP31, lP0, lP9, lP31, lP9, lP34};
			}
			int liNumberOfDepthPoints = (liDepthPoints != null) ? liDepthPoints.Length : 0;

			int liVertCounter = 0;
			PointFloat lP0f;
			lP0f.X = center.X;
			lP0f.Y = center.Y;

			if (llShadowBorder == true)
			{
				for (int i = 0; i < liNumberOfDepthPoints; i++)
				{
					lbDisplayVertices[liVertCounter].Color = (int)colorShadow;
					lbDisplayVertices[liVertCounter].X = lP0f.X + liDepthPoints[i].X;
					lbDisplayVertices[liVertCounter].Y = lP0f.Y + liDepthPoints[i].Y;
					liVertCounter++;
				}
			}

			// The head triangles are lP0-lP5-lP6 and lP6-lP9-lP0.
			lbDisplayVertices[liVertCounter].X = lP0f.X + lP0.X;
			lbDisplayVertices[liVertCounter].Y = lP0f.Y + lP0.Y;
			lbDisplayVertices[liVertCounter].Color = (int)colorHead;
			liVertCounter++;
			lbDisplayVertices[liVertCounter].X = lP0f.X + lP5.X;
			lbDisplayVertices[liVertCounter].Y = lP0f.Y + lP5.Y;
			lbDisplayVertices[liVertCounter].Color = (int)colorHead;
			liVertCounter++;
			lbDisplayVertices[liVertCounter].X = lP0f.X + lP6.X;
			lbDisplayVertices[liVertCounter].Y = lP0f.Y + lP6.Y;
			lbDisplayVertices[liVertCounter].Color = (int)colorHead;
			liVertCounter++;
			lbDisplayVertices[liVertCounter].X = lP0f.X + lP6.X;
			lbDisplayVertices[liVertCounter].Y = lP0f.Y + lP6.Y;
			lbDisplayVertices[liVertCounter].Color = (int)colorHead;
			liVertCounter++;
			lbDisplayVertices[liVertCounter].X = lP0f.X + lP9.X;
			lbDisplayVertices[liVertCounter].Y = lP0f.Y + lP9.Y;
			lbDisplayVertices[liVertCounter].Color = (int)colorHead;
			liVertCounter++;
			lbDisplayVertices[liVertCounter].X = lP0f.X + lP0.X;
			lbDisplayVertices[liVertCounter].Y = lP0f.Y + lP0.Y;
			lbDisplayVertices[liVertCounter].Color = (int)colorHead;
			liVertCounter++;

			lbDisplayVertices[liVertCounter].X = lP0f.X + lP1.X;
			lbDisplayVertices[liVertCounter].Y = lP0f.Y + lP1.Y;
			lbDisplayVertices[liVertCounter].Color = (int)colorStem;
			liVertCounter++;
			lbDisplayVertices[liVertCounter].X = lP0f.X + lP2.X;
			lbDisplayVertices[liVertCounter].Y = lP0f.Y + lP2.Y;
			lbDisplayVertices[liVertCounter].Color = (int)colorStem;
			liVertCounter++;
			lbDisplayVertices[liVertCounter].X = lP0f.X + lP3.X;
			lbDisplayVertices[liVertCounter].Y = lP0f.Y + lP3.Y;
			lbDisplayVertices[liVertCounter].Color = (int)colorStem;
			liVertCounter++;
			lbDisplayVertices[liVertCounter].X = lP0f.X + lP3.X;
			lbDisplayVertices[liVertCounter].Y = lP0f.Y + lP3.Y;
			lbDisplayVertices[liVertCounter].Color = (int)colorStem;
			liVertCounter++;
			lbDisplayVertices[liVertCounter].X = lP0f.X + lP4.X;
			lbDisplayVertices[liVertCounter].Y = lP0f.Y + lP4.Y;
			lbDisplayVertices[liVertCounter].Color = (int)colorStem;
			liVertCounter++;
			lbDisplayVertices[liVertCounter].X = lP0f.X + lP1.X;
			lbDisplayVertices[liVertCounter].Y = lP0f.Y + lP1.Y;
			lbDisplayVertices[liVertCounter].Color = (int)colorStem;
			liVertCounter++;

			//Outline
			if (llBorder == true)
			{
				lbDisplayVertices[liVertCounter].X = lP0f.X + lP61.X;
				lbDisplayVertices[liVertCounter].Y = lP0f.Y + lP61.Y;
				lbDisplayVertices[liVertCounter].Color = (int)colorSymbol;
				liVertCounter++;
				lbDisplayVertices[liVertCounter].X = lP0f.X + lP62.X;
				lbDisplayVertices[liVertCounter].Y = lP0f.Y + lP62.Y;
				lbDisplayVertices[liVertCounter].Color = (int)colorSymbol;
				liVertCounter++;
				lbDisplayVertices[liVertCounter].X = lP0f.X + lP63.X;
				lbDisplayVertices[liVertCounter].Y = lP0f.Y + lP63.Y;
				lbDisplayVertices[liVertCounter].Color = (int)colorSymbol;
				liVertCounter++;
				lbDisplayVertices[liVertCounter].X = lP0f.X + lP64.X;
				lbDisplayVertices[liVertCounter].Y = lP0f.Y + lP64.Y;
				lbDisplayVertices[liVertCounter].Color = (int)colorSymbol;
				liVertCounter++;
				lbDisplayVertices[liVertCounter].X = lP0f.X + lP65.X;
				lbDisplayVertices[liVertCounter].Y = lP0f.Y + lP65.Y;
				lbDisplayVertices[liVertCounter].Color = (int)colorSymbol;
				liVertCounter++;
				lbDisplayVertices[liVertCounter].X = lP0f.X + lP66.X;
				lbDisplayVertices[liVertCounter].Y = lP0f.Y + lP66.Y;
				lbDisplayVertices[liVertCounter].Color = (int)colorSymbol;
				liVertCounter++;
			}

			return lbDisplayVertices;
		}
		#endregion

		#region CreateCrossPolygonVertices
		/// <summary>
		/// Calculates cross shaped filled area polygon's DisplayVertex data.
		/// </summary>
		/// <param name="center">Center point of the polygon.</param>
		/// <param name="width">Width of the polygon.</param>
		/// <param name="height">Height of the polygon.</param>
		/// <param name="angle">Angle of rotation in degrees.</param>
		/// <param name="shadowWidth">Width of the shadow.</param>
		/// <param name="polygonType">Polygon type.</param>
		/// <param name="colorVariation">Color variation type.</param>
		/// <param name="centerColor">Color of the center.</param>
		/// <param name="outerColor">Color of the outer edge.</param>
		/// <param name="lineColor">Line color.</param>
		/// <param name="shadowColor">Color of the shadow.</param>
		/// <param name="thickness">Thickness of the cross arms.</param>
		/// <returns>DisplayVertex data of the polygon.</returns>
		public static DisplayVertex[] CreateCrossPolygonVertices(PointFloat center, 
			float width, 
			float height, 
			float angle, 
			float shadowWidth, 
			PolygonEngineePolygonType polygonType, 
			ShadePolygonColorVariationType colorVariation, 
			int centerColor, 
			int outerColor, 
			int lineColor, 
			int shadowColor, 
			float thickness)
		{
			float lfMaxBackCurvature = thickness / 2;
			// lfHalfWidth is half of height and sets the reach of the vertical arms along Y.
			// lfHalfHeight is half of width and sets the reach of the horizontal arms along X.
			float lfHalfWidth = height / 2;
			float lfHalfHeight = width / 2;

			int liKolorCenter = centerColor;
			int liKolorOuter = outerColor;

			// With nocolorrange, both colours are equal and the fan is flat.
			if (colorVariation == ShadePolygonColorVariationType.nocolorrange)
			{
				liKolorOuter = liKolorCenter;
			}

			bool llShadowExists = false;

			if (shadowWidth > 0)
			{
				llShadowExists = true;
			}

			DisplayVertex[] lb3DMiddle = null;

			//DisplayVertex points.
			int liNumVerts = 12;
			// The twelve points trace the cross outline in order around the centre. A fan from the
			// centre covers it exactly because every outline point is visible from the centre,
			// even though the cross is not convex.
			Vector2[] lpVertices = new Vector2[liNumVerts];
			lpVertices[0].X = -lfMaxBackCurvature;
			lpVertices[0].Y = -lfMaxBackCurvature;

			lpVertices[1].X = -lfMaxBackCurvature;
			lpVertices[1].Y = -lfHalfWidth;
			lpVertices[2].X = lfMaxBackCurvature;
			lpVertices[2].Y = -lfHalfWidth;
			lpVertices[3].X = lfMaxBackCurvature;
			lpVertices[3].Y = -lfMaxBackCurvature;

			lpVertices[4].X = lfHalfHeight;
			lpVertices[4].Y = -lfMaxBackCurvature;
			lpVertices[5].X = lfHalfHeight;
			lpVertices[5].Y = lfMaxBackCurvature;
			lpVertices[6].X = lfMaxBackCurvature;
			lpVertices[6].Y = lfMaxBackCurvature;

			lpVertices[7].X = lfMaxBackCurvature;
			lpVertices[7].Y = lfHalfWidth;
			lpVertices[8].X = -lfMaxBackCurvature;
			lpVertices[8].Y = lfHalfWidth;
			lpVertices[9].X = -lfMaxBackCurvature;
			lpVertices[9].Y = lfMaxBackCurvature;
			lpVertices[10].X = -lfHalfHeight;
			lpVertices[10].Y = lfMaxBackCurvature;
			lpVertices[11].X = -lfHalfHeight;
			lpVertices[11].Y = -lfMaxBackCurvature;

			Matrix lMatrix = Matrix.RotationZ(-angle * MathUtil.Pi / 180);

			#region Rotating of points
			//Rotating points.
			for (int i = 0; i < liNumVerts; i++)
			{
				lpVertices[i] = Vector2.TransformCoordinate(lpVertices[i], lMatrix);
			}
			#endregion

			#region Calculation of shadow points
			Vector2[] lp3DVertices = null;
			int liNumVerts3D = liNumVerts;
			if (llShadowExists == true)
			{
				// The shadow outline is the same cross grown by shadowWidth on every side, so the
				// arms become both wider and longer.
				float lfFrontDepth = lfMaxBackCurvature + shadowWidth;
				float lfHalfHeight3D = lfHalfHeight + shadowWidth;
				float lfHalfWidth3D = lfHalfWidth + shadowWidth;

				lp3DVertices = new Vector2[liNumVerts3D];

				lp3DVertices[0].X = -lfFrontDepth;
				lp3DVertices[0].Y = -lfFrontDepth;

				lp3DVertices[1].X = -lfFrontDepth;
				lp3DVertices[1].Y = -lfHalfWidth3D;
				lp3DVertices[2].X = lfFrontDepth;
				lp3DVertices[2].Y = -lfHalfWidth3D;
				lp3DVertices[3].X = lfFrontDepth;
				lp3DVertices[3].Y = -lfFrontDepth;

				lp3DVertices[4].X = lfHalfHeight3D;
				lp3DVertices[4].Y = -lfFrontDepth;
				lp3DVertices[5].X = lfHalfHeight3D;
				lp3DVertices[5].Y = lfFrontDepth;
				lp3DVertices[6].X = lfFrontDepth;
				lp3DVertices[6].Y = lfFrontDepth;

				lp3DVertices[7].X = lfFrontDepth;
				lp3DVertices[7].Y = lfHalfWidth3D;
				lp3DVertices[8].X = -lfFrontDepth;
				lp3DVertices[8].Y = lfHalfWidth3D;
				lp3DVertices[9].X = -lfFrontDepth;
				lp3DVertices[9].Y = lfFrontDepth;
				lp3DVertices[10].X = -lfHalfHeight3D;
				lp3DVertices[10].Y = lfFrontDepth;
				lp3DVertices[11].X = -lfHalfHeight3D;
				lp3DVertices[11].Y = -lfFrontDepth;

				for (int i = 0; i < liNumVerts3D; i++)
				{
					lp3DVertices[i] = Vector2.TransformCoordinate(lp3DVertices[i], lMatrix);
				}
			}
			#endregion

			#region Indicies generation
			//Every three points create a triangle.
			int liNumPointsInOrderToDraw = liNumVerts;

			int liNumberOfPointsToDeclare = liNumPointsInOrderToDraw;
			if (llShadowExists == true)
			{
				// This adds 24 triangles: each of the 12 outline edges is joined to its grown edge
				// by a quad of two triangles.
				liNumberOfPointsToDeclare += 24;
			}
			// With a shadow this is (12 + 24) × 3 = 108 vertices, and 36 without. Shadow vertices
			// are written first.
			lb3DMiddle = new DisplayVertex[liNumberOfPointsToDeclare * 3];

			int liVertCounter = 0;

			#region Shadow outline points
			if (llShadowExists == true)
			{
				Vector2[] lpFrontWallIndices = new Vector2[]{lp3DVertices[1], lp3DVertices[2], lpVertices[2],
																		lp3DVertices[1], lpVertices[2], lpVertices[1],
																		lp3DVertices[2], lp3DVertices[3], lpVertices[2],
																		lpVertices[2], lp3DVertices[3], lpVertices[3],
																		lp3DVertices[3], lp3DVertices[4], lpVertices[4],
																		lp3DVertices[3], lpVertices[4], lpVertices[3],
																		lp3DVertices[4], lp3DVertices[5], lpVertices[4],
																		lpVertices[4], lp3DVertices[5], lpVertices[5],
																		lpVertices[5], lp3DVertices[5], lp3DVertices[6],
																		lpVertices[6], lpVertices[5], lp3DVertices[6],
																		lp3DVertices[6], lp3DVertices[7], lpVertices[7],
																		lpVertices[6], lp3DVertices[6], lpVertices[7],
																		lpVertices[8], lp3DVertices[7], lp3DVertices[8],
																		lpVertices[8], lpVertices[7], lp3DVertices[7],
																		lp3DVertices[9], lpVertices[8], lp3DVertices[8],
																		lpVertices[9], lpVertices[8], lp3DVertices[9],
																		lpVertices[10], lp3DVertices[9], lp3DVertices[10],
																		lpVertices[10], lpVertices[9], lp3DVertices[9],
																		lp3DVertices[11], lpVertices[10], lp3DVertices[10],
																		lp3DVertices[11], lpVertices[11], lpVertices[10],
																		lp3DVertices[11], lp3DVertices[0], lpVertices[11],
																		lp3DVertices[0], lpVertices[0], lpVertices[11],
																		lp3DVertices[1], lpVertices[1], lp3DVertices[0],
																		lpVertices[1], lpVertices[0], lp3DVertices[0]};

				// 72 entries, which matches the length of lpFrontWallIndices.
				int liNumPointsInOrderToDraw3D = 12 * 2 * 3;
				PointFloat lP0f;
				lP0f.X = center.X;
				lP0f.Y = center.Y;

				for (int i = 0; i < liNumPointsInOrderToDraw3D; i++)
				{
					lb3DMiddle[liVertCounter].X = lP0f.X + lpFrontWallIndices[i].X;
					lb3DMiddle[liVertCounter].Y = lP0f.Y + lpFrontWallIndices[i].Y;
					lb3DMiddle[liVertCounter].Color = shadowColor;
					liVertCounter++;
				}
			}
			#endregion

			for (int i = 0; i < liNumPointsInOrderToDraw; i++)
			{
				//Draw triangle with the liKolorCenter point in the middle.

				//On the 0 position the middle point of the PolygonEngine will be.
				lb3DMiddle[liVertCounter].X = center.X;
				lb3DMiddle[liVertCounter].Y = center.Y;
				lb3DMiddle[liVertCounter].Color = liKolorCenter;
				liVertCounter++;
				lb3DMiddle[liVertCounter].X = center.X + lpVertices[i].X;
				lb3DMiddle[liVertCounter].Y = center.Y + lpVertices[i].Y;
				lb3DMiddle[liVertCounter].Color = liKolorOuter;
				liVertCounter++;

				// The last fan triangle wraps back to point 0 to close the outline.
				int liIndexToDraw = i + 1;
				if (i == liNumPointsInOrderToDraw - 1)
				{
					liIndexToDraw = 0;
				}
				lb3DMiddle[liVertCounter].X = center.X + lpVertices[liIndexToDraw].X;
				lb3DMiddle[liVertCounter].Y = center.Y + lpVertices[liIndexToDraw].Y;
				lb3DMiddle[liVertCounter].Color = liKolorOuter;
				liVertCounter++;
			}
			#endregion

			return lb3DMiddle;
		}
		#endregion

		#region CreateStarBitmapVertices
		/// <summary>
		/// Calculates star shaped filled area polygon's BitmapVertex data for each of the center points.
		/// </summary>
		/// <param name="centers">Center points.</param>
		/// <param name="width">Width of the polygon.</param>
		/// <param name="height">Height of the polygon.</param>
		/// <param name="angle">Angle of rotation in degrees.</param>
		/// <param name="shadowWidth">Width of the shadow.</param>
		/// <param name="polygonType">Polygon type.</param>
		/// <param name="colorVariation">Color variation type.</param>
		/// <param name="centerColor">Color of the center.</param>
		/// <param name="outerColor">Color of the outer edge.</param>
		/// <param name="lineColor">Line color.</param>
		/// <param name="shadowColor">Color of the shadow.</param>
		/// <returns>BitmapVertex data of the polygons.</returns>
		internal static BitmapVertex[] CreateStarBitmapVertices(PointFloat[] centers, 
			float width, 
			float height, 
			float angle, 
			float shadowWidth, 
			PolygonEngineePolygonType polygonType, 
			ShadePolygonColorVariationType colorVariation, 
			ColorRD centerColor, 
			ColorRD outerColor, 
			ColorRD lineColor, 
			ColorRD shadowColor)
		{
			StarVerticesJob lJob = new StarVerticesJob();

			lJob.Points = centers;

			lJob.CenterColor = centerColor.Color;
			lJob.OuterColor = outerColor.Color;

			if (colorVariation == ShadePolygonColorVariationType.nocolorrange)
			{
				lJob.OuterColor = lJob.CenterColor;
			}

			lJob.ShadowColor = shadowColor.Color;

			int liNumPoints = lJob.Points.Length;

			lJob.WedgeCount = 4;
			lJob.VerticesPerWedge = 3;
			lJob.Vertices = null;

			// Evaluates as (shadowWidth / height) * 2. Scaling both half-axes by 1 + lfRatio
			// pushes the tips out by shadowWidth along the height axis: height 20 with shadowWidth
			// 5 gives a ratio of 0.5 and a half-height of 15 instead of 10.
			float lfRatio = shadowWidth / height * 2;

			lJob.HasShadow = false;
			if (shadowWidth > 0)
			{
				lJob.HasShadow = true;
			}

			//Points, every three points create a triangle.
			Vector2[] lp3DVertices = new Vector2[lJob.VerticesPerWedge];
			// The unit wedge has its apex at the centre and its tips at Y = -1, spread ±0.35
			// before scaling.
			lp3DVertices[0].X = 0;
			lp3DVertices[0].Y = 0;
			lp3DVertices[1].X = -0.35f;
			lp3DVertices[1].Y = -1;
			lp3DVertices[2].X = 0.35f;
			lp3DVertices[2].Y = -1;

			// A Z scale of 0 flattens every vertex onto the XY plane.
			Matrix lMatrixScale = Matrix.Scaling(width / 2, height / 2, 0);
			Matrix lMatrixTranslate = Matrix.Identity;

			angle = angle * (-MathUtil.Pi) / 180;
			Matrix lMatrixRotateOnly = Matrix.RotationZ(angle);

			lJob.WedgeVertices = new Vector2[lJob.WedgeCount * lJob.VerticesPerWedge];

			//The number of vertices is 3 (lJob.VerticesPerWedge) * 4 (lJob.WedgeCount) = 12.
			float lfAngle = 2 * MathUtil.Pi / lJob.WedgeCount;
			for (int i = 0; i < lJob.WedgeCount; i++)
			{
				lJob.WedgeVertices[i * lJob.VerticesPerWedge] = lp3DVertices[0];
				lJob.WedgeVertices[i * lJob.VerticesPerWedge + 1] = lp3DVertices[1];
				lJob.WedgeVertices[i * lJob.VerticesPerWedge + 2] = lp3DVertices[2];
				// With SharpDX row vectors, the product applies the per-wedge turn first, then the
				// scale, then the overall rotation. Because the quarter turn comes before scaling,
				// horizontal wedges reach width/2 and vertical ones height/2 even when the two
				// differ.
				lJob.WedgeVertices[i * lJob.VerticesPerWedge] = Vector2.TransformCoordinate(lJob.WedgeVertices[i * lJob.VerticesPerWedge], lMatrixTranslate * lMatrixScale * lMatrixRotateOnly);
				lJob.WedgeVertices[i * lJob.VerticesPerWedge + 1] = Vector2.TransformCoordinate(lJob.WedgeVertices[i * lJob.VerticesPerWedge + 1], lMatrixTranslate * lMatrixScale * lMatrixRotateOnly);
				lJob.WedgeVertices[i * lJob.VerticesPerWedge + 2] = Vector2.TransformCoordinate(lJob.WedgeVertices[i * lJob.VerticesPerWedge + 2], lMatrixTranslate * lMatrixScale * lMatrixRotateOnly);
				// This holds the turn for the next wedge. Wedge 0 uses the identity, and wedges
				// are 2π / WedgeCount = 90 degrees apart.
				lMatrixTranslate = Matrix.RotationZ((i + 1) * lfAngle);
			}

			lJob.ShadowVertices = null;
			if (lJob.HasShadow == true)
			{
				lMatrixScale = Matrix.Scaling(width / 2 * (1 + lfRatio), height / 2 * (1 + lfRatio), 0);

				// The shadow keeps only the two outer tips of each wedge, which gives 8 points for
				// 4 wedges.
				int liSubVert = lJob.VerticesPerWedge - 1;
				lJob.ShadowVertices = new Vector2[lJob.WedgeCount * liSubVert];

				lMatrixTranslate = Matrix.Identity;

				for (int i = 0; i < lJob.WedgeCount; i++)
				{
					lJob.ShadowVertices[i * liSubVert] = lp3DVertices[1];
					lJob.ShadowVertices[i * liSubVert + 1] = lp3DVertices[2];
					lJob.ShadowVertices[i * liSubVert] = Vector2.TransformCoordinate(lJob.ShadowVertices[i * liSubVert], lMatrixTranslate * lMatrixScale * lMatrixRotateOnly);
					lJob.ShadowVertices[i * liSubVert + 1] = Vector2.TransformCoordinate(lJob.ShadowVertices[i * liSubVert + 1], lMatrixTranslate * lMatrixScale * lMatrixRotateOnly);
					lMatrixTranslate = Matrix.RotationZ((i + 1) * lfAngle);
				}
			}

			// Each centre gets 4 wedges × 3 = 12 vertices, plus 4 × 2 triangles × 3 = 24 with a
			// shadow, 36 in all.
			int liNumberOfPointsToDeclare = liNumPoints * lJob.WedgeCount * 3;
			if (lJob.HasShadow == true)
			{
				liNumberOfPointsToDeclare += liNumPoints * lJob.WedgeCount * 2 * 3;
			}
			lJob.Vertices = new BitmapVertex[liNumberOfPointsToDeclare];

			// This is integer division, so an empty centers array uses 0 and yields no vertices
			// here. A null array fails earlier, at Points.Length.
			lJob.VerticesPerPoint = liNumPoints > 0 ? liNumberOfPointsToDeclare / liNumPoints : 0;

			//Iterates through the centers array, every center gets
			//same vertices, just different centers.
			Parallel.For(0, liNumPoints, ParallelSettings.Options, lJob.CreatePointVertices);

			return lJob.Vertices;
		}
		#endregion

		#region Auxiliary functions
		/// <summary>
		/// Rendering reference implementation.
		/// Renders vertex buffer.
		/// </summary>
		/// <param name="vertexBuffers">Object that handles buffers to send data from CPU to GPU.</param>
		public void RenderVertexBuffers(Object vertexBuffers)
		{
			JobDisplayVertexBuffers lbDisplay = vertexBuffers as JobDisplayVertexBuffers;
			// null is passed on to the typed overload as null. An object of any other type is
			// ignored without an error.
			if (lbDisplay == null && vertexBuffers != null) return;//data type not valid.

			RenderVertexBuffers(lbDisplay);
		}
		#endregion

		#region Points inside rectangle
		/// <summary>
		/// Creates bool values about PointFloats location inside rectangle.
		/// Returns bool values, which correspond to PointFloat values, so if 4th bool value is true,
		/// 4th PointFloat value is inside RectangleRD.
		/// </summary>
		/// <param name="points">PointFloat values.</param>
		/// <param name="pointCount"></param>
		/// <param name="rectangle">Rectangle.</param>
		/// <returns>Values of the bool table are true if the value in the PointFloat table is inside Rectangle.</returns>
		public virtual bool[] GetPointsInsideRectangle(PointFloat[] points, int pointCount, RectangleRD rectangle)
		{
			return CalculatePointsInsideRectangle(points, pointCount, rectangle);
		}
		/// <summary>
		/// Creates bool values about PointFloats location inside rectangle.
		/// Returns bool values, which correspond to PointFloat values, so if 4th bool value is true,
		/// 4th PointFloat value is inside RectangleRD.
		/// </summary>
		/// <param name="points">PointFloat values.</param>
		/// <param name="pointCount"></param>
		/// <param name="rectangle">Rectangle.</param>
		/// <returns>Values of the bool table are true if the value in the PointFloat table is inside Rectangle.</returns>
		private static bool[] CalculatePointsInsideRectangle(PointFloat[] points, int pointCount, RectangleRD rectangle)
		{
			if (points == null) return null;

			// Bounds and point coordinates are cast to int, which truncates toward zero, so a left
			// of -0.5 becomes 0.
			int liWidth = (int)rectangle.Width;
			int liHeight = (int)rectangle.Height;

			int liLeft = (int)rectangle.Left;
			int liTop = (int)rectangle.Top;

			int liRight = liLeft + liWidth;
			int liBottom = liTop + liHeight;

			int liIndex;
			// The result is a grid over the rectangle, with one flag per integer cell in row-major
			// order, not one flag per input point. Its length is width * height after truncation.
			bool[] lbResults = new bool[liWidth * liHeight];

			int liCount = points.Length;

			int liXPosition;
			int liYPosition;
			for (int liCounter = 0; liCounter < liCount; liCounter++)
			{
				liXPosition = (int)points[liCounter].X;
				liYPosition = (int)points[liCounter].Y;
				// Left and top are inclusive; right and bottom are exclusive.
				if (liLeft <= liXPosition && liXPosition < liRight &&
					liTop <= liYPosition && liYPosition < liBottom)
				{
					// Example: a rectangle with left 10, top 20 and width 5 and a point (12.7,
					// 21.3) truncate to (12, 21) and set index 5 * 1 + 2 = 7. Several points in
					// one cell set the same flag.
					liIndex = liWidth * (liYPosition - liTop) + liXPosition - liLeft;
					lbResults[liIndex] = true;
				}
			}

			return lbResults;
		}
		#endregion

		#region Rotated rectangle bounds
		/// <summary>
		/// The rectangle is centred on (0,0), so the outputs are offsets from its centre. Example:
		/// width 4, height 2 and angle π/2 give X from -1 to 1 and Y from -2 to 2.
		/// </summary>
		public static void GetRotatedRectangleBounds(float width, float height, float angle, out float maxX, out float minX, out float maxY, out float minY)
		{
			// Here angle is used as radians with no sign change, unlike the degree-based methods
			// in this class.
			Matrix lMatrix = Matrix.RotationZ(angle);

			int liCountOfRectanglePoints = 4;
			Vector2[] lP = new Vector2[liCountOfRectanglePoints];
			lP[0].X = -width / 2;
			lP[0].Y = -height / 2;
			lP[1].X = width / 2;
			lP[1].Y = -height / 2;
			lP[2].X = width / 2;
			lP[2].Y = height / 2;
			lP[3].X = -width / 2;
			lP[3].Y = height / 2;

			for (int i = 0; i < liCountOfRectanglePoints; i++)
			{
				lP[i] = Vector2.TransformCoordinate(lP[i], lMatrix);
			}

			maxX = float.MinValue;
			minX = float.MaxValue;
			maxY = float.MinValue;
			minY = float.MaxValue;

			for (int i = 0; i < liCountOfRectanglePoints; i++)
			{
				if (lP[i].X > maxX)
				{
					maxX = lP[i].X;
				}
				if (lP[i].X < minX)
				{
					minX = lP[i].X;
				}
				if (lP[i].Y > maxY)
				{
					maxY = lP[i].Y;
				}
				if (lP[i].Y < minY)
				{
					minY = lP[i].Y;
				}
			}
		}
		#endregion

		#region Rotated rectangle
		/// <summary>
		/// Calculates the bounding rectangle of the rotated rectangle.
		/// </summary>
		/// <param name="size">Image size.</param>
		/// <param name="angle">Angle of rotation in degrees.</param>
		/// <param name="origin">Relative point of the rectangle to be placed on the rotation center.</param>
		/// <param name="center">Rotation center.</param>
		/// <returns></returns>
		public virtual RectangleRD GetRotatedRectangle(SizeFloat size, double angle, PointFloat origin, PointFloat center)
		{
			return CalculateRotatedRectangle(size, angle, origin, center);
		}
		/// <summary>
		/// Calculates the bounding rectangle of the rotated rectangle.
		/// </summary>
		/// <param name="size">Image size.</param>
		/// <param name="angle">Angle of rotation in degrees.</param>
		/// <param name="origin">Relative point of the rectangle to be placed on the rotation center.</param>
		/// <param name="center">Rotation center.</param>
		/// <returns></returns>
		public static RectangleRD CalculateRotatedRectangle(SizeFloat size, double angle, PointFloat origin, PointFloat center)
		{
			RectangleRD lRectangle = RectangleRD.Empty;//return value, set rotated rectangle coordinates.

			//Original rectangle widths.
			float lfRectWidth = size.Width;
			float lfRectHeight = size.Height;

			//Angle in radians.
			//2-D coordinate system angle is multilied by -1 because DirectX y axis points down.
			float lfSight = -(float)(angle * (Math.PI / 180));
			Vector2 lPntCenter = new Vector2(center.X, center.Y);

			int liCountOfRectanglePoints = 4;
			Vector2[] lP = new Vector2[liCountOfRectanglePoints];
			// origin is a fraction of size: (0,0) pivots on the top-left corner and (0.5,0.5) on
			// the middle. The corners are relative to that pivot.
			lP[0].X = -origin.X * lfRectWidth;
			lP[0].Y = -origin.Y * lfRectHeight;
			lP[1].X = (1.0f - origin.X) * lfRectWidth;
			lP[1].Y = -origin.Y * lfRectHeight;
			lP[2].X = (1.0f - origin.X) * lfRectWidth;
			lP[2].Y = (1.0f - origin.Y) * lfRectHeight;
			lP[3].X = -origin.X * lfRectWidth;
			lP[3].Y = (1.0f - origin.Y) * lfRectHeight;

			//The rectangle is rotated and placed on the center position.
			var lMatrix = Matrix3x2.Rotation(lfSight) * Matrix3x2.Translation(lPntCenter.X, lPntCenter.Y);

			Vector2[] lpRotatedPoint = new Vector2[liCountOfRectanglePoints];
			for (int i = 0; i < liCountOfRectanglePoints; i++)
			{
				Matrix3x2.TransformPoint(ref lMatrix, ref lP[i], out lpRotatedPoint[i]);
			}

			float lfLeft = float.MaxValue;
			float lfRight = float.MinValue;
			float lfTop = float.MaxValue;
			float lfBottom = float.MinValue;

			for (int i = 0; i < liCountOfRectanglePoints; i++)
			{
				if (lpRotatedPoint[i].X < lfLeft)
				{
					lfLeft = lpRotatedPoint[i].X;
				}
				if (lpRotatedPoint[i].X > lfRight)
				{
					lfRight = lpRotatedPoint[i].X;
				}
				if (lpRotatedPoint[i].Y < lfTop)
				{
					lfTop = lpRotatedPoint[i].Y;
				}
				if (lpRotatedPoint[i].Y > lfBottom)
				{
					lfBottom = lpRotatedPoint[i].Y;
				}
			}

			// Example: size 10×4, origin (0,0), angle 90 and center (100,100) give corners
			// (100,100), (100,90), (104,90) and (104,100). The result is left 100, top 90, width
			// 4, height 10.
			lRectangle = new RectangleRD(lfLeft, lfTop, lfRight - lfLeft, lfBottom - lfTop);
			return lRectangle;
		}
		#endregion

		#region Point reduction
		/// <summary>
		/// Cuts off unnecessary PointFloats from sequence.
		/// </summary>
		/// <param name="points">PointFloats array.</param>
		/// <returns></returns>
		public virtual PointFloat[] ReducePoints(PointFloat[] points)
		{
			return CalculateReducedPoints(points);
		}
		/// <summary>
		/// Cuts off unnecessary PointFloats from sequence.
		/// </summary>
		/// <param name="points">PointFloats array.</param>
		/// <returns></returns>
		public static PointFloat[] CalculateReducedPoints(PointFloat[] points)
		{
			if (points == null) return null;
			// Arrays shorter than 2 are returned as the same instance; any other input always
			// yields a new array.
			if (points.Length < 2) return points;

			int liCount = points.Length;
			PointFloat[] lPoints = new PointFloat[liCount];

			//PointFloat that is currently under observation.
			PointFloat lNextPoint = new PointFloat();
			float lfPrecision = 1.0f;
			int i = 0;

			lNextPoint = points[0];
			lPoints[i++] = lNextPoint;
			// A point is kept only if its X or Y differs from the last kept point by at least
			// lfPrecision. The comparison is with the last kept point, so a run of small steps is
			// sampled once it adds up to 1. Example: (0,0), (0.5,0.5), (1,0.2) keeps (0,0) and
			// (1,0.2). The last input point is kept only if it passes the same test.
			for (int liCounter = 1; liCounter < liCount; liCounter++)
			{
				//More than one-pixel distance between observed PointFloat and the next PointFloat.
				if (points[liCounter].X <= lNextPoint.X - lfPrecision || points[liCounter].X >= lNextPoint.X + lfPrecision ||
					points[liCounter].Y <= lNextPoint.Y - lfPrecision || points[liCounter].Y >= lNextPoint.Y + lfPrecision)
				{
					lNextPoint = points[liCounter];
					lPoints[i++] = lNextPoint;
				}
			}

			if (i < liCount)
			{
				Array.Resize(ref lPoints, i);
			}

			return lPoints;
		}
		#endregion

		#region GetJobDimension
		/// <summary>
		/// Buffer sizing for a rendering job.
		/// </summary>
		/// <param name="size"></param>
		/// <param name="target"></param>
		/// <param name="count"></param>
		/// <param name="plotType"></param>
		/// <param name="fillType"></param>
		/// <returns></returns>
		internal static JobDimension GetJobDimension(float size, RenderTargetObject target, int count, LineEngineLinePlotType plotType, LineEngineFillAreaType fillType)
		{

			JobDimension lDimensions = default(JobDimension);

			//2-D change to 3-D
			if (size == 1 && target == RenderTargetObject.Chart3D)
			{
				lDimensions.ObjectCount = 1;
				lDimensions.VertexCount = 0;
			}
			else if (target == RenderTargetObject.Chart3D)
			{
				// Any other Chart3D size needs 6 objects.
				lDimensions.ObjectCount = 6 * 1;

				if (fillType == LineEngineFillAreaType.Circle)
				{
					// Example: size 8 gives sqrt(16) = 4, so 12 polygon vertices and 36 entries.
					// The cast truncates, so size 9 (sqrt 18 ≈ 4.24) gives the same count.
					int liPolyNumVert = 4 + 2 * (int)Math.Sqrt(size + size);

					int liNumberOfPointsToDeclare = liPolyNumVert * 3;

					lDimensions.VertexCount = liNumberOfPointsToDeclare;
				}
				else if (fillType == LineEngineFillAreaType.Triangle)
				{
					lDimensions.VertexCount = 3;
				}
				else
				{
					lDimensions.VertexCount = 0;
				}
			}
			else
			{
				lDimensions.ObjectCount = 1;
				lDimensions.VertexCount = 0;
			}
			return lDimensions;
		}
		#endregion

		public virtual void SaveBitmap(int index, Stream stream)
		{
			rbhoj.GetItem(index).WriteTo(stream);
		}

		public virtual void CreateBitmapVertices(ref JobDisplayVertexBuffers job, PointFloat3DWithIndex[] points, object data, ColorRD color, bool firstOption, bool secondOption)
		{
			// The base implementation leaves the job reset and adds no vertices.
			JobDisplayVertexBuffers.Reset(ref job);
		}
		private static double ArcTangent(double value)
		{
			return Math.Atan(value);
		}
		/// <summary>
		/// Angle between the PointFloat P0(x0, y0) 
		/// and the P1(x1, y1) in radians.
		/// </summary>
		public static float GetAngle(float x0, float y0, float x1, float y1)
		{
			float lfDeltaX = x1 - x0;
			float lfDeltaY = y1 - y0;

			// A vertical direction returns cfPI_Per2 or its negation rather than a value in [0,
			// 2π). Coincident points take this branch and return -cfPI_Per2.
			if (lfDeltaX == 0)
			{
				if (y1 > y0)
				{
					return cfPI_Per2;
				}
				else
				{
					return -cfPI_Per2;
				}
			}

			if (lfDeltaY == 0)
			{
				if (lfDeltaX < 0)
				{
					return MathUtil.Pi;
				}
				return 0;
			}

			if (lfDeltaY >= 0)
			{
				if (lfDeltaX > 0)
				{
					return (float)ArcTangent(lfDeltaY / lfDeltaX);
				}
				return (float)MathUtil.Pi + (float)ArcTangent(lfDeltaY / lfDeltaX);
			}
			else
			{
				if (lfDeltaX < 0)
				{
					return (float)MathUtil.Pi + (float)ArcTangent(lfDeltaY / lfDeltaX);
				}
				// Every non-vertical direction gives a value in [0, 2π). For example, (0,0) to
				// (-1,-1) gives π + atan(1) = 5π/4.
				return (float)(2 * MathUtil.Pi) + (float)ArcTangent(lfDeltaY / lfDeltaX);
			}
		}
		public static ColorRD InterpolateColor(ColorRD fromColor, ColorRD toColor, double percentage)
		{
			// percentage runs from 0 to 100 and is clamped at both ends.
			if (percentage <= 0)
			{
				return fromColor;
			}
			else if (percentage >= 100)
			{
				return toColor;
			}
			else
			{
				return new ColorRD((byte)(fromColor.A + (int)((percentage * (toColor.A - fromColor.A)) / 100)),
					(byte)(fromColor.R + (int)((percentage * (toColor.R - fromColor.R)) / 100)),
					(byte)(fromColor.G + (int)((percentage * (toColor.G - fromColor.G)) / 100)),
					(byte)(fromColor.B + (int)((percentage * (toColor.B - fromColor.B)) / 100)));
			}
		}
		public static int InterpolateColor(int fromColor, int toColor, double percentage)
		{
			if (percentage <= 0)
			{
				return fromColor;
			}
			else if (percentage >= 100)
			{
				return toColor;
			}
			else
			{
				// Percentage position between both colors, as a numeric value from 0 to 1 instead of from 0 to 100
				float lfPercentage = ((float)percentage) / 100;

				int startColor = fromColor;
				uint endColor = (uint)toColor;

				// Alpha sits in the top byte, so the masked value is cast to uint before shifting.
				// An arithmetic shift on int would turn an alpha of 255 into -1.
				int startA = (int)((uint)(startColor & -16777216) >> 24);
				int startR = (startColor & 16711680) >> 16;
				int startG = (startColor & 65280) >> 8;
				int startB = (startColor & 255);

				// The target alpha gets the same logical shift. The other channels lie below bit
				// 24 and cannot pick up the sign bit.
				int targetA = (int)((uint)((int)endColor & -16777216) >> 24);
				int targetR = ((int)endColor & 16711680) >> 16;
				int targetG = ((int)endColor & 65280) >> 8;
				int targetB = ((int)endColor & 255);

				// Each channel moves by the truncated fraction of its difference. For example,
				// blue from 0 to 255 at 50 percent gives 0 + (int)127.5 = 127. Results stay
				// between the two endpoint values, so no channel leaves 0..255.
				int calculatedA = startA + (int)(lfPercentage * (targetA - startA));
				uint calculatedR = (uint)(startR + (int)(lfPercentage * (targetR - startR)));
				uint calculatedG = (uint)(startG + (int)(lfPercentage * (targetG - startG)));
				uint calculatedB = (uint)(startB + (int)(lfPercentage * (targetB - startB)));

				// An alpha of 128 or more shifted into bit 31 gives a negative int, which is the
				// normal packed form.
				return(calculatedA << 24 | (int)calculatedR << 16 | (int)calculatedG << 8 | (int)calculatedB);
			}
		}

		public virtual bool HitTestBitmap(JobDisplayVertexBuffers job, float x, float y, float z, out int index)
		{
			// By default this reports no hit, with index -1.
			index = -1;
			return false;
		}
		public virtual float IntersectRay(bool perspective, Vector3 position, JobDisplayVertexBuffers job, ref Ray ray, Vector3 direction, out Vector3 intersection, out float distance)
		{
			intersection = new Vector3();
			distance = float.MaxValue;
			// float.MaxValue in both outputs means no intersection.
			return float.MaxValue;
		}
		/// <summary>
		/// Checks if the point is part of the triangle given by the points p1, p2, and p3.
		/// After homogeneous transfromation it is possible to check whether a PointFloat in the Image plane
		/// lies within a projected triangle by considering the barycentric coordinates. For a triangle
		/// with screen coordinates {x1, y1, x2, y2, x3, y3} and barycentric coordinates {a, s2, s3} a valid PointFloat is found,
		/// where the following conditions apply for the barycentric coordinates: 0 ≤ s1 ≤ 1; 0 ≤ s2 ≤ 1; and s1 + s2 ≤ 1.
		/// </summary>
		/// <returns>True if the PointFloat is found.</returns>
		public static bool IsPointInTriangle(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 point)
		{
			return CalculateIsPointInTriangle(p1, p2, p3, point);
		}
		/// <summary>
		/// Checks if the point is part of the triangle given by the points p1, p2, and p3.
		/// After homogeneous transfromation it is possible to check whether a PointFloat in the Image plane
		/// lies within a projected triangle by considering the barycentric coordinates. For a triangle
		/// with screen coordinates {x1, y1, x2, y2, x3, y3} and barycentric coordinates {a, s2, s3} a valid PointFloat is found,
		/// where the following conditions apply for the barycentric coordinates: 0 ≤ s1 ≤ 1; 0 ≤ s2 ≤ 1; and s1 + s2 ≤ 1.
		/// </summary>
		/// <returns>True if the PointFloat is found.</returns>
		public static bool CalculateIsPointInTriangle(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 point)
		{
			// Only X and Y are used and Z is ignored, so the test runs on the projected triangle.
			// For a degenerate (collinear) triangle this is zero; every ratio below then becomes
			// infinite or NaN, and the method returns false.
			double lfDenominator = (p2.Y - p3.Y) * (p1.X - p3.X)
							  + (p3.X - p2.X) * (p1.Y - p3.Y);

			double lfA = ((p2.Y - p3.Y) * (point.X - p3.X)
						  + (p3.X - p2.X) * (point.Y - p3.Y)) / lfDenominator;

			double lfS2 = ((p3.Y - p1.Y) * (point.X - p3.X)
						  + (p1.X - p3.X) * (point.Y - p3.Y)) / lfDenominator;

			// The three barycentric coordinates sum to 1, so the third follows from the other two.
			double lfS3 = 1 - lfA - lfS2;

			// The small negative limit lets points lying on an edge count as inside despite
			// rounding. The upper bound of 1 is inclusive.
			double lfLowerLimit = -0.000001;
			return (lfA > lfLowerLimit && lfA <= 1 &&
					lfS2 > lfLowerLimit && lfS2 <= 1 &&
					lfS3 > lfLowerLimit && lfS3 <= 1);
		}
	}
}
