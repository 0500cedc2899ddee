/*
 * Draws lines, markers, grids and flat quads through a Direct3D 11 device context (fcwax) from
 * SharpDX. SetLineData builds a vertex array for one marker shape and stores it on a gtaqf object,
 * and DrawLines later draws linked lists of these objects in up to three passes.
 * RecalculateLineConstants and RecalculateMarkerPoints keep two constant buffers current, and each
 * uploads only when its inputs change. The fields fcwjf, fcwjg, fcwjj, fcwjk and fcwjl cache the
 * currently bound pipeline objects so that unchanged bindings are skipped. Throughout the file,
 * each state change is followed by ceibn only while fcwcx is set.
 */
using ElvaRo.RenderingDefinitions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SharpDX;

using SharpDX.Direct3D11;
using SharpDX.Direct3D;

using Buffer = SharpDX.Direct3D11.Buffer;
using FillMode = SharpDX.Direct3D11.FillMode;
using PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology;
using SamplerState = ElvaRo.RenderingDefinitions.SamplerState;
using System.Buffers;

namespace ElvaRo.RenderingEngine
{
    partial class GpuRenderer : RenderingEngineBase, gtast
    {
        #region Methods

        /// <summary>
        /// Fills the line constants in fcwji from the arguments, but uploads and binds the buffer
        /// fcwbo only when at least one stored value differs or the buffer was just rebuilt. The
        /// thickness is stored as half its value, and each bool is stored as the int 1 or 0. For
        /// example, a dashed call with thickness 3 stores 1.5 in rjesf.
        /// </summary>
        private void RecalculateLineConstants(float act1, PointFloat act2, bool use_dashed, int act3, int start, int cend, int act4, bool act5, bool act6, bool act7, float thickness = 1f, bool scale = true, int strip = 0, ColorRD LineColor = default(ColorRD))
        {
            // A freshly created buffer has never received fcwji, so this flag forces an upload
            // even when every cached field already matches the arguments.
            bool recreated = false;
            if (fcwbo is null || fcwbo.IsDisposed)
            {
                CreateConstant1Buffer_Lines();
                recreated = true;
            }

            if (!use_dashed)
            {
                // Lines that are not dashed always use thickness 1, so rjesf becomes 0.5 whatever
                // thickness the caller passed.
                thickness = 1f;
            }

            // The color is compared one component at a time below, so a change in alpha alone is
            // enough to trigger an upload.
            SharpDX.Vector4 cc = gtatt.asgdx(LineColor);

            // This comparison must list exactly the fields assigned below. A field that is
            // assigned but not compared would keep a stale value on the GPU until some other field
            // changed.
            if (recreated || fcwji.rjesc != act1 || fcwji.rjesf != thickness / 2f || fcwji.rjesd != act2.X || fcwji.rjese != act2.Y || fcwji.rjeso != (scale ? 1 : 0) || fcwji.rjesq != act3 || fcwji.rjess != start || fcwji.rjesr != strip || fcwji.rjesw != cend || fcwji.rjeta.X != cc.X || fcwji.rjeta.Y != cc.Y || fcwji.rjeta.Z != cc.Z || fcwji.rjeta.W != cc.W || fcwji.rjesv != act4 || fcwji.rjest != (act5 ? 1 : 0) || fcwji.rjesu != (act6 ? 1 : 0) || fcwji.rjesx != (act7 ? 1 : 0))
            {
                fcwji.rjesc = act1;
                fcwji.rjesf = thickness / 2f;
                fcwji.rjesd = act2.X;
                fcwji.rjese = act2.Y;
                fcwji.rjeso = (scale ? 1 : 0);
                fcwji.rjesq = act3;
                fcwji.rjess = start;
                fcwji.rjesr = strip;
                fcwji.rjesw = cend;
                fcwji.rjeta = cc;
                fcwji.rjesv = act4;
                fcwji.rjest = (act5 ? 1 : 0);
                fcwji.rjesu = (act6 ? 1 : 0);
                fcwji.rjesx = (act7 ? 1 : 0);

                // The buffer has default usage, so it is written with UpdateSubresource rather
                // than mapped. Slot 1 is rebound only inside this branch, so when nothing changed
                // the stages keep whatever buffer was last bound to that slot.
                fcwax.UpdateSubresource(ref fcwji, fcwbo);
                fcwax.PixelShader.SetConstantBuffer(1, fcwbo);
                fcwax.VertexShader.SetConstantBuffer(1, fcwbo);

                // Only the dashed path binds the buffer to the geometry stage, and otherwise the
                // geometry stage's slot 1 is left as it was.
                if (use_dashed)
                {
                    fcwax.GeometryShader.SetConstantBuffer(1, fcwbo);
                }
            }
        }

