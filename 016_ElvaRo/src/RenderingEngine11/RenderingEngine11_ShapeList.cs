/*
 * Builds or refreshes the draw data for drawing one marker shape at many 2D points. The caller's
 * DrawData is reused when its type fits, and otherwise it is disposed and replaced. A bitmap shape
 * becomes one textured quad, and other shapes become one triangle or line list built around the
 * origin. In both cases centerPoints is attached as per-instance positions, so the same vertices
 * are drawn at every point. Small borderless shapes, or any non-bitmap shape when forced, instead
 * become a point list with one vertex per center. With per-point colors, a ColoredDrawData11
 * carries the color array, and exactly one of the shape's color slots is marked to take it.
 */
using ElvaRo.WPF.BindableCharting;
using SharpDX;
using SharpDX.Direct3D;
using System;

namespace ElvaRo.RenderingEngine11
{
	internal partial class RenderingEngine11
	{
		/// <summary>
		/// ref_dd is disposed and set to null when there are no points. Otherwise it ends as a
		/// DrawData11, or as a ColoredDrawData11 when per-point colors apply.
		/// </summary>
		public override void MakeShapeListDrawData(ref RenderingEngine.DrawData ref_dd, RenderingDefinitions.PointFloat[] centerPoints, RenderingDefinitions.PointShapeData psd, bool allowDotData, bool forceDotData, int[] iColors = null, PointColoringTarget colorsSelector = PointColoringTarget.Off)
		{
			// Per-point coloring needs a selector other than Off and at least one color.
			bool colored = colorsSelector != PointColoringTarget.Off && iColors != null && iColors.Length != 0;

			if(centerPoints == null || centerPoints.Length < 1)
			{
				RenderingEngine.DrawData.DisposeAndNull(ref ref_dd);
				return;
			}

			RenderingDefinitions.Shape shape = psd.shape;
			int textureID = psd.textureID;
			bool antialiasing = psd.antialiasing;
			float width = psd.width;
			float height = psd.height;
			float angle = psd.angle;
			float borderWidth = psd.borderWidth;
			int color1 = psd.color1;
			int color2 = psd.color2;
			int color3 = psd.color3;
			int colorBitmapTint = psd.colorBitmapTint;
			int colorBorder = psd.colorBorder;
			RenderingDefinitions.GradientFillPoint gradientFillPoint = psd.gradientFillPoint;
			RenderingDefinitions.Direction gradientDirection = psd.gradientDirection;
			float flagBodyWidth = psd.bodyThickness;

			DrawData11 dd11 = null;
			TextureUV texUV = null;

			if(colored)
			{
				ColoredDrawData11 cdd11 = null;
				// Any slot already equal to gradientNone is first changed to gradientSolid, and
				// then only the slot chosen by colorsSelector is set to gradientNone. For example,
				// with selector Color2 and color1 equal to gradientNone, color1 becomes
				// gradientSolid and color2 becomes gradientNone.
				const int gradientNone = 0x00010203;
				const int gradientSolid = 0x00010202;
				if(colorsSelector != PointColoringTarget.Off)
				{
					if(color1 == gradientNone)
					{
						color1 = gradientSolid;
					}
					if(color2 == gradientNone)
					{
						color2 = gradientSolid;
					}
					if (color3 == gradientNone)
					{
						color3 = gradientSolid;
					}
					if(colorBorder == gradientNone)
					{
						colorBorder = gradientSolid;
					}
					if(colorsSelector == PointColoringTarget.Color1)
					{
						color1 = gradientNone;
					}
					if(colorsSelector == PointColoringTarget.Color2)
					{
						color2 = gradientNone;
					}
					if (colorsSelector == PointColoringTarget.Color3)
					{
						color3 = gradientNone;
					}
					if(colorsSelector == PointColoringTarget.BorderColor)
					{
						colorBorder = gradientNone;
					}
				}

				// Create or reuse DrawData11
				if(ref_dd is ColoredDrawData11)
				{
					// A ColoredDrawData11 passed in is reused and marked dirty. Anything else is
					// disposed and replaced, and Colors is assigned again on every call.
					dd11 = cdd11 = ref_dd as ColoredDrawData11;
					dd11.MarkVertexDataDirty();
				}
				else
				{
					RenderingEngine.DrawData.DisposeAndNull(ref ref_dd);
					ref_dd = dd11 = cdd11 = new ColoredDrawData11(this);
				}
				cdd11.Colors = iColors;
			}
			else
			{
				// ColoredDrawData11 is assignable to DrawData11 (see the assignment above), so an
				// existing colored object also passes this test and is reused.
				if(ref_dd is DrawData11)
				{
					dd11 = ref_dd as DrawData11;
					dd11.MarkVertexDataDirty();
				}
				else
				{
					RenderingEngine.DrawData.DisposeAndNull(ref ref_dd);
					ref_dd = dd11 = new DrawData11(this);
				}
			}

			// texUV is null when the container item is not a TextureUV. It is passed on to the
			// rectangle, circle and triangle triangulators.
			texUV = m_TextureUVContainer.GetItem(textureID) as TextureUV;

			if(shape == RenderingDefinitions.Shape.Bitmap)
			{
				// One textured quad is built at the origin, and centerPoints supplies its position
				// per instance, 8 bytes each.
				dd11.PrimitiveTopology = PrimitiveTopology.TriangleList;
				dd11.TV2 = TriangulateTexturedRectList(new RenderingDefinitions.PointFloat(), width, height, borderWidth, angle, colorBitmapTint);

				// Texture
				if(textureID >= 0 && dd11.TextureID != textureID)
				{
					this.m_TextureUVContainer.DisposeItem(dd11.TextureID);
					dd11.TextureID = textureID;
					this.m_TextureUVContainer.AddRef(textureID);
				}

				// Vertex & instance 2d float3 position & vectorcolorsource
				dd11.VertexCount = dd11.TV2.Length;
				dd11.VertexStride = 20;
				dd11.CurrentVectorSource = DrawData11.VectorSource.TV2;
				dd11.Instance2DPos = centerPoints;
				dd11.InstanceDataDirty = true;
				dd11.InstanceCount = centerPoints.Length;
				dd11.InstanceStride = 8;
			}
			else if((borderWidth <= 0.0f && width <= 1.0f && height <= 1.0f && allowDotData) || forceDotData)
			{
				// Point mode covers a borderless shape no larger than 1×1 when allowDotData is
				// set, or any shape when forceDotData is set, except Bitmap, which is tested
				// first.
				dd11.PrimitiveTopology = PrimitiveTopology.PointList;

				int n = centerPoints.Length;
				Vector2ColorInt[] v2ci = new Vector2ColorInt[n];

				// Per-point colors apply here only for selector Color1 with exactly one color per
				// center. Otherwise every point gets color1 as it stands after the slot remapping
				// above.
				bool colorPoints = (colorsSelector == PointColoringTarget.Color1 && iColors != null && iColors.Length == n);
				for(int i = 0; i < n; i++)
				{
					if(colorPoints)
						v2ci[i].Color = iColors[i];
					else
						v2ci[i].Color = color1;

					v2ci[i].X = centerPoints[i].X;
					v2ci[i].Y = centerPoints[i].Y;
				}
				dd11.V2CI = v2ci;
				dd11.VertexCount = v2ci.Length;
				dd11.VertexStride = 12;
				dd11.CurrentVectorSource = DrawData11.VectorSource.V2CI;
				// Each center is its own vertex here, so instance data is cleared. That matters
				// when a reused object was previously instanced.
				dd11.Instance2DPos = null;
				dd11.InstanceCount = 0;
				dd11.VertexDataDirty = true;
				return;
			}
			else
			{
				PrimitiveTopology topology = PrimitiveTopology.TriangleList;
				Vector2ColorInt[] borderTriangles = null;
				Vector2ColorInt[] primitiveVertices = null;

				// widthb is built from height and heightb from width, and both are passed on as
				// (heightb, widthb), so the first of the pair is width + 2·borderWidth. For width
				// 10, height 6 and border 1, heightb is 12 and widthb is 8.
				float widthb = height + 2 * borderWidth;
				float heightb = width + 2 * borderWidth;
				int borderColor = colorBorder;

				// ------primary vertices------
				{
					// Triangle list

					dd11.PrimitiveTopology = topology;
					if(shape == RenderingDefinitions.Shape.Rectangle)
					{
						if(borderWidth > 0.0f)
						{
							// rectangle border & body

							Vector2[] bodyRect;
							// The border call also returns the inner rectangle through bodyRect,
							// and the body fill is built from that inner rectangle.
							borderTriangles = TriangulateRectBorderList(new RenderingDefinitions.PointFloat(), shape, texUV, antialiasing, heightb, widthb, borderWidth, angle, out bodyRect, borderColor);

							primitiveVertices = TriangulateRectListInner(new RenderingDefinitions.PointFloat(), color1, color2, gradientFillPoint, gradientDirection, bodyRect);

						}
						else
						{
							// rectangle body

							primitiveVertices = TriangulateRectList(new RenderingDefinitions.PointFloat(), texUV, antialiasing, width, height, borderWidth, angle, color1, color2, gradientFillPoint, gradientDirection);
						}
					}
					else if(shape == RenderingDefinitions.Shape.Circle)
					{
						if(borderWidth > 0.0f)
						{
							// circle border & body

							Vector2[] bodyTrapezoid;
							// The ring comes from TriangulateSector, while the body is still built
							// from width and height by TriangulateCircleList.
							borderTriangles = TriangulateSector(new RenderingDefinitions.PointFloat(), width, height, heightb, widthb, angle, colorBorder, out bodyTrapezoid);

							primitiveVertices = TriangulateCircleList(new RenderingDefinitions.PointFloat(), texUV, antialiasing, width, height, borderWidth, angle, color1, color2, gradientFillPoint);
						}
						else
						{
							// circle body

							primitiveVertices = TriangulateCircleList(new RenderingDefinitions.PointFloat(), texUV, antialiasing, width, height, borderWidth, angle, color1, color2, gradientFillPoint);
						}
					}
					else if(shape == RenderingDefinitions.Shape.Cross)
					{
						// Cross and CrossAim take colorBorder directly and produce no separate
						// border list.
						primitiveVertices = TriangulateCrossList(new RenderingDefinitions.PointFloat(), width, height, borderWidth, angle, color1, color2, colorBorder, gradientFillPoint, flagBodyWidth);
					}
					else if(shape == RenderingDefinitions.Shape.CrossAim)
					{
						primitiveVertices = TriangulateCrossAimList(new RenderingDefinitions.PointFloat(), shape, antialiasing, width, height, borderWidth, colorBorder, angle, color1, color2, gradientFillPoint);
					}
					else if(shape == RenderingDefinitions.Shape.Triangle)
					{
						if(borderWidth > 0.0f)
						{
							// triangle border & body
							Vector2[] bodyFrame;
							// As with the rectangle, the border call returns bodyFrame, which
							// defines the inner triangle that is filled.
							borderTriangles = TriangulateTriangleList(new RenderingDefinitions.PointFloat(), shape, texUV, antialiasing, heightb, widthb, borderWidth, angle, out bodyFrame, colorBorder);

							primitiveVertices = TriangulateTriangleListInner(new RenderingDefinitions.PointFloat(), shape, texUV, antialiasing, width, height, borderWidth, angle, bodyFrame, color1, color2, gradientFillPoint, gradientDirection);
						}
						else
						{
							// triangle body
							primitiveVertices = TriangulateTriangleList(new RenderingDefinitions.PointFloat(), shape, texUV, antialiasing, width, height, borderWidth, angle, color1, color2, gradientFillPoint, gradientDirection);
						}

					}
					else if(shape == RenderingDefinitions.Shape.Flag)
					{
						// Flag vertices come back as PointFloatColored and are copied field by
						// field into Vector2ColorInt.
						RenderingDefinitions.PointFloatColored[] flagBody = TriangulateFlagList(new RenderingDefinitions.PointFloat(), shape, width, height, borderWidth, angle, color1, color2, color3, colorBorder, flagBodyWidth);

						int n = flagBody.Length;
						primitiveVertices = new Vector2ColorInt[n];
						for(int i = 0; i < n; i++)
						{
							primitiveVertices[i].X = flagBody[i].X;
							primitiveVertices[i].Y = flagBody[i].Y;
							primitiveVertices[i].Color = flagBody[i].Color;
						}
					}
					else if(shape == RenderingDefinitions.Shape.FlagLightning)
					{
						RenderingDefinitions.PointFloatColored[] flagBody = TriangulateFlagList(new RenderingDefinitions.PointFloat(), shape, width, height, borderWidth, angle, color1, color2, color3, colorBorder, flagBodyWidth);

						int n = flagBody.Length;
						primitiveVertices = new Vector2ColorInt[n];
						for(int i = 0; i < n; i++)
						{
							primitiveVertices[i].X = flagBody[i].X;
							primitiveVertices[i].Y = flagBody[i].Y;
							primitiveVertices[i].Color = flagBody[i].Color;
						}
					}

					//------------Cursors------------
					//-------------------------------
					else if(shape == RenderingDefinitions.Shape.None_Active)
					{
						// Cursor shapes pass only color1 and produce vertex pairs, which are drawn
						// as a line list below.
						primitiveVertices = CreateBasicActiveCursor(new RenderingDefinitions.PointFloat(), shape, width, height, angle, color1);
					}
					else if(shape == RenderingDefinitions.Shape.HollowBasic)
					{
						primitiveVertices = CreateBasicCursor(new RenderingDefinitions.PointFloat(), shape, width, height, angle, color1);
					}
					else if(shape == RenderingDefinitions.Shape.HollowTailedActive)
					{
						primitiveVertices = CreateTailedActiveCursor(new RenderingDefinitions.PointFloat(), shape, width, height, angle, color1);
					}
					else if(shape == RenderingDefinitions.Shape.HollowTailed)
					{
						primitiveVertices = CreateTailedCursor(new RenderingDefinitions.PointFloat(), shape, width, height, angle, color1);
					}
					else if(shape == RenderingDefinitions.Shape.HollowHarmonic)
					{
						primitiveVertices = CreateHarmonicCursor(new RenderingDefinitions.PointFloat(), shape, width, height, angle, color1);
					}
					else if(shape == RenderingDefinitions.Shape.HollowActiveSideband)
					{
						primitiveVertices = CreateActiveSidebandCursor(new RenderingDefinitions.PointFloat(), shape, width, height, angle, color1);
					}
					else if(shape == RenderingDefinitions.Shape.HollowSideband)
					{
						primitiveVertices = CreateSidebandCursor(new RenderingDefinitions.PointFloat(), shape, width, height, angle, color1);
					}
				}

				// ------all vertices------
				{
					// shape must match one of the branches above, because primitiveVertices stays
					// null otherwise and V2CI.Length below needs an array. Border triangles come
					// first in the buffer, followed by the body.
					if(borderTriangles != null)
					{
						dd11.V2CI = new Vector2ColorInt[borderTriangles.Length + primitiveVertices.Length];
						borderTriangles.CopyTo(dd11.V2CI, 0);
						primitiveVertices.CopyTo(dd11.V2CI, borderTriangles.Length);
					}
					else
					{
						dd11.V2CI = primitiveVertices;
					}

					// Line list
					if(shape == RenderingDefinitions.Shape.None_Active || shape == RenderingDefinitions.Shape.HollowBasic || shape == RenderingDefinitions.Shape.HollowTailedActive || shape == RenderingDefinitions.Shape.HollowTailed || shape == RenderingDefinitions.Shape.HollowHarmonic || shape == RenderingDefinitions.Shape.HollowActiveSideband || shape == RenderingDefinitions.Shape.HollowSideband)
					{
						dd11.PrimitiveTopology = PrimitiveTopology.LineList;
					}
					else
					{
						dd11.PrimitiveTopology = PrimitiveTopology.TriangleList;
					}

					// Vertex & instance 2d float3 position & vectorcolorsource
					dd11.VertexCount = dd11.V2CI.Length;
					// 12 bytes per Vector2ColorInt vertex, and 8 bytes per instance center.
					dd11.VertexStride = 12;
					dd11.CurrentVectorSource = DrawData11.VectorSource.V2CI;
					int n = centerPoints.Length;
					if(0 < n)
					{
						dd11.Instance2DPos = centerPoints;
						dd11.InstanceDataDirty = true;
						dd11.InstanceCount = n;
						dd11.InstanceStride = 8;
					}
					else
					{
						dd11.Instance2DPos = null;
						dd11.InstanceCount = 0;
					}
				}
			}
			// Reached by the bitmap and shape paths. The point path sets the same flag before its
			// early return.
			dd11.VertexDataDirty = true;
		}
	}
}
