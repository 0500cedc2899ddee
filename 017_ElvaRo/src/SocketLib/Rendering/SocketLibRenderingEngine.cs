/*
 * Turns point lists into GPU vertex data for line series and flat planes, storing results in
 * SocketLibGPULineSeries objects. 2D PointFloat lines go through mudwc and mudwd, which pick a
 * primitive topology and a vertex builder from line width, pattern and cap style. 3D Vector3 lines
 * go through mudwk and mudwl, which draw thin line primitives or build tube cylinders per segment
 * or dash and merge them into one series. mtrqd and mtrqe handle dash pattern coordinates along a
 * polyline, and mudwn builds a four-corner plane. Each builder sets the vertex array together with
 * its count (mtrao), the mtraq value and the shader type (mtqzr) that names that array.
 */
using __Net;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;

namespace SocketLib.Rendering
{
    partial class SocketLibRenderingEngine : RenderingEngineBase, ISocketLibRenderingEngine
    {
        /// <summary>
        /// Flag set to true by mudwm.
        /// </summary>
        private bool mtrlb;

        /// <summary>
        /// Rebuilds a 2D line into shape, reusing shape when it is a SocketLibGPULineSeries. Solid
        /// lines are filled here into mtqzv. Width 1 becomes a LineList built by mtqha, and any
        /// other width becomes a TriangleList built by mtqhb. Patterned lines are passed on to the
        /// mudwd overload that takes a GLLineJoint.
        /// </summary>
        public override void mudwc(ref GLShape shape, PointFloat[] points, float[] pointValues, float lineWidth, LinePattern pattern, int patternScale, LineGaps gaps, int color)
        {
            // With no points, the existing shape is handed to SocketLibDisposablePool.mtrdm and
            // the method returns. The ref parameter itself is not reassigned.
            if (points == null || points.Length < 1)
            {
                SocketLibDisposablePool.mtrdm((IDisposable)shape);
                return;
            }

            SocketLibGPULineSeries series = null;

            // An incoming shape is reused through an "as" cast. A new series bound to this engine
            // is created only when shape is null.
            if (shape != null)
            {
                series = shape as SocketLibGPULineSeries;
            }
            else
            {
                series = new SocketLibGPULineSeries(this);
            }

            // The solid path clears the dash data (mtqzt and the mtrvl scale), so the series is
            // left holding just the mtqzv vertices filled below.
            if (pattern == LinePattern.Solid)
            {
                series.mtqzt = null;
                series.mtrvl = 0;

                // The width test is an exact float equality. A width of 1.0 gives plain line
                // primitives, and anything else, including 0.5, goes through the triangle builder.
                if (lineWidth == 1)
                {
                    series.mtran = PrimitiveTopology.LineList;
                    mtqha(ref series.mtqzv, points, color);
                }
                else
                {
                    series.mtran = PrimitiveTopology.TriangleList;
                    mtqhb(ref series.mtqzv, points, pointValues, lineWidth, pattern, patternScale, gaps, color, null);
                }

                // mtrao follows the array length, so a builder that returns null, such as mtqha
                // with fewer than two points, leaves a series with zero vertices.
                if (series.mtqzv != null)
                {
                    series.mtrao = series.mtqzv.Length;
                }
                else
                {
                    series.mtrao = 0;
                }

                // mtraq and mtqzr are set together to describe the mtqzv array filled above.
                series.mtraq = 12;
                series.mtqzr = SocketLibGPULineSeries.LineSeriesShaderType.mtqzv;

                // muect is called on the series after its arrays and counts are in place, before
                // it is handed back through shape.
                series.muect();

                shape = series;
                return;
            }

            // For patterned lines, the solid vertex array is dropped so that only what the
            // delegated overload writes stays on the series.
            series.mtqzv = null;
            GLShape target = series;
            mudwd(GLLineJoint.None, ref target, points, true, lineWidth, pattern, patternScale, gaps, color, CapStyles.mtski, true, true, true);
            shape = target;
        }

        /// <summary>
        /// Fills one vertex per point with the same color, for use as a LineList where vertices
        /// pair up as (0,1), (2,3) and so on. With a null array or fewer than two points, the
        /// output is set to null.
        /// </summary>
        private void mtqha(ref SocketLibVertexDefinitions[] vertices, PointFloat[] points, int color)
        {
            if (points == null || points.Length < 2)
            {
                vertices = null;
                return;
            }

            int count = points.Length;
            // The caller's array is reused when its length already matches. Otherwise a new one of
            // exactly points.Length is allocated, so stale vertices never linger past the end.
            if (vertices == null || vertices.Length != count)
            {
                vertices = new SocketLibVertexDefinitions[count];
            }

            vertices[0].mtpzo = points[0].X;
            vertices[0].mtpzp = points[0].Y;
            vertices[0].mtpzj = color;

            for (int i = 1; i < count; i++)
            {
                // An odd index ends a segment. If it equals its start point, the end is moved one
                // unit along X so the segment has nonzero length. Example: (5,5),(5,5) becomes
                // (5,5),(6,5). Repeated points at even indices are left as they are.
                if (points[i] == points[i - 1] && i % 2 != 0)
                {
                    vertices[i].mtpzo = points[i].X + 1;
                    vertices[i].mtpzp = points[i].Y;
                }
                else
                {
                    vertices[i].mtpzo = points[i].X;
                    vertices[i].mtpzp = points[i].Y;
                }
                vertices[i].mtpzj = color;
            }
        }

