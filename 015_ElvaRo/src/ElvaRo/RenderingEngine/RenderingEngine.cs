/*
 * Builds renderable geometry and returns it as RenderingObject instances bound to this engine:
 * flat 2D shapes, polygon fans, plain boxes and boxes with bevelled edges. Each method allocates
 * one vertex array, fills it three vertices per triangle under a TriangleList topology, and hands
 * it to the object through one of its buffer properties. The flat results from CreateShape and
 * CreatePolygon are passed through RenderSimpleObject before they are returned. The two box
 * builders instead fill a MeshVertex buffer, compute normals over it with ComputeNormals, mark
 * that buffer active and return the object without calling RenderSimpleObject.
 */
using SharpDX;
using SharpDX.Direct3D;

using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine
{
    internal partial class RenderingEngine : RenderingEngineBase, IRenderingEngine
    {
        #region Construct
        #region Construct general use objects.

        /// <summary>
        /// Builds one flat shape of the requested kind, centred on aPosition and spanning aSize, as
        /// a triangle list. Hand-built shapes are written into a ColoredVertex array. Rounded
        /// rectangles come from helper methods as a ScreenVertex array. Both arrays are assigned to
        /// the object afterwards, and at most one of them is non-null. A shape value matched by no
        /// case leaves both arrays null, and the object is still passed through UpdateVertexInfo
        /// and RenderSimpleObject.
        /// </summary>
        public override IRenderingObject CreateShape
        (
            PointFloat aPosition,
            SizeFloat aSize,
            eShape aShape,
            ColorRD color
        )
        {
            RenderingObject rVal = new RenderingObject(this);

            // Set before the switch so every hand-built case inherits it: each consecutive group
            // of three vertices in verts is one triangle.
            rVal.Topology = PrimitiveTopology.TriangleList;

            // verts receives hand-built ColoredVertex data and segm receives helper-built
            // ScreenVertex data. Each case that matches fills exactly one of the two.
            ColoredVertex[] verts = null;
            ScreenVertex[] segm = null;
            // Packed once and used for every vertex. The Plus and ArrowCross cases overwrite it
            // partway through with a darker value for their second half.
            int color32 = color.ToInt32();
            // Shared write index. In every hand-built case it ends equal to the array length (18,
            // 60 or 3), so no slot is left unwritten.
            int vCnt = 0;
            float x1, x0, y1, y0;
            // Bounding box centred on aPosition. For position (100,100) and size 40x20: x1 = 120,
            // x0 = 80, y1 = 110, y0 = 90. x0 and y0 are derived from x1 and y1 minus the full size
            // rather than from the centre.
            x1 = (aPosition.X+aSize.Width/2);
            x0 = x1-aSize.Width;
            y1 = (aPosition.Y+aSize.Height/2);
            y0 = y1-aSize.Height;

            switch(aShape)
            {
                // Six triangles over eight distinct points. The points lie on the bounding box
                // edges with each corner cut off, and the triangles fan across that outline from
                // right to left.
                case eShape.Star:
                    //18 verts:
                    verts = new ColoredVertex[18];

                    x1 = (aPosition.X+aSize.Width/2);
                    x0 = x1-aSize.Width;
                    y1 = (aPosition.Y+aSize.Height/2);
                    y0 = y1-aSize.Height;
                    // The corners are cut a quarter of the width and a fifth of the height inward.
                    // For a 100x100 box at the origin: pX = 25, pY = 20, xp1 = 25, xp0 = -25, yp1
                    // = 30, yp0 = -30. The outline is (50,-30), (50,30), (25,50), (-25,50),
                    // (-50,30), (-50,-30), (-25,-50), (25,-50).
                    float pX = aSize.Width/4;
                    float pY = aSize.Height/5;
                    float xp1 = x1-pX;
                    float xp0 = x0+pX;
                    float yp1 = y1-pY;
                    float yp0 = y0+pY;
                    //1
                    verts[vCnt++] = new ColoredVertex(x1,yp0,color32,0,0,0);
                    //2
                    verts[vCnt++] = new ColoredVertex(x1,yp1,color32,0,0,0);
                    //3
                    verts[vCnt++] = new ColoredVertex(xp1,y1,color32,0,0,0);

                    //4
                    verts[vCnt++] = new ColoredVertex(x1,yp0,color32,0,0,0);
                    //5
                    verts[vCnt++] = new ColoredVertex(xp1,y1,color32,0,0,0);
                    //6
                    verts[vCnt++] = new ColoredVertex(xp1,y0,color32,0,0,0);

                    //7
                    verts[vCnt++] = new ColoredVertex(xp1,y1,color32,0,0,0);
                    //8
                    verts[vCnt++] = new ColoredVertex(xp0,y1,color32,0,0,0);
                    //9
                    verts[vCnt++] = new ColoredVertex(xp1,y0,color32,0,0,0);

                    //10
                    verts[vCnt++] = new ColoredVertex(xp0,y0,color32,0,0,0);
                    //11
                    verts[vCnt++] = new ColoredVertex(xp1,y0,color32,0,0,0);
                    //12
                    verts[vCnt++] = new ColoredVertex(xp0,y1,color32,0,0,0);

                    //13
                    verts[vCnt++] = new ColoredVertex(xp0,y1,color32,0,0,0);
                    //14
                    verts[vCnt++] = new ColoredVertex(x0,yp1,color32,0,0,0);
                    //15
                    verts[vCnt++] = new ColoredVertex(xp0,y0,color32,0,0,0);

                    //16
                    verts[vCnt++] = new ColoredVertex(x0,yp1,color32,0,0,0);
                    //17
                    verts[vCnt++] = new ColoredVertex(x0,yp0,color32,0,0,0);
                    //18
                    verts[vCnt++] = new ColoredVertex(xp0,y0,color32,0,0,0);
                                        
                    break;



                // Twenty triangles. The first ten, in the caller's colour, cover the upper band of
                // the box. The last ten, in a darker colour, cover the lower band from y0 up to
                // yplus7. The two groups share the vertices along their common edge.
                case eShape.Plus:
                    //60 verts:
                    verts = new ColoredVertex[60];
                    // Width is stepped in sevenths and height in twentieths. For a 70x100 box at
                    // the origin: pXPlus = 10 and pYPlus = 5.
                    float pXPlus = aSize.Width/7;
                    float pYPlus = aSize.Height/20;

                    x1 = (aPosition.X+aSize.Width/2);
                    x0 = x1-aSize.Width;
                    y1 = (aPosition.Y+aSize.Height/2);
                    y0 = y1-aSize.Height;

                    // Continuing that example: xplus1 = 25, xplus2 = 15, xplus4 = -15, xplus3 =
                    // -25. The two inner columns sit two sevenths in from each side.
                    float xplus1 = x1-pXPlus;
                    float xplus2 = x1-2*pXPlus;
                    float xplus3 = x0+pXPlus;
                    float xplus4 = x0+2*pXPlus;

                    // Continuing the example: yplus1 = 45 and yplus2 = 40 near y1. yplus3 to
                    // yplus7 = -45, -40, -35, -30, -25, counting up from y0.
                    float yplus1 = y1-pYPlus;
                    float yplus2 = y1-2*pYPlus;
                    float yplus3 = y0+pYPlus;
                    float yplus4 = y0+2*pYPlus;
                    float yplus5 = y0+3*pYPlus;
                    float yplus6 = y0+4*pYPlus;
                    float yplus7 = y0+5*pYPlus;
                    //1
                    verts[vCnt++] = new ColoredVertex(x1,yplus5,color32,0,0,0);
                    //2
                    verts[vCnt++] = new ColoredVertex(x1,yplus2,color32,0,0,0);
                    //3
                    verts[vCnt++] = new ColoredVertex(xplus1,yplus6,color32,0,0,0);
                    //4
                    verts[vCnt++] = new ColoredVertex(xplus1,yplus6,color32,0,0,0);
                    //5
                    verts[vCnt++] = new ColoredVertex(x1,yplus2,color32,0,0,0);
                    //6
                    verts[vCnt++] = new ColoredVertex(xplus1,yplus1,color32,0,0,0);
                    //7
                    verts[vCnt++] = new ColoredVertex(xplus1,yplus6,color32,0,0,0);
                    //8
                    verts[vCnt++] = new ColoredVertex(xplus1,yplus1,color32,0,0,0);
                    //9
                    verts[vCnt++] = new ColoredVertex(xplus2,yplus7,color32,0,0,0);
                    //10
                    verts[vCnt++] = new ColoredVertex(xplus2,yplus7,color32,0,0,0);
                    //11
                    verts[vCnt++] = new ColoredVertex(xplus1,yplus1,color32,0,0,0);
                    //12
                    verts[vCnt++] = new ColoredVertex(xplus2,y1,color32,0,0,0);
                    //13
                    verts[vCnt++] = new ColoredVertex(xplus2,yplus7,color32,0,0,0);
                    //14
                    verts[vCnt++] = new ColoredVertex(xplus2,y1,color32,0,0,0);
                    // These lines continue the base-colour face across the top from the xplus2
                    // column to the x0 side. Together with the entries above, they complete 30
                    // vertices (ten triangles) whose outline steps in from yplus5/yplus7 at the
                    // bottom to y1 at the top.
                    verts[vCnt++] = new ColoredVertex(xplus4,yplus7,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xplus4,yplus7,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xplus2,y1,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xplus4,y1,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xplus4,yplus7,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xplus4,y1,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xplus3,yplus6,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xplus3,yplus6,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xplus4,y1,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xplus3,yplus1,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xplus3,yplus6,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xplus3,yplus1,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(x0,yplus5,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(x0,yplus5,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xplus3,yplus1,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(x0,yplus2,color32,0,0,0);

                    //Now - a 3D change. darker side from the side.
                    color32 = (new ColorRD((byte)255,(byte)(3*color.R/4),(byte)(3*color.G/4),(byte)(3*color.B/4))).ToInt32();
                    // The darker colour keeps the first ColorRD component at 255 and scales each
                    // of R, G and B to three quarters with integer division. For example, 200, 100
                    // and 40 become 150, 75 and 30, and 255 becomes 191. vCnt runs from 30 to 59
                    // here.
                    verts[vCnt++] = new ColoredVertex(xplus1,yplus6,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xplus2,yplus7,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xplus4,yplus7,color32,0,0,0);

                    verts[vCnt++] = new ColoredVertex(xplus1,yplus6,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xplus4,yplus7,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xplus3,yplus6,color32,0,0,0);

                    // These triangles bridge the full width between the x1/x0 edge at yplus5 and
                    // the inner columns at yplus6.
                    verts[vCnt++] = new ColoredVertex(x1,yplus5,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xplus1,yplus6,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xplus3,yplus6,color32,0,0,0);

                    verts[vCnt++] = new ColoredVertex(x1,yplus5,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xplus3,yplus6,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(x0,yplus5,color32,0,0,0);

                    // These two triangles form the full-width strip between yplus4 and yplus5.
                    verts[vCnt++] = new ColoredVertex(x1,yplus4,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(x1,yplus5,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(x0,yplus5,color32,0,0,0);

                    verts[vCnt++] = new ColoredVertex(x1,yplus4,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(x0,yplus5,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(x0,yplus4,color32,0,0,0);

                    // From yplus4 the outline narrows to the xplus1/xplus3 columns at yplus3.
                    verts[vCnt++] = new ColoredVertex(x1,yplus4,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(x0,yplus4,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xplus1,yplus3,color32,0,0,0);

                    verts[vCnt++] = new ColoredVertex(xplus1,yplus3,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(x0,yplus4,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xplus3,yplus3,color32,0,0,0);

                    // The last two triangles close the lower band down to y0, using only the inner
                    // columns xplus2 and xplus4 at the bottom edge.
                    verts[vCnt++] = new ColoredVertex(xplus1,yplus3,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xplus3,yplus3,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xplus2,y0,color32,0,0,0);

                    verts[vCnt++] = new ColoredVertex(xplus2,y0,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xplus3,yplus3,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xplus4,y0,color32,0,0,0);


                    break;

                // The apex is at the top centre. The base is half the box width, running from X -
                // width/4 to X + width/4. For size 40x20 at the origin, the vertices are (0,-10),
                // (10,10), (-10,10).
                case eShape.ArrowTop:
                    //3 points.
                    verts = new ColoredVertex[3];

                    verts[vCnt++] = new ColoredVertex(aPosition.X,aPosition.Y-aSize.Height/2,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(aPosition.X+aSize.Width/4,aPosition.Y+aSize.Height/2,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(aPosition.X-aSize.Width/4,aPosition.Y+aSize.Height/2,color32,0,0,0);

                    break;

                case eShape.RoundedRectangle:
                    // Geometry comes from the helper as ScreenVertex data into segm, so verts
                    // stays null for this shape. The same packed colour is passed for both colour
                    // arguments and all sides are selected.
                    segm = CreateRoundedRectangle(aPosition, null, true, aSize.Width, aSize.Height, 0, 0, color32, color32, eRoundedRectSides.All);
                    rVal.Topology = PrimitiveTopology.TriangleList;
                    break;

                // Same apex as ArrowTop, but the base spans the full width. For size 40x20 at the
                // origin, the vertices are (0,-10), (20,10), (-20,10).
                case eShape.TriangleTop:
                    //3 points.
                    verts = new ColoredVertex[3];

                    verts[vCnt++] = new ColoredVertex(aPosition.X,aPosition.Y-aSize.Height/2,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(aPosition.X+aSize.Width/2,aPosition.Y+aSize.Height/2,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(aPosition.X-aSize.Width/2,aPosition.Y+aSize.Height/2,color32,0,0,0);

                    break;

                // Vertical mirror of ArrowTop, with the apex at Y + height/2. The two base
                // vertices are listed left before right, so the triangle keeps ArrowTop's winding
                // after the flip.
                case eShape.ArrowBottom: 
                    //3 points.
                    verts = new ColoredVertex[3];

                    verts[vCnt++] = new ColoredVertex(aPosition.X,aPosition.Y+aSize.Height/2,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(aPosition.X-aSize.Width/4,aPosition.Y-aSize.Height/2,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(aPosition.X+aSize.Width/4,aPosition.Y-aSize.Height/2,color32,0,0,0);

                    break;

                // Vertical mirror of TriangleTop, with the base vertices swapped for the same
                // reason as in ArrowBottom.
                case eShape.TriangleBottom:
                    //3 points.
                    verts = new ColoredVertex[3];

                    verts[vCnt++] = new ColoredVertex(aPosition.X,aPosition.Y+aSize.Height/2,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(aPosition.X-aSize.Width/2,aPosition.Y-aSize.Height/2,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(aPosition.X+aSize.Width/2,aPosition.Y-aSize.Height/2,color32,0,0,0);

                    break;

                // Uses the same 60-vertex, twenty-triangle layout as Plus. Differences: the
                // horizontal span is only two thirds of the width, the columns step by a fifteenth
                // of the width, and the darker half is narrowed by one unit at its outer edges.
                case eShape.ArrowCross:
                    //60 verts:
                    verts = new ColoredVertex[60];
                    float pXCross = aSize.Width/15;
                    float pYCross = aSize.Height/20;

                    // For size 150x100 at the origin: x1 = 50, x0 = -50, pXCross = 10, pYCross =
                    // 5. This gives xCross1 = 40, xCross2 = 30, xCross3 = -40, xCross4 = -30.
                    x1 = (aPosition.X+aSize.Width/3);
                    x0 = (aPosition.X-aSize.Width/3);
                    y1 = (aPosition.Y+aSize.Height/2);
                    y0 = y1-aSize.Height;

                    float xCross1 = x1-pXCross;
                    float xCross2 = x1-2*pXCross;
                    float xCross3 = x0+pXCross;
                    float xCross4 = x0+2*pXCross;

                    float yCross1 = y1-pYCross;
                    // The extra -1 puts yCross2 one unit beyond two steps. In the example it is 39
                    // rather than 40, which lowers the x1/x0 top corners of the face by one unit.
                    float yCross2 = y1-2*pYCross-1;
                    float yCross3 = y0+pYCross;
                    float yCross4 = y0+2*pYCross;
                    float yCross5 = y0+3*pYCross;
                    float yCross6 = y0+4*pYCross;
                    float yCross7 = y0+5*pYCross;

                    //1
                    verts[vCnt++] = new ColoredVertex(x1,yCross5,color32,0,0,0);
                    // Triangles 1 to 10 below fan across the face in the caller's colour, from the
                    // x1 edge through the inner columns to the x0 edge.
                    verts[vCnt++] = new ColoredVertex(x1,yCross2,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xCross1,yCross6,color32,0,0,0);
                    //2
                    verts[vCnt++] = new ColoredVertex(xCross1,yCross6,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(x1,yCross2,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xCross1,yCross1,color32,0,0,0);
                    //3
                    verts[vCnt++] = new ColoredVertex(xCross1,yCross6,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xCross1,yCross1,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xCross2,yCross7,color32,0,0,0);
                    //4
                    verts[vCnt++] = new ColoredVertex(xCross2,yCross7,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xCross1,yCross1,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xCross2,y1,color32,0,0,0);
                    //5
                    verts[vCnt++] = new ColoredVertex(xCross2,yCross7,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xCross2,y1,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xCross4,yCross7,color32,0,0,0);
                    //6
                    verts[vCnt++] = new ColoredVertex(xCross4,yCross7,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xCross2,y1,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xCross4,y1,color32,0,0,0);
                    //7
                    verts[vCnt++] = new ColoredVertex(xCross4,yCross7,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xCross4,y1,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xCross3,yCross6,color32,0,0,0);
                    //8
                    verts[vCnt++] = new ColoredVertex(xCross3,yCross6,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xCross4,y1,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xCross3,yCross1,color32,0,0,0);
                    //9
                    verts[vCnt++] = new ColoredVertex(xCross3,yCross6,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xCross3,yCross1,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(x0,yCross5,color32,0,0,0);
                    //10
                    verts[vCnt++] = new ColoredVertex(x0,yCross5,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(xCross3,yCross1,color32,0,0,0);
                    verts[vCnt++] = new ColoredVertex(x0,yCross2,color32,0,0,0);


                        //Now - a 3D change. darker side from the side.
                        color32 = (new ColorRD((byte)255,(byte)(3*color.R/4),(byte)(3*color.G/4),(byte)(3*color.B/4))).ToInt32();
                        // The xCross values were already computed from the original edges, so this
                        // moves only the darker vertices that use x1 or x0 directly. In the
                        // example these move from 50 and -50 to 49 and -49.
                        x1--;x0++;

                        verts[vCnt++] = new ColoredVertex(xCross1,yCross6,color32,0,0,0);
                        verts[vCnt++] = new ColoredVertex(xCross2,yCross7,color32,0,0,0);
                        verts[vCnt++] = new ColoredVertex(xCross4,yCross7,color32,0,0,0);

                        verts[vCnt++] = new ColoredVertex(xCross1,yCross6,color32,0,0,0);
                        verts[vCnt++] = new ColoredVertex(xCross4,yCross7,color32,0,0,0);
                        verts[vCnt++] = new ColoredVertex(xCross3,yCross6,color32,0,0,0);

                        // These are the darker triangles that use the shifted x1 and x0 edges at
                        // yCross5, and below at yCross4.
                        verts[vCnt++] = new ColoredVertex(x1,yCross5,color32,0,0,0);
                        verts[vCnt++] = new ColoredVertex(xCross1,yCross6,color32,0,0,0);
                        verts[vCnt++] = new ColoredVertex(xCross3,yCross6,color32,0,0,0);

                        verts[vCnt++] = new ColoredVertex(x1,yCross5,color32,0,0,0);
                        verts[vCnt++] = new ColoredVertex(xCross3,yCross6,color32,0,0,0);
                        verts[vCnt++] = new ColoredVertex(x0,yCross5,color32,0,0,0);

                        verts[vCnt++] = new ColoredVertex(x1,yCross4,color32,0,0,0);
                        verts[vCnt++] = new ColoredVertex(x1,yCross5,color32,0,0,0);
                        verts[vCnt++] = new ColoredVertex(x0,yCross5,color32,0,0,0);

                        verts[vCnt++] = new ColoredVertex(x1,yCross4,color32,0,0,0);
                        verts[vCnt++] = new ColoredVertex(x0,yCross5,color32,0,0,0);
                        verts[vCnt++] = new ColoredVertex(x0,yCross4,color32,0,0,0);

                        verts[vCnt++] = new ColoredVertex(x1,yCross4,color32,0,0,0);
                        verts[vCnt++] = new ColoredVertex(x0,yCross4,color32,0,0,0);
                        verts[vCnt++] = new ColoredVertex(xCross1,yCross3,color32,0,0,0);

                        verts[vCnt++] = new ColoredVertex(xCross1,yCross3,color32,0,0,0);
                        verts[vCnt++] = new ColoredVertex(x0,yCross4,color32,0,0,0);
                        verts[vCnt++] = new ColoredVertex(xCross3,yCross3,color32,0,0,0);

                        // The last two darker triangles reach y0 through the inner columns only,
                        // so the shift above does not affect them.
                        verts[vCnt++] = new ColoredVertex(xCross1,yCross3,color32,0,0,0);
                        verts[vCnt++] = new ColoredVertex(xCross3,yCross3,color32,0,0,0);
                        verts[vCnt++] = new ColoredVertex(xCross2,y0,color32,0,0,0);

                        verts[vCnt++] = new ColoredVertex(xCross2,y0,color32,0,0,0);
                        verts[vCnt++] = new ColoredVertex(xCross3,yCross3,color32,0,0,0);
                        verts[vCnt++] = new ColoredVertex(xCross4,y0,color32,0,0,0);

                    break;

                case eShape.RoundedRectangleWithSpike:
                    // Also helper-built into segm. The bottom sides and a downward spike
                    // orientation are selected, and the topology stays as set before the switch.
                    segm = CreateRoundedRectangleWithSpike(aPosition, null, true, aSize.Width, aSize.Height, 0, 0, color32, color32, eRoundedRectSides.Bottom, eSpikeOrientation.Down);
                    break;
            }

            // Both properties are always assigned, so a rounded-rectangle shape has a null
            // VertexBuffer and a hand-built shape has a null ScreenVertexBuffer.
            rVal.VertexBuffer = verts;
            rVal.ScreenVertexBuffer = segm;
            // This path sets no VertexCount, VertexSize or ActiveBuffer itself, unlike CreateBox
            // and CreatePolygon. This call is made only after both buffers have been assigned.
            rVal.UpdateVertexInfo();
            // rVal is passed by ref, so the reference returned below is whatever the call leaves
            // in it.
            RenderSimpleObject(ref rVal, false);

            return rVal;
        }


        /// <summary>
        /// Builds a box whose six faces are inset by shadowDist. The faces are joined by twelve
        /// bevel strips of two triangles each and closed by eight corner triangles, giving 12 + 24
        /// + 8 = 44 triangles in one colour.
        /// </summary>
        public override IRenderingObject CreateBeveledBox
        (
            float width,
            float height,
            float depth,
            float shadowDist,
            SharpDX.Vector3 position,
            ColorRD color
        )
        {
            // A negative bevel is treated as no bevel, which makes every inset coordinate equal
            // its outer one.
            if (shadowDist < 0) shadowDist = 0;
            float X0 = position.X - width / 2;
            float X1 = position.X + width / 2;
            float Y0 = position.Y - height / 2;
            float Y1 = position.Y + height / 2;
            float Z0 = position.Z - depth / 2;
            float Z1 = position.Z + depth / 2;

            // The bevel is capped at half the smallest dimension so opposite insets cannot cross.
            // For width 10, height 4, depth 6 and shadowDist 3, the height cap lowers it to 2, and
            // the Y inset range collapses to a single value.
            if ((X1 - X0) / 2 < shadowDist) shadowDist = (X1 - X0) / 2;
            if ((Y1 - Y0) / 2 < shadowDist) shadowDist = (Y1 - Y0) / 2;
            if ((Z1 - Z0) / 2 < shadowDist) shadowDist = (Z1 - Z0) / 2;

            // Each face lies on its outer plane but spans only the inset range of the other two
            // axes. For example, the bottom face sits at Y0 and covers X0S..X1S by Z0S..Z1S.
            float X0S = X0 + shadowDist;
            float X1S = X1 - shadowDist;
            float Y0S = Y0 + shadowDist;
            float Y1S = Y1 - shadowDist;
            float Z0S = Z0 + shadowDist;
            float Z1S = Z1 - shadowDist;

            int C = color.ToInt32();

            // 44 triangles of 3 vertices give 132 entries. The blocks below write exactly that
            // many, so rCount ends at 132.
            int vertexCount = 44 * 3;

            int rCount = 0;
            MeshVertex[] shadow = new MeshVertex[vertexCount];
            
            // Bottom face: two triangles on the plane Y0 over the inset X/Z rectangle.
            shadow[rCount++] = new MeshVertex(X1S, Y0, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y0, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y0, Z0S, ref C);

            shadow[rCount++] = new MeshVertex(X0S, Y0, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y0, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y0, Z1S, ref C);

            // These four bottom-corner triangles each join the ends of three bevel strips. For
            // example, the first joins (X0S,Y0,Z1S), (X0S,Y0S,Z1) and (X0,Y0S,Z1S).
            shadow[rCount++] = new MeshVertex(X0S, Y0, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y0S, Z1, ref C);
            shadow[rCount++] = new MeshVertex(X0, Y0S, Z1S, ref C);

            shadow[rCount++] = new MeshVertex(X1S, Y0, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X1, Y0S, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y0S, Z1, ref C);

            shadow[rCount++] = new MeshVertex(X1S, Y0, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y0S, Z0, ref C);
            shadow[rCount++] = new MeshVertex(X1, Y0S, Z0S, ref C);

            shadow[rCount++] = new MeshVertex(X0S, Y0, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X0, Y0S, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y0S, Z0, ref C);

            // These eight triangles are the bevel strips along the four bottom edges. Each links
            // an edge of the bottom face to the lower edge of a side face.
            shadow[rCount++] = new MeshVertex(X0, Y0S, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y0, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X0, Y0S, Z1S, ref C);

            shadow[rCount++] = new MeshVertex(X0S, Y0, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X0, Y0S, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y0, Z0S, ref C);

            shadow[rCount++] = new MeshVertex(X0S, Y0S, Z1, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y0, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y0S, Z1, ref C);

            shadow[rCount++] = new MeshVertex(X1S, Y0, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y0S, Z1, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y0, Z1S, ref C);

            shadow[rCount++] = new MeshVertex(X1, Y0S, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y0, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X1, Y0S, Z0S, ref C);

            shadow[rCount++] = new MeshVertex(X1S, Y0, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X1, Y0S, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y0, Z1S, ref C);

            shadow[rCount++] = new MeshVertex(X1S, Y0S, Z0, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y0, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y0S, Z0, ref C);

            shadow[rCount++] = new MeshVertex(X0S, Y0, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y0S, Z0, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y0, Z0S, ref C);

            // These eight triangles are the side faces at X0, Z1, X1 and Z0 in that order. Each is
            // two triangles spanning Y0S..Y1S.
            shadow[rCount++] = new MeshVertex(X0, Y1S, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X0, Y1S, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X0, Y0S, Z1S, ref C);

            shadow[rCount++] = new MeshVertex(X0, Y0S, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X0, Y0S, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X0, Y1S, Z0S, ref C);

            shadow[rCount++] = new MeshVertex(X1S, Y1S, Z1, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y1S, Z1, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y0S, Z1, ref C);

            shadow[rCount++] = new MeshVertex(X0S, Y0S, Z1, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y0S, Z1, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y1S, Z1, ref C);

            shadow[rCount++] = new MeshVertex(X1, Y1S, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X1, Y1S, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X1, Y0S, Z0S, ref C);

            shadow[rCount++] = new MeshVertex(X1, Y0S, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X1, Y0S, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X1, Y1S, Z1S, ref C);

            shadow[rCount++] = new MeshVertex(X0S, Y1S, Z0, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y1S, Z0, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y0S, Z0, ref C);

            shadow[rCount++] = new MeshVertex(X1S, Y0S, Z0, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y0S, Z0, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y1S, Z0, ref C);

            // These eight triangles are the bevel strips along the four vertical edges. Each joins
            // two adjacent side faces.
            shadow[rCount++] = new MeshVertex(X0, Y1S, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y1S, Z0, ref C);
            shadow[rCount++] = new MeshVertex(X0, Y0S, Z0S, ref C);

            shadow[rCount++] = new MeshVertex(X0S, Y0S, Z0, ref C);
            shadow[rCount++] = new MeshVertex(X0, Y0S, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y1S, Z0, ref C);

            shadow[rCount++] = new MeshVertex(X0S, Y1S, Z1, ref C);
            shadow[rCount++] = new MeshVertex(X0, Y1S, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y0S, Z1, ref C);

            shadow[rCount++] = new MeshVertex(X0, Y0S, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y0S, Z1, ref C);
            shadow[rCount++] = new MeshVertex(X0, Y1S, Z1S, ref C);

            shadow[rCount++] = new MeshVertex(X1, Y1S, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y1S, Z1, ref C);
            shadow[rCount++] = new MeshVertex(X1, Y0S, Z1S, ref C);

            shadow[rCount++] = new MeshVertex(X1S, Y0S, Z1, ref C);
            shadow[rCount++] = new MeshVertex(X1, Y0S, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y1S, Z1, ref C);

            shadow[rCount++] = new MeshVertex(X1S, Y1S, Z0, ref C);
            shadow[rCount++] = new MeshVertex(X1, Y1S, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y0S, Z0, ref C);

            shadow[rCount++] = new MeshVertex(X1, Y0S, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y0S, Z0, ref C);
            shadow[rCount++] = new MeshVertex(X1, Y1S, Z0S, ref C);

            // These four top-corner triangles mirror the bottom ones at Y1.
            shadow[rCount++] = new MeshVertex(X1S, Y1, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y1S, Z1, ref C);
            shadow[rCount++] = new MeshVertex(X1, Y1S, Z1S, ref C);

            shadow[rCount++] = new MeshVertex(X1S, Y1, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X1, Y1S, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y1S, Z0, ref C);

            shadow[rCount++] = new MeshVertex(X0S, Y1, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y1S, Z0, ref C);
            shadow[rCount++] = new MeshVertex(X0, Y1S, Z0S, ref C);

            shadow[rCount++] = new MeshVertex(X0S, Y1, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X0, Y1S, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y1S, Z1, ref C);

            // These eight triangles are the bevel strips along the four top edges, mirroring the
            // bottom strips.
            shadow[rCount++] = new MeshVertex(X1S, Y1, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y1, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X1, Y1S, Z0S, ref C);

            shadow[rCount++] = new MeshVertex(X1, Y1S, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X1, Y1S, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y1, Z1S, ref C);

            shadow[rCount++] = new MeshVertex(X0S, Y1, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y1, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y1S, Z0, ref C);

            shadow[rCount++] = new MeshVertex(X1S, Y1S, Z0, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y1S, Z0, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y1, Z0S, ref C);

            shadow[rCount++] = new MeshVertex(X0, Y1S, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X0, Y1S, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y1, Z0S, ref C);

            shadow[rCount++] = new MeshVertex(X0S, Y1, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y1, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X0, Y1S, Z1S, ref C);

            shadow[rCount++] = new MeshVertex(X0S, Y1S, Z1, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y1S, Z1, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y1, Z1S, ref C);

            shadow[rCount++] = new MeshVertex(X1S, Y1, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y1, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y1S, Z1, ref C);

            // Top face: two triangles on the plane Y1 over the inset X/Z rectangle.
            shadow[rCount++] = new MeshVertex(X0S, Y1, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y1, Z1S, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y1, Z0S, ref C);

            shadow[rCount++] = new MeshVertex(X1S, Y1, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X0S, Y1, Z0S, ref C);
            shadow[rCount++] = new MeshVertex(X1S, Y1, Z1S, ref C);

            RenderingObject rVal = new RenderingObject(this);
            rVal.Topology = PrimitiveTopology.TriangleList;
            rVal.MeshVertexBuffer = shadow;
            rVal.VertexCount = rCount;
            // 28 is the per-vertex size this file uses for MeshVertex buffers. CreatePolygon uses
            // 12 for ScreenVertex.
            rVal.VertexSize = 28;
            rVal.ActiveBuffer = RenderingObject.Buffers.MeshVertexBuffer;
            // Called after every position has been written. The last argument is true because the
            // topology was set to TriangleList just above.
            ComputeNormals<MeshVertex>(rVal.MeshVertexBuffer, true, rVal.Topology == PrimitiveTopology.TriangleList);

            return rVal;
        }

        /// <summary>
        /// Builds a plain box as twelve triangles (two per face) in one colour, centred on
        /// position. Unlike CreateShape and CreatePolygon, the result is returned without passing
        /// through RenderSimpleObject.
        /// </summary>
        public override IRenderingObject CreateBox
        (
            float width,
            float height,
            float depth,
            SharpDX.Vector3 position,
            ColorRD color
        )
        {
            RenderingObject rVal = new RenderingObject(this);

            rVal.Topology = PrimitiveTopology.TriangleList;
            
            int vertexCount = 12 * 3;
            MeshVertex[] verts = new MeshVertex[vertexCount];

            int color32 = color.ToInt32();
            // The colour is set on every element first because the positions below are assigned
            // field by field, not through a constructor.
            for (int i = 0; i < vertexCount; i++)
            {
                verts[i].Color = color32;
            }

            // a to d lie on the near plane (Z - depth/2) and e to h on the far plane. a, b, e and
            // f are on the low Y side. For width 2, height 4 and depth 6 at the origin, a =
            // (-1,-2,-3) and g = (1,2,3).
            Vector3 a, b, c, d, e, f, g, h;
            a = new Vector3(position.X - width / 2, position.Y - height / 2, position.Z - depth / 2);
            b = new Vector3(position.X + width / 2, position.Y - height / 2, position.Z - depth / 2);
            c = new Vector3(position.X + width / 2, position.Y + height / 2, position.Z - depth / 2);
            d = new Vector3(position.X - width / 2, position.Y + height / 2, position.Z - depth / 2);
            e = new Vector3(position.X - width / 2, position.Y - height / 2, position.Z + depth / 2);
            f = new Vector3(position.X + width / 2, position.Y - height / 2, position.Z + depth / 2);
            g = new Vector3(position.X + width / 2, position.Y + height / 2, position.Z + depth / 2);
            h = new Vector3(position.X - width / 2, position.Y + height / 2, position.Z + depth / 2);

            int v = 0;

            // Faces in pairs of rows: near Z (a b c d), far Z (e f g h), low X (a d e h), high X
            // (b c f g), low Y (a b e f), high Y (c d g h).
            verts[v++].Position = a; verts[v++].Position = d; verts[v++].Position = b;
            verts[v++].Position = d; verts[v++].Position = c; verts[v++].Position = b;
            verts[v++].Position = f; verts[v++].Position = g; verts[v++].Position = e;
            verts[v++].Position = g; verts[v++].Position = h; verts[v++].Position = e;
            verts[v++].Position = e; verts[v++].Position = h; verts[v++].Position = a;
            verts[v++].Position = h; verts[v++].Position = d; verts[v++].Position = a;
            verts[v++].Position = c; verts[v++].Position = g; verts[v++].Position = f;
            verts[v++].Position = f; verts[v++].Position = b; verts[v++].Position = c;
            verts[v++].Position = a; verts[v++].Position = f; verts[v++].Position = e;
            verts[v++].Position = f; verts[v++].Position = a; verts[v++].Position = b;
            verts[v++].Position = d; verts[v++].Position = h; verts[v++].Position = c;
            verts[v++].Position = h; verts[v++].Position = g; verts[v++].Position = c;

            // Normals are computed before the buffer is assigned, over the same array that is
            // assigned next.
            ComputeNormals<MeshVertex>(verts, true, rVal.Topology == PrimitiveTopology.TriangleList);
            
            rVal.MeshVertexBuffer = verts;
            // v is 36 here, equal to vertexCount.
            rVal.VertexCount = v;
            rVal.VertexSize = 28;

            rVal.ActiveBuffer = RenderingObject.Buffers.MeshVertexBuffer;

            return rVal;
        }

        /// <summary>
        /// Builds a flat triangle fan from pt0 to each consecutive pair in pt. For points p0..pn
        /// this gives triangles (pt0, p[i], p[i+1]). No triangle joins the last point back to the
        /// first. For example, pt0 (0,0) with pt [(1,0),(1,1),(0,1)] yields (0,0)(1,0)(1,1) and
        /// (0,0)(1,1)(0,1).
        /// </summary>
        public override IRenderingObject CreatePolygon
        (
            PointFloat pt0,
            PointFloat[] pt,
            ColorRD color,
            bool order
        )
        {
            RenderingObject rVal = new RenderingObject(this);
            // A null pt throws at .Length. With zero or one point the loops below do not run.
            int cnt = pt.Length;
            ScreenVertex[] verts = new ScreenVertex[cnt*3];

            rVal.Topology = PrimitiveTopology.TriangleList;
            int color32 = color.ToInt32();
            // order selects the winding. The false branch swaps the two outer vertices of every
            // triangle, reversing the direction in which each one is wound.
            if (order)
            {
                for (int i = 0; i < cnt - 1; i++)
                {
                    verts[i * 3] = new ScreenVertex(pt0.X, pt0.Y, color32);
                    verts[i * 3 + 1] = new ScreenVertex(pt[i].X, pt[i].Y, color32);
                    verts[i * 3 + 2] = new ScreenVertex(pt[i + 1].X, pt[i + 1].Y, color32);
                }
            }
            else
            {
                for (int i = 0; i < cnt - 1; i++)
                {
                    verts[i * 3] = new ScreenVertex(pt0.X, pt0.Y, color32);
                    verts[i * 3 + 1] = new ScreenVertex(pt[i + 1].X, pt[i + 1].Y, color32);
                    verts[i * 3 + 2] = new ScreenVertex(pt[i].X, pt[i].Y, color32);
                }
            }

            rVal.ScreenVertexBuffer = verts;
            // The count is taken from the array length rather than from the number of triangles
            // written.
            rVal.VertexCount = verts.Length;
            // 12 is the per-vertex size this file uses for ScreenVertex.
            rVal.VertexSize = 12;
            rVal.ActiveBuffer = RenderingObject.Buffers.ScreenVertexBuffer;

            // rVal is passed by ref, so the reference returned below is whatever the call leaves
            // in it.
            RenderSimpleObject(ref rVal, false);

            return rVal;
        }
        #endregion
        #endregion
    }
}
