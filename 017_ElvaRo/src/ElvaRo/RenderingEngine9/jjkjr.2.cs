/*
 * Provides geometry and text helpers for a Direct3D 9 rendering engine built on SharpDX. Triangle
 * arrays are processed in parallel, with vertices taken in threes or through a uint index list,
 * and each call keeps its shared data in a small state object whose method is the loop body.
 * Normal accumulation gives each worker a private normals buffer before a separate per-vertex pass
 * runs. Ray picking keeps the nearest hit in a SpinLock-guarded record. Text is drawn either
 * directly with a cached Direct3D font and sprite, or by rasterising rotated labels with GDI+ into
 * a bitmap that is copied into a texture and drawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

using ElvaRo.RenderingDefinitions;
#region REGION TRANSLATION 
namespace ElvaRo.RenderingEngine9 {
#endregion 
  
internal partial class jjkjr : ElvaRo.RenderingEngine.RenderingEngineBase
{
  #region Methods
  /// <summary>
  /// Runs the state's mtqqs body once per whole triangle, treating the array as consecutive vertex
  /// triples; one or two trailing vertices past a multiple of three get no iteration. The flip flag
  /// is stored as a sign factor, -1 or 1, for the body to read. Parallel.For returns only after
  /// every iteration has finished.
  /// </summary>
  internal static void mtqkc(jjkke[] vertices, bool flip) {
    osfgv state = new osfgv();
    state.mtqqq = vertices;
    int triangleCount = state.mtqqq.Length / 3;
    state.mtqqr = flip ? -1f : 1f;
    Parallel.For(
      0,
      triangleCount,
      jjkim.mtpwk,
      state.mtqqs
    );
  }
  /// <summary>
  /// Same per-triangle pass as the jjkke overload, for jjkkf arrays, using its own state type.
  /// </summary>
  internal static void mtqkc(jjkkf[] vertices, bool flip) {
    osfgw state = new osfgw();
    state.mtqqq = vertices;
    int triangleCount = state.mtqqq.Length / 3;
    state.mtqqr = flip ? -1f : 1f;
    Parallel.For(
      0,
      triangleCount,
      jjkim.mtpwk,
      state.mtqqs
    );
  }
  /// <summary>
  /// Negates mtpzm on every element in place. Applying it twice restores the input, and an empty
  /// array is left untouched.
  /// </summary>
  internal static void mtqkd(jjkke[] vertices) {
    int count = vertices.Length;
    for (int i = 0; i < count; i++) {
      vertices[i].mtpzm *= -1f;
    }
  }
  /// <summary>
  /// Same in-place negation for jjkkg arrays.
  /// </summary>
  internal static void mtqkd(jjkkg[] vertices) {
    int count = vertices.Length;
    for (int i = 0; i < count; i++) {
      vertices[i].mtpzm *= -1f;
    }
  }
  /// <summary>
  /// Moves a mesh's vertex positions by the world and view matrices. Only one array is processed:
  /// when mtqao is set, mtqan is ignored even if it is also present.
  /// </summary>
  private void mtqke(ref jjkjn mesh, ref SharpDX.Matrix world, ref SharpDX.Matrix view) {
    // Because && binds tighter than ||, this returns when the mesh is null or when both arrays are
    // null.
    if (mesh == null || mesh.mtqao == null && mesh.mtqan == null)
      return;
    // SharpDX uses row vectors, so world is applied first and then view.
    SharpDX.Matrix combined = world * view;
    if (mesh.mtqao != null) {
      for (int i = 0; i < mesh.mtqao.Length; i++) {
        SharpDX.Vector3 position = mesh.mtqao[i].mtpzl;
        // Vector3.Transform yields a Vector4. The cast keeps X, Y and Z and drops W without
        // dividing by it.
        mesh.mtqao[i].mtpzl = (SharpDX.Vector3)SharpDX.Vector3.Transform(position, combined);
      }
    } else if (mesh.mtqan != null) {
      for (int i = 0; i < mesh.mtqan.Length; i++) {
        SharpDX.Vector3 position = mesh.mtqan[i].mtpzl;
        mesh.mtqan[i].mtpzl = (SharpDX.Vector3)SharpDX.Vector3.Transform(position, combined);
        // Normals go through world only, not view, and TransformNormal ignores translation.
        // Renormalising removes any length change caused by scaling in the matrix.
        SharpDX.Vector3 normal = SharpDX.Vector3.TransformNormal(mesh.mtqan[i].mtpzm, world);
        mesh.mtqan[i].mtpzm = SharpDX.Vector3.Normalize(normal);
      }
    }
  }
  /// <summary>
  /// Widens 16-bit indices to 32-bit so they can feed the uint-based overloads. Values and order
  /// are unchanged, and an empty input gives an empty result.
  /// </summary>
  internal static uint[] mtqkf(ushort[] indices) {
    int count = indices.Length;
    uint[] result = new uint[count];
    for (int i = 0; i < count; i++) {
      result[i] = indices[i];
    }
    return result;
  }
  /// <summary>
  /// Blocks until every event in the array is set. The argument must be a ManualResetEvent array;
  /// any other object leaves handles null when it reaches WaitAll.
  /// </summary>
  private static void mtqkg(object events) {
    WaitHandle[] handles = events as ManualResetEvent[];
    System.Threading.WaitHandle.WaitAll(handles);
  }
  /// <summary>
  /// Accumulates per-vertex normals for an indexed triangle list in two parallel passes. mttuo cuts
  /// the triangles into ranges, with one part per range. Each part gets its own zeroed normals
  /// array of vertexCount entries, so workers that share a vertex never write to the same slot. The
  /// first Parallel.For runs mtqqv over the parts and must finish before the second, which runs
  /// mtqqw once per vertex.
  /// </summary>
  internal static void mtqkh(jjkkg[] vertices, uint[] indices, bool flip) {
    osfgx state = new osfgx();
    state.mtqqq = vertices;
    int vertexCount = state.mtqqq.Length;
    int indexCount = indices.Length;
    state.mtqqr = flip ? -1f : 1f;
    // indexCount / 3 drops any incomplete trailing triangle. ranges[0] is read below, so mttuo
    // must return at least one range.
    xwbza[] ranges =
    ElvaRo.RenderingEngine.RenderingEngineBase.mttuo(
      indexCount / 3,
      m_iCoreCount
    );
    state.mtqqu = ranges.Length;
    state.mtqqt = new osfff[state.mtqqu];
    // Only the first range's start is read; each later part begins where the previous one ended,
    // so the parts tile the index buffer without gaps. For example, 300 indices make 100
    // triangles; with four ranges of 25 triangles starting at 0, the parts begin at index offsets
    // 0, 75, 150 and 225, each 75 indices long.
    int start = ranges[0].mttza;
    for (int i = 0; i < state.mtqqu; i++) {
      osfff part = new osfff();
      part.mtqlt = state.mtqqq;
      part.mtqlu = indices;
      part.mtqlv = start;
      // Range sizes count triangles, so they are multiplied by three to give a count of indices.
      part.mtqlw = ranges[i].mtqrn * 3;
      part.mtqlx = flip;
      part.mtqly = new SharpDX.Vector3[vertexCount];
      state.mtqqt[i] = part;
      start = start + part.mtqlw;
    }
    Parallel.For(
      0,
      state.mtqqu,
      state.mtqqv
    );
    System.Threading.Tasks.Parallel.For(
      0,
      vertexCount,
      jjkim.mtpwk,
      state.mtqqw
    );
  }
  /// <summary>
  /// Sums face normals into the part's private normals array for the triangles in its index range.
  /// Each triangle's edges run from vertex 0 to vertices 1 and 2. Their cross product is scaled by
  /// -1 over its squared length, so the result points the opposite way and has length one over the
  /// cross product's length. Edges (1,0,0) and (0,1,0) give (0,0,1), which adds (0,0,-1); doubling
  /// both edges gives (0,0,4) with squared length 16, which adds (0,0,-0.25).
  /// </summary>
  private static void mtqki(osfff part) {
    int start = part.mtqlv;
    int end = start + part.mtqlw;
    SharpDX.Vector3 normal, edge1, edge2, point, origin;
    float lengthSquared;
    float scale;
    uint[] indices = part.mtqlu;
    jjkkg[] vertices = part.mtqlt;
    SharpDX.Vector3[] normals = part.mtqly;
    for (int i = start; i < end; i = i + 3) {
      uint index0 = indices[i];
      uint index1 = indices[i + 1];
      uint index2 = indices[i + 2];
      point = vertices[(int)index1].mtpzl;
      origin = vertices[(int)index0].mtpzl;
      edge1.X = point.X - origin.X;
      edge1.Y = point.Y - origin.Y;
      edge1.Z = point.Z - origin.Z;
      point = vertices[(int)index2].mtpzl;
      edge2.X = point.X - origin.X;
      edge2.Y = point.Y - origin.Y;
      edge2.Z = point.Z - origin.Z;
      // A triangle with an edge whose Y is negative infinity is skipped and adds nothing to any
      // vertex.
      if (edge1.Y != float.NegativeInfinity && edge2.Y != float.NegativeInfinity) {
        normal.X = edge1.Y * edge2.Z - edge1.Z * edge2.Y;
        normal.Y = edge1.Z * edge2.X - edge1.X * edge2.Z;
        normal.Z = edge1.X * edge2.Y - edge1.Y * edge2.X;
        lengthSquared = normal.X * normal.X + normal.Y * normal.Y + normal.Z * normal.Z;
        // A degenerate triangle has a zero cross product; it is left unscaled, adds zero and
        // avoids a division by zero.
        if (lengthSquared != 0.0f) {
          scale = -1.0f / lengthSquared;
          normal.X *= scale;
          normal.Y *= scale;
          normal.Z *= scale;
        }
        // All three corners receive the same face value. The sums are not normalised here.
        normals[(int)index0].X += normal.X;
        normals[(int)index0].Y += normal.Y;
        normals[(int)index0].Z += normal.Z;
        normals[(int)index1].X += normal.X;
        normals[(int)index1].Y += normal.Y;
        normals[(int)index1].Z += normal.Z;
        normals[(int)index2].X += normal.X;
        normals[(int)index2].Y += normal.Y;
        normals[(int)index2].Z += normal.Z;
      }
    }
  }
  /// <summary>
  /// Same two-pass normal accumulation as the jjkkg overload, for jjkke vertices with osffg parts.
  /// </summary>
  internal static void mtqkh(jjkke[] vertices, uint[] indices, bool flip) {
    osfgy state = new osfgy();
    state.mtqqq = vertices;
    int vertexCount = state.mtqqq.Length;
    int indexCount = indices.Length;
    state.mtqqr = flip ? -1f : 1f;
    xwbza[] ranges =
    ElvaRo.RenderingEngine.RenderingEngineBase.mttuo(
      indexCount / 3,
      m_iCoreCount
    );
    state.mtqqu = ranges.Length;
    state.mtqqt = new osffg[state.mtqqu];
    int start = ranges[0].mttza;
    for (int i = 0; i < state.mtqqu; i++) {
      osffg part = new osffg();
      part.mtqlt = state.mtqqq;
      part.mtqlu = indices;
      part.mtqlv = start;
      part.mtqlw = ranges[i].mtqrn * 3;
      part.mtqlx = flip;
      part.mtqly = new SharpDX.Vector3[vertexCount];
      state.mtqqt[i] = part;
      start = start + part.mtqlw;
    }
    Parallel.For(
      0,
      state.mtqqu,
      state.mtqqv
    );
    System.Threading.Tasks.Parallel.For(
      0,
      vertexCount,
      jjkim.mtpwk,
      state.mtqqw
    );
  }
  /// <summary>
  /// Same two-pass normal accumulation for jjkkf vertices with osffh parts.
  /// </summary>
  internal static void mtqkh(jjkkf[] vertices, uint[] indices, bool flip) {
    osfgz state = new osfgz();
    state.mtqqq = vertices;
    int vertexCount = state.mtqqq.Length;
    int indexCount = indices.Length;
    state.mtqqr = flip ? -1f : 1f;
    xwbza[] ranges =
    ElvaRo.RenderingEngine.RenderingEngineBase.mttuo(
      indexCount / 3,
      m_iCoreCount
    );
    state.mtqqu = ranges.Length;
    state.mtqqt = new osffh[state.mtqqu];
    int start = ranges[0].mttza;
    for (int i = 0; i < state.mtqqu; i++) {
      osffh part = new osffh();
      part.mtqlt = state.mtqqq;
      part.mtqlu = indices;
      part.mtqlv = start;
      part.mtqlw = ranges[i].mtqrn * 3;
      part.mtqlx = flip;
      part.mtqly = new SharpDX.Vector3[vertexCount];
      state.mtqqt[i] = part;
      start = start + part.mtqlw;
    }
    Parallel.For(
      0,
      state.mtqqu,
      state.mtqqv
    );
    System.Threading.Tasks.Parallel.For(
      0,
      vertexCount,
      jjkim.mtpwk,
      state.mtqqw
    );
  }
  /// <summary>
  /// Same face-normal accumulation as mtqki, over jjkke vertices.
  /// </summary>
  private static void mtqkj(osffg part) {
    int start = part.mtqlv;
    int end = start + part.mtqlw;
    SharpDX.Vector3 normal, edge1, edge2, point, origin;
    float lengthSquared;
    float scale;
    uint[] indices = part.mtqlu;
    jjkke[] vertices = part.mtqlt;
    SharpDX.Vector3[] normals = part.mtqly;
    for (int i = start; i < end; i = i + 3) {
      uint index0 = indices[i];
      uint index1 = indices[i + 1];
      uint index2 = indices[i + 2];
      point = vertices[(int)index1].mtpzl;
      origin = vertices[(int)index0].mtpzl;
      edge1.X = point.X - origin.X;
      edge1.Y = point.Y - origin.Y;
      edge1.Z = point.Z - origin.Z;
      point = vertices[(int)index2].mtpzl;
      edge2.X = point.X - origin.X;
      edge2.Y = point.Y - origin.Y;
      edge2.Z = point.Z - origin.Z;
      if (edge1.Y != float.NegativeInfinity && edge2.Y != float.NegativeInfinity) {
        normal.X = edge1.Y * edge2.Z - edge1.Z * edge2.Y;
        normal.Y = edge1.Z * edge2.X - edge1.X * edge2.Z;
        normal.Z = edge1.X * edge2.Y - edge1.Y * edge2.X;
        lengthSquared = normal.X * normal.X + normal.Y * normal.Y + normal.Z * normal.Z;
        if (lengthSquared != 0.0f) {
          scale = -1.0f / lengthSquared;
          normal.X *= scale;
          normal.Y *= scale;
          normal.Z *= scale;
        }
        normals[(int)index0].X += normal.X;
        normals[(int)index0].Y += normal.Y;
        normals[(int)index0].Z += normal.Z;
        normals[(int)index1].X += normal.X;
        normals[(int)index1].Y += normal.Y;
        normals[(int)index1].Z += normal.Z;
        normals[(int)index2].X += normal.X;
        normals[(int)index2].Y += normal.Y;
        normals[(int)index2].Z += normal.Z;
      }
    }
  }
  /// <summary>
  /// Same face-normal accumulation as mtqki, over jjkkf vertices.
  /// </summary>
  private static void mtqkk(osffh part) {
    int start = part.mtqlv;
    int end = start + part.mtqlw;
    SharpDX.Vector3 normal, edge1, edge2, point, origin;
    float lengthSquared;
    float scale;
    uint[] indices = part.mtqlu;
    jjkkf[] vertices = part.mtqlt;
    SharpDX.Vector3[] normals = part.mtqly;
    for (int i = start; i < end; i = i + 3) {
      uint index0 = indices[i];
      uint index1 = indices[i + 1];
      uint index2 = indices[i + 2];
      point = vertices[(int)index1].mtpzl;
      origin = vertices[(int)index0].mtpzl;
      edge1.X = point.X - origin.X;
      edge1.Y = point.Y - origin.Y;
      edge1.Z = point.Z - origin.Z;
      point = vertices[(int)index2].mtpzl;
      edge2.X = point.X - origin.X;
      edge2.Y = point.Y - origin.Y;
      edge2.Z = point.Z - origin.Z;
      if (edge1.Y != float.NegativeInfinity && edge2.Y != float.NegativeInfinity) {
        normal.X = edge1.Y * edge2.Z - edge1.Z * edge2.Y;
        normal.Y = edge1.Z * edge2.X - edge1.X * edge2.Z;
        normal.Z = edge1.X * edge2.Y - edge1.Y * edge2.X;
        lengthSquared = normal.X * normal.X + normal.Y * normal.Y + normal.Z * normal.Z;
        if (lengthSquared != 0.0f) {
          scale = -1.0f / lengthSquared;
          normal.X *= scale;
          normal.Y *= scale;
          normal.Z *= scale;
        }
        normals[(int)index0].X += normal.X;
        normals[(int)index0].Y += normal.Y;
        normals[(int)index0].Z += normal.Z;
        normals[(int)index1].X += normal.X;
        normals[(int)index1].Y += normal.Y;
        normals[(int)index1].Z += normal.Z;
        normals[(int)index2].X += normal.X;
        normals[(int)index2].Y += normal.Y;
        normals[(int)index2].Z += normal.Z;
      }
    }
  }
  /// <summary>
  /// Finds the nearest triangle hit by a ray. Triangles are tested in parallel, and the best
  /// distance (mtqqz) and hit position (mtqra) live in the shared search object, guarded by its
  /// SpinLock. With indices, count is the index count and mtqrb is the body. Without indices,
  /// triangles are consecutive vertex triples and mtqrc is the body. In both cases count / 3
  /// triangles are visited.
  /// </summary>
  private void mtqkl(jjkke[] vertices, uint[] indices, SharpDX.Ray ray, int stride, out int elementIndex, out int blockIndex, out float distance) {
    osfha search = new osfha();
    search.mtqqx = ray;
    search.mtqqq = vertices;
    search.mtqlu = indices;
    // The outputs are preset to "no hit": -1 for both indices and float.MaxValue for the distance.
    elementIndex = -1;
    blockIndex = -1;
    distance = float.MaxValue;
    int count = search.mtqqq.Length;
    if (search.mtqlu != null)
      count = search.mtqlu.Length;
    int foundElement = -1;
    int foundBlock = -1;
    search.mtqqz = float.MaxValue;
    search.mtqra = -1;
    // A fresh SpinLock is created for each call, so no lock state carries over between searches.
    search.mtqqy = new SpinLock();
    if (search.mtqlu != null) {
      System.Threading.Tasks.Parallel.For(
        0,
        count / 3,
        jjkim.mtpwk,
        search.mtqrb
      );
    } else {
      System.Threading.Tasks.Parallel.For(
        0,
        count / 3,
        jjkim.mtpwk,
        search.mtqrc
      );
    }
    // The hit position is split by stride into a block and a remainder, and the remainder is
    // divided by 6. With stride 60 and mtqra 130, the block is 2, the remainder 10 and the element
    // 1. A hit with stride 0 would divide by zero.
    if (0 <= search.mtqra) {
      foundBlock = search.mtqra / stride;
      foundElement = (search.mtqra - foundBlock * stride) / 6;
    }
    // distance takes whatever mtqqz holds after the loops, which is float.MaxValue unless a body
    // lowered it.
    distance = search.mtqqz;
    elementIndex = foundElement;
    blockIndex = foundBlock;
  }
  /// <summary>
  /// Same ray search for jjkkg vertices, using an osfhb search object.
  /// </summary>
  private void mtqkl(jjkkg[] vertices, uint[] indices, SharpDX.Ray ray, int stride, out int elementIndex, out int blockIndex, out float distance) {
    osfhb search = new osfhb();
    search.mtqqx = ray;
    search.mtqqq = vertices;
    search.mtqlu = indices;
    elementIndex = -1;
    blockIndex = -1;
    distance = float.MaxValue;
    int count = search.mtqqq.Length;
    if (search.mtqlu != null)
      count = search.mtqlu.Length;
    int foundElement = -1;
    int foundBlock = -1;
    search.mtqqz = float.MaxValue;
    search.mtqra = -1;
    search.mtqqy = new SpinLock();
    if (search.mtqlu != null) {
      System.Threading.Tasks.Parallel.For(
        0,
        count / 3,
        jjkim.mtpwk,
        search.mtqrb
      );
    } else {
      System.Threading.Tasks.Parallel.For(
        0,
        count / 3,
        jjkim.mtpwk,
        search.mtqrc
      );
    }
    if (0 <= search.mtqra) {
      foundBlock = search.mtqra / stride;
      foundElement = (search.mtqra - foundBlock * stride) / 6;
    }
    distance = search.mtqqz;
    elementIndex = foundElement;
    blockIndex = foundBlock;
  }
  /// <summary>
  /// Same ray search for jjkkf vertices, using an osfhc search object.
  /// </summary>
  private void mtqkl(jjkkf[] vertices, uint[] indices, SharpDX.Ray ray, int stride, out int elementIndex, out int blockIndex, out float distance) {
    osfhc search = new osfhc();
    search.mtqqx = ray;
    search.mtqqq = vertices;
    search.mtqlu = indices;
    elementIndex = -1;
    blockIndex = -1;
    distance = float.MaxValue;
    int count = search.mtqqq.Length;
    if (search.mtqlu != null)
      count = search.mtqlu.Length;
    int foundElement = -1;
    int foundBlock = -1;
    search.mtqqz = float.MaxValue;
    search.mtqra = -1;
    search.mtqqy = new SpinLock();
    if (search.mtqlu != null) {
      System.Threading.Tasks.Parallel.For(
        0,
        count / 3,
        jjkim.mtpwk,
        search.mtqrb
      );
    } else {
      System.Threading.Tasks.Parallel.For(
        0,
        count / 3,
        jjkim.mtpwk,
        search.mtqrc
      );
    }
    if (0 <= search.mtqra) {
      foundBlock = search.mtqra / stride;
      foundElement = (search.mtqra - foundBlock * stride) / 6;
    }
    distance = search.mtqqz;
    elementIndex = foundElement;
    blockIndex = foundBlock;
  }
  /// <summary>
  /// Shifts a shape's 2D points by the offsets. item must be a jjkjo; otherwise shape is null and
  /// the first access throws. mtqbi takes priority, mtqao is moved only when mtqbi is null, and
  /// nothing happens when both are null.
  /// </summary>
  public override void mtvpe(jjksk item, float offsetX, float offsetY) {
    jjkjo shape = item as jjkjo;
    if (shape.mtqbi != null) {
      int count = shape.mtqbi.Length;
      jjkjt[] source = shape.mtqbi;
      // A new array replaces the old one rather than being written into, so anyone holding the old
      // array still sees the unmoved points. Each new element receives only mtpzo, mtpzp and
      // mtpzj.
      jjkjt[] moved = new jjkjt[count];
      for (int i = 0; i < count; i++) {
        moved[i].mtpzo = source[i].mtpzo + offsetX;
        moved[i].mtpzp = source[i].mtpzp + offsetY;
        moved[i].mtpzj = source[i].mtpzj;
      }
      shape.mtqbi = moved;
    } else if (shape.mtqao != null) {
      int count = shape.mtqao.Length;
      jjkjw[] source = shape.mtqao;
      jjkjw[] moved = new jjkjw[count];
      for (int i = 0; i < count; i++) {
        moved[i].mtpzo = source[i].mtpzo + offsetX;
        moved[i].mtpzp = source[i].mtpzp + offsetY;
        moved[i].mtpzj = source[i].mtpzj;
      }
      shape.mtqao = moved;
    }
  }
  public override void muebd(bool value) {
    this.mtttx = value;
  }
  /// <summary>
  /// True only when mtqef exists and has not been disposed.
  /// </summary>
  public override bool muebe() {
    return this.mtqef != null && !this.mtqef.IsDisposed;
  }
  /// <summary>
  /// Builds a textured quad of two triangles (six vertices) centred on each point. The unit corners
  /// (1,-1), (1,1), (-1,1) and (-1,-1) are scaled to half width and half height, rotated by -angle
  /// degrees, and truncated toward zero. The first triangle uses corners 3, 0, 2 and the second
  /// uses 0, 1, 2, so they share the 0-2 diagonal. An empty point list gives an empty array.
  /// </summary>
  private jjkkn[] mtqkm(PointFloat[] points, float width, float height, float reserved, float angle, int color) {
    int colorValue = color;
    jjkkn[] vertices = null;
    int pointCount = points.Length;
    const int cornerCount = 4;
    // Z is scaled by 0, so the corners stay flat whatever the input.
    SharpDX.Matrix scaling = SharpDX.Matrix.Scaling(width / 2f, height / 2f, 0f);
    SharpDX.Matrix rotation = SharpDX.Matrix.RotationZ(-angle * (float)Math.PI / 180f);
    SharpDX.Vector2[] corners = new SharpDX.Vector2[cornerCount];
    corners[0].X = 1.0f;
    corners[0].Y = -1.0f;
    corners[1].X = 1.0f;
    corners[1].Y = 1.0f;
    corners[2].X = -1.0f;
    corners[2].Y = 1.0f;
    corners[3].X = -1.0f;
    corners[3].Y = -1.0f;
    for (int i = 0;  i < cornerCount; i++)
      corners[i] = SharpDX.Vector2.TransformCoordinate(corners[i], scaling * rotation);
    // The int casts truncate: a width of 3 gives a half-width of 1.5, cut to 1, so the unrotated
    // quad is 2 wide. With width 10, height 6 and angle 0, the corners become (5,-3), (5,3),
    // (-5,3) and (-5,-3).
    float firstX0 =   (int)corners[3].X;
    float firstX1 = (int)corners[0].X;
    float firstX2 = (int)corners[2].X;
    float firstY0 = (int)corners[3].Y;
    float firstY1 = (int)corners[0].Y;
    float firstY2 = (int)corners[2].Y;
    float secondX0 = (int)corners[0].X;
    float secondX1 = (int)corners[1].X;
    float secondX2 = (int)corners[2].X;
    float secondY0 = (int)corners[0].Y;
    float secondY1 = (int)corners[1].Y;
    float secondY2 = (int)corners[2].Y;
    
    int trianglesPerPoint = 2;
    int verticesPerTriangle = 3;
    vertices = new jjkkn[points.Length * trianglesPerPoint * verticesPerTriangle];
    int count = 0;
    float uLeft = 0.0f;
    float uRight = 1.0f;
    float vTop = 0.0f;
    // Texture coordinates map the first triangle to (0,0), (1,0), (0,1) and the second to (1,0),
    // (1,1), (0,1), covering the whole texture once.
    float vBottom = 1.0f;
    for (int i = 0; i < pointCount; i++) {
      // Each quad's centre is offset by +0.5 in X and -0.5 in Y from the given point.
      float x = points[i].X + 0.5f;
      float y = points[i].Y - 0.5f;
      vertices[count++] = new jjkkn(x + firstX0, y + firstY0, 0.0f, 1.0f, colorValue, uLeft, vTop);
      vertices[count++] = new jjkkn(x + firstX1, y + firstY1, 0.0f, 1.0f, colorValue, uRight, vTop);
      vertices[count++] = new jjkkn(x + firstX2, y + firstY2, 0.0f, 1.0f, colorValue, uLeft, vBottom);
      vertices[count++] = new jjkkn(x + secondX0, y + secondY0, 0.0f, 1.0f, colorValue, uRight, vTop);
      vertices[count++] = new jjkkn(x + secondX1, y + secondY1, 0.0f, 1.0f, colorValue, uRight, vBottom);
      vertices[count++] = new jjkkn(x + secondX2, y + secondY2, 0.0f, 1.0f, colorValue, uLeft, vBottom);
    }
    return vertices;
  }
  /// <summary>
  /// Produces nothing: the out result and the return value are both null, and no input is read or
  /// changed.
  /// </summary>
  public override jjksx muebf(int width, int height, int depth, jjkmm mode, bool flag, int count, ref int[][] jaggedData, ref int[,] gridData, ref float minValue, ref float maxValue, out jjksx result) {
    result = null;
    return null;
  }
  public override PointFloat[] muebg(PointFloat[] points) {
    return ElvaRo.RenderingEngine.RenderingEngineBase.mttuz(points);
  }
  #region Methods: Init and Setup
  /// <summary>
  /// Returns the cached Direct3D font for a definition, creating it on first use and again whenever
  /// the cached entry is null or disposed. A null definition throws jjksl. Because mtqko returns
  /// null when there is no device, a null can be cached; the check below replaces it on a later
  /// call.
  /// </summary>
  private SharpDX.Direct3D9.Font mtqkn(jjkol fontDefinition) {
    if (fontDefinition == (jjkol)null)
      throw new jjksl(ElvaRo.WPF.ChartingMVVM.EngineMessageType.InvalidPropertySetting, jjkxj.mudtt(13960), DateTime.Now, null);
    SharpDX.Direct3D9.Font font = null;
    if (!mtqcu.mtpzx.ContainsKey(fontDefinition)) {
      font = mtqko(mtqfk, fontDefinition);
      mtqcu.mtpzx.Add(fontDefinition, font);
    } else
      font = mtqcu.mtpzx[fontDefinition];
    if (font == null || font.IsDisposed) {
      font = mtqko(mtqfk, fontDefinition);
      mtqcu.mtpzx[fontDefinition] = font;
    }
    return font;
  }
  /// <summary>
  /// Creates a Direct3D 9 font from the definition. Its height is mtrvv times the DPI height factor
  /// times mtqgs, truncated to int; width is 0, weight comes from mtssr, italic from mtssq and the
  /// face name from mtssp. With mtrvv 10, a height factor of 1.25 and mtqgs 1, size is 12.5 and the
  /// height is 12. Returns null when mtqfk is null.
  /// </summary>
  private SharpDX.Direct3D9.Font mtqko(SharpDX.Direct3D9.Device device, jjkol fontDefinition) {
    if (this.mtqfk == null)
      return null;
    SharpDX.Direct3D9.FontWeight weight = fontDefinition.mtssr;
    SharpDX.Direct3D9.FontQuality quality = SharpDX.Direct3D9.FontQuality.ClearType;
    float size = fontDefinition.mtrvv * this.m_sizeDpiFactor.Height * mtqgs;
    // ClearType is the default quality. Only mtsfu switches to non-antialiased; mtsfv and mtsfw
    // keep ClearType.
    switch (this.m_fontsQuality) {
    case jjklz.mtsfu:
      quality = SharpDX.Direct3D9.FontQuality.NonAntialiased;
      break;
    case jjklz.mtsfv:
      break;
    case jjklz.mtsfw:
      break;
    }
    return new SharpDX.Direct3D9.Font(
      device,
      (int)size,
      0,
      weight,
      0,
      fontDefinition.mtssq != false,
      SharpDX.Direct3D9.FontCharacterSet.Default,
      SharpDX.Direct3D9.FontPrecision.Default,
      quality,
      SharpDX.Direct3D9.FontPitchAndFamily.Default,
      fontDefinition.mtssp
      );
  }
  /// <summary>
  /// Returns the scale factor for text sprites: outside WPF it is mtqgr divided by the DPI width
  /// factor, and inside WPF it is 1.
  /// </summary>
  private float mtqkp() {
    if (!this.m_bIsWPFControl)
      return jjkjr.mtqgr / this.m_sizeDpiFactor.Width;
    return 1f;
  }
  #endregion
  #region Methods: Draw
  /// <summary>
  /// Draws one string with the cached Direct3D font and the mtqdb sprite. The rectangle has zero
  /// size at the position, so the alignment flags decide how the text sits around that point.
  /// Nothing is drawn without a device or when the font comes back null.
  /// </summary>
  private void mtqkq(string text, PointFloat position, jjkol fontDefinition, ColorRD color, jjkmq horizontalAlignment, jjkmq verticalAlignment) {
    if (this.mtqfk == null)
      return;
    SharpDX.Direct3D9.Font font = this.mtqkn(fontDefinition);
    SharpDX.Mathematics.Interop.RawRectangle rect = new SharpDX.Mathematics.Interop.RawRectangle((int)position.X, (int)position.Y, 0, 0);
    rect.Right = rect.Left;
    rect.Bottom = rect.Top;
    // Alignment flags are added to this base value. An alignment other than the three handled ones
    // adds nothing on that axis.
    int flags = 0x00000100;
    if (horizontalAlignment == jjkmq.mtrvw)
      flags += (int)SharpDX.Direct3D9.FontDrawFlags.Right;
    else if (horizontalAlignment == jjkmq.mtsix)
      flags += (int)SharpDX.Direct3D9.FontDrawFlags.Center;
    else if (horizontalAlignment == jjkmq.mtrvx)
      flags += (int)SharpDX.Direct3D9.FontDrawFlags.Left;
    if (verticalAlignment == jjkmq.mtrvw)
      flags += (int)SharpDX.Direct3D9.FontDrawFlags.Bottom;
    else if (verticalAlignment == jjkmq.mtsix)
      flags += (int)SharpDX.Direct3D9.FontDrawFlags.VerticalCenter;
    else if (verticalAlignment == jjkmq.mtrvx)
      flags += (int)SharpDX.Direct3D9.FontDrawFlags.Top;
    if (font != null) {
      SharpDX.Mathematics.Interop.RawColorBGRA textColor;
      textColor.A = color.A;
      textColor.B = color.B;
      textColor.G = color.G;
      textColor.R = color.R;
      float scale = 1.0f;
      // Outside WPF, the sprite is scaled by mtqkp and the anchor is divided by the same factor,
      // so after scaling the text lands on the original point. With a scale of 0.8, an X of 100
      // becomes 125, and 125 × 0.8 is 100 again.
      if (!this.m_bIsWPFControl) {
        scale = this.mtqkp();
        SharpDX.Matrix transform = SharpDX.Matrix.Scaling(scale, scale, 0f);
        rect.Left = (int)(rect.Left / scale);
        rect.Top = (int)(rect.Top / scale);
        rect.Right = rect.Left;
        rect.Bottom = rect.Top;
        this.mtqdb.Transform = transform;
      }
      // Blend setup through mtqjd comes after Begin, and Flush submits the batched text before
      // End.
      this.mtqdb.Begin(SharpDX.Direct3D9.SpriteFlags.AlphaBlend);

      this.mtqjd(1, (int)SharpDX.Direct3D9.Blend.SourceAlpha, (int)SharpDX.Direct3D9.Blend.InverseSourceAlpha);
      font.DrawText(this.mtqdb, text, rect, (SharpDX.Direct3D9.FontDrawFlags)flags, textColor);
      this.mtqdb.Flush();
      this.mtqdb.End();
    }
    
  }
  /// <summary>
  /// Draws one label through the GDI+ path in mtqks. The empty bounds make mtqks measure the text,
  /// and the temporary label is disposed afterwards.
  /// </summary>
  private void mtqkr(string text, PointFloat position, jjkol fontDefinition, ColorRD color, jjkmq horizontalAlignment, jjkmq verticalAlignment) {
    RectangleRD emptyrd = default(RectangleRD);

    jjkoa label = new jjkoa(null, null, text, position, fontDefinition, color, horizontalAlignment, verticalAlignment, 0.0, ref emptyrd);
    List<jjkoa> labels = new List<jjkoa> { label };
    this.mtqks(labels);
    label.Dispose();
    label = null;
  }
  /// <summary>
  /// Renders each label with GDI+ into an off-screen bitmap, copies the pixels into a texture, and
  /// draws that texture at the label's position. The buffer helper mtqdh is created once, sized to
  /// the back buffer, and reused on later calls. Rotation is handled by computing the extents of
  /// the rotated text, so the bitmap size and placement fit the turned label.
  /// </summary>
  private void mtqks(List<jjkoa> labels) {
    if (this.mtqfk == null)
      return;
    if (labels == null || labels.Count == 0)
      return;
    if (mtqdh == null)
      mtqdh = new jjksw(this.m_iBackBufferW, this.m_iBackBufferH, this);
    foreach (jjkoa label in labels) {
      Brush brush = new SolidBrush(Color.FromArgb(label.mtsnw.Color));

      // Bounds are measured only when none were supplied and there is text to measure.
      if (label.mtsoa == RectangleRD.Empty && label.mtsnq != (string)null)
        label.mtsoa = mttee(label.mtsnq, label.mtsaa);
      float textWidth = label.mtsoa.Width;
      float textHeight = label.mtsoa.Height;
      // The angle is in degrees and is negated when converted to radians, matching the -angle
      // rotation applied to the Graphics below.
      float angleRadians = -(float)(label.mtsnz * (System.Math.PI / 180));
      ElvaRo.RenderingEngine.RenderingEngineBase.mttux(textWidth, textHeight, angleRadians, out float maxX, out float minX, out float maxY, out float minY);
      float offsetX = 0.0f;
      float offsetY = 0.0f;
      // mtrvw shifts the label by minus the rotated maximum and mtrvx by minus the minimum; any
      // other value leaves it centred.
      if (label.mtsnx == jjkmq.mtrvw)
        offsetX = -maxX;
      else if (label.mtsnx == jjkmq.mtrvx)
        offsetX = -minX;
      if (label.mtsny == jjkmq.mtrvw)
        offsetY = -maxY;
      else if (label.mtsny == jjkmq.mtrvx)
        offsetY = -minY;
      // Ceiling keeps the bitmap from cutting off a fractional edge of the rotated text.
      int bitmapWidth = (int)Math.Ceiling(maxX - minX);
      int bitmapHeight = (int)Math.Ceiling(maxY - minY);
      jjksv buffer = mtqdh.mttzo(bitmapWidth, bitmapHeight, this.m_sizeDpiFactor.Width);
      Graphics graphics = buffer.mttzj;
      
      // Clearing removes whatever a previous label left in the reused buffer.
      graphics.Clear(Color.Transparent);

      // Integer division happens before the float conversion, so a width of 41 gives 20, not 20.5.
      float halfWidth = bitmapWidth / 2;
      float halfHeight = bitmapHeight / 2;
      graphics.SetClip(new RectangleF(0.0f, 0.0f, bitmapWidth * 2, bitmapHeight * 2));
      System.Drawing.Drawing2D.Matrix previousTransform = graphics.Transform;
      // The rotation is applied about the origin first, and the move to the bitmap centre is
      // appended, so the text turns around its own middle.
      graphics.RotateTransform((float)(-label.mtsnz));
      graphics.TranslateTransform(halfWidth, halfHeight, System.Drawing.Drawing2D.MatrixOrder.Append);
      graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
      float scale = mtqie(this.mtqfr) ;
      // The layout box is centred on the origin, and its size is multiplied by mtqie(mtqfr).
      RectangleF layoutRect = new RectangleF(-textWidth / 2, -textHeight / 2, textWidth * scale, textHeight * scale);
      Font font = jjkjs.mtqrg(label.mtsaa, this.mtqif(graphics));
      graphics.DrawString(label.mtsnq, font, brush, layoutRect);
      // The whole square buffer, mtpwr by mtpwr, is locked rather than just the text's bitmap
      // size. The copy length of mtpwr*mtpwr*4 bytes matches 4-byte ARGB pixels.
      System.Drawing.Imaging.BitmapData bitmapData = buffer.mtsjr.LockBits(new System.Drawing.Rectangle(0, 0, buffer.mtpwr, buffer.mtpwr),
        System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
      jjkjz texture = mttfk.mttqx(buffer.mtqag) as jjkjz;
      mtqky(texture.mtqro, bitmapData.Scan0, buffer.mtpwr, buffer.mtpwr, buffer.mtpwr * buffer.mtpwr * 4);
      buffer.mtsjr.UnlockBits(bitmapData);
      // Adding 0.5 before the int cast rounds the top-left corner for positive coordinates. With X
      // 100, no offset and a bitmap width of 41: 100 - 20.5 + 0.5 = 80.
      this.mtqhs(texture, (int)(label.mtsnv.X + offsetX - (float)bitmapWidth / 2 + 0.5f), (int)(label.mtsnv.Y + offsetY - (float)bitmapHeight / 2 + 0.5f), buffer.mtpwr - 1, buffer.mtpwr - 1);
      // Restoring the saved transform keeps the next label's rotation from stacking on this one.
      buffer.mttzj.Transform = previousTransform;
    }
  }

  /// <summary>
  /// Draws one centred, rotated label through mtqks, passing bounds by reference into the label.
  /// </summary>
  private void mtqkt(string text, PointFloat position, PointFloat secondPosition, jjkol fontDefinition, ColorRD color, double angle, ref RectangleRD bounds) {
    jjkoa label = new jjkoa(null, null, text, position, fontDefinition, color, jjkmq.mtsix, jjkmq.mtsix, angle, ref bounds);
    List<jjkoa> labels = new List<jjkoa> { label };
    this.mtqks(labels);
    label.Dispose();
  }
  /// <summary>
  /// Makes sure the sprite exists, replacing a null or disposed one. Because the parameter is ref,
  /// the caller's field receives the new instance.
  /// </summary>
  private void mtqku(ref SharpDX.Direct3D9.Sprite sprite) {
    if (sprite == null || sprite.IsDisposed)
      sprite = new SharpDX.Direct3D9.Sprite(this.mtqfk);
  }
  /// <summary>
  /// Draws a batch of labels between a single Begin and End on the mtqdd sprite, calling mtqkx for
  /// each non-empty text. Each label's own bounds field is passed by reference, so mtqkx can store
  /// bounds back on the label; the final argument is 0. With useStencil, StencilEnable is turned on
  /// before drawing, and this method does not turn it off.
  /// </summary>
  private void mtqkv(List<jjkoa> labels, bool useStencil = false) {
    if (this.mtqfk == null)
      return;
    if (labels == null || labels.Count == 0)
      return;
    this.mtqku(ref this.mtqdd);
    this.mtqdd.Begin(SharpDX.Direct3D9.SpriteFlags.AlphaBlend);
    this.mtqjd(1, (int)SharpDX.Direct3D9.Blend.SourceAlpha, (int)SharpDX.Direct3D9.Blend.InverseSourceAlpha);
    if (useStencil)
      mtqfk.SetRenderState( 
        SharpDX.Direct3D9.RenderState.StencilEnable, 
        true
      );
    foreach (jjkoa label in labels) {
      if (!string.IsNullOrEmpty(label.mtsnq))
        this.mtqkx(label.mtsnq, label.mtsnv, label.mtsod, label.mtsnx, label.mtsny, label.mtsaa, label.mtsnw, label.mtsnz, ref label.mtsoa, 0f);
    }
    this.mtqdd.End();
  }
  /// <summary>
  /// Same batch as mtqkv, except bounds are copied to a local first so the labels' stored bounds
  /// stay unchanged. The final argument is 20% of the bound height, for example 4 for a height of
  /// 20.
  /// </summary>
  private void mtqkw(List<jjkoa> labels, bool useStencil = false) {
    if (this.mtqfk == null)
      return;
    if (labels == null || labels.Count == 0)
      return;
    this.mtqku(ref this.mtqdd);
    this.mtqdd.Begin(SharpDX.Direct3D9.SpriteFlags.AlphaBlend);
    this.mtqjd(1, (int)SharpDX.Direct3D9.Blend.SourceAlpha, (int)SharpDX.Direct3D9.Blend.InverseSourceAlpha);
    if (useStencil)
      mtqfk.SetRenderState(
        SharpDX.Direct3D9.RenderState.StencilEnable,
        true
      );
    foreach (jjkoa label in labels) {
      if (!string.IsNullOrEmpty(label.mtsnq)) {
        RectangleRD bounds = label.mtsoa;
        this.mtqkx(label.mtsnq, label.mtsnv, label.mtsod, label.mtsnx, label.mtsny, label.mtsaa, label.mtsnw, label.mtsnz, ref bounds, bounds.Height * 0.2f);
      }
    }
    this.mtqdd.End();
  }
  #endregion
  #endregion
}
#region REGION TRANSLATION 
}
#endregion
