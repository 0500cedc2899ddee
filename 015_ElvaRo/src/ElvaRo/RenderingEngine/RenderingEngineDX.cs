/*
 * Builds triangle vertex arrays for 2D point shapes (disc, filled ellipse, ellipse, cross-shaped
 * ring and rectangle), manages the textures behind point sets, copies point sets through index
 * arrays, turns chains of mesh chunks into vertex sets with normals, and reads simple OBJ text.
 * Each shape builder computes a shape-local template of corners once and applies the point
 * rotation to it. It then stores the points, template, colors and an output array sized for every
 * point on a holder object, and runs a holder method for each point index through Parallel.For
 * with the shared options tavrp.rbegm. When the loop has finished, it returns the holder's rbevz
 * array. The textured paths use rbesd to register a texture and get an index, and rbhtj to release
 * one.
 */
using System;
using System.Runtime;
using System.Drawing;
using System.Globalization;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Windows;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

// DirectX included
using SharpDX;
using SharpDX.Direct3D9;

namespace ElvaRo.RenderingEngine
{
    [System.ComponentModel.Description("DirectX9 Rendering engine for LanneRen.")]
    internal partial class RenderingEngineDX : RenderingEngineBase
    {
        #region DiscVertices
        /// <summary>
        /// Generates the disc, which emulates a circle using 4 sectors, optionally with a hole
        /// </summary>
        private tavsw[] CreateDiscVertices(PointFloat[] points, tavvw colorScheme, tawca pointTexture, bool isometricColorScaling, float pointWidth, float pointHeight, float HoleSize, tavuv lineColor, float PointRotation, tavuv circleColor, tavuv fillColor, tavvv BackPointFillMode)
        {
            // The holder carries every input the per-point worker needs, because Parallel.For only
            // passes the point index.
            xtxwz disc = new xtxwz();
            disc.rbexy = points;
            disc.rbeye = circleColor;
            disc.rbeyf = fillColor;
            // With the default fill mode, the fill color rbeyf falls back to the circle color, so
            // the disc is drawn in one color.
            if (BackPointFillMode == default(tavvv))
                disc.rbeyf = disc.rbeye;

            // The disc template has 4 sectors (rbeyc) of 3 vertices each (rbeyd); the loops and
            // the buffer size below depend on both counts.
            disc.rbeya = lineColor;
            int numPoints = disc.rbexy.Length;
            disc.rbeyc = 4;
            disc.rbeyd = 3;
            disc.rbevz = null;
            // The hole ring is scaled by (1 + HoleFraction). For example, HoleSize 2 and
            // pointHeight 10 give 0.4, so the hole corners sit at 1.4 times the disc radius.
            float HoleFraction = HoleSize / pointHeight * 2f;

            // Only a positive HoleSize adds hole vertices; zero or a negative size leaves rbexx
            // false and rbexz null.
            disc.rbexx = false;
            if (HoleSize > 0)
                disc.rbexx = true;

            //store points of a disc without rotaton, translation or scaling
            Vector2[] discSector = new Vector2[disc.rbeyd];

            // The template sector is a triangle with its apex at the origin and two base corners
            // at y = -1, x = ±0.35, in unit space before scaling.
            discSector[0].X = 0;
            discSector[0].Y = 0;

            discSector[1].X = -0.35f;
            discSector[1].Y = -1;

            discSector[2].X = 0.35f;
            discSector[2].Y = -1;

            //-- store the matrix transformation for the point -//
            Matrix matScale = Matrix.Scaling(pointWidth / 2, pointHeight / 2, 0);
            // m starts as identity, so sector 0 keeps the template orientation; later sectors get
            // m from the end of the previous loop pass.
            Matrix m = Matrix.Identity;
            // Degrees become radians with a negated sign, so a PointRotation of 90 gives a Z
            // rotation of -π/2.
            Matrix matRotateDisc = Matrix.RotationZ(-PointRotation * (float)Math.PI / 180);

            // There is one slot per template vertex of every sector: 4 × 3 = 12.
            disc.rbeyb = new Vector2[disc.rbeyc * disc.rbeyd];

            // With 4 sectors, dAlpha is π/2, so the sectors point in four directions 90° apart.
            float dAlpha = 2 * (float)Math.PI / disc.rbeyc; //angle between two sectors

            for (int sectorIndex = 0; sectorIndex < disc.rbeyc; sectorIndex++)
            {
                // Each sector first copies the unrotated template into its three slots, then
                // transforms them in place.
                disc.rbeyb[sectorIndex * disc.rbeyd] = discSector[0];
                disc.rbeyb[sectorIndex * disc.rbeyd + 1] = discSector[1];
                disc.rbeyb[sectorIndex * disc.rbeyd + 2] = discSector[2];

                // With SharpDX row vectors, the product applies the sector rotation first, then
                // the width/height scale, then the point rotation. Sectors turned sideways are
                // therefore stretched by pointWidth, and the shape follows an ellipse when width
                // and height differ.
                disc.rbeyb[sectorIndex * disc.rbeyd] = Vector2.TransformCoordinate(disc.rbeyb[sectorIndex * disc.rbeyd], m * matScale * matRotateDisc);
                disc.rbeyb[sectorIndex * disc.rbeyd + 1] = Vector2.TransformCoordinate(disc.rbeyb[sectorIndex * disc.rbeyd + 1], m * matScale * matRotateDisc);
                disc.rbeyb[sectorIndex * disc.rbeyd + 2] = Vector2.TransformCoordinate(disc.rbeyb[sectorIndex * disc.rbeyd + 2], m * matScale * matRotateDisc);

                // The rotation for the next sector is computed after the current one is used, so
                // sector k is turned by k × dAlpha.
                m = Matrix.RotationZ((sectorIndex + 1) * dAlpha);//assign rotation matrix for consequtive sectors
            }

            // rbexz stays null when there is no hole, which is how the worker can tell the two
            // layouts apart through rbexx.
            disc.rbexz = null;
            //-- check, if a hole is needed in the disc
            if (disc.rbexx == true)
            {
                // Only the hole scale includes (1 + HoleFraction). For example, pointWidth 10 with
                // HoleFraction 0.4 gives an X scale of 7 instead of 5.
                Matrix matScaleHole = Matrix.Scaling(pointWidth / 2 * (1 + HoleFraction), pointHeight / 2 * (1 + HoleFraction), 0);
                // l is 2: only the two base corners of each sector are reused for the hole, not
                // the apex.
                int l = disc.rbeyd - 1;

                disc.rbexz = new Vector2[disc.rbeyc * l]; //two vertexes per sector for hole

                // m is reset so the hole sectors start at the same angle as the disc sectors and
                // line up with them.
                m = Matrix.Identity;

                for (int sectorIndex = 0; sectorIndex < disc.rbeyc; sectorIndex++)
                {
                    disc.rbexz[sectorIndex * l] = discSector[1];
                    disc.rbexz[sectorIndex * l + 1] = discSector[2];

                    disc.rbexz[sectorIndex * l] = Vector2.TransformCoordinate(disc.rbexz[sectorIndex * l], m * matScaleHole * matRotateDisc);
                    disc.rbexz[sectorIndex * l + 1] = Vector2.TransformCoordinate(disc.rbexz[sectorIndex * l + 1], m * matScaleHole * matRotateDisc);

                    m = Matrix.RotationZ((sectorIndex + 1) * dAlpha);
                }
            }

            // Per point there are 4 × 3 = 12 vertices, plus 4 × 2 × 3 = 24 more with a hole. For
            // example, 100 points need 1200 slots, or 3600 with a hole.
            int NewBuffSize = numPoints * disc.rbeyc * 3;
            if (disc.rbexx == true)
                NewBuffSize = NewBuffSize + numPoints * disc.rbeyc * 2 * 3;

            disc.rbevz = new tavsw[NewBuffSize];
            // rbexw is the number of vertices per point: 12 without a hole, 36 with one.
            disc.rbexw = NewBuffSize / numPoints;
            // Parallel.For blocks until rbeyg has run for every point index, so rbevz is complete
            // when it is returned.
            Parallel.For(0, numPoints, tavrp.rbegm, disc.rbeyg);
            return disc.rbevz;
        }
        #endregion DiscVertices

