/*
 * Turns 2D point lists, 3D point lists and quad sizes into vertex arrays on tavuf render objects,
 * choosing a primitive topology and a vertex layout for each case. The 2D entry rbqyp either fills
 * line vertices itself through rbeqx or hands off to an rbqyq overload. The shown rbqyq chooses
 * among thin, smoothed and thick builders by size multiplier, display mode and depth type. The 3D
 * methods store raw points, smooth them through rbevb or rbiex, or build one rberm piece per
 * segment, place it with a rotation and a translation, and merge the pieces with rbers. Paths that
 * fill an array directly also set the active-array selector rbfjn, the vertex count rbfkk and the
 * rbfkm value paired with that vertex type.
 */
using System;

using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using ElvaRo;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D;
#pragma warning disable CS1591

namespace ElvaRo
{
    internal partial class tavum : RenderingEngineBase, tavwt
    {
        /// <summary>
        /// Draw line method
        /// </summary>
        /// <param name="renderObject">Render object to update. A new one is created when this is null.</param>
        /// <param name="points">Line points</param>
        /// <param name="sizes">Sizes for each point, used when sizeMultiplier is not 1.</param>
        /// <param name="sizeMultiplier">Thickness of a line</param>
        /// <param name="displayMode">Display mode</param>
        /// <param name="lineSmooth">Smoothing amount</param>
        /// <param name="lineSmoothRange">Smoothing range</param>
        /// <param name="color">One ARGB color for every point</param>
        public override void rbqyp(ref tawbn renderObject, PointFloat[] points, float[] sizes, float sizeMultiplier, tavvz displayMode, int lineSmooth, tavwa lineSmoothRange, int color)
		{

            // With no points, the existing object is passed to tavul.rbfni and the method returns.
            // renderObject itself is not reassigned here.
            if (points == null || points.Length < 1)
            {
                tavul.rbfni((IDisposable)renderObject);
                return;
            }

            // A non-null renderObject is reused through an "as" cast. A new tavuf bound to this
            // engine is created only when the caller passes null.
            tavuf ohLineRO = null;
            if (renderObject != null)
            {
                ohLineRO = renderObject as tavuf;
            }
            else
            {
                ohLineRO = new tavuf(this);
            }

            // In rbgsl mode the 2D vertices go into rbfjr. rbfjp and rbgfc are cleared so that no
            // pattern data written by rbfzy stays on a reused object.
            if (displayMode == tavvz.rbgsl)
            {
                ohLineRO.rbfjp = null;
                ohLineRO.rbgfc = 0;
                // Only a multiplier of exactly 1 gives plain line pairs from rbeqx. Any other
                // value, including values below 1, goes to rbeqy as triangles, and only that path
                // uses sizes.
                if (sizeMultiplier == 1)
                {
                    ohLineRO.rbfkj = PrimitiveTopology.LineList;
                    rbeqx(ref ohLineRO.rbfjr, points, color);
                }
                else
                {
                    ohLineRO.rbfkj = PrimitiveTopology.TriangleList;
                    rbeqy(ref ohLineRO.rbfjr, points, sizes, sizeMultiplier, displayMode, lineSmooth, lineSmoothRange, color, null);
                }
                // rbeqx sets rbfjr to null for fewer than two points, so a single point ends here
                // with a vertex count of 0.
                if (ohLineRO.rbfjr != null)
                {
                    ohLineRO.rbfkk = ohLineRO.rbfjr.Length;
                }
                else
                {
                    ohLineRO.rbfkk = 0;
                }
                // The value 12 is the rbfkm value used with the rbfjr array. rbfjn records that
                // rbfjr is the active array.
                ohLineRO.rbfkm = 12;
                ohLineRO.rbfjn = tavuf.ppejf.rbfjr;
                ohLineRO.rbrfh();
                renderObject = ohLineRO;
            }
            else
            {

                // rbfjr is cleared so that only the array filled by the hand-off below stays on
                // the object.
                ohLineRO.rbfjr = null;
				tawbn ohLineRO3D = ohLineRO;
                // This call takes a tavwn value first, so it goes to a different rbqyq overload
                // than the one below. That overload may replace the object through the ref
                // argument, so the result is read back from ohLineRO3D.
                rbqyq(tavwn.rbgun, ref ohLineRO3D, points, true, sizeMultiplier, displayMode, lineSmooth, lineSmoothRange,
                    color, tavwd.rbgtt, true, true, true);
                renderObject = ohLineRO3D;

            }
		}
        /// <summary>
        /// Builds LineList vertices, so each even index begins a segment and the following odd
        /// index ends it. Fewer than two points produce a null array and no drawing.
        /// </summary>
        private void rbeqx(ref tavsh[] vertices, PointFloat[] points, int color)
        {
            if (points == null || points.Length < 2)
            {
                vertices = null;
                return;
            }
            int num = points.Length;

            // The caller's array is kept when its length already matches, which avoids a new
            // allocation on each redraw of the same number of points.
            if (vertices == null || vertices.Length != num)
                vertices = new tavsh[num];

            vertices[0].rbejo = points[0].X;
            vertices[0].rbejp = points[0].Y;
            vertices[0].Color = color;

            for (int i = 1; i < num; i++)
            {
                // Only the end point of a pair is nudged. For example (5,5),(5,5) becomes
                // (5,5),(6,5), a segment one unit long instead of zero. An even index that repeats
                // its predecessor starts a new segment, so it is left alone.
                if (points[i] == points[i - 1] && i % 2 != 0)
                {
                    vertices[i].rbejo = points[i].X + 1;
                    vertices[i].rbejp = points[i].Y;
                }
                else
                {
                    vertices[i].rbejo = points[i].X;
                    vertices[i].rbejp = points[i].Y;
                }
                vertices[i].Color = color;
            }

        }
        /// <summary>
        /// Builds the vertices of a line from 2D points
        /// </summary>
        /// <param name="renderObject">Render object to update. A new one is created when it is not a line object.</param>
        /// <param name="points">Line points</param>
        /// <param name="closed">Whether the points are drawn as separate segments</param>
        /// <param name="sizeMult">Thickness of a line</param>
        /// <param name="displayMode">Display mode</param>
        /// <param name="lineSmooth">Smoothing amount</param>
        /// <param name="lineSmoothRange">Smoothing range</param>
        /// <param name="color">ARGB color</param>
        /// <param name="sType">Depth type of the smoothed line</param>
        /// <param name="isOrdered">Passed on to the thick line builder</param>
        /// <param name="useCustomBlend">Passed on to the thick line builder</param>
        /// <param name="pointSizes">Sizes for each point</param>
        public override void rbqyq(ref tawbn renderObject, PointFloat[] points, bool closed, float sizeMult, tavvz displayMode, int lineSmooth,
            tavwa lineSmoothRange, int color, tavwd sType, bool isOrdered, bool useCustomBlend, float[] pointSizes)

