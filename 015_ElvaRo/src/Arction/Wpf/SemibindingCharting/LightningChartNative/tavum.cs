/*
 * A Direct3D 11 draw routine for one primitive, a helper that probes multisample support, a
 * face-normal accumulator, and many small nested classes whose per-index methods fill vertex and
 * index arrays. Those arrays hold grid surfaces, scrolled rows, cone and cylinder slices, and
 * segment primitives placed between point pairs. Each per-index method reads shared inputs from
 * its fields and writes only the array slots derived from its own index, so callers set the fields
 * first and then invoke the method once per index. rbgdt relies on the rbfv* fields mirroring what
 * is currently bound on the context rbfnz.
 */
using System;
using System.Threading;
using System.Windows.Threading;

using ElvaRo.RenderingDefinitions;

using SharpDX;
using SharpDX.Direct3D11;

#pragma warning disable CA1416, SYSLIB0011, CS0169, CS0414

namespace Arction.Wpf.SemibindingCharting.LightningChartNative
{
	internal partial class tavum : ElvaRo.RenderingEngine.RenderingEngineBase, tavwt
	{
		private void rbgdt(tawbn primitiveData)
		{
			// Any other primitive type, or null, makes the method return without drawing anything.
			tavuf primitive = primitiveData as tavuf;
			if (primitive == null)
			{
				return;
			}
			// Each rbfv* field caches what is bound on rbfnz, so a state is only reassigned when
			// it differs from the cache; this saves device calls when consecutive primitives share
			// state.
			if (rbfvb != primitive.rbfkj)
			{
				rbfnz.InputAssembler.PrimitiveTopology = primitive.rbfkj;
				rbfvb = primitive.rbfkj;
			}
			// The object cast makes this a reference comparison of the cached layout against the
			// primitive's layout.
			if ((object)rbfvc != primitive.rbfjo)
			{
				rbfnz.InputAssembler.InputLayout = primitive.rbfjo;
				rbfvc = primitive.rbfjo;
			}
			rbfyq(0f, default(PointFloat), false, primitive.rbfkk, 1f, true, 0);

			if (rbfvf != rbfcw)
			{
				rbfnz.VertexShader.Set(rbfcw);
				rbfvf = rbfcw;
			}
			if (rbfvg != rbfxm)
			{
				rbfnz.PixelShader.Set(rbfxm);
				rbfvg = rbfxm;
			}
			if (rbfvi != rbfxn)
			{
				rbfnz.PixelShader.SetSampler(0, rbfxn);
				rbfvi = rbfxn;
			}
			if (rbfvj != rbfxu)
			{
				rbfnz.OutputMerger.SetBlendState(rbfxu);
				rbfvj = rbfxu;
			}
			// The depth-stencil description is built from rbfoi and then passed by ref to rbgae
			// together with tavvj.rbgqw before the draw.
			DepthStencilStateDescription depthStencilStateDescription = tavul.rbfnk(rbfoi);
			rbgae(ref depthStencilStateDescription, tavvj.rbgqw);
			rbery(ref primitive, true);
			rbfyj(primitive, true);
			// The shader resource view is created on first draw from rbekd.rbfbk and stored on the
			// primitive, so later draws reuse it.
			if ((object)primitive.rbfkp == null)
			{
				primitive.rbfkp = new ShaderResourceView(rbfoz, primitive.rbekd.rbfbk, rbfxs);
			}
			rbfnz.PixelShader.SetShaderResource(1, primitive.rbfkp);
			rbfnz.PixelShader.SetConstantBuffer(2, rbfxo);
			// A geometry shader left bound by an earlier draw would otherwise still run for this
			// one, so it is cleared and the cache is updated to match.
			if (rbfvh != null)
			{
				rbfnz.GeometryShader.Set(null);
				rbfvh = null;
			}
			// Draws rbfkk vertices starting at vertex 0, the same count passed to rbfyq above.
			rbfnz.Draw(primitive.rbfkk, 0);
			rbfnz.PixelShader.SetSampler(0, null);
			rbfnz.PixelShader.SetShaderResource(1, null);
			// The sampler was unbound just above, so the cache is reset to null; without this, the
			// next call would see rbfvi == rbfxn and skip rebinding a sampler that is no longer
			// set.
			rbfvi = null;
		}

		/// <summary>
		/// Starts from m_uiAntiAliasFactor and keeps doubling while the device reports quality
		/// levels for that count, then returns half of the first count that failed. With a factor
		/// of 2, where 4 is supported and 8 is not, the loop checks 4 and then 8, breaks at 8, and
		/// returns 4. If the first doubled count already fails, the factor itself comes back
		/// unchanged.
		/// </summary>
		private uint rbgdu()
		{
			int sampleCount = (int)m_uiAntiAliasFactor;
			while (rbfoz != null)
			{
				sampleCount *= 2;
				if (rbfoz.CheckMultisampleQualityLevels(rbfpb, sampleCount) <= 0)
					break;
			}
			return (uint)(sampleCount / 2);
		}

