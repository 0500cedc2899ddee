/*
 * Builds and recolors Direct3D 9 render primitives and manages some device state. mttea fills the
 * band between two value series segment by segment: it sorts quads and triangles into a primary
 * list and a secondary list by which pair of values lies higher, then merges each list into one
 * result. mtteg draws a polyline with optional arrows or markers at its ends, moving a line end
 * inward when an arrow is placed there. The color methods rewrite vertex colors in place and
 * return the first vertex's earlier color. The remaining methods choose a render surface, record
 * back-buffer size, set an orthographic projection, probe hardware Direct3D support and dispose
 * primitives recursively.
 */
using System.Collections ;
using System.Collections.Generic ;
using System.Drawing ;
using System.Drawing.Imaging ;
using System.Threading ;
using System ;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using ElvaRo.RenderingDefinitions ;
using SharpDX;
using SharpDXMatrix = SharpDX.Matrix;
using System.Security.Permissions;

namespace ElvaRo.RenderingEngine
{
    internal partial class jjkjr : RenderingEngineBase
    {
        /// <summary>
        /// Each segment between sample i and i+1 becomes one quad or one or two triangles, put in
        /// primaryList or secondaryList; each list is merged into one primitive at the end.
        /// </summary>
        public override void mttea(ref jjksk primaryResult, jjkob[] samples, float rangeStart, float rangeEnd, 
        bool reverse, bool useWhite, ColorRD primaryColor, ColorRD secondaryColor, 
        ref jjksk secondaryResult)
    {
        // secondaryResult is released and replaced by an empty jjkjo before any other work, so the
        // early return still leaves both refs holding fresh empty objects.
        jjksk.mtsbk(secondaryResult); secondaryResult = new jjkjo(this);
        // An empty samples array returns early; a single sample gives segmentCount 0, the loop is
        // skipped, and both results come from merging empty lists.
        if (samples.Length < 1)
            { jjksk.mtsbk(primaryResult); primaryResult = new jjkjo(this); return; }

        //Collect triangles to primitives which are created later. For every point, two triangles need to be created (x,y coodrinate same, only height different).
        //Precalculate races for initial space reservation.
        System.Collections.Generic.List<jjksk> primaryList = new System.Collections.Generic.List<jjksk>((samples.Length - 1) * 2);
        // Capacity is two entries per segment, because a crossing segment adds one triangle to
        // each list; one sample gives capacity 0.
        System.Collections.Generic.List<jjksk> secondaryList = new System.Collections.Generic.List<jjksk>((samples.Length - 1) * 2);

        // quad and triangle are reused for every segment; mtteb is called with them before they
        // are overwritten.
        ElvaRo.RenderingDefinitions.PointFloat[] quad = new ElvaRo.RenderingDefinitions.PointFloat[6];
        ElvaRo.RenderingDefinitions.PointFloat[] triangle = new ElvaRo.RenderingDefinitions.PointFloat[3];
        ElvaRo.RenderingDefinitions.PointFloat leftLow, leftHigh, rightLow, rightHigh, crossing;
        int segmentCount = samples.Length - 1;
        // Both colors become ARGB ints once before the loop; useWhite replaces both, so every
        // shape drawn from these ints is white.
        int primaryArgb = primaryColor.mtssf();
        int secondaryArgb = secondaryColor.mtssf();
        if (useWhite)
            { primaryArgb = secondaryArgb = ColorRD.White.mtssf(); }
        for (int index = 0; index < segmentCount; index++)
        {
            float startA,startB,startC,startD,endA,endB,endC,endD;
            // Each sample gives four values; the truncated A and C values pick the branch below,
            // and all four feed the vertical extent.
            startA=samples[index].mtsoi ; startB= samples[index].mtsoh;startC= samples[index].mtsok;startD=samples[index].mtsoj;
            endA= samples[index+1].mtsoi;endB= samples[index+1].mtsoh;endC= samples[index+1].mtsok;endD=samples[index+1].mtsoj;
            // In reverse mode, start and end values trade places so the segment is read from
            // sample i+1 back to sample i.
            if (reverse)
            {
                float swapA = startA; startA = endA; endA = swapA;
                float swapB = startB; startB = endB; endB = swapB;
                float swapC = startC; startC = endC; endC = swapC;
                float swapD = startD; startD = endD; endD = swapD;
            }
            
            // The seeds are just starting values; after the comparisons, startMin and startMax are
            // the minimum and maximum of all four start values, and the same holds for endMin and
            // endMax. Example: A=3, B=5, C=8, D=1 gives startMin 1 and startMax 8.
            float startMin =startC; float startMax = startD; float endMin = endA; float endMax = endB;
            if (startD<startMin) startMin = startD;
            if (startA<startMin) startMin = startA;
            if (startB<startMin) startMin = startB;
            if (startMax<startC) startMax = startC;
            if (startMax<startA) startMax = startA;
            if (startMax<startB) startMax = startB;

            if (endD<endMin) endMin = endD;
            if (endC<endMin) endMin = endC;
            if (endB<endMin) endMin = endB;
            if (endMax<endD) endMax = endD;
            if (endMax<endC) endMax = endC;
            if (endMax<endA) endMax = endA;

            // X comes only from mtsof; the Y extents above give the vertical span at each end.
            float startX = samples[index].mtsof;
            float endX = samples[index+1].mtsof;
            // Reverse swaps the X ends and moves each by half a unit. Example: startX 10 and endX
            // 11 become 10.5 and 10.5, and the next check then moves endX to 11.
            if (reverse) 
                { float swap;swap=startX;startX = endX - 0.5F ;endX = swap + 0.5F; }
            // A zero-width segment gets half a unit of width, so its quad or triangles are not
            // flat.
            if (endX == startX) 
                    endX += 0.5f;
            // Only A and C are truncated toward zero, and only the branch tests use them; the
            // extents were taken from the raw values. Example: A 2.7 and C 2.2 both become 2, so
            // they count as equal.
            startA = (int)startA;
            startC = (int)startC;
            endC = (int)endC;
            endA = (int)endA;
            
            // A is not above C at either end, so the whole segment is one primary quad, made of
            // triangles (startMin, startMax, endMax) and (startMin, endMax, endMin).
            if (startA <= startC && endA <= endC)
            {
                quad[0].X = startX; quad[0].Y = startMin;
                quad[1].X = startX; quad[1].Y = startMax;
                quad[2].X = endX; quad[2].Y = endMax;

                quad[3].X = startX; quad[3].Y = startMin;
                quad[4].X = endX; quad[4].Y = endMax;
                quad[5].X = endX; quad[5].Y = endMin;
                jjksk primaryQuad = null;
                this.mtteb(ref primaryQuad, quad, primaryArgb, false);
                primaryList.Add(primaryQuad);

            }
            else if (startC < startA && endC < endA)
            {
                // C is below A at both ends, so the same two-triangle quad goes to the secondary
                // list.
                quad[0].X = startX; quad[0].Y = startMin;
                quad[1].X = startX; quad[1].Y = startMax;
                quad[2].X = endX; quad[2].Y = endMax;

                quad[3].X = startX; quad[3].Y = startMin;
                quad[4].X = endX; quad[4].Y = endMax;
                quad[5].X = endX; quad[5].Y = endMin;
                jjksk secondaryQuad = null;
                this.mtteb(ref secondaryQuad, quad, secondaryArgb, false);
                secondaryList.Add(secondaryQuad);

            }
            else if (startA < startC && endC < endA)
            {
                // A is below C at start but above it at end, so the band is split into a primary
                // left triangle and a secondary right triangle that meet at the crossing point.
                leftLow.X = startX; leftLow.Y = startMin;
                leftHigh.X = startX; leftHigh.Y = startMax;
                rightLow.X = endX; rightLow.Y = endMin;
                rightHigh.X = endX; rightHigh.Y = endMax;
                
                // mttvo gets the two diagonals of the segment, leftLow to rightHigh and leftHigh
                // to rightLow.
                bool intersects = RenderingEngineBase.mttvo(leftLow, rightHigh, leftHigh, rightLow, out crossing) ;
                if (!intersects)
                {
                    // Fallback crossing when mttvo reports false: startX at the mean of the four
                    // extremes. Example: 2, 6, 4 and 8 give Y 5.
                    float averageY = (startMin + startMax + endMin + endMax) / 4;
                    crossing = new ElvaRo.RenderingDefinitions.PointFloat(startX, averageY);
                }
                    triangle[0] = leftLow; triangle[1] = leftHigh; triangle[2] = crossing;
                    jjksk crossPrimitive = null;
                    this.mtteb(ref crossPrimitive, triangle, primaryArgb, false);
                    primaryList.Add(crossPrimitive);

                    triangle[0] = crossing; triangle[1] = rightHigh; triangle[2] = rightLow;
                    crossPrimitive = null;
                    this.mtteb(ref crossPrimitive, triangle, secondaryArgb, false);
                    secondaryList.Add(crossPrimitive);
            }
            else if (startA == startC)
            {
                // This branch is reached when truncated A and C are equal at start; since the
                // first branch failed, A exceeds C at end. One triangle from the start minimum to
                // both end extremes is drawn.
                leftLow.X = startX; leftLow.Y = startMin;
                rightLow.X = endX; rightLow.Y = endMin;
                rightHigh.X = endX; rightHigh.Y = endMax;
                triangle[0] = leftLow; triangle[1] = rightHigh; triangle[2] = rightLow;
                // Given how this branch is reached, endC < endA holds here, so the triangle goes
                // to the secondary list.
                if (endC < endA)
                {
                    jjksk secondaryTriangle = null;
                    this.mtteb(ref secondaryTriangle, triangle, secondaryArgb, false);
                    secondaryList.Add(secondaryTriangle);
                }
                else
                {
                    jjksk primaryTriangle = null;
                    this.mtteb(ref primaryTriangle, triangle, primaryArgb, false);
                    primaryList.Add(primaryTriangle);
                }

            }
            else if (endC == endA)
            {
                // This branch is reached when the truncated end values tie and C was below A at
                // start. One triangle from both start extremes to the end minimum is drawn.
                leftLow.X = startX; leftLow.Y = startMin;
                leftHigh.X = startX; leftHigh.Y = startMax;
                rightLow.X = endX; rightLow.Y = endMin;
                triangle[0] = leftLow; triangle[1] = leftHigh; triangle[2] = rightLow;
                if (startA < startC)
                {
                    jjksk primaryTriangle = null;
                    this.mtteb(ref primaryTriangle, triangle, primaryArgb, false);
                    primaryList.Add(primaryTriangle);
                }
                else
                {
                    jjksk secondaryTriangle = null;
                    this.mtteb(ref secondaryTriangle, triangle, secondaryArgb, false);
                    secondaryList.Add(secondaryTriangle);
                }
            }
            else 
            {
                // The remaining case is C below A at start and A below C at end, the opposite
                // crossing to the earlier split branch.
                leftLow.X = startX; leftLow.Y = startMin;
                leftHigh.X = startX; leftHigh.Y = startMax;
                rightLow.X = endX; rightLow.Y = endMin;
                rightHigh.X = endX; rightHigh.Y = endMax;

                // The same diagonal test is used; without a crossing, a single left-to-end-minimum
                // triangle is added to the secondary list.
                bool intersects = RenderingEngineBase.mttvo(leftLow, rightHigh, leftHigh, rightLow, out crossing);
                jjksk mixedPrimitive = null;
                if (intersects)
                { 
                    triangle[0] = leftLow; triangle[1] = leftHigh; triangle[2] = crossing;
                    // This branch passes the ColorRD values rather than primaryArgb and
                    // secondaryArgb, so useWhite does not change its colors; the left side is
                    // secondary and the right side is primary.
                    this.mtteb(ref mixedPrimitive, triangle, secondaryColor, false);
                    secondaryList.Add(mixedPrimitive);
                    
                    triangle[0] = crossing; triangle[1] = rightHigh; triangle[2] = rightLow;
                    mixedPrimitive = null;
                    this.mtteb(ref mixedPrimitive, triangle, primaryColor, false);
                    primaryList.Add(mixedPrimitive);
                }
                else
                {
                    triangle[0] = leftLow; triangle[1] = leftHigh; triangle[2] = rightLow;
                    this.mtteb(ref mixedPrimitive, triangle, secondaryColor, false);
                    secondaryList.Add(mixedPrimitive);
                }
            }
        }
        // The old results are released before each list is merged by mtqhv into the primitive
        // handed back through the refs.
        jjksk.mtsbk(secondaryResult); secondaryResult = this.mtqhv(secondaryList, false, true); jjksk.mtsbk(primaryResult); primaryResult = this.mtqhv(primaryList, false, true);
        
    }

