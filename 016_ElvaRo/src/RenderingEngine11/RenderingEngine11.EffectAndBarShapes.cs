/*
 * Builds shader effects on request and turns 3D bar shape kinds into flat 2D triangle vertex data.
 * LoadEffect maps a flag combination to one effect family and lazily creates that family's shader
 * effect objects. It adds each new object to m_listShaderEffects once, resets their variables and
 * allocation counts on every call, and returns the one the caller should draw with.
 * Make3DBarShape2DDrawData lays out a triangle list for a bar of given centre, size and colour. It
 * places vertices by hand in a TextureVector2 array or uses the engine's rectangle and circle
 * triangulators, then stores the result on a DrawData11 and uploads it through UpdateVertexBuffer.
 */
using SharpDX;
using SharpDX.Direct3D;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.Shaders11;

namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        #region Public Methods
        /// <summary>
        /// Returns the effect for the first family whose bits are all present in flags, checked in
        /// the order Basic, Intensity2D, MultiColorLine, Blur, PersistentIntensity. Repeated calls
        /// reuse the effect objects held in fields instead of building new ones, so callers share
        /// one instance per family.
        /// </summary>
        public override object LoadEffect(EffectFlags flags, params int[] tableAllocCounts)
        {
            // The default table gives the expected length of the allocation count array for these
            // flags.
            int[] defaultAllocCounts = DefaultMacroValues(flags);
            // Only a non-null array of the wrong length is replaced. A null array passes through
            // unchanged and reaches the constructors and SetAllocationCounts as null.
            if (tableAllocCounts != null && tableAllocCounts.Length != defaultAllocCounts.Length)
            {
                tableAllocCounts = defaultAllocCounts;
            }
            // These macro values feed only the two basic effects below; the other families take
            // their own arguments.
            int[] defaultMacroValues = ShaderEffectBasic.DefaultMacroValues;
            // Slot 3 gets the engine's circle sector count. It is written into the array the
            // property returns, before either basic effect is built.
            defaultMacroValues[3] = m_iCircleSectorsCount;
            // Exact equality, so BasicEffectPhong folds into the plain basic path only when it is
            // the whole flag value. Combined with other bits it is left as is and tested by the
            // bitmask checks below.
            if (flags == EffectFlags.BasicEffectPhong)
            {
                flags = EffectFlags.BasicEffect;
            }
            // Basic flag has everything to do with both 2D and 3D rendering
            if ((flags & EffectFlags.BasicEffect) == EffectFlags.BasicEffect)
            {
                // m_effectFlagCurrent records which family was chosen. It is set only inside a
                // matching branch, so a call that returns null leaves the previous value in place.
                m_effectFlagCurrent = EffectFlags.BasicEffect;
                if (m_effectBasic == null)
                {
                    // Both basic effects take the same flags and macro values; the final boolean
                    // is the only difference between them.
                    m_effectBasic = new ShaderEffectBasic(this, flags, defaultMacroValues, false);
                    m_listShaderEffects.Add(m_effectBasic);
                }
                if (m_effectBasicSolidColor == null)
                {
                    // The second basic effect is renamed so the two entries in m_listShaderEffects
                    // can be told apart by name.
                    m_effectBasicSolidColor = new ShaderEffectBasic(this, flags, defaultMacroValues, true);
                    m_effectBasicSolidColor.m_name = "ShaderEffectBasicSolidColor";
                    m_listShaderEffects.Add(m_effectBasicSolidColor);
                }
                // Variables and allocation counts are reset on every call, including right after
                // creation. A reused effect therefore starts each load from an empty state with
                // the counts of this call.
                m_effectBasic.ClearVariables();
                m_effectBasicSolidColor.ClearVariables();
                m_effectBasic.SetAllocationCounts(tableAllocCounts);
                m_effectBasicSolidColor.SetAllocationCounts(tableAllocCounts);
                // Only the first of the pair is returned; the solid colour variant stays reachable
                // through its field.
                return m_effectBasic;
            }
            // Effect flags have to do with FILL intensity
            if ((flags & EffectFlags.IntensityEffect2D) == EffectFlags.IntensityEffect2D)
            {
                // This branch runs only when no BasicEffect bits are fully present, since the
                // basic check returns first.
                m_effectFlagCurrent = EffectFlags.IntensityEffect2D;
                if (m_effectIntensity != null)
                {
                    // A reused intensity effect is reset the same way as the basic pair.
                    m_effectIntensity.ClearVariables();
                    m_effectIntensity.SetAllocationCounts(tableAllocCounts);
                    return m_effectIntensity;
                }
                // On first creation the counts go straight to the constructor, and ClearVariables
                // is not called on this path.
                m_effectIntensity = new ShaderEffectIntensity2D(this, flags, tableAllocCounts);
                m_listShaderEffects.Add(m_effectIntensity);
                return m_effectIntensity;
            }
            else if ((flags & EffectFlags.MultiColorLineEffect) == EffectFlags.MultiColorLineEffect)
            {
                // Same reuse-or-create pattern as the intensity branch, with a single effect for
                // this family.
                m_effectFlagCurrent = EffectFlags.MultiColorLineEffect;
                if (m_effectMultiColorLine != null)
                {
                    m_effectMultiColorLine.ClearVariables();
                    m_effectMultiColorLine.SetAllocationCounts(tableAllocCounts);
                    return m_effectMultiColorLine;
                }
                m_effectMultiColorLine = new ShaderEffectMultiColorLine(this, flags, tableAllocCounts);
                m_listShaderEffects.Add(m_effectMultiColorLine);
                return m_effectMultiColorLine;
            }
            else if ((flags & EffectFlags.BlurEffect) == EffectFlags.BlurEffect)
            {
                // The blur family holds two effects built from the same arguments. The final
                // constructor flag separates the edge detect variant (true) from the alpha
                // multiply variant (false).
                m_effectFlagCurrent = EffectFlags.BlurEffect;
                if (m_effectBlurEdgeDetect == null)
                {
                    m_effectBlurEdgeDetect = new ShaderEffectBlur(this, flags, tableAllocCounts, true);
                    m_listShaderEffects.Add(m_effectBlurEdgeDetect);
                }
                if (m_effectBlurMultiplyAlpha == null)
                {
                    m_effectBlurMultiplyAlpha = new ShaderEffectBlur(this, flags, tableAllocCounts, false);
                    // Renamed so the two blur entries in m_listShaderEffects carry different
                    // names.
                    m_effectBlurMultiplyAlpha.m_name = "BlurEffectAlpha";
                    m_listShaderEffects.Add(m_effectBlurMultiplyAlpha);
                }
                // Both blur effects are reset even though only one is returned, keeping them
                // consistent for callers that use the other through its field.
                m_effectBlurEdgeDetect.ClearVariables();
                m_effectBlurEdgeDetect.SetAllocationCounts(tableAllocCounts);
                m_effectBlurMultiplyAlpha.ClearVariables();
                m_effectBlurMultiplyAlpha.SetAllocationCounts(tableAllocCounts);
                // The edge detect variant is what callers receive from this overload.
                return m_effectBlurEdgeDetect;
            }
            else if ((flags & EffectFlags.PersistentIntensityEffect) == EffectFlags.PersistentIntensityEffect)
            {
                // The persistence family also holds a pair, told apart by the boolean third
                // constructor argument: decode is built with true, encode with false.
                m_effectFlagCurrent = EffectFlags.PersistentIntensityEffect;
                if (m_effectPersistenceIntensityDecode == null)
                {
                    m_effectPersistenceIntensityDecode = new ShaderEffectPersistenceIntensity(this, flags, true, tableAllocCounts);
                    m_effectPersistenceIntensityDecode.m_name = "PersistenceIntensityDecode";
                    m_listShaderEffects.Add(m_effectPersistenceIntensityDecode);
                }
                if (m_effectPersistenceIntensityEncode == null)
                {
                    m_effectPersistenceIntensityEncode = new ShaderEffectPersistenceIntensity(this, flags, false, tableAllocCounts);
                    m_effectPersistenceIntensityEncode.m_name = "PersistenceIntensityEncode";
                    m_listShaderEffects.Add(m_effectPersistenceIntensityEncode);
                }
                // Both are reset on every call, whichever was created just now.
                m_effectPersistenceIntensityDecode.ClearVariables();
                m_effectPersistenceIntensityDecode.SetAllocationCounts(tableAllocCounts);
                m_effectPersistenceIntensityEncode.ClearVariables();
                m_effectPersistenceIntensityEncode.SetAllocationCounts(tableAllocCounts);
                // Unlike the other pairs, the second effect built, encode, is the one returned.
                return m_effectPersistenceIntensityEncode;
            }
            // Reached when flags contain none of the five families in full, for example zero; no
            // effect is created or reset.
            return null;
        }

        /// <summary>
        /// Builds an uploaded triangle list for one bar glyph. The TextureVector2 shapes are laid
        /// out in at most four vertical bands, with the shape's extent measured from centerPoint.
        /// Each case fills exactly one of the two vertex arrays, and a shape value outside the
        /// cases leaves both null.
        /// </summary>
        public override ElvaRo.RenderingEngine.DrawData Make3DBarShape2DDrawData(
            PointFloat centerPoint, SizeFloat size,
            BarShape3D shape, ColorRD color)
        {
            DrawData11 dd = new DrawData11(this);
            // Every case emits separate triangles, three vertices each, so the hand-built arrays
            // hold 3, 18 or 60 entries.
            dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
            // Hand-placed shapes use v2; the two shapes built by the triangulators use v2CI.
            TextureVector2[] v2 = null;
            Vector2ColorInt[] v2CI = null;
            // Packed once here and reused for every vertex until the cylinder cases darken it.
            int colorARGB = color.ToArgb();
            int index = 0;
            // left is the larger x and right the smaller, top the larger y and bottom the smaller.
            // For centre (100,50) and size (40,20): left 120, right 80, top 60, bottom 40.
            float left = centerPoint.X + size.Width / 2;
            float right = left - size.Width;
            float top = centerPoint.Y + size.Height / 2;
            float bottom = top - size.Height;
            switch (shape)
            {
                case BarShape3D.Beveled:
                    {
                        // Six triangles form a rectangle with all four corners cut diagonally, an
                        // octagon. Each triangle in this list keeps the same winding.
                        v2 = new TextureVector2[18];
                        left = centerPoint.X + size.Width / 2;
                        right = left - size.Width;
                        top = centerPoint.Y + size.Height / 2;
                        bottom = top - size.Height;
                        // Each corner cut spans a quarter of the width and a fifth of the height.
                        // With the example above: perW 10, perH 4, centerX 110, leftX 90, centerY
                        // 56, topY 44.
                        float perW = size.Width / 4;
                        float perH = size.Height / 5;
                        float centerX = left - perW;
                        float leftX = right + perW;
                        float centerY = top - perH;
                        float topY = bottom + perH;
                        // First two triangles: the quad from the left edge (x from topY to
                        // centerY) out to the full-height column at centerX, cutting the two
                        // corners on that side.
                        v2[index++] = new TextureVector2(left, topY, colorARGB);
                        v2[index++] = new TextureVector2(left, centerY, colorARGB);
                        v2[index++] = new TextureVector2(centerX, top, colorARGB);
                        v2[index++] = new TextureVector2(left, topY, colorARGB);
                        v2[index++] = new TextureVector2(centerX, top, colorARGB);
                        v2[index++] = new TextureVector2(centerX, bottom, colorARGB);
                        // Middle two triangles: the full-height rectangle between centerX and
                        // leftX, x 110 down to 90 in the example.
                        v2[index++] = new TextureVector2(centerX, top, colorARGB);
                        v2[index++] = new TextureVector2(leftX, top, colorARGB);
                        v2[index++] = new TextureVector2(centerX, bottom, colorARGB);
                        v2[index++] = new TextureVector2(leftX, bottom, colorARGB);
                        v2[index++] = new TextureVector2(centerX, bottom, colorARGB);
                        v2[index++] = new TextureVector2(leftX, top, colorARGB);
                        // Last two triangles mirror the first pair on the right edge.
                        v2[index++] = new TextureVector2(leftX, top, colorARGB);
                        v2[index++] = new TextureVector2(right, centerY, colorARGB);
                        v2[index++] = new TextureVector2(leftX, bottom, colorARGB);
                        v2[index++] = new TextureVector2(right, centerY, colorARGB);
                        v2[index++] = new TextureVector2(right, topY, colorARGB);
                        v2[index++] = new TextureVector2(leftX, bottom, colorARGB);
                        break;
                    }
                case BarShape3D.Cone:
                    {
                        // A triangle with its apex at the lower y and a base half the bar width at
                        // the higher y. For centre (100,50), size (40,20): apex (100,40), base
                        // from 90 to 110 at y 60.
                        v2 = new TextureVector2[3];
                        v2[index++] = new TextureVector2(centerPoint.X, centerPoint.Y - size.Height / 2, colorARGB);
                        v2[index++] = new TextureVector2(centerPoint.X + size.Width / 4, centerPoint.Y + size.Height / 2, colorARGB);
                        v2[index++] = new TextureVector2(centerPoint.X - size.Width / 4, centerPoint.Y + size.Height / 2, colorARGB);
                        break;
                    }
                case BarShape3D.Cylinder:
                    {
                        // Twenty triangles: ten in the full colour for the body, then ten in a
                        // darker shade for the end cap at the low-y end. The array size of 60
                        // matches exactly.
                        v2 = new TextureVector2[60];
                        // The width is split into sevenths and the height into twentieths. For
                        // centre (100,50), size (70,40): stepW 10, stepH 2, x columns
                        // 135,125,115,85,75,65, lower curve y 36,38,40,40,38,36, upper curve y
                        // 66,68,70,70,68,66.
                        float stepW = size.Width / 7;
                        float stepH = size.Height / 20;
                        left = centerPoint.X + size.Width / 2;
                        right = left - size.Width;
                        top = centerPoint.Y + size.Height / 2;
                        bottom = top - size.Height;
                        float leftX = left - stepW;
                        float leftXX = left - 2 * stepW;
                        float rightX = right + stepW;
                        float rightXX = right + 2 * stepW;
                        float leftY = top - stepH;
                        float leftYY = top - 2 * stepH;
                        float topY = bottom + stepH;
                        float topYY = bottom + 2 * stepH;
                        float topYYY = bottom + 3 * stepH;
                        float topYYYY = bottom + 4 * stepH;
                        float topYYYYY = bottom + 5 * stepH;
                        // Body: ten triangles, two per column strip from the left edge to the
                        // right edge. Each strip runs from the lower curve up to the upper curve,
                        // so both ends of the band bow at the middle columns.
                        v2[index++] = new TextureVector2(left, topYYY, colorARGB);
                        v2[index++] = new TextureVector2(left, leftYY, colorARGB);
                        v2[index++] = new TextureVector2(leftX, topYYYY, colorARGB);
                        v2[index++] = new TextureVector2(leftX, topYYYY, colorARGB);
                        v2[index++] = new TextureVector2(left, leftYY, colorARGB);
                        v2[index++] = new TextureVector2(leftX, leftY, colorARGB);
                        v2[index++] = new TextureVector2(leftX, topYYYY, colorARGB);
                        v2[index++] = new TextureVector2(leftX, leftY, colorARGB);
                        v2[index++] = new TextureVector2(leftXX, topYYYYY, colorARGB);
                        v2[index++] = new TextureVector2(leftXX, topYYYYY, colorARGB);
                        v2[index++] = new TextureVector2(leftX, leftY, colorARGB);
                        v2[index++] = new TextureVector2(leftXX, top, colorARGB);
                        v2[index++] = new TextureVector2(leftXX, topYYYYY, colorARGB);
                        v2[index++] = new TextureVector2(leftXX, top, colorARGB);
                        v2[index++] = new TextureVector2(rightXX, topYYYYY, colorARGB);
                        v2[index++] = new TextureVector2(rightXX, topYYYYY, colorARGB);
                        v2[index++] = new TextureVector2(leftXX, top, colorARGB);
                        v2[index++] = new TextureVector2(rightXX, top, colorARGB);
                        v2[index++] = new TextureVector2(rightXX, topYYYYY, colorARGB);
                        v2[index++] = new TextureVector2(rightXX, top, colorARGB);
                        v2[index++] = new TextureVector2(rightX, topYYYY, colorARGB);
                        v2[index++] = new TextureVector2(rightX, topYYYY, colorARGB);
                        v2[index++] = new TextureVector2(rightXX, top, colorARGB);
                        v2[index++] = new TextureVector2(rightX, leftY, colorARGB);
                        v2[index++] = new TextureVector2(rightX, topYYYY, colorARGB);
                        v2[index++] = new TextureVector2(rightX, leftY, colorARGB);
                        v2[index++] = new TextureVector2(right, topYYY, colorARGB);
                        v2[index++] = new TextureVector2(right, topYYY, colorARGB);
                        v2[index++] = new TextureVector2(rightX, leftY, colorARGB);
                        v2[index++] = new TextureVector2(right, leftYY, colorARGB);
                        // Darkens the cap to three quarters of each channel with integer division
                        // (200 becomes 150, 255 becomes 191). Alpha is forced to 255, so the cap
                        // ignores the input alpha.
                        color = new ColorRD(255, ((byte)(3 * color.R / 4)), ((byte)(3 * color.G / 4)), ((byte)(3 * color.B / 4)));
                        colorARGB = color.ToArgb();
                        // Cap: its upper half rises to bottom + 5*stepH at the middle columns and
                        // its lower half drops to bottom there, giving a ten-sided shape from y 30
                        // to 40 in the example.
                        v2[index++] = new TextureVector2(leftX, topYYYY, colorARGB);
                        v2[index++] = new TextureVector2(leftXX, topYYYYY, colorARGB);
                        v2[index++] = new TextureVector2(rightXX, topYYYYY, colorARGB);
                        v2[index++] = new TextureVector2(leftX, topYYYY, colorARGB);
                        v2[index++] = new TextureVector2(rightXX, topYYYYY, colorARGB);
                        v2[index++] = new TextureVector2(rightX, topYYYY, colorARGB);
                        v2[index++] = new TextureVector2(left, topYYY, colorARGB);
                        v2[index++] = new TextureVector2(leftX, topYYYY, colorARGB);
                        v2[index++] = new TextureVector2(rightX, topYYYY, colorARGB);
                        v2[index++] = new TextureVector2(left, topYYY, colorARGB);
                        v2[index++] = new TextureVector2(rightX, topYYYY, colorARGB);
                        v2[index++] = new TextureVector2(right, topYYY, colorARGB);
                        v2[index++] = new TextureVector2(left, topYY, colorARGB);
                        v2[index++] = new TextureVector2(left, topYYY, colorARGB);
                        v2[index++] = new TextureVector2(right, topYYY, colorARGB);
                        v2[index++] = new TextureVector2(left, topYY, colorARGB);
                        v2[index++] = new TextureVector2(right, topYYY, colorARGB);
                        v2[index++] = new TextureVector2(right, topYY, colorARGB);
                        v2[index++] = new TextureVector2(left, topYY, colorARGB);
                        v2[index++] = new TextureVector2(right, topYY, colorARGB);
                        v2[index++] = new TextureVector2(leftX, topY, colorARGB);
                        v2[index++] = new TextureVector2(leftX, topY, colorARGB);
                        v2[index++] = new TextureVector2(right, topYY, colorARGB);
                        v2[index++] = new TextureVector2(rightX, topY, colorARGB);
                        v2[index++] = new TextureVector2(leftX, topY, colorARGB);
                        v2[index++] = new TextureVector2(rightX, topY, colorARGB);
                        v2[index++] = new TextureVector2(leftXX, bottom, colorARGB);
                        v2[index++] = new TextureVector2(leftXX, bottom, colorARGB);
                        v2[index++] = new TextureVector2(rightX, topY, colorARGB);
                        v2[index++] = new TextureVector2(rightXX, bottom, colorARGB);
                        break;
                    }
                case BarShape3D.Ellipsoid:
                    {
                        // Delegates to the circle triangulator with the bar's full width and
                        // height and the same colour as both colour arguments. The result lands in
                        // v2CI, not v2.
                        v2CI = TriangulateCircleList(centerPoint, null, true, size.Width, size.Height, 0, 0, colorARGB, colorARGB, GradientFillPoint.Edge);
                        dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
                        break;
                    }
                case BarShape3D.Pyramid:
                    {
                        // Same layout as the cone but the base spans the full width: for size 40
                        // wide at centre x 100, from 80 to 120.
                        v2 = new TextureVector2[3];
                        v2[index++] = new TextureVector2(centerPoint.X, centerPoint.Y - size.Height / 2, colorARGB);
                        v2[index++] = new TextureVector2(centerPoint.X + size.Width / 2, centerPoint.Y + size.Height / 2, colorARGB);
                        v2[index++] = new TextureVector2(centerPoint.X - size.Width / 2, centerPoint.Y + size.Height / 2, colorARGB);
                        break;
                    }
                case BarShape3D.ReversedCone:
                    {
                        v2 = new TextureVector2[3];
                        // Flips the cone vertically: apex at the higher y, base at the lower y.
                        // Swapping the two base vertices keeps the triangle's winding the same as
                        // the unflipped cone.
                        v2[index++] = new TextureVector2(centerPoint.X, centerPoint.Y + size.Height / 2, colorARGB);
                        v2[index++] = new TextureVector2(centerPoint.X - size.Width / 4, centerPoint.Y - size.Height / 2, colorARGB);
                        v2[index++] = new TextureVector2(centerPoint.X + size.Width / 4, centerPoint.Y - size.Height / 2, colorARGB);
                        break;
                    }
                case BarShape3D.ReversedPyramid:
                    {
                        v2 = new TextureVector2[3];
                        // Vertical flip of the pyramid, with the base vertices swapped for the
                        // same reason.
                        v2[index++] = new TextureVector2(centerPoint.X, centerPoint.Y + size.Height / 2, colorARGB);
                        v2[index++] = new TextureVector2(centerPoint.X - size.Width / 2, centerPoint.Y - size.Height / 2, colorARGB);
                        v2[index++] = new TextureVector2(centerPoint.X + size.Width / 2, centerPoint.Y - size.Height / 2, colorARGB);
                        break;
                    }
                case BarShape3D.RoundedCylinder:
                    {
                        // Same sixty-vertex layout as the plain cylinder, but narrower and with
                        // finer horizontal steps.
                        v2 = new TextureVector2[60];
                        // The bar spans only two thirds of the width and steps use fifteenths. For
                        // centre (100,50), size (60,40): left 120, right 80, stepW 4, columns
                        // 120,116,112,88,84,80.
                        float stepW = size.Width / 15;
                        float stepH = size.Height / 20;
                        left = centerPoint.X + size.Width / 3;
                        right = centerPoint.X - size.Width / 3;
                        top = centerPoint.Y + size.Height / 2;
                        bottom = top - size.Height;
                        float leftX = left - stepW;
                        float leftXX = left - 2 * stepW;
                        float rightX = right + stepW;
                        float rightXX = right + 2 * stepW;
                        float leftY = top - stepH;
                        // The outer columns' upper corner sits one extra unit lower than in the
                        // plain cylinder: top - 2*stepH - 1, which is 65 instead of 66 in the
                        // example.
                        float leftYY = top - 2 * stepH - 1;
                        float topY = bottom + stepH;
                        float topYY = bottom + 2 * stepH;
                        float topYYY = bottom + 3 * stepH;
                        float topYYYY = bottom + 4 * stepH;
                        float topYYYYY = bottom + 5 * stepH;
                        v2[index++] = new TextureVector2(left, topYYY, colorARGB);
                        v2[index++] = new TextureVector2(left, leftYY, colorARGB);
                        v2[index++] = new TextureVector2(leftX, topYYYY, colorARGB);
                        v2[index++] = new TextureVector2(leftX, topYYYY, colorARGB);
                        v2[index++] = new TextureVector2(left, leftYY, colorARGB);
                        v2[index++] = new TextureVector2(leftX, leftY, colorARGB);
                        v2[index++] = new TextureVector2(leftX, topYYYY, colorARGB);
                        v2[index++] = new TextureVector2(leftX, leftY, colorARGB);
                        v2[index++] = new TextureVector2(leftXX, topYYYYY, colorARGB);
                        v2[index++] = new TextureVector2(leftXX, topYYYYY, colorARGB);
                        v2[index++] = new TextureVector2(leftX, leftY, colorARGB);
                        v2[index++] = new TextureVector2(leftXX, top, colorARGB);
                        v2[index++] = new TextureVector2(leftXX, topYYYYY, colorARGB);
                        v2[index++] = new TextureVector2(leftXX, top, colorARGB);
                        v2[index++] = new TextureVector2(rightXX, topYYYYY, colorARGB);
                        v2[index++] = new TextureVector2(rightXX, topYYYYY, colorARGB);
                        v2[index++] = new TextureVector2(leftXX, top, colorARGB);
                        v2[index++] = new TextureVector2(rightXX, top, colorARGB);
                        v2[index++] = new TextureVector2(rightXX, topYYYYY, colorARGB);
                        v2[index++] = new TextureVector2(rightXX, top, colorARGB);
                        v2[index++] = new TextureVector2(rightX, topYYYY, colorARGB);
                        v2[index++] = new TextureVector2(rightX, topYYYY, colorARGB);
                        v2[index++] = new TextureVector2(rightXX, top, colorARGB);
                        v2[index++] = new TextureVector2(rightX, leftY, colorARGB);
                        v2[index++] = new TextureVector2(rightX, topYYYY, colorARGB);
                        v2[index++] = new TextureVector2(rightX, leftY, colorARGB);
                        v2[index++] = new TextureVector2(right, topYYY, colorARGB);
                        v2[index++] = new TextureVector2(right, topYYY, colorARGB);
                        v2[index++] = new TextureVector2(rightX, leftY, colorARGB);
                        v2[index++] = new TextureVector2(right, leftYY, colorARGB);
                        color = new ColorRD(255, ((byte)(3 * color.R / 4)), ((byte)(3 * color.G / 4)), ((byte)(3 * color.B / 4)));
                        colorARGB = color.ToArgb();
                        // The cap's outermost vertices move one unit inward (120 to 119 and 80 to
                        // 81 in the example), while the body keeps its full edges.
                        left--;
                        right++;
                        v2[index++] = new TextureVector2(leftX, topYYYY, colorARGB);
                        v2[index++] = new TextureVector2(leftXX, topYYYYY, colorARGB);
                        v2[index++] = new TextureVector2(rightXX, topYYYYY, colorARGB);
                        v2[index++] = new TextureVector2(leftX, topYYYY, colorARGB);
                        v2[index++] = new TextureVector2(rightXX, topYYYYY, colorARGB);
                        v2[index++] = new TextureVector2(rightX, topYYYY, colorARGB);
                        v2[index++] = new TextureVector2(left, topYYY, colorARGB);
                        v2[index++] = new TextureVector2(leftX, topYYYY, colorARGB);
                        v2[index++] = new TextureVector2(rightX, topYYYY, colorARGB);
                        v2[index++] = new TextureVector2(left, topYYY, colorARGB);
                        v2[index++] = new TextureVector2(rightX, topYYYY, colorARGB);
                        v2[index++] = new TextureVector2(right, topYYY, colorARGB);
                        v2[index++] = new TextureVector2(left, topYY, colorARGB);
                        v2[index++] = new TextureVector2(left, topYYY, colorARGB);
                        v2[index++] = new TextureVector2(right, topYYY, colorARGB);
                        v2[index++] = new TextureVector2(left, topYY, colorARGB);
                        v2[index++] = new TextureVector2(right, topYYY, colorARGB);
                        v2[index++] = new TextureVector2(right, topYY, colorARGB);
                        v2[index++] = new TextureVector2(left, topYY, colorARGB);
                        v2[index++] = new TextureVector2(right, topYY, colorARGB);
                        v2[index++] = new TextureVector2(leftX, topY, colorARGB);
                        v2[index++] = new TextureVector2(leftX, topY, colorARGB);
                        v2[index++] = new TextureVector2(right, topYY, colorARGB);
                        v2[index++] = new TextureVector2(rightX, topY, colorARGB);
                        v2[index++] = new TextureVector2(leftX, topY, colorARGB);
                        v2[index++] = new TextureVector2(rightX, topY, colorARGB);
                        v2[index++] = new TextureVector2(leftXX, bottom, colorARGB);
                        v2[index++] = new TextureVector2(leftXX, bottom, colorARGB);
                        v2[index++] = new TextureVector2(rightX, topY, colorARGB);
                        v2[index++] = new TextureVector2(rightXX, bottom, colorARGB);
                        break;
                    }
                case BarShape3D.Simple:
                    {
                        // Delegates to the rectangle triangulator as one solid fill over the full
                        // size. Like the ellipsoid case, the output goes to v2CI.
                        v2CI = TriangulateRectList(centerPoint, null, true, size.Width, size.Height, 0, 0, colorARGB, colorARGB, GradientFillPoint.Solid, Direction.None);
                        break;
                    }
            }
            // Both fields are always assigned, so the DrawData11 holds the array this shape
            // produced and null for the other.
            dd.TV2 = v2;
            dd.V2CI = v2CI;
            // Called only after both array fields are assigned, so it sees the final vertex set
            // before the buffer update.
            dd.UpdateVertexCountStrideAndSource();
            UpdateVertexBuffer(ref dd);
            return dd;
        }
        #endregion
    }
}
