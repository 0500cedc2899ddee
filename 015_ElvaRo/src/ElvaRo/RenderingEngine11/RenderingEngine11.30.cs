/*
 * Builds triangle-list vertices for gradient-filled rectangles, hit-tests the mouse against line
 * lists, line strips, adjacency line lists and triangle lists, captures a GPU texture into bitmap
 * data, and flips, transforms or recomputes vertex normals. Line hit-tests all reduce to
 * IsMouseOverLine, which works in a frame rotated to each segment, and triangle hit-tests reduce
 * to CheckIfPointIsInsideTriangle. When instance offsets are given, each offset is added to every
 * vertex and the whole vertex set is tested once per instance. Large triangle or instance sets are
 * scanned with Parallel.For, and any hit sets a shared flag before the loop is stopped.
 */
using System;

using System.Drawing;
using SharpDX;
using SharpDX.DXGI;
using SharpDX.Direct3D11;
using Device11 = SharpDX.Direct3D11.Device;
using System.Diagnostics;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using System.Threading.Tasks;



namespace ElvaRo.RenderingEngine11 
{
    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
	{
        /// <summary>
        /// Returns vertices relative to centerPoint, built from the four offsets in aSectorVectors
        /// (indices 0 to 3 are read, so the array needs at least four). Solid fills, linear fills
        /// and single-color gradients become two triangles (6 vertices) colored by direction. Any
        /// other fill point with two different colors becomes a fan of four triangles (12 vertices)
        /// around the center. Only centerPoint, aSectorVectors, the two colors, newFillPoint and
        /// gradientDirection shape the result.
        /// </summary>
        Vector2ColorInt[] TriangulateRectListInner(PointFloat centerPoint, Shape shape, TextureUVBase texture, bool antialiasing, float width, float height,
            float borderWidth, float angle,
            Vector2[] aSectorVectors,
             int color1, int color2,
             GradientFillPoint newFillPoint, Direction gradientDirection)
        {

            int iColorAxis1 = color1;
            int iColorAxis2 = color2;
            int iVertCount = 4;
            Vector2ColorInt[] aVerts = null;

            // A solid fill, or a linear fill with no direction, is drawn in color1 only, so both
            // axis colors become color1 before the direction mapping below.
            if ((newFillPoint == GradientFillPoint.Linear && gradientDirection == Direction.None) ||
                                  newFillPoint == GradientFillPoint.Solid)
                iColorAxis2 = iColorAxis1;

            // Check if gradient straight or reverse
            if (newFillPoint == GradientFillPoint.Linear ||
                                  newFillPoint == GradientFillPoint.Solid ||
                                  color1 == color2)
            {
                // We do not need the centre point at all
                int iSwapedColor1;
                int iSwapedColor1b;
                int iSwapedColor2;
                int iSwapedColor2b;
                // The four swapped colors pick which sector corners get which axis color. For Down
                // or Vertical, sectors 3 and 0 get color1 and sectors 2 and 1 get color2. For
                // Right or Horizontal, sectors 3 and 2 get color1 and sectors 0 and 1 get color2.
                // Up and Left are the same two layouts with the colors exchanged.
                if (gradientDirection == Direction.Down ||
                    gradientDirection == Direction.Vertical)
                {
                    iSwapedColor1 = iColorAxis1;
                    iSwapedColor1b = iColorAxis2;
                    iSwapedColor2 = iColorAxis1;
                    iSwapedColor2b = iColorAxis2;
                }
                else if (gradientDirection == Direction.Up)
                {
                    // Up reverses Down, so sectors 3 and 0 take color2 and sectors 2 and 1 take
                    // color1.
                    iSwapedColor1 = iColorAxis2;
                    iSwapedColor1b = iColorAxis1;
                    iSwapedColor2 = iColorAxis2;
                    iSwapedColor2b = iColorAxis1;
                }
                else if (gradientDirection == Direction.Right ||
                    gradientDirection == Direction.Horizontal)
                {
                    // Example: with color1 = 10 and color2 = 20, the six vertices get colors 10,
                    // 20, 10, 20, 20, 10 in order. Sector 3 and sector 2 are 10, and sector 0 and
                    // sector 1 are 20.
                    iSwapedColor1 = iColorAxis1;
                    iSwapedColor1b = iColorAxis1;
                    iSwapedColor2 = iColorAxis2;
                    iSwapedColor2b = iColorAxis2;
                }
                else if (gradientDirection == Direction.Left)
                {
                    // Left mirrors Right, so sectors 3 and 2 take color2 and sectors 0 and 1 take
                    // color1.
                    iSwapedColor1 = iColorAxis2;
                    iSwapedColor1b = iColorAxis2;
                    iSwapedColor2 = iColorAxis1;
                    iSwapedColor2b = iColorAxis1;
                }
                else
                {
                    // No direction specified
                    iSwapedColor1 = iColorAxis1;
                    iSwapedColor1b = iColorAxis2;
                    iSwapedColor2 = iColorAxis1;
                    iSwapedColor2b = iColorAxis2;
                }

                // The first triangle uses sectors 3, 0 and 2. The second uses sectors 0, 1 and 2.
                // Both triangles share the edge from sector 0 to sector 2, and together they cover
                // the quad.
                float fwe = aSectorVectors[3].X;
                float few = aSectorVectors[0].X;
                float fest = aSectorVectors[2].X;
                float fwen = aSectorVectors[3].Y;
                float fewn = aSectorVectors[0].Y;
                float festn = aSectorVectors[2].Y;

                float few2 = aSectorVectors[0].X;
                float fnw2 = aSectorVectors[1].X;
                float fswx = aSectorVectors[2].X;

                float feyn = aSectorVectors[0].Y;
                float fnwyn = aSectorVectors[1].Y;
                float fswyn = aSectorVectors[2].Y;

                // Two triangles of three vertices give 6 entries. The fan branch below would need
                // 12, so the array is sized separately in each branch.
                int iColumnCount2 = 2;												// two columns
                int iRowCount2 = 3;												// three rows
                int iIndicesCount = iColumnCount2 * iRowCount2;						// 6

                aVerts = new Vector2ColorInt[iIndicesCount];							// we have six indices
                int iVerticesCount = iRowCount2 * iColumnCount2;

                // top left triangle
                int iXRow = 0;
                // Each vertex is the center plus a sector offset, so the rectangle is placed
                // wherever centerPoint is.
                aVerts[iXRow].X = centerPoint.X + (float) fwe;
                aVerts[iXRow].Y = centerPoint.Y + (float) fwen;
                aVerts[iXRow].Color = iSwapedColor1;
                iXRow++;
                aVerts[iXRow].X = centerPoint.X + few;
                aVerts[iXRow].Y = centerPoint.Y + fewn;
                aVerts[iXRow].Color = iSwapedColor2;
                iXRow++;
                aVerts[iXRow].X = centerPoint.X + fest;
                aVerts[iXRow].Y = centerPoint.Y + festn;
                aVerts[iXRow].Color = iSwapedColor1b;
                iXRow++;

                // bottom right triangle
                aVerts[iXRow].X = centerPoint.X + few2;
                // Sector 0 and sector 2 repeat the same positions and colors as in the first
                // triangle. This keeps the shared edge identical, so the color interpolation does
                // not break at the diagonal.
                aVerts[iXRow].Y = centerPoint.Y + feyn;
                aVerts[iXRow].Color = iSwapedColor2;
                iXRow++;
                aVerts[iXRow].X = centerPoint.X + fnw2;
                aVerts[iXRow].Y = centerPoint.Y + fnwyn;
                aVerts[iXRow].Color = iSwapedColor2b;
                iXRow++;
                aVerts[iXRow].X = centerPoint.X + fswx;
                aVerts[iXRow].Y = centerPoint.Y + fswyn;
                aVerts[iXRow].Color = iSwapedColor1b;
                iXRow++;
            }
            else
            {
                // In the fan branch, color1 goes to the center and color2 to every corner, so the
                // color blends from the middle outwards.
                int iSaturateColor1 = color1;
                int iSaturateColor2 = color2;
                // There are 4 triangles of 3 vertices each, so 12 vertices in all.
                int iVertCount2 = iVertCount * 3; // only triangle lists

                aVerts = new Vector2ColorInt[iVertCount2];

                int iX = 0;
                // Triangle i is made of the center, sector i and sector i+1. For i = 0..3 this
                // produces triangles (c,0,1), (c,1,2), (c,2,3) and (c,3,0).
                for (int i = 0; i < iVertCount; i++)
                {

                    // Get the color of the centerPoint the quad 
                    aVerts[iX].X = centerPoint.X;
                    aVerts[iX].Y = centerPoint.Y;

                    aVerts[iX].Color = iSaturateColor1;
                    iX++;

                    aVerts[iX].X = centerPoint.X + aSectorVectors[i].X;
                    aVerts[iX].Y = centerPoint.Y + aSectorVectors[i].Y;
                    aVerts[iX].Color = iSaturateColor2;
                    iX++;

                    // On the last sector the next index wraps to 0, which closes the fan from
                    // sector 3 back to sector 0.
                    int nextVertexIndex = i + 1;
                    if (i == iVertCount - 1)
                        nextVertexIndex = 0;

                    aVerts[iX].X = centerPoint.X + aSectorVectors[nextVertexIndex].X;
                    aVerts[iX].Y = centerPoint.Y + aSectorVectors[nextVertexIndex].Y;
                    aVerts[iX].Color = iSaturateColor2;
                    iX++;

                }

            }
            // This is the 6-vertex or 12-vertex triangle list, depending on the branch taken.
            return aVerts;
        }
        
		/// <summary>
		/// Tests whether (x, y) lies within half a pixel plus a tolerance of 1 of any segment. With
		/// lineList set, vertices are taken in independent pairs. Otherwise consecutive vertices
		/// form a strip. Fewer than two vertices, or a null array, yields false. When instances are
		/// given, each instance offset shifts every segment. The method returns on the first hit.
		/// </summary>
		bool IsMouseOver(TextureVector2[] aVerts,  PointFloat[] aInstances, float x, float y, bool lineList)
		{

			if (null != aVerts && aVerts.Length > 1)
			{
				int iVertCount;
				Vector2 v1, v2;
                Vector2 vMouse;
                int iOneStep = 2;
				if (lineList)
				{
					// The count is rounded down to an even number, so a trailing unpaired vertex
					// is skipped. For example, 7 vertices give 6, which means pairs (0,1), (2,3)
					// and (4,5).
					iVertCount = aVerts.Length / 2;
                    iVertCount *= 2;
                    iOneStep = 2;
				}
				else
				{
					// In a strip of n vertices there are n-1 segments: (0,1), (1,2) and so on,
					// each starting one vertex later.
					iVertCount = (aVerts.Length) - 1;
                    iOneStep = 1;
				}

                // determine also what is the height of a line on both sizes
                float fLineWPer2 = 0.5f;
          
                // Without instances, the segments are tested at their stored coordinates.
                if (null == aInstances || aInstances.Length == 0) // not instances
                {
                    for (int iVertIndex = 0; iVertIndex < iVertCount; iVertIndex += iOneStep)
                    {
                        v1.X = aVerts[iVertIndex].X;
                        v1.Y = aVerts[iVertIndex].Y;

                        v2.X = aVerts[iVertIndex + 1].X;
                        v2.Y = aVerts[iVertIndex + 1].Y;

                        // The mouse vector has to be reloaded on every iteration. IsMouseOverLine
                        // takes it by ref and translates it into the segment's own frame.
                        vMouse.X = x;
                        vMouse.Y = y;

                        // The arguments are a tolerance of 1 and a half-width of 0.5. A point
                        // counts as over the segment if it is within 1.5 units across it, and up
                        // to 1 unit beyond either end.
                        if (IsMouseOverLine(1, ref v1, ref v2, ref vMouse, fLineWPer2))
                            return true;

                    }
                }
                else
                {
                    // With instances, the same vertex set is tested once per offset. This gives
                    // instances × segments checks in the worst case.
                    int iRows = aInstances.Length;
                    for (int iRow = 0; iRow < aInstances.Length; iRow++)
                    {
                        PointFloat v = aInstances[iRow];

                        for (int iVertIndex = 0; iVertIndex < iVertCount; iVertIndex += iOneStep)
                        {
                            v1.X = aVerts[iVertIndex].X + v.X;
                            v1.Y = aVerts[iVertIndex].Y + v.Y;

                            v2.X = aVerts[iVertIndex + 1].X + v.X;
                            v2.Y = aVerts[iVertIndex + 1].Y + v.Y;

                            vMouse.X = x;
                            vMouse.Y = y;

                            if (IsMouseOverLine(1, ref v1, ref v2, ref vMouse, fLineWPer2))
                                return true;

                        }
                    }
                }
            }
            
            return false;

		}

        /// <summary>
        /// This is the same hit test as the TextureVector2 overload, for colored vertices. The
        /// difference is in the line-list count: it uses the full array length rather than rounding
        /// it down to even.
        /// </summary>
        bool IsMouseOver(Vector2ColorInt[] aVerts, PointFloat[] aInstances, float x, float y, bool lineList)
        {
            if (null != aVerts && aVerts.Length > 1)
            {
                int iVertCount;
                Vector2 v1, v2;
                Vector2 vMouse;
                int iOneStep = 2;
                if (lineList)
                {
                    // With step 2 this reads pairs (0,1), (2,3) and so on. An even vertex count
                    // gives Length/2 segments.
                    iVertCount = aVerts.Length;
                    iOneStep = 2;
                }
                else
                {
                    
                    // For a strip of two vertices the count is 1, and step stays 2. The loop then
                    // runs once and tests the single segment (0,1), just as step 1 would.
                    iVertCount = (aVerts.Length) - 1;
                    if (1 < iVertCount)
                        iOneStep = 1;
                }

                // determine also what is the height of a line on both sizes
                float fLineWPer2 = 0.5f;

                if (null == aInstances || aInstances.Length == 0) // not instances
                {
                    for (int iVertIndex = 0; iVertIndex < iVertCount; iVertIndex += iOneStep)
                    {
                        v1.X = aVerts[iVertIndex].X;
                        v1.Y = aVerts[iVertIndex].Y;

                        v2.X = aVerts[iVertIndex + 1].X;
                        v2.Y = aVerts[iVertIndex + 1].Y;

                        // The mouse is reset because the previous IsMouseOverLine call rewrote it
                        // in place.
                        vMouse.X = x;
                        vMouse.Y = y;

                        if (IsMouseOverLine(1, ref v1, ref v2, ref vMouse, fLineWPer2))
                            return true;

                    }
                }
                else
                {
                    int iRows = aInstances.Length;
                    for (int iRow = 0; iRow < aInstances.Length; iRow++)
                    {
                        PointFloat v = aInstances[iRow];

                        for (int iVertIndex = 0; iVertIndex < iVertCount; iVertIndex += iOneStep)
                        {
                            v1.X = aVerts[iVertIndex].X + v.X;
                            v1.Y = aVerts[iVertIndex].Y + v.Y;

                            v2.X = aVerts[iVertIndex + 1].X + v.X;
                            v2.Y = aVerts[iVertIndex + 1].Y + v.Y;

                            vMouse.X = x;
                            vMouse.Y = y;

                            if (IsMouseOverLine(1, ref v1, ref v2, ref vMouse, fLineWPer2))
                                return true;

                        }
                    }
                }
            }
            return false;

        }


        /// <summary>
        /// This is the same hit test again for Vector2Value vertices, whose coordinates are read
        /// through Position. The step and count rules match the Vector2ColorInt overload.
        /// </summary>
        bool IsMouseOver(Vector2Value[] aVerts, PointFloat[] aInstances, float x, float y, bool lineList)
        {

            if (null != aVerts && aVerts.Length > 1)
            {
                int iVertCount;
                Vector2 v1, v2;
                Vector2 vMouse;
                int iOneStep = 2;
                if (lineList)
                {
                    iVertCount = aVerts.Length;
                    iOneStep = 2;
                }
                else
                {

                    // Vertex counts of three or more switch to step 1, so every neighbouring pair
                    // in the strip is tested.
                    iVertCount = (aVerts.Length) - 1;
                    if (1 < iVertCount)
                        iOneStep = 1;
                }

                // determine also what is the height of a line on both sizes
                float fLineWPer2 = 0.5f;

                if (null == aInstances || aInstances.Length == 0) // not instances
                {
                    for (int iVertIndex = 0; iVertIndex < iVertCount; iVertIndex += iOneStep)
                    {
                        // Only X and Y of Position are used, because the hit test is purely 2D.
                        v1.X = aVerts[iVertIndex].Position.X;
                        v1.Y = aVerts[iVertIndex].Position.Y;

                        v2.X = aVerts[iVertIndex + 1].Position.X;
                        v2.Y = aVerts[iVertIndex + 1].Position.Y;

                        vMouse.X = x;
                        vMouse.Y = y;

                        if (IsMouseOverLine(1, ref v1, ref v2, ref vMouse, fLineWPer2))
                            return true;

                    }
                }
                else
                {
                    int iRows = aInstances.Length;
                    for (int iRow = 0; iRow < aInstances.Length; iRow++)
                    {
                        PointFloat v = aInstances[iRow];

                        for (int iVertIndex = 0; iVertIndex < iVertCount; iVertIndex += iOneStep)
                        {
                            v1.X = aVerts[iVertIndex].Position.X + v.X;
                            v1.Y = aVerts[iVertIndex].Position.Y + v.Y;

                            v2.X = aVerts[iVertIndex + 1].Position.X + v.X;
                            v2.Y = aVerts[iVertIndex + 1].Position.Y + v.Y;

                            vMouse.X = x;
                            vMouse.Y = y;

                            if (IsMouseOverLine(1, ref v1, ref v2, ref vMouse, fLineWPer2))
                                return true;

                        }
                    }
                }
            }
            return false;

        }

        /// <summary>
        /// Returns true when vMouse falls inside a rectangle aligned with the segment v1 to v2. The
        /// rectangle is widened by cfTolerance at both ends and by fLineWPer2 + cfTolerance on both
        /// sides. Both v2 and vMouse are passed by ref and are overwritten, so callers must refill
        /// them before each call.
        /// </summary>
        static bool IsMouseOverLine(float cfTolerance, ref Vector2 v1, ref Vector2 v2, ref Vector2 vMouse, float fLineWPer2)
        {
            // The angle is negated so that the rotation below turns the segment's direction onto
            // the positive X axis, rather than turning it further away.
            float fAngle = -CalcAngleOfLineVectorFloat(v1.X, v1.Y, v2.X, v2.Y);

            // move p2 to zero
            v2.X -= v1.X;
            // After this step v2 holds the segment vector. Its length is the same in any rotation,
            // so v2.Length() below gives the segment length without rotating v2.
            v2.Y -= v1.Y;

            // The mouse is translated by the same amount, which puts v1 at the origin of the local
            // frame.
            vMouse.X -= v1.X;
            vMouse.Y -= v1.Y;

            float fCos = (float)Math.Cos(fAngle);
            float fSin = (float)Math.Sin(fAngle);

            // This is a standard 2D rotation. fX becomes the distance along the segment and fY the
            // distance across it. Example: for a segment of length 10 with tolerance 1 and
            // half-width 0.5, fX must lie in [-1, 11] and fY in [-1.5, 1.5].
            float fX = vMouse.X * fCos - vMouse.Y * fSin;
            float fY = vMouse.X * fSin + vMouse.Y * fCos;

            // check if between p1 and p2 incl size of line
            if (fX >= -cfTolerance && fX <= (v2.Length() + cfTolerance)
                        && fY >= (-fLineWPer2 - cfTolerance) && fY <= (fLineWPer2 + cfTolerance))
            {
                return true;

            }

            return false;
        }

        /// <summary>
        /// Hit-tests an adjacency line list, where each segment is four vertices: adjacent, start,
        /// end, adjacent. Only the middle two vertices of each group form the tested segment. A
        /// length that is not a multiple of 4 is reported on the debug output and yields false. The
        /// segment is widened by fLineWPer2 plus a tolerance of 1.
        /// </summary>
        static bool IsMouseOverThickGSLine(Vector2ColorInt[] aVerts, PointFloat[] aInstances, float x, float y, float fLineWPer2)
        {
           bool bIsOver = false;
           // The minimum of 3 is tightened by the multiple-of-4 check below. That check only
           // passes for 4, 8, 12 and so on.
           if (null != aVerts && aVerts.Length >= 3)
           {
               const int iOneStepFor4 = 4;

               // must be divisable by four
               if ((aVerts.Length % iOneStepFor4 != 0))
               {
                   System.Diagnostics.Debug.WriteLine("Vertices size is not correct for PrimitiveTopology.LineListWithAdjacency");
                   return bIsOver;
               }
               Vector2 v1, v2;
               Vector2 vMouse;
               // Starting at 1 with step 4 picks the start vertex of each group. For 8 vertices
               // the segments are (1,2) and (5,6).
               for (int iPoint = 1; iPoint < aVerts.Length; iPoint += iOneStepFor4)
               {
                   v1.X = aVerts[iPoint].X;
                   v1.Y = aVerts[iPoint].Y;

                   v2.X = aVerts[iPoint + 1].X;
                   v2.Y = aVerts[iPoint + 1].Y;

                   vMouse.X = x;
                   vMouse.Y = y;

                   if (IsMouseOverLine(1, ref v1, ref v2, ref vMouse, fLineWPer2))
                       return true;

               }
           }
           return bIsOver;
        }

        /// <summary>
        /// This is the same adjacency line-list hit test for Vector2Value vertices, using their
        /// Position coordinates.
        /// </summary>
        static bool IsMouseOverThickGSLine(Vector2Value[] aVerts, PointFloat[] aInstances, float x, float y, float fLineWPer2)
        {

            bool bIsOver = false;
            if (null != aVerts && aVerts.Length >= 3)
            {
                const int iOneStepFor4 = 4;

                // must be divisable by four
                if ((aVerts.Length % iOneStepFor4 != 0))
                {
                    // An incomplete group of four cannot be split into segments, so the method
                    // reports the size and stops here.
                    System.Diagnostics.Debug.WriteLine("Vertices size is not correct for PrimitiveTopology.LineListWithAdjacency");
                    return bIsOver;
                }
                Vector2 v1, v2;
                Vector2 vMouse;
                for (int iPoint = 1; iPoint < aVerts.Length; iPoint += iOneStepFor4)
                {
                    v1.X = aVerts[iPoint].Position.X;
                    v1.Y = aVerts[iPoint].Position.Y;

                    v2.X = aVerts[iPoint + 1].Position.X;
                    v2.Y = aVerts[iPoint + 1].Position.Y;

                    vMouse.X = x;
                    vMouse.Y = y;

                    if (IsMouseOverLine(1, ref v1, ref v2, ref vMouse, fLineWPer2))
                        return true;

                }
            }
            return bIsOver;
        }

        /// <summary>
        /// Tests whether a square of half-size cfTolerance around (x, y) touches any triangle of a
        /// triangle list. It probes the four corners of the square against every vertex triple.
        /// With instance offsets it scans the instances in parallel, and each instance shifts the
        /// whole list. Vertices are read in groups of three, starting at index 0.
        /// </summary>
        static bool PointIsInsideTriangleList(float x, float y, float cfTolerance, TextureVector2[] aVerts, PointFloat[] aInstances)
        {
            bool bIsOver = false;
            // The four probe points are the corners of the tolerance square, in the order
            // bottom-left, bottom-right, top-right, top-left in y-up terms. The mouse point itself
            // is not probed.
            Vector3 vMouseWithToler1 = new Vector3(x - cfTolerance, y - cfTolerance, 0);
            Vector3 vMouseWithToler2 = new Vector3(x + cfTolerance, y - cfTolerance, 0);
            Vector3 vMouseWithToler3 = new Vector3(x + cfTolerance, y + cfTolerance, 0);
            Vector3 vMouseWithToler4 = new Vector3(x - cfTolerance, y + cfTolerance, 0);

            int iPoints = aVerts.Length;
            if (null == aInstances || aInstances.Length == 0) // not instances
            {
                Vector3 v1, v2, v3;
                v1.Z = 0;
                v2.Z = 0;
                v3.Z = 0;

                // Each step of 3 forms one triangle: (0,1,2), (3,4,5) and so on.
                for (int iPoint = 0; iPoint < iPoints; iPoint += 3)
                {
                    v1.X = aVerts[iPoint + 0].X;
                    v1.Y = aVerts[iPoint + 0].Y;
            
                    v2.X = aVerts[iPoint + 1].X;
                    v2.Y = aVerts[iPoint + 1].Y;

                    v3.X = aVerts[iPoint + 2].X;
                    v3.Y = aVerts[iPoint + 2].Y;

                    if (CheckIfPointIsInsideTriangle(v1, v2, v3, vMouseWithToler1))
                        return true;

                    if (CheckIfPointIsInsideTriangle(v1, v2, v3, vMouseWithToler2))
                        return true;

                    if (CheckIfPointIsInsideTriangle(v1, v2, v3, vMouseWithToler3))
                        return true;

                    if (CheckIfPointIsInsideTriangle(v1, v2, v3, vMouseWithToler4))
                        return true;
                }
            }
            else
            {
                // Each instance runs on its own iteration with its own local vectors. Only the
                // result flag is shared, and it is only ever set to true.
                Parallel.For(0,
                                aInstances.Length,
                                SM.DefaultParallelOptions,
                                 (iIns, state) =>
                                            {
                                            PointFloat v = aInstances[iIns];
                                            Vector3 v1, v2, v3;
                                            v1.Z = 0;
                                            v2.Z = 0;
                                            v3.Z = 0;

                                            for (int iPoint = 0; iPoint < iPoints; iPoint += 3)
                                            {
                                                v1.X = aVerts[iPoint + 0].X + v.X;
                                                v1.Y = aVerts[iPoint + 0].Y + v.Y;

                                                v2.X = aVerts[iPoint + 1].X + v.X;
                                                v2.Y = aVerts[iPoint + 1].Y + v.Y;

                                                v3.X = aVerts[iPoint + 2].X + v.X;
                                                v3.Y = aVerts[iPoint + 2].Y + v.Y;

                                                if (CheckIfPointIsInsideTriangle(v1, v2, v3, vMouseWithToler1))
                                                {
                                                    // Stop() prevents new iterations from starting, but
                                                    // the current loop keeps testing the remaining
                                                    // probes and triangles. Other running iterations may
                                                    // also still finish.
                                                    bIsOver = true;
                                                    state.Stop();
                                                }


                                                if (CheckIfPointIsInsideTriangle(v1, v2, v3, vMouseWithToler2))
                                                {
                                                    bIsOver = true;
                                                    state.Stop();
                                                }


                                                if (CheckIfPointIsInsideTriangle(v1, v2, v3, vMouseWithToler3))
                                                {
                                                    bIsOver = true;
                                                    state.Stop();
                                                }


                                                if (CheckIfPointIsInsideTriangle(v1, v2, v3, vMouseWithToler4))
                                                {
                                                    bIsOver = true;
                                                    state.Stop();
                                                }



                                            }
                                        }
                                );
            }
            return bIsOver;
        }

        /// <summary>
        /// Tests (x, y) against a colored triangle list, using the CheckIfPointIsInsideTriangle
        /// overload that takes the tolerance itself. Small inputs are scanned sequentially and
        /// return on the first hit. Above 100000 vertices, or above 2000 instances, the scan runs
        /// in parallel and the shared flag carries the result.
        /// </summary>
        bool PointIsInsideTriangleList(float x, float y, float cfTolerance, Vector2ColorInt[] aVerts, PointFloat[] aInstances)
        {
            bool bIsOver = false;
            Vector3 vMouseWithToler1 = new Vector3(x - cfTolerance, y - cfTolerance, 0);
            Vector3 vMouseWithToler2 = new Vector3(x + cfTolerance, y - cfTolerance, 0);
            Vector3 vMouseWithToler3 = new Vector3(x + cfTolerance, y + cfTolerance, 0);
            Vector3 vMouseWithToler4 = new Vector3(x - cfTolerance, y + cfTolerance, 0);
            // This overload passes the exact mouse point together with cfTolerance, rather than
            // the four corner probes.
            Vector3 vMouse = new Vector3(x, y, 0);
            int iPoints = aVerts.Length;
            if (null == aInstances || aInstances.Length == 0) // not instances
            {
                
                // 1000*100 is 100000 vertices, or about 33333 triangles. Only past that size does
                // the work run in parallel.
                if (iPoints > 1000*100)
                {
                    Parallel.For(0,
                                   iPoints / 3,
                                   SM.DefaultParallelOptions,
                                           (j, state) =>
                                           {

                                               Vector3 v1, v2, v3;
                                               v1.Z = 0;
                                               v2.Z = 0;
                                               v3.Z = 0;
                                               // Each parallel index j covers one triangle,
                                               // starting at vertex 3j. iPoints/3 drops any
                                               // trailing vertices that do not form a full
                                               // triangle.
                                               int iPoint = j * 3;

                                               v1.X = aVerts[iPoint + 0].X;
                                               v1.Y = aVerts[iPoint + 0].Y;

                                               v2.X = aVerts[iPoint + 1].X;
                                               v2.Y = aVerts[iPoint + 1].Y;

                                               v3.X = aVerts[iPoint + 2].X;
                                               v3.Y = aVerts[iPoint + 2].Y;

                                               // Several threads may set the flag at once. Each
                                               // writes true, so the result does not depend on
                                               // their order.
                                               if (CheckIfPointIsInsideTriangle(v1, v2, v3, vMouse, cfTolerance))
                                               {
                                                   bIsOver = true;
                                                   state.Stop();
                                               }


                                           });
                }
                else
                {
                    for (int iPoint = 0; iPoint < iPoints; iPoint += 3)
                    {
                        Vector3 v1, v2, v3;
                        v1.Z = 0;
                        v2.Z = 0;
                        v3.Z = 0;

                        v1.X = aVerts[iPoint + 0].X;
                        v1.Y = aVerts[iPoint + 0].Y;

                        v2.X = aVerts[iPoint + 1].X;
                        v2.Y = aVerts[iPoint + 1].Y;

                        v3.X = aVerts[iPoint + 2].X;
                        v3.Y = aVerts[iPoint + 2].Y;

                        if (CheckIfPointIsInsideTriangle(v1, v2, v3, vMouse, cfTolerance))
                        {
                             return true;
                        }
                    }
                }
            }
            else
            {

                // With more than 2000 instances, each instance becomes one parallel iteration that
                // scans the whole triangle list shifted by that instance's offset.
                if (2000 < aInstances.Length)
                {
                    Parallel.For(0,
                                        aInstances.Length,
                                        SM.DefaultParallelOptions,
                                         (iIns, state) =>
                                            {
                                                PointFloat v = aInstances[iIns];
                                                for (int iPoint = 0; iPoint < iPoints; iPoint += 3)
                                                {
                                                    Vector3 v1, v2, v3;
                                                    v1.Z = 0;
                                                    v2.Z = 0;
                                                    v3.Z = 0;

                                                    v1.X = aVerts[iPoint + 0].X + v.X;
                                                    v1.Y = aVerts[iPoint + 0].Y + v.Y;

                                                    v2.X = aVerts[iPoint + 1].X + v.X;
                                                    v2.Y = aVerts[iPoint + 1].Y + v.Y;

                                                    v3.X = aVerts[iPoint + 2].X + v.X;
                                                    v3.Y = aVerts[iPoint + 2].Y + v.Y;

                                                    if (CheckIfPointIsInsideTriangle(v1, v2, v3, vMouse, cfTolerance))
                                                    {
                                                        bIsOver = true;
                                                        // Break() still lets iterations with lower indices
                                                        // run. The inner loop also continues over the
                                                        // remaining triangles of this instance, so the flag
                                                        // may be set more than once.
                                                        state.Break();
                                                    }

                                                }
                                            }
                                    );
                }
                else 
                {
                    // At or below 2000 instances, the scan is sequential and returns as soon as
                    // any shifted triangle contains the point.
                    for (int iIns = 0; iIns < aInstances.Length; iIns++)
                    {
                        PointFloat v = aInstances[iIns];
                        {

                            
                            for (int iPoint = 0; iPoint < iPoints; iPoint += 3)
                            {
                                Vector3 v1, v2, v3;
                                v1.Z = 0;
                                v2.Z = 0;
                                v3.Z = 0;

                                v1.X = aVerts[iPoint + 0].X + v.X;
                                v1.Y = aVerts[iPoint + 0].Y + v.Y;

                                v2.X = aVerts[iPoint + 1].X + v.X;
                                v2.Y = aVerts[iPoint + 1].Y + v.Y;

                                v3.X = aVerts[iPoint + 2].X + v.X;
                                v3.Y = aVerts[iPoint + 2].Y + v.Y;

 
                                if (CheckIfPointIsInsideTriangle(v1, v2, v3, vMouse, cfTolerance))
                                {
                                    return true;
                                }

                            }
                        }
                    }
                }

            }
            return bIsOver;
        }

        /// <summary>
        /// Tests the four corner probes around (x, y) against a Vector2Value triangle list. It
        /// always uses Parallel.For: over triangles when there are no instances, over instances
        /// otherwise.
        /// </summary>
        bool PointIsInsideTriangleList(float x, float y, float cfTolerance, Vector2Value[] aVerts, PointFloat[] aInstances)
        {
            bool bIsOver = false;
            Vector3 vMouseWithToler1 = new Vector3(x - cfTolerance, y - cfTolerance, 0);
            Vector3 vMouseWithToler2 = new Vector3(x + cfTolerance, y - cfTolerance, 0);
            Vector3 vMouseWithToler3 = new Vector3(x + cfTolerance, y + cfTolerance, 0);
            Vector3 vMouseWithToler4 = new Vector3(x - cfTolerance, y + cfTolerance, 0);

            int iPoints = aVerts.Length;
            if (null == aInstances || aInstances.Length == 0)
            {
                // Without instances, the parallel loop runs once per whole triangle. Index j maps
                // to vertices 3j, 3j+1 and 3j+2.
                Parallel.For(0,
                                iPoints / 3,
                                SM.DefaultParallelOptions,
                                        (j, state) =>
                                        {
                                                
                                            Vector3 v1, v2, v3;
                                            v1.Z = 0;
                                            v2.Z = 0;
                                            v3.Z = 0;
                                            int iPoint = j * 3;

                                            v1.X = aVerts[iPoint + 0].Position.X;
                                            v1.Y = aVerts[iPoint + 0].Position.Y;

                                            v2.X = aVerts[iPoint + 1].Position.X;
                                            v2.Y = aVerts[iPoint + 1].Position.Y;

                                            v3.X = aVerts[iPoint + 2].Position.X;
                                            v3.Y = aVerts[iPoint + 2].Position.Y;

                                            if (CheckIfPointIsInsideTriangle(v1, v2, v3, vMouseWithToler1))
                                                {
                                                    bIsOver = true;
                                                    state.Stop();
                                                }

                                            if (CheckIfPointIsInsideTriangle(v1, v2, v3, vMouseWithToler2))
                                            {
                                                bIsOver = true;
                                                state.Stop();
                                            }

                                            if (CheckIfPointIsInsideTriangle(v1, v2, v3, vMouseWithToler3))
                                            {
                                                bIsOver = true;
                                                state.Stop();
                                            }

                                            if (CheckIfPointIsInsideTriangle(v1, v2, v3, vMouseWithToler4))
                                            {
                                                bIsOver = true;
                                                state.Stop();
                                            }

                                        }
                                );
            }
            else 
            {
                Parallel.For(0,
                                aInstances.Length,
                                SM.DefaultParallelOptions,
                                 (iIns, state) =>
                                 {
                                        PointFloat v = aInstances[iIns];
                                        // Each instance scans all triangles shifted by its offset.
                                        // The loop index counts triangles, and point is the first
                                        // vertex of the current triangle.
                                        for (int iPoint = 0; iPoint < iPoints/3; iPoint++)
                                        {
                                            Vector3 v1, v2, v3;
                                            v1.Z = 0;
                                            v2.Z = 0;
                                            v3.Z = 0;
                                            int point = iPoint * 3;

                                            v1.X = aVerts[point + 0].Position.X + v.X;
                                            v1.Y = aVerts[point + 0].Position.Y + v.Y;

                                            v2.X = aVerts[point + 1].Position.X + v.X;
                                            v2.Y = aVerts[point + 1].Position.Y + v.Y;

                                            v3.X = aVerts[point + 2].Position.X + v.X;
                                            v3.Y = aVerts[point + 2].Position.Y + v.Y;

                                            if (CheckIfPointIsInsideTriangle(v1, v2, v3, vMouseWithToler1))
                                            {
                                                bIsOver = true;
                                                // The break leaves the triangle loop for this
                                                // instance only. The check after the loop then stops
                                                // the other parallel iterations.
                                                break;
                                            }


                                            if (CheckIfPointIsInsideTriangle(v1, v2, v3, vMouseWithToler2))
                                            {
                                                bIsOver = true;
                                                break;
                                            }


                                            if (CheckIfPointIsInsideTriangle(v1, v2, v3, vMouseWithToler3))
                                            {
                                                bIsOver = true;
                                                break;
                                            }


                                            if (CheckIfPointIsInsideTriangle(v1, v2, v3, vMouseWithToler4))
                                            {
                                                bIsOver = true;
                                                break;
                                            }

                                        }
                                   // The instance loop stops only after its own scan has found a
                                   // hit, so no further instances are started.
                                   if (bIsOver)
                                       state.Stop();
                                }
                                );
            }
           
            return bIsOver;
        }

        /// <summary>
        /// Captures the texture held by tuv, delegating to the Texture2D overload with the same
        /// antialias options.
        /// </summary>
        internal IBitmapData CaptureTexture2DToBitmap(
               TextureUV tuv, BitmapAntialiasOptions antialiasOptions)
        {

            return CaptureTexture2DToBitmap(
                   tuv.m_texture, antialiasOptions);
        }

        /// <summary>
        /// Returns null when there is no texture or no device context. Otherwise it gets a
        /// CPU-readable, non-multisampled texture from GetCpuReadableNonMSTexture and wraps it in
        /// BitmapDataD11 with the context. The result is then passed through AntiAliasBitmapData.
        /// </summary>
        internal IBitmapData CaptureTexture2DToBitmap(
            Texture2D texture2D, BitmapAntialiasOptions antialiasOptions)
        {
            if (null == texture2D || null == m_context)
                return null;

            // The readable texture is disposed when this block ends, after AntiAliasBitmapData has
            // returned its result.
            using (Texture2D cpuTexture = GetCpuReadableNonMSTexture(texture2D))
            {
                // This clears only the method's local parameter. The caller's reference is
                // unchanged.
                texture2D = null;

                BitmapDataD11 source
                    = new BitmapDataD11(cpuTexture, m_context);

                return AntiAliasBitmapData(source, antialiasOptions);
            }

        }

        /// <summary>
        /// Negates every normal in place, which reverses the lighting side of each vertex.
        /// Positions and colors are not changed.
        /// </summary>
        void FlipNormals(ref Vector3Normal3ColorInt[] vertices)
        {
            int iVertices = vertices.Length;
            for (int i = 0; i < iVertices; i++)
            {
               vertices[i].Normal  *= -1;
            }
        }

        /// <summary>
        /// This is the same in-place normal negation for textured 3D vertices.
        /// </summary>
        void FlipNormals(ref TextureVector3[] vertices)
        {
            int iVertices = vertices.Length;
            for (int i = 0; i < iVertices; i++)
            {
                vertices[i].Normal *= -1;
            }
        }

        /// <summary>
        /// Applies rotation mR followed by translation mT to the vertex arrays of dd11. Does
        /// nothing if dd11 is null. Because of the else-if chain, only the first non-empty array
        /// among V3NCI, V3NV and V3V is transformed.
        /// </summary>
        void ApplyTransform(ref DrawData11 dd11, ref Matrix mR, ref Matrix mT)
        {
            if (null == dd11)
                return;

            // SharpDX uses row vectors, so Multiply(mR, mT) applies mR first and then mT.
            Matrix mAll = Matrix.Multiply(mR, mT);
            if (null != dd11.V3NCI && dd11.V3NCI.Length >= 1)
            {
                for (int i = 0; i < dd11.V3NCI.Length; i++)
                {
                    Vector4 v4Pos = Vector3.Transform(dd11.V3NCI[i].Position, mAll);
                    // Normals are transformed by mR alone, so the translation does not move them.
                    // They are then renormalized to unit length.
                    Vector4 v4N = Vector3.Transform(dd11.V3NCI[i].Normal, mR);

                    // Only X, Y and Z of the transformed Vector4 are kept, and W is dropped.
                    dd11.V3NCI[i].Position = new Vector3(v4Pos.X, v4Pos.Y, v4Pos.Z);
                    dd11.V3NCI[i].Normal = Vector3.Normalize(new Vector3(v4N.X, v4N.Y, v4N.Z));
                }
            }
            else if (null != dd11.V3NV && dd11.V3NV.Length >= 1)
            {
                for (int i = 0; i < dd11.V3NV.Length; i++)
                {
                    Vector4 v4Pos = Vector3.Transform(dd11.V3NV[i].Position, mAll);
                    Vector4 v4N = Vector3.Transform(dd11.V3NV[i].Normal, mR);

                    dd11.V3NV[i].Position = new Vector3(v4Pos.X, v4Pos.Y, v4Pos.Z);
                    dd11.V3NV[i].Normal = Vector3.Normalize(new Vector3(v4N.X, v4N.Y, v4N.Z));
                }

            }
            else if (null != dd11.V3V && dd11.V3V.Length >= 1)
            {
                // V3V vertices carry no normal, so only their positions are transformed.
                for (int i = 0; i < dd11.V3V.Length; i++)
                {
                    Vector4 v4Pos = Vector3.Transform(dd11.V3V[i].Position, mAll);

                    dd11.V3V[i].Position = new Vector3(v4Pos.X, v4Pos.Y, v4Pos.Z);
                }
            }
        }

        /// <summary>
        /// Writes a flat face normal into every vertex of each triangle, or of each quad of four
        /// vertices. The normal is computed from the first three vertices of the group. Any
        /// trailing vertices that do not fill a whole group are left untouched. The work runs in
        /// parallel, and each iteration writes only its own group's vertices.
        /// </summary>
        internal static void CalculateNormalsPositionNormalTextured(TextureVector3[] vertices,
                                                                bool oppositeDirection,
                                                                bool triangleList)
        {
            
            int iVertices = vertices.Length;
            int iLoops = 0;
            // Integer division sets the group count. For example, 7 vertices give 2 triangles, or
            // 1 quad in quad mode.
            if (triangleList)
                iLoops = iVertices / 3;
            else
                iLoops = iVertices / 4;
            // The sign is applied with an extra negation below. By default the result is the
            // negated cross product. oppositeDirection keeps the cross product as it is.
            float fDirection = oppositeDirection ? -1.0f : 1.0f;
            Parallel.For(0,
                            iLoops,
                            SM.DefaultParallelOptions,
                              (iLoop) => 
                                {
                                Vector3 v1,v2,v3;
                                Vector3 vSurfaceNormal;
                                Vector3 vTemp1;
                                Vector3 vTemp2;
                                float len;
                                int p;
                                if (triangleList)
                                    p = iLoop*3;
                                else
                                    p = iLoop*4;

                                // The quad branch uses only the first three corners, which assumes
                                // all four are coplanar.
                                v1 = vertices[p].Position;
                                v2 = vertices[p+1].Position;
                                v3 = vertices[p+2].Position;

                                vTemp1.X = v2.X - v1.X;
                                vTemp1.Y = v2.Y - v1.Y;
                                vTemp1.Z = v2.Z - v1.Z;

                                vTemp2.X = v3.X - v1.X;
                                vTemp2.Y = v3.Y - v1.Y;
                                vTemp2.Z = v3.Z - v1.Z;

                                // This is the cross product of the two edges (v2 - v1) and (v3 -
                                // v1).
                                vSurfaceNormal.X = vTemp1.Y*vTemp2.Z - vTemp1.Z*vTemp2.Y;
                                vSurfaceNormal.Y = vTemp1.Z*vTemp2.X - vTemp1.X*vTemp2.Z;
                                vSurfaceNormal.Z = vTemp1.X*vTemp2.Y - vTemp1.Y*vTemp2.X;

                                len = (float)Math.Sqrt( (vSurfaceNormal.X * vSurfaceNormal.X) +
                                                        (vSurfaceNormal.Y * vSurfaceNormal.Y) +
                                                        (vSurfaceNormal.Z * vSurfaceNormal.Z) );
              
                                // A degenerate triangle, with collinear or repeated points, has
                                // length 0. Its vertices then get the zero vector as their normal.
                                if (len != 0.0f)
		                        {
		                            // Example: v1 = (0,0,0), v2 = (1,0,0), v3 = (0,1,0) gives a
		                            // cross product of (0,0,1) with length 1. fTemp is -1, so the
		                            // normal is (0,0,-1). With oppositeDirection it is (0,0,1).
		                            float fTemp = -fDirection / len;
		                            vSurfaceNormal.X *= fTemp;
		                            vSurfaceNormal.Y *= fTemp;
		                            vSurfaceNormal.Z *= fTemp;
		                        }

                                // All three vertices of the group share the same face normal,
                                // which gives flat shading.
                                vertices[p].Normal.X = vertices[p + 1].Normal.X = vertices[p + 2].Normal.X = vSurfaceNormal.X;
                                vertices[p].Normal.Y = vertices[p + 1].Normal.Y = vertices[p + 2].Normal.Y = vSurfaceNormal.Y;
                                vertices[p].Normal.Z = vertices[p + 1].Normal.Z = vertices[p + 2].Normal.Z = vSurfaceNormal.Z;

                                // In quad mode, the fourth vertex receives the same normal as the
                                // other three.
                                if (!triangleList) // four points
                                {
                                    vertices[p + 3].Normal.X = vSurfaceNormal.X;
                                    vertices[p + 3].Normal.Y = vSurfaceNormal.Y;
                                    vertices[p + 3].Normal.Z = vSurfaceNormal.Z;
                                }
                            }
                );
        }
	}
}
