/*
 * Turns 3D line, rectangle and point inputs into DrawData3DDirectX objects for the DirectX9
 * engine. Hairline lines become vertex lists or stored line vectors. Wide lines are built from one
 * cylinder mesh per segment or dash. Each cylinder is moved to the segment's midpoint, rotated to
 * the segment's direction, and all cylinders are merged into one object with CombineDrawData.
 * Patterned lines are first split into dash endpoint pairs by CreatePatterned3DHairLine, and those
 * pairs are read two at a time. Rectangles become a flat two-triangle quad whose normals are
 * turned toward the camera, and points become a colored Dots vertex array.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D9;
using D11 = SharpDX.Direct3D11;

namespace ElvaRo.RenderingEngine9
{
	#region RenderingEngine9
	/// <summary>
    /// DirectX9 Rendering engine for LightningChart.
	/// </summary>
    partial class RenderingEngine9 : RenderingEngineBase
    {
        #region override MakePointDrawData3D
        /// <summary>
        /// Rebuilds a line's draw data with a single color. The object passed in through ddRef is
        /// reused when it is a DrawData3DDirectX, and the result is written back through ddRef at
        /// the end. Hairline input keeps raw vectors or vertices. Any other optimization is turned
        /// into merged cylinder meshes.
        /// </summary>
        public override void UpdateLineDrawData3D(ref DrawData ddRef, Vector3[] coordsW, bool separateLines, float width, LineOptimization lineOptimization, LinePattern linePattern, int patternScale, LineAntialias aa, ColorRD color, LineJointMitering lineJointMitering)
        {
            // When ddRef is null or of another DrawData type, a new object is created, and it
            // replaces ddRef at the end.
            DrawData3DDirectX dd = ddRef as DrawData3DDirectX;
            if(dd == null)
            {
                dd = new DrawData3DDirectX(this);
            }

            DrawDataType3D ddType = DrawDataType3D.LineStripPrimitives;
            // With no coordinates the method returns before the final assignment, so ddRef keeps
            // whatever it held on entry.
            if(coordsW == null || coordsW.Length < 1)
            {
                return;
            }

            // Four layouts come from two flags: separate segments or a connected strip, and
            // hairline or not. Only the hairline cases keep the DxLine types in the branch below.
            if(separateLines)
            {
                if(LineOptimization.Hairline == lineOptimization)
                {
                    ddType = DrawDataType3D.LinesDxLine;
                }
                else
                {
                    ddType = DrawDataType3D.LineListPrimitives;
                }
            }
            else
            {
                if(LineOptimization.Hairline == lineOptimization)
                {
                    ddType = DrawDataType3D.LineStripDxLine;
                }
                else
                {
                    ddType = DrawDataType3D.LineStripPrimitives;
                }
            }

            // One ARGB value is used both for LineColor and for every vertex and cylinder built
            // below.
            int iColor = color.ToArgb();
            dd.LineAntiAliasing = aa;
            dd.LineColor = System.Drawing.Color.FromArgb(iColor);
            // Both buffers are cleared so that a reused object does not keep vertices or vectors
            // from an earlier build next to the new ones.
            dd.PrimitiveVertices = null;
            dd.DxLineVectors = null;

            int count = coordsW.Length;
            if(DrawDataType3D.LinesDxLine == ddType || DrawDataType3D.LineStripDxLine == ddType)
            {
                dd.LinePattern = linePattern;
                dd.LinePatternScale = patternScale;
                // The sign of width picks the representation. A positive width keeps the
                // coordinate array as DxLineVectors. Zero or negative width produces plain
                // primitive vertices instead.
                if(0 < width)
                {
                    dd.LineWidth = width;
                    dd.DxLineVectors = coordsW;
                    if(separateLines)
                        dd.Type = DrawDataType3D.LinesDxLine;
                    else
                        dd.Type = DrawDataType3D.LineStripDxLine;
                }
                else
                {
                    if(separateLines)
                        dd.Type = DrawDataType3D.LineListPrimitives;
                    else
                        dd.Type = DrawDataType3D.LineStripPrimitives;

                    // The width is stored negated, so a width of -2 stores LineWidth 2 and a width
                    // of 0 stores 0.
                    dd.LineWidth = -width;
                    dd.PrimitiveVertices = new PositionColored[count];
                    for(int i = 0; i < count; i++)
                    {
                        dd.PrimitiveVertices[i].X = coordsW[i].X;
                        dd.PrimitiveVertices[i].Y = coordsW[i].Y;
                        dd.PrimitiveVertices[i].Z = coordsW[i].Z;
                        dd.PrimitiveVertices[i].Color = iColor;
                    }
                }
            }
            else if(DrawDataType3D.LineStripPrimitives == ddType)
            {
                // Wide connected lines are drawn as triangle meshes, one cylinder for each pair of
                // consecutive points.
                dd.Type = DrawDataType3D.TriangleListPrimitives;

                // The cylinder's side count scales with width, at least 3. A width of 0.5 gives 10
                // slices, while 0.1 gives 2, which is raised to 3.
                int iSlices = (int)(20.0f * width);
                if(iSlices < 3)
                {
                    iSlices = 3;
                }

                if(LinePattern.Solid == linePattern)
                {
                    // N points give N-1 segments. Each parallel iteration fills its own slot i, so
                    // the array needs no locking.
                    DrawData3DDirectX[] aDD = new DrawData3DDirectX[count - 1];

                    Parallel.For(0, count - 1, SM.DefaultParallelOptions, new Action<int>(delegate(int i)
                        {
                            Vector3 v3Loc = coordsW[i];
                            // v keeps its full length here, because the cylinder length and the
                            // midpoint translation (start + v/2) both depend on it.
                            Vector3 v = (coordsW[i + 1] - coordsW[i]);

                            DrawData3DDirectX dd1 = (DrawData3DDirectX) CreateCylinderFor3DLine(width, width, v.Length(), iSlices, 1, iColor, iColor);
                            Matrix mat = Matrix.Translation(v3Loc + v / 2.0f);

                            Vector3 v3 = new Vector3(v.X, v.Y, v.Z);
                            v3.Normalize();
                            // phi is the yaw around Y taken from the X and Z parts of the
                            // direction. r is the angle from +Y plus PI_Per2Double. Tracing a
                            // segment along +Y: phi = atan2(0,0) = 0 and acos(1) = 0, so r equals
                            // PI_Per2Double.
                            float phi = (float)Math.Atan2(v3.X, v3.Z);
                            float r = (float)(Math.Acos(v3.Y) + RenderingEngineBase.PI_Per2Double);
                            Matrix matRot = Matrix.RotationYawPitchRoll(phi, r, 0);
                            Matrix matta = matRot * mat;

                            // ApplyTransform takes the rotation and the translation separately, in
                            // that order, so the mesh is rotated about its own center before being
                            // moved to the midpoint.
                            ApplyTransform(ref dd1, ref matRot, ref mat);
                            aDD[i] = dd1;
                        }));

                    // The old object is disposed before the variable is replaced by the merged
                    // mesh, and that merged mesh is what goes back through ddRef.
                    dd.Dispose();
                    dd = (DrawData3DDirectX) CombineDrawData(new List<DrawData3DDirectX>(aDD));
                }
                else
                {
                    // CreatePatterned3DHairLine returns dash endpoints as consecutive pairs (0,1),
                    // (2,3), …, and each pair becomes one cylinder.
                    Vector3ColorInt[] aCoords = CreatePatterned3DHairLine(coordsW, null, separateLines, linePattern, patternScale, iColor);
                    count = aCoords.Length;
                    // The array holds count-1 slots, but the loop below fills only the first
                    // count/2 of them, one per dash pair.
                    DrawData3DDirectX[] aDD = new DrawData3DDirectX[Math.Max(count - 1, 0)];

                    Parallel.For(0, count / 2, SM.DefaultParallelOptions, new Action<int>(delegate(int i)
                    {
                        Vector3 v3LocOri = aCoords[i*2].Position;

                        Vector3 v = (aCoords[i*2 + 1].Position - aCoords[i*2].Position);
                        Vector3 v3Loc = v3LocOri + v / 2.0f;

                        DrawData3DDirectX dd1 = (DrawData3DDirectX)CreateCylinderFor3DLine(width, width, v.Length(), iSlices, 1, iColor, iColor);
                        Matrix mat = Matrix.Translation(v3Loc);

                        Vector3 v3 = new Vector3(v.X, v.Y, v.Z);
                        v3.Normalize();
                        float phi = (float)Math.Atan2(v3.X, v3.Z);
                        float r = (float)(Math.Acos(v3.Y) + RenderingEngineBase.PI_Per2Double);
                        Matrix matRot = Matrix.RotationYawPitchRoll(phi, r, 0);
                        Matrix matta = matRot * mat;


                        ApplyTransform(ref dd1, ref matRot, ref mat);
                        aDD[i] = dd1;
                    }));

                    dd.Dispose();
                    dd = (DrawData3DDirectX)CombineDrawData(new List<DrawData3DDirectX>(aDD));
                }
            }
            else if(DrawDataType3D.LineListPrimitives == ddType)
            {
                dd.Type = DrawDataType3D.TriangleListPrimitives;

                int iSlices = (int)(20.0f * width);
                if(iSlices < 3)
                {
                    iSlices = 3;
                }

                if(LinePattern.Solid == linePattern)
                {
                    // Separate lines read the input as independent pairs. With 5 points the
                    // segments are (0,1) and (2,3), and point 4 is ignored.
                    DrawData3DDirectX[] aDD = new DrawData3DDirectX[count / 2];

                    Parallel.For(0, count / 2, SM.DefaultParallelOptions, delegate(int iRound)
                        {
                            int i = iRound * 2;
                            Vector3 v3LocOri = coordsW[i];
                            Vector3 v = (coordsW[i + 1] - coordsW[i]);

                            DrawData3DDirectX dd1 = (DrawData3DDirectX) CreateCylinderFor3DLine(width, width, v.Length(), iSlices, 1, iColor, iColor);
                            Matrix mat = Matrix.Translation(v3LocOri + v / 2.0f);

                            // Normalizing in place is done only after the midpoint translation has
                            // been built from the full-length v.
                            v.Normalize();
                            float phi = (float) Math.Atan2(v.X, v.Z);
                            float r = (float) (Math.Acos(v.Y) + RenderingEngineBase.PI_Per2Double);
                            Matrix matRot = Matrix.RotationYawPitchRoll(phi, r, 0);

                            ApplyTransform(ref dd1, ref matRot, ref mat);
                            aDD[iRound] = dd1;
                        });

                    dd.Dispose();
                    dd = (DrawData3DDirectX)CombineDrawData(new List<DrawData3DDirectX>(aDD));
                }
                else
                {
                    Vector3ColorInt[] aCoords = CreatePatterned3DHairLine(coordsW, null, separateLines, linePattern, patternScale, iColor);
                    count = aCoords.Length;
                    // When the pattern yields no endpoints, dd stays the existing object: it is
                    // typed as a triangle list, and both its vertex and vector buffers have been
                    // cleared above.
                    if(0 < count)
                    {
                        DrawData3DDirectX[] aDD = new DrawData3DDirectX[count - 1];

                        Parallel.For(0, count/2, SM.DefaultParallelOptions, new Action<int>(delegate(int i)
                        {
                            Vector3 v3LocOri = aCoords[i * 2].Position;

                            Vector3 v = (aCoords[i * 2 + 1].Position - aCoords[i * 2].Position);
                            Vector3 v3Loc = v3LocOri + v / 2.0f;

                            DrawData3DDirectX dd1 = (DrawData3DDirectX)CreateCylinderFor3DLine(width, width, v.Length(), iSlices, 1, iColor, iColor);
                            Matrix mat = Matrix.Translation(v3Loc);

                            Vector3 v3 = new Vector3(v.X, v.Y, v.Z);
                            v3.Normalize();
                            float phi = (float)Math.Atan2(v3.X, v3.Z);
                            float r = (float)(Math.Acos(v3.Y) + RenderingEngineBase.PI_Per2Double);
                            Matrix matRot = Matrix.RotationYawPitchRoll(phi, r, 0);
                            Matrix matta = matRot * mat;


                            ApplyTransform(ref dd1, ref matRot, ref mat);
                            aDD[i] = dd1;
                        }));

                        dd.Dispose();
                        dd = (DrawData3DDirectX)CombineDrawData(new List<DrawData3DDirectX>(aDD));
                    }
                }
            }


            // Publishes either the reused object or the merged mesh that replaced it.
            ddRef = dd;
        }

        
        /// <summary>
        /// Empty for this engine, so calling it changes nothing.
        /// </summary>
        public override void ChangeGeometryShader()
        {
        }


        /// <summary>
        /// Builds new line draw data with one color per input point. aColors[0] sets LineColor, and
        /// the per-point branches read aColors[i] for every coordinate index, so aColors needs at
        /// least as many entries as coordsW. Returns null for null or empty input.
        /// </summary>
        public override DrawData MakeLineDrawData3D(Vector3[] coordsW, bool separateLines, float width, LineOptimization lineOptimization, LinePattern linePattern, int patternScale, LineAntialias aa, ColorRD[] aColors, LineJointMitering lineJointMitering)
        {
            if(coordsW == null || coordsW.Length < 1)
            {
                return null;
            }

            // Hairline input maps to primitive line lists or strips. Any other optimization maps
            // to the DxLine types, which the branches below build as cylinder meshes.
            DrawDataType3D ddType = DrawDataType3D.LineStripPrimitives;
            if(separateLines)
            {
                if(LineOptimization.Hairline == lineOptimization)
                {
                    ddType = DrawDataType3D.LineListPrimitives;
                }
                else
                {
                    ddType = DrawDataType3D.LinesDxLine;
                }
            }
            else
            {
                if(LineOptimization.Hairline == lineOptimization)
                {
                    ddType = DrawDataType3D.LineStripPrimitives;
                }
                else
                {
                    ddType = DrawDataType3D.LineStripDxLine;
                }
            }

            DrawData3DDirectX dd = new DrawData3DDirectX(this);
            dd.LineAntiAliasing = aa;
            // The first point's color becomes the object's overall line color.
            dd.LineColor = System.Drawing.Color.FromArgb(aColors[0].ToArgb());
            dd.LinePattern = linePattern;
            dd.LinePatternScale = patternScale;
            dd.LineWidth = width;
            dd.Type = ddType;
            dd.PrimitiveVertices = null;
            dd.DxLineVectors = null;

            if(DrawDataType3D.LineListPrimitives == ddType || DrawDataType3D.LineStripPrimitives == ddType)
            {
                if(coordsW != null)
                {
                    if(LinePattern.Solid == linePattern)
                    {
                        int count = coordsW.Length;
                        PositionColored[] aPrimitiveVertices = new PositionColored[count];

                        // Solid hairlines copy each point into a vertex with that point's own
                        // color. Each iteration writes only index i, so the parallel fill needs no
                        // locking.
                        Parallel.For(0, count, SM.DefaultParallelOptions, new Action<int>(delegate(int i)
                        {
                            aPrimitiveVertices[i].X = coordsW[i].X;
                            aPrimitiveVertices[i].Y = coordsW[i].Y;
                            aPrimitiveVertices[i].Z = coordsW[i].Z;
                            aPrimitiveVertices[i].Color = aColors[i].ToArgb();
                        }));

                        dd.PrimitiveVertices = aPrimitiveVertices;
                    }
                    else
                    {
                        // The pattern path converts every color to ARGB first.
                        // MakePatternedHairLine3D then fills dd through its ref parameter.
                        int count = aColors.Length;
                        int[] aiColors = new int[count];
                        for(int i = 0; i < count; i++)
                        {
                            aiColors[i] = aColors[i].ToArgb();
                        }
                        MakePatternedHairLine3D(ref dd, ref coordsW, aiColors, linePattern, patternScale, separateLines);
                        // The type is forced to a line list after the call, whatever the helper
                        // set, because the dashes are disjoint segments.
                        dd.Type = DrawDataType3D.LineListPrimitives;
                    }
                }
                else
                {
                    dd.PrimitiveVertices = null;
                }
            }
            else if(DrawDataType3D.LineStripDxLine == ddType)
            {
                // A connected wide line becomes a triangle-list mesh made of one cylinder per
                // consecutive point pair.
                dd.Type = DrawDataType3D.TriangleListPrimitives;

                int iSlices = (int)(20.0f * width);
                if(iSlices < 3)
                {
                    iSlices = 3;
                }

                int count = coordsW.Length;
                if(LinePattern.Solid == linePattern)
                {
                    DrawData3DDirectX[] aDD = new DrawData3DDirectX[count - 1];

                    Parallel.For(0, count - 1, SM.DefaultParallelOptions, new Action<int>(delegate(int i)
                    {
                        Vector3 v3Loc = coordsW[i];
                        Vector3 v = (coordsW[i + 1] - coordsW[i]);
                        // Each cylinder receives the colors of both of its end points. With
                        // aColors red then blue for points 0 and 1, the first cylinder is created
                        // with red and blue ends.
                        int iColor1 = aColors[i].ToArgb();
                        int iColor2 = aColors[i+1].ToArgb();

                        DrawData3DDirectX dd1 = (DrawData3DDirectX)CreateCylinderFor3DLine(width, width, v.Length(), iSlices, 1, iColor1, iColor2);
                        Matrix mat = Matrix.Translation(v3Loc + v / 2.0f);

                        Vector3 v3 = new Vector3(v.X, v.Y, v.Z);
                        v3.Normalize();
                        float phi = (float)Math.Atan2(v3.X, v3.Z);
                        float r = (float)(Math.Acos(v3.Y) + RenderingEngineBase.PI_Per2Double);
                        Matrix matRot = Matrix.RotationYawPitchRoll(phi, r, 0);
                        Matrix matta = matRot * mat;

                        ApplyTransform(ref dd1, ref matRot, ref mat);
                        aDD[i] = dd1;
                    }));

                    dd.Dispose();
                    dd = (DrawData3DDirectX) CombineDrawData(new List<DrawData3DDirectX>(aDD));
                }
                else
                {
                    // For patterned strips the end colors come from the pattern output, whose
                    // entries carry their own Color next to each dash endpoint.
                    count = aColors.Length;
                    int[] aiColors = new int[count];
                    for(int i = 0; i < count; i++)
                    {
                        aiColors[i] = aColors[i].ToArgb();
                    }
                    // The colors go in as an int array here, while UpdateLineDrawData3D passes a
                    // single int for the whole line.
                    Vector3ColorInt[] aCoords = CreatePatterned3DHairLine(coordsW, null, separateLines, linePattern, patternScale, aiColors);
                    count = aCoords.Length;
                    DrawData3DDirectX[] aDD = new DrawData3DDirectX[Math.Max(count - 1, 0)];

                    Parallel.For(0, count/2, SM.DefaultParallelOptions, new Action<int>(delegate(int i)
                    {
                        Vector3 v3Loc = aCoords[i * 2].Position;

                        Vector3 v = (aCoords[i * 2 + 1].Position - aCoords[i * 2].Position);
                        // Dash i spans entries 2i and 2i+1, so those two entries supply the
                        // cylinder's two end colors.
                        int iColor1 = aCoords[i * 2].Color;
                        int iColor2 = aCoords[i * 2 + 1].Color;

                        DrawData3DDirectX dd1 = (DrawData3DDirectX)CreateCylinderFor3DLine(width, width, v.Length(), iSlices, 1, iColor1, iColor2);
                        Matrix mat = Matrix.Translation(v3Loc + v / 2.0f);

                        Vector3 v3 = new Vector3(v.X, v.Y, v.Z);
                        v3.Normalize();
                        float phi = (float)Math.Atan2(v3.X, v3.Z);
                        float r = (float)(Math.Acos(v3.Y) + RenderingEngineBase.PI_Per2Double);
                        Matrix matRot = Matrix.RotationYawPitchRoll(phi, r, 0);
                        Matrix matta = matRot*mat;


                        ApplyTransform(ref dd1, ref matRot, ref mat);
                        aDD[i] = dd1;
                    }));

                    dd.Dispose();
                    dd = (DrawData3DDirectX) CombineDrawData(new List<DrawData3DDirectX>(aDD));
                }
            }
            else if(DrawDataType3D.LinesDxLine == ddType)
            {
                // The separate wide-line case builds its cylinders in sequential loops and
                // collects them in a list, rather than using fixed-size arrays filled in parallel.
                int iSlices = (int)(20.0f * width);
                if(iSlices < 3)
                {
                    iSlices = 3;
                }

                int count = coordsW.Length;
                
                // Capacity is taken from the coordinate count. The pattern branch may add a
                // different number of items, and the list grows as needed.
                List<DrawData3DDirectX> lstDD = new List<DrawData3DDirectX>(count);

                if(LinePattern.Solid != linePattern)
                {
                    count = aColors.Length;
                    int[] aiColors = new int[count];
                    for (int i = 0; i < count; i++)
                    {
                        aiColors[i] = aColors[i].ToArgb();
                    }
                    Vector3ColorInt[] a = CreatePatterned3DHairLine(coordsW, null, separateLines, linePattern, patternScale, aiColors);
                    // Stepping by 2 with i < Length-1 takes complete endpoint pairs only. With 5
                    // entries, pairs (0,1) and (2,3) are drawn and entry 4 is dropped.
                    for(int i = 0; i < a.Length - 1; i += 2)
                    {
                        Vector3 v3LocOri = a[i].Position;

                        Vector3 v = (a[i + 1].Position - a[i].Position);
                        Vector3 v3Loc = v3LocOri + v / 2.0f;

                        // This path calls CreateCylinder, while the strip paths above call
                        // CreateCylinderFor3DLine, with the same size, slice and color arguments.
                        DrawData3DDirectX dd1 = (DrawData3DDirectX)CreateCylinder(width, width, v.Length(), iSlices, 1, a[i].Color, a[i + 1].Color);
                        Matrix mat = Matrix.Translation(v3Loc);


                        v3LocOri += v;

                        v.Normalize();
                        float phi = (float)Math.Atan2(v.X, v.Z);
                        float r = (float)(Math.Acos(v.Y) + RenderingEngineBase.PI_Per2Double);
                        Matrix matRot = Matrix.RotationYawPitchRoll(phi, r, 0);

                        ApplyTransform(ref dd1, ref matRot, ref mat);
                        lstDD.Add(dd1);
                    }
                }
                else
                {
                    // Solid separate lines treat coordsW as independent pairs with matching
                    // per-point colors. An odd trailing point is skipped.
                    for(int i = 0; i < count-1; i += 2)
                    {
                        Vector3 v3LocOri = coordsW[i];

                        Vector3 v = (coordsW[i + 1] - coordsW[i]);
                        
                        

                        DrawData3DDirectX dd1 = (DrawData3DDirectX)CreateCylinder(width, width, v.Length(), iSlices, 1, aColors[i].ToArgb(), aColors[i+1].ToArgb());
                        Matrix mat = Matrix.Translation(v3LocOri + v / 2.0f);
                        v3LocOri += v;

                        v.Normalize();
                        float phi = (float)Math.Atan2(v.X, v.Z);
                        float r = (float)(Math.Acos(v.Y) + RenderingEngineBase.PI_Per2Double);
                        Matrix matRot = Matrix.RotationYawPitchRoll(phi, r, 0);

                        


                        ApplyTransform(ref dd1, ref matRot, ref mat);
                        lstDD.Add(dd1);
                    }
                }

                // All collected cylinders are merged into one object, which replaces the disposed
                // placeholder and is returned.
                dd.Dispose();
                dd = (DrawData3DDirectX) CombineDrawData(lstDD);
            }

            return dd;
        }

        
        /// <summary>
        /// Builds a width × height rectangle centered at the origin in the XZ plane (Y = 0), either
        /// textured from an image or filled with the material's diffuse color. The result is
        /// written back through dd.
        /// </summary>
        public override void MakeRectangleDrawData3D(double width, double height, int imageAlpha, bool useImage, BitmapFillLayout fillLayout, int imageWidth, int imageHeight, IBitmapData image, int tileCountWidth, int tileCountHeight, Material material, Vector3 cameraLocation, ref int texture, ref DrawData dd)
        {
            DrawData3DDirectX dd1 = new DrawData3DDirectX(this);
            dd1.Type = DrawDataType3D.TriangleListPrimitives;

            // Half sizes put the center at the origin. For width 4 and height 2 the corners are
            // (±2, 0, ±1).
            float hh = (float)(height / 2.0);
            float hw = (float)(width / 2.0);

            
            float x1 = -hw;
            float y1 = hh;
            float x2 = hw;
            float y2 = -hh;


            // Two triangles share the diagonal from (x1,y1) to (x2,y2), covering the quad with six
            // non-indexed vertices.
            Vector3[] av3 = new Vector3[]
                                {
                                    new Vector3(x1, 0, y1),
                                    new Vector3(x2, 0, y1),
                                    new Vector3(x2, 0, y2),

                                    new Vector3(x1, 0, y1),
                                    new Vector3(x2, 0, y2),
                                    new Vector3(x1, 0, y2),
                                };


            if(useImage)
            {
                PointFloat[] aTuv;
                bool tiledVertices = false;

                float texU = 1.0f;
                float texV = 1.0f;

                // When the device needs power-of-two textures, the maximum texture coordinates
                // come from TextureCoordinateMaxForNonPow2 and the image's own size, instead of
                // the full 0..1 range.
                if(m_bRequirePowerOf2TextureSize)
                {
                    SizeFloat sizeI = image.GetSize();
                    int imageWidth1 = (int)sizeI.Width;
                    int imageHeight1 = (int)sizeI.Height;

                    // texU and texV are both initialized to 1 above, and this call sets them from
                    // the image's width and height.
                    TextureCoordinateMaxForNonPow2(imageWidth1, imageHeight1, out texU, out texV);

                    aTuv = new PointFloat[]
                                       {
                                           new PointFloat(0,0),
                                           new PointFloat(texU,0),
                                           new PointFloat(texU,texV),
                                           new PointFloat(0,0),
                                           new PointFloat(texU,texV),
                                           new PointFloat(0,texV),
                                       };

                    // In this mode tiling is done with geometry. Each tile is its own quad
                    // carrying the same 0..texU, 0..texV texture coordinates.
                    if(BitmapFillLayout.Tile == fillLayout)
                    {
                        tiledVertices = true;
                        // Six vertices per tile. A 2×3 tiling gives 6 tiles and 36 vertices, and
                        // zero in either count gives an empty array.
                        int tileCount = tileCountWidth * tileCountHeight;
                        dd1.PositionNormalTextured = new PositionNormalTextured[tileCount * 2 * 3];
                        int index = 0;
                        float tileWidth = (float)width / tileCountWidth;
                        float tileHeight = (float)height / tileCountHeight;
                        // Columns are the outer loop and rows the inner one, so the vertices are
                        // stored column by column. Rows step downward from y1 toward y2.
                        for(int col = 0; col < tileCountWidth; col++)
                        {
                            float tx1 = x1 + col * tileWidth;
                            float tx2 = tx1 + tileWidth;
                            for(int row = 0; row < tileCountHeight; row++)
                            {
                                float ty1 = y1 - row * tileHeight;
                                float ty2 = ty1 - tileHeight;

                                Vector3[] av3Tile = new Vector3[]
                                                    {
                                                        new Vector3(tx1, 0, ty1),
                                                        new Vector3(tx2, 0, ty1),
                                                        new Vector3(tx2, 0, ty2),

                                                        new Vector3(tx1, 0, ty1),
                                                        new Vector3(tx2, 0, ty2),
                                                        new Vector3(tx1, 0, ty2),
                                                    };

                                // k indexes the same six-vertex triangle order as the untiled
                                // quad, so aTuv[k] lines up with av3Tile[k].
                                for(int k = 0; k < 6; k++)
                                {
                                    dd1.PositionNormalTextured[index].Position.X = av3Tile[k].X;
                                    dd1.PositionNormalTextured[index].Position.Y = av3Tile[k].Y;
                                    dd1.PositionNormalTextured[index].Position.Z = av3Tile[k].Z;
                                    dd1.PositionNormalTextured[index].Tuv.X = aTuv[k].X;
                                    dd1.PositionNormalTextured[index].Tuv.Y = aTuv[k].Y;
                                    index++;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without the power-of-two limit, tiling is done with texture coordinates on a
                    // single quad. A 3×2 tiling gives u from 0 to 3 and v from 0 to 2.
                    if(BitmapFillLayout.Tile == fillLayout)
                    {
                        texU = tileCountWidth;
                        texV = tileCountHeight;
                    }


                    aTuv = new PointFloat[]
                                               {
                                                   new PointFloat(0,0),
                                                   new PointFloat(texU,0),
                                                   new PointFloat(texU,texV),
                                                   new PointFloat(0,0),
                                                   new PointFloat(texU,texV),
                                                   new PointFloat(0,texV),
                                               };
                }


                // Any case that did not build tiles uses the six base quad vertices with the
                // coordinates chosen above.
                if(!tiledVertices)
                {
                    dd1.PositionNormalTextured = new PositionNormalTextured[6];
                    for(int i = 0; i < 6; i++)
                    {
                        dd1.PositionNormalTextured[i].Position.X = av3[i].X;
                        dd1.PositionNormalTextured[i].Position.Y = av3[i].Y;
                        dd1.PositionNormalTextured[i].Position.Z = av3[i].Z;
                        dd1.PositionNormalTextured[i].Tuv.X = aTuv[i].X;
                        dd1.PositionNormalTextured[i].Tuv.Y = aTuv[i].Y;
                    }
                }

                dd1.Type = DrawDataType3D.TexturedTriangleListPrimitives;
                // Normals are derived from the triangle vertices. Only vertex 0 is then tested
                // against the camera, so the quad is treated as one plane.
                CalculateNormalsPositionNormalTextured(dd1.PositionNormalTextured, true);

                // The Length check covers the empty tiled case. When the angle between the normal
                // and the camera-to-vertex direction is below PI_Per2Double, every normal is
                // flipped.
                if(dd1.PositionNormalTextured.Length > 0 && PI_Per2Double > RenderingEngine.RenderingEngineBase.CalcAngleBetweenVectors(dd1.PositionNormalTextured[0].Normal, dd1.PositionNormalTextured[0].Position - cameraLocation))
                {
                    FlipNormals(dd1.PositionNormalTextured);
                }
            }
            else
            {

                dd1.Type = DrawDataType3D.TriangleListPrimitives;

                // The untextured quad uses the material's diffuse color for all six vertices.
                int cDiffuse = material.m_diffuseColor.ToArgb();

                dd1.PrimitiveVerticesWithNormals = new PositionNormalColored[6];
                for(int i = 0; i < 6; i++)
                {
                    dd1.PrimitiveVerticesWithNormals[i].Position.X = av3[i].X;
                    dd1.PrimitiveVerticesWithNormals[i].Position.Y = av3[i].Y;
                    dd1.PrimitiveVerticesWithNormals[i].Position.Z = av3[i].Z;

                    dd1.PrimitiveVerticesWithNormals[i].Color = cDiffuse;
                }
                CalculateNormalsForNonIndexedTriangleList(dd1.PrimitiveVerticesWithNormals, true);
                // Same camera test as the textured path, applied to the colored vertices.
                float ang = RenderingEngine.RenderingEngineBase.CalcAngleBetweenVectors(dd1.PrimitiveVerticesWithNormals[0].Normal, dd1.PrimitiveVerticesWithNormals[0].Position - cameraLocation);
                if(PI_Per2Double > ang)
                {
                    FlipNormals(dd1.PrimitiveVerticesWithNormals);
                }
            }


            dd = dd1;
        }
        

        /// <summary>
        /// Builds a Dots object with one vertex per entry in coordsW, all sharing one color.
        /// </summary>
        public override DrawData MakePointDrawData3D(PointFloat3DWithIndex[] coordsW, ColorRD color, int count)
        {
            DrawData3DDirectX dd = new DrawData3DDirectX(this);
            dd.Type = DrawDataType3D.Dots;
            int length = coordsW.Length;
            PositionColored[] aVertices = new PositionColored[length];
            int iColor = color.ToArgb();
            // count only selects a parallel or a sequential fill. The number of vertices is always
            // coordsW.Length, and each index is written once either way.
            if(c_ParallelForMinCount < count)
            {
                Parallel.For(0, length, SM.DefaultParallelOptions, new Action<int>(delegate(int i)
                {
                    aVertices[i].Color = iColor;
                    aVertices[i].X = coordsW[i].X;
                    aVertices[i].Y = coordsW[i].Y;
                    aVertices[i].Z = coordsW[i].Z;
                }));
            }
            else
            {
                for(int i = 0; i < length; i++)
                {
                    aVertices[i].Color = iColor;
                    aVertices[i].X = coordsW[i].X;
                    aVertices[i].Y = coordsW[i].Y;
                    aVertices[i].Z = coordsW[i].Z;
                }
            }

            dd.PrimitiveVertices = aVertices;

            return dd;
        }

        
        /// <summary>
        /// Same as the single-color overload, but vertex i takes aColor[i], so aColor needs at
        /// least coordsW.Length entries.
        /// </summary>
        public override DrawData MakePointDrawData3D(PointFloat3DWithIndex[] coordsW, ColorRD[] aColor, int count)
        {
            DrawData3DDirectX dd = new DrawData3DDirectX(this);
            dd.Type = DrawDataType3D.Dots;
            int length = coordsW.Length;
            PositionColored[] aVertices = new PositionColored[length];
            
            // The same count threshold picks between the parallel and the sequential fill as in
            // the single-color overload.
            if(c_ParallelForMinCount < count)
            {
                Parallel.For(0, length, SM.DefaultParallelOptions, new Action<int>(delegate(int i)
                {
                    aVertices[i].Color = aColor[i].ToArgb();
                    aVertices[i].X = coordsW[i].X;
                    aVertices[i].Y = coordsW[i].Y;
                    aVertices[i].Z = coordsW[i].Z;
                }));
            }
            else
            {
                for(int i = 0; i < length; i++)
                {
                    aVertices[i].Color = aColor[i].ToArgb();
                    aVertices[i].X = coordsW[i].X;
                    aVertices[i].Y = coordsW[i].Y;
                    aVertices[i].Z = coordsW[i].Z;
                }
            }

            dd.PrimitiveVertices = aVertices;

            return dd;
        }

        
        #endregion

    }
	#endregion

}