        {
            // The daoey context carries the points, the per-point sizes and the output array for
            // the parallel fill below.
            var ctx = new tavum.daoey();
            ctx.rbevy = points;
            ctx.rbggs = pointSizes;
            // Fewer than two points return at once, and renderObject and its arrays are left
            // unchanged.
            if (ctx.rbevy == null || ctx.rbevy.Length < 2)
            {
                return;
            }

            // An object that is not a tavuf is replaced by a new one written back through
            // renderObject. A reused object is rebound to this engine and goes through rbrfh
            // before it is refilled.
            tavuf ohLineRO = renderObject as tavuf;
            if (ohLineRO == null)
            {
                ohLineRO = new tavuf(this);
                renderObject = ohLineRO;
            }
            else
            {
                ohLineRO.rbekf = this;
                ohLineRO.rbrfh();
            }

            // The fast path needs a multiplier of exactly 1 in rbgsl mode. It copies points one to
            // one into tavsi vertices and applies no smoothing.
            if (sizeMult == 1 && displayMode == tavvz.rbgsl)
            {
                int num = ctx.rbevy.Length;
                ctx.rbevz = new tavsi[num];

                // Each index is filled independently by ctx.rbewc into the rbevz array allocated
                // just above, so the order in which threads run does not matter.
                System.Threading.Tasks.Parallel.For(0, num, tavrp.rbegm, new Action<int>(ctx.rbewc));
                ohLineRO.rbfjs = ctx.rbevz;
                // When closed is true, points are read in pairs as separate segments (LineList).
                // Otherwise they form one connected strip.
                ohLineRO.rbfkj = closed ? PrimitiveTopology.LineList : PrimitiveTopology.LineStrip;

            }
            else
            {
                tavsi[] ohLRO3DCoords = null;
                // Multipliers up to 1 stay as line primitives. In rbgsl mode rbetn takes sType,
                // while other modes go through rbetr, which does not.
                if (sizeMult <= 1)
                {
                    if (displayMode == tavvz.rbgsl)
                    {
                        ohLRO3DCoords = rbetn(ctx.rbevy, sizeMult, displayMode, lineSmooth, lineSmoothRange, sType, ctx.rbggs);
                    }
                    else
                    {
                        ohLRO3DCoords = rbetr(ctx.rbevy, closed, sizeMult, displayMode, lineSmooth, lineSmoothRange, ctx.rbggs);
                    }

                    ohLineRO.rbfkj = PrimitiveTopology.LineList;
                }
                else
                {
                    ohLineRO.rbfkj = PrimitiveTopology.TriangleList;

                    // Thick lines are triangles. Only the default depth type and rbgtu are
                    // handled. Any other sType leaves ohLRO3DCoords null, so rbfjs is null and the
                    // vertex count becomes 0.
                    if (sType == default(tavwd))
                    {
                        if (displayMode == tavvz.rbgsl)
                        {                            
                            ohLRO3DCoords = rbetq(ctx.rbevy, closed, sizeMult, displayMode, lineSmooth, lineSmoothRange, sType, isOrdered, useCustomBlend, ctx.rbggs);
                        }
                        else
                        {
                            ohLRO3DCoords = rbetr(ctx.rbevy, closed, sizeMult, displayMode, lineSmooth, lineSmoothRange, ctx.rbggs);
                        }
                    }
                    else if (sType == tavwd.rbgtu)
                    {
                        if (displayMode == tavvz.rbgsl)
                        {
                            ohLRO3DCoords = rbett(ctx.rbevy, closed, sizeMult, ctx.rbggs);                           
                        }
                        else
                        {
                            ohLRO3DCoords = rbetr(ctx.rbevy, closed, sizeMult, displayMode, lineSmooth, lineSmoothRange, ctx.rbggs);
                        }
                    }
                }

                ohLineRO.rbfjs = ohLRO3DCoords;
            }

            // rbfkk always matches the array stored in rbfjs, and is 0 when no builder produced
            // one.
            if (ohLineRO.rbfjs != null)
            {
                ohLineRO.rbfkk = ohLineRO.rbfjs.Length;
            }
            else
            {
                ohLineRO.rbfkk = 0;
            }
            ohLineRO.rbfkm = 12;
            ohLineRO.rbfjn = tavuf.ppejf.rbfjs;
        }
        /// <summary>
        /// Builds pattern vertices: rbejq.X holds a distance divided by lineWidth and rbejr holds a
        /// 32-bit pattern word that starts as the int value of displayMode. pnts needs at least two
        /// points, and colors, when given, at least pnts.Length entries. A lineWidth of 0 makes the
        /// float divisions give infinity or NaN.
        /// </summary>
        private tavwn rbfzy(
             tavwn order, ref tavuf caller, PointFloat[] pnts,
             float sizeMultiplier, tavvz displayMode, int lineWidth,
             int iColor, bool isClosed, int[] colors = null)
        {

            tavsk[] ohLRO3DCoord = new tavsk[pnts.Length];
            bool useEC = colors != null;
            int hash = (int)displayMode;
            ohLRO3DCoord[0].rbejo = pnts[0].X;
            ohLRO3DCoord[0].rbejp = pnts[0].Y;
            ohLRO3DCoord[0].Color = useEC ? colors[0] : iColor;
            ohLRO3DCoord[0].rbejq.X = 0;
            ohLRO3DCoord[0].rbejq.Y = 0;
            ohLRO3DCoord[0].rbejr = hash;
            int currShift = hash;
            bool pna = true;
            // dis starts as the first segment's length divided by lineWidth. The open branch
            // updates it each step and uses it as the next vertex's distance.
            float dis = (float)Math.Sqrt((pnts[1].X - pnts[0].X) * (pnts[1].X - pnts[0].X) + (pnts[1].Y - pnts[0].Y) *
                (pnts[1].Y - pnts[0].Y)) / lineWidth;
            for (int i = 1; i < pnts.Length - 1; i++)
            {
                ohLRO3DCoord[i].rbejo = pnts[i].X;
                ohLRO3DCoord[i].rbejp = pnts[i].Y;
                ohLRO3DCoord[i].Color = useEC ? colors[i] : iColor;
                // For a closed (pair-wise) line, an even vertex begins a segment with distance 0
                // and an odd vertex ends it with its segment length, so the distance restarts for
                // every pair. The pattern word stays the unshifted hash.
                if (isClosed)
                {
                    ohLRO3DCoord[i].rbejq.X = (i % 2) == 0 ? 0 : (float)Math.Sqrt((pnts[i].X - pnts[i - 1].X) * (pnts[i].X - pnts[i - 1].X) +
                        (pnts[i].Y - pnts[i - 1].Y) * (pnts[i].Y - pnts[i - 1].Y)) / lineWidth;
                    ohLRO3DCoord[i].rbejr = hash;
                }
                else
                {
                    // For an open line, d is the value carried over and f is the next segment's
                    // length. dis becomes d−f when d is larger and d+f otherwise. Tracing
                    // lineWidth 1 with points (0,0),(3,0),(3,4),(3,5): vertex 1 gets 3 and dis
                    // becomes 7, vertex 2 gets 7 and dis becomes 6, and the last vertex gets 6.
                    float d = dis;
                    dis = (float)Math.Sqrt((pnts[i + 1].X - pnts[i].X) * (pnts[i + 1].X - pnts[i].X) + (pnts[i + 1].Y - pnts[i].Y) *
                        (pnts[i + 1].Y - pnts[i].Y)) / lineWidth;
                    ohLRO3DCoord[i].rbejq.X = d;
                    float f = dis;
                    dis = d - dis;
                    bool isPos = false;
                    if (dis <= 0)
                    {
                        dis = d + f;
                        isPos = true;
                    }
                    // The word is mirrored only when the sign case changes from the previous step.
                    // In the trace above, vertex 2 switches to the d−f case, so the word is
                    // mirrored about bit 7 (7 % 32), and later vertices keep that word until the
                    // case changes again.
                    if (isPos != pna)
                    {
                        pna = isPos;
                        currShift = ShiftBitSequence(currShift, (int)(d % 32));
                    }
                    ohLRO3DCoord[i].rbejr = currShift;
                }
            }
            int le = pnts.Length - 1;
            ohLRO3DCoord[le].rbejo = pnts[le].X;
            ohLRO3DCoord[le].rbejp = pnts[le].Y;
            ohLRO3DCoord[le].Color = useEC ? colors[le] : iColor;
            if (isClosed)
            {
                ohLRO3DCoord[le].rbejq.X = (float)Math.Sqrt((pnts[le].X - pnts[le - 1].X) * (pnts[le].X - pnts[le - 1].X) +
                        (pnts[le].Y - pnts[le - 1].Y) * (pnts[le].Y - pnts[le - 1].Y)) / lineWidth;
                ohLRO3DCoord[le].rbejr = hash;
            }
            else
            {
                // The last vertex takes the carried value. The word is mirrored one more time only
                // when the sign of dis does not match the last recorded case.
                ohLRO3DCoord[le].rbejq.X = dis;
                if (dis < 0 != pna)
                {
                    currShift = ShiftBitSequence(currShift, (int)(dis % 32));
                }
                ohLRO3DCoord[le].rbejr = currShift;
            }
            // rbfkr runs before the new fields are set. rbfkm 24 is the value paired with the
            // tavsk vertex array. rbgap gets the object by ref, so it may replace caller.
            caller.rbfkr();
            caller.rbfjp = ohLRO3DCoord;
            caller.rbgfc = lineWidth;
            caller.rbfkj = isClosed ? PrimitiveTopology.LineList : PrimitiveTopology.LineStrip;
            if (caller.rbfjp != null)
            {
                caller.rbfkk = caller.rbfjp.Length;
            }
            else
            {
                caller.rbfkk = 0;
            }
            caller.rbfkm = 24;
            rbgap(ref caller);
            return isClosed ? tavwn.rbguq : tavwn.rbgur;
        }
        /// <summary>
        /// Mirrors the 32 bits of val about bit lineGap: bit lineGap+k moves to bit lineGap−k,
        /// wrapping modulo 32. For example, val 0b0110 with lineGap 1 keeps bit 1 and moves bit 2
        /// to bit 0, giving 0b0011.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static int ShiftBitSequence(int val, int lineGap)
        {
            // C# % keeps the sign of the dividend, so -3 becomes -3 and is then shifted to 29. Any
            // int gap ends up in 0..31.
            lineGap %= 32;
            if (lineGap < 0)
            {
                lineGap += 32;
            }
            int tail = lineGap + 1;
            int head = lineGap - 1;
            int newVal = 0;
            // The 31 passes visit every bit except lineGap once. tail walks up from lineGap+1
            // wrapping 31→0, while head walks down from lineGap−1 wrapping −1→31.
            for (int i = 0; i < 31; i++)
            {
                if (31 < tail)
                {
                    tail = 0;
                }
                if (head < 0)
                {
                    head = 31;
                }
                if ((val & (1 << tail)) != 0)
                {
                    newVal |= (1 << head);
                }
                tail++;
                head--;
            }
            // The pivot bit is the only bit the loop skips, so it is copied in place here.
            if ((val & (1 << lineGap)) != 0)
            {
                newVal |= (1 << lineGap);
            }
            return newVal;
        }

