/*
 * Holds the 3D drawing steps of the chart: legend entries for 3D series, minor tick values for a
 * 3D axis, a ray from the camera through a screen point, ordering of walls by a value that m_rd
 * writes for each wall, and drawing passes for volume models, walls and series. The passes share
 * render state held in m_rd, so they set states, draw, and then restore or reset those states for
 * the next step. Palette data reaches the shaders as indexed named values plus a step count. Text
 * labels are not drawn here; mtvkw and mtvlg append them to a caller-owned list of GridLineArrays.
 */
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using System;
using System.Collections.Generic;

using System.Windows;
using ElvaRo.RenderingDefinitions;

using doubleRawPoint = jjkol;
using GridLineArrays = jjkoa;
using SharpDX;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        #region Internal methods.
        #region RDDrawing
        /// <summary>
        /// Draws one legend entry for a 3D series: an icon (bar shape, point shape and/or line
        /// sample), the title, and optionally a visibility check box. The icon objects are cached
        /// on the series and reused between calls. Each part is clipped through mtvtb before
        /// drawing. The title is not drawn here; it is appended to texts for the caller to output.
        /// </summary>
        void mtvkw(ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase legendBox, object seriesObject, string title, ElvaRo.RenderingDefinitions.ColorRD titleColor, doubleRawPoint font, int checkBoxX, int checkBoxY, int checkBoxSize, int iconX, int iconY, int iconWidth, int iconHeight, int titleX, int titleY, bool drawCheckBox, ref List<GridLineArrays> texts)
        {
            // Icons are skipped entirely when the legend hides them, but the title and check box
            // below are still handled.
            if (legendBox.m_bShowIcons)
            {
                // This flag, like legendBox.mtwmu, makes every icon cache below be rebuilt instead
                // of reused.
                bool isScrollBarVisible = false;
                if (legendBox.m_horizontalScrollBar != null && legendBox.m_horizontalScrollBar.mtwpx/*Visibility*/ != Visibility.Visible)
                    isScrollBarVisible = true;
                if (legendBox.m_verticalScrollBar != null && legendBox.m_verticalScrollBar.mtwpx/*Visibility*/ != Visibility.Visible)
                    isScrollBarVisible = true;
                if (seriesObject is SeriesBase3D)
                {
                    SeriesBase3D series = seriesObject as SeriesBase3D;
                    if (seriesObject is ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D)
                    {
                        // The bar icon is built only when none is cached or a rebuild is forced;
                        // otherwise the existing mtypq is drawn again.
                        if (series.mtypq == null || legendBox.mtwmu || isScrollBarVisible)
                        {
                            // The icon is centred horizontally on the icon area, e.g. iconX 10 and
                            // iconWidth 16 give a centre X of 18, and takes the bar's shape and
                            // the material's colour.
                            series.mtypq = m_rd.mudxq(new ElvaRo.RenderingDefinitions.PointFloat(iconX + iconWidth / 2.0f, iconY), new ElvaRo.RenderingDefinitions.SizeFloat(iconWidth, iconHeight), (jjkmo)(seriesObject as ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D).m_shape, series.m_material.mtyoy.mtsql);
                        }
                        ElvaRo.RenderingDefinitions.RectangleRD bounds = new ElvaRo.RenderingDefinitions.RectangleRD(iconX, iconY - iconWidth / 2, iconWidth, iconHeight);
                        // mtvtb may shrink bounds to what fits in the legend box; a false result
                        // means nothing is visible, so drawing is skipped.
                        if (mtvtb(legendBox, ref bounds, false))
                        {
                            // The current clip rectangle is saved, replaced by the icon bounds for
                            // the draw, then restored so later legend drawing is not limited to
                            // this icon.
                            ElvaRo.RenderingDefinitions.RectangleRD szs = m_rd.mttdu();
                            m_rd.mttdv(bounds);
                            m_rd.mttde(series.mtypq);
                            m_rd.mttdv(szs);
                        }
                    }
                    else if (seriesObject is ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D)
                    {
                        ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D plSeries = seriesObject as ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D;

                        // Point and line icons are independent: a series showing both gets the
                        // point shape drawn first and the line sample drawn over it in the same
                        // area.
                        if (plSeries.m_bPointsVisible)
                        {
                            if (plSeries.muakd == null || legendBox.mtwmu || isScrollBarVisible)
                            {
                                // The old point icon is handed to jjksk.mtsbk before the field is
                                // overwritten with a new one.
                                jjksk.mtsbk(plSeries.muakd);
                                plSeries.muakd = m_rd.muefy(new ElvaRo.RenderingDefinitions.PointFloat(iconX + iconWidth / 2, iconY), iconWidth, iconHeight, (jjkmn)plSeries.m_pointStyle.m_shape, plSeries.m_material.mtyoy.mtsql);
                            }
                            ElvaRo.RenderingDefinitions.RectangleRD bounds = new ElvaRo.RenderingDefinitions.RectangleRD(iconX, iconY - iconWidth / 2, iconWidth, iconHeight);
                            if (mtvtb(legendBox, ref bounds, false))
                            {
                                ElvaRo.RenderingDefinitions.RectangleRD szs = m_rd.mttdu();
                                m_rd.mttdv(bounds);
                                m_rd.mttde(plSeries.muakd);
                                m_rd.mttdv(szs);
                            }
                        }
                        if (plSeries.m_bLineVisible)
                        {
                            if (plSeries.mtzrq == null || legendBox.mtwmu || isScrollBarVisible)
                            {
                                jjksk.mttrk(ref plSeries.mtzrq);

                                // The line sample is a horizontal segment across the full icon
                                // width at iconY, using the series' own line width, pattern and
                                // anti-aliasing settings.
                                plSeries.mtzrq = m_rd.mttel(iconWidth, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(iconX, iconY), new ElvaRo.RenderingDefinitions.PointFloat(iconX + iconWidth, iconY) }, false, (float)plSeries.m_lineStyle.m_dWidth, jjkrh.mttmf(plSeries.m_lineStyle.m_enumPattern), (jjkmx)plSeries.m_lineStyle.m_enumAntiAliasing, plSeries.m_lineStyle.mtwiz, jjkna.mtskj, true, false);
                            }
                            ElvaRo.RenderingDefinitions.RectangleRD bounds = new ElvaRo.RenderingDefinitions.RectangleRD(iconX, iconY - iconWidth / 2, iconWidth, iconHeight);
                            if (mtvtb(legendBox, ref bounds, false))
                            {
                                ElvaRo.RenderingDefinitions.RectangleRD szs = m_rd.mttdu();
                                m_rd.mttdv(bounds);
                                m_rd.mttde(plSeries.mtzrq);
                                m_rd.mttdv(szs);
                            }
                        }
                    }
                }
            }
            SeriesBase3D seriesBase3D = seriesObject as SeriesBase3D;
            // The cached title rectangle is measured with mtuvd only when empty; after that only
            // its position is updated.
            if (seriesBase3D.mtyio.mtxki == ElvaRo.RenderingDefinitions.RectangleRD.Empty)
            {
                seriesBase3D.mtyio.mtxki = this.mtuvd(title, font);
            }
            seriesBase3D.mtyio.mtxki.X = titleX;
            // The title area is centred vertically on titleY, e.g. titleY 50 and height 12 put its
            // top at 44.
            seriesBase3D.mtyio.mtxki.Y = titleY - seriesBase3D.mtyio.mtxki.Height / 2;
            ElvaRo.RenderingDefinitions.RectangleRD textBounds = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
            // The highlight colour replaces titleColor when the mouse hovers the series (if the
            // legend allows it) or when the series is highlighted.
            if ((seriesBase3D.mtwlw == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle)
                || seriesBase3D.IsHighlighted())
            {
                titleColor = legendBox.mtxfr;
            }
            // The title is measured again here, independent of the cached rectangle, to know its
            // full width before clipping.
            ElvaRo.RenderingDefinitions.RectangleRD szs2 = this.mtuvd(title, font);
            ElvaRo.RenderingDefinitions.RectangleRD rect = new ElvaRo.RenderingDefinitions.RectangleRD(titleX, titleY, szs2.Width, szs2.Height);
            if (mtvtb(legendBox, ref rect, false))
            {
                // When clipping made the area narrower than the measured text, mtvsz shortens the
                // title by reference so it fits the clipped rectangle.
                if (rect.Width < szs2.Width)
                {
                    mtvsz(ref title, font, mtuvd, ref rect, titleX);
                }
                // The text is only queued in texts; the caller draws the collected labels later.
                texts.Add(new GridLineArrays(legendBox, null, title, new ElvaRo.RenderingDefinitions.PointFloat(titleX, titleY + szs2.Y / 2.0f), font, titleColor, jjkmq.mtrvx, jjkmq.mtsix, 0, ref textBounds));
                // The stored title area follows the clipped rectangle, shifted up by half the text
                // height.
                seriesBase3D.mtyio.mtxki = new ElvaRo.RenderingDefinitions.RectangleRD((int)rect.X, (int)rect.Y - szs2.Height / 2.0f, (int)rect.Width, (int)rect.Height);
            }
            else
            {
                // A fully clipped title stores Empty, so no title area is kept for a hidden entry.
                seriesBase3D.mtyio.mtxki = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
            }

            // The check box area is recorded on the series as mtxkh when visible and reset to
            // Empty when clipped away.
            if (drawCheckBox)
            {
                bool seriesVisible = false;
                SeriesBase3D series = seriesObject as SeriesBase3D;
                ElvaRo.RenderingDefinitions.RectangleRD szs3 = new ElvaRo.RenderingDefinitions.RectangleRD(checkBoxX, checkBoxY, checkBoxSize, checkBoxSize);
                if (mtvtb(legendBox, ref szs3, false))
                {
                    if (series != null)
                    {
                        seriesVisible = series.m_bVisible;
                        series.mtyio.mtxkh = new ElvaRo.RenderingDefinitions.RectangleRD((int)szs3.X, (int)szs3.Y, (int)szs3.Width, (int)szs3.Height);
                    }
                    ElvaRo.RenderingDefinitions.RectangleRD rectangleF = m_rd.mttdu();
                    m_rd.mttdv(szs3);
                    // The box is drawn checked when the series is visible, with the legend box's
                    // colours and check mark style.
                    m_rd.mttec(checkBoxX, checkBoxY, checkBoxSize, legendBox.mtxfy, seriesVisible, m_view3D.m_legendBox3D.mtxfs, m_view3D.m_legendBox3D.mtxft, m_view3D.m_legendBox3D.m_checkMarkStyle);
                    // Restoring the saved clip rectangle keeps later drawing from being confined
                    // to the check box.
                    m_rd.mttdv(rectangleF);
                }
                else
                {
                    if (series != null)
                    {
                        seriesVisible = series.m_bVisible;
                        series.mtyio.mtxkh = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Builds minor tick values for a 3D axis from its sorted major values: values between each
        /// pair of majors, then up to m_iMinorDivCount values below the first major (down to
        /// m_dMinimum) and above the last major (up to m_dMaximum). The result is not sorted: it
        /// holds the in-between values, then the lower ones in descending order, then the upper
        /// ones ascending. Fewer than two majors give an empty array.
        /// </summary>
        private double[] mtvkx(double[] majorValues, Axis3DBase axis)
        {
            if (majorValues == null)
                return new double[0];
            int subdivisionBorderLength = majorValues.Length;
            if (subdivisionBorderLength < 2)
                return new double[0];

            // Capacity is (n+1)*m: at most m per gap between n majors, plus m below and m above,
            // so the index can never run past the end.
            int numOfDivs = (subdivisionBorderLength - 1) * axis.m_iMinorDivCount + 2 * axis.m_iMinorDivCount;
            double[] subdivisions = new double[numOfDivs];
            int subdivisionIndex = 0;
            double value;
            double subdivLength = 0;
            double foundValue;
            int numMajorEquals = 0;

            // When major ticks are visible, each loop that starts at numMajorEquals skips offset
            // 0, so no minor value sits on a major value.
            if (axis.m_majorTickStyle != null &&
                axis.m_majorTickStyle.m_bVisible)
                numMajorEquals = 1;
            //				fill in between 
            for (int i = 0; i < subdivisionBorderLength - 1; i++)
            {
                foundValue = majorValues[i];
                // Example with majors {0, 10, 20}, 5 minor divisions and visible major ticks:
                // spacing 2 gives 2,4,6,8 and 12,14,16,18.
                subdivLength = (majorValues[i + 1] - foundValue) / axis.m_iMinorDivCount;
                for (int j = numMajorEquals; j < axis.m_iMinorDivCount; j++)
                {
                    value = foundValue + j * subdivLength;
                    subdivisions[subdivisionIndex] = value;
                    subdivisionIndex++;
                }
            }
            //logarithmic
            if (axis.m_scaleType == ScaleType.Logarithmic)
                subdivLength = majorValues[0] / axis.m_iMinorDivCount;
            //linear
            else subdivLength = (majorValues[1] - majorValues[0]) / axis.m_iMinorDivCount;
            //fill before minimum

            for (int j = 0; j < axis.m_iMinorDivCount; j++)
            {
                // Values step downward from one spacing below the first major, so the first major
                // itself is never repeated; with spacing 2 and m_dMinimum -5 the example adds -2
                // and -4.
                value = majorValues[0] - subdivLength - j * subdivLength;
                if (value >= axis.m_dMinimum)
                {
                    subdivisions[subdivisionIndex] = value;
                    subdivisionIndex++;
                }
            }
            //logarithmic
            if (axis.m_scaleType == ScaleType.Logarithmic)
                subdivLength = majorValues[subdivisionBorderLength - 1] * axis.m_dLogBase / axis.m_iMinorDivCount;
            else subdivLength = (majorValues[subdivisionBorderLength - 1] - majorValues[subdivisionBorderLength - 2]) / axis.m_iMinorDivCount;
            //fill after maximum
            for (int j = numMajorEquals; j < axis.m_iMinorDivCount; j++)
            {
                // With visible major ticks this starts one spacing above the last major; in the
                // example with m_dMaximum 25 it adds 22 and 24, for 12 values in all.
                value = majorValues[subdivisionBorderLength - 1] + j * subdivLength;
                if (value <= axis.m_dMaximum)
                {
                    subdivisions[subdivisionIndex] = value;
                    subdivisionIndex++;
                }
            }

            // The array is cut to the number of values actually written, since range checks may
            // drop some.
            if (subdivisionIndex < numOfDivs * 2)
                Array.Resize(ref subdivisions, subdivisionIndex);

            return subdivisions;
        }

        /// <summary>
        /// Builds a world-space ray from the camera through a screen point, using the inverse of
        /// the view matrix. The point is read as relative to the viewport's top-left corner; no
        /// offset is subtracted here.
        /// </summary>
        internal Ray mtvky(Vector2 screenPoint, Matrix view, Matrix projection)
        {
            // The viewport size is mturc minus mtuyw and mtuyy, and mturb minus mtuyx and mtuyz.
            float viewportWidth = (float)mturc - (float)mtuyw - (float)mtuyy;
            float viewportHeight = (float)mturb - (float)mtuyx - (float)mtuyz;
            float scaleX = projection[0, 0];
            float scaleY = projection[1, 1];
            // The point is mapped to the -1..1 range, with Y flipped so upward is positive, then
            // divided by the projection's scale to get a view-space direction at Z = 1. For an
            // 800x600 viewport the point (400, 300) gives direction (0, 0, 1).
            float directionX = (2f * screenPoint.X / viewportWidth - 1f) / scaleX;
            float directionY = (-2f * screenPoint.Y / viewportHeight + 1f) / scaleY;
            SharpDX.Vector3 v1 = new Vector3();
            Vector3 v2 = new Vector3();
            Vector3 origin = new Vector3(0.0f, 0.0f, 0.0f);
            Vector3 direction = new Vector3(directionX, directionY, 1.0f);
            Matrix matrix = Matrix.Invert(view);
            // The view-space origin moved by the inverse view matrix gives the camera position in
            // world space.
            Vector3.TransformCoordinate(ref origin, ref matrix, out v1);
            // TransformNormal applies only the rotation part of the matrix, so the direction does
            // not pick up the camera translation.
            v2 = Vector3.TransformNormal(direction, matrix);
            v2.Normalize();
            Ray ray = new Ray(v1, v2);

            return ray;
        }

        /// <summary>
        /// Has m_rd write a value for every wall into its mtzkc field from its mtzjx and the camera
        /// position, drops walls for which mtzkw returns true, and returns the rest sorted by
        /// mtzkc, largest first. The input list is not reordered.
        /// </summary>
        private List<WallBase> mtvkz(List<WallBase> walls, float referenceValue)
        {
            Vector3 cameraPosition = this.m_view3D.m_camera.mtysd;
            foreach (WallBase wall3d in walls)
            {
                this.m_rd.mudwz(wall3d.mtzjx, ref cameraPosition, ref wall3d.mtzkc);
            }

            List<WallBase> listPrioritized = new List<WallBase>();
            foreach (WallBase wall3d in walls)
            {
                if (!wall3d.mtzkw(cameraPosition))
                    listPrioritized.Add(wall3d);
            }

            Comparison<WallBase> comparison = new Comparison<WallBase>(mtvla);
            listPrioritized.Sort(comparison);

            return listPrioritized;
        }

        /// <summary>
        /// Orders walls by descending mtzkc, e.g. values 3, 7, 5 sort as 7, 5, 3; List.Sort is not
        /// stable, so walls with equal values may come out in any order.
        /// </summary>
        static int mtvla(WallBase first, WallBase second)
        {
            if (first.mtzkc > second.mtzkc)
                return -1;
            else if (first.mtzkc == second.mtzkc)
                return 0;
            else return 1;
        }

        #region VolumeModel.
        /// <summary>
        /// Draw 3D objects
        /// </summary>
        void mtvlb()
        {
            // First pass: prepares each visible model and counts those that have mtzjh to draw, so
            // camera and light setup is skipped when none do.
            List<VolumeModel> vml = m_view3D.mtzcw();
            int i = 0;
            bool modelsUpdated = false;
            foreach (VolumeModel vm in vml)
            {
                if (vm.m_bVisible)
                {
                    // mtuov runs for models in shader-approximation mode, and for every visible
                    // model once mtura has been set.
                    if (vm.m_transparencyRenderMode == TransparencyRenderMode.ShaderApproximation || this.mtura)
                        vm.mtuov();
                    // A model attached to another view is attached to this one before use.
                    if (vm.mtucu != this.m_view3D)
                    {
                        vm.muegn(this.m_view3D);
                    }
                    // A model flagged by mtyin, or one with no mtzjh yet, is rebuilt by mtzjk, and
                    // all models are then drawn with forced update.
                    if (vm.mtyin || vm.mtzjh == null)
                    {
                        modelsUpdated = true;
                        vm.mtzjk();
                    }
                    if (vm.mtzjh != null)
                        i++;
                }
            }

            if (i > 0)
            {
                bool forceUpdate = modelsUpdated;
                // Lights and the view and projection matrices are set once for all models.
                this.m_rd.mudze(mtvkb(m_view3D), this.m_view3D.m_camera.mtysd);
                this.m_rd.mudvt(jjkmb.mtsgc, this.m_view3D.m_camera.mtysb);
                this.m_rd.mudvt(jjkmb.mtsgd, this.m_view3D.m_camera.mtyse);
                // A camera change since the last call also forces update, and the new matrices are
                // kept for the next comparison.
                if (this.m_view3D.m_camera.mtysb != this.m_oldView ||
                  this.m_view3D.m_camera.mtyse != this.m_oldProjection)
                {
                    this.m_oldView = this.m_view3D.m_camera.mtysb;
                    this.m_oldProjection = this.m_view3D.m_camera.mtyse;
                    forceUpdate = true;
                }
                foreach (VolumeModel vm in vml)
                {
                    if (vm.Visible && vm.mtzjh != null)
                    {
                        // Each model's mtzjh learns whether it uses shader approximation; mtura is
                        // set if any does and is never cleared here.
                        bool shaderApproximation = vm.mtzjh.mtuaw = (vm.m_transparencyRenderMode == TransparencyRenderMode.ShaderApproximation);
                        this.mtura |= shaderApproximation;
                        // The model's own transform is set under jjkmb.mtsgm before its draw.
                        this.m_rd.mudvt(jjkmb.mtsgm, vm.mtqck);
                        m_rd.mudxl(vm.mtzjh, forceUpdate);
                    }
                }
                // The transform is reset to identity so drawing that follows is not placed with
                // the last model's transform.
                this.m_rd.mudvt(jjkmb.mtsgm, this.m_mtxIdentity);
            }
        }
        #endregion

        #region Wall.
        /// <summary>
        /// Draws a visible wall's mtzjx with its material, first attaching the wall to the view if
        /// it has none and rebuilding it with mtyqa when mtyin is set.
        /// </summary>
        private void mtvlc(WallBase wall)
        {
            if (wall.m_bVisible)
            {
                if (wall.mtucu == null)
                    wall.muegn(this.m_view3D);
                if (wall.mtyin)
                    wall.mtyqa();
                this.m_rd.mtyqq(wall.m_material.mtyoy);
                this.m_rd.mudyc(wall.mtzjx);
            }
        }

        /// <summary>
        /// Draws the four optional parts of a visible wall in a fixed order, skipping any that are
        /// null. The wall is attached and rebuilt first, as in mtvlc.
        /// </summary>
        private void mtvld(WallBase wall)
        {
            if (!wall.m_bVisible)
                return;
            if (wall.mtucu == null)
                wall.muegn(this.m_view3D);
            if (wall.mtyin)
                wall.mtyqa();
            if (wall.mtzjz != null)
                this.m_rd.mudyc(wall.mtzjz);
            if (wall.mtzkb != null)
                this.m_rd.mudyc(wall.mtzkb);
            if (wall.mtzjy != null)
                this.m_rd.mudyc(wall.mtzjy);
            if (wall.mtzka != null)
                this.m_rd.mudyc(wall.mtzka);
        }
        #endregion
        #region mtvle
        /// <summary>
        /// Sends a value-range palette to m_rd: for each step a maximum value and a colour under
        /// names carrying the step index, then the step count, then calls mudvs. A null palette
        /// sends nothing.
        /// </summary>
        void mtvle(ValueRangePalette palette)
        {
            if (palette == null)
                return;

            int numberOfPaletteSteps = 0;
            // When mtxec has a different count from m_listSteps (null counts as zero), mtxeh runs
            // first so the steps sent match the list.
            if (palette.mtxec.Count != (palette.m_listSteps != null ? palette.m_listSteps.Count : 0))
                palette.mtxeh();

            for (int i = 0, stepCount = palette.mtxec.Count; i < stepCount; i++)
            {
                // Parameter names are a prefix, the step index and a suffix, so a palette of 3
                // steps writes names with indices 0, 1 and 2 and then a count of 3.
                this.m_rd.mudvr(jjkxj.mudtt(76163) + i.ToString() + jjkxj.mudtt(76287), (float)palette.mtxec[i].m_dMaxValue);
                this.m_rd.mudvr(jjkxj.mudtt(76562) + i.ToString() + jjkxj.mudtt(76287), jjkop.mtsua(palette.mtxec[i].mtsnw));
                numberOfPaletteSteps++;
            }
            this.m_rd.mudvr(jjkxj.mudtt(76668), numberOfPaletteSteps);
            this.m_rd.mudvs();
        }
        #endregion

        #region mtvlf
        /// <summary>
        /// Sends a surface series' palette to m_rd only when its wireframe type is paletted by Y or
        /// by value. Unlike mtvle it neither resynchronises the steps nor calls mudvs, and for
        /// other wireframe types no count is written at all.
        /// </summary>
        void mtvlf(ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase surfaceSeries)
        {
            int numberOfPaletteSteps = 0;
            bool usesCustomPalette = false;
            // Waterfall series are checked first, then grid and mesh series; any other surface
            // type leaves usesCustomPalette false.
            if (surfaceSeries is WaterfallSeries3D)
            {
                WaterfallWireframeType wt = ((WaterfallSeries3D)surfaceSeries).m_wireframeStyle;
                if (wt == WaterfallWireframeType.WireframePalettedByY ||
                    wt == WaterfallWireframeType.WireframePalettedByValue)
                    usesCustomPalette = true;
            }
            else if (surfaceSeries is SurfaceGridSeries3D)
            {
                SurfaceWireframeType3D wt = ((SurfaceGridSeries3D)surfaceSeries).m_wireframeType;
                if (wt == SurfaceWireframeType3D.DotsPalettedByY ||
                    wt == SurfaceWireframeType3D.WireframePalettedByY ||
                    wt == SurfaceWireframeType3D.DotsPalettedByValue ||
                    wt == SurfaceWireframeType3D.WireframePalettedByValue)
                    usesCustomPalette = true;
            }
            else if (surfaceSeries is SurfaceMeshSeries3D)
            {
                SurfaceWireframeType3D wt = ((SurfaceMeshSeries3D)surfaceSeries).m_wireframeType;
                if (wt == SurfaceWireframeType3D.DotsPalettedByY ||
                    wt == SurfaceWireframeType3D.WireframePalettedByY ||
                    wt == SurfaceWireframeType3D.DotsPalettedByValue ||
                    wt == SurfaceWireframeType3D.WireframePalettedByValue)
                    usesCustomPalette = true;
            }
            if (usesCustomPalette)
            {
                for (int i = surfaceSeries.m_palette.mtxec.Count, j = 0; j < i; j++)
                {
                    this.m_rd.mudvr(jjkxj.mudtt(76613) + j.ToString() + jjkxj.mudtt(76706), (float)surfaceSeries.m_palette.mtxec[j].m_dMaxValue);
                    this.m_rd.mudvr(jjkxj.mudtt(76720) + j.ToString() + jjkxj.mudtt(76706), jjkop.mtsua(surfaceSeries.m_palette.mtxec[j].mtsnw));
                    numberOfPaletteSteps++;
                }
                this.m_rd.mudvr(jjkxj.mudtt(76338), numberOfPaletteSteps);
            }
        }
        #endregion 
        #endregion
        #region Private methods.
        #region Series3D
        /// <summary>
        /// Draws every 3D series and collects their text labels into texts. Point-line and surface
        /// series are drawn one by one, each leaving the depth state and mtvkg in the same state
        /// for the next series. Bar series are drawn afterwards as one group.
        /// </summary>
        void mtvlg(out List<GridLineArrays> texts, int shaderArg0, int shaderArg1, int shaderArg2)
        {
            List<SeriesBase3D> series3D = m_view3D.GetAll3DSeries();
            texts = new List<GridLineArrays>();
            RDLight3DList rdLights = this.mtvkb(this.m_view3D);
            // These states are set once before the loop; the depth state is also reset at the end
            // of each series.
            this.m_rd.mtter(jjklw.mtsbs, jjkmg.mtshj);
            this.m_rd.mtter(jjklw.mtseg, jjkme.mtsgx);
            foreach (SeriesBase3D seriesBase3D in series3D)
            {
                seriesBase3D.muegn(this.m_view3D);
                m_rd.mudze(rdLights, m_view3D.m_camera.mtysd);
                this.m_rd.mtter(jjklw.mtscf, true);
                // With mtuxp set, a point-line series is drawn between an mtsca switch to
                // jjkly.mtrbe and back to jjkly.mtsft.
                if (seriesBase3D is PointLineSeries3D)
                {
                    if (this.mtuxp)
                        this.m_rd.mtter(jjklw.mtsca, jjkly.mtrbe);
                    this.m_rd.mtter(jjklw.mtsbs, jjkmg.mtshj);
                    mtvkg(false);
                    List<GridLineArrays> seriesTexts = new List<GridLineArrays>();
                    mtvlk(seriesBase3D as PointLineSeries3D, out seriesTexts, shaderArg0, shaderArg1, shaderArg2);
                    texts.AddRange(seriesTexts);

                    if (this.mtuxp)
                        this.m_rd.mtter(jjklw.mtsca, jjkly.mtsft);
                }
                else if (seriesBase3D is SurfaceSeries3DBase)
                {
                    // When muebe() is false, an effect built from the three shader arguments is
                    // loaded; if it then reports true, camera values, the negated half dimensions
                    // (a width of 200 gives -100) and mtuxp as 1 or 0 are written, followed by
                    // mudvs and mtvkf.
                    if (!m_rd.muebe())
                    {
                        m_rd.mudvj(m_rd.mudvl(EffectFlags.BasicEffect, new int[] { shaderArg0, shaderArg1, shaderArg2, 0 }));
                        if (m_rd.muebe())
                        {
                            m_rd.mudvq(jjkxj.mudtt(76367));
                            m_rd.mudvr(jjkxj.mudtt(76460), this.m_view3D.m_camera.mtysl);
                            m_rd.mudvr(jjkxj.mudtt(76464), this.m_view3D.m_camera.mtysd);
                            m_rd.mudvr(jjkxj.mudtt(76428), 0);
                            m_rd.mudvr(jjkxj.mudtt(76440), (float)(-this.m_view3D.m_dimensions.m_dWidth / 2.0));
                            m_rd.mudvr(jjkxj.mudtt(76445), (float)(-this.m_view3D.m_dimensions.m_dHeight / 2.0));
                            m_rd.mudvr(jjkxj.mudtt(76434), (float)(-this.m_view3D.m_dimensions.m_dDepth / 2.0));
                            m_rd.mudvr(jjkxj.mudtt(76439), (this.mtuxp ? 1 : 0));
                            m_rd.mudvs();
                            mtvkf(this.m_view3D);
                        }
                    }
                    List<GridLineArrays> seriesTexts = new List<GridLineArrays>();
                    this.m_rd.mtter(jjklw.mtsca, jjkly.mtrbe);
                    // If the effect is still unavailable, an information message is posted for
                    // every surface series drawn, and lights, view and projection are set directly
                    // instead.
                    if (!m_rd.muebe())
                    {
                        this.mtucv(MessageSeverity.Information, MessageType.ShaderModel3NotSupported, this, jjkxj.mudtt(76514), "", false, null);
                        m_rd.mudze(rdLights, this.m_view3D.m_camera.mtysd);
                        m_rd.mudvt(jjkmb.mtsgc, this.m_view3D.m_camera.mtysb);
                        m_rd.mudvt(jjkmb.mtsgd, this.m_view3D.m_camera.mtyse);
                    }
                    SurfaceSeries3DBase seriesSurface = seriesBase3D as SurfaceSeries3DBase;
                    // A surface series with m_bDisableZTest gets a different depth state only for
                    // its own draw.
                    if (seriesSurface.m_bDisableZTest)
                        this.m_rd.mtter(jjklw.mtsbs, jjkmg.mtshi);
                    else this.m_rd.mtter(jjklw.mtsbs, jjkmg.mtshj);
                    mtvkg(seriesSurface.m_bSuppressLighting);
                    mtvlj(seriesSurface, out seriesTexts);
                    this.m_rd.mtter(jjklw.mtsca, jjkly.mtsft);
                    texts.AddRange(seriesTexts);
                }
                // Resetting depth state and lighting after each series keeps one series' settings
                // from leaking into the next.
                this.m_rd.mtter(jjklw.mtsbs, jjkmg.mtshj);
                mtvkg(false);
            }

            // Bar series are drawn after all other series, with mtvls called before mtvlm.
            List<BarSeries3D> listBarSeries3D = m_view3D.mtzcu();
            if (listBarSeries3D.Count > 0)
            {
                if (this.mtuxp)
                    this.m_rd.mtter(jjklw.mtsca, jjkly.mtrbe);
                this.mtvls(listBarSeries3D);
                this.mtvlm(listBarSeries3D);
                if (this.mtuxp)
                    this.m_rd.mtter(jjklw.mtsca, jjkly.mtsft);
            }
        }
        #endregion
        #region mtvlh
        /// <summary>
        /// Sets up m_rd before drawing: calls muebq over the whole area (mturc by mturb) with
        /// false, then sets a fixed list of render states.
        /// </summary>
        void mtvlh()
        {
            this.m_rd.muebq(new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, this.mturc, this.mturb), false);
            this.m_rd.mtter(jjklw.mtsfl, false);
            this.m_rd.mtter(jjklw.mtscf, true);
            this.m_rd.mtter(jjklw.mtseg, jjkme.mtsgx);
            this.m_rd.mtter(jjklw.mtsfo, jjkme.mtsgx);
            this.m_rd.mtter(jjklw.mtsby, jjkmc.mtrul);
            this.m_rd.mtter(jjklw.mtsfm, jjkmc.mtrui);
            this.m_rd.mtter(jjklw.mtsfn, jjkmc.mtrum);
            this.m_rd.mtter(jjklw.mtsbz, jjkmc.mtrum);
        }
        #endregion
        #region mtvli
        /// <summary>
        /// Calls muebq over the whole area for one transparency item, passing whether it uses
        /// shader approximation; the |= means this can set mtura but never clear it.
        /// </summary>
        void mtvli(ElvaRo.WPF.ChartingMVVM.Views.View3D.TransparencyRenderItem renderItem)
        {
            ElvaRo.RenderingDefinitions.RectangleRD bounds = new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, this.mturc, this.mturb);

            bool shaderApproximation = renderItem.m_transparencyRenderMode == TransparencyRenderMode.ShaderApproximation;
            this.m_rd.muebq(bounds, shaderApproximation);
            this.mtura |= shaderApproximation;
        }
        #endregion
        #endregion
    }
}