		/// <summary>
		/// Orders instances by rbgfe in descending order: CompareTo returns -1 when this value is
		/// larger than the other, so a sort places the largest rbgfe first while rbfka keeps the
		/// item's index.
		/// </summary>
		internal class daoei : IComparable
		{
			public float rbgfe;
			public int rbfka;
            public daoei(float value, int index)
			{
				rbgfe = value;
				rbfka = index;
			}
			int IComparable.CompareTo(object other)
			{
				// The cast throws InvalidCastException if other is not a daoei.
				daoei item = (daoei)other;
				if (item.rbgfe < rbgfe)
				{
					return -1;
				}
				if (item.rbgfe == rbgfe)
				{
					return 0;
				}
				return 1;
			}
		}
		private class daoek
		{
            public daoek() { }
            
			public int rbevn;
			public float rbevp;
			/// <summary>
			/// rbevo starts true; the other two fields start at zero.
			/// </summary>
			public bool rbevo = true;
		}
		[Serializable]
		private sealed class j
		{
            public j() { }
            
			public static readonly j ag = new j();
            
			public static Converter<object, tavuf> ah;
            
			public static Converter<object, tavuf> ai;
            
			internal tavuf rbgfr(object item)
			{
				return (tavuf)item;
			}
            internal tavuf rbgfs(object item)
			{
				return (tavuf)item;
			}
		}
		private sealed class daoeo
		{
			public tavum rbewe;
            public ManualResetEvent rbgft;
            public daoeo() { }
            
			/// <summary>
			/// Meant to run as the body of a dedicated thread. The thread's Dispatcher is stored on
			/// rbewe before the event is set, so whoever waits on rbgft can use rbfuz as soon as it
			/// wakes. Dispatcher.Run then blocks, processing that thread's queue until the
			/// dispatcher is shut down.
			/// </summary>
			internal void rbgfu()
			{
				rbewe.rbfuz = Dispatcher.CurrentDispatcher;
				rbgft.Set();
				Dispatcher.Run();
			}
		}
		private sealed class daoep
		{
            public daoep() { }
            
			public string rbgfv;
            /// <summary>
            /// The match is ordinal and case-sensitive, as string.Contains(string) is.
            /// </summary>
            internal bool rbgfw(string text)
			{
				return text.Contains(rbgfv);
			}
		}
		private sealed class daoeq
		{
            public daoeq() { }
            
            public string rbgfv;
            /// <summary>
            /// Same substring test as daoep.rbgfw.
            /// </summary>
            internal bool rbgfw(string text)
			{
				return text.Contains(rbgfv);
			}
		}
		private sealed class daoer
		{
            public daoer() { }
            
            public int rbgfx;
			public tavuf rbexb;
			public int rbgfy;
			public int rbgfz;
			public float[] rbgga;

            /// <summary>
            /// Scrolls one column of a row-major grid up by one row: rbgfx is the row stride and
            /// rbgfy the row count. Row i is copied into row i-1, and the last row then takes
            /// rbgga[column]. For example, with rbgfx = 3, rbgfy = 4 and column 1, the Y values
            /// move 4→1, 7→4 and 10→7, and index 10 receives rbgga[1]. Only Y is touched; X and Z
            /// stay in place.
            /// </summary>
            internal void rbggb(int column)
			{
				for (int i = 1; i < rbgfy; i++)
				{
					int index = i * rbgfx + column;
					int index2 = (i - 1) * rbgfx + column;
					// Writes to rbfju when that array exists and otherwise to rbfjq, so exactly
					// one vertex array of the primitive is updated.
					if ((object)rbexb.rbfju != null)
					{
						rbexb.rbfju[index2].rbejm.Y = rbexb.rbfju[index].rbejm.Y;
					}
					else
					{
						rbexb.rbfjq[index2].rbejm.Y = rbexb.rbfjq[index].rbejm.Y;
					}
				}
				// Columns at or beyond rbgfz keep their shifted value in the last row, because
				// rbgga only has new values for the first rbgfz columns.
				if (column < rbgfz)
				{
					int index3 = (rbgfy - 1) * rbgfx + column;
					if ((object)rbexb.rbfju != null)
					{
						rbexb.rbfju[index3].rbejm.Y = rbgga[column];
						return;
					}
					rbexb.rbfjq[index3].rbejm.Y = rbgga[column];
				}
			}
		}
		private sealed class daoes
		{
            public daoes() { }
            
			public double rbexe;
            public int rbexf;
			public float rbexg;
			public float rbexh;
			public float rbexi;
			public bool rbexo;
			public tavsf[] rbexj;
			public float rbexl;
			public int rbewg;
			public float rbexk;

