/*
 * Fills a DrawData11 with a non-indexed triangle list from a flat array of points taken three at a
 * time, all in one color. The vertex array is reused when its length still matches, and the
 * winding is either kept or reversed by swapping the second and third point of each triangle.
 * Large inputs are filled with Parallel.For.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D;

namespace ElvaRo.RenderingEngine11
{
	internal partial class RenderingEngine11
	{
		public override void MakeTriangleDrawData(ref RenderingEngine.DrawData ddRef, RenderingDefinitions.PointFloat[] pf, ColorRD color, bool clockwise)
		{
			// Forwards color.Color to the other overload.
			MakeTriangleDrawData(ref ddRef, pf, color.Color, clockwise);
		}

		public override void MakeTriangleDrawData(ref RenderingEngine.DrawData ddRef, RenderingDefinitions.PointFloat[] pf, RenderingDefinitions.ColorRD[] color, bool clockwise)
		{
			// A DrawData11 passed in is reused and keeps its current topology. Only a newly
			// created object is set to TriangleList.
			DrawData11 dd11 = ddRef as DrawData11;
			if(dd11 == null)
			{
				dd11 = new DrawData11(this);
				dd11.PrimitiveTopology = PrimitiveTopology.TriangleList;
				ddRef = dd11;
			}

			MakeTriangleVector2ColorIntArray(ref dd11.V2CI, pf, color, clockwise);
			dd11.VertexCount = dd11.V2CI.Length;
			dd11.VertexStride = 12;
			dd11.CurrentVectorSource = DrawData11.VectorSource.V2CI;
			dd11.MarkVertexDataDirty();
		}

		private static void MakeTriangleVector2ColorIntArray(ref Vector2ColorInt[] aPrimitiveVerticesRef, RenderingDefinitions.PointFloat[] pf, RenderingDefinitions.ColorRD color, bool clockwise)
		{
			int n = pf.Length;

			Vector2ColorInt[] aPrimitiveVertices = aPrimitiveVerticesRef;
			// A new array is made only when there is none or its length differs, and it is handed
			// back through the ref parameter.
			if(aPrimitiveVertices == null || aPrimitiveVertices.Length != n)
			{
				aPrimitiveVertices = new Vector2ColorInt[n];
				aPrimitiveVerticesRef = aPrimitiveVertices;
			}

			int iColor = color.ToArgb();

			if(clockwise)
			{
				// Fewer than 1000 points are copied in a plain loop, and larger inputs go to
				// Parallel.For. Only whole triples are written, so with 7 points slots 0–5 are
				// filled and slot 6 keeps its old value.
				if(n < 1000)
				{
					for(int i = 0; i < n / 3; i++)
					{
						aPrimitiveVertices[i * 3].X = pf[i * 3].X;
						aPrimitiveVertices[i * 3].Y = pf[i * 3].Y;
						aPrimitiveVertices[i * 3].Color = iColor;

						aPrimitiveVertices[i * 3 + 1].X = pf[i * 3 + 1].X;
						aPrimitiveVertices[i * 3 + 1].Y = pf[i * 3 + 1].Y;
						aPrimitiveVertices[i * 3 + 1].Color = iColor;

						aPrimitiveVertices[i * 3 + 2].X = pf[i * 3 + 2].X;
						aPrimitiveVertices[i * 3 + 2].Y = pf[i * 3 + 2].Y;
						aPrimitiveVertices[i * 3 + 2].Color = iColor;
					}

					return;
				}

				// Iteration i writes only slots 3i to 3i+2, so no two iterations touch the same
				// element.
				System.Threading.Tasks.Parallel.For(0, n / 3, SM.DefaultParallelOptions, i =>
				{
					aPrimitiveVertices[i * 3].X = pf[i * 3].X;
					aPrimitiveVertices[i * 3].Y = pf[i * 3].Y;
					aPrimitiveVertices[i * 3].Color = iColor;

					aPrimitiveVertices[i * 3 + 1].X = pf[i * 3 + 1].X;
					aPrimitiveVertices[i * 3 + 1].Y = pf[i * 3 + 1].Y;
					aPrimitiveVertices[i * 3 + 1].Color = iColor;

					aPrimitiveVertices[i * 3 + 2].X = pf[i * 3 + 2].X;
					aPrimitiveVertices[i * 3 + 2].Y = pf[i * 3 + 2].Y;
					aPrimitiveVertices[i * 3 + 2].Color = iColor;
				}
				);
			}
			else
			{
				// Points A, B, C are stored as A, C, B, which reverses the winding of each
				// triangle.
				if(n < 1000)
				{
					for(int i = 0; i + 2 < n; i += 3)
					{
						aPrimitiveVertices[i].X = pf[i].X;
						aPrimitiveVertices[i].Y = pf[i].Y;
						aPrimitiveVertices[i].Color = iColor;

						aPrimitiveVertices[i + 1].X = pf[i + 2].X;
						aPrimitiveVertices[i + 1].Y = pf[i + 2].Y;
						aPrimitiveVertices[i + 1].Color = iColor;

						aPrimitiveVertices[i + 2].X = pf[i + 1].X;
						aPrimitiveVertices[i + 2].Y = pf[i + 1].Y;
						aPrimitiveVertices[i + 2].Color = iColor;
					}

					return;
				}

				System.Threading.Tasks.Parallel.For(0, n / 3, SM.DefaultParallelOptions, i =>
				{
					aPrimitiveVertices[i * 3].X = pf[i * 3].X;
					aPrimitiveVertices[i * 3].Y = pf[i * 3].Y;
					aPrimitiveVertices[i * 3].Color = iColor;

					aPrimitiveVertices[i * 3 + 1].X = pf[i * 3 + 2].X;
					aPrimitiveVertices[i * 3 + 1].Y = pf[i * 3 + 2].Y;
					aPrimitiveVertices[i * 3 + 1].Color = iColor;

					aPrimitiveVertices[i * 3 + 2].X = pf[i * 3 + 1].X;
					aPrimitiveVertices[i * 3 + 2].Y = pf[i * 3 + 1].Y;
					aPrimitiveVertices[i * 3 + 2].Color = iColor;
				}
				);
			}
		}
	}
}