        /// <summary>
        /// Builds polyline vertices into the mtqzw array of a SocketLibGPULineSeries. It chooses
        /// between a parallel plain fill and the builders mtqjq, mtqju, mtqjt and mtqjw by width,
        /// pattern and cap style. segmentPairs picks LineList over LineStrip on the thin solid path
        /// and is passed on to most builders.
        /// </summary>
        public override void mudwd(ref GLShape shape, PointFloat[] points, bool segmentPairs, float lineWidth, LinePattern pattern, int patternScale, LineGaps gaps, int color, CapStyles capStyle, bool startCap, bool endCap, float[] pointValues)
        {
            // lhkmp holds the points, the values and the output array so the Parallel.For callback
            // mtqmg can read and write them per index.
            lhkmp state = new lhkmp();
            state.mtqmb = points;
            state.mtrxb = pointValues;

            // Fewer than two points return at once. shape is neither created nor changed.
            if (state.mtqmb == null || state.mtqmb.Length < 2)
            {
                return;
            }

            // A shape that is not a SocketLibGPULineSeries, or a null shape, is replaced by a new
            // series that is written back to shape.
            SocketLibGPULineSeries series = shape as SocketLibGPULineSeries;

            if (series == null)
            {
                series = new SocketLibGPULineSeries(this);
                shape = series;
            }
            else
            {
                // A reused series is rebound to this engine through mtqai before muect is called
                // on it.
                series.mtqai = this;
                series.muect();
            }

            // Width exactly 1 with a solid pattern skips the builders. Each vertex comes straight
            // from its point.
            if (lineWidth == 1 && pattern == LinePattern.Solid)
            {
                int count = state.mtqmb.Length;
                state.mtqmd = new SocketLibVertexDefinitionsPolylineLine[count];
                // Each index writes only its own element of mtqmd, so the parallel iterations
                // share no output slot.
                Parallel.For(0, count, ParallelSettings.mtpwk,
                    new Action<int>(state.mtqmg));
                series.mtqzw = state.mtqmd;
                series.mtran = segmentPairs ? PrimitiveTopology.LineList : PrimitiveTopology.LineStrip;
            }
            else
            {
                SocketLibVertexDefinitionsPolylineLine[] vertices = null;

                // Widths up to 1 reach this branch either below 1 or as a patterned width of
                // exactly 1. All of them draw as LineList.
                if (lineWidth <= 1)
                {
                    if (pattern == LinePattern.Solid)
                    {
                        vertices = mtqjq(state.mtqmb, lineWidth, pattern, patternScale, gaps, capStyle, state.mtrxb);
                    }
                    else
                    {
                        vertices = mtqju(state.mtqmb, segmentPairs, lineWidth, pattern, patternScale, gaps, state.mtrxb);
                    }
                    series.mtran = PrimitiveTopology.LineList;
                }
                else
                {
                    series.mtran = PrimitiveTopology.TriangleList;

                    // Wide lines support two cap styles, mtski and mtskj. With any other cap
                    // style, vertices stays null and the series ends with mtrao set to 0.
                    if (capStyle == CapStyles.mtski)
                    {
                        if (pattern == LinePattern.Solid)
                        {
                            vertices = mtqjt(state.mtqmb, segmentPairs, lineWidth, pattern, patternScale, gaps, capStyle, startCap, endCap, state.mtrxb);
                        }
                        else
                        {
                            vertices = mtqju(state.mtqmb, segmentPairs, lineWidth, pattern, patternScale, gaps, state.mtrxb);
                        }
                    }
                    else if (capStyle == CapStyles.mtskj)
                    {
                        if (pattern == LinePattern.Solid)
                        {
                            vertices = mtqjw(state.mtqmb, segmentPairs, lineWidth, state.mtrxb);
                        }
                        else
                        {
                            vertices = mtqju(state.mtqmb, segmentPairs, lineWidth, pattern, patternScale, gaps, state.mtrxb);
                        }
                    }
                }

                series.mtqzw = vertices;
            }

            // The count follows whichever array was stored, and a null array gives zero.
            if (series.mtqzw != null)
            {
                series.mtrao = series.mtqzw.Length;
            }
            else
            {
                series.mtrao = 0;
            }

            series.mtraq = 12;
            // The shader type names mtqzw, matching the array filled above. The mtraq value is the
            // same 12 used on the mudwc solid path.
            series.mtqzr = SocketLibGPULineSeries.LineSeriesShaderType.mtqzw;
        }