        #region EllipseWithFill
        /// <summary>
        /// Generates the transparent ellippse with a crisp edge 
        /// </summary>
        internal static tavsw[] rberg(PointFloat[] points, float Pwidth, float Pheight, float ScreenWidth, float ScreenHeight, float pRotation, tavuv pColor, out Vector2[] VertexOutlineCorners)
        {
            // Builds, for each point, an outline at point size and a matching outline at screen
            // size. The caller also receives the point-size outline through VertexOutlineCorners.
            xtxxa ellipse = new xtxxa();
            ellipse.rbexy = points;
            // The sector count grows with the square root of the screen size. For example, 800 +
            // 600 = 1400, the square root is about 37.4, truncated to 37, which gives 4 + 74 = 78
            // sectors.
            ellipse.rbeyh = 4 + 2 * (int)Math.Sqrt(ScreenHeight + ScreenWidth);
            ellipse.rbeyf = pColor;
            ellipse.rbevz = null;
            // Rotating (1, 0) by each sector angle gives points on the unit circle; the scale
            // matrices then stretch them into ellipses.
            Vector2 refVertex = new Vector2(1, 0);
            // Both scales use Z = 0, so the outlines lie in the XY plane.
            Matrix matScaleCircle = Matrix.Scaling(Pwidth / 2, Pheight / 2, 0);
            Matrix matScaleFill = Matrix.Scaling(ScreenWidth / 2, ScreenHeight / 2, 0);
            Matrix m = Matrix.Identity;
            Matrix matRotateDisc = Matrix.RotationZ(-pRotation * (float)Math.PI / 180);

            //-- calculate points of non-filled part of the ellipse -//
            ellipse.rbeyj = new Vector2[ellipse.rbeyh];
            // rbeyi holds the point-size outline and rbeyj the screen-size outline; entries with
            // the same index share one angle.
            ellipse.rbeyi = new Vector2[ellipse.rbeyh];

            for (int sectorIndex = 0; sectorIndex < ellipse.rbeyh; sectorIndex++)
            {
                // The same rotation, scale and point-rotation order as in the disc applies here,
                // so both outlines turn together by pRotation.
                ellipse.rbeyi[sectorIndex] = Vector2.TransformCoordinate(refVertex, m * matScaleCircle * matRotateDisc);
                ellipse.rbeyj[sectorIndex] = Vector2.TransformCoordinate(refVertex, m * matScaleFill * matRotateDisc);
                // The step is 2π divided by the sector count, so with 78 sectors each step is
                // about 4.6°.
                m = Matrix.RotationZ((sectorIndex + 1) * 2 * (float)Math.PI / ellipse.rbeyh);//assign rotation matrix for consequtive sectors
            }

            // The caller gets a reference to the same array the holder keeps, not a separate
            // array.
            VertexOutlineCorners = ellipse.rbeyi;


            int numPoints = ellipse.rbexy.Length;

            // With 78 sectors, each point needs 78 × 2 × 3 = 468 vertex slots.
            int NewBuffSize = numPoints * ellipse.rbeyh * 3 * 2; //for each sector there are two triangles defined, each with three points

            ellipse.rbevz = new tavsw[NewBuffSize]; //new array for new data
            ellipse.rbexw = NewBuffSize / numPoints;

            // rbeyk wraps rbeyl so that a single point can be processed inline below.
            ellipse.rbeyk = new Action<int>(ellipse.rbeyl);
            // Only more than one point goes through Parallel.For; a single point runs on the
            // calling thread.
            if (numPoints > 1)
                Parallel.For(0, numPoints, tavrp.rbegm, ellipse.rbeym);
            else
            {
                // This loop runs at most once, because it is only reached when numPoints is 1 or
                // less.
                for (int I = 0; I < numPoints; I++)
                {
                    ellipse.rbeyk.Invoke(I);
                }
            }

            return ellipse.rbevz;
        }
        #endregion EllipseWithFill