        /// <summary>
        /// Builds a regular polygon of 2D points for a marker of the given Size and writes it into
        /// the dynamic constant buffer fcwbr. It returns false when the cached Size matches and the
        /// buffer exists, and true after a rebuild.
        /// </summary>
        private bool RecalculateMarkerPoints(float Size, bool forced = false)
        {
            if (!forced && fcwje == Size && fcwbr != null)
            {
                return false;
            }

            // A forced build always runs and leaves no valid cache key, so the next normal call
            // rebuilds the points for its Size.
            fcwje = forced ? float.NaN : Size;

            // This is the polygon's radius. For example, Size 8 gives points at distance 4 from
            // the origin.
            float spanActual = Size / 2;

            // The point count grows with the square root of twice Size, and the int cast
            // truncates. Size 8 gives 4 + 2*4 = 12 points, Size 0 gives 4 points, and Size 200
            // gives 44, which is then capped at 32.
            int numPoints = 4 + 2 * (int)Math.Sqrt(Size + Size);

            if (numPoints > 32)
            {
                numPoints = 32;
            }

            // A forced build draws a unit-radius polygon, but its point count is still derived
            // from Size.
            if (forced)
                spanActual = 1;

            // Each point starts as (1,0), is rotated by the current matrix and then scaled, so
            // point i lies at angle i*2π/numPoints. With 12 points they are spaced 30 degrees
            // apart.
            SharpDX.Vector2 v = new SharpDX.Vector2(1, 0);
            SharpDX.Matrix m = SharpDX.Matrix.Scaling(spanActual, spanActual, 0);
            SharpDX.Matrix rotationMatrix = SharpDX.Matrix.Identity;

            SharpDX.Vector2[] pts = new SharpDX.Vector2[numPoints];

            for (int i = 0; i < numPoints; i++)
            {
                pts[i] = v;
                // In SharpDX's row-vector convention, rotationMatrix * m rotates first and then
                // scales. Because the scale is uniform in X and Y, either order yields the same 2D
                // point.
                pts[i] = SharpDX.Vector2.TransformCoordinate(pts[i], rotationMatrix * m);
                rotationMatrix = SharpDX.Matrix.RotationZ(((float)(i + 1)) * 2 * SharpDX.MathUtil.Pi / ((float)numPoints));
            }

            var ms = new gtamt()
            {
                uidvy = pts,
                uidvw = numPoints,
                uidvx = new SharpDX.Vector3(1, 2, 3)
            };

            // The byte count matches the write order below: 8 bytes per Vector2, 4 for the int
            // count and 12 for the Vector3. Twelve points give 96 + 16 = 112 bytes before ceidm
            // adjusts csize by reference.
            int csize = 8 * numPoints + 4 + 12;
            ceidm(ref csize);

            // The buffer is reused while its size matches. Otherwise the old one is released
            // through hnqcv and a dynamic, CPU-writable buffer is created so that it can be mapped
            // with WriteDiscard.
            if (fcwbr == null || fcwbr.Description.SizeInBytes != csize)
            {
                hnqcv(ref fcwbr);

                fcwbr = new Buffer(fcwbx, csize, ResourceUsage.Dynamic, BindFlags.ConstantBuffer, CpuAccessFlags.Write, ResourceOptionFlags.None, csize);
            }

            DataStream ds;

            // The context is locked for the whole map, write, unmap and bind sequence. The writes
            // must keep this order (count, vector, points) to agree with the size computed above.
            lock (fcwax)
            {
                fcwax.MapSubresource(fcwbr, 0, MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None, out ds);

                ds.Write(ms.uidvw);
                ds.Write(ms.uidvx);
                ds.WriteRange(ms.uidvy);

                fcwax.UnmapSubresource(fcwbr, 0);

                // The buffer contents are refreshed on every rebuild, but they are bound to
                // geometry slot 12 only while fcweo is not null.
                if (fcweo != null)
                    fcwax.GeometryShader.SetConstantBuffer(12, fcwbr);
            }

            // The stream is disposed only after the subresource has been unmapped, and outside the
            // lock.
            ds.Dispose();

            return true;
        }

        /// <summary>
        /// Recreates fcwbi, sized from gtamk, after releasing any previous buffer through hnqcv.
        /// With no CPU access, its contents can only be set by UpdateSubresource.
        /// </summary>
        private void CreateConstantBuffer()
        {
            int csize = Utilities.SizeOf<gtamk>();
            ceidm(ref csize);

            hnqcv(ref fcwbi);

            fcwbi = new Buffer(fcwbx, csize, ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, csize);
        }

