/*
 * Draws 3D chart content through the shared device m_rd for the current m_view3D. One method draws
 * a point-line series (points, line, joint pieces and title label) and another, mtvll, feeds it
 * shader parameters on the effect path. A third draws bar series in an order set by the comparator
 * mtvln, and a fourth draws the mesh models of one rendering order. mtvlp returns a highlighted
 * copy of a material. The drawing methods first rebuild dirty series or models through muegn then
 * mtyqa, and bracket each draw with mtvjv and mtvjw. Blink highlights share the counter mtuqz and
 * the colour mtuqh.
 */
#pragma warning disable 1591

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart :
        System.Windows.Controls.ContentControl,
        System.Windows.IWeakEventListener,
        IChartNode,
        IChartNodeInt,
        System.IDisposable
    {
        /// <summary>
        /// The caller always gets a new labels list, even when nothing is drawn. effectOption and
        /// the two light counts are passed only to effect creation, here and in mtvll.
        /// </summary>
        private void mtvlk(ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D series, out System.Collections.Generic.List<global::jjkoa> labels, int effectOption, int directionalLightCount, int pointLightCount)
        {
            labels = new System.Collections.Generic.List<global::jjkoa>();
            // An invisible series returns before any device state is touched, leaving labels
            // empty.
            if (!series.m_bVisible)
            {
                return;
            }

            // A dirty series is rebuilt against the view. Its cached title rectangle is reset to
            // Empty, so the title block re-measures the text with mtuvd before placing the label.
            if (series.mtyin)
            {
                series.muegn(m_view3D);
                series.mtyqa();
                series.m_title.mtsnr = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
            }

            // Both matrix slots are loaded from camera values and the view's default material
            // mtzid is applied before either drawing block. This gives the points and line passes
            // the same starting state.
            m_rd.mudvt(global::jjkmb.mtsgc, m_view3D.m_camera.mtysb);
            m_rd.mudvt(global::jjkmb.mtsgd, m_view3D.m_camera.mtyse);
            m_rd.mtyqq(m_view3D.mtzid);
            m_rd.mtter<global::jjkmg>(global::jjklw.mtsbs, global::jjkmg.mtshj);
            m_rd.mtter<global::jjkly>(global::jjklw.mtsca, global::jjkly.mtsft);
            mtvkg(false);

            ElvaRo.RenderingDefinitions.ColorRD highlightColor;

            // Points are drawn only when they are enabled and have a style; otherwise control goes
            // straight to the line block.
            if (series.m_bPointsVisible && series.m_pointStyle != null)
            {
                // The effect path is taken only when muduu returns 9. On any other value the
                // material is applied directly through mtyqq, and mtvll is never called.
                bool useEffect = m_rd.muduu() == 9;
                // An effect is created only if none is active (muebe false). It is built as
                // BasicEffect from the option, the directional and point light counts and a
                // trailing 0, then installed with mudvj.
                if (useEffect && !m_rd.muebe())
                {
                    m_rd.mudvj(m_rd.mudvl(ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect, new int[] { effectOption, directionalLightCount, pointLightCount, 0 }));
                    mtvkg(false);
                }

                // A Shape2D style whose m_shape2D is null is drawn through the 3D-shape branch.
                bool isShape2D = series.m_pointStyle.m_shapeType == ShapeType.Shape2D && series.m_pointStyle.m_shape2D != null;
                ElvaRo.RenderingEngine.RenderingEngineBase.xwbyz material = series.m_material.mtyoy;
                // The emissive colour is saved here so the 3D-shape branch can put it back into
                // material after drawing.
                ElvaRo.RenderingDefinitions.ColorRD originalEmissive = material.mttyy;

                // Only Blink and Simple set mtups true. Blink also increments the shared counter
                // mtuqz. Any other mode combines the emissive colour with itself.
                if (series.IsHighlighted())
                {
                    if (series.m_mouseHighlight == Highlight.Blink)
                    {
                        series.mtups = true;
                        mtuqz++;
                        highlightColor = mtuqh;
                    }
                    else if (series.m_mouseHighlight == Highlight.Simple)
                    {
                        series.mtups = true;
                        highlightColor = global::jjkrh.mttis(DefaultColors.mtujj);
                    }
                    else
                    {
                        series.mtups = false;
                        highlightColor = material.mttyy;
                    }
                    // The emissive colour is combined with the chosen colour through mtssg with
                    // weight 50. On the effect path this result reaches the shader through mtvll
                    // rather than through mtyqq.
                    material.mttyy = material.mttyy.mtssg(highlightColor, 50d);
                    if (!useEffect)
                    {
                        m_rd.mtyqq(material);
                    }
                }
                else
                {
                    series.mtups = false;
                    // A point that is not highlighted gets an emissive colour with alpha, red,
                    // green and blue all 0.
                    material.mttyy = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(0, 0, 0, 0);
                    if (!useEffect)
                    {
                        // With individual point colours on any point type other than
                        // CompactPoints, the view material mtzif is used with only its mtsqm taken
                        // from the series material.
                        if (series.m_bIndividualPointColors && series.m_pointsType != PointsType3D.CompactPoints)
                        {
                            m_view3D.mtzif.mtsqm = material.mtsqm;
                            m_rd.mtyqq(m_view3D.mtzif);
                        }
                        else
                        {
                            m_rd.mtyqq(material);
                        }
                    }
                }

                // 2D shapes are drawn with the identity world matrix and flag mtsch off. The
                // default material is re-applied only when not highlighted, so a highlighted
                // material set just above stays in force.
                if (isShape2D)
                {
                    m_rd.mudvt(global::jjkmb.mtsgm, m_mtxIdentity);
                    m_rd.mtter(global::jjklw.mtsch, false);
                    m_rd.mtter(global::jjklw.mtpxq, ElvaRo.RenderingDefinitions.ColorRD.Black.mtssf());
                    if (!series.IsHighlighted())
                    {
                        m_rd.mtyqq(m_view3D.mtzid);
                    }
                    // Only bitmap shapes change sampler 0: filtering is Linear with antialiasing
                    // and None without.
                    if (series.m_pointStyle.m_shape2D.m_enumShape == Shape.Bitmap)
                    {
                        if (series.m_pointStyle.m_shape2D.m_bAntialiasing)
                        {
                            m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
                            m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
                        }
                        else
                        {
                            m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
                            m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
                        }
                    }
                    // mtsca is the state slot that takes a Cull value in mtvlo. Here 2D shapes use
                    // mtrbe and are restored to mtsft after drawing.
                    m_rd.mtter<global::jjkly>(global::jjklw.mtsca, global::jjkly.mtrbe);
                }
                else
                {
                    // 3D shapes get lights from mtvkb with camera value mtysd. State mtscf comes
                    // from series.muaup and is set back to true after drawing.
                    m_rd.mudze(mtvkb(m_view3D), m_view3D.m_camera.mtysd);
                    m_rd.mtter(global::jjklw.mtscf, series.muaup);
                    m_rd.mudvt(global::jjkmb.mtsgm, m_mtxIdentity);
                    m_rd.mtter<global::jjkly>(global::jjklw.mtsca, global::jjkly.mtsft);
                }
                // mtsch is true only for 3D shapes; the 2D branch turned it off just above.
                m_rd.mtter(global::jjklw.mtsch, !isShape2D);

                // On the effect path mtvll sets all shader parameters before mudvm and mudvo(0).
                // After the draw, mudvp and mudvn close the pass and one colour parameter is
                // zeroed for later draws.
                if (useEffect)
                {
                    mtvll(series, effectOption, directionalLightCount, pointLightCount, material);
                    m_rd.mudvm();
                    m_rd.mudvo(0);
                }

                // pointsState starts false and is filled by mtvjv through ref. It is then handed
                // to mtvjw so the state opened around this single buffer, muauz, is closed again.
                bool pointsState = false;
                mtvjv(series, ref pointsState, new global::jjksk[] { series.muauz }, true);
                m_rd.mudyc(series.muauz);

                if (useEffect)
                {
                    m_rd.mudvp();
                    m_rd.mudvn();
                    m_rd.mudvr<SharpDX.Mathematics.Interop.RawColor4>(global::jjkxj.mudtt(87972), new SharpDX.Mathematics.Interop.RawColor4(0f, 0f, 0f, 0f));
                }

                // Restoring in reverse order matters: the next draw expects mtsca at mtsft, mtscf
                // true, the original emissive colour and no effect installed.
                if (isShape2D)
                {
                    m_rd.mtter<global::jjkly>(global::jjklw.mtsca, global::jjkly.mtsft);
                }
                else
                {
                    material.mttyy = originalEmissive;
                    m_rd.mtter(global::jjklw.mtscf, true);
                }
                m_rd.mudvj(null);
                mtvjw(pointsState);
            }

            // The line needs a visible flag, a style and a built buffer mtzsx; if any is missing
            // the whole line block, joints included, is skipped.
            if (series.m_bLineVisible && series.m_lineStyle != null && series.mtzsx != null)
            {
                bool lineHighlighted = false;
                highlightColor = series.m_lineStyle.mtsnw;
                // A line also counts as highlighted when it is the same object as the view's
                // mtxni.mtsbb. Only Blink and Simple change the colour; other modes keep the style
                // colour and leave lineHighlighted false.
                if ((object)series == m_view3D.mtxni.mtsbb || series.IsHighlighted())
                {
                    if (series.m_mouseHighlight == Highlight.Blink)
                    {
                        mtuqz++;
                        highlightColor = mtuqh;
                        lineHighlighted = true;
                    }
                    else if (series.m_mouseHighlight == Highlight.Simple)
                    {
                        // Simple highlight combines the style colour with the default highlight
                        // colour at weight 50. For points, the emissive colour was combined
                        // instead.
                        highlightColor = highlightColor.mtssg(global::jjkrh.mttis(DefaultColors.mtujj), 50d);
                        lineHighlighted = true;
                    }
                }

                // The style colour is saved before the buffer is recoloured so it can be written
                // back after the draw.
                ElvaRo.RenderingDefinitions.ColorRD originalLineColor = series.m_lineStyle.mtsnw;
                if (lineHighlighted)
                {
                    m_rd.mtqil(series.mtzsx, highlightColor);
                }
                // mtten is given true only for Normal antialiasing. After drawing, a None line
                // sets it back to true, so later draws again see true.
                m_rd.mtten(series.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);

                // The joint material copies every series material field except mtsql. mtsql holds
                // highlightColor, which equals the style colour when the line is not highlighted.
                ElvaRo.RenderingEngine.RenderingEngineBase.xwbyz lineMaterial = default(ElvaRo.RenderingEngine.RenderingEngineBase.xwbyz);
                lineMaterial.mtsqk = series.m_material.mtyoy.mtsqk;
                lineMaterial.mtsql = highlightColor;
                lineMaterial.mtsqm = series.m_material.mtyoy.mtsqm;
                lineMaterial.mttyy = series.m_material.mtyoy.mttyy;
                lineMaterial.mttyz = series.m_material.mtyoy.mttyz;

                bool withShading = series.m_lineStyle.m_enumLineOptimization == LineOptimization.NormalWithShading;
                mtvma(withShading);
                m_rd.mtyqq(m_view3D.mtzid);

                bool lineState = false;
                // As with the points, the line buffer draw is bracketed by mtvjv and mtvjw with
                // its own state flag.
                mtvjv(series, ref lineState, new global::jjksk[] { series.mtzsx }, true);
                m_rd.mudyc(series.mtzsx);

                // A highlighted single-colour buffer is recoloured back to the saved style colour.
                // A multi-colour line instead gets FreeDrawData, so its buffer holds no per-point
                // colours after the draw.
                if (lineHighlighted)
                {
                    if (series.m_bMultiColorLine)
                    {
                        series.FreeDrawData();
                    }
                    else
                    {
                        m_rd.mtqil(series.mtzsx, originalLineColor);
                    }
                }

                // Joint pieces muauw are drawn once per transform in muauy. This happens only for
                // non-hairline solid lines that have at least one transform.
                if (series.m_lineStyle.m_enumLineOptimization != LineOptimization.Hairline
                    && series.m_lineStyle.m_enumPattern == LinePattern.Solid
                    && series.muauy != null
                    && series.muauy.Length != 0)
                {
                    // Each joint takes its colour from the point whose index muavb gives at the
                    // same position, so muavb must be at least as long as muauy. For example, a
                    // Points series with muavb[0].Index of 5 colours joint 0 with
                    // m_points[5].Color. Point types other than Points and CompactPointsColor keep
                    // the previous colour.
                    if (series.m_bMultiColorLine)
                    {
                        for (int jointIndex = 0; jointIndex < series.muauy.Length; jointIndex++)
                        {
                            m_rd.mudvt(global::jjkmb.mtsgm, series.muauy[jointIndex]);
                            int pointIndex = series.muavb[jointIndex].Index;
                            if (lineHighlighted)
                            {
                                lineMaterial.mtsql = highlightColor;
                            }
                            else if (series.m_pointsType == PointsType3D.Points)
                            {
                                lineMaterial.mtsql = global::jjkrh.mttis(series.m_points[pointIndex].Color);
                            }
                            else if (series.m_pointsType == PointsType3D.CompactPointsColor)
                            {
                                lineMaterial.mtsql = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(series.m_pointsCompactColored[pointIndex].Color);
                            }
                            m_rd.mtyqq(m_view3D.mtzid);
                            m_rd.mtqil(series.muauw, lineMaterial.mtsql);
                            m_rd.mtthf(series.muauw);
                        }
                    }
                    else
                    {
                        // Single-colour joints share one buffer, so it is recoloured once before
                        // the loop and restored once after it.
                        if (lineHighlighted)
                        {
                            m_rd.mtqil(series.muauw, highlightColor);
                        }
                        for (int jointIndex = 0; jointIndex < series.muauy.Length; jointIndex++)
                        {
                            m_rd.mudvt(global::jjkmb.mtsgm, series.muauy[jointIndex]);
                            m_rd.mtthf(series.muauw);
                        }
                        if (lineHighlighted)
                        {
                            m_rd.mtqil(series.muauw, originalLineColor);
                        }
                    }
                }

                if (series.m_lineStyle.m_enumAntiAliasing == LineAntialias.None)
                {
                    m_rd.mtten(true);
                }
                mtvjw(lineState);
            }

            // The world matrix, flag mtsch, state mtpxq and default material are reset before the
            // 2D title pass, whatever the point and line blocks left behind.
            m_rd.mudvt(global::jjkmb.mtsgm, m_mtxIdentity);
            m_rd.mtter(global::jjklw.mtsch, false);
            m_rd.mtter(global::jjklw.mtpxq, ElvaRo.RenderingDefinitions.ColorRD.Black.mtssf());
            m_rd.mtyqq(m_view3D.mtzid);

            // The title's world offset is projected to screen space and truncated to whole pixels.
            // The text is measured only when the cached rectangle is empty.
            if (series.m_title.m_bVisible && !string.IsNullOrEmpty(series.m_title.m_strTitleText))
            {
                SharpDX.Vector2 screenPos = m_view3D.mtzil(new SharpDX.Vector3((float)series.m_title.m_worldOffset.X, (float)series.m_title.m_worldOffset.Y, (float)series.m_title.m_worldOffset.Z), false);
                ElvaRo.RenderingDefinitions.PointInt titlePos = new ElvaRo.RenderingDefinitions.PointInt((int)screenPos.X, (int)screenPos.Y);
                if (series.m_title.mtsnr.IsEmpty)
                {
                    series.m_title.mtsnr = mtuvd(series.m_title.m_strTitleText, series.m_title.mtsaa);
                }
                global::jjkoa titleLabel = new global::jjkoa(series.m_title, series.m_title, series.m_title.m_strTitleText, new ElvaRo.RenderingDefinitions.PointFloat(titlePos.X, titlePos.Y), series.m_title.mtsaa, series.m_title.mtsnw, global::jjkmq.mtsix, global::jjkmq.mtsix, series.m_title.m_dAngle, ref series.m_title.mtsnr);
                // Shadow labels from mtxcn are added before the title label, so they come first in
                // labels.
                labels.AddRange(series.m_title.m_shadow.mtxcn(titleLabel));
                labels.Add(titleLabel);
                m_rd.mtter<global::jjkmg>(global::jjklw.mtsbs, global::jjkmg.mtshj);
                // The frame is centred on the projected point. For example, a point (200, 100)
                // with an 80×20 title gives the rectangle (160, 90, 80, 20), matching the pivot
                // (0.5, 0.5) passed to mtvpu.
                ElvaRo.RenderingDefinitions.RectangleRD titleRect = new ElvaRo.RenderingDefinitions.RectangleRD(titlePos.X - series.m_title.mtsnr.Width / 2f, titlePos.Y - series.m_title.mtsnr.Height / 2f, series.m_title.mtsnr.Width, series.m_title.mtsnr.Height);
                mtvpu(titleRect, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), series.m_title.m_fill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, series.m_title.m_dAngle, series.m_title.m_border.m_style, (float)series.m_title.m_border.m_dWidth, series.m_title.m_border.mtubx, series.m_title.m_border.mtuby, false);
            }
            // mudzf is called on every path that gets past the visibility check, after all
            // drawing.
            m_rd.mudzf();
        }

        /// <summary>
        /// Creates the basic effect if none is active, and returns without setting any parameter if
        /// there is still none. Otherwise it sets camera values, shape-mode values, view offsets, a
        /// pixel-size vector and the emissive colour by key, then calls mudvs and mtvkf. The
        /// caller's mudvm, mudvo, mudvp and mudvn wrap the draw around this setup.
        /// </summary>
        internal void mtvll(ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D series, int effectOption, int directionalLightCount, int pointLightCount, ElvaRo.RenderingEngine.RenderingEngineBase.xwbyz material)
        {
            if (!m_rd.muebe())
            {
                m_rd.mudvj(m_rd.mudvl(ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect, new int[] { effectOption, directionalLightCount, pointLightCount, 0 }));
            }
            if (!m_rd.muebe())
            {
                return;
            }

            bool isShape2D = series.m_pointStyle.m_shapeType == ShapeType.Shape2D;
            m_rd.mudvq(global::jjkxj.mudtt(88412));
            m_rd.mudvr(global::jjkxj.mudtt(88488), m_view3D.m_camera.mtysl);
            m_rd.mudvr(global::jjkxj.mudtt(88508), m_view3D.m_camera.mtysd);
            // Bitmap shapes send the values 16 and 7 and the texture mtqro. Other 2D shapes send 0
            // and 6. 3D shapes send 0 and 0, plus white and the material's mtsqm converted through
            // jjkop.mtsua.
            if (isShape2D)
            {
                if (series.m_pointStyle.m_shape2D.m_enumShape == Shape.Bitmap)
                {
                    m_rd.mudvr(global::jjkxj.mudtt(88449), 16);
                    m_rd.mudvr(global::jjkxj.mudtt(88553), 7);
                    m_rd.mtqgz(global::jjkxj.mudtt(88551), series.m_pointStyle.m_shape2D.mtqro);
                }
                else
                {
                    m_rd.mudvr(global::jjkxj.mudtt(88449), 0);
                    m_rd.mudvr(global::jjkxj.mudtt(88553), 6);
                }
            }
            else
            {
                m_rd.mudvr(global::jjkxj.mudtt(88449), 0);
                m_rd.mudvr(global::jjkxj.mudtt(88553), 0);
                m_rd.mudvr<SharpDX.Mathematics.Interop.RawColor4>(global::jjkxj.mudtt(88564), new SharpDX.Mathematics.Interop.RawColor4(1f, 1f, 1f, 1f));
                m_rd.mudvr<SharpDX.Mathematics.Interop.RawColor4>(global::jjkxj.mudtt(88513), global::jjkop.mtsua(material.mtsqm));
            }
            // Each offset is minus half the view dimension, so a width of 200 gives -100 on that
            // axis.
            m_rd.mudvr(global::jjkxj.mudtt(88543), (float)(-m_view3D.m_dimensions.m_dWidth / 2d));
            m_rd.mudvr(global::jjkxj.mudtt(88532), (float)(-m_view3D.m_dimensions.m_dHeight / 2d));
            m_rd.mudvr(global::jjkxj.mudtt(88105), (float)(-m_view3D.m_dimensions.m_dDepth / 2d));
            m_rd.mudvr(global::jjkxj.mudtt(88110), mtuxp ? 1 : 0);
            // The vector holds reciprocals of mturc and mturb, the width and height of the
            // full-area rectangle used by the bar labels. For example, 800 by 600 gives (0.00125,
            // 0.001667). A zero size gives infinity.
            m_rd.mudvr<SharpDX.Vector2>(global::jjkxj.mudtt(88121), new SharpDX.Vector2(1f / mturc, 1f / mturb));
            // Only a highlighted series sends its emissive colour, already combined by the caller;
            // otherwise the shader gets all zeros.
            if (series.IsHighlighted())
            {
                m_rd.mudvr<SharpDX.Mathematics.Interop.RawColor4>(global::jjkxj.mudtt(88075), global::jjkop.mtsua(material.mttyy));
            }
            else
            {
                m_rd.mudvr<SharpDX.Mathematics.Interop.RawColor4>(global::jjkxj.mudtt(88075), new SharpDX.Mathematics.Interop.RawColor4(0f, 0f, 0f, 0f));
            }
            m_rd.mudvs();
            mtvkf(m_view3D);
        }

        /// <summary>
        /// Draws every visible bar of all given series as one merged, ordered list, so bars from
        /// different series interleave. Each bar may carry a value label and a second label.
        /// </summary>
        private void mtvlm(System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D> barSeriesList)
        {
            // Without a view, a RecoverableError of type NullReference is reported through mtucv
            // and nothing is drawn or changed.
            if (m_view3D == null)
            {
                mtucv(MessageSeverity.RecoverableError, MessageType.NullReference, m_rd, global::jjkxj.mudtt(89423), null, false, null);
                return;
            }

            System.Collections.Generic.List<global::jjkvr> bars = new System.Collections.Generic.List<global::jjkvr>();
            foreach (ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D barSeries in barSeriesList)
            {
                if (barSeries.m_bVisible)
                {
                    if (barSeries.mtyin)
                    {
                        barSeries.muegn(m_view3D);
                        barSeries.mtyqa();
                    }
                    bars.AddRange(barSeries.muatn);
                }
            }

            // Each bar is given camera value mtysd through mtypm before sorting, because mtvln
            // orders bars by their mtypk values.
            foreach (global::jjkvr bar in bars)
            {
                bar.mtypm(m_view3D.m_camera.mtysd);
            }
            // List.Sort is not stable, so bars with equal mtypk keep no guaranteed relative order.
            bars.Sort(mtvln);

            RDLight3DList lights = mtvkb(m_view3D);
            m_rd.mudze(lights, m_view3D.m_camera.mtysd);
            m_rd.mudvt(global::jjkmb.mtsgc, m_view3D.m_camera.mtysb);
            m_rd.mudvt(global::jjkmb.mtsgd, m_view3D.m_camera.mtyse);
            m_rd.mtter(global::jjklw.mtsch, true);
            m_view3D.mtxpi();
            // The view rectangle is read once after mtxpi. It is restored with muebi at the start
            // of every bar, because the label passes switch to the full rectangle from 0,0 to
            // mturc by mturb.
            ElvaRo.RenderingDefinitions.RectangleRD viewport = m_view3D.mtxnc;
            m_rd.mttdv(viewport);

            foreach (global::jjkvr bar in bars)
            {
                ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D owner = bar.mtwyr;
                m_rd.muebi(viewport);
                m_rd.mudvt(global::jjkmb.mtsgm, bar.mtyrl);

                // The bar body is drawn only when mtypg exists. Any highlight mode that is not
                // Blink uses the default highlight colour, combined into the emissive colour at
                // weight 50.
                if (bar.mtypg != null)
                {
                    m_rd.muecv(m_view3D.m_camera.mtysl);
                    ElvaRo.RenderingEngine.RenderingEngineBase.xwbyz material = owner.m_material.mtyoy;
                    if (bar.mtwyr.IsHighlighted())
                    {
                        ElvaRo.RenderingDefinitions.ColorRD highlightColor;
                        if (bar.mtwyr.m_mouseHighlight == Highlight.Blink)
                        {
                            owner.mtups = true;
                            mtuqz++;
                            highlightColor = mtuqh;
                        }
                        else
                        {
                            owner.mtups = true;
                            highlightColor = global::jjkrh.mttis(DefaultColors.mtujj);
                        }
                        material.mttyy = material.mttyy.mtssg(highlightColor, 50d);
                    }
                    else
                    {
                        owner.mtups = false;
                    }
                    m_rd.mtyqq(material);
                    m_rd.mtter<global::jjkmg>(global::jjklw.mtsbs, global::jjkmg.mtshj);
                    m_rd.mtter(global::jjklw.mtsch, true);
                    bool barState = false;
                    // The body buffer is bracketed by mtvjv and mtvjw, and mtsch is turned off
                    // after it so the labels draw with it off.
                    mtvjv(owner, ref barState, new global::jjksk[] { bar.mtypg }, true);
                    if (bar.mtypg != null)
                    {
                        m_rd.mudyc(bar.mtypg);
                    }
                    mtvjw(barState);
                    m_rd.mtter(global::jjklw.mtsch, false);
                }

                // The value-label text is written into the owner's shared m_valueLabelStyle for
                // each bar, then drawn at the projection of the bar bound's Maximum.
                if (bar.mtyrj != null)
                {
                    m_view3D.mtxpi();
                    SharpDX.Vector2 labelPos = m_view3D.mtzil(bar.mtyrn.Maximum, false);
                    owner.m_valueLabelStyle.m_strTitleText = bar.mtyrj;
                    // With flat shading, the label is drawn with Gouraud shading and Flat is put
                    // back afterwards; the second-label block does the same.
                    if (m_view3D.m_bUseFlatShading)
                    {
                        m_rd.mtter<global::jjklx>(global::jjklw.mtsbu, global::jjkrh.mttky(ShadeMode.Gouraud));
                    }
                    m_rd.muebi(new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, (float)mturc, (float)mturb));
                    m_view3D.mtxpi();
                    m_rd.muecv(m_view3D.m_camera.mtysl);
                    mtvlq(new PointFloat(labelPos.X, labelPos.Y), owner.m_valueLabelStyle);
                    if (m_view3D.m_bUseFlatShading)
                    {
                        m_rd.mtter<global::jjklx>(global::jjklw.mtsbu, global::jjkrh.mttky(ShadeMode.Flat));
                    }
                    m_view3D.mtxpi();
                    m_rd.muecv(m_view3D.m_camera.mtysl);
                }

                // The second label needs both a style object and its visible flag.
                if (bar.mtyrk != null && bar.mtyrk.m_bVisible)
                {
                    m_view3D.mtxpi();
                    SharpDX.Vector2 labelPos = m_view3D.mtzil(bar.mtyrn.Maximum, false);
                    if (m_view3D.m_bUseFlatShading)
                    {
                        m_rd.mtter<global::jjklx>(global::jjklw.mtsbu, global::jjkrh.mttky(ShadeMode.Gouraud));
                    }
                    m_rd.muebi(new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, (float)mturc, (float)mturb));
                    m_view3D.mtxpi();
                    m_rd.muecv(m_view3D.m_camera.mtysl);
                    mtvlq(new PointFloat(labelPos.X, labelPos.Y), bar.mtyrk);
                    if (m_view3D.m_bUseFlatShading)
                    {
                        m_rd.mtter<global::jjklx>(global::jjklw.mtsbu, global::jjkrh.mttky(ShadeMode.Flat));
                    }
                    m_view3D.mtxpi();
                    m_rd.muecv(m_view3D.m_camera.mtysl);
                }
            }

            if (m_view3D.m_bUseFlatShading)
            {
                m_rd.mtter<global::jjklx>(global::jjklw.mtsbu, global::jjkrh.mttky(ShadeMode.Gouraud));
            }
            if (m_view3D.m_bUseFlatShading)
            {
                m_rd.mtter<global::jjklx>(global::jjklw.mtsbu, global::jjkrh.mttky(ShadeMode.Flat));
            }
            // The end state matches the other drawing methods: identity world matrix, mtsch off,
            // state mtpxq from black and the default material, followed by mudzf.
            m_rd.mtter<global::jjkmg>(global::jjklw.mtsbs, global::jjkmg.mtshj);
            m_rd.mudvt(global::jjkmb.mtsgm, m_mtxIdentity);
            m_rd.mtter(global::jjklw.mtsch, false);
            m_rd.mtter(global::jjklw.mtpxq, ElvaRo.RenderingDefinitions.ColorRD.Black.mtssf());
            m_rd.mtyqq(m_view3D.mtzid);
            m_rd.mudzf();
        }

        /// <summary>
        /// Sorts in descending mtypk order: keys 3, 7 and 5 come out as 7, 5, 3, and equal keys
        /// compare as 0.
        /// </summary>
        private int mtvln(global::jjkvr first, global::jjkvr second)
        {
            if (first.mtypk < second.mtypk)
            {
                return 1;
            }
            if (second.mtypk < first.mtypk)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The first pass rebuilds dirty models, or models missing mtyxb or its mtrzl, and counts
        /// the models that match. When none match it returns before changing any state.
        /// </summary>
        private void mtvlo(MeshModelRenderingOrder renderingOrder)
        {
            System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.Views.View3D.MeshModel> models = m_view3D.mtzcv();
            int visibleCount = 0;
            foreach (ElvaRo.WPF.ChartingMVVM.Views.View3D.MeshModel model in models)
            {
                if (model != null && model.m_bVisible && model.m_meshModelRenderingOrder == renderingOrder)
                {
                    if (model.mtyin || model.mtyxb == null || model.mtyxb.mtrzl == null)
                    {
                        model.muegn(m_view3D);
                        model.mtyqa();
                    }
                    visibleCount++;
                }
            }

            if (visibleCount <= 0)
            {
                return;
            }

            RDLight3DList lights = mtvkb(m_view3D);
            // Unlike the point path, an effect is created here on every call without checking
            // muebe; parameters are set only if one became active. Without the effect path, any
            // effect is cleared.
            bool useEffect = m_rd.muduu() == 9;
            if (useEffect)
            {
                m_rd.mudvj(m_rd.mudvl(ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect, new int[] { 0, m_iEnabledDirectionalLightCount, m_iEnabledPointLightCount, 0 }));
                if (m_rd.muebe())
                {
                    m_rd.mudvq(global::jjkxj.mudtt(89320));
                    m_rd.mudvr(global::jjkxj.mudtt(82268), 23);
                }
            }
            else
            {
                m_rd.mudvj(null);
            }

            m_rd.mudze(lights, m_view3D.m_camera.mtysd);
            m_rd.mudvt(global::jjkmb.mtsgc, m_view3D.m_camera.mtysb);
            m_rd.mudvt(global::jjkmb.mtsgd, m_view3D.m_camera.mtyse);
            m_rd.mtter<global::jjkmg>(global::jjklw.mtsbs, global::jjkmg.mtshj);
            // Sampler 0 is set once for all models: border colour 0, anisotropic min and mag
            // filtering and no mip filtering. Address modes are set per model.
            m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.BorderColor, 0);
            m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic);
            m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic);
            m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.MipFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);

            foreach (ElvaRo.WPF.ChartingMVVM.Views.View3D.MeshModel model in models)
            {
                // This pass also skips any model whose mtyxb is null, even after the rebuild
                // above.
                if (model == null || !model.m_bVisible || model.m_meshModelRenderingOrder != renderingOrder || model.mtyxb == null)
                {
                    continue;
                }

                // Colours that stay Empty mark values that were not captured, so the write-back
                // after the draw is skipped for them.
                ElvaRo.RenderingDefinitions.ColorRD ambientColor = ElvaRo.RenderingDefinitions.ColorRD.White;
                ElvaRo.RenderingDefinitions.ColorRD diffuseColor = ElvaRo.RenderingDefinitions.ColorRD.White;
                ElvaRo.RenderingDefinitions.ColorRD fillEmissive = ElvaRo.RenderingDefinitions.ColorRD.Empty;
                ElvaRo.RenderingDefinitions.ColorRD wireframeEmissive = ElvaRo.RenderingDefinitions.ColorRD.Empty;
                ElvaRo.RenderingDefinitions.ColorRD highlightedEmissive = ElvaRo.RenderingDefinitions.ColorRD.Empty;
                ElvaRo.RenderingDefinitions.ColorRD highlightColor = ElvaRo.RenderingDefinitions.ColorRD.Empty;

                m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, (global::jjkma)model.mtywv);
                m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, (global::jjkma)model.mtywv);
                m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.AddressW, (global::jjkma)model.mtywv);
                m_rd.mtter<Cull>(global::jjklw.mtsca, model.m_cull);

                if (model.m_bRenderFill && model.mtyxb != null)
                {
                    fillEmissive = model.mtyxb.mttsk.mttse.mttyy;
                    diffuseColor = model.mtyxb.mttsk.mttse.mtsqm;
                    ambientColor = model.mtyxb.mttsk.mttse.mtsql;
                }
                // mtyxs runs before mtyxc is read, so the wireframe emissive colour is captured
                // from its current buffer.
                if (model.m_bRenderWireframe)
                {
                    model.mtyxs();
                    if (model.mtyxc != null)
                    {
                        wireframeEmissive = model.mtyxc.mttsk.mttse.mttyy;
                    }
                }
                if (model.IsHighlighted())
                {
                    if (model.m_mouseHighlight == Highlight.Blink)
                    {
                        mtuqz++;
                        highlightColor = mtuqh;
                    }
                    else
                    {
                        highlightColor = global::jjkrh.mttis(DefaultColors.mtujj);
                    }
                    if (model.mtyxb != null)
                    {
                        // Mesh highlights combine at weight 25, while the series paths and mtvlp
                        // use 50.
                        highlightedEmissive = model.mtyxb.mttsk.mttse.mttyy.mtssg(highlightColor, 25d);
                    }
                }

                if (useEffect)
                {
                    // Only models with mtubm get shader parameters. A model without it clears the
                    // effect, so the next model with mtubm finds none active and creates one
                    // again.
                    if (model.mtubm != null)
                    {
                        if (!m_rd.muebe())
                        {
                            m_rd.mudvj(m_rd.mudvl(ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect, new int[] { 0, m_iEnabledDirectionalLightCount, m_iEnabledPointLightCount, 0 }));
                        }
                        if (m_rd.muebe())
                        {
                            m_rd.mudvq(global::jjkxj.mudtt(89320));
                            m_rd.mudvr(global::jjkxj.mudtt(82268), 24);
                            m_rd.mudvr(global::jjkxj.mudtt(82344), 9);
                            m_rd.mudvr(global::jjkxj.mudtt(82342), 1f);
                            m_rd.mudvr<SharpDX.Mathematics.Interop.RawColor4>(global::jjkxj.mudtt(82364), global::jjkop.mtsua(ambientColor));
                            m_rd.mudvr<SharpDX.Mathematics.Interop.RawColor4>(global::jjkxj.mudtt(82313), global::jjkop.mtsua(diffuseColor));
                            m_rd.mudvr(global::jjkxj.mudtt(82311), m_view3D.m_camera.mtysl);
                            m_rd.mudvr(global::jjkxj.mudtt(82411), m_view3D.m_camera.mtysd);
                            m_rd.mudvr(global::jjkxj.mudtt(82407), (float)(-m_view3D.m_dimensions.m_dWidth / 2d));
                            m_rd.mudvr(global::jjkxj.mudtt(82428), (float)(-m_view3D.m_dimensions.m_dHeight / 2d));
                            m_rd.mudvr(global::jjkxj.mudtt(82417), (float)(-m_view3D.m_dimensions.m_dDepth / 2d));
                            m_rd.mudvr(global::jjkxj.mudtt(82422), mtuxp ? 1 : 0);
                            m_rd.mudvs();
                            mtvkf(m_view3D);
                        }
                    }
                    else
                    {
                        m_rd.mudvj(null);
                    }
                }

                m_rd.mudvt(global::jjkmb.mtsgm, model.mtqck);
                bool modelState = false;
                // The fill and wireframe buffers are passed to mtvjv together; a missing one is
                // passed as null.
                mtvjv(model, ref modelState, new global::jjksk[] { model.mtyxb != null ? model.mtyxb.mtrzl : null, model.mtyxc != null ? model.mtyxc.mtrzl : null }, true);
                if (model.mtyxb != null)
                {
                    // mudxk gets the highlight colour as a separate argument. Afterwards the
                    // emissive colours captured before the draw are written back into mtyxb and
                    // mtyxc.
                    m_rd.mudxk(model.mtyxb, model.mtyxc, model.m_bRenderFill, model.m_bRenderWireframe, (global::jjkly)model.m_cull, global::jjkrh.mttky(model.m_shadeMode), highlightedEmissive);
                    if (!fillEmissive.IsEmpty)
                    {
                        model.mtyxb.mttsk.mttse.mttyy = fillEmissive;
                    }
                }
                if (!wireframeEmissive.IsEmpty && model.mtyxc != null)
                {
                    model.mtyxc.mttsk.mttse.mttyy = wireframeEmissive;
                }
                mtvjw(modelState);
            }

            // The end state is the identity world matrix, Gouraud shading, mtsca at mtrbe, the
            // default material and no effect.
            m_rd.mudvt(global::jjkmb.mtsgm, m_mtxIdentity);
            m_rd.mtter<global::jjklx>(global::jjklw.mtsbu, global::jjkrh.mttky(ShadeMode.Gouraud));
            m_rd.mtter<global::jjkly>(global::jjklw.mtsca, global::jjkly.mtrbe);
            m_rd.mtyqq(m_view3D.mtzid);
            m_rd.mudvj(null);
        }

        /// <summary>
        /// Returns a new material with its emissive colour combined at weight 50. This happens only
        /// when the model is the view's mtxni.mtsbb object and its highlight is not None. In every
        /// other case the input is returned as it came.
        /// </summary>
        private ElvaRo.RenderingEngine.RenderingEngineBase.xwbyz mtvlp(ElvaRo.RenderingEngine.RenderingEngineBase.xwbyz material, ElvaRo.WPF.ChartingMVVM.Views.View3D.MeshModel model)
        {
            if (m_view3D.mtxni.mtsbb == (object)model && model.m_mouseHighlight != Highlight.None)
            {
                // Modes other than Blink and Simple keep the material's own emissive colour as the
                // colour to combine. Blink also increments the shared counter mtuqz.
                ElvaRo.RenderingDefinitions.ColorRD highlightColor = material.mttyy;
                if (model.m_mouseHighlight == Highlight.Blink)
                {
                    mtuqz++;
                    highlightColor = mtuqh;
                }
                else if (model.m_mouseHighlight == Highlight.Simple)
                {
                    highlightColor = global::jjkrh.mttis(DefaultColors.mtujj);
                }
                ElvaRo.RenderingEngine.RenderingEngineBase.xwbyz result = default(ElvaRo.RenderingEngine.RenderingEngineBase.xwbyz);
                result.mtsqk = material.mtsqk;
                result.mtsql = material.mtsql;
                result.mttyy = material.mttyy.mtssg(highlightColor, 50d);
                result.mttyz = material.mttyz;
                result.mtsqm = material.mtsqm;
                return result;
            }
            return material;
        }
    }
}