        /// <summary>
        /// Builds the line, then the optional start and end shapes; arrow shapes move the line's
        /// end points so that the adjusted copy of points reaches mudwd.
        /// </summary>
        public override void mtteg(PointFloat[] points, float lineWidth, jjkmw lineType, int lineOption, jjkmx lineStyle, jjkna linePattern, int color, jjkmh startShape, float startScale, jjkmh endShape, float endScale, float aspect, 
ref jjksk lineResult, ref jjksk startResult, ref jjksk endResult)
    {
        // With fewer than two points, no ref result is touched, so each keeps the caller's value.
        if (points == null || points.Length < 2)
            return;

        int count = points.Length;
        ElvaRo.RenderingDefinitions.PointFloat firstPoint = points[0];
        // lastPoint starts as the last point; only an end arrow replaces it below.
        ElvaRo.RenderingDefinitions.PointFloat lastPoint = points[count - 1];
        // The same ARGB int colors the arrows, the markers and the line.
        int argb = color;

        ElvaRo.RenderingDefinitions.PointFloat[] linePoints;
        //Arrow shape
        if (startShape == jjkmh.mtshm || startShape == jjkmh.mtsho)
        {
            // Arrow width is three line widths times startScale, and its length is the height of
            // an equilateral triangle of that width: sqrt(w² − (w/2)²). Example: lineWidth 2,
            // scale 1 gives w 6 and length about 5.196.
            float arrowWidth = lineWidth * 3 * startScale;
            float arrowLength = (float)Math.Sqrt(arrowWidth * arrowWidth - arrowWidth / 2 * arrowWidth / 2);
            ElvaRo.RenderingDefinitions.PointFloat shortenedStart;
            // mttvp gets the first point, the second point and the arrow length; if it returns
            // false, no arrow is built, startResult is left as it is and the line keeps its first
            // point.
            bool shortened = RenderingEngineBase.mttvp(points[0], points[1], arrowLength, out shortenedStart);
            if (shortened)
            {
                firstPoint = shortenedStart;
                jjkjt[] arrowVertices = new jjkjt[3];
                // The arrow tip is the original first point, not the moved one.
                arrowVertices[0].mtpzo = points[0].X; arrowVertices[0].mtpzp = points[0].Y; arrowVertices[0].mtpzj = argb;
                float angle = RenderingEngineBase.mttvc(points[0].X, points[0].Y, points[1].X, points[1].Y);
                // Corners are placed in a local frame at (±w/2, length), rotated by the mttvc
                // angle minus cfPI_Per2 and then translated to the tip.
                SharpDXMatrix transform = SharpDXMatrix.RotationZ(angle - cfPI_Per2)* SharpDXMatrix.Translation(arrowVertices[0].mtpzo, arrowVertices[0].mtpzp, 0);
                Vector2 rightCorner;
                rightCorner.X = arrowWidth / 2 ;
                rightCorner.Y = arrowLength;
                rightCorner = Vector2.TransformCoordinate(rightCorner, transform);
                arrowVertices[1].mtpzo =rightCorner.X; arrowVertices[1].mtpzp =rightCorner.Y; arrowVertices[1].mtpzj = argb;
                Vector2 leftCorner;
                leftCorner.X = -arrowWidth / 2;
                leftCorner.Y = arrowLength;
                leftCorner = Vector2.TransformCoordinate(leftCorner, transform);
                arrowVertices[2].mtpzo = leftCorner.X; arrowVertices[2].mtpzp = leftCorner.Y; arrowVertices[2].mtpzj = argb;
                jjkjo arrow = new jjkjo(this);
                arrow.mtqam = jjkjp.mtqbt;
                // mtqcv chooses the storage: the raw vertices go into mtqbi, or the mtqjx result
                // goes into mtqao.
                if (this.mtqcv)
                    arrow.mtqbi = arrowVertices;
                else
                    arrow.mtqao = mtqjx(arrowVertices);
                if (startShape == jjkmh.mtsho)
                {
                    jjksk outline = null;
                    // The mtsho variant adds an mtsjl marker at the tip, with width 1 and height
                    // arrowWidth, rotated by mttvq of the negated angle. Arrow and marker are then
                    // merged into one startResult.
                    jjkok outlineMarker = new jjkok(jjkmt.mtsjl, 1f, arrowWidth, argb, argb, argb, argb, 0f, (float)RenderingEngineBase.mttvq(-angle), 1f);
                    outlineMarker.mtsro = jjkms.mtsiy;
                    outlineMarker.mtsrp = jjkmp.mtrbe;
                    mttdy(ref outline, new ElvaRo.RenderingDefinitions.PointFloat[] { points[0] }, outlineMarker, false, false, null, WPF.ChartingMVVM.PointColoringTarget.Off);
                        startResult = mtqhv(new System.Collections.Generic.List<jjksk>() {
        (jjksk) arrow,
          outline  }, 0.0F, false);
                }
                else
                    { startResult = arrow; }
            }
        }
        else if (startShape == jjkmh.mtshn)
        {            
            // A non-arrow start shape is a marker three line widths square at the first point; the
            // line is not moved.
            jjkok startMarker = new jjkok(jjkmt.mtshn, lineWidth * 3f, lineWidth * 3f, argb,argb,argb,argb, 0, 0f, 1f);
            startMarker.mtsro = jjkms.mtsiy;
            startMarker.mtsrp = jjkmp.mtrbe;
            mttdy(ref startResult, new ElvaRo.RenderingDefinitions.PointFloat[] { points[0] }, startMarker, true, false, null, WPF.ChartingMVVM.PointColoringTarget.Off);
        }
        else if (startShape == jjkmh.mtshl)
        {            
            jjkok startMarker = new jjkok(jjkmt.mtsjl, lineWidth * 3f, lineWidth * 3f, argb, argb, argb, argb, 0, 0f, 1f);
            startMarker.mtsro = jjkms.mtsiy;
            startMarker.mtsrp = jjkmp.mtrbe;
            mttdy(ref startResult, new ElvaRo.RenderingDefinitions.PointFloat[] { points[0] }, startMarker, true, false, null, WPF.ChartingMVVM.PointColoringTarget.Off);
        }

        // The end arrow is built like the start arrow, but from the last point back toward the
        // second-to-last point, and it is scaled by aspect.
        if (endShape == jjkmh.mtshm || endShape == jjkmh.mtsho)
        {
            float endArrowWidth = lineWidth * 3 * endScale;
            float endArrowLength = (float)Math.Sqrt(endArrowWidth * endArrowWidth - endArrowWidth / 2 * endArrowWidth / 2);
            // Only the end shapes use aspect: length is multiplied and width divided. Example: w 6
            // and aspect 2 give length about 10.39 and width 3.
            endArrowLength *= aspect;
            endArrowWidth /= aspect;
            ElvaRo.RenderingDefinitions.PointFloat shortenedEnd;
            bool shortened = RenderingEngineBase.mttvp(points[count - 1], points[count - 2], endArrowLength, out shortenedEnd);
            if (shortened)
            {
                lastPoint = shortenedEnd;
                jjkjt[] endVertices = new jjkjt[3];
                endVertices[0].mtpzo = points[count - 1].X; endVertices[0].mtpzp = points[count - 1].Y; endVertices[0].mtpzj = argb;
                float endAngle = RenderingEngineBase.mttvc(points[count - 1].X, points[count - 1].Y, points[count - 2].X, points[count - 2].Y);
                SharpDXMatrix endTransform = SharpDXMatrix.RotationZ(endAngle - cfPI_Per2) * SharpDXMatrix.Translation(endVertices[0].mtpzo, endVertices[0].mtpzp, 0);
                Vector2 endRightCorner;
                endRightCorner.X = endArrowWidth / 2;
                endRightCorner.Y = endArrowLength;
                endRightCorner = Vector2.TransformCoordinate(endRightCorner, endTransform);
                endVertices[1].mtpzo = endRightCorner.X; endVertices[1].mtpzp = endRightCorner.Y; endVertices[1].mtpzj = argb;
                Vector2 endLeftCorner;
                endLeftCorner.X = -endArrowWidth / 2;
                endLeftCorner.Y = endArrowLength;
                endLeftCorner = Vector2.TransformCoordinate(endLeftCorner, endTransform);
                endVertices[2].mtpzo = endLeftCorner.X; endVertices[2].mtpzp = endLeftCorner.Y; endVertices[2].mtpzj = argb;
                jjkjo endArrow = new jjkjo(this);
                endArrow.mtqam = jjkjp.mtqbt;
                if (this.mtqcv)
                    endArrow.mtqbi = endVertices;
                else
                    endArrow.mtqao = this.mtqjx(endVertices);
                if (endShape == jjkmh.mtsho)
                {
                    // The end outline rotation adds 180 to the mttvq result for the negated end
                    // angle.
                    jjkok endOutlineMarker = new jjkok(jjkmt.mtsjl, 1f, endArrowWidth, argb, argb, argb, argb, 0f, (float)RenderingEngineBase.mttvq(-endAngle) + 180f, 1f);
                    endOutlineMarker.mtsro = jjkms.mtsiy;
                    endOutlineMarker.mtsrp = jjkmp.mtrbe;
                    jjksk endOutline = null;
                    mttdy(ref endOutline, new ElvaRo.RenderingDefinitions.PointFloat[] { points[count - 1] }, endOutlineMarker, false, false, null, WPF.ChartingMVVM.PointColoringTarget.Off);
                    endResult = mtqhv(new System.Collections.Generic.List<jjksk>() {
        (jjksk) endArrow,
          endOutline  }, 0.0F, false);
                }
                else
                {
                    endResult = endArrow;
                }
            }
        }
        else if (endShape == jjkmh.mtshn)
        {
            // End markers divide their size by aspect. Example: lineWidth 2 and aspect 2 give 3
            // instead of 6.
            float endMarkerSize = lineWidth * 3f / aspect;            
            jjkok endMarker = new jjkok(jjkmt.mtshn, endMarkerSize, endMarkerSize, argb, argb, argb, argb, 0, 0f, 1f);
            endMarker.mtsro = jjkms.mtsiy;
            endMarker.mtsrp = jjkmp.mtrbe;
            mttdy(ref endResult, new ElvaRo.RenderingDefinitions.PointFloat[] { points[count - 1] }, endMarker, true, false, null, WPF.ChartingMVVM.PointColoringTarget.Off);
        }
        else if (endShape == jjkmh.mtshl)
        {
            float endMarkerSize = lineWidth * 3f / aspect;            
            jjkok endMarker = new jjkok(jjkmt.mtsjl, endMarkerSize, endMarkerSize, argb, argb, argb, argb, 0, 0f, 1f);
            endMarker.mtsro = jjkms.mtsiy;
            endMarker.mtsrp = jjkmp.mtrbe;
            mttdy(ref endResult, new ElvaRo.RenderingDefinitions.PointFloat[] { points[count - 1] }, endMarker, true, false, null, WPF.ChartingMVVM.PointColoringTarget.Off);
        }

        // Copying keeps the caller's array unchanged when its first or last point is replaced for
        // an arrow.
        linePoints = new ElvaRo.RenderingDefinitions.PointFloat[count];
        System.Array.Copy(points, 0, linePoints, 0, count);
        linePoints[0] = firstPoint;
        linePoints[count - 1] = lastPoint;

        // The adjusted copy goes to mudwd, and its result becomes lineResult.
        lineResult = mudwd(linePoints, false, lineWidth, lineType, lineOption, lineStyle, color, linePattern, false, false, false);
    }
        /// <summary>
        /// Returns the earlier color of the first vertex; for a chain, the value comes from the
        /// last node that had vertices. For an unsupported target it returns -1.
        /// </summary>
        public override int mtqil(Object target, ColorRD color)
    {
        if (target is jjkjn)
        {
            var primitive = target as jjkjn;
            int previousColor = 0;
            mtqil(ref color, primitive, ref previousColor);
            return previousColor;
        }
        if (target is jjksp)
        {
            var node = target as jjksp;
            int previousColor = 0;
            // jjksp targets form a chain followed through mttsq until null.
            for (; node != null; node = node.mttsq)
            {
                // When a node has no jjkjn yet, mudxc(node) is called and the node is read again;
                // if it is still not a jjkjn, the helper gets null and leaves the node alone.
                var nodePrimitive = node.mtrzl as jjkjn;
                if (nodePrimitive == null)
                {
                    mudxc(node);
                    nodePrimitive = node.mtrzl as jjkjn;
                }
                mtqil(ref color, nodePrimitive, ref previousColor);
            }
            return previousColor;
        }
        return -1;
    }
        /// <summary>
        /// Recolors one primitive: sets mtqad, then runs a parallel pass over mtqan, or over mtqao
        /// when mtqan is empty, with the osfgt holder carrying the primitive and the ARGB.
        /// </summary>
        private static void mtqil(ref ColorRD color, jjkjn primitive, ref int previousColor)
        {
            osfgt colorSetter = new osfgt();
            colorSetter.mtqnf = primitive;
            colorSetter.mtqmk = color.mtssf();
            jjkjn target = colorSetter.mtqnf;
            if (target != null)
            {
                // mtqad is set whenever the primitive is not null, even if it has no vertices.
                target.mtqad = System.Drawing.Color.FromArgb(color.mtssf());
                if (colorSetter.mtqnf.mtqan != null && colorSetter.mtqnf.mtqan.Length != 0)
                {
                    // The earlier color is read before the parallel pass starts; returning here
                    // means mtqao is not processed when mtqan has entries.
                    previousColor = colorSetter.mtqnf.mtqan[0].mtpzj;
                    // Each index is handed to colorSetter.mtqqj, using jjkim.mtpwk as the parallel
                    // options.
                    System.Threading.Tasks.Parallel.For(0, colorSetter.mtqnf.mtqan.Length, jjkim.mtpwk, new Action<int>(colorSetter.mtqqj));
                    return;
                }
                if (colorSetter.mtqnf.mtqao != null && colorSetter.mtqnf.mtqao.Length != 0)
                {
                    previousColor = colorSetter.mtqnf.mtqao[0].mtpzj;
                    System.Threading.Tasks.Parallel.For(0, colorSetter.mtqnf.mtqao.Length, jjkim.mtpwk, new Action<int>(colorSetter.mtqqk));
                }
            }
        }
    
