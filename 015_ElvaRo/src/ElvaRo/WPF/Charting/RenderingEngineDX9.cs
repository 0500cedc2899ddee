/*
 * Direct3D 9 chart-rendering routines, built on SharpDX. They cover per-vertex normal sums,
 * parallel ray picking over triangle lists, and text drawing along two paths: D3DX fonts through a
 * sprite batch, or GDI+ text drawn into a bitmap and copied into a texture. Texture upload and
 * alpha helpers, render-target capture and viewport switching are also here. The members share the
 * device rbeph, the sprites rbemy and rbena, the font cache rbemr.rbejv, and the expiring-texture
 * list rbenb guarded by rbepj. The per-string rotated-text overload draws into rbena but never
 * calls Begin, so its list callers open and close the batch around it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX.Direct3D9;

namespace ElvaRo.WPF.Charting
{
    internal partial class RenderingEngineDX9 : RenderingEngineBase
    {
        #region Methods

        /// <summary>
        /// Adds one face normal per triangle into the per-vertex sums in args.rbevv. It covers
        /// index-buffer entries from rbevs up to rbevs + rbevt, three at a time, with positions
        /// read from args.rbevq. The sums are not normalised here.
        /// </summary>
        private static void ComputeNormalFast(xtxwb args)
        {
            int a = args.rbevs;
            int b = a + args.rbevt;
            var d_arrTriangles = args.rbevr;

            SharpDX.Vector3 n, u, v, a1, a2;
            float l, r;
            uint A4, A5, A6;
            tavti[] arrv = args.rbevq;
            SharpDX.Vector3[] d_arrNormalSum = args.rbevv;
            // The edges are u = p1 - p0 and v = p2 - p0, where p0, p1 and p2 come from the first,
            // second and third index of the triangle.
            for (int i1 = a; i1 < b; i1 += 3)
            {
                A4 = d_arrTriangles[i1];
                A5 = d_arrTriangles[i1 + 1];
                A6 = d_arrTriangles[i1 + 2];

                a2 = arrv[A5].rbejm;
                a1 = arrv[A4].rbejm;

                u.X = a2.X - a1.X;
                u.Y = a2.Y - a1.Y;
                u.Z = a2.Z - a1.Z;

                a2 = arrv[A6].rbejm;
                v.X = a2.X - a1.X;
                v.Y = a2.Y - a1.Y;
                v.Z = a2.Z - a1.Z;

                // A triangle is skipped entirely when either edge has a Y difference of negative
                // infinity. Its vertices then receive no contribution.
                if (u.Y != float.NegativeInfinity && v.Y != float.NegativeInfinity)
                {
                    n.X = u.Y * v.Z - u.Z * v.Y;
                    n.Y = u.Z * v.X - u.X * v.Z;
                    n.Z = u.X * v.Y - u.Y * v.X;
                    // Here l is the squared length of the cross product u × v, not its length.
                    l = n.X * n.X + n.Y * n.Y + n.Z * n.Z;

                    // A non-zero cross product is flipped and divided by its squared length, so
                    // the result has length 1/|u × v|. For example, u=(2,0,0) and v=(0,2,0) give
                    // n=(0,0,4) and l=16, so n becomes (0,0,-0.25). A degenerate triangle keeps n
                    // at zero and adds nothing.
                    if (l != 0)
                    {
                        r = -1F / l;
                        n.X *= r;
                        n.Y *= r;
                        n.Z *= r;
                    }

                    // The same face vector is added to all three corner vertices, so a shared
                    // vertex sums the contributions of every triangle around it.
                    d_arrNormalSum[A4].X += n.X;
                    d_arrNormalSum[A4].Y += n.Y;
                    d_arrNormalSum[A4].Z += n.Z;
                    d_arrNormalSum[A5].X += n.X;
                    d_arrNormalSum[A5].Y += n.Y;
                    d_arrNormalSum[A5].Z += n.Z;
                    d_arrNormalSum[A6].X += n.X;
                    d_arrNormalSum[A6].Y += n.Y;
                    d_arrNormalSum[A6].Z += n.Z;
                }
            }
        }

        /// <summary>
        /// Finds the nearest hit of the ray over a triangle list in parallel. The other two
        /// overloads repeat these steps with only the vertex type and the state class changed. On a
        /// miss, distance stays float.MaxValue and both indices stay -1.
        /// </summary>
        private void IntersectRay(tavth[] vertices, uint[] indices, SharpDX.Ray ray, int itemsPerSegment,
            out int itemIndex, out int segmentIndex, out float distance)
        {
            var a = new xtxxu();
            a.rbfat = ray;
            a.rbfam = vertices;
            a.rbevr = indices;
            itemIndex = -1;
            segmentIndex = -1;
            distance = float.MaxValue;
            // The triangle count is the index count divided by 3 when indices are given, otherwise
            // the vertex count divided by 3. Leftover entries are ignored.
            var b = a.rbfam.Length;
            if (a.rbevr != null)
            {
                b = a.rbevr.Length;
            }
            int c = -1;
            int d = -1;
            // The best distance starts at float.MaxValue and the best position at -1. A fresh
            // SpinLock is stored next to them in the shared state before the loop starts.
            a.rbfav = float.MaxValue;
            a.rbfaw = -1;
            a.rbfau = new System.Threading.SpinLock();
            if (a.rbevr != null)
            {
                // Indexed and non-indexed lists use different loop bodies on the state object,
                // with tavrp.rbegm as the parallel options.
                ParallelLoopResult a2 = Parallel.For(0, b / 3, tavrp.rbegm, a.rbfax);
            }
            else
            {
                ParallelLoopResult a3 = Parallel.For(0, b / 3, tavrp.rbegm, a.rbfay);
            }
            // The recorded position is split by integer arithmetic. For itemsPerSegment=600 and a
            // position of 1234, segmentIndex = 2 and the remainder 34 / 6 gives itemIndex 5. An
            // itemsPerSegment of zero would divide by zero here.
            if (0 <= a.rbfaw)
            {
                d = a.rbfaw / itemsPerSegment;
                c = (a.rbfaw - d * itemsPerSegment) / 6;
            }
            distance = a.rbfav;
            itemIndex = c;
            segmentIndex = d;
        }

        /// <summary>
        /// Same steps as the first overload, for tavtj vertices with the xtxxv state.
        /// </summary>
        private void IntersectRay(tavtj[] vertices, uint[] indices, SharpDX.Ray ray, int itemsPerSegment, out int itemIndex, out int segmentIndex, out float distance)
        {
            var a = new xtxxv();
            a.rbfat = ray;
            a.rbfam = vertices;
            a.rbevr = indices;
            itemIndex = -1;
            segmentIndex = -1;
            distance = float.MaxValue;
            var b = a.rbfam.Length;
            if (a.rbevr != null)
            {
                b = a.rbevr.Length;
            }
            int c = -1;
            int d = -1;
            a.rbfav = float.MaxValue;
            a.rbfaw = -1;
            a.rbfau = new System.Threading.SpinLock();
            if (a.rbevr != null)
            {
                ParallelLoopResult a2 = Parallel.For(0, b / 3, tavrp.rbegm, a.rbfax);
            }
            else
            {
                ParallelLoopResult a3 = Parallel.For(0, b / 3, tavrp.rbegm, a.rbfay);
            }
            if (0 <= a.rbfaw)
            {
                d = a.rbfaw / itemsPerSegment;
                c = (a.rbfaw - d * itemsPerSegment) / 6;
            }
            distance = a.rbfav;
            itemIndex = c;
            segmentIndex = d;
        }

        /// <summary>
        /// Same steps as the first overload, for tavti vertices with the xtxxw state.
        /// </summary>
        private void IntersectRay(tavti[] vertices, uint[] indices, SharpDX.Ray ray, int itemsPerSegment, out int itemIndex, out int segmentIndex, out float distance)
        {
            var a = new xtxxw();
            a.rbfat = ray;
            a.rbfam = vertices;
            a.rbevr = indices;
            itemIndex = -1;
            segmentIndex = -1;
            distance = float.MaxValue;
            var b = a.rbfam.Length;
            if (a.rbevr != null)
            {
                b = a.rbevr.Length;
            }
            int c = -1;
            int d = -1;
            a.rbfav = float.MaxValue;
            a.rbfaw = -1;
            a.rbfau = new System.Threading.SpinLock();
            if (a.rbevr != null)
            {
                ParallelLoopResult a2 = Parallel.For(0, b / 3, tavrp.rbegm, a.rbfax);
            }
            else
            {
                ParallelLoopResult a3 = Parallel.For(0, b / 3, tavrp.rbegm, a.rbfay);
            }
            if (0 <= a.rbfaw)
            {
                d = a.rbfaw / itemsPerSegment;
                c = (a.rbfaw - d * itemsPerSegment) / 6;
            }
            distance = a.rbfav;
            itemIndex = c;
            segmentIndex = d;
        }

        /// <summary>
        /// Shifts a symbol's vertices by (x, y). Only the first non-null array among rbelf and
        /// rbekl is changed.
        /// </summary>
        public override void rbjvg(tawbn g, float x, float y)
        {
            tavsr symb = g as tavsr;
            if (symb.rbelf != null)
            {
                int nSz = symb.rbelf.Length;
                var srcArr = symb.rbelf;
                // A new array replaces the old one, so the original array object is not modified.
                // Only rbejo, rbejp and Color are copied, and any other element fields are left at
                // their defaults.
                var modArr = new tavsw[nSz];
                for (int i = 0; i < nSz; i++)
                {
                    modArr[i].rbejo = srcArr[i].rbejo + x;
                    modArr[i].rbejp = srcArr[i].rbejp + y;
                    modArr[i].Color = srcArr[i].Color;
                }
                symb.rbelf = modArr;
            }
            else if (symb.rbekl != null)
            {
                int nSz = symb.rbekl.Length;
                var srcArr = symb.rbekl;
                var modArr = new tavsz[nSz];
                for (int i = 0; i < nSz; i++)
                {
                    modArr[i].rbejo = srcArr[i].rbejo + x;
                    modArr[i].rbejp = srcArr[i].rbejp + y;
                    modArr[i].Color = srcArr[i].Color;
                }
                symb.rbekl = modArr;
            }
        }

        public override void rbrdq(bool val)
        {
            rbicr = val;
        }
        /// <summary>
        /// Reports true only while rbeoc exists and has not been disposed.
        /// </summary>
        public override bool rbrdr() { return rbeoc != null && !rbeoc.IsDisposed; }


        /// <summary>
        /// Builds two triangles, six vertices in all, per text position for a rotated quad of size
        /// iW × iH. The output length is pos.Length * 6.
        /// </summary>
        tavtq[] CreateRotateTextVertices(PointFloat[] pos, float iW, float iH, float dX, float dY, int zIndexI)
        {
            int nTextCount = pos.Length;
            int field_vertCount = 4;

            // The unit square is scaled to half width and half height first, then rotated by -dY
            // degrees about Z. SharpDX multiplies row vectors, so the left matrix applies first.
            // For iW=10, iH=4 and dY=0 the corners become (5,-2), (5,2), (-5,2) and (-5,-2).
            SharpDX.Matrix my_transformMatrix = SharpDX.Matrix.Scaling(iW / 2.0f, iH / 2.0f, 0);


            SharpDX.Matrix matrix2 = SharpDX.Matrix.RotationZ((-(dY) * (3.1415927f)) / 180f);
            SharpDX.Vector2[] vertPos = new SharpDX.Vector2[field_vertCount];

            // The corners run in order (1,-1), (1,1), (-1,1), (-1,-1). The triangles below use
            // corners 3,0,2 and 0,1,2.
            vertPos[0].X = 1.0f; vertPos[0].Y = -1.0f; vertPos[1].X = 1.0f; vertPos[1].Y = 1.0f;
            vertPos[2].X = -1.0f; vertPos[2].Y = 1.0f; vertPos[3].X = -1.0f; vertPos[3].Y = -1.0f;

            for (int a = 0; a < field_vertCount; a++)
            {
                vertPos[a] = SharpDX.Vector2.TransformCoordinate(vertPos[a], my_transformMatrix * matrix2);
            }
            // Rotated corner offsets are truncated toward zero to whole pixels before they are
            // added to each position.
            float x3 = (int)vertPos[3].X, x0 = (int)vertPos[0].X, x2 = (int)vertPos[2].X, y3 = (int)vertPos[3].Y, y0 = (int)vertPos[0].Y, y2 = (int)vertPos[2].Y;
            float d3AU_0 = (int)vertPos[0].X, d3AU_1 = (int)vertPos[1].X, d3AU_2 = (int)vertPos[2].X, d3AU_3 = (int)vertPos[0].Y, d3AU_4 = (int)vertPos[1].Y, d3AU_5 = (int)vertPos[2].Y;

            int iTrgCount = 2;
            int vertCount = 3;
            var vertices = new tavtq[pos.Length * iTrgCount * vertCount];


            int field_vertIndex = 0;
            float dUpLft_x = 0, dUpRgt_x = 1, dUpLft_y = 0, dLoRgt_y = 1;
            for (int K = 0; K < nTextCount; K++)
            {
                // Each quad is centred half a pixel right of and above the given position.
                float dxC = (pos[K].X + 0.5f);
                float dyC = (pos[K].Y - 0.5f);
                // Texture coordinates map corner 3 to (0,0), corner 0 to (1,0), corner 2 to (0,1)
                // and corner 1 to (1,1).
                vertices[field_vertIndex++] = new tavtq(dxC + x3, dyC + y3, 0.0f, 1.0f, zIndexI, dUpLft_x, dUpLft_y);
                vertices[field_vertIndex++] = new tavtq(dxC + x0, dyC + y0, 0.0f, 1.0f, zIndexI, dUpRgt_x, dUpLft_y);
                vertices[field_vertIndex++] = new tavtq(dxC + x2, dyC + y2, 0.0f, 1.0f, zIndexI, dUpLft_x, dLoRgt_y);
                vertices[field_vertIndex++] = new tavtq(dxC + d3AU_0, dyC + d3AU_3, 0.0f, 1.0f, zIndexI, dUpRgt_x, dUpLft_y);
                vertices[field_vertIndex++] = new tavtq(dxC + d3AU_1, dyC + d3AU_4, 0.0f, 1.0f, zIndexI, dUpRgt_x, dLoRgt_y);
                vertices[field_vertIndex++] = new tavtq(dxC + d3AU_2, dyC + d3AU_5, 0.0f, 1.0f, zIndexI, dUpLft_x, dLoRgt_y);

            }

            return vertices;
        }

        /// <summary>
        /// This engine produces no image texture here. It returns null, sets the out texture to
        /// null and leaves every ref argument untouched.
        /// </summary>
        public override tawca rbrds(int nImgW, int nImgH, int type, tavvp symbProps, bool bLoseable, int nSetupId, ref int[][] fontIndices, ref int[,] s_indexTable, ref float fMax, ref float fMin, out tawca imgDataTex)
        {
            imgDataTex = null;
            return null;
        }

        public override PointFloat[] rbrdt(PointFloat[] pt)
        {
            return RenderingEngineBase.rbidt(pt);
        }



        /// <summary>
        /// Returns a D3DX font for the font description, cached in rbemr.rbejv keyed by that
        /// description. A null description throws tawbo.
        /// </summary>
        SharpDX.Direct3D9.Font ResolveSdxFont(tavxo font)
        {
            if (font == null)
                throw new tawbo(EngineMessageType.InvalidPropertySetting, tawgm.rbqwg(29612), DateTime.Now, null);
            SharpDX.Direct3D9.Font retFont;
            if (!rbemr.rbejv.ContainsKey(font))
            {
                retFont = Resolve_Font_DX9(rbeph, font);
                rbemr.rbejv.Add(font, retFont);
            }
            else
            {
                retFont = rbemr.rbejv[font];
            }
            // A cached entry that is null or disposed is rebuilt and overwritten. This also covers
            // the null that Resolve_Font_DX9 returns while no device exists.
            if (retFont == null || retFont.IsDisposed)
            {
                retFont = Resolve_Font_DX9(rbeph, font);
                rbemr.rbejv[font] = retFont;
            }
            return retFont;
        }
        /// <summary>
        /// Creates a SharpDX font on dev. It returns null when rbeph is null, whatever dev is.
        /// </summary>
        SharpDX.Direct3D9.Font Resolve_Font_DX9(SharpDX.Direct3D9.Device dev, tavxo font)
        {
            if (rbeph == null)
            {
                return null;
            }
            var weight = font.rbhbt;
            SharpDX.Direct3D9.FontQuality qual = SharpDX.Direct3D9.FontQuality.ClearType;

            // The pixel height is the font size × the vertical DPI factor × rbeqp, truncated to
            // int when the font is created.
            float fSiz = font.rbgfm * m_sizeDpiFactor.Height * rbeqp;
            // Only rbgpi changes the quality, to non-antialiased. Every other setting keeps
            // ClearType.
            switch (m_fontsQuality)
            {
                case tavvc.rbgpi:
                    qual = SharpDX.Direct3D9.FontQuality.NonAntialiased;
                    break;
                case tavvc.rbgpj:
                    break;
                case tavvc.rbgpk:
                    break;
                default:
                    break;
            }

            // Following the SharpDX Font constructor, width 0 and mip levels 0 are passed,
            // font.rbhbs goes in as the italic flag and font.rbhbr as the face name.
            return new SharpDX.Direct3D9.Font(dev, (int)fSiz, 0, weight, 0, font.rbhbs, SharpDX.Direct3D9.FontCharacterSet.Default,
                SharpDX.Direct3D9.FontPrecision.Default, qual, SharpDX.Direct3D9.FontPitchAndFamily.Default, font.rbhbr);
        }

        /// <summary>
        /// Outside WPF the factor is rbeqo divided by the horizontal DPI factor. Inside WPF it is
        /// always 1.
        /// </summary>
        private float FontScalingFactor()
        {
            if (!m_bIsWPFControl)
                return (rbeqo / m_sizeDpiFactor.Width);
            else
                return 1;
        }

        /// <summary>
        /// Draws unrotated text with the cached D3DX font through sprite rbemy. It returns without
        /// drawing when there is no device.
        /// </summary>
        void DrawStringStd(string str, PointFloat pos, tavxo font, ColorRD color, tavvt alignmentH, tavvt alignmentV)
        {
            if (rbeph == null)
                return;
            {

                var sdxFont = ResolveSdxFont(font);
                // The rectangle has zero size at pos. With NoClip, the alignment flags place the
                // text relative to that single point.
                SharpDX.Mathematics.Interop.RawRectangle recFont = new SharpDX.Mathematics.Interop.RawRectangle((int)pos.X, (int)pos.Y, 0, 0);
                recFont.Right = recFont.Left; recFont.Bottom = recFont.Top;

                // rbgfn maps to Right/Bottom, rbgsk to Center/VerticalCenter and rbgfo to
                // Left/Top. Any other value adds no flag for that axis.
                var flags = (int)FontDrawFlags.NoClip;
                if (alignmentH == tavvt.rbgfn)
                    flags += (int)FontDrawFlags.Right;
                else if (alignmentH == tavvt.rbgsk)
                    flags += (int)FontDrawFlags.Center;
                else if (alignmentH == tavvt.rbgfo)
                    flags += (int)FontDrawFlags.Left;

                if (alignmentV == tavvt.rbgfn)
                    flags += (int)FontDrawFlags.Bottom;
                else if (alignmentV == tavvt.rbgsk)
                    flags += (int)FontDrawFlags.VerticalCenter;
                else if (alignmentV == tavvt.rbgfo)
                    flags += (int)FontDrawFlags.Top;
                if (sdxFont != null)
                {
                    SharpDX.Mathematics.Interop.RawColorBGRA colorSdx;
                    colorSdx.A = color.A;
                    colorSdx.B = color.B;
                    colorSdx.G = color.G;
                    colorSdx.R = color.R;
                    float screenDpiModifier = 1;
                    // Outside WPF the anchor is divided by the factor and the sprite is scaled by
                    // it, so the text lands back on pos. With a factor of 1.5, pos (300,150)
                    // becomes (200,100) and is scaled back to (300,150). In WPF the transform of
                    // rbemy is left as it is.
                    if (!m_bIsWPFControl)
                    {
                        screenDpiModifier = FontScalingFactor();
                        SharpDX.Matrix mstrx = SharpDX.Matrix.Scaling(screenDpiModifier, screenDpiModifier, 0);

                        recFont.Left = (int)(recFont.Left / screenDpiModifier);
                        recFont.Top = (int)(recFont.Top / screenDpiModifier);
                        recFont.Right = recFont.Left;
                        recFont.Bottom = recFont.Top;

                        rbemy.Transform = mstrx;
                    }
                    // The batch is flushed and ended right after this one string, so each call is
                    // its own sprite batch.
                    rbemy.Begin(SpriteFlags.AlphaBlend);
                    rbeta(1, 5, 6);

                    sdxFont.DrawText(rbemy, str, recFont, (FontDrawFlags)flags, colorSdx);
                    rbemy.Flush();
                    rbemy.End();
                }
            }
        }



        /// <summary>
        /// Draws a single string through the GDI+ path in DrawString and disposes the temporary
        /// text object afterwards.
        /// </summary>
        void DrawStringSydrDrawing(string str, PointFloat pos, tavxo font, ColorRD color, tavvt alignmentH, tavvt alignmentV)
        {
            RectangleRD rectText = default(RectangleRD);
            tavxd textObject = new tavxd(null, null, str, pos, font, color, alignmentH, alignmentV, 0, ref rectText);
            DrawString(new List<tavxd>() { textObject });
            textObject.Dispose();
            textObject = null;
        }
        /// <summary>
        /// Renders each text with GDI+ into a bitmap from rbene, copies the bitmap into a texture
        /// and draws that texture with rberp. rbene is created on first use at the back-buffer
        /// size.
        /// </summary>
        void DrawString(List<tavxd> texts)
        {
            if (rbeph == null)
                return;

            if (texts == null || texts.Count == 0)
            {
                return;
            }
            if (rbene == null)
            {
                rbene = new tawbz(m_iBackBufferW, m_iBackBufferH, this);
            }

            foreach (var t in texts)
            {
                System.Drawing.Brush systemDrawingBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(t.m_color.Color));

                // Measure and Draw the String
                if (t.rbgxg == RectangleRD.Empty && t.rbgwy != null)
                {
                    // An empty measured rectangle is filled in on the text object itself, so later
                    // calls reuse the measurement.
                    t.rbgxg = rbhne(t.rbgwy, t.rbgjr);
                }
                float w = t.rbgxg.Width;
                float h = t.rbgxg.Height;
                // The angle is negated and converted to radians. rbidr returns the extents of the
                // rotated w × h box that are used for alignment and bitmap size.
                float dAngleRad = -(float)(Math.PI / 180.0 * t.m_dAngle);
                float xMax, xMin, yMax, yMin;
                RenderingEngineBase.rbidr(w, h, dAngleRad, out xMax, out xMin, out yMax, out yMin);

                float x_adjust = 0;
                float y_adjust = 0;
                // rbgfn puts the box's right or bottom edge on the anchor, rbgfo puts its left or
                // top edge there, and anything else centres it. For xMin=-20 and xMax=20, rbgfn
                // moves the centre 20 left, so the box spans 40 pixels ending at the anchor.
                if (t.rbgxe == tavvt.rbgfn)
                { x_adjust = -xMax; }
                else if (t.rbgxe == tavvt.rbgfo)
                { x_adjust = -xMin; }

                if (t.rbgxf == tavvt.rbgfn)
                { y_adjust = -yMax; }
                else if (t.rbgxf == tavvt.rbgfo)
                { y_adjust = -yMin; }

                // The bitmap size is the rotated extent rounded up.
                int nWidth = (int)Math.Ceiling(xMax - xMin);
                int nHeight = (int)Math.Ceiling(yMax - yMin);
                var txt = rbene.rbiig(nWidth, nHeight, m_sizeDpiFactor.Width);

                var g = txt.rbiib;
                g.Clear(System.Drawing.Color.Transparent);

                // Integer division gives the bitmap centre, so an odd width of 7 puts x at 3.
                float x = nWidth / 2;
                float y = nHeight / 2;
                // The transform rotates first and then translates, because of Append, so text
                // rotates about its own centre and is then moved to the bitmap centre.
                g.SetClip(new System.Drawing.RectangleF(0, 0, nWidth * 2, nHeight * 2));
                System.Drawing.Drawing2D.Matrix oldMatrix = g.Transform;
                g.RotateTransform((float)(-t.m_dAngle));
                g.TranslateTransform(x, y, System.Drawing.Drawing2D.MatrixOrder.Append);
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                float screenDpiModifier = rbesb(rbepo);
                // The rectangle starts at -w/2, -h/2 but its size is scaled by the DPI modifier.
                // It is centred on the origin only when the modifier is 1.
                System.Drawing.RectangleF rect = new System.Drawing.RectangleF(-w / 2.0f, -h / 2.0f, (w * screenDpiModifier), (h * screenDpiModifier));
                System.Drawing.Font sysFont = tavsv.rbfbc(t.rbgjr, rbesc(g));
                g.DrawString(t.rbgwy, sysFont, systemDrawingBrush, rect);

                // The locked area and the copy cover the square of side rbegt at 4 bytes per
                // pixel, not just nWidth × nHeight.
                var data = txt.rbgte.LockBits(new System.Drawing.Rectangle(0, 0, txt.rbegt, txt.rbegt), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                tavtc tex = rbhoj.rbhzr(txt.rbekd) as tavtc;

                // The target texture is looked up in the registry rbhoj by the bitmap's key rbekd.
                CopyToTexture(tex.rbfbk, data.Scan0, txt.rbegt, txt.rbegt, txt.rbegt * txt.rbegt * 4);
                txt.rbgte.UnlockBits(data);

                // The bitmap centre is placed on the aligned anchor, and adding 0.5 before
                // truncation rounds positive coordinates.
                rberp(tex,
                     (int)(t.rbgxd.X + x_adjust - nWidth / 2f + 0.5f), (int)(t.rbgxd.Y + y_adjust - nHeight / 2f + 0.5f), txt.rbegt - 1, txt.rbegt - 1);
                // Restores the Graphics transform saved before the rotation, so the reused bitmap
                // starts untransformed next time.
                txt.rbiib.Transform = oldMatrix;
            }
        }
        /// <summary>
        /// Despite the name, this overload goes through the GDI+ DrawString path with both
        /// alignments set to rbgsk. The alignment point is not passed on.
        /// </summary>
        void DrawRotatedString(string str, PointFloat pos, PointFloat alignment, tavxo font, ColorRD color, double angle, ref RectangleRD rectTextInOut)
        {
            tavxd textObject = new tavxd(null, null, str, pos, font, color, tavvt.rbgsk, tavvt.rbgsk, angle, ref rectTextInOut);
            DrawString(new List<tavxd>() { textObject });
            textObject.Dispose();
        }

        /// <summary>
        /// Creates the sprite on rbeph when it is missing or has been disposed.
        /// </summary>
        private void EnsureSprite(ref Sprite sprite)
        {
            if (sprite == null || sprite.IsDisposed)
            {
                sprite = new Sprite(rbeph);
            }
        }

        /// <summary>
        /// Draws a batch of rotated texts with D3DX fonts inside one rbena sprite batch. Empty
        /// strings are skipped.
        /// </summary>
        void DrawRotatedString(List<tavxd> texts, bool bDrawToTransparentBg = false)
        {
            if (rbeph == null)
                return;

            if (texts == null || texts.Count == 0)
            {
                return;
            }

            EnsureSprite(ref rbena);
            rbena.Begin(SpriteFlags.AlphaBlend);
            rbeta(1, 5, 6);
            // Stencil testing is switched on for a transparent background and is not switched off
            // again here.
            if (bDrawToTransparentBg)
            {
                rbeph.SetRenderState(RenderState.StencilEnable, true);
            }

            foreach (var t in texts)
            {
                if (!string.IsNullOrEmpty(t.rbgwy))
                {
                    // Passing t.rbgxg by reference stores any new measurement back on the text
                    // object.
                    DrawRotatedString(t.rbgwy, t.rbgxd, t.rbgxj, t.rbgxe, t.rbgxf, t.rbgjr, t.m_color, t.m_dAngle, ref t.rbgxg, 0f);
                }
            }
            rbena.End();
        }

        /// <summary>
        /// Same as the batch above, but each text is raised by 20% of its measured height. Height
        /// 15 gives a 3-pixel lift after truncation.
        /// </summary>
        void DrawRotatedStringUpperMargin(List<tavxd> texts, bool bDrawToTransparentBg = false)
        {
            if (rbeph == null)
                return;

            if (texts == null || texts.Count == 0)
            {
                return;
            }

            EnsureSprite(ref rbena);
            rbena.Begin(SpriteFlags.AlphaBlend);
            rbeta(1, 5, 6);
            if (bDrawToTransparentBg)
            {
                rbeph.SetRenderState(RenderState.StencilEnable, true);
            }

            foreach (var t in texts)
            {
                if (!string.IsNullOrEmpty(t.rbgwy))
                {
                    // A local copy is measured, so here the text object's rectangle is not
                    // updated.
                    RectangleRD rectText = t.rbgxg;
                    DrawRotatedString(t.rbgwy, t.rbgxd, t.rbgxj, t.rbgxe, t.rbgxf, t.rbgjr, t.m_color, t.m_dAngle, ref rectText, rectText.Height * 0.2f);
                }
            }
            rbena.End();
        }

        /// <summary>
        /// Draws one rotated string into the already begun rbena batch and resets the sprite
        /// transform afterwards.
        /// </summary>
        void DrawRotatedString(string str, PointFloat pos, PointFloat alignment, tavvt alignmentH, tavvt alignmentV, tavxo font, ColorRD color, double angle, ref RectangleRD rectTextInOut, float fUpperMargin = 0f)
        {
            if (string.IsNullOrEmpty(str))
                return;

            var sdxFont = ResolveSdxFont(font);

            EnsureSprite(ref rbena);

            // Measures the text only when no rectangle is supplied, and writes the result back to
            // the caller.
            if (rectTextInOut == RectangleRD.Empty && str != null)
            {
                rectTextInOut = rbhne(str, font);
            }
            float w = rectTextInOut.Width;
            float h = rectTextInOut.Height;
            // Rotates the corners of a w × h box centred on the origin by -angle degrees to find
            // the rotated bounds.
            SharpDX.Matrix mrt = SharpDX.Matrix.RotationZ(-(float)(Math.PI / 180.0 * angle));
            int field_arrLength = 4;
            SharpDX.Vector2[] arrVec_0 = new SharpDX.Vector2[field_arrLength];
            arrVec_0[0].X = -w / 2; arrVec_0[0].Y = -h / 2;
            arrVec_0[1].X = w / 2; arrVec_0[1].Y = -h / 2;
            arrVec_0[2].X = w / 2; arrVec_0[2].Y = h / 2;
            arrVec_0[3].X = -w / 2; arrVec_0[3].Y = h / 2;
            for (int i = 0; i < field_arrLength; i++)
            {
                arrVec_0[i] = SharpDX.Vector2.TransformCoordinate(arrVec_0[i], mrt);
            }

            // X0 and Y0 end up as the maximum X and Y, and X1 and Y1 as the minimum, because they
            // start at the opposite extremes.
            float arrVec_0X0, arrVec_0X1, arrVec_0Y0, arrVec_0Y1, fAdjustX = 0, fAdjustY = 0;
            arrVec_0X0 = float.MinValue; arrVec_0X1 = float.MaxValue; arrVec_0Y0 = float.MinValue; arrVec_0Y1 = float.MaxValue;
            for (int i = 0; i < field_arrLength; ++i)
            {
                if (arrVec_0[i].X > arrVec_0X0)
                    arrVec_0X0 = arrVec_0[i].X;
                if (arrVec_0[i].X < arrVec_0X1)
                    arrVec_0X1 = arrVec_0[i].X;
                if (arrVec_0[i].Y > arrVec_0Y0)
                    arrVec_0Y0 = arrVec_0[i].Y;
                if (arrVec_0[i].Y < arrVec_0Y1)
                    arrVec_0Y1 = arrVec_0[i].Y;
            }
            // rbgfn aligns the far edge of the rotated bounds to pos and rbgfo the near edge.
            // Other values leave the text centred, as in DrawString.
            if (alignmentH == tavvt.rbgfn)
            { fAdjustX = -arrVec_0X0; }
            else if (alignmentH == tavvt.rbgfo)
            { fAdjustX = -arrVec_0X1; }
            if (alignmentV == tavvt.rbgfn)
            { fAdjustY = -arrVec_0Y0; }
            else if (alignmentV == tavvt.rbgfo)
            { fAdjustY = -arrVec_0Y1; }

            // The translation is truncated to whole pixels.
            SharpDX.Matrix arrMat_1 = SharpDX.Matrix.Translation((int)(pos.X + fAdjustX), (int)(pos.Y + fAdjustY), 0);

            if (sdxFont != null)
            {
                // The alignment point shifts the text by a fraction of its size. The rectangle's
                // right and bottom are the raw width and height, not offset plus size.
                int texOffsetX = RenderingEngineBase.rbieg(-alignment.X * w);
                int texOffsetY = RenderingEngineBase.rbieg(-alignment.Y * h);
                float w_a = rectTextInOut.Width; float dH_a = rectTextInOut.Height;
                SharpDX.Mathematics.Interop.RawRectangle recFont = new SharpDX.Mathematics.Interop.RawRectangle(texOffsetX, texOffsetY, (int)(w_a), (int)(dH_a));

                SharpDX.Mathematics.Interop.RawColorBGRA colorSdx;
                colorSdx.A = color.A;
                colorSdx.B = color.B;
                colorSdx.G = color.G;
                colorSdx.R = color.R;

                // In WPF the text is rotated, then translated. Otherwise it is also scaled by the
                // factor, and the rectangle's left and top are divided by the same factor to
                // match, and right and bottom collapse onto them.
                if (m_bIsWPFControl)
                    rbena.Transform = mrt * arrMat_1;
                else
                {
                    float screenDpiModifier = FontScalingFactor();
                    rbena.Transform = mrt * SharpDX.Matrix.Scaling(screenDpiModifier, screenDpiModifier, 0) * arrMat_1;

                    recFont.Left = (int)(recFont.Left / screenDpiModifier);
                    recFont.Top = (int)(recFont.Top / screenDpiModifier);
                    recFont.Right = recFont.Left;
                    recFont.Bottom = recFont.Top;
                }

                // The upper margin moves the text up by the truncated number of pixels.
                recFont.Top -= (int)fUpperMargin;
                recFont.Bottom -= (int)fUpperMargin;

                sdxFont.DrawText(rbena, str, recFont, FontDrawFlags.NoClip, colorSdx);
            }
            // The reset runs even when no font was resolved, so later sprite draws are not
            // rotated.
            rbena.Transform = SharpDX.Matrix.Identity;
        }

        /// <summary>
        /// Uploads 32-bit pixel rows from unmanaged memory into mip level 0 of the texture. Null or
        /// disposed textures and zero sizes are ignored.
        /// </summary>
        private static void CopyToTexture(Texture tex, IntPtr d_dataVal, int iWidth, int iHeight, int count)
        {
            if (tex == null || tex.IsDisposed || iWidth == 0 || iHeight == 0)
            {
                return;
            }
            SharpDX.DataStream data_strm = null;
            SharpDX.DataRectangle data_dr = tex.LockRectangle(0, LockFlags.None, out data_strm);

            if (data_strm != null)
            {
                int iPos = 0;
                // A source row is 4 × iWidth bytes. With iWidth=100 and a pitch of 512, each
                // 400-byte row is followed by 112 zero bytes.
                int diff = 4 * iWidth;
                int dataData_Pitch = data_dr.Pitch;
                // Only when the pitch matches the row size are all count bytes written in one
                // block.
                if (diff != dataData_Pitch)
                {
                    int iLowPart = dataData_Pitch - diff;
                    byte[] arrLowPart = new byte[iLowPart];
                    for (int i = 0; i < iHeight; ++i)
                    {
                        data_strm.Write(d_dataVal, iPos, diff);
                        data_strm.Write(arrLowPart, 0, iLowPart);
                        iPos += diff;
                    }
                }
                else
                    data_strm.Write(d_dataVal, 0, count);
                data_strm.Dispose();
            }
            // The texture is unlocked whether or not a stream was obtained.
            tex.UnlockRectangle(0);
        }

        /// <summary>
        /// Captures a render target into a tawbg. A non-negative index takes the surface from the
        /// registry rbhoj, otherwise render target 0 of the device is used.
        /// </summary>
        private tavws CaptureRenderTarget(SharpDX.Direct3D9.ImageFileFormat format, int renderTargetIndex = -1)
        {
            Surface renderTargetToCopy = null;
            if (0 <= renderTargetIndex)
            {
                renderTargetToCopy = rbhoj.rbhzr(renderTargetIndex).rbren() as Surface;
            }
            else
            {
                renderTargetToCopy = rbeph.GetRenderTarget(0);
            }

            tavws capture;
            // Direct3D 9 GetRenderTargetData does not accept a multisampled source. Without
            // multisampling the pixels go through a system-memory surface of the same size and
            // format.
            if (rbeov.MultiSampleType == MultisampleType.None)
            {
                // The temporary surface is disposed as soon as the capture object has been built
                // from it.
                Surface managedBuffer = Surface.CreateOffscreenPlain(rbeph, renderTargetToCopy.Description.Width, renderTargetToCopy.Description.Height, renderTargetToCopy.Description.Format, Pool.SystemMemory);

                rbeph.GetRenderTargetData(renderTargetToCopy, managedBuffer);
                capture = new tawbg(managedBuffer);
                managedBuffer.Dispose();
            }
            else
            {
                // With multisampling the render target itself is passed to the capture object.
                capture = new tawbg(renderTargetToCopy);
            }

            // The render-target surface reference is disposed in both cases, including the one
            // taken from the registry.
            renderTargetToCopy.Dispose();

            return capture;
        }

        /// <summary>
        /// Uploads managed byte rows into mip level 0, padding each row to the pitch. Null,
        /// disposed or empty inputs are ignored.
        /// </summary>
        private static void CopyToTexture(Texture texL, byte[] arrValues, int iWidth, int iHeight, ColorRD[] palette = null)
        {
            if (texL == null || texL.IsDisposed || arrValues == null || iWidth == 0 || iHeight == 0)
            {
                return;
            }
            SharpDX.DataStream texL_strm = null;
            SharpDX.DataRectangle texL_dr = texL.LockRectangle(0, LockFlags.None, out texL_strm);

            if (texL_strm != null)
            {
                int iPos = 0;
                // A non-null palette switches the row size to one byte per pixel. Without it the
                // row size is 4 × iWidth bytes.
                int diff = palette == null ? 4 * iWidth : iWidth;
                int texL_dr_Pitch = texL_dr.Pitch;
                if (diff != texL_dr_Pitch)
                {
                    int iLowPart = texL_dr_Pitch - diff;
                    byte[] arrLowPart = new byte[iLowPart];
                    for (int i = 0; i < iHeight; ++i)
                    {
                        texL_strm.Write(arrValues, iPos, diff);
                        texL_strm.Write(arrLowPart, 0, iLowPart);
                        iPos += diff;
                    }
                }
                else
                    texL_strm.Write(arrValues, 0, arrValues.Length);
                texL_strm.Dispose();
            }
            texL.UnlockRectangle(0);
        }

        /// <summary>
        /// Removes the texture from the expiring list under the rbepj lock. It does nothing when
        /// the list is null.
        /// </summary>
        private void AddTextureActivate(tavtc texture)
        {
            lock (rbepj)
            {
                if (rbenb != null)
                    rbenb.Remove(texture);
            }
        }

        /// <summary>
        /// Adds the texture to the expiring list under the same lock.
        /// </summary>
        private void AddExpiringTexture(tawca texture)
        {
            lock (rbepj)
            {
                rbenb.Add(texture);
                // For tavtc textures, rbfbn is set to AddTextureActivate, so invoking it removes
                // that texture from rbenb again.
                if (texture is tavtc)
                    (texture as tavtc).rbfbn = AddTextureActivate;
            }
        }

        /// <summary>
        /// Scales the byte at offset 3 of every 4-byte group in mip level 0 by alpha/255. Null or
        /// disposed textures are ignored.
        /// </summary>
        private static void MultiplyTextureAlpha(Texture tex, int alpha)
        {
            if (tex != null && !tex.IsDisposed)
            {
                SharpDX.DataStream texL_strm = null;
                tex.LockRectangle(0, LockFlags.None, out texL_strm);

                if (texL_strm != null)
                {
                    int nL = (int)texL_strm.Length;
                    byte[] arrValues = new byte[texL_strm.Length];
                    texL_strm.ReadRange<byte>(arrValues, 0, nL);
                    // Integer arithmetic truncates the result. A value of 200 with alpha 128
                    // becomes 25600/255 = 100. Alpha 255 keeps values and 0 clears them, and for
                    // alpha from 0 to 255 the result stays within byte range.
                    for (int i = 3; i < nL; i += 4)
                        arrValues[i] = (byte)((uint)(arrValues[i] * alpha) / 255);

                    // The stream is rewound so the modified bytes overwrite the ones just read.
                    texL_strm.Position = 0;

                    texL_strm.WriteRange<byte>(arrValues);

                    texL_strm.Dispose();
                }
                tex.UnlockRectangle(0);
            }
        }

        /// <summary>
        /// Computes triangle normals in parallel over a non-indexed list, where every three
        /// consecutive vertices form a triangle. Trailing vertices are ignored.
        /// </summary>
        internal static void ComputeTriangleNormals(tavtj[] vertices, bool bInvert)
        {
            var a = new xtxxx();
            a.rbfam = vertices;
            int b = a.rbfam.Length / 3;
            // The sign stored in the state is -1 when the normals are inverted and 1 otherwise.
            a.rbfan = bInvert ? -1.0f : 1.0f;
            ParallelLoopResult a2 = Parallel.For(0, b, tavrp.rbegm, a.rbfaz);
        }

        /// <summary>
        /// Builds polygon vertices with rbiex and copies only position and colour into a new rbekl
        /// array on the mesh, replacing any previous one.
        /// </summary>
        void CreatePolygon(ref tavsq mesh, ref SharpDX.Vector3[] points, int[] indices, tavvz props, int nSetupId, bool bClosed)
        {
            tawbl[] arrVertices = rbiex(points, (uint[])null, bClosed, props, nSetupId, indices);
            int c_arrv = arrVertices.Length;
            mesh.rbekl = new tavtd[c_arrv];
            for (int i = 0; i < c_arrv; ++i)
            {
                mesh.rbekl[i].rbejm = arrVertices[i].rbejm;
                mesh.rbekl[i].Color = arrVertices[i].Color;
            }
        }

        /// <summary>
        /// This engine always reports that it has no rendered image.
        /// </summary>
        public override bool HasRenderedImage
        {
            get
            {
                return false;
            }
        }

        protected override void rbrdu()
        {
        }

        /// <summary>
        /// Sets the device viewport to the rectangle, truncated to int, with depth from 0 to 1. It
        /// returns the previous viewport so a caller can restore it.
        /// </summary>
        public override RectangleRD rbrdv(RectangleRD viewportRect)
        {
            SharpDX.Mathematics.Interop.RawViewport viewport = default(SharpDX.Mathematics.Interop.RawViewport);
            viewport.X = (int)viewportRect.X;
            viewport.Y = (int)viewportRect.Y;
            viewport.Width = (int)viewportRect.Width;
            viewport.Height = (int)viewportRect.Height;
            viewport.MinDepth = 0f;
            viewport.MaxDepth = 1f;
            // With no device, nothing is set and RectangleRD.Empty is returned.
            RectangleRD oldViewport = RectangleRD.Empty;
            if (rbeph != null)
            {
                oldViewport = new RectangleRD(rbeph.Viewport.X, rbeph.Viewport.Y, rbeph.Viewport.Width, rbeph.Viewport.Height);
                rbeph.Viewport = viewport;
            }
            return oldViewport;
        }
        #endregion Methods
    }
}
