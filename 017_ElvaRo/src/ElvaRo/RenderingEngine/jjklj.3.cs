/*
 * Builds vertex arrays for the engine's primitive meshes: a re-positioned copy of an existing
 * mesh, a triangle mesh built from a point array, a four-sided pyramid, rotated or gradient-filled
 * quads, candlestick bodies, a clipped textured quad, and batches of filled and bordered
 * rectangles. Each method either creates a jjklc or reuses the one passed by ref in target,
 * calling muect on a reused one first. It then fills one vertex array (jjkjc, jjkje or jjkjh),
 * stores the vertex count in mtrao and the per-vertex byte size in mtraq, and tags mtqzr with the
 * qmcfl value that names the filled array. Meshes built from jjkjc vertices go to mtrry; the rest
 * go to mtqib.
 */
using System;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using ElvaRo.RenderingDefinitions;
using System.Threading.Tasks;
namespace ElvaRo.RenderingEngine
{
    internal partial class jjklj : ElvaRo.RenderingEngine.RenderingEngineBase, jjknq
    {
        /// <summary>
        /// Acts only when source is a jjklc; for any other source it returns without touching
        /// target. The new mesh takes the source's layout and vertex fields, gets one Vector3 per
        /// entry of points in mtqba, and then passes through mtrqw, mtrrk and mtqib in that order.
        /// </summary>
        public override void muecu(ref jjksk target, ElvaRo.RenderingDefinitions.PointFloat3DWithIndex[] points, object source, ElvaRo.RenderingDefinitions.ColorRD color, bool flag1, bool flag2)
 {
  // The closure object carries points and the destination mesh, so the parallel delegate mtrxd can
  // reach both; both fields are assigned before Parallel.For starts.
  jjklj.lhkne closure = new jjklj.lhkne();
  closure.mtqmq = points;
  if ( source is jjklc)
  {
   jjklc sourceMesh=source as jjklc;
   closure.mtrxc = target as jjklc;
   // A null or non-jjklc target gets a fresh mesh written back through the ref parameter. An
   // existing mesh is reset with muect, and its mtrai buffer is handed by ref to mttqz before the
   // copied fields overwrite its state.
   if ( closure.mtrxc == null)
   {
    closure.mtrxc = new jjklc(this);
    target = closure.mtrxc;
   } else {
    closure.mtrxc.muect();
    ElvaRo.RenderingEngine.RenderingEngineBase.mttqz<SharpDX.Direct3D11.Buffer>(ref closure.mtrxc.mtrai);
   }
   // These eight fields are copied from the source mesh, so the result keeps the source's
   // topology, vertex arrays and counts; only mtqba is rebuilt from points.
   closure.mtrxc.mtqzr = sourceMesh.mtqzr;
   closure.mtrxc.mtrae = sourceMesh.mtrae;
   closure.mtrxc.mtqal = sourceMesh.mtqal;
   closure.mtrxc.mtran = sourceMesh.mtran;
   closure.mtrxc.mtqzx = sourceMesh.mtqzx;
   closure.mtrxc.mtqzy = sourceMesh.mtqzy;
   closure.mtrxc.mtrao = sourceMesh.mtrao;
   closure.mtrxc.mtraq = sourceMesh.mtraq;
   closure.mtrxc.mttrl = true;
   closure.mtrxc.mttrn = true;
   // Gets one slot per input point, so an empty points array gives an empty mtqba and the loop
   // below runs zero times.
   closure.mtrxc.mtqba = new Vector3[closure.mtqmq.Length];
   // This overload takes jjkim.mtpwk as its ParallelOptions and calls mtrxd once for each index
   // from 0 to Length-1. It returns only after every iteration has finished, so mtrqw sees a fully
   // written mtqba.
   Parallel.For(0, closure.mtqmq.Length, jjkim.mtpwk, new Action<int>(closure.mtrxd));
   mtrqw(closure.mtrxc);
   mtrrk(ref closure.mtrxc);
   mtqib(ref closure.mtrxc, false);
   // These are set after mtqib has run. The value 12 equals the size of a Vector3: three 4-byte
   // floats.
   closure.mtrxc.mtrap = closure.mtqmq.Length;
   closure.mtrxc.mtrar = 12;
  }
 }
        /// <summary>
        /// Creates a triangle-list mesh with one 28-byte jjkjc vertex per input point, filled in
        /// parallel by the closure's mtqnu using points and index. A second mesh is returned
        /// through transparentMesh only when the A component of settings.mtsql is below 255;
        /// otherwise that out value is null.
        /// </summary>
        public override jjksk mudwx(ElvaRo.RenderingDefinitions.PointDouble3D[] points, int index, ElvaRo.RenderingEngine.RenderingEngineBase.xwbyz settings, out jjksk transparentMesh)
 {
  jjklj.lhknf closure = new jjklj.lhknf();
  closure.mtqnt = points;
  closure.mtqmk = index;
  closure.mtqnf = new jjklc(this);
  closure.mtqnf.mtran = PrimitiveTopology.TriangleList;
  // With an empty points array the vertex array is empty and the count is 0, and the method still
  // returns a mesh.
  int count=closure.mtqnt.Length;
  closure.mtqnf.mtqzy = new jjkjc[count];
  closure.mtqnf.mtrao = count;
  closure.mtqnf.mtraq = 28;
  // The qmcfl tag names mtqzy, the jjkjc array that this mesh fills.
  closure.mtqnf.mtqzr = jjklc.qmcfl.mtqzy;
  // Parallel.For waits for every mtqnu call to finish, so mtrry below receives a completed array.
  Parallel.For(0, count, jjkim.mtpwk, new Action<int>(closure.mtqnu));
  // The last argument is true here, because the topology was set to TriangleList just above.
  mtrry<jjkjc>(closure.mtqnf.mtqzy, true, closure.mtqnf.mtran == PrimitiveTopology.TriangleList);
  // The second mesh reuses the same count, stride, topology and qmcfl tag as the main one, but it
  // holds its own array.
  if ( settings.mtsql.A < 255)
  {
   jjklc transparentPart = new jjklc(this);
   transparentPart.mtran = closure.mtqnf.mtran;
   transparentPart.mtqzy = new jjkjc[count];
   // The copy is made after mtrry has processed the main vertices, so the second mesh starts from
   // that processed data. mtqkd takes the copy by ref and may replace it.
   Array.Copy(closure.mtqnf.mtqzy, transparentPart.mtqzy, count);
   mtqkd(ref transparentPart.mtqzy);
   transparentPart.mtrao = count;
   transparentPart.mtraq = 28;
   transparentPart.mtqzr = jjklc.qmcfl.mtqzy;
   transparentMesh = transparentPart;
  } else {
   transparentMesh = null;
  }
  return closure.mtqnf;
 }
        /// <summary>
        /// Builds a square-based pyramid inside a width × height × depth box centred on center, as
        /// 18 jjkjc vertices in a triangle list: two triangles for the base and one for each of the
        /// four sides. Example: center (0,0,0) and width 2 give minX -1 and maxX 1.
        /// </summary>
        public override jjksk mudwu(float width, float height, float depth, Vector3 center, ElvaRo.RenderingDefinitions.ColorRD color, bool pointDown)
 {
  int argb=color.mtssf();
  float minX = center.X - width / 2;
  float maxX = center.X + width / 2;
  float minY = center.Y - height / 2;
  float maxY = center.Y + height / 2;
  float minZ = center.Z - depth / 2;
  float maxZ = center.Z + depth / 2;
  float centerX = center.X;
  float centerZ = center.Z;
  // 6 triangles × 3 vertices = 18. After both branches, index ends at 18, and that value becomes
  // mtrao.
  int vertexCount = 18;
  int index = 0;
  jjkjc[] vertices = new jjkjc[vertexCount];
  // Pointing down puts the base on the plane at maxY and the apex at (centerX, minY, centerZ).
  // Vertices 0–5 form the base, and each later triple starts at the apex.
  if ( pointDown)
  {
   vertices[index++] = new jjkjc(minX, maxY, maxZ, ref argb);
   vertices[index++] = new jjkjc(maxX, maxY, maxZ, ref argb);
   vertices[index++] = new jjkjc(minX, maxY, minZ, ref argb);
   vertices[index++] = new jjkjc(maxX, maxY, minZ, ref argb);
   vertices[index++] = new jjkjc(minX, maxY, minZ, ref argb);
   vertices[index++] = new jjkjc(maxX, maxY, maxZ, ref argb);
   vertices[index++] = new jjkjc(centerX, minY, centerZ, ref argb);
   vertices[index++] = new jjkjc(maxX, maxY, minZ, ref argb);
   vertices[index++] = new jjkjc(maxX, maxY, maxZ, ref argb);
   vertices[index++] = new jjkjc(centerX, minY, centerZ, ref argb);
   vertices[index++] = new jjkjc(minX, maxY, minZ, ref argb);
   vertices[index++] = new jjkjc(maxX, maxY, minZ, ref argb);
   vertices[index++] = new jjkjc(centerX, minY, centerZ, ref argb);
   vertices[index++] = new jjkjc(minX, maxY, maxZ, ref argb);
   vertices[index++] = new jjkjc(minX, maxY, minZ, ref argb);
   vertices[index++] = new jjkjc(centerX, minY, centerZ, ref argb);
   vertices[index++] = new jjkjc(maxX, maxY, maxZ, ref argb);
   vertices[index++] = new jjkjc(minX, maxY, maxZ, ref argb);
  } else {
   // Pointing up mirrors the other branch: the base lies on the plane at minY and the apex sits at
   // (centerX, maxY, centerZ).
   vertices[index++] = new jjkjc(minX, minY, minZ, ref argb);
   vertices[index++] = new jjkjc(maxX, minY, minZ, ref argb);
   vertices[index++] = new jjkjc(minX, minY, maxZ, ref argb);
   vertices[index++] = new jjkjc(maxX, minY, maxZ, ref argb);
   vertices[index++] = new jjkjc(minX, minY, maxZ, ref argb);
   vertices[index++] = new jjkjc(maxX, minY, minZ, ref argb);
   vertices[index++] = new jjkjc(centerX, maxY, centerZ, ref argb);
   vertices[index++] = new jjkjc(maxX, minY, maxZ, ref argb);
   vertices[index++] = new jjkjc(maxX, minY, minZ, ref argb);
   vertices[index++] = new jjkjc(centerX, maxY, centerZ, ref argb);
   vertices[index++] = new jjkjc(maxX, minY, minZ, ref argb);
   vertices[index++] = new jjkjc(minX, minY, minZ, ref argb);
   vertices[index++] = new jjkjc(centerX, maxY, centerZ, ref argb);
   vertices[index++] = new jjkjc(minX, minY, minZ, ref argb);
   vertices[index++] = new jjkjc(minX, minY, maxZ, ref argb);
   vertices[index++] = new jjkjc(centerX, maxY, centerZ, ref argb);
   vertices[index++] = new jjkjc(minX, minY, maxZ, ref argb);
   vertices[index++] = new jjkjc(maxX, minY, maxZ, ref argb);
  }
  jjklc mesh = new jjklc(this);
  mesh.mtran = PrimitiveTopology.TriangleList;
  mesh.mtqzy = vertices;
  mesh.mtrao = index;
  mesh.mtraq = 28;
  mesh.mtqzr = jjklc.qmcfl.mtqzy;
  // This method sends the new mesh to mtrry and never to mtqib.
  mtrry<jjkjc>(mesh.mtqzy, true, mesh.mtran == PrimitiveTopology.TriangleList);
  return mesh;
 }
        /// <summary>
        /// Fills six 12-byte jjkje vertices forming two triangles of a width × height quad. The
        /// quad is rotated by angle degrees about the point position, which sits at the fractional
        /// origin inside the quad. color1 colours the quad's local minX edge and color2 its maxX
        /// edge, giving a gradient along that axis.
        /// </summary>
        public override void mttdq(ElvaRo.RenderingDefinitions.PointFloat origin, ElvaRo.RenderingDefinitions.PointFloat position, float width, float height, float angle, ElvaRo.RenderingDefinitions.ColorRD color1, ElvaRo.RenderingDefinitions.ColorRD color2, ref jjksk target)
 {
  jjklc mesh = target as jjklc;
  if (mesh == null)
  {
   mesh = new jjklc(this);
   target = mesh;
  } else {
   mesh.muect();
  }
  // Matrix.RotationZ expects radians, so the angle in degrees is converted here; 180 degrees
  // becomes π.
  Matrix rotation = Matrix.RotationZ(angle * (float)Math.PI / 180);
  jjkje[] vertices = new jjkje[6];
  mesh.mtran = PrimitiveTopology.TriangleList;
  // Shifts the quad so that origin lands on the rotation point. Example: origin (0,0) with width
  // 10 and height 4 gives offsetX 5 and offsetY -2, so x spans 0..10 and y spans -4..0 before
  // rotation.
  float offsetX = (0.5f - origin.X) * width;
  float offsetY = (origin.Y - 0.5f) * height;
  float minX = -width / 2 + offsetX;
  float minY = -height / 2 + offsetY;
  float maxX = width / 2 + offsetX;
  float maxY = height / 2 + offsetY;
  Vector2 corner = new Vector2(minX, minY);
  corner = Vector2.TransformCoordinate(corner, rotation);
  // The rotated Y is subtracted because the output Y grows downward. In the example above, y
  // values of -4..0 map to position.Y + 0..4, which puts origin (0,0) at the quad's top-left
  // corner.
  vertices[0] = new jjkje(position.X + corner.X, position.Y - corner.Y, color1.mtssf());
  corner = new Vector2(maxX, minY);
  corner = Vector2.TransformCoordinate(corner, rotation);
  vertices[2] = new jjkje(position.X + corner.X, position.Y - corner.Y, color2.mtssf());
  corner = new Vector2(minX, maxY);
  corner = Vector2.TransformCoordinate(corner, rotation);
  vertices[1] = new jjkje(position.X + corner.X, position.Y - corner.Y, color1.mtssf());
  // Vertex 3 repeats the (minX, maxY) corner of vertex 1, and vertex 5 repeats the (maxX, minY)
  // corner of vertex 2, so the two triangles share the quad's diagonal.
  vertices[3] = new jjkje(position.X + corner.X, position.Y - corner.Y, color1.mtssf());
  corner = new Vector2(maxX, minY);
  corner = Vector2.TransformCoordinate(corner, rotation);
  vertices[5] = new jjkje(position.X + corner.X, position.Y - corner.Y, color2.mtssf());
  corner = new Vector2(maxX, maxY);
  corner = Vector2.TransformCoordinate(corner, rotation);
  vertices[4] = new jjkje(position.X + corner.X, position.Y - corner.Y, color2.mtssf());
  mesh.mtqzv = vertices;
  mesh.mtrao = vertices.Length;
  mesh.mtraq = 12;
  mesh.mtqzr = jjklc.qmcfl.mtqzv;
  mtqib(ref mesh, false);
 }
        /// <summary>
        /// Builds a four-vertex triangle strip filling rect, with a two-colour gradient whose
        /// direction depends on angle. It reuses a jjklc target when one is given. Only quarter
        /// turns change the output; every other angle keeps the unrotated layout.
        /// </summary>
        public override void mttdq(ElvaRo.RenderingDefinitions.RectangleRD rect, double angle, ElvaRo.RenderingDefinitions.ColorRD color1, ElvaRo.RenderingDefinitions.ColorRD color2, ref jjksk target)
 {
  jjklc mesh = target as jjklc;
  if (mesh == null)
  {
   // The non-jjklc target is passed to jjksk.mttrk before it is replaced by a new mesh.
   jjksk.mttrk(ref target);
   mesh = new jjklc(this);
   target = mesh;
   mesh.mtqzv = new jjkje[4];
   mesh.mtrao = 4;
   mesh.mtraq = 12;
   mesh.mtqzr = jjklc.qmcfl.mtqzv;
   mesh.mtran = PrimitiveTopology.TriangleStrip;
  } else {
   // A reused mesh that does not hold exactly four vertices gets a new four-element array and the
   // strip settings; otherwise its existing array is overwritten in place.
   if (mesh.mtrao != 4)
   {
    mesh.mtqzv = new jjkje[4];
    mesh.mtrao = 4;
    mesh.mtraq = 12;
    mesh.mtqzr = jjklc.qmcfl.mtqzv;
    mesh.mtran = PrimitiveTopology.TriangleStrip;
   }
   mesh.muect();
  }
  // The remainder keeps the sign of angle, so 450 becomes 90 and -90 stays -90. An input of -270
  // stays -270, matches no case below, and is drawn like 0.
  angle = angle % 360;
  ElvaRo.RenderingDefinitions.ColorRD topLeft=color1;
  ElvaRo.RenderingDefinitions.ColorRD topRight=color2;
  ElvaRo.RenderingDefinitions.ColorRD bottomLeft=color1;
  ElvaRo.RenderingDefinitions.ColorRD bottomRight=color2;
  if (angle != 0)
  {
   // A quarter turn swaps width and height about the same centre and makes the gradient vertical.
   // Example: rect (0,0,10,4) becomes X 3, Y -3, width 4, height 10, and its centre stays at
   // (5,2).
   if (angle == 90)
   {
    topLeft = color2;
    topRight = color2;
    bottomLeft = color1;
    bottomRight = color1;
    float newX=rect.Left + rect.Width / 2 - rect.Height / 2;
    float newY=rect.Top - rect.Width / 2 + rect.Height / 2;
    float oldWidth=rect.Width;
    rect.X = newX;
    rect.Y = newY;
    rect.Width = rect.Height;
    rect.Height = oldWidth;
   } else if (angle == 180 || angle == -180)
   {
    // A half turn keeps the rect as it is and only reverses the gradient, so color2 ends up on the
    // left.
    topLeft = color2;
    topRight = color1;
    bottomLeft = color2;
    bottomRight = color1;
   } else if (angle == 270 || angle == -90)
   {
    // Same geometry change as the 90-degree case, but with color1 on top and color2 at the bottom.
    topLeft = color1;
    topRight = color1;
    bottomLeft = color2;
    bottomRight = color2;
    float newX=rect.Left + rect.Width / 2 - rect.Height / 2;
    float newY=rect.Top - rect.Width / 2 + rect.Height / 2;
    float oldWidth=rect.Width;
    rect.X = newX;
    rect.Y = newY;
    rect.Width = rect.Height;
    rect.Height = oldWidth;
   }
  }
  // Strip order is bottom-left, top-left, bottom-right, top-right. Triangles (0,1,2) and (1,2,3)
  // cover the rect with no gap.
  mesh.mtqzv[0].mtpzo = rect.X;
  mesh.mtqzv[0].mtpzp = rect.Y + rect.Height;
  mesh.mtqzv[0].mtpzj = bottomLeft.mtssf();
  mesh.mtqzv[1].mtpzo = rect.X;
  mesh.mtqzv[1].mtpzp = rect.Y;
  mesh.mtqzv[1].mtpzj = topLeft.mtssf();
  mesh.mtqzv[2].mtpzo = rect.X + rect.Width;
  mesh.mtqzv[2].mtpzp = rect.Y + rect.Height;
  mesh.mtqzv[2].mtpzj = bottomRight.mtssf();
  mesh.mtqzv[3].mtpzo = rect.X + rect.Width;
  mesh.mtqzv[3].mtpzp = rect.Y;
  mesh.mtqzv[3].mtpzj = topRight.mtssf();
  mtqib(ref mesh, false);
 }
        /// <summary>
        /// Returns a new solid-colour quad, a four-vertex triangle strip, rotated about the rect's
        /// centre by angle degrees. The sign of angle is negated before the rotation is applied.
        /// </summary>
        public override jjksk mudxu(ElvaRo.RenderingDefinitions.RectangleRD rect, double angle, ElvaRo.RenderingDefinitions.ColorRD color)
 {
  jjklc mesh = new jjklc(this);
  jjkje[] vertices = new jjkje[4];
  mesh.mtran = PrimitiveTopology.TriangleStrip;
  angle = angle % 360;
  // Example: angle 90 gives radians -π/2, so cos is about 0 and sin is -1.
  double radians =- angle / 180 * Math.PI;
  float cos=(float)Math.Cos(radians);
  float sin=(float)Math.Sin(radians);
  float centerX=rect.X + rect.Width / 2;
  float centerY=rect.Y + rect.Height / 2;
  // Standard 2D rotation of each corner about (centerX, centerY). For rect (0,0,10,4) at 90
  // degrees, the centre is (5,2) and the top-left corner moves to (3,7).
  float x1=centerX + (rect.X - centerX) * cos - (rect.Y - centerY) * sin;
  float y1=centerY + (rect.X - centerX) * sin + (rect.Y - centerY) * cos;
  float x2=centerX + (rect.X + rect.Width - centerX) * cos - (rect.Y - centerY) * sin;
  float y2=centerY + (rect.X + rect.Width - centerX) * sin + (rect.Y - centerY) * cos;
  float x3=centerX + (rect.X - centerX) * cos - (rect.Y + rect.Height - centerY) * sin;
  float y3=centerY + (rect.X - centerX) * sin + (rect.Y + rect.Height - centerY) * cos;
  float x4=centerX + (rect.X + rect.Width - centerX) * cos - (rect.Y + rect.Height - centerY) * sin;
  float y4=centerY + (rect.X + rect.Width - centerX) * sin + (rect.Y + rect.Height - centerY) * cos;
  // Vertices are placed bottom-left, top-left, bottom-right, top-right, which is the same strip
  // order used by the rectangle overload of mttdq.
  vertices[0] = new jjkje(x3, y3, color.mtssf());
  vertices[1] = new jjkje(x1, y1, color.mtssf());
  vertices[2] = new jjkje(x4, y4, color.mtssf());
  vertices[3] = new jjkje(x2, y2, color.mtssf());
  mesh.mtqzv = vertices;
  mesh.mtrao = vertices.Length;
  mesh.mtraq = 12;
  mesh.mtqzr = jjklc.qmcfl.mtqzv;
  mtqib(ref mesh, false);
  return mesh;
 }
        /// <summary>
        /// Emits two triangles (six 12-byte vertices) for the Range rectangle of each point into a
        /// single triangle list. Rise colours are used when CloseAboveOpen is set and fall colours
        /// otherwise. The left edge takes the first colour and the right edge the second.
        /// </summary>
        public override jjksk mudwe(ElvaRo.RenderingDefinitions.StockSeriesPointCoordinates[] points, ElvaRo.RenderingDefinitions.ColorRD riseColor1, ElvaRo.RenderingDefinitions.ColorRD riseColor2, ElvaRo.RenderingDefinitions.ColorRD fallColor1, ElvaRo.RenderingDefinitions.ColorRD fallColor2, jjkmr riseFill, jjkmr fallFill)
 {
  jjklc mesh = new jjklc(this);
  mesh.mtran = PrimitiveTopology.TriangleList;
  int count=points.Length;
  // Six vertices per point. An empty points array still produces an empty mesh that is passed to
  // mtqib.
  jjkje[] vertices = new jjkje[count * 2 * 3];
  int index = 0;
  int argb1 = 0;
  int argb2 = 0;
  int riseArgb1 = riseColor1.mtssf();
  int riseArgb2 = riseColor2.mtssf();
  int fallArgb1 = fallColor1.mtssf();
  int fallArgb2 = fallColor2.mtssf();
  float left = 0;
  float top = 0;
  float width = 0;
  float height = 0;
  for (int pointIndex = 0; pointIndex < count; pointIndex++)
  {
   ElvaRo.RenderingDefinitions.StockSeriesPointCoordinates point=points[pointIndex];
   // When the chosen fill equals jjkmr.mtsiq, the second colour is replaced by the first, so that
   // body is drawn in a single colour.
   if ( point.CloseAboveOpen)
   {
    argb1 = riseArgb1;
    argb2 = riseArgb2;
    if ( riseFill == jjkmr.mtsiq)
    {
     argb2 = argb1;
    }
   } else {
    argb1 = fallArgb1;
    argb2 = fallArgb2;
    if ( fallFill == jjkmr.mtsiq)
    {
     argb2 = argb1;
    }
   }
   ElvaRo.RenderingDefinitions.RectangleRD range=point.Range;
   left = range.X;
   top = range.Y;
   width = range.Width;
   height = range.Height;
   // The triangles are (top-left, top-right, bottom-left) and (top-right, bottom-right,
   // bottom-left). The colour follows the x position, so both left corners carry argb1.
   vertices[index].mtpzo = left;
   vertices[index].mtpzp = top;
   vertices[index].mtpzj = argb1;
   index++;
   vertices[index].mtpzo = left + width;
   vertices[index].mtpzp = top;
   vertices[index].mtpzj = argb2;
   index++;
   vertices[index].mtpzo = left;
   vertices[index].mtpzp = top + height;
   vertices[index].mtpzj = argb1;
   index++;
   vertices[index].mtpzo = left + width;
   vertices[index].mtpzp = top;
   vertices[index].mtpzj = argb2;
   index++;
   vertices[index].mtpzo = left + width;
   vertices[index].mtpzp = top + height;
   vertices[index].mtpzj = argb2;
   index++;
   vertices[index].mtpzo = left;
   vertices[index].mtpzp = top + height;
   vertices[index].mtpzj = argb1;
   index++;
  }
  mesh.mtqzv = vertices;
  mesh.mtrao = vertices.Length;
  mesh.mtraq = 12;
  mesh.mtqzr = jjklc.qmcfl.mtqzv;
  mtqib(ref mesh, false);
  return mesh;
 }
        /// <summary>
        /// Builds a textured quad of six 24-byte jjkjh vertices, tinted white, spanning x1..x2 and
        /// y1..y2. When customMapping is false, the quad is clipped to the back buffer minus its
        /// margins, and the texture coordinates are cut by the same fraction so the visible part of
        /// the image does not stretch.
        /// </summary>
        public override jjksk mudwb(ref jjksk target, int textureIndex, float x1, float x2, float y1, float y2, bool mirrorX, bool mirrorY, bool customMapping = false)
 {
  jjklc mesh = target as jjklc;
  // On a new mesh, mttfk.mttqw(textureIndex, 1) is called only for a non-negative index. On a
  // reused mesh whose index changes, the old index goes to mttqz first and then the new one to
  // mttqw; an unchanged index makes neither call.
  if (mesh == null)
  {
   mesh = new jjklc(this);
   mesh.mtqah = textureIndex;
   if ( 0 <= textureIndex)
   {
    mttfk.mttqw(textureIndex, 1);
   }
   target = mesh;
  } else {
   mesh.muect();
   if ( mesh.mtqah != textureIndex)
   {
    mttfk.mttqz(mesh.mtqah);
    mesh.mtqah = textureIndex;
    if ( 0 <= textureIndex)
    {
     mttfk.mttqw(textureIndex, 1);
    }
   }
  }
  mesh.mtran = PrimitiveTopology.TriangleList;
  // Without a jjklo at this index, both coordinate extents default to 1. Otherwise mttzr and mttzs
  // set the full U and V range used in the scaling below.
  jjklo texture=mttfk.mttqx(textureIndex) as jjklo;
  jjkjh[] vertices = new jjkjh[6];
  int white=ElvaRo.RenderingDefinitions.ColorRD.White.mtssf();
  float uMax=texture != null ? texture.mttzr : 1;
  float vMax=texture != null ? texture.mttzs : 1;
  float uMin = 0;
  float vMin = 0;
  float textureWidth = uMax;
  float textureHeight = vMax;
  float spanX = Math.Abs(x2 - x1);
  float spanY = Math.Abs(y2 - y1);
  float minX=Math.Min(x1, x2);
  float maxX=Math.Max(x1, x2);
  float minY=Math.Min(y1, y2);
  float maxY=Math.Max(y1, y2);
  // Right and bottom clip edges are the back-buffer size minus the right and bottom margins; the
  // left and top edges are the margins themselves.
  float clipRight=m_iBackBufferW - m_iMarginRight;
  float clipBottom=m_iBackBufferH - m_iMarginBottom;
  // In this mode mttwj supplies all positions and texture coordinates through its ref and out
  // parameters, and no margin clipping is done here.
  if ( customMapping)
  {
   float u0 = 0;
   float v0 = 0;
   float u1 = 1;
   float v1 = 0;
   float u3 = 0;
   float v3 = 1;
   float u2 = 1;
   float v2 = 1;
   // The initial coordinate values above are replaced, because mttwj must assign every out
   // parameter before it returns.
   mttwj(ref x1, ref x2, ref y1, ref y2, mirrorX, mirrorY, uMax, vMax, uMin, vMin, minX, maxX, minY, maxY, out u0, out v0, out u1, out v1, out u3, out v3, out u2, out v2);
   vertices[0] = new jjkjh(x1, y1, 0, 1, white, u0, v0);
   vertices[1] = new jjkjh(x2, y1, 0, 1, white, u1, v1);
   vertices[2] = new jjkjh(x2, y2, 0, 1, white, u2, v2);
   vertices[3] = new jjkjh(x1, y1, 0, 1, white, u0, v0);
   vertices[4] = new jjkjh(x2, y2, 0, 1, white, u2, v2);
   vertices[5] = new jjkjh(x1, y2, 0, 1, white, u3, v3);
  } else {
   // Example: minX -20, left margin 0, spanX 100 and textureWidth 1 give uMin 0.2, so the 20
   // pixels cut off on the left remove a fifth of the texture.
   if (minX < m_iMarginLeft)
   {
    uMin = (m_iMarginLeft - minX) / spanX * textureWidth;
    x1 = m_iMarginLeft;
   } else {
    uMin = 0;
    x1 = minX;
   }
   if (minY < m_iMarginTop)
   {
    vMin = (m_iMarginTop - minY) / spanY * textureHeight;
    y1 = m_iMarginTop;
   } else {
    vMin = 0;
    y1 = minY;
   }
   // Example: minX 0, maxX 200 and clipRight 100 give uMax (100 - 0) / 200 = 0.5, so x2 becomes
   // 100 and only half the texture width is shown.
   if (maxX < clipRight)
   {
    uMax = textureWidth;
    x2 = maxX;
   } else {
    uMax = (clipRight - minX) / spanX * textureWidth;
    x2 = clipRight;
   }
   if (maxY < clipBottom)
   {
    vMax = textureHeight;
    y2 = maxY;
   } else {
    vMax = (clipBottom - minY) / spanY * textureHeight;
    y2 = clipBottom;
   }
   // Mirroring reflects both U bounds across textureWidth, so uMin and uMax swap sides of the
   // image.
   if ( mirrorX)
   {
    uMin = textureWidth - uMin;
    uMax = textureWidth - uMax;
   }
   // V is reflected when mirrorY is false, so an unmirrored call gets V running from textureHeight
   // at the top toward 0.
   if ( !mirrorY)
   {
    vMin = textureHeight - vMin;
    vMax = textureHeight - vMax;
   }
   // Clipping can leave x2 left of x1, for example when the whole quad lies left of the left
   // margin: x1 becomes the margin while x2 stays at maxX. The x values are then swapped, and uMax
   // is paired with the new left edge.
   if (x2 < x1)
   {
    float swap=x1;
    x1 = x2;
    x2 = swap;
    vertices[0] = new jjkjh(x1, y1, 0, 1, white, uMax, vMin);
    vertices[1] = new jjkjh(x2, y1, 0, 1, white, uMin, vMin);
    vertices[2] = new jjkjh(x2, y2, 0, 1, white, uMin, vMax);
    vertices[3] = new jjkjh(x1, y1, 0, 1, white, uMax, vMin);
    vertices[4] = new jjkjh(x2, y2, 0, 1, white, uMin, vMax);
    vertices[5] = new jjkjh(x1, y2, 0, 1, white, uMax, vMax);
   } else {
    vertices[0] = new jjkjh(x1, y1, 0, 1, white, uMin, vMin);
    vertices[1] = new jjkjh(x2, y1, 0, 1, white, uMax, vMin);
    vertices[2] = new jjkjh(x2, y2, 0, 1, white, uMax, vMax);
    vertices[3] = new jjkjh(x1, y1, 0, 1, white, uMin, vMin);
    vertices[4] = new jjkjh(x2, y2, 0, 1, white, uMax, vMax);
    vertices[5] = new jjkjh(x1, y2, 0, 1, white, uMin, vMax);
   }
  }
  mesh.mtqzt = vertices;
  mesh.mtrao = vertices.Length;
  // 24 is the byte size per jjkjh vertex, against 12 for the jjkje quads above; it stays paired
  // with the mtqzt tag set just below.
  mesh.mtraq = 24;
  mesh.mtqzr = jjklc.qmcfl.mtqzt;
  mtqib(ref mesh, false);
  return mesh;
 }
        /// <summary>
        /// Packs every non-empty rectangle into one triangle list of 12-byte vertices: six vertices
        /// of gradient fill per rectangle, plus 24 border vertices when borderWidth is positive.
        /// Returns null when no rectangle has both a non-zero width and a non-zero height.
        /// </summary>
        public override jjksk mudxp(ElvaRo.RenderingDefinitions.RectangleRD[] rects, ElvaRo.RenderingDefinitions.ColorRD color1, ElvaRo.RenderingDefinitions.ColorRD color2, jjkmp fillStyle, float borderWidth, ElvaRo.RenderingDefinitions.ColorRD borderColor)
 {
  jjkje[] vertices = null;
  int count=rects.Length;
  int vertexCount=count * 2 * 3;
  bool hasBorder = false;
  // Each border adds 4 strips × 2 triangles × 3 vertices = 24 vertices, so one rectangle with a
  // border needs 30 in total.
  if ( borderWidth > 0)
  {
   hasBorder = true;
   vertexCount += (count) * 4 * 2 * 3;
  }
  vertices = new jjkje[vertexCount];
  int argb1=color1.mtssf();
  int argb2=color2.mtssf();
  // For jjkmp.mtsiq both colours collapse to argb1, so each branch below produces a single solid
  // colour.
  if ( fillStyle == jjkmp.mtsiq)
  {
   argb2 = argb1;
  }
  int topLeft = argb1;
  int bottomLeft = argb2;
  int topRight = argb1;
  int bottomRight = argb2;
  // mtsiu and mtsiv run argb1 at the top to argb2 at the bottom, and mtsit reverses that. mtsis
  // and mtsiw run left to right, and mtrvs reverses that. Any other style keeps the top-to-bottom
  // defaults set just above.
  if (fillStyle == jjkmp.mtsiu || fillStyle == jjkmp.mtsiv)
  {
   topLeft = argb1;
   bottomLeft = argb2;
   topRight = argb1;
   bottomRight = argb2;
  } else if ( fillStyle == jjkmp.mtsit)
  {
   topLeft = argb2;
   bottomLeft = argb1;
   topRight = argb2;
   bottomRight = argb1;
  } else if (fillStyle == jjkmp.mtsis || fillStyle == jjkmp.mtsiw)
  {
   topLeft = argb1;
   bottomLeft = argb1;
   topRight = argb2;
   bottomRight = argb2;
  } else if ( fillStyle == jjkmp.mtrvs)
  {
   topLeft = argb2;
   bottomLeft = argb2;
   topRight = argb1;
   bottomRight = argb1;
  }
  int index = 0;
  for (int rectIndex = 0; rectIndex < count; rectIndex++)
  {
   ElvaRo.RenderingDefinitions.RectangleRD rect=rects[rectIndex];
   // Rectangles with zero width or zero height add no vertices, which is why the array may need
   // trimming after the loop.
   if (rect.Width != 0 && rect.Height != 0)
   {
    vertices[index].mtpzo = rect.X;
    vertices[index].mtpzp = rect.Y;
    vertices[index].mtpzj = topLeft;
    index++;
    vertices[index].mtpzo = rect.X + rect.Width;
    vertices[index].mtpzp = rect.Y;
    vertices[index].mtpzj = topRight;
    index++;
    vertices[index].mtpzo = rect.X;
    vertices[index].mtpzp = rect.Y + rect.Height;
    vertices[index].mtpzj = bottomLeft;
    index++;
    vertices[index].mtpzo = rect.X + rect.Width;
    vertices[index].mtpzp = rect.Y;
    vertices[index].mtpzj = topRight;
    index++;
    vertices[index].mtpzo = rect.X + rect.Width;
    vertices[index].mtpzp = rect.Y + rect.Height;
    vertices[index].mtpzj = bottomRight;
    index++;
    vertices[index].mtpzo = rect.X;
    vertices[index].mtpzp = rect.Y + rect.Height;
    vertices[index].mtpzj = bottomLeft;
    index++;
    if ( hasBorder)
    {
     int borderArgb=borderColor.mtssf();
     // The border colour is written to all 24 border slots first. The position writes that follow
     // touch only X and Y, so every border vertex keeps this colour.
     for (int k = 0; k < 24; k++)
     {
      vertices[index + k].mtpzj = borderArgb;
     }
     // The top and bottom strips span the full width. The left and right strips fill only the
     // height between them, so no two strips overlap. Example: rect (0,0,10,6) with border 1 gives
     // top 0..10×0..1, bottom 0..10×5..6, left 0..1×1..5 and right 9..10×1..5.
     vertices[index].mtpzo = rect.X;
     vertices[index].mtpzp = rect.Y;
     index++;
     vertices[index].mtpzo = rect.X + rect.Width;
     vertices[index].mtpzp = rect.Y;
     index++;
     vertices[index].mtpzo = rect.X;
     vertices[index].mtpzp = rect.Y + borderWidth;
     index++;
     vertices[index].mtpzo = rect.X + rect.Width;
     vertices[index].mtpzp = rect.Y;
     index++;
     vertices[index].mtpzo = rect.X + rect.Width;
     vertices[index].mtpzp = rect.Y + borderWidth;
     index++;
     vertices[index].mtpzo = rect.X;
     vertices[index].mtpzp = rect.Y + borderWidth;
     index++;
     vertices[index].mtpzo = rect.X;
     vertices[index].mtpzp = rect.Y + rect.Height - borderWidth;
     index++;
     vertices[index].mtpzo = rect.X + rect.Width;
     vertices[index].mtpzp = rect.Y + rect.Height - borderWidth;
     index++;
     vertices[index].mtpzo = rect.X;
     vertices[index].mtpzp = rect.Y + rect.Height;
     index++;
     vertices[index].mtpzo = rect.X + rect.Width;
     vertices[index].mtpzp = rect.Y + rect.Height - borderWidth;
     index++;
     vertices[index].mtpzo = rect.X + rect.Width;
     vertices[index].mtpzp = rect.Y + rect.Height;
     index++;
     vertices[index].mtpzo = rect.X;
     vertices[index].mtpzp = rect.Y + rect.Height;
     index++;
     vertices[index].mtpzo = rect.X;
     vertices[index].mtpzp = rect.Y + borderWidth;
     index++;
     vertices[index].mtpzo = rect.X + borderWidth;
     vertices[index].mtpzp = rect.Y + borderWidth;
     index++;
     vertices[index].mtpzo = rect.X;
     vertices[index].mtpzp = rect.Y + rect.Height - borderWidth;
     index++;
     vertices[index].mtpzo = rect.X + borderWidth;
     vertices[index].mtpzp = rect.Y + borderWidth;
     index++;
     vertices[index].mtpzo = rect.X + borderWidth;
     vertices[index].mtpzp = rect.Y + rect.Height - borderWidth;
     index++;
     vertices[index].mtpzo = rect.X;
     vertices[index].mtpzp = rect.Y + rect.Height - borderWidth;
     index++;
     vertices[index].mtpzo = rect.X + rect.Width - borderWidth;
     vertices[index].mtpzp = rect.Y + borderWidth;
     index++;
     vertices[index].mtpzo = rect.X + rect.Width;
     vertices[index].mtpzp = rect.Y + borderWidth;
     index++;
     vertices[index].mtpzo = rect.X + rect.Width - borderWidth;
     vertices[index].mtpzp = rect.Y + rect.Height - borderWidth;
     index++;
     vertices[index].mtpzo = rect.X + rect.Width;
     vertices[index].mtpzp = rect.Y + borderWidth;
     index++;
     vertices[index].mtpzo = rect.X + rect.Width;
     vertices[index].mtpzp = rect.Y + rect.Height - borderWidth;
     index++;
     vertices[index].mtpzo = rect.X + rect.Width - borderWidth;
     vertices[index].mtpzp = rect.Y + rect.Height - borderWidth;
     index++;
    }
   }
  }
  // The array is cut to the number of vertices actually written. When every rectangle was skipped,
  // no mesh is created and the method returns null.
  if ( 0 < index)
  {
   if ( vertices.Length != index)
   {
    Array.Resize(ref vertices, index);
   }
   jjklc mesh = new jjklc(this);
   mesh.mtran = PrimitiveTopology.TriangleList;
   mesh.mtqzv = vertices;
   mesh.mtrao = index;
   mesh.mtraq = 12;
   mesh.mtqzr = jjklc.qmcfl.mtqzv;
   mtqib(ref mesh, false);
   return mesh;
  }
  return null;
 }
    }
}