        public override void rbqyz()
        {
            rbfux = true;
        }

        /// <summary>
        /// Creates a fresh tavuf and fills it through rbqyy. rbqyy may replace it with a merged
        /// object, so the value returned is the one written back through the ref argument.
        /// </summary>
        public override tawbn rbqyx(Vector3[] points, bool rounded, float lineThickness
            , tavwb lineStyle, tavvz displayMode, int numSmooth
            , tavwa lineSmoothRange, ColorRD color, tavwd depthType)
        {
            tawbn r3d = new tavuf(this);
            rbqyy(ref r3d, points, rounded, lineThickness, lineStyle, displayMode, numSmooth, lineSmoothRange, color, depthType);
            return r3d;
        }

        /// <summary>
        /// Draw 3D Line using an array of 3D coordinates
        /// 
        /// <para>Same color</para>
        /// </summary>
        /// <param name="renderObject">RenderObject</param>
        /// <param name="points">3D coordinates</param>
        /// <param name="rounded">Line display mode (Rounded or Normal)</param>
        /// <param name="lineThickness">Line thickness</param>
        /// <param name="lineStyle">Line style</param>
        /// <param name="displayMode">Display mode</param>
        /// <param name="numSmooth">Smoothing amount</param>
        /// <param name="lineSmoothRange">Smoothing range</param>
        /// <param name="color">One ARGB color for every 3D coordinate</param>
        /// <param name="depthType">Smooth line depth type</param>
        public override void rbqyy(ref tawbn renderObject, Vector3[] points, bool rounded, float lineThickness, tavwb lineStyle,
            tavvz displayMode, int numSmooth, tavwa lineSmoothRange, ColorRD color, tavwd depthType)
        {
            // daoez carries the points, this engine and the thickness for the per-segment builders
            // run in parallel below. A new tavuf is created when renderObject is not one, but it
            // is written back only at the end.
            var ctx = new tavum.daoez();
            ctx.rbewd = points;
            ctx.rbewe = this;
            ctx.rbewf = lineThickness;
            tavuf myLineRO = renderObject as tavuf;
            if (myLineRO == null)
            {
                myLineRO = new tavuf(this);
            }

            tavvy sType = tavvy.rbeln;
            // With no points, the method returns before renderObject is assigned, so the caller
            // keeps its original object.
            if (ctx.rbewd == null || ctx.rbewd.Length < 1)
            {
                return;
            }
            // Mapping used here: rounded with the default style gives rbelo, rounded with another
            // style gives rbelm, square with the default style gives rbelp, and square with
            // another style gives rbeln.
            if (rounded)
            {
                if (lineStyle == default(tavwb))
                    sType = tavvy.rbelo;
                else
                    sType = tavvy.rbelm;

            }
            else
            {
                if (lineStyle == default(tavwb))
                    sType = tavvy.rbelp;
                else
                    sType = tavvy.rbeln;
            }

            ctx.rbewg = color.rbhbh();
            int nLen = ctx.rbewd.Length;
            // rbelo and rbelp are drawn as line primitives. Only a square line in rbgsl mode is a
            // connected strip. Rounded lines, and any smoothed result, use LineList.
            if (sType == tavvy.rbelo || sType == tavvy.rbelp)
            {
                if (rounded || displayMode != tavvz.rbgsl)
                    myLineRO.rbfkj = PrimitiveTopology.LineList;
                else
                    myLineRO.rbfkj = PrimitiveTopology.LineStrip;
                // In rbgsl mode the raw Vector3 points are stored unchanged in rbfjx, with one
                // ARGB color in rbfkc for all of them. Other modes are handed to rbevb with the
                // same single color.
                if (displayMode == tavvz.rbgsl)
                {
                    myLineRO.rbfkm = 12;
                    myLineRO.rbfjn = tavuf.ppejf.rbfjx;
                    myLineRO.rbfjx = ctx.rbewd;
                    myLineRO.rbfkk = nLen;
                    myLineRO.rbfkc = ctx.rbewg;
                    myLineRO.rbrfh();
                }
                else
                {
                    rbevb(ref myLineRO, ref ctx.rbewd, color.rbhbh(), displayMode, numSmooth, rounded);
                }
            }
            else if (sType == tavvy.rbeln)
            {
                var ctx15 = new tavum.daofa();
                ctx15.rbewi = ctx;
                myLineRO.rbfkj = PrimitiveTopology.TriangleList;
                // The loft count grows with thickness, at 20 per unit, with a floor of 3. For
                // example, thickness 0.5 gives 10, while thickness 0.1 gives 2 and is raised to 3.
                ctx15.rbewh = (int)(20 * ctx15.rbewi.rbewf);
                if (ctx15.rbewh < 3)
                {
                    ctx15.rbewh = 3;
                }
                if (displayMode == tavvz.rbgsl)
                {
                    var ctx19 = new tavum.daofb();
                    ctx19.rbewk = ctx15;
                    ctx19.rbewj = new tawbn[nLen - 1];

                    // nLen points give nLen−1 connected segments, and each parallel index fills
                    // its own slot of rbewj. One point gives an empty array and no iterations.
                    System.Threading.Tasks.Parallel.For(0, nLen - 1, tavrp.rbegm, new Action<int>(ctx19.rbewl));
                    // The previous object goes to tawbn.rbgkz before rbers merges the segment
                    // pieces into the one tavuf that replaces it.
                    tawbn.rbgkz(myLineRO);
                    myLineRO = (tavuf)rbers(new List<tawbn>(ctx19.rbewj), false, true);
                }
                else
                {
                    var ctx8 = new tavum.daofc();
                    ctx8.rbewn = ctx15;
                    // The smoothed list from rbiex is walked in pairs, so only nLen/2 iterations
                    // run even though rbewj has nLen−1 slots.
                    ctx8.rbewm = base.rbiex(ctx8.rbewn.rbewi.rbewd, null, rounded, displayMode, numSmooth, ctx8.rbewn.rbewi.rbewg);
                    nLen = ctx8.rbewm.Length;
                    ctx8.rbewj = new tawbn[nLen - 1];

                    System.Threading.Tasks.Parallel.For(0, nLen / 2, tavrp.rbegm, new Action<int>(ctx8.rbewo));
                    tawbn.rbgkz(myLineRO);
                    myLineRO = (tavuf)rbers(new List<tawbn>(ctx8.rbewj), false, true);

                }
            }
            else if (sType == tavvy.rbelm)
            {
                var ctx18 = new tavum.daofd();
                ctx18.rbewp = ctx;
                myLineRO.rbfkj = PrimitiveTopology.TriangleList;
                ctx18.rbewh = (int)(20 * ctx18.rbewp.rbewf);
                if (ctx18.rbewh < 3)
                {
                    ctx18.rbewh = 3;
                }
                if (displayMode == tavvz.rbgsl)
                {

                    var ctx11 = new tavum.daofe();
                    ctx11.rbewq = ctx18;
                    // In rbelm mode points are taken in pairs (0,1), (2,3) and so on, so nLen/2
                    // pieces are built. With an odd count the last point is unused.
                    ctx11.rbewj = new tawbn[nLen / 2];

                    System.Threading.Tasks.Parallel.For(0, nLen / 2, tavrp.rbegm, new Action<int>(ctx11.rbewr));
                    tawbn.rbgkz(myLineRO);
                    myLineRO = (tavuf)rbers(new List<tawbn>(ctx11.rbewj), false, true);
                }
                else
                {
                    var ctx10 = new tavum.daoff();
                    ctx10.rbews = ctx18;
                    ctx10.rbewm = base.rbiex(ctx10.rbews.rbewp.rbewd, null, rounded, displayMode, numSmooth, ctx10.rbews.rbewp.rbewg);
                    nLen = ctx10.rbewm.Length;
                    // With fewer than two smoothed points nothing is merged, and myLineRO stays as
                    // the object set up above with only its topology changed.
                    if (nLen > 1)
                    {
                        ctx10.rbewj = new tawbn[nLen - 1];

                        System.Threading.Tasks.Parallel.For(0, nLen / 2, tavrp.rbegm, new Action<int>(ctx10.rbewt));
                        tawbn.rbgkz(myLineRO);
                        myLineRO = (tavuf)rbers(new List<tawbn>(ctx10.rbewj), false, true);
                    }
                }
            }
            renderObject = myLineRO;
        }