    //	: Set color
	public override int mudzh(jjksk primitive, int color)
	{
        // Anything that is not a jjkjo returns 0 and nothing is changed.
        jjkjo dxPrimitive = (object)primitive as jjkjo;

        if (dxPrimitive == null)
            return 0;
		
        int previousColor = 0;
        // mtqbi takes priority; mtqao is rewritten only when mtqbi is null or empty, and every
        // vertex of the chosen array gets the new color.
        if (dxPrimitive.mtqbi != null && dxPrimitive.mtqbi.Length != 0)
		{
            previousColor = dxPrimitive.mtqbi[0].mtpzj ;
            for (int index = 0; index < dxPrimitive.mtqbi.Length; index++)
            {
                dxPrimitive.mtqbi[index].mtpzj = color;
            }
        }
        else if (dxPrimitive.mtqao != null && dxPrimitive.mtqao.Length != 0)
		{
            previousColor = dxPrimitive.mtqao[0].mtpzj ;
            for (int index = 0; index < dxPrimitive.mtqao.Length; index++)
            {
                dxPrimitive.mtqao[index].mtpzj = color;
            }
		}
		
// The result is 0 when both arrays are null or empty.
return previousColor;	}       
        /// <summary>
        /// Picks a surface in priority order: the save surface, the aux surface, and otherwise
        /// render target 0. Each choice is wrapped in jjkjz and passed to mttfk.mttqv.
        /// </summary>
        public override int mudzi()
        {
            if (m_bUseSaveSurface)
            {
                return mttfk.mttqv(new jjkjz(mtqfg), true);
            }

            if (m_bUseAuxSurface)
            {
                return mttfk.mttqv(new jjkjz(mtqfe), true);
            }
            if (this.m_bIsWPFControl)
            {
                // For a WPF control, render target 0 is stored in mtqgd only when the stored one
                // is missing or disposed.
                if (mtqgd == null || mtqgd.IsDisposed)
                {
                    this.mtqgd = this.mtqfk.GetRenderTarget(0);
                    return mttfk.mttqv(new jjkjz(mtqgd), true);
                }
            }
            // This line is also reached in WPF mode when mtqgd is still valid, and then a fresh
            // GetRenderTarget(0) is used rather than mtqgd.
            return mttfk.mttqv(new jjkjz(mtqfk.GetRenderTarget(0)), true);
        }