        /// <summary>
        /// Recreates the line constant buffer fcwbo, using eavdw's marshalled size.
        /// RecalculateLineConstants calls this whenever fcwbo is null or disposed.
        /// </summary>
        private void CreateConstant1Buffer_Lines()
        {
            int csize = Marshal.SizeOf(typeof(eavdw));

            ceidm(ref csize);

            hnqcv(ref fcwbo);

            fcwbo = new Buffer(fcwbx, csize, ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, csize);
        }

        /// <summary>
        /// When the argument is a gtaoa, the same list serves for both the normal and the outline
        /// pass, with rasterizer dlhnm, depth state fobkf and an empty tint. Any other object is
        /// handed to hnqdf.
        /// </summary>
        public override void DrawLines(object _drawStateParameters)
        {
            if (_drawStateParameters is gtaoa)
            {
                DrawLines(_drawStateParameters as gtaoa, _drawStateParameters as gtaoa, true, true, gtarb.dlhnm, gtara.fobkf, ColorRD.Empty);
                return;
            }

            hnqdf(_drawStateParameters);
        }

        /// <summary>
        /// Walks the sclna-linked list from firstItem and draws each item, deferring any item
        /// flagged sclnc to a second blended loop. It then optionally draws the outlineItem list as
        /// wireframe. Scissoring applies to every item when fcwbv.havlt is nonzero.
        /// </summary>
        public override void DrawLines(gtaoa firstItem, gtaoa outlineItem, bool drawNormal, bool drawOutline, gtarb rasterizerState, gtara depthState, ColorRD tintColor)
        {
            bool useScissor = fcwbv.havlt != 0f;
            if (drawNormal)
            {
                xwzim(gtaqz.kexwd, depthState != gtara.fobke);
                this.xwzim(gtaqz.kexvw, rasterizerState);
                xwzim(gtaqz.kexvo, true);

                xwzip(0, SamplerState.AddressU, gtard.uoavv);
                xwzip(0, SamplerState.AddressV, gtard.uoavv);

                if (fcwcx)
                    ceibn();

                List<gtaoa> colorcheclist = new List<gtaoa>();

                for (gtaoa LinesPara = firstItem; LinesPara != null; LinesPara = LinesPara.sclna)
                {

                    // A negative apfkh or apfmz means the value has not been assigned yet. The
                    // result of xwzbp is stored on the object, so later frames skip this call.
                    if (LinesPara.sclmt.iljyi != null && (LinesPara.sclmz as gtaqf).apfkh < 0)
                    {
                        (LinesPara.sclmz as gtaqf).apfkh = xwzbp(LinesPara.sclmt.iljyi, 255);
                    }

                    if (LinesPara.sclmt.iljym != null && (LinesPara.sclmz as gtaqf).apfmz < 0 )
                    {
                        (LinesPara.sclmz as gtaqf).apfmz = xwzbp(LinesPara.sclmt.iljym, 255);
                    }

                    // Deferred items are drawn after every other item, in the same order as the
                    // list.
                    if (LinesPara.sclnc)
                    {
                        colorcheclist.Add(LinesPara);
                        continue;
                    }

                    // The tint is written into the item's own iljyg before xwzih applies it, so
                    // each item keeps the last tint it was drawn with.
                    LinesPara.sclmt.iljyg.cwyhm = tintColor;
                    xwzih(LinesPara.sclmt.iljyg);

                    if (useScissor)
                        xwzkb(fcwkq, true);

                    fcwii = LinesPara.sclnd;

                    fcwbv.havlv = LinesPara.sclnd ? 1:0;
                    fcwbv.havlu = LinesPara.sclmt.iljyk ? 1 : 0;

                    // Items with iljyk always use rasterizer dlhnm, while the others use the
                    // caller's rasterizer state.
                    this.xwzim(gtaqz.kexvw, LinesPara.sclmt.iljyk ? gtarb.dlhnm : rasterizerState);

                    if (fcwcx)
                        ceibn();

                    // The finally block resets the per-item flags and restores the caller's
                    // rasterizer even when the draw throws, so one item's settings never carry
                    // over to the next.
                    try
                    {
                        xwzdk(LinesPara.sclmz);
                    }
                    finally
                    {
                        fcwii = false;
                        fcwbv.havlv = 0;
                        fcwbv.havlu = 0;

                        this.xwzim(gtaqz.kexvw, rasterizerState);

                        if (fcwcx)
                            ceibn();
                    }


                    if (useScissor)
                        xwzkd();
                }

                // The extra blend setup for deferred items runs only when scissoring is off and at
                // least one item was deferred. The same condition decides whether kexwb is turned
                // off again after the loop.
                var skipEnableStencil = !useScissor;

                if((0 < colorcheclist.Count)& skipEnableStencil)
                {
                    ceibo();

                    xwzim(gtaqz.kexwb, true);
                    xwzim(gtaqz.kexzj, false);

                    // This is standard source-over blending, where result = src*srcAlpha +
                    // dst*(1-srcAlpha). For example, an alpha of 0.25 keeps 75% of the color
                    // already present.
                    this.xwzim(gtaqz.kexyd, BlendOperation.Add);
                    this.xwzim(gtaqz.kexvu, BlendOption.SourceAlpha);
                    this.xwzim(gtaqz.kexvv, BlendOption.InverseSourceAlpha);

                    this.xwzim(gtaqz.kexvw, gtarb.dlhnm);

                    if (fcwcx)
                        ceibn();
                }

                foreach(var oo in colorcheclist)
                {
                    oo.sclmt.iljyg.cwyhm = tintColor;
                    xwzih(oo.sclmt.iljyg);

                    // Each deferred item selects its apfkh value on slot 0, and that selection is
                    // reset to -1 once both loops end.
                    xwzis(0, (oo.sclmz as gtaqf).apfkh);

                    if (useScissor)
                        xwzkb(fcwkq, true);

                    fcwii = oo.sclnd;
                    // fcwij is the item's alpha scaled to the range 0..1. A = 128 gives about
                    // 0.502. When sclnd is set and A is 0, the factor is 1 rather than 0, so the
                    // item stays visible.
                    fcwij = (oo.sclnd && oo.sclmt.iljyg.cwyhl.A == 0) ? 1.0f : (float)oo.sclmt.iljyg.cwyhl.A / 255f;

                    fcwbv.havlv = oo.sclnd? 1:0;
                    fcwbv.havlu = oo.sclmt.iljyk ? 1 : 0;

                    this.xwzim(gtaqz.kexvw, oo.sclmt.iljyk ? gtarb.dlhnm : rasterizerState);

                    if (fcwcx)
                        ceibn();

                    // Besides the flags reset in the first loop, this finally block also restores
                    // fcwij to 1.0.
                    try
                    {
                        xwzdk(oo.sclmz);
                    }
                    finally
                    {
                        fcwii = false;
                        fcwij = 1.0f;

                        fcwbv.havlv = 0;
                        fcwbv.havlu = 0;

                        this.xwzim(gtaqz.kexvw, rasterizerState);

                        if (fcwcx)
                            ceibn();
                    }


                    if (useScissor)
                        xwzkd();
                }

                if ((0 < colorcheclist.Count) & skipEnableStencil)
                {
                    this.xwzim(gtaqz.kexwb, false);
                }

                // After both loops, the state is returned to fixed defaults rather than the values
                // in place before the call: rasterizer dlhnm, slot 0 at -1, and kexwd and kexvo
                // off.
                fcwii = false;

                this.xwzim(gtaqz.kexvw, gtarb.dlhnm);

                xwzis(0,-1);
                xwzim(gtaqz.kexwd, false);
                xwzim(gtaqz.kexvo, false);
                if (fcwcx)
                    ceibn();
            }

            // The outline pass draws outlineItem's list in wireframe with depth state kexwd off.
            // The rasterizer is dlhnm when no normal pass ran, and the caller's state otherwise.
            if (drawOutline)
            {
                xwzim(gtaqz.kexwd,false);
                xwzim(gtaqz.kexvo, true);
                this.xwzim(gtaqz.kexvp, FillMode.Wireframe); 
                       
                if(!drawNormal)
                  this.xwzim(gtaqz.kexvw, gtarb.dlhnm);
                else                  
                  this.xwzim(gtaqz.kexvw, rasterizerState);

                ceibo();

                // The depth bias is lowered by one unit for the wireframe pass, and both saved
                // values are written back after the loop.
                int defaultDepthBias = fcwbn.DepthBias;
                float defaultDepthBiasClamp = fcwbn.SlopeScaledDepthBias;
                fcwbn.DepthBias = defaultDepthBias -1;
                fcwbn.SlopeScaledDepthBias = defaultDepthBiasClamp;
                 
                // fcwcx is set to true here and again after the loop, so ceibn runs now and fcwcx
                // stays true for every later state change.
                fcwcx = true;

                if (fcwcx)
                    ceibn();

                for (gtaoa iLinesPara = outlineItem; iLinesPara != null; iLinesPara = iLinesPara.sclna)
                {
                    iLinesPara.sclmt.iljyg.cwyhm = tintColor;
                    xwzih(iLinesPara.sclmt.iljyg);

                    // Outline items always use -1 on slot 0, so none of the apfkh values from the
                    // normal pass apply here.
                    xwzis(0, -1);

                    if (useScissor)
                        xwzkb(fcwkq, true);

                    xwzdk(iLinesPara.sclmz);

                    if (useScissor)
                        xwzkd();
                }

                // The fill mode goes back to solid before the bias is restored, matching the
                // wireframe switch made before the loop.
                this.xwzim(gtaqz.kexvp, FillMode.Solid);

                fcwbn.DepthBias = defaultDepthBias;
                fcwbn.SlopeScaledDepthBias = defaultDepthBiasClamp;

                fcwcx = true;

                xwzim(gtaqz.kexvo, false);
                xwzim(gtaqz.kexwd, false);

                if (fcwcx)
                    ceibn();
            }
        }