			/// <summary>
			/// Builds one pie slice of a cone around (rbexg, rbexi) with radius rbexh in the X/Z
			/// plane, where Y is the height. Six vertices are written at sector*6: a fan triangle
			/// at height rbexl or rbexk, and a triangle rising from the rim to the centre at the
			/// other height. rbexo chooses which height holds the fan and mirrors the winding to
			/// match.
			/// </summary>
			internal void rbexn(int sector)
			{
				double angle = (double)(sector + 1) * rbexe;
				// The last sector's end angle is forced to 0 so the ring closes on exactly the
				// first rim point. For example, with rbexf = 4 and rbexe = π/2, sector 3 would end
				// at 2π; instead it uses 0 and starts at −π/2.
				if (sector == rbexf - 1)
				{
					angle = 0.0;
				}
				// value/value2 is the rim point at the start angle of the sector, and
				// value3/value4 is the rim point at its end angle.
				float value = rbexg + (float)(Math.Cos(angle - rbexe) * (double)rbexh);
				float value2 = rbexi + (float)(Math.Sin(angle - rbexe) * (double)rbexh);
				float value3 = rbexg + (float)(Math.Cos(angle) * (double)rbexh);
				float value4 = rbexi + (float)(Math.Sin(angle) * (double)rbexh);
				int vertex = sector * 6;
				if (rbexo)
				{
					rbexj[vertex++] = new tavsf(rbexg, rbexl, rbexi, ref rbewg);
					rbexj[vertex++] = new tavsf(value3, rbexl, value4, ref rbewg);
					rbexj[vertex++] = new tavsf(value, rbexl, value2, ref rbewg);
					rbexj[vertex++] = new tavsf(rbexg, rbexk, rbexi, ref rbewg);
					rbexj[vertex++] = new tavsf(value, rbexl, value2, ref rbewg);
					rbexj[vertex++] = new tavsf(value3, rbexl, value4, ref rbewg);
					return;
				}
				rbexj[vertex++] = new tavsf(rbexg, rbexk, rbexi, ref rbewg);
				rbexj[vertex++] = new tavsf(value, rbexk, value2, ref rbewg);
				rbexj[vertex++] = new tavsf(value3, rbexk, value4, ref rbewg);
				rbexj[vertex++] = new tavsf(rbexg, rbexl, rbexi, ref rbewg);
				rbexj[vertex++] = new tavsf(value3, rbexk, value4, ref rbewg);
				rbexj[vertex++] = new tavsf(value, rbexk, value2, ref rbewg);
			}
		}
		private sealed class daoet
		{
            public daoet() { }
            
            public double rbexe;
			public int rbexf;
			public float rbexg;
            public float rbexh;
			public float rbexi;
			public tavsf[] rbexj;
			public float rbexk;
			public int rbewg;
			public float rbexl;

			/// <summary>
			/// Same six-vertex cone slice as the false branch of daoes.rbexn: a fan at height rbexk
			/// plus a triangle from the rim at rbexk up to the centre at rbexl.
			/// </summary>
			internal void rbexn(int sector)
			{
				double angle = (double)(sector + 1) * rbexe;
				if (sector == rbexf - 1)
				{
					angle = 0.0;
				}
				float value = rbexg + (float)(Math.Cos(angle - rbexe) * (double)rbexh);
				float value2 = rbexi + (float)(Math.Sin(angle - rbexe) * (double)rbexh);
				float value3 = rbexg + (float)(Math.Cos(angle) * (double)rbexh);
				float value4 = rbexi + (float)(Math.Sin(angle) * (double)rbexh);
				int vertex = sector * 6;
				rbexj[vertex++] = new tavsf(rbexg, rbexk, rbexi, ref rbewg);
				rbexj[vertex++] = new tavsf(value, rbexk, value2, ref rbewg);
				rbexj[vertex++] = new tavsf(value3, rbexk, value4, ref rbewg);
				rbexj[vertex++] = new tavsf(rbexg, rbexl, rbexi, ref rbewg);
				rbexj[vertex++] = new tavsf(value3, rbexk, value4, ref rbewg);
				rbexj[vertex++] = new tavsf(value, rbexk, value2, ref rbewg);
			}
		}
		private sealed class daoeu
		{
            public daoeu() { }
            
            public double rbexe;
			public int rbexf;
			public float rbexg;
            public float rbexh;
			public float rbexi;
			public tavsf[] rbexj;
			public float rbexk;
			public int rbewg;
			public float rbexl;

