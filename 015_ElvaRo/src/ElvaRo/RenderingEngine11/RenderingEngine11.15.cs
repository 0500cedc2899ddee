using System;
using System.Collections.Generic;
using System.Linq;

using System.Threading.Tasks;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

using SharpDX;
using SharpDX.DXGI;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D11;
using SharpDX.Direct3D;

namespace ElvaRo.RenderingEngine11
{
    /*
    LineStrip          end joint
               ___________________________
               \                    /_    start joint
    line width  \                  /  _.    
    direction    \________________/_.'        
                end joint         /        start joint
                          LineList
    
                     x----------/
                     │         /   /\
                     │        /   /  \
                     │       /   / LC \
             *---*---x              \ /\ line pattern texture
             │   │                   │ scaled
             *---*              *--*x---x
    */
    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        /// <param name="allowUseOfShaderPattern">Allows use of Pixel shader to draw patterned line instead of triangulating the pattern.</param>
        public override DrawData MakeLineDrawData(PointFloat[] points, bool separateLines, float width,
            LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering,
            bool allowEndJoint, bool forceBeginJoint, bool allowUseOfShaderPattern = false)
        {
            if (points == null || points.Length < 1) return null;

            DrawData ddRef = null;
            MakeLineDrawData(LineDrawDataType.Undefined, ref ddRef, points, separateLines, width,
                    linePattern, patternScale, aa, lineColor, lineJointMetering, allowEndJoint,
                    forceBeginJoint, allowUseOfShaderPattern);

            return ddRef;
        }

        /// <param name="angles">in radians</param>
        public override void MakeLineSegmentsDrawData(ref DrawData ddRef, PointFloat[] points, float[] angles, float width,
           LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor)
        {
            if (points == null || points.Length < 1)
            {
                ddRef.DisposeNullSafe();
                ddRef = null;
                return;
            }

            DrawData11 dd11 = null;
            if (ddRef != null)
                dd11 = ddRef as DrawData11;
            else
                dd11 = new DrawData11(this);


            if (linePattern == LinePattern.Solid)
            {
                dd11.TV2 = null;
                dd11.LinePatternScale = 0;

                if (width == 1f)
                {
                    dd11.PrimitiveTopology = PrimitiveTopology.LineList;
                    MakeVerticesOfThinSeparatedLines(ref dd11.V2CI, points, lineColor);
                }
                else
                {
                    dd11.PrimitiveTopology = PrimitiveTopology.TriangleList;
                    TriangulateSeparatedLinesNoJoints(ref dd11.V2CI, points,
                        angles,
                        width, linePattern, patternScale, aa, lineColor, null);
                }

                if (dd11.V2CI != null) dd11.VertexCount = dd11.V2CI.Length; else dd11.VertexCount = 0;
                dd11.VertexStride = 12;

                dd11.CurrentVectorSource = DrawData11.VectorSource.V2CI;

                dd11.MarkVertexDataDirty();

                ddRef = dd11;
            }
            else
            {
                dd11.V2CI = null;

                DrawData ddRefTemp = dd11;
                MakeLineDrawData(LineDrawDataType.Undefined, ref ddRefTemp, points, true, width,
                    linePattern, patternScale, aa, lineColor,
                    LineJointMitering.Rounded, true, true, true);
                ddRef = ddRefTemp;
            }
        }

        private void MakeVerticesOfThinSeparatedLines(ref Vector2ColorInt[] verts,
            PointFloat[] points, int lineColor)
        {
            if (points == null || points.Length < 2)
            {
                verts = null;
                return;
            }

            int npts = points.Length;
            if (verts == null || verts.Length != npts) verts = new Vector2ColorInt[npts];

            verts[0].X = points[0].X;
            verts[0].Y = points[0].Y;
            verts[0].Color = lineColor;
            for (int i = 1; i < npts; i++)
            {
                if (points[i] == points[i - 1] && i % 2 != 0)
                {
                    verts[i].X = points[i].X + 1; // yes, this is to avoid the degenerated line, which is problematic in the case of 1x MSAA
                    verts[i].Y = points[i].Y;
                }
                else
                {
                    verts[i].X = points[i].X;
                    verts[i].Y = points[i].Y;
                }
                verts[i].Color = lineColor;
            }
        }