        /// <summary>
        /// Replaces or updates the gtanv referenced by line with geometry for one marker at (x, y),
        /// as described by temdef. When line is already a gtaqf and wrnxp is set, the shape is only
        /// moved by the offset from wrnxh. For example, x = 110 with wrnxh.X = 100 gives an offset
        /// of 10.
        /// </summary>
        public override void SetLineData(ref gtanv line, int x, int y, gtatn temdef)
        {
            if (line is gtaqf && temdef.wrnxp)
            {
                ceidx(line as gtaqf, x - temdef.wrnxh.X, y - temdef.wrnxh.Y);

                return;
            }

            gtarw shapeType = temdef.wrnws;
            int shapeId = temdef.wrnwt;
            bool shapeFlag = temdef.wrnwu;
            float width = temdef.wrnwv;
            float height = temdef.wrnww;
            int color = temdef.wrnwx;
            int color2 = temdef.wrnwy;
            int color3 = temdef.wrnwz;
            gtarv fillStyle = temdef.wrnxa;
            gtars styleOption = temdef.wrnxb;
            float borderWidth = temdef.wrnxc;
            int borderColor = temdef.wrnxd;
            float rotation = temdef.wrnxe;
            int detail = temdef.wrnxf;
            float ratio = temdef.wrnxg;

            // shape is null when fcvvv returns something other than a gtaqr, and that null is
            // passed on unchanged to the shape builders.
            gtaqr shape = fcvvv.dujux(shapeId) as gtaqr;
            PointFloat position = new PointFloat(x, y);

            if (shapeType == gtarw.grtat)
            {
                // A negative shapeId sends line through gtanv.cfdum and builds no geometry.
                if (shapeId < 0)
                {
                    gtanv.cfdum(ref line);

                    return;
                }

                gtank[] points = ceigf(position, width, height, borderWidth, rotation, detail);
                gtaqf gline = line as gtaqf;

                if (!(gline is null))
                {
                    gline.Dispose();
                }

                // The grtat path always disposes the old gtaqf and builds a new one that holds
                // gtank points in apfmk rather than a gtanh array. It records shapeId and passes
                // shapeId and 1 to fcvvv.dujuw.
                gline = new gtaqf(this);

                gline.apfkh = shapeId;
                fcvvv.dujuw(shapeId, 1);

                gline.apflr = PrimitiveTopology.TriangleList;

                gline.apfmk = points;

                if (!(gline.apfmm is null))
                {
                    // A vertex array is returned to ArrayPool only when apfmi marks it as rented,
                    // and the fields are then cleared so no reference to it remains.
                    if (gline.apfmi)
                        ArrayPool<gtanh>.Shared.Return(gline.apfmm);
                }

                gline.apfmm = null;
                gline.apfmg = 0;
                gline.apfmi = false;

                gline.apflo = points.Length;

                // apflp is 24 on this gtank path and 12 on the gtanh path below, which matches the
                // 12-byte vertex size DrawRectangleWithGradients uses for gtanh.
                gline.apflp = 24;

                gline.apfmj = gtaqf.okowx.yffdm;

                gline.nsotu();

                line = gline;

                return;
            }

            gtanh[] vertices = null;
            // The outer shape grows by the border on both sides. For example, width 10 with border
            // 2 gives an outer width of 14.
            float outerWidth = width + 2f * borderWidth;
            float outerHeight = height + 2f * borderWidth;
            gtarv outerFill = fillStyle;

            gtaqf marker = line as gtaqf;

            // An existing marker with an assigned apfkh gets nsotw before its geometry is
            // replaced.
            if (marker != null && 0 <= marker.apfkh)
            {
                marker.nsotw();
            }

            uint[] indices = null;
            int vertexCount = 0;
            bool pooled = false;

            // Shapes with a border build the border and the fill separately. They then obtain one
            // array of the combined size from ceihz, which also reports whether the array is
            // pooled, and place the fill first with the border after it.
            switch (shapeType)
            {
                case gtarw.grtao:
                    if (borderWidth > 0f)
                    {
                        SharpDX.Vector2[] outline;
                        gtasy[] borderVertices = hnqcx(position, shape, shapeFlag, outerWidth, outerHeight, borderWidth, rotation, out outline, borderColor);
                        // Three fill vertices are produced per outline point. An outline of 16
                        // points gives 48 fill vertices, and the border starts at index 48.
                        int fillCount = outline.Length * 3;
                        vertexCount = fillCount + borderVertices.Length;
                        vertices = ceihz(marker, vertexCount, out pooled);

                        // hnqfg writes the fill in place, starting at index 0 of vertices, so the
                        // border copy must begin at fillCount.
                        hnqfg<gtanh>(position, shape, shapeFlag, width, height, borderWidth, rotation, outline, ref vertices, color, color2, outerFill);

                        for (int k = 0; k < borderVertices.Length; k++)
                        {
                            vertices[fillCount + k].dvaep = borderVertices[k].howhn;
                            vertices[fillCount + k].dvaeq = borderVertices[k].howho;
                            vertices[fillCount + k].dvaer = borderVertices[k].howhp;
                        }
                    }
                    else
                    {
                        vertices = ceigk(position, shape, shapeFlag, width, height, borderWidth, rotation, color, color2, fillStyle, out vertexCount, out pooled);
                    }
                    break;

                case gtarw.grtam:
                    if (borderWidth > 0f)
                    {
                        SharpDX.Vector2[] outline;
                        gtanh[] borderVertices = ceigg(position, shapeType, shape, shapeFlag, outerWidth, outerHeight, borderWidth, rotation, out outline, borderColor);
                        gtanh[] fillVertices = ceigq(position, shapeType, shape, shapeFlag, width, height, borderWidth, rotation, outline, color, color2, outerFill, styleOption);
                        int fillCount = fillVertices.Length;
                        vertexCount = fillCount + borderVertices.Length;
                        vertices = ceihz(marker, vertexCount, out pooled);

                        for (int k = 0; k < fillCount; k++)
                        {
                            vertices[k].dvaep = fillVertices[k].dvaep;
                            vertices[k].dvaeq = fillVertices[k].dvaeq;
                            vertices[k].dvaer = fillVertices[k].dvaer;
                        }

                        for (int k = 0; k < borderVertices.Length; k++)
                        {
                            vertices[fillCount + k].dvaep = borderVertices[k].dvaep;
                            vertices[fillCount + k].dvaeq = borderVertices[k].dvaeq;
                            vertices[fillCount + k].dvaer = borderVertices[k].dvaer;
                        }
                    }
                    else
                    {
                        vertices = ceigi(position, shape, shapeFlag, width, height, borderWidth, rotation, color, color2, fillStyle, styleOption, out vertexCount);
                    }
                    break;

                case gtarw.grtan:
                    if (borderWidth > 0f)
                    {
                        SharpDX.Vector2[] outline;
                        gtanh[] borderVertices = ceign(position, shapeType, shape, shapeFlag, outerWidth, outerHeight, borderWidth, rotation, out outline, borderColor);
                        int fillCount;
                        // ceigo reports its own fill count, and only that many vertices are
                        // copied, which may be fewer than fillVertices.Length.
                        gtanh[] fillVertices = ceigo(position, shapeType, shape, shapeFlag, width, height, borderWidth, rotation, outline, color, color2, outerFill, styleOption, out fillCount);
                        vertexCount = fillCount + borderVertices.Length;
                        vertices = ceihz(marker, vertexCount, out pooled);

                        for (int k = 0; k < fillCount; k++)
                        {
                            vertices[k].dvaep = fillVertices[k].dvaep;
                            vertices[k].dvaeq = fillVertices[k].dvaeq;
                            vertices[k].dvaer = fillVertices[k].dvaer;
                        }

                        for (int k = 0; k < borderVertices.Length; k++)
                        {
                            vertices[fillCount + k].dvaep = borderVertices[k].dvaep;
                            vertices[fillCount + k].dvaeq = borderVertices[k].dvaeq;
                            vertices[fillCount + k].dvaer = borderVertices[k].dvaer;
                        }
                    }
                    else
                    {
                        vertices = ceigp(position, shapeType, shape, shapeFlag, width, height, borderWidth, rotation, color, color2, fillStyle, styleOption, out vertexCount);
                    }
                    break;

                case gtarw.grtar:
                    {
                        gtasy[] shapeVertices = hnqdd(position, width, height, rotation, borderWidth, shapeType, fillStyle, color, color2, color3, borderColor, ratio);
                        vertexCount = shapeVertices.Length;
                        vertices = ceihz(marker, vertexCount, out pooled);

                        for (int k = 0; k < vertexCount; k++)
                        {
                            vertices[k].dvaep = shapeVertices[k].howhn;
                            vertices[k].dvaeq = shapeVertices[k].howho;
                            vertices[k].dvaer = shapeVertices[k].howhp;
                        }
                        break;
                    }

                case gtarw.grtas:
                    vertices = ceigm(position, shapeType, shapeFlag, width, height, borderWidth, borderColor, rotation, color, color2, fillStyle, out vertexCount);
                    break;

                // Both shape types share one builder, and all four color ints are cast to gtaqv.
                case gtarw.grtap:
                case gtarw.grtaq:
                    {
                        gtasy[] shapeVertices = hnqdc(position, shapeType, width, height, borderWidth, rotation, (gtaqv)color, (gtaqv)color2, (gtaqv)color3, (gtaqv)borderColor, ratio);
                        vertexCount = shapeVertices.Length;
                        vertices = ceihz(marker, vertexCount, out pooled);

                        for (int k = 0; k < vertexCount; k++)
                        {
                            vertices[k].dvaep = shapeVertices[k].howhn;
                            vertices[k].dvaeq = shapeVertices[k].howho;
                            vertices[k].dvaer = shapeVertices[k].howhp;
                        }
                        break;
                    }

                case gtarw.grtaf:
                    vertices = ceiid(position, shapeType, width, height, rotation, color, out vertexCount, out pooled);
                    break;

                case gtarw.grtag:
                    vertices = ceiia(position, shapeType, width, height, rotation, color, out vertexCount, out pooled);
                    break;

                case gtarw.grtak:
                    vertices = ceiic(position, shapeType, width, height, rotation, color, out vertexCount, out pooled);
                    break;

                case gtarw.grtal:
                    vertices = ceiib(position, shapeType, width, height, rotation, color, out vertexCount, out pooled);
                    break;

                case gtarw.grtah:
                    vertices = ceiie(position, shapeType, width, height, rotation, color, out vertexCount, out pooled);
                    break;

                case gtarw.grtai:
                    vertices = ceiif(position, shapeType, width, height, rotation, color, out vertexCount, out pooled);
                    break;

                case gtarw.grtaj:
                    vertices = ceiig(position, shapeType, width, height, rotation, color, out vertexCount, out pooled);
                    break;

                case gtarw.grtau:
                    // This shape type also returns an index array, and its vertex count is the
                    // full array length. A null result gives a count of 0.
                    vertices = ceidh(position, width, height, rotation, (ColorRD)color, (ColorRD)color2, borderWidth, (ColorRD)borderColor, fillStyle, styleOption, out indices);
                    vertexCount = vertices != null ? vertices.Length : 0;
                    break;
            }

            // An empty result, or a shapeType no case handles, returns without touching line.
            if (vertices == null || vertices.Length == 0)
            {
                return;
            }

            // A rented array with no vertices goes straight back to the pool, and the marker's
            // array fields are cleared so that they do not point at the returned array.
            if (vertexCount == 0 & pooled)
            {
                ArrayPool<gtanh>.Shared.Return(vertices);

                if (marker != null)
                {
                    marker.apfmg = 0;
                    marker.apfmm = null;
                    marker.apfmi = false;
                }

                return;
            }

            if (marker == null)
            {
                marker = new gtaqf(this);
            }

            // Old indices are dropped and apfna is released through hnqcv before the new geometry
            // is attached.
            marker.apfmv = null;
            hnqcv(ref marker.apfna);

            // Shapes grtaf to grtal are drawn as line lists and grtau as an indexed triangle
            // strip. Every other shape is drawn as a triangle list.
            switch (shapeType)
            {
                case gtarw.grtaf:
                case gtarw.grtag:
                case gtarw.grtah:
                case gtarw.grtai:
                case gtarw.grtaj:
                case gtarw.grtak:
                case gtarw.grtal:
                    marker.apflr = PrimitiveTopology.LineList;
                    break;

                case gtarw.grtau:
                    marker.apfmv = indices;
                    marker.apflr = PrimitiveTopology.TriangleStrip;
                    break;

                default:
                    marker.apflr = PrimitiveTopology.TriangleList;
                    break;
            }

            marker.wscah = true;
            marker.apfmk = null;
            // apfmi records whether the array is pooled, which decides whether it is later handed
            // back to ArrayPool. The count is stored separately because a rented array can be
            // longer than vertexCount.
            marker.apfmm = vertices;
            marker.apfmi = pooled;
            marker.apfmg = vertexCount;
            marker.apflo = vertexCount;
            marker.apflp = 12;
            marker.apfmj = gtaqf.okowx.yffdo;

            marker.nsotu();
            marker.nuofq();

            line = marker;
        }