			/// <summary>
			/// Builds one slice of a closed cylinder: twelve vertices at sector*12. In order they
			/// form a bottom fan triangle at height rbexk, two triangles for the side quad between
			/// heights rbexk and rbexl, and a top fan triangle at rbexl. The last sector wraps its
			/// end angle to 0 as in daoes.
			/// </summary>
			internal void rbexm(int sector)
			{
				double angle = (double)(sector + 1) * rbexe;
				if (sector == rbexf - 1)
				{
					angle = 0.0;
				}
				float value = rbexg + (float)(Math.Cos(angle - rbexe) * (double)rbexh);
				float value2 = rbexi + (float)(Math.Sin(angle - rbexe) * (double)rbexh);
				float value3 = rbexg + (float)(Math.Cos(angle) * (double)rbexh);
				float value4 = rbexi + (float)(Math.Sin(angle) * (double)rbexh);
				int vertex = sector * 12;
				rbexj[vertex++] = new tavsf(rbexg, rbexk, rbexi, ref rbewg);
				rbexj[vertex++] = new tavsf(value, rbexk, value2, ref rbewg);
				rbexj[vertex++] = new tavsf(value3, rbexk, value4, ref rbewg);
				rbexj[vertex++] = new tavsf(value, rbexk, value2, ref rbewg);
				rbexj[vertex++] = new tavsf(value, rbexl, value2, ref rbewg);
				rbexj[vertex++] = new tavsf(value3, rbexl, value4, ref rbewg);
				rbexj[vertex++] = new tavsf(value3, rbexk, value4, ref rbewg);
				rbexj[vertex++] = new tavsf(value, rbexk, value2, ref rbewg);
				rbexj[vertex++] = new tavsf(value3, rbexl, value4, ref rbewg);
				rbexj[vertex++] = new tavsf(rbexg, rbexl, rbexi, ref rbewg);
				rbexj[vertex++] = new tavsf(value3, rbexl, value4, ref rbewg);
				rbexj[vertex++] = new tavsf(value, rbexl, value2, ref rbewg);
			}
		}
		private sealed class daoev
		{
			public tavuf rbexb;
			public tavuf rbfah;
			public int rbfai;
            public double rbfaj;

            public daoev() { }
            
			/// <summary>
			/// Copies the position of vertex index from rbfah into rbexb and stores the colour
			/// returned by rbidx for the source colour, rbfai and rbfaj. rbfak works on the rbfjr
			/// array and rbfal on rbfju, so the caller chooses the method that matches the
			/// primitive's vertex array.
			/// </summary>
			internal void rbfak(int index)
			{
				rbexb.rbfjr[index].rbejo = rbfah.rbfjr[index].rbejo;
				rbexb.rbfjr[index].rbejp = rbfah.rbfjr[index].rbejp;
				rbexb.rbfjr[index].Color = rbidx(rbfah.rbfjr[index].Color, rbfai, rbfaj);
			}

			internal void rbfal(int index)
			{
				rbexb.rbfju[index].rbejm.X = rbfah.rbfju[index].rbejm.X;
				rbexb.rbfju[index].rbejm.Y = rbfah.rbfju[index].rbejm.Y;
				rbexb.rbfju[index].rbejm.Z = rbfah.rbfju[index].rbejm.Z;
				rbexb.rbfju[index].Color = rbidx(rbfah.rbfju[index].Color, rbfai, rbfaj);
			}
		}
		private sealed class daoew
		{
            public daoew() { }
            
            public tavxi[][] rbggc;
            public int rbggd;
			public tavvp rbgge;
			public int rbggf;
			public bool rbggg;
			public int rbggh;
			public int rbggi;
			public bool rbggj;
			public int rbggk;
			public tavsk[] rbggl;
			public PointFloat[] rbggm;
			public int[] rbggn;
			public uint[] rbggo;
			public bool rbggp;
			public uint[] rbggq;

