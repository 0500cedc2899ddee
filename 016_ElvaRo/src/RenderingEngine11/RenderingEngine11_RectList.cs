/*
 * Turns an array of 2D rectangles into one non-indexed triangle list of Vector2ColorInt vertices.
 * Each rectangle gets two body triangles whose corner colors form an optional linear gradient,
 * plus four border strips in a single border color when borderWidth is positive. The output is
 * sized for the worst case, then trimmed to what was written, and its vertex buffer is filled
 * before the draw data is returned.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D;

namespace ElvaRo.RenderingEngine11
{
	internal partial class RenderingEngine11
	{
		/// <summary>
		/// Make a rectangle list for multiple rectangles.
		/// </summary>
		public override RenderingEngine.DrawData MakeRectListDrawData(RectangleRD[] rectangles, ColorRD color, ColorRD colorGradient, RenderingDefinitions.Direction gradientDirection, float borderWidth, ColorRD borderColor)
		{
			// The output buffer.
			Vector2ColorInt[] v2ci = null;

			// The count of rectangles.
			int n = rectangles.Length;

			// Calc vertex count.
			int outVertexCount = n * 2 * 3;
			// Each rectangle body uses 6 vertices, and the four border strips add 24 more when
			// borderWidth > 0. Three rectangles with a border reserve 3 × 30 = 90.
			bool drawBorder = false;
			if(borderWidth > 0.0f)
			{
				drawBorder = true;
				outVertexCount += n * 4 * 2 * 3;
			}

			// Reserve the output buffer.
			v2ci = new Vector2ColorInt[outVertexCount];

			int acolor = color.ToArgb();
			int agcolor = colorGradient.ToArgb();
			// With no direction, the gradient color equals the base color, so all four corners
			// match and the fill is solid.
			if(gradientDirection == RenderingDefinitions.Direction.None)
			{
				agcolor = acolor;
			}


			// Calc vertex colors.
			int tlcolor = acolor, bcolor = agcolor, trcolor = acolor, brcolor = agcolor;
			// tlcolor, trcolor, bcolor and brcolor are the top-left, top-right, bottom-left and
			// bottom-right corners. Down and Vertical run from color at the top to colorGradient
			// at the bottom, and Up reverses that. Right and Horizontal run left to right, and
			// Left reverses that. Any other direction keeps the initial top-to-bottom mapping.
			if(gradientDirection == RenderingDefinitions.Direction.Down || gradientDirection == RenderingDefinitions.Direction.Vertical)
			{
				tlcolor = acolor; bcolor = agcolor; trcolor = acolor; brcolor = agcolor;

			}
			else if(gradientDirection == RenderingDefinitions.Direction.Up)
			{
				tlcolor = agcolor; bcolor = acolor; trcolor = agcolor; brcolor = acolor;

			}
			else if(gradientDirection == RenderingDefinitions.Direction.Right || gradientDirection == RenderingDefinitions.Direction.Horizontal)
			{
				tlcolor = acolor; bcolor = acolor; trcolor = agcolor; brcolor = agcolor;

			}
			else if(gradientDirection == RenderingDefinitions.Direction.Left)
			{
				tlcolor = agcolor; bcolor = agcolor; trcolor = acolor; brcolor = acolor;

			}

			// Write vertices.
			int cvi = 0;
			for(int ri = 0; ri < n; ri++)
			{
				RectangleRD r = rectangles[ri];
				// A rectangle with zero width or height writes nothing, neither body nor border,
				// which leaves reserved slots unused. Negative sizes still pass. The body is the
				// triangles (TL, TR, BL) and (TR, BR, BL).
				if(r.Width != 0 && r.Height != 0)
				{
					// Write rectangle body

					// V1.
					v2ci[cvi].X = r.X;
					v2ci[cvi].Y = r.Y;
					v2ci[cvi].Color = tlcolor;
					cvi++;

					// V2.
					v2ci[cvi].X = r.X + r.Width;
					v2ci[cvi].Y = r.Y;
					v2ci[cvi].Color = trcolor;
					cvi++;

					// V3.
					v2ci[cvi].X = r.X;
					v2ci[cvi].Y = r.Y + r.Height;
					v2ci[cvi].Color = bcolor;
					cvi++;

					// V4.
					v2ci[cvi].X = r.X + r.Width;
					v2ci[cvi].Y = r.Y;
					v2ci[cvi].Color = trcolor;
					cvi++;

					// V5.
					v2ci[cvi].X = r.X + r.Width;
					v2ci[cvi].Y = r.Y + r.Height;
					v2ci[cvi].Color = brcolor;
					cvi++;

					// V6.
					v2ci[cvi].X = r.X;
					v2ci[cvi].Y = r.Y + r.Height;
					v2ci[cvi].Color = bcolor;
					cvi++;

					if(!drawBorder)
						continue;

					// Draw border.

					// Set border colors
					int bc = borderColor.ToArgb();

					// The next 24 slots get the border color first, and the positions are written
					// below. The top and bottom strips span the full width and are borderWidth
					// high. The left and right strips fill only the height between them, so the
					// corners are covered once. For a 10×6 rectangle at (0,0) with borderWidth 1,
					// these are y 0–1, y 5–6, x 0–1 and x 9–10 (both for y 1–5).
					for(int i = 0; i < 24; i++)
					{
						v2ci[cvi + i].Color = bc;
					}

					// Draw border quads. Total 4 quads. Each quad contains 4 vertices.
					// Each quad has indice layout:
					// ---------
					// | 0 | 1 |
					// | 2 | 3 |
					// | 0 | 1 |
					// ---------
					// In real vertex buffer there are duplicates as shown below.

					// Top border quad.
					v2ci[cvi].X = r.X;
					v2ci[cvi].Y = r.Y;
					cvi++;

					v2ci[cvi].X = r.X + r.Width;
					v2ci[cvi].Y = r.Y;
					cvi++;

					v2ci[cvi].X = r.X;
					v2ci[cvi].Y = r.Y + borderWidth;
					cvi++;

					v2ci[cvi].X = r.X + r.Width;
					v2ci[cvi].Y = r.Y;
					cvi++;

					v2ci[cvi].X = r.X + r.Width;
					v2ci[cvi].Y = r.Y + borderWidth;
					cvi++;

					v2ci[cvi].X = r.X;
					v2ci[cvi].Y = r.Y + borderWidth;
					cvi++;

					// Bottom border quad.
					v2ci[cvi].X = r.X;
					v2ci[cvi].Y = r.Y + r.Height - borderWidth;
					cvi++;

					v2ci[cvi].X = r.X + r.Width;
					v2ci[cvi].Y = r.Y + r.Height - borderWidth;
					cvi++;

					v2ci[cvi].X = r.X;
					v2ci[cvi].Y = r.Y + r.Height;
					cvi++;

					v2ci[cvi].X = r.X + r.Width;
					v2ci[cvi].Y = r.Y + r.Height - borderWidth;
					cvi++;

					v2ci[cvi].X = r.X + r.Width;
					v2ci[cvi].Y = r.Y + r.Height;
					cvi++;

					v2ci[cvi].X = r.X;
					v2ci[cvi].Y = r.Y + r.Height;
					cvi++;

					// Left border quad.
					v2ci[cvi].X = r.X;
					v2ci[cvi].Y = r.Y + borderWidth;
					cvi++;

					v2ci[cvi].X = r.X + borderWidth;
					v2ci[cvi].Y = r.Y + borderWidth;
					cvi++;

					v2ci[cvi].X = r.X;
					v2ci[cvi].Y = r.Y + r.Height - borderWidth;
					cvi++;

					v2ci[cvi].X = r.X + borderWidth;
					v2ci[cvi].Y = r.Y + borderWidth;
					cvi++;

					v2ci[cvi].X = r.X + borderWidth;
					v2ci[cvi].Y = r.Y + r.Height - borderWidth;
					cvi++;

					v2ci[cvi].X = r.X;
					v2ci[cvi].Y = r.Y + r.Height - borderWidth;
					cvi++;

					// Right border quad.
					v2ci[cvi].X = r.X + r.Width - borderWidth;
					v2ci[cvi].Y = r.Y + borderWidth;
					cvi++;

					v2ci[cvi].X = r.X + r.Width;
					v2ci[cvi].Y = r.Y + borderWidth;
					cvi++;

					v2ci[cvi].X = r.X + r.Width - borderWidth;
					v2ci[cvi].Y = r.Y + r.Height - borderWidth;
					cvi++;

					v2ci[cvi].X = r.X + r.Width;
					v2ci[cvi].Y = r.Y + borderWidth;
					cvi++;

					v2ci[cvi].X = r.X + r.Width;
					v2ci[cvi].Y = r.Y + r.Height - borderWidth;
					cvi++;

					v2ci[cvi].X = r.X + r.Width - borderWidth;
					v2ci[cvi].Y = r.Y + r.Height - borderWidth;
					cvi++;
				}
			}

			// ------all vertices------
			{
				// Null is returned when no vertices were written, either because the array is
				// empty or because every rectangle has zero width or height.
				if(0 == cvi)
				{
					// No input data.
					return null;
				}

				// Need to resize.
				if(v2ci.Length != cvi)
				{
					// Trims the unused tail so that the array length equals VertexCount. For
					// example, 90 are reserved and one degenerate rectangle leaves 60.
					System.Array.Resize(ref v2ci, cvi);
				}

				DrawData11 dd = new DrawData11(this);

				// Triangle list
				dd.PrimitiveTopology = PrimitiveTopology.TriangleList;

				// Vertex & instance 2d float3 position & vectorcolorsource
				dd.V2CI = v2ci;
				dd.VertexCount = cvi;
				// 12 bytes per Vector2ColorInt vertex.
				dd.VertexStride = 12;
				dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
				// The vertex buffer is filled here, right after the data is set.
				UpdateVertexBuffer(ref dd, false);	// Direct update buffer contents.
				return dd;
			}
		}
	}
}