        #region EllipseVertices
        /// <summary>
        /// Generates the ellipse point shape
        /// </summary>
        private tavsw[] CreateEllipseVertices(PointFloat[] points, tavvw colorScheme, tawca pointTexture, bool isometricColorScaling, float pointWidth, float pointHeight, float holeSize, float pRotation, tavuv pColor, tavuv pLineColor, tavvv fillMode)
        {
            // Works like the filled-ellipse builder, but it has one outline at point size and one
            // triangle per sector.
            xtxxb ellipse = new xtxxb();
            ellipse.rbexy = points;
            // The sector count comes from the point size. For example, 10 + 10 = 20, the square
            // root is about 4.47, truncated to 4, which gives 4 + 8 = 12 sectors.
            ellipse.rbeyh = 4 + 2 * (int)Math.Sqrt(pointHeight + pointWidth);
            ellipse.rbeye = pColor;
            // rbeyf normally takes the line color; the default fill mode makes it equal to pColor
            // instead.
            ellipse.rbeyf = pLineColor;
            if (fillMode == default(tavvv))
                ellipse.rbeyf = ellipse.rbeye;
            int numPoints = ellipse.rbexy.Length;
            ellipse.rbevz = null;
            Vector2 refVertex = new Vector2(1, 0);
            Matrix matScale = Matrix.Scaling(pointWidth / 2, pointHeight / 2, 0);
            Matrix m = Matrix.Identity;
            Matrix matRotateDisc = Matrix.RotationZ(-pRotation * (float)Math.PI / 180);


            // rbeyn holds one outline corner per sector, starting at angle 0.
            ellipse.rbeyn = new Vector2[ellipse.rbeyh];
            for (int sectorIndex = 0; sectorIndex < ellipse.rbeyh; sectorIndex++)
            {
                // Each outline corner is (1, 0) turned by the sector angle, scaled to half the
                // point size, then turned by pRotation.
                ellipse.rbeyn[sectorIndex] = Vector2.TransformCoordinate(refVertex, m * matScale * matRotateDisc);
                m = Matrix.RotationZ((sectorIndex + 1) * 2 * (float)Math.PI / ellipse.rbeyh);//assign rotation matrix for consequtive sectors
            }
            // With 12 sectors, each point needs 12 × 3 = 36 vertex slots.
            int NewBuffSize = numPoints * ellipse.rbeyh * 3; //one triangle per sector, each with three points
            ellipse.rbevz = new tavsw[NewBuffSize]; //new array for new data
            // rbexw tells the worker where each point's block starts: point i begins at i × rbexw.
            ellipse.rbexw = NewBuffSize / numPoints;
            Parallel.For(0, numPoints, tavrp.rbegm, ellipse.rbeyo);
            return ellipse.rbevz;
        }
        #endregion EllipseVertices

        #region RingVertices
        /// <summary>
        /// Generates rings with sharp edges. Rings are used for connecting lines between selected points
        /// </summary>
        internal static tavsw[] rberi(PointFloat[] points, float Pwidth, float Pheight, float lineWidth, float pRotation, tavuv pColor, tavuv pFillColor, tavuv pLineColor, tavvv fillMode)
        {
            // Builds a plus-shaped outline whose arms reach half the point width and height, plus
            // a wider outline around it when lineWidth is positive.
            xtxxc ring = new xtxxc();
            ring.rbexy = points;
            // The arm half-thickness is fixed at 1.5, so each arm is 3 units wide whatever the
            // point size.
            float pointOutlineWidth = 1.5f;
            float halfH = Pheight / 2;
            float halfW = Pwidth / 2;
            ring.rbeye = pColor;
            ring.rbeyf = pFillColor;
            // The default fill mode makes the fill color equal to pColor, as in the other shapes.
            if (fillMode == default(tavvv))
                ring.rbeyf = ring.rbeye;
            // The outer band exists only for a positive lineWidth; zero or a negative width draws
            // just the inner cross.
            ring.rbexx = lineWidth > 0;
            ring.rbeyt = pLineColor;
            float diffWidth = lineWidth;
            int numPoints = ring.rbexy.Length;
            ring.rbevz = null;

            //-- coordinates of ring points without translation and rotation -//
            ring.rbeyv = 12;
            ring.rbeys = new Vector2[ring.rbeyv];

            ring.rbeys[0].X = -pointOutlineWidth;
            ring.rbeys[0].Y = -pointOutlineWidth;

            ring.rbeys[1].X = -pointOutlineWidth;
            ring.rbeys[1].Y = -halfH;

            ring.rbeys[2].X = pointOutlineWidth;
            ring.rbeys[2].Y = -halfH;

            ring.rbeys[3].X = pointOutlineWidth;
            ring.rbeys[3].Y = -pointOutlineWidth;

            ring.rbeys[4].X = halfW;
            ring.rbeys[4].Y = -pointOutlineWidth;

            ring.rbeys[5].X = halfW;
            ring.rbeys[5].Y = pointOutlineWidth;

            ring.rbeys[6].X = pointOutlineWidth;
            ring.rbeys[6].Y = pointOutlineWidth;

            ring.rbeys[7].X = pointOutlineWidth;
            ring.rbeys[7].Y = halfH;

            ring.rbeys[8].X = -pointOutlineWidth;
            ring.rbeys[8].Y = halfH;

            ring.rbeys[9].X = -pointOutlineWidth;
            ring.rbeys[9].Y = pointOutlineWidth;

            ring.rbeys[10].X = -halfW;
            ring.rbeys[10].Y = pointOutlineWidth;

            ring.rbeys[11].X = -halfW;
            ring.rbeys[11].Y = -pointOutlineWidth;

            // Rotate ring according to pRotation
            Matrix matRotateDisc = Matrix.RotationZ(-pRotation * (float)Math.PI / 180);
            for (int I = 0; I < ring.rbeyv; I++)
            {
                ring.rbeys[I] = Vector2.TransformCoordinate(ring.rbeys[I], matRotateDisc);
            }


            ring.rbeyr = null;
            //-- Calculate ring points without rotation and translation for filled part (used if lineWidth > 0)
            int countRecFill = ring.rbeyv;

            if (ring.rbexx == true)
            {
                // The outer outline grows every edge by lineWidth. For example, lineWidth 2 gives
                // a = 3.5, b = halfW + 2 and c = halfH + 2, with the same corner order as the
                // inner cross.
                float a = pointOutlineWidth + diffWidth;
                float b = halfW + diffWidth;
                float c = halfH + diffWidth;
                ring.rbeyr = new Vector2[countRecFill];

                ring.rbeyr[0].X = -a;
                ring.rbeyr[0].Y = -a;

                ring.rbeyr[1].X = -a;
                ring.rbeyr[1].Y = -c;

                ring.rbeyr[2].X = a;
                ring.rbeyr[2].Y = -c;

                ring.rbeyr[3].X = a;
                ring.rbeyr[3].Y = -a;

                ring.rbeyr[4].X = b;
                ring.rbeyr[4].Y = -a;

                ring.rbeyr[5].X = b;
                ring.rbeyr[5].Y = a;

                ring.rbeyr[6].X = a;
                ring.rbeyr[6].Y = a;

                ring.rbeyr[7].X = a;
                ring.rbeyr[7].Y = c;

                ring.rbeyr[8].X = -a;
                ring.rbeyr[8].Y = c;

                ring.rbeyr[9].X = -a;
                ring.rbeyr[9].Y = a;

                ring.rbeyr[10].X = -b;
                ring.rbeyr[10].Y = a;

                ring.rbeyr[11].X = -b;
                ring.rbeyr[11].Y = -a;

                // The outer corners get the same rotation, so the band stays aligned with the
                // inner cross.
                for (int I = 0; I < countRecFill; I++)
                {
                    ring.rbeyr[I] = Vector2.TransformCoordinate(ring.rbeyr[I], matRotateDisc);
                }
            }

            // rbeyp and rbeyq are triangle counts: 12 for the cross and, with a band, 24 more,
            // i.e. two per outline edge.
            ring.rbeyp = ring.rbeyv;
            ring.rbeyq = 0;
            if (ring.rbexx == true)
                ring.rbeyq = 12 * 2;

            // For example, with a band each point needs (12 + 24) × 3 = 108 slots; without a band
            // it needs 36.
            int NewBuffSize = numPoints * (ring.rbeyp + ring.rbeyq) * 3;
            ring.rbevz = new tavsw[NewBuffSize]; //new array for new data

            //Isometric scaling
            ring.rbeyu = 72; //6x6 triangles in a square
            // Unlike the other builders, this one doesn't set rbexw; the worker reads rbeyp and
            // rbeyq from the holder.
            Parallel.For(0, numPoints, tavrp.rbegm, ring.rbeyw);
            return ring.rbevz;
        }
        #endregion RingVertices

