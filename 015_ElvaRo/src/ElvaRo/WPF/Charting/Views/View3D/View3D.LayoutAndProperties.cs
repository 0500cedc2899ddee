/*
 * Works out the 3D view's layout and exposes its public settings. ReloadFillTextures and
 * SetViewSize drop textures and cached draw data from axes, annotations, rectangles, series,
 * meshes and polygons. Render3DContext puts the chart's rendering engine into an unlit,
 * alpha-blended state and then draws _boundingBox, the same object that FrameBoxInternal and
 * SortingDirty keep up to date. CalculateLegendBoxLayout measures legend entries through the
 * chart's text measuring delegate, turns those sizes into row and column counts, and then asks
 * taweo.rblmb for the final rectangle. The public properties either pass a new axis, wall or
 * option object to its Set helper, or store a new list, reparent its items to this view and
 * replace null with an empty list; they then raise OnPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SharpDX;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using LightningChart = ElvaRo.WPF.Charting.LightningChart;

namespace ElvaRo.WPF.Charting.Views.View3D
{
    /// <summary>
    /// 3D view class.
    /// </summary>
    public partial class View3D : View3DBase
    {
        /// <summary>
        /// Reloads the fill bitmaps of axis titles, annotations, rectangles and surface series, and
        /// reloads mesh model resources when global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef accepts the rendering object rbemg. Null
        /// axes, fills and lists are skipped.
        /// </summary>
        internal void ReloadFillTextures()
        {
            // Puts all six 3D axis fields, primary and secondary for X, Y and Z, into one list so
            // a single loop handles them. Any of these fields may be null, and the loop skips
            // those entries.
            List<Axis3DBase> listAxes = new List<Axis3DBase>();
            listAxes.Add(m_XAxisPrimary3D);
            listAxes.Add(m_XAxisSecondary3D);
            listAxes.Add(m_YAxisPrimary3D);
            listAxes.Add(m_YAxisSecondary3D);
            listAxes.Add(m_ZAxisPrimary3D);
            listAxes.Add(m_ZAxisSecondary3D);

            foreach (Axis3DBase axis in listAxes)
            {
                if (axis != null && axis.m_title != null && axis.m_title.m_fill != null)
                {
                    // The bitmap fill's texture is disposed before the fill itself, so both are
                    // released. A title whose fill has no bitmap fill only has the fill disposed.
                    if (axis.m_title.m_fill.m_bitmapFill != null)
                        axis.m_title.m_fill.m_bitmapFill.DisposeTexture();

                    axis.m_title.m_fill.Dispose();
                }
            }


            // Annotation fills are released the same way as axis title fills: the bitmap texture
            // first, then the fill object.
            if (m_listAnnotations != null)
            {
                foreach (Annotation3D annotation in m_listAnnotations)
                {
                    if (annotation.m_fill != null)
                    {
                        if (annotation.m_fill.m_bitmapFill != null)
                            annotation.m_fill.m_bitmapFill.DisposeTexture();

                        annotation.m_fill.Dispose();
                    }

                }
            }

            // Rectangles only have their fill image destroyed. The fill object stays attached to
            // the rectangle.
            if (m_listRectangles != null)
            {
                foreach (Rectangle3D rectangle in m_listRectangles)
                {
                    if (rectangle.m_rectangleFill != null)
                    {
                        rectangle.m_rectangleFill.DestroyImage();
                    }
                }
            }

            // Grid and mesh surface series release only their bitmap fill resource; their other
            // draw data is left alone. This method only disposes and releases and creates no
            // replacement textures.
            if (m_listSurfaceGridSeries3D != null)
            {
                foreach (SurfaceGridSeries3D series in m_listSurfaceGridSeries3D)
                {
                    if (series.m_bitmapFill != null)
                    {
                        series.m_bitmapFill.ReleaseResource();
                    }
                }
            }

            if (m_listSurfaceMeshSeries3D != null)
            {
                foreach (SurfaceMeshSeries3D series in m_listSurfaceMeshSeries3D)
                {
                    if (series.m_bitmapFill != null)
                    {
                        series.m_bitmapFill.ReleaseResource();
                    }
                }
            }

            // The mesh models are touched only when global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef returns true for rbemg.
            if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_listMeshModels != null)
            {
                // Each mesh model that has a built mesh has its draw data textures disposed.
                // Models whose m_mesh is null are skipped.
                foreach (MeshModel mesh in m_listMeshModels)
                {
                    if (mesh.m_mesh != null)
                    {
                        // Assumes that a non-null m_mesh always has a non-null DrawData.
                        mesh.m_mesh.DrawData.DisposeTextures();
                    }
                }
            }
        }

        /// <summary>
        /// Puts the rendering engine into an unlit, alpha-blended state and draws the bounding box
        /// with it. A missing chart or rendering engine makes the method return without drawing. A
        /// missing bounding box throws an Exception whose message comes from tawgm.rbqwg.
        /// </summary>
        internal void Render3DContext()
        {
            if (m_Chart == null)
            {
                return;
            }
            // This check comes after the chart check, so a view without a chart returns quietly
            // even when _boundingBox is null. Only a view that has a chart but no bounding box
            // throws.
            if (_boundingBox == null)
            {
                throw new Exception(tawgm.rbqwg(47927));
            }

            IRenderingEngine renderingEngine = m_Chart.m_rd;
            if (renderingEngine == null)
            {
                return;
            }

            // Every state below is set before _boundingBox.Draw, so the box is drawn with lights
            // off, no face culling, the default material and anti-aliasing on, whatever an earlier
            // pass left in these states.
            renderingEngine.DisableLights();

            renderingEngine.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.None);
            renderingEngine.SetMaterial(m_materialDefault);

            renderingEngine.EnableAntiAlias(true);

            // The colour and alpha channels get the same blend setup: Add, with SourceAlpha for
            // the source and InverseSourceAlpha for the destination. This gives standard alpha
            // blending; for a source alpha of 0.25 the result is 0.25 times the new colour plus
            // 0.75 times what is already drawn.
            renderingEngine.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.BlendOperationAlpha, ElvaRo.RenderingDefinitions.BlendOperation.Add);
            renderingEngine.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.BlendOperation, ElvaRo.RenderingDefinitions.BlendOperation.Add);

            renderingEngine.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.DestinationBlendAlpha, global::ElvaRo.RenderingDefinitions.BlendOption.InverseSourceAlpha);
            renderingEngine.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.DestinationBlend, global::ElvaRo.RenderingDefinitions.BlendOption.InverseSourceAlpha);
            renderingEngine.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SourceBlendAlpha, global::ElvaRo.RenderingDefinitions.BlendOption.SourceAlpha);
            renderingEngine.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SourceBlend, global::ElvaRo.RenderingDefinitions.BlendOption.SourceAlpha);

            // Specular highlights and lighting are also turned off as render states, in addition
            // to the DisableLights call above.
            renderingEngine.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, false);
            renderingEngine.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.Lighting, false);

            // The suppression flag is set only for the duration of the rbmrz render call. If rbriu
            // throws, the flag stays true.
            m_Chart.SetUseDirectLightOnly(true);
            _boundingBox.Draw(renderingEngine);
            m_Chart.SetUseDirectLightOnly(false);
        }

        /// <summary>
        /// Runs the base resize handling first, then recomputes the camera projection scaling.
        /// After that it frees the cached draw data of all series, the wall lines, the axes and the
        /// memory-only polygons. Nothing is rebuilt inside this method.
        /// </summary>
        internal override void SetViewSize(int width, int height)
        {
            base.SetViewSize(width, height);

            CalcCameraProjectionScaling();
            // The BarViewOptions and OrientationArrows setters pass the same false argument, so a
            // resize frees series draw data in the same way those option changes do.
            FreeAllSeriesDrawData(false);
            ResetPerfWallLines();
            FreeAxesDrawData();
            FreeMemoryOnlyPolygons();
        }

        /// <summary>
        /// The getter returns the stored frame box. The private setter, reached through the public
        /// FrameBox property, stores a new value and copies it into _boundingBox.UiSettings, so the
        /// bounding box draws with the same frame settings.
        /// </summary>
        internal FrameBox FrameBoxInternal
        {
            get
            {
                return m_frameBoxInt;
            }
            private set
            {
                // Setting the value already held does nothing, so _boundingBox.UiSettings is not
                // reassigned when the same value is set again.
                if (value == m_frameBoxInt)
                    return;

                m_frameBoxInt = value;
                _boundingBox.UiSettings = value;
            }
        }

        /// <summary>
        /// Builds line draw data for the twelve edges of a box from the eight corners of frame, in
        /// the ARGB colour given. The vertices are laid out in pairs, one pair per edge. They are
        /// passed to the rendering engine as a solid hairline of width 1 with rounded joints.
        /// </summary>
        internal global::ElvaRo.RenderingEngine.DrawData MakeBoxBordersDrawData(ElvaRo.RenderingDefinitions.RectFloat3D frame, int color)
        {
            ColorRD borderColor = ColorRD.FromArgb(color);
            ElvaRo.RenderingDefinitions.PointFloat3D[] corners = frame.Corners;

            // The array holds exactly eight vectors, one per box corner. Corners are copied index
            // by index, so vecs[i] matches frame.Corners[i].
            Vector3[] vecs = new Vector3[8];

            for (int i = 0; i < corners.Length; i++)
            {
                ElvaRo.RenderingDefinitions.PointFloat3D point = corners[i];
                vecs[i] = new SharpDX.Vector3(point.X, point.Y, point.Z);
            }

            // Holds 24 vertices, read two at a time. The front and back groups each join corners 0
            // to 3 and corners 4 to 7 in a closed cycle that ends on its first corner. The side
            // pairs join corner i to corner i+4. That makes 4 + 4 + 4 = 12 edges.
            Vector3[] wallVertices = new Vector3[]
            {
                // Front
                vecs[0], vecs[1],
                vecs[1], vecs[2],
                vecs[2], vecs[3],
                vecs[3], vecs[0],


                // Back
                vecs[4], vecs[5],
                vecs[5], vecs[6],
                vecs[6], vecs[7],
                vecs[7], vecs[4],

                // Sides
                vecs[0], vecs[4],
                vecs[1], vecs[5],
                vecs[2], vecs[6],
                vecs[3], vecs[7]
            };

            // Reads m_Chart.m_rd directly, so a caller must make sure the view has a chart with a
            // non-null rendering engine before calling.
            return m_Chart.m_rd.MakeLineDrawData3D(
                wallVertices,
                true, 1f,
                ElvaRo.RenderingDefinitions.LineOptimization.Hairline,
                ElvaRo.RenderingDefinitions.LinePattern.Solid,
                1,
                ElvaRo.RenderingDefinitions.LineAntialias.Normal,
                borderColor,
                ElvaRo.RenderingDefinitions.LineJointMitering.Rounded);
        }

        /// <summary>
        /// When the bounding box exists, it is marked as having changed settings before the base
        /// sorting-dirty handling runs.
        /// </summary>
        protected override void SortingDirty()
        {
            if (_boundingBox != null)
            {
                _boundingBox.MarkSettingsChanged();
            }

            base.SortingDirty();
        }

        /// <summary>
        /// Builds the legend box layout for the 3D series. Returns null when the owner is not a
        /// LightningChart chart. The percent and context values are passed through to the layout object.
        /// </summary>
        internal global::LegendBox3DLayout CalculateLegendBoxLayout(float percent, global::ElvaRo.WPF.Charting.LightningChart.MeasureTextHandler context)
        {
            // chart.rbixd and chart.rbixc are read further down, so a parent of any other type
            // stops here and returns null without any layout.
            LightningChart chart = m_Parent as LightningChart;

            if (chart == null)
            {
                return null;
            }

            List<SeriesBase3D> listSeries = GetAll3DSeries();

            // Despite its name, this holds a text height. It starts at 0 and is raised to the
            // measured height of the series title font only when some series is shown in the
            // legend.
            int nMaxSeriesTitleLength = 0;

            // Turns false as soon as one series shown in the legend is not a surface series. When
            // no series is shown it stays true. The result goes into rbkyi on the layout object.
            bool surfaceSeriesUniformEntries = true;
            bool bIncludeEntries = false;

            foreach (SeriesBase3D series in listSeries)
            {
                if (!series.m_bShowInLegendBox)
                {
                    continue;
                }

                bIncludeEntries = true;

                if (!(series is SurfaceSeries3DBase))
                {
                    surfaceSeriesUniformEntries = false;
                }
            }

            // The title font is measured once, not per series, and only when at least one entry
            // will be shown. Otherwise nMaxSeriesTitleLength stays at 0.
            if (bIncludeEntries)
            {
                int nMaxLegendSeriesTitleLength = global::LegendBoxLayout.MeasureTextHeight(m_legendBox3D.m_fontSeriesTitle, context);
                if (nMaxSeriesTitleLength < nMaxLegendSeriesTitleLength)
                {
                    nMaxSeriesTitleLength = nMaxLegendSeriesTitleLength;
                }
            }

            global::LegendBox3DLayout legendBoxLayoutInfo = new global::LegendBox3DLayout(m_legendBox3D, context, percent, nMaxSeriesTitleLength)
            {
                rbkyi = surfaceSeriesUniformEntries
            };


            LegendBox3D legendBox = m_legendBox3D;

            // These six maxima are passed by reference to taweo.rbllu for every surface series in
            // the loop below. After the loop, taweo.rbllv reads them once.
            int nMaxSurfaceTitleLength = 0;

            int nMaxSurfaceRangeAnnouncementLength = 0;

            int nMaxSurfacePrefixLength = 0;

            int nMaxSurfaceSuffixLength = 0;

            int nMaxSurfaceUnitsLength = 0;

            int nMaxSurfaceExponentLength = 0;

            // Twice the scale border width; for example, a border width of 3 gives 6.
            int nScaleBorderWidth = m_legendBox3D.m_legendBoxSurfaceScale.m_iScaleBorderWidth * 2;

            bool surfaceApplyOwnStyles = false;

            List<SurfaceSeries3DBase> listSurfaceSeries3D = GetAll3DSurfaceSeries();
            // The surface scale takes part in the layout only when at least one surface series
            // exists and the legend's surface scale is visible. With no surface series this is
            // false whatever the visibility setting.
            legendBoxLayoutInfo.HasPolygons = (0 < listSurfaceSeries3D.Count && legendBox.m_legendBoxSurfaceScale.m_bVisible);

            foreach (SurfaceSeries3DBase surfaceSeries in listSurfaceSeries3D)
            {
                // Skips series that are hidden from the legend or have no Y axis, because the
                // suffix text below is read from the Y axis units title.
                if (!surfaceSeries.m_bShowInLegendBox || surfaceSeries.m_axisY == null)
                {
                    continue;
                }

                BorderedFilledTitle title = null;
                ValueRangePalette palette = null;
                string suffix = "";
                SurfaceSeries3DBase surfaceSeries3D = surfaceSeries;

                if (surfaceSeries3D != null)
                {
                    title = surfaceSeries3D.m_title;
                    palette = surfaceSeries3D.m_palette;
                    // When the Y axis has no units object, the suffix stays an empty string.
                    if (surfaceSeries3D.m_axisY.m_units != null)
                    {
                        suffix = surfaceSeries3D.m_axisY.m_units.m_strTitleText;
                    }
                }

                if (legendBoxLayoutInfo.HasPolygons)
                {
                    // Through its ref arguments, taweo.rbllu updates the icon, title, item,
                    // content, scale and text sizes of the layout object and the six running
                    // maxima. Each call starts from the values left by the previous surface
                    // series.
                    taweo.rbllu(legendBox, legendBox.m_legendBoxSurfaceScale, legendBoxLayoutInfo.rbkyi,
                        legendBox.m_layout, 4, legendBoxLayoutInfo.TitleFont, legendBoxLayoutInfo.ValueFont, legendBoxLayoutInfo.UnitsFont, nScaleBorderWidth, surfaceSeries, palette, title, suffix,
                        context,
                        ref legendBoxLayoutInfo.IconWidth,
                        ref legendBoxLayoutInfo.TitleHeight,
                        ref legendBoxLayoutInfo.ItemWidth,
                        ref legendBoxLayoutInfo.ContentHeight,
                        ref nMaxSurfaceTitleLength, ref nMaxSurfaceRangeAnnouncementLength, ref nMaxSurfacePrefixLength, ref nMaxSurfaceSuffixLength,
                        ref nMaxSurfaceUnitsLength, ref nMaxSurfaceExponentLength, ref legendBoxLayoutInfo.Scale,
                        ref legendBoxLayoutInfo.IconHeight,
                        ref legendBoxLayoutInfo.TextWidth);

                    // The OR keeps the flag true once taweo.rbllz has returned true for any
                    // palette seen in the loop.
                    surfaceApplyOwnStyles |= taweo.rbllz(palette);
                }
                else
                {
                    string[] snakesAndLadders = title.m_strTitleText.Split('\n');
                    if (legendBoxLayoutInfo.TextWidth < snakesAndLadders.Length)
                    {
                        legendBoxLayoutInfo.TextWidth = snakesAndLadders.Length;
                    }
                }
            }

            // Must run after the loop, because it reads the maxima gathered from every surface
            // series. It writes Origin, ContentOrigin and ItemOrigin back into the layout object.
            if (legendBoxLayoutInfo.HasPolygons)
            {
                taweo.rbllv(legendBox, legendBox.m_legendBoxSurfaceScale, legendBoxLayoutInfo.IconWidth,
                    legendBoxLayoutInfo.TitleHeight, legendBoxLayoutInfo.ItemWidth, legendBoxLayoutInfo.ContentHeight,
                    nMaxSurfaceTitleLength, nMaxSurfaceRangeAnnouncementLength, nMaxSurfacePrefixLength, nMaxSurfaceSuffixLength,
                    nMaxSurfaceUnitsLength, nMaxSurfaceExponentLength, legendBoxLayoutInfo.Scale, legendBoxLayoutInfo.IconHeight,
                    surfaceApplyOwnStyles, legendBoxLayoutInfo.ValueFont, nScaleBorderWidth,
                    context,
                    ref legendBoxLayoutInfo.Origin,
                    ref legendBoxLayoutInfo.ContentOrigin,
                    ref legendBoxLayoutInfo.ItemOrigin);
            }

            // When there are no 3D series at all, the row and column counts stay as the layout
            // object's constructor set them, and only the final placement call below runs.
            if (listSeries.Count > 0)
            {
                if (UpdateViewItemCount())
                {
                    FreeAllLegendBoxIconData();
                    // The rbrjq and rbrjr calls run only when UpdateViewItemCount() returns true, and they run
                    // before any entry is measured.
                    PendingFreeLegendBoxIconData();
                }

                // Row height becomes the largest of its current value, the title text height plus
                // 8, OffsetY plus twice Padding, and IconHeight. Because the text height is at
                // least 0, RowHeight is at least 8 from here on. For example, a text height of 14,
                // OffsetY 4, Padding 3 and IconHeight 16 give 22, if RowHeight was below that.
                legendBoxLayoutInfo.RowCount = 1;
                legendBoxLayoutInfo.RowHeight = Math.Max(legendBoxLayoutInfo.RowHeight, nMaxSeriesTitleLength + 8);
                legendBoxLayoutInfo.RowHeight = Math.Max(legendBoxLayoutInfo.RowHeight, legendBoxLayoutInfo.OffsetY + legendBoxLayoutInfo.Padding * 2);
                legendBoxLayoutInfo.RowHeight = Math.Max(legendBoxLayoutInfo.RowHeight, legendBoxLayoutInfo.IconHeight);
                // Column width starts at the scale value truncated to int; for example, 97.8
                // becomes 97.
                legendBoxLayoutInfo.ColumnWidth = (int)legendBoxLayoutInfo.Scale;

                float titleCalculator = legendBoxLayoutInfo.Scale;

                int nEntryHeight = 0;
                int nHeaderWidth = 0;
                int nExtraWidth = 0;
                int nExtraHeight = 0;
                int nEntryNo = 0;

                // With SeriesType categorization, each series kind gets one category title,
                // measured at the first series of that kind shown in the legend. The break stops
                // later series of the same kind from measuring it again. Each call updates that
                // kind's Has flag and nEntryNo by reference.
                if (legendBox.m_enumCategorization == LegendBox3DCategorization.SeriesType)
                {
                    if (m_listPointLineSeries3D != null)
                    {
                        foreach (PointLineSeries3D series in m_listPointLineSeries3D)
                        {
                            if (series.m_bShowInLegendBox)
                            {
                                ViewBase.MeasureLegendTitle(context, legendBox.m_categoryText3, legendBoxLayoutInfo, ref legendBoxLayoutInfo.HasPointSeries, ref nEntryNo);
                                break;
                            }
                        }
                    }
                    if (m_listBarSeries3D != null)
                    {
                        foreach (BarSeries3D series in m_listBarSeries3D)
                        {
                            if (series.m_bShowInLegendBox)
                            {
                                ViewBase.MeasureLegendTitle(context, legendBox.m_categoryText2, legendBoxLayoutInfo, ref legendBoxLayoutInfo.HasBarSeries, ref nEntryNo);
                                break;
                            }
                        }
                    }
                    foreach (WaterfallSeries3D series in m_listWaterfallSeries3D)
                    {
                        if (series.m_bShowInLegendBox)
                        {
                            ViewBase.MeasureLegendTitle(context, legendBox.m_categoryText1, legendBoxLayoutInfo, ref legendBoxLayoutInfo.HasWaterfallSeries, ref nEntryNo);
                            break;
                        }
                    }
                    foreach (SurfaceGridSeries3D series in m_listSurfaceGridSeries3D)
                    {
                        if (series.m_bShowInLegendBox)
                        {
                            ViewBase.MeasureLegendTitle(context, legendBox.m_categoryText4, legendBoxLayoutInfo, ref legendBoxLayoutInfo.HasSurfaceSeries, ref nEntryNo);
                            break;
                        }
                    }
                    foreach (SurfaceMeshSeries3D series in m_listSurfaceMeshSeries3D)
                    {
                        if (series.m_bShowInLegendBox)
                        {
                            ViewBase.MeasureLegendTitle(context, legendBox.m_categoryText5, legendBoxLayoutInfo, ref legendBoxLayoutInfo.HasMeshModels, ref nEntryNo);
                            break;
                        }
                    }

                    if (0 < nHeaderWidth)
                    {
                        nHeaderWidth += 8;
                    }
                }

                // Horizontal layouts count entries: every series shown in the legend adds one to
                // nEntryNo and is measured. The column count then becomes the entry count.
                if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    foreach (SeriesBase3D series in listSeries)
                    {
                        // The title is taken from surface, bar or point-line series, and it is
                        // looked up before the legend visibility check.
                        SeriesTitle3DBase seriesTitle = null;

                        if (series is SurfaceSeries3DBase)
                        {
                            seriesTitle = ((series as SurfaceSeries3DBase).m_title);
                        }
                        else if (series is BarSeries3D)
                        {
                            seriesTitle = ((series as BarSeries3D).m_title);
                        }
                        else if (series is PointLineSeries3D)
                        {
                            seriesTitle = ((series as PointLineSeries3D).m_title);
                        }

                        if (!series.m_bShowInLegendBox)
                        {
                            continue;
                        }

                        // nEntryNo continues from the value left by the category-title measuring
                        // above, not from 0.
                        nEntryNo++;

                        RectangleRD announcementRectangleRD = ViewBase.MeasureLegendEntry(context, legendBox, legendBoxLayoutInfo, seriesTitle.m_strTitleText);

                        // Each entry's PrerenderLegendBox call starts titleCalculator again from
                        // the truncated Scale. Its ref arguments let it update the entry height,
                        // the extra width and height, and the surface text maxima.
                        titleCalculator = (int)legendBoxLayoutInfo.Scale;
                        LightningChart.PrerenderLegendBox(legendBox, context, legendBoxLayoutInfo.rbkyi, ref titleCalculator, ref nEntryHeight, ref nExtraWidth, ref nExtraHeight,
                                    ref nMaxSurfacePrefixLength, ref nMaxSurfaceSuffixLength, ref nMaxSurfaceUnitsLength, ref nMaxSurfaceRangeAnnouncementLength,
                                    series, ref announcementRectangleRD);
                    }

                    // After the loop, the column width is the larger of the last titleCalculator
                    // value and nHeaderWidth. There is one column per entry on a single row, so 5
                    // entries give 5 columns.
                    legendBoxLayoutInfo.ColumnWidth = Math.Max((int)titleCalculator, nHeaderWidth);
                    legendBoxLayoutInfo.ColumnCount = nEntryNo;
                    legendBoxLayoutInfo.RowCount = 1;

                    // Wrapping into rows happens only for HorizontalRowSpan, and only when the
                    // total width is greater than chart.rbixd. Example: ColumnWidth 120, 7 entries
                    // and rbixd 400 give 840 > 400, so RowCount = ceil(2.1) = 3 and ColumnCount =
                    // floor(7 / 3) = 2. The loop then raises RowCount to 4, so 2 × 4 = 8 cells
                    // hold the 7 entries.
                    if (legendBoxLayoutInfo.ColumnWidth * nEntryNo > chart.rbixd && legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                    {
                        legendBoxLayoutInfo.RowCount = (int)Math.Ceiling(
                                    (double)(legendBoxLayoutInfo.ColumnWidth * (float)nEntryNo / chart.rbixd));

                        // Caps the rows at one entry per row; for example, 3 entries that would
                        // need 5 rows get 3.
                        if (legendBoxLayoutInfo.RowCount > nEntryNo)
                        {
                            legendBoxLayoutInfo.RowCount = nEntryNo;
                        }

                        legendBoxLayoutInfo.ColumnCount = (int)Math.Floor(
                            (double)(nEntryNo / (float)legendBoxLayoutInfo.RowCount));

                        // The loop runs only when ColumnCount is above 0, so the product can grow
                        // on each pass. Each pass adds a row until the grid has a cell for every
                        // entry.
                        if (0 < legendBoxLayoutInfo.ColumnCount)
                        {
                            while (legendBoxLayoutInfo.ColumnCount * legendBoxLayoutInfo.RowCount < nEntryNo)
                            {
                                legendBoxLayoutInfo.RowCount++;
                            }
                        }
                    }
                }
                else
                {
                    // Vertical layouts add up heights instead of counting entries. Despite its
                    // name, noOfEntriesInSeries is a running height to which each series shown in
                    // the legend adds the larger of its entry height and RowHeight.
                    int noOfEntriesInSeries = 0;

                    foreach (SeriesBase3D series in listSeries)
                    {
                        SeriesTitle3DBase seriesTitle = null;

                        if (series is SurfaceSeries3DBase)
                        {
                            seriesTitle = ((series as SurfaceSeries3DBase).m_title);
                        }
                        else if (series is BarSeries3D)
                        {
                            seriesTitle = ((series as BarSeries3D).m_title);
                        }
                        else if (series is PointLineSeries3D)
                        {
                            seriesTitle = ((series as PointLineSeries3D).m_title);
                        }

                        if (!series.m_bShowInLegendBox)
                        {
                            continue;
                        }

                        RectangleRD announcementRectangleRD = ViewBase.MeasureLegendEntry(context, legendBox, legendBoxLayoutInfo, seriesTitle.m_strTitleText);

                        titleCalculator = (int)legendBoxLayoutInfo.Scale;

                        LightningChart.PrerenderLegendBox(legendBox, context, legendBoxLayoutInfo.rbkyi, ref titleCalculator, ref nEntryHeight, ref nExtraWidth, ref nExtraHeight,
                                             ref nMaxSurfacePrefixLength, ref nMaxSurfaceSuffixLength, ref nMaxSurfaceUnitsLength, ref nMaxSurfaceUnitsLength,
                                             series, ref announcementRectangleRD);

                        // With RowHeight 22, an entry of height 15 adds 22 and an entry of height
                        // 40 adds 40.
                        if (nEntryHeight < legendBoxLayoutInfo.RowHeight)
                        {
                            noOfEntriesInSeries += legendBoxLayoutInfo.RowHeight;
                        }
                        else
                        {
                            noOfEntriesInSeries += nEntryHeight;
                        }
                    }

                    int nNoOfScaleEntries = 0;

                    // Each category title adds one RowHeight to the total, but only when its
                    // series kind has series and its Has flag was set by the title measuring
                    // above.
                    if (legendBox.m_enumCategorization == LegendBox3DCategorization.SeriesType)
                    {
                        if (m_listPointLineSeries3D != null && m_listPointLineSeries3D.Count > 0 && legendBoxLayoutInfo.HasPointSeries)
                        {
                            nNoOfScaleEntries += legendBoxLayoutInfo.RowHeight;
                        }
                        if (m_listBarSeries3D != null && m_listBarSeries3D.Count > 0 && legendBoxLayoutInfo.HasBarSeries)
                        {
                            nNoOfScaleEntries += legendBoxLayoutInfo.RowHeight;
                        }
                        if (m_listWaterfallSeries3D.Count > 0 && legendBoxLayoutInfo.HasWaterfallSeries)
                        {
                            nNoOfScaleEntries += legendBoxLayoutInfo.RowHeight;
                        }
                        if (m_listSurfaceGridSeries3D.Count > 0 && legendBoxLayoutInfo.HasSurfaceSeries)
                        {
                            nNoOfScaleEntries += legendBoxLayoutInfo.RowHeight;
                        }
                        if (m_listSurfaceMeshSeries3D.Count > 0 && legendBoxLayoutInfo.HasMeshModels)
                        {
                            nNoOfScaleEntries += legendBoxLayoutInfo.RowHeight;
                        }
                    }

                    // Total height of the series entries and category titles. For example, three
                    // entries at 22, one at 40 and two titles at 22 give 66 + 40 + 44 = 150.
                    int nWholeHeight = noOfEntriesInSeries + nNoOfScaleEntries;

                    legendBoxLayoutInfo.ColumnWidth = Math.Max((int)titleCalculator, nHeaderWidth);

                    // RowHeight is at least 8 here, so the divisor is never zero. The float result
                    // is truncated; for example, 150 / 22 = 6.8 gives 6 rows.
                    legendBoxLayoutInfo.RowCount = (int)(nWholeHeight / (float)legendBoxLayoutInfo.RowHeight);

                    // Spreading over columns happens only for VerticalColumnSpan, and only when
                    // the total height is greater than chart.rbixc. Example: RowHeight 20,
                    // nWholeHeight 200 and rbixc 90 give ColumnCount = ceil(2.22) = 3 and RowCount
                    // = int(200 / 3 / 20) = 3. The loop then raises ColumnCount to 4, so 4 × 3 =
                    // 12 cells cover the 10 rows of height.
                    if (nWholeHeight > chart.rbixc && legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
                    {
                        legendBoxLayoutInfo.ColumnCount = (int)Math.Ceiling((double)(nWholeHeight / (float)chart.rbixc));

                        legendBoxLayoutInfo.RowCount = (int)(nWholeHeight / (float)legendBoxLayoutInfo.ColumnCount / legendBoxLayoutInfo.RowHeight);

                        // When RowCount is 0 the loop is skipped, because the product would stay 0
                        // and the loop would never end.
                        if (0 < legendBoxLayoutInfo.RowCount)
                        {
                            while (legendBoxLayoutInfo.ColumnCount * legendBoxLayoutInfo.RowCount < nWholeHeight / legendBoxLayoutInfo.RowHeight)
                            {
                                legendBoxLayoutInfo.ColumnCount++;
                            }
                        }
                    }
                }
            }

            // Runs on every path that reaches it, including when there are no series. It writes
            // the legend box's final X, Y, Width and Height from the column and row counts, the
            // column width, the row height and Padding.
            taweo.rblmb(
                m_Parent as LightningChart,
                legendBox,
                legendBoxLayoutInfo.ColumnCount,
                legendBoxLayoutInfo.ColumnWidth,
                legendBoxLayoutInfo.RowCount,
                legendBoxLayoutInfo.RowHeight,
                out legendBoxLayoutInfo.X,
                out legendBoxLayoutInfo.Y,
                out legendBoxLayoutInfo.Width,
                out legendBoxLayoutInfo.Height,
                legendBoxLayoutInfo.Padding);

            return legendBoxLayoutInfo;
        }

        #region ToString

        /// <summary>
        /// The information about this View3D.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // tawgm.rbqwg is called with a constant argument, so no value from this instance goes
            // into the returned text.
            return tawgm.rbqwg(47723);
        }

        #endregion

        #region Axes 3D

        /// <summary>
        /// X-Axis for 3D, primary.
        /// </summary>
        [System.ComponentModel.Category("Axes 3D")]
        [System.ComponentModel.Description("X-Axis for 3D, primary.")]
        public virtual AxisX3D XAxisPrimary3D
        {
            get
            {
                return m_XAxisPrimary3D;
            }
            // Each setter here passes the new value to its helper and then raises the change
            // notification through OnPropertyChanged.
            set
            {
                SetXAxisPrimary(value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// X-Axis for 3D, secondary.
        /// </summary>
        [System.ComponentModel.Category("Axes 3D")]
        [System.ComponentModel.Description("X-Axis for 3D, secondary.")]
        public virtual AxisX3D XAxisSecondary3D
        {
            get
            {
                return m_XAxisSecondary3D;
            }
            set
            {
                SetXAxisSecondary(value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Y-Axis for 3D, primary.
        /// </summary>
        [System.ComponentModel.Category("Axes 3D")]
        [System.ComponentModel.Description("Y-Axis for 3D, primary.")]
        public virtual AxisY3D YAxisPrimary3D
        {
            get
            {
                return m_YAxisPrimary3D;
            }
            set
            {
                SetYAxisPrimary(value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Y-Axis for 3D, secondary.
        /// </summary>
        [System.ComponentModel.Category("Axes 3D")]
        [System.ComponentModel.Description("Y-Axis for 3D, secondary.")]
        public virtual AxisY3D YAxisSecondary3D
        {
            get
            {
                return m_YAxisSecondary3D;
            }
            set
            {
                SetYAxisSecondary(value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Z-Axis for 3D, primary.
        /// </summary>
        [System.ComponentModel.Category("Axes 3D")]
        [System.ComponentModel.Description("Z-Axis for 3D, primary.")]
        public virtual AxisZ3D ZAxisPrimary3D
        {
            get
            {
                return m_ZAxisPrimary3D;
            }
            set
            {
                SetZAxisPrimary(value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Z-Axis for 3D, secondary.
        /// </summary>
        [System.ComponentModel.Category("Axes 3D")]
        [System.ComponentModel.Description("Z-Axis for 3D, secondary.")]
        public virtual AxisZ3D ZAxisSecondary3D
        {
            get
            {
                return m_ZAxisSecondary3D;
            }
            set
            {
                SetZAxisSecondary(value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        #endregion

        #region Fix walls style

        /// <summary>
        /// Left wall on 3D view.
        /// </summary>
        [System.ComponentModel.Category("Walls")]
        [System.ComponentModel.Description("Left wall on 3D view.")]
        public WallYZ WallOnLeft
        {
            get
            {
                return m_wallLeft;
            }
            set
            {
                // Like the axis setters, each wall setter passes the value to its Set helper
                // before notifying, while the getters read the m_wall fields directly. Left and
                // right walls are WallYZ, back and front WallXY, and top and bottom WallXZ.
                SetWallLeft(value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Right wall on 3D view.
        /// </summary>
        [System.ComponentModel.Category("Walls")]
        [System.ComponentModel.Description("Right wall on 3D view.")]
        public WallYZ WallOnRight
        {
            get
            {
                return m_wallRight;
            }
            set
            {
                SetWallRight(value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Back wall on 3D view.
        /// </summary>
        [System.ComponentModel.Category("Walls")]
        [System.ComponentModel.Description("Back wall on 3D view.")]
        public WallXY WallOnBack
        {
            get
            {
                return m_wallBack;
            }
            set
            {
                SetWallBack(value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Front wall on 3D view.
        /// </summary>
        [System.ComponentModel.Category("Walls")]
        [System.ComponentModel.Description("Front wall on 3D view.")]
        public WallXY WallOnFront
        {
            get
            {
                return m_wallFront;
            }
            set
            {
                SetWallFront(value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Top wall (ceiling) on 3D view.
        /// </summary>
        [System.ComponentModel.Category("Walls")]
        [System.ComponentModel.Description("Top wall (ceiling) on 3D view.")]
        public WallXZ WallOnTop
        {
            get
            {
                return m_wallTop;
            }
            set
            {
                SetWallTop(value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Bottom wall (floor) on 3D view.
        /// </summary>
        [System.ComponentModel.Category("Walls")]
        [System.ComponentModel.Description("Bottom wall (floor) on 3D view.")]
        public WallXZ WallOnBottom
        {
            get
            {
                return m_wallBottom;
            }
            set
            {
                SetWallBottom(value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }
        #endregion Fix walls style

        /// <summary>
        /// Clip series and Mesh model inside space limited axis ranges.
        /// </summary>
        [Description("Clip series and Mesh model inside space limited axis ranges.")]
        public bool ClipContents
        {
            get
            {
                return m_bClipDrawingOnAxesRange;
            }
            // Changing the clipping flag frees the point-line series draw data before the change notification is raised.
            set
            {
                m_bClipDrawingOnAxesRange = value;
                FreeMemoryOnlyPointLineSeries();
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        #region 3D series collections
        /// <summary>
        /// Surface mesh series list.
        /// </summary>
        [System.ComponentModel.Category("ChartSeries3D")]
        [System.ComponentModel.Description("Surface mesh series list.")]
        public SurfaceMeshSeries3DList SurfaceMeshSeries3D
        {
            get
            {
                return m_listSurfaceMeshSeries3D;
            }
            set
            {
                // The new list is stored first, and then each item is reparented to this view. The
                // is test also filters out null items, since is returns false for null.
                m_listSurfaceMeshSeries3D = value;
                if (m_listSurfaceMeshSeries3D != null)
                {
                    foreach (SurfaceMeshSeries3D series in m_listSurfaceMeshSeries3D)
                    {
                        if (series is SurfaceMeshSeries3D)
                        {
                            series.SetNewParent(this);
                        }
                    }
                }
                else
                {
                    // A null assignment is replaced by a new empty list, so the getter returns a
                    // list after any set. The notification is raised in both cases.
                    m_listSurfaceMeshSeries3D = new SurfaceMeshSeries3DList();
                }

                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Surface grid series list.
        /// </summary>
        [System.ComponentModel.Category("ChartSeries3D")]
        [System.ComponentModel.Description("Surface grid series list.")]
        public SurfaceGridSeries3DList SurfaceGridSeries3D
        {
            get
            {
                return m_listSurfaceGridSeries3D;
            }
            set
            {
                // This grid series list is also walked by ReloadFillTextures to release bitmap
                // fills, and it is read by the legend layout for its category title.
                m_listSurfaceGridSeries3D = value;
                if (m_listSurfaceGridSeries3D != null)
                {
                    foreach (SurfaceGridSeries3D series in m_listSurfaceGridSeries3D)
                    {
                        if (series is SurfaceGridSeries3D)
                        {
                            series.SetNewParent(this);
                        }
                    }
                }
                else
                {
                    m_listSurfaceGridSeries3D = new SurfaceGridSeries3DList();
                }

                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Waterfall series list.
        /// </summary>
        [System.ComponentModel.Category("ChartSeries3D")]
        [System.ComponentModel.Description("Waterfall series list.")]
        public WaterfallSeries3DList WaterfallSeries3D
        {
            get
            {
                return m_listWaterfallSeries3D;
            }
            set
            {
                // Waterfall series follow the same reparent and empty-list rules. The legend
                // layout reads this list for the SeriesType category titles.
                m_listWaterfallSeries3D = value;
                if (m_listWaterfallSeries3D != null)
                {
                    foreach (WaterfallSeries3D series in m_listWaterfallSeries3D)
                    {
                        if (series is WaterfallSeries3D)
                        {
                            series.SetNewParent(this);
                        }
                    }
                }
                else
                {
                    m_listWaterfallSeries3D = new WaterfallSeries3DList();
                }

                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// 3D point line series list.
        /// </summary>
        [System.ComponentModel.Category("ChartSeries3D")]
        [System.ComponentModel.Description("3D point line series list.")]
        public PointLineSeries3DList PointLineSeries3D
        {
            get
            {
                return m_listPointLineSeries3D;
            }
            set
            {
                // Point-line series set here are the ones the legend layout checks for its point
                // series category title.
                m_listPointLineSeries3D = value;
                if (m_listPointLineSeries3D != null)
                {
                    foreach (PointLineSeries3D series in m_listPointLineSeries3D)
                    {
                        if (series is PointLineSeries3D)
                        {
                            series.SetNewParent(this);
                        }
                    }
                }
                else
                {
                    m_listPointLineSeries3D = new PointLineSeries3DList();
                }

                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// 3D bar series list.
        /// </summary>
        [System.ComponentModel.Category("ChartSeries3D")]
        [System.ComponentModel.Description("3D bar series list.")]
        public BarSeries3DList BarSeries3D
        {
            get
            {
                return m_listBarSeries3D;
            }
            set
            {
                // Bar series set here are the ones the legend layout checks for its bar series
                // category title.
                m_listBarSeries3D = value;
                if (m_listBarSeries3D != null)
                {
                    foreach (BarSeries3D series in m_listBarSeries3D)
                    {
                        if (series is BarSeries3D)
                        {
                            series.SetNewParent(this);
                        }
                    }
                }
                else
                {
                    m_listBarSeries3D = new BarSeries3DList();
                }

                OnPropertyChanged(this, this, 0u, "");
            }

        }

        /// <summary>
        /// Mesh model list.
        /// </summary>
        [System.ComponentModel.Category("ChartSeries3D")]
        [System.ComponentModel.Description("Mesh model list.")]
        public MeshModelList MeshModels
        {
            get
            {
                return m_listMeshModels;
            }
            set
            {
                // The mesh models set here are the ones whose draw data textures
                // ReloadFillTextures disposes.
                m_listMeshModels = value;
                if (m_listMeshModels != null)
                {
                    foreach (MeshModel model in m_listMeshModels)
                    {
                        if (model is MeshModel)
                        {
                            model.SetNewParent(this);
                        }
                    }
                }
                else
                {
                    m_listMeshModels = new MeshModelList();
                }

                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Rectangle3D list.
        /// </summary>
        [System.ComponentModel.Category("ChartSeries3D")]
        [System.ComponentModel.Description("Rectangle3D list.")]
        public Rectangle3DList Rectangles
        {
            get
            {
                return m_listRectangles;
            }
            set
            {
                // The rectangles set here are the ones whose fill images ReloadFillTextures
                // destroys.
                m_listRectangles = value;
                if (m_listRectangles != null)
                {
                    foreach (Rectangle3D rectangle in m_listRectangles)
                    {
                        if (rectangle is Rectangle3D)
                        {
                            rectangle.SetNewParent(this);
                        }
                    }
                }
                else
                {
                    m_listRectangles = new Rectangle3DList();
                }

                OnPropertyChanged(this, this, 0u, "");
            }
        }
        #endregion 3D series collections

        #region All annotations
        /// <summary>
        /// List of 3D annotations.
        /// </summary>
        [System.ComponentModel.Description("List of 3D annotations.")]
        public Annotation3DList Annotations
        {
            get
            {
                return m_listAnnotations;
            }
            set
            {
                m_listAnnotations = value;
                if (m_listAnnotations != null)
                {
                    foreach (Annotation3D annotation in m_listAnnotations)
                    {
                        if (annotation is Annotation3D)
                        {
                            annotation.SetNewParent(this);
                        }
                    }
                }
                else
                {
                    m_listAnnotations = new Annotation3DList();
                }

                // Annotation and polygon setters pass 0 as the second OnPropertyChanged argument where other
                // setters pass this.
                OnPropertyChanged(this, 0, 0u, "");
            }
        }
        #endregion All annotations

        #region 3D polygon
        /// <summary>
        /// List of 3D polygons.
        /// </summary>
        [System.ComponentModel.Description("List of 3D polygons.")]
        public Polygon3DList Polygons
        {
            get
            {
                return m_listPolygons;
            }
            set
            {
                // Here null items are filtered with an explicit null check instead of an is test,
                // which has the same effect. A null list again becomes an empty one.
                m_listPolygons = value;
                if (m_listPolygons != null)
                {
                    foreach (Polygon3D polygon in m_listPolygons)
                    {
                        if (polygon != null)
                        {
                            polygon.SetNewParent(this);
                        }
                    }
                }
                else
                {
                    m_listPolygons = new Polygon3DList();
                }

                OnPropertyChanged(this, 0, 0u, "");
            }
        }
        #endregion 3D polygon

        /// <summary>
        /// Bar view options 3D.
        /// </summary>
        [System.ComponentModel.Category("ChartSeries3D")]
        [System.ComponentModel.Description("Bar view options 3D.")]
        public BarViewOptions3D BarViewOptions
        {
            get
            {
                return m_barViewOptions;
            }
            // Bar option and orientation arrow changes also trigger FreeAllSeriesDrawData(false), as the resize
            // path does.
            set
            {
                SetBarViewOptions(value);
                FreeAllSeriesDrawData(false);
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Orientation arrows options.
        /// </summary>
        [System.ComponentModel.Description("Orientation arrows options.")]
        public OrientationArrowsOptions3D OrientationArrows
        {
            get
            {
                return m_orientationArrowsOptions;
            }
            set
            {
                SetOrientationArrowsOptions(value);
                FreeAllSeriesDrawData(false);
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Legend box for 3D view.
        /// </summary>
        [System.ComponentModel.Category("LegendBox3D")]
        [System.ComponentModel.Description("Legend box for 3D view.")]
        public LegendBox3D LegendBox
        {
            get
            {
                return m_legendBox3D;
            }
            set
            {
                // The getter returns m_legendBox3D, the legend object that
                // CalculateLegendBoxLayout measures. The setter hands the new value to
                // SetLegendBox and then notifies.
                SetLegendBox(value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Zoom, pan and rotation options.
        /// </summary>
        [System.ComponentModel.Description("Zoom, pan and rotation options.")]
        public ZoomPanOptions3D ZoomPanOptions
        {
            get
            {
                return m_zoomPanOptions;
            }
            set
            {
                // Passes the new options to SetZoomPanOptions and then notifies, in the same way
                // as the axis properties.
                SetZoomPanOptions(value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Framebox that shows the graph area, in extension to walls.
        /// </summary>
        [DescriptionAttribute("Framebox that shows the graph area, in extension to walls.")]
        public FrameBox FrameBox
        {
            get
            {
                return FrameBoxInternal;
            }
            set
            {
                // Goes through FrameBoxInternal, so setting the same value does nothing, and a new
                // value is also copied into the bounding box settings.
                FrameBoxInternal = value;
            }
        }

        /// <summary>
        /// VolumeModel list
        /// </summary>
        [System.ComponentModel.Category("ChartSeries3D")]
        [System.ComponentModel.Description("VolumeModel list")]
        public VolumeModelList VolumeModels
        {
            get
            {
                return m_listVolumeModels;
            }
            set
            {
                // Volume models follow the same rules as the other lists: each item is reparented,
                // and a null list becomes an empty one.
                m_listVolumeModels = value;
                if (m_listVolumeModels != null)
                {
                    foreach (VolumeModel volumeModel in m_listVolumeModels)
                    {
                        if (volumeModel is VolumeModel)
                        {
                            volumeModel.SetNewParent(this);
                        }
                    }
                }
                else
                {
                    m_listVolumeModels = new VolumeModelList();
                }

                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Data cursor shows series data value at or near mouse position.
        /// </summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Data cursor shows series data value at or near mouse position.")]
        public ElvaRo.WPF.Charting.DataCursor.DataCursor3D DataCursor
        {
            get
            {
                return m_dataCursor;
            }
            set
            {
                // Passes the new cursor to SetDataCursor, then raises the same change notification
                // as the other option properties.
                SetDataCursor(value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }
    }
}
