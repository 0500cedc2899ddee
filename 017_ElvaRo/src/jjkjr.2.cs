/*
 * Builds geometry for simple shapes: a flat rectangle on the XZ plane that can be textured or
 * tiled, point lists with one colour or a colour per point, boxes, cylinders with rounded or plain
 * rims, and a mesh filled or refreshed from positions and a style. Each builder creates a jjkjn
 * tied to this engine and fills one of its vertex arrays: mtqaq for textured triangles, mtqan for
 * coloured triangles and mtqao for points. Triangle arrays are passed to mtqkc or mtqld before the
 * mesh is returned. Large inputs are split with Parallel.For using the shared jjkim.mtpwk options,
 * and the work for each index is done by methods on nested helper objects that carry the inputs
 * and the output array.
 */
using System;
using System.Threading.Tasks;
using SharpDX;

internal partial class jjkjr : ElvaRo.RenderingEngine.RenderingEngineBase
{
	/// <summary>
	/// Builds a rectangle of two triangles at Y = 0, centred on the origin, with width along X and
	/// depth along Z, and returns it through result. The textured path fills mtqaq with positions
	/// and texture coordinates. The plain path fills mtqan with positions and one colour taken from
	/// fill.
	/// </summary>
	public override void mudwn(double width, double depth, int option, bool textured, jjkmz fillMode, int sizeX, int sizeY, jjknp bitmap, int tilesX, int tilesY, ElvaRo.RenderingEngine.RenderingEngineBase.xwbyz fill, Vector3 cameraPosition, ref int triangleCount, ref jjksk result)
	{
		jjkjn mesh = new jjkjn(this);
		mesh.mtqam = jjkmv.mtqbt;
		// Half extents: width 4 and depth 2 give left -2, right 2, front 1 and back -1.
		float halfDepth = (float)(depth / 2.0);
		float halfWidth = (float)(width / 2.0);
		float left = -halfWidth;
		float front = halfDepth;
		float right = halfWidth;
		float back = -halfDepth;
		// The two triangles share the front-left and back-right corners:
		// (left,front)-(right,front)-(right,back) and (left,front)-(right,back)-(left,back). The
		// texture-coordinate tables below use the same six-entry order, so entry k of one matches
		// entry k of the other.
		Vector3[] corners = new Vector3[]
		{
			new Vector3(left, 0f, front),
			new Vector3(right, 0f, front),
			new Vector3(right, 0f, back),
			new Vector3(left, 0f, front),
			new Vector3(right, 0f, back),
			new Vector3(left, 0f, back)
		};
		if (textured)
		{
			float texU = 1f;
			float texV = 1f;
			// When mtqec is set, mttut sets texU and texV from the bitmap's integer width and
			// height. Otherwise they stay at 1 unless tiling changes them.
			if (this.mtqec)
			{
				ElvaRo.RenderingDefinitions.SizeFloat bitmapSize = bitmap.mtuoq();
				int bitmapWidth = (int)bitmapSize.Width;
				int bitmapHeight = (int)bitmapSize.Height;
				ElvaRo.RenderingEngine.RenderingEngineBase.mttut(bitmapWidth, bitmapHeight, out texU, out texV);
				ElvaRo.RenderingDefinitions.PointFloat[] texCoords = new ElvaRo.RenderingDefinitions.PointFloat[]
				{
					new ElvaRo.RenderingDefinitions.PointFloat(0f, 0f),
					new ElvaRo.RenderingDefinitions.PointFloat(texU, 0f),
					new ElvaRo.RenderingDefinitions.PointFloat(texU, texV),
					new ElvaRo.RenderingDefinitions.PointFloat(0f, 0f),
					new ElvaRo.RenderingDefinitions.PointFloat(texU, texV),
					new ElvaRo.RenderingDefinitions.PointFloat(0f, texV)
				};
				// In tiled mode with mtqec, each tile gets its own geometry, and every tile
				// carries the full 0..texU by 0..texV range, so the texture repeats tile by tile
				// in the vertex data itself.
				if (fillMode == jjkmz.mtskg)
				{
					// Each tile takes six vertices, so 3 by 2 tiles give 36. A zero tile count
					// gives an empty array, which is why the camera test further down checks
					// Length.
					int vertexCount = tilesX * tilesY * 2 * 3;
					mesh.mtqaq = new jjkkg[vertexCount];
					int index = 0;
					// Tile size: width 4 with tilesX 2 gives stepX 2, so column 0 spans x -2..0
					// and column 1 spans 0..2. Rows advance from front toward back, so z falls as
					// j grows.
					float stepX = (float)width / (float)tilesX;
					float stepZ = (float)depth / (float)tilesY;
					for (int i = 0; i < tilesX; i++)
					{
						float x0 = left + (float)i * stepX;
						float x1 = x0 + stepX;
						for (int j = 0; j < tilesY; j++)
						{
							float z0 = front - (float)j * stepZ;
							float z1 = z0 - stepZ;
							// Each tile repeats the pattern of corners: (x0,z0),(x1,z0),(x1,z1),
							// then (x0,z0),(x1,z1),(x0,z1), paired with texCoords 0 to 5.
							mesh.mtqaq[index].mtpzl.X = x0;
							mesh.mtqaq[index].mtpzl.Y = 0f;
							mesh.mtqaq[index].mtpzl.Z = z0;
							mesh.mtqaq[index].mtpzv.X = texCoords[0].X;
							mesh.mtqaq[index].mtpzv.Y = texCoords[0].Y;
							index++;
							mesh.mtqaq[index].mtpzl.X = x1;
							mesh.mtqaq[index].mtpzl.Y = 0f;
							mesh.mtqaq[index].mtpzl.Z = z0;
							mesh.mtqaq[index].mtpzv.X = texCoords[1].X;
							mesh.mtqaq[index].mtpzv.Y = texCoords[1].Y;
							index++;
							mesh.mtqaq[index].mtpzl.X = x1;
							mesh.mtqaq[index].mtpzl.Y = 0f;
							mesh.mtqaq[index].mtpzl.Z = z1;
							mesh.mtqaq[index].mtpzv.X = texCoords[2].X;
							mesh.mtqaq[index].mtpzv.Y = texCoords[2].Y;
							index++;
							mesh.mtqaq[index].mtpzl.X = x0;
							mesh.mtqaq[index].mtpzl.Y = 0f;
							mesh.mtqaq[index].mtpzl.Z = z0;
							mesh.mtqaq[index].mtpzv.X = texCoords[3].X;
							mesh.mtqaq[index].mtpzv.Y = texCoords[3].Y;
							index++;
							mesh.mtqaq[index].mtpzl.X = x1;
							mesh.mtqaq[index].mtpzl.Y = 0f;
							mesh.mtqaq[index].mtpzl.Z = z1;
							mesh.mtqaq[index].mtpzv.X = texCoords[4].X;
							mesh.mtqaq[index].mtpzv.Y = texCoords[4].Y;
							index++;
							mesh.mtqaq[index].mtpzl.X = x0;
							mesh.mtqaq[index].mtpzl.Y = 0f;
							mesh.mtqaq[index].mtpzl.Z = z1;
							mesh.mtqaq[index].mtpzv.X = texCoords[5].X;
							mesh.mtqaq[index].mtpzv.Y = texCoords[5].Y;
							index++;
						}
					}
				}
				else
				{
					// Untiled: one quad that takes corners and texCoords entry by entry.
					mesh.mtqaq = new jjkkg[6];
					for (int k = 0; k < 6; k++)
					{
						mesh.mtqaq[k].mtpzl.X = corners[k].X;
						mesh.mtqaq[k].mtpzl.Y = corners[k].Y;
						mesh.mtqaq[k].mtpzl.Z = corners[k].Z;
						mesh.mtqaq[k].mtpzv.X = texCoords[k].X;
						mesh.mtqaq[k].mtpzv.Y = texCoords[k].Y;
					}
				}
			}
			else
			{
				// Without mtqec, tiling is expressed only through the texture range. A single quad
				// gets coordinates that run to tilesX and tilesY instead of 1, so 3 by 2 tiles
				// give a far corner coordinate of (3, 2).
				if (fillMode == jjkmz.mtskg)
				{
					texU = (float)tilesX;
					texV = (float)tilesY;
				}
				ElvaRo.RenderingDefinitions.PointFloat[] texCoords = new ElvaRo.RenderingDefinitions.PointFloat[]
				{
					new ElvaRo.RenderingDefinitions.PointFloat(0f, 0f),
					new ElvaRo.RenderingDefinitions.PointFloat(texU, 0f),
					new ElvaRo.RenderingDefinitions.PointFloat(texU, texV),
					new ElvaRo.RenderingDefinitions.PointFloat(0f, 0f),
					new ElvaRo.RenderingDefinitions.PointFloat(texU, texV),
					new ElvaRo.RenderingDefinitions.PointFloat(0f, texV)
				};
				mesh.mtqaq = new jjkkg[6];
				for (int l = 0; l < 6; l++)
				{
					mesh.mtqaq[l].mtpzl.X = corners[l].X;
					mesh.mtqaq[l].mtpzl.Y = corners[l].Y;
					mesh.mtqaq[l].mtpzl.Z = corners[l].Z;
					mesh.mtqaq[l].mtpzv.X = texCoords[l].X;
					mesh.mtqaq[l].mtpzv.Y = texCoords[l].Y;
				}
			}
			// The textured mesh kind replaces the mtqbt that was set at the start.
			mesh.mtqam = jjkmv.mtqbw;
			// mtqld handles the finished array before the orientation test below, which reads
			// mtpzm of the first vertex. This method never assigns mtpzm itself.
			this.mtqld(mesh.mtqaq, mainVertexFormat: true);
			// mttvr receives the first vertex's mtpzm and the vector from the camera to that
			// vertex. Only a result below PI_Per2Double triggers mtqkd on the array. The Length
			// check matters only for the tiled branch, which can produce zero vertices.
			if (mesh.mtqaq.Length > 0 && ElvaRo.RenderingEngine.RenderingEngineBase.mttvr(mesh.mtqaq[0].mtpzm, mesh.mtqaq[0].mtpzl - cameraPosition) < PI_Per2Double)
			{
				this.mtqkd(mesh.mtqaq);
			}
		}
		else
		{
			mesh.mtqam = jjkmv.mtqbt;
			// The colour is converted once through mtssf and shared by all six vertices.
			int color = fill.mtsql.mtssf();
			mesh.mtqan = new jjkke[6];
			for (int m = 0; m < 6; m++)
			{
				mesh.mtqan[m].mtpzl.X = corners[m].X;
				mesh.mtqan[m].mtpzl.Y = corners[m].Y;
				mesh.mtqan[m].mtpzl.Z = corners[m].Z;
				mesh.mtqan[m].mtpzj = color;
			}
			// Same post-processing and camera test as the textured path, but on the coloured
			// vertex type. This array always has six entries, so it needs no length check.
			this.mtqkc(mesh.mtqan, mainVertexFormat: true);
			if (ElvaRo.RenderingEngine.RenderingEngineBase.mttvr(mesh.mtqan[0].mtpzm, mesh.mtqan[0].mtpzl - cameraPosition) < PI_Per2Double)
			{
				this.mtqkd(mesh.mtqan);
			}
		}
		// result is assigned on both paths, textured or not.
		result = mesh;
	}
	/// <summary>
	/// Builds a point-list mesh (mtqbx) with one jjkka per input point, all in one colour. The
	/// vertex count comes from points.Length. pointCount only decides whether the copy runs in
	/// parallel: it does when pointCount exceeds c_ParallelForMinCount.
	/// </summary>
	public override jjksk mudwo(ElvaRo.RenderingDefinitions.PointFloat3DWithIndex[] points, ElvaRo.RenderingDefinitions.ColorRD color, int pointCount)
	{
		// The helper object holds the points, the converted colour and the output array, so that
		// closure.mtqnd can fill entries by index inside Parallel.For.
		jjkjr.osffx closure = new jjkjr.osffx();
		closure.mtqmh = points;
		jjkjn mesh = new jjkjn(this);
		mesh.mtqam = jjkmv.mtqbx;
		int count = closure.mtqmh.Length;
		closure.mtqnc = new jjkka[count];
		// The colour is converted once, before either branch, so every point gets the same packed
		// value.
		closure.mtqmk = color.mtssf();
		if (ElvaRo.RenderingEngine.RenderingEngineBase.c_ParallelForMinCount < pointCount)
		{
			Parallel.For(0, count, jjkim.mtpwk, new Action<int>(closure.mtqnd));
		}
		else
		{
			// Sequential copy: X, Y and Z go to mtpzo, mtpzp and mtqrk, and each point gets the
			// shared colour.
			for (int i = 0; i < count; i++)
			{
				closure.mtqnc[i].mtpzj = closure.mtqmk;
				closure.mtqnc[i].mtpzo = closure.mtqmh[i].X;
				closure.mtqnc[i].mtpzp = closure.mtqmh[i].Y;
				closure.mtqnc[i].mtqrk = closure.mtqmh[i].Z;
			}
		}
		// The mesh keeps the filled array itself as its point data.
		mesh.mtqao = closure.mtqnc;
		return mesh;
	}
	/// <summary>
	/// Per-point colour variant of the point-list builder. colors is read with the point index, so
	/// it needs at least points.Length entries. Each colour is converted with mtssf as its point is
	/// written.
	/// </summary>
	public override jjksk mudwo(ElvaRo.RenderingDefinitions.PointFloat3DWithIndex[] points, ElvaRo.RenderingDefinitions.ColorRD[] colors, int pointCount)
	{
		jjkjr.osffy closure = new jjkjr.osffy();
		closure.mtqne = colors;
		closure.mtqmh = points;
		jjkjn mesh = new jjkjn(this);
		mesh.mtqam = jjkmv.mtqbx;
		int count = closure.mtqmh.Length;
		closure.mtqnc = new jjkka[count];
		// As in the single-colour overload, pointCount only selects parallel or sequential
		// filling; the length comes from points.
		if (ElvaRo.RenderingEngine.RenderingEngineBase.c_ParallelForMinCount < pointCount)
		{
			Parallel.For(0, count, jjkim.mtpwk, new Action<int>(closure.mtqnd));
		}
		else
		{
			for (int i = 0; i < count; i++)
			{
				closure.mtqnc[i].mtpzj = closure.mtqne[i].mtssf();
				closure.mtqnc[i].mtpzo = closure.mtqmh[i].X;
				closure.mtqnc[i].mtpzp = closure.mtqmh[i].Y;
				closure.mtqnc[i].mtqrk = closure.mtqmh[i].Z;
			}
		}
		mesh.mtqao = closure.mtqnc;
		return mesh;
	}
	/// <summary>
	/// Creates, refreshes or clears the mesh referenced by shape, using positions and style. A null
	/// or empty positions array disposes an existing jjkjn and leaves shape null. A plain point
	/// style (mtsrw mtski, mtsrh mtsjl, no texture coordinates) reuses or creates a point mesh with
	/// four corner offsets. Every other case builds a temporary source shape, copies its vertex
	/// data into the target and then attaches the caller's arrays.
	/// </summary>
	public override void mudwo(ref jjksk shape, Vector3[] positions, int[] indices, Vector2[] texCoords, Vector3[] normals, jjkok style, bool update)
	{
		jjkjr.osffz closure = new jjkjr.osffz();
		closure.mtqmh = positions;
		closure.mtqng = indices;
		closure.mtqnh = style;
		closure.mtqnf = (shape as jjkjn);
		// Only a shape that is a jjkjn gets disposed here; shape is set to null either way.
		if (closure.mtqmh == null || closure.mtqmh.Length < 1)
		{
			if (closure.mtqnf != null)
			{
				closure.mtqnf.Dispose();
			}
			shape = null;
		}
		else
		{
			// Fast path for plain points: the vertex data comes straight from positions, so no
			// source shape is built, and indices and normals are not stored.
			if (closure.mtqnh.mtsrw == jjkmq.mtski && closure.mtqnh.mtsrh == jjkmt.mtsjl && texCoords == null)
			{
				// A new target gets point mode and room for exactly four corner offsets, and it
				// replaces the caller's reference. An existing target keeps its own array.
				if (closure.mtqnf == null)
				{
					closure.mtqnf = new jjkjn(this);
					closure.mtqnf.mtqam = jjkmv.mtqbx;
					closure.mtqnf.mtqas = new Vector3[4];
					shape = closure.mtqnf;
				}
				// mtqba is cleared on this path, whereas the general path stores positions in it;
				// mtqbd is not refreshed here.
				closure.mtqnf.mtqba = null;
				// The point buffer is reallocated only when the count changes, so repeated calls
				// with the same number of positions overwrite the existing array in place.
				if (closure.mtqnf.mtqao == null || closure.mtqnf.mtqao.Length != closure.mtqmh.Length)
				{
					closure.mtqnf.mtqao = new jjkka[closure.mtqmh.Length];
				}
				// closure.mtqnd fills mtqao by index from positions. Parallel.For blocks until
				// every index is done, so the flags set below come after the buffer is complete.
				Parallel.For(0, closure.mtqmh.Length, jjkim.mtpwk, new Action<int>(closure.mtqnd));
				closure.mtqnf.mttrl = true;
				int corner = 0;
				// The four offsets form a rectangle of mtqmj by mtsrk centred on zero. A 10 by 6
				// size gives (-5,3), (-5,-3), (5,3) and (5,-3), written in that order.
				float halfWidth = (float)closure.mtqnh.mtqmj / 2f;
				float halfHeight = (float)closure.mtqnh.mtsrk / 2f;
				closure.mtqnf.mtqas[corner].X = -halfWidth;
				closure.mtqnf.mtqas[corner].Y = halfHeight;
				corner++;
				closure.mtqnf.mtqas[corner].X = -halfWidth;
				closure.mtqnf.mtqas[corner].Y = -halfHeight;
				corner++;
				closure.mtqnf.mtqas[corner].X = halfWidth;
				closure.mtqnf.mtqas[corner].Y = halfHeight;
				corner++;
				closure.mtqnf.mtqas[corner].X = halfWidth;
				closure.mtqnf.mtqas[corner].Y = -halfHeight;
				corner++;
				closure.mtqnf.mttrl = true;
				closure.mtqnf.mttrm = true;
			}
			else
			{
				// General path: build a source shape for this style, then copy from it.
				jjksk source = null;
				if (closure.mtqnh.mtsrw == jjkmq.mtski)
				{
					source = new jjkjo(this);
					// mudxa builds the source in place through ref and may leave it null.
					this.mudxa(ref source, 0, 0, closure.mtqnh);
					if (source == null)
					{
						// If the mtsjr variant could not be built, the style on the helper object
						// is switched to mtsjl and the build is tried once more. The rest of this
						// method then reads that changed style.
						if (closure.mtqnh.mtsrh == jjkmt.mtsjr)
						{
							closure.mtqnh.mtsrh = jjkmt.mtsjl;
							this.mudxa(ref source, 0, 0, closure.mtqnh);
						}
						// If there is still no source, the caller gets null and nothing further is
						// built.
						if (source == null)
						{
							shape = null;
							return;
						}
					}
				}
				else
				{
					// Styles other than mtski go through mttwp, which receives both the style and
					// the source by ref.
					this.mttwp(ref closure.mtqnh, ref source);
				}
				// shape is read again here, after the source has been built.
				closure.mtqnf = (shape as jjkjn);
				bool disposeSource = false;
				// A jjkjo source is unpacked into a jjkjn target. The first non-null array among
				// mtqao, mtqbn, mtqbj and mtqbi decides which target array is filled. On a reused
				// target, the other arrays are left as they were.
				if (source is jjkjo)
				{
					if (closure.mtqnf == null)
					{
						closure.mtqnf = new jjkjn(this);
					}
					// The target only copies from the source, so the source is disposed at the
					// end.
					disposeSource = true;
					jjkjo sourceShape = source as jjkjo;
					if (sourceShape.mtqao != null)
					{
						// Every branch below negates the source Y, so a source vertex at y 5 lands
						// at y -5. The branches other than this one also set Z to 0.
						int count = sourceShape.mtqao.Length;
						closure.mtqnf.mtqao = new jjkka[count];
						for (int j = 0; j < count; j++)
						{
							closure.mtqnf.mtqao[j].mtpzo = sourceShape.mtqao[j].mtpzo;
							closure.mtqnf.mtqao[j].mtpzp = -sourceShape.mtqao[j].mtpzp;
							closure.mtqnf.mtqao[j].mtqrk = sourceShape.mtqao[j].mtqrk;
							closure.mtqnf.mtqao[j].mtpzj = sourceShape.mtqao[j].mtpzj;
						}
						// Only mtqbp and mtqbq are mapped to a target kind. Any other source kind
						// leaves the target's mtqam unchanged.
						if (sourceShape.mtqam == jjkjp.mtqbp)
						{
							closure.mtqnf.mtqam = jjkmv.mtqbp;
						}
						else
						{
							if (sourceShape.mtqam == jjkjp.mtqbq)
							{
								closure.mtqnf.mtqam = jjkmv.mtqbq;
							}
						}
					}
					else
					{
						// Textured source vertices carry a position with flipped Y, a texture
						// coordinate and a colour. The source's mtqag is copied through muebz and
						// its mtqah is taken over.
						if (sourceShape.mtqbn != null)
						{
							int count = sourceShape.mtqbn.Length;
							closure.mtqnf.mtqax = new jjkkh[count];
							for (int k = 0; k < count; k++)
							{
								closure.mtqnf.mtqax[k].mtpzl.X = sourceShape.mtqbn[k].mtpzo;
								closure.mtqnf.mtqax[k].mtpzl.Y = -sourceShape.mtqbn[k].mtpzp;
								closure.mtqnf.mtqax[k].mtpzl.Z = 0f;
								closure.mtqnf.mtqax[k].mtpzv.X = sourceShape.mtqbn[k].mtqrw;
								closure.mtqnf.mtqax[k].mtpzv.Y = sourceShape.mtqbn[k].mtqrx;
								closure.mtqnf.mtqax[k].mtpzj = sourceShape.mtqbn[k].mtpzj;
							}
							closure.mtqnf.mtqag = sourceShape.mtqag.muebz();
							closure.mtqnf.mtqah = sourceShape.mtqah;
						}
						else
						{
							if (sourceShape.mtqbj != null)
							{
								int count = sourceShape.mtqbj.Length;
								closure.mtqnf.mtqap = new jjkkb[count];
								for (int l = 0; l < count; l++)
								{
									closure.mtqnf.mtqap[l].mtpzo = sourceShape.mtqbj[l].mtpzo;
									closure.mtqnf.mtqap[l].mtpzp = -sourceShape.mtqbj[l].mtpzp;
									closure.mtqnf.mtqap[l].mtqrk = 0f;
									closure.mtqnf.mtqap[l].mtpzn = sourceShape.mtqbj[l].mtpzn;
								}
							}
							else
							{
								if (sourceShape.mtqbi != null)
								{
									int count = sourceShape.mtqbi.Length;
									closure.mtqnf.mtqao = new jjkka[count];
									for (int m = 0; m < count; m++)
									{
										closure.mtqnf.mtqao[m].mtpzo = sourceShape.mtqbi[m].mtpzo;
										closure.mtqnf.mtqao[m].mtpzp = -sourceShape.mtqbi[m].mtpzp;
										closure.mtqnf.mtqao[m].mtqrk = 0f;
										closure.mtqnf.mtqao[m].mtpzj = sourceShape.mtqbi[m].mtpzj;
									}
								}
							}
						}
					}
					shape = closure.mtqnf;
					// The target's current mtqah is tested before it is overwritten. When it is
					// zero or more, mtqag is copied from the source (or kept if the source has
					// none), mtqah is taken over, and mttfk.mttqw is called with it and 1.
					if (0 <= closure.mtqnf.mtqah)
					{
						if (sourceShape.mtqag != null)
						{
							closure.mtqnf.mtqag = sourceShape.mtqag.muebz();
						}
						closure.mtqnf.mtqah = sourceShape.mtqah;
						ElvaRo.RenderingEngine.RenderingEngineBase.mttfk.mttqw(closure.mtqnf.mtqah, 1);
					}
				}
				else
				{
					// A jjkjn source is either adopted directly as the target, and then not
					// disposed, or its arrays are handed to the existing target and the source is
					// disposed afterwards.
					if (source is jjkjn)
					{
						if (closure.mtqnf == null)
						{
							closure.mtqnf = (source as jjkjn);
						}
						else
						{
							jjkjn sourceMesh = source as jjkjn;
							// These are reference assignments: the target shares the source's
							// arrays rather than holding copies.
							closure.mtqnf.mtqaq = sourceMesh.mtqaq;
							closure.mtqnf.mtqar = sourceMesh.mtqar;
							closure.mtqnf.mtqao = sourceMesh.mtqao;
							closure.mtqnf.mtqap = sourceMesh.mtqap;
							closure.mtqnf.mtqan = sourceMesh.mtqan;
							if (0 <= closure.mtqnf.mtqah)
							{
								if (sourceMesh.mtqag != null)
								{
									closure.mtqnf.mtqag = sourceMesh.mtqag.muebz();
								}
								closure.mtqnf.mtqah = sourceMesh.mtqah;
								ElvaRo.RenderingEngine.RenderingEngineBase.mttfk.mttqw(closure.mtqnf.mtqah, 1);
							}
							closure.mtqnf.mtqam = sourceMesh.mtqam;
							closure.mtqnf.mtqae = sourceMesh.mtqae;
							closure.mtqnf.mtqaf = sourceMesh.mtqaf;
							disposeSource = true;
						}
					}
				}
				// The caller's arrays are stored by reference, so later changes the caller makes
				// to them show through this mesh.
				closure.mtqnf.mtqbc = closure.mtqng;
				closure.mtqnf.mtqaz = texCoords;
				closure.mtqnf.mtqba = closure.mtqmh;
				closure.mtqnf.mtqbb = normals;
				closure.mtqnf.mttrl = true;
				closure.mtqnf.mttrm = true;
				closure.mtqnf.mtpyq = 1f;
				closure.mtqnf.mtpyr = 1f;
				// mtpys is 0 for mtski styles and 1 otherwise. For those other styles, when there
				// are no indices, mtqil is applied with the style colour mtsrl read as ARGB.
				if (closure.mtqnh.mtsrw == jjkmq.mtski)
				{
					closure.mtqnf.mtpys = 0f;
				}
				else
				{
					closure.mtqnf.mtpys = 1f;
					if (closure.mtqnf.mtqbc == null)
					{
						this.mtqil(closure.mtqnf, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(closure.mtqnh.mtsrl));
					}
				}
				// disposeSource is true only when the source was copied from, never when the
				// source itself became the target.
				shape = closure.mtqnf;
				if (disposeSource)
				{
					(source as jjkjm).Dispose();
				}
				// positions is known to be non-empty on this path, so mtqba is set and mtqbd
				// becomes true.
				closure.mtqnf.mtqbd = (closure.mtqnf.mtqba != null);
			}
		}
	}
	/// <summary>
	/// Builds a solid box of 12 triangles (36 vertices) centred on center, with sizes along X, Y
	/// and Z and every vertex in one colour.
	/// </summary>
	public override jjksk mudwp(float sizeX, float sizeY, float sizeZ, Vector3 center, ElvaRo.RenderingDefinitions.ColorRD color)
	{
		jjkjn mesh = new jjkjn(this);
		mesh.mtqam = jjkmv.mtqbt;
		int vertexCount = 12 * 3;
		jjkke[] vertices = new jjkke[vertexCount];
		int argb = color.mtssf();
		for (int i = 0; i < vertexCount; i++)
		{
			vertices[i].mtpzj = argb;
		}
		// Corners 0-3 lie on the low-Z face and 4-7 on the high-Z face, each set ordered (-X,-Y),
		// (+X,-Y), (+X,+Y), (-X,+Y). With center at zero and all sizes 2, corner0 is (-1,-1,-1)
		// and corner6 is (1,1,1).
		Vector3 corner0 = new Vector3(center.X - sizeX / 2f, center.Y - sizeY / 2f, center.Z - sizeZ / 2f);
		Vector3 corner1 = new Vector3(center.X + sizeX / 2f, center.Y - sizeY / 2f, center.Z - sizeZ / 2f);
		Vector3 corner2 = new Vector3(center.X + sizeX / 2f, center.Y + sizeY / 2f, center.Z - sizeZ / 2f);
		Vector3 corner3 = new Vector3(center.X - sizeX / 2f, center.Y + sizeY / 2f, center.Z - sizeZ / 2f);
		Vector3 corner4 = new Vector3(center.X - sizeX / 2f, center.Y - sizeY / 2f, center.Z + sizeZ / 2f);
		Vector3 corner5 = new Vector3(center.X + sizeX / 2f, center.Y - sizeY / 2f, center.Z + sizeZ / 2f);
		Vector3 corner6 = new Vector3(center.X + sizeX / 2f, center.Y + sizeY / 2f, center.Z + sizeZ / 2f);
		Vector3 corner7 = new Vector3(center.X - sizeX / 2f, center.Y + sizeY / 2f, center.Z + sizeZ / 2f);
		int index = 0;
		// Faces in order, two triangles each: low Z (0,3,1 / 3,2,1), high Z (5,6,4 / 6,7,4), low X
		// (4,7,0 / 7,3,0), high X (2,6,5 / 5,1,2), low Y (0,5,4 / 5,0,1), high Y (3,7,2 / 7,6,2).
		vertices[index++].mtpzl = corner0;
		vertices[index++].mtpzl = corner3;
		vertices[index++].mtpzl = corner1;
		vertices[index++].mtpzl = corner3;
		vertices[index++].mtpzl = corner2;
		vertices[index++].mtpzl = corner1;
		vertices[index++].mtpzl = corner5;
		vertices[index++].mtpzl = corner6;
		vertices[index++].mtpzl = corner4;
		vertices[index++].mtpzl = corner6;
		vertices[index++].mtpzl = corner7;
		vertices[index++].mtpzl = corner4;
		vertices[index++].mtpzl = corner4;
		vertices[index++].mtpzl = corner7;
		vertices[index++].mtpzl = corner0;
		vertices[index++].mtpzl = corner7;
		vertices[index++].mtpzl = corner3;
		vertices[index++].mtpzl = corner0;
		vertices[index++].mtpzl = corner2;
		vertices[index++].mtpzl = corner6;
		vertices[index++].mtpzl = corner5;
		vertices[index++].mtpzl = corner5;
		vertices[index++].mtpzl = corner1;
		vertices[index++].mtpzl = corner2;
		vertices[index++].mtpzl = corner0;
		vertices[index++].mtpzl = corner5;
		vertices[index++].mtpzl = corner4;
		vertices[index++].mtpzl = corner5;
		vertices[index++].mtpzl = corner0;
		vertices[index++].mtpzl = corner1;
		vertices[index++].mtpzl = corner3;
		vertices[index++].mtpzl = corner7;
		vertices[index++].mtpzl = corner2;
		vertices[index++].mtpzl = corner7;
		vertices[index++].mtpzl = corner6;
		vertices[index++].mtpzl = corner2;
		// mtqkc gets the same array that the mesh then stores, so any changes it makes are kept.
		this.mtqkc(vertices, mainVertexFormat: true);
		mesh.mtqan = vertices;
		return mesh;
	}
	/// <summary>
	/// Builds a cylinder with rounded rims by sweeping a 2D profile around the Y axis. The profile
	/// runs from the bottom centre out along a quarter arc, up the straight wall, along a second
	/// quarter arc and in to the top centre. Each sector adds a bottom-cap triangle, quads along
	/// both arcs and the wall, and a top-cap triangle, all in one colour.
	/// </summary>
	public override jjksk mudwq(float radius, float height, float cornerRadius, int sectors, int cornerSegments, Vector3 center, ElvaRo.RenderingDefinitions.ColorRD color)
	{
		int argb = color.mtssf();
		// cornerRadius is clamped to the radius here and to half the height below, and at least
		// one arc segment is used, so the two arcs fit inside the radius and height.
		if (radius < cornerRadius)
		{
			cornerRadius = radius;
		}
		if (cornerSegments < 1)
		{
			cornerSegments = 1;
		}
		float bottom = center.Y - height / 2f;
		float top = center.Y + height / 2f;
		if ((top - bottom) / 2f < cornerRadius)
		{
			cornerRadius = (top - bottom) / 2f;
		}
		float lowerArcCenter = bottom + cornerRadius;
		float upperArcCenter = top - cornerRadius;
		float centerX = center.X;
		float centerZ = center.Z;
		// sectorAngle is 2π / sectors, and arcStep splits a quarter turn (π/2) into cornerSegments
		// steps.
		double sectorAngle = 3.141592653589793 / (double)sectors * 2.0;
		double arcStep = 3.141592653589793 / (double)cornerSegments / 2.0;
		// The profile holds the two centres plus cornerSegments + 1 points per arc. With 2
		// segments it has 8 points: index 0 is the bottom centre, 1-3 the lower arc, 4-6 the upper
		// arc and 7 the top centre.
		int profileCount = 1 + (cornerSegments + 1) * 2 + 1;
		Vector3[] profile = new Vector3[profileCount];
		profile[0] = new Vector3(0f, bottom, 0f);
		profile[profileCount - 1] = new Vector3(0f, top, 0f);
		float px = 0f;
		float py = 0f;
		int profileIndex = 1;
		// The lower arc starts at 3π/2, straight below its centre, and ends at angle 0. With
		// radius 1, cornerRadius 0.25 and bottom -1, it runs from (0.75,-1) to (1,-0.75).
		double angle = 4.71238898038469;
		for (int i = 0; i < cornerSegments + 1; i++)
		{
			// The last step is pinned to exactly 0 instead of the accumulated 2π, so rounding
			// cannot shift the point where the arc meets the wall.
			if (i == cornerSegments)
			{
				angle = 0.0;
			}
			px = radius - cornerRadius + (float)(Math.Cos(angle) * (double)cornerRadius);
			py = lowerArcCenter + (float)(Math.Sin(angle) * (double)cornerRadius);
			profile[profileIndex++] = new Vector3(px, py, 0f);
			angle += arcStep;
		}
		angle = 0.0;
		for (int j = 0; j < cornerSegments + 1; j++)
		{
			// Pinned to π/2, so the upper arc ends exactly at x = radius - cornerRadius and y =
			// top.
			if (j == cornerSegments)
			{
				angle = PI_Per2Double;
			}
			px = radius - cornerRadius + (float)(Math.Cos(angle) * (double)cornerRadius);
			py = upperArcCenter + (float)(Math.Sin(angle) * (double)cornerRadius);
			profile[profileIndex++] = new Vector3(px, py, 0f);
			angle += arcStep;
		}
		// The profile lies in the XY plane with Y already absolute. Rotating it about Y gives each
		// ring, and center X and Z are added only when vertices are written.
		double rotation = 0.0;
		Vector3[] nextRing = null;
		Matrix rotationMatrix = Matrix.RotationY((float)rotation);
		Vector3[] currentRing = new Vector3[profile.Length];
		Vector3.TransformCoordinate(profile, ref rotationMatrix, currentRing);
		// Each sector takes 3 bottom-cap, 6 per lower-arc segment, 6 wall, 6 per upper-arc segment
		// and 3 top-cap vertices, which is 12·cornerSegments + 12. For example, 8 sectors with 2
		// segments need 288.
		jjkke[] vertices = new jjkke[sectors * (cornerSegments * 2 * 6 + 6 + 6)];
		int vertexIndex = 0;
		for (int k = 0; k < sectors; k++)
		{
			rotationMatrix = Matrix.RotationY((float)(rotation + sectorAngle));
			nextRing = new Vector3[profile.Length];
			Vector3.TransformCoordinate(profile, ref rotationMatrix, nextRing);
			// Bottom cap: the bottom centre, plus the first lower-arc point on the next ring and
			// on this one.
			vertices[vertexIndex++] = new jjkke(currentRing[0].X + centerX, currentRing[0].Y, currentRing[0].Z + centerZ, 0f, 0f, 0f, argb);
			vertices[vertexIndex++] = new jjkke(nextRing[1].X + centerX, nextRing[1].Y, nextRing[1].Z + centerZ, 0f, 0f, 0f, argb);
			vertices[vertexIndex++] = new jjkke(currentRing[1].X + centerX, currentRing[1].Y, currentRing[1].Z + centerZ, 0f, 0f, 0f, argb);
			int p = 0;
			// Lower-arc quads use the profile pairs p and p+1 for p = 1..cornerSegments, each
			// split into two triangles between the current and the next ring.
			for (int l = 0; l < cornerSegments; l++)
			{
				p = l + 1;
				vertices[vertexIndex++] = new jjkke(currentRing[p].X + centerX, currentRing[p].Y, currentRing[p].Z + centerZ, 0f, 0f, 0f, argb);
				vertices[vertexIndex++] = new jjkke(nextRing[p].X + centerX, nextRing[p].Y, nextRing[p].Z + centerZ, 0f, 0f, 0f, argb);
				vertices[vertexIndex++] = new jjkke(currentRing[p + 1].X + centerX, currentRing[p + 1].Y, currentRing[p + 1].Z + centerZ, 0f, 0f, 0f, argb);
				vertices[vertexIndex++] = new jjkke(currentRing[p + 1].X + centerX, currentRing[p + 1].Y, currentRing[p + 1].Z + centerZ, 0f, 0f, 0f, argb);
				vertices[vertexIndex++] = new jjkke(nextRing[p].X + centerX, nextRing[p].Y, nextRing[p].Z + centerZ, 0f, 0f, 0f, argb);
				vertices[vertexIndex++] = new jjkke(nextRing[p + 1].X + centerX, nextRing[p + 1].Y, nextRing[p + 1].Z + centerZ, 0f, 0f, 0f, argb);
			}
			// p is now cornerSegments + 1, the last lower-arc point, so this quad is the straight
			// wall up to the first upper-arc point.
			p++;
			vertices[vertexIndex++] = new jjkke(currentRing[p].X + centerX, currentRing[p].Y, currentRing[p].Z + centerZ, 0f, 0f, 0f, argb);
			vertices[vertexIndex++] = new jjkke(nextRing[p].X + centerX, nextRing[p].Y, nextRing[p].Z + centerZ, 0f, 0f, 0f, argb);
			vertices[vertexIndex++] = new jjkke(currentRing[p + 1].X + centerX, currentRing[p + 1].Y, currentRing[p + 1].Z + centerZ, 0f, 0f, 0f, argb);
			vertices[vertexIndex++] = new jjkke(currentRing[p + 1].X + centerX, currentRing[p + 1].Y, currentRing[p + 1].Z + centerZ, 0f, 0f, 0f, argb);
			vertices[vertexIndex++] = new jjkke(nextRing[p].X + centerX, nextRing[p].Y, nextRing[p].Z + centerZ, 0f, 0f, 0f, argb);
			vertices[vertexIndex++] = new jjkke(nextRing[p + 1].X + centerX, nextRing[p + 1].Y, nextRing[p + 1].Z + centerZ, 0f, 0f, 0f, argb);
			// Upper-arc quads continue with p running from cornerSegments + 2 to 2·cornerSegments
			// + 1.
			for (int m = 0; m < cornerSegments; m++)
			{
				p++;
				vertices[vertexIndex++] = new jjkke(currentRing[p].X + centerX, currentRing[p].Y, currentRing[p].Z + centerZ, 0f, 0f, 0f, argb);
				vertices[vertexIndex++] = new jjkke(nextRing[p].X + centerX, nextRing[p].Y, nextRing[p].Z + centerZ, 0f, 0f, 0f, argb);
				vertices[vertexIndex++] = new jjkke(currentRing[p + 1].X + centerX, currentRing[p + 1].Y, currentRing[p + 1].Z + centerZ, 0f, 0f, 0f, argb);
				vertices[vertexIndex++] = new jjkke(currentRing[p + 1].X + centerX, currentRing[p + 1].Y, currentRing[p + 1].Z + centerZ, 0f, 0f, 0f, argb);
				vertices[vertexIndex++] = new jjkke(nextRing[p].X + centerX, nextRing[p].Y, nextRing[p].Z + centerZ, 0f, 0f, 0f, argb);
				vertices[vertexIndex++] = new jjkke(nextRing[p + 1].X + centerX, nextRing[p + 1].Y, nextRing[p + 1].Z + centerZ, 0f, 0f, 0f, argb);
			}
			// p reaches 2·cornerSegments + 2, the last upper-arc point, and p + 1 is the top
			// centre, which closes the top cap.
			p++;
			vertices[vertexIndex++] = new jjkke(currentRing[p + 1].X + centerX, currentRing[p + 1].Y, currentRing[p + 1].Z + centerZ, 0f, 0f, 0f, argb);
			vertices[vertexIndex++] = new jjkke(currentRing[p].X + centerX, currentRing[p].Y, currentRing[p].Z + centerZ, 0f, 0f, 0f, argb);
			vertices[vertexIndex++] = new jjkke(nextRing[p].X + centerX, nextRing[p].Y, nextRing[p].Z + centerZ, 0f, 0f, 0f, argb);
			// The next ring becomes the current one, so each ring is transformed only once.
			currentRing = nextRing;
			rotation += sectorAngle;
		}
		jjkjn mesh = new jjkjn(this)
		{
			mtqam = jjkmv.mtqbt,
			mtqan = vertices
		};
		this.mtqkc(mesh.mtqan, mainVertexFormat: true);
		return mesh;
	}
	/// <summary>
	/// Builds a one-colour mesh from radius, height and sectors around center. closure.mtqnq writes
	/// the vertices, called in parallel once per sector index, into a buffer with 12 slots per
	/// sector.
	/// </summary>
	public override jjksk mudwr(float radius, float height, int sectors, Vector3 center, ElvaRo.RenderingDefinitions.ColorRD color)
	{
		jjkjr.osfga closure = new jjkjr.osfga();
		closure.mtqnj = sectors;
		closure.mtqnl = radius;
		closure.mtqmk = color.mtssf();
		// Bottom and top Y are absolute, while center X and Z are passed separately. sectorAngle
		// is 2π / sectors, so 8 sectors give π/4.
		closure.mtqno = center.Y - height / 2f;
		closure.mtqnp = center.Y + height / 2f;
		closure.mtqnk = center.X;
		closure.mtqnm = center.Z;
		closure.mtqni = 3.141592653589793 / (double)closure.mtqnj * 2.0;
		int vertexCount = closure.mtqnj * 12;
		closure.mtqnn = new jjkke[vertexCount];
		Parallel.For(0, closure.mtqnj, jjkim.mtpwk, new Action<int>(closure.mtqnq));
		jjkjn mesh = new jjkjn(this)
		{
			mtqam = jjkmv.mtqbt,
			mtqan = closure.mtqnn
		};
		this.mtqkc(mesh.mtqan, mainVertexFormat: true);
		return mesh;
	}
	/// <summary>
	/// Variant built around the origin and then moved by transform. closure.mtqnr fills six vertex
	/// slots per sector, and only afterwards is each position run through
	/// Vector3.TransformCoordinate, which applies the whole matrix, translation included, and
	/// divides by w.
	/// </summary>
	public override jjksk mudws(float radius, float height, int sectors, Matrix transform, ElvaRo.RenderingDefinitions.ColorRD color)
	{
		jjkjr.osfgb closure = new jjkjr.osfgb();
		closure.mtqnj = sectors;
		closure.mtqnl = radius;
		Vector3 origin = new Vector3(0f, 0f, 0f);
		closure.mtqmk = color.mtssf();
		closure.mtqno = origin.Y - height / 2f;
		closure.mtqnp = origin.Y + height / 2f;
		closure.mtqnk = origin.X;
		closure.mtqnm = origin.Z;
		closure.mtqni = 3.141592653589793 / (double)closure.mtqnj * 2.0;
		int vertexCount = closure.mtqnj * 6;
		closure.mtqnn = new jjkke[vertexCount];
		Parallel.For(0, closure.mtqnj, jjkim.mtpwk, new Action<int>(closure.mtqnr));
		// Parallel.For returns only after all sectors are written, so this loop sees the finished
		// buffer.
		for (int i = 0; i < vertexCount; i++)
		{
			Vector3 transformed;
			Vector3.TransformCoordinate(ref closure.mtqnn[i].mtpzl, ref transform, out transformed);
			closure.mtqnn[i].mtpzl.X = transformed.X;
			closure.mtqnn[i].mtpzl.Y = transformed.Y;
			closure.mtqnn[i].mtpzl.Z = transformed.Z;
		}
		jjkjn mesh = new jjkjn(this)
		{
			mtqam = jjkmv.mtqbt,
			mtqan = closure.mtqnn
		};
		this.mtqkc(mesh.mtqan, mainVertexFormat: true);
		return mesh;
	}
	/// <summary>
	/// Same six-vertices-per-sector layout as the transform variant, but built directly at center.
	/// closedEnds is stored on the helper object passed to mtqnr, and the buffer size does not
	/// depend on it.
	/// </summary>
	public override jjksk mudws(float radius, float height, int sectors, Vector3 center, ElvaRo.RenderingDefinitions.ColorRD color, bool closedEnds)
	{
		jjkjr.osfgc closure = new jjkjr.osfgc();
		closure.mtqnj = sectors;
		closure.mtqnl = radius;
		closure.mtqns = closedEnds;
		closure.mtqmk = color.mtssf();
		closure.mtqno = center.Y - height / 2f;
		closure.mtqnp = center.Y + height / 2f;
		closure.mtqnk = center.X;
		closure.mtqnm = center.Z;
		closure.mtqni = 3.141592653589793 / (double)closure.mtqnj * 2.0;
		int vertexCount = closure.mtqnj * 6;
		closure.mtqnn = new jjkke[vertexCount];
		Parallel.For(0, closure.mtqnj, jjkim.mtpwk, new Action<int>(closure.mtqnr));
		jjkjn mesh = new jjkjn(this)
		{
			mtqam = jjkmv.mtqbt,
			mtqan = closure.mtqnn
		};
		this.mtqkc(mesh.mtqan, mainVertexFormat: true);
		return mesh;
	}
}