        public override void MakeLineDrawData(ref DrawData ddRef, PointFloat[] points, bool separateLines, float width,
            LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering,
            bool allowEndJoint, bool forceBeginJoint, float[] values)
        {
            if (points == null || points.Length < 2) return;

            DrawData11 dd = ddRef as DrawData11;
            if (dd == null)
            {
                dd = new DrawData11(this);
                ddRef = dd;
            }
            else
            {
                dd.m_re = this;
                dd.MarkVertexDataDirty();
            }

            // Optimized case
            if (width == 1.0f && linePattern == LinePattern.Solid)
            {
                var iLength = points.Length;

                Vector2Value[] aPrimitiveVertices = new Vector2Value[iLength];

                Parallel.For(0, iLength, SM.DefaultParallelOptions, (i) =>
                {
                    aPrimitiveVertices[i].Position.X = points[i].X;
                    aPrimitiveVertices[i].Position.Y = points[i].Y;
                    aPrimitiveVertices[i].Value = values[i];
                });
                dd.V2V = aPrimitiveVertices;
                dd.PrimitiveTopology = (separateLines) ?
                        PrimitiveTopology.LineList : PrimitiveTopology.LineStrip;
            }
            // Regular method
            else 
            {
                Vector2Value[] vert = null;
                if (width <= 1.0f)
                {
                    if (linePattern == LinePattern.Solid)
                        vert = TriangulatePolyLineThin(points, width, linePattern, patternScale, aa, lineJointMetering, values);
                    else
                        vert = TriangulatePolyLinePatterned(points, separateLines, width, linePattern, patternScale, aa, values);
                    
                    dd.PrimitiveTopology = PrimitiveTopology.LineList;
                }
                else
                {
                    bool bUseLineShader = false;
#if USE_LCDX_SHADERS
                    bUseLineShader = true;
#endif
                    if (bUseLineShader && m_bGSLineRendering && linePattern == LinePattern.Solid && !separateLines)
                    {
                        int count = 0;
                        dd.LineJointMitering = lineJointMetering;

                        if (points.Length != 0)
                        {
                            dd.PrimitiveTopology = PrimitiveTopology.LineListWithAdjacency;
                            dd.LineWidth = width;
                            if (points.Length == 1)
                                vert = new Vector2Value[4];
                            else
                                vert = new Vector2Value[(points.Length - 1) * 4];

                            // V1
                            vert[count].Value = values[0];
                            vert[count].Position.X = points[0].X;
                            vert[count++].Position.Y = points[0].Y;
                            // V1
                            vert[count].Value = values[0];
                            vert[count].Position.X = points[0].X;
                            vert[count++].Position.Y = points[0].Y;
                            // V2
                            if (points.Length == 1)
                            {
                                vert[count].Value = values[0];
                                vert[count].Position.X = points[0].X;
                                vert[count++].Position.Y = points[0].Y;
                            }
                            else
                            {
                                vert[count].Value = values[1];
                                vert[count].Position.X = points[1].X;
                                vert[count++].Position.Y = points[1].Y;
                            }
                            // V3
                            if (2 < points.Length)
                            {
                                vert[count].Value = values[2];
                                vert[count].Position.X = points[2].X;
                                vert[count++].Position.Y = points[2].Y;

                                for (int i = 0; i < points.Length - 3; i++)
                                {
                                    // V0
                                    vert[count].Value = values[i];
                                    vert[count].Position.X = points[i].X;
                                    vert[count++].Position.Y = points[i].Y;
                                    // V1
                                    vert[count].Value = values[i + 1];
                                    vert[count].Position.X = points[i + 1].X;
                                    vert[count++].Position.Y = points[i + 1].Y;
                                    // V2
                                    vert[count].Value = values[i + 2];
                                    vert[count].Position.X = points[i + 2].X;
                                    vert[count++].Position.Y = points[i + 2].Y;
                                    // V3
                                    vert[count].Value = values[i + 3];
                                    vert[count].Position.X = points[i + 3].X;
                                    vert[count++].Position.Y = points[i + 3].Y;
                                }
                                int n = points.Length - 3;
                                // V0
                                vert[count].Value = values[n];
                                vert[count].Position.X = points[n].X;
                                vert[count++].Position.Y = points[n].Y;
                                // V1
                                vert[count].Value = values[n + 1];
                                vert[count].Position.X = points[n + 1].X;
                                vert[count++].Position.Y = points[n + 1].Y;
                                // V2
                                vert[count].Value = values[n + 2];
                                vert[count].Position.X = points[n + 2].X;
                                vert[count++].Position.Y = points[n + 2].Y;
                                // V3
                                vert[count].Value = values[n + 2];
                                vert[count].Position.X = points[n + 2].X;
                                vert[count++].Position.Y = points[n + 2].Y;
                            }
                            else
                            {
                                if (points.Length == 1)
                                {
                                    vert[count].Value = values[0];
                                    vert[count].Position.X = points[0].X;
                                    vert[count++].Position.Y = points[0].Y;
                                }
                                else
                                {
                                    vert[count].Value = values[0];
                                    vert[count].Position.X = points[1].X;
                                    vert[count++].Position.Y = points[1].Y;
                                }
                            }
                        }
                        else
                        {
                            vert = null;
                        }
                    }
                    else
                    {
                        dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
                        if (lineJointMetering == LineJointMitering.Rounded)
                        {
                            if (linePattern == LinePattern.Solid)
                                vert = TriangulatePolyLineRounded(points, separateLines, width, linePattern,
                                    patternScale, aa, lineJointMetering, allowEndJoint, forceBeginJoint,
                                    values);
                            else
                                vert = TriangulatePolyLinePatterned(points, separateLines, width, linePattern, 
                                    patternScale, aa, values);
                        }
                        else if (lineJointMetering == LineJointMitering.Mitered)
                        {
                            if (linePattern == LinePattern.Solid)
                                vert = TriangulatePolyLineMitered(points, separateLines, width, values);
                            else
                                vert = TriangulatePolyLinePatterned(points, separateLines, width, linePattern, 
                                                                    patternScale, aa, values);
                        }
                    }
                }

                dd.V2V = vert;
            }
            

            if (dd.V2V != null) dd.VertexCount = dd.V2V.Length; else dd.VertexCount = 0;
            dd.VertexStride = 12;//12 bytes = 3 floats = 3*4;

            dd.CurrentVectorSource = DrawData11.VectorSource.V2V;
        }