			/// <summary>
			/// Fills one column of a grid surface. rbggc[column] holds rbggk points for that
			/// column, and vertex i goes to column + i*rbggd, so rbggd is the row stride. The
			/// colour comes from rbggf or from each point, depending on rbgge. When rbggg is set,
			/// positions and colours are also copied to rbggm/rbggn.
			/// </summary>
			internal unsafe void rbggr(int column)
			{
				// The column's point array is pinned so it can be walked by pointer; the pointer
				// advances once per row.
				fixed (tavxi* rowStart = rbggc[column])
				{
					tavxi* point = rowStart;
					for (int i = 0; i < rbggk; i++)
					{
						int vertexIndex = column + i * rbggd;
						float x = (*point).rbejo;
						float y = (*point).rbejp;
						rbggl[vertexIndex].rbejo = x;
						rbggl[vertexIndex].rbejp = y;
						rbggl[vertexIndex].rbejq.Y = (float)(*point).Value;
						switch (rbgge)
						{
						case tavvp.rbfla:
							rbggl[vertexIndex].Color = rbggf;
							break;
						case tavvp.rbgrr:
							rbggl[vertexIndex].Color = rbggf;
							break;
						case tavvp.rbgrq:
							rbggl[vertexIndex].Color = (*point).Color;
							break;
						}
						if (rbggg)
						{
							rbggm[vertexIndex].X = x;
							rbggm[vertexIndex].Y = y;
							rbggn[vertexIndex] = (*point).Color;
						}
						// Index data exists only for cells, so the last column and row of vertices
						// write none. Each cell owns six slots at (column + i*rbggh)*6. For
						// example, with rbggd = 5, rbggh = 4, column 1 and i = 2, the base slot is
						// 54 and the corners are 11, 12, 16 and 17. In rbggo those become 11,12,16
						// / 16,12,17, split along the 12–16 diagonal.
						if (column < rbggh && i < rbggi)
						{
							int indexBase = (column + i * rbggh) * 6;
							rbggo[indexBase] = (uint)(i * rbggd + column);
							rbggo[indexBase + 3] = (uint)((i + 1) * rbggd + column);
							// rbggp swaps the second and third index of each triangle, which
							// reverses the winding; with the earlier numbers this gives 11,16,12 /
							// 16,17,12.
							if (rbggp)
							{
								rbggo[indexBase + 2] = (uint)(i * rbggd + column + 1);
								rbggo[indexBase + 1] = (uint)((i + 1) * rbggd + column);
								rbggo[indexBase + 5] = (uint)(i * rbggd + column + 1);
								rbggo[indexBase + 4] = (uint)((i + 1) * rbggd + column + 1);
							}
							else
							{
								rbggo[indexBase + 1] = (uint)(i * rbggd + column + 1);
								rbggo[indexBase + 2] = (uint)((i + 1) * rbggd + column);
								rbggo[indexBase + 4] = (uint)(i * rbggd + column + 1);
								rbggo[indexBase + 5] = (uint)((i + 1) * rbggd + column + 1);
							}
							// rbggq receives the same cell split along the other diagonal:
							// 11,12,17 / 11,17,16 in the example above.
							if (rbggj)
							{
								rbggq[indexBase] = (uint)(i * rbggd + column);
								rbggq[indexBase + 3] = (uint)(i * rbggd + column);
								if (rbggp)
								{
									rbggq[indexBase + 2] = (uint)(i * rbggd + column + 1);
									rbggq[indexBase + 1] = (uint)((i + 1) * rbggd + column + 1);
									rbggq[indexBase + 5] = (uint)((i + 1) * rbggd + column + 1);
									rbggq[indexBase + 4] = (uint)((i + 1) * rbggd + column);
								}
								else
								{
									rbggq[indexBase + 1] = (uint)(i * rbggd + column + 1);
									rbggq[indexBase + 2] = (uint)((i + 1) * rbggd + column + 1);
									rbggq[indexBase + 4] = (uint)((i + 1) * rbggd + column + 1);
									rbggq[indexBase + 5] = (uint)((i + 1) * rbggd + column);
								}
							}
						}
						point++;
					}
				}
			}
		}
		private sealed class daoex
		{
            public daoex() { }
            
            public PointFloat[] rbevy;
            public int[] rbexc;
			public tavsh[] rbevz;

			/// <summary>
			/// Copies one 2D point and its int colour into the vertex at the same index; all three
			/// arrays must be at least index+1 long.
			/// </summary>
			internal void rbewc(int index)
			{
				rbevz[index].rbejo = rbevy[index].X;
				rbevz[index].rbejp = rbevy[index].Y;
				rbevz[index].Color = rbexc[index];
			}
		}

		private sealed class daoey
		{
            public daoey() { }
            
            public PointFloat[] rbevy;
            public float[] rbggs;
			public tavsi[] rbevz;

			/// <summary>
			/// Copies one 2D point into the position of vertex index and stores rbggs[index] in its
			/// Value field.
			/// </summary>
			internal void rbewc(int index)
			{
				rbevz[index].rbejm.X = rbevy[index].X;
				rbevz[index].rbejm.Y = rbevy[index].Y;
				rbevz[index].Value = rbggs[index];
			}
		}
		/// <summary>
		/// Shared inputs for the segment builders: the points, the engine that creates and
		/// transforms segments, a size passed twice to rberm, and one colour used for both ends.
		/// </summary>
		private sealed class daoez
		{
            public daoez() { }
            
