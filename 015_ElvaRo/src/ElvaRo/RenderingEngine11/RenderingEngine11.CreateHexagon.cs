/*
 * Builds vertex data for Direct3D 11 draws: filled or bordered rectangle lists, a rounded cylinder
 * mesh, and per-point marker shapes including a hexagon. Each builder fills a vertex array, and
 * for the hexagon also an index array. It then stores the array with its primitive topology,
 * stride and vector source in a DrawData11 or ColoredDrawData11. MakeShapeListDrawData builds a
 * single shape around the origin and repeats it once per center point through instance positions,
 * calling CreateHexagon for hexagons. Rectangles and the cylinder instead carry final coordinates
 * directly in their vertices.
 */
namespace ElvaRo.RenderingEngine11
{
	using System;
	using SharpDX;
	using SharpDX.Direct3D;
	using SharpDX.Direct3D11;
	using SharpDX.DXGI;
	using SharpDX.D3DCompiler;
	using RenderingDefinitions;
	using WPF.Charting;
	using WPF;		// PerformanceCounter
	using ElvaRo.RenderingEngine;
	using ElvaRo.RenderingEngine.DebugVectorObjects;		// VectorObject, VectorObjectPoints,...

	internal partial class RenderingEngine11 : ElvaRo.RenderingEngine.RenderingEngineBase, IDebugRE
	{
		/// <summary>
		/// Turns every rectangle into two fill triangles plus, when borderWidth is positive, four
		/// border bands of two triangles each, all in one non-indexed triangle list. Rectangles
		/// with zero width or height are skipped, so the result is null when none remain.
		/// </summary>
		public override DrawData MakeRectListDrawData(RectangleRD[] rectangles, ColorRD color, ColorRD colorGradient, Direction gradientDirection, float borderWidth, ColorRD borderColor)
		{
			int rectCount = rectangles.Length;
			// Capacity assumes every rectangle is drawn; for example 3 rectangles with a border
			// need 3*6 + 3*24 = 90 slots, and skipped rectangles leave unused slots that are
			// trimmed later.
			int vertexCapacity = rectCount * 2 * 3;		// two triangles per rectangle
			bool drawBorder = false;
			if (borderWidth > 0)
			{
				drawBorder = true;
				vertexCapacity += rectCount * 4 * 2 * 3;	// four border bands, two triangles each
			}
			Vector2ColorInt[] av2ci = new Vector2ColorInt[vertexCapacity];

			// With Direction.None the gradient color is replaced by the main color below, so all
			// four corners match and the fill is flat.
			int iColor = color.ToArgb();
			int iColorGradient = colorGradient.ToArgb();
			if (gradientDirection == Direction.None)
				iColorGradient = iColor;

			// Default corner layout puts the main color on top and the gradient color at the
			// bottom; Up swaps the two, and Right/Horizontal and Left shade across the width
			// instead. Any other direction keeps the default.
			int iColorTopLeft = iColor;
			int iColorBottomLeft = iColorGradient;
			int iColorTopRight = iColor;
			int iColorBottomRight = iColorGradient;
			if (gradientDirection == Direction.Up)
			{
				iColorTopLeft = iColorGradient;
				iColorBottomLeft = iColor;
				iColorTopRight = iColorGradient;
				iColorBottomRight = iColor;
			}
			else if (gradientDirection == Direction.Right || gradientDirection == Direction.Horizontal)
			{
				iColorTopLeft = iColor;
				iColorBottomLeft = iColor;
				iColorTopRight = iColorGradient;
				iColorBottomRight = iColorGradient;
			}
			else if (gradientDirection == Direction.Left)
			{
				iColorTopLeft = iColorGradient;
				iColorBottomLeft = iColorGradient;
				iColorTopRight = iColor;
				iColorBottomRight = iColor;
			}

			int vertexIndex = 0;
			for (int rectIndex = 0; rectIndex < rectCount; rectIndex++)
			{
				RectangleRD rect = rectangles[rectIndex];
				// Degenerate rectangles add no vertices, so vertexIndex can end below
				// vertexCapacity.
				if (rect.Width == 0 || rect.Height == 0)
					continue;

				float left = rect.X;
				float right = rect.X + rect.Width;
				float top = rect.Y;
				float bottom = rect.Y + rect.Height;

				// Both triangles share the top-right and bottom-left corners: (TL, TR, BL) and
				// (TR, BR, BL).
				av2ci[vertexIndex++] = new Vector2ColorInt(left, top, iColorTopLeft);
				av2ci[vertexIndex++] = new Vector2ColorInt(right, top, iColorTopRight);
				av2ci[vertexIndex++] = new Vector2ColorInt(left, bottom, iColorBottomLeft);
				av2ci[vertexIndex++] = new Vector2ColorInt(right, top, iColorTopRight);
				av2ci[vertexIndex++] = new Vector2ColorInt(right, bottom, iColorBottomRight);
				av2ci[vertexIndex++] = new Vector2ColorInt(left, bottom, iColorBottomLeft);

				// Border bands lie inside the rectangle and follow the fill in the same list, so
				// they are drawn over the fill's outer edge.
				if (drawBorder)
				{
					int iColorBorder = borderColor.ToArgb();

					// top band
					av2ci[vertexIndex++] = new Vector2ColorInt(left, top, iColorBorder);
					av2ci[vertexIndex++] = new Vector2ColorInt(right, top, iColorBorder);
					av2ci[vertexIndex++] = new Vector2ColorInt(left, top + borderWidth, iColorBorder);
					av2ci[vertexIndex++] = new Vector2ColorInt(right, top, iColorBorder);
					av2ci[vertexIndex++] = new Vector2ColorInt(right, top + borderWidth, iColorBorder);
					av2ci[vertexIndex++] = new Vector2ColorInt(left, top + borderWidth, iColorBorder);

					// bottom band
					av2ci[vertexIndex++] = new Vector2ColorInt(left, bottom - borderWidth, iColorBorder);
					av2ci[vertexIndex++] = new Vector2ColorInt(right, bottom - borderWidth, iColorBorder);
					av2ci[vertexIndex++] = new Vector2ColorInt(left, bottom, iColorBorder);
					av2ci[vertexIndex++] = new Vector2ColorInt(right, bottom - borderWidth, iColorBorder);
					av2ci[vertexIndex++] = new Vector2ColorInt(right, bottom, iColorBorder);
					av2ci[vertexIndex++] = new Vector2ColorInt(left, bottom, iColorBorder);

					// left band
					av2ci[vertexIndex++] = new Vector2ColorInt(left, top + borderWidth, iColorBorder);
					av2ci[vertexIndex++] = new Vector2ColorInt(left + borderWidth, top + borderWidth, iColorBorder);
					av2ci[vertexIndex++] = new Vector2ColorInt(left, bottom - borderWidth, iColorBorder);
					av2ci[vertexIndex++] = new Vector2ColorInt(left + borderWidth, top + borderWidth, iColorBorder);
					av2ci[vertexIndex++] = new Vector2ColorInt(left + borderWidth, bottom - borderWidth, iColorBorder);
					av2ci[vertexIndex++] = new Vector2ColorInt(left, bottom - borderWidth, iColorBorder);

					// right band
					av2ci[vertexIndex++] = new Vector2ColorInt(right - borderWidth, top + borderWidth, iColorBorder);
					av2ci[vertexIndex++] = new Vector2ColorInt(right, top + borderWidth, iColorBorder);
					av2ci[vertexIndex++] = new Vector2ColorInt(right - borderWidth, bottom - borderWidth, iColorBorder);
					av2ci[vertexIndex++] = new Vector2ColorInt(right, top + borderWidth, iColorBorder);
					av2ci[vertexIndex++] = new Vector2ColorInt(right, bottom - borderWidth, iColorBorder);
					av2ci[vertexIndex++] = new Vector2ColorInt(right - borderWidth, bottom - borderWidth, iColorBorder);
				}
			}

			// No vertices means every rectangle was degenerate, and the caller receives null
			// instead of an empty buffer.
			if (vertexIndex == 0)
				return null;

			// Shrinks the array to the vertices actually written so VertexCount and the array
			// length agree.
			if (av2ci.Length != vertexIndex)
				Array.Resize(ref av2ci, vertexIndex);

			DrawData11 drawData = new DrawData11(this);
			drawData.PrimitiveTopology = PrimitiveTopology.TriangleList;
			drawData.V2CI = av2ci;
			drawData.VertexCount = vertexIndex;
			// 12 bytes per vertex: two floats for position and one int for the ARGB color.
			drawData.VertexStride = 12;
			drawData.CurrentVectorSource = DrawData11.VectorSource.V2CI;
			UpdateVertexBuffer(ref drawData, false);
			return drawData;
		}

