/*
 * Builds per-point vertex arrays for several marker shapes, plus line meshes, textures, flattened
 * copies of indexed meshes and facet-group vertex data. Each shape builder works the same way. It
 * computes one outline or template in local coordinates, rotated by the marker angle, and stores
 * it with the points, the colors and a freshly sized output array in a helper state object. It
 * records the per-point vertex stride there, then lets Parallel.For call one of that object's
 * methods once per point index. The output array is read back from the state object only after the
 * loop has finished, so callers always receive a fully written array.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using System.Drawing;
using System.Threading.Tasks;
using SharpDX;
using SharpDX.Mathematics.Interop;
using SharpDX.Direct3D;
using SharpDX.Direct3D9;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine
{
    internal partial class jjkjr : RenderingEngineBase
    {
        /// <summary>
        /// Builds a four-spike star marker. One template triangle with its apex at the origin is
        /// copied four times, each copy rotated a further 90 degrees, and an optional enlarged
        /// outline is built for a border. The result holds 12 vertices per point without a border
        /// and 36 with one. The shape, texture and useTexture parameters are not read here.
        /// </summary>
        private jjkjt[] mtqhi(PointFloat[] points, jjkmt shape, jjksx texture, bool useTexture, float width, float height, float borderWidth, jjkls borderColor, float angleDegrees, jjkls color1, jjkls color2, jjkms fillStyle)
        {
            // Every input that the per-point callback mtqok needs is placed in this object before
            // the parallel loop starts, because the callback receives only the point index.
            osfgf state = new osfgf();
            state.mtqoc = points;
            state.mtqoi = color1;
            state.mtqoj = color2;
            // With the solid fill style, the second color is overwritten by the first, so any
            // two-color shading done per vertex collapses to a single color.
            if (fillStyle == jjkms.mtsix)
            {
                state.mtqoj = state.mtqoi;
            }
            state.mtqoe = borderColor;
            int pointCount = state.mtqoc.Length;
            // There are 4 spikes, and each spike is a triangle of 3 vertices. Those two counts
            // size every array below, and the stride is derived from them.
            state.mtqog = 4;
            state.mtqoh = 3;
            state.mtqmd = null;
            // The border size becomes a fraction of the half-height and is applied to both axes.
            // For example, borderWidth 2 with height 20 gives 0.2, so the border outline is scaled
            // 1.2 times in x and in y.
            float borderRatio = borderWidth / height * 2;
            state.mtqob = false;
            if (borderWidth > 0)
            {
                state.mtqob = true;
            }
            // The template triangle has its apex at (0,0) and its base on y = -1, running from x =
            // -0.35 to x = 0.35. It is one spike pointing down before any rotation.
            Vector2[] baseTriangle = new Vector2[state.mtqoh];
            baseTriangle[0].X = 0;
            baseTriangle[0].Y = 0;
            baseTriangle[2].X = 0.35f;
            baseTriangle[2].Y = -1;
            baseTriangle[1].X = -0.35f;
            baseTriangle[1].Y = -1;
            // Halving the sizes maps the unit template onto the requested extent. With width 10
            // and height 20, the base corner (0.35,-1) becomes (1.75,-10) before the marker
            // rotation is applied.
            Matrix scale = Matrix.Scaling(width / 2, height / 2, 0);
            Matrix step = Matrix.Identity;
            // The angle is negated and converted from degrees to radians, so a positive angle
            // turns the marker the opposite way to a positive Z rotation.
            Matrix rotation = Matrix.RotationZ(-angleDegrees * (float)Math.PI / 180);
            // Triangle j occupies slots j*3 to j*3+2 of this flat array.
            state.mtqof = new Vector2[state.mtqog * state.mtqoh];
            float angleStep = 2f * (float)Math.PI / state.mtqog;
            for (int j = 0; j < state.mtqog; j++)
            {
                state.mtqof[j * state.mtqoh] = baseTriangle[0];
                state.mtqof[j * state.mtqoh + 1] = baseTriangle[1];
                state.mtqof[j * state.mtqoh + 2] = baseTriangle[2];
                // SharpDX multiplies row vectors, so the spike rotation step acts first, then the
                // non-uniform scale, then the marker rotation. Changing the order of the product
                // would distort the spikes differently.
                state.mtqof[j * state.mtqoh] = Vector2.TransformCoordinate(state.mtqof[j * state.mtqoh], step * scale * rotation);
                state.mtqof[j * state.mtqoh + 1] = Vector2.TransformCoordinate(state.mtqof[j * state.mtqoh + 1], step * scale * rotation);
                state.mtqof[j * state.mtqoh + 2] = Vector2.TransformCoordinate(state.mtqof[j * state.mtqoh + 2], step * scale * rotation);
                // The step is updated only after it has been used, so spike 0 uses the identity
                // and spikes 1, 2 and 3 are turned by 90, 180 and 270 degrees.
                step = Matrix.RotationZ((j + 1) * angleStep);
            }
            state.mtqod = null;
            if (state.mtqob)
            {
                // The border outline keeps only the two base corners of each spike, at a larger
                // scale. That gives 2 entries per spike and 8 in total.
                Matrix borderScale = Matrix.Scaling(width / 2 * (1f + borderRatio), height / 2 * (1f + borderRatio), 0);
                int borderStride = state.mtqoh - 1;
                state.mtqod = new Vector2[state.mtqog * borderStride];
                step = Matrix.Identity;
                for (int n = 0; n < state.mtqog; n++)
                {
                    state.mtqod[n * borderStride] = baseTriangle[1];
                    state.mtqod[n * borderStride + 1] = baseTriangle[2];
                    state.mtqod[n * borderStride] = Vector2.TransformCoordinate(state.mtqod[n * borderStride], step * borderScale * rotation);
                    state.mtqod[n * borderStride + 1] = Vector2.TransformCoordinate(state.mtqod[n * borderStride + 1], step * borderScale * rotation);
                    step = Matrix.RotationZ((n + 1) * angleStep);
                }
            }
            // The vertex count is 4 spikes times 3 vertices per point. A border adds 4 times 2
            // times 3 more, so 10 points with a border give 360 vertices.
            int vertexCount = pointCount * state.mtqog * 3;
            if (state.mtqob)
            {
                vertexCount += pointCount * state.mtqog * 2 * 3;
            }
            state.mtqmd = new jjkjt[vertexCount];
            // This is the per-point stride the callback uses to locate its slice. It needs a
            // non-empty points array, because the division has no guard for zero points.
            state.mtqoa = vertexCount / pointCount;
            Parallel.For(0, pointCount, jjkim.mtpwk, state.mtqok);
            return state.mtqmd;
        }
        /// <summary>
        /// Builds a ring marker between an inner and an outer ellipse that share the same angles.
        /// Each segment is two triangles, giving 6 vertices per segment per point. The inner
        /// outline is also handed back to the caller.
        /// </summary>
        internal static jjkjt[] mtqhj(PointFloat[] points, float innerWidth, float innerHeight, float outerWidth, float outerHeight, float angleDegrees, jjkls color, out Vector2[] innerOutline)
        {
            osfgg state = new osfgg();
            state.mtqoc = points;
            // The segment count grows with the square root of the outer size. For example,
            // outerWidth 30 plus outerHeight 20 gives 50, whose square root truncates to 7, so
            // there are 4 + 14 = 18 segments.
            state.mtqol = 4 + 2 * (int)Math.Sqrt(outerHeight + outerWidth);
            state.mtqoj = color;
            state.mtqmd = null;
            Vector2 unitVector = new Vector2(1, 0);
            Matrix innerScale = Matrix.Scaling(innerWidth / 2, innerHeight / 2, 0);
            Matrix outerScale = Matrix.Scaling(outerWidth / 2, outerHeight / 2, 0);
            Matrix step = Matrix.Identity;
            Matrix rotation = Matrix.RotationZ(-angleDegrees * (float)Math.PI / 180);
            state.mtqon = new Vector2[state.mtqol];
            state.mtqom = new Vector2[state.mtqol];
            for (int i = 0; i < state.mtqol; i++)
            {
                // Both outlines use the same step and rotation and differ only in scale, so
                // inner[i] and outer[i] sit on the same ray. Each index pair therefore bounds one
                // quad of the ring.
                state.mtqom[i] = Vector2.TransformCoordinate(unitVector, step * innerScale * rotation);
                state.mtqon[i] = Vector2.TransformCoordinate(unitVector, step * outerScale * rotation);
                // Entry i sits at angle i*2π/n from the x axis before the marker rotation is
                // applied, so the outline starts at the right-hand extreme of the ellipse.
                step = Matrix.RotationZ((i + 1) * 2f * (float)Math.PI / state.mtqol);
            }
            // The out parameter refers to the same array kept on the state object.
            innerOutline = state.mtqom;
            int pointCount = state.mtqoc.Length;
            // With 18 segments, each point receives 18 × 3 × 2 = 108 vertices.
            int vertexCount = pointCount * state.mtqol * 3 * 2;
            state.mtqmd = new jjkjt[vertexCount];
            // When there are no points, the stride becomes 0 instead of dividing by zero.
            state.mtqoa = pointCount > 0 ? vertexCount / pointCount : 0;
            state.mtqoo = state.mtqop;
            // A single point is handled on the calling thread through the delegate stored in
            // mtqoo, without Parallel.For. Several points go through mtqoq in parallel.
            if (1 < pointCount)
            {
                Parallel.For(0, pointCount, jjkim.mtpwk, state.mtqoq);
            }
            else
            {
                for (int j = 0; j < pointCount; j++)
                {
                    state.mtqoo(j);
                }
            }
            return state.mtqmd;
        }
        /// <summary>
        /// Builds a filled ellipse marker. It uses the same outline construction as the ring, with
        /// one triangle of 3 vertices per outline segment for each point. The shape, texture,
        /// useTexture and borderWidth parameters are not read here.
        /// </summary>
        private jjkjt[] mtqhk(PointFloat[] points, jjkmt shape, jjksx texture, bool useTexture, float width, float height, float borderWidth, float angleDegrees, jjkls color1, jjkls color2, jjkms fillStyle)
        {
            osfgh state = new osfgh();
            state.mtqoc = points;
            // The segment count uses the same formula as the ring. For example, width 30 and
            // height 20 give 18 segments.
            state.mtqol = 4 + 2 * (int)Math.Sqrt(height + width);
            state.mtqoi = color1;
            state.mtqoj = color2;
            if (fillStyle == jjkms.mtsix)
            {
                state.mtqoj = state.mtqoi;
            }
            int pointCount = state.mtqoc.Length;
            state.mtqmd = null;
            Vector2 unitVector = new Vector2(1, 0);
            Matrix scale = Matrix.Scaling(width / 2, height / 2, 0);
            Matrix step = Matrix.Identity;
            Matrix rotation = Matrix.RotationZ(-angleDegrees * (float)Math.PI / 180);
            state.mtqor = new Vector2[state.mtqol];
            for (int i = 0; i < state.mtqol; i++)
            {
                state.mtqor[i] = Vector2.TransformCoordinate(unitVector, step * scale * rotation);
                step = Matrix.RotationZ((i + 1) * 2f * (float)Math.PI / state.mtqol);
            }
            // With 18 segments, each point receives 54 vertices. This method also needs at least
            // one point, because the stride on the next line divides by pointCount.
            int vertexCount = pointCount * state.mtqol * 3;
            state.mtqmd = new jjkjt[vertexCount];
            state.mtqoa = vertexCount / pointCount;
            Parallel.For(0, pointCount, jjkim.mtpwk, state.mtqos);
            return state.mtqmd;
        }
        /// <summary>
        /// Builds a plus-shaped cross marker. The 12-corner outline has arms 3 units thick,
        /// reaching halfWidth and halfHeight from the centre, and an optional border outline pushed
        /// outward by borderWidth in absolute units. The result holds 36 vertices per point without
        /// a border and 108 with one.
        /// </summary>
        internal static jjkjt[] mtqhl(PointFloat[] points, float width, float height, float borderWidth, float angleDegrees, jjkls color1, jjkls color2, jjkls borderColor, jjkms fillStyle)
        {
            osfgi state = new osfgi();
            state.mtqoc = points;
            // This half-thickness is fixed and does not depend on width, height or borderWidth, so
            // every cross arm is 3 units wide.
            float halfThickness = 1.5f;
            float halfHeight = height / 2f;
            float halfWidth = width / 2f;
            state.mtqoi = color1;
            // The solid fill style copies the first color into the second, as the other builders
            // do.
            state.mtqoj = color2; if (fillStyle == jjkms.mtsix)
            {
                state.mtqoj = state.mtqoi;
            }
            state.mtqob = borderWidth > 0;
            state.mtqox = borderColor;
            float borderSize = borderWidth;
            int pointCount = state.mtqoc.Length;
            state.mtqmd = null;
            state.mtqoz = 12;
            // The corners go round the cross in order. They start at the inner corner (-t,-t), run
            // along the arm toward -y, then the arm toward +x, then +y, then -x, and finish at
            // (-w,-t).
            state.mtqow = new Vector2[state.mtqoz];
            state.mtqow[0].X = -halfThickness;
            state.mtqow[0].Y = -halfThickness;
            state.mtqow[1].X = -halfThickness;
            state.mtqow[1].Y = -halfHeight;
            state.mtqow[2].X = halfThickness;
            state.mtqow[2].Y = -halfHeight;
            state.mtqow[3].X = halfThickness;
            state.mtqow[3].Y = -halfThickness;
            state.mtqow[4].X = halfWidth;
            state.mtqow[4].Y = -halfThickness;
            state.mtqow[5].X = halfWidth;
            state.mtqow[5].Y = halfThickness;
            state.mtqow[6].X = halfThickness;
            state.mtqow[6].Y = halfThickness;
            state.mtqow[7].X = halfThickness;
            state.mtqow[7].Y = halfHeight;
            state.mtqow[8].X = -halfThickness;
            state.mtqow[8].Y = halfHeight;
            state.mtqow[9].X = -halfThickness;
            state.mtqow[9].Y = halfThickness;
            state.mtqow[10].X = -halfWidth;
            state.mtqow[10].Y = halfThickness;
            state.mtqow[11].X = -halfWidth;
            state.mtqow[11].Y = -halfThickness;
            // The outline is already in final units, so only the marker rotation is applied, using
            // the same negated degree-to-radian conversion as the other shapes.
            Matrix rotation = Matrix.RotationZ(-angleDegrees * (float)Math.PI / 180);
            for (int i = 0; i < state.mtqoz; i++)
            {
                state.mtqow[i] = Vector2.TransformCoordinate(state.mtqow[i], rotation);
            }

            state.mtqov = null;
            int outlineCount = state.mtqoz;
            if (state.mtqob)
            {
                // Each coordinate moves outward by the full border size. For example, width 20,
                // height 10 and border 2 give outer half sizes of 12 and 7 and an outer
                // half-thickness of 3.5.
                float outerThickness = halfThickness + borderSize;
                float outerHalfWidth = halfWidth + borderSize;
                float outerHalfHeight = halfHeight + borderSize;
                // The border outline keeps the same 12-corner order as the fill outline, so corner
                // i of one matches corner i of the other.
                state.mtqov = new Vector2[outlineCount];
                state.mtqov[0].X = -outerThickness;
                state.mtqov[0].Y = -outerThickness;
                state.mtqov[1].X = -outerThickness;
                state.mtqov[1].Y = -outerHalfHeight;
                state.mtqov[2].X = outerThickness;
                state.mtqov[2].Y = -outerHalfHeight;
                state.mtqov[3].X = outerThickness;
                state.mtqov[3].Y = -outerThickness;
                state.mtqov[4].X = outerHalfWidth;
                state.mtqov[4].Y = -outerThickness;
                state.mtqov[5].X = outerHalfWidth;
                state.mtqov[5].Y = outerThickness;
                state.mtqov[6].X = outerThickness;
                state.mtqov[6].Y = outerThickness;
                state.mtqov[7].X = outerThickness;
                state.mtqov[7].Y = outerHalfHeight;
                state.mtqov[8].X = -outerThickness;
                state.mtqov[8].Y = outerHalfHeight;
                state.mtqov[9].X = -outerThickness;
                state.mtqov[9].Y = outerThickness;
                state.mtqov[10].X = -outerHalfWidth;
                state.mtqov[10].Y = outerThickness;
                state.mtqov[11].X = -outerHalfWidth;
                state.mtqov[11].Y = -outerThickness;
                for (int i = 0; i < outlineCount; i++)
                {
                    state.mtqov[i] = Vector2.TransformCoordinate(state.mtqov[i], rotation);
                }
            }
            // There are 12 fill triangles per point. A border adds 24 triangles, two for each
            // outline edge.
            state.mtqot = state.mtqoz;
            state.mtqou = 0;
            if (state.mtqob)
            {
                state.mtqou = 24;
            }
            state.mtqmd = new jjkjt[pointCount * (state.mtqot + state.mtqou) * 3];
            // The fill and border triangles are filled per point through mtqpa, with the
            // per-point vertex count as the stride stored in mtqoy.
            state.mtqoy = (state.mtqot + state.mtqou) * 3;
            Parallel.For(0, pointCount, jjkim.mtpwk, state.mtqpa);
            return state.mtqmd;
        }
        /// <summary>
        /// Builds a four-corner marker from a given outline. Null or empty points give null.
        /// Two-color shading is set up through a gradient state when the fill style or equal colors
        /// call for it; otherwise a separate state type is used. The outline must supply at least
        /// four corners, because indices 0 to 3 are read.
        /// </summary>
        private static jjkjt[] mtqhh(PointFloat[] points, jjkls color1, jjkls color2, jjkms fillStyle, jjkmp direction, Vector2[] outline)
        {
            osfgj state = new osfgj();
            state.mtqoc = points;
            state.mtqor = outline;
            // This returns before anything is allocated, so callers must handle a null result.
            if (state.mtqoc == null || state.mtqoc.Length < 1)
            {
                return null;
            }
            jjkls firstColor = color1;
            jjkls secondColor = color2;
            int pointCount = state.mtqoc.Length;
            // There are 4 corners. That count sets the solid branch's 12 vertices per point.
            state.mtqol = 4;
            state.mtqmd = null;
            // Both colors collapse to the first when the fill style is solid, or when the fill
            // style is mtsiz and the direction is mtsix.
            if ((fillStyle == jjkms.mtsiz && direction == jjkmp.mtsix) || fillStyle == jjkms.mtsix)
            {
                secondColor = firstColor;
            }
            // The gradient branch runs for the two listed fill styles, or when both colors are
            // equal. Any other style with two different colors takes the branch using osfgl.
            if (fillStyle == jjkms.mtsiz || fillStyle == jjkms.mtsix || color1 == color2)
            {
                osfgk gradientState = new osfgk();
                gradientState.mtqmm = state;
                // These defaults stand for any direction that none of the cases below matches.
                // They give the same arrangement as mtsiu and mtsiv.
                gradientState.mtqpd = firstColor;
                gradientState.mtqpj = secondColor;
                gradientState.mtqpg = firstColor;
                gradientState.mtqpo = secondColor;
                // The four color slots are arranged by direction. mtsit swaps the first/second
                // pattern, mtsis and mtsiw pair the first color twice and then the second twice,
                // and mtrvs reverses that pairing.
                if (direction == jjkmp.mtsiu || direction == jjkmp.mtsiv)
                {
                    gradientState.mtqpd = firstColor;
                    gradientState.mtqpj = secondColor;
                    gradientState.mtqpg = firstColor;
                    gradientState.mtqpo = secondColor;
                }
                else if (direction == jjkmp.mtsit)
                {
                    gradientState.mtqpd = secondColor;
                    gradientState.mtqpj = firstColor;
                    gradientState.mtqpg = secondColor;
                    gradientState.mtqpo = firstColor;
                }
                else if (direction == jjkmp.mtsis || direction == jjkmp.mtsiw)
                {
                    gradientState.mtqpd = firstColor;
                    gradientState.mtqpj = firstColor;
                    gradientState.mtqpg = secondColor;
                    gradientState.mtqpo = secondColor;
                }
                else if (direction == jjkmp.mtrvs)
                {
                    gradientState.mtqpd = secondColor;
                    gradientState.mtqpj = secondColor;
                    gradientState.mtqpg = firstColor;
                    gradientState.mtqpo = firstColor;
                }
                // The corners are copied as scalars for two triangles, 3-0-2 and 0-1-2. Both
                // triangles share the diagonal from corner 0 to corner 2 and together cover the
                // quad.
                gradientState.mtqpb = gradientState.mtqmm.mtqor[3].X;
                gradientState.mtqpe = gradientState.mtqmm.mtqor[0].X;
                gradientState.mtqph = gradientState.mtqmm.mtqor[2].X;
                gradientState.mtqpc = gradientState.mtqmm.mtqor[3].Y;
                gradientState.mtqpf = gradientState.mtqmm.mtqor[0].Y;
                gradientState.mtqpi = gradientState.mtqmm.mtqor[2].Y;
                gradientState.mtqpk = gradientState.mtqmm.mtqor[0].X;
                gradientState.mtqpm = gradientState.mtqmm.mtqor[1].X;
                gradientState.mtqpp = gradientState.mtqmm.mtqor[2].X;
                gradientState.mtqpl = gradientState.mtqmm.mtqor[0].Y;
                gradientState.mtqpn = gradientState.mtqmm.mtqor[1].Y;
                gradientState.mtqpq = gradientState.mtqmm.mtqor[2].Y;
                int trianglesPerPoint = 2;
                int verticesPerTriangle = 3;
                // There are two triangles per point, so 6 vertices. For example, 5 points give 30
                // vertices with a stride of 6.
                int vertexCount = gradientState.mtqmm.mtqoc.Length * trianglesPerPoint * verticesPerTriangle;
                gradientState.mtqmm.mtqmd = new jjkjt[vertexCount];
                gradientState.mtqoa = vertexCount / pointCount;
                Parallel.For(0, pointCount, jjkim.mtpwk, gradientState.mtqpr);
            }
            else
            {
                osfgl solidState = new osfgl();
                solidState.mtqmo = state;
                solidState.mtqoi = color1;
                solidState.mtqoj = color2;
                // In this branch, each point receives 4 × 3 = 12 vertices.
                int vertexCount = pointCount * solidState.mtqmo.mtqol * 3;
                solidState.mtqmo.mtqmd = new jjkjt[vertexCount];
                solidState.mtqoa = vertexCount / pointCount;
                Parallel.For(0, pointCount, jjkim.mtpwk, solidState.mtqps);
            }
            // Both branches wrote their array into the shared state object, so reading it here
            // returns whichever one was built.
            return state.mtqmd;
        }

        /// <summary>
        /// Needs at least two points to form a line. It passes a null mesh by reference to the
        /// overload that starts with jjknk.mtsld and returns whatever that call stores there.
        /// </summary>
        public override jjksk mudwd(PointFloat[] points, bool flag, float width, jjkmw pattern, int patternParam, jjkmx mode, int argb, jjkna style, bool option1, bool option2, bool option3)
        {
            if (points == null || points.Length < 2)
            {
                return null;
            }

            jjksk result = null;
            mudwd(jjknk.mtsld, ref result, points, flag, width, pattern, patternParam, mode, argb, style, option1, option2, option3);
            return result;
        }
        /// <summary>
        /// Builds or refreshes a line mesh. An existing jjkjo is reused, or a new one is created.
        /// The line settings are stored on it, vertices are generated by one of three builders
        /// chosen by pattern and width, and the result is kept either as built or after conversion
        /// by mtqjx.
        /// </summary>
        public override void mudwd(ref jjksk mesh, PointFloat[] points, bool flag, float width, jjkmw pattern, int patternParam, jjkmx mode, int argb, jjkna style, bool option1, bool option2, float[] values)
        {
            // For null points, the method returns early and the caller's mesh is left untouched.
            if (points == null)
            {
                return;
            }
            jjkjo accessor = null;
            if (mesh is jjkjo)
            {
                accessor = (jjkjo)mesh;
            }
            else
            {
                accessor = new jjkjo(this);
            }
            accessor.mtqaa = width;
            accessor.mtqab = pattern;
            accessor.mtrvl = patternParam;
            // The packed ARGB integer becomes a System.Drawing color. For example, 0xFF0000FF is
            // opaque blue.
            accessor.mtqad = System.Drawing.Color.FromArgb(argb);
            accessor.mtqam = jjkjp.mtqbt;
            accessor.mtqac = mode;
            // The caller's reference is switched to this accessor before vertices are built, so a
            // newly created accessor is visible to the caller.
            mesh = accessor;

            jjkju[] meshDXV1 = null;
            jjkju[] meshDXV2 = null;

            accessor.mtqam = jjkjp.mtqbt;

            // Only the mtsiy pattern separates exact one-unit width from other widths. Every other
            // pattern goes to mtqju with false as its second argument.
            if (pattern == jjkmw.mtsiy)
            {
                if (width == 1)
                {
                    meshDXV2 = mtqjq(points, width, pattern, patternParam, mode, style, values);
                }
                else
                {
                    meshDXV2 = mtqjt(points, width, pattern, patternParam, mode, style, option1, option2, values);
                }
            }
            else
            {
                meshDXV2 = mtqju(points, false, width, pattern, patternParam, mode, values);
            }

            // When two vertex sets exist, they are concatenated in order, with meshDXV1 first and
            // meshDXV2 after it. This is done either in the original format or after each set is
            // converted by mtqjx.
            if (meshDXV1 != null)
            {
                if (mtqcv)
                {
                    accessor.mtqbj = new jjkju[meshDXV1.Length + meshDXV2.Length];
                    meshDXV1.CopyTo(accessor.mtqbj, 0);
                    meshDXV2.CopyTo(accessor.mtqbj, meshDXV1.Length);
                }
                else
                {
                    accessor.mtqao = new jjkjw[meshDXV1.Length + meshDXV2.Length];
                    mtqjx(meshDXV1).CopyTo(accessor.mtqao, 0);
                    mtqjx(meshDXV2).CopyTo(accessor.mtqao, meshDXV1.Length);
                }
            }
            else
            {
                // The mtqcv flag chooses between keeping the built vertices as they are and
                // converting them into mtqao through mtqjx.
                if (mtqcv)
                {
                    accessor.mtqbj = meshDXV2;
                }
                else
                {
                    mtqjx(meshDXV2, ref accessor.mtqao);
                }
            }
        }

        /// <summary>
        /// Creates a texture from an image and returns its index, or -1 for a null image. The size
        /// is truncated to whole pixels. Any alpha other than 255 is then applied through mtqlc to
        /// the mtqro of the texture looked up by that index.
        /// </summary>
        public override int mtqig(jjknp image, int alpha)
        {
            if (image != null)
            {
                SizeFloat sz = image.mtuoq();
                int result = mtqig(image.muedk(false), (int)sz.Width, (int)sz.Height, image.muedl());
                if (alpha != 0xff)
                {
                    mtqlc((mttfk.mttqx(result) as jjkjz).mtqro, alpha);
                }
                return result;
            }
            return -1;
        }
        /// <summary>
        /// Releases a texture's resources. mtqrp is disposed if it is present; otherwise mtqro is
        /// disposed and then mtqrq. The caller's reference is cleared only when the object is a
        /// jjkjz.
        /// </summary>
        public override void mttkn(ref jjksx texture)
        {
            jjkjz tex = texture as jjkjz;
            if (tex != null)
            {
                if (tex.mtqrp != null)
                {
                    tex.mtqrp.Dispose();
                    tex.mtqrp = null;
                }
                else if (tex.mtqro != null)
                {
                    tex.mtqro.Dispose();
                    tex.mtqro = null;
                    if (tex.mtqrq != null)
                    {
                        tex.mtqrq.Dispose();
                        tex.mtqrq = null;
                    }
                }
                texture = null;
            }
        }
        /// <summary>
        /// Reports whether a texture index has no live resource. Negative indices, objects that are
        /// not jjkjz, and textures holding neither resource all count as disposed. mtqrp is checked
        /// before mtqro.
        /// </summary>
        public override bool mtrqc(int textureIndex)
        {
            if (textureIndex < 0)
                return true;
            jjkjz tex = mttfk.mttqx(textureIndex) as jjkjz;
            if (tex != null)
            {
                if (tex.mtqrp != null)
                {
                    return tex.mtqrp.IsDisposed;
                }
                else if (tex.mtqro != null)
                {
                    return tex.mtqro.IsDisposed;
                }
            }
            return true;
        }
        /// <summary>
        /// Expands an indexed mesh into a flat vertex list. Each index is replaced by a copy of the
        /// vertex it points to, with mtqaf taking priority over mtqae. For example, indices
        /// [0,1,2,2,1,3] yield six vertices. The copy is marked mtqbw when it holds mtqaq and mtqbt
        /// otherwise.
        /// </summary>
        public override jjksk mudxb(jjksk mesh)
        {
            jjkjn accessor = mesh as jjkjn;
            if (accessor == null)
            {
                return null;
            }
            jjkjn accessor1 = new jjkjn(this);
            accessor1.mtqam = jjkmv.mtqbt;
            // A source with neither index array yields a copy with the type set but no vertex
            // array.
            if (accessor.mtqaq != null)
            {
                accessor1.mtqam = jjkmv.mtqbw;
                if (accessor.mtqaf != null)
                {
                    int count = accessor.mtqaf.Length;
                    accessor1.mtqaq = new jjkkg[count];
                    for (int i = 0; i < count; i++)
                    {
                        accessor1.mtqaq[i] = accessor.mtqaq[accessor.mtqaf[i]];
                    }
                }
                else if (accessor.mtqae != null)
                {
                    int count = accessor.mtqae.Length;
                    accessor1.mtqaq = new jjkkg[count];
                    for (int i = 0; i < count; i++)
                    {
                        accessor1.mtqaq[i] = accessor.mtqaq[accessor.mtqae[i]];
                    }
                }
            }
            else if (accessor.mtqan != null)
            {
                if (accessor.mtqaf != null)
                {
                    int count = accessor.mtqaf.Length;
                    accessor1.mtqan = new jjkke[count];
                    for (int i = 0; i < count; i++)
                    {
                        accessor1.mtqan[i] = accessor.mtqan[accessor.mtqaf[i]];
                    }
                }
                else if (accessor.mtqae != null)
                {
                    int count = accessor.mtqae.Length;
                    accessor1.mtqan = new jjkke[count];
                    for (int i = 0; i < count; i++)
                    {
                        accessor1.mtqan[i] = accessor.mtqan[accessor.mtqae[i]];
                    }
                }
            }
            return accessor1;
        }
        /// <summary>
        /// Performs the same expansion for jjkjo meshes. For mtqbt meshes, useExtendedVertices
        /// chooses between the mtqbi and mtqao arrays. mtqbw meshes always use mtqbn. Any other
        /// type gives an empty copy.
        /// </summary>
        public override jjksk mudxb(jjksk mesh, bool useExtendedVertices)
        {
            jjkjo accessor = mesh as jjkjo;
            if (accessor == null)
            {
                return null;
            }
            jjkjo accessor1 = new jjkjo(this);
            if (accessor.mtqam == jjkjp.mtqbt)
            {
                accessor1.mtqam = jjkjp.mtqbt;
                if (accessor.mtqaf != null)
                {
                    int count = accessor.mtqaf.Length;
                    if (useExtendedVertices)
                    {
                        // If this allocation throws OutOfMemoryException, a full collection is
                        // forced and the allocation is tried once more. A second failure
                        // propagates to the caller.
                        try
                        {
                            accessor1.mtqbi = new jjkjt[count];
                        }
                        catch (System.OutOfMemoryException)
                        {
                            GC.Collect();
                            accessor1.mtqbi = new jjkjt[count];
                        }
                        for (int i = 0; i < count; i++)
                        {
                            accessor1.mtqbi[i] = accessor.mtqbi[accessor.mtqaf[i]];
                        }
                    }
                    else
                    {
                        try
                        {
                            accessor1.mtqao = new jjkjw[count];
                        }
                        catch (System.OutOfMemoryException)
                        {
                            GC.Collect();
                            accessor1.mtqao = new jjkjw[count];
                        }
                        for (int i = 0; i < count; i++)
                        {
                            accessor1.mtqao[i] = accessor.mtqao[accessor.mtqaf[i]];
                        }
                    }
                }
                else if (accessor.mtqae != null)
                {
                    int count = accessor.mtqae.Length;
                    if (useExtendedVertices)
                    {
                        try
                        {
                            accessor1.mtqbi = new jjkjt[count];
                        }
                        catch (System.OutOfMemoryException)
                        {
                            GC.Collect();
                            accessor1.mtqbi = new jjkjt[count];
                        }
                        for (int i = 0; i < count; i++)
                        {
                            accessor1.mtqbi[i] = accessor.mtqbi[accessor.mtqae[i]];
                        }
                    }
                    else
                    {
                        try
                        {
                            accessor1.mtqao = new jjkjw[count];
                        }
                        catch (System.OutOfMemoryException)
                        {
                            GC.Collect();
                            accessor1.mtqao = new jjkjw[count];
                        }
                        for (int i = 0; i < count; i++)
                        {
                            accessor1.mtqao[i] = accessor.mtqao[accessor.mtqae[i]];
                        }
                    }
                }
            }
            else if (accessor.mtqam == jjkjp.mtqbw)
            {
                accessor1.mtqam = jjkjp.mtqbw;
                if (accessor.mtqaf != null)
                {
                    int count = accessor.mtqaf.Length;
                    try
                    {
                        accessor1.mtqbn = new jjkkn[count];
                    }
                    catch (System.OutOfMemoryException)
                    {
                        accessor1.mtqbn = new jjkkn[count];
                        GC.Collect();
                    }
                    for (int i = 0; i < count; i++)
                    {
                        accessor1.mtqbn[i] = accessor.mtqbn[accessor.mtqaf[i]];
                    }
                }
                else if (accessor.mtqae != null)
                {
                    int count = accessor.mtqae.Length;
                    try
                    {
                        accessor1.mtqbn = new jjkkn[count];
                    }
                    catch (System.OutOfMemoryException)
                    {
                        GC.Collect();
                        accessor1.mtqbn = new jjkkn[count];
                    }
                    for (int i = 0; i < count; i++)
                    {
                        accessor1.mtqbn[i] = accessor.mtqbn[accessor.mtqae[i]];
                    }
                }
            }
            return accessor1;
        }
        /// <summary>
        /// Regenerates vertex data for a chain of facet groups linked through mttsq. Untextured
        /// groups get vertices with normals (mttsa) or without; textured groups also get texture
        /// coordinates and a texture index. Each group's previous mtrzl is disposed and replaced.
        /// The position store and the winding flag are read from the first group only and used for
        /// the whole chain.
        /// </summary>
        public override void mudxc(jjksp facetGroup)
        {
            jjksp facetGroupChild = facetGroup;
            jjkst valueHolder = facetGroup.mttsp;
            bool isCounterClockwise = facetGroup.mtsfs;
            while (facetGroupChild != null)
            {
                if (facetGroupChild.mttsk.mttsg == null)
                {
                    jjkjn accessorDXV = new jjkjn(this);
                    // This value is the color used for every vertex when the value holder has no
                    // per-index colors.
                    int flatNormal = facetGroupChild.mttsk.mttse.mtsql.mtssf();

                    if (facetGroupChild.mttso == jjksm.mttsa)
                    {
                        accessorDXV.mtqam = jjkmv.mtqbt;
                        int vertexCount = facetGroupChild.mttsl.Count;
                        accessorDXV.mtqaf = null;
                        accessorDXV.mtqae = null;
                        jjkke[] vertices = new jjkke[vertexCount];
                        Vector3 prevPerVertexSurfaceNormal = new Vector3();
                        // Indices are consumed three at a time as triangles, so the index count
                        // must be a multiple of 3 or the lookups of i+1 and i+2 will run past the
                        // end.
                        for (int i = 0; i < vertexCount; i += 3)
                        {
                            int ind0 = facetGroupChild.mttsl[i];
                            for (int j = 0; j < 3; j++)
                            {
                                jjkke vertex = new jjkke();
                                int vInd = i + j;
                                int index = facetGroupChild.mttsl[vInd];
                                vertex.mtpzl = new Vector3(valueHolder.mttsh[index].X, valueHolder.mttsh[index].Y, valueHolder.mttsh[index].Z);
                                if (valueHolder.mttte != null)
                                {
                                    vertex.mtpzj = valueHolder.mttte[index];
                                }
                                else
                                {
                                    vertex.mtpzj = flatNormal;
                                }
                                // Without an explicit normal index, the untextured path falls back
                                // to the position index. The textured path starts from
                                // int.MaxValue, so there a normal is found only through mttsm.
                                int normInd = index;
                                if (facetGroupChild.mttsm != null && vInd < facetGroupChild.mttsm.Count)
                                {
                                    normInd = facetGroupChild.mttsm[vInd];
                                }
                                // Supplied normals are normalized if needed and also remembered. A
                                // later triangle that cannot compute its own normal will reuse the
                                // last one.
                                if (valueHolder.mttsi != null && normInd < valueHolder.mttsi.Length)
                                {
                                    vertex.mtpzm = valueHolder.mttsi[normInd];
                                    if (!vertex.mtpzm.IsNormalized)
                                    {
                                        vertex.mtpzm.Normalize();
                                    }
                                    prevPerVertexSurfaceNormal = vertex.mtpzm;
                                }
                                else if (j == 0)
                                {
                                    // The first vertex of a triangle without a stored normal
                                    // computes the face normal. For example, p0=(0,0,0),
                                    // p1=(1,0,0) and p2=(0,1,0) give (0,0,1) in the
                                    // counterclockwise order and (0,0,-1) in the other order.
                                    int ind1 = facetGroupChild.mttsl[i + 1];
                                    int ind2 = facetGroupChild.mttsl[i + 2];
                                    if (isCounterClockwise)
                                    {
                                        vertex.mtpzm = Vector3.Cross(valueHolder.mttsh[ind0] - valueHolder.mttsh[ind1], valueHolder.mttsh[ind0] - valueHolder.mttsh[ind2]);
                                    }
                                    else
                                    {
                                        vertex.mtpzm = Vector3.Cross(valueHolder.mttsh[ind0] - valueHolder.mttsh[ind2], valueHolder.mttsh[ind0] - valueHolder.mttsh[ind1]);
                                    }
                                    vertex.mtpzm.Normalize();
                                    // A degenerate triangle gives a zero cross product, which
                                    // stays zero after normalizing. In that case the previous
                                    // normal is used, and it is (0,0,0) for the very first
                                    // triangle.
                                    if ((vertex.mtpzm.X == 0) && (vertex.mtpzm.Y == 0) && (vertex.mtpzm.Z == 0))
                                    {
                                        vertex.mtpzm = prevPerVertexSurfaceNormal;
                                    }
                                    prevPerVertexSurfaceNormal = vertex.mtpzm;
                                }
                                else
                                {
                                    // The second and third vertices copy the normal chosen for the
                                    // first, so the whole triangle is flat-shaded.
                                    vertex.mtpzm = prevPerVertexSurfaceNormal;
                                }
                                vertices[vInd] = vertex;
                            }
                        }
                        accessorDXV.mtqan = vertices;
                    }
                    else
                    {
                        // Non-mttsa groups store one vertex per index with only a position and a
                        // color, and no normal is computed.
                        accessorDXV.mtqam = jjkmv.mtqbp;
                        int trisCount = facetGroupChild.mttsl.Count;
                        jjkka[] vertices = new jjkka[trisCount];
                        for (int i = 0; i < trisCount; i++)
                        {
                            jjkka vertex = new jjkka();
                            int index = facetGroupChild.mttsl[i];
                            vertex.mtpzl = valueHolder.mttsh[index];
                            if (valueHolder.mttte != null)
                            {
                                vertex.mtpzj = valueHolder.mttte[index];
                            }
                            else
                            {
                                vertex.mtpzj = flatNormal;
                            }
                            vertices[i] = vertex;
                        }
                        accessorDXV.mtqao = vertices;
                    }
                    // The old vertex object is disposed before the new one replaces it, so
                    // regenerating a group releases its previous resources.
                    if (facetGroupChild.mtrzl != null)
                    {
                        facetGroupChild.mtrzl.Dispose();
                    }
                    facetGroupChild.mtrzl = accessorDXV;
                }
                else
                {
                    jjkjn accessorDXV = new jjkjn(this);
                    // A texture is created from the group's image at full alpha, and its index is
                    // kept for drawing.
                    accessorDXV.mtqah = mtqig(facetGroupChild.mttsk.mttsg, 255);
                    accessorDXV.mtqam = jjkmv.mtqbw;
                    int trisCount = facetGroupChild.mttsl.Count;
                    accessorDXV.mtqaf = null;
                    accessorDXV.mtqae = null;
                    List<jjkkg> vertices = new List<jjkkg>();
                    Vector3 prevPerVertexSurfaceNormal = new Vector3();
                    for (int i = 0; i < trisCount; i += 3)
                    {
                        int ind0 = facetGroupChild.mttsl[i];
                        for (int j = 0; j < 3; j++)
                        {
                            jjkkg vertex = new jjkkg();
                            int vInd = i + j;
                            int index = facetGroupChild.mttsl[vInd];
                            vertex.mtpzl = new Vector3(valueHolder.mttsh[index].X, valueHolder.mttsh[index].Y, valueHolder.mttsh[index].Z);
                            if (facetGroupChild.mttsn != null && vInd < facetGroupChild.mttsn.Count)
                            {
                                int texIndex = facetGroupChild.mttsn[vInd];
                                // Only the upper bound of the texture coordinate index is checked.
                                // A vertex whose index is out of range keeps default coordinates.
                                if (texIndex < valueHolder.mttsj.Length)
                                {
                                    vertex.mtpzv = valueHolder.mttsj[texIndex];
                                }
                            }
                            // int.MaxValue fails the length check below, so without mttsm entries
                            // every normal is computed from the triangle.
                            int normInd = int.MaxValue;
                            if (facetGroupChild.mttsm != null && vInd < facetGroupChild.mttsm.Count)
                            {
                                normInd = facetGroupChild.mttsm[vInd];
                            }
                            if (valueHolder.mttsi != null && normInd < valueHolder.mttsi.Length)
                            {
                                vertex.mtpzm = valueHolder.mttsi[normInd];
                                if (!vertex.mtpzm.IsNormalized)
                                {
                                    vertex.mtpzm.Normalize();
                                }
                                prevPerVertexSurfaceNormal = vertex.mtpzm;
                            }
                            else if (j == 0)
                            {
                                int ind1 = facetGroupChild.mttsl[i + 1];
                                int ind2 = facetGroupChild.mttsl[i + 2];
                                if (isCounterClockwise)
                                {
                                    vertex.mtpzm = Vector3.Cross(valueHolder.mttsh[ind0] - valueHolder.mttsh[ind1], valueHolder.mttsh[ind0] - valueHolder.mttsh[ind2]);
                                }
                                else
                                {
                                    vertex.mtpzm = Vector3.Cross(valueHolder.mttsh[ind0] - valueHolder.mttsh[ind2], valueHolder.mttsh[ind0] - valueHolder.mttsh[ind1]);
                                }
                                vertex.mtpzm.Normalize();
                                if ((vertex.mtpzm.X == 0) && (vertex.mtpzm.Y == 0) && (vertex.mtpzm.Z == 0))
                                {
                                    vertex.mtpzm = prevPerVertexSurfaceNormal;
                                }
                                prevPerVertexSurfaceNormal = vertex.mtpzm;
                            }
                            else
                            {
                                vertex.mtpzm = prevPerVertexSurfaceNormal;
                            }
                            vertices.Add(vertex);
                        }
                    }
                    accessorDXV.mtqaq = vertices.ToArray();
                    if (facetGroupChild.mtrzl != null)
                    {
                        facetGroupChild.mtrzl.Dispose();
                    }
                    facetGroupChild.mtrzl = accessorDXV;
                }
                // The loop moves to the next linked group and ends when the link is null.
                facetGroupChild = facetGroupChild.mttsq;
            }
        }

        /// <summary>
        /// Forwards to the base class's static mttwk. A mesh that is not a jjksp arrives there as
        /// null.
        /// </summary>
        public override void mtthc(object mesh, Matrix transform, out float[] xValues, out float[] yValues, out float[] zValues)
        {
            RenderingEngineBase.mttwk(mesh as jjksp, transform, out xValues, out yValues, out zValues);
        }
        /// <summary>
        /// Replaces a facet group's image. The old texture index is released when it is
        /// non-negative, and a new one is created at full alpha. The group's mtrzl must already be
        /// a jjkjn, because its texture index is read without a null check.
        /// </summary>
        public override void mtthd(jjksp facetGroup, jjknp image)
        {
            if (facetGroup != null)
            {
                jjksp accessor1 = facetGroup;
                accessor1.mttsk.mttsg = image;
                jjkjn accessor = accessor1.mtrzl as jjkjn;
                if (0 <= accessor.mtqah)
                    mttkn(accessor.mtqah);
                accessor.mtqah = mtqig(image, 0xff);
            }
        }
        /// <summary>
        /// Applies a new index list to the group through mttsz, then rebuilds the vertex data of
        /// this group and every group linked after it with mudxc.
        /// </summary>
        public override void mttfz(jjksp facetGroup, int[] indices)
        {
            if (facetGroup != null)
            {
                jjksp mesh = facetGroup as jjksp;
                mesh.mttsz(indices);
                mudxc(mesh);
            }
        }
        /// <summary>
        /// Returns the identity index sequence as 16-bit values. For example, a count of 4 gives
        /// [0,1,2,3].
        /// </summary>
        private ushort[] mtqhm(int count)
        {
            ushort[] res = new ushort[count];
            for (ushort i = 0; i < count; i++)
            {
                res[i] = i;
            }
            return res;
        }

        /// <summary>
        /// Returns the same identity sequence as 32-bit values. A count of 0 gives an empty array.
        /// </summary>
        private uint[] mtqhn(int count)
        {
            uint[] res = new uint[count];
            for (uint i = 0; i < count; i++)
            {
                res[i] = i;
            }
            return res;
        }
    }
}