            public Vector3[] rbewd;
            public tavum rbewe;
            public float rbewf;
            public int rbewg;
		}
		private sealed class daofa
		{
			public int rbewh;
			public daoez rbewi;
            public daofa() { }
        }
		private sealed class daofb
		{
			public tawbn[] rbewj;
			public daofa rbewk;
			public daofb() { }
            /// <summary>
            /// Builds the segment between consecutive points index and index+1, so n points give
            /// n-1 segments in rbewj. rberm creates a primitive whose length equals the distance
            /// between the points. rbeub then receives a rotation and a translation to the
            /// midpoint. For a direction of (0,1,0), yaw is atan2(0,0) = 0 and pitch is acos(1) +
            /// π/2 = π/2.
            /// </summary>
            internal void rbewl(int index)
			{
				Vector3 start = this.rbewk.rbewi.rbewd[index];
				Vector3 direction = this.rbewk.rbewi.rbewd[index + 1] - this.rbewk.rbewi.rbewd[index];
				tavuf segment = (tavuf)this.rbewk.rbewi.rbewe.rberm(this.rbewk.rbewi.rbewf, this.rbewk.rbewi.rbewf, direction.Length(), this.rbewk.rbewh, 1, this.rbewk.rbewi.rbewg, this.rbewk.rbewi.rbewg);
				Matrix translation = Matrix.Translation(start + direction / 2f);
				Vector3 unit = new Vector3(direction.X, direction.Y, direction.Z);
				unit.Normalize();
				float yaw = (float)Math.Atan2(unit.X, unit.Z);
				// The π/2 constant is added to the polar angle measured from +Y before it is used
				// as the pitch.
				float pitch = (float)(Math.Acos(unit.Y) + 1.5707963267948966);
				Matrix rotation = Matrix.RotationYawPitchRoll(yaw, pitch, 0f);
				this.rbewk.rbewi.rbewe.rbeub(ref segment, ref rotation, ref translation);
				this.rbewj[index] = segment;
			}
		}
		private sealed class daofc
		{
			public tawbl[] rbewm;
			public tawbn[] rbewj;
			public daofa rbewn;
			public daofc() { }
            /// <summary>
            /// Like daofb.rbewl, but points come in disjoint pairs: segment index runs from vertex
            /// 2*index to 2*index+1, so 2n vertices give n segments.
            /// </summary>
            internal void rbewo(int index)
			{
				Vector3 start = this.rbewm[index * 2].rbejm;
				Vector3 direction = this.rbewm[index * 2 + 1].rbejm - this.rbewm[index * 2].rbejm;
				tavuf segment = (tavuf)this.rbewn.rbewi.rbewe.rberm(this.rbewn.rbewi.rbewf, this.rbewn.rbewi.rbewf, direction.Length(), this.rbewn.rbewh, 1, this.rbewn.rbewi.rbewg, this.rbewn.rbewi.rbewg);
				Matrix translation = Matrix.Translation(start + direction / 2f);
				Vector3 unit = new Vector3(direction.X, direction.Y, direction.Z);
				unit.Normalize();
				float yaw = (float)Math.Atan2(unit.X, unit.Z);
				float pitch = (float)(Math.Acos(unit.Y) + 1.5707963267948966);
				Matrix rotation = Matrix.RotationYawPitchRoll(yaw, pitch, 0f);
				this.rbewn.rbewi.rbewe.rbeub(ref segment, ref rotation, ref translation);
				this.rbewj[index] = segment;
			}
		}
		private sealed class daofd
		{
			public int rbewh;
			public daoez rbewp;
            public daofd() { }
        }
		private sealed class daofe
		{
			public tawbn[] rbewj;
			public daofd rbewq;

			public daofe() { }
            /// <summary>
            /// Disjoint pairs as in daofc, read from rbewd. The translation uses the midpoint
            /// before direction is normalized in place. Swapping those two steps would move the
            /// segment to start plus half a unit vector.
            /// </summary>
            internal void rbewr(int index)
			{
				int pointIndex = index * 2;
				Vector3 start = this.rbewq.rbewp.rbewd[pointIndex];
				Vector3 direction = this.rbewq.rbewp.rbewd[pointIndex + 1] - start;
				tavuf segment = (tavuf)this.rbewq.rbewp.rbewe.rberm(this.rbewq.rbewp.rbewf, this.rbewq.rbewp.rbewf, direction.Length(), this.rbewq.rbewh, 1, this.rbewq.rbewp.rbewg, this.rbewq.rbewp.rbewg);
				Matrix translation = Matrix.Translation(start + direction / 2f);
				direction.Normalize();
				float yaw = (float)Math.Atan2(direction.X, direction.Z);
				float pitch = (float)(Math.Acos(direction.Y) + 1.5707963267948966);
				Matrix rotation = Matrix.RotationYawPitchRoll(yaw, pitch, 0f);
				this.rbewq.rbewp.rbewe.rbeub(ref segment, ref rotation, ref translation);
				this.rbewj[index] = segment;
			}
		}
		private sealed class daoff
		{
			public tawbl[] rbewm;
			public tawbn[] rbewj;
			public daofd rbews;