        #region RectangleVertices
        /// <summary>
        /// Generates two triangles per point for rectangle point shapes, with a single color, a gradient or separate colors.
        /// </summary>
        private static tavsw[] CreateRectangleVertices(PointFloat[] points, tavuv pColor, tavuv pGradientColor, tavvv pFillMode, tavvs pGradientDirection, Vector2[] RecVertexes)
        {
            // Returns null for a null or empty point array before anything is allocated.
            xtxxd rectangle = new xtxxd();
            rectangle.rbexy = points;
            // RecVertexes must hold at least four corners, because the gradient path reads indices
            // 0 to 3.
            rectangle.rbeyn = RecVertexes;
            if (rectangle.rbexy == null || rectangle.rbexy.Length < 1)
            {
                return null;
            }

            tavuv color1 = pColor;
            tavuv color2 = pGradientColor;
            int numPoints = rectangle.rbexy.Length;
            // rbeyh = 4 sizes only the multi-color path, which uses 4 × 3 = 12 slots per point.
            rectangle.rbeyh = 4;
            rectangle.rbevz = null;
            // Because && binds tighter than ||, the colors collapse to one when the fill mode is
            // rbgsm with the default direction, or when the fill mode is the default.
            if (pFillMode == tavvv.rbgsm && pGradientDirection == default(tavvs) || pFillMode == default(tavvv))
            {
                color2 = color1;
            }

            // The gradient path handles rbgsm, the default mode, and any mode where both colors
            // have the same int value; all other modes use separate colors.
            if (pFillMode == tavvv.rbgsm || pFillMode == default(tavvv) || (int)pColor == (int)pGradientColor)
            {
                // The four corner colors rbeyz, rbezf, rbezc and rbezk start with the alternating
                // pattern color1, color2, color1, color2; directions not listed below keep it.
                xtxxe gradient = new xtxxe();
                gradient.rbewi = rectangle;
                gradient.rbeyz = color1;
                gradient.rbezf = color2;
                gradient.rbezc = color1;
                gradient.rbezk = color2;
                if (pGradientDirection == tavvs.rbgsh || pGradientDirection == tavvs.rbgsi)
                {
                    gradient.rbeyz = color1;
                    gradient.rbezf = color2;
                    gradient.rbezc = color1;
                    gradient.rbezk = color2;
                }
                else if (pGradientDirection == tavvs.rbgsg)
                {
                    // rbgsg swaps the two colors relative to the default pattern.
                    gradient.rbeyz = color2;
                    gradient.rbezf = color1;
                    gradient.rbezc = color2;
                    gradient.rbezk = color1;
                }
                else if (pGradientDirection == tavvs.rbgsf || pGradientDirection == tavvs.rbgsj)
                {
                    // rbgsf and rbgsj give the first two corners color1 and the last two color2;
                    // rbgfj below reverses that.
                    gradient.rbeyz = color1;
                    gradient.rbezf = color1;
                    gradient.rbezc = color2;
                    gradient.rbezk = color2;
                }
                else if (pGradientDirection == tavvs.rbgfj)
                {
                    gradient.rbeyz = color2;
                    gradient.rbezf = color2;
                    gradient.rbezc = color1;
                    gradient.rbezk = color1;
                }

                // The two triangles use corners (3, 0, 2) and (0, 1, 2) and share the diagonal
                // from corner 0 to corner 2, which together cover the quad.
                gradient.rbeyx = gradient.rbewi.rbeyn[3].X;
                gradient.rbeza = gradient.rbewi.rbeyn[0].X;
                gradient.rbezd = gradient.rbewi.rbeyn[2].X;
                gradient.rbeyy = gradient.rbewi.rbeyn[3].Y;
                gradient.rbezb = gradient.rbewi.rbeyn[0].Y;
                gradient.rbeze = gradient.rbewi.rbeyn[2].Y;
                gradient.rbezg = gradient.rbewi.rbeyn[0].X;
                gradient.rbezi = gradient.rbewi.rbeyn[1].X;
                gradient.rbezl = gradient.rbewi.rbeyn[2].X;
                gradient.rbezh = gradient.rbewi.rbeyn[0].Y;
                gradient.rbezj = gradient.rbewi.rbeyn[1].Y;
                gradient.rbezm = gradient.rbewi.rbeyn[2].Y;

                int trianglesPerPoint = 2;
                int verticesPerTriangle = 3;
                // Two triangles of three vertices give 6 slots per point; for 50 points, 300.
                int NewBuffSize = gradient.rbewi.rbexy.Length * trianglesPerPoint * verticesPerTriangle;
                gradient.rbewi.rbevz = new tavsw[NewBuffSize]; //new array for new data
                gradient.rbexw = NewBuffSize / numPoints;
                // Both holders refer to the same rectangle object, so whichever path runs, the
                // filled array is rectangle.rbevz.
                Parallel.For(0, numPoints, tavrp.rbegm, gradient.rbezn);
            }
            else
            {
                xtxxf multiColor = new xtxxf();
                multiColor.rbewk = rectangle;
                multiColor.rbeye = pColor;
                multiColor.rbeyf = pGradientColor;
                int NewBuffSize = numPoints * multiColor.rbewk.rbeyh * 3;
                multiColor.rbewk.rbevz = new tavsw[NewBuffSize]; //new array for new data
                multiColor.rbexw = NewBuffSize / numPoints;
                // The multi-color worker gets both raw colors, because no corner pattern is chosen
                // on this path.
                Parallel.For(0, numPoints, tavrp.rbegm, multiColor.rbezo);
            }
            return rectangle.rbevz;
        }
        #endregion RectangleVertices