        /// <summary>
        /// Draw 3D Line using an array of 3D coordinates with one color for each coordinate
        /// </summary>
        /// <param name="points">3D coordinates</param>
        /// <param name="rounded">Line display mode (Rounded or Normal)</param>
        /// <param name="lineThickness">Line thickness</param>
        /// <param name="lineStyle">Line style</param>
        /// <param name="displayMode">Display mode</param>
        /// <param name="numSmooth">Smoothing amount</param>
        /// <param name="lineSmoothRange">Smoothing range</param>
        /// <param name="colors">ARGB color for each 3D coordinate</param>
        /// <param name="depthType">Smooth line depth type</param>
        public override tawbn rbqyx(Vector3[] points, bool rounded, float lineThickness
            , tavwb lineStyle, tavvz displayMode, int numSmooth
            , tavwa lineSmoothRange, ColorRD[] colors, tavwd depthType)
        {
            // daofg carries the points, the per-point colors, this engine and the thickness. Empty
            // input returns null, and a new tavuf is always started.
            var ctx = new tavum.daofg();
            ctx.rbewd = points;
            ctx.rbewu = colors;
            ctx.rbewe = this;
            ctx.rbewf = lineThickness;
            if (ctx.rbewd == null || ctx.rbewd.Length < 1)
            {
                return null;
            }

            tavvy sType = tavvy.rbeln;
            // This overload maps rounded with the default style to rbelm, rounded with another
            // style to rbelo, square with the default style to rbeln, and square with another
            // style to rbelp.
            if (rounded)
            {
                if (lineStyle == default(tavwb))
                    sType = tavvy.rbelm;
                else
                    sType = tavvy.rbelo;
            }
            else
            {
                if (lineStyle == default(tavwb))
                    sType = tavvy.rbeln;
                else
                    sType = tavvy.rbelp;
            }

            tavuf multiLineRO = new tavuf(this);
            int nLen = ctx.rbewd.Length;
            if (sType == tavvy.rbelm || sType == tavvy.rbeln)
            {
                if (displayMode == tavvz.rbgsl)
                {
                    var fastCtx = new tavum.daofh();
                    fastCtx.rbewi = ctx;
                    multiLineRO.rbfkj = rounded ? PrimitiveTopology.LineList : PrimitiveTopology.LineStrip;
                    fastCtx.rbevz = new tawbl[nLen];

                    // Each index writes one colored tawbl vertex into its own slot. The result
                    // goes to rbfjt with rbfkm 16, and rounded lines read it as pairs while square
                    // lines read it as a strip.
                    System.Threading.Tasks.Parallel.For(0, nLen, tavrp.rbegm, new Action<int>(fastCtx.rbewv));
                    multiLineRO.rbfjt = fastCtx.rbevz;
                    multiLineRO.rbfkk = nLen;
                    multiLineRO.rbfkm = 16;
                    multiLineRO.rbfjn = tavuf.ppejf.rbfjt;
                }
                else
                {
                    multiLineRO.rbfkj = PrimitiveTopology.LineList;
                    // Smoothing uses the colors array's length, not the points array's length, so
                    // the two arrays must match for rbevb to pair each point with a color.
                    nLen = ctx.rbewu.Length;
                    int[] argbColors = new int[nLen];
                    for (int i = 0; i < nLen; i++)
                    {
                        argbColors[i] = ctx.rbewu[i].rbhbh();
                    }
                    rbevb(ref multiLineRO, ref ctx.rbewd, argbColors, displayMode, numSmooth, rounded);
                }
            }
            else if (sType == tavvy.rbelp)
            {
                var tubeCtx = new tavum.daofi();
                tubeCtx.rbewk = ctx;
                multiLineRO.rbfkj = PrimitiveTopology.TriangleList;
                tubeCtx.rbewh = (int)(20 * tubeCtx.rbewk.rbewf);
                if (tubeCtx.rbewh < 3)
                {
                    tubeCtx.rbewh = 3;
                }
                if (displayMode == tavvz.rbgsl)
                {
                    // One tube is built per consecutive pair. Its two ends take the colors of the
                    // two points it joins, so colors must have at least as many entries as points.
                    tawbn[] segments = new tawbn[nLen - 1];
                    for (int i = 0; i < nLen - 1; i++)
                    {
                        Vector3 start = tubeCtx.rbewk.rbewd[i];
                        Vector3 span = tubeCtx.rbewk.rbewd[i + 1] - tubeCtx.rbewk.rbewd[i];
                        int startColor = tubeCtx.rbewk.rbewu[i].rbhbh();
                        int endColor = tubeCtx.rbewk.rbewu[i + 1].rbhbh();
                        // rberm gets the thickness as both end sizes and the span length. The
                        // piece is built in its own frame and placed by the matrices below.
                        tavuf segment = (tavuf)rberm(tubeCtx.rbewk.rbewf, tubeCtx.rbewk.rbewf, span.Length(), tubeCtx.rbewh, 1, startColor, endColor);

                        // The piece is centred on the segment's midpoint.
                        Matrix translation = Matrix.Translation(start + span / 2);
                        Vector3 direction = new Vector3(span.X, span.Y, span.Z);
                        direction.Normalize();

                        // Yaw comes from the direction's X and Z, and pitch from the angle to +Y
                        // plus PI_Per2Double. For direction (0,1,0), yaw is 0 and pitch is
                        // PI_Per2Double. For (0,0,1), pitch is π/2 plus PI_Per2Double.
                        float yaw = (float)Math.Atan2(direction.X, direction.Z);
                        float pitch = (float)(Math.Acos(direction.Y) + PI_Per2Double);
                        Matrix rotation = Matrix.RotationYawPitchRoll(yaw, pitch, 0);

                        rbeub(ref segment, ref rotation, ref translation);
                        segments[i] = segment;
                    }
                    tawbn.rbgkz(multiLineRO);
                    multiLineRO = (tavuf)rbers(new List<tawbn>(segments), false, true);
                }
                else
                {
                    // The smoothed path converts every ColorRD to ARGB first, because rbiex takes
                    // int colors. Pairs of its output are then built in parallel by rbeww.
                    nLen = tubeCtx.rbewk.rbewu.Length;
                    int[] argbColors = new int[nLen];
                    for (int i = 0; i < nLen; i++)
                    {
                        argbColors[i] = tubeCtx.rbewk.rbewu[i].rbhbh();
                    }
                    tubeCtx.rbewm = rbiex(tubeCtx.rbewk.rbewd, null, rounded, displayMode, numSmooth, argbColors);
                    nLen = tubeCtx.rbewm.Length;
                    tubeCtx.rbewj = new tawbn[nLen - 1];

                    System.Threading.Tasks.Parallel.For(0, nLen / 2, tavrp.rbegm, new Action<int>(tubeCtx.rbeww));
                    tawbn.rbgkz(multiLineRO);
                    multiLineRO = (tavuf)rbers(new List<tawbn>(tubeCtx.rbewj), false, true);
                }
            }
            else if (sType == tavvy.rbelo)
            {
                multiLineRO.rbfkj = PrimitiveTopology.TriangleList;
                int loft = (int)(20 * ctx.rbewf);
                if (loft < 3)
                {
                    loft = 3;
                }
                List<tawbn> segments = new List<tawbn>(nLen);
                if (displayMode != tavvz.rbgsl)
                {
                    nLen = ctx.rbewu.Length;
                    int[] argbColors = new int[nLen];
                    for (int i = 0; i < nLen; i++)
                    {
                        argbColors[i] = ctx.rbewu[i].rbhbh();
                    }
                    tawbl[] smoothed = rbiex(ctx.rbewd, null, rounded, displayMode, numSmooth, argbColors);
                    // rbelo uses disjoint pairs (0,1), (2,3) and so on, not a connected chain.
                    // With an odd count the last point is skipped. The pieces are gathered in a
                    // list and merged once at the end.
                    for (int i = 0; i < smoothed.Length - 1; i += 2)
                    {
                        Vector3 start = smoothed[i].rbejm;
                        Vector3 span = smoothed[i + 1].rbejm - start;
                        tavuf segment = (tavuf)rberm(ctx.rbewf, ctx.rbewf, span.Length(), loft, 1, smoothed[i].Color, smoothed[i + 1].Color);

                        Matrix translation = Matrix.Translation(start + span / 2);
                        span.Normalize();

                        float yaw = (float)Math.Atan2(span.X, span.Z);
                        float pitch = (float)(Math.Acos(span.Y) + PI_Per2Double);
                        Matrix rotation = Matrix.RotationYawPitchRoll(yaw, pitch, 0);

                        rbeub(ref segment, ref rotation, ref translation);
                        segments.Add(segment);
                    }
                }
                else
                {
                    // Without smoothing, the same pairing is applied directly to the input points,
                    // with end colors taken from the matching colors entries.
                    for (int i = 0; i < nLen - 1; i += 2)
                    {
                        Vector3 start = ctx.rbewd[i];
                        Vector3 span = ctx.rbewd[i + 1] - start;
                        tavuf segment = (tavuf)rberm(ctx.rbewf, ctx.rbewf, span.Length(), loft, 1, ctx.rbewu[i].rbhbh(), ctx.rbewu[i + 1].rbhbh());

                        Matrix translation = Matrix.Translation(start + span / 2);
                        span.Normalize();

                        float yaw = (float)Math.Atan2(span.X, span.Z);
                        float pitch = (float)(Math.Acos(span.Y) + PI_Per2Double);
                        Matrix rotation = Matrix.RotationYawPitchRoll(yaw, pitch, 0);

                        rbeub(ref segment, ref rotation, ref translation);
                        segments.Add(segment);
                    }
                }
                tawbn.rbgkz(multiLineRO);
                multiLineRO = (tavuf)rbers(segments, false, true);
            }
            return multiLineRO;
        }
        /// <summary>
        /// Builds a line whose vertices carry a scalar from values instead of a color. Each point's
        /// color is set to its own index, and the code relies on the stored Color reading back as
        /// that index so it can index values.
        /// </summary>
        private tawbn rbesm(Vector3[] points, bool rounded, float lineThickness
            , tavwb lineStyle, tavvz displayMode, int numSmooth
            , tavwa lineSmoothRange, float[] values)
        {
            ColorRD[] cas = new ColorRD[values.Length];
            for (int i = 0; i < cas.Length; i++)
            {
                cas[i] = ColorRD.FromArgb(i);
            }

            tavuf ohLineRO = (tavuf)rbqyx(points, rounded, lineThickness, lineStyle, displayMode
                , numSmooth, lineSmoothRange, cas, tavwd.rbgtu);
            // This reads rbfju from the object that rbqyx returns, after any merging, and copies
            // position and rbejn into tavsg vertices.
            int aLen = ohLineRO.rbfju.Length;

            ohLineRO.rbfjv = new tavsg[aLen];
            for (int i = 0; i < aLen; i++)
            {
                ohLineRO.rbfjv[i].rbejm = ohLineRO.rbfju[i].rbejm;
                ohLineRO.rbfjv[i].rbejn = ohLineRO.rbfju[i].rbejn;
                ohLineRO.rbfjv[i].Value = values[ohLineRO.rbfju[i].Color];
            }
           
            // rbfju is dropped so that only the value-carrying array rbfjv, with its rbfkm value
            // of 28, stays active.
            ohLineRO.rbfju = null;
            ohLineRO.rbfkm = 28;
            ohLineRO.rbfjn = tavuf.ppejf.rbfjv;

            ohLineRO.rbrfh();
            return ohLineRO;
        }
        /// <summary>
        /// Draw a flat quad of the given height and width, plain or textured
        /// </summary>
        /// <param name="height">Extent along the X axis</param>
        /// <param name="width">Extent along the Z axis</param>
        /// <param name="resourceIndex">Index used when the texture is looked up</param>
        /// <param name="textured">Whether texture coordinates are generated</param>
        /// <param name="textureMode">Texture mode; tiling uses tileX and tileY</param>
        /// <param name="divisionX">Number of divisions</param>
        /// <param name="divisionY">Number of divisions</param>
        /// <param name="textureSource">Texture source</param>
        /// <param name="tileX">Horizontal texture repeat count</param>
        /// <param name="tileY">Vertical texture repeat count</param>
        /// <param name="material">Material providing the color</param>
        /// <param name="viewPosition">Position used to orient the face</param>
        /// <param name="textureId">Texture id; looked up when negative</param>
        /// <param name="renderObject">Render object to update or create</param>
        public override void rbqza(double height, double width,
            int resourceIndex, bool textured, tavwc textureMode, int divisionX, int divisionY,
            tavws textureSource, int tileX, int tileY, RenderingEngineBase.jjbmh material, Vector3 viewPosition, ref int textureId, ref tawbn renderObject)
        {
            // A reused tavuf only goes through rbrfh, so its texture id and rbeke stay as they
            // were. A new object looks up a texture id when textureId is negative and writes the
            // id back through the ref argument.
            tavuf ohDRO = null;
            if ((object)renderObject is tavuf)
            {
                ohDRO = (tavuf)renderObject;
                ohDRO.rbrfh();
            }
            else
            {
                if (textureId < 0)
                {
                    textureId = rbesd(textureSource, resourceIndex);
                }
                ohDRO = new tavuf(this);

                ohDRO.rbfkj = PrimitiveTopology.TriangleStrip;

                ohDRO.rbeke = textureId;
                // rbhoj.rbhzq is called only for a valid texture id of 0 or more. A failed lookup
                // leaves rbeke negative.
                if (0 <= ohDRO.rbeke)
                {
                    rbhoj.rbhzq(ohDRO.rbeke, 1);
                }
                renderObject = ohDRO;

            }
            // height spans X and width spans Z, on the plane Y = 0. For height 4 and width 2 the
            // strip order is (-2,0,-1), (-2,0,1), (2,0,-1), (2,0,1).
            float halfWidth = (float)(width / 2);
            float halfHeight = (float)(height / 2);
            float minX = -halfHeight;
            float minY = halfWidth;
            float maxX = halfHeight;
            float maxY = -halfWidth;
            Vector3[] mPos = new Vector3[4] {
                new Vector3(minX, 0, maxY),
                new Vector3(minX, 0, minY),
                new Vector3(maxX, 0, maxY),
                new Vector3(maxX, 0, minY)
            };

            int l = 0;
            l = material.rbgzr.rbhbh();
            float h = 1, v = 1;
            if (textured)
            {
                // UVs run from 0 to 1 unless the mode is rbgtr, in which case they run to tileX
                // and tileY. For example, tileX 3 repeats the texture three times along U.
                if (textureMode == tavwc.rbgtr)
                {
                    h = tileX;
                    v = tileY;
                }
                PointFloat[] mUV = new PointFloat[]
                {
                    new PointFloat(0,v),
                    new PointFloat(0,0),
                    new PointFloat(h,v),
                    new PointFloat(h,0),
                };
                ohDRO.rbfjq = new tavsl[4];
                int i = 0;
                for (i = 0; i < 4; i++)
                {

                    ohDRO.rbfjq[i].rbejm.X = mPos[i].X;
                    ohDRO.rbfjq[i].rbejm.Y = mPos[i].Y;
                    ohDRO.rbfjq[i].rbejm.Z = mPos[i].Z;
                    ohDRO.rbfjq[i].rbejt.X = mUV[i].X;
                    ohDRO.rbfjq[i].rbejt.Y = mUV[i].Y;
                    ohDRO.rbfjq[i].Color = l;
                }
                ohDRO.rbfkj = PrimitiveTopology.TriangleStrip;
                // After rbeva, the rbejn of the first vertex is compared with the direction from
                // viewPosition to that vertex. An angle below PI_Per2Double sends the array
                // through rbeua.
                rbeva(ohDRO.rbfjq, true, false);
                Vector3 coordPos = new Vector3(ohDRO.rbfjq[0].rbejm.X, ohDRO.rbfjq[0].rbejm.Y, ohDRO.rbfjq[0].rbejm.Z);
                if (RenderingEngineBase.rbiel(ohDRO.rbfjq[0].rbejn, coordPos - viewPosition) < PI_Per2Double)
                {
                    rbeua(ref ohDRO.rbfjq);
                }

                ohDRO.rbfkk = ohDRO.rbfjq.Length;
                ohDRO.rbfkm = 36;
                ohDRO.rbfjn = tavuf.ppejf.rbfjq;
            }
            else
            {
                
               
                ohDRO.rbfkj = PrimitiveTopology.TriangleStrip;
                ohDRO.rbfju = new tavsf[4];
                for (int i = 0; i < 4; i++)
                {
                    ohDRO.rbfju[i].rbejm.X = mPos[i].X;
                    ohDRO.rbfju[i].rbejm.Y = mPos[i].Y;
                    ohDRO.rbfju[i].rbejm.Z = mPos[i].Z;
                    ohDRO.rbfju[i].Color = l;
                }

                // The third argument is always false here, because the topology was set to
                // TriangleStrip just above. The same view test as in the textured branch follows.
                rbgbt(ohDRO.rbfju, true,ohDRO.rbfkj==PrimitiveTopology.TriangleList);
                Vector3 coordPos = new Vector3(ohDRO.rbfju[0].rbejm.X, ohDRO.rbfju[0].rbejm.Y, ohDRO.rbfju[0].rbejm.Z);
                if (RenderingEngineBase.rbiel(ohDRO.rbfju[0].rbejn, coordPos - viewPosition) < PI_Per2Double)
                {
                   rbeua(ref ohDRO.rbfju);
                }

                ohDRO.rbfkk = ohDRO.rbfju.Length;
                ohDRO.rbfkm = 28;
                ohDRO.rbfjn = tavuf.ppejf.rbfju;
                // Only the untextured quad goes through rbery, after its count, its rbfkm value of
                // 28 and the rbfju selector are set.
                rbery(ref ohDRO,false);
            }
        }
    }
}
