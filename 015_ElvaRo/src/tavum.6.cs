/*
 * Builds GPU-ready geometry objects (Gfx) from chart and scene shapes: copies of an existing Gfx
 * with new 3D points, filled 3D polygons with an optional transparent fill copy, pyramids, flat
 * gradient or solid rectangles, candle bodies, textured quads clipped to the drawing margins, and
 * bars with optional inner side walls. Most builders follow the same pattern: reuse the Gfx passed
 * by ref or create a new one, fill one vertex array (CustomV20, CustomV24 or CustomV28), and set
 * the topology rbfkj, vertex count rbfkk, the value rbfkm paired with that vertex type (12, 24 or
 * 28), and the selector rbfjn. The 2D builders then hand the Gfx to rbery(ref gfx, false). The 3D
 * builders rbqzk and rbqzh instead pass their vertex array through rbgbt.
 */
using System;
using SharpDX.Direct3D11;
using SharpDX;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;
using System.Collections.Concurrent;
using static ElvaRo.Static;
using SharpDX.Mathematics.Interop;


internal
partial class
tavum : ElvaRo.RenderingEngine.RenderingEngineBase, ElvaRo.RenderingEngine.AbstractDataObjectFactory
{
    /// <summary>
    /// Rebuilds the Gfx in gfxRef from the Gfx given as source, keeping the source's vertex setup
    /// but replacing its point list with the given points. When source is not a Gfx, nothing is
    /// changed and gfxRef is left as it was. When gfxRef holds no Gfx, a new one is created and
    /// written back through the ref, so the caller always ends up holding the object that was
    /// filled.
    /// </summary>
    public override void rbrfi(ref ElvaRo.RenderingEngine.AbstractGfx gfxRef, ElvaRo.RenderingDefinitions.PointFloat3DWithIndex[] points, object source, ElvaRo.RenderingDefinitions.ColorRD color, bool firstFlag, bool secondFlag)
    {
        if (source is Gfx)
        {
            Gfx sourceGfx = source as Gfx;
            Gfx gfx = gfxRef as Gfx;
            if (gfx == null)
            {
                gfx = new Gfx(this);
                gfxRef = gfx;
            }
            else
            {
                // An existing Gfx is first reset with rbrfh and has its rbfke released through
                // rbhzt, before any field is overwritten with the source's values.
                gfx.rbrfh();
                ElvaRo.RenderingEngine.RenderingEngineBase.rbhzt(ref gfx.rbfke);
            }
            // These assignments copy references for array fields such as rbfju, so afterwards the
            // target and the source share the same vertex arrays rather than separate copies.
            gfx.rbfjn = sourceGfx.rbfjn;
            gfx.rbfka = sourceGfx.rbfka;
            gfx.rbeki = sourceGfx.rbeki;
            gfx.rbfkj = sourceGfx.rbfkj;
            gfx.rbfjt = sourceGfx.rbfjt;
            gfx.rbfju = sourceGfx.rbfju;
            gfx.rbfkk = sourceGfx.rbfkk;
            gfx.rbfkm = sourceGfx.rbfkm;
            gfx.rbiaf = true;
            gfx.rbiah = true;

            // A fresh array is allocated on every call. Each parallel iteration writes only its
            // own slot i, so the loop, run with the options in rbegm, needs no locking.
            gfx.rbekx = new SharpDX.Vector3[points.Length];
            System.Threading.Tasks.Parallel.For(0, points.Length, rbegm, i =>
            {
                gfx.rbekx[i] = points[i].rbhce;
            });

            // rbgar, rbgbf and rbery run in this order on the rebuilt object. The point count in
            // rbfkl and the value 12 in rbfkn are written only after all three have returned.
            rbgar(gfx);

            rbgbf(ref gfx);

            rbery(ref gfx, false);

            gfx.rbfkl = points.Length;
            gfx.rbfkn = 12;
        }
    }

    /// <summary>
    /// Builds a triangle-list Gfx from 3D points, where every three consecutive points form one
    /// triangle, all in the single packed color. When the alpha of the style's color is below 255,
    /// a second Gfx is returned through fillGfx. Otherwise fillGfx is null.
    /// </summary>
    public override ElvaRo.RenderingEngine.AbstractGfx rbqzk(ElvaRo.RenderingDefinitions.PointDouble3D[] points, int color, ElvaRo.RenderingEngine.RenderingEngineBase.jjbmh style, out ElvaRo.RenderingEngine.AbstractGfx fillGfx)
    {
        Gfx gfx = new Gfx(this);
        gfx.rbfkj = SharpDX.Direct3D.PrimitiveTopology.TriangleList;

        int iTotalPointsCount = points.Length;
        // One CustomV28 is allocated per input point. The count goes into rbfkk and 28 into rbfkm,
        // matching the CustomV28 array selected through rbfjn.
        gfx.rbfju = new CustomV28[iTotalPointsCount];
        gfx.rbfkk = iTotalPointsCount;
        gfx.rbfkm = 28;

        gfx.rbfjn = Gfx.ppejf.rbfju;

        // Each parallel iteration narrows one point's doubles to floats and writes only its own
        // element.
        Parallel.For(0, iTotalPointsCount, rbegm, i =>
        {
            gfx.rbfju[i].rbejn = (float)points[i].X;
            gfx.rbfju[i].rbejo = (float)points[i].Y;
            gfx.rbfju[i].rbejp = (float)points[i].Z;
            gfx.rbfju[i].Color = color;
        });

        // The third argument evaluates to true here because the topology was set to TriangleList
        // just above.
        rbgbt(gfx.rbfju, true, gfx.rbfkj == SharpDX.Direct3D.PrimitiveTopology.TriangleList);

        // Transparency is decided by the alpha of style.rbgzr, not by the int color written into
        // the vertices.
        if (style.rbgzr.A < 255)
        {
            // Create an additional "Fill gfx", if the color has transparency
            Gfx gfxFill = new Gfx(this);
            gfxFill.rbfkj = gfx.rbfkj;
            gfxFill.rbfju = new CustomV28[iTotalPointsCount];

            // Reuse the vertex data from the original gfx.
            System.Array.Copy(gfx.rbfju, gfxFill.rbfju, iTotalPointsCount);

            // CustomV28 elements are plain struct values, so Array.Copy duplicates them and rbeua
            // changes only the fill copy, leaving gfx.rbfju untouched. Unlike gfx, the fill copy
            // is not passed through rbgbt.
            rbeua(ref gfxFill.rbfju);

            gfxFill.rbfkk = iTotalPointsCount;
            gfxFill.rbfkm = 28;

            gfxFill.rbfjn = Gfx.ppejf.rbfju;
            fillGfx = gfxFill;
        }
        else
            fillGfx = null;

        return gfx;
    }

    /// <summary>
    /// Builds an 18-vertex triangle list for a square-based pyramid inside the box of the given
    /// size around center. Two triangles cover the base, and four triangles join the base edges to
    /// an apex above the middle of the box.
    /// </summary>
    public override ElvaRo.RenderingEngine.AbstractGfx rbqzh(float width, float height, float depth, SharpDX.Vector3 center, ElvaRo.RenderingDefinitions.ColorRD color, bool pointUp)
    {
        int clrColor = color.rbhbh();

        // Box bounds are half extents around center. For width 2, height 4, depth 2 and center
        // (0,0,0), X runs from -1 to 1, Z from -1 to 1, YUpperFace is -2 and YLowerFace is 2.
        float XLeftFace = center.X - (width / 2.0f);
        float XRightFace = center.X + (width / 2.0f);
        float YUpperFace = center.Y - (height / 2.0f);
        float YLowerFace = center.Y + (height / 2.0f);
        float ZFrontFace = center.Z - (depth / 2.0f);
        float ZBackFace = center.Z + (depth / 2.0f);

        float X = center.X;
        float Z = center.Z;

        // Six triangles of three vertices each. count2 always ends at 18, so the array is exactly
        // filled.
        int count = 6 * 3;

        CustomV28[] vertices = new CustomV28[count];
        int count2 = 0;

        // With pointUp the base lies at YLowerFace (the larger Y) and the apex at YUpperFace.
        // Using the example above, the apex is at (0,-2,0) and the base at y = 2.
        if (pointUp)
        {
            vertices[count2++] = new CustomV28(XLeftFace, YLowerFace, ZBackFace, ref clrColor);
            vertices[count2++] = new CustomV28(XRightFace, YLowerFace, ZBackFace, ref clrColor);
            vertices[count2++] = new CustomV28(XLeftFace, YLowerFace, ZFrontFace, ref clrColor);

            vertices[count2++] = new CustomV28(XRightFace, YLowerFace, ZFrontFace, ref clrColor);
            vertices[count2++] = new CustomV28(XLeftFace, YLowerFace, ZFrontFace, ref clrColor);
            vertices[count2++] = new CustomV28(XRightFace, YLowerFace, ZBackFace, ref clrColor);

            // Each side triangle starts at the apex (X, YUpperFace, Z) and continues along one
            // base edge.
            vertices[count2++] = new CustomV28(X, YUpperFace, Z, ref clrColor);
            vertices[count2++] = new CustomV28(XRightFace, YLowerFace, ZFrontFace, ref clrColor);
            vertices[count2++] = new CustomV28(XRightFace, YLowerFace, ZBackFace, ref clrColor);

            vertices[count2++] = new CustomV28(X, YUpperFace, Z, ref clrColor);
            vertices[count2++] = new CustomV28(XLeftFace, YLowerFace, ZFrontFace, ref clrColor);
            vertices[count2++] = new CustomV28(XRightFace, YLowerFace, ZFrontFace, ref clrColor);

            vertices[count2++] = new CustomV28(X, YUpperFace, Z, ref clrColor);
            vertices[count2++] = new CustomV28(XLeftFace, YLowerFace, ZBackFace, ref clrColor);
            vertices[count2++] = new CustomV28(XLeftFace, YLowerFace, ZFrontFace, ref clrColor);

            vertices[count2++] = new CustomV28(X, YUpperFace, Z, ref clrColor);
            vertices[count2++] = new CustomV28(XRightFace, YLowerFace, ZBackFace, ref clrColor);
            vertices[count2++] = new CustomV28(XLeftFace, YLowerFace, ZBackFace, ref clrColor);
        }
        else
        {
            // Mirrored case: the base lies at YUpperFace and the apex points toward YLowerFace at
            // the center X and Z.
            vertices[count2++] = new CustomV28(XLeftFace, YUpperFace, ZFrontFace, ref clrColor);
            vertices[count2++] = new CustomV28(XRightFace, YUpperFace, ZFrontFace, ref clrColor);
            vertices[count2++] = new CustomV28(XLeftFace, YUpperFace, ZBackFace, ref clrColor);

            vertices[count2++] = new CustomV28(XRightFace, YUpperFace, ZBackFace, ref clrColor);
            vertices[count2++] = new CustomV28(XLeftFace, YUpperFace, ZBackFace, ref clrColor);
            vertices[count2++] = new CustomV28(XRightFace, YUpperFace, ZFrontFace, ref clrColor);

            vertices[count2++] = new CustomV28(X, YLowerFace, Z, ref clrColor);
            vertices[count2++] = new CustomV28(XRightFace, YUpperFace, ZBackFace, ref clrColor);
            vertices[count2++] = new CustomV28(XRightFace, YUpperFace, ZFrontFace, ref clrColor);

            vertices[count2++] = new CustomV28(X, YLowerFace, Z, ref clrColor);
            vertices[count2++] = new CustomV28(XRightFace, YUpperFace, ZFrontFace, ref clrColor);
            vertices[count2++] = new CustomV28(XLeftFace, YUpperFace, ZFrontFace, ref clrColor);

            vertices[count2++] = new CustomV28(X, YLowerFace, Z, ref clrColor);
            vertices[count2++] = new CustomV28(XLeftFace, YUpperFace, ZFrontFace, ref clrColor);
            vertices[count2++] = new CustomV28(XLeftFace, YUpperFace, ZBackFace, ref clrColor);

            vertices[count2++] = new CustomV28(X, YLowerFace, Z, ref clrColor);
            vertices[count2++] = new CustomV28(XLeftFace, YUpperFace, ZBackFace, ref clrColor);
            vertices[count2++] = new CustomV28(XRightFace, YUpperFace, ZBackFace, ref clrColor);
        }
        
        Gfx berBar = new Gfx(this);
        berBar.rbfkj = SharpDX.Direct3D.PrimitiveTopology.TriangleList;

        berBar.rbfju = vertices;
        berBar.rbfkk = count2;
        berBar.rbfkm = 28;

        berBar.rbfjn = Gfx.ppejf.rbfju;

        // As in rbqzk, the vertices go through rbgbt and not through rbery.
        rbgbt(berBar.rbfju, true, berBar.rbfkj == SharpDX.Direct3D.PrimitiveTopology.TriangleList);
        return berBar;
    }

    /// <summary>
    /// Builds or rebuilds in gfxRef a rotated rectangle as two triangles. startColor is on one side
    /// edge and endColor on the other, giving a gradient across the width. origin chooses the pivot
    /// inside the rectangle, and the rectangle is rotated by angle degrees about that pivot placed
    /// at position.
    /// </summary>
    public override void rbhmq(ElvaRo.RenderingDefinitions.PointFloat origin, ElvaRo.RenderingDefinitions.PointFloat position, float width, float height, float angle, ElvaRo.RenderingDefinitions.ColorRD startColor, ElvaRo.RenderingDefinitions.ColorRD endColor, ref ElvaRo.RenderingEngine.AbstractGfx gfxRef)
    {
        Gfx gfx = gfxRef as Gfx;
        if (gfx == null)
        {
            gfx = new Gfx(this);
            gfxRef = gfx;
        }
        else
        {
            gfx.rbrfh();
        }

        // The angle is converted from degrees to radians for a rotation about Z.
        Matrix mtxRotation = Matrix.RotationZ(angle * (float)Math.PI / 180.0f);
        CustomV20[] vertices = new CustomV20[6];

        gfx.rbfkj = SharpDX.Direct3D.PrimitiveTopology.TriangleList;

        // These give the offset from the pivot to the rectangle's middle. With origin (0.5,0.5)
        // both are 0 and the corners sit at ±width/2 and ±height/2. With origin (0,0) fTx is 0,
        // fBx is width, fTy is -height and fBy is 0, so the pivot is a corner.
        float fWx = (0.5f - origin.X) * width;
        float fLy = (origin.Y - 0.5f) * height;

        float fTx = -width / 2f + fWx;
        float fTy = -height / 2f + fLy;

        float fBx = width / 2f + fWx;
        float fBy = height / 2f + fLy;

        Vector2 p = new Vector2(fTx, fTy);
        p = Vector2.TransformCoordinate(p, mtxRotation);

        // The rotated local Y is subtracted from position.Y, so positive local Y maps upward on a
        // target whose Y grows downward.
        vertices[0] = new CustomV20(position.X + p.X, position.Y - p.Y, startColor.rbhbh());
        p = new Vector2(fBx, fTy);
        p = Vector2.TransformCoordinate(p, mtxRotation);
        // Slots are filled out of order. The two triangles are (fTx,fTy),(fTx,fBy),(fBx,fTy) and
        // (fTx,fBy),(fBx,fBy),(fBx,fTy). The fTx corners carry startColor and the fBx corners
        // carry endColor.
        vertices[2] = new CustomV20(position.X + p.X, position.Y - p.Y, endColor.rbhbh());
        p = new Vector2(fTx, fBy);
        p = Vector2.TransformCoordinate(p, mtxRotation);
        vertices[1] = new CustomV20(position.X + p.X, position.Y - p.Y, startColor.rbhbh());

        // p still holds the rotated (fTx,fBy) corner here, so vertex 3 repeats vertex 1.
        vertices[3] = new CustomV20(position.X + p.X, position.Y - p.Y, startColor.rbhbh());
        p = new Vector2(fBx, fTy);
        p = Vector2.TransformCoordinate(p, mtxRotation);
        vertices[5] = new CustomV20(position.X + p.X, position.Y - p.Y, endColor.rbhbh());
        p = new Vector2(fBx, fBy);
        p = Vector2.TransformCoordinate(p, mtxRotation);
        vertices[4] = new CustomV20(position.X + p.X, position.Y - p.Y, endColor.rbhbh());

        gfx.rbfjr = vertices;
        gfx.rbfkk = vertices.Length;
        gfx.rbfkm = 12;

        gfx.rbfjn = Gfx.ppejf.rbfjr;

        rbery(ref gfx, false);
    }


    /// <summary>
    /// Fills a 4-vertex triangle strip for an axis-aligned rectangle with a two-color gradient.
    /// Quarter-turn angles are handled by swapping corner colors and, for 90 and 270, by turning
    /// the rectangle about its center.
    /// </summary>
    public override void rbhmq(ElvaRo.RenderingDefinitions.RectangleRD rect, double angle, ElvaRo.RenderingDefinitions.ColorRD startColor, ElvaRo.RenderingDefinitions.ColorRD endColor, ref ElvaRo.RenderingEngine.AbstractGfx gfxRef)
    {
        Gfx gfx = gfxRef as Gfx;
        if (gfx == null)
        {
            // A non-null gfxRef that is not a Gfx is passed to rbiae before being replaced with a
            // new Gfx.
            ElvaRo.RenderingEngine.AbstractGfx.rbiae(ref gfxRef);
            gfx = new Gfx(this);
            gfxRef = gfx;

            gfx.rbfjr = new CustomV20[4];
            gfx.rbfkk = 4;
            gfx.rbfkm = 12;

            gfx.rbfjn = Gfx.ppejf.rbfjr;
            gfx.rbfkj = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip;
        }
        else
        {
            // A reused Gfx keeps its vertex array when it already has four vertices, and only the
            // positions and colors are overwritten below. Otherwise a new four-element strip array
            // is installed.
            if (gfx.rbfkk != 4) 
            {
                gfx.rbfjr = new CustomV20[4];
                gfx.rbfkk = 4;
                gfx.rbfkm = 12;

                gfx.rbfjn = Gfx.ppejf.rbfjr;
                gfx.rbfkj = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip;
            }
            gfx.rbrfh();
        }

        // Convert arbitrary rotation angle to a canonical angle between -360 and 360 degrees (this method can return 0 and -0)
        angle %= 360;

        ElvaRo.RenderingDefinitions.ColorRD c10 = startColor;
        ElvaRo.RenderingDefinitions.ColorRD c11 = endColor;
        ElvaRo.RenderingDefinitions.ColorRD c00 = startColor;
        ElvaRo.RenderingDefinitions.ColorRD c01 = endColor;

        // Only the exact values 0, 90, 180, -180, 270 and -90 (after the remainder) change
        // anything. Any other angle leaves the default layout: startColor on the X edge, endColor
        // on the X + Width edge, and no rotation.
        if (angle != 0)
        {
            if (angle == 90)
            {
                //exchange color 90 degrees
                c10 = endColor;
                c11 = endColor;
                c00 = startColor;
                c01 = startColor;
                // The width and height are swapped around the same center. For X 0, Y 0, Width 4
                // and Height 2, the center is (2,1). The result is X 1, Y -1, Width 2, Height 4,
                // with the center still at (2,1).
                float tempCenterPositionX = rect.Left + rect.Width / 2.0f - rect.Height / 2.0f;
                float tempCenterPositionY = rect.Top - rect.Width / 2.0f + rect.Height / 2.0f;
                float tempWidth = rect.Width;
                rect.X = tempCenterPositionX;
                rect.Y = tempCenterPositionY;
                rect.Width = rect.Height;
                rect.Height = tempWidth;
            }
            else if (angle == 180 || angle == -180)
            {
                //exchange color  180 degrees
                c10 = endColor;
                // A 180 degree turn needs no reshaping. Swapping the colors puts endColor on the X
                // edge and startColor on the X + Width edge.
                c11 = startColor;
                c00 = endColor;
                c01 = startColor;
            }
            else if (angle == 270 || angle == -90)
            {
                //exchange color  270 degrees
                c10 = startColor;
                c11 = startColor;
                c00 = endColor;
                c01 = endColor;
                // The same center-preserving width and height swap as for 90 degrees, with the
                // colors reversed: startColor on the Y edge and endColor on the Y + Height edge.
                float tempCenterPositionX = rect.Left + rect.Width / 2.0f - rect.Height / 2.0f;
                float tempCenterPositionY = rect.Top - rect.Width / 2.0f + rect.Height / 2.0f;
                float tempWidth = rect.Width;
                rect.X = tempCenterPositionX;
                rect.Y = tempCenterPositionY;
                rect.Width = rect.Height;
                rect.Height = tempWidth;
            }
        }

        // Strip order is (X, Y+H), (X, Y), (X+W, Y+H), (X+W, Y), which gives two triangles
        // covering the rectangle. Only position and color fields are written.
        gfx.rbfjr[0].rbejo = rect.X;
        gfx.rbfjr[0].rbejp = rect.Y + rect.Height;
        gfx.rbfjr[0].Color = c00.rbhbh();
        gfx.rbfjr[1].rbejo = rect.X;
        gfx.rbfjr[1].rbejp = rect.Y;
        gfx.rbfjr[1].Color = c10.rbhbh();
        gfx.rbfjr[2].rbejo = rect.X + rect.Width;
        gfx.rbfjr[2].rbejp = rect.Y + rect.Height;
        gfx.rbfjr[2].Color = c01.rbhbh();
        gfx.rbfjr[3].rbejo = rect.X + rect.Width;
        gfx.rbfjr[3].rbejp = rect.Y;
        gfx.rbfjr[3].Color = c11.rbhbh();

        rbery(ref gfx, false);
    }

    /// <summary>
    /// Builds a new single-color rectangle strip rotated by any angle about the rectangle's own
    /// center, using the same corner order as the gradient strip above.
    /// </summary>
    public override ElvaRo.RenderingEngine.AbstractGfx rbrah(ElvaRo.RenderingDefinitions.RectangleRD rect, double angle, ElvaRo.RenderingDefinitions.ColorRD color)
    {
        Gfx gfx = new Gfx(this);

        CustomV20[] vertices = new CustomV20[4];
       
        gfx.rbfkj = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip;

        // Convert arbitrary rotation angle to a canonical angle between -360 and 360 degrees (this method can return 0 and -0)
        angle %= 360;

        // Convert rotation angle from degrees to radians
        double rotation = -angle / 180.0 * Math.PI;
        // The angle is negated before conversion, so the rotation turns opposite to the standard
        // math direction in these coordinates.
        float cosA = (float)Math.Cos(rotation);
        float sinA = (float)Math.Sin(rotation);

        // Calculate the location of the rectangle vertices after rotating
        float cX = rect.X + rect.Width / 2;
        float cY = rect.Y + rect.Height / 2;
        // Each corner is rotated about (cX,cY) by x' = cX + dx·cos − dy·sin and y' = cY + dx·sin +
        // dy·cos. For angle 90 (cos 0, sin −1), the corner (X,Y) with dx = −W/2 and dy = −H/2
        // moves to (cX − H/2, cY + W/2).
        float X1a = cX + (rect.X - cX) * cosA - (rect.Y - cY) * sinA;
        float Y1a = cY + (rect.X - cX) * sinA + (rect.Y - cY) * cosA;
        float X1b = cX + ((rect.X + rect.Width) - cX) * cosA - (rect.Y - cY) * sinA;
        float Y1b = cY + ((rect.X + rect.Width) - cX) * sinA + (rect.Y - cY) * cosA;
        float X2a = cX + (rect.X - cX) * cosA - ((rect.Y + rect.Height) - cY) * sinA;
        float Y2a = cY + (rect.X - cX) * sinA + ((rect.Y + rect.Height) - cY) * cosA;
        float X2b = cX + ((rect.X + rect.Width) - cX) * cosA - ((rect.Y + rect.Height) - cY) * sinA;
        float Y2b = cY + ((rect.X + rect.Width) - cX) * sinA + ((rect.Y + rect.Height) - cY) * cosA;

        // The slot order matches the strip layout (X, Y+H), (X, Y), (X+W, Y+H), (X+W, Y), applied
        // to the rotated corners.
        vertices[0] = new CustomV20(X2a, Y2a, color.rbhbh());
        vertices[1] = new CustomV20(X1a, Y1a, color.rbhbh());
        vertices[2] = new CustomV20(X2b, Y2b, color.rbhbh());
        vertices[3] = new CustomV20(X1b, Y1b, color.rbhbh());
        gfx.rbfjr = vertices;
        gfx.rbfkk = vertices.Length;
        gfx.rbfkm = 12;

        gfx.rbfjn = Gfx.ppejf.rbfjr;

        rbery(ref gfx, false);

        return gfx;
    }

    /// <summary>
    /// Builds a triangle list of candle bodies: one rectangle of two triangles for each
    /// coordinate's Range. The colors are picked by whether the close is above the open.
    /// </summary>
    public override ElvaRo.RenderingEngine.AbstractGfx rbqyr(ElvaRo.RenderingDefinitions.StockSeriesPointCoordinates[] coordinates, ElvaRo.RenderingDefinitions.ColorRD risingColor, ElvaRo.RenderingDefinitions.ColorRD risingColor2, ElvaRo.RenderingDefinitions.ColorRD fallingColor, ElvaRo.RenderingDefinitions.ColorRD fallingColor2, ElvaRo.RenderingDefinitions.StockSeriesColoringAssignment risingColoring, ElvaRo.RenderingDefinitions.StockSeriesColoringAssignment fallingColoring)
    {
        Gfx gfx = new Gfx(this);
        gfx.rbfkj = SharpDX.Direct3D.PrimitiveTopology.TriangleList;

        int iCoordCount = coordinates.Length;
        
        // Six vertices per coordinate. An empty input gives an empty array, but a Gfx is still
        // created, sent to rbery and returned.
        CustomV20[] vertices = new CustomV20[iCoordCount * 2 * 3];

        int vc = 0;

        int leftColor = 0;
        int rightColor = 0;

        float kf_X = 0;
        float kf_Y = 0;
        float kf_W = 0;
        float kf_H = 0;

        int nRisingColor = risingColor.rbhbh();
        int nRisingColor2 = risingColor2.rbhbh();
        int nFallingColor = fallingColor.rbhbh();
        int nFallingColor2 = fallingColor2.rbhbh();

        for (int i = 0; i < iCoordCount; i++)
        {
            ElvaRo.RenderingDefinitions.StockSeriesPointCoordinates c = coordinates[i];

            // Rising candles use risingColor on the X edge and risingColor2 on the X + Width edge.
            // Falling candles use the falling pair. When the matching coloring assignment is its
            // zero value, the right color repeats the left, so the body is one solid color.
            if (c.CloseAboveOpen)
            {
                leftColor = nRisingColor;
                rightColor = nRisingColor2;
                if (risingColoring == 0)
                    rightColor = leftColor;
            }
            else
            {
                leftColor = nFallingColor;
                rightColor = nFallingColor2;
                if (fallingColoring == 0)
                    rightColor = leftColor;
            }

            // The triangles are (X,Y),(X+W,Y),(X,Y+H) and (X+W,Y),(X+W,Y+H),(X,Y+H). The left
            // corners take leftColor and the right corners take rightColor.
            ElvaRo.RenderingDefinitions.RectangleRD rect = c.Range;
            kf_X = rect.X;
            kf_Y = rect.Y;
            kf_W = rect.Width;
            kf_H = rect.Height;

            vertices[vc].rbejo = kf_X;
            vertices[vc].rbejp = kf_Y;
            vertices[vc].Color = leftColor;
            vc++;
            vertices[vc].rbejo = kf_X + kf_W;
            vertices[vc].rbejp = kf_Y;
            vertices[vc].Color = rightColor;
            vc++;
            vertices[vc].rbejo = kf_X;
            vertices[vc].rbejp = kf_Y + kf_H;
            vertices[vc].Color = leftColor;
            vc++;
            vertices[vc].rbejo = kf_X + kf_W;
            vertices[vc].rbejp = kf_Y;
            vertices[vc].Color = rightColor;
            vc++;
            vertices[vc].rbejo = kf_X + kf_W;
            vertices[vc].rbejp = kf_Y + kf_H;
            vertices[vc].Color = rightColor;
            vc++;
            vertices[vc].rbejo = kf_X;
            vertices[vc].rbejp = kf_Y + kf_H;
            vertices[vc].Color = leftColor;
            vc++;
        }

        gfx.rbfjr = vertices;
        gfx.rbfkk = vertices.Length;
        gfx.rbfkm = 12;

        gfx.rbfjn = Gfx.ppejf.rbfjr;

        rbery(ref gfx, false);

        return gfx;
    }

    /// <summary>
    /// Builds or rebuilds a white, textured quad spanning x1..x2 and y1..y2. It is either fitted
    /// through rbifb or clipped to the area inside the back-buffer margins, with the texture
    /// coordinates cut in proportion so the visible part of the image stays in place.
    /// </summary>
    public override ElvaRo.RenderingEngine.AbstractGfx rbqyo(ref ElvaRo.RenderingEngine.AbstractGfx gfxRef, int textureIndex, float x1, float x2, float y1, float y2, bool mirrorX, bool uprightY, bool fitTexture = false)
    {
        Gfx gfx = gfxRef as Gfx;
        if (gfx == null)
        {
            gfx = new Gfx(this);
            gfx.rbeke = textureIndex;
            // A negative texture index means no texture. The index is stored, but rbhoj.rbhzq is
            // not called for it.
            if (0 <= textureIndex)
                rbhoj.rbhzq(textureIndex, 1);

            gfxRef = gfx;
        }
        else
        {
            gfx.rbrfh();
            // rbhoj is updated only when the index changes: rbhzt is called for the old index and
            // rbhzq for the new one, if that index is not negative.
            if (gfx.rbeke != textureIndex)
            {
                rbhoj.rbhzt(gfx.rbeke);
                gfx.rbeke = textureIndex;
                if (0 <= textureIndex)
                    rbhoj.rbhzq(textureIndex, 1);
            }
        }

        gfx.rbfkj = SharpDX.Direct3D.PrimitiveTopology.TriangleList;

        // Without a texture object, the texture coordinates run up to 1. Otherwise they run up to
        // the texture's rbiij and rbiik values.
        Texture texTexture = rbhoj.rbhzr(textureIndex) as Texture;
        CustomV24[] vertices = new CustomV24[6];

        int nColor = ElvaRo.RenderingDefinitions.ColorRD.White.rbhbh();
        float fCoordX = texTexture != null ? texTexture.rbiij : 1.0f;
        float fCoordY = texTexture != null ? texTexture.rbiik : 1.0f;

        float fCoordXFlip = 0;
        float fCoordYFlip = 0;

        float fCoordXTmp = fCoordX;
        float fCoordYTmp = fCoordY;

        float fWidth = (float)Math.Abs(x2 - x1);
        float fHeight = (float)Math.Abs(y2 - y1);

        // The corners are normalized so XL ≤ XR and YT ≤ YB, whatever order x1/x2 and y1/y2 were
        // given in.
        float XL = Math.Min(x1, x2);
        float XR = Math.Max(x1, x2);
        float YT = Math.Min(y1, y2);
        float YB = Math.Max(y1, y2);

        // The visible area runs from m_iMarginLeft to maxx and from m_iMarginTop to maxy.
        float maxx = m_iBackBufferW - m_iMarginRight;
        float maxy = m_iBackBufferH - m_iMarginBottom;

        if (fitTexture)
        {
            float tx_LT_X = 0;
            float tx_LT_Y = 0;

            float tx_RT_X = 1;
            float tx_RT_Y = 0;

            float tx_LB_X = 0;
            float tx_LB_Y = 1;

            float tx_RB_X = 1;
            float tx_RB_Y = 1;

            // rbifb may rewrite x1, x2, y1 and y2 through ref, and it supplies all eight corner
            // texture coordinates as out values, replacing the defaults set above.
            rbifb(ref x1, ref x2, ref y1, ref y2, mirrorX, uprightY, fCoordX, fCoordY, fCoordXFlip, fCoordYFlip, XL, XR, YT, YB, out tx_LT_X, out tx_LT_Y, out tx_RT_X, out tx_RT_Y, out tx_LB_X, out tx_LB_Y, out tx_RB_X, out tx_RB_Y);

            vertices[0] = new CustomV24(x1, y1, 0, 1, nColor, tx_LT_X, tx_LT_Y);
            vertices[1] = new CustomV24(x2, y1, 0, 1, nColor, tx_RT_X, tx_RT_Y);
            vertices[2] = new CustomV24(x2, y2, 0, 1, nColor, tx_RB_X, tx_RB_Y);

            vertices[3] = new CustomV24(x1, y1, 0, 1, nColor, tx_LT_X, tx_LT_Y);
            vertices[4] = new CustomV24(x2, y2, 0, 1, nColor, tx_RB_X, tx_RB_Y);
            vertices[5] = new CustomV24(x1, y2, 0, 1, nColor, tx_LB_X, tx_LB_Y);
        }
        else
        {
            // When the left side is clipped, the starting U moves in proportion. For XL −50, XR
            // 150 (width 200), margin 0 and a max U of 1, the starting U becomes 50/200 = 0.25 and
            // x1 becomes 0.
            if (XL < m_iMarginLeft)
            {
                fCoordXFlip = (m_iMarginLeft - XL) / fWidth * fCoordXTmp;
                x1 = m_iMarginLeft;
            }
            else
            {
                fCoordXFlip = 0;
                x1 = XL;
            }

            if (YT < m_iMarginTop)
            {
                fCoordYFlip = (m_iMarginTop - YT) / fHeight * fCoordYTmp;
                y1 = m_iMarginTop;
            }
            else
            {
                fCoordYFlip = 0;
                y1 = YT;
            }

            // When the right side is clipped, the ending U is cut in proportion. With maxx 100 in
            // the example above, the ending U is (100 + 50)/200 = 0.75 and x2 becomes 100, so U
            // runs from 0.25 to 0.75 over x from 0 to 100.
            if (XR < maxx)
            {
                // X right is fully visible
                fCoordX = fCoordXTmp;
                x2 = XR;
            }
            else
            {
                // X right is cut partially 
                fCoordX = (maxx - XL) / fWidth * fCoordXTmp;
                x2 = maxx;
            }

            if (YB < maxy)
            {
                // Y bottom is fully visible
                fCoordY = fCoordYTmp;
                y2 = YB;
            }
            else
            {
                // Y bottom is partially visible
                fCoordY = (maxy - YT) / fHeight * fCoordYTmp;
                y2 = maxy;
            }

            // Mirroring reflects both ends within the texture's range. In the example, 0.25..0.75
            // becomes 0.75..0.25. When uprightY is false, V is reflected the same way.
            if (mirrorX)
            {
                fCoordXFlip = fCoordXTmp - fCoordXFlip;
                fCoordX = fCoordXTmp - fCoordX;
            }
            if (!uprightY)
            {
                fCoordYFlip = fCoordYTmp - fCoordYFlip;
                fCoordY = fCoordYTmp - fCoordY;
            }

            // x2 < x1 occurs when the quad starts beyond maxx, since x1 keeps XL while x2 is
            // capped at maxx. The ends are swapped, and the U values are swapped with them so each
            // U stays with its screen edge.
            if (x2 < x1)
            {
                // flip X: swap left/right
                float tmp = x1;
                x1 = x2;
                x2 = tmp;

                vertices[0] = new CustomV24(x1, y1, 0, 1, nColor, fCoordX, fCoordYFlip);
                vertices[1] = new CustomV24(x2, y1, 0, 1, nColor, fCoordXFlip, fCoordYFlip);
                vertices[2] = new CustomV24(x2, y2, 0, 1, nColor, fCoordXFlip, fCoordY);

                vertices[3] = new CustomV24(x1, y1, 0, 1, nColor, fCoordX, fCoordYFlip);
                vertices[4] = new CustomV24(x2, y2, 0, 1, nColor, fCoordXFlip, fCoordY);
                vertices[5] = new CustomV24(x1, y2, 0, 1, nColor, fCoordX, fCoordY);
            }
            else
            {
                // The two triangles are (x1,y1),(x2,y1),(x2,y2) and (x1,y1),(x2,y2),(x1,y2), with
                // U from fCoordXFlip to fCoordX and V from fCoordYFlip to fCoordY.
                vertices[0] = new CustomV24(x1, y1, 0, 1, nColor, fCoordXFlip, fCoordYFlip);
                vertices[1] = new CustomV24(x2, y1, 0, 1, nColor, fCoordX, fCoordYFlip);
                vertices[2] = new CustomV24(x2, y2, 0, 1, nColor, fCoordX, fCoordY);

                vertices[3] = new CustomV24(x1, y1, 0, 1, nColor, fCoordXFlip, fCoordYFlip);
                vertices[4] = new CustomV24(x2, y2, 0, 1, nColor, fCoordX, fCoordY);
                vertices[5] = new CustomV24(x1, y2, 0, 1, nColor, fCoordXFlip, fCoordY);
            }
        }

        gfx.rbfjp = vertices;
        gfx.rbfkk = vertices.Length;
        gfx.rbfkm = 24;

        gfx.rbfjn = Gfx.ppejf.rbfjp;

        rbery(ref gfx, false);

        return gfx;
    }

    /// <summary>
    /// Builds one triangle list for a set of bars. Each bar gets a two-triangle face colored by the
    /// coloring assignment and, when depth &gt; 0, four side-wall bands along its inner edges in
    /// sideWallColor. Returns null when no bar has both width and height non-zero.
    /// </summary>
    public override ElvaRo.RenderingEngine.AbstractGfx rbrac(ElvaRo.RenderingDefinitions.RectangleRD[] rects, ElvaRo.RenderingDefinitions.ColorRD color, ElvaRo.RenderingDefinitions.ColorRD brightColor, ElvaRo.RenderingDefinitions.ThreeDColoringAssignment coloring, float depth, ElvaRo.RenderingDefinitions.ColorRD sideWallColor)
    {
        CustomV20[] vertices = null;

        int iCount = rects.Length;
        int cVertices = iCount * 2 * 3;
        bool boolDepth = false;

        // The array is sized for the worst case: 6 face vertices per bar, plus 24 wall vertices
        // per bar when depth is positive.
        if (0 < depth)
        {
            boolDepth = true;
            cVertices += iCount * 4 * 2 * 3;
        }
        vertices = new CustomV20[cVertices];

        int nColor = color.rbhbh();
        int nBrightColor = brightColor.rbhbh();

        // Flat sets brightColor equal to color, so the bar face is one solid color.
        if (coloring == ThreeDColoringAssignment.Flat)
            nBrightColor = nColor;

        int c1 = nColor;
        int c2 = nColor;
        int c3 = nBrightColor;
        int c4 = nBrightColor;

        // The corners are c1 (X,Y), c2 (X+W,Y), c3 (X,Y+H) and c4 (X+W,Y+H). ThreeD and
        // ThreeDInverted grade from color at Y to brightColor at Y+H, which is also the default
        // for any other value. ThreeDInvertedMirrored reverses that. Horizontal and
        // HorizontalThreeD grade from color at X to brightColor at X+W, and ThreeDMirrored
        // reverses that.
        if (coloring == ThreeDColoringAssignment.ThreeD || coloring == ThreeDColoringAssignment.ThreeDInverted)
        {
            c1 = nColor;
            c2 = nColor;
            c3 = nBrightColor;
            c4 = nBrightColor;
        }
        else if (coloring == ThreeDColoringAssignment.ThreeDInvertedMirrored)
        {
            c1 = nBrightColor;
            c2 = nBrightColor;
            c3 = nColor;
            c4 = nColor;
        }
        else if (coloring == ThreeDColoringAssignment.Horizontal || coloring == ThreeDColoringAssignment.HorizontalThreeD)
        {
            c1 = nColor;
            c2 = nBrightColor;
            c3 = nColor;
            c4 = nBrightColor;
        }
        else if (coloring == ThreeDColoringAssignment.ThreeDMirrored)
        {
            c1 = nBrightColor;
            c2 = nColor;
            c3 = nBrightColor;
            c4 = nColor;
        }

        int cv = 0;

        for (int i = 0; i < iCount; i++)
        {
            ElvaRo.RenderingDefinitions.RectangleRD b = rects[i];

            // Bars with zero width or height produce no vertices, leaving unused slots at the end
            // of the array.
            if (b.Width == 0 || b.Height == 0)
                continue;

            vertices[cv].rbejo = b.X;
            vertices[cv].rbejp = b.Y;
            vertices[cv].Color = c1;
            cv++;

            vertices[cv].rbejo = b.X + b.Width;
            vertices[cv].rbejp = b.Y;
            vertices[cv].Color = c2;
            cv++;

            vertices[cv].rbejo = b.X;
            vertices[cv].rbejp = b.Y + b.Height;
            vertices[cv].Color = c3;
            cv++;

            vertices[cv].rbejo = b.X + b.Width;
            vertices[cv].rbejp = b.Y;
            vertices[cv].Color = c2;
            cv++;

            vertices[cv].rbejo = b.X + b.Width;
            vertices[cv].rbejp = b.Y + b.Height;
            vertices[cv].Color = c4;
            cv++;

            vertices[cv].rbejo = b.X;
            vertices[cv].rbejp = b.Y + b.Height;
            vertices[cv].Color = c3;
            cv++;

            // 3D. Side walls
            if (boolDepth)
            {
                // All 24 wall vertices are colored before their positions are written, and cv
                // still points at the first of them.
                int sidewallColor = sideWallColor.rbhbh();

                for (int t = 0; t < 24; t++)
                    vertices[cv + t].Color = sidewallColor;

                // The top band covers the full width from Y to Y + depth. For X 0, Y 0, W 10, H 20
                // and depth 2, it spans y 0..2.
                vertices[cv].rbejo = b.X;
                vertices[cv].rbejp = b.Y;
                cv++;

                vertices[cv].rbejo = b.X + b.Width;
                vertices[cv].rbejp = b.Y;
                cv++;

                vertices[cv].rbejo = b.X;
                vertices[cv].rbejp = b.Y + depth;
                cv++;

                // Second triangle

                vertices[cv].rbejo = b.X + b.Width;
                vertices[cv].rbejp = b.Y;
                cv++;

                vertices[cv].rbejo = b.X + b.Width;
                vertices[cv].rbejp = b.Y + depth;
                cv++;

                vertices[cv].rbejo = b.X;
                vertices[cv].rbejp = b.Y + depth;
                cv++;

                // The bottom band covers the full width from Y + H − depth to Y + H. In the
                // example, that is y 18..20.
                vertices[cv].rbejo = b.X;
                vertices[cv].rbejp = b.Y + b.Height - depth;
                cv++;

                vertices[cv].rbejo = b.X + b.Width;
                vertices[cv].rbejp = b.Y + b.Height - depth;
                cv++;

                vertices[cv].rbejo = b.X;
                vertices[cv].rbejp = b.Y + b.Height;
                cv++;

                // Second triangle

                vertices[cv].rbejo = b.X + b.Width;
                vertices[cv].rbejp = b.Y + b.Height - depth;
                cv++;

                vertices[cv].rbejo = b.X + b.Width;
                vertices[cv].rbejp = b.Y + b.Height;
                cv++;

                vertices[cv].rbejo = b.X;
                vertices[cv].rbejp = b.Y + b.Height;
                cv++;

                // The left band spans X to X + depth, between the top and bottom bands. In the
                // example, that is x 0..2 and y 2..18.
                vertices[cv].rbejo = b.X;
                vertices[cv].rbejp = b.Y + depth;
                cv++;

                vertices[cv].rbejo = b.X + depth;
                vertices[cv].rbejp = b.Y + depth;
                cv++;

                vertices[cv].rbejo = b.X;
                vertices[cv].rbejp = b.Y + b.Height - depth;
                cv++;

                // Second triangle

                vertices[cv].rbejo = b.X + depth;
                vertices[cv].rbejp = b.Y + depth;
                cv++;

                vertices[cv].rbejo = b.X + depth;
                vertices[cv].rbejp = b.Y + b.Height - depth;
                cv++;

                vertices[cv].rbejo = b.X;
                vertices[cv].rbejp = b.Y + b.Height - depth;
                cv++;


                // The right band spans X + W − depth to X + W over the same height. In the
                // example, that is x 8..10 and y 2..18.
                vertices[cv].rbejo = b.X + b.Width - depth;
                vertices[cv].rbejp = b.Y + depth;
                cv++;

                vertices[cv].rbejo = b.X + b.Width;
                vertices[cv].rbejp = b.Y + depth;
                cv++;

                vertices[cv].rbejo = b.X + b.Width - depth;
                vertices[cv].rbejp = b.Y + b.Height - depth;
                cv++;

                // Second triangle

                vertices[cv].rbejo = b.X + b.Width;
                vertices[cv].rbejp = b.Y + depth;
                cv++;

                vertices[cv].rbejo = b.X + b.Width;
                vertices[cv].rbejp = b.Y + b.Height - depth;
                cv++;

                vertices[cv].rbejo = b.X + b.Width - depth;
                vertices[cv].rbejp = b.Y + b.Height - depth;
                cv++;
            }
        }
        // The array is trimmed to the vertices actually written. If none were written, no Gfx is
        // created and null is returned.
        if (0 < cv)
        {
            if (vertices.Length != cv)
            {
                System.Array.Resize(ref vertices, cv);
            }

            Gfx gfx = new Gfx(this);
            gfx.rbfkj = SharpDX.Direct3D.PrimitiveTopology.TriangleList;

            gfx.rbfjr = vertices;
            gfx.rbfkk = cv;
            gfx.rbfkm = 12;

            gfx.rbfjn = Gfx.ppejf.rbfjr;

            rbery(ref gfx, false);
            return gfx;
        }

        return null;
    }
}