		/// <summary>
		/// Builds a cylinder with rounded top and bottom edges as a non-indexed triangle list. A 2D
		/// profile (bottom center, lower corner arc, upper corner arc, top center) is drawn in the
		/// XY plane, rotated about Y into sectorCount rings, and neighbouring rings are joined by
		/// quads, with a triangle at each cap per sector.
		/// </summary>
		public override DrawData MakeRoundedCylinderDrawData3D(float radius, float height, float cornerRadius, int sectorCount, int roundCount, SharpDX.Vector3 center, ColorRD color)
		{
			int iColor = color.ToArgb();
			// The corner radius is clamped first to the cylinder radius and then to half the
			// height, so the two arcs can never cross; roundCount is raised to at least 1 so
			// roundStep stays finite.
			if (radius < cornerRadius)
				cornerRadius = radius;
			if (roundCount < 1)
				roundCount = 1;

			float bottomY = center.Y - height / 2f;
			float topY = center.Y + height / 2f;
			if ((topY - bottomY) / 2f < cornerRadius)
				cornerRadius = (topY - bottomY) / 2f;

			float lowerArcCenterY = bottomY + cornerRadius;
			float upperArcCenterY = topY - cornerRadius;
			float centerX = center.X;
			float centerZ = center.Z;
			// sectorStep splits a full turn into sectorCount slices and roundStep splits a quarter
			// turn into roundCount steps; with roundCount 2, roundStep is PI/4.
			double sectorStep = Math.PI / sectorCount * 2.0;
			double roundStep = Math.PI / roundCount / 2.0;

			// profile: bottom center, lower arc, upper arc, top center
			int profileCount = 1 + (roundCount + 1) * 2 + 1;
			// profileCount is 2*roundCount + 4: one point per cap center and roundCount+1 points
			// on each arc, so roundCount 1 gives 6 profile points.
			SharpDX.Vector3[] profile = new SharpDX.Vector3[profileCount];
			profile[0] = new SharpDX.Vector3(0, bottomY, 0);
			profile[profileCount - 1] = new SharpDX.Vector3(0, topY, 0);

			int profileIndex = 1;
			// The lower arc starts at 1.5*PI, the lowest point of the corner circle, at x =
			// radius-cornerRadius and y = bottomY. It climbs by roundStep toward the outer wall.
			double arcAngle = Math.PI * 1.5;
			for (int step = 0; step <= roundCount; step++)
			{
				// The last step is set exactly to the end angle instead of the accumulated sum, so
				// rounding in the repeated additions cannot leave the arc short of the wall.
				if (step == roundCount)
					arcAngle = 0;
				profile[profileIndex++] = new SharpDX.Vector3(
					radius - cornerRadius + (float)(Math.Cos(arcAngle) * cornerRadius),
					lowerArcCenterY + (float)(Math.Sin(arcAngle) * cornerRadius),
					0);
				arcAngle += roundStep;
			}
			// The upper arc starts at angle 0, the point at full radius at upperArcCenterY, and
			// curves inward toward the top; its last step is again forced to the end constant.
			arcAngle = 0;
			for (int step = 0; step <= roundCount; step++)
			{
				if (step == roundCount)
					arcAngle = PI_Per2Double;
				profile[profileIndex++] = new SharpDX.Vector3(
					radius - cornerRadius + (float)(Math.Cos(arcAngle) * cornerRadius),
					upperArcCenterY + (float)(Math.Sin(arcAngle) * cornerRadius),
					0);
				arcAngle += roundStep;
			}

			double ringAngle = 0;
			SharpDX.Vector3[] nextRing = new SharpDX.Vector3[profileCount];
			SharpDX.Vector3[] currentRing = new SharpDX.Vector3[profileCount];
			SharpDX.Matrix rotation = SharpDX.Matrix.RotationY((float)ringAngle);
			// Each ring is the whole profile rotated about the Y axis; the first ring at angle 0
			// equals the profile itself.
			SharpDX.Vector3.TransformCoordinate(profile, ref rotation, currentRing);

			// Per sector: 3 bottom-cap vertices, 6 for each of the 2*roundCount+1 quads, and 3
			// top-cap vertices, giving 12*roundCount + 12; this matches the vertices written in
			// the loop.
			Vector3Normal3ColorInt[] vertices = new Vector3Normal3ColorInt[sectorCount * (roundCount * 2 * 6 + 6 + 6)];
			int vertexIndex = 0;
			int topCenterIndex = profileCount - 1;
			int lastQuad = 2 * roundCount + 1;

			// two triangles per quad between the current and the next ring
			bool[] quadCornerOnNextRing = { false, true, false, false, true, true };
			// Corners 0..5 give the two triangles (cur q, next q, cur q+1) and (cur q+1, next q,
			// next q+1); quads run from profile point 1 to topCenterIndex-1, between the two cap
			// centers.
			int[] quadCornerOffset = { 0, 0, 1, 1, 0, 1 };

			// X and Z get the center offset after rotation because the profile is built around the
			// Y axis; Y is not offset because bottomY and topY already include center.Y.
			for (int sector = 0; sector < sectorCount; sector++)
			{
				// The rotation angle is computed from the running ringAngle rather than by
				// multiplying a fixed matrix, so each ring is placed from the start angle without
				// accumulating matrix error.
				rotation = SharpDX.Matrix.RotationY((float)(ringAngle + sectorStep));
				SharpDX.Vector3.TransformCoordinate(profile, ref rotation, nextRing);

				// bottom cap
				vertices[vertexIndex].Position.X = currentRing[0].X + centerX;
				// The bottom-cap triangle joins the bottom center, which lies on the axis and is
				// unchanged by rotation, to the first profile point of the next and current rings.
				vertices[vertexIndex].Position.Y = currentRing[0].Y;
				vertices[vertexIndex].Position.Z = currentRing[0].Z + centerZ;
				vertices[vertexIndex++].Color = iColor;
				vertices[vertexIndex].Position.X = nextRing[1].X + centerX;
				vertices[vertexIndex].Position.Y = nextRing[1].Y;
				vertices[vertexIndex].Position.Z = nextRing[1].Z + centerZ;
				vertices[vertexIndex++].Color = iColor;
				vertices[vertexIndex].Position.X = currentRing[1].X + centerX;
				vertices[vertexIndex].Position.Y = currentRing[1].Y;
				vertices[vertexIndex].Position.Z = currentRing[1].Z + centerZ;
				vertices[vertexIndex++].Color = iColor;

				// lower arc, side wall and upper arc
				for (int quad = 1; quad <= lastQuad; quad++)
				{
					for (int corner = 0; corner < 6; corner++)
					{
						SharpDX.Vector3 source = (quadCornerOnNextRing[corner] ? nextRing : currentRing)[quad + quadCornerOffset[corner]];
						vertices[vertexIndex].Position.X = source.X + centerX;
						vertices[vertexIndex].Position.Y = source.Y;
						vertices[vertexIndex].Position.Z = source.Z + centerZ;
						vertices[vertexIndex++].Color = iColor;
					}
				}

				// top cap
				vertices[vertexIndex].Position.X = currentRing[topCenterIndex].X + centerX;
				vertices[vertexIndex].Position.Y = currentRing[topCenterIndex].Y;
				vertices[vertexIndex].Position.Z = currentRing[topCenterIndex].Z + centerZ;
				vertices[vertexIndex++].Color = iColor;
				// The top cap lists current before next, while the bottom cap lists next before
				// current, so the two caps face opposite ways.
				vertices[vertexIndex].Position.X = currentRing[topCenterIndex - 1].X + centerX;
				vertices[vertexIndex].Position.Y = currentRing[topCenterIndex - 1].Y;
				vertices[vertexIndex].Position.Z = currentRing[topCenterIndex - 1].Z + centerZ;
				vertices[vertexIndex++].Color = iColor;
				vertices[vertexIndex].Position.X = nextRing[topCenterIndex - 1].X + centerX;
				vertices[vertexIndex].Position.Y = nextRing[topCenterIndex - 1].Y;
				vertices[vertexIndex].Position.Z = nextRing[topCenterIndex - 1].Z + centerZ;
				vertices[vertexIndex++].Color = iColor;

				// The swap reuses the old buffer for the next rotation, so each ring is
				// transformed only once and no array is allocated inside the loop.
				SharpDX.Vector3[] swap = currentRing;
				currentRing = nextRing;
				nextRing = swap;
				ringAngle += sectorStep;
			}

			DrawData11 drawData = new DrawData11(this);
			drawData.PrimitiveTopology = PrimitiveTopology.TriangleList;
			drawData.V3NCI = vertices;
			drawData.VertexCount = vertexIndex;
			// 28 bytes per vertex: three floats for position, three floats for normal and one int
			// for the color.
			drawData.VertexStride = 28;
			drawData.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
			// Normals are not written in the loop; the finished triangle list is passed to
			// CalculateNormalsForNonIndexedTriangles here.
			CalculateNormalsForNonIndexedTriangles<Vector3Normal3ColorInt>(drawData.V3NCI, true, drawData.PrimitiveTopology == PrimitiveTopology.TriangleList);
			return drawData;
		}

