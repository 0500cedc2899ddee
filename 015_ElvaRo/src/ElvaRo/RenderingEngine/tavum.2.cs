/*
 * Builds vertex data for the engine's geometries: a cylinder with rounded rims made by revolving a
 * profile about Y, marker shapes for point series, and triangle-list or triangle-strip buffers
 * copied from 2D or 3D point arrays. Most public methods take the caller's tawbn geometry by ref.
 * They reuse it when it already has the needed type, or create a new tavuf or tavug for this
 * engine and write it back. They then fill its vertex array, set its topology and counts, and
 * finish with rbrfh or rbiaf. Marker shapes are built once around origin (0,0), and the point
 * array is attached beside them with its count, except in the simple-point path where each point
 * becomes its own vertex. Large copies use Parallel.For, with each iteration writing only its own
 * vertex slots.
 */
using System;
using System.Threading.Tasks;
using SharpDX;
using SharpDX.Direct3D;
using d = ElvaRo.RenderingDefinitions;
using wpf = ElvaRo.WPF.Charting;

namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// D3D11 engine.
    /// </summary>
    internal partial class tavum : RenderingEngineBase, tavwt
    {
        //Surface-----------
        public override tawbn rbqzd(float radius, float height, float roundRadius, int sides, int capResolution, Vector3 position, d.ColorRD color)
        {
            // Builds a closed cylinder with rounded top and bottom rims as a plain triangle list.
            // A half-profile (bottom center, bottom rim arc, top rim arc, top center) is laid out
            // in the XY plane, rotated about Y in sides steps, and neighbouring copies are
            // stitched with triangles and quads. One color code is computed here and written into
            // every vertex.
            int colorCode = color.rbhbh();//same color to all vertices
            // The rim radius can't exceed the cylinder radius, otherwise radius - roundRadius
            // would go negative and the arcs would cross the axis.
            if (radius < roundRadius) { roundRadius = radius; }
            // At least one arc step is required because psiStep divides by capResolution.
            if (capResolution < 1) { capResolution = 1; }
            // Y is already absolute here, so profile points carry world Y while X and Z are added
            // later from position.
            float bottom = position.Y - height / 2f;//surface zero level
            float top = position.Y + height / 2f;
            // Also clamp the rim to half the height so the two arc centers don't pass each other;
            // height 2 with roundRadius 1.5 gives roundRadius 1 and both arc centers at
            // position.Y.
            if ((top - bottom) / 2f < roundRadius) { roundRadius = (top - bottom) / 2f; }
            float bottomCapCenter = bottom + roundRadius;
            float topCapCenter = top - roundRadius;
            float centerX = position.X;
            float centerZ = position.Z;
            // Full circle split into sides steps; sides 8 gives a quarter of PI per step, 45
            // degrees.
            double thetaStep = Math.PI / sides * 2;//theta step in one cap segment
            // Each rim arc spans a quarter circle split into capResolution steps; capResolution 2
            // gives 45 degrees per step.
            double psiStep = Math.PI / capResolution / 2;//psi step in one cap
            // Example capResolution 2: 1 + 3 + 3 + 1 = 8 points; index 0 bottom center, 1..3
            // bottom arc, 4..6 top arc, 7 top center.
            int profileCount = 1 + (capResolution + 1) * 2 + 1;//center bottom, both caps, center top
            Vector3[] profile = new Vector3[profileCount];
            profile[0] = new Vector3(0f, bottom, 0f);//center bottom
            profile[profileCount - 1] = new Vector3(0f, top, 0f);//center top
            float profileX = 0f;
            float profileY = 0f;
            int profileIndex = 1;
            // Bottom arc starts straight below its center: cos 0 and sin -1 put the first point at
            // x = radius - roundRadius on the bottom plane.
            double psi = 4.71238898038469;//270 deg
            for (int step = 0; step < capResolution + 1; step++)
            {
                // The last angle is pinned to 0 rather than the summed steps, so the point lands
                // exactly at x = radius, y = bottomCapCenter, level with the outer wall.
                if (step == capResolution) { psi = 0; }//last
                profileX = radius - roundRadius + (float)(Math.Cos(psi) * roundRadius);
                profileY = bottomCapCenter + (float)(Math.Sin(psi) * roundRadius);
                profile[profileIndex].X = profileX;
                profile[profileIndex].Y = profileY;
                profile[profileIndex++].Z = 0f;
                psi += psiStep;
            }
            // Top arc runs from the outer wall (x = radius, y = topCapCenter) up toward the axis.
            psi = 0;//top cap
            for (int step = 0; step < capResolution + 1; step++)
            {
                // As with the bottom arc, the final angle is pinned to PI_Per2Double instead of
                // the accumulated sum.
                if (step == capResolution) { psi = PI_Per2Double; }//last
                profileX = radius - roundRadius + (float)(Math.Cos(psi) * roundRadius);
                profileY = topCapCenter + (float)(Math.Sin(psi) * roundRadius);
                profile[profileIndex].X = profileX;
                profile[profileIndex].Y = profileY;
                profile[profileIndex++].Z = 0f;
                psi += psiStep;
            }
            // current holds the profile rotated to theta and next the one at theta + thetaStep;
            // swapping them after each side means every rotated profile is computed only once.
            double theta = 0;//angle in circle
            Vector3[] next = new Vector3[profile.Length];
            Vector3[] current = new Vector3[profile.Length];
            Matrix rotation = Matrix.RotationY((float)theta);
            // A rotation by 0 fills current with the unrotated profile before the first side.
            Vector3.TransformCoordinate(profile, ref rotation, current);
            // Per side: 3 for the bottom triangle, 6 per bottom arc quad, 6 for the wall, 6 per
            // top arc quad and 3 for the top triangle, i.e. 12·capResolution + 12; capResolution 2
            // and sides 8 give 288 vertices.
            tavsf[] mesh = new tavsf[sides * (capResolution * 2 * 6 + 6 + 6)];//mesh vertices
            int meshIndex = 0;
            for (int side = 0; side < sides; side++)
            {
                // Angle comes from the accumulated theta, so after the last side the rotation
                // reaches sides·thetaStep, a full turn.
                rotation = Matrix.RotationY((float)(theta + thetaStep));
                Vector3.TransformCoordinate(profile, ref rotation, next);
                //bottom center triangle
                SetMeshVertex(mesh, ref meshIndex, current[0], centerX, centerZ, colorCode);
                // Order current[0], next[1], current[1] matches the winding of the first triangle
                // in AddQuad.
                SetMeshVertex(mesh, ref meshIndex, next[1], centerX, centerZ, colorCode);
                SetMeshVertex(mesh, ref meshIndex, current[1], centerX, centerZ, colorCode);
                int position2 = 0;
                // Quads join profile pairs 1-2 up to capResolution-(capResolution+1), covering the
                // whole bottom arc.
                for (int step = 0; step < capResolution; step++)//bottom cap
                {
                    position2 = step + 1;
                    AddQuad(mesh, ref meshIndex, current, next, position2, centerX, centerZ, colorCode);
                }
                // position2 is now capResolution+1, the last bottom arc point; this quad joins it
                // to the first top arc point and forms the straight wall.
                position2++;//cylinder wall between the caps
                AddQuad(mesh, ref meshIndex, current, next, position2, centerX, centerZ, colorCode);
                // Covers the top arc pairs from capResolution+2 up to 2·capResolution+2; with
                // capResolution 2 these are 4-5 and 5-6.
                for (int step = 0; step < capResolution; step++)//top cap
                {
                    position2++;
                    AddQuad(mesh, ref meshIndex, current, next, position2, centerX, centerZ, colorCode);
                }
                // position2 becomes 2·capResolution+2, the last top arc point, and position2+1 is
                // the top center at profileCount-1; 6 and 7 for capResolution 2.
                position2++;//top center triangle
                SetMeshVertex(mesh, ref meshIndex, current[position2 + 1], centerX, centerZ, colorCode);
                SetMeshVertex(mesh, ref meshIndex, current[position2], centerX, centerZ, colorCode);
                SetMeshVertex(mesh, ref meshIndex, next[position2], centerX, centerZ, colorCode);
                // Reusing the old current array as the next target avoids a new allocation per
                // side.
                Vector3[] swap = current;//swap
                current = next;
                next = swap;
                theta += thetaStep;
            }
            //resulting geometry
            tavuf geometry = new tavuf(this);
            geometry.rbfkj = PrimitiveTopology.TriangleList;
            geometry.rbfju = mesh;
            // meshIndex equals mesh.Length once every side has written its full block.
            geometry.rbfkk = meshIndex;
            geometry.rbfkm = 28;
            geometry.rbfjn = tavuf.ppejf.rbfju;
            rbgbt(geometry.rbfju, true, geometry.rbfkj == PrimitiveTopology.TriangleList);
            return geometry;
        }

        /// <summary>
        /// Writes two triangles for the band between profile points profileIndex and profileIndex+1
        /// of two neighbouring profiles: (current i, next i, current i+1) and (current i+1, next i,
        /// next i+1), sharing the diagonal from current i+1 to next i. meshIndex advances by 6.
        /// </summary>
        private static void AddQuad(tavsf[] mesh, ref int meshIndex, Vector3[] current, Vector3[] next, int profileIndex, float offsetX, float offsetZ, int colorCode)
        {
            SetMeshVertex(mesh, ref meshIndex, current[profileIndex], offsetX, offsetZ, colorCode);
            SetMeshVertex(mesh, ref meshIndex, next[profileIndex], offsetX, offsetZ, colorCode);
            SetMeshVertex(mesh, ref meshIndex, current[profileIndex + 1], offsetX, offsetZ, colorCode);
            SetMeshVertex(mesh, ref meshIndex, current[profileIndex + 1], offsetX, offsetZ, colorCode);
            SetMeshVertex(mesh, ref meshIndex, next[profileIndex], offsetX, offsetZ, colorCode);
            SetMeshVertex(mesh, ref meshIndex, next[profileIndex + 1], offsetX, offsetZ, colorCode);
        }

        /// <summary>
        /// Only X and Z are shifted by the cylinder center because profile Y already includes
        /// position.Y; meshIndex advances after each write so calls can follow one another.
        /// </summary>
        private static void SetMeshVertex(tavsf[] mesh, ref int meshIndex, Vector3 point, float offsetX, float offsetZ, int colorCode)
        {
            mesh[meshIndex].rbejm.X = point.X + offsetX;
            mesh[meshIndex].rbejm.Y = point.Y;
            mesh[meshIndex].rbejm.Z = point.Z + offsetZ;
            mesh[meshIndex++].Color = colorCode;
        }

        /// <summary>
        /// Fills geometryData with a marker for the given points. The shape is chosen by
        /// markerStyle.rbhan: a textured shape, one vertex per point, or a shape generated around
        /// origin with the points attached beside it.
        /// </summary>
        public override void rbhmy(ref tawbn geometryData, d.PointFloat[] points, tavxn markerStyle, bool allowSimplePoints, bool forceSimplePoints, int[] pointColors = null, wpf.PointColoringTarget coloringTarget = wpf.PointColoringTarget.Off)
        {
            bool usePointColors = coloringTarget != wpf.PointColoringTarget.Off && pointColors != null && pointColors.Length > 0;
            // For null or empty points, geometryData goes to tawbn.rbiae and nothing else is
            // built.
            if (points == null || points.Length < 1) { tawbn.rbiae(ref geometryData); return; }
            tavvw shape = markerStyle.rbhan;
            int textureId = markerStyle.rbhao;
            bool isVector = markerStyle.rbhap;
            float height = markerStyle.rbewf;
            float width = markerStyle.rbhaq;
            float angle = markerStyle.rbhau;//cone sector angle
            float borderWidth = markerStyle.borderWidth;
            int color1 = markerStyle.color1;
            int color2 = markerStyle.color2;
            int color3 = markerStyle.color3;
            int fillColor = markerStyle.rbhav;
            int borderColor = markerStyle.rbhat;
            tavvv colorScale = markerStyle.rbhar;
            tavvs markerScale = markerStyle.rbhas;
            float topWidth = markerStyle.rbhaw;//cone/cylinder top width
            tavuf geometry = null;
            tavur texture;
            if (usePointColors)//point colors require a vertex colored geometry
            {
                tavug coloredGeometry = null;
                // Any color slot already holding the pureTransparent code is moved to the
                // transparent code first, then the slot named by coloringTarget gets
                // pureTransparent, so only the targeted slot carries that code. Example: target
                // Color2 with color1 already pureTransparent ends with color1 transparent and
                // color2 pureTransparent.
                int pureTransparent = 0x10203;
                int transparent = 0x10202;
                if (coloringTarget != wpf.PointColoringTarget.Off)
                {
                    if (color1 == pureTransparent) { color1 = transparent; }
                    if (color2 == pureTransparent) { color2 = transparent; }
                    if (color3 == pureTransparent) { color3 = transparent; }
                    if (borderColor == pureTransparent) { borderColor = transparent; }
                    if (coloringTarget == wpf.PointColoringTarget.Color1) { color1 = pureTransparent; }
                    if (coloringTarget == wpf.PointColoringTarget.Color2) { color2 = pureTransparent; }
                    if (coloringTarget == wpf.PointColoringTarget.Color3) { color3 = pureTransparent; }
                    if (coloringTarget == wpf.PointColoringTarget.BorderColor) { borderColor = pureTransparent; }
                }
                // An existing tavug is reused after rbrfh. Anything else is disposed and replaced,
                // and the new object is written back through the ref parameter so the caller keeps
                // it.
                if (geometryData is tavug) { geometry = coloredGeometry = geometryData as tavug; geometry.rbrfh(); }
                else
                {
                    if (geometryData != null) ((IDisposable)geometryData).Dispose();
                    geometryData = geometry = coloredGeometry = new tavug(this);
                }
                coloredGeometry.rbflh = pointColors;//vertex based color array
            }
            else
            {
                // Same reuse-or-replace rule for a plain tavuf.
                if (geometryData is tavuf) { geometry = geometryData as tavuf; geometry.rbrfh(); }
                else
                {
                    if (geometryData != null) ((IDisposable)geometryData).Dispose();
                    geometryData = geometry = new tavuf(this);
                }
            }
            // Looked up for every shape; shapes whose generators don't take it leave it unused.
            texture = rbhoj.rbhzr(textureId) as tavur;
            // Textured shape: a triangle list around origin (0,0) from rbeuj, with the points
            // array attached separately in rbfjy.
            if (shape == tavvw.rbgte)
            {
                geometry.rbfkj = PrimitiveTopology.TriangleList;
                geometry.rbfjp = rbeuj(new d.PointFloat(0, 0), height, width, borderWidth, angle, fillColor);
                // Texture bookkeeping runs only for a non-negative id that differs from the stored
                // rbeke: the old id goes to rbhzt, then the new one is stored and passed to rbhzq.
                if (0 <= textureId && geometry.rbeke != textureId) { rbhoj.rbhzt(geometry.rbeke); geometry.rbeke = textureId; rbhoj.rbhzq(textureId, 1); }
                // rbfkk holds the shape's own vertex count and rbfkl the point count, so the two
                // are tracked separately.
                geometry.rbfkk = geometry.rbfjp.Length; geometry.rbfkm = 24; geometry.rbfjn = tavuf.ppejf.rbfjp;
                geometry.rbfjy = points; geometry.rbiag = true; geometry.rbfkl = points.Length; geometry.rbfkn = 8;
            }
            else if (borderWidth <= 0f && height <= 1f && width <= 1f && allowSimplePoints || forceSimplePoints)
            {
                // Reached when there is no border, both sizes are at most 1 and allowSimplePoints
                // is set, or whenever forceSimplePoints is set, since && binds tighter than ||.
                // The textured branch above still comes first. Each point becomes one PointList
                // vertex at its own position.
                geometry.rbfkj = PrimitiveTopology.PointList;
                int count = points.Length;
                tavsh[] vertices = new tavsh[count];
                // Individual colors apply only when coloring Color1 with exactly one color per
                // point; otherwise every vertex gets color1.
                bool colorPerPoint = coloringTarget == wpf.PointColoringTarget.Color1 && pointColors != null && pointColors.Length == count;
                for (int index = 0; index < count; index++)
                {
                    if (colorPerPoint) { vertices[index].Color = pointColors[index]; }
                    else { vertices[index].Color = color1; }//mark centers directly
                    vertices[index].rbejo = points[index].X; vertices[index].rbejp = points[index].Y;
                }
                geometry.rbfjr = vertices; geometry.rbfkk = vertices.Length; geometry.rbfkm = 12; geometry.rbfjn = tavuf.ppejf.rbfjr; geometry.rbiaf = true;
            }
            else//generate geometry
            {
                tavsh[] borderVertices = null;
                tavsh[] fillVertices = null;
                // The border is added on both sides: width 10 with borderWidth 2 gives outerWidth
                // 14.
                float outerWidth = width + 2 * borderWidth;
                float outerHeight = height + 2 * borderWidth;
                int scaleColor = borderColor;
                geometry.rbfkj = PrimitiveTopology.TriangleList;
                // Every case builds around origin (0,0). For rbgsy and rbgsz, the outline returned
                // with the border feeds the fill generator; rbgrb builds its fill without it.
                switch (shape)
                {
                    case tavvw.rbgsy:
                        if (borderWidth > 0f)
                        {
                            Vector2[] outline;
                            borderVertices = rbera(new d.PointFloat(0, 0), shape, texture, isVector, outerHeight, outerWidth, borderWidth, angle, out outline, scaleColor);
                            fillVertices = rbere(new d.PointFloat(0, 0), color1, color2, colorScale, markerScale, outline);
                        }
                        else { fillVertices = rberb(new d.PointFloat(0, 0), texture, isVector, height, width, borderWidth, angle, color1, color2, colorScale, markerScale); }
                        break;
                    case tavvw.rbgrb:
                        if (borderWidth > 0f)
                        {
                            Vector2[] outline;
                            borderVertices = rberg(new d.PointFloat(0, 0), height, width, outerHeight, outerWidth, angle, borderColor, out outline);
                            fillVertices = rberh(new d.PointFloat(0, 0), texture, isVector, height, width, borderWidth, angle, color1, color2, colorScale);
                        }
                        else { fillVertices = rberh(new d.PointFloat(0, 0), texture, isVector, height, width, borderWidth, angle, color1, color2, colorScale); }
                        break;
                    case tavvw.rbgtc:
                        fillVertices = rberi(new d.PointFloat(0, 0), height, width, borderWidth, angle, color1, color2, borderColor, colorScale, topWidth); break;
                    case tavvw.rbgtd:
                        fillVertices = rberf(new d.PointFloat(0, 0), shape, isVector, height, width, borderWidth, scaleColor, angle, color1, color2, colorScale); break;
                    case tavvw.rbgsz:
                        if (borderWidth > 0f)
                        {
                            Vector2[] outline;
                            borderVertices = rberc(new d.PointFloat(0, 0), shape, (tawca)texture, isVector, outerHeight, outerWidth, borderWidth, angle, out outline, borderColor);
                            fillVertices = rberd(new d.PointFloat(0, 0), shape, texture, isVector, height, width, borderWidth, angle, outline, color1, color2, colorScale, markerScale);
                        }
                        else
                        {
                            fillVertices = rberc(new d.PointFloat(0, 0), shape, (tawca)texture, isVector, height, width, borderWidth, angle, color1, color2, colorScale, markerScale);
                        }
                        break;
                    case tavvw.rbgta:
                    case tavvw.rbgtb:
                        {
                            // rbidp returns tavwy vertices, copied field by field (rbejo, rbejp,
                            // Color) into tavsh so all shapes share one vertex array type.
                            tavwy[] shapeVertices = rbidp(new d.PointFloat(0, 0), shape, height, width, borderWidth, angle, (tavuv)color1, (tavuv)color2, (tavuv)color3, (tavuv)borderColor, topWidth);
                            int vertexCount = shapeVertices.Length; fillVertices = new tavsh[vertexCount];
                            for (int index = 0; index < vertexCount; index++) { fillVertices[index].rbejo = shapeVertices[index].rbejo; fillVertices[index].rbejp = shapeVertices[index].rbejp; fillVertices[index].Color = shapeVertices[index].Color; }
                            break;
                        }
                    case tavvw.rbgsr:
                        fillVertices = rbevf(new d.PointFloat(0, 0), shape, height, width, angle, color1); break;
                    case tavvw.rbgss:
                        fillVertices = rbevc(new d.PointFloat(0, 0), shape, height, width, angle, color1); break;
                    case tavvw.rbgsw:
                        fillVertices = rbeve(new d.PointFloat(0, 0), shape, height, width, angle, color1); break;
                    case tavvw.rbgsx:
                        fillVertices = rbevd(new d.PointFloat(0, 0), shape, height, width, angle, color1); break;
                    case tavvw.rbgst:
                        fillVertices = rbevg(new d.PointFloat(0, 0), shape, height, width, angle, color1); break;
                    case tavvw.rbgsu:
                        fillVertices = rbevh(new d.PointFloat(0, 0), shape, height, width, angle, color1); break;
                    case tavvw.rbgsv:
                        fillVertices = rbevi(new d.PointFloat(0, 0), shape, height, width, angle, color1); break;
                    case tavvw.rbgtf:
                        uint[] indices;
                        // Only this shape produces an index array, kept in rbfka.
                        fillVertices = rbeqz(new d.PointFloat(0, 0), height, width, angle, (d.ColorRD)color1, (d.ColorRD)color2, borderWidth, (d.ColorRD)borderColor, colorScale, markerScale, out indices);
                        geometry.rbfka = indices; break;
                }
                if (borderVertices != null)//border first, fill on top
                {
                    // Border vertices fill indices 0..borderVertices.Length-1 and the fill follows
                    // directly after them in the same array.
                    geometry.rbfjr = new tavsh[borderVertices.Length + fillVertices.Length];
                    borderVertices.CopyTo(geometry.rbfjr, 0);
                    fillVertices.CopyTo(geometry.rbfjr, borderVertices.Length);
                }
                else
                {
                    geometry.rbfjr = fillVertices;
                }
                // The topology set before the switch is replaced by enum value: shapes numbered 0
                // to 6 use LineList, rbgtf uses TriangleStrip to match the strip indices from
                // rbeqz, and all others use TriangleList.
                int shapeIndex = (int)shape;
                if (shapeIndex >= 0 && shapeIndex <= 6)
                {
                    geometry.rbfkj = PrimitiveTopology.LineList;
                }
                else if (shape == tavvw.rbgtf)
                {
                    geometry.rbfkj = PrimitiveTopology.TriangleStrip;
                }
                else
                {
                    geometry.rbfkj = PrimitiveTopology.TriangleList;
                }
                geometry.rbfkk = geometry.rbfjr.Length; geometry.rbfkm = 12; geometry.rbfjn = tavuf.ppejf.rbfjr;
                int pointCount = points.Length;
                if (0 < pointCount)
                {
                    // As in the textured branch, shape vertices stay at origin and the point array
                    // is attached with its count.
                    geometry.rbfjy = points;
                    geometry.rbiag = true;
                    geometry.rbfkl = pointCount; geometry.rbfkn = 8;
                }
                else
                {
                    geometry.rbfjy = null; geometry.rbfkl = 0;
                }
            }
            // Set on every path, including the textured and simple-point ones.
            geometry.rbiaf = true;
        }

        /// <summary>
        /// Builds a hexagon marker from an optional fill of 7 vertices (center plus six rim points
        /// at (±halfWidth, 0) and (±quarterWidth, ±halfHeight)) and an optional 12-vertex border.
        /// The indices it returns are drawn as a triangle strip by the caller.
        /// </summary>
        private tavsh[] rbeqz(d.PointFloat origin, float width, float height, float angle, d.ColorRD bottom, d.ColorRD top, float borderWidth, d.ColorRD border, tavvv colorScale, tavvs markerScale, out uint[] indices)
        {
            float halfWidth = width / 2;
            float quarterWidth = width / 4;
            float halfHeight = height / 2;
            #region color / scale:
            int bottomColor = bottom.Color;
            int topColor = top.Color;
            int centralColor = top.Color;
            int cylinderBottomColor = centralColor;
            int cylinderTopColor = centralColor;
            int cylinderCentralColor = centralColor;
            int ellipsoidScaleBottom = 0;
            int ellipsoidScaleTop = 0;
            int cylinderScaleBottom = 0;
            int cylinderScaleCylinder = 0;
            // rbibt takes both base colors and returns the per-vertex colors and scale values
            // through ref; the seven fill vertices below take their colors from these outputs.
            rbibt(colorScale, markerScale, bottomColor, topColor, ref bottomColor, ref ellipsoidScaleBottom, ref ellipsoidScaleTop, ref cylinderScaleBottom, ref cylinderScaleCylinder, ref centralColor, ref cylinderBottomColor, ref cylinderTopColor, ref cylinderCentralColor);
            #endregion
            bool hasEllipsoid = (bottom.Color != 0 || bottom.Color != 0);
            // 7 slots for the fill and 12 for the border; with neither part the array is empty and
            // both mesh and indices come back null.
            tavsh[] mesh = new tavsh[(hasEllipsoid ? 7 : 0) + ((0f < borderWidth) ? 12 : 0)];
            if (mesh == null || mesh.Length == 0)
            {
                indices = null; return null;
            }
            // 13 strip indices for the fill and 14 for the border, plus 2 more only when both
            // exist; fill and border together need 29.
            indices = new uint[(hasEllipsoid ? 13 : 0) + ((hasEllipsoid && 0f < borderWidth) ? 2 : 0) + ((0f < borderWidth) ? 14 : 0)];
            uint vertexCount = 0;
            int indexCount = 0;
            if (hasEllipsoid)
            {
                mesh[0] = new tavsh(0, 0, bottomColor);
                mesh[1] = new tavsh(halfWidth, 0, cylinderScaleBottom);
                mesh[2] = new tavsh(quarterWidth, -halfHeight, cylinderBottomColor);
                mesh[3] = new tavsh(-quarterWidth, -halfHeight, centralColor);
                mesh[4] = new tavsh(-halfWidth, 0, ellipsoidScaleBottom);
                mesh[5] = new tavsh(-quarterWidth, halfHeight, cylinderCentralColor);
                mesh[6] = new tavsh(quarterWidth, halfHeight, cylinderTopColor); vertexCount = 7;
                // The strip alternates center 0 with rim vertices and closes on 1: triples
                // (0,1,2), (2,0,3), (3,0,4), (4,0,5), (5,0,6) and (6,0,1) form the fan, while the
                // triples between them, such as (0,3,0), repeat a vertex, have zero area and draw
                // nothing.
                indices[indexCount++] = 0; indices[indexCount++] = 1; indices[indexCount++] = 2;
                indices[indexCount++] = 0; indices[indexCount++] = 3;
                indices[indexCount++] = 0; indices[indexCount++] = 4;
                indices[indexCount++] = 0; indices[indexCount++] = 5;
                indices[indexCount++] = 0; indices[indexCount++] = 6;
                indices[indexCount++] = 0; indices[indexCount++] = 1;
            }
            // Border vertices start right after the fill (index 7) or at 0 when there is no fill.
            // rbifl derives the corner and tip points from the sizes, and rbifm writes the border
            // indices from indexCount on, using vertexCount as the base.
            if (0f < borderWidth)
            {
                float quarterHeight = height / 4;
                d.PointFloat borderCorner, borderTip;
                rbifl(width, height, borderWidth, halfWidth, quarterWidth, halfHeight, quarterHeight, out borderCorner, out borderTip);
                int borderColorCode = border.Color;
                // The twelve border points mix the hexagon rim points with the tip and corner
                // points, mirrored in X and Y.
                mesh[(int)vertexCount] = new tavsh(borderTip.X, 0, borderColorCode);
                mesh[(int)vertexCount + 1] = new tavsh(halfWidth, 0, borderColorCode);
                mesh[(int)vertexCount + 2] = new tavsh(quarterWidth, -halfHeight, borderColorCode);
                mesh[(int)vertexCount + 3] = new tavsh(borderCorner.X, borderCorner.Y, borderColorCode);
                mesh[(int)vertexCount + 4] = new tavsh(-quarterWidth, -halfHeight, borderColorCode);
                mesh[(int)vertexCount + 5] = new tavsh(-borderCorner.X, borderCorner.Y, borderColorCode);
                mesh[(int)vertexCount + 6] = new tavsh(-halfWidth, 0, borderColorCode);
                mesh[(int)vertexCount + 7] = new tavsh(-borderTip.X, 0, borderColorCode);
                mesh[(int)vertexCount + 8] = new tavsh(-quarterWidth, halfHeight, borderColorCode);
                mesh[(int)vertexCount + 9] = new tavsh(-borderCorner.X, -borderCorner.Y, borderColorCode);
                mesh[(int)vertexCount + 10] = new tavsh(quarterWidth, halfHeight, borderColorCode);
                mesh[(int)vertexCount + 11] = new tavsh(borderCorner.X, -borderCorner.Y, borderColorCode);
                rbifm(indices, vertexCount, indexCount);
            }
            // The whole mesh, fill and border alike, goes through rbifn with origin and angle
            // before it is returned.
            rbifn(mesh, origin, angle); return mesh;
        }

        public override void rbhnb(ref tawbn geometryData, d.PointFloat[] points, d.ColorRD color, bool keepWinding)
        {
            // Passes the color's Color code on to the int overload.
            rbhnb(ref geometryData, points, color.Color, keepWinding);
        }

        public override void rbhnb(ref tawbn geometryData, d.PointFloat[] points, d.ColorRD[] color, bool keepWinding)
        {
            // Reuses the caller's geometry when it is a tavuf; otherwise a new TriangleList tavuf
            // is created and stored back through the ref.
            tavuf geometry = geometryData as tavuf;
            if (geometry == null) { geometry = new tavuf(this); geometry.rbfkj = PrimitiveTopology.TriangleList; geometryData = geometry; }
            // The vertex count always follows the length of the refreshed array.
            rbgaa(ref geometry.rbfjr, points, color, keepWinding); geometry.rbfkk = geometry.rbfjr.Length;
            geometry.rbfkm = 12; geometry.rbfjn = tavuf.ppejf.rbfjr; geometry.rbrfh();
        }

        /// <summary>
        /// Copies points into vertices three at a time, each triple being one triangle, and either
        /// keeps or reverses its winding. An existing array whose length already equals the point
        /// count is reused and overwritten in place.
        /// </summary>
        private static void rbgaa(ref tavsh[] vertices, d.PointFloat[] points, d.ColorRD color, bool keepWinding)
        {
            d.PointFloat[] source = points;
            int count = source.Length;
            tavsh[] target = vertices;
            if (target == null || target.Length != count) { target = new tavsh[count]; vertices = target; }
            int colorCode = color.rbhbh();
            // Below 1000 points the copy runs on the calling thread; otherwise Parallel.For with
            // tavrp.rbegm as options takes one triangle per iteration, each writing only its own
            // three slots.
            if (count < 1000)
            {
                if (keepWinding)
                {
                    for (int triangle = 0; triangle < count / 3; triangle++)
                    {
                        CopyTriangle(target, source, triangle * 3, colorCode, true);
                    }
                }
                else
                {
                    // Gives the same triangle count as the keepWinding loop: with count 7 both
                    // copy triangles at 0 and 3, and the seventh vertex keeps its earlier value.
                    for (int first = 0; first + 2 < count; first += 3)
                    {
                        CopyTriangle(target, source, first, colorCode, false);//reversed winding
                    }
                }
                return;
            }
            Parallel.For(0, count / 3, tavrp.rbegm, triangle => CopyTriangle(target, source, triangle * 3, colorCode, keepWinding));
        }

        /// <summary>
        /// With keepWinding false the last two vertices trade places, so source A, B, C is written
        /// as A, C, B and the triangle faces the other way. The first vertex keeps its slot either
        /// way.
        /// </summary>
        private static void CopyTriangle(tavsh[] target, d.PointFloat[] source, int first, int colorCode, bool keepWinding)
        {
            int second = keepWinding ? first + 1 : first + 2;
            int third = keepWinding ? first + 2 : first + 1;
            target[first].rbejo = source[first].X;
            target[first].rbejp = source[first].Y;
            target[first].Color = colorCode;
            target[first + 1].rbejo = source[second].X;
            target[first + 1].rbejp = source[second].Y;
            target[first + 1].Color = colorCode;
            target[first + 2].rbejo = source[third].X;
            target[first + 2].rbejp = source[third].Y;
            target[first + 2].Color = colorCode;
        }

        public override void rbhnb(ref tawbn geometryData, d.PointFloat[] points, int color, bool keepWinding)
        {
            // Topology and rbfkm are set only when a new tavuf is created, so a reused geometry
            // keeps its own.
            tavuf geometry = geometryData as tavuf;
            if (geometry == null)
            {
                geometry = new tavuf(this); geometry.rbfkj = PrimitiveTopology.TriangleList;
                geometry.rbfkm = 12; geometryData = geometry;
            }
            // The int is cast to d.ColorRD here, and rbgaa turns it back into a code through
            // rbhbh.
            rbgaa(ref geometry.rbfjr, points, (d.ColorRD)color, keepWinding); geometry.rbfkk = geometry.rbfjr.Length;
            geometry.rbfjn = tavuf.ppejf.rbfjr; geometry.rbrfh();
        }

        public override void rbraf(ref tawbn geometryData, d.PointFloat[] points, int color)
        {
            // Unlike rbhmy, null or empty points leave geometryData unchanged.
            if (points == null || points.Length < 1) { return; }
            // Topology, rbfkm and rbfjn are set only on creation. A reused tavuf keeps its earlier
            // settings, and the points are read three per triangle only when that topology is a
            // triangle list.
            tavuf geometry = geometryData as tavuf;
            if (geometry == null)
            {
                geometry = new tavuf(this);
                geometry.rbfkj = PrimitiveTopology.TriangleList; geometry.rbfkm = 12;
                geometry.rbfjn = tavuf.ppejf.rbfjr;
                geometryData = geometry;
            }
            int count = points.Length;
            // The array is reallocated only when the size changes; an array of the same size is
            // overwritten in place.
            if (geometry.rbfjr == null || geometry.rbfjr.Length != count) { geometry.rbfjr = new tavsh[count]; }
            tavsh[] vertices = geometry.rbfjr;
            // Below 100000 points a plain loop; above that, Parallel.For where each iteration
            // writes only the element at index which.
            if (count < 100000)
            {
                for (int i = 0; i < count; i++)
                {
                    vertices[i].rbejo = points[i].X; vertices[i].rbejp = points[i].Y; vertices[i].Color = color;
                }
            }
            else Parallel.For(0, count, tavrp.rbegm, which =>
            {
                vertices[which].rbejo = points[which].X; vertices[which].rbejp = points[which].Y; vertices[which].Color = color;
            });
            geometry.rbfkk = count;
            geometry.rbrfh();
        }

        ///continuous pen of line
        public override void rbrag(ref tawbn geometryData, d.PointFloat[] points, int color)
        {
            // Same copy as rbraf, but a newly created geometry is a TriangleStrip, in which each
            // vertex after the first two forms a triangle with the two before it; 6 points give 4
            // triangles.
            if (points == null || points.Length < 1) { return; }
            tavuf geometry = geometryData as tavuf;
            if (geometry == null)
            {
                geometry = new tavuf(this);
                geometry.rbfkj = PrimitiveTopology.TriangleStrip; geometry.rbfkm = 12;
                geometry.rbfjn = tavuf.ppejf.rbfjr;
                geometryData = geometry;
            }
            int count = points.Length;
            if (geometry.rbfjr == null || geometry.rbfjr.Length != count) { geometry.rbfjr = new tavsh[count]; }
            tavsh[] vertices = geometry.rbfjr;
            if (count < 100000)
            {
                for (int i = 0; i < count; i++)
                {
                    vertices[i].rbejo = points[i].X; vertices[i].rbejp = points[i].Y; vertices[i].Color = color;
                }
            }
            else Parallel.For(0, count, tavrp.rbegm, which =>
            {
                vertices[which].rbejo = points[which].X; vertices[which].rbejp = points[which].Y; vertices[which].Color = color;
            });
            geometry.rbfkk = count;
            geometry.rbrfh();
        }

        ///continuous pen of line
        public override void rbrag(ref tawbn geometryData, d.PointFloat3D[] points, int color)
        {
            // 3D variant: positions go into rbfjt as tawbl, with X, Y and Z in rbejm, instead of
            // the 2D rbfjr array.
            if (points == null || points.Length < 1) { return; }
            tavuf geometry = geometryData as tavuf;
            if (geometry == null)
            {
                geometry = new tavuf(this);
                geometry.rbfkj = PrimitiveTopology.TriangleStrip; geometry.rbfkm = 12;
                geometry.rbfjn = tavuf.ppejf.rbfjt;//special structure {vector3d,color}
                geometryData = geometry;
            }
            int count = points.Length;
            // Only rbfjt is sized and filled. rbfjn points to rbfjt only on a newly created
            // geometry, so a reused one keeps the array selection it already had.
            if (geometry.rbfjt == null || geometry.rbfjt.Length != count) { geometry.rbfjt = new tawbl[count]; }
            tawbl[] vertices = geometry.rbfjt;
            if (count < 100000)
            {
                for (int i = 0; i < count; i++)
                {
                    vertices[i].rbejm.X = points[i].X; vertices[i].rbejm.Y = points[i].Y; vertices[i].rbejm.Z = points[i].Z; vertices[i].Color = color;
                }
            }
            else Parallel.For(0, count, tavrp.rbegm, which =>
            {
                vertices[which].rbejm.X = points[which].X; vertices[which].rbejm.Y = points[which].Y; vertices[which].rbejm.Z = points[which].Z; vertices[which].Color = color;
            });
            // One vertex per 3D point, with the same 100000 threshold between the serial and
            // parallel copy as in the 2D overloads.
            geometry.rbfkk = count;
            geometry.rbrfh();
        }
    }
}