        /// <summary>
        /// Builds dashed line vertices with pattern coordinates into mtqzt and returns the joint
        /// kind for the caller. The mtpzs.X field of each vertex holds a distance divided by
        /// patternScale. The mtpzt field holds the 32-bit pattern, which mtrqe mirrors whenever the
        /// coordinate changes direction. It needs at least two points, since points[1] is read
        /// before the loop. An optional colors array supplies a color per point in place of color.
        /// </summary>
        private GLLineJoint mtrqd(GLLineJoint joint, ref SocketLibGPULineSeries series, PointFloat[] points, float lineWidth, LinePattern pattern, int patternScale, int color, bool segmentPairs, int[] colors = null)
        {
            SocketLibVertexDefinitionsArc[] vertices = new SocketLibVertexDefinitionsArc[points.Length];

            bool hasColors = colors != null;
            // The LinePattern value is used directly as a 32-bit mask. currentBits starts as this
            // mask and is changed only by mtrqe on the polyline path.
            int patternBits = (int)pattern;
            vertices[0].mtpzo = points[0].X;
            vertices[0].mtpzp = points[0].Y;
            vertices[0].mtpzj = (hasColors ? colors[0] : color);
            vertices[0].mtpzs.X = 0;
            vertices[0].mtpzs.Y = 0.0f;
            vertices[0].mtpzt = patternBits;

            int currentBits = patternBits;

            bool lastDirection = true;

            // distance starts as the length of the first segment in pattern units. Example: from
            // (0,0) to (30,40) with patternScale 5 gives 50/5 = 10.
            float distance = (float)Math.Sqrt((points[1].X - points[0].X) * (points[1].X - points[0].X) + (points[1].Y - points[0].Y) * (points[1].Y - points[0].Y)) / patternScale;

            for (int i = 1; i < points.Length - 1; i++)
            {
                vertices[i].mtpzo = points[i].X;
                vertices[i].mtpzp = points[i].Y;
                vertices[i].mtpzj = (hasColors ? colors[i] : color);

                if (segmentPairs)
                {
                    // For segment pairs, even vertices start a segment at 0 and odd vertices end
                    // it at that segment's own length. The pattern never carries over from one
                    // pair to the next.
                    vertices[i].mtpzs.X = i % 2 == 0 ? 0 : (float)Math.Sqrt((points[i].X - points[i - 1].X) * (points[i].X - points[i - 1].X) + (points[i].Y - points[i - 1].Y) * (points[i].Y - points[i - 1].Y)) / patternScale;
                    vertices[i].mtpzt = patternBits;
                }
                else
                {
                    // For a polyline, vertex i gets the value carried from the previous step, and
                    // distance becomes the next segment's length. Vertex 1 therefore gets the
                    // first segment's length.
                    float previous = distance;
                    distance = (float)Math.Sqrt((points[i + 1].X - points[i].X) * (points[i + 1].X - points[i].X) + (points[i + 1].Y - points[i].Y) * (points[i + 1].Y - points[i].Y)) / patternScale;
                    vertices[i].mtpzs.X = previous;
                    float next = distance;

                    // The carried value goes down by the next segment's length while that stays
                    // positive. Otherwise it goes up to previous plus next, and direction is true.
                    // Example: previous 10, next 4 gives 6 (going down). Previous 3, next 4 gives
                    // 7 (going up).
                    distance = previous - distance;

                    bool direction = false;
                    if (distance <=  0)
                    {
                        distance = previous + next;
                        direction = true;
                    }
                    // lastDirection starts true, meaning going up. At each switch, the bits are
                    // mirrored around (int)(previous % 32). Example: going from 10 down to 6
                    // mirrors around bit 10.
                    if (direction != lastDirection)
                    {
                        lastDirection = direction;
                        currentBits = mtrqe(currentBits, (int)(previous % 32));
                    }

                    vertices[i].mtpzt = currentBits;
                }
            }

            // The last point is written outside the loop because the loop stops one short, so that
            // it can read points[i + 1].
            int last = points.Length - 1;
            vertices[last].mtpzo = points[last].X;
            vertices[last].mtpzp = points[last].Y;
            vertices[last].mtpzj = (hasColors ? colors[last] : color);

            if (segmentPairs)
            {
                vertices[last].mtpzs.X = (float)Math.Sqrt((points[last].X - points[last - 1].X) * (points[last].X - points[last - 1].X) + (points[last].Y - points[last - 1].Y) * (points[last].Y - points[last - 1].Y)) / patternScale;
                vertices[last].mtpzt = patternBits;
            }
            else
            {
                vertices[last].mtpzs.X = distance;
                // Here the test compares distance < 0 with lastDirection. With exactly two points,
                // the loop does not run, distance stays the non-negative first length, and
                // lastDirection is still true, so the bits are mirrored around that length mod 32.
                if ((distance < 0) != lastDirection)
                {
                    currentBits = mtrqe(currentBits, (int)(distance % 32));
                }
                vertices[last].mtpzt = currentBits;
            }

            // mtrav is called on the series before the arc vertices, scale, shader type and
            // topology are assigned.
            series.mtrav();

            series.mtqzt = vertices;
            series.mtrvl = patternScale;
            series.mtqzr = SocketLibGPULineSeries.LineSeriesShaderType.mtqzt;
            series.mtran = segmentPairs ? PrimitiveTopology.LineList : PrimitiveTopology.LineStrip;

            if (series.mtqzt != null)
            {
                series.mtrao = series.mtqzt.Length;
            }
            else
            {
                series.mtrao = 0;
            }
            // mtraq is 24 for this arc vertex layout, unlike the 12 used with mtqzv and mtqzw.
            series.mtraq = 24;

            // mtrqu receives the series by ref after all fields are set.
            mtrqu(ref series);
            // Segment pairs report JoinToNext and polylines report JoinToPrevious.
            if (segmentPairs)
            {
                return GLLineJoint.JoinToNext;
            }

            return GLLineJoint.JoinToPrevious;
        }

        /// <summary>
        /// Mirrors a 32-bit mask around the bit at pivot. The bit at pivot+k moves to pivot−k,
        /// counted mod 32, and the pivot bit stays where it is. Example: pivot 0 moves bit 1 to bit
        /// 31 and bit 2 to bit 30. Pivot 4 moves bit 5 to bit 3.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static int mtrqe(int bits, int pivot)
        {
            // C# % keeps the sign of the dividend, so negative pivots are moved into 0..31.
            // Example: −1 % 32 is −1, which becomes 31.
            pivot = pivot % 32;
            if (pivot < 0) pivot += 32;

            int source = pivot + 1;
            int target = pivot - 1;
            int result = 0;

            // 31 steps cover every bit except the pivot. source walks up from pivot+1 and target
            // walks down from pivot−1, each wrapping at the ends.
            for (int step = 0; step < 31; step++)
            {
                if (31 < source)
                {
                    source = 0;
                }
                if (target < 0)
                {
                    target = 31;
                }
                if ((bits & (1 << source)) != 0)
                {
                    result |= (1 << target);
                }
                source++;
                target--;
            }

            // The pivot bit maps to itself, so it is copied separately after the loop.
            if ((bits & (1 << pivot)) != 0)
            {
                result |= (1 << pivot);
            }

            return result;
        }