			public daoff() { }
            internal void rbewt(int index)
			{
				Vector3 start = this.rbewm[index * 2].rbejm;
				Vector3 direction = this.rbewm[index * 2 + 1].rbejm - this.rbewm[index * 2].rbejm;
				tavuf segment = (tavuf)this.rbews.rbewp.rbewe.rberm(this.rbews.rbewp.rbewf, this.rbews.rbewp.rbewf, direction.Length(), this.rbews.rbewh, 1, this.rbews.rbewp.rbewg, this.rbews.rbewp.rbewg);
				Matrix translation = Matrix.Translation(start + direction / 2f);
				Vector3 unit = new Vector3(direction.X, direction.Y, direction.Z);
				unit.Normalize();
				float yaw = (float)Math.Atan2(unit.X, unit.Z);
				float pitch = (float)(Math.Acos(unit.Y) + 1.5707963267948966);
				Matrix rotation = Matrix.RotationYawPitchRoll(yaw, pitch, 0f);
				this.rbews.rbewp.rbewe.rbeub(ref segment, ref rotation, ref translation);
				this.rbewj[index] = segment;
			}
		}
		private sealed class daofg
		{
			public Vector3[] rbewd;
			public ColorRD[] rbewu;
			public tavum rbewe;
			public float rbewf;
            public daofg() { }
        }
		private sealed class daofh
		{
			public tawbl[] rbevz;
			public daofg rbewi;
            public daofh() { }
            /// <summary>
            /// Copies a position and the colour converted by rbhbh into vertex index.
            /// </summary>
            internal void rbewv(int index)
			{
				rbevz[index].rbejm = this.rbewi.rbewd[index];
				rbevz[index].Color = this.rbewi.rbewu[index].rbhbh();
			}
		}
		private sealed class daofi
		{
			public int rbewh;
			public tawbl[] rbewm;
			public tawbn[] rbewj;
			public daofg rbewk;
			public daofi() { }
            /// <summary>
            /// Builds a segment for each vertex pair as in daofc, but passes the two end colours
            /// separately to rberm instead of one shared colour.
            /// </summary>
            internal void rbeww(int index)
			{
				Vector3 start = this.rbewm[index * 2].rbejm;
				Vector3 direction = this.rbewm[index * 2 + 1].rbejm - this.rbewm[index * 2].rbejm;
				int startColor = this.rbewm[index * 2].Color;
				int endColor = this.rbewm[index * 2 + 1].Color;
				tavuf segment = (tavuf)this.rbewk.rbewe.rberm(this.rbewk.rbewf, this.rbewk.rbewf, direction.Length(), this.rbewh, 1, startColor, endColor);
				Matrix translation = Matrix.Translation(start + direction / 2f);
				Vector3 unit = new Vector3(direction.X, direction.Y, direction.Z);
				unit.Normalize();
				float yaw = (float)Math.Atan2(unit.X, unit.Z);
				float pitch = (float)(Math.Acos(unit.Y) + 1.5707963267948966);
				Matrix rotation = Matrix.RotationYawPitchRoll(yaw, pitch, 0f);
				this.rbewk.rbewe.rbeub(ref segment, ref rotation, ref translation);
				this.rbewj[index] = segment;
			}
		}
		private sealed class daofj
		{
			public PointFloat[] rbevy;
			public ColorRD[] color;
			public tavsh[] rbevz;
			public daofj() { }
            /// <summary>
            /// Copies a 2D point and the colour converted by rbhbh into the vertex at the same
            /// index.
            /// </summary>
            internal void rbewa(int index)
			{
				rbevz[index].rbejo = rbevy[index].X;
				rbevz[index].rbejp = rbevy[index].Y;
				rbevz[index].Color = color[index].rbhbh();
			}
		}
		private sealed class daofk
		{
			public tawbl[] rbewy;
			public int rbewg;
			public PointFloat3DWithIndex[] rbewd;
			public daofk() { }
            /// <summary>
            /// Copies a 3D point into vertex index and gives every vertex the single colour rbewg.
            /// </summary>
            internal void rbewz(int index)
			{
				rbewy[index].Color = rbewg;
				rbewy[index].rbejm.X = rbewd[index].X;
				rbewy[index].rbejm.Y = rbewd[index].Y;
				rbewy[index].rbejm.Z = rbewd[index].Z;
			}
		}
		private sealed class daofl
		{
			public tawbl[] rbewy;
			public ColorRD[] rbexa;
			public PointFloat3DWithIndex[] rbewd;
            public daofl() { }
            internal void rbewz(int index)
			{
				rbewy[index].Color = rbexa[index].rbhbh();
				rbewy[index].rbejm.X = rbewd[index].X;
				rbewy[index].rbejm.Y = rbewd[index].Y;
				rbewy[index].rbejm.Z = rbewd[index].Z;
			}
		}

		private sealed class daofm
		{
			public int[] rbexc;
			public tavuf rbexb;
			public tavxn rbexd;
			public Vector3[] rbewd;