        /// <summary>
        /// Rebuilds the shared grid object fcwkf from the positions and grid settings, then draws
        /// it right away.
        /// </summary>
        public override void SetLinearGridData(PointFloat[] positions, float thickness, gtarz gridType, int color, gtasa gridStrips, int stripColor, gtasd stripStyle)
        {
            xwzge(ref fcwkf, positions, false, thickness, gridType, color, gridStrips, stripColor, stripStyle, false, false, true);

            fcwkf.nsotu();

            xwzdk(fcwkf);
        }

        /// <summary>
        /// Draws one axis-aligned quad in a single color, since all four vertices get the same
        /// packed value from ivhfw. Nothing is drawn before the device fcwbx exists.
        /// </summary>
        public override void DrawRectangleWithGradients(RectangleRD rec, ColorRD color)
        {
            if (fcwbx is null)
                return;

            RectangleRD rect = new RectangleRD(rec.X, rec.Y, rec.Width, rec.Height);

            int uintcol = color.ivhfw();
            // The vertex order top-left, top-right, bottom-left, bottom-right makes the strip
            // indices 0 to 3 form two triangles that cover the rectangle.
            gtanh[] vertices = new gtanh[4]
            {
                new gtanh(rect.X, rect.Y, uintcol),
                new gtanh(rect.Right, rect.Y, uintcol),
                new gtanh(rect.X, rect.Bottom, uintcol),
                new gtanh(rect.Right, rect.Bottom, uintcol)
            };
            int vertexBufferSize = vertices.Length;
            int VertexSize = 12;
            // Four vertices of 12 bytes each give a 48-byte vertex buffer.
            int size = vertexBufferSize * VertexSize;

            lock (fcwax)
            {
                if (fcwkg is null || fcwkg.IsDisposed)
                {
                    // The vertex buffer is created once and then overwritten on each call, and the
                    // 16-byte index buffer is also created only once.
                    fcwkg = Buffer.Create(fcwbx, BindFlags.VertexBuffer, vertices, size);
                }
                else
                {
                    fcwax.UpdateSubresource(vertices, fcwkg);
                }

                var indexBufferSize = 4;

                if (fcwkh is null || fcwkh.IsDisposed)
                {
                    uint[] indices = { 0, 1, 2, 3};
                    fcwkh = Buffer.Create(fcwbx, BindFlags.IndexBuffer, indices, indexBufferSize * 4);
                }

                // Layout, topology and shaders are set only when they differ from the cached fcwj
                // fields, and the cache is updated along with each set.
                if (fcwjg != fcwgp)
                {
                    fcwjg = fcwgp;
                    fcwax.InputAssembler.InputLayout = fcwjg;
                }

                if (fcwjf != PrimitiveTopology.TriangleStrip)
                {
                    fcwax.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
                    fcwjf = PrimitiveTopology.TriangleStrip;
                }

                fcwax.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(fcwkg, VertexSize, 0));
                fcwax.InputAssembler.SetIndexBuffer(fcwkh, SharpDX.DXGI.Format.R32_UInt, 0);

                // Not dashed, so the thickness is forced to 1 and the line constants are not bound
                // to the geometry stage.
                RecalculateLineConstants(1f, default(PointFloat), false, 4, -1, 0, 1, false, false, false, 1f, true, 0, default(ColorRD));

                if (fcwjj != fcwdi)
                {
                    fcwax.VertexShader.Set(fcwdi);
                    fcwjj = fcwdi;
                }

                if (fcwjk != fcwed)
                {
                    fcwax.PixelShader.Set(fcwed);
                    fcwjk = fcwed;
                }

                // Any cached geometry shader is unbound so the quad goes straight from the vertex
                // stage to the pixel stage.
                if (fcwjl != null)
                {
                    fcwax.GeometryShader.Set(null);
                    fcwjl = null;
                }

                if (fcwcx)
                    ceibn();

                // After the four-index draw, the index buffer binding is cleared, while the vertex
                // buffer, layout, topology and shaders stay bound and cached.
                fcwax.DrawIndexed(indexBufferSize, 0, 0);
                fcwax.InputAssembler.SetIndexBuffer(null, SharpDX.DXGI.Format.R32_UInt, 0);
            }
        }

        #endregion Methods
    }
}