        public override void mudwm()
        {
            mtrlb = true;
        }

        /// <summary>
        /// Initializes a new buffer for line loading and drawing
        /// </summary>
        /// <param name="points">Points of line joints</param>
        /// <param name="segmentPairs">Determines whether the points are drawn as separate segments</param>
        /// <param name="lineWidth">Line width</param>
        /// <param name="lineEnds">Determines if the line must end with ends or angular cut, rounded, or extended</param>
        /// <param name="pattern">Determines if the line must be solid or dashed</param>
        /// <param name="patternScale">Determines the size of dashes for a dashed line</param>
        /// <param name="gaps">Determines the used space between dashes for a dashed line</param>
        /// <param name="color">Color</param>
        public override GLShape mudwk(Vector3[] points, bool segmentPairs, float lineWidth, LineEnds lineEnds, LinePattern pattern, int patternScale, LineGaps gaps, ColorRD color, CapStyles capStyle)
        {
            // Creates a new series and fills it through the single-color mudwl. If points is null
            // or empty, mudwl returns early and the empty new series is returned.
            GLShape shape = new SocketLibGPULineSeries(this);

            mudwl(ref shape, points, segmentPairs, lineWidth, lineEnds, pattern, patternScale, gaps, color, capStyle);

            return shape;
        }

        /// <summary>
        /// Initializes a new buffer for line loading and drawing
        /// </summary>
        /// <param name="points">Points of line joints</param>
        /// <param name="segmentPairs">Determines whether the points are drawn as separate segments</param>
        /// <param name="lineWidth">Line width</param>
        /// <param name="lineEnds">Determines if the line must end with ends or angular cut, rounded, or extended</param>
        /// <param name="pattern">Determines if the line must be solid or dashed</param>
        /// <param name="patternScale">Determines the size of dashes for a dashed line</param>
        /// <param name="gaps">Determines the used space between dashes for a dashed line</param>
        /// <param name="color">Color</param>
        public override void mudwl(ref GLShape shape, Vector3[] points, bool segmentPairs, float lineWidth, LineEnds lineEnds, LinePattern pattern, int patternScale, LineGaps gaps, ColorRD color, CapStyles capStyle)
        {
            // lhkmq bundles the points, this engine, the width and, later, the packed color, for
            // the parallel tube builders reached through lhkmr, lhkms, lhkmt, lhkmu, lhkmv and
            // lhkmw.
            lhkmq state = new lhkmq();
            state.mtqmh = points;
            state.mtqmi = this;
            state.mtqmj = lineWidth;

            SocketLibGPULineSeries series = shape as SocketLibGPULineSeries;

            if (series == null)
            {
                series = new SocketLibGPULineSeries(this);
            }

            // Both the segmentPairs flag and whether lineEnds is mtssg decide the mode. Pairs give
            // mtqbr with mtssg, otherwise mtqbp. Polylines give mtqbs with mtssg, otherwise mtqbq.
            LineDrawMode mode = LineDrawMode.mtqbq;

            // An empty or null point list returns before shape is assigned, so the caller's shape
            // stays as passed in.
            if (state.mtqmh == null
                || state.mtqmh.Length < 1)
            {
                return;
            }

            if (segmentPairs == true)
            {
                if (lineEnds == LineEnds.mtssg)
                {
                    mode = LineDrawMode.mtqbr;
                }
                else
                {
                    mode = LineDrawMode.mtqbp;
                }
            }
            else
            {
                if (lineEnds == LineEnds.mtssg)
                {
                    mode = LineDrawMode.mtqbs;
                }
                else
                {
                    mode = LineDrawMode.mtqbq;
                }
            }

            // The ColorRD is packed once into an int by mtssf, and that int is shared by every
            // vertex and tube.
            state.mtqmk = color.mtssf();
            int count = state.mtqmh.Length;

            // Both mtssg modes draw line primitives instead of tubes.
            if (mode == LineDrawMode.mtqbr
                || mode == LineDrawMode.mtqbs)
            {
                // Dashed lines use LineList even when drawn as a polyline, because each dash is
                // drawn as its own pair of vertices.
                if (segmentPairs || pattern != LinePattern.Solid)
                {
                    series.mtran = PrimitiveTopology.LineList;
                }
                else
                {
                    series.mtran = PrimitiveTopology.LineStrip;
                }

                // The solid thin path stores the Vector3 array itself in mtrab with one color in
                // mtrag, rather than building per-vertex structs.
                if (pattern == LinePattern.Solid)
                {
                    series.mtraq = 12;
                    series.mtqzr = SocketLibGPULineSeries.LineSeriesShaderType.mtrab;
                    series.mtrab = state.mtqmh;
                    series.mtrao = count;
                    series.mtrag = state.mtqmk;
                    series.muect();
                }
                else
                {
                    // Dashed thin lines are handed to mtqle, which receives the series by ref.
                    mtqle(ref series, ref state.mtqmh, color.mtssf(), pattern, patternScale, segmentPairs);
                }
            }
            else if (mode == LineDrawMode.mtqbq)
            {
                // Polyline tubes. The tube sides count is (int)(20 * lineWidth) with a minimum of
                // 3. Example: width 0.5 gives 10 and width 0.1 gives 3.
                lhkmr tubeState = new lhkmr();
                tubeState.mtqmm = state;

                series.mtran = PrimitiveTopology.TriangleList;
                tubeState.mtqml = (int)(20 * tubeState.mtqmm.mtqmj);
                if (tubeState.mtqml < 3)
                {
                    tubeState.mtqml = 3;
                }

                // One tube per consecutive point pair: n points give n−1 shapes, built in parallel
                // by lhkms.mtqmp. The old series is released with mtsbk and replaced by the merged
                // result.
                if (pattern == LinePattern.Solid)
                {
                    lhkms segmentState = new lhkms();
                    segmentState.mtqmo = tubeState;
                    segmentState.mtqmn = new GLShape[count - 1];

                    Parallel.For(0, count - 1, ParallelSettings.mtpwk,
                        new Action<int>(segmentState.mtqmp));

                    GLShape.mtsbk(series);
                    series = Merge(new List<GLShape>(segmentState.mtqmn), false, true) as SocketLibGPULineSeries;
                }
                else
                {
                    lhkmt dashState = new lhkmt();
                    dashState.mtqmr = tubeState;

                    // mttwd splits the line into dash vertices in pairs. Each parallel index
                    // builds the tube for one pair, so count/2 iterations run.
                    dashState.mtqmq = base.mttwd(dashState.mtqmr.mtqmm.mtqmh, (uint[])null, segmentPairs, pattern, patternScale, dashState.mtqmr.mtqmm.mtqmk);

                    count = dashState.mtqmq.Length;

                    if (count > 1)
                    {
                        dashState.mtqmn = new GLShape[count - 1];

                        Parallel.For(0, count / 2, ParallelSettings.mtpwk,
                            new Action<int>(dashState.mtqms));

                        GLShape.mtsbk(series);
                        series = Merge(new List<GLShape>(dashState.mtqmn), false, true) as SocketLibGPULineSeries;
                    }
                }
            }
            else if (mode == LineDrawMode.mtqbp)
            {
                // Segment-pair tubes use points (0,1), (2,3) and so on. The count/2 division drops
                // an odd trailing point. Example: 5 points give 2 tubes.
                lhkmu tubeState = new lhkmu();
                tubeState.mtqmt = state;

                series.mtran = PrimitiveTopology.TriangleList;
                tubeState.mtqml = (int)(20 * tubeState.mtqmt.mtqmj);
                if (tubeState.mtqml < 3)
                {
                    tubeState.mtqml = 3;
                }

                if (pattern == LinePattern.Solid)
                {
                    lhkmv segmentState = new lhkmv();
                    segmentState.mtqmu = tubeState;
                    segmentState.mtqmn = new GLShape[count / 2];

                    Parallel.For(0, count / 2, ParallelSettings.mtpwk,
                        new Action<int>(segmentState.mtqmv));

                    GLShape.mtsbk(series);
                    series = Merge(new List<GLShape>(segmentState.mtqmn), false, true) as SocketLibGPULineSeries;
                }
                else
                {
                    lhkmw dashState = new lhkmw();
                    dashState.mtqmw = tubeState;

                    dashState.mtqmq = base.mttwd(dashState.mtqmw.mtqmt.mtqmh, (uint[])null, segmentPairs, pattern, patternScale, dashState.mtqmw.mtqmt.mtqmk);

                    count = dashState.mtqmq.Length;

                    // This pair-mode dashed path checks for enough dash vertices. With fewer
                    // than two it keeps the original series instead of merging.
                    if (count > 1)
                    {
                        dashState.mtqmn = new GLShape[count - 1];

                        Parallel.For(0, count / 2, ParallelSettings.mtpwk,
                            new Action<int>(dashState.mtqmx));

                        GLShape.mtsbk(series);
                        series = Merge(new List<GLShape>(dashState.mtqmn), false, true) as SocketLibGPULineSeries;
                    }
                }
            }
            // Assigned on every non-empty path. It is either the series filled in place or the
            // merged replacement.
            shape = series;
        }

