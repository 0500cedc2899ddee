/*
 * Part of the Direct3D 11 rendering engine that hands out shader effects and builds vertex data
 * for bar glyphs. LoadEffect maps a set of effect flags to one cached effect object, or to a pair
 * of them. It creates each effect on its first request and adds it to m_listShaderEffects once. On
 * every request it resets the effect's variables and allocation counts and records the chosen kind
 * in m_effectFlagCurrent. Make3DBarShape2DDrawData turns a centre, size, shape kind and colour
 * into a triangle list, then passes the result to UpdateVertexBuffer. The vertices are either
 * fixed layouts written into a TextureVector2 array or Vector2ColorInt vertices from the circle
 * and rectangle triangulation helpers.
 */
using SharpDX;
using System.Windows;
using SharpDX.Direct3D11;
using SharpDX.Direct3D;
using SharpDX.D3DCompiler;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Shaders11;

namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        /// <summary>
        /// Returns the effect for the first flag group that flags fully contains, tested in the
        /// order basic, 2D intensity, multi-colour line, blur, persistent intensity, so a value
        /// holding several groups gets the earliest one. Groups with two effects build both
        /// together but return only one: the basic effect rather than the solid-colour one, the
        /// edge-detect blur, and the persistence encode effect. Flags matching no group return null
        /// and leave m_effectFlagCurrent unchanged.
        /// </summary>
        public override object LoadEffect(EffectFlags flags, params int[] tableAllocCounts)
        {
            // A non-null table whose length differs from the default macro table for these flags
            // is replaced by the defaults; for example, a 2-entry table where 4 are expected
            // becomes the 4 default entries. A null table stays null and is passed on as is.
            int[] defaultMacroValues = DefaultMacroValues(flags);
            if (tableAllocCounts != null && tableAllocCounts.Length != defaultMacroValues.Length)
                tableAllocCounts = defaultMacroValues;

            // Only the basic-effect branch uses these macro values; index 3 is overwritten with
            // m_iCircleSectorsCount before the constructors see them, and the write lands in
            // whatever array ShaderEffectBasic.DefaultMacroValues returns.
            int[] macroValues = ShaderEffectBasic.DefaultMacroValues;
            macroValues[3] = m_iCircleSectorsCount;

            // Only the exact Phong value is folded into BasicEffect, so it shares the same cached
            // pair of basic effects and builds them with plain BasicEffect flags.
            if (flags == EffectFlags.BasicEffectPhong)
                flags = EffectFlags.BasicEffect;

            // The mask test needs every bit of BasicEffect to be set, not just one of them; the
            // same form is used for each group below.
            if ((flags & EffectFlags.BasicEffect) == EffectFlags.BasicEffect)
            {
                m_effectFlagCurrent = EffectFlags.BasicEffect;

                // Both basic effects are created lazily, and each is added to m_listShaderEffects
                // only when first created, so repeated loads register no duplicates. The second
                // passes true as its last argument and gets its own m_name so the two can be told
                // apart in the list.
                if (m_effectBasic == null)
                {
                    m_effectBasic = new ShaderEffectBasic(this, flags, macroValues, false);
                    m_listShaderEffects.Add(m_effectBasic);
                }
                if (m_effectBasicSolidColor == null)
                {
                    m_effectBasicSolidColor = new ShaderEffectBasic(this, flags, macroValues, true);
                    m_effectBasicSolidColor.m_name = "ShaderEffectBasicSolidColor";
                    m_listShaderEffects.Add(m_effectBasicSolidColor);
                }
                // The reset runs on every call, including right after creation, so both partners
                // start from cleared variables and the current allocation table; that table may
                // still be null when the caller passed none.
                m_effectBasic.ClearVariables();
                m_effectBasicSolidColor.ClearVariables();

                m_effectBasic.SetAllocationCounts(tableAllocCounts);
                m_effectBasicSolidColor.SetAllocationCounts(tableAllocCounts);
                return m_effectBasic;
            }
            else if ((flags & EffectFlags.IntensityEffect2D) == EffectFlags.IntensityEffect2D)
            {
                m_effectFlagCurrent = EffectFlags.IntensityEffect2D;
                // When cached, the effect is cleared and given the new table; on first creation
                // the table goes to the constructor instead, and no ClearVariables call follows.
                if (m_effectIntensity != null)
                {
                    m_effectIntensity.ClearVariables();
                    m_effectIntensity.SetAllocationCounts(tableAllocCounts);
                    return m_effectIntensity;
                }
                m_effectIntensity = new ShaderEffectIntensity2D(this, flags, tableAllocCounts);
                m_listShaderEffects.Add(m_effectIntensity);
                return m_effectIntensity;
            }
            else if ((flags & EffectFlags.MultiColorLineEffect) ==
                    EffectFlags.MultiColorLineEffect)
            {
                m_effectFlagCurrent = EffectFlags.MultiColorLineEffect;

                // Same reuse-or-create pattern as the intensity effect: clear and reassign counts
                // when cached, otherwise pass the table to the constructor and register the new
                // effect once.
                if (m_effectMultiColorLine != null)
                {
                    m_effectMultiColorLine.ClearVariables();
                    m_effectMultiColorLine.SetAllocationCounts(tableAllocCounts);
                    return m_effectMultiColorLine;
                }
                else
                {
                    m_effectMultiColorLine = new ShaderEffectMultiColorLine(this, flags,
                        tableAllocCounts);
                    m_listShaderEffects.Add(m_effectMultiColorLine);
                    return m_effectMultiColorLine;
                }
            }
            else if ((flags & EffectFlags.BlurEffect) == EffectFlags.BlurEffect)
            {
                m_effectFlagCurrent = EffectFlags.BlurEffect;

                // The blur pair differs only in the last constructor argument: true for the
                // instance returned to the caller, false for the one named BlurEffectAlpha. Both
                // get the same flags and allocation table.
                if (m_effectBlurEdgeDetect == null)
                {
                    m_effectBlurEdgeDetect = new ShaderEffectBlur(this, flags, tableAllocCounts, true);
                    m_listShaderEffects.Add(m_effectBlurEdgeDetect);
                }
                if (m_effectBlurMultiplyAlpha == null)
                {
                    m_effectBlurMultiplyAlpha = new ShaderEffectBlur(this, flags, tableAllocCounts, false);
                    m_effectBlurMultiplyAlpha.m_name = "BlurEffectAlpha";
                    m_listShaderEffects.Add(m_effectBlurMultiplyAlpha);
                }
                m_effectBlurEdgeDetect.ClearVariables();
                m_effectBlurEdgeDetect.SetAllocationCounts(tableAllocCounts);
                m_effectBlurMultiplyAlpha.ClearVariables();
                m_effectBlurMultiplyAlpha.SetAllocationCounts(tableAllocCounts);
                // Callers receive only the edge-detect instance; the alpha partner is reachable
                // through its engine field and the shared effect list.
                return m_effectBlurEdgeDetect;
            }
            else if ((flags & EffectFlags.PersistentIntensityEffect) ==
                EffectFlags.PersistentIntensityEffect)
            {
                m_effectFlagCurrent = EffectFlags.PersistentIntensityEffect;

                // Decode is built with true and encode with false; each is registered once, both
                // are reset on every load, and only the encode instance is returned.
                if (m_effectPersistenceIntensityDecode == null)
                {
                    m_effectPersistenceIntensityDecode = new ShaderEffectPersistenceIntensity(this, flags,
                        true, tableAllocCounts);
                    m_effectPersistenceIntensityDecode.m_name = "PersistenceIntensityDecode";
                    m_listShaderEffects.Add(m_effectPersistenceIntensityDecode);
                }
                if (m_effectPersistenceIntensityEncode == null)
                {
                    m_effectPersistenceIntensityEncode = new ShaderEffectPersistenceIntensity(this, flags, 
                        false, tableAllocCounts);
                    m_effectPersistenceIntensityEncode.m_name = "PersistenceIntensityEncode";
                    m_listShaderEffects.Add(m_effectPersistenceIntensityEncode);
                }
                m_effectPersistenceIntensityDecode.ClearVariables();
                m_effectPersistenceIntensityDecode.SetAllocationCounts(tableAllocCounts);
                m_effectPersistenceIntensityEncode.ClearVariables();
                m_effectPersistenceIntensityEncode.SetAllocationCounts(tableAllocCounts);
                return m_effectPersistenceIntensityEncode;
            }

            else return null;
        }
        /// <summary>
        /// Builds a flat silhouette of a 3D bar in 2D as a triangle list centred on centerPoint, in
        /// one colour or, for the cylinder shapes, two tones. Most shapes write hard-coded vertex
        /// sequences into a TextureVector2 array, while Ellipsoid and Simple take Vector2ColorInt
        /// vertices from the triangulation helpers. A shape value with no case leaves both arrays
        /// null.
        /// </summary>
        public override DrawData Make3DBarShape2DDrawData(PointFloat centerPoint, SizeFloat size,
            BarShape3D shape, ColorRD color)
        {
            DrawData11 dd = new DrawData11(this);
            // TriangleList makes every three consecutive vertices one separate triangle, so each
            // hard-coded case writes vertices in groups of three and sizes its array at three
            // times its triangle count.
            dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
            TextureVector2[] tV2s = null;
            Vector2ColorInt[] v2CIs = null;

            // The input colour's ARGB value goes on every vertex; the cylinder cases later replace
            // it with a darker value for their lower triangles.
            int topColor = color.ToArgb();
            int iCount = 0;

            // Box from centre and size: centre (10,20) with size 8 x 10 gives right 14, left 6,
            // top 25, bottom 15. Because left and bottom are found by subtracting the size, a
            // negative size flips the box rather than failing.
            float right = centerPoint.X + size.Width / 2;
            float left = right - size.Width;
            float top = centerPoint.Y + size.Height / 2;
            float bottom = top - size.Height;

            switch (shape)
            {
                case BarShape3D.Beveled:
                    // Six triangles forming a rectangle with all four corners cut off, each cut a
                    // quarter of the width across and a fifth of the height tall. With the example
                    // box, halfW and halfH are 2, leftBevel is 12 (near the right edge),
                    // rightBevel is 8, topBevel is 23 and bottomBevel is 17. The outline is the
                    // octagon (12,15) (14,17) (14,23) (12,25) (8,25) (6,23) (6,17) (8,15).
                    tV2s = new TextureVector2[18];
                    right = centerPoint.X + size.Width / 2;
                    left = right - size.Width;
                    top = centerPoint.Y + size.Height / 2;
                    bottom = top - size.Height;

                    float halfW = size.Width / 4;
                    float halfH = size.Height / 5;

                    float leftBevel = right - halfW;
                    float rightBevel = left + halfW;
                    float topBevel = top - halfH;
                    float bottomBevel = bottom + halfH;

                    // Right cap: two triangles joining the right edge, between the two bevel
                    // heights, to the full-height column at leftBevel.
                    tV2s[iCount++] = new TextureVector2(right, bottomBevel, topColor);
                    tV2s[iCount++] = new TextureVector2(right, topBevel, topColor);
                    tV2s[iCount++] = new TextureVector2(leftBevel, top, topColor);

                    tV2s[iCount++] = new TextureVector2(right, bottomBevel, topColor);
                    tV2s[iCount++] = new TextureVector2(leftBevel, top, topColor);
                    tV2s[iCount++] = new TextureVector2(leftBevel, bottom, topColor);

                    // Centre: two triangles covering the full-height rectangle between rightBevel
                    // and leftBevel.
                    tV2s[iCount++] = new TextureVector2(leftBevel, top, topColor);
                    tV2s[iCount++] = new TextureVector2(rightBevel, top, topColor);
                    tV2s[iCount++] = new TextureVector2(leftBevel, bottom, topColor);

                    tV2s[iCount++] = new TextureVector2(rightBevel, bottom, topColor);
                    tV2s[iCount++] = new TextureVector2(leftBevel, bottom, topColor);
                    tV2s[iCount++] = new TextureVector2(rightBevel, top, topColor);

                    // Left cap, mirroring the right one.
                    tV2s[iCount++] = new TextureVector2(rightBevel, top, topColor);
                    tV2s[iCount++] = new TextureVector2(left, topBevel, topColor);
                    tV2s[iCount++] = new TextureVector2(rightBevel, bottom, topColor);

                    tV2s[iCount++] = new TextureVector2(left, topBevel, topColor);
                    tV2s[iCount++] = new TextureVector2(left, bottomBevel, topColor);
                    tV2s[iCount++] = new TextureVector2(rightBevel, bottom, topColor);
                    break;
                case BarShape3D.Cone:
                    // One triangle with its apex at the smaller Y (centre minus half the height)
                    // and a base at the larger Y spanning half the width; centre (10,20) with size
                    // 8 x 10 gives (10,15), (12,25), (8,25).
                    tV2s = new TextureVector2[3];
                    tV2s[iCount++] = new TextureVector2(centerPoint.X, centerPoint.Y - size.Height / 2, topColor);
                    tV2s[iCount++] = new TextureVector2(centerPoint.X + size.Width / 4, 
                        centerPoint.Y + size.Height / 2, topColor);
                    tV2s[iCount++] = new TextureVector2(centerPoint.X - size.Width / 4, 
                        centerPoint.Y + size.Height / 2, topColor);
                    break;
                case BarShape3D.Cylinder:
                    // Twenty triangles: the first ten, in the input colour, cover the body, and
                    // the last ten, in a darker colour, fill the strip below it. Width steps are a
                    // seventh of the width and height steps a twentieth of the height.
                    tV2s = new TextureVector2[60];

                    // Example: centre (10,20) with size 14 x 20 gives right 17, left 3, top 30,
                    // bottom 10, hW 2 and hH 1, hence rW 15, rWS 13, lW 5, lWS 7, tH 29, tHS 28,
                    // and bH 11 rising one per step to bHSSSS 15.
                    float hW = size.Width / 7;
                    float hH = size.Height / 20;

                    right = centerPoint.X + size.Width / 2;
                    left = right - size.Width;
                    top = centerPoint.Y + size.Height / 2;
                    bottom = top - size.Height;

                    // These locals are declared in this switch section, but all sections of a
                    // switch share one scope, so the RoundedCylinder case assigns and uses the
                    // same variables, and c below as well; moving or renaming them here breaks
                    // that case.
                    float rW = right - hW;
                    float rWS = right - 2 * hW;
                    float lW = left + hW;
                    float lWS = left + 2 * hW;
                    float tH = top - hH;
                    float tHS = top - 2*hH;
                    float tHSS = top - 3*hH;
                    float bH = bottom + hH;
                    float bHS = bottom + 2*hH;
                    float bHSS = bottom + 3*hH;
                    float bHSSS = bottom + 4*hH;
                    float bHSSSS = bottom + 5*hH;

                    // Body: columns step inwards from both outer edges, and both its lower and
                    // upper edges rise towards the middle. With the example, x = 3, 5, 7, 13, 15,
                    // 17 gives a lower edge of 13, 14, 15, 15, 14, 13 and an upper edge of 28, 29,
                    // 30, 30, 29, 28.
                    tV2s[iCount++] = new TextureVector2(right, bHSS, topColor);
                    tV2s[iCount++] = new TextureVector2(right, tHS, topColor);
                    tV2s[iCount++] = new TextureVector2(rW, bHSSS, topColor);

                    tV2s[iCount++] = new TextureVector2(rW, bHSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(right, tHS, topColor);
                    tV2s[iCount++] = new TextureVector2(rW, tH, topColor);

                    tV2s[iCount++] = new TextureVector2(rW, bHSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(rW, tH, topColor);
                    tV2s[iCount++] = new TextureVector2(rWS, bHSSSS, topColor);

                    tV2s[iCount++] = new TextureVector2(rWS, bHSSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(rW, tH, topColor);
                    tV2s[iCount++] = new TextureVector2(rWS, top, topColor);

                    tV2s[iCount++] = new TextureVector2(rWS, bHSSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(rWS, top, topColor);
                    tV2s[iCount++] = new TextureVector2(lWS, bHSSSS, topColor);

                    tV2s[iCount++] = new TextureVector2(lWS, bHSSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(rWS, top, topColor);
                    tV2s[iCount++] = new TextureVector2(lWS, top, topColor);

                    tV2s[iCount++] = new TextureVector2(lWS, bHSSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(lWS, top, topColor);
                    tV2s[iCount++] = new TextureVector2(lW, bHSSS, topColor);

                    tV2s[iCount++] = new TextureVector2(lW, bHSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(lWS, top, topColor);
                    tV2s[iCount++] = new TextureVector2(lW, tH, topColor);

                    tV2s[iCount++] = new TextureVector2(lW, bHSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(lW, tH, topColor);
                    tV2s[iCount++] = new TextureVector2(left, bHSS, topColor);

                    tV2s[iCount++] = new TextureVector2(left, bHSS, topColor);
                    tV2s[iCount++] = new TextureVector2(lW, tH, topColor);
                    tV2s[iCount++] = new TextureVector2(left, tHS, topColor);

                    // Darker shade for the lower part: each channel is cut to three quarters with
                    // integer division and alpha is forced to 255, so a translucent input still
                    // yields an opaque lower part; R 200, G 100, B 7 becomes 150, 75, 5.
                    ColorRD c = new ColorRD(255,
                        (byte)(3 * color.R / 4),
                        (byte)(3 * color.G / 4),
                        (byte)(3 * color.B / 4));

                    topColor = c.ToArgb();

                    // Lower part: runs from the body's lower edge, through a full-width band
                    // between bHS and bHSS, down to an edge that reaches bottom only between rWS
                    // and lWS. With the example it spans y 10 to 15, its lower edge reads 12, 11,
                    // 10, 10, 11, 12 across the columns, and it shares its upper edge with the
                    // body, so no gap opens.
                    tV2s[iCount++] = new TextureVector2(rW, bHSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(rWS, bHSSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(lWS, bHSSSS, topColor);

                    tV2s[iCount++] = new TextureVector2(rW, bHSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(lWS, bHSSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(lW, bHSSS, topColor);

                    tV2s[iCount++] = new TextureVector2(right, bHSS, topColor);
                    tV2s[iCount++] = new TextureVector2(rW, bHSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(lW, bHSSS, topColor);

                    tV2s[iCount++] = new TextureVector2(right, bHSS, topColor);
                    tV2s[iCount++] = new TextureVector2(lW, bHSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(left, bHSS, topColor);

                    tV2s[iCount++] = new TextureVector2(right, bHS, topColor);
                    tV2s[iCount++] = new TextureVector2(right, bHSS, topColor);
                    tV2s[iCount++] = new TextureVector2(left, bHSS, topColor);

                    tV2s[iCount++] = new TextureVector2(right, bHS, topColor);
                    tV2s[iCount++] = new TextureVector2(left, bHSS, topColor);
                    tV2s[iCount++] = new TextureVector2(left, bHS, topColor);

                    tV2s[iCount++] = new TextureVector2(right, bHS, topColor);
                    tV2s[iCount++] = new TextureVector2(left, bHS, topColor);
                    tV2s[iCount++] = new TextureVector2(rW, bH, topColor);

                    tV2s[iCount++] = new TextureVector2(rW, bH, topColor);
                    tV2s[iCount++] = new TextureVector2(left, bHS, topColor);
                    tV2s[iCount++] = new TextureVector2(lW, bH, topColor);

                    tV2s[iCount++] = new TextureVector2(rW, bH, topColor);
                    tV2s[iCount++] = new TextureVector2(lW, bH, topColor);
                    tV2s[iCount++] = new TextureVector2(rWS, bottom, topColor);

                    tV2s[iCount++] = new TextureVector2(rWS, bottom, topColor);
                    tV2s[iCount++] = new TextureVector2(lW, bH, topColor);
                    tV2s[iCount++] = new TextureVector2(lWS, bottom, topColor);

                    break;
                // Vertices come from the circle triangulation helper, with width and height as the
                // two extents and the same colour passed for both colour arguments. This case
                // writes V2CI rather than TV2.
                case BarShape3D.Ellipsoid:
                    v2CIs = TriangulateCircleList(centerPoint, null, true, size.Width, size.Height, 0, 0, 
                        topColor, topColor, GradientFillPoint.Edge);
                    dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
                    break;
                case BarShape3D.Pyramid:
                    // Like Cone but with a full-width base: centre (10,20) with size 8 x 10 gives
                    // (10,15), (14,25), (6,25).
                    tV2s = new TextureVector2[3];
                    tV2s[iCount++] = new TextureVector2(centerPoint.X, centerPoint.Y - size.Height / 2, topColor);
                    tV2s[iCount++] = new TextureVector2(centerPoint.X + size.Width / 2,
                        centerPoint.Y + size.Height / 2, topColor);
                    tV2s[iCount++] = new TextureVector2(centerPoint.X - size.Width / 2,
                        centerPoint.Y + size.Height / 2, topColor);
                    break;
                case BarShape3D.ReversedCone:
                    // The apex moves to the larger Y and the base to the smaller one, with base
                    // vertices listed left then right. This keeps the upright cone's winding:
                    // (10,25), (8,15), (12,15) turns the same way as (10,15), (12,25), (8,25).
                    tV2s = new TextureVector2[3];
                    tV2s[iCount++] = new TextureVector2(centerPoint.X, centerPoint.Y + size.Height / 2, topColor);
                    tV2s[iCount++] = new TextureVector2(centerPoint.X - size.Width / 4, 
                        centerPoint.Y - size.Height / 2, topColor);
                    tV2s[iCount++] = new TextureVector2(centerPoint.X + size.Width / 4,
                        centerPoint.Y - size.Height / 2, topColor);
                    break;
                case BarShape3D.ReversedPyramid:
                    // Full-width version of the reversed cone, with vertices listed in the same
                    // order.
                    tV2s = new TextureVector2[3];
                    tV2s[iCount++] = new TextureVector2(centerPoint.X, centerPoint.Y + size.Height / 2, topColor);
                    tV2s[iCount++] = new TextureVector2(centerPoint.X - size.Width / 2,
                        centerPoint.Y - size.Height / 2, topColor);
                    tV2s[iCount++] = new TextureVector2(centerPoint.X + size.Width / 2,
                        centerPoint.Y - size.Height / 2, topColor);
                    break;
                case BarShape3D.RoundedCylinder:
                    // Same twenty-triangle layout as Cylinder but on a narrower box, two thirds of
                    // the width around the centre, with width steps of a fifteenth of the full
                    // width.
                    tV2s = new TextureVector2[60];

                    float hW1 = size.Width / 15;
                    float hH1 = size.Height / 20;

                    // Example: centre (10,20) with size 30 x 20 gives right 20, left 0, top 30,
                    // bottom 10, hW1 2 and hH1 1, hence rW 18, rWS 16, lW 2, lWS 4.
                    right = centerPoint.X + size.Width / 3;
                    left = centerPoint.X - size.Width / 3;
                    top = centerPoint.Y + size.Height / 2;
                    bottom = top - size.Height;

                    rW = right - hW1;
                    rWS = right - 2 * hW1;
                    lW = left + hW1;
                    lWS = left + 2 * hW1;
                    tH = top - hH1;
                    // The extra 1 lowers only the body's outer top corners, the vertices at right
                    // and left, by one unit beyond two height steps; with the example tHS is 27
                    // rather than 28.
                    tHS = top - 2*hH1 - 1;
                    tHSS = top - 3*hH1;
                    bH = bottom + hH1;
                    bHS = bottom + 2*hH1;
                    bHSS = bottom + 3*hH1;
                    bHSSS = bottom + 4*hH1;
                    bHSSSS = bottom + 5*hH1;
                    tV2s[iCount++] = new TextureVector2(right, bHSS, topColor);
                    tV2s[iCount++] = new TextureVector2(right, tHS, topColor);
                    tV2s[iCount++] = new TextureVector2(rW, bHSSS, topColor);

                    tV2s[iCount++] = new TextureVector2(rW, bHSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(right, tHS, topColor);
                    tV2s[iCount++] = new TextureVector2(rW, tH, topColor);

                    tV2s[iCount++] = new TextureVector2(rW, bHSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(rW, tH, topColor);
                    tV2s[iCount++] = new TextureVector2(rWS, bHSSSS, topColor);

                    tV2s[iCount++] = new TextureVector2(rWS, bHSSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(rW, tH, topColor);
                    tV2s[iCount++] = new TextureVector2(rWS, top, topColor);

                    tV2s[iCount++] = new TextureVector2(rWS, bHSSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(rWS, top, topColor);
                    tV2s[iCount++] = new TextureVector2(lWS, bHSSSS, topColor);

                    tV2s[iCount++] = new TextureVector2(lWS, bHSSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(rWS, top, topColor);
                    tV2s[iCount++] = new TextureVector2(lWS, top, topColor);

                    tV2s[iCount++] = new TextureVector2(lWS, bHSSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(lWS, top, topColor);
                    tV2s[iCount++] = new TextureVector2(lW, bHSSS, topColor);

                    tV2s[iCount++] = new TextureVector2(lW, bHSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(lWS, top, topColor);
                    tV2s[iCount++] = new TextureVector2(lW, tH, topColor);

                    tV2s[iCount++] = new TextureVector2(lW, bHSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(lW, tH, topColor);
                    tV2s[iCount++] = new TextureVector2(left, bHSS, topColor);

                    tV2s[iCount++] = new TextureVector2(left, bHSS, topColor);
                    tV2s[iCount++] = new TextureVector2(lW, tH, topColor);
                    tV2s[iCount++] = new TextureVector2(left, tHS, topColor);

                    c = new ColorRD(255,
                            (byte)(3 * color.R / 4),
                            (byte)(3 * color.G / 4),
                            (byte)(3 * color.B / 4));
                    topColor = c.ToArgb();
                    // Moves only the outer x edges of the darker part one unit inwards, 20 to 19
                    // and 0 to 1 in the example. rW, rWS, lW and lWS were already computed and
                    // stay where they are, and the body above keeps the original edges.
                    right--;
                    left++;
                    tV2s[iCount++] = new TextureVector2(rW, bHSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(rWS, bHSSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(lWS, bHSSSS, topColor);

                    tV2s[iCount++] = new TextureVector2(rW, bHSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(lWS, bHSSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(lW, bHSSS, topColor);

                    tV2s[iCount++] = new TextureVector2(right, bHSS, topColor);
                    tV2s[iCount++] = new TextureVector2(rW, bHSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(lW, bHSSS, topColor);

                    tV2s[iCount++] = new TextureVector2(right, bHSS, topColor);
                    tV2s[iCount++] = new TextureVector2(lW, bHSSS, topColor);
                    tV2s[iCount++] = new TextureVector2(left, bHSS, topColor);

                    tV2s[iCount++] = new TextureVector2(right, bHS, topColor);
                    tV2s[iCount++] = new TextureVector2(right, bHSS, topColor);
                    tV2s[iCount++] = new TextureVector2(left, bHSS, topColor);

                    tV2s[iCount++] = new TextureVector2(right, bHS, topColor);
                    tV2s[iCount++] = new TextureVector2(left, bHSS, topColor);
                    tV2s[iCount++] = new TextureVector2(left, bHS, topColor);

                    tV2s[iCount++] = new TextureVector2(right, bHS, topColor);
                    tV2s[iCount++] = new TextureVector2(left, bHS, topColor);
                    tV2s[iCount++] = new TextureVector2(rW, bH, topColor);

                    tV2s[iCount++] = new TextureVector2(rW, bH, topColor);
                    tV2s[iCount++] = new TextureVector2(left, bHS, topColor);
                    tV2s[iCount++] = new TextureVector2(lW, bH, topColor);

                    tV2s[iCount++] = new TextureVector2(rW, bH, topColor);
                    tV2s[iCount++] = new TextureVector2(lW, bH, topColor);
                    tV2s[iCount++] = new TextureVector2(rWS, bottom, topColor);

                    tV2s[iCount++] = new TextureVector2(rWS, bottom, topColor);
                    tV2s[iCount++] = new TextureVector2(lW, bH, topColor);
                    tV2s[iCount++] = new TextureVector2(lWS, bottom, topColor);

                    break;
                // A plain rectangle from the rectangle helper, with the same colour for both
                // colour arguments, a Solid fill point and no direction; the result goes to V2CI.
                case BarShape3D.Simple:
                    v2CIs = TriangulateRectList(centerPoint, null, true, size.Width, size.Height, 0, 0,
                        topColor, topColor, GradientFillPoint.Solid, Direction.None);
                    break;
            }

            // Each case fills only one of the two arrays and leaves the other null, and a shape
            // with no case leaves both null. Both are assigned so the draw data holds exactly what
            // this call produced before UpdateVertexCountStrideAndSource and UpdateVertexBuffer
            // run on it.
            dd.TV2 = tV2s;
            dd.V2CI = v2CIs;
            dd.UpdateVertexCountStrideAndSource();
            UpdateVertexBuffer(ref dd, false);

            return dd;
        }
    }
}