        public override void mudzj(int width, int height)
        {
            
            // mtqfj records whether the size changed. Example: stored 800×600 and a call with
            // 800×600 set it false.
            mtqfj = (m_iBackBufferW != width || m_iBackBufferH != height);
            m_iBackBufferW = width;
            m_iBackBufferH = height;

            // For WPF controls, this method turns the save surface on and mudzk turns it off; the
            // size logic is the same in both.
            if (m_bIsWPFControl)
            {
                m_bUseSaveSurface = true;
            }
        }

        public override void mudzk(int width, int height)
        {            
            mtqfj = (m_iBackBufferW != width || m_iBackBufferH != height);
            m_iBackBufferW = width;
            m_iBackBufferH = height;
            if (m_bIsWPFControl)
            {
                m_bUseSaveSurface = false;
            }
        }

        //	: Is hardware rendering device
        public override bool mudzl()
        {
            // True only when the device type is Hardware.
            return (mtqcw == SharpDX.Direct3D9.DeviceType.Hardware);
        }

        public override bool mudzm()
        {
            return mtqeb;
        }

        public override bool mudzn()
        {
            return mtqcx;
        }

        /// <summary>
        /// Checks whether the host computer supports a hardware Direct3D 9 device.
        /// </summary>
        public static bool mtqim(bool useEx)
        {
            // A zero window handle skips monitor matching, so adapter 0 is checked, and a Direct3D
            // object is created and disposed inside the helper.
            return mtqim(new System.IntPtr(0), useEx, null);            
        }