        /// <summary>
        /// Initializes a new buffer for line loading and drawing
        /// </summary>
        /// <param name="points">Points of line joints</param>
        /// <param name="segmentPairs">Determines whether the points are drawn as separate segments</param>
        /// <param name="lineWidth">Line width</param>
        /// <param name="lineEnds">Determines if the line must end with ends or angular cut, rounded, or extended</param>
        /// <param name="pattern">Determines if the line must be solid or dashed</param>
        /// <param name="patternScale">Determines the size of dashes for a dashed line</param>
        /// <param name="gaps">Determines the used space between dashes for a dashed line</param>
        /// <param name="colors">Color</param>
        public override GLShape mudwk(Vector3[] points, bool segmentPairs, float lineWidth, LineEnds lineEnds, LinePattern pattern, int patternScale, LineGaps gaps, ColorRD[] colors, CapStyles capStyle)
        {
            // Per-vertex color version that returns a new series. lhkmx carries the points,
            // colors, engine and width for the parallel helpers. The mode mapping here differs
            // from mudwl: with lineEnds mtssg, pairs give mtqbp and polylines give mtqbq, which
            // are the thin-line modes below. Other ends give mtqbr and mtqbs, which are the tube
            // modes.
            lhkmx state = new lhkmx();
            state.mtqmh = points;
            state.mtqmy = colors;
            state.mtqmi = this;
            state.mtqmj = lineWidth;

            // Unlike the single-color overloads, a null or empty point list returns null instead
            // of a shape.
            if (state.mtqmh == null
                || state.mtqmh.Length < 1)
            {
                return null;
            }

            LineDrawMode mode = LineDrawMode.mtqbq;

            if (segmentPairs == true)
            {
                if (lineEnds == LineEnds.mtssg)
                {
                    mode = LineDrawMode.mtqbp;
                }
                else
                {
                    mode = LineDrawMode.mtqbr;
                }
            }
            else
            {
                if (lineEnds == LineEnds.mtssg)
                {
                    mode = LineDrawMode.mtqbq;
                }
                else
                {
                    mode = LineDrawMode.mtqbs;
                }
            }

            SocketLibGPULineSeries series = new SocketLibGPULineSeries(this);

            int count = state.mtqmh.Length;

            if (mode == LineDrawMode.mtqbp
                || mode == LineDrawMode.mtqbq)
            {
                if (pattern == LinePattern.Solid)
                {
                    lhkmy lineState = new lhkmy();
                    lineState.mtqmm = state;

                    // Colored thin solid lines get one SocketLibVertexDefinitionsColoredLine per
                    // point, filled in parallel by lineState.mtqmz. mtraq is 16 for this layout.
                    series.mtran = segmentPairs ? PrimitiveTopology.LineList : PrimitiveTopology.LineStrip;
                    lineState.mtqmd = new SocketLibVertexDefinitionsColoredLine[count];

                    Parallel.For(0, count, ParallelSettings.mtpwk,
                        new Action<int>(lineState.mtqmz));

                    series.mtqzx = lineState.mtqmd;
                    series.mtrao = count;
                    series.mtraq = 16;
                    series.mtqzr = SocketLibGPULineSeries.LineSeriesShaderType.mtqzx;
                }
                else
                {
                    series.mtran = PrimitiveTopology.LineList;

                    // For dashed thin lines, the colors are packed by mtssf into ints. The count
                    // comes from the colors array, not the point array, so mtqle receives a color
                    // list of that length.
                    count = state.mtqmy.Length;
                    int[] colorValues = new int[count];
                    for (int i = 0; i < count; i++)
                    {
                        colorValues[i] = state.mtqmy[i].mtssf();
                    }

                    mtqle(ref series, ref state.mtqmh, colorValues, pattern, patternScale, segmentPairs);
                }
            }
            else if (mode == LineDrawMode.mtqbs)
            {
                lhkmz tubeState = new lhkmz();
                tubeState.mtqmo = state;

                series.mtran = PrimitiveTopology.TriangleList;
                tubeState.mtqml = (int)(20 * tubeState.mtqmo.mtqmj);
                if (tubeState.mtqml < 3)
                {
                    tubeState.mtqml = 3;
                }

                if (pattern == LinePattern.Solid)
                {
                    // Polyline tubes with per-point colors are built one after another in this
                    // loop, one cylinder per segment. The start and end colors come from the
                    // segment's two endpoints.
                    GLShape[] parts = new GLShape[count - 1];
                    for (int i = 0; i < count - 1; i++)
                    {
                        Vector3 start = tubeState.mtqmo.mtqmh[i];
                        Vector3 direction = tubeState.mtqmo.mtqmh[i + 1] - tubeState.mtqmo.mtqmh[i];
                        int startColor = tubeState.mtqmo.mtqmy[i].mtssf();
                        int endColor = tubeState.mtqmo.mtqmy[i + 1].mtssf();
                        // mtqhp builds a cylinder with both of its first two size arguments set to
                        // lineWidth, a length equal to the segment length, and tubeState.mtqml
                        // sides. The result is moved into place by mtqke.
                        SocketLibGPULineSeries cylinder = (SocketLibGPULineSeries)mtqhp(tubeState.mtqmo.mtqmj, tubeState.mtqmo.mtqmj, direction.Length(), tubeState.mtqml, 1, startColor, endColor);
                        // The translation puts the cylinder's center at the segment midpoint.
                        // Example: from (0,0,0) to (0,0,4), it is centered at (0,0,2).
                        Matrix translation = Matrix.Translation(start + direction / 2);
                        Vector3 axis = new Vector3(direction.X, direction.Y, direction.Z);
                        axis.Normalize();

                        // Yaw comes from the direction's X and Z, and pitch from the arccos of its
                        // Y plus PI_Per2Double. The axis is normalized first so that Acos gets a
                        // value within −1..1. Example: axis (0,0,1) gives yaw atan2(0,1) = 0 and
                        // pitch acos(0) + PI_Per2Double.
                        float yaw = (float)Math.Atan2(axis.X, axis.Z);
                        float pitch = (float)(Math.Acos(axis.Y) + PI_Per2Double);
                        Matrix rotation = Matrix.RotationYawPitchRoll(yaw, pitch, 0);

                        mtqke(ref cylinder, ref rotation, ref translation);

                        parts[i] = cylinder;
                    }

                    // The empty starting series is released before being replaced by the merge of
                    // all segment cylinders.
                    GLShape.mtsbk(series);
                    series = Merge(new List<GLShape>(parts), false, true) as SocketLibGPULineSeries;
                }
                else
                {
                    count = tubeState.mtqmo.mtqmy.Length;
                    int[] colorValues = new int[count];
                    for (int i = 0; i < count; i++)
                    {
                        colorValues[i] = tubeState.mtqmo.mtqmy[i].mtssf();
                    }
                    tubeState.mtqmq = mttwd(tubeState.mtqmo.mtqmh, (uint[])null, segmentPairs, pattern, patternScale, colorValues);

                    count = tubeState.mtqmq.Length;

                    if (count > 1)
                    {
                        tubeState.mtqmn = new GLShape[count - 1];

                        // Dashed polyline tubes reuse tubeState as the parallel state.
                        // tubeState.mtqna builds one tube per dash vertex pair, for count/2
                        // iterations.
                        Parallel.For(0, count / 2, ParallelSettings.mtpwk,
                            new Action<int>(tubeState.mtqna));

                        GLShape.mtsbk(series);
                        series = Merge(new List<GLShape>(tubeState.mtqmn), false, true) as SocketLibGPULineSeries;
                    }
                }
            }
            else if (mode == LineDrawMode.mtqbr)
            {
                // Segment-pair tubes are built one after another into a List and merged at the
                // end. The side count follows the same 20 × width rule with a minimum of 3.
                series.mtran = PrimitiveTopology.TriangleList;
                int segmentCount = (int)(20 * state.mtqmj);
                if (segmentCount < 3)
                {
                    segmentCount = 3;
                }
                List<GLShape> parts = new List<GLShape>(count);

                if (pattern != LinePattern.Solid)
                {
                    count = state.mtqmy.Length;
                    int[] colorValues = new int[count];
                    for (int i = 0; i < count; i++)
                    {
                        colorValues[i] = state.mtqmy[i].mtssf();
                    }
                    SocketLibVertexDefinitionsColoredLine[] dashVertices = mttwd(state.mtqmh, (uint[])null, segmentPairs, pattern, patternScale, colorValues);
                    // Dash vertices come in start/end pairs, so the loop steps by 2. Each cylinder
                    // takes its two end colors from the dash vertices' mtpzj.
                    for (int i = 0; i < dashVertices.Length - 1; i += 2)
                    {
                        Vector3 start = dashVertices[i].mtpzl;
                        Vector3 direction = dashVertices[i + 1].mtpzl - start;
                        SocketLibGPULineSeries cylinder = (SocketLibGPULineSeries)mtqhp(state.mtqmj, state.mtqmj, direction.Length(), segmentCount, 1, dashVertices[i].mtpzj, dashVertices[i + 1].mtpzj);
                        Matrix translation = Matrix.Translation(start + direction / 2);
                        direction.Normalize();

                        float yaw = (float)Math.Atan2(direction.X, direction.Z);
                        float pitch = (float)(Math.Acos(direction.Y) + PI_Per2Double);
                        Matrix rotation = Matrix.RotationYawPitchRoll(yaw, pitch, 0);

                        mtqke(ref cylinder, ref rotation, ref translation);

                        parts.Add(cylinder);
                    }
                }
                else
                {
                    // Solid pairs use points (0,1), (2,3) and so on, with colors at matching
                    // indices. An odd last point forms no tube.
                    for (int i = 0; i < count - 1; i += 2)
                    {
                        Vector3 start = state.mtqmh[i];
                        Vector3 direction = state.mtqmh[i + 1] - start;
                        SocketLibGPULineSeries cylinder = (SocketLibGPULineSeries)mtqhp(state.mtqmj, state.mtqmj, direction.Length(), segmentCount, 1, state.mtqmy[i].mtssf(), state.mtqmy[i + 1].mtssf());
                        Matrix translation = Matrix.Translation(start + direction / 2);
                        direction.Normalize();

                        float yaw = (float)Math.Atan2(direction.X, direction.Z);
                        float pitch = (float)(Math.Acos(direction.Y) + PI_Per2Double);
                        Matrix rotation = Matrix.RotationYawPitchRoll(yaw, pitch, 0);

                        mtqke(ref cylinder, ref rotation, ref translation);

                        parts.Add(cylinder);
                    } 
                }
                // The empty starting series is released, and the merge of all pair cylinders
                // becomes the result.
                GLShape.mtsbk(series);
                series = Merge(parts, false, true) as SocketLibGPULineSeries;
            }
            return series;
        }

