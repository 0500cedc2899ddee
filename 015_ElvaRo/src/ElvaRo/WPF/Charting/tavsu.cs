/*
 * Fills Direct3D 9 vertex arrays for chart markers and surfaces one item at a time, computes flat
 * and averaged normals, finds the triangle a ray hits nearest its origin, and issues the draw
 * calls for filled buffers. Each nested helper holds its inputs in public fields that the caller
 * sets first. It then exposes methods that take an item index and write only that item's slice of
 * a shared output array. The marker builders place item avwyh at avwyh times a fixed stride and
 * add per-shape offset vectors to the item's center point, so calls for different indices touch
 * separate slices as long as the stride covers every vertex one call writes. The picking helper
 * guards its shared best-hit fields with a spin lock, and xtxxm hands the filled arrays to the
 * device or to rbesf with a chosen primitive type.
 */
using System;
using System.Linq;
using System.Windows;
using System.Runtime.CompilerServices;
using ElvaRo.DirectX;
using ElvaRo.RenderingDefinitions;
using SharpDX.Direct3D9;
using SharpDX;
using System.Threading;


namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// DX9 Rendering Engine.
	/// </summary>
	partial class tavsu: ElvaRo.RenderingEngine.RenderingEngineBase
	{
		#region Optimization ops
		private sealed partial class xtxwy
		{
			/// <summary>
			/// Copies item avwyh of rbexr into the same slot of rbexb.rbekk, field by field:
			/// position X, Y, Z, normal NX, NY, NZ, and color. The two arrays stay aligned index
			/// for index.
			/// </summary>
			internal void rbexu(int avwyh)
			{
				int index = (int)avwyh;
				
					rbexb.rbekk[index].rbejm.X = rbexr[avwyh].X;
					rbexb.rbekk[index].rbejm.Y = rbexr[avwyh].Y;
					rbexb.rbekk[index].rbejm.Z = rbexr[avwyh].Z;

					rbexb.rbekk[index].rbejn.X = rbexr[avwyh].NX;
					rbexb.rbekk[index].rbejn.Y = rbexr[avwyh].NY;
					rbexb.rbekk[index].rbejn.Z = rbexr[avwyh].NZ;

					rbexb.rbekk[index].Color = rbexr[avwyh].Color;
			}
			/// <summary>
			/// Does the same for rbext but writes at rbexs + avwyh, which places the second source
			/// after the first rbexs slots. For example, with rbexs = 100, item 0 of rbext lands in
			/// slot 100.
			/// </summary>
			internal void rbexv(int avwyh)
			{
				int index = (int)(rbexs + avwyh);
				
					rbexb.rbekk[index].rbejm.X = rbext[avwyh].X;
					rbexb.rbekk[index].rbejm.Y = rbext[avwyh].Y;
					rbexb.rbekk[index].rbejm.Z = rbext[avwyh].Z;

					rbexb.rbekk[index].rbejn.X = rbext[avwyh].NX;
					rbexb.rbekk[index].rbejn.Y = rbext[avwyh].NY;
					rbexb.rbekk[index].rbejn.Z = rbext[avwyh].NZ;

					rbexb.rbekk[index].Color = rbext[avwyh].Color;
			}
		}
		/// <summary>
		/// Builds a triangle-list marker for each point: a fill of rbeyc triangles and, when rbexx
		/// is set, a border band. Each marker owns rbexw consecutive vertices of rbevz starting at
		/// avwyh * rbexw. So rbexw must be at least 3 * rbeyc, or 9 * rbeyc with the border, or
		/// neighbouring markers overwrite each other.
		/// </summary>
		private sealed class xtxwz
		{
			public int rbexw;
			public bool rbexx;
			public tavsw[] rbevz;
			public PointFloat[] rbexy;
			public SharpDX.Vector2[] rbexz;
			public tavuv rbeya;
			public SharpDX.Vector2[] rbeyb;
			public int rbeyc;
			public int rbeyd;
			public tavuv rbeye;
			public tavuv rbeyf;
			internal void rbeyg(int avwyh)
			{				
				int offset = (int)(avwyh*(rbexw));

				// Each border pass emits two triangles, six vertices in rbeya color, joining
				// rbexz[j] and rbexz[j+1] to rbeyb[index+1] and rbeyb[index]. When rbeyd is 3,
				// index = 3k+1 makes these the second and third vertices of fill triangle k, so
				// each quad sits on the fill edge opposite that triangle's first vertex. Pass 1,
				// for example, uses rbexz[2], rbexz[3], rbeyb[5] and rbeyb[4].
				if (rbexx)
				{
					int index = 1;int j = 0;
					for (int i=0; i< rbeyc; i++)
					{
						rbevz[offset].rbejo = rbexy[(int)avwyh].X + rbexz[j].X;
						rbevz[offset].rbejp = rbexy[(int)avwyh].Y + rbexz[j].Y;
						rbevz[offset].Color = rbeya[(int)avwyh];
						offset++;

						rbevz[offset].rbejo = rbexy[(int)avwyh].X + rbexz[j+1].X;
						rbevz[offset].rbejp = rbexy[(int)avwyh].Y + rbexz[j+1].Y;
						rbevz[offset].Color = rbeya[(int)avwyh];
						offset++;

						rbevz[offset].rbejo = rbexy[(int)avwyh].X + rbeyb[index + 1].X;
						rbevz[offset].rbejp = rbexy[(int)avwyh].Y + rbeyb[index + 1].Y;
						rbevz[offset].Color = rbeya[(int)avwyh];
						offset++;

						rbevz[offset].rbejo = rbexy[(int)avwyh].X + rbexz[j].X;
						rbevz[offset].rbejp = rbexy[(int)avwyh].Y + rbexz[j].Y;
						rbevz[offset].Color = rbeya[(int)avwyh];
						offset++;

						rbevz[offset].rbejo = rbexy[(int)avwyh].X + rbeyb[index + 1].X;
						rbevz[offset].rbejp = rbexy[(int)avwyh].Y + rbeyb[index + 1].Y;
						rbevz[offset].Color = rbeya[(int)avwyh];
						offset++;

						rbevz[offset].rbejo = rbexy[(int)avwyh].X + rbeyb[index].X;
						rbevz[offset].rbejp = rbexy[(int)avwyh].Y + rbeyb[index].Y;
						rbevz[offset].Color = rbeya[(int)avwyh];
						offset++;

						j += 2;
						index += 3;
					}
				}

				// Fill triangle i reads rbeyb[i*rbeyd] through rbeyb[i*rbeyd+2], so rbeyd is the
				// step between triangles and must be at least 3 for them not to share entries. The
				// first vertex takes rbeye and the other two take rbeyf.
				for (int i=0; i< rbeyc; i++)
				{
					rbevz[offset].rbejo = rbexy[(int)avwyh].X + rbeyb[i*rbeyd].X;
					rbevz[offset].rbejp = rbexy[(int)avwyh].Y + rbeyb[i*rbeyd].Y;
					rbevz[offset].Color = rbeye[(int)avwyh];
					offset++;

					rbevz[offset].rbejo = rbexy[(int)avwyh].X + rbeyb[i*rbeyd + 1].X;
					rbevz[offset].rbejp = rbexy[(int)avwyh].Y + rbeyb[i*rbeyd + 1].Y;
					rbevz[offset].Color = rbeyf[(int)avwyh];
					offset++;

					rbevz[offset].rbejo = rbexy[(int)avwyh].X + rbeyb[i*rbeyd + 2].X;
					rbevz[offset].rbejp = rbexy[(int)avwyh].Y + rbeyb[i*rbeyd + 2].Y;
					rbevz[offset].Color = rbeyf[(int)avwyh];
					offset++;
				}
			}
		}
		/// <summary>
		/// Builds a closed band as a triangle list. For each of rbeyh segments it emits two
		/// triangles bridging the offset rings rbeyi and rbeyj around the item's center, giving 6 *
		/// rbeyh vertices per item at stride rbexw.
		/// </summary>
		private sealed class xtxxa
		{
			public int rbexw;
			public PointFloat[] rbexy;
			public int rbeyh;
			public tavsw[] rbevz;
			public SharpDX.Vector2[] rbeyi;
			public tavuv rbeyf;
			public SharpDX.Vector2[] rbeyj;
			public System.Action<Int32> rbeyk;
			internal void rbeyl(int avwyh)
			{
				int offset = (int)(avwyh*rbexw);
				for (int i=0; i<rbeyh; i++)
				{
					PointFloat pt = rbexy[(int)avwyh];

					int si = i + 1;
					// si wraps to 0 on the last segment so the band closes on itself. With rbeyh =
					// 8, segment 7 joins offsets 7 and 0.
					if (i == rbeyh-1) si = 0;

					rbevz[offset].rbejo = pt.X + rbeyi[i].X;
					rbevz[offset].rbejp = pt.Y + rbeyi[i].Y;
					// offset / rbexw recovers the item index while offset stays inside this item's
					// slice. For example, rbexw = 24 and avwyh = 2 give offsets 48 to 71, all of
					// which divide to 2, so every vertex takes rbeyf[2]. This holds whenever rbexw
					// is at least 6 * rbeyh.
					rbevz[offset].Color = rbeyf[offset / rbexw];
					offset++;

					rbevz[offset].rbejo = pt.X + rbeyj[i].X;
					rbevz[offset].rbejp = pt.Y + rbeyj[i].Y;
					rbevz[offset].Color = rbeyf[offset / rbexw];
					offset++;

					rbevz[offset].rbejo = pt.X + rbeyi[si].X;
					rbevz[offset].rbejp = pt.Y + rbeyi[si].Y;
					rbevz[offset].Color = rbeyf[offset / rbexw];
					offset++;

					rbevz[offset].rbejo = pt.X + rbeyj[i].X;
					rbevz[offset].rbejp = pt.Y + rbeyj[i].Y;
					rbevz[offset].Color = rbeyf[offset / rbexw];
					offset++;

					rbevz[offset].rbejo = pt.X + rbeyj[si].X;
					rbevz[offset].rbejp = pt.Y + rbeyj[si].Y;
					rbevz[offset].Color = rbeyf[offset / rbexw];
					offset++;

					rbevz[offset].rbejo = pt.X + rbeyi[si].X;
					rbevz[offset].rbejp = pt.Y + rbeyi[si].Y;
					rbevz[offset].Color = rbeyf[offset / rbexw];
					offset++;
				}
			}
			/// <summary>
			/// Forwards the index to the rbeyk delegate, which must be assigned first; invoking a
			/// null delegate throws NullReferenceException.
			/// </summary>
			internal void rbeym(int avwyh)
			{
				rbeyk((int)avwyh);
			}
		}
		/// <summary>
		/// Builds a filled polygon as a triangle list. Each of rbeyh sides becomes one triangle:
		/// the center in rbeye color plus two consecutive rim offsets from rbeyn in rbeyf color.
		/// That gives 3 * rbeyh vertices from avwyh * rbexw, with the last side wrapping to
		/// rbeyn[0].
		/// </summary>
		private sealed class xtxxb
		{
			public int rbexw;
			public tavsw[] rbevz;
			public PointFloat[] rbexy;
			public tavuv rbeye;
			public SharpDX.Vector2[] rbeyn;
			public tavuv rbeyf;
			public int rbeyh;
			internal void rbeyo(int avwyh)
			{
				int offset = (int)(avwyh*rbexw);

				for (int i=0; i<rbeyh; i++)
				{
					rbevz[offset].rbejo = rbexy[(int)avwyh].X;
					rbevz[offset].rbejp = rbexy[(int)avwyh].Y;
					rbevz[offset].Color = rbeye[avwyh];
					offset++;

					rbevz[offset].rbejo = rbexy[(int)avwyh].X + rbeyn[i].X;
					rbevz[offset].rbejp = rbexy[(int)avwyh].Y + rbeyn[i].Y;
					rbevz[offset].Color = rbeyf[avwyh];
					offset++;

					int si = i + 1;
					if (i == rbeyh-1) si = 0;

					rbevz[offset].rbejo = rbexy[(int)avwyh].X + rbeyn[si].X;
					rbevz[offset].rbejp = rbexy[(int)avwyh].Y + rbeyn[si].Y;
					rbevz[offset].Color = rbeyf[avwyh];
					offset++;
				}
			}
		}
		/// <summary>
		/// Builds a fan of rbeyp triangles around the center, optionally preceded by a border band.
		/// Each item's slice is (rbeyp + rbeyq) * 3 vertices, so rbeyq * 3 slots come before the
		/// fan and must hold the rbeyu border vertices. For example, rbeyp = 12 and rbeyq = 24 give
		/// 108 slots: 72 border plus 36 fan.
		/// </summary>
		private sealed class xtxxc
		{
			public int rbeyp;
			public int rbeyq;
			public bool rbexx;
			public SharpDX.Vector2[] rbeyr;
			public SharpDX.Vector2[] rbeys;
			public tavsw[] rbevz;
			public PointFloat[] rbexy;
			public tavuv rbeyt;
			public int rbeyu;
			public tavuv rbeye;
			public tavuv rbeyf;
			public int rbeyv;
			internal void rbeyw(int avwyh)
			{
				int offset = (int)(avwyh*(rbeyp+rbeyq)*3);

				if (rbexx)
				{
					// Twelve quads, each split into two triangles, join positions 0 to 11 of rbeyr
					// to the same positions of rbeys, 72 entries in all. Both arrays therefore
					// need at least 12 entries, and rbeyu can be at most 72. The table is rebuilt
					// on every call from the current offsets, and its first rbeyu entries are
					// written in rbeyt color.
					SharpDX.Vector2[] array = new SharpDX.Vector2[] {
						rbeyr[1], rbeyr[2], rbeys[2], 
						rbeyr[1], rbeys[2], rbeys[1], 

						rbeyr[2], rbeyr[3], rbeys[2], 
						rbeys[2], rbeyr[3], rbeys[3], 

						rbeyr[3], rbeyr[4], rbeys[4], 
						rbeyr[3], rbeys[4], rbeys[3], 

						rbeyr[4], rbeyr[5], rbeys[4], 
						rbeys[4], rbeyr[5], rbeys[5], 

						rbeys[5], rbeyr[5], rbeyr[6], 
						rbeys[6], rbeys[5], rbeyr[6], 

						rbeyr[6], rbeyr[7], rbeys[7], 
						rbeys[6], rbeyr[6], rbeys[7], 

						rbeys[8], rbeyr[7], rbeyr[8], 
						rbeys[8], rbeys[7], rbeyr[7], 

						rbeyr[9], rbeys[8], rbeyr[8], 
						rbeys[9], rbeys[8], rbeyr[9], 

						rbeys[10], rbeyr[9], rbeyr[10], 
						rbeys[10], rbeys[9], rbeyr[9], 

						rbeyr[11], rbeys[10], rbeyr[10], 
						rbeyr[11], rbeys[11], rbeys[10], 

						rbeyr[11], rbeyr[0], rbeys[11], 
						rbeyr[0], rbeys[0], rbeys[11], 

						rbeyr[1], rbeys[1], rbeyr[0], 
						rbeys[1], rbeys[0], rbeyr[0],
					};

					for (int j = 0; j < rbeyu; j++)
					{
						rbevz[offset].rbejo = rbexy[avwyh].X + array[j].X;
						rbevz[offset].rbejp = rbexy[avwyh].Y + array[j].Y;
						rbevz[offset].Color = rbeyt[avwyh];
						offset++;
					}
				}
				
				// Writes rbeyp fan triangles, each with the center in rbeye and two rim points
				// from rbeys in rbeyf. The rim wraps back to rbeys[0] when i equals rbeyv - 1.
				for (int i=0; i<rbeyp; i++)
				{
					rbevz[offset].rbejo = rbexy[avwyh].X;
					rbevz[offset].rbejp = rbexy[avwyh].Y;
					rbevz[offset].Color = rbeye[avwyh];
					offset++;

					rbevz[offset].rbejo = rbexy[avwyh].X + rbeys[i].X;
					rbevz[offset].rbejp = rbexy[avwyh].Y + rbeys[i].Y;
					rbevz[offset].Color = rbeyf[avwyh];
					offset++;

					int si = i + 1;
					if (i == rbeyv-1) si = 0;

					rbevz[offset].rbejo = rbexy[avwyh].X + rbeys[si].X;
					rbevz[offset].rbejp = rbexy[avwyh].Y + rbeys[si].Y;
					rbevz[offset].Color = rbeyf[avwyh];
					offset++;
				}
			}
		}
		/// <summary>
		/// Shared input for xtxxe and xtxxf: output vertices, center points, rim offsets and rim
		/// count, so both builders read one set of arrays.
		/// </summary>
		private sealed class xtxxd
		{
			public tavsw[] rbevz;
			public PointFloat[] rbexy;
			public SharpDX.Vector2[] rbeyn;
			public int rbeyh;
		}
		/// <summary>
		/// Builds two triangles per item from six offset pairs added to the item's center at stride
		/// rbexw. The offsets are the same for every item; only the center and the per-item colors
		/// vary. Vertices two and four share rbezc, and vertices three and six share rbezf.
		/// </summary>
		private sealed class xtxxe
		{
			public int rbexw;
			public float rbeyx;
			public float rbeyy;
			public tavuv rbeyz;
			public float rbeza;
			public float rbezb;
			public tavuv rbezc;
			public float rbezd;
			public float rbeze;
			public tavuv rbezf;
			public float rbezg;
			public float rbezh;
			public float rbezi;
			public float rbezj;
			public tavuv rbezk;
			public float rbezl;
			public float rbezm;
			public xtxxd rbewi;
			internal void rbezn(int avwyh)
			{
				int offset = (int)(avwyh*(rbexw));

				rbewi.rbevz[offset].rbejo = rbewi.rbexy[avwyh].X + rbeyx;
				rbewi.rbevz[offset].rbejp = rbewi.rbexy[avwyh].Y + rbeyy;
				rbewi.rbevz[offset].Color = rbeyz[avwyh];
				offset++;

				rbewi.rbevz[offset].rbejo = rbewi.rbexy[avwyh].X + rbeza;
				rbewi.rbevz[offset].rbejp = rbewi.rbexy[avwyh].Y + rbezb;
				rbewi.rbevz[offset].Color = rbezc[avwyh];
				offset++;

				rbewi.rbevz[offset].rbejo = rbewi.rbexy[avwyh].X + rbezd;
				rbewi.rbevz[offset].rbejp = rbewi.rbexy[avwyh].Y + rbeze;
				rbewi.rbevz[offset].Color = rbezf[avwyh];
				offset++;

				rbewi.rbevz[offset].rbejo = rbewi.rbexy[avwyh].X + rbezg;
				rbewi.rbevz[offset].rbejp = rbewi.rbexy[avwyh].Y + rbezh;
				rbewi.rbevz[offset].Color = rbezc[avwyh];
				offset++;

				rbewi.rbevz[offset].rbejo = rbewi.rbexy[avwyh].X + rbezi;
				rbewi.rbevz[offset].rbejp = rbewi.rbexy[avwyh].Y + rbezj;
				rbewi.rbevz[offset].Color = rbezk[avwyh];
				offset++;

				rbewi.rbevz[offset].rbejo = rbewi.rbexy[avwyh].X + rbezl;
				rbewi.rbevz[offset].rbejp = rbewi.rbexy[avwyh].Y + rbezm;
				rbewi.rbevz[offset].Color = rbezf[avwyh];
				offset++;
			}
		}
		private sealed class xtxxf
		{
			public int rbexw;
			public tavuv rbeye;
			public tavuv rbeyf;
			public xtxxd rbewk;
			/// <summary>
			/// Same center-plus-rim fan as xtxxb, but vertices, centers, offsets and count are read
			/// through the shared xtxxd in rbewk.
			/// </summary>
			internal void rbezo(int avwyh)
			{
				int offset = (int)(avwyh*(rbexw));

				for (int i=0; i<rbewk.rbeyh; i++)
				{
					rbewk.rbevz[offset].rbejo = rbewk.rbexy[avwyh].X;
					rbewk.rbevz[offset].rbejp = rbewk.rbexy[avwyh].Y;
					rbewk.rbevz[offset].Color = rbeye[avwyh];
					offset++;

					rbewk.rbevz[offset].rbejo = rbewk.rbexy[avwyh].X + rbewk.rbeyn[i].X;
					rbewk.rbevz[offset].rbejp = rbewk.rbexy[avwyh].Y + rbewk.rbeyn[i].Y;
					rbewk.rbevz[offset].Color = rbeyf[avwyh];
					offset++;

					int si = i + 1;
					if (i == rbewk.rbeyh-1) si = 0;

					rbewk.rbevz[offset].rbejo = rbewk.rbexy[avwyh].X + rbewk.rbeyn[si].X;
					rbewk.rbevz[offset].rbejp = rbewk.rbexy[avwyh].Y + rbewk.rbeyn[si].Y;
					rbewk.rbevz[offset].Color = rbeyf[avwyh];
					offset++;
				}
			}
		}
		/// <summary>
		/// Copies ready-made triangles from rbezp into rbevz in one color. Call avwyh covers
		/// entries 3*avwyh to 3*avwyh+2, so both arrays need three entries per triangle.
		/// </summary>
		private sealed class xtxxg
		{
			public tavsw[] rbevz;
			public PointFloat[] rbezp;
			public int color;
			internal void rbezq(int avwyh)
			{
				rbevz[avwyh * 3].rbejo = rbezp[avwyh * 3].X;
				rbevz[avwyh * 3].rbejp = rbezp[avwyh * 3].Y;
				rbevz[avwyh * 3].Color = color;

				rbevz[avwyh * 3 + 1].rbejo = rbezp[avwyh * 3 + 1].X;
				rbevz[avwyh * 3 + 1].rbejp = rbezp[avwyh * 3 + 1].Y;
				rbevz[avwyh * 3 + 1].Color = color;

				rbevz[avwyh * 3 + 2].rbejo = rbezp[avwyh * 3 + 2].X;
				rbevz[avwyh * 3 + 2].rbejp = rbezp[avwyh * 3 + 2].Y;
				rbevz[avwyh * 3 + 2].Color = color;
			}
			/// <summary>
			/// Performs the same copy with the second and third points swapped, so points A, B, C
			/// come out as A, C, B. This reverses the winding, which decides the facing side under
			/// Direct3D back-face culling.
			/// </summary>
			internal void rbezr(int avwyh)
			{
				rbevz[avwyh * 3].rbejo = rbezp[avwyh * 3].X;
				rbevz[avwyh * 3].rbejp = rbezp[avwyh * 3].Y;
				rbevz[avwyh * 3].Color = color;

				rbevz[avwyh * 3 + 1].rbejo = rbezp[avwyh * 3 + 2].X;
				rbevz[avwyh * 3 + 1].rbejp = rbezp[avwyh * 3 + 2].Y;
				rbevz[avwyh * 3 + 1].Color = color;

				rbevz[avwyh * 3 + 2].rbejo = rbezp[avwyh * 3 + 1].X;
				rbevz[avwyh * 3 + 2].rbejp = rbezp[avwyh * 3 + 1].Y;
				rbevz[avwyh * 3 + 2].Color = color;
			}
		}
		/// <summary>
		/// Writes point avwyh into rbexb.rbekl with one color and rbfbh fixed at 1.
		/// </summary>
		private sealed class xtxxh
		{
			public PointFloat[] rbevq;
			public int color;
			public tavsr rbexb;
			internal void rbezs(int avwyh)
			{
				rbexb.rbekl[avwyh].rbejo = rbevq[avwyh].X;
				rbexb.rbekl[avwyh].rbejp = rbevq[avwyh].Y;
				rbexb.rbekl[avwyh].Color = color;
				rbexb.rbekl[avwyh].rbfbh = 1.0f;
			}
		}
		/// <summary>
		/// Writes the same point and color, read through the xtxxh in rbewi, into the separate
		/// array rbezt, so both outputs carry identical positions and color per index.
		/// </summary>
		private sealed class xtxxi
		{
			public tavsw[] rbezt;
			public xtxxh rbewi;
			internal void rbezu(int avwyh)
			{
				rbezt[avwyh].rbejo = rbewi.rbevq[avwyh].X;
				rbezt[avwyh].rbejp = rbewi.rbevq[avwyh].Y;
				rbezt[avwyh].Color = rbewi.color;
			}
		}
		/// <summary>
		/// Same as xtxxh; xtxxk pairs with it the way xtxxi pairs with xtxxh.
		/// </summary>
		private sealed class xtxxj
		{
			public PointFloat[] rbevq;
			public int color;
			public tavsr rbexb;
			internal void rbezv(int avwyh)
			{
				rbexb.rbekl[avwyh].rbejo = rbevq[avwyh].X;
				rbexb.rbekl[avwyh].rbejp = rbevq[avwyh].Y;
				rbexb.rbekl[avwyh].Color = color;
				rbexb.rbekl[avwyh].rbfbh = 1.0f;
			}
		}
		private sealed class xtxxk
		{
			public tavsw[] rbezt;
			public xtxxj rbewi;
			internal void rbezw(int avwyh)
			{
				rbezt[avwyh].rbejo = rbewi.rbevq[avwyh].X;
				rbezt[avwyh].rbejp = rbewi.rbevq[avwyh].Y;
				rbezt[avwyh].Color = rbewi.color;
			}
		}
		/// <summary>
		/// Copies 3D points into rbezt with Z stored in rbfbg and a single color.
		/// </summary>
		private sealed class xtxxl
		{
			public tavtd[] rbezt;
			public PointFloat3D[] rbevq;
			public int color;
			internal void rbezv(int avwyh)
			{
				rbezt[avwyh].rbejo = rbevq[avwyh].X;
				rbezt[avwyh].rbejp = rbevq[avwyh].Y;
				rbezt[avwyh].rbfbg = rbevq[avwyh].Z;
				rbezt[avwyh].Color = color;
			}
		}

		/// <summary>
		/// Draw dispatch for the buffers in rbexb. Indexed tavth triangles go straight to the
		/// device rbeph; the other vertex arrays go through rbesf with a primitive type.
		/// </summary>
		private sealed class xtxxm
		{
			public tavsu rbewe;
			public tavsq rbexb;
			public bool rbezx;
			internal void rbezy()
			{
				// Same indexed call as rbfab but drawn as a triangle strip. rbekc holds uint
				// indices, which matches Format.Index32, and the vertex range is the whole rbekk
				// array.
				rbewe.rbeph.DrawIndexedUserPrimitives<uint, tavth>(
					SharpDX.Direct3D9.PrimitiveType.TriangleStrip, 0, rbexb.rbekk.Length, rbexb.rbekc.Length / 3, rbexb.rbekc, SharpDX.Direct3D9.Format.Index32, rbexb.rbekk);
			}
			internal void rbezz()
			{
				// rbezx is passed through to rbesf for tavtk vertices. The tavtd triangle draws
				// pass a fixed false, and the line list in rbfae passes true.
				rbewe.rbesf<tavtk>(SharpDX.Direct3D9.PrimitiveType.TriangleStrip, rbexb.rbeku, rbezx);
			}
			internal void rbfaa()
			{
				rbewe.rbesf<tavtd>(SharpDX.Direct3D9.PrimitiveType.TriangleStrip, rbexb.rbekl, false);
			}
			internal void rbfab()
			{
				// Every three entries of rbekc form one triangle, so 36 indices draw 12 triangles
				// over rbekk.
				rbewe.rbeph.DrawIndexedUserPrimitives<uint, tavth>(
					SharpDX.Direct3D9.PrimitiveType.TriangleList, 0, rbexb.rbekk.Length, rbexb.rbekc.Length / 3, rbexb.rbekc, SharpDX.Direct3D9.Format.Index32, rbexb.rbekk);
			}
			internal void rbfac()
			{
				rbewe.rbesf<tavtk>(SharpDX.Direct3D9.PrimitiveType.TriangleList, rbexb.rbeku, rbezx);
			}
			internal void rbfad()
			{
				rbewe.rbesf<tavtd>(SharpDX.Direct3D9.PrimitiveType.TriangleList, rbexb.rbekl, false);
			}
			internal void rbfae()
			{
				// Every two consecutive vertices of rbekl form one separate line segment.
				rbewe.rbesf<tavtd>(SharpDX.Direct3D9.PrimitiveType.LineList, rbexb.rbekl, true);
			}
		}

		/// <summary>
		/// Recolors one vertex of rbekk or rbekl to rbewg and leaves its position untouched.
		/// </summary>
		private sealed class xtxxn
		{
			public tavsq rbexb;
			public int rbewg;
			internal void rbfaf(int avwyh)
			{
				rbexb.rbekk[avwyh].Color = rbewg;
			}
			internal void rbfag(int avwyh)
			{
				rbexb.rbekl[avwyh].Color = rbewg;
			}
		}

		/// <summary>
		/// Copies vertex avwyh from rbfah into rbexb and replaces its color with rbidx applied to
		/// the source color, rbfai and rbfaj. rbfah is only read, so the source keeps its colors.
		/// rbfak handles rbelf; rbfal handles rbekl, including rbfbg and rbfbh.
		/// </summary>
		private sealed class xtxxo
		{
			public tavsr rbexb;
			public tavsr rbfah;
			public int rbfai;
			public double rbfaj;
			internal void rbfak(int avwyh)
			{
				rbexb.rbelf[avwyh].rbejo = rbfah.rbelf[avwyh].rbejo;
				rbexb.rbelf[avwyh].rbejp = rbfah.rbelf[avwyh].rbejp;
				rbexb.rbelf[avwyh].Color = ElvaRo.RenderingEngine.RenderingEngineBase.rbidx(rbfah.rbelf[avwyh].Color, rbfai, rbfaj);
			}
			internal void rbfal(int avwyh)
			{
				rbexb.rbekl[avwyh].rbejo = rbfah.rbekl[avwyh].rbejo;
				rbexb.rbekl[avwyh].rbejp = rbfah.rbekl[avwyh].rbejp;
				rbexb.rbekl[avwyh].rbfbg = rbfah.rbekl[avwyh].rbfbg;
				rbexb.rbekl[avwyh].rbfbh = rbfah.rbekl[avwyh].rbfbh;
				rbexb.rbekl[avwyh].Color = ElvaRo.RenderingEngine.RenderingEngineBase.rbidx(rbfah.rbekl[avwyh].Color, rbfai, rbfaj);
			}
		}

		/// <summary>
		/// Computes a flat normal for each triangle of a non-indexed list. Triangle avwyh uses
		/// vertices 3*avwyh to 3*avwyh+2.
		/// </summary>
		private sealed class xtxxp
		{
			public tavth[] rbfam;
			public float rbfan;
			internal void rbfao (int avwyh)
			{
				var k = avwyh * 3;

				// Form two vectors "e" and "f" from the three vertices of the tri. one (j) after the other
				Vector3 vj, e, f;
				vj = rbfam[k].rbejm;
				Vector3 vjk = rbfam[k + 1].rbejm;
				Vector3 vkl = rbfam[k + 2].rbejm;
			
				e.X = vjk.X-vj.X;	//element 0
				e.Y = vjk.Y-vj.Y;	//element 1
				e.Z = vjk.Z-vj.Z;	//element 2

				f.X = vkl.X-vj.X; //element 0
				f.Y = vkl.Y-vj.Y; //element 1
				f.Z = vkl.Z-vj.Z; //element 2

				Vector3 gh;	//gh stands for "cross product g".
				gh.X = (e.Y * f.Z) - (e.Z * f.Y);
				gh.Y = (e.Z * f.X) - (e.X * f.Z);
				gh.Z = (e.X * f.Y) - (e.Y * f.X);

				float num = (float)Math.Sqrt(gh.X * gh.X + gh.Y * gh.Y + gh.Z * gh.Z);
				float den;
				// Scales the cross product to length rbfan and flips its sign. For v0 = (0,0,0),
				// v1 = (1,0,0) and v2 = (0,1,0), e × f = (0,0,1) and num = 1, so rbfan = 1 gives
				// the normal (0,0,-1).
				if (num != 0f)
				{
					den = -rbfan / num;
					gh.X *= den;
					gh.Y *= den;
					gh.Z *= den;
				}
				else
				{
					den = 1f;      //to handle failure with 0, 0 , 0
					gh.X *= den;
					gh.Y *= den;
					gh.Z *= den;
				}

				// The chained assignment gives all three vertices the identical normal, so
				// lighting is flat across the triangle. A zero-area triangle gets (0,0,0).
				rbfam[k + 2].rbejn.X = rbfam[k + 1].rbejn.X = rbfam[k].rbejn.X = gh.X;
				rbfam[k + 2].rbejn.Y = rbfam[k + 1].rbejn.Y = rbfam[k].rbejn.Y = gh.Y;
				rbfam[k + 2].rbejn.Z = rbfam[k + 1].rbejn.Z = rbfam[k].rbejn.Z = gh.Z;
			}
		}
		
		/// <summary>
		/// Same flat-normal computation for tavti vertices.
		/// </summary>
		private sealed class xtxxq
		{
			public tavti[] rbfam;
			public float rbfan;
			internal void rbfao(int avwyh)
			{
				var k = avwyh * 3;

				// Form two vectors "e" and "f" from the three vertices of the tri. one (j) after the other
				Vector3 vj, e, f;
				vj = rbfam[k].rbejm;
				Vector3 vjk = rbfam[k + 1].rbejm;
				Vector3 vkl = rbfam[k + 2].rbejm;

				e.X = vjk.X - vj.X;	//element 0
				e.Y = vjk.Y - vj.Y;	//element 1
				e.Z = vjk.Z - vj.Z;	//element 2

				f.X = vkl.X - vj.X; //element 0
				f.Y = vkl.Y - vj.Y; //element 1
				f.Z = vkl.Z - vj.Z; //element 2

				Vector3 gh;	//gh stands for "cross product g".
				gh.X = (e.Y * f.Z) - (e.Z * f.Y);
				gh.Y = (e.Z * f.X) - (e.X * f.Z);
				gh.Z = (e.X * f.Y) - (e.Y * f.X);

				float num = (float)Math.Sqrt(gh.X * gh.X + gh.Y * gh.Y + gh.Z * gh.Z);
				float den;
				if (num != 0f)
				{
					den = -rbfan / num;
					gh.X *= den;
					gh.Y *= den;
					gh.Z *= den;
				}
				else
				{
					den = 1f;      //to handle failure with 0, 0 , 0
					gh.X *= den;
					gh.Y *= den;
					gh.Z *= den;
				}

				rbfam[k + 2].rbejn.X = rbfam[k + 1].rbejn.X = rbfam[k].rbejn.X = gh.X;
				rbfam[k + 2].rbejn.Y = rbfam[k + 1].rbejn.Y = rbfam[k].rbejn.Y = gh.Y;
				rbfam[k + 2].rbejn.Z = rbfam[k + 1].rbejn.Z = rbfam[k].rbejn.Z = gh.Z;
			}
		}
		/// <summary>
		/// Turns per-vertex vectors, held in the rbevv arrays of the first rbfaq entries of rbfap,
		/// into normals for rbfam.
		/// </summary>
		private sealed class xtxxr
		{
			public xtxvz[] rbfap;
			public int rbfaq;
			public float rbfan;
			public tavtj[] rbfam;
			/// <summary>
			/// Runs rbeuf on entry avwyh of rbfap, one call per entry.
			/// </summary>
			internal void rbfar(int avwyh)
			{
				rbeuf(rbfap[avwyh]);
			}
			internal void rbfas(int avwyh)
			{
				Vector3 vector = default(Vector3);
				vector.X = 0;
				vector.Y = 0;
				vector.Z = 0;
				float vlen;
				// Sums vertex avwyh's vector across entries 0 to rbfaq - 1. Every step that fills
				// rbevv must finish for all entries before this runs.
				for (var i = 0; i < rbfaq; i++)
				{
					vector.X += rbfap[i].rbevv[avwyh].X;
					vector.Y += rbfap[i].rbevv[avwyh].Y;
					vector.Z += rbfap[i].rbevv[avwyh].Z;
				}
				vlen = (float)Math.Sqrt(vector.X * vector.X + vector.Y * vector.Y + vector.Z * vector.Z);
				// Scales the sum to length rbfan and keeps its sign, unlike the negated face
				// normals in xtxxp; a sum of (0,0,2) with rbfan = 1 becomes (0,0,1). A zero sum
				// leaves the vertex's existing normal untouched.
				if (vlen != 0) //if denom not equal 0, then work as usual
				{
					float den = rbfan/ vlen;
					rbfam[avwyh].rbejn.X = den * vector.X;
					rbfam[avwyh].rbejn.Y = den * vector.Y;
					rbfam[avwyh].rbejn.Z = den * vector.Z;
				}
			}
		}
		/// <summary>
		/// Same averaging for tavth vertices, running rbeug per entry.
		/// </summary>
		private sealed class xtxxs
		{
			public xtxwa[] rbfap;
			public int rbfaq;
			public float rbfan;
			public tavth[] rbfam;
			internal void rbfar(int avwyh)
			{
				rbeug(rbfap[avwyh]);
			}
			internal void rbfas(int avwyh)
			{
				Vector3 vector = default(Vector3);
				vector.X = 0;
				vector.Y = 0;
				vector.Z = 0;
				float vlen;
				for (var i = 0; i < rbfaq; i++)
				{
					vector.X += rbfap[i].rbevv[avwyh].X;
					vector.Y += rbfap[i].rbevv[avwyh].Y;
					vector.Z += rbfap[i].rbevv[avwyh].Z;
				}
				vlen = (float)Math.Sqrt(vector.X * vector.X + vector.Y * vector.Y + vector.Z * vector.Z);
				if (vlen != 0) //if denom not equal 0, then work as usual
				{
					float den = rbfan/vlen;
					rbfam[avwyh].rbejn.X = den * vector.X;
					rbfam[avwyh].rbejn.Y = den * vector.Y;
					rbfam[avwyh].rbejn.Z = den * vector.Z;
				}
			}
		}
		/// <summary>
		/// Same averaging for tavti vertices, running rbeuh per entry.
		/// </summary>
		private sealed class xtxxt
		{
			public xtxwb[] rbfap;
			public int rbfaq;
			public float rbfan;
			public tavti[] rbfam;
			internal void rbfar(int avwyh)
			{
				rbeuh(rbfap[avwyh]);
			}
			internal void rbfas(int avwyh)
			{
				Vector3 vector = default(Vector3);
				vector.X = 0;
				vector.Y = 0;
				vector.Z = 0;
				float vlen;
				for (var i = 0; i < rbfaq; i++)
				{
					vector.X += rbfap[i].rbevv[avwyh].X;
					vector.Y += rbfap[i].rbevv[avwyh].Y;
					vector.Z += rbfap[i].rbevv[avwyh].Z;
				}
				vlen = (float)Math.Sqrt(vector.X * vector.X + vector.Y * vector.Y + vector.Z * vector.Z);
				if (vlen != 0) //if denom not equal 0, then work as usual
				{
					float den = rbfan/vlen;
					rbfam[avwyh].rbejn.X = den * vector.X;
					rbfam[avwyh].rbejn.Y = den * vector.Y;
					rbfam[avwyh].rbejn.Z = den * vector.Z;
				}
			}
		}
		/// <summary>
		/// Finds the triangle whose intersection with the ray rbfat lies nearest the ray's
		/// position. Only hits closer than rbfav's starting value are recorded, so it must start as
		/// an upper bound. Afterwards rbfav holds the nearest distance and rbfaw the offset of that
		/// triangle's first entry.
		/// </summary>
		private sealed class xtxxu
		{
			public Ray rbfat;
			public tavth[] rbfam;
			public uint[] rbevr;
			/// <summary>
			/// SpinLock is a struct; calling Enter on this field in place, not on a copy, is what
			/// makes every call share one lock.
			/// </summary>
			public SpinLock rbfau;
			public float rbfav;
			public int rbfaw;
			/// <summary>
			/// Indexed form: triangle avwyh takes its three vertex numbers from rbevr starting at
			/// 3*avwyh. So rbfaw receives a position in rbevr, such as 15 for triangle 5, rather
			/// than a vertex number.
			/// </summary>
			internal void rbfax(int avwyh)
			{
				var j = avwyh * 3;
				Vector3 vec;
				if (rbfat.Intersects(ref rbfam[(int)rbevr[j]].rbejm, ref rbfam[(int)rbevr[j+1]].rbejm, ref rbfam[(int)rbevr[j+2]].rbejm, out vec))
				{
					float distance = Vector3.Distance(rbfat.Position, vec);
					var locked = false;
					// The comparison and both writes happen under the lock, so concurrent calls
					// cannot leave rbfav from one hit paired with rbfaw from another. Because the
					// test is strict, a tie keeps the hit recorded first.
					rbfau.Enter(ref locked);
					if (distance < rbfav)
					{
						rbfav = distance;
						rbfaw = j;
					}
					// The lock is released only if Enter actually acquired it.
					if (locked)
						rbfau.Exit(false);
				}
			}
			/// <summary>
			/// Non-indexed form: triangle avwyh is vertices 3*avwyh to 3*avwyh+2 of rbfam directly,
			/// and rbfaw records that vertex offset.
			/// </summary>
			internal void rbfay(int avwyh)
			{
				var j = avwyh * 3;
				Vector3 vec;
				if (rbfat.Intersects(ref rbfam[j].rbejm, ref rbfam[j+1].rbejm, ref rbfam[j+2].rbejm, out vec))
				{
					float distance = Vector3.Distance(rbfat.Position, vec);
					var locked = false;
					rbfau.Enter(ref locked);
					if (distance < rbfav)
					{
						rbfav = distance;
						rbfaw = j;
					}
					if (locked)
						rbfau.Exit(false);
				}
			}
		}
		#endregion
	}
}