		/// <summary>
		/// Builds or refills ref_dd with the geometry for one marker shape, repeated at every
		/// center point. There are three paths: a textured quad for bitmaps, a point list for tiny
		/// or forced dots, and per-shape triangles or lines built around the origin and drawn once
		/// per center point as an instance.
		/// </summary>
		public override void MakeShapeListDrawData(ref DrawData ref_dd, PointFloat[] centerPoints, PointShapeData psd, bool allowDotData, bool forceDotData, int[] iColors = null, PointColoringTarget colorsSelector = PointColoringTarget.Off)
		{
			bool usePointColors = colorsSelector != PointColoringTarget.Off && iColors != null && iColors.Length != 0;
			// With no center points there is nothing to draw, so the existing draw data is
			// disposed and the reference is cleared.
			if (centerPoints == null || centerPoints.Length < 1)
			{
				DrawData.DisposeAndNull(ref ref_dd);
				return;
			}

			Shape shape = psd.shape;
			int textureID = psd.textureID;
			bool antialiasing = psd.antialiasing;
			float width = psd.width;
			float height = psd.height;
			float angle = psd.angle;
			float borderWidth = psd.borderWidth;
			int iColor1 = psd.color1;
			int iColor2 = psd.color2;
			int iColor3 = psd.color3;
			int iColorBitmapTint = psd.colorBitmapTint;
			int iColorBorder = psd.colorBorder;
			GradientFillPoint gradientFillPoint = psd.gradientFillPoint;
			Direction gradientDirection = psd.gradientDirection;
			float bodyThickness = psd.bodyThickness;

			DrawData11 drawData = null;
			if (usePointColors)
			{
				// the color that is replaced per point by the shader
				int iColorMarker = 66051;
				int iColorMarkerReplacement = 66050;
				// Any shape color that already equals the marker is moved to the replacement
				// value. After that, only the slot chosen by colorsSelector carries the marker, so
				// the per-point colors land only on that part.
				if (colorsSelector != PointColoringTarget.Off)
				{
					if (iColor1 == iColorMarker) iColor1 = iColorMarkerReplacement;
					if (iColor2 == iColorMarker) iColor2 = iColorMarkerReplacement;
					if (iColor3 == iColorMarker) iColor3 = iColorMarkerReplacement;
					if (iColorBorder == iColorMarker) iColorBorder = iColorMarkerReplacement;
					if (colorsSelector == PointColoringTarget.Color1) iColor1 = iColorMarker;
					if (colorsSelector == PointColoringTarget.Color2) iColor2 = iColorMarker;
					if (colorsSelector == PointColoringTarget.Color3) iColor3 = iColorMarker;
					if (colorsSelector == PointColoringTarget.BorderColor) iColorBorder = iColorMarker;
				}

				ColoredDrawData11 coloredDrawData;
				// Existing draw data of the matching type is reused and marked dirty. Other
				// existing draw data is disposed before a new object replaces it, so the caller's
				// reference always ends up owning exactly one object.
				if (ref_dd is ColoredDrawData11)
				{
					coloredDrawData = ref_dd as ColoredDrawData11;
					drawData = coloredDrawData;
					drawData.MarkVertexDataDirty();
				}
				else
				{
					if (ref_dd != null)
						((IDisposable)ref_dd).Dispose();
					coloredDrawData = new ColoredDrawData11(this);
					drawData = coloredDrawData;
					ref_dd = coloredDrawData;
				}
				coloredDrawData.Colors = iColors;
			}
			else
			{
				if (ref_dd is DrawData11)
				{
					drawData = ref_dd as DrawData11;
					drawData.MarkVertexDataDirty();
				}
				else
				{
					if (ref_dd != null)
						((IDisposable)ref_dd).Dispose();
					ref_dd = drawData = new DrawData11(this);
				}
			}

			// The texture is looked up for every shape because the rectangle, circle and triangle
			// builders also take it.
			TextureUV texture = m_TextureUVContainer.GetItem(textureID) as TextureUV;
			if (shape == Shape.Bitmap)
			{
				drawData.PrimitiveTopology = PrimitiveTopology.TriangleList;
				drawData.TV2 = TriangulateTexturedRectList(new PointFloat(0, 0), width, height, borderWidth, angle, iColorBitmapTint);
				// The texture reference changes only when a valid, different id is given. The old
				// id is released and the new one gets one added reference, so each draw data holds
				// a single reference to its texture.
				if (textureID >= 0 && drawData.TextureID != textureID)
				{
					m_TextureUVContainer.DisposeItem(drawData.TextureID);
					drawData.TextureID = textureID;
					m_TextureUVContainer.AddRef(textureID, 1);
				}
				drawData.VertexCount = drawData.TV2.Length;
				drawData.VertexStride = 24;
				drawData.CurrentVectorSource = DrawData11.VectorSource.TV2;
				drawData.Instance2DPos = centerPoints;
				drawData.InstanceDataDirty = true;
				drawData.InstanceCount = centerPoints.Length;
				drawData.InstanceStride = 8;
			}
			else if ((borderWidth <= 0 && width <= 1 && height <= 1 && allowDotData) || forceDotData)
			{
				// Dots are drawn as single points at their absolute positions, so instancing is
				// switched off. This path is used when there is no border, the size is at most 1
				// by 1 and dots are allowed, or whenever dots are forced.
				drawData.PrimitiveTopology = PrimitiveTopology.PointList;
				int pointCount = centerPoints.Length;
				Vector2ColorInt[] dots = new Vector2ColorInt[pointCount];
				// Per-point colors are used for dots only when Color1 is the target and there is
				// exactly one color per point; otherwise every dot gets Color1.
				bool useDotColors = colorsSelector == PointColoringTarget.Color1 && iColors != null && iColors.Length == pointCount;
				for (int pointIndex = 0; pointIndex < pointCount; pointIndex++)
				{
					dots[pointIndex].Color = useDotColors ? iColors[pointIndex] : iColor1;
					dots[pointIndex].X = centerPoints[pointIndex].X;
					dots[pointIndex].Y = centerPoints[pointIndex].Y;
				}
				drawData.V2CI = dots;
				drawData.VertexCount = dots.Length;
				drawData.VertexStride = 12;
				drawData.CurrentVectorSource = DrawData11.VectorSource.V2CI;
				drawData.Instance2DPos = null;
				drawData.InstanceCount = 0;
				drawData.VertexDataDirty = true;
			}
			else
			{
				Vector2ColorInt[] borderVertices = null;
				Vector2ColorInt[] innerVertices = null;
				// The outer size includes the border on both sides; for example width 10 with
				// borderWidth 2 gives an outer width of 14.
				float outerHeight = height + 2f * borderWidth;
				float outerWidth = width + 2f * borderWidth;
				PointFloat origin = new PointFloat(0, 0);
				drawData.PrimitiveTopology = PrimitiveTopology.TriangleList;

				switch (shape)
				{
					case Shape.Rectangle:
						if (borderWidth > 0)
						{
							SharpDX.Vector2[] innerCorners;
							// The rectangle border builder returns the inner corners, and the fill
							// is then built on those corners so the fill and the border meet
							// without a gap.
							borderVertices = TriangulateRectBorderList(origin, shape, texture, antialiasing, outerWidth, outerHeight, borderWidth, angle, out innerCorners, iColorBorder);
							innerVertices = TriangulateRectListInner(origin, iColor1, iColor2, gradientFillPoint, gradientDirection, innerCorners);
						}
						else
							innerVertices = TriangulateRectList(origin, texture, antialiasing, width, height, borderWidth, angle, iColor1, iColor2, gradientFillPoint, gradientDirection);
						break;
					case Shape.Circle:
						if (borderWidth > 0)
						{
							SharpDX.Vector2[] sectorPoints;
							borderVertices = TriangulateSector(origin, width, height, outerWidth, outerHeight, angle, iColorBorder, out sectorPoints);
						}
						innerVertices = TriangulateCircleList(origin, texture, antialiasing, width, height, borderWidth, angle, iColor1, iColor2, gradientFillPoint);
						break;
					case Shape.Cross:
						innerVertices = TriangulateCrossList(origin, width, height, borderWidth, angle, iColor1, iColor2, iColorBorder, gradientFillPoint, bodyThickness);
						break;
					case Shape.CrossAim:
						innerVertices = TriangulateCrossAimList(origin, shape, antialiasing, width, height, borderWidth, iColorBorder, angle, iColor1, iColor2, gradientFillPoint);
						break;
					case Shape.Triangle:
						if (borderWidth > 0)
						{
							SharpDX.Vector2[] trianglePoints;
							borderVertices = TriangulateTriangleList(origin, shape, (TextureUVBase)texture, antialiasing, outerWidth, outerHeight, borderWidth, angle, out trianglePoints, iColorBorder);
							innerVertices = TriangulateTriangleListInner(origin, shape, texture, antialiasing, width, height, borderWidth, angle, trianglePoints, iColor1, iColor2, gradientFillPoint, gradientDirection);
						}
						else
							innerVertices = TriangulateTriangleList(origin, shape, (TextureUVBase)texture, antialiasing, width, height, borderWidth, angle, iColor1, iColor2, gradientFillPoint, gradientDirection);
						break;
					case Shape.Flag:
					case Shape.FlagLightning:
						PointFloatColored[] flagPoints = TriangulateFlagList(origin, shape, width, height, borderWidth, angle, (ArgbColorArray)iColor1, (ArgbColorArray)iColor2, (ArgbColorArray)iColor3, (ArgbColorArray)iColorBorder, bodyThickness);
						int flagPointCount = flagPoints.Length;
						innerVertices = new Vector2ColorInt[flagPointCount];
						for (int pointIndex = 0; pointIndex < flagPointCount; pointIndex++)
						{
							innerVertices[pointIndex].X = flagPoints[pointIndex].X;
							innerVertices[pointIndex].Y = flagPoints[pointIndex].Y;
							innerVertices[pointIndex].Color = flagPoints[pointIndex].Color;
						}
						break;
					case Shape.HollowBasicActive:
						innerVertices = CreateBasicActiveCursor(origin, shape, width, height, angle, iColor1);
						break;
					case Shape.HollowBasic:
						innerVertices = CreateBasicCursor(origin, shape, width, height, angle, iColor1);
						break;
					case Shape.HollowTailedActive:
						innerVertices = CreateTailedActiveCursor(origin, shape, width, height, angle, iColor1);
						break;
					case Shape.HollowTailed:
						innerVertices = CreateTailedCursor(origin, shape, width, height, angle, iColor1);
						break;
					case Shape.HollowHarmonic:
						innerVertices = CreateHarmonicCursor(origin, shape, width, height, angle, iColor1);
						break;
					case Shape.HollowActiveSideband:
						innerVertices = CreateActiveSidebandCursor(origin, shape, width, height, angle, iColor1);
						break;
					case Shape.HollowSideband:
						innerVertices = CreateSidebandCursor(origin, shape, width, height, angle, iColor1);
						break;
					case Shape.Hexagon:
						uint[] aIndex;
						// The hexagon is the only indexed shape here; a null result, meaning
						// neither a fill nor a border to draw, disposes the draw data and ends the
						// call.
						innerVertices = CreateHexagon(origin, width, height, angle, (ColorRD)iColor1, (ColorRD)iColor2, borderWidth, (ColorRD)iColorBorder, gradientFillPoint, gradientDirection, out aIndex);
						if (innerVertices == null)
						{
							DrawData.DisposeAndNull(ref ref_dd);
							return;
						}
						drawData.Index = aIndex;
						break;
				}

				// Border vertices come first and fill vertices follow in the same array, so within
				// one draw the fill is drawn after the border.
				if (borderVertices != null)
				{
					drawData.V2CI = new Vector2ColorInt[borderVertices.Length + innerVertices.Length];
					borderVertices.CopyTo(drawData.V2CI, 0);
					innerVertices.CopyTo(drawData.V2CI, borderVertices.Length);
				}
				else
				{
					drawData.V2CI = innerVertices;
				}

				// Hollow cursor shapes are drawn as line pairs, and the hexagon as an indexed
				// strip; every other shape uses a plain triangle list.
				switch (shape)
				{
					case Shape.HollowBasicActive:
					case Shape.HollowBasic:
					case Shape.HollowTailedActive:
					case Shape.HollowTailed:
					case Shape.HollowHarmonic:
					case Shape.HollowActiveSideband:
					case Shape.HollowSideband:
						drawData.PrimitiveTopology = PrimitiveTopology.LineList;
						break;
					case Shape.Hexagon:
						drawData.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
						break;
					default:
						drawData.PrimitiveTopology = PrimitiveTopology.TriangleList;
						break;
				}

				drawData.VertexCount = drawData.V2CI.Length;
				drawData.VertexStride = 12;
				drawData.CurrentVectorSource = DrawData11.VectorSource.V2CI;
				// The shape vertices are relative to the origin, and each center point supplies
				// one instance offset of 8 bytes, so a single vertex set is drawn at every point.
				int instanceCount = centerPoints.Length;
				if (instanceCount > 0)
				{
					drawData.Instance2DPos = centerPoints;
					drawData.InstanceDataDirty = true;
					drawData.InstanceCount = instanceCount;
					drawData.InstanceStride = 8;
				}
				else
				{
					drawData.Instance2DPos = null;
					drawData.InstanceCount = 0;
				}
			}
			// Set at the end for every path so the vertex buffer is rebuilt before the next draw.
			drawData.VertexDataDirty = true;
		}