        /// <summary>
        /// Builds a tube series whose vertices carry a float from values instead of a color. Each
        /// point's color is set to ColorRD.FromArgb(i), the integer index i. After building, every
        /// vertex's mtpzj is read back as an index into values. It expects mtqzy to be filled on
        /// the series returned by mudwk, and every mtpzj to lie within 0..values.Length−1.
        /// </summary>
        private GLShape mtqip(Vector3[] points, bool segmentPairs, float lineWidth, LineEnds lineEnds, LinePattern pattern, int patternScale, LineGaps gaps, float[] values)
        {
            ColorRD[] indexColors = new ColorRD[values.Length];
            for (int i = 0; i < indexColors.Length; i++)
            {
                indexColors[i] = ColorRD.FromArgb(i);
            }

            SocketLibGPULineSeries series = (SocketLibGPULineSeries)mudwk(points, segmentPairs, lineWidth, lineEnds, pattern, patternScale, gaps, indexColors, CapStyles.mtskj);

            // Positions (mtpzl) and mtpzm are copied one to one into the data vertex array, which
            // has the same length as mtqzy.
            series.mtqzz = new SocketLibVertexDefinitionsColoredArcData[series.mtqzy.Length];

            for (int i = 0; i < series.mtqzy.Length; i++)
            {
                series.mtqzz[i].mtpzl = series.mtqzy[i].mtpzl;
                series.mtqzz[i].mtpzm = series.mtqzy[i].mtpzm;
                // Example: a vertex whose mtpzj is 2 takes values[2] as its mtpzn.
                series.mtqzz[i].mtpzn = values[series.mtqzy[i].mtpzj];
            }

            // mtqzy is cleared so that the series keeps just the mtqzz data array.
            series.mtqzy = null;

            series.mtraq = 28;
            series.muect();

            return series;
        }

