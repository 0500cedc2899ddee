/*
 * Measures and draws text for the engine using DirectWrite layouts and Direct2D render targets.
 * The public draw entry points pack their arguments into TextParamsRD, and RenderText dispatches
 * on mtrog, which SelectTextRenderingMethod sets. The CPUOld path renders each text once into an
 * alpha-only A8_UNorm texture, either through a DXGI surface or by uploading a WIC bitmap, and
 * then draws it as a textured quad. The CPUDFL path draws the cached layout straight onto mtrmz.
 * Layouts are cached in mtrob under the SpinLock mtroc and text formats in mtroa under a Monitor;
 * GetCachedItem marks an item in use, rendering clears that mark, and EvictTextCache drops unused
 * items that have not been rendered for more than mtrod frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharpDX.Direct3D11;
using SharpDX;
using ElvaRo.RenderingDefinitions;
using SharpDX.Direct2D1;
using DWrite = SharpDX.DirectWrite;
using SharpDX.WIC;
using DX11 = SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using System.Threading;
using SharpDX.DirectWrite;


namespace ElvaRo.RenderingEngine
{
    #region xxx

    internal partial class OBRENIXEngine : RenderingEngineBase
    {
        /// <summary>
        /// Applies the text settings to the main render target and creates the default brush.
        /// </summary>
        private void InitializeTextRendering()
        {
            // mtrmz may be null here; the anti-alias and DPI settings are applied only when it
            // exists, but the brush below is created either way.
            if (mtrmz != null)
            {
                mtrmz.TextAntialiasMode = OBRENIXTextHelpers.mtrcx(m_fontsQuality);
                mtrmz.DotsPerInch = mtrnf;
            }
            // The brush must not exist yet, so a second call without clearing mtrnp throws; this
            // runs once per setup.
            if (mtrnp != null)
            {
                throw new Exception("oops");
            }

            // An opaque white brush. DrawCachedItem uses mtrnp on A8_UNorm targets, which store
            // only alpha, so full opacity gives full text coverage; while mtrnp is set,
            // DrawCachedItem creates no temporary brush.
            mtrnp = mtrtw(255, 255, 255, 255);
        }
        /// <summary>
        /// Tries to take the lock a given number of times. Returns true if the lock was taken.
        /// </summary>
        public bool TryAcquireLock(ref SpinLock spinLock, int retries = 5)
        {
            // SpinLock is a struct, so it must come in by ref; a copy would lock a separate
            // instance. The loop runs retries + 1 times: the default 5 gives six TryEnter calls of
            // up to 1 ms each.
            bool lLock = false;
            for (; retries >= 0; retries--)
            {
                try
                {
                    // An exception from TryEnter is swallowed and counts as a failed attempt.
                    // lLock is still false before each call, as TryEnter requires, because the
                    // method returns as soon as it becomes true.
                    spinLock.TryEnter(1, ref lLock);
                    if (lLock)
                    {
                        return lLock;
                    }
                }
                catch
                {

                }
            }
            // Reached only when every attempt failed, so this returns false.
            return lLock;
        }
        private void ReleaseLock(ref SpinLock spinLock)
        {
            // Call this only after the lock was taken; the callers here check the taken flag or
            // the TryAcquireLock result first.
            spinLock.Exit();
        }

        /// <summary>
        /// Removes cached text items that are not in use and were not rendered recently.
        /// </summary>
        /// <param name="evictAll">Remove all unused items regardless of their age.</param>
        void EvictTextCache(bool evictAll = false)
        {
            if (mtrob == null)
            {
                return;
            }
            // If the lock is not obtained within the retries, eviction is skipped for this call
            // rather than blocking.
            if (TryAcquireLock(ref mtroc))
            {
                var lEnumr = mtrob.GetEnumerator();
                List<TextParamsRD> lListkeys = new List<TextParamsRD>();
                while (lEnumr.MoveNext())
                {
                    // m_blChanged is true while GetCachedItem has handed the item out and it has
                    // not been rendered yet; such items are kept even when evictAll is set.
                    if (lEnumr.Current.Value.m_blChanged == false)
                    {
                        if (evictAll == false)
                        {
                            // An item is kept if it was rendered within mtrod frames. Example:
                            // frame 100, last render 95, mtrod 10 gives 5 <= 10, so it is kept; a
                            // last render at 80 gives 20, so it is evicted.
                            if (m_uiFrameCount - lEnumr.Current.Value.m_lthLastRender <= mtrod)
                            {
                                continue;
                            }
                        }

                        lListkeys.Add(lEnumr.Current.Key);
                    }
                }
                // Keys are collected during enumeration and removed only afterwards, so mtrob is
                // never changed while it is being enumerated.
                lEnumr.Dispose();
                foreach (var item in lListkeys)
                {
                    CachedItemRD lCachedITem;
                    // The entry is removed before it is disposed, so the cache never holds a
                    // disposed item.
                    if (mtrob.TryGetValue(item, out lCachedITem))
                    {
                        mtrob.Remove(item);
                        DisposeCachedItem(ref lCachedITem);
                    }
                }
                lListkeys.Clear();

                ReleaseLock(ref mtroc);
            }
        }

        /// <summary>
        /// Disposes the texture, the rectangle buffer and the layout, then nulls the caller's
        /// reference through ref. Callers must not touch the item afterwards. A null m_objLayout
        /// is skipped.
        /// </summary>
        private static void DisposeCachedItem(ref CachedItemRD item)
        {
            // A texture flagged m_blAllocatedViaNonDeviceAPI is only unreferenced here, not
            // disposed.
            if (item.m_objUnderlyingTexture != null)
            {
                if (!item.m_objUnderlyingTexture.m_blAllocatedViaNonDeviceAPI)
                {
                    item.m_objUnderlyingTexture.Dispose();
                }

                item.m_objUnderlyingTexture = null;
            }
            if (item.m_underlyingRectangle != null)
            {
                item.m_underlyingRectangle.Dispose();
                item.m_underlyingRectangle = null;
            }

            if (item.m_objLayout != null)
            {
                item.m_objLayout.Dispose();
            }
            item.m_objLayout = null;
            // This clears only the caller's variable. Any other reference, such as an mtrob entry,
            // still points to the now emptied item, so remove the entry first, as EvictTextCache
            // does.
            item = null;
        }

        void ClearTextFormatCache()
        {
            // Waits up to mtrnu for the same monitor that GetTextFormat uses, and throws on
            // timeout rather than clearing while a lookup is running.
            if (!Monitor.TryEnter(mtroa, mtrnu))
            {
                throw new Exception(SM.mudtt(86232));
            }

            try
            {
                var enumr = mtroa.GetEnumerator();
                while (enumr.MoveNext())
                {
                    // Each cached format is disposed before the dictionary is cleared; the next
                    // GetTextFormat call creates fresh ones.
                    enumr.Current.Value.Dispose();
                }

                mtroa.Clear();


            }
            finally
            {
                // The monitor is released even if a Dispose call throws.
                Monitor.Exit(mtroa);
            }

        }
        /// <summary>
        /// The values stored in mtrog. ANY makes the draw entry points return without drawing, GPU
        /// draws through DrawTextDirect, CPUOld through a cached texture, and CPUDFL through the
        /// cached layout on mtrmz.
        /// </summary>
        enum ENGIMETHOD
        {
            ANY, GPU, CPUOld, CPUDFL
        }

        void SelectTextRenderingMethod()
        {
            // Without mtrnd no text is drawn at all; MeasureText and MeasureTextGDI fall back to
            // the character-count estimate in that case.
            if (!mtrnd)
            {
                mtrog = OBRENIXEngine.ENGIMETHOD.ANY;
            }
            else
            {
                // Medium quality uses CPUDFL only when mtrne is set, because RenderTextToTarget
                // returns without drawing otherwise. Without mtrne the quality is raised to High,
                // which changes m_fontsQuality for every later TextParamsRD and anti-alias choice.
                if (m_fontsQuality == FontQualityRD.Medium)
                {
                    if (mtrne)
                    {
                        mtrog = ENGIMETHOD.CPUDFL;
                    }
                    else
                    {
                        m_fontsQuality = FontQualityRD.High;
                        mtrog = ENGIMETHOD.CPUOld;
                    }
                }
                else
                {
                    // Every quality other than Medium uses the texture path.
                    mtrog = ENGIMETHOD.CPUOld;
                }
            }

        }

        public TextLayout CreateTextLayout(string text, FontStyleRD fontStyle, float maxWidth = 0f, float maxHeight = 0f)
        {
            // Uses Automatic size modes and goes through the cache by default.
            return CreateTextLayout(text, fontStyle, SizeModeRD.Automatic, SizeModeRD.Automatic, maxWidth, maxHeight);
        }
        internal TextLayout CreateTextLayout(TextParamsRD textParams, bool useCache = true)
        {
            // Used by GetCachedItem with useCache false to build the layout stored in a cache
            // entry: Fixed modes and no size limits.
            return CreateTextLayout(textParams.m_strTextToRender, textParams.m_fontsSTYLE, SizeModeRD.Fixed, SizeModeRD.Fixed, 0f, 0f, useCache);
        }
        public TextLayout CreateTextLayout(string text, FontStyleRD fontStyle, SizeModeRD widthMode, SizeModeRD heightMode, float maxWidth = 0f, float maxHeight = 0f, bool useCache = true)
        {
            if (useCache)
            {
                // The cache key holds only the text, the style and the engine quality, with angle
                // 0, color Azure and Automatic modes fixed. widthMode, heightMode, maxWidth and
                // maxHeight therefore have no effect on a cached layout, and callers with
                // different colors share one entry.
                CachedItemRD lCachedPrinter = GetCachedItem(new TextParamsRD() { m_strTextToRender = text, m_src_height = SizeModeRD.Automatic, m_src_width = SizeModeRD.Automatic, m_f64Angle = 0, m_color = ColorRD.Azure, m_fontsSTYLE = fontStyle, m_fontsQuality = m_fontsQuality });
                // The cache keeps its own reference, so an extra COM reference is added here. The
                // caller must release the returned layout (as the mtrqy(..., true) calls do)
                // without disposing the cached item. A one-off layout passes to the caller.
                if (!lCachedPrinter.m_blRemoveAfterRendering)
                    System.Runtime.InteropServices.Marshal.AddRef(lCachedPrinter.m_objLayout.NativePointer);
                // Marks the item as not in use, so EvictTextCache may drop it once it is stale;
                // the caller's added reference keeps the returned layout alive after that.
                lCachedPrinter.m_blChanged = false;
                return lCachedPrinter.m_objLayout;//we increment the refcount; careful
            }
            // Uncached path: a new layout is built on every call and belongs to the caller. The
            // range covers the whole string for underline and strikethrough.
            TextRange lText_Range = new SharpDX.DirectWrite.TextRange(0, text.Length);
            TextFormat lTextFormat = GetTextFormat(fontStyle, widthMode, heightMode);
            TextLayout lTextLayout = new TextLayout(mtrmx, text, lTextFormat, maxWidth, maxHeight);

            if (fontStyle.m_blUnderLine == true)
            {
                lTextLayout.SetUnderline(true, lText_Range);
            }
            if (fontStyle.m_blStrikeTrough == true)
            {
                lTextLayout.SetStrikethrough(true, lText_Range);
            }
            return lTextLayout;
        }
        public override RectangleRD MeasureText(string text, FontStyleRD fontStyle)
        {
            if (mtrnd == false)
            {

                if (mtrnd == true)
                {
                    throw new Exception(SM.mudtt(86842)); //should never be called
                }
                // At each position the separators are tried in array order, so on Windows "\r\n"
                // is taken as one break by Environment.NewLine before "\r" can match. Empty text
                // gives one empty line.
                string[] strings = text.Split(new string[] { System.Environment.NewLine, "\r", "\n", "\n\r" }, StringSplitOptions.None);
                int lLargestStringWidth = 0;
                foreach (var item in strings)
                {
                    if (item.Length > lLargestStringWidth)
                    {
                        lLargestStringWidth = item.Length;
                    }
                }

                Int32 lHeight = strings.Length;
                // Height is lines times m_fontWidth plus half a unit between lines. Example: 2
                // lines at width 10 gives 20 + 0.5 = 20.5, which Math.Round takes to 20 with its
                // default round-half-to-even.
                Int32 lWidthTMP = (Int32)System.Math.Round((double)(lHeight * fontStyle.m_fontWidth + (lHeight - 1) * (float)0.5));//spacing included

                // Width allows half of m_fontWidth per character of the longest line. Example: 3
                // characters at 10 gives 15.
                Int32 lWidth = (Int32)System.Math.Round((double)(lLargestStringWidth * fontStyle.m_fontWidth * (float)0.5));//not proper width since the character is not square

                return new RectangleRD(0, 0, lWidth, lWidthTMP);
            }
            else
            {
                // Goes through the cache, so the layout carries an extra reference that mtrqy
                // releases below.
                TextLayout lLayout = CreateTextLayout(text, fontStyle, 0f, 0f);
                RectangleRD lActualBoundingBox;
                if (lLayout != null)
                {
                    lActualBoundingBox = new RectangleRD();

                    // The raw extents come from the helpers, are adjusted by mtrss for each axis,
                    // and are then rounded up to whole units.
                    lActualBoundingBox.Height = OBRENIXTextHelpers.mtrcz(lLayout, false);
                    lActualBoundingBox.Width = OBRENIXTextHelpers.mtrda(lLayout, false);

                    lActualBoundingBox.Height = (float)System.Math.Ceiling(mtrss(lActualBoundingBox.Height, false));
                    lActualBoundingBox.Width = (float)System.Math.Ceiling(mtrss(lActualBoundingBox.Width, true));

                    // Releases only the caller's reference; the cached entry keeps its own.
                    mtrqy(lLayout, true);
                    return lActualBoundingBox;
                }
                else
                {
                    // Returns a fixed 10 by 10 box when no layout could be created.
                    return new RectangleRD(0, 0, 10, 10);
                }
            }
        }

        public override RectangleRD MeasureTextGDI(string text, FontStyleRD fontStyle)
        {
            if (text == null)
            {
                // Null text returns an empty box before any layout is built.
                return new RectangleRD(0, 0, 0, 0);
            }
            if (mtrnd == false)
            {
                return MeasureTextWithoutDirectWrite(text, fontStyle);
            }
            TextLayout lLayout = CreateTextLayout(text, fontStyle, 0f, 0f);
            if (lLayout != null)
            {
                // Width is rounded up; height gets 2 extra units before rounding. Example: a
                // height of 13.2 becomes ceil(15.2) = 16.
                RectangleRD lActualBoundingBox = new RectangleRD(0, 0, (int)System.Math.Ceiling(OBRENIXTextHelpers.mtrda(lLayout, false)), (int)System.Math.Ceiling(OBRENIXTextHelpers.mtrcz(lLayout, false) + 2));
                // Text starting with either of these two glyphs is sized from Metrics through
                // mtrdh with the matching mtrng component instead.
                if (text.StartsWith("◅") || text.StartsWith("▽"))
                {
                    lActualBoundingBox.Width = OBRENIXTextHelpers.mtrdh(lLayout.Metrics.Width, mtrng.X);
                    lActualBoundingBox.Height = OBRENIXTextHelpers.mtrdh(lLayout.Metrics.Height, mtrng.Y);
                }
                // Y holds an offset from the overhang and metrics, not a position. Example:
                // overhang bottom 3.5, top 1 and height 2 give ceil(0.5) = 1.
                lActualBoundingBox.Y = (float)System.Math.Ceiling(lLayout.OverhangMetrics.Bottom - lLayout.OverhangMetrics.Top - lLayout.Metrics.Height);
                mtrqy(lLayout, true);
                return lActualBoundingBox;
            }
            else
            {
                return new RectangleRD(0, 0, 10, 10);
            }
        }
        public override void mudyj(string text, PointFloat position, FontStyleRD fontStyle, ColorRD color, SizeModeRD heightMode, SizeModeRD widthMode)
        {
            // With ANY selected, text calls draw nothing.
            if (mtrog == ENGIMETHOD.ANY)
            {
                return;
            }

            // The engine's current quality and angle 0 go into the parameters, which also form the
            // cache key.
            RenderText(new TextParamsRD() {m_f64Angle = 0, m_color = color, m_fontsSTYLE = fontStyle, m_strTextToRender = text, m_src_height = heightMode , m_src_width = widthMode, m_fontsQuality = m_fontsQuality }, position );
        }
        public override void mttdt(string text, PointFloat position, PointFloat pivot, FontStyleRD fontStyle, ColorRD color, double angle, ref RectangleRD bounds)
        {
            if (mtrog == ENGIMETHOD.ANY)
            {
                return;
            }
            // Size modes are always Automatic here; the angle is passed through in degrees.
            RenderText(new TextParamsRD() { m_f64Angle = angle , m_color = color, m_fontsSTYLE = fontStyle, m_strTextToRender = text, m_src_height = SizeModeRD.Automatic, m_src_width = SizeModeRD.Automatic, m_fontsQuality = m_fontsQuality}, position);
        }

        public override void mttdt(GenericTextObjRD textObject)
        {
            if (mtrog == ENGIMETHOD.ANY)
            {
                return;
            }
            // A null object or empty text is skipped silently.
            if (textObject == null || string.IsNullOrEmpty(textObject.m_strTextToRender))
            {
                return;
            }
            // Quality comes from the engine, not from the text object.
            RenderText(new TextParamsRD() { m_f64Angle = textObject.m_f64Angle, m_color = textObject.m_color, m_fontsSTYLE = textObject.m_fontsSTYLE, m_strTextToRender = textObject.m_strTextToRender, m_src_height = textObject.m_src_height, m_src_width = textObject.m_src_width, m_fontsQuality = m_fontsQuality}, textObject.m_RenderingPosition);
        }
        public override void mttdr(List<GenericTextObjRD> textObjects, bool flag = false)
        {
            // Each item is drawn on its own through mttdt, so ANY, null and empty checks apply per
            // item; a null list throws.
            foreach (GenericTextObjRD lItem in textObjects)
            {
                mttdt(lItem);
            }
        }
        public override void mudyp(List<GenericTextObjRD> textObjects, bool flag = false)
        {
            // Same per-item loop as mttdr.
            foreach (GenericTextObjRD lItem in textObjects)
            {
                mttdt(lItem);
            }
        }
        void RenderText(TextParamsRD textParams,  PointFloat position)
        {
            // Dispatches on the method chosen by SelectTextRenderingMethod.
            switch (mtrog)
            {
                case (ENGIMETHOD.CPUOld):
                    RenderTextViaTexture(textParams, position);
                    break;
                case (ENGIMETHOD.CPUDFL):
                    RenderTextToTarget(textParams, position);
                    break;
                case (ENGIMETHOD.GPU):
                    {
                        // The GPU path takes a cached layout only for its metrics; DrawTextDirect
                        // draws from the text format.
                        var lLayout = CreateTextLayout(textParams.m_strTextToRender, textParams.m_fontsSTYLE, textParams.m_src_height, textParams.m_src_width);
                        if (lLayout != null)
                        {
                            DrawTextDirect(textParams.m_strTextToRender, lLayout, position, textParams.m_fontsSTYLE, textParams.m_color, textParams.m_f64Angle);

                            // Releases the reference that CreateTextLayout added on the cached
                            // path.
                            mtrqy(lLayout, true);
                        }
                        break;
                    }
                case (ENGIMETHOD.ANY):
                    break;
                default:
                    break;
            }
        }
        RectangleRD MeasureTextWithoutDirectWrite(string text, FontStyleRD fontStyle)
        {
            // Throws when mtrnd is set, so this estimate is used only when layouts are not.
            if (mtrnd == true)
            {
                throw new Exception(SM.mudtt(87481));
            }

            // Same line-count estimate as the fallback branch of MeasureText, with the same
            // separators and rounding.
            string[] strings = text.Split(new string[] { System.Environment.NewLine, "\r", "\n", "\n\r" }, StringSplitOptions.None);
            int lLargestStringWidth = 0;
            foreach (var item in strings)
            {
                if (item.Length > lLargestStringWidth)
                {
                    lLargestStringWidth = item.Length;
                }
            }

            Int32 lHeight = strings.Length;
            Int32 lWidthTMP = (Int32)System.Math.Round((double)(lHeight * fontStyle.m_fontWidth + (lHeight - 1) * (float)0.5));//spacing included

            Int32 lWidth = (Int32)System.Math.Round((double)(lLargestStringWidth * fontStyle.m_fontWidth * (float)0.5));//not proper width since the character is not square

            return new RectangleRD(0, 0, lWidth, lWidthTMP);
        }
        void DrawTextDirect(string text, TextLayout layout, PointFloat position, FontStyleRD fontStyle, ColorRD color, double angle)
        {
            // Without mtrne nothing is drawn and the method returns.
            if (mtrne == false)
            {
                Console.WriteLine("not supported; should have a device. cant use DC here; will it fucking fail if the d3d device is not created yet?");
                return;
            }
            // Drawing uses the shared text format, not the layout, so any underline or
            // strikethrough set on the layout is not drawn here.
            var locTextFormat = GetTextFormat(fontStyle);
            // RawRectangleF takes left, top, right, bottom, so the layout width and height are
            // added to the position. All values are truncated to whole pixels.
            RawRectangleF locLayoutQuad = new RawRectangleF((int)position.X, (int)position.Y, (int)position.X + (int)layout.Metrics.Width, (int)position.Y + (int)layout.Metrics.Height);
            var brush = mtrtv(color);
            // Rotates by -angle degrees about the text position. Example: 90 becomes -π/2 around
            // (x, y).
            Matrix3x2 lNewTransformMtx = CreateRotationMatrix(-angle, new Vector2(position.X, position.Y));

            // The transform stays set on mtrmz after this returns; DrawCachedItem resets it to
            // identity before it uses the main target.
            mtrmz.Transform = lNewTransformMtx;

            // When mtrok is true the caller already has a draw session open, so none is begun or
            // ended here.
            if (mtrok == false)
                mtrmz.BeginDraw();
            mtrmz.DrawText(text, locTextFormat, locLayoutQuad, brush);
            if (mtrok == false)
                mtrmz.EndDraw();
        }
        /// <summary>
        /// Renders the text through its cached texture.
        /// </summary>
        private void RenderTextViaTexture(TextParamsRD textParams, PointFloat position)
        {
            // GetCachedItem marks the item in use, which protects it from eviction until the flag
            // is cleared below.
            CachedItemRD lCachedITem = GetCachedItem(textParams);
            lCachedITem.m_f32Pos = position;
            RenderCachedItem(lCachedITem);
            // Clearing the flag after drawing lets EvictTextCache drop the item later.
            lCachedITem.m_blChanged = false;
        }
        private CachedItemRD GetCachedItem(TextParamsRD textParams)
        {
            // Waits until the lock is taken and releases it on every exit path.
            var lHasLock = false;
            // Unlike TryAcquireLock, this blocks until the lock is taken.
            mtroc.Enter(ref lHasLock);
            try
            {


            CachedItemRD lSpecific = null;
            var lForceNew = false;
            bool lAdd = mtrob.TryGetValue(textParams, out lSpecific);
            if (lAdd)
            {
                // On a hit, mtsal is applied with the new parameters and the frame is stamped; if
                // mtsaj then rejects the entry, a one-off item is built and the stored entry is
                // left untouched.
                lSpecific.m_targetViewingParameters.mtsal(textParams);
                lSpecific.m_lthLastRender = (uint)m_uiFrameCount;
                if (lSpecific.m_targetViewingParameters.mtsaj(textParams) == false)
                {
                    lForceNew = true;
                    lAdd = false;
                }
            }
            if (lAdd == false)
            {//not in cache; add new layout. there are other scenarios: for example that something has been removed from the cache
                // useCache false stops CreateTextLayout from calling back into GetCachedItem; a
                // SpinLock is not reentrant, so a nested Enter on this thread could not succeed.
                var lTextLayout = CreateTextLayout(textParams, false);
                lSpecific = new CachedItemRD(textParams, lTextLayout, (uint)m_uiFrameCount, mtrng);

                if (lTextLayout != null)
                {
                    if (lSpecific == null)
                    {
                        mtrqy(lTextLayout, true);
                        throw new Exception("");
                    }
                    // With lForceNew the key is already stored, so the item is not added; it is
                    // marked to be disposed after rendering.
                    if (lForceNew == true)
                    {
                        lSpecific.m_blRemoveAfterRendering = true;
                    }
                    else
                    {
                        mtrob.Add(textParams, lSpecific);
                    }

                }
                else
                {
                    // A null layout is never cached; DrawCachedItem disposes such an item when it
                    // finds no layout.
                    lSpecific.m_blRemoveAfterRendering = true;
                }
                // A set m_cachedRenderSource only posts a warning through mttun; the item is still
                // returned.
                if (lSpecific.m_cachedRenderSource != default(CachedRenderSourceRD))
                {
                    mttun(ElvaRo.WPF.ChartingMVVM.MessageSeverity.Warning, ElvaRo.WPF.ChartingMVVM.EngineMessageType.InvalidPropertySetting, "Extreme low resolution value", "Attempting to print an invalid value. SeriesXYFillUnderData::mtrth", this, this, DateTime.Now);
                }
            }
            // Every returned item, hit or new, is marked in use until a render path clears the
            // flag.
            lSpecific.m_blChanged = true;
            return lSpecific;
            }
            finally
            {
                // The lock is released only if Enter succeeded, even when an exception escapes.
                if (lHasLock == true)
                {
                    ReleaseLock(ref mtroc);
                }
            }
        }


        private object PrepareTextBatch(TextParamsRD[] textParams)
        {
            return null;
        }

        /// <summary>
        /// Renders the cached text layout directly on the main render target.
        /// </summary>
        private void RenderTextToTarget(TextParamsRD textParams, PointFloat position)
        {
            // Without mtrne nothing is drawn and the method returns.
            if (mtrne == false)
            {
                Console.WriteLine("not supported; should have a device. cant use DC here; will it fucking fail if the d3d device is not created yet?");
                return;
            }

            CachedItemRD lCachedITem = GetCachedItem(textParams);

            lCachedITem.m_f32Pos = position;

            RenderTarget lCurrentRT = mtrmz;
            // The anti-alias mode is set on each call because m_fontsQuality can change, for
            // example in SelectTextRenderingMethod.
            lCurrentRT.TextAntialiasMode = OBRENIXTextHelpers.mtrcx(m_fontsQuality);
            // toOwnTexture false makes DrawCachedItem use the item's position and clip. A draw
            // session is begun and ended only when none is open, that is, when mtrok is false.
            DrawCachedItem(lCachedITem, lCurrentRT, false, mtrok == false);

            lCachedITem.m_blChanged = false;
            // One-off items are disposed after drawing. If DrawCachedItem already disposed the
            // item for lack of a layout, m_objLayout is null and the second disposal is skipped.
            if (lCachedITem.m_blRemoveAfterRendering && lCachedITem.m_objLayout != null)
                DisposeCachedItem(ref lCachedITem);
        }



        void RenderCachedItemTexture(CachedItemRD item)
        {
            // The flag is set first so RenderCachedItem does not call this again, even when an
            // empty size returns below without a texture.
            item.m_blRenderedForSomeReason = true;
            mtroi++;
            if (item.m_objUnderlyingTexture == null)
            {
                var descriptionTmp2 = mtrnz;
                {
                    // Each side gets one pixel of margin, matching the +1 offset in DrawCachedItem
                    // and the -1 in RenderCachedItem. Example: a 40.3 by 12 rectangle gives a 43
                    // by 14 texture.
                    descriptionTmp2.Width = (int)System.Math.Ceiling((double)item.m_flRectCache.Width) + 2;
                    descriptionTmp2.Height = (int)System.Math.Ceiling((double)item.m_flRectCache.Height) + 2;
                    descriptionTmp2.BindFlags = BindFlags.ShaderResource | BindFlags.RenderTarget;
                    descriptionTmp2.CpuAccessFlags = DX11.CpuAccessFlags.None;
                    descriptionTmp2.Usage = ResourceUsage.Default;
                    descriptionTmp2.Format = Format.A8_UNorm;
                }
                // A zero or negative size allocates no texture; the item keeps no texture.
                if (descriptionTmp2.Width > 0 && descriptionTmp2.Height > 0)
                {
                    item.m_lLastWidthandHeightTmp = new SizeInt(descriptionTmp2.Width, descriptionTmp2.Height);
                }
                else
                {
                    return;
                }

                Texture2D lValue = new Texture2D(mtrfd, descriptionTmp2);
                item.m_objUnderlyingTexture = new OBRENIXSurface(this, lValue, false);
                item.m_objUnderlyingTexture.m_lngFormat = descriptionTmp2.Format;
                // False tells RenderCachedItemViaWic that its CPU-writable texture still has to be
                // allocated.
                item.m_blTextureAllocated = false;
                item.m_blChanged = true;
            }
            if (mtrne == true)
            {
                // With mtrne the text is drawn straight into the texture through its DXGI surface;
                // the pixel format of mtrmy is set to the texture's A8_UNorm first.
                using (SharpDX.DXGI.Surface lDrawingSurface = item.m_objUnderlyingTexture.mtqro.QueryInterface<SharpDX.DXGI.Surface>())
                {
                    mtrmy.PixelFormat.Format = item.m_objUnderlyingTexture.m_lngFormat;
                    using (RenderTarget lCurrentRT = new RenderTarget(mtrmw, lDrawingSurface, mtrmy))
                    {
                        lCurrentRT.Tag = "perf texture";
                        lCurrentRT.DotsPerInch = mtrnf;
                        // Default quality renders aliased text; any other quality renders
                        // grayscale.
                        lCurrentRT.TextAntialiasMode = m_fontsQuality == default(FontQualityRD) ? SharpDX.Direct2D1.TextAntialiasMode.Aliased : SharpDX.Direct2D1.TextAntialiasMode.Grayscale;
                        lCurrentRT.AntialiasMode = AntialiasMode.PerPrimitive;

                        // A new target is drawn in its own texture space and begins and ends its
                        // own session.
                        DrawCachedItem(item, lCurrentRT, true, true);
                    }
                }
            }
            else
            {
                // Otherwise the text goes through a WIC bitmap that is copied into the texture.
                RenderCachedItemViaWic(item);
            }

        }
        private void DrawCachedItem(CachedItemRD item, RenderTarget renderTarget, bool toOwnTexture, bool beginEndDraw)
        {
            // Without a live device nothing is drawn.
            if (mtrfd == null || mtrfd.IsDisposed)
                return;
            // Checks by reference whether this is the main target, which decides between clipping
            // and clearing below.
            bool localRT = renderTarget != mtrmz;
            bool sameRT = !localRT;


            item.m_lthLastRender = (uint)m_uiFrameCount;
            var locTextColor = item.m_targetViewingParameters.m_color;

            SolidColorBrush locTextColor_Brush = null;

            // A colored brush is needed only on color targets; A8_UNorm targets use mtrnp, since
            // only coverage is stored.
            if (renderTarget.PixelFormat.Format != Format.A8_UNorm)
            {
                locTextColor_Brush = mtrtv(locTextColor);
            }
            var locLayout = item.m_objLayout;
            // An item without a layout is disposed and nothing is drawn.
            if (locLayout == null)
            {
                DisposeCachedItem(ref item);
                return;
            }


            Matrix3x2 lCachedCoor = new Matrix3x2();

            Vector2 lXYtmp = new Vector2();
            // In an own texture the text sits at (1, 1), inside the one-pixel margin; otherwise it
            // uses the item's position from mtrzr.
            if (toOwnTexture == false)
            {
                lXYtmp = item.mtrzr();
            }
            else
            {
                lXYtmp += 1;
            }
            // Translates to the center of the text rectangle, then applies m_lDeviceMatrix.
            // Example: offset (1, 1) and a 40 by 12 rectangle pass 21 and 7 to mtrst.
            lCachedCoor = item.m_lDeviceMatrix *
            Matrix3x2.Translation(mtrst((lXYtmp.X + (float)item.m_flRectCache.Width / 2f), true),
                mtrst((lXYtmp.Y + (float)item.m_flRectCache.Height / 2f), false)
            );

            bool lDrawVisualizeCalls = true;

            if (sameRT)
            {
                // The transform is reset to identity so the clip rectangle is pushed in target
                // coordinates, before the text transform is set below.
                renderTarget.Transform = Matrix3x2.Identity;
                var tmpQuad = mtrsr(item.mtrzq());
                var textWasClipped = mtrsr(mttdu());
                // The item's quad is intersected with the region from mttdu when that region is
                // not empty.
                if (textWasClipped.IsEmpty == false)
                {
                    tmpQuad.mtsnm(textWasClipped);
                }
                // Fully clipped text is skipped, and no draw session is begun or ended for it.
                if (tmpQuad.IsEmpty == true)
                {
                    lDrawVisualizeCalls = false;
                    beginEndDraw = false;
                }
                else
                {
                    if (beginEndDraw == true)
                        renderTarget.BeginDraw();
                    renderTarget.PushAxisAlignedClip(OBRENIXTextHelpers.mtrde(tmpQuad), AntialiasMode.Aliased);
                }
            }
            else
            {
                if (beginEndDraw == true)
                    renderTarget.BeginDraw();
            }
            renderTarget.Transform = lCachedCoor;

            if (lDrawVisualizeCalls == true)
            {
                // Local targets are cleared with mtrno before drawing; the main target keeps its
                // content.
                if (localRT == true)
                    renderTarget.Clear(mtrno);
                if (renderTarget.PixelFormat.Format == Format.A8_UNorm)
                {
                    bool lCreateNewBrush = false;
                    if (mtrnp == null)
                    {
                        // If mtrnp is missing, a temporary black opaque brush is built on this
                        // target and released by mttqz after drawing.
                        mtrnp = new SolidColorBrush(renderTarget, new RawColor4(0, 0, 0, 255));
                        lCreateNewBrush = true;
                    }
                    renderTarget.DrawTextLayout(
                        new RawVector2() { X = mtrdz.X, Y = mtrdz.Y },
                        locLayout, mtrnp, DrawTextOptions.None);
                    if (lCreateNewBrush)
                    {
                        mttqz(ref mtrnp);
                    }
                }
                else
                {
                    // NoSnap keeps the layout at its transformed sub-pixel position.
                    renderTarget.DrawTextLayout(new Vector2(), locLayout, locTextColor_Brush, DrawTextOptions.NoSnap);

                    // Pops the clip pushed above for the main target.
                    if (sameRT == true)
                        renderTarget.PopAxisAlignedClip();
                }

                if (beginEndDraw == true)
                {
                    long tag1, tag2;
                    // A disposed target throws a TextEngineException with the device-removed
                    // reason code instead of ending the draw.
                    if (renderTarget.IsDisposed == false)
                    {
                        renderTarget.EndDraw(out tag1, out tag2);
                    }
                    else
                    {
                        throw new TextEngineException(SM.mudtt(89567), mtrfd.DeviceRemovedReason.Code, null);
                    }

                    // A device-removed failure or a nonzero tag from EndDraw is turned into a
                    // TextEngineException.
                    if (mtrfd.DeviceRemovedReason.Failure == true || tag1 != 0 || tag2 != 0)
                    {
                        throw new TextEngineException(SM.mudtt(89158), mtrfd.DeviceRemovedReason.Code, null);
                    }
                }

            }
            else
            {
                if (beginEndDraw)
                    renderTarget.EndDraw();
            }

        }
        private void RenderCachedItemViaWic(CachedItemRD item)
        {
            // perform rendering through a WIC bitmap and copy the pixels to the texture

            int lWidth = item.m_lLastWidthandHeightTmp.Width;
            // Uses the size with margins that RenderCachedItemTexture stored.
            int lHeight = item.m_lLastWidthandHeightTmp.Height;

            ImagingFactory lImaginFactory = new ImagingFactory();

            // One byte of alpha per pixel, so the stride equals the width. Example: 43 by 14 gives
            // 602 bytes.
            byte[] lPixels = new byte[lWidth * lHeight];
            SharpDX.WIC.Bitmap lTargetBitmap = SharpDX.WIC.Bitmap.New(lImaginFactory, lWidth, lHeight, SharpDX.WIC.PixelFormat.Format8bppAlpha, lPixels);


            var descriptionTMP2 = mtrmy;
            {
                // The WIC target is also alpha-only with premultiplied alpha, matching the texture
                // format.
                descriptionTMP2.PixelFormat = new SharpDX.Direct2D1.PixelFormat(Format.A8_UNorm, SharpDX.Direct2D1.AlphaMode.Premultiplied);
            }
            WicRenderTarget lWicLayoutRT = new WicRenderTarget(mtrmw, lTargetBitmap, descriptionTMP2);
            lWicLayoutRT.TextAntialiasMode = m_fontsQuality == default(FontQualityRD) ? SharpDX.Direct2D1.TextAntialiasMode.Aliased : SharpDX.Direct2D1.TextAntialiasMode.Grayscale;

            // Draws into the WIC bitmap as an own texture, beginning and ending its own session.
            DrawCachedItem(item, lWicLayoutRT, true, true); //render the text in the alpha only texture

            // The rendered alpha is read back into lPixels for the upload below.
            lTargetBitmap.CopyPixels(lPixels);

            Texture2D lValue = null;

            lValue = item.m_objUnderlyingTexture.mtqro;
            // On the first WIC pass, the texture made by RenderCachedItemTexture is replaced by a
            // dynamic, CPU-writable one, and the old one is released through mtrqy.
            if (item.m_blTextureAllocated == false)
            { //alloc memory
                var descriptionTmp2 = mtrnz;
                {
                    descriptionTmp2.Width = (int)System.Math.Ceiling((double)item.m_flRectCache.Width) + 2;
                    descriptionTmp2.Height = (int)System.Math.Ceiling((double)item.m_flRectCache.Height) + 2;
                    descriptionTmp2.CpuAccessFlags = DX11.CpuAccessFlags.Write;
                    descriptionTmp2.BindFlags = BindFlags.ShaderResource;
                    descriptionTmp2.Usage = ResourceUsage.Dynamic;
                    descriptionTmp2.Format = Format.A8_UNorm;
                }

                item.m_lLastWidthandHeightTmp = new SizeInt(descriptionTmp2.Width, descriptionTmp2.Height);



                lValue = new Texture2D(mtrfd, descriptionTmp2);


                if (item.m_objUnderlyingTexture.mtqro != null)
                {
                    mtrqy(item.m_objUnderlyingTexture.mtqro, true);
                }

                item.m_objUnderlyingTexture.mtqro = lValue;

                item.m_blTextureAllocated = true;
            }

            // The pixels are uploaded through mtrrj on every WIC render, not only on allocation.
            mtrrj(mtred, lValue, lPixels);
            lPixels = new Byte[0];

            // The target, factory and bitmap are disposed here; the texture stays on the item.
            lWicLayoutRT.Dispose();
            lImaginFactory.Dispose();
            lTargetBitmap.Dispose();


        }

        /// <summary>
        /// Renders a cached item through its texture and disposes it if it is to be removed after rendering.
        /// </summary>
        /// <param name="item"></param>
        internal void RenderCachedItem(CachedItemRD item)
        {
            // An evicted item draws nothing.
            if (item.m_blEvicted == true)
            {
                return;
            }

            mtroj++;
            // The texture is rendered only on the first call; later calls reuse it and only count
            // the reuse in mtroh.
            if (item.m_blRenderedForSomeReason == false)
            {
                RenderCachedItemTexture(item);
            }
            else
            {
                mtroh++;
            }
            item.m_lthLastRender = (uint)m_uiFrameCount;

            Vector2 lXYcoord = item.mtrzr();
            // The quad buffer is created once per item: a four-vertex triangle strip keyed by the
            // item's text.
            if (item.m_underlyingRectangle == null)
            {
                item.m_underlyingRectangle = new OBRENIXRectBuffer(this);
                {
                    item.m_underlyingRectangle.m_lngTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip;
                    item.m_underlyingRectangle.m_objInputLayout = this.mtrit;
                    item.m_underlyingRectangle.m_lngVertexCount = 4;
                    item.m_underlyingRectangle.m_lngObjectID = 24; 
                    item.m_underlyingRectangle.m_strRuntimeKey = item.m_targetViewingParameters.m_strTextToRender;
                }
            }
            // Drawn at the rounded position minus the one-pixel margin, with one more pixel to the
            // left for Fixed height mode. Example: mtrzr (10.6, 20.4) gives x 10, or 9 with Fixed,
            // and y 19.
            mtrtj(item.m_objUnderlyingTexture,
                (int)(System.Math.Round(lXYcoord.X) - 1 + (item.m_targetViewingParameters.m_src_height == SizeModeRD.Fixed ? -1 : 0)),
                (int)(System.Math.Round(lXYcoord.Y) - 1),
                item.m_lLastWidthandHeightTmp.Width,
                item.m_lLastWidthandHeightTmp.Height,
                ref item.m_underlyingRectangle, item.m_targetViewingParameters.m_color,true);
            // One-off items are disposed after their single draw.
            if (item.m_blRemoveAfterRendering == true)
            {
                DisposeCachedItem(ref item);
            }

        }

        #region helper apis

        /// <summary>
        /// Rotates a rectangle by the given angle in radians and returns its bounding box.
        /// </summary>
        /// <param name="rectangle"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        public static RectangleRD GetRotatedBounds(RectangleRD rectangle, float angle)
        {
            // The angle is in radians. The rectangle's X and Y are not used: the box is centered
            // at the origin. Example: a 2 by 2 square at π/4 gives about (-1.414, -1.414, 2.828,
            // 2.828).
            Matrix3x2 lTransformMtx = Matrix3x2.Rotation(angle);

            Vector2[] lResult = GetRotatedCorners(ref lTransformMtx, rectangle.Width, rectangle.Height);
            return GetBoundingBox(ref lResult);
        }
        /// <summary>
        /// Gets the corner coordinates of a transformed rectangle centered at the origin.
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static Vector2[] GetRotatedCorners(ref Matrix3x2 transform, float width, float height)
        {
            // Corners go top-left, top-right, bottom-right, bottom-left around the origin.
            Vector2[] lResult = new Vector2[4];

            lResult[0].X = -width / 2;
            lResult[0].Y = -height / 2;

            lResult[1].X = width / 2;
            lResult[1].Y = -height / 2;

            lResult[2].X = width / 2;
            lResult[2].Y = height / 2;

            lResult[3].X = -width / 2;
            lResult[3].Y = height / 2;

            for (int lVtx = 0; lVtx < 4; lVtx++)
            {
                // Each corner is transformed in place.
                Matrix3x2.TransformPoint(ref transform, ref lResult[lVtx], out lResult[lVtx]);
            }
            return lResult;
        }
        /// <summary>
        /// Gets the bounding box of a given array of 4 vertice points (rotated quad)
        /// </summary>
        /// <param name="corners"></param>
        /// <returns></returns>
        public static RectangleRD GetBoundingBox(ref Vector2[] corners)
        {
            // Any array that does not have four points gives an empty rectangle.
            if (corners.Length != 4)
            {
                return RectangleRD.Empty;
            }
            // Starting at the opposite extremes lets the first corner set all four bounds.
            float rMaxX = float.MinValue;
            float rMinX = float.MaxValue;
            float rMaxY = float.MinValue;
            float rMinY = float.MaxValue;

            for (int lVtx = 0; lVtx < 4; lVtx++)
            {
                if (corners[lVtx].X > rMaxX)
                {
                    rMaxX = corners[lVtx].X;
                }
                if (corners[lVtx].X < rMinX)
                {
                    rMinX = corners[lVtx].X;
                }

                if (corners[lVtx].Y > rMaxY)
                {
                    rMaxY = corners[lVtx].Y;
                }
                if (corners[lVtx].Y < rMinY)
                {
                    rMinY = corners[lVtx].Y;
                }
            }
            return new RectangleRD(rMinX, rMinY, System.Math.Abs(rMinX - rMaxX), System.Math.Abs(rMinY - rMaxY));
        }

        private static Matrix3x2 CreateRotationMatrix(double angle)
        {
            // Rotates about (0.5, 0.5) by default.
            return CreateRotationMatrix(angle, new Vector2(.5f, .5f));
        }
        private static Matrix3x2 CreateRotationMatrix(double angle, Vector2 center)
        {
            Matrix3x2 m_matRotation;
            // Degrees are converted to radians. Example: 180 becomes π.
            Matrix3x2.Rotation((float)((double)angle * (double)Math.PI / 180.0),
                center,
                        out m_matRotation);
            return m_matRotation;
        }
        /// <summary>
        /// Gets the cached text format for the given font style, creating and caching it if needed.
        /// Throws if the lock cannot be taken or the cached format does not match the style.
        /// </summary>
        /// <param name="fontStyle"></param>
        /// <returns></returns>
        SharpDX.DirectWrite.TextFormat GetTextFormat(FontStyleRD fontStyle)
        {
            TextFormat lTextFormat = null;

            // Throws if the monitor is not taken within mtrnu.
            if (!Monitor.TryEnter(mtroa, mtrnu))
            {
                throw new Exception(SM.mudtt(89856));
            }

            if (mtroa.TryGetValue(fontStyle, out lTextFormat))
            {
                // On a hit the monitor is released before validation; a format that fails
                // validation throws but stays cached.
                Monitor.Exit(mtroa);
                //validate the format too
                if (OBRENIXTextHelpers.mtrdl(lTextFormat, fontStyle) == false)
                {
                    throw new Exception(SM.mudtt(89975));
                }
            }
            else
            {
                lTextFormat = CreateTextFormat(mtrmx, fontStyle);
                // A new format is cached only if it passes validation; otherwise it is returned
                // uncached and built again on the next call.
                if (OBRENIXTextHelpers.mtrdl(lTextFormat, fontStyle) == true)
                {
                    mtroa.Add(fontStyle, lTextFormat);
                }
                Monitor.Exit(mtroa);
            }
            return lTextFormat;
        }
        /// <summary>
        /// Gets the text format for the given font style; the size modes are not used.
        /// </summary>
        /// <param name="fontStyle"></param>
        /// <param name="widthMode"></param>
        /// <param name="heightMode"></param>
        /// <returns></returns>
        SharpDX.DirectWrite.TextFormat GetTextFormat(FontStyleRD fontStyle, SizeModeRD widthMode = SizeModeRD.Automatic, SizeModeRD heightMode = SizeModeRD.Automatic)
        {
            // A one-argument call binds to the single-parameter overload, because C# prefers the
            // candidate with no omitted optional parameters, so this call does not recurse.
            return GetTextFormat(fontStyle);
        }


        /// <summary>
        /// Creates a non-wrapping text format for the given font style.
        /// </summary>
        /// <param name="factory"></param>
        /// <param name="fontStyle"></param>
        /// <returns></returns>
        private static SharpDX.DirectWrite.TextFormat CreateTextFormat(SharpDX.DirectWrite.Factory factory, FontStyleRD fontStyle)
        {
            // The font size is scaled by mtrnn. Example: size 10 with mtrnn 1.5 gives 15. A null
            // collection selects the system font collection.
            TextFormat lTextFormat = new TextFormat(factory, fontStyle.m_strFont, null, fontStyle.m_fontStyle,
            fontStyle.m_fontStretch, FontStretch.Normal, fontStyle.m_fontSize * mtrnn, "");
            {
                // With NoWrap, lines break only at explicit line breaks, whatever the layout
                // width.
                lTextFormat.WordWrapping = WordWrapping.NoWrap;
            }
            return lTextFormat;
        }

        /// <summary>
        /// Gets an opaque solid color brush for the given color components.
        /// </summary>
        /// <param name="red"></param>
        /// <param name="green"></param>
        /// <param name="blue"></param>
        /// <returns></returns>
        [System.Runtime.TargetedPatchingOptOut("Testing")]
        private SolidColorBrush GetSolidColorBrush(int red, int green, int blue)
        {
            // Each component is narrowed to a byte before mtrtv builds the brush.
            return mtrtv(new ColorRD(255, (byte)red, (byte)green, (byte)blue));
        }

        #endregion
    }
    #endregion

}