			/// <summary>
			/// A per-point colour is used only when rbexc exists and covers this index; otherwise
			/// rbexd.color1 is used, so a shorter colour array leaves the remaining points on that
			/// default.
			/// </summary>
			internal void rbewz(int index)
			{
				if (rbexc != null && index < rbexc.Length)
				{
					rbexb.rbfjt[index].Color = rbexc[index];
				}
				else
				{
					rbexb.rbfjt[index].Color = rbexd.color1;
				}
				rbexb.rbfjt[index].rbejm.X = rbewd[index].X;
				rbexb.rbfjt[index].rbejm.Y = rbewd[index].Y;
				rbexb.rbfjt[index].rbejm.Z = rbewd[index].Z;
			}
		}
		private sealed class daofn
		{
			public PointFloat3DWithIndex[] rbewm;
			public tavuf rbggt;
            public daofn() { }
            /// <summary>
            /// Copies the coordinates of one 3D point into rbggt.rbekx at the same index.
            /// </summary>
            internal void rbggu(int index)
			{
				rbggt.rbekx[index].X = rbewm[index].X;
				rbggt.rbekx[index].Y = rbewm[index].Y;
				rbggt.rbekx[index].Z = rbewm[index].Z;
			}
		}
		private sealed class daofo
		{
			public tavuf rbexb;
			public PointDouble3D[] rbexp;
			public int rbewg;
            public daofo() { }
            /// <summary>
            /// Narrows one double-precision point to float and stores it with the single colour
            /// rbewg.
            /// </summary>
            internal void rbexq(int index)
			{
				rbexb.rbfju[index].rbejm.X = (float)rbexp[index].X;
				rbexb.rbfju[index].rbejm.Y = (float)rbexp[index].Y;
				rbexb.rbfju[index].rbejm.Z = (float)rbexp[index].Z;
				rbexb.rbfju[index].Color = rbewg;
			}
		}
		private sealed class daofp
		{
			public tavsh[] rbevz;
			public PointFloat[] rbezp;
			public int rbewg;
			public daofp() { }
            /// <summary>
            /// Fills the three consecutive vertices of triangle number triangle (slots 3t to 3t+2)
            /// with their 2D points and one shared colour.
            /// </summary>
            internal void rbggv(int triangle)
			{
				this.rbevz[triangle * 3].rbejo = this.rbezp[triangle * 3].X;
				this.rbevz[triangle * 3].rbejp = this.rbezp[triangle * 3].Y;
				this.rbevz[triangle * 3].Color = this.rbewg;
				this.rbevz[triangle * 3 + 1].rbejo = this.rbezp[triangle * 3 + 1].X;
				this.rbevz[triangle * 3 + 1].rbejp = this.rbezp[triangle * 3 + 1].Y;
				this.rbevz[triangle * 3 + 1].Color = this.rbewg;
				this.rbevz[triangle * 3 + 2].rbejo = this.rbezp[triangle * 3 + 2].X;
				this.rbevz[triangle * 3 + 2].rbejp = this.rbezp[triangle * 3 + 2].Y;
				this.rbevz[triangle * 3 + 2].Color = this.rbewg;
			}
		}

		/// <summary>
		/// Adds one triangle's contribution to the running normal. The contribution is the cross
		/// product of the two edges from index0, negated and divided by its own squared length. For
		/// example, edges (1,0,0) and (0,1,0) give a cross of (0,0,1), a scale of -1, and add
		/// (0,0,-1). Edges (2,0,0) and (0,2,0) give (0,0,4), a scale of -1/16, and add (0,0,-0.25).
		/// </summary>
		private static void rbgdv<T>(int index0, int index1, int index2, ref float normalX, ref float normalY, ref float normalZ, ref daogg<T> data) where T : tawbk, tavse
		{
			Vector3 origin = data.rbfam[index0].rbroa;
			Vector3 vector = data.rbfam[index1].rbroa;
			float edge1X = vector.X - origin.X;
			float edge1Y = vector.Y - origin.Y;
			float edge1Z = vector.Z - origin.Z;
			Vector3 vector2 = data.rbfam[index2].rbroa;
			float edge2X = vector2.X - origin.X;
			float edge2Y = vector2.Y - origin.Y;
			float edge2Z = vector2.Z - origin.Z;
			// A triangle with an edge whose Y difference is negative infinity adds nothing.
			if (edge1Y != float.NegativeInfinity && edge2Y != float.NegativeInfinity)
			{
				float crossX = edge1Y * edge2Z - edge1Z * edge2Y;
				float crossY = edge1Z * edge2X - edge1X * edge2Z;
				float crossZ = edge1X * edge2Y - edge1Y * edge2X;
				float lengthSquared = crossX * crossX + crossY * crossY + crossZ * crossZ;
				// A degenerate triangle has a zero cross product, so the scaling is skipped and
				// zero is added.
				if (lengthSquared != 0.0)
				{
					float scale = -1f / lengthSquared;
					crossX *= scale;
					crossY *= scale;
					crossZ *= scale;
				}
				normalX += crossX;
				normalY += crossY;
				normalZ += crossZ;
			}
		}
	}
}