        /// <summary>
        /// Builds a flat rectangle of sizeX by sizeZ centered on the origin in the Y = 0 plane, as
        /// a four-vertex triangle strip. It fills textured vertices in mtqzu or colored vertices in
        /// mtqzy. shape is reused when it is already a series. Otherwise a new one is created and
        /// written back.
        /// </summary>
        public override void mudwn(double sizeX, double sizeZ, int detailLevel, bool textured, FillModes fillMode, int segmentsX, int segmentsZ, SurfaceMeshType meshType, int tileCountX, int tileCountY, RenderingEngineBase.xwbyz fill, Vector3 viewPoint, ref int meshIndex, ref GLShape shape)
        {
            SocketLibGPULineSeries series = null;

            // A reused series keeps its mesh index and topology, and muect is called on it before
            // the vertices are replaced below.
            if (shape is SocketLibGPULineSeries)
            {
                series = shape as SocketLibGPULineSeries;
                series.muect();
            }
            else
            {
                // A negative meshIndex is looked up once through mtqig and written back through
                // the ref, so later calls can pass it back in.
                if (meshIndex < 0)
                {
                    meshIndex = mtqig(meshType, detailLevel);
                }

                series = new SocketLibGPULineSeries(this);
                series.mtran = PrimitiveTopology.TriangleStrip;
                series.mtqah = meshIndex;
                // mttfk.mttqw is called only for a valid (non-negative) mesh index.
                if (0 <= series.mtqah)
                {
                    mttfk.mttqw(series.mtqah, 1);
                }
                shape = series;
            }

            // Example: sizeX 4 and sizeZ 2 give X from −2 to 2 and Z from −1 to 1.
            float halfZ = (float)(sizeZ / 2);
            float halfX = (float)(sizeX / 2);

            float left = -halfX;
            float back = halfZ;
            float right = halfX;
            float front = -halfZ;

            // The corner order (left-front, left-back, right-front, right-back) lets the
            // four-vertex triangle strip form two triangles that cover the whole rectangle.
            Vector3[] corners = new Vector3[]{
                new Vector3(left, 0.0f, front),
                new Vector3(left, 0.0f, back),
                new Vector3(right, 0.0f, front),
                new Vector3(right, 0.0f, back),
            };

            // One packed fill color is shared by all four vertices on both paths.
            int colorValue = fill.mtsql.mtssf();

            if (textured)
            {
                float tileX = 1;
                float tileY = 1;

                // Texture coordinates repeat tileCountX by tileCountY times only with fill mode
                // mtskg. Any other mode maps the texture once, from 0 to 1.
                if (fillMode == FillModes.mtskg)
                {
                    tileX = tileCountX;
                    tileY = tileCountY;
                }

                // Each coordinate matches the corner at the same index. Example: corner 0 (left,
                // front) gets (0, tileY), and corner 3 (right, back) gets (tileX, 0).
                PointFloat[] textureCoordinates = new PointFloat[] {
                    new PointFloat(0, tileY),
                    new PointFloat(0, 0),
                    new PointFloat(tileX, tileY),
                    new PointFloat(tileX, 0),
                };

                series.mtqzu = new SocketLibVertexDefinitionsTexturedPlane[4];
                for (int i = 0; i < 4; i++)
                {
                    series.mtqzu[i].mtpzl.X = corners[i].X;
                    series.mtqzu[i].mtpzl.Y = corners[i].Y;
                    series.mtqzu[i].mtpzl.Z = corners[i].Z;
                    series.mtqzu[i].mtpzv.X = textureCoordinates[i].X;
                    series.mtqzu[i].mtpzv.Y = textureCoordinates[i].Y;
                    series.mtqzu[i].mtpzj = colorValue;
                }
                series.mtran = PrimitiveTopology.TriangleStrip;
                // mtqld is run on the textured vertices before the test below reads the first
                // vertex's mtpzm.
                mtqld(series.mtqzu, true, false);

                Vector3 firstCorner = new Vector3(series.mtqzu[0].mtpzl.X, series.mtqzu[0].mtpzl.Y, series.mtqzu[0].mtpzl.Z);

                // mttvr compares the first vertex's mtpzm with the vector from viewPoint to that
                // corner. When the result is below PI_Per2Double, mtqkd is applied to the whole
                // array by ref.
                if (mttvr(series.mtqzu[0].mtpzm, firstCorner - viewPoint) < PI_Per2Double)
                {
                    mtqkd(ref series.mtqzu);
                }

                series.mtrao = series.mtqzu.Length;
                series.mtraq = 36;
                series.mtqzr = SocketLibGPULineSeries.LineSeriesShaderType.mtqzu;
            }
            else
            {
                // The untextured plane stores colored vertices in mtqzy, with mtraq 28. mtrry's
                // third argument is computed from the topology, which was just set to
                // TriangleStrip.
                series.mtran = PrimitiveTopology.TriangleStrip;

                series.mtqzy = new SocketLibVertexDefinitionsColoredArc[4];
                for (int i = 0; i < 4; i++)
                {
                    series.mtqzy[i].mtpzl.X = corners[i].X;
                    series.mtqzy[i].mtpzl.Y = corners[i].Y;
                    series.mtqzy[i].mtpzl.Z = corners[i].Z;
                    series.mtqzy[i].mtpzj = colorValue;
                }

                mtrry(series.mtqzy, true, series.mtran == PrimitiveTopology.TriangleList);

                Vector3 firstCorner = new Vector3(series.mtqzy[0].mtpzl.X, series.mtqzy[0].mtpzl.Y, series.mtqzy[0].mtpzl.Z);

                if (mttvr(series.mtqzy[0].mtpzm, firstCorner - viewPoint) < PI_Per2Double)
                {
                    mtqkd(ref series.mtqzy);
                }

                series.mtrao = series.mtqzy.Length;
                series.mtraq = 28;
                series.mtqzr = SocketLibGPULineSeries.LineSeriesShaderType.mtqzy;

                // mtqib is called on the untextured series by ref with false, after its counts and
                // shader type are set.
                mtqib(ref series, false);
            }
        }
    }
}
