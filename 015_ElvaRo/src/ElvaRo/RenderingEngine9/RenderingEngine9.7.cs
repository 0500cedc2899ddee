/*
 * Builds and refreshes the vertex data that the DirectX 9 engine draws for single point shapes,
 * and measures how near a 3D draw data lies to the camera. UpdatePointShapeDrawData is the entry
 * point: it shifts existing vertices when only the position moved, builds a textured quad for
 * bitmaps, or picks a per-shape triangulation and stores the result in a DrawDataDirectX together
 * with a primitive type. For bordered rectangles and triangles, the border builders return the
 * inner edge points, and the fill builders are then built to those points so the fill meets the
 * border ring. In the combined array, border vertices come before fill vertices. CreateHexagon is
 * the only builder here that also yields an index array, which selects the triangle strip type and
 * the 16- or 32-bit index storage.
 */
using System;
using SharpDX;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine9
{

/// <summary>
/// DirectX9 Rendering engine for LanneRen.
/// </summary>
internal partial class RenderingEngine9 : ElvaRo.RenderingEngine.RenderingEngineBase
{

	#region Methods

	/// <inheritdoc cref="RenderingEngineBase.CalculateWallDistance(DrawData, ref Vector3, ref float)"/>
	public override float CalculateWallDistance(DrawData dd, ref Vector3 camLocation, ref float fRefDistance)
	{
		// Returns the smallest squared distance (not the distance) from camLocation to any vertex
		// position and writes the same value to fRefDistance. Example: with the camera at the
		// origin and vertices at (3,4,0) and (1,0,0), the squared distances are 25 and 1, so 1 is
		// returned. Draw data that is not DrawData3DDirectX gives NaN and leaves fRefDistance
		// untouched.
		DrawData3DDirectX dd3 = dd as DrawData3DDirectX;
		if (dd3 != null)
		{
			float fDistanceSqr = float.NaN;
			PositionNormalColored[] ch = dd3.PrimitiveVerticesWithNormals;

			int nLen = ch.Length;
			fRefDistance = float.MaxValue;

			for (int i = 0; i < nLen; i++)
			{
				fDistanceSqr = Vector3.DistanceSquared(camLocation, ch[i].Position);
				if (fDistanceSqr < fRefDistance)
					fRefDistance = fDistanceSqr;
			}
			// With no vertices the loop never runs, so NaN is returned while fRefDistance has
			// already been set to float.MaxValue.
			return nLen == 0 ? fDistanceSqr : fRefDistance;
		}
		return float.NaN;
	}

	/// <inheritdoc cref="RenderingEngineBase.UpdatePointShapeDrawData(ref DrawData, int, int, PointShapeData)"/>
	public override void UpdatePointShapeDrawData(ref DrawData dd, int x, int y, PointShapeData pointShapeData)
	{
		// When only the position changed, the existing vertices are moved by the offset between
		// the new point and the stored position instead of being rebuilt; e.g. stored (10,20) and
		// new (15,18) shift by (5,-2). This path needs dd to be a DrawDataDirectX already.
		if (dd is DrawDataDirectX && pointShapeData.OnlyPositionChanged)
		{
			ShiftDrawDataXY(dd as DrawDataDirectX, x - pointShapeData.position2D.X, y - pointShapeData.position2D.Y);
			return;
		}
		Shape shape = pointShapeData.shape;
		int textureID = pointShapeData.textureID;
		bool antialiasing = pointShapeData.antialiasing;
		float width = pointShapeData.width;
		float height = pointShapeData.height;
		int color1 = pointShapeData.color1;
		int color2 = pointShapeData.color2;
		int color3 = pointShapeData.color3;
		GradientFillPoint gradientFill = pointShapeData.gradientFillPoint;
		Direction gradientDirection = pointShapeData.gradientDirection;
		float borderWidth = pointShapeData.borderWidth;
		int borderColor = pointShapeData.colorBorder;
		float angle = pointShapeData.angle;
		int tint = pointShapeData.colorBitmapTint;
		float bodyThickness = pointShapeData.bodyThickness;

		// The texture lookup runs for every shape, since the non-bitmap triangulators also receive
		// it.
		TextureUV texture = m_TextureUVContainer.GetItem(textureID) as TextureUV;
		if (shape == Shape.Bitmap)
		{
			// A bitmap without a valid texture ID leaves no draw data: dd is disposed and set to
			// null.
			if (textureID < 0)
			{
				DrawData.DisposeAndNull(ref dd);
				return;
			}
			TransformedColoredTextured[] rvTextured = TriangulateTexturedRectList(new PointFloat[] { new PointFloat(x, y) },
				width, height, borderWidth, angle, tint);
			// The cast to int truncates toward zero, then X is moved by +0.5 and Y by -0.5, so X
			// 12.7 becomes 12.5, Y 8.3 becomes 7.5, and X -3.2 becomes -2.5.
			for (int i = 0, nLen = rvTextured.Length; i < nLen; i++)
			{
				rvTextured[i].X = (int)(rvTextured[i].X) + 0.5f;
				rvTextured[i].Y = (int)(rvTextured[i].Y) - 0.5f;
			}
			// An existing DirectX draw data is not updated in place: a reference to the texture is
			// added in the container, the old object is disposed, and a new one is created
			// carrying the texture ID.
			DrawDataDirectX ddDX = dd as DrawDataDirectX;
			if (ddDX != null)
			{
				m_TextureUVContainer.AddRef(textureID);
				ddDX.Dispose();
				ddDX = null;
			}

			if (ddDX == null)
			{
				ddDX = new DrawDataDirectX(this);
				ddDX.TextureID = textureID;
			}
			else if (ddDX.TextureID != textureID)
			{
				RemoveReferenceFromTexture(ddDX.Texture as TextureUV, 1);
				m_TextureUVContainer.DisposeItem(ddDX.TextureID);
				AddReferenceToTexture(texture, 1);
				m_TextureUVContainer.AddRef(textureID);
			}
			// The bitmap draws from TextureVertices only, so PrimitiveVertices is cleared and the
			// type is set to a textured triangle list.
			ddDX.Texture = texture;
			ddDX.PrimitiveVertices = null;
			ddDX.TextureVertices = rvTextured;
			ddDX.Type = DrawDataType.TexturedTriangleListPrimitives;
			dd = ddDX;
		}
		else
		{
			FastColored2DVertexDirectX[] rvFast = null;
			FastColored2DVertexDirectX[] rvFastBorder = null;
			FastColored2DVertexDirectX[] rvFastComplete;
			// Point shape draw datas have some structure assumptions.
			// If these assumptions are broken, smarter updating and draw data replacing logic is not possible.
			float fInnerWidth = width + 2 * borderWidth;
			// fInnerWidth and fInnerHeight are the size including the border on both sides, e.g.
			// width 20 with borderWidth 2 gives 24; the border builders take this size while the
			// fill builders take width and height.
			float fInnerHeight = height + 2 * borderWidth;
			GradientFillPoint gfi = gradientFill;
			int nBorderColor = borderColor;
			// dd2 is the draw data to reuse; it stays null when dd is absent or of another type,
			// and then a new one is created only if vertices come out.
			DrawDataDirectX dd2 = dd as DrawDataDirectX;
			uint[] aIndex = null;

			switch (shape)
			{

				case Shape.Circle:
					if (0 < borderWidth)
					{
						// Create border sector.
						PointFloatColored[] aBorder = RenderingEngine.RenderingEngineBase.TriangulateSector(new PointFloat(x, y), texture, antialiasing, fInnerWidth, fInnerHeight,
							borderWidth, angle, out Vector2[] aNonColoredSectorEdge, borderColor);

						// The inner circle takes three vertices (one triangle) per non-colored
						// edge point of the sector, and the border sector vertices are appended
						// after them in the same array.
						int nNonColoredPointCountSector = aNonColoredSectorEdge.Length;
						int nArrayLengthWithoutBorderPoints = nNonColoredPointCountSector * 3;
						// The existing fast vertex array is reused when its length already
						// matches, so redrawing a circle with the same point counts avoids a new
						// allocation; TriangulateCircleList fills it through ref.
						if ((dd2 != null) && (dd2.FastPrimitiveVertices != null) && (dd2.FastPrimitiveVertices.Length == nArrayLengthWithoutBorderPoints + aBorder.Length))
							rvFast = dd2.FastPrimitiveVertices;
						else
							rvFast = new FastColored2DVertexDirectX[nArrayLengthWithoutBorderPoints + aBorder.Length];

						// Create inner circle.
						RenderingEngine.RenderingEngineBase.TriangulateCircleList(new PointFloat(x, y), texture, antialiasing, width, height,
							borderWidth, angle, aNonColoredSectorEdge, ref rvFast, color1, color2, gfi);

						// Copies the border sector in behind the inner circle; with 16 edge points
						// the border starts at index 48.
						for (int i = 0; i < aBorder.Length; i++)
						{
							rvFast[i + nArrayLengthWithoutBorderPoints].X = aBorder[i].X;
							rvFast[i + nArrayLengthWithoutBorderPoints].Y = aBorder[i].Y;
							rvFast[i + nArrayLengthWithoutBorderPoints].Color = aBorder[i].Color;
						}
					}
					else
					{
						rvFast = TriangulateCircleList(new PointFloat[] { new PointFloat(x, y) }, shape, texture, antialiasing, width, height, borderWidth, angle,
						color1, color2, gfi);
					}
					break;
				case Shape.Rectangle:
					if (0 < borderWidth)
					{
						// The border ring is built on the outer size and hands back its inner
						// corners in aNonColoredRectangleEdges, which the fill uses so its corners
						// sit on the ring's inner edge.
						rvFastBorder = TriangulateRectBorderList(new PointFloat[] { new PointFloat(x, y) }, shape, texture, antialiasing, fInnerWidth,
							fInnerHeight, borderWidth, angle, out Vector2[] aNonColoredRectangleEdges, borderColor);
						rvFast = this.TriangulateRectListInner(new PointFloat(x, y), shape, texture, antialiasing, width, height, borderWidth, angle,
							aNonColoredRectangleEdges, color1, color2, gfi, gradientDirection);
					}
					else
						rvFast = TriangulateRectList(new PointFloat[] { new PointFloat(x, y) },
						shape, texture, antialiasing, width, height, borderWidth, angle,
						color1, color2, gfi, gradientDirection);
					break;
				case Shape.Triangle:
					if (0 < borderWidth)
					{
						// As for the rectangle, the triangle border returns its inner triangle in
						// aTriangleEdge, and the fill is built to that edge.
						rvFastBorder = TriangulateTriangleList(new PointFloat[] { new PointFloat(x, y) }, shape, texture, antialiasing, fInnerWidth,
							fInnerHeight, borderWidth, angle, out Vector2[] aTriangleEdge, borderColor);
						rvFast = TriangulateTriangleListInner(new PointFloat[] { new PointFloat(x, y) }, shape, texture, antialiasing, width, height,
							borderWidth, angle, aTriangleEdge, color1, color2, gfi, gradientDirection);
					}
					else
						rvFast = TriangulateTriangleList(new PointFloat[] { new PointFloat(x, y) },
						shape, texture, antialiasing, width, height, borderWidth, angle,
						color1, color2, gfi, gradientDirection);
					break;
				case Shape.Cross:
					// Cross and flag builders return colored points, which are copied field by
					// field into the fast vertex layout.
					PointFloatColored[] aCross = TriangulateCrossList(new PointFloat(x, y), width, height, angle, borderWidth,
						shape, gradientFill, color1, color2, color3, borderColor, bodyThickness);
					int nLenCross = aCross.Length;
					rvFast = new FastColored2DVertexDirectX[nLenCross];
					for (int i = 0; i < nLenCross; i++)
					{
						rvFast[i].X = aCross[i].X;
						rvFast[i].Y = aCross[i].Y;
						rvFast[i].Color = aCross[i].Color;
					}
					break;
				case Shape.CrossAim:
					rvFast = TriangulateCrossAimList(new PointFloat[] { new PointFloat(x, y) },
						shape, texture, antialiasing, width, height, borderWidth, borderColor, angle,
						color1, color2, gfi);
					break;
				case Shape.Flag:
				case Shape.FlagLightning:
					PointFloatColored[] aFlag = TriangulateFlagList(new PointFloat(x, y),
						shape, width, height, borderWidth, angle,
						color1, color2, color3, borderColor, bodyThickness);
					int nLenFlag = aFlag.Length;
					rvFast = new FastColored2DVertexDirectX[nLenFlag];
					for (int i = 0; i < nLenFlag; i++)
					{
						rvFast[i].X = aFlag[i].X;
						rvFast[i].Y = aFlag[i].Y;
						rvFast[i].Color = aFlag[i].Color;
					}
					break;
				// The hollow cursor shapes use color1 only and are later drawn as line lists.
				case Shape.HollowBasicActive:
					rvFast = CreateBasicActiveCursor(new PointFloat[] { new PointFloat(x, y) },
						shape, width, height, angle,
						color1);
					break;
				case Shape.HollowBasic:
					rvFast = CreateBasicCursor(new PointFloat[] { new PointFloat(x, y) },
						shape, width, height, angle,
						color1);
					break;
				case Shape.HollowTailedActive:
					rvFast = CreateTailedActiveCursor(new PointFloat[] { new PointFloat(x, y) },
						shape, width, height, angle,
						color1);
					break;
				case Shape.HollowTailed:
					rvFast = CreateTailedCursor(new PointFloat[] { new PointFloat(x, y) },
						shape, width, height, angle,
						color1);
					break;
				case Shape.HollowHarmonic:
					rvFast = CreateHarmonicCursor(new PointFloat[] { new PointFloat(x, y) },
						shape, width, height, angle,
						color1);
					break;
				case Shape.HollowActiveSideband:
					rvFast = CreateActiveSidebandCursor(new PointFloat[] { new PointFloat(x, y) },
						shape, width, height, angle,
						color1);
					break;
				case Shape.HollowSideband:
					rvFast = CreateSidebandCursor(new PointFloat[] { new PointFloat(x, y) },
						shape, width, height, angle,
						color1);
					break;
				case Shape.Hexagon:
					// Only the hexagon also returns an index array, used below for a strip; it
					// returns null when there is neither a fill color nor a border.
					rvFast = CreateHexagon(new PointFloat(x, y),
						width, height, angle,
						color1, color2, borderWidth, borderColor, gradientFill, gradientDirection, out aIndex);
					break;
			}

			// Combine primitives & reduce amount of used vertex/draw datas.
			if (rvFastBorder != null)
			{
				// Border vertices go first and the fill after them, so both parts share one draw
				// data.
				rvFastComplete = new FastColored2DVertexDirectX[rvFastBorder.Length + rvFast.Length];
				rvFastBorder.CopyTo(rvFastComplete, 0);
				rvFast.CopyTo(rvFastComplete, rvFastBorder.Length);
			}
			else
			{
				rvFastComplete = rvFast;
			}

			// If no vertices came out (null from a builder, or a shape not listed in the switch)
			// or the array is empty, dd is left as it was.
			if (rvFastComplete != null)
			{
				if (rvFastComplete.Length != 0)
				{
					if (dd2 == null)
						dd2 = new DrawDataDirectX(this);

					dd2.TextureVertices = null;
					// Only one of the two vertex arrays is kept: the fast layout when it is
					// supported, otherwise the vertices converted into PrimitiveVertices.
					if (m_bFastVerticesSupported)
					{
						dd2.PrimitiveVertices = null;
						dd2.FastPrimitiveVertices = rvFastComplete;
					}
					else
					{
						ConvertFastVerticesToVertices(rvFastComplete, ref dd2.PrimitiveVertices);
						dd2.FastPrimitiveVertices = null;
					}

					switch (shape)
					{
						case Shape.HollowBasicActive:
						case Shape.HollowBasic:
						case Shape.HollowTailedActive:
						case Shape.HollowTailed:
						case Shape.HollowHarmonic:
						case Shape.HollowActiveSideband:
						case Shape.HollowSideband:
							dd2.Type = DrawDataType.LineListPrimitives;
							break;
						case Shape.Hexagon:
						{
							// Indices are stored at the width of the engine's index buffer format;
							// the 16-bit form is converted from the 32-bit array.
							if (this.m_indexBufferFormat == IndexBufferFormat.Format16)
								dd2.Indices16 = RenderingEngine.RenderingEngineBase.ConvertIndices32To16(aIndex);
							else
								dd2.Indices32 = aIndex;
							dd2.Type = DrawDataType.TriangleStripPrimitives;
						}
						break;
						default:
							dd2.Type = DrawDataType.TriangleListPrimitives;
							break;
					}
					dd = dd2;
				}
			}
		}
	}

	/// <summary>
	/// Builds a hexagon around the origin with pointed left and right ends: rx is half the width,
	/// i_rx a quarter of it and ry half the height. For width 40 and height 30 the rim points are
	/// (20,0), (10,-15), (-10,-15), (-20,0), (-10,15) and (10,15). The vertices are finally handed
	/// with center and angle to UpdateVertexPosAndAngle.
	/// </summary>
	private FastColored2DVertexDirectX[] CreateHexagon(PointFloat center, float width, float height, float angle,
		int color1, int color2, float borderWidth, int colorBorder, GradientFillPoint gradientFillPoint, Direction gradientDirection, out uint[] aIndex)
	{
		float rx = width / 2f;
		float i_rx = (width) / 4f;
		float ry = height / 2f;

		int c1 = color1;
		int c2 = color2;
		// The top and three corner colors start as color2 and the others as 0; UpdateColors then
		// sets the rim colors and the center color c1 from the gradient fill point and direction.
		int cTop = c2;
		int cTopRight = cTop;
		int cBottomRight = cTop;
		int cBottomLeft = cTop;
		int cBottom = 0;
		int cLeft = 0;
		int cTopLeft = 0;
		int cRight = 0;
		// Update colors based on gradient fill point and direction
		RenderingEngine.RenderingEngineBase.UpdateColors(gradientFillPoint, gradientDirection, c1, c2,
			ref c1, ref cBottom, ref cLeft,
			ref cTopLeft, ref cRight, ref cTop,
			ref cTopRight, ref cBottomRight, ref cBottomLeft);

		// A fill is drawn only when either color is non-zero; the fill needs 7 vertices (center
		// plus six rim points) and a border adds 12.
		bool bFillPositionDefined = color1 != 0 || color2 != 0;
		FastColored2DVertexDirectX[] rv = new FastColored2DVertexDirectX[(bFillPositionDefined ? 7 : 0)
			+ (0f < borderWidth ? 12 : 0)];
		// With neither a fill nor a border there is nothing to draw, so both the vertices and the
		// indices come back null.
		if ((rv == null) || (rv.Length == 0))
		{
			aIndex = null;
			return null;
		}
		// Index count: 13 for the fill, 14 for the border and 2 more when both exist, e.g. 13 + 2
		// + 14 = 29.
		aIndex = new uint[(bFillPositionDefined ? 6 * 2 + 1 : 0)
			+ (bFillPositionDefined && 0f < borderWidth ? 2 : 0)
			+ (0f < borderWidth ? 6 * 2 + 2 : 0)];
		UInt32 vIndex = 0;
		int i = 0; //i is index of index-array.
		if (bFillPositionDefined)
		{
			rv[0] = new FastColored2DVertexDirectX(0, 0, c1);
			rv[1] = new FastColored2DVertexDirectX(rx, 0, cTopLeft);
			rv[2] = new FastColored2DVertexDirectX(i_rx, -ry, cTopRight);
			rv[3] = new FastColored2DVertexDirectX(-i_rx, -ry, cTop);
			rv[4] = new FastColored2DVertexDirectX(-rx, 0, cBottom);
			rv[5] = new FastColored2DVertexDirectX(-i_rx, ry, cBottomLeft);
			rv[6] = new FastColored2DVertexDirectX(i_rx, ry, cBottomRight);
			vIndex = 7;
			// As a triangle strip, this sequence alternates the center 0 with the rim points; the
			// triangles that repeat vertex 0 have no area, so the visible ones are the six wedges
			// from the center, closing back at vertex 1.
			aIndex[i++] = 0;
			aIndex[i++] = 1;
			aIndex[i++] = 2;
			aIndex[i++] = 0;
			aIndex[i++] = 3;
			aIndex[i++] = 0;
			aIndex[i++] = 4;
			aIndex[i++] = 0;
			aIndex[i++] = 5;
			aIndex[i++] = 0;
			aIndex[i++] = 6;
			aIndex[i++] = 0;
			aIndex[i++] = 1;
		}
		if (0f < borderWidth)
		{
			// border_ry is a quarter of the height and goes with the other sizes into the helper
			// that computes the extra border points.
			float border_ry = height / 4f;
			PointFloat topRightPointRound;
			PointFloat rightPointRound;
			RenderingEngine.RenderingEngineBase.CalculateTopRightAndRightPositionsForHexagonShape(width, height, borderWidth, rx,
			i_rx, ry, border_ry, out topRightPointRound, out rightPointRound);
			int cBorder = colorBorder;

			// The twelve border vertices are the six hexagon corners plus six points from the
			// helper, mirrored by sign through the X and Y axes; they start at vIndex, so they
			// follow the fill vertices when a fill exists.
			rv[(int)(vIndex + 0)] = new FastColored2DVertexDirectX(rightPointRound.X, 0, cBorder);
			rv[(int)(vIndex + 1)] = new FastColored2DVertexDirectX(rx, 0, cBorder);
			rv[(int)(vIndex + 2)] = new FastColored2DVertexDirectX(i_rx, -ry, cBorder);
			rv[(int)(vIndex + 3)] = new FastColored2DVertexDirectX(topRightPointRound.X, topRightPointRound.Y, cBorder);
			rv[(int)(vIndex + 4)] = new FastColored2DVertexDirectX(-i_rx, -ry, cBorder);
			rv[(int)(vIndex + 5)] = new FastColored2DVertexDirectX(-topRightPointRound.X, topRightPointRound.Y, cBorder);
			rv[(int)(vIndex + 6)] = new FastColored2DVertexDirectX(-rx, 0, cBorder);
			rv[(int)(vIndex + 7)] = new FastColored2DVertexDirectX(-rightPointRound.X, 0, cBorder);
			rv[(int)(vIndex + 8)] = new FastColored2DVertexDirectX(-i_rx, ry, cBorder);
			rv[(int)(vIndex + 9)] = new FastColored2DVertexDirectX(-topRightPointRound.X, -topRightPointRound.Y, cBorder);
			rv[(int)(vIndex + 10)] = new FastColored2DVertexDirectX(i_rx, ry, cBorder);
			rv[(int)(vIndex + 11)] = new FastColored2DVertexDirectX(topRightPointRound.X, -topRightPointRound.Y, cBorder);
			// Border indices are written from position i onward and offset by vIndex (7 with a
			// fill, 0 without).
			RenderingEngine.RenderingEngineBase.UpdateBorderIndexForHexagonShape(aIndex, vIndex, i);
		}
		RenderingEngine.RenderingEngineBase.UpdateVertexPosAndAngle(rv, center, angle);
		return rv;
	}

	/// <summary>
	/// Builds the border band of a rectangle for every center point: eight triangles (24 vertices)
	/// per point in that point's color, between outer corners at half the width and height and
	/// inner corners inset by borderWidth. For width 24, height 14 and border 2, the outer corners
	/// are (±12, ±7) and the inner ones (±10, ±5). aEdge returns the inner corners, rotated like
	/// the outer ones.
	/// </summary>
	private FastColored2DVertexDirectX[] TriangulateRectBorderList(PointFloat[] centerPoints,
		Shape shape, TextureUVBase texture, bool antialiasing,
		float width, float height, float borderWidth, float angle, out Vector2[] aEdge,
		ArgbColorArray color)
	{
		FastColored2DVertexDirectX[] rv = null;
		int nUsedCenterPointCount = centerPoints.Length;
		int nQuarterPointCount = 4;
		Vector2 yAxis = new Vector2(1.0f, -1.0f);
		aEdge = new Vector2[nQuarterPointCount];
		var rvNotColoredAndOnlyRectangle = new Vector2[nQuarterPointCount];
		rvNotColoredAndOnlyRectangle[0].X = width / 2f;
		rvNotColoredAndOnlyRectangle[0].Y = -height / 2f;
		rvNotColoredAndOnlyRectangle[1].X = width / 2f;
		rvNotColoredAndOnlyRectangle[1].Y = height / 2f;
		rvNotColoredAndOnlyRectangle[2].X = -width / 2f;
		rvNotColoredAndOnlyRectangle[2].Y = height / 2f;
		rvNotColoredAndOnlyRectangle[3].X = -width / 2f;
		rvNotColoredAndOnlyRectangle[3].Y = -height / 2f;
		aEdge[0].X = (width - (borderWidth * 2)) / 2f;
		aEdge[0].Y = -(height - (borderWidth * 2)) / 2f;
		aEdge[1].X = (width - (borderWidth * 2)) / 2f;
		aEdge[1].Y = (height - (borderWidth * 2)) / 2f;
		aEdge[2].X = -(width - (borderWidth * 2)) / 2f;
		aEdge[2].Y = (height - (borderWidth * 2)) / 2f;
		aEdge[3].X = -(width - (borderWidth * 2)) / 2f;
		aEdge[3].Y = -(height - (borderWidth * 2)) / 2f;

		// Rotation is skipped for whole turns. fSinAngle holds the cosine and fCosAngle the sine
		// of -angle, so the formulas below rotate each corner by -angle degrees.
		if (angle % 360 != 0)
		{
			float fSinAngle = (float)Math.Cos(-angle * (float)Math.PI / 180f);
			float fCosAngle = (float)Math.Sin(-angle * (float)Math.PI / 180f);
			Vector2 pt = new Vector2();
			for (int i = 0; i < nQuarterPointCount; i++)
			{
				pt.X = rvNotColoredAndOnlyRectangle[i].X * fSinAngle - rvNotColoredAndOnlyRectangle[i].Y * fCosAngle;
				pt.Y = rvNotColoredAndOnlyRectangle[i].X * fCosAngle + rvNotColoredAndOnlyRectangle[i].Y * fSinAngle;
				rvNotColoredAndOnlyRectangle[i] = pt;

				pt.X = aEdge[i].X * fSinAngle - aEdge[i].Y * fCosAngle;
				pt.Y = aEdge[i].X * fCosAngle + aEdge[i].Y * fSinAngle;
				aEdge[i] = pt;
			}
		}

		// Indices 0-3 address the outer corners and 4-7 the inner corners, in the same order.
		Vector2[] aNonColoredRectangleEdges = new Vector2[nQuarterPointCount * 2];
		int n = 0;
		for (; n < nQuarterPointCount; n++)
			aNonColoredRectangleEdges[n] = rvNotColoredAndOnlyRectangle[n];
		for (int i = 0; i < nQuarterPointCount; i++)
			aNonColoredRectangleEdges[i + 4] = aEdge[i];

		int a1 = 0;
		int a2 = 1;
		int a3 = 2;
		int a4 = 3;
		int a5 = 4;
		int a6 = 5;
		int a7 = 6;
		int a8 = 7;
		// Each group of three indices is one triangle, and each pair of triangles joins one outer
		// side to the matching inner side; e.g. (4,1,5) and (4,0,1) cover the side between corners
		// 0 and 1.
		int[] aRectangleVerticesIndices = new int[] { a5, a2, a6, a5, a1, a2, a4, a5, a8, a4, a1, a5, a4, a8, a7, a4, a7, a3, a7, a6, a2, a7, a2, a3 };
		int nPartsPerRectangle = 8;
		int nVerticesPerPart = 3;
		rv = new FastColored2DVertexDirectX[centerPoints.Length * nPartsPerRectangle * nVerticesPerPart];
		for (int i = 0, nEdges = aRectangleVerticesIndices.Length, j = 0; j < nUsedCenterPointCount; j++)
		{
			for (int k = 0; k < nEdges; k++)
			{
				rv[i].X = centerPoints[j].X + aNonColoredRectangleEdges[aRectangleVerticesIndices[k]].X;
				rv[i].Y = centerPoints[j].Y + aNonColoredRectangleEdges[aRectangleVerticesIndices[k]].Y;
				rv[i].Color = color[j];
				i++;
			}
		}
		return rv;
	}

	/// <summary>
	/// Scales the unit square corners (±1, ±1) to half the width and height, rotates them by
	/// -angle, and hands them to the TriangulateRectListInner overload for coloring and the
	/// per-point copy. With width 20, height 10 and angle 0, the corners are (10,-5), (10,5),
	/// (-10,5) and (-10,-5).
	/// </summary>
	private FastColored2DVertexDirectX[] TriangulateRectList(PointFloat[] centerPoints,
		Shape shape, TextureUVBase texture, bool antialiasing,
		float width, float height, float borderWidth, float angle,
		ArgbColorArray color1, ArgbColorArray color2, GradientFillPoint gradientFill, Direction gradientDirection)
	{
		// Create transcoded rectangle Vector2 array.
		int nQuarterPointCount = 4;
		Vector2 yAxis = new Vector2(1.0f, -1.0f);
		// The product scaling * rotation applies the scaling first, so the rotation turns the
		// already sized rectangle.
		Matrix scaling = Matrix.Scaling(width / 2f, height / 2f, 0);
		Matrix rotation = Matrix.RotationZ(-angle * (float)Math.PI / 180f);
		var rvNotColoredAndOnlyRectangle = new Vector2[nQuarterPointCount];
		rvNotColoredAndOnlyRectangle[0].X = 1f;
		rvNotColoredAndOnlyRectangle[0].Y = -1f;
		rvNotColoredAndOnlyRectangle[1].X = 1f;
		rvNotColoredAndOnlyRectangle[1].Y = 1f;
		rvNotColoredAndOnlyRectangle[2].X = -1f;
		rvNotColoredAndOnlyRectangle[2].Y = 1f;
		rvNotColoredAndOnlyRectangle[3].X = -1f;
		rvNotColoredAndOnlyRectangle[3].Y = -1f;
		for (int i = 0; i < 4; i++)
		{
			rvNotColoredAndOnlyRectangle[i] = Vector2.TransformCoordinate(rvNotColoredAndOnlyRectangle[i], scaling * rotation);
		}

		return this.TriangulateRectListInner(centerPoints, color1, color2, gradientFill, gradientDirection, rvNotColoredAndOnlyRectangle);
	}

	/// <summary>
	/// Builds the border band of a triangle for each center point: six triangles (18 vertices) per
	/// point, all in that point's color. The band lies between an outer equilateral triangle and an
	/// inner one whose width and height are each reduced by twice borderWidth. The inner triangle
	/// is returned in edge so the fill can be built to it.
	/// </summary>
	private FastColored2DVertexDirectX[] TriangulateTriangleList(PointFloat[] centerPoints,
		Shape shape, TextureUVBase texture, bool antialiasing,
		float width, float height, float borderWidth, float angle, out Vector2[] edge,
		ArgbColorArray color1)
	{
		int nTriangleUsedPoints = 3;
		// Create transcoded triangle point array.
		ArgbColorArray color = color1;
		Vector2 yAxis = new Vector2(0f, -1f);
		// Both triangles are sized by the factor 2/π (about 0.637) times the width or height, e.g.
		// width 30 gives a horizontal scale of about 19.1.
		float fScale = 2f / 3.14159274F;
		Matrix scaling = Matrix.Scaling(width * fScale, height * fScale, 0);
		Matrix scalingBorder = Matrix.Scaling((width - (borderWidth * 2)) * fScale, (height - (borderWidth * 2)) * fScale, 0);
		Matrix rotation = Matrix.RotationZ(-angle * (float)Math.PI / 180f);
		var rvNotColoredAndOnlyTriangle = new Vector2[nTriangleUsedPoints];
		var rvNotColoredAndOnlyTriangle2 = new Vector2[nTriangleUsedPoints];
		for (int i = 0; i < nTriangleUsedPoints; i++)
		{
			// Starting from (0, -1), the vertices are rotated by 0°, 120° and 240°, giving an
			// equilateral triangle centered on the origin.
			Matrix rotation2 = Matrix.RotationZ(i * 2f * (float)Math.PI / nTriangleUsedPoints);
			rvNotColoredAndOnlyTriangle[i] = Vector2.TransformCoordinate(yAxis, rotation2);
			rvNotColoredAndOnlyTriangle[i] = Vector2.TransformCoordinate(rvNotColoredAndOnlyTriangle[i], scaling * rotation);
			rvNotColoredAndOnlyTriangle2[i] = Vector2.TransformCoordinate(yAxis, rotation2);
			rvNotColoredAndOnlyTriangle2[i] = Vector2.TransformCoordinate(rvNotColoredAndOnlyTriangle2[i], scalingBorder * rotation);
		}
		edge = rvNotColoredAndOnlyTriangle2;
		int nCenterPoints = centerPoints.Length;
		int i2 = 0;
		var rv = new FastColored2DVertexDirectX[nCenterPoints * 6 * 3];
		for (int i = 0; i < nCenterPoints; i++)
		{
			// The band is covered by pairs of triangles between outer (o) and inner (i) vertices:
			// o0-i1-i0 and o0-o1-i1, then o0-i0-i2 and o0-i2-o2, then i2-i1-o1 and i2-o1-o2.
			rv[i2].X = centerPoints[i].X + rvNotColoredAndOnlyTriangle[0].X;
			rv[i2].Y = centerPoints[i].Y + rvNotColoredAndOnlyTriangle[0].Y;
			rv[i2++].Color = color[i];

			rv[i2].X = centerPoints[i].X + rvNotColoredAndOnlyTriangle2[1].X;
			rv[i2].Y = centerPoints[i].Y + rvNotColoredAndOnlyTriangle2[1].Y;
			rv[i2++].Color = color[i];

			rv[i2].X = centerPoints[i].X + rvNotColoredAndOnlyTriangle2[0].X;
			rv[i2].Y = centerPoints[i].Y + rvNotColoredAndOnlyTriangle2[0].Y;
			rv[i2++].Color = color[i];

			rv[i2].X = centerPoints[i].X + rvNotColoredAndOnlyTriangle[0].X;
			rv[i2].Y = centerPoints[i].Y + rvNotColoredAndOnlyTriangle[0].Y;
			rv[i2++].Color = color[i];

			rv[i2].X = centerPoints[i].X + rvNotColoredAndOnlyTriangle[1].X;
			rv[i2].Y = centerPoints[i].Y + rvNotColoredAndOnlyTriangle[1].Y;
			rv[i2++].Color = color[i];

			rv[i2].X = centerPoints[i].X + rvNotColoredAndOnlyTriangle2[1].X;
			rv[i2].Y = centerPoints[i].Y + rvNotColoredAndOnlyTriangle2[1].Y;
			rv[i2++].Color = color[i];

			rv[i2].X = centerPoints[i].X + rvNotColoredAndOnlyTriangle[0].X;
			rv[i2].Y = centerPoints[i].Y + rvNotColoredAndOnlyTriangle[0].Y;
			rv[i2++].Color = color[i];

			rv[i2].X = centerPoints[i].X + rvNotColoredAndOnlyTriangle2[0].X;
			rv[i2].Y = centerPoints[i].Y + rvNotColoredAndOnlyTriangle2[0].Y;
			rv[i2++].Color = color[i];

			rv[i2].X = centerPoints[i].X + rvNotColoredAndOnlyTriangle2[2].X;
			rv[i2].Y = centerPoints[i].Y + rvNotColoredAndOnlyTriangle2[2].Y;
			rv[i2++].Color = color[i];

			rv[i2].X = centerPoints[i].X + rvNotColoredAndOnlyTriangle[0].X;
			rv[i2].Y = centerPoints[i].Y + rvNotColoredAndOnlyTriangle[0].Y;
			rv[i2++].Color = color[i];

			rv[i2].X = centerPoints[i].X + rvNotColoredAndOnlyTriangle2[2].X;
			rv[i2].Y = centerPoints[i].Y + rvNotColoredAndOnlyTriangle2[2].Y;
			rv[i2++].Color = color[i];

			rv[i2].X = centerPoints[i].X + rvNotColoredAndOnlyTriangle[2].X;
			rv[i2].Y = centerPoints[i].Y + rvNotColoredAndOnlyTriangle[2].Y;
			rv[i2++].Color = color[i];

			rv[i2].X = centerPoints[i].X + rvNotColoredAndOnlyTriangle2[2].X;
			rv[i2].Y = centerPoints[i].Y + rvNotColoredAndOnlyTriangle2[2].Y;
			rv[i2++].Color = color[i];

			rv[i2].X = centerPoints[i].X + rvNotColoredAndOnlyTriangle2[1].X;
			rv[i2].Y = centerPoints[i].Y + rvNotColoredAndOnlyTriangle2[1].Y;
			rv[i2++].Color = color[i];

			rv[i2].X = centerPoints[i].X + rvNotColoredAndOnlyTriangle[1].X;
			rv[i2].Y = centerPoints[i].Y + rvNotColoredAndOnlyTriangle[1].Y;
			rv[i2++].Color = color[i];

			rv[i2].X = centerPoints[i].X + rvNotColoredAndOnlyTriangle2[2].X;
			rv[i2].Y = centerPoints[i].Y + rvNotColoredAndOnlyTriangle2[2].Y;
			rv[i2++].Color = color[i];

			rv[i2].X = centerPoints[i].X + rvNotColoredAndOnlyTriangle[1].X;
			rv[i2].Y = centerPoints[i].Y + rvNotColoredAndOnlyTriangle[1].Y;
			rv[i2++].Color = color[i];

			rv[i2].X = centerPoints[i].X + rvNotColoredAndOnlyTriangle[2].X;
			rv[i2].Y = centerPoints[i].Y + rvNotColoredAndOnlyTriangle[2].Y;
			rv[i2++].Color = color[i];
		}
		return rv;
	}

	#endregion Methods

} // Class RenderingEngine9

} // Namespace ElvaRo.RenderingEngine9