        /// <summary>
        /// Returns Direct3DEx when tryEx is set and it can be created, otherwise plain Direct3D,
        /// and null if both throw; exceptions are swallowed.
        /// </summary>
        private static SharpDX.Direct3D9.Direct3D mtqin(bool tryEx, jjkjr engine = null)
        {
            SharpDX.Direct3D9.Direct3D direct3D = null;

            if (tryEx)
                try
                {
                    direct3D = new SharpDX.Direct3D9.Direct3DEx();
                    // On a given engine, mtqfl records whether Direct3DEx was obtained; a failure
                    // also clears mtqfb.
                    if (engine != null) engine.mtqfl = true;
                }
                catch (System.Exception)
                {
                    if (engine != null)
                    { engine.mtqfl = false; engine.mtqfb = false; }
                }

            if (direct3D == null)
                try
                {   
                    direct3D = new SharpDX.Direct3D9.Direct3D();
                   
                }
                catch
                {
                  
                }

            return direct3D;
        }


        //Checks hardware device support on the adapter of the monitor that shows the window, or on the default adapter
        private static bool mtqim(System.IntPtr windowHandle, bool tryEx, SharpDX.Direct3D9.Direct3D direct3D = null)
        {
            // Despite its name, this flag marks an object created here; it is disposed at the end,
            // while a caller-supplied object is left open.
            bool m_bKeepDXObject = false;
            if (direct3D == null)
            {
                direct3D = mtqin(tryEx);
                m_bKeepDXObject = true;
            }
            if (direct3D == null)
                return false;
            int adapterIndex = 0;
            try
            {
                {
                    // Matching by monitor is done only for a real window on a machine with more
                    // than one adapter; otherwise adapter 0 is used.
                    if (windowHandle.ToInt64() != 0 && direct3D.AdapterCount > 1)
                    {
                        // The mttup result is compared with each adapter's Monitor; if there is no
                        // match or an exception is thrown, the index stays at 0.
                        System.IntPtr monitor = RenderingEngineBase.mttup(windowHandle, 2);
                        for (int index = 0; index < direct3D.AdapterCount; index++)
                            if (monitor == direct3D.Adapters[index].Monitor)
                            {
                                adapterIndex = index;
                                break;
                            }
                    }
                }
            }
            catch (System.Exception)
            {
            }
            SharpDX.Direct3D9.DisplayMode dMode = direct3D.GetAdapterDisplayMode(adapterIndex);
            // Asks for a hardware device in windowed mode, using the adapter's current display
            // format with an A8R8G8B8 back buffer.
            bool cfRet = direct3D.CheckDeviceType(adapterIndex, SharpDX.Direct3D9.DeviceType.Hardware, dMode.Format, SharpDX.Direct3D9.Format.A8R8G8B8, true);
            if (m_bKeepDXObject) direct3D.Dispose();
            return cfRet;
        }

