/*
 * Turns point lists into Direct3D 9 vertex data for marker shapes, and also loads effects and
 * builds thick polylines. MakeShapeListDrawData reuses or creates a DrawDataDirectX and picks one
 * of three outputs: textured quads, single-vertex dots, or line or triangle lists chosen by shape.
 * For bordered rectangles, circles and triangles it triangulates one template at the origin with
 * placeholder colours. CombineShapeVerticesWithOffsetAndColors then copies that template to every
 * point and fills in the real colours. EffectFromResource and MakeBasicEffectMacros prepare
 * effects from embedded resources, and the two TriangulatePolyLineThin overloads give each
 * polyline segment two triangles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;

using System.Reflection;
using ShaderFlags = SharpDX.D3DCompiler.ShaderFlags;







namespace ElvaRo.RenderingEngine9
{
    internal partial class RenderingEngine9 : RenderingEngineBase
    {
        /// <summary>
        /// The result always comes back through ref_dd. Existing DirectX draw data is refilled in
        /// place, so its texture reference can be kept. Any other kind is replaced by a new
        /// instance. An empty point list leaves no draw data.
        /// </summary>
        public override void MakeShapeListDrawData(
            ref DrawData ref_dd, 
            PointFloat[] centerPoints, 
            PointShapeData psd, 
            bool allowDotData, 
            bool forceDotData, 
            Int32[] colorInts = null,
            WPF.BindableCharting.PointColoringTarget colorsSelector = WPF.BindableCharting.PointColoringTarget.Off)
        {
            // With no points there is nothing to draw, so the old draw data goes to
            // DrawData.DisposeAndNull and the method returns before anything is allocated.
            if ((centerPoints == null) || (centerPoints.Length < 1))
            {
                DrawData.DisposeAndNull(ref ref_dd);
                return;
            }
            
            // Copies the style fields into locals. Only these copies are read below, and psd is
            // not read again.
            Shape shape=psd.shape; 
            int textureID=psd.textureID;
            bool antialiasing=psd.antialiasing;
            float width=psd.width;
            float height=psd.height;
            float angle=psd.angle;
            float borderWidth=psd.borderWidth;
            int color1=psd.color1;
            int color2=psd.color2;
            int color3=psd.color3;
            int colorBitmapTint=psd.colorBitmapTint;
            int colorBorder=psd.colorBorder;
            GradientFillPoint gradientFillPoint=psd.gradientFillPoint;
            Direction gradientDirection=psd.gradientDirection;

            float bodyThickness=psd.bodyThickness;
            
            // Set only by the hollow cursor branches. It lets the per-point Color1 recolouring run
            // after those shapes are built from the single colour1.
            bool bHollowShape=false;



            // Every colour starts from the single value in psd. The selector below may replace one
            // of the four with the per-point colorInts, which the triangulators index by point.
            ArgbColorArray aiColor1=(ArgbColorArray)color1;
            ArgbColorArray aiColor2=(ArgbColorArray)color2;
            ArgbColorArray aiColor3=(ArgbColorArray)color3;
            ArgbColorArray aiColorBorder=(ArgbColorArray)colorBorder;
            // Per-point colours are used only when a target is chosen and colorInts has entries. A
            // selector value that no case matches changes nothing.
            if ((colorsSelector != WPF.BindableCharting.PointColoringTarget.Off) && (colorInts != null) && (colorInts.Length > 0))
            {
                switch (colorsSelector)
                {
                    case WPF.BindableCharting.PointColoringTarget.Color1:
                        aiColor1 = (ArgbColorArray)colorInts;
                        break;
                    case WPF.BindableCharting.PointColoringTarget.Color2:
                        aiColor2 = (ArgbColorArray)colorInts;
                        break;
                    case WPF.BindableCharting.PointColoringTarget.Color3:
                        aiColor3 = (ArgbColorArray)colorInts;
                        break;
                    case WPF.BindableCharting.PointColoringTarget.BorderColor:
                        aiColorBorder = (ArgbColorArray)colorInts;
                        break;
                }
            }











            // Reusing the incoming DrawDataDirectX keeps its TextureID, so the texture branch can
            // tell whether the texture has changed.
            DrawDataDirectX dd = null;
            if (ref_dd is DrawDataDirectX)
            {
                dd = (DrawDataDirectX)ref_dd;
            }
            else
            {
                dd = new DrawDataDirectX(this);
                ref_dd = dd;
            }
            // The lookup may give null. The branches below then pass null on to the triangulators
            // or skip the texture assignment.
            TextureUV tx = (m_TextureUVContainer.GetItem(textureID) as TextureUV);
            // Bitmap markers are textured rectangles tinted with colorBitmapTint. The vertices are
            // rebuilt on every call even when no texture is found.
            if (shape == Shape.Bitmap)
            {
                dd.Type = DrawDataType.TexturedTriangleListPrimitives;
                dd.TextureVertices = TriangulateTexturedRectList(centerPoints, width, height, borderWidth, angle, colorBitmapTint);
                // The texture is attached only when both the container item and its m_texture
                // exist. Otherwise dd keeps whatever texture it had.
                if ((tx != null) && (tx.m_texture != null))
                {
                    // When the ID changes, the old ID is released in the container before the new
                    // one gets one extra reference, so each draw data holds one reference to its
                    // current texture. When the ID is unchanged, nothing is counted again.
                    if (dd.TextureID != textureID)
                    {
                        m_TextureUVContainer.DisposeItem(dd.TextureID);
                        dd.TextureID = textureID;
                        tx.ID = textureID;
                        m_TextureUVContainer.AddRef(textureID, 1);
                    }
                    dd.Texture = tx;
                }
            }
            else
            {
                int iCenterPointCount = centerPoints.Length;
                // Dots are used for borderless markers no larger than one unit when the caller
                // allows them, or always when forced. For example, width 1, height 0.5, border 0
                // and allowDotData true give dots, while width 2 does not.
                if (((borderWidth <= 0) && (width <= 1) && (height <= 1) && allowDotData) || forceDotData)
                {
                    dd.Type = DrawDataType.Dots;
                    // Each dot is one vertex at the centre point, coloured with aiColor1 for that
                    // point.
                    FastColored2DVertexDirectX[] aDots = new FastColored2DVertexDirectX[iCenterPointCount];
                    for (int i = 0; i < iCenterPointCount; i++)
                    {
                        aDots[i].Color = aiColor1[i];
                        aDots[i].X = centerPoints[i].X;
                        aDots[i].Y = centerPoints[i].Y;
                    }
                    // Devices without fast-vertex support get the same data converted to the
                    // general vertex format. The same choice is made again for shape vertices
                    // below.
                    if (m_bFastVerticesSupported)
                    {
                        dd.FastPrimitiveVertices = aDots;
                    }
                    else
                    {
                        dd.PrimitiveVertices = ConvertFastVerticesToVertices(aDots);
                    }
                }
                else
                {
                    // The type set here is provisional. After the vertices are built, it is
                    // overwritten by the Shape comparison near the end.
                    DrawDataType dt = DrawDataType.TriangleListPrimitives;
                    FastColored2DVertexDirectX[] aShapeVertices = null;
                    // The outer size adds the border on both sides. For example, width 10 with
                    // borderWidth 2 gives width2 14, and the fill keeps width 10.
                    float height2 = height + 2 * borderWidth;
                    float width2 = width + 2 * borderWidth;

                    dd.Type = dt;

                    // Rectangles, circles and triangles with a border are built once at the origin
                    // and then copied to each point. Without a border, the triangulator builds
                    // every point directly.
                    if (shape == Shape.Rectangle)
                    {
                        if (borderWidth > 0)
                        {
                            // A single centre at (0,0) makes the template relative to the origin,
                            // so CombineShapeVerticesWithOffsetAndColors can translate it by
                            // simply adding each real centre point.
                            PointFloat[] centerPoints0 = new PointFloat[] { new PointFloat(0, 0) };
                            Vector2[] aiVerticesInner;
                            // The border ring uses the outer size and hands back the inner outline
                            // through aiVerticesInner, so the fill meets the border exactly.
                            // Colour 0 is a placeholder because the combine step repaints every
                            // border vertex.
                            FastColored2DVertexDirectX[] aiVerticesBorder = TriangulateRectBorderList(centerPoints0,
                                shape, tx, antialiasing, width2, height2, borderWidth, angle, out aiVerticesInner, (ArgbColorArray)0);

                            // The fill is triangulated from the inner outline with placeholder
                            // colours 1 and 2. The combine step swaps these for each point's
                            // aiColor1 and aiColor2.
                            FastColored2DVertexDirectX[] aiVerticesShape2 = TriangulateRectListInner(centerPoints0, (ArgbColorArray)1, (ArgbColorArray)2,
                                gradientFillPoint, gradientDirection, aiVerticesInner);
                            // Output is one border block and one fill block per centre point, in
                            // point order.
                            aShapeVertices = CombineShapeVerticesWithOffsetAndColors(centerPoints, aiColor1, aiColor2, aiColorBorder, aiVerticesBorder, aiVerticesShape2);

                        }
                        else
                        {
                            // Without a border, the real per-point colours go straight into a
                            // triangulation of all points.
                            aShapeVertices = TriangulateRectList(centerPoints, shape, tx, antialiasing, width, height, borderWidth, angle, aiColor1, aiColor2,
                                gradientFillPoint, gradientDirection);
                        }
                    }
                    else if (shape == Shape.Circle)
                    {
                        if (borderWidth > 0)
                        {
                            PointFloat[] centerPoints0 = new PointFloat[] { new PointFloat(0, 0) };
                            Vector2[] aiVerticesInner;
                            // The circle's border is a ring between the inner and outer sizes. The
                            // fill is triangulated separately from width and height, not from
                            // aiVerticesInner.
                            FastColored2DVertexDirectX[] aiVerticesBorder = TriangulateSector(centerPoints0, width, height, width2, height2, angle, (ArgbColorArray)0, out aiVerticesInner);
                            // Placeholders 1 and 2 mark the two fill colours, as in the rectangle
                            // case.
                            FastColored2DVertexDirectX[] aiVerticesShape2 = TriangulateCircleList(centerPoints0,
                                shape, tx, antialiasing, width, height, borderWidth, angle, (ArgbColorArray)1, (ArgbColorArray)2, gradientFillPoint);              
                            aShapeVertices = CombineShapeVerticesWithOffsetAndColors(centerPoints, aiColor1, aiColor2, aiColorBorder, aiVerticesBorder, aiVerticesShape2);
                        }
                        else
                        {
                            aShapeVertices = TriangulateCircleList(centerPoints, shape, tx, antialiasing, width, height, borderWidth, angle, aiColor1, aiColor2, gradientFillPoint);
                        }
                    }
                    else if (shape == Shape.Cross)
                    {
                        // Crosses and aim crosses draw their border inside the same call with
                        // aiColorBorder, so they have no template path.
                        aShapeVertices = TriangulateCrossList(centerPoints, width, height, borderWidth, angle,
                            aiColor1, aiColor2, aiColorBorder, gradientFillPoint);
                    }
                    else if (shape == Shape.CrossAim)
                    {
                        aShapeVertices = TriangulateCrossAimList(centerPoints, shape, tx, antialiasing, width, height, borderWidth, aiColorBorder, angle,
                            aiColor1, aiColor2, gradientFillPoint);

                    }
                    else if (shape == Shape.Triangle)
                    {
                        if (borderWidth > 0)
                        {
                            PointFloat[] centerPoints0 = new PointFloat[] { new PointFloat(0, 0) };
                            Vector2[] aiVerticesInner;
                            // The triangle border follows the rectangle pattern: the outer size
                            // for the ring, and the inner outline passed on to the fill.
                            FastColored2DVertexDirectX[] aiVerticesBorder = TriangulateTriangleList(centerPoints0, shape, tx, antialiasing, width2, height2, borderWidth, angle,
                                out aiVerticesInner, (ArgbColorArray)0);
                            FastColored2DVertexDirectX[] aiVerticesShape2 = TriangulateTriangleListInner(centerPoints0, shape, tx, antialiasing, width, height, borderWidth, angle, aiVerticesInner,
                                (ArgbColorArray)1, (ArgbColorArray)2,
                                gradientFillPoint, gradientDirection);
                            aShapeVertices = CombineShapeVerticesWithOffsetAndColors(centerPoints, aiColor1, aiColor2, aiColorBorder, aiVerticesBorder, aiVerticesShape2);
                        }
                        else
                        {
                            aShapeVertices = TriangulateTriangleList(centerPoints, shape, tx, antialiasing, width, height, borderWidth, angle, aiColor1, aiColor2,
                                gradientFillPoint, gradientDirection);
                        }
                    }
                    else if (shape == Shape.Flag)
                    {
                        // Each flag is triangulated on its own and the results are concatenated.
                        // The vertex count per flag depends only on what TriangulateFlagList
                        // returns.
                        List<PointFloatColored> lVertices = new List<PointFloatColored>();
                        for (int j = 0; j < centerPoints.Length; j++)
                        {
                            PointFloatColored[] points = TriangulateFlagList(centerPoints[j], shape, width, height, borderWidth, angle, aiColor1, aiColor2, aiColor3, aiColorBorder, bodyThickness);
                            lVertices.AddRange(points);
                        }
                        // Copies position and colour field by field into the vertex struct the
                        // device buffers use.
                        PointFloatColored[] aVertices = lVertices.ToArray();
                        int count = aVertices.Length;

                        aShapeVertices = new FastColored2DVertexDirectX[count];
                        for (int j = 0; j < count; j++)
                        {
                            aShapeVertices[j].X = aVertices[j].X;
                            aShapeVertices[j].Y = aVertices[j].Y;
                            aShapeVertices[j].Color = aVertices[j].Color;
                        }
                    }
                    else if (shape == Shape.FlagLightning)
                    {
                        // This branch is identical to the Flag branch except for the shape value
                        // passed to TriangulateFlagList.
                        List<PointFloatColored> lVertices = new List<PointFloatColored>();
                        for (int j = 0; j < centerPoints.Length; j++)
                        {
                            PointFloatColored[] points = TriangulateFlagList(centerPoints[j], shape, width, height, borderWidth, angle, aiColor1, aiColor2, aiColor3, aiColorBorder, bodyThickness);
                            lVertices.AddRange(points);
                        }
                        PointFloatColored[] aVertices = lVertices.ToArray();
                        int count = aVertices.Length;

                        aShapeVertices = new FastColored2DVertexDirectX[count];
                        for (int j = 0; j < count; j++)
                        {
                            aShapeVertices[j].X = aVertices[j].X;
                            aShapeVertices[j].Y = aVertices[j].Y;
                            aShapeVertices[j].Color = aVertices[j].Color;
                        }
                    }
                    else if (shape == Shape.UserCursorActive)
                    {
                        // Cursor shapes are built with the single colour1, not the per-point
                        // array. bHollowShape lets the Color1 recolouring below apply.
                        aShapeVertices = CreateBasicActiveCursor(centerPoints, shape, width, height, angle, color1);
                        bHollowShape = true;
                    }
                    else if (shape == Shape.HollowBasic)
                    {
                        aShapeVertices = CreateBasicCursor(centerPoints, shape, width, height, angle, color1);
                        bHollowShape = true;
                    }
                    else if (shape == Shape.HollowTailedActive)
                    {
                        aShapeVertices = CreateTailedActiveCursor(centerPoints, shape, width, height, angle, color1);
                        bHollowShape = true;
                    }
                    else if (shape == Shape.HollowTailed)
                    {
                        aShapeVertices = CreateTailedCursor(centerPoints, shape, width, height, angle, color1);
                        bHollowShape = true;
                    }
                    else if (shape == Shape.HollowHarmonic)
                    {
                        aShapeVertices = CreateHarmonicCursor(centerPoints, shape, width, height, angle, color1);
                        bHollowShape = true;
                    }
                    else if (shape == Shape.HollowActiveSideband)
                    {
                        aShapeVertices = CreateActiveSidebandCursor(centerPoints, shape, width, height, angle, color1);
                        bHollowShape = true;
                    }
                    else if (shape == Shape.HollowSideband)
                    {
                        aShapeVertices = CreateSidebandCursor(centerPoints, shape, width, height, angle, color1);
                        bHollowShape = true;
                    }
                    // Per-point recolouring applies only to hollow cursors and only when Color1
                    // was the chosen target. Other targets leave cursor colours as colour1.
                    if (aShapeVertices != null && bHollowShape && colorsSelector == WPF.BindableCharting.PointColoringTarget.Color1)
                    {
                        if (aiColor1.Length > 0)
                        {
                            SetColorsWitStaticStride(ref aShapeVertices, iCenterPointCount, aiColor1);
                        }                       
                    }
                    // The final vertices go to the fast or converted buffer, as for dots.
                    if (m_bFastVerticesSupported)
                    {
                        dd.FastPrimitiveVertices = aShapeVertices;
                    }
                    else
                    {
                        dd.PrimitiveVertices = ConvertFastVerticesToVertices(aShapeVertices);
                    }

                    // The draw type depends on the declared order of the Shape enum. Every value
                    // up to HollowSideband is drawn as a line list and the rest as triangle lists,
                    // so adding an enum member changes its draw type depending on where it is
                    // placed.
                    if(shape <= Shape.HollowSideband)
                    {
                        dd.Type = DrawDataType.LineListPrimitives;
                    }
                    else
                    {
                        dd.Type = DrawDataType.TriangleListPrimitives;
                    }
                }
            }
            // Assigning again covers the path where dd was created earlier and keeps ref_dd
            // pointing to the object that was filled.
            ref_dd = dd;
        }




             
        /// <summary>
        /// Copies the border and fill templates once per centre point, shifts them by that point,
        /// and swaps placeholder colours for that point's colours. Every colour array must be
        /// indexable for each point.
        /// </summary>
        FastColored2DVertexDirectX[] CombineShapeVerticesWithOffsetAndColors(
            PointFloat[] centerPoints,
            ArgbColorArray aiColor1, ArgbColorArray aiColor2, ArgbColorArray aiColorBorder,
            FastColored2DVertexDirectX[] aBorder, FastColored2DVertexDirectX[] aShape)
        {
            // The size is points × (border + fill). For example, 3 points, 12 border vertices and
            // 6 fill vertices give 54. Point 1's border fills 18–29 and its fill 30–35.
            FastColored2DVertexDirectX[] vertices = new FastColored2DVertexDirectX[centerPoints.Length * (aBorder.Length + aShape.Length)];
            int count0 = 0;
            for (int i = 0; i < centerPoints.Length; i++)
            {
                // CopyTo writes a fresh copy of the template for each point. The offsets and
                // colours below change only that copy.
                aBorder.CopyTo(vertices, count0);
                for (int j = count0; j < count0 + aBorder.Length; j++)
                {
                    // Every border vertex gets the point's border colour, whatever placeholder the
                    // template held.
                    vertices[j].X += centerPoints[i].X;
                    vertices[j].Y += centerPoints[i].Y;
                    vertices[j].Color = aiColorBorder[i];
                }
                count0 += aBorder.Length;
                // The fill block follows straight after this point's border block, so border and
                // fill alternate point by point.
                aShape.CopyTo(vertices, count0);
                for (int j = count0; j < count0 + aShape.Length; j++)
                {
                    vertices[j].X += centerPoints[i].X;
                    vertices[j].Y += centerPoints[i].Y;
                    // Only vertices that carry exactly 1 or 2 are repainted. Any other value is
                    // kept from the template.
                    if (vertices[j].Color == 1)
                    {
                        vertices[j].Color = aiColor1[i];
                    }
                    else if (vertices[j].Color == 2)
                    {
                        vertices[j].Color = aiColor2[i];
                    }
                }
                count0 += aShape.Length;
            }
            return vertices;
        }

        /// <summary>
        /// Assumes every shape has the same vertex count, so the shape index is the vertex index
        /// divided by that count. For example, 40 vertices for 4 points give 10 per shape, so
        /// vertex 23 takes colour 2. Vertices with TransparentColor keep that colour, so
        /// see-through parts stay invisible.
        /// </summary>
        void SetColorsWitStaticStride(ref FastColored2DVertexDirectX[] aVertices, int iCount, ArgbColorArray aiColor1)
        {
            int aVerticesLength = aVertices.Length;
            // iCount is the number of centre points. MakeShapeListDrawData passes at least one,
            // because empty lists return early.
            int iVerticeCountPerShape = aVerticesLength / iCount;
            for(int i=0;i<aVerticesLength;i++)
            {
                if(aVertices[i].Color!= TransparentColor)
                aVertices[i].Color = aiColor1[i / iVerticeCountPerShape];
            }

        }
    
        /// <summary>
        /// Gives back an effect built either from a precompiled resource or by compiling an
        /// embedded source resource with the given macros. effectStreamFXO returns the stream the
        /// effect was loaded from.
        /// </summary>
        private Effect EffectFromResource(string resourceName, out string compileErrors, Macro[] macros, out Stream effectStreamFXO, bool canUsePrecompiledEffect, string preCompiledEffectResourceName)
        {
            compileErrors = string.Empty;
            effectStreamFXO = null;
            ShaderFlags flags = 0;
            flags |= ShaderFlags.EnableBackwardsCompatibility;
            // Resource names are formed from the namespace of m_chart's type, then
            // ".RenderingEngines.RenderingEngine9.", then the file name. They are looked up in the
            // executing assembly.
            string asm = m_chart.GetType().Namespace;
            if (canUsePrecompiledEffect)
            {
                string fullResourceName = asm + ".RenderingEngines.RenderingEngine9." + preCompiledEffectResourceName;
                // The precompiled stream is not disposed here. It is handed to the caller through
                // effectStreamFXO together with the effect.
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(fullResourceName);
                Effect effect = Effect.FromStream(m_dxDevice, stream, null, null, null, flags);
                effectStreamFXO = stream;
                return effect;
            }
            else
            {
                // The source stream is disposed when the using block ends. Only the compiled
                // output stream escapes through effectStreamFXO.
                string fullResourceName = asm + ".RenderingEngines.RenderingEngine9." + resourceName;
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(fullResourceName))
                {
                    if (stream != null)
                    {
                        // The macros become preprocessor definitions for the effect source, such
                        // as the register layout from MakeBasicEffectMacros. The same flags are
                        // used for compiling and for loading.
                        using (EffectCompiler compiler = EffectCompiler.FromStream(stream, macros, null, flags))
                        {
                            effectStreamFXO = compiler.CompileEffect(flags);
                        }
                        if (effectStreamFXO != null)
                        {
                            return Effect.FromStream(m_dxDevice, effectStreamFXO, null, null, null, flags);
                        }
                    }
                }
            }
            // Reached when the source resource is missing or compilation gives no stream. Callers
            // then get null and an effectStreamFXO that is null or holds failed output.
            return null;
        }
    
        /// <summary>
        /// True only when every required count fits in the existing table at the same index. For
        /// example, existing {8,2,4} and required {6,3,1} fail at index 1. Only requiredTable's
        /// length is walked, so existingTable must be at least that long.
        /// </summary>
        bool EnoughEffectAllocation(int[] existingTable, int[] requiredTable)
        {
            // A missing table counts as not enough, so a null existing table always fails.
            if (existingTable == null || requiredTable == null)
            {
                return false;
            }
            int n=requiredTable.Length;
            for (int i = 0; i < n; i++)
            {
                if (requiredTable[i] > existingTable[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the 12 macros that size the effect's contour palette, directional lights and
        /// point lights, and places each block in consecutive constant registers. tableAllocCounts
        /// needs at least three entries, in the order contour, directional, point.
        /// </summary>
        private Macro[] MakeBasicEffectMacros(int[] tableAllocCounts)
        {
            Macro[] m = new Macro[12];

            // This running counter assigns register starts for every block, not only the contour
            // palette.
            int CONTOUR_PALETTE_REG_START = 34;

            // Contour

            int CONTOUR_ENTRY_COUNT = tableAllocCounts[0];
            // Each count is raised to at least 1, so every array the effect declares has at least
            // one entry even when nothing is allocated.
            if (CONTOUR_ENTRY_COUNT < 1)
            {
                CONTOUR_ENTRY_COUNT = 1;
            }

            m[0].Name = "CONTOUR_ENTRY_COUNT";
            m[0].Definition = CONTOUR_ENTRY_COUNT.ToString();

            m[1].Name = "CONTOUR_PALETTE_ENTRY_ENDVALUE_REG_START";
            m[1].Definition = "c" + CONTOUR_PALETTE_REG_START.ToString();
            // Each block takes as many registers as its count. For example, counts {10,2,3} put
            // contour end values at c34, contour colours at c44, directional direction, diffuse
            // and specular at c54, c56 and c58, point position, diffuse, specular and attenuation
            // at c60, c63, c66 and c69.
            CONTOUR_PALETTE_REG_START += CONTOUR_ENTRY_COUNT;

            m[2].Name = "CONTOUR_PALETTE_ENTRY_COLOR_REG_START";
            m[2].Definition = "c" + CONTOUR_PALETTE_REG_START.ToString();
            CONTOUR_PALETTE_REG_START += CONTOUR_ENTRY_COUNT;


            // Light - directional lights

            int DIRECTIONAL_LIGHT_MAX_COUNT = tableAllocCounts[1];
            // Directional lights use three consecutive blocks starting where the contour colours
            // end.
            if (DIRECTIONAL_LIGHT_MAX_COUNT < 1)
            {
                DIRECTIONAL_LIGHT_MAX_COUNT = 1;
            }

            m[3].Name = "DIRECTIONAL_LIGHT_MAX_COUNT";
            m[3].Definition = DIRECTIONAL_LIGHT_MAX_COUNT.ToString();

            m[4].Name = "DIRECTIONAL_LIGHT_DIRECTION_REG_START";
            m[4].Definition = "c" + CONTOUR_PALETTE_REG_START.ToString();
            CONTOUR_PALETTE_REG_START += DIRECTIONAL_LIGHT_MAX_COUNT;

            m[5].Name = "DIRECTIONAL_LIGHT_DIFFUSECOLOR_REG_START";
            m[5].Definition = "c" + CONTOUR_PALETTE_REG_START.ToString();
            CONTOUR_PALETTE_REG_START += DIRECTIONAL_LIGHT_MAX_COUNT;

            m[6].Name = "DIRECTIONAL_LIGHT_SPECULARCOLOR_REG_START";
            m[6].Definition = "c" + CONTOUR_PALETTE_REG_START.ToString();
            CONTOUR_PALETTE_REG_START += DIRECTIONAL_LIGHT_MAX_COUNT;


            // Light - point lights

            int POINT_LIGHT_MAX_COUNT = tableAllocCounts[2];
            // Point lights use four blocks, one more than directional lights, for attenuation.
            if (POINT_LIGHT_MAX_COUNT < 1)
            {
                POINT_LIGHT_MAX_COUNT = 1;
            }

            m[7].Name = "POINT_LIGHT_MAX_COUNT";
            m[7].Definition = POINT_LIGHT_MAX_COUNT.ToString();

            m[8].Name = "POINT_LIGHT_POSITION_REG_START";
            m[8].Definition = "c" + CONTOUR_PALETTE_REG_START.ToString();
            CONTOUR_PALETTE_REG_START += POINT_LIGHT_MAX_COUNT;

            m[9].Name = "POINT_LIGHT_DIFFUSECOLOR_REG_START";
            m[9].Definition = "c" + CONTOUR_PALETTE_REG_START.ToString();
            CONTOUR_PALETTE_REG_START += POINT_LIGHT_MAX_COUNT;

            m[10].Name = "POINT_LIGHT_SPECULARCOLOR_REG_START";
            m[10].Definition = "c" + CONTOUR_PALETTE_REG_START.ToString();
            CONTOUR_PALETTE_REG_START += POINT_LIGHT_MAX_COUNT;

            m[11].Name = "POINT_LIGHT_ATTN_REG_START";
            m[11].Definition = "c" + CONTOUR_PALETTE_REG_START.ToString();
            CONTOUR_PALETTE_REG_START += POINT_LIGHT_MAX_COUNT;


            // The counter ends after the last block, and its final value is not returned.
            return m;

        }


        /// <summary>
        /// Turns a polyline into a strip of quads, each split into two triangles, with corners
        /// offset by half the width on both sides of each segment. The colour is either one value
        /// for all segments or colors[i] per segment. Returns null for fewer than two points.
        /// </summary>
        private FastColored2DVertexDirectX[] TriangulatePolyLineThin(
          PointFloat[] polyLinePoints,
          float width,
          LinePattern linePattern,
          int patternScale,
          LineAntialias aa,
          LineJointMitering lineJointMetering,
          int color, int[] colors = null)
        {
            int count = polyLinePoints.Length;
            if (count < 2) return null;

            int pointCount0 = (count - 1);
            // Six vertices per segment. For example, 5 points give 4 segments and 24 vertices.
            FastColored2DVertexDirectX[] vertices = new FastColored2DVertexDirectX[pointCount0 * 2 * 3];
            PointFloat s0 = new PointFloat(), s1 = new PointFloat(), s2 = new PointFloat();
            PointFloat e0 = new PointFloat(), e1 = new PointFloat(), e2 = new PointFloat();
            PointFloat t0 = new PointFloat(), t1 = new PointFloat(), t2 = new PointFloat();
            PointFloat u0 = new PointFloat(), u1 = new PointFloat(), u2 = new PointFloat();
            PointFloat point0 = new PointFloat();
            
            float angle1 = 0;
            float angle0 = 0;
            float w_2 = width / 2;
            float w_sin;
            float w_cons;


            // j is the write index into vertices. point0 is the last point kept as a segment
            // start, and maskX is the tolerance for the near-point test.
            int j = 0;
            int maskX = 1;
            bool restartSegment = false;
            for (int i = 0; i < pointCount0; i++)
            {
                if (i == 0)
                {
                    point0 = polyLinePoints[0];
                }
                else
                {
                    // A point that lies within one unit of the last kept point, on both axes, does
                    // not start a segment: this segment starts at the last kept point instead.
                    if (polyLinePoints[i].X >= point0.X - maskX && polyLinePoints[i].X <= point0.X + maskX && polyLinePoints[i].Y >= point0.Y - maskX && polyLinePoints[i].Y <= point0.Y + maskX)
                    {
                        restartSegment = true;
                    }
                    else
                    {
                        point0 = polyLinePoints[i];
                    }
                }

                bool bIsLastPoint = (i == (pointCount0 - 1));

                // The first segment and any segment after a skipped near point compute their
                // corners directly. Other segments reuse the corners computed ahead in the
                // previous pass.
                if (i == 0 || restartSegment)
                {
                    s0 = point0;
                    e0 = polyLinePoints[i + 1];
                    restartSegment = false;
                    // For a zero-length segment, angle1 keeps its previous value, or 0 on the
                    // first segment, so the offsets stay finite.
                    if ((s0.X != e0.X) || (s0.Y != e0.Y))
                    {
                        angle1 = CalcAngleOfLineVectorFloat(s0.X, s0.Y, e0.X, e0.Y);
                    }
                    // s1/e1 and s2/e2 are the start and end corners at angle1 − cfPI_Per2 and
                    // angle1 + cfPI_Per2, each w_2 away from the centre line. For example, width 4
                    // puts each corner 2 units from it.
                    w_cons = w_2 * (float)Math.Cos(angle1 - cfPI_Per2);
                    w_sin = w_2 * (float)Math.Sin(angle1 - cfPI_Per2);
                    s1.X = s0.X + w_cons;
                    s1.Y = s0.Y + w_sin;
                    e1.X = e0.X + w_cons;
                    e1.Y = e0.Y + w_sin;
                    w_cons = w_2 * (float)Math.Cos(angle1 + cfPI_Per2);
                    w_sin = w_2 * (float)Math.Sin(angle1 + cfPI_Per2);
                    s2.X = s0.X + w_cons;
                    s2.Y = s0.Y + w_sin;
                    e2.X = e0.X + w_cons;
                    e2.Y = e0.Y + w_sin;
                }
                else
                {
                    // The corners computed one pass ahead become this segment's corners, so each
                    // segment's geometry is computed only once.
                    angle1 = angle0;

                    s0 = t0;
                    e0 = u0;
                    s1 = t1;
                    e1 = u1;
                    s2 = t2;
                    e2 = u2;
                }

                // Looks ahead to the next segment, from this segment's end to point i+2, and
                // stores its corners in t and u for the next pass. The last segment has no next
                // point, so this step is skipped.
                if (bIsLastPoint == false)
                {
                    t0 = e0;
                    u0 = polyLinePoints[i + 2];
                    // When the following segment has zero length, it keeps the current angle.
                    if ((u0.X == t0.X) && (t0.Y == u0.Y))
                    {
                        angle0 = angle1;
                    }
                    else
                    {
                        angle0 = CalcAngleOfLineVectorFloat(t0.X, t0.Y, u0.X, u0.Y);
                    }
                    w_cons = w_2 * (float)Math.Cos(angle0 - cfPI_Per2);
                    w_sin = w_2 * (float)Math.Sin(angle0 - cfPI_Per2);
                    t1.X = t0.X + w_cons;
                    t1.Y = t0.Y + w_sin;
                    u1.X = u0.X + w_cons;
                    u1.Y = u0.Y + w_sin;
                    w_cons = w_2 * (float)Math.Cos(angle0 + cfPI_Per2);
                    w_sin = w_2 * (float)Math.Sin(angle0 + cfPI_Per2);
                    t2.X = t0.X + w_cons;
                    t2.Y = t0.Y + w_sin;
                    u2.X = u0.X + w_cons;
                    u2.Y = u0.Y + w_sin;
                }

                // With a colors array, segment i takes colors[i], so the array needs one entry per
                // segment, i.e. count − 1.
                if (colors != null)
                {
                    color = colors[i];
                }


                // First triangle: start corner s1, end corner e2, start corner s2.
                vertices[j].X = s1.X;
                vertices[j].Y = s1.Y;
                vertices[j].Color = color;
                j++;
                vertices[j].X = e2.X;
                vertices[j].Y = e2.Y;
                vertices[j].Color = color;
                j++;
                vertices[j].X = s2.X;
                vertices[j].Y = s2.Y;
                vertices[j].Color = color;
                j++;

                // Second triangle: s1, e1, e2. Together with the first it covers the quad between
                // the two offset edges.
                vertices[j].X = s1.X;
                vertices[j].Y = s1.Y;
                vertices[j].Color = color;
                j++;
                vertices[j].X = e1.X;
                vertices[j].Y = e1.Y;
                vertices[j].Color = color;
                j++;
                vertices[j].X = e2.X;
                vertices[j].Y = e2.Y;
                vertices[j].Color = color;
                j++;
            }

            // Cuts the array to the vertices actually written.
            Array.Resize<FastColored2DVertexDirectX>(ref vertices, j);

            return vertices;
        }

        /// <summary>
        /// Same segment geometry as the colour overload, but each segment's six vertices carry
        /// value[i] in Value instead of a colour. value needs at least count − 1 entries.
        /// </summary>
        private FastPaletted2DVertexDirectX[] TriangulatePolyLineThin(
          PointFloat[] polyLinePoints,
          float width,
          LinePattern linePattern,
          int patternScale,
          LineAntialias aa,
          LineJointMitering lineJointMetering,
          float[] value)
        {
            int count = polyLinePoints.Length;
            if (count < 2) return null;

            int pointCount0 = (count - 1);
            // Six paletted vertices per segment, laid out in the same two triangles as the colour
            // overload.
            FastPaletted2DVertexDirectX[] vertices = new FastPaletted2DVertexDirectX[pointCount0 * 2 * 3];
            PointFloat s0 = new PointFloat(), s1 = new PointFloat(), s2 = new PointFloat();
            PointFloat e0 = new PointFloat(), e1 = new PointFloat(), e2 = new PointFloat();
            PointFloat t0 = new PointFloat(), t1 = new PointFloat(), t2 = new PointFloat();
            PointFloat u0 = new PointFloat(), u1 = new PointFloat(), u2 = new PointFloat();
            PointFloat point0 = new PointFloat();

            float angle1 = 0;
            float angle0 = 0;
            float w_2 = width / 2;
            float w_sin;
            float w_cons;


            int j = 0;
            int maskX = 1;
            bool restartSegment = false;
            for (int i = 0; i < pointCount0; i++)
            {
                if (i == 0)
                {
                    point0 = polyLinePoints[0];
                }
                else
                {
                    if (polyLinePoints[i].X >= point0.X - maskX && polyLinePoints[i].X <= point0.X + maskX && polyLinePoints[i].Y >= point0.Y - maskX && polyLinePoints[i].Y <= point0.Y + maskX)
                    {
                        restartSegment = true;
                    }
                    else
                    {
                        point0 = polyLinePoints[i];
                    }
                }

                bool bIsLastPoint = (i == (pointCount0 - 1));

                // First segments and segments after a near point compute their corners directly.
                // Other segments reuse the look-ahead corners, as in the colour overload.
                if (i == 0 || restartSegment)
                {
                    s0 = point0;
                    e0 = polyLinePoints[i + 1];
                    restartSegment = false;
                    if ((s0.X != e0.X) || (s0.Y != e0.Y))
                    {
                        angle1 = CalcAngleOfLineVectorFloat(s0.X, s0.Y, e0.X, e0.Y);
                    }
                    w_cons = w_2 * (float)Math.Cos(angle1 - cfPI_Per2);
                    w_sin = w_2 * (float)Math.Sin(angle1 - cfPI_Per2);
                    s1.X = s0.X + w_cons;
                    s1.Y = s0.Y + w_sin;
                    e1.X = e0.X + w_cons;
                    e1.Y = e0.Y + w_sin;
                    w_cons = w_2 * (float)Math.Cos(angle1 + cfPI_Per2);
                    w_sin = w_2 * (float)Math.Sin(angle1 + cfPI_Per2);
                    s2.X = s0.X + w_cons;
                    s2.Y = s0.Y + w_sin;
                    e2.X = e0.X + w_cons;
                    e2.Y = e0.Y + w_sin;
                }
                else
                {
                    // Takes over the corners and angle computed in the previous pass for this
                    // segment.
                    angle1 = angle0;

                    s0 = t0;
                    e0 = u0;
                    s1 = t1;
                    e1 = u1;
                    s2 = t2;
                    e2 = u2;
                }

                if (bIsLastPoint == false)
                {
                    t0 = e0;
                    u0 = polyLinePoints[i + 2];
                    // A zero-length following segment keeps the current angle.
                    if ((u0.X == t0.X) && (t0.Y == u0.Y))
                    {
                        angle0 = angle1;
                    }
                    else
                    {
                        angle0 = CalcAngleOfLineVectorFloat(t0.X, t0.Y, u0.X, u0.Y);
                    }
                    w_cons = w_2 * (float)Math.Cos(angle0 - cfPI_Per2);
                    w_sin = w_2 * (float)Math.Sin(angle0 - cfPI_Per2);
                    t1.X = t0.X + w_cons;
                    t1.Y = t0.Y + w_sin;
                    u1.X = u0.X + w_cons;
                    u1.Y = u0.Y + w_sin;
                    w_cons = w_2 * (float)Math.Cos(angle0 + cfPI_Per2);
                    w_sin = w_2 * (float)Math.Sin(angle0 + cfPI_Per2);
                    t2.X = t0.X + w_cons;
                    t2.Y = t0.Y + w_sin;
                    u2.X = u0.X + w_cons;
                    u2.Y = u0.Y + w_sin;
                }



                // All six vertices of segment i share value[i], so the value is constant along
                // each segment.
                vertices[j].X = s1.X;
                vertices[j].Y = s1.Y;
                vertices[j].Value = value[i];
                j++;
                vertices[j].X = e2.X;
                vertices[j].Y = e2.Y;
                vertices[j].Value = value[i];
                j++;
                vertices[j].X = s2.X;
                vertices[j].Y = s2.Y;
                vertices[j].Value = value[i];
                j++;

                vertices[j].X = s1.X;
                vertices[j].Y = s1.Y;
                vertices[j].Value = value[i];
                j++;
                vertices[j].X = e1.X;
                vertices[j].Y = e1.Y;
                vertices[j].Value = value[i];
                j++;
                vertices[j].X = e2.X;
                vertices[j].Y = e2.Y;
                vertices[j].Value = value[i];
                j++;
            }

            // Cuts the array to the written vertex count, as in the colour overload.
            Array.Resize<FastPaletted2DVertexDirectX>(ref vertices, j);

            return vertices;
        }
  
    }
}
