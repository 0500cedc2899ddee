/*
 * Hit-tests a mouse point against 2D line lists, line strips, thick lines and triangle lists, and
 * prepares vertex data: capturing a texture to bitmap data, flipping and computing normals,
 * transforming draw data and building triangle arrays. The IsMouseOver overloads and
 * IsMouseOverThickGSLine pick segments from their vertex arrays and hand each one to
 * IsMouseOverLine, which moves the mouse into the segment's frame and tests a padded rectangle
 * around it. The PointIsInsideTriangleList overloads test each triangle with
 * CheckIfPointIsInsideTriangle, some always through Parallel.For and some only above a size
 * threshold. In every hit test, instance offsets are added to vertex positions before testing, so
 * the same vertices are checked once per instance.
 */
using System;




using System.Drawing;

namespace ElvaRo.RenderingEngine11

{
    internal partial class RenderingEngine11 : RenderingEngine.RenderingEngineBase, RenderingDefinitions.IDebugRE

    {

        /// <summary>
        /// Returns true as soon as any segment, at any instance offset, lies within reach of (x,
        /// y), and false for null or single-vertex input. Each segment is passed with tolerance 1
        /// and half width 0.5 (cfTolerance), so the hit band reaches 1.5 to each side of the line
        /// and 1 past each end.
        /// </summary>
        private bool IsMouseOver(TextureVector2[] aVerts, RenderingDefinitions.PointFloat[] aInstances, float x, float y, bool lineList)
        {
            if (aVerts != null && aVerts.Length > 1)
            {
                int iA1;
                int a;
                SharpDX.Vector2 a1, a2, a3;
                int liststep = 2;
                if (lineList)
                {
                    // line list
                    iA1 = aVerts.Length;
                    // Rounding the count down to even drops an unpaired last vertex: for 5
                    // vertices a becomes 4, so i takes 0 and 2 and the pairs 0-1 and 2-3 are
                    // tested.
                    iA1 /= 2;
                    iA1 *= 2;
                    a = iA1;
                    liststep = 2;

                }
                else
                {
                    // line strip

                    iA1 = aVerts.Length;
                    // A strip joins each vertex to the next, so a is one less than the count: 4
                    // vertices give segments 0-1, 1-2 and 2-3.
                    a = iA1 - 1;
                    liststep = 1;

                }

                float cfTolerance = 0.5f;
                // With no instances the vertices are tested at their own positions; otherwise only
                // the offset copies are tested, never the untranslated vertices.
                if (aInstances == null || aInstances.Length == 0)
                {
                    // a1 to a3 are refilled on every pass because IsMouseOverLine takes them by
                    // ref and overwrites a2 and a3 with values relative to a1.
                    for (int i = 0; i < a; i += liststep)
                    {
                        a1.X = aVerts[i].X;
                        a1.Y = aVerts[i].Y;
                        a2.X = aVerts[i + 1].X;
                        a2.Y = aVerts[i + 1].Y;
                        a3.X = x;
                        a3.Y = y;
                        if (IsMouseOverLine(1, ref a1, ref a2, ref a3, cfTolerance) == true)
                            return true;
                    }
                }
                else
                {
                    int nInstances = aInstances.Length;
                    // Each instance offset shifts both segment ends, while the mouse point stays
                    // unshifted.
                    for (int j = 0; j < aInstances.Length; j++)
                    {
                        RenderingDefinitions.PointFloat inst = aInstances[j];
                        {
                            for (int i = 0; i < a; i += liststep)
                            {
                                a1.X = aVerts[i].X + inst.X;
                                a1.Y = aVerts[i].Y + inst.Y;
                                a2.X = aVerts[i + 1].X + inst.X;
                                a2.Y = aVerts[i + 1].Y + inst.Y;
                                a3.X = x;
                                a3.Y = y;
                                if (IsMouseOverLine(1, ref a1, ref a2, ref a3, cfTolerance) == true)
                                    return true;



                            }

                        }
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Same segment walk and tolerances as the TextureVector2 overload, reading X and Y from
        /// Vector2ColorInt vertices.
        /// </summary>
        private bool IsMouseOver(Vector2ColorInt[] aVerts, RenderingDefinitions.PointFloat[] aInstances, float x, float y, bool lineList)
        {
            if (aVerts != null && aVerts.Length > 1)
            {
                int iA1;
                int a;
                SharpDX.Vector2 a1, a2, a3;
                int liststep = 2;
                if (lineList)
                {
                    // line list
                    iA1 = aVerts.Length;
                    // An unpaired last vertex is left out, so aVerts[i + 1] stays in range.
                    a = iA1 - 1;
                    liststep = 2;

                }
                else
                {
                    // line strip

                    iA1 = aVerts.Length;
                    a = iA1 - 1;
                    // A strip joins each vertex to the next. For 3 vertices segments 0-1 and
                    // 1-2 are tested.
                    if (0 < a)
                        liststep = 1;
                    else
                        liststep = 2;
                }

                float cfTolerance = 0.5f;
                if (aInstances == null || aInstances.Length == 0)
                {
                    for (int i = 0; i < a; i += liststep)
                    {
                        a1.X = aVerts[i].X;
                        a1.Y = aVerts[i].Y;
                        a2.X = aVerts[i + 1].X;
                        a2.Y = aVerts[i + 1].Y;
                        a3.X = x;
                        a3.Y = y;
                        if (IsMouseOverLine(1, ref a1, ref a2, ref a3, cfTolerance) == true)
                            return true;
                    }
                }
                else
                {
                    int nInstances = aInstances.Length;
                    for (int j = 0; j < aInstances.Length; j++)
                    {
                        RenderingDefinitions.PointFloat inst = aInstances[j];
                        {
                            for (int i = 0; i < a; i += liststep)
                            {
                                a1.X = aVerts[i].X + inst.X;
                                a1.Y = aVerts[i].Y + inst.Y;
                                a2.X = aVerts[i + 1].X + inst.X;
                                a2.Y = aVerts[i + 1].Y + inst.Y;
                                a3.X = x;
                                a3.Y = y;
                                if (IsMouseOverLine(1, ref a1, ref a2, ref a3, cfTolerance) == true)
                                    return true;



                            }

                        }
                    }
                }
            }
            return false;
        }



        /// <summary>
        /// Same test as the other IsMouseOver overloads, reading coordinates from the Position
        /// member of Vector2Value vertices.
        /// </summary>
        private bool IsMouseOver(Vector2Value[] aVerts, RenderingDefinitions.PointFloat[] aInstances, float x, float y, bool lineList)
        {
            if (aVerts != null && aVerts.Length > 1)
            {
                int iA1;
                int a;
                SharpDX.Vector2 a1, a2, a3;
                int liststep = 2;
                if (lineList)
                {
                    // line list
                    iA1 = aVerts.Length;
                    // For a list, a = count - 1 with step 2 keeps i + 1 in range: 5 vertices give
                    // pairs 0-1 and 2-3, and the fifth vertex is not read.
                    a = iA1 - 1;
                    liststep = 2;

                }
                else
                {
                    // line strip

                    iA1 = aVerts.Length;
                    a = iA1 - 1;
                    // As in the Vector2ColorInt overload, every segment of the strip is tested.
                    if (0 < a)
                        liststep = 1;
                    else
                        liststep = 2;
                }

                float cfTolerance = 0.5f;
                if (aInstances == null || aInstances.Length == 0)
                {
                    for (int i = 0; i < a; i += liststep)
                    {
                        a1.X = aVerts[i].Position.X;
                        a1.Y = aVerts[i].Position.Y;
                        a2.X = aVerts[i + 1].Position.X;
                        a2.Y = aVerts[i + 1].Position.Y;
                        a3.X = x;
                        a3.Y = y;
                        if (IsMouseOverLine(1, ref a1, ref a2, ref a3, cfTolerance) == true)
                            return true;
                    }
                }
                else
                {
                    int nInstances = aInstances.Length;
                    for (int j = 0; j < aInstances.Length; j++)
                    {
                        RenderingDefinitions.PointFloat inst = aInstances[j];
                        {
                            for (int i = 0; i < a; i += liststep)
                            {
                                a1.X = aVerts[i].Position.X + inst.X;
                                a1.Y = aVerts[i].Position.Y + inst.Y;
                                a2.X = aVerts[i + 1].Position.X + inst.X;
                                a2.Y = aVerts[i + 1].Position.Y + inst.Y;
                                a3.X = x;
                                a3.Y = y;
                                if (IsMouseOverLine(1, ref a1, ref a2, ref a3, cfTolerance) == true)
                                    return true;



                            }

                        }
                    }
                }
            }
            return false;
        }



        /// <summary>
        /// Moves v2 and vMouse so that v1 is the origin, then rotates the mouse by the negated
        /// angle that CalcAngleOfLineVectorFloat gives for the segment; the bounds test treats the
        /// rotated frame as having the segment along the positive x axis from 0 to its length. A
        /// hit needs xPrim within cfTolerance of that span and yPrim within fLineWPer2 +
        /// cfTolerance of the axis. Example: length 10, tolerance 1, half width 0.5: xPrim 5 with
        /// yPrim 1.2 hits, while yPrim 1.6 or xPrim 11.5 misses.
        /// </summary>
        private static bool IsMouseOverLine(float cfTolerance, ref SharpDX.Vector2 v1, ref SharpDX.Vector2 v2, ref SharpDX.Vector2 vMouse, float fLineWPer2)
        {
            float angle = -CalcAngleOfLineVectorFloat(v1.X, v1.Y, v2.X, v2.Y);
            // v2 becomes the segment vector, whose Length() bounds xPrim below; since v2 and
            // vMouse are ref parameters, the caller's variables keep these shifted values.
            v2.X = v2.X - v1.X;
            v2.Y = v2.Y - v1.Y;
            vMouse.X = vMouse.X - v1.X;
            vMouse.Y = vMouse.Y - v1.Y;
            float cosAng = (float)Math.Cos(angle);
            float sinAng = (float)Math.Sin(angle);
            // Standard 2D rotation of the mouse offset by angle.
            float xPrim = vMouse.X * cosAng - vMouse.Y * sinAng;
            float yPrim = vMouse.X * sinAng + vMouse.Y * cosAng;
            if (xPrim >= -cfTolerance
                && xPrim <= v2.Length() + cfTolerance
                && yPrim >= -fLineWPer2 - cfTolerance
                && yPrim <= fLineWPer2 + cfTolerance)
                return true;
            return false;
        }

        /// <summary>
        /// Walks the vertices in groups of four and tests only the segment from the second to the
        /// third vertex of each group, e.g. 8 vertices give segments 1-2 and 5-6, using fLineWPer2
        /// as the half width and tolerance 1. Returns false when the array is null, shorter than 3
        /// or not a multiple of 4.
        /// </summary>
        private static bool IsMouseOverThickGSLine(Vector2ColorInt[] aVerts, RenderingDefinitions.PointFloat[] aInstances, float x, float y, float fLineWPer2)
        {

            bool mouseOver = false;
            if (aVerts != null && aVerts.Length >= 3)
            {

                int iStep = 4;
                int listStep = 4;

                // Rejecting counts that are not a multiple of 4 keeps i + 1 in range for every
                // group start i = 1, 5, 9 and so on.
                if ((aVerts.Length % iStep) != 0)
                    return mouseOver;



                SharpDX.Vector2 a1, a2, a3;
                for (int i = 1; i < aVerts.Length; i += listStep)
                {

                    a1.X = aVerts[i].X;
                    a1.Y = aVerts[i].Y;
                    a2.X = aVerts[i + 1].X;
                    a2.Y = aVerts[i + 1].Y;
                    a3.X = x;
                    a3.Y = y;
                    if (IsMouseOverLine(1, ref a1, ref a2, ref a3, fLineWPer2) == true)
                        return true;

                }


            }


            return mouseOver;

        }




        /// <summary>
        /// Same group-of-four segment test as the Vector2ColorInt overload, reading
        /// Vector2Value.Position.
        /// </summary>
        private static bool IsMouseOverThickGSLine(Vector2Value[] aVerts, RenderingDefinitions.PointFloat[] aInstances, float x, float y, float fLineWPer2)
        {

            bool mouseOver = false;
            if (aVerts != null && aVerts.Length >= 3)
            {

                int iStep = 4;
                int listStep = 4;

                if ((aVerts.Length % iStep) != 0)
                    return mouseOver;



                SharpDX.Vector2 a1, a2, a3;
                for (int i = 1; i < aVerts.Length; i += listStep)
                {

                    a1.X = aVerts[i].Position.X;
                    a1.Y = aVerts[i].Position.Y;
                    a2.X = aVerts[i + 1].Position.X;
                    a2.Y = aVerts[i + 1].Position.Y;
                    a3.X = x;
                    a3.Y = y;
                    if (IsMouseOverLine(1, ref a1, ref a2, ref a3, fLineWPer2) == true)
                        return true;

                }


            }


            return mouseOver;

        }


        /// <summary>
        /// Treats aVerts as a triangle list and reports a hit when any corner of the square of half
        /// side cfTolerance around (x, y) lies inside any triangle. The length is expected to be a
        /// multiple of 3, since i + 2 is read for every i below it, and a null array throws. With
        /// instances, each triangle is tested once per offset, the instances running in parallel.
        /// </summary>
        private static bool PointIsInsideTriangleList(float x, float y, float cfTolerance, TextureVector2[] aVerts, RenderingDefinitions.PointFloat[] aInstances)
        {
            bool bIsOver = false;

            // The four corners of the tolerance square: x = 10, y = 20 and cfTolerance 2 give
            // (8,18), (12,18), (12,22) and (8,22).
            SharpDX.Vector3 vMouseWithToler1 = new SharpDX.Vector3(x - cfTolerance, y - cfTolerance, 0);
            SharpDX.Vector3 vMouseWithToler2 = new SharpDX.Vector3(x + cfTolerance, y - cfTolerance, 0);
            SharpDX.Vector3 vMouseWithToler3 = new SharpDX.Vector3(x + cfTolerance, y + cfTolerance, 0);
            SharpDX.Vector3 vMouseWithToler4 = new SharpDX.Vector3(x - cfTolerance, y + cfTolerance, 0);


            int iPoints = aVerts.Length;

            if (aInstances == null || aInstances.Length == 0)
            {
                SharpDX.Vector3 a1;
                a1.Z = 0;
                SharpDX.Vector3 a2;
                a2.Z = 0;
                SharpDX.Vector3 a3;
                a3.Z = 0;

                for (int i = 0; i < iPoints; i += 3)
                {
                    a1.X = aVerts[i].X;
                    a1.Y = aVerts[i].Y;
                    a2.X = aVerts[i + 1].X;
                    a2.Y = aVerts[i + 1].Y;
                    a3.X = aVerts[i + 2].X;
                    a3.Y = aVerts[i + 2].Y;
                    if (CheckIfPointIsInsideTriangle(a1, a2, a3, vMouseWithToler1))
                        return true;
                    if (CheckIfPointIsInsideTriangle(a1, a2, a3, vMouseWithToler2))
                        return true;
                    if (CheckIfPointIsInsideTriangle(a1, a2, a3, vMouseWithToler3))
                        return true;
                    if (CheckIfPointIsInsideTriangle(a1, a2, a3, vMouseWithToler4))
                        return true;

                }
            }
            else
            {
                // Each iteration keeps its own a1 to a3; bIsOver is shared but only ever set to
                // true, so concurrent writes agree. Stop keeps iterations that have not begun from
                // starting, while the current instance's triangle loop still runs to its end.
                System.Threading.Tasks.Parallel.For(0, aInstances.Length, SM.DefaultParallelOptions, new System.Action<int, System.Threading.Tasks.ParallelLoopState>((int iIns, System.Threading.Tasks.ParallelLoopState state) =>
               {
                   RenderingDefinitions.PointFloat inst = aInstances[iIns];
                   SharpDX.Vector3 a1;
                   a1.Z = 0;
                   SharpDX.Vector3 a2;
                   a2.Z = 0;
                   SharpDX.Vector3 a3;
                   a3.Z = 0;

                   for (int i = 0; i < iPoints; i += 3)
                   {
                       a1.X = aVerts[i].X + inst.X;
                       a1.Y = aVerts[i].Y + inst.Y;
                       a2.X = aVerts[i + 1].X + inst.X;
                       a2.Y = aVerts[i + 1].Y + inst.Y;
                       a3.X = aVerts[i + 2].X + inst.X;
                       a3.Y = aVerts[i + 2].Y + inst.Y;
                       if (CheckIfPointIsInsideTriangle(a1, a2, a3, vMouseWithToler1))
                       {
                           bIsOver = true;
                           state.Stop();
                       }
                       if (CheckIfPointIsInsideTriangle(a1, a2, a3, vMouseWithToler2))
                       {
                           bIsOver = true;
                           state.Stop();
                       }
                       if (CheckIfPointIsInsideTriangle(a1, a2, a3, vMouseWithToler3))
                       {
                           bIsOver = true;
                           state.Stop();
                       }
                       if (CheckIfPointIsInsideTriangle(a1, a2, a3, vMouseWithToler4))
                       {
                           bIsOver = true;
                           state.Stop();
                       }

                   }
               }));
            }



            return bIsOver;
        }



        /// <summary>
        /// Tests the mouse point itself and leaves the tolerance to the
        /// CheckIfPointIsInsideTriangle overload that takes cfTolerance. Without instances, more
        /// than 100,000 vertices switch to a parallel loop over triangles; with instances, more
        /// than 2000 instances switch to a parallel loop over instances. The sequential paths
        /// return on the first hit.
        /// </summary>
        private bool PointIsInsideTriangleList(float x, float y, float cfTolerance, Vector2ColorInt[] aVerts, RenderingDefinitions.PointFloat[] aInstances)
        {
            bool bIsOver = false;




            SharpDX.Vector3 vMouseWithToler1 = new SharpDX.Vector3(x - cfTolerance, y - cfTolerance, 0);
            SharpDX.Vector3 vMouseWithToler2 = new SharpDX.Vector3(x + cfTolerance, y - cfTolerance, 0);
            SharpDX.Vector3 vMouseWithToler3 = new SharpDX.Vector3(x + cfTolerance, y + cfTolerance, 0);
            SharpDX.Vector3 vMouseWithToler4 = new SharpDX.Vector3(x - cfTolerance, y + cfTolerance, 0);

            SharpDX.Vector3 vMouse = new SharpDX.Vector3(x, y, 0);

            int iPoints = aVerts.Length;

            if (aInstances == null || aInstances.Length == 0)
            {
                if (iPoints > 100 * 1000)
                {
                    // Iteration iLoop covers vertices 3 * iLoop to 3 * iLoop + 2, and iPoints / 3
                    // triangles are run, so a trailing one or two vertices are not read here.
                    System.Threading.Tasks.Parallel.For(0, iPoints / 3, SM.DefaultParallelOptions, new System.Action<int, System.Threading.Tasks.ParallelLoopState>((int iLoop, System.Threading.Tasks.ParallelLoopState state) =>
                   {
                       SharpDX.Vector3 a1;
                       a1.Z = 0;
                       SharpDX.Vector3 a2;
                       a2.Z = 0;
                       SharpDX.Vector3 a3;
                       a3.Z = 0;
                       int i = 0;
                       i = iLoop * 3;

                       a1.X = aVerts[i].X;
                       a1.Y = aVerts[i].Y;
                       a2.X = aVerts[i + 1].X;
                       a2.Y = aVerts[i + 1].Y;
                       a3.X = aVerts[i + 2].X;
                       a3.Y = aVerts[i + 2].Y;
                       if (CheckIfPointIsInsideTriangle(a1, a2, a3, vMouse, cfTolerance))
                       {
                           bIsOver = true;
                           state.Stop();
                       }

                   }));
                }
                else
                {
                    // The triangle corners are declared inside the loop, so each triangle starts
                    // with Z = 0.
                    for (int i = 0; i < iPoints; i += 3)
                    {
                        SharpDX.Vector3 a1;
                        a1.Z = 0;
                        SharpDX.Vector3 a2;
                        a2.Z = 0;
                        SharpDX.Vector3 a3;
                        a3.Z = 0;

                        a1.X = aVerts[i].X;
                        a1.Y = aVerts[i].Y;
                        a2.X = aVerts[i + 1].X;
                        a2.Y = aVerts[i + 1].Y;
                        a3.X = aVerts[i + 2].X;
                        a3.Y = aVerts[i + 2].Y;
                        if (CheckIfPointIsInsideTriangle(a1, a2, a3, vMouse, cfTolerance))
                            return true;


                    }
                }
            }
            else
            {
                if (aInstances.Length > 2000)
                {
                    // Break lets iterations with lower instance indices finish while higher ones
                    // stop being started; bIsOver, set only to true, carries the result either
                    // way.
                    System.Threading.Tasks.Parallel.For(0, aInstances.Length, SM.DefaultParallelOptions, new System.Action<int, System.Threading.Tasks.ParallelLoopState>((int iIns, System.Threading.Tasks.ParallelLoopState state) =>
                   {
                       RenderingDefinitions.PointFloat inst = aInstances[iIns];
                       for (int i = 0; i < iPoints; i += 3)
                       {
                           SharpDX.Vector3 a1;
                           a1.Z = 0;
                           SharpDX.Vector3 a2;
                           a2.Z = 0;
                           SharpDX.Vector3 a3;
                           a3.Z = 0;

                           a1.X = aVerts[i].X + inst.X;
                           a1.Y = aVerts[i].Y + inst.Y;
                           a2.X = aVerts[i + 1].X + inst.X;
                           a2.Y = aVerts[i + 1].Y + inst.Y;
                           a3.X = aVerts[i + 2].X + inst.X;
                           a3.Y = aVerts[i + 2].Y + inst.Y;
                           if (CheckIfPointIsInsideTriangle(a1, a2, a3, vMouse, cfTolerance))
                           {
                               bIsOver = true;
                               state.Break();
                           }


                       }
                   }));
                }
                else
                {
                    for (int iIns = 0; iIns < aInstances.Length; iIns++)
                    {
                        RenderingDefinitions.PointFloat inst = aInstances[iIns];
                        for (int i = 0; i < iPoints; i += 3)
                        {
                            SharpDX.Vector3 a1;
                            a1.Z = 0;
                            SharpDX.Vector3 a2;
                            a2.Z = 0;
                            SharpDX.Vector3 a3;
                            a3.Z = 0;

                            a1.X = aVerts[i].X + inst.X;
                            a1.Y = aVerts[i].Y + inst.Y;
                            a2.X = aVerts[i + 1].X + inst.X;
                            a2.Y = aVerts[i + 1].Y + inst.Y;
                            a3.X = aVerts[i + 2].X + inst.X;
                            a3.Y = aVerts[i + 2].Y + inst.Y;
                            if (CheckIfPointIsInsideTriangle(a1, a2, a3, vMouse, cfTolerance))
                                return true;


                        }
                    }
                }


            }


            return bIsOver;
        }



        /// <summary>
        /// Always runs in parallel: over triangles when there are no instances, over instances
        /// otherwise, with the same four-corner tolerance test as the TextureVector2 overload.
        /// Triangle counts use iPoints / 3, so 7 vertices give 2 triangles and the seventh vertex
        /// is not read.
        /// </summary>
        private bool PointIsInsideTriangleList(float x, float y, float cfTolerance, Vector2Value[] aVerts, RenderingDefinitions.PointFloat[] aInstances)
        {
            bool bIsOver = false;
            SharpDX.Vector3 vMouseWithToler1 = new SharpDX.Vector3(x - cfTolerance, y - cfTolerance, 0);
            SharpDX.Vector3 vMouseWithToler2 = new SharpDX.Vector3(x + cfTolerance, y - cfTolerance, 0);
            SharpDX.Vector3 vMouseWithToler3 = new SharpDX.Vector3(x + cfTolerance, y + cfTolerance, 0);
            SharpDX.Vector3 vMouseWithToler4 = new SharpDX.Vector3(x - cfTolerance, y + cfTolerance, 0);
            int iPoints = aVerts.Length;
            if (aInstances == null || aInstances.Length == 0)
            {
                System.Threading.Tasks.Parallel.For(0, iPoints / 3, SM.DefaultParallelOptions, new System.Action<int, System.Threading.Tasks.ParallelLoopState>((int j, System.Threading.Tasks.ParallelLoopState state) =>
                   {
                       SharpDX.Vector3 a1;
                       a1.Z = 0;
                       SharpDX.Vector3 a2;
                       a2.Z = 0;
                       SharpDX.Vector3 a3;
                       a3.Z = 0;
                       int i = j * 3;
                       a1.X = aVerts[i].Position.X;
                       a1.Y = aVerts[i].Position.Y;
                       a2.X = aVerts[i + 1].Position.X;
                       a2.Y = aVerts[i + 1].Position.Y;
                       a3.X = aVerts[i + 2].Position.X;
                       a3.Y = aVerts[i + 2].Position.Y;
                       // The corner tests are joined with ||, so testing of a triangle ends at the
                       // first corner found inside.
                       if (CheckIfPointIsInsideTriangle(a1, a2, a3, vMouseWithToler1) || CheckIfPointIsInsideTriangle(a1, a2, a3, vMouseWithToler2) || CheckIfPointIsInsideTriangle(a1, a2, a3, vMouseWithToler3) || CheckIfPointIsInsideTriangle(a1, a2, a3, vMouseWithToler4))
                       {
                           bIsOver = true;
                           state.Stop();
                       }

                   }));
            }
            else
            {
                System.Threading.Tasks.Parallel.For(0, aInstances.Length, SM.DefaultParallelOptions, new System.Action<int, System.Threading.Tasks.ParallelLoopState>((int iIns, System.Threading.Tasks.ParallelLoopState state) =>
               {
                   RenderingDefinitions.PointFloat inst = aInstances[iIns];
                   // Each instance walks all triangles; break leaves this instance at its first
                   // hit, and the check after the loop then stops further instances. Because
                   // bIsOver is shared, an instance may also call Stop after another instance's
                   // hit.
                   for (int j = 0; j < iPoints / 3; j++)
                   {
                       SharpDX.Vector3 a1;
                       a1.Z = 0;
                       SharpDX.Vector3 a2;
                       a2.Z = 0;
                       SharpDX.Vector3 a3;
                       a3.Z = 0;
                       int i = j * 3;
                       a1.X = aVerts[i].Position.X + inst.X;
                       a1.Y = aVerts[i].Position.Y + inst.Y;
                       a2.X = aVerts[i + 1].Position.X + inst.X;
                       a2.Y = aVerts[i + 1].Position.Y + inst.Y;
                       a3.X = aVerts[i + 2].Position.X + inst.X;
                       a3.Y = aVerts[i + 2].Position.Y + inst.Y;
                       if (CheckIfPointIsInsideTriangle(a1, a2, a3, vMouseWithToler1) || CheckIfPointIsInsideTriangle(a1, a2, a3, vMouseWithToler2) || CheckIfPointIsInsideTriangle(a1, a2, a3, vMouseWithToler3) || CheckIfPointIsInsideTriangle(a1, a2, a3, vMouseWithToler4))
                       {
                           bIsOver = true;
                           break;
                       }
                   }
                   if (bIsOver)
                       state.Stop();
               }));
            }


            return bIsOver;
        }



        /// <summary>
        /// Unwraps the texture held in tuv and delegates to the Texture2D overload.
        /// </summary>
        internal RenderingDefinitions.IBitmapData CaptureTexture2DToBitmap(TextureUV tuv, WPF.BindableCharting.BitmapAntialiasOptions antialiasOptions)
        {

            return CaptureTexture2DToBitmap(tuv.m_texture, antialiasOptions);
        }




        /// <summary>
        /// Returns null when there is no texture or no device context. Otherwise it gets a
        /// temporary texture from GetCpuReadableNonMSTexture, wraps it with the context in
        /// BitmapDataD11 and passes that to AntiAliasBitmapData with the given options; the
        /// temporary texture is disposed when the using block exits, after that call has returned.
        /// </summary>
        internal RenderingDefinitions.IBitmapData CaptureTexture2DToBitmap(SharpDX.Direct3D11.Texture2D texture2D, WPF.BindableCharting.BitmapAntialiasOptions antialiasOptions)
        {
            if (texture2D == null || m_context == null)
                return null;
            using (var tempTexture2D = GetCpuReadableNonMSTexture(texture2D))
            {
                // Only the local parameter is cleared; the caller's reference is unaffected.
                texture2D = null;
                var bmpData = AntiAliasBitmapData(new BitmapDataD11(tempTexture2D, this.m_context), antialiasOptions);
                return bmpData;

            }

        }

        /// <summary>
        /// Negates every normal in place, e.g. (0, 0, 1) becomes (0, 0, -1), leaving positions
        /// unchanged; a null array throws.
        /// </summary>
        private void FlipNormals(ref Vector3Normal3ColorInt[] vertices)
        {
            int nVerts = vertices.Length;
            for (int j = 0; j < nVerts; j++)
            {

                vertices[j].Normal *= -1;
            }
        }

        /// <summary>
        /// Same in-place negation for TextureVector3 vertices.
        /// </summary>
        private void FlipNormals(ref TextureVector3[] vertices)
        {
            int nVerts = vertices.Length;
            for (int j = 0; j < nVerts; j++)
            {
                vertices[j].Normal *= -1;
            }
        }

        /// <summary>
        /// Transforms in place only the first non-empty vertex array of dd11, checked in the order
        /// V3NCI, V3NV, V3V; the others are left as they are. A null dd11 does nothing.
        /// </summary>
        private void ApplyTransform(ref DrawData11 dd11, ref SharpDX.Matrix mR, ref SharpDX.Matrix mT)
        {
            if (dd11 == null)
                return;

            // Under SharpDX's row-vector convention, mR * mT applies mR first and then mT to each
            // position.
            SharpDX.Matrix mTransform = mR * mT;
            if (dd11.V3NCI != null && dd11.V3NCI.Length >= 1)
            {
                for (int j = 0; j < dd11.V3NCI.Length; j++)
                {
                    // Vector3.Transform treats the position as having w = 1; W is dropped without
                    // dividing, which equals the transformed point for affine matrices.
                    SharpDX.Vector4 vec4 = SharpDX.Vector3.Transform(dd11.V3NCI[j].Position, mTransform);
                    dd11.V3NCI[j].Position = new SharpDX.Vector3(vec4.X, vec4.Y, vec4.Z);

                    // Normals go through mR alone so mT's translation does not move them, and
                    // renormalizing removes any scale that mR applies.
                    vec4 = SharpDX.Vector3.Transform(dd11.V3NCI[j].Normal, mR);
                    dd11.V3NCI[j].Normal = SharpDX.Vector3.Normalize(new SharpDX.Vector3(vec4.X, vec4.Y, vec4.Z));
                }
            }
            else if (dd11.V3NV != null && dd11.V3NV.Length >= 1)
            {
                for (int j = 0; j < dd11.V3NV.Length; j++)
                {
                    SharpDX.Vector4 vec4 = SharpDX.Vector3.Transform(dd11.V3NV[j].Position, mTransform);
                    dd11.V3NV[j].Position = new SharpDX.Vector3(vec4.X, vec4.Y, vec4.Z);

                    vec4 = SharpDX.Vector3.Transform(dd11.V3NV[j].Normal, mR);
                    dd11.V3NV[j].Normal = SharpDX.Vector3.Normalize(new SharpDX.Vector3(vec4.X, vec4.Y, vec4.Z));
                }
            }
            else if (dd11.V3V != null && dd11.V3V.Length >= 1)
            {
                for (int j = 0; j < dd11.V3V.Length; j++)
                {
                    // V3V vertices carry no normals, so only positions are transformed.
                    SharpDX.Vector4 vec4 = SharpDX.Vector3.Transform(dd11.V3V[j].Position, mTransform);
                    dd11.V3V[j].Position = new SharpDX.Vector3(vec4.X, vec4.Y, vec4.Z);
                }
            }



        }



        /// <summary>
        /// Gives every face one flat normal from the cross product of its first two edges and
        /// writes it to all of its vertices: triples for a triangle list, groups of four otherwise,
        /// where the fourth vertex takes the normal of the first three. Faces write disjoint vertex
        /// ranges, so the parallel loop needs no locking. Vertices beyond the last whole face keep
        /// their normals.
        /// </summary>
        internal static void CalculateNormalsPositionNormalTextured(TextureVector3[] vertices, bool oppositeDirection, bool triangleList)
        {
            //assuming that the vertices is structured as 
            //a = vertices[0]--------b=vertices[1]
            //c = vertices[2]--------d=vertices[3]

            int nVertices = vertices.Length;
            int nTriangles = 0;
            // Integer division drops a partial face, e.g. 10 vertices give 3 triangles or 2 quads.
            if (triangleList)
                nTriangles = nVertices / 3;
            else
                nTriangles = nVertices / 4;

            float fDirection = 1;
            if (oppositeDirection)
                fDirection = -1;
            System.Threading.Tasks.Parallel.For(0, nTriangles, SM.DefaultParallelOptions, new System.Action<int>((int iLoop) =>
            {
                SharpDX.Vector3 u, v, uc1, uc2;
                float fLen;
                float fLenInv;

                int i = 0;
                if (triangleList)
                    i = iLoop * 3;
                else
                    i = iLoop * 4;

                u = vertices[i].Position;
                v = vertices[i + 1].Position;
                SharpDX.Vector3 w = vertices[i + 2].Position;

                uc1.X = v.X - u.X;
                uc1.Y = v.Y - u.Y;
                uc1.Z = v.Z - u.Z;
                uc2.X = w.X - u.X;
                uc2.Y = w.Y - u.Y;
                uc2.Z = w.Z - u.Z;

                // u is reused to hold the cross product uc1 x uc2.
                u.X = uc1.Y * uc2.Z - uc1.Z * uc2.Y;
                u.Y = uc1.Z * uc2.X - uc1.X * uc2.Z;
                u.Z = uc1.X * uc2.Y - uc1.Y * uc2.X;
                fLen = (float)Math.Sqrt((float)(u.X * u.X + u.Y * u.Y + u.Z * u.Z));
                // The sign is flipped by default: u = (0,0,0), v = (1,0,0), w = (0,1,0) give cross
                // (0,0,1) and normal (0,0,-1), or (0,0,1) with oppositeDirection. A degenerate
                // face has length 0 and keeps the zero vector.
                if (fLen != 0)
                {
                    fLenInv = (float)-fDirection / fLen;
                    u.X *= fLenInv;
                    u.Y *= fLenInv;
                    u.Z *= fLenInv;
                }
                vertices[i + 2].Normal.X = vertices[i + 1].Normal.X = vertices[i].Normal.X = u.X;
                vertices[i + 2].Normal.Y = vertices[i + 1].Normal.Y = vertices[i].Normal.Y = u.Y;
                vertices[i + 2].Normal.Z = vertices[i + 1].Normal.Z = vertices[i].Normal.Z = u.Z;
                if (!triangleList)
                {
                    vertices[i + 3].Normal.X = u.X;
                    vertices[i + 3].Normal.Y = u.Y;
                    vertices[i + 3].Normal.Z = u.Z;
                }

            }));


        }


        /// <summary>
        /// Copies positions and colors from pf and color into aPrimitiveVertices, three vertices
        /// per triangle, reallocating the output only when it is null or its length differs from
        /// pf.Length; otherwise the array is overwritten in place. When clockwise is false, each
        /// triangle's winding is reversed. Only nVerts / 3 whole triangles are written, so trailing
        /// elements keep their old or default values, and color needs at least as many entries as
        /// are read.
        /// </summary>
        private static void MakeTriangleVector2ColorIntArray(ref Vector2ColorInt[] aPrimitiveVertices, RenderingDefinitions.PointFloat[] pf, RenderingDefinitions.ColorRD[] color, bool clockwise)
        {
            int nVerts = pf.Length;
            if (aPrimitiveVertices == null || aPrimitiveVertices.Length != nVerts)
                aPrimitiveVertices = new Vector2ColorInt[nVerts];
            if (clockwise)
            {
                for (int i = 0; i < nVerts / 3; i++)
                {

                    aPrimitiveVertices[i * 3].X = pf[i * 3].X;
                    aPrimitiveVertices[i * 3].Y = pf[i * 3].Y;
                    aPrimitiveVertices[i * 3].Color = color[i * 3].Color;

                    aPrimitiveVertices[i * 3 + 1].X = pf[i * 3 + 1].X;
                    aPrimitiveVertices[i * 3 + 1].Y = pf[i * 3 + 1].Y;
                    aPrimitiveVertices[i * 3 + 1].Color = color[i * 3 + 1].Color;

                    aPrimitiveVertices[i * 3 + 2].X = pf[i * 3 + 2].X;
                    aPrimitiveVertices[i * 3 + 2].Y = pf[i * 3 + 2].Y;
                    aPrimitiveVertices[i * 3 + 2].Color = color[i * 3 + 2].Color;
                }
            }
            else
            {
                for (int i = 0; i < nVerts / 3; i++)
                {
                    //second and third vertex are swapped. 
                    aPrimitiveVertices[i * 3].X = pf[i * 3].X;
                    aPrimitiveVertices[i * 3].Y = pf[i * 3].Y;
                    aPrimitiveVertices[i * 3].Color = color[i * 3].Color;

                    // For input p0, p1, p2 the output is p0, p2, p1, with each color following its
                    // point.
                    aPrimitiveVertices[i * 3 + 1].X = pf[i * 3 + 2].X;
                    aPrimitiveVertices[i * 3 + 1].Y = pf[i * 3 + 2].Y;
                    aPrimitiveVertices[i * 3 + 1].Color = color[i * 3 + 2].Color;

                    aPrimitiveVertices[i * 3 + 2].X = pf[i * 3 + 1].X;
                    aPrimitiveVertices[i * 3 + 2].Y = pf[i * 3 + 1].Y;
                    aPrimitiveVertices[i * 3 + 2].Color = color[i * 3 + 1].Color;
                }
            }
        }


        /// <summary>
        /// Handles the index range that starts at tp.startIndex and spans tp.countToProcess
        /// entries, three indices per triangle, and adds each triangle's face normal to tp.normals
        /// at all three of its vertex indices; the sums are not normalized here. countToProcess is
        /// expected to be a multiple of 3, since i + 2 is read for each i below the range end.
        /// </summary>
        private static void ThreadProcAvgNormalsForIndexedTriangleList<T>(ThreadParamsAvgNormalsForIndexedTriangleList tp, uint[] indices, T[] vertices) where T :RenderingEngine.IPositionContainer
        {
            int i = tp.startIndex;
            int n = i + tp.countToProcess;
            SharpDX.Vector3[] normals = tp.normals;
            for (; i < n; i += 3)
            {
                uint indzero = indices[i];
                uint indone = indices[i + 1];
                uint indtwo = indices[i + 2];

                SharpDX.Vector3 b = vertices[(int)indone].Position;
                SharpDX.Vector3 a = vertices[(int)indzero].Position;
                float fBaX = b.X - a.X;
                float fBaY = b.Y - a.Y;
                float fBaZ = b.Z - a.Z;


                SharpDX.Vector3 c = vertices[(int)indtwo].Position;

                float fCaX = c.X - a.X;
                float fCaY = c.Y - a.Y;
                float fCaZ = c.Z - a.Z;

                // A triangle with an edge Y difference of negative infinity adds nothing.
                if (fBaY != float.NegativeInfinity && fCaY != float.NegativeInfinity)
                {
                    float normalX, normalY, normalZ;

                    normalX = (float)(fBaY * fCaZ - fBaZ * fCaY);
                    normalY = (float)(fBaZ * fCaX - fBaX * fCaZ);
                    normalZ = (float)(fBaX * fCaY - fBaY * fCaX);

                    // The cross product is scaled by -1 / length squared, so its direction flips
                    // and its length becomes 1 / original length: a cross product of (0, 0, 2)
                    // gives (0, 0, -0.5). A zero cross product is added as zero.
                    float fLenSqr = normalX * normalX + normalY * normalY + normalZ * normalZ;
                    if (fLenSqr != 0)
                    {
                        float fLenInv = -1 / fLenSqr;
                        normalX *= fLenInv;
                        normalY *= fLenInv;
                        normalZ *= fLenInv;
                    }




                    // Each of the three vertices receives the same face normal, so a vertex shared
                    // by several triangles ends with their sum.
                    normals[indzero].X += normalX;
                    normals[indzero].Y += normalY;
                    normals[indzero].Z += normalZ;

                    normals[indone].X += normalX;
                    normals[indone].Y += normalY;
                    normals[indone].Z += normalZ;

                    normals[indtwo].X += normalX;
                    normals[indtwo].Y += normalY;
                    normals[indtwo].Z += normalZ;
                }

            }
        }


    }

}