        #region Create interface functions

        #region CreatePointShapes
        /// <summary>
        /// Creates point shapes
        /// </summary>
        public override tawbn rbqyq(PointFloat[] points, bool isometricColorScaling, float pPointSize, tavvz shape, int pPointFillColor, tavwa pFillMode, int pPointLineColor, tavwd pImageSizingMode, bool pIsFilled, bool pIsOutlined, bool pDepthTest)
        {
            // Fewer than two points gives null instead of a point set.
            if (points == null || points.Length < 2)
            {
                return null;
            }

            tawbn BasePoint = null;
            // Forwards to another rbqyq overload, passing tavwn.rbgun; the result is whatever that
            // overload leaves in BasePoint.
            rbqyq(tavwn.rbgun, ref BasePoint, points, isometricColorScaling, pPointSize, shape, pPointFillColor, pFillMode, pPointLineColor, pImageSizingMode, pIsFilled, pIsOutlined, pDepthTest);
            return BasePoint;
        }
        #endregion CreatePointShapes

        #region complexPoints
        /// <summary>
        /// Re-generates point shapes
        /// </summary>
        public override void rbqyq(ref tawbn base_point, PointFloat[] points, bool isometricColorScaling, float pPointSize, tavvz shape, int pPointFillColor, tavwa pFillMode, int pPointLineColor, tavwd pImageSizingMode, bool pIsFilled, bool pIsOutlined, float[] axisRadiuses)
        {
            // A null point array returns at once and leaves base_point unchanged.
            if (points == null)
            {
                return;
            }

            tavsr refresher = null;
            // An existing tavsr is reused and updated in place; anything else, including null, is
            // replaced by a new set bound to this engine.
            if (base_point is tavsr)
                refresher = (tavsr)base_point;
            else
                refresher = new tavsr(this);

            refresher.rbejy = pPointSize;
            refresher.rbejz = shape;
            refresher.rbgfc = pPointFillColor;
            // The int line color is read as packed ARGB.
            refresher.LineColor = System.Drawing.Color.FromArgb(pPointLineColor);
            refresher.rbekj = tavss.rbelq;
            refresher.rbeka = pFillMode;

            // The caller's reference points at the refresher before the vertices are built, so it
            // is set even on the early return below.
            base_point = refresher;

            tavsx[] ResultDivided2 = null;
            refresher.rbekj = tavss.rbelq;
            // Shape rbgsl uses rbetn at size 1 and rbetq at other sizes; every other shape goes
            // through rbetr with its second argument false.
            if (shape == tavvz.rbgsl)
            {
                if (pPointSize == 1)
                {
                    ResultDivided2 = rbetn(points, pPointSize, shape, pPointFillColor, pFillMode, pImageSizingMode, axisRadiuses);
                }
                else
                    ResultDivided2 = rbetq(points, pPointSize, shape, pPointFillColor, pFillMode, pImageSizingMode, pIsFilled, pIsOutlined, axisRadiuses);
            }
            else
            {
                ResultDivided2 = rbetr(points, false, pPointSize, shape, pPointFillColor, pFillMode, axisRadiuses);
            }

            // When rbems is set, the divided vertex data is kept on rbelg and rbetu is skipped;
            // otherwise rbetu writes the result into refresher.rbekl through ref.
            if (rbems)
            {
                refresher.rbelg = ResultDivided2;
                return;
            }
            rbetu(ResultDivided2, ref refresher.rbekl);
        }
        #endregion complexPoints
        #endregion Create interface functions

        #region Point texture data
        /// <summary>
        /// Creates point texture from image
        /// </summary>
        public override int rbesd(tavws texture, int transparencyLevel)
        {
            // A null texture returns -1, the same index that rbfzx treats as already disposed.
            if (texture != null)
            {
                SizeFloat size = texture.rbivb();

                // Registers the pixel data through another rbesd overload, with the size truncated
                // to whole pixels. For example, 31.8 × 16.2 becomes 31 × 16.
                int pointIndex = rbesd(texture.rbrfy(false),
                (int)size.Width,
                (int)size.Height,
                texture.rbrfz());
                
                // 255 means no change; any other level is applied to the rbfbk texture of the
                // entry just registered.
                if (transparencyLevel != 255)
                {
                    rbeuz((rbhoj.rbhzr(pointIndex) as tavtc).rbfbk, transparencyLevel);
                }

                return pointIndex;
            }
            return -1;
        }

        /// <summary>
        /// Dispose the chached texture
        /// </summary>
        /// <param name="base_point"></param>
        public override void rbhtj(ref tawca base_point)
        {
            // Only tavtc entries are released; any other type leaves base_point as it was.
            tavtc complexPointTexture = base_point as tavtc;
            if (complexPointTexture != null)
            {
                // rbfbl and rbfbk are handled as alternatives: when rbfbl exists, only it is
                // disposed; otherwise rbfbk and its companion rbfbm are both disposed.
                if (complexPointTexture.rbfbl != null)
                {
                    complexPointTexture.rbfbl.Dispose();
                    complexPointTexture.rbfbl = null;
                }
                else if (complexPointTexture.rbfbk != null)
                {
                    complexPointTexture.rbfbk.Dispose();
                    complexPointTexture.rbfbk = null;
                    if (complexPointTexture.rbfbm != null)
                    {
                        complexPointTexture.rbfbm.Dispose();
                        complexPointTexture.rbfbm = null;
                    }
                }
                // The caller's reference is cleared so the disposed entry can't be used again
                // through it.
                base_point = null;
            }
        }