	public override void mttdh(ColorRD color, int stencil = 0)
	{
        if (mtqfk != null)
        {
            SharpDX.Mathematics.Interop.RawColorBGRA clearColor;
            clearColor = new SharpDX.Mathematics.Interop.RawColorBGRA();
            clearColor.A = color.A; clearColor.B = color.B; clearColor.G = color.G; clearColor.R = color.R;
            // With only ClearFlags.Stencil, Direct3D 9 clears just the stencil buffer to the given
            // value; the color and depth arguments have no effect. Nothing happens when mtqfk is
            // null.
            mtqfk.Clear(SharpDX.Direct3D9.ClearFlags.Stencil , clearColor, 1f, stencil);
        }
	}

	public override void mudzo(int vendorId)
	{
        m_iRemoteDeskTopVendorId = vendorId;        
	}

        public override void mudzp()
        {
            // Maps pixel coordinates to clip space with Y pointing down: x 0 to width maps to -1
            // to +1, and y 0 maps to +1 at the top. Depth runs from 0 to 1.
            mttty = SharpDX.Matrix.OrthoOffCenterLH(
                0, m_iBackBufferW,
                m_iBackBufferH, 0,
                0, 1
                ); mudvj(null);
        }

        public override void mudzq()
        {
            
        }

        /// <summary>
        /// Calls the Dispose() method of the object, if it is a disposable rendering object, or of every item of a list.    
        /// </summary>
        /// <param name="obj"></param>
        public static void mtqio(object obj)
        {
           // jjkjo is tested before jjkjn; meshes are disposed directly, and null or any other
           // type is ignored.
           var primitive = obj as jjkjo;
           var primitiveSet = obj as jjkjn;
            if (primitive != null)
                primitive.Dispose();
            else if (primitiveSet != null)
                primitiveSet.Dispose();
            else if (obj is SharpDX.Direct3D9.Mesh)
                ((SharpDX.Direct3D9.Mesh)obj).Dispose();
            else if (obj is System.Collections.IList)
            {
                // Lists are walked recursively, so nested lists and their items are disposed as
                // well.
                foreach (object item in (obj as System.Collections.IList))
                    mtqio(item);
            }
        }
        
	
    }
}
