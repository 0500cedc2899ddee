/*
 * Holds the per-item worker objects that Parallel.For loops in gtaqm run over triangle data, plus
 * small enums and structs the engine uses. eavft scores each triangle by the squared distance from
 * its centroid to kogpp. eavfu then copies triangles into vbujy in the order of the scored kogpq
 * array. Several classes test triangles, optionally shifted by per-item offsets, against points
 * and set a shared hit flag, stopping the loop on a hit. eavgb computes flat face normals, eavgd
 * sums and rescales per-vertex vectors, and eavge finds the nearest ray hit under a spin lock.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ElvaRo;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;

internal partial class gtaqm : RenderingEngineBase, gtast
	{
		private sealed partial class eavft<d> where d : gtans
		{
			/// <summary>
			/// Scores triangle index by the squared distance from its centroid to kogpp and stores
			/// it with the triangle's first slot in kogpq, so that array can later be ordered by
			/// distance. For index 2 the slots are 6, 7 and 8; when kogpn is set, those slots are
			/// looked up in it to get the vertex positions.
			/// </summary>
			internal void gxfke(int index)
			{
				int firstIndex = index * 3;
				int vertexA = firstIndex;
				int vertexB = firstIndex + 1;
				int vertexC = firstIndex + 2;
				if (kogpn != null)
				{
					vertexA = (int)kogpn[firstIndex];
					vertexB = (int)kogpn[firstIndex + 1];
					vertexC = (int)kogpn[firstIndex + 2];
				}
				Vector3 centroid = kogpo[vertexA].wnfbu + kogpo[vertexB].wnfbu + kogpo[vertexC].wnfbu;
				// Dividing the sum of the three positions by 3 gives the centroid. Squared
				// distance skips a square root and keeps the same ordering.
				centroid /= 3f;
				float distanceSquared;
				Vector3.DistanceSquared(ref centroid, ref kogpp, out distanceSquared);
				kogpq[index] = new eavdz(distanceSquared, firstIndex);
			}
		}

		/// <summary>
		/// Copy step that runs after kogpq has been filled: output triangle index receives the
		/// triangle whose first slot is stored at kogpq[index].
		/// </summary>
		private sealed class eavfu<d> where d : gtans
		{
			public d[] vbujy;

			public eavft<d> vbujz;

			internal void nweie(int index)
			{
				int target = index * 3;
				// For example, if kogpq[0].jktgx is 9, kogpo[9], kogpo[10] and kogpo[11] become
				// vbujy[0], vbujy[1] and vbujy[2].
				int source = vbujz.kogpq[index].jktgx;
				vbujy[target] = vbujz.kogpo[source];
				vbujy[target + 1] = vbujz.kogpo[source + 1];
				vbujy[target + 2] = vbujz.kogpo[source + 2];
			}
		}

		private sealed class eavfv
		{
			public double[][,] ulnuh;

			public gtatg ulnui;

			public float[][][] ulnuj;

			public double[][][,] ulnuk;

			public unsafe float* ulnul;

			/// <summary>
			/// Uses the first non-null source among the three per-index arrays, so at most one
			/// converter runs per index, and nothing is written if all three are null. The
			/// destination is ulnul advanced by ulnui.npywa[index] floats.
			/// </summary>
			internal unsafe void fajsq(int index)
			{
				if (ulnuh[index] != null)
				{
					gtaqm.ceiew(ulnuh[index], ulnui, index, ulnul + ulnui.npywa[index]);
					return;
				}
				if (ulnuj[index] != null)
				{
					gtaqm.ceiey(ulnuj[index], ulnui, index, ulnul + ulnui.npywa[index]);
					return;
				}
				if (ulnuk[index] != null)
				{
					gtaqm.ceiex(ulnuk[index], ulnui, index, ulnul + ulnui.npywa[index]);
				}
			}
		}

		private sealed class eavfw<a> where a : IPositionXYContainer
		{
			public PointFloat[] gmpiu;

			public a[] gmpiv;

			public Vector2 gmpiw;

			public Vector2 gmpix;

			public Vector2 gmpiy;

			public Vector2 gmpiz;

			public bool gmpja;

			public int gmpjb;

			/// <summary>
			/// Walks gmpiv as a triangle strip of gmpjb vertices, which gives gmpjb - 2 triangles,
			/// each shifted by gmpiu[index]. Each triangle is tested against the four points gmpiw
			/// to gmpiz with hnqdr. Any hit sets gmpja and stops the parallel loop; Stop only keeps
			/// new iterations from starting, so the current strip loop still runs to its end.
			/// </summary>
			internal void qvfgt(int index, ParallelLoopState loopState)
			{
				Vector2 offset = new Vector2(gmpiu[index].X, gmpiu[index].Y);
				Vector2 p0;
				Vector2 p1;
				Vector2 p2;
				int i0 = 0;
				int i1 = 1;
				int i2 = 2;
				for (int i = 0; i < gmpjb - 2; i++)
				{
					p0 = gmpiv[i0].Pos + offset;
					p1 = gmpiv[i1].Pos + offset;
					p2 = gmpiv[i2].Pos + offset;
					if (RenderingEngineBase.hnqdr(p0, p1, p2, gmpiw) || RenderingEngineBase.hnqdr(p0, p1, p2, gmpix) || RenderingEngineBase.hnqdr(p0, p1, p2, gmpiy) || RenderingEngineBase.hnqdr(p0, p1, p2, gmpiz))
					{
						gmpja = true;
						loopState.Stop();
					}
					// The index pattern alternates between odd and even steps, so the triangles
					// come out as (0,1,2), (1,3,2), (2,3,4), (3,5,4) and so on.
					i0 = i + 1;
					if (i % 2 == 0)
					{
						i1 = i0 + 2;
						i2 = i0 + 1;
					}
					else
					{
						i1 = i0 + 1;
						i2 = i0 + 2;
					}
				}
			}
		}

		private sealed class eavfx
		{
			public PointFloat[] srooq;

			public gtank[] sroor;

			public Vector3 sroos;

			public Vector3 sroot;

			public Vector3 sroou;

			public Vector3 sroov;

			public bool sroow;

			public int sroox;

			/// <summary>
			/// Treats sroor as a triangle list of sroox vertices and adds offset srooq[index] to
			/// each vertex. It places the vertices in the Z = 0 plane and tests the four points
			/// sroos to sroov with hnqdp. A hit sets sroow and stops the loop.
			/// </summary>
			internal void krxto(int index, ParallelLoopState loopState)
			{
				PointFloat offset = srooq[index];
				Vector3 p0;
				p0.Z = 0f;
				Vector3 p1;
				p1.Z = 0f;
				Vector3 p2;
				p2.Z = 0f;
				// sroox is expected to be a multiple of 3, because i + 2 is read without a bound
				// check.
				for (int i = 0; i < sroox; i += 3)
				{
					p0.X = sroor[i].iyhni + offset.X;
					p0.Y = sroor[i].iyhnj + offset.Y;
					p1.X = sroor[i + 1].iyhni + offset.X;
					p1.Y = sroor[i + 1].iyhnj + offset.Y;
					p2.X = sroor[i + 2].iyhni + offset.X;
					p2.Y = sroor[i + 2].iyhnj + offset.Y;
					if (RenderingEngineBase.hnqdp(p0, p1, p2, sroos) || RenderingEngineBase.hnqdp(p0, p1, p2, sroot) || RenderingEngineBase.hnqdp(p0, p1, p2, sroou) || RenderingEngineBase.hnqdp(p0, p1, p2, sroov))
					{
						sroow = true;
						loopState.Stop();
					}
				}
			}
		}

		private sealed class eavfy
		{
			public gtanh[] eqorf;

			public Vector3 eqorg;

			public float eqorh;

			public bool eqori;

			public PointFloat[] eqorj;

			public int eqork;

			/// <summary>
			/// One iteration per unshifted triangle: the vertices from index * 3 onward are tested
			/// against eqorg and eqorh with hnqds.
			/// </summary>
			internal void ywxgh(int index, ParallelLoopState loopState)
			{
				Vector3 p0;
				p0.Z = 0f;
				Vector3 p1;
				p1.Z = 0f;
				Vector3 p2;
				p2.Z = 0f;
				int first = index * 3;
				p0.X = eqorf[first].dvaep;
				p0.Y = eqorf[first].dvaeq;
				p1.X = eqorf[first + 1].dvaep;
				p1.Y = eqorf[first + 1].dvaeq;
				p2.X = eqorf[first + 2].dvaep;
				p2.Y = eqorf[first + 2].dvaeq;
				if (RenderingEngineBase.hnqds(p0, p1, p2, eqorg, eqorh))
				{
					eqori = true;
					loopState.Stop();
				}
			}

			/// <summary>
			/// One iteration per offset in eqorj: every triangle among the first eqork vertices is
			/// shifted and tested. A hit sets eqori and calls Break, which still lets iterations
			/// with lower indexes run, and the inner loop keeps testing the remaining triangles.
			/// </summary>
			internal void ywxgi(int index, ParallelLoopState loopState)
			{
				PointFloat offset = eqorj[index];
				for (int i = 0; i < eqork; i += 3)
				{
					Vector3 p0;
					p0.Z = 0f;
					Vector3 p1;
					p1.Z = 0f;
					Vector3 p2;
					p2.Z = 0f;
					p0.X = eqorf[i].dvaep + offset.X;
					p0.Y = eqorf[i].dvaeq + offset.Y;
					p1.X = eqorf[i + 1].dvaep + offset.X;
					p1.Y = eqorf[i + 1].dvaeq + offset.Y;
					p2.X = eqorf[i + 2].dvaep + offset.X;
					p2.Y = eqorf[i + 2].dvaeq + offset.Y;
					if (RenderingEngineBase.hnqds(p0, p1, p2, eqorg, eqorh))
					{
						eqori = true;
						loopState.Break();
					}
				}
			}
		}

		private sealed class eavfz
		{
			public gtani[] doxxu;

			public Vector3 doxxv;

			public Vector3 doxxw;

			public Vector3 doxxx;

			public Vector3 doxxy;

			public bool doxxz;

			public PointFloat[] doxya;

			public int doxyb;

			/// <summary>
			/// Per-triangle test like eavfx, but it reads X and Y from fjwej of the unshifted
			/// triangle starting at index * 3.
			/// </summary>
			internal void cplfy(int index, ParallelLoopState loopState)
			{
				Vector3 p0;
				p0.Z = 0f;
				Vector3 p1;
				p1.Z = 0f;
				Vector3 p2;
				p2.Z = 0f;
				int first = index * 3;
				p0.X = doxxu[first].fjwej.X;
				p0.Y = doxxu[first].fjwej.Y;
				p1.X = doxxu[first + 1].fjwej.X;
				p1.Y = doxxu[first + 1].fjwej.Y;
				p2.X = doxxu[first + 2].fjwej.X;
				p2.Y = doxxu[first + 2].fjwej.Y;
				if (RenderingEngineBase.hnqdp(p0, p1, p2, doxxv) || RenderingEngineBase.hnqdp(p0, p1, p2, doxxw) || RenderingEngineBase.hnqdp(p0, p1, p2, doxxx) || RenderingEngineBase.hnqdp(p0, p1, p2, doxxy))
				{
					doxxz = true;
					loopState.Stop();
				}
			}

			/// <summary>
			/// Per-offset test: scans doxyb / 3 triangles shifted by doxya[index], leaves the inner
			/// loop on the first hit, and then stops the parallel loop.
			/// </summary>
			internal void cplfz(int index, ParallelLoopState loopState)
			{
				PointFloat offset = doxya[index];
				for (int i = 0; i < doxyb / 3; i++)
				{
					Vector3 p0;
					p0.Z = 0f;
					Vector3 p1;
					p1.Z = 0f;
					Vector3 p2;
					p2.Z = 0f;
					int first = i * 3;
					p0.X = doxxu[first].fjwej.X + offset.X;
					p0.Y = doxxu[first].fjwej.Y + offset.Y;
					p1.X = doxxu[first + 1].fjwej.X + offset.X;
					p1.Y = doxxu[first + 1].fjwej.Y + offset.Y;
					p2.X = doxxu[first + 2].fjwej.X + offset.X;
					p2.Y = doxxu[first + 2].fjwej.Y + offset.Y;
					if (RenderingEngineBase.hnqdp(p0, p1, p2, doxxv) || RenderingEngineBase.hnqdp(p0, p1, p2, doxxw) || RenderingEngineBase.hnqdp(p0, p1, p2, doxxx) || RenderingEngineBase.hnqdp(p0, p1, p2, doxxy))
					{
						doxxz = true;
						break;
					}
				}
				// doxxz is shared by all iterations, so a hit found by another iteration also
				// triggers Stop here.
				if (doxxz)
				{
					loopState.Stop();
				}
			}
		}

		private sealed class eavgb
		{
			public bool elhae;

			public gtanl[] elhaf;

			public float elhag;

			/// <summary>
			/// Computes one flat normal per face and writes it to every vertex of that face. A face
			/// has 3 vertices when elhae is true and 4 otherwise, and only its first three vertices
			/// define the plane.
			/// </summary>
			internal void cmtyp(int index)
			{
				Vector3 v0;
				Vector3 v1;
				Vector3 v2;
				Vector3 normal;
				Vector3 edge1;
				Vector3 edge2;
				float length;
				float scale;
				int first = 0;
				if (elhae)
				{
					first = index * 3;
				}
				else
				{
					first = index * 4;
				}
				v0 = elhaf[first].vqtel;
				v1 = elhaf[first + 1].vqtel;
				v2 = elhaf[first + 2].vqtel;
				edge1.X = v1.X - v0.X;
				edge1.Y = v1.Y - v0.Y;
				edge1.Z = v1.Z - v0.Z;
				edge2.X = v2.X - v0.X;
				edge2.Y = v2.Y - v0.Y;
				edge2.Z = v2.Z - v0.Z;
				// Cross product of edge1 and edge2. For v0 (0,0,0), v1 (1,0,0) and v2 (0,1,0) it
				// is (0,0,1); with elhag 1 the stored normal becomes (0,0,-1).
				normal.X = edge1.Y * edge2.Z - edge1.Z * edge2.Y;
				normal.Y = edge1.Z * edge2.X - edge1.X * edge2.Z;
				normal.Z = edge1.X * edge2.Y - edge1.Y * edge2.X;
				length = (float)Math.Sqrt(normal.X * normal.X + normal.Y * normal.Y + normal.Z * normal.Z);
				// Scaling by -elhag / length gives a vector of length |elhag| pointing opposite
				// the cross product. A degenerate face keeps the zero vector.
				if (length != 0f)
				{
					scale = (0f - elhag) / length;
					normal.X *= scale;
					normal.Y *= scale;
					normal.Z *= scale;
				}
				elhaf[first + 2].vqtem.X = (elhaf[first + 1].vqtem.X = (elhaf[first].vqtem.X = normal.X));
				elhaf[first + 2].vqtem.Y = (elhaf[first + 1].vqtem.Y = (elhaf[first].vqtem.Y = normal.Y));
				elhaf[first + 2].vqtem.Z = (elhaf[first + 1].vqtem.Z = (elhaf[first].vqtem.Z = normal.Z));
				if (!elhae)
				{
					elhaf[first + 3].vqtem.X = normal.X;
					elhaf[first + 3].vqtem.Y = normal.Y;
					elhaf[first + 3].vqtem.Z = normal.Z;
				}
			}
		}

		private sealed class eavgd<a> where a : gtans, gtamx
		{
			public eavec[] hqxes;

			public uint[] hqxet;

			public a[] hqxeu;

			public int hqxev;

			public float hqxew;

			/// <summary>
			/// Hands each eavec entry to ceihj together with the shared index and vertex arrays.
			/// Run it before yeldf, which reads the fhppz arrays of these entries.
			/// </summary>
			internal void yelde(int index)
			{
				gtaqm.ceihj<a>(hqxes[index], hqxet, hqxeu);
			}

			/// <summary>
			/// For a vertex index, sums the vectors stored at that slot in the first hqxev entries
			/// of hqxes and rescales the sum to length hqxew. hqxes[0] is always read, so at least
			/// one entry must exist, and a zero sum leaves ydeus unchanged. Example: a sum of
			/// (3,0,4) with hqxew 1 has length 5 and gives (0.6,0,0.8).
			/// </summary>
			internal void yeldf(int index)
			{
				float sumX = hqxes[0].fhppz[index].X;
				float sumY = hqxes[0].fhppz[index].Y;
				float sumZ = hqxes[0].fhppz[index].Z;
				for (int i = 1; i < hqxev; i++)
				{
					sumX += hqxes[i].fhppz[index].X;
					sumY += hqxes[i].fhppz[index].Y;
					sumZ += hqxes[i].fhppz[index].Z;
				}
				float length = (float)Math.Sqrt(sumX * sumX + sumY * sumY + sumZ * sumZ);
				if (length != 0f)
				{
					float scale = hqxew / length;
					hqxeu[index].ydeus = new Vector3(scale * sumX, scale * sumY, scale * sumZ);
				}
			}
		}

		private sealed class eavge<e> where e : gtans
		{
			public e[] upxql;

			public uint[] upxqm;

			public Ray upxqn;

			public SpinLock upxqo;

			public float upxqp;

			public int upxqq;

			/// <summary>
			/// Ray test for an indexed triangle list: upxqm maps the three slots from index * 3 to
			/// vertices in upxql. A hit closer than upxqp replaces the nearest distance and records
			/// the triangle's first slot in upxqq, so the starting value of upxqp caps which hits
			/// count.
			/// </summary>
			internal void ebyfy(int index)
			{
				int first = index * 3;
				Vector3 v0 = upxql[(int)upxqm[first]].wnfbu;
				Vector3 v1 = upxql[(int)upxqm[first + 1]].wnfbu;
				Vector3 v2 = upxql[(int)upxqm[first + 2]].wnfbu;
				if (!upxqn.Intersects(ref v0, ref v1, ref v2, out var hitPoint))
				{
					return;
				}
				float distance = Vector3.Distance(upxqn.Position, hitPoint);
				bool lockTaken = false;
				// The comparison and both writes happen under the spin lock, so distance and slot
				// are always updated together. SpinLock is a struct, so it is used in place
				// through the field.
				upxqo.Enter(ref lockTaken);
				if (distance < upxqp)
				{
					upxqp = distance;
					upxqq = first;
				}
				if (lockTaken)
				{
					upxqo.Exit(useMemoryBarrier: false);
				}
			}

			/// <summary>
			/// Same test for a non-indexed list, where the vertices are read directly from index *
			/// 3 onward.
			/// </summary>
			internal void ebyfz(int index)
			{
				int first = index * 3;
				Vector3 v0 = upxql[first].wnfbu;
				Vector3 v1 = upxql[first + 1].wnfbu;
				Vector3 v2 = upxql[first + 2].wnfbu;
				if (!upxqn.Intersects(ref v0, ref v1, ref v2, out var hitPoint))
				{
					return;
				}
				float distance = Vector3.Distance(upxqn.Position, hitPoint);
				bool lockTaken = false;
				upxqo.Enter(ref lockTaken);
				if (distance < upxqp)
				{
					upxqp = distance;
					upxqq = first;
				}
				if (lockTaken)
				{
					upxqo.Exit(useMemoryBarrier: false);
				}
			}
		}

		/// <summary>
		/// Members start at 1, so default(eavdv), which is 0, is not a named member.
		/// </summary>
		internal enum eavdv
		{
			fpxkw = 1,
			fpxkx = 2,
			fpxky = 3,
			fpxkz = 4,
			fpxla = 5,
			fpxlb = 6,
			fpxlc = 7,
			fpxld = 8,
			fpxle = 9,
			fpxlf = 10,
			fpxlg = 11,
			fpxlh = 12,
			fpxli = 13,
			fpxlj = 14,
			fpxlk = 15,
			fpxll = 16,
			fpxlm = 17
		}

		private struct eavdw
		{
			internal float rjesc;

			internal float rjesd;

			internal float rjese;

			internal float rjesf;

			internal float rjesg;

			internal float rjesh;

			internal float rjesi;

			internal float rjesj;

			internal float rjesk;

			internal float rjesl;

			internal int rjesm;

			internal int rjesn;

			internal int rjeso;

			internal int rjesp;

			internal int rjesq;

			internal int rjesr;

			internal int rjess;

			internal int rjest;

			internal int rjesu;

			internal int rjesv;

			internal int rjesw;

			internal int rjesx;

			internal float rjesy;

			internal float rjesz;

			internal Vector4 rjeta;
		}

		private struct eavdx
		{
			public int udhlx;
		}

		private delegate int eavdy<a>(a[] items, float value) where a : IPositionXYContainer;

		internal enum eavea
		{
			bxuvz,
			bxuwa,
			bxuwb,
			bxuwc
		}

		/// <summary>
		/// fhppz holds one vector per vertex slot, and eavgd.yeldf reads it by vertex index.
		/// </summary>
		internal struct eavec
		{
			internal int fhppx;

			internal int fhppy;

			internal Vector3[] fhppz;
		}

		internal struct eaved
		{
			public float cltrp;

			public float cltrq;

			public float cltrr;

			public float cltrs;

			public float cltrt;

			public float cltru;
		}

		private enum eavee
		{
			rsbfi,
			rsbfj,
			rsbfk,
			rsbfl
		}

		/// <summary>
		/// Carries the engine, two strings, a ShaderFlags value and a ShaderMacro array together as
		/// one value.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		private struct eaveh
		{
			public gtaqm ddmoj;

			public string ddmok;

			public string ddmol;

			public ShaderFlags ddmom;

			public ShaderMacro[] ddmon;
		}

		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		private struct eavgc<a> where a : gtans, gtamx
		{
			public a[] ahipu;
		}
	}