        /// <summary>
        /// Reports whether the texture at an index is unusable. Negative indices, entries that
        /// aren't tavtc, and entries with neither texture count as disposed.
        /// </summary>
        public override bool rbfzx(int pPointIndex)
        {
            if (pPointIndex < 0)
            {
                return true;
            }

            tavtc pTexture = rbhoj.rbhzr(pPointIndex) as tavtc;
            if (pTexture != null)
            {
                // rbfbl takes precedence over rbfbk, matching the order rbhtj uses when disposing.
                if (pTexture.rbfbl != null)
                {
                    return pTexture.rbfbl.IsDisposed;
                }
                else if (pTexture.rbfbk != null)
                {
                    return pTexture.rbfbk.IsDisposed;
                }
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Copies a tavsq, taking only the vertices named by an index array; rbekc is used when
        /// present, otherwise rbekb.
        /// </summary>
        public override tawbn rbqzo(tawbn basePointSet)
        {
            tavsq pointSetGeneric = basePointSet as tavsq;
            if (pointSetGeneric == null)
            {
                return null;
            }
            var copy = new tavsq(this);
            // The copy's mode starts as rbelq and switches to rbelt only when the source has rbekn
            // vertices.
            copy.rbekj = tavvy.rbelq;
            if (pointSetGeneric.rbekn != null)
            {
                copy.rbekj = tavvy.rbelt;
                if (pointSetGeneric.rbekc != null)
                {
                    int count = pointSetGeneric.rbekc.Length;
                    copy.rbekn = new tavtj[count];
                    for (int i = 0; i < count; i++)
                    {
                        // The index array picks entries in its own order. For example, rbekc = {2,
                        // 0} fills the copy with source entries 2 and 0, in that order.
                        copy.rbekn[i] = pointSetGeneric.rbekn[(int)pointSetGeneric.rbekc[i]];
                    }
                }
                else if (pointSetGeneric.rbekb != null)
                {
                    int count = pointSetGeneric.rbekb.Length;
                    copy.rbekn = new tavtj[count];
                    for (int i = 0; i < count; i++)
                    {
                        copy.rbekn[i] = pointSetGeneric.rbekn[(int)pointSetGeneric.rbekb[i]];
                    }
                }
            }
            else if (pointSetGeneric.rbekk != null)
            {
                if (pointSetGeneric.rbekc != null)
                {
                    int count = pointSetGeneric.rbekc.Length;
                    copy.rbekk = new tavth[count];
                    for (int i = 0; i < count; i++)
                    {
                        copy.rbekk[i] = pointSetGeneric.rbekk[(int)pointSetGeneric.rbekc[i]];
                    }
                }
                else if (pointSetGeneric.rbekb != null)
                {
                    int count = pointSetGeneric.rbekb.Length;
                    copy.rbekk = new tavth[count];
                    for (int i = 0; i < count; i++)
                    {
                        copy.rbekk[i] = pointSetGeneric.rbekk[(int)pointSetGeneric.rbekb[i]];
                    }
                }
            }
            return copy;
        }

        /// <summary>
        /// Copies a tavsr by index array, as the other overload does; for mode rbelq, deepCopy
        /// selects the rbelf array instead of rbekl.
        /// </summary>
        public override tawbn rbqzo(tawbn basePointSet, bool deepCopy)
        {
            tavsr pointSet = basePointSet as tavsr;
            if (pointSet == null)
            {
                return null;
            }
            var copy = new tavsr(this);
            if (pointSet.rbekj == tavss.rbelq)
            {
                copy.rbekj = tavss.rbelq;
                if (pointSet.rbekc != null)
                {
                    int count = pointSet.rbekc.Length;
                    if (deepCopy)
                    {
                        // If the allocation runs out of memory, a full collection is forced and
                        // the allocation retried once; a second failure propagates to the caller.
                        try
                        {
                            copy.rbelf = new tavsw[count];
                        }
                        catch (OutOfMemoryException)
                        {
                            System.GC.Collect();
                            copy.rbelf = new tavsw[count];
                        }

                        for (int i = 0; i < count; i++)
                        {
                            // Each index is cast to int and used directly, so every entry must be
                            // within the source array's length.
                            copy.rbelf[i] = pointSet.rbelf[(int)pointSet.rbekc[i]];
                        }
                    }
                    else
                    {
                        try
                        {
                            copy.rbekl = new tavsz[count];
                        }
                        catch (OutOfMemoryException)
                        {
                            System.GC.Collect();
                            copy.rbekl = new tavsz[count];
                        }

                        for (int i = 0; i < count; i++)
                        {
                            copy.rbekl[i] = pointSet.rbekl[(int)pointSet.rbekc[i]];
                        }
                    }
                }
                else if (pointSet.rbekb != null)
                {
                    int count = pointSet.rbekb.Length;
                    if (deepCopy)
                    {
                        try
                        {
                            copy.rbelf = new tavsw[count];
                        }
                        catch (OutOfMemoryException)
                        {
                            System.GC.Collect();
                            copy.rbelf = new tavsw[count];
                        }

                        for (int i = 0; i < count; i++)
                        {
                            copy.rbelf[i] = pointSet.rbelf[(int)pointSet.rbekb[i]];
                        }
                    }
                    else
                    {
                        try
                        {
                            copy.rbekl = new tavsz[count];
                        }
                        catch (OutOfMemoryException)
                        {
                            System.GC.Collect();
                            copy.rbekl = new tavsz[count];
                        }

                        for (int i = 0; i < count; i++)
                        {
                            copy.rbekl[i] = pointSet.rbekl[(int)pointSet.rbekb[i]];
                        }
                    }
                }
            }
            else if (pointSet.rbekj == tavss.rbelt)
            {
                copy.rbekj = tavss.rbelt;
                if (pointSet.rbekc != null)
                {
                    int count = pointSet.rbekc.Length;

                    try
                    {
                        copy.rbelk = new tavtq[count];
                    }
                    catch (OutOfMemoryException)
                    {
                        copy.rbelk = new tavtq[count];
                        System.GC.Collect();
                    }

                    for (int i = 0; i < count; i++)
                    {
                        copy.rbelk[i] = pointSet.rbelk[(int)pointSet.rbekc[i]];
                    }
                }
                else if (pointSet.rbekb != null)
                {
                    int count = pointSet.rbekb.Length;

                    try
                    {
                        copy.rbelk = new tavtq[count];
                    }
                    catch (OutOfMemoryException)
                    {
                        System.GC.Collect();
                        copy.rbelk = new tavtq[count];
                    }

                    for (int i = 0; i < count; i++)
                    {
                        copy.rbelk[i] = pointSet.rbelk[(int)pointSet.rbekb[i]];
                    }
                }
            }
            return copy;
        }

        /// <summary>
        /// Walks the chunk chain through rbibk and replaces each chunk's rbgjc with a vertex set
        /// built from the first chunk's rbibj data.
        /// </summary>
        public override void rbqzp(tawbs chunk)
        {
            tawbs shape = chunk;
            tawbw initialData = chunk.rbibj;
            // The winding flag of the first chunk applies to every chunk in the chain.
            bool counterClockWise = chunk.rbgpg;

            for (; shape != null; shape = shape.rbibk)
            {
                // Chunks without a texture state rbiba take this untextured path; the else branch
                // builds textured vertices.
                if (shape.rbibe.rbiba == null)
                {
                    // New shape based on vertexes
                    tavsq triangles = new tavsq(this);
                    // The base color is used for every vertex when the shared data has no
                    // per-vertex colors rbiby.
                    int baseColor = shape.rbibe.rbiay.rbgzr.rbhbh();
                    // Mode rbiau builds tavth vertices with normals; any other mode builds tavtd
                    // vertices with position and color only.
                    if (shape.rbibi == tawbp.rbiau)
                    {
                        triangles.rbekj = tavvy.rbelq;
                        int count = shape.rbibf.Count;
                        triangles.rbekc = null;
                        triangles.rbekb = null;
                        tavth[] ResultVertexes = new tavth[count];

                        Vector3 norm = new Vector3();
                        // rbibf is read as a triangle list, three indices per triangle, so its
                        // count is expected to be a multiple of three.
                        for (int i = 0; i < count; i += 3)
                        {
                            var first = shape.rbibf[i];
                            for (int j = 0; j < 3; j++)
                            {
                                tavth point = new tavth();
                                int vertexIndex = i + j;
                                int curPoint = shape.rbibf[vertexIndex];
                                point.rbejm = new Vector3(initialData.rbibb[curPoint].X, initialData.rbibb[curPoint].Y, initialData.rbibb[curPoint].Z);
                                if (initialData.rbiby != null)
                                    point.Color = initialData.rbiby[curPoint];
                                else
                                    point.Color = baseColor;

                                // normal indexing
                                int normalIndex = curPoint;
                                // A per-corner normal index from rbibg is used when there is one;
                                // otherwise the position index doubles as the normal index.
                                if (shape.rbibg != null && vertexIndex < shape.rbibg.Count)
                                    normalIndex = shape.rbibg[vertexIndex];

                                // A supplied normal is normalized if needed and kept in norm, so
                                // later corners without a usable normal reuse it.
                                if (initialData.rbibc != null && normalIndex < initialData.rbibc.Length)
                                {
                                    point.rbejn = initialData.rbibc[normalIndex];
                                    if (!point.rbejn.IsNormalized)
                                        point.rbejn.Normalize();
                                    norm = point.rbejn;
                                }
                                else
                                {
                                    // Without a supplied normal, the first corner computes the
                                    // face normal. For example, first (0,0,0), a (1,0,0), b
                                    // (0,1,0) gives (-1,0,0) × (0,-1,0) = (0,0,1) when
                                    // counterClockWise is set.
                                    if (j == 0)
                                    {
                                        var a = shape.rbibf[i + 1];
                                        var b = shape.rbibf[i + 2];
                                        if (counterClockWise)
                                            point.rbejn = Vector3.Cross((initialData.rbibb[first] - initialData.rbibb[a]), (initialData.rbibb[first] - initialData.rbibb[b]));
                                        else
                                            point.rbejn = Vector3.Cross((initialData.rbibb[first] - initialData.rbibb[b]), (initialData.rbibb[first] - initialData.rbibb[a]));

                                        point.rbejn.Normalize();
                                        // A zero result, as from a degenerate triangle, is
                                        // replaced by the previous normal, which is (0,0,0) before
                                        // any normal has been found.
                                        if (point.rbejn.X == 0 && point.rbejn.Y == 0 && point.rbejn.Z == 0)
                                            point.rbejn = norm;

                                        norm = point.rbejn;
                                    }
                                    else
                                        point.rbejn = norm;
                                }
                                ResultVertexes[vertexIndex] = point;
                            }
                        }
                        triangles.rbekk = ResultVertexes;
                    }
                    else
                    {
                        // doesn't support normals
                        triangles.rbekj = tavvy.rbelm;
                        int vertexCount = shape.rbibf.Count;
                        tavtd[] resultVertexes = new tavtd[vertexCount];
                        for (int i = 0; i < vertexCount; i++)
                        {
                            tavtd vertex = new tavtd();
                            int index = shape.rbibf[i];
                            vertex.rbejm = initialData.rbibb[index];
                            if (initialData.rbiby != null)
                                vertex.Color = initialData.rbiby[index];
                            else
                                vertex.Color = baseColor;

                            resultVertexes[i] = vertex;
                        }
                        triangles.rbekl = resultVertexes;
                    }
                    // The previous vertex set is disposed before it is replaced.
                    if (shape.rbgjc != null)
                        shape.rbgjc.Dispose();

                    shape.rbgjc = triangles;
                }
                else
                {
                    // New textured shape based on vertexes
                    tavsq newBasePoint = new tavsq(this);
                    // The chunk's texture is registered at full opacity, and the index is kept in
                    // rbeke so rbhqc can release it later.
                    newBasePoint.rbeke = rbesd(shape.rbibe.rbiba, 255);
                    newBasePoint.rbekj = tavvy.rbelt;

                    int count = shape.rbibb.Count;
                    newBasePoint.rbekc = null;
                    newBasePoint.rbekb = null;

                    List<tavtj> ResultVertexes = new List<tavtj>();
                    Vector3 norm = new Vector3();
                    for (int i = 0; i < count; i += 3)
                    {
                        var first = shape.rbibf[i];
                        for (int j = 0; j < 3; j++)
                        {
                            tavtj point = new tavtj();
                            int vertexIndex = i + j;
                            int curPoint = shape.rbibf[vertexIndex];
                            point.rbejm = new Vector3(initialData.rbibb[curPoint].X, initialData.rbibb[curPoint].Y, initialData.rbibb[curPoint].Z);
                            // A texture coordinate is set only when its index is within rbibd;
                            // otherwise the vertex keeps its default coordinate.
                            if (shape.rbibh != null && vertexIndex < shape.rbibh.Count)
                            {
                                int textureCoordIndex = shape.rbibh[vertexIndex];
                                if (textureCoordIndex < initialData.rbibd.Length)
                                    point.rbejt = initialData.rbibd[textureCoordIndex];
                            }
                            
                            // normal indexing
                            int normalIndex = int.MaxValue;
                            if (shape.rbibg != null && vertexIndex < shape.rbibg.Count)
                                normalIndex = shape.rbibg[vertexIndex];

                            if (initialData.rbibc != null && normalIndex < initialData.rbibc.Length)
                            {
                                point.rbejn = initialData.rbibc[normalIndex];
                                if (!point.rbejn.IsNormalized)
                                    point.rbejn.Normalize();
                                norm = point.rbejn;
                            }
                            else
                            {
                                if (j == 0)
                                {
                                    var a = shape.rbibf[i + 1];
                                    var b = shape.rbibf[i + 2];
                                    if (counterClockWise)
                                        point.rbejn = Vector3.Cross((initialData.rbibb[first] - initialData.rbibb[a]), (initialData.rbibb[first] - initialData.rbibb[b]));
                                    else
                                        point.rbejn = Vector3.Cross((initialData.rbibb[first] - initialData.rbibb[b]), (initialData.rbibb[first] - initialData.rbibb[a]));

                                    point.rbejn.Normalize();
                                    if (point.rbejn.X == 0 && point.rbejn.Y == 0 && point.rbejn.Z == 0)
                                        point.rbejn = norm;

                                    norm = point.rbejn;
                                }
                                else
                                    point.rbejn = norm;
                            }
                            ResultVertexes.Add(point);
                        }
                    }
                    newBasePoint.rbekn = ResultVertexes.ToArray();

                    if (shape.rbgjc != null)
                        shape.rbgjc.Dispose();
                    shape.rbgjc = newBasePoint;
                }
            }
        }

        public override void rbhqb(object basePointSet, Matrix view, out float[] rotationX, out float[] rotationY, out float[] rotationZ)
        {
            // A value that isn't a tawbs reaches rbifc as null.
            RenderingEngineBase.rbifc(basePointSet as tawbs, view, out rotationX, out rotationY, out rotationZ);
        }

        /// <summary>
        /// Replaces the texture of a chunk: the new state is stored on the chunk, the old texture
        /// index is released if it is non-negative, and a new one is registered at full opacity.
        /// </summary>
        public override void rbhqc(tawbs complexChunk, tavws PState)
        {
            if (complexChunk != null)
            {
                tawbs ptr = complexChunk;
                ptr.rbibe.rbiba = PState;
                tavsq pointSetGeneric = ptr.rbgjc as tavsq;

                if (0 <= pointSetGeneric.rbeke)
                    rbhtj(pointSetGeneric.rbeke);

                pointSetGeneric.rbeke = rbesd(PState, 255);
            }
        }


        /// <summary>
        /// Passes a new vertex index list to the chunk through rbibt, then rebuilds the chunk chain
        /// with rbqzp.
        /// </summary>
        public override void rbhoy(tawbs complexChunk, int[] vertexIndexList)
        {
            if (complexChunk != null)
            {
                tawbs ptr = complexChunk;
                ptr.rbibt(vertexIndexList);
                rbqzp(ptr);
            }
        }

        #region Shape generators
        /// <summary>
        /// Creates sequential ushort indexes
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        private ushort[] CreateUshortIndexes(int count)
        {
            // The cast to ushort wraps above 65535. For example, I = 65536 gives index 0.
            ushort[] Result = new ushort[count];
            for (int I = 0; I < count; I++)
            {
                Result[I] = (ushort)I;
            }
            return Result;
        }

        /// <summary>
        /// Creates sequential uint indexes
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        private uint[] CreateUintIndexes(int count)
        {
            uint[] Result = new uint[count];
            for (uint I = 0; I < count; I++)
            {
                Result[I] = I;
            }
            return Result;
        }

        /// <summary>
        /// Reads OBJ-style text into a flat triangle list: each face line adds three vertices with
        /// a position, a normal and a fixed gray color.
        /// </summary>
        private tavth[] ParseObjVertices(string filecontent)
        {
            var vertices = new List<tavth>();
            var coordinates = new List<Vector3>();
            var normals = new List<Vector3>();

            // Lines are split on '\n' and '\r' is removed, so both Unix and Windows line endings
            // work.
            var lines = filecontent.Split('\n');
            var delimeter = new char[] { ' ' };
            var newLine = new char[] { '/' };
            for (var index = 0; index < lines.Length; index++)
            {
                string[] splitLine = lines[index].Replace("\r", "").Split(delimeter);
                // Tokens are tested with Contains, so "vn" and "vt" must be checked before "v",
                // because both also contain "v".
                if (splitLine[0].Contains("vn"))
                {
                    // normal
                    normals.Add(new Vector3(float.Parse(splitLine[1], CultureInfo.InvariantCulture), float.Parse(splitLine[2], CultureInfo.InvariantCulture), float.Parse(splitLine[3], CultureInfo.InvariantCulture)));
                }
                else if (splitLine[0].Contains("vt"))
                {
                    // texture coordinate
                    continue;
                }
                else if (splitLine[0].Contains("v"))
                {
                    // vertex
                    coordinates.Add(new Vector3(float.Parse(splitLine[1], CultureInfo.InvariantCulture), float.Parse(splitLine[2], CultureInfo.InvariantCulture), float.Parse(splitLine[3], CultureInfo.InvariantCulture)));
                }
                else if (splitLine[0].Contains("f"))
                {
                    // face
                    for (var i = 1; i <= 3; i++)
                    {
                        // Each face entry is read as position/texture/normal, and only the first
                        // and third parts are used. For example, "3/1/2" takes coordinates[2] and
                        // normals[1].
                        string[] lineSplit = splitLine[i].Split(newLine);
                        tavth vertex = new tavth();
                        // OBJ indices are 1-based, hence the -1; only the first three entries of a
                        // face are read, and the positions and normals must appear in the text
                        // before the faces that use them.
                        vertex.rbejm = coordinates[int.Parse(lineSplit[0]) - 1];
                        vertex.rbejn = normals[int.Parse(lineSplit[2]) - 1];
                        vertex.Color = ColorRD.FromArgb(135, 135, 135).rbhbh();
                        vertices.Add(vertex);
                    }
                }
            }

            return vertices.ToArray();
        }
        #endregion shape generators
    }
}