        private LineDrawDataType CreatePatternedLineForShaders(LineDrawDataType lineDDTypeFromParameters, ref DrawData11 dd,
            PointFloat[] points, float width,
            LinePattern linePattern, int patternScale, int lineColor, bool separateLines,
            int[] colors = null)
        {
            TextureVector2[] vert = new TextureVector2[points.Length];

            bool useTextureColor = colors != null;

            int texturePattern = (int)linePattern;
            vert[0].X = points[0].X;
            vert[0].Y = points[0].Y;
            vert[0].Color = useTextureColor?colors[0] : lineColor;
            vert[0].tex.X = 0;
            vert[0].tex.Y = 0;
            vert[0].LinePatternInTexture = texturePattern;

            int pattern = texturePattern;
            bool mirrored = true;

            float x10 = points[1].X - points[0].X;
            float y10 = points[1].Y - points[0].Y;
            float x0 = (float)Math.Sqrt(x10 * x10 + y10 * y10) / patternScale;//distance from point to point



            for (int i = 1; i < points.Length - 1; i++)
            {
                vert[i].X = points[i].X;
                vert[i].Y = points[i].Y;
                vert[i].Color = useTextureColor ? colors[i] : lineColor;

                if (separateLines)
                {
                    vert[i].tex.X = (i % 2 == 0) ? (0.0f) :
                    (float)Math.Sqrt((float)((points[i].X - points[i - 1].X) * (points[i].X - points[i - 1].X)
                    + (points[i].Y - points[i - 1].Y) * (points[i].Y - points[i - 1].Y)))
                    / patternScale;

                    vert[i].LinePatternInTexture = texturePattern;
                    continue;
                }

                float x1 = x0;

                x10 = points[i + 1].X - points[i].X;
                y10 = points[i + 1].Y - points[i].Y;
                x0 = (float)Math.Sqrt(x10 * x10 + y10 * y10) / patternScale;//distance from point to point

                vert[i].tex.X = x1;//distance between vertices, to distinguish lines and for texture coordinate in the tex.X

                //recalc line pattern:
                //if the texturing direction has changed, mirror the pattern
                float xDist = x1;
                float xDistNext = x0;
                x0 = xDist - x0;
                bool mirrorTemp = false;
                if (x0 <= 0.0f)
                {
                    x0 = xDist + xDistNext;
                    mirrorTemp = true;
                }
                if (mirrorTemp != mirrored)
                {
                    mirrored = mirrorTemp;
                    pattern = MirrorBits(pattern, (int)(xDist % 32));
                }
                vert[i].LinePatternInTexture = pattern;
            }

            int iLastPoint = points.Length - 1;

            vert[iLastPoint].X = points[iLastPoint].X;
            vert[iLastPoint].Y = points[iLastPoint].Y;
            vert[iLastPoint].Color = useTextureColor ? colors[iLastPoint] : lineColor;

            if (separateLines)
            {
                vert[iLastPoint].tex.X = (float)Math.Sqrt((float)((points[iLastPoint].X - points[iLastPoint - 1].X) * (points[iLastPoint].X - points[iLastPoint - 1].X)
                    + (points[iLastPoint].Y - points[iLastPoint - 1].Y) * (points[iLastPoint].Y - points[iLastPoint - 1].Y)))
                    / patternScale;
                vert[iLastPoint].LinePatternInTexture = texturePattern;
            }
            else
            {
                vert[iLastPoint].tex.X = x0;
                //recalc line pattern
                bool mirrorTemp = x0 < 0.0f;
                if (mirrorTemp != mirrored)
                {
                    pattern = MirrorBits(pattern, (int)(x0 % 32));
                }
                vert[iLastPoint].LinePatternInTexture = pattern;
            }

            dd.TV2 = vert;
            dd.LinePatternScale = patternScale;
            dd.PrimitiveTopology = (separateLines) ?
                   PrimitiveTopology.LineList : PrimitiveTopology.LineStrip;
            if (dd.TV2 != null) dd.VertexCount = dd.TV2.Length; else dd.VertexCount = 0;
            dd.VertexStride = 24;

            UpdateInputLayoutAndVectorSource(ref dd);

            return (separateLines) ? LineDrawDataType.LineList : LineDrawDataType.LineStrip;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private static int MirrorBits(int bits, int middlebit)
        {
            middlebit = middlebit % 32;
            if (middlebit < 0) middlebit = middlebit + 32;

            int p0 = middlebit + 1;
            int n0 = middlebit - 1;

            int bitsMirrored = 0;

            for (int i = 0; i < 31; i++)
            {
                if (31 < p0) p0 = 0;
                if (n0 < 0) n0 = 31;

                if ((bits & (1 << p0)) != 0) bitsMirrored |= 1 << n0;

                p0++;
                n0--;
            }

            if ((bits & (1 << middlebit)) != 0) bitsMirrored |= 1 << middlebit;

            return bitsMirrored;
        }

        public override void ChangeGeometryShader()
        {
            m_bForceLineBeginJoint = true;
        }

        /// <summary>
        /// Small and simple line
        /// </summary>
        public override DrawData MakeLineDrawData3D(Vector3[] coordsW, bool separateLines, float width,
            LineOptimization lineOptimization, LinePattern linePattern, int patternScale,
            LineAntialias aa, ColorRD color, LineJointMitering lineJointMitering)
        {
            DrawData ddRef = new DrawData11(this);
            UpdateLineDrawData3D(ref ddRef, coordsW, separateLines, width, lineOptimization,
                 linePattern, patternScale, aa, color, lineJointMitering);
            return ddRef;
        }

        public override void UpdateLineDrawData3D(ref DrawData ddRef, Vector3[] coordsW, bool separateLines,
            float width, LineOptimization lineOptimization, LinePattern linePattern, int patternScale,
            LineAntialias aa, ColorRD color, LineJointMitering lineJointMitering)
        {
            DrawData11 dd = ddRef as DrawData11;
            if (dd == null)
            {
                dd = new DrawData11(this);
            }

            DrawDataType3D drawDataType = DrawDataType3D.LineStripPrimitives;
            if (coordsW == null || coordsW.Length < 1)
                return;

            if (separateLines)
            {
                if (lineOptimization == LineOptimization.Hairline)
                    drawDataType = DrawDataType3D.LinesDxLine;
                else
                    drawDataType = DrawDataType3D.LineListPrimitives;
            }
            else
            {
                if (lineOptimization == LineOptimization.Hairline)
                    drawDataType = DrawDataType3D.LineStripDxLine;
                else
                    drawDataType = DrawDataType3D.LineStripPrimitives;
            }

            int iColor = color.ToArgb();
            int count = coordsW.Length;
            if (drawDataType == DrawDataType3D.LinesDxLine || drawDataType == DrawDataType3D.LineStripDxLine) //optimized dx line (fast horizontal only)
            {
                if (separateLines || linePattern != LinePattern.Solid)
                    dd.PrimitiveTopology = PrimitiveTopology.LineList;
                else
                    dd.PrimitiveTopology = PrimitiveTopology.LineStrip;

                if (linePattern == LinePattern.Solid) //define line as hairlines
                {
                    dd.VertexStride = 12;
                    dd.CurrentVectorSource = DrawData11.VectorSource.Hairline;
                    dd.Hairline = coordsW;
                    dd.VertexCount = count;
                    dd.HairlineColor = iColor;
                    dd.MarkVertexDataDirty();
                }
                else //create a line patterned by triangles
                {
                    MakePatternedHairLine3D(ref dd, ref coordsW, color.ToArgb(), linePattern,
                        patternScale, separateLines);
                }
            }
            else if (drawDataType == DrawDataType3D.LineStripPrimitives) //long line: not optimized, each segment is a triangle based tube
            {
                dd.PrimitiveTopology = PrimitiveTopology.TriangleList;

                int iSlices = (int)(20.0f * width);
                if (iSlices < 3)
                    iSlices = 3;

                if (linePattern == LinePattern.Solid)
                {
                    DrawData[] aDD = new DrawData[count - 1];
                    Parallel.For(0, count - 1, SM.DefaultParallelOptions, (i) =>
                    {
                        Vector3 coordOld = coordsW[i];
                        Vector3 toNew = (coordsW[i + 1] - coordsW[i]);
                        DrawData11 dd2 = (DrawData11)CreateCylinder(width, width, toNew.Length(), iSlices, 1, iColor, iColor);
                        SharpDX.Matrix mtrxTranslate = SharpDX.Matrix.Translation(coordOld + toNew * 0.5f);//middlePoint

                        SharpDX.Vector3 vctUp = new SharpDX.Vector3(toNew.X, toNew.Y, toNew.Z);
                        vctUp.Normalize();
                        float y1 = (float)(Math.Atan2(vctUp.X, vctUp.Z));
                        float x11 = (float)(Math.Acos(vctUp.Y) + PI_Per2Double);

                        SharpDX.Matrix mtrxTransformOrientation = SharpDX.Matrix.RotationYawPitchRoll(y1, x11, 0.0f);

                        SharpDX.Matrix mtrxTransform = mtrxTransformOrientation * mtrxTranslate;
                        ApplyTransform(ref dd2, ref mtrxTransformOrientation, ref mtrxTranslate);
                        aDD[i] = dd2;
                    });

                    DrawData.Dispose(dd);
                    dd = (DrawData11)CombineDrawData(new List<DrawData>(aDD), false, true);//false for performance
                }
                else //create a line patterned by triangles
                {
                    Vector3ColorInt[] aCoords = CreatePatterned3DHairLine(coordsW, null, separateLines, linePattern,
                        patternScale, iColor);
                    count = aCoords.Length;

                    if (1 < count)
                    {
                    DrawData[] aDD = new DrawData[count - 1];
                    Parallel.For(0, count / 2, SM.DefaultParallelOptions, (i) =>
                    {
                        Vector3 coordOld = aCoords[i * 2].Position;
                        Vector3 toNew = (aCoords[i * 2 + 1].Position - aCoords[i * 2].Position);
                        DrawData11 dd2 = (DrawData11)CreateCylinder(width, width, toNew.Length(), iSlices, 1, iColor, iColor);
                        SharpDX.Matrix mtrxTranslate = SharpDX.Matrix.Translation(coordOld + toNew * 0.5f);//middlePoint

                        SharpDX.Vector3 vctUp = new SharpDX.Vector3(toNew.X, toNew.Y, toNew.Z);
                        vctUp.Normalize();
                        float y1 = (float)(Math.Atan2(vctUp.X, vctUp.Z));
                        float x11 = (float)(Math.Acos(vctUp.Y) + PI_Per2Double);

                        SharpDX.Matrix mtrxTransformOrientation = SharpDX.Matrix.RotationYawPitchRoll(y1, x11, 0.0f);

                        SharpDX.Matrix mtrxTransform = mtrxTransformOrientation * mtrxTranslate;
                        ApplyTransform(ref dd2, ref mtrxTransformOrientation, ref mtrxTranslate);
                        aDD[i] = dd2;
                    });

                    DrawData.Dispose(dd);
                    dd = (DrawData11)CombineDrawData(new List<DrawData>(aDD), false, true);
                    }
                }
            }
            else if (drawDataType == DrawDataType3D.LineListPrimitives) //long line: not optimized, each segment is a triangle based tube
            {
                dd.PrimitiveTopology = PrimitiveTopology.TriangleList;

                int iSlices = (int)(20.0f * width);
                if (iSlices < 3)
                    iSlices = 3;

                if (linePattern == LinePattern.Solid)
                {
                    DrawData[] aDD = new DrawData[count/2];
                    Parallel.For(0, count / 2, SM.DefaultParallelOptions, (iRound) =>
                    {
                        int i = iRound * 2;

                        Vector3 coordOld = coordsW[i];
                        Vector3 toNew = (coordsW[i + 1] - coordsW[i]);
                        DrawData11 dd2 = (DrawData11)CreateCylinder(width, width, toNew.Length(), iSlices, 1, iColor, iColor);
                        SharpDX.Matrix mtrxTranslate = SharpDX.Matrix.Translation(coordOld + toNew * 0.5f);//middlePoint

                        SharpDX.Vector3 vctUp = new SharpDX.Vector3(toNew.X, toNew.Y, toNew.Z);
                        vctUp.Normalize();
                        float y1 = (float)(Math.Atan2(vctUp.X, vctUp.Z));
                        float x11 = (float)(Math.Acos(vctUp.Y) + PI_Per2Double);

                        SharpDX.Matrix mtrxTransformOrientation = SharpDX.Matrix.RotationYawPitchRoll(y1, x11, 0.0f);
                        ApplyTransform(ref dd2, ref mtrxTransformOrientation, ref mtrxTranslate);
                        aDD[iRound] = dd2;
                    });

                    DrawData.Dispose(dd);
                    dd = (DrawData11)CombineDrawData(new List<DrawData>(aDD), false, true);
                }
                else
                {
                    Vector3ColorInt[] aCoords = CreatePatterned3DHairLine(coordsW, null, separateLines, linePattern,
                        patternScale, iColor);
                    count = aCoords.Length;

                    if (1 < count)
                    {
                        DrawData[] aDD = new DrawData[count - 1];
                        Parallel.For(0, count / 2, SM.DefaultParallelOptions, (i) =>
                        {
                            Vector3 coordOld = aCoords[i * 2].Position;
                            Vector3 toNew = (aCoords[i * 2 + 1].Position - aCoords[i * 2].Position);
                            DrawData11 dd2 = (DrawData11)CreateCylinder(width, width, toNew.Length(), iSlices, 1, iColor, iColor);
                            SharpDX.Matrix mtrxTranslate = SharpDX.Matrix.Translation(coordOld + toNew * 0.5f);//middlePoint

                            SharpDX.Vector3 vctUp = new SharpDX.Vector3(toNew.X, toNew.Y, toNew.Z);
                            vctUp.Normalize();
                            float y1 = (float)(Math.Atan2(vctUp.X, vctUp.Z));
                            float x11 = (float)(Math.Acos(vctUp.Y) + PI_Per2Double);

                            SharpDX.Matrix mtrxTransformOrientation = SharpDX.Matrix.RotationYawPitchRoll(y1, x11, 0.0f);

                            SharpDX.Matrix mtrxTransform = mtrxTransformOrientation * mtrxTranslate;
                            ApplyTransform(ref dd2, ref mtrxTransformOrientation, ref mtrxTranslate);
                            aDD[i] = dd2;
                        });

                        DrawData.Dispose(dd);
                        dd = (DrawData11)CombineDrawData(new List<DrawData>(aDD), false, true);
                    }
                }
            }

            ddRef = dd;
        }

    }
}