		/// <summary>
		/// Builds a hexagon with its flat edges at top and bottom. It has an optional 7-vertex
		/// gradient fill and an optional 12-vertex border ring, and it returns indices for drawing
		/// both as one triangle strip. It returns null with aIndex null when neither part is drawn.
		/// </summary>
		private Vector2ColorInt[] CreateHexagon(PointFloat center, float width, float height, float angle, ColorRD color1, ColorRD color2, 
			float borderWidth, ColorRD colorBorder, 
			GradientFillPoint gradientFillPoint, Direction gradientDirection, out uint[] aIndex)
		{
			float halfWidth = width * 0.5f;
			float widthOver4 = width * 0.25f;		// outer positions
			float halfHeight = height * 0.5f;

			int iColorIn1 = color1.Color;
			int iColorIn2 = color2.Color;

			// The four rim slots start at color2 and the others at 0. UpdateColors then writes the
			// per-vertex colors through its ref parameters according to the fill point and the
			// gradient direction.
			int iColorLeftVertix = iColorIn2;
			int iColorRightVertix = iColorLeftVertix;
			int iColorBottomRightVertix = iColorLeftVertix;
			int iColorBottomLeftVertix = iColorLeftVertix;
			int iColorTopVertix, iColorBottomVertix, iColorTopRightVertix, iColorTopLeftVertix;
			iColorTopVertix = iColorBottomVertix = iColorTopRightVertix = iColorTopLeftVertix = 0;
			UpdateColors(gradientFillPoint, gradientDirection,
				iColorIn1, iColorIn2,
				ref iColorIn1, ref iColorTopVertix, ref iColorBottomVertix, 
				ref iColorTopRightVertix, ref iColorTopLeftVertix, 
				ref iColorLeftVertix, ref iColorRightVertix, 
				ref iColorBottomRightVertix, ref iColorBottomLeftVertix);

			// A fill is drawn unless both colors have the value 0; the border is drawn only when
			// borderWidth is positive.
			bool drawInnerPart = (color1.Color != 0 || color2.Color != 0);
			// (0,0), (width/2, 0), (width/4, -height/2), (-width/4, -height/2), (-width/2, 0), (-width/4, height/2), (width/4, height/2)
			Vector2ColorInt[] av2ci = new Vector2ColorInt[(drawInnerPart ? 7 : 0) + (borderWidth > 0 ? 12 : 0)];
			// The length is 0 only when there is no fill and no border, and that case yields null.
			if (av2ci == null || av2ci.Length == 0)
			{
				aIndex = null;
				return null;
			}
			// 13 indices for the fill and 14 for the border; when both are present, 2 more are
			// reserved for the border index writer.
			aIndex = new uint[(drawInnerPart ? 13 : 0) + (drawInnerPart && borderWidth > 0 ? 2 : 0) + (borderWidth > 0 ? 14 : 0)];
			uint currentVertexIndex = 0;
			int currentIndex = 0;
			if (drawInnerPart)
			{
				av2ci[0] = new Vector2ColorInt(0, 0, iColorIn1);
				av2ci[1] = new Vector2ColorInt(halfWidth, 0, iColorTopRightVertix);
				av2ci[2] = new Vector2ColorInt(widthOver4, -halfHeight, iColorRightVertix);
				av2ci[3] = new Vector2ColorInt(-widthOver4, -halfHeight, iColorLeftVertix);
				av2ci[4] = new Vector2ColorInt(-halfWidth, 0, iColorTopVertix);
				av2ci[5] = new Vector2ColorInt(-widthOver4, halfHeight, iColorBottomLeftVertix);
				av2ci[6] = new Vector2ColorInt(widthOver4, halfHeight, iColorBottomRightVertix);
				currentVertexIndex = 7;
				// triangle strip around the center vertex
				aIndex[currentIndex++] = 0;
				// The strip alternates the center with each rim vertex: 0,1,2 covers the first
				// slice, then 2,0,3 and 3,0,4 and so on up to 6,0,1. Triangles such as 0,3,0
				// repeat the center and draw nothing, so exactly six slices are covered.
				aIndex[currentIndex++] = 1;
				aIndex[currentIndex++] = 2;
				aIndex[currentIndex++] = 0;
				aIndex[currentIndex++] = 3;
				aIndex[currentIndex++] = 0;
				aIndex[currentIndex++] = 4;
				aIndex[currentIndex++] = 0;
				aIndex[currentIndex++] = 5;
				aIndex[currentIndex++] = 0;
				aIndex[currentIndex++] = 6;
				aIndex[currentIndex++] = 0;
				aIndex[currentIndex++] = 1;
			}
			if (borderWidth > 0)
			{
				float widthOver8 = height * 0.25f;
				PointFloat topRight, right;
				CalculateTopRightAndRightPositionsForHexagonShape(width, height, borderWidth, halfWidth, widthOver4, halfHeight, widthOver8, out topRight, out right);
				int iColorBorder = colorBorder.Color;
				// Border vertices alternate between a point on the hexagon edge and the matching
				// outer point, in order around the shape; the left half mirrors the right by
				// negating X, and the lower half mirrors the upper by negating Y.
				av2ci[currentVertexIndex + 0] = new Vector2ColorInt(halfWidth, 0, iColorBorder);
				av2ci[currentVertexIndex + 1] = new Vector2ColorInt(right.X, 0, iColorBorder);
				av2ci[currentVertexIndex + 2] = new Vector2ColorInt(widthOver4, -halfHeight, iColorBorder);
				av2ci[currentVertexIndex + 3] = new Vector2ColorInt(topRight.X, topRight.Y, iColorBorder);
				av2ci[currentVertexIndex + 4] = new Vector2ColorInt(-widthOver4, -halfHeight, iColorBorder);
				av2ci[currentVertexIndex + 5] = new Vector2ColorInt(-topRight.X, topRight.Y, iColorBorder);
				av2ci[currentVertexIndex + 6] = new Vector2ColorInt(-halfWidth, 0, iColorBorder);
				av2ci[currentVertexIndex + 7] = new Vector2ColorInt(-right.X, 0, iColorBorder);
				av2ci[currentVertexIndex + 8] = new Vector2ColorInt(-widthOver4, halfHeight, iColorBorder);
				av2ci[currentVertexIndex + 9] = new Vector2ColorInt(-topRight.X, -topRight.Y, iColorBorder);
				av2ci[currentVertexIndex + 10] = new Vector2ColorInt(widthOver4, halfHeight, iColorBorder);
				av2ci[currentVertexIndex + 11] = new Vector2ColorInt(topRight.X, -topRight.Y, iColorBorder);
				// The border indices are written after the fill indices, starting at currentIndex
				// and addressing vertices from currentVertexIndex, which is 7 with a fill and 0
				// without.
				UpdateBorderIndexForHexagonShape(aIndex, currentVertexIndex, currentIndex);
			}
			// Fill and border vertices are placed and rotated in one call with the same center and
			// angle, so both parts stay aligned.
			UpdateVertexPosAndAngle(av2ci, center, angle);
			return av2ci;
		}
	}
}
