/*
 * Shows a grid of intensity values stretched over a rectangular X/Y range, drawn either as an
 * interpolated mesh through the base series or, with pixel rendering on, as one texture rectangle.
 * RebuildDrawData picks the path for a view index. The pixel path, anclb, fills m_pixelBuffer from
 * per-cell colours, palette indices or a tone colour, uploads it to a texture and builds a draw
 * slot for it. The mesh path frees index geometry, refreshes point coordinates after a mode switch
 * and defers to the base. Range and mode changes come through SetRangesXY or the
 * dependency-property callbacks, which update the m_dXMin..m_dYMax fields and invalidate the
 * chart. The data cursor maps a screen point to a cell, and UpdatePickedValue then reads that cell
 * or interpolates it across a triangle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.Titles;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
    /// <summary>
    /// Intensity grid series.
    /// </summary>
    [Serializable]
    [DescriptionAttribute("Intensity grid series.")]
    public class IntensityGridSeries 
        : IntensitySeriesBase, IDataCursor<PointDouble2D>
    {
        /// <summary>
        /// Draw slot for the pixel-rendered texture rectangle when the draw index is 0;
        /// m_ddPixelMap1 below serves any other draw index. anclb fills the slot through
        /// UpdateIntensityGridPixelTexture and MakeRectangleTextureDrawData.
        /// </summary>
        internal DrawData m_ddPixelMap0;
        internal DrawData m_ddPixelMap1;
        #region --- declarations ---

        /// <summary>
        /// Set by OnPixelRenderingChanged and cleared at the end of every RebuildDrawData call.
        /// While it is set, the mesh path recomputes point coordinates before the base rebuild,
        /// because range changes made during pixel rendering skip that step.
        /// </summary>
        [NonSerialized]
        internal bool                           m_bPixelRenderingChanged = false;

        /// <summary>
        /// Mesh geometry for view index 0. It is disposed on each mesh rebuild of that view, by
        /// FreeDrawData when indices are freed, and in Dispose.
        /// </summary>
        [NonSerialized]
        internal DrawData              m_vboIndices;

        /// <summary>
        /// Counterpart of m_vboIndices for any view index other than 0.
        /// </summary>
        [NonSerialized]
        internal DrawData              m_vboIndicesSecondary;

        /// <summary>
        /// Index buffers released by FreeDrawData when it is asked to free indices.
        /// </summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData              m_indexBuffer;

        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData              m_indexBufferSecondary;

        [NonSerialized]
        internal float                          m_fScaleX;

        [NonSerialized]
        internal float                          m_fScaleY;


        /// <summary>
        /// Pixel staging buffer of 4 bytes per cell, laid out as sizeX·sizeY ints. anclb reuses it
        /// while the byte count stays the same and reallocates it when the grid size changes. Being
        /// NonSerialized, it is null after deserialization until the next pixel build.
        /// </summary>
        [NonSerialized]
        private byte[]                          m_pixelBuffer = null;
        // Paletted pixel-map value range, set by anclb and handed to the shader by the chart.
        internal float m_fPixelMapMinValue;
        internal float m_fPixelMapMaxValue;
        
        /// <summary>
        /// Screen rectangle of the data range for views other than index 0, written by
        /// UpdateDataArea.
        /// </summary>
        [NonSerialized]
        internal RectangleRD                    m_secondaryViewRectangle;

        /// <summary>
        /// Screen rectangles of the data range for view 0, one per index taken from m_axisX.mudcr.
        /// It is NonSerialized, so OnDeserialized recreates it.
        /// </summary>
        [NonSerialized]
        internal List< RectangleRD >               m_viewRectangles = new List< RectangleRD >();
        

        /// <summary>
        /// The range fields default to 0..100, the same as the dependency-property defaults.
        /// SetRangesXY keeps min at or below max. Each property callback writes only its own field
        /// and does not compare it with the other bound.
        /// </summary>
        internal double                         m_dXMin = 0;

        internal double                         m_dYMin = 0;

        internal double                         m_dXMax = 100;

        internal double                         m_dYMax = 100;

        /// <summary>
        /// Mirrors the PixelRendering dependency property and is written only by
        /// OnPixelRenderingChanged.
        /// </summary>
        internal bool                           m_bPixelRendering = false;

        #endregion // --- declarations ---


        #region --- public methods ---

        #region --- constructors ---

        /// <summary>
        /// Initializes a new instance of the IntensityGridSeries
        /// class.
        /// </summary>
        public IntensityGridSeries() : base()
        {
            // Construct runs after the base constructor, so the title defaults it sets replace
            // anything the base assigned earlier.
            Construct();
        }

        /// <summary>
        /// Internal constructor.
        /// </summary>
        public IntensityGridSeries(
            Views.ViewXY.ViewXY                         owner,
            AxisX                                       axisX,
            AxisY                                       axisY
            )
            : base(owner)
        {
            m_axisY = axisY;
            m_axisX = axisX;
            // --- attach to data point owner ---
            muans(owner);

            // This path also ends in Construct, after the axes are stored and muans(owner) has
            // run, so both constructors finish with the same title defaults.
            Construct();

        }

        /// <summary>
        /// Internal construct method.
        /// </summary>
        protected override void Construct()
        {
            // The base setup runs first, and the title text assigned next overrides whatever the
            // base assigned.
            base.Construct();

            // default values
            m_title.m_strTitleText = "Intensity Cells Series";
            // SetCurrentValue changes the effective Text value without replacing a binding or
            // style setter that feeds TextProperty. The field and the property are kept in step
            // this way.
            m_title.SetCurrentValue(TitleBase.TextProperty, m_title.m_strTitleText);
        }

        #endregion // --- constructors ---
        

        /// <summary>
        /// With bFreeIndices true, both mesh geometry slots and the index buffers are released, and
        /// the cached texture id is cleared. The base cleanup runs in every case, after the local
        /// work.
        /// </summary>
        internal override void FreeDrawData(bool bFreeIndices = false)
        {
            if (bFreeIndices)
            {
                DrawData.DisposeAndNull(ref m_vboIndices);
                DrawData.DisposeAndNull(ref m_vboIndicesSecondary);
                if (m_indexBuffer != null)
                {
                    m_indexBuffer.Dispose();
                }
                if (m_indexBuffer != null)
                {
                    m_indexBuffer.Dispose();
                }
                if (m_indexBufferSecondary != null)
                {
                    m_indexBufferSecondary.Dispose();
                }
                m_iLastTexture = -1;
            }

            base.FreeDrawData(bFreeIndices);
        }

        #region --- serialization ---

        /// <summary>
        /// Formatter deserialization skips field initializers and constructors, so the
        /// NonSerialized rectangle list would be null. Recreating it here lets UpdateDataArea
        /// record view rectangles again instead of returning early.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_viewRectangles = new List<RectangleRD>();
        }

        #endregion // --- serialization ---


        #region --- public methods ---


        /// <summary>
        /// Sets X and Y ranges.
        /// </summary>
        /// <param name="minX">Minimum X value</param>
        /// <param name="maxX">Maximum X value</param>
        /// <param name="minY">Minimum Y value</param>
        /// <param name="maxY">Maximum Y value</param>
        public void SetRangesXY(
            double minX,
            double maxX,
            double minY,
            double maxY)
        {
            // swap values as necessary
            if (minX > maxX)
            {
                // Reversed bounds are swapped, so SetRangesXY(10, 2, 0, 5) stores X as 2..10.
                double temp = maxX;
                maxX = minX;
                minX = temp;
            }
            // The fields are written before SetCurrentValue, so each range callback finds the same
            // value, returns at its equality check and does no invalidation of its own. The single
            // ChildPropertyChanged at the end covers all four changes.
            m_dXMin = minX;
            m_dXMax = maxX;

            if (minY > maxY)
            {
                double temp = maxY;
                maxY = minY;
                minY = temp;
            }
            m_dYMin = minY;
            m_dYMax = maxY;
            
            // SetCurrentValue pushes the range into the dependency properties without removing
            // bindings the caller has on them.
            this.SetCurrentValue(RangeMinXProperty, m_dXMin);
            this.SetCurrentValue(RangeMaxXProperty, m_dXMax);
            this.SetCurrentValue(RangeMinYProperty, m_dYMin);
            this.SetCurrentValue(RangeMaxYProperty, m_dYMax);

            // Point coordinates matter only to the mesh path. The pixel path places its texture
            // from the range fields directly, so the coordinate pass is skipped in that mode.
            if (m_bPixelRendering == false)
            {
                UpdateDataPointCoordinates();
            }

            // MustReconstruct together with ValuesChanged asks the chart to rebuild draw data,
            // which reaches RebuildDrawData for each view.
            ChildPropertyChanged(this, this, (uint)(WhyNotValidEvents.MustReconstruct | WhyNotValidEvents.ValuesChanged), "");
        }

        #region --- IntensityBaseSeries abstract methods ---

        /// <summary>
        /// Internal method. DO NOT USE
        /// </summary>
        public override bool GetMinimumsAndMaximums(
            out double                  minX,
            out double                  maxX,
            out double                  minY,
            out double                  maxY,
            out double                  minValue,
            out double                  maxValue)
        {
            // The X and Y bounds always come from the stored range, whatever the data holds. The
            // value bounds are scanned from m_data only; the fast value arrays are not examined.
            minX = m_dXMin;
            maxX = m_dXMax;
            minY = m_dYMin;
            maxY = m_dYMax;
            minValue = 0;
            maxValue = 0;

            // Without m_data the method reports false, with the range filled in and the value
            // bounds left at 0 and 0.
            if (m_data == null)
            {
                return false;
            }

            int                         iXLen = m_data.GetLength(0);
            int                         iYLen = m_data.GetLength(1);

            // The bounds start at the opposite extremes, so values {3, -1, 7} end as minValue -1
            // and maxValue 7. A zero-length m_data leaves them at double.MaxValue and
            // double.MinValue while still returning true.
            minValue = double.MaxValue;
            maxValue = double.MinValue;
            for (int i = 0; i < iXLen; i++)
            {
                for (int m = 0; m < iYLen; m++)
                {
                    IntensityPoint       p = m_data[i, m];
                    if (p.Value > maxValue) maxValue = p.Value;
                    if (p.Value < minValue) minValue = p.Value;
                }
            }

            return true;
        }

        /// <summary>
        /// Called per view index when draw data must be rebuilt. It sends the work to anclb or to
        /// the base mesh build, then records the data area on screen for either path.
        /// </summary>
        internal override void RebuildDrawData(
            double                      dWindowMinX,
            double                      dWindowMaxX,
            int                         viewIndex,
            float                       fViewSizeX,
            float                       fViewSizeY)
        {
            // In pixel mode dWindowMinX is passed as anclb's positionX, which positions the
            // texture's X edges through muddv.
            if (m_bPixelRendering)
            {
                anclb(dWindowMinX, dWindowMaxX, viewIndex, fViewSizeX, fViewSizeY);
            }
            else
            {
                // Clearing the cached texture id means the next switch back to pixel rendering
                // builds the texture again instead of reusing a stale one.
                m_iLastTexture = -1;
                // View 0 owns m_vboIndices and every other view index owns m_vboIndicesSecondary,
                // so only the geometry of the view being rebuilt is dropped.
                if (viewIndex == 0)
                {
                    // free volumetric geometry
                    DrawData.DisposeAndNull(ref m_vboIndices);
                }
                else
                {
                    // free volumetric geometry
                    DrawData.DisposeAndNull(ref m_vboIndicesSecondary);
                }

                // Range changes made while pixel rendering was on skip UpdateDataPointCoordinates.
                // After a mode switch the coordinates are refreshed once here, before the base
                // builds the mesh from them.
                if (m_bPixelRenderingChanged)
                {
                    UpdateDataPointCoordinates();
                }
                base.RebuildDrawData(dWindowMinX, dWindowMaxX, viewIndex, fViewSizeX, fViewSizeY);
            }

            // Runs for both paths, so the view rectangles follow the current range in either mode.
            UpdateDataArea(fViewSizeX, fViewSizeY, dWindowMinX, dWindowMaxX, viewIndex);
            // Cleared after the first rebuild of any view. A later rebuild of another view does
            // not repeat the coordinate refresh.
            m_bPixelRenderingChanged = false;
        }

        // anclb: the pixel-rendering build that RebuildDrawData calls, on the double[][] fast data (texture flags, pixel
        // buffer, draw slots m_ddPixelMap0/1, data order, tone colour; AxisX.muddv/mudcx place it in the segment); its
        // palette filler is FillColorIndices below.
        internal unsafe void anclb(double positionX, double positionY, int drawIndex, float offsetX, float offsetY)
        {
            // Because && binds tighter than ||, the method returns when no data source exists at
            // all, when m_data or any present fast array has length 0, or when the chart, its
            // rendering device or its XY view is missing. An early return leaves
            // m_aHasPointsChangedSinceLastDrawdataUpdate untouched.
            if (m_data == null && m_aFastValuesData == null && m_aFastColorsData == null || m_data != null && m_data.Length == 0 || (m_aFastValuesData != null && m_aFastValuesData.Length == 0 || m_aFastColorsData != null && m_aFastColorsData.Length == 0) || (m_chart == null || m_chart.m_rd == null || m_chart.m_viewXY == null))
                return;
            // Both ids start at the cached texture id. When no rebuild happens, existingTextureId
            // stays non-negative, so the disposal check at the end is skipped for the reused
            // texture.
            int textureId = m_iLastTexture;
            // The orientation starts from the last build, so draw data made without a rebuild
            // matches the layout of the cached texture.
            bool swapDimensions = m_bLastTransponedBitmapData;
            int existingTextureId = textureId;
            // The texture is rebuilt only when m_bPixelDDNeedUpdate is set or no texture id is cached yet.
            // FreeDrawData, Dispose and interpolated drawing all reset m_iLastTexture to -1 to force a
            // rebuild.
            if (m_bPixelDDNeedUpdate || textureId < 0)
            {
                // The flag is cleared before the buffer is filled, so a later property change sets
                // it again and triggers another rebuild.
                m_bPixelDDNeedUpdate = false;
                int sizeX = m_iSizeX;
                int sizeY = m_iSizeY;
                // Four bytes per cell: a 200×100 grid needs 80000 bytes.
                int byteCount = 4 * sizeY * sizeX;
                if (m_pixelBuffer == null || m_pixelBuffer.Length != byteCount)
                    m_pixelBuffer = new byte[byteCount];
                if (m_fillStyle == IntensityFillStyle.FromSurfacePoints)
                {
                    // Fast colour data is copied in bulk. Each copy moves one inner array of sizeY
                    // or sizeX elements into 4·sizeY or 4·sizeX bytes of the buffer.
                    if (m_aFastColorsData != null)
                    {
                        if (m_fastDataOrder == IntensityGridValuesDataOrder.ColumnsRows)
                        {
                            // In ColumnsRows order each m_aFastColorsData[column] is copied whole into one
                            // contiguous block at byte 4·sizeY·column. The buffer is then
                            // column-major, so the texture is sized sizeY by sizeX and
                            // swapDimensions is set.
                            System.Threading.Tasks.Parallel.For(0, sizeX, global::ElvaRo.SM.DefaultParallelOptions, column =>
                            {
                                // The buffer is pinned inside each parallel iteration. Column c
                                // writes only bytes 4·sizeY·c up to 4·sizeY·(c+1), so iterations
                                // never write the same bytes.
                                fixed (byte* pixelPtr = m_pixelBuffer)
                                    System.Runtime.InteropServices.Marshal.Copy(m_aFastColorsData[column], 0, new IntPtr(pixelPtr + 4 * (sizeY * column)), sizeY);
                            });
                            swapDimensions = true;
                        }
                        else
                        {
                            // In RowsColumns order each inner array is a row. Row r lands at byte
                            // 4·sizeX·r, giving a row-major buffer; with sizeX 3, row 2 starts at
                            // byte 24. That matches a texture of sizeX by sizeY.
                            System.Threading.Tasks.Parallel.For(0, sizeY, global::ElvaRo.SM.DefaultParallelOptions, row =>
                            {
                                fixed (byte* pixelPtr = m_pixelBuffer)
                                    System.Runtime.InteropServices.Marshal.Copy(m_aFastColorsData[row], 0, new IntPtr(pixelPtr + 4 * (sizeX * row)), sizeX);
                            });
                            swapDimensions = false;
                        }
                    }
                    else
                    {
                        // Without fast colours, each m_data cell's colour is converted and written
                        // as an ARGB int at the row-major position 4·(row·sizeX + column). With
                        // sizeX 3, column 1 of row 2 goes to byte 28.
                        System.Threading.Tasks.Parallel.For(0, sizeX, global::ElvaRo.SM.DefaultParallelOptions, column =>
                        {
                            fixed (byte* pixelPtr = m_pixelBuffer)
                            {
                                for (int row = 0; row < sizeY; ++row)
                                {
                                    int offset = 4 * (row * sizeX + column);
                                    *(int*)(pixelPtr + offset) = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_data[column, row].Color).ToArgb();
                                }
                            }
                        });
                        swapDimensions = false;
                    }
                }
                else if (m_fillStyle == IntensityFillStyle.Paletted && m_palette.rblhf.Count > 0)
                {
                    m_fPixelMapMinValue = (float)m_palette.rblhf[0].m_dMaxValue;
                    m_fPixelMapMaxValue = (float)m_palette.rblhf[m_palette.rblhf.Count - 1].m_dMaxValue;
                    float maxColorValue = 16777215f;
                    // FillColorIndices writes in row-major order, which is why the orientation is
                    // reset to unswapped just after.
                    FillColorIndices(m_pixelBuffer, m_fPixelMapMinValue, m_fPixelMapMaxValue, maxColorValue, sizeX, sizeY);
                    swapDimensions = false;
                }
                else if (m_fillStyle == IntensityFillStyle.Toned)
                {
                    // Every cell receives the same ARGB tone colour. swapDimensions keeps the
                    // value read from m_bLastTransponedBitmapData in this branch.
                    fixed (byte* pixelPtr = m_pixelBuffer)
                    {
                        int toneColor = m_toneColor.ToArgb();
                        for (int offset = 0; offset < byteCount; offset += 4)
                            *(int*)(pixelPtr + offset) = toneColor;
                    }
                }
                // Draw index 0 uses m_ddPixelMap0 and any other index uses m_ddPixelMap1. The
                // width and height are passed as sizeY by sizeX when the buffer is column-major.
                if (drawIndex == 0)
                {
                    if (swapDimensions)
                        m_chart.m_rd.UpdateIntensityGridPixelTexture(m_ddPixelMap0, out existingTextureId, sizeY, sizeX);
                    else
                        m_chart.m_rd.UpdateIntensityGridPixelTexture(m_ddPixelMap0, out existingTextureId, sizeX, sizeY);
                }
                else if (swapDimensions)
                    m_chart.m_rd.UpdateIntensityGridPixelTexture(m_ddPixelMap1, out existingTextureId, sizeY, sizeX);
                else
                    m_chart.m_rd.UpdateIntensityGridPixelTexture(m_ddPixelMap1, out existingTextureId, sizeX, sizeY);
                // A non-negative id from rbrdi means an existing texture is refilled in place.
                // Otherwise a new texture is created and its id cached in m_iLastTexture together with the
                // orientation.
                if (0 <= existingTextureId)
                {
                    if (swapDimensions)
                        m_chart.m_rd.SetTextureBytes(existingTextureId, m_pixelBuffer, sizeY, sizeX);
                    else
                        m_chart.m_rd.SetTextureBytes(existingTextureId, m_pixelBuffer, sizeX, sizeY);
                    textureId = existingTextureId;
                }
                else
                    textureId = swapDimensions ? m_chart.m_rd.CreateTexture(m_pixelBuffer, sizeY, sizeX) : m_chart.m_rd.CreateTexture(m_pixelBuffer, sizeX, sizeY);
                // The id and orientation are cached together. The next call can then skip the
                // rebuild and still build a rectangle that matches the texture.
                m_iLastTexture = textureId;
                m_bLastTransponedBitmapData = swapDimensions;
            }
            // Placing the rectangle needs both axes, the X axis's mudcx and its active range.
            // Without them no rectangle draw data is made, although the texture may still have
            // been built.
            if (m_axisX != null && m_axisY != null && (m_axisX.mudcx != null && m_axisX.m_activeAxisRange != null))
            {
                // Edges are rounded to the nearest pixel with floor(x + 0.5), so 12.5 becomes 13
                // and 12.4 becomes 12. LightningChart.m_fTriangleEdgeInc is then added to the right and bottom edges,
                // or to the left or top edge when that axis is reversed.
                float left = (float)Math.Floor(m_axisX.muddv(positionX, m_axisX.m_activeAxisRange.LogMinimum, m_axisX.m_activeAxisRange.LogMaximum, m_dXMin, m_axisX.mudcx.XFactor, m_axisX.m_activeAxisRange.DrawRectangle.Width, m_axisX.m_activeAxisRange.DrawRectangle.Left, m_axisX.m_activeAxisRange.DrawRectangle.Right) + 0.5);
                // The right edge uses the same projection at m_dXMax. left and right can come out
                // in either order, depending on the axis direction.
                float right = (float)Math.Floor(m_axisX.muddv(positionX, m_axisX.m_activeAxisRange.LogMinimum, m_axisX.m_activeAxisRange.LogMaximum, m_dXMax, m_axisX.mudcx.XFactor, m_axisX.m_activeAxisRange.DrawRectangle.Width, m_axisX.m_activeAxisRange.DrawRectangle.Left, m_axisX.m_activeAxisRange.DrawRectangle.Right) + 0.5);
                // Y edges come straight from the Y axis projection of the range, with the same
                // half-pixel rounding.
                float bottom = (float)Math.Floor(m_axisY.ValueToCoordNonDPI(m_dYMin) + 0.5f);
                float top = (float)Math.Floor(m_axisY.ValueToCoordNonDPI(m_dYMax) + 0.5f);
                if (m_axisX.m_bReversed)
                    left += LightningChart.m_fTriangleEdgeInc;
                else
                    right += LightningChart.m_fTriangleEdgeInc;
                if (m_axisY.m_bReversed)
                    top += LightningChart.m_fTriangleEdgeInc;
                else
                    bottom += LightningChart.m_fTriangleEdgeInc;
                // The reversal flags and orientation go into the draw data, so the texture is
                // sampled in the direction that matches the axes and the buffer layout.
                if (drawIndex == 0)
                    m_chart.m_rd.MakeRectangleTextureDrawData(ref m_ddPixelMap0, textureId, left, right, bottom, top, m_axisX.m_bReversed, m_axisY.m_bReversed, swapDimensions);
                else
                    m_chart.m_rd.MakeRectangleTextureDrawData(ref m_ddPixelMap1, textureId, left, right, bottom, top, m_axisX.m_bReversed, m_axisY.m_bReversed, swapDimensions);
            }
            // Only a texture created during this call is disposed here. When the cached id was
            // reused, existingTextureId is non-negative and this is skipped.
            if (0 <= textureId && existingTextureId < 0)
                m_chart.m_rd.DisposeTexture(textureId);
            // Marks this draw index as up to date. drawIndex has to be a valid index into this
            // array, which the range callbacks treat as having entries 0 and 1.
            m_aHasPointsChangedSinceLastDrawdataUpdate[drawIndex] = false;
        }

        /// <summary>
        /// Writes one palette position per cell as an int in row-major order at 4·(row·iSizeX +
        /// column). Values at or below fMinValue become 0, values at or above fMaxValue become the
        /// clipped top, and values in between scale linearly.
        /// </summary>
        private unsafe void FillColorIndices(
            byte[]                      ucByteArray,
            float                       fMinValue,
            float                       fMaxValue,
            float                       fColorScale,
            int                         iSizeX,
            int                         iSizeY)
        {
            // Without a chart the buffer is left as it was.
            if (m_chart == null)
            {
                return;
            }

            // Maps the value range onto 0..fColorScale. For example, min 10, max 20 and scale 1000
            // give a factor of 100, so a value of 12.5 becomes (12.5 − 10)·100 = 250.
            float                       fNormalizationFactor = fColorScale / (fMaxValue - fMinValue);

            if (m_aFastValuesData != null)
            {
                // The code written for values at or above the maximum is the full range times the
                // factor, capped at fColorScale. With the example numbers it is 10·100 = 1000.
                int                     iClippedValue = (int)((fMaxValue - fMinValue) * fNormalizationFactor);
                if (fColorScale < iClippedValue) iClippedValue = (int)fColorScale;

                // In ColumnsRows order each fast array is one column of iSizeY values. It is read
                // top to bottom and scattered to row-major positions.
                if (m_fastDataOrder == IntensityGridValuesDataOrder.ColumnsRows)
                {
                    for (int m = 0; m < iSizeX; m++)
                    {
                        fixed (byte*    b = ucByteArray)
                        {
                            // The column's double array is pinned, and t walks through it one
                            // element at a time, with i as the row.
                            fixed (double*  d = m_aFastValuesData[m])
                            {
                                double*     t = d;
                                for (int i = 0; i < iSizeY; i++)
                                {
                                    float       value = (float)(*(t++));
                                    int         iIndex = 4 * (i * iSizeX + m);
                                    // Boundary values take the clipped codes: exactly fMaxValue
                                    // gives iClippedValue and exactly fMinValue gives 0.
                                    if (fMaxValue <= value)
                                    {
                                        *((int*)(b + iIndex)) = iClippedValue;

                                    }
                                    else if(value <= fMinValue)
                                    {
                                        *((int*)(b + iIndex)) = 0;
                                    }
                                    else
                                    {
                                        value -= fMinValue;
                                        value *= fNormalizationFactor;
                                        if (fColorScale < value) value = fColorScale;      // cutting excessive value for display, although keeping it raw for HitTest

                                        *((int*)(b + iIndex)) = (int)value;
                                    }
                                }
                            }
                        }

                    }
                }
                else
                {
                    // In RowsColumns order each fast array is one row, so its cells go to
                    // consecutive ints from 4·i·iSizeX. With iSizeX 3, row 1 and column 2 land at
                    // 12 + 8 = 20 bytes.
                    for (int i = 0; i < iSizeY; i++)
                    {
                        fixed (byte*    b = ucByteArray)
                        {
                            int         iIndex = 4 * i * iSizeX;
                            fixed (double*  d = m_aFastValuesData[i])
                            {
                                double*     t = d;
                                for (int m = 0; m < iSizeX; m++)
                                {
                                    float       value = (float)(*(t++));
                                    if (fMaxValue <= value)
                                    {
                                        *((int*)(b + iIndex + 4 * m)) = iClippedValue;

                                    }
                                    else if(value <= fMinValue)
                                    {
                                        *((int*)(b + iIndex + 4 * m)) = 0;
                                    }
                                    else
                                    {
                                        value -= fMinValue;
                                        value *= fNormalizationFactor;
                                        if (fColorScale < value) value = fColorScale;      // cutting excessive value for display, although keeping it raw for HitTest

                                        *((int*)(b + iIndex + 4 * m)) = (int)value;
                                    }
                                }
                            }
                        }

                    }
                }
            }
            else
            {
                // Without fast values, m_data[column, row] is clamped into the range first and
                // then scaled. The maximum maps to (max − min)·factor, matching the fast path's
                // clipped code.
                for (int i = 0; i < iSizeX; i++)
                {
                    fixed (byte* b = ucByteArray)
                    {
                        for (int m = 0; m < iSizeY; m++)
                        {
                            float       fValue = (float)m_data[i, m].Value;
                            int         iIndex = 4 * (m * iSizeX + i);
                            if (fValue > fMaxValue)
                            {
                                fValue = fMaxValue;
                            }
                            else if (fValue < fMinValue)
                            {
                                fValue = fMinValue;
                            }

                            float iColor = (fValue - fMinValue) * fNormalizationFactor;
                            if (iColor > fColorScale)
                            {
                                iColor = fColorScale;
                            }
                            *((int*)(b + iIndex)) = (int)iColor;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Geometry is disposed only when disposing is true. The references and the cached texture
        /// id are cleared in every case before the base disposes its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DrawData.DisposeAndNull(ref m_vboIndices);
                DrawData.DisposeAndNull(ref m_vboIndicesSecondary);
            }
            m_vboIndices = null;
            m_vboIndicesSecondary = null;
            m_iLastTexture = -1;

            base.Dispose(disposing);
        }

        #endregion // --- IntensityBaseSeries abstract methods ---

        #endregion // --- public methods ---


        #region --- private methods ---

        
        /// <summary>
        /// Spreads the grid points evenly across the range, with the first and last columns and
        /// rows on the range bounds. With X 0..100 and 5 columns, X becomes 0, 25, 50, 75, 100. A
        /// single column sits at m_dXMin, and null data leaves nothing to do.
        /// </summary>
        internal void UpdateDataPointCoordinates()
        {
            int                         iSizeX = 0;
            int                         iSizeY = 0;
            if (m_data != null)
            {
                iSizeX = m_data.GetLength(0);
                iSizeY = m_data.GetLength(1);

                for (int m = 0; m < iSizeY; m++)
                {
                    for (int i = 0; i < iSizeX; i++)
                    {
                        if (iSizeX > 1)
                        {
                            // The index is multiplied before dividing, so column 3 of 5 over
                            // 0..100 gives 0 + 3·100/4 = 75 with no rounding step.
                            m_data[i, m].X = m_dXMin + i * (m_dXMax - m_dXMin) / (iSizeX - 1);
                        }
                        else
                        {
                            m_data[i, m].X = m_dXMin;
                        }
                        if (iSizeY > 1)
                        {
                            m_data[i, m].Y = m_dYMin + m * (m_dYMax - m_dYMin) / (iSizeY - 1);
                        }
                        else
                        {
                            m_data[i, m].Y = m_dYMin;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Projects the two range corners to screen coordinates and orders each axis's pair, so
        /// reversed axes still give a non-negative width and height. A start of (300, 50) and an
        /// end of (100, 250) become the rectangle (100, 50, 200, 200).
        /// </summary>
        private void UpdateDataArea(float fSizeX, float fSizeY, double minX, double maxX, int viewi)
        {
            if (m_chart == null || m_chart.m_viewXY == null)
            {
                return;
            }

            if ((m_axisX == null) || (m_axisY == null))
                return;

            // Calculate min and max X
            PointFloat                  ptStart = m_chart.m_viewXY.ValueToCoordNonDPI(m_dXMin, m_dYMin, fSizeX, fSizeY, m_axisX, m_axisY);
            PointFloat                  ptEnd   = m_chart.m_viewXY.ValueToCoordNonDPI(m_dXMax, m_dYMax, fSizeX, fSizeY, m_axisX, m_axisY);
            float minTempX = ptStart.X;
            if (ptEnd.X < minTempX) minTempX = ptEnd.X;
            float maxTempX = ptStart.X;
            if (ptEnd.X > maxTempX) maxTempX = ptEnd.X;
            float minTempY = ptStart.Y;
            if (ptEnd.Y < minTempY) minTempY = ptEnd.Y;
            float maxTempY = ptStart.Y;
            if (ptEnd.Y > maxTempY) maxTempY = ptEnd.Y;

            RectangleRD                 rc = new RectangleRD(minTempX, minTempY, maxTempX - minTempX, maxTempY - minTempY);

            // For view 0 the rectangle is appended when the list has fewer than mudcr + 1 entries;
            // otherwise the entry at mudcr is overwritten. A null list, possible only before
            // OnDeserialized runs, skips the update.
            if (viewi == 0)
            {
                if (m_viewRectangles == null)
                    return;

                List<RectangleRD> rcs = m_viewRectangles;

                if (rcs.Count < m_axisX.mudcr + 1)
                {
                    rcs.Add(rc);
                }
                else
                {
                    rcs[m_axisX.mudcr] = rc;
                }
            }
            else
            {
                m_secondaryViewRectangle = rc;
            }
        }

        /// <summary>
        /// Fills m_dCursoredValue and m_colorCursored from the cell chosen by
        /// findNearestSourcePoint. A negative column or row means no cell was picked, and the
        /// previous values stay.
        /// </summary>
        private void UpdatePickedValue()
        {
            if (m_iCursoredCol < 0 || m_iCursoredRow < 0)
            {
                return;
            }


            if (m_bPixelRendering)
            {
                int             i = m_iCursoredCol;
                int             k = m_iCursoredRow;
                // Fast arrays are indexed as outer then inner. In RowsColumns order the outer
                // index is the row, so column and row are swapped before the lookups below.
                if (m_fastDataOrder == IntensityGridValuesDataOrder.RowsColumns)
                {
                    i = m_iCursoredRow;
                    k = m_iCursoredCol;
                }
                // Sources are tried in order. Fast values come first, and in FromSurfacePoints
                // style with fast values present only the colour is read. Then m_data gives both
                // value and colour, and fast colours alone give only a colour.
                if (m_aFastValuesData != null)
                {
                    if (m_fillStyle == IntensityFillStyle.FromSurfacePoints)
                    {
                        if (m_aFastColorsData != null)
                        {
                            m_colorCursored = (ColorRD)m_aFastColorsData[i][k];
                        }
                    }
                    else
                    {
                        m_dCursoredValue = m_aFastValuesData[i][k];
                    }
                }
                else if (m_data != null)
                {
                    m_dCursoredValue = m_data[i, k].Value;
                    m_colorCursored = (ColorRD)m_data[i, k].Color;
                }
                else if (m_aFastColorsData != null)
                {
                    m_colorCursored = (ColorRD)m_aFastColorsData[i][k];
                }
            }
            else
            {
                //
                //   barycentric coordinates at picked position in the triangle
                //
                //   P = l0 * p0 + l1 * p1 + l2 * p2;
                //   l0 + l1 + l2 = 1
                //
                //   x = l0 * x0 + l1 * x1 + l2 * x2;
                //   y = l0 * y0 + l1 * y1 + l2 * y2;
                //
                double                  dDet;
                double                  dL0, dL1, dL2;
                // r0 and r2 are the left and right node columns of the picked cell, r1 and r3 its
                // two node rows. x and y are the cursor's offset inside the cell in screen units,
                // from the fractions stored by findNearestSourcePoint.
                int                     r0 = m_iCursoredCol, r1 = m_iCursoredRow + 1, r2 = m_iCursoredCol + 1, r3 = m_iCursoredRow;
                float                   fXLambda = m_fCursoredCellWidth;
                float                   fYLambda = m_fCursoredCellHeight;
                float                   x = m_fCursoredCellWidth * m_fColorInterpolationOffsetX;
                float                   y = m_fCursoredCellHeight * m_fColorInterpolationOffsetY;
                                           
                // The diagonal that splits the cell into two triangles depends on whether exactly
                // one axis is reversed. Two reversed axes keep the same split as none.
                bool                    bColumnsRows = (m_axisX.m_bReversed ^ m_axisY.m_bReversed);
                // A reversed X axis swaps the node columns and mirrors the offset: a fraction of
                // 0.25 becomes 0.75 of the cell width.
                if (m_axisX.m_bReversed)
                {
                    r0 = m_iCursoredCol + 1;
                    r2 = m_iCursoredCol;
                    x = m_fCursoredCellWidth * (1 - m_fColorInterpolationOffsetX);
                }
                if (m_axisY.m_bReversed)
                {
                    r1 = m_iCursoredRow;
                    r3 = m_iCursoredRow + 1;
                    y = m_fCursoredCellHeight * (1 - m_fColorInterpolationOffsetY);
                }
                // Clamping keeps the +1 neighbours inside the grid when the cursor is in the last
                // column or row. The triangle then collapses onto the edge nodes.
                if (m_iSizeX <= r0) r0 = m_iSizeX - 1;
                if (m_iSizeY <= r1) r1 = m_iSizeY - 1;
                if (m_iSizeX <= r2) r2 = m_iSizeX - 1;
                if (m_iSizeY <= r3) r3 = m_iSizeY - 1;

                int             iX0 = -1, iY0 = -1, iX1 = -1, iY1 = -1, iX2 = -1, iY2 = -1;
                if (bColumnsRows)
                {
                    // Worked example with width 10, height 10, x 2 and y 3: dDet is 100, dL0 is
                    // 0.2, dL1 is (−20 + 30)/100 = 0.1 and dL2 is 0.7. All are non-negative, so
                    // the first triangle holds the point.
                    dDet = (fYLambda - 0) * (fXLambda - 0);
                    dL0 = (fYLambda - 0) * (x - 0) / dDet;
                    dL1 = ((0 - fYLambda) * (x - 0) + (fXLambda - 0) * (y - 0)) / dDet;
                    dL2 = 1 - dL0 - dL1;

                    if ((0 <= dL0) && (0 <= dL1) && (0 <= dL2))
                    {
                        iX0 = r2;
                        iY0 = r1;
                        iX1 = r0;
                        iY1 = r1;
                        iX2 = r0;
                        iY2 = r3;
                    }
                    else
                    {
                        // Negative weights mean the point lies in the other half of the cell, so
                        // the weights are recomputed for the triangle on the opposite side of the
                        // diagonal.
                        dDet = (fXLambda - 0) * (fYLambda - 0);
                        dL0 = (fXLambda - 0) * (y - 0) / dDet;
                        dL1 = (0 - fYLambda) * (x - fXLambda) / dDet;
                        dL2 = 1 - dL0 - dL1;

                        iX0 = r2;
                        iY0 = r1;
                        iX1 = r0;
                        iY1 = r3;
                        iX2 = r2;
                        iY2 = r3;
                    }
                }
                else
                {
                    // Worked example with width 10, height 10, x 2 and y 3: dL0 is 30/100 = 0.3,
                    // dL1 is (80 − 30)/100 = 0.5 and dL2 is 0.2. The point lies in the triangle at
                    // nodes (r0,r1), (r0,r3) and (r2,r3).
                    dDet = (fXLambda) * (fYLambda);
                    dL0 = (fXLambda - 0) * (y - 0) / dDet;
                    dL1 = ((0 - fYLambda) * (x - fXLambda) + (0 - fXLambda) * (y - 0)) / dDet;
                    dL2 = 1 - dL0 - dL1;
                    if ((0 <= dL0) && (0 <= dL1) && (0 <= dL2))
                    {
                        iX0 = r0;
                        iY0 = r1;
                        iX1 = r0;
                        iY1 = r3;
                        iX2 = r2;
                        iY2 = r3;
                    }
                    else
                    {
                        dL0 = ((fYLambda - 0) * (x - fXLambda) + (fXLambda - 0) * (y - 0)) / dDet;
                        dL1 = (0 - fYLambda) * (x - fXLambda) / dDet;
                        dL2 = 1 - dL0 - dL1;

                        iX0 = r2;
                        iY0 = r1;
                        iX1 = r0;
                        iY1 = r1;
                        iX2 = r2;
                        iY2 = r3;
                    }
                }
                // dL2 is defined as 1 − dL0 − dL1, so the three weights always sum to 1. The
                // result is a blend of the triangle's corner values.
                m_dCursoredValue = dL0 * m_data[iX0, iY0].Value + dL1 * m_data[iX1, iY1].Value + dL2 * m_data[iX2, iY2].Value;
                // The colour is blended with the same weights as the value, so both describe the
                // same point.
                m_colorCursored = dL0 * (ColorRD)m_data[iX0, iY0].Color + dL1 * (ColorRD)m_data[iX1, iY1].Color + dL2 * (ColorRD)m_data[iX2, iY2].Color;
            }
        }
        #endregion // --- private methods ---

        #region --- IDataCursor Members ---

        /// <summary>
        /// Finds the picked cell and position for the data cursor, storing the cell, cell size and
        /// in-cell fractions in fields for UpdatePickedValue. Every early exit returns a NaN point
        /// with a NaN screen point.
        /// </summary>
        PointDouble2D IDataCursor<PointDouble2D>.findNearestSourcePoint(PointFloat ptCursor, DataCursor.DataCursor dataCursor, out PointFloat ptScreen, out float distScreen)
        {
            distScreen = float.MaxValue;
            PointFloat  ptScreenMark = new PointFloat(float.NaN, float.NaN);

            PointDouble2D   ptResult = new PointDouble2D(double.NaN, double.NaN);
            ptScreen = ptScreenMark;

            // The mesh path reads m_renderingPoints, so it cannot pick without them. The pixel
            // path works from the range fields instead.
            if ((m_renderingPoints == null)  &&  !m_bPixelRendering)
            {
                return ptResult;
            }

            ClipArea                    clip;
            if (IsClipAreaOverlapping(ptCursor, out clip))
            {
                return ptResult;
            }

            // A negative index from muddq means the cursor X lies in no view segment.
            int             iViewIndex = m_axisX.muddq(ptCursor.X);
            if (iViewIndex < 0)
                return ptResult;

            global::tasqq        viewPart;
            if (!muaok(ptCursor.X, iViewIndex, out viewPart))
                return ptResult;

            // ptCursor is passed by reference and can be changed before the cell lookup below.
            GetGrapAreaAndLimitPosOnYStackSegmentIfNecessary(viewPart, ref ptCursor);

            RectangleRD     rc = viewPart.DrawRectangle;

            int         iSizeX = m_iSizeX;
            int         iSizeY = m_iSizeY;
            bool            revX = m_axisX.m_bReversed;
            bool            revY = m_axisY.m_bReversed;
            // This flag is the inverse of snapping. It is set before any cell lookup, so even a
            // later early return leaves it updated.
            m_bColorInterpolation = !dataCursor.m_bSnapToNearestDataPoint;

            if (m_bPixelRendering)
            {
                // Find the data point
                float                   left = m_axisX.mtyav(m_dXMin, false, viewPart);
                // Screen edges of the whole data range in this view part, used as the outer bounds
                // of the texture.
                float                   right = m_axisX.mtyav(m_dXMax, false, viewPart);
                float                   bottom = m_axisY.ValueToCoordNonDPI(m_dYMin);
                float                   top = m_axisY.ValueToCoordNonDPI(m_dYMax);

                // no chance for hits behind the picture
                if ((left <= rc.X && right <= rc.X) || (rc.Right <= left && rc.Right <= right))
                {
                    return ptResult;
                }
                if ((bottom <= rc.Y && top <= rc.Y) || (rc.Bottom <= bottom && rc.Bottom <= top))
                {
                    return ptResult;
                }
                // For the second view the X edges are moved by the chart area height, subtracted
                // normally and added when X is reversed.
                if (iViewIndex == 1)
                {
                    float               shift = m_chart.GetChartAreaHeight;
                    if (revX)
                    {
                        left += shift;
                        right += shift;
                    }
                    else
                    {
                        left -= shift;
                        right -= shift;
                    }
                }

                // With X reversed, left is the larger coordinate. For example, left 400, right 100
                // and 30 columns give width 10. Cursor 255 gives (145·30/300) = 14.5, truncated to
                // column 14, with centre 400 − 140 − 5 = 255.
                if (revX)
                {
                    m_fCursoredCellWidth = (left - right) / m_iSizeX;
                    m_iCursoredCol = (int)((left - ptCursor.X) * iSizeX / (left - right));
                    if (iSizeX <= m_iCursoredCol) m_iCursoredCol = iSizeX - 1;
                    if (m_iCursoredCol < 0) m_iCursoredCol = 0;

                    ptScreen.X = left - m_fCursoredCellWidth * m_iCursoredCol - m_fCursoredCellWidth / 2;
                }
                else
                {
                    // For example, left 100, right 400 and 30 columns give width 10. Cursor 255
                    // gives 155·30/300 = 15.5, truncated to column 15, with centre 100 + 150 + 5 =
                    // 255.
                    m_fCursoredCellWidth = (right - left) / m_iSizeX;
                    m_iCursoredCol = (int)((ptCursor.X - left) * iSizeX / (right - left));
                    if (iSizeX <= m_iCursoredCol) m_iCursoredCol = iSizeX - 1;
                    if (m_iCursoredCol < 0) m_iCursoredCol = 0;

                    ptScreen.X = left + m_fCursoredCellWidth * m_iCursoredCol + m_fCursoredCellWidth / 2;
                }

                if (revY)
                {
                    m_fCursoredCellHeight = (top - bottom) / m_iSizeY;
                    m_iCursoredRow = (int)((ptCursor.Y - bottom) * iSizeY / (top - bottom));
                    if (iSizeY <= m_iCursoredRow) m_iCursoredRow = iSizeY - 1;
                    if (m_iCursoredRow < 0) m_iCursoredRow = 0;

                    ptScreen.Y = bottom + m_fCursoredCellHeight * m_iCursoredRow + m_fCursoredCellHeight / 2;
                }
                else
                {
                    // Screen Y grows downward, so rows count up from the bottom edge. With bottom
                    // 300, top 100 and 20 rows, cursor 155 gives 145·20/200 = 14.5, so row 14,
                    // with centre 300 − 140 − 5 = 155.
                    m_fCursoredCellHeight = (bottom - top) / m_iSizeY;
                    m_iCursoredRow = (int)((bottom - ptCursor.Y) * iSizeY / (bottom - top));
                    if (iSizeY <= m_iCursoredRow) m_iCursoredRow = iSizeY - 1;
                    if (m_iCursoredRow < 0) m_iCursoredRow = 0;

                    ptScreen.Y = bottom - m_fCursoredCellHeight * m_iCursoredRow - m_fCursoredCellHeight / 2;
                }

                if (m_iCursoredCol == iSizeX)
                {
                    ptScreen.X -= m_fCursoredCellWidth;
                }
                if (m_iCursoredRow == iSizeY)
                {
                    ptScreen.Y += m_fCursoredCellHeight;
                }

                // The result is the cell centre converted back to axis values. X goes through an
                // int cast, so its fraction of a pixel is dropped.
                if(dataCursor.m_bSnapToNearestDataPoint)
                {
                    double x;

                    m_axisX.CoordToValue((int)ptScreen.X,  out x, false);
                    ptResult.X = x;
                    m_axisY.CoordToValue(ptScreen.Y, out x);
                    ptResult.Y = x;
                }
                else
                {
                    double x;
                    m_axisX.CoordToValue((int)ptScreen.X, out x, false);
                    ptResult.X = x;
                    m_axisY.CoordToValue(ptScreen.Y, out x);
                    ptResult.Y = x;
                }
            }
            else
            {
                //
                // visible part of the surface
                //
                float                   left = revX ? m_renderingPoints[iSizeX - 1][0].X : m_renderingPoints[0][0].X;
                float                   right = revX ? m_renderingPoints[0][0].X : m_renderingPoints[iSizeX - 1][0].X;
                float                   bottom = revY ? m_renderingPoints[0][0].Y : m_renderingPoints[0][iSizeY - 1].Y;
                float                   top = revY ? m_renderingPoints[0][iSizeY - 1].Y : m_renderingPoints[0][0].Y;

                // no chance for hits behind the picture
                if ((left <= rc.X && right <= rc.X) || (rc.Right <= left && rc.Right <= right))
                {
                    return ptResult;
                }
                if ((bottom <= rc.Y && top <= rc.Y) || (rc.Bottom <= bottom && rc.Bottom <= top))
                {
                    return ptResult;
                }
                // Points sit on grid nodes, so there are iSizeX − 1 intervals. With left 100,
                // right 400 and 31 columns, cursor 255 gives 155·30/300 = 15.5, so node 15.
                m_iCursoredCol = revX ? (int)((right - ptCursor.X) * (iSizeX - 1) / (right - left)) : (int)((ptCursor.X - left) * (iSizeX - 1) / (right - left));
                m_iCursoredRow = revY ? (int)((ptCursor.Y - bottom) * (iSizeY - 1) / (top - bottom)) : (int)((top - ptCursor.Y) * (iSizeY - 1) / (top - bottom));

                if (m_iCursoredCol < 0) m_iCursoredCol = 0;
                if (m_iCursoredRow < 0) m_iCursoredRow = 0;
                if (iSizeX <= m_iCursoredCol) m_iCursoredCol = iSizeX - 1;
                if (iSizeY <= m_iCursoredRow) m_iCursoredRow = iSizeY - 1;

                // Node spacing in screen units, used for both the snapped node position and the
                // in-cell fractions.
                m_fCursoredCellWidth = (right - left) / (m_iSizeX - 1);
                m_fCursoredCellHeight = (top - bottom) / (m_iSizeY - 1);

                double                  x, y;
                if (revX)
                {
                    // The chosen node's screen position is turned into axis values and projected
                    // back, so ptScreen snaps to the node.
                    m_axisX.CoordToValue((int)(right - m_iCursoredCol * m_fCursoredCellWidth), out x, false);
                }
                else
                {
                    m_axisX.CoordToValue((int)(m_iCursoredCol * m_fCursoredCellWidth + left), out x, false);
                }
                if (revY)
                {
                    m_axisY.CoordToValue(bottom + m_iCursoredRow * m_fCursoredCellHeight, out y);
                }
                else
                {
                    m_axisY.CoordToValue(top - m_iCursoredRow * m_fCursoredCellHeight, out y);
                }

                ptScreen.X = m_axisX.mtyav(x, false, null);
                ptScreen.Y = m_axisY.ValueToCoordNonDPI(y);

                if(dataCursor.m_bSnapToNearestDataPoint)
                {
                    m_axisX.CoordToValue((int)ptScreen.X,  out x, false);
                    ptResult.X = x;
                    m_axisY.CoordToValue(ptScreen.Y, out x);
                    ptResult.Y = x;
                }
                else
                {
                    if (revX)
                    {
                        // The fraction of the cell the cursor has passed. With left 100, width 10
                        // and cursor 255, 155 % 10 = 5 gives 0.5.
                        m_fColorInterpolationOffsetX = ((right - ptCursor.X) % m_fCursoredCellWidth) / m_fCursoredCellWidth;
                    }
                    else
                    {
                        m_fColorInterpolationOffsetX = ((ptCursor.X - left) % m_fCursoredCellWidth) / m_fCursoredCellWidth;
                    }
                    if (revY)
                    {
                        m_fColorInterpolationOffsetY = ((ptCursor.Y - bottom) % m_fCursoredCellHeight) / m_fCursoredCellHeight;
                    }
                    else
                    {
                        m_fColorInterpolationOffsetY = ((top - ptCursor.Y) % m_fCursoredCellHeight) / m_fCursoredCellHeight;
                    }

                    // Now the picked point. 
                    float xx = ptCursor.X;
                    float yy = ptCursor.Y;
                    if (ptCursor.X < left) xx = left;
                    if (ptCursor.Y < bottom) yy = bottom;
                    if (right < ptCursor.X) xx = right;
                    if (top < ptCursor.Y) yy = top;

                    ptScreen.X = xx;
                    ptScreen.Y = yy;

                    m_axisX.CoordToValue((int)ptScreen.X, out x, false);
                    ptResult.X = x;
                    m_axisY.CoordToValue(ptScreen.Y, out x);
                    ptResult.Y = x;
                }
            }

            // Runs for both modes with the cell just found, so the picked value and colour match
            // the returned point.
            UpdatePickedValue();

            return ptResult;
        }

        #endregion // --- IDataCursornMembers ---


        #region --- dependency property handler ---

        /// <summary>
        /// The equality check makes a repeat of an already stored value, such as one written first
        /// by SetRangesXY, do nothing. With data present, both views' change flags are set and a
        /// reconstruct is requested. A refresh follows whether or not data exists.
        /// </summary>
        internal static void OnRangeMaxXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntensityGridSeries intensitySeries = (IntensityGridSeries)d;

            double newValue = (double)e.NewValue;

            if (intensitySeries.m_dXMax == newValue)
            {
                return;
            }

            intensitySeries.m_dXMax = newValue;
            if (intensitySeries.m_data != null)
            {
                if (intensitySeries.m_bPixelRendering == false)
                {
                    intensitySeries.UpdateDataPointCoordinates();
                }
                intensitySeries.m_aHasPointsChangedSinceLastDrawdataUpdate[0] = true;
                intensitySeries.m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
                intensitySeries.InvalidateChart((uint)(WhyNotValidEvents.MustReconstruct | WhyNotValidEvents.ValuesChanged), null);
            }
            // This refresh is requested even with no data, so the chart redraws after a range
            // change on an empty series.
            intensitySeries.InvalidateChart((uint)WhyNotValidEvents.Refresh, null);
        }

        internal static void OnRangeMinXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntensityGridSeries intensitySeries = (IntensityGridSeries)d;

            double newValue = (double)e.NewValue;

            if (intensitySeries.m_dXMin == newValue)
            {
                return;
            }

            intensitySeries.m_dXMin = newValue;
            if (intensitySeries.m_data != null)
            {
                if (intensitySeries.m_bPixelRendering == false)
                {
                    intensitySeries.UpdateDataPointCoordinates();
                }
                intensitySeries.m_aHasPointsChangedSinceLastDrawdataUpdate[0] = true;
                intensitySeries.m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
                intensitySeries.InvalidateChart((uint)(WhyNotValidEvents.MustReconstruct | WhyNotValidEvents.ValuesChanged), null);
            }
            intensitySeries.InvalidateChart((uint)WhyNotValidEvents.Refresh, null);
        }

        /// <summary>
        /// Same flow as the X callbacks, except that the per-view change flags are not set here.
        /// </summary>
        internal static void OnRangeMaxYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntensityGridSeries intensitySeries = (IntensityGridSeries)d;

            double newValue = (double)e.NewValue;

            if (intensitySeries.m_dYMax == newValue)
            {
                return;
            }

            intensitySeries.m_dYMax = newValue;
            if (intensitySeries.m_data != null)
            {
                if (intensitySeries.m_bPixelRendering == false)
                {
                    intensitySeries.UpdateDataPointCoordinates();
                }
                intensitySeries.InvalidateChart((uint)(WhyNotValidEvents.MustReconstruct | WhyNotValidEvents.ValuesChanged), null);
            }
            intensitySeries.InvalidateChart((uint)WhyNotValidEvents.Refresh, null);
        }

        internal static void OnRangeMinYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntensityGridSeries intensitySeries = (IntensityGridSeries)d;

            double newValue = (double)e.NewValue;

            if (intensitySeries.m_dYMin == newValue)
            {
                return;
            }

            intensitySeries.m_dYMin = newValue;
            if (intensitySeries.m_data != null)
            {
                if (intensitySeries.m_bPixelRendering == false)
                {
                    intensitySeries.UpdateDataPointCoordinates();
                }
                intensitySeries.InvalidateChart((uint)(WhyNotValidEvents.MustReconstruct | WhyNotValidEvents.ValuesChanged), null);
            }
            intensitySeries.InvalidateChart((uint)WhyNotValidEvents.Refresh, null);
        }

        /// <summary>
        /// Sets m_bPixelDDNeedUpdate so anclb rebuilds the texture, and m_bPixelRenderingChanged so
        /// the mesh path refreshes coordinates. A single reconstruct request covers both.
        /// </summary>
        internal static void OnPixelRenderingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntensityGridSeries intensitySeries = (IntensityGridSeries)d;

            bool newValue = (bool) e.NewValue;

            if (intensitySeries.m_bPixelRendering == newValue)
            {
                return;
            }

            intensitySeries.m_bPixelDDNeedUpdate = true;
            intensitySeries.m_bPixelRendering = newValue;
            intensitySeries.m_bPixelRenderingChanged = true;
            intensitySeries.InvalidateChart((uint)(WhyNotValidEvents.MustReconstruct | WhyNotValidEvents.ValuesChanged), null);
        }

        #endregion // --- dependency property handler ---


        #region --- properties ---

        /// <summary>
        /// Gets or sets maximum X range value. This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Gets or sets maximum X range value. This is a dependency property.")]
        [DefaultValue(typeof(double), "100")]
        public double RangeMaxX
        {
            // Setting goes through OnRangeMaxXChanged, which copies the value into m_dXMax and
            // invalidates the chart.
            set { this.SetValue(RangeMaxXProperty, value); }
            get { return (double)(this.GetValue(RangeMaxXProperty)); }
        }

        /// <summary>
        /// Gets or sets minimum X range value. This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Gets or sets minimum X range value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double RangeMinX
        {
            set { this.SetValue(RangeMinXProperty, value); }
            get { return (double)(this.GetValue(RangeMinXProperty)); }
        }

        /// <summary>
        /// Gets or sets maximum Y range value. This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Gets or sets maximum Y range value. This is a dependency property.")]
        [DefaultValue(typeof(double), "100")]
        public double RangeMaxY
        {
            set { this.SetValue(RangeMaxYProperty, value); }
            get { return (double)(this.GetValue(RangeMaxYProperty)); }
        }

        /// <summary>
        /// Gets or sets minimum Y range value. This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Gets or sets minimum Y range value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double RangeMinY
        {
            set { this.SetValue(RangeMinYProperty, value); }
            get { return (double)(this.GetValue(RangeMinYProperty)); }
        }

        /// <summary>
        /// Gets or sets if render as non-interpolated bitmap, data point in the middle of each cell. This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Gets or sets if render as non-interpolated bitmap, data point in the middle of each cell. This is a dependency property.")]
        [DefaultValue(false)]
        public bool PixelRendering
        {
            // Setting goes through OnPixelRenderingChanged, which switches the draw path at the
            // next rebuild.
            set { this.SetValue(PixelRenderingProperty, value); }
            get { return (bool)(this.GetValue(PixelRenderingProperty)); }
        }
        #endregion // --- properties ---

        #endregion // --- public methods ---

        #region --- dependency properties ---

        /// <summary>
        /// Defines the RangeMaxX property.
        /// </summary>
        public static readonly DependencyProperty RangeMaxXProperty = DependencyProperty.Register
        (
            "RangeMaxX",
            typeof(double),
            typeof(IntensityGridSeries),
            new PropertyMetadata(
                100.0,
                new PropertyChangedCallback(OnRangeMaxXChanged),
                null
            )
        );

        /// <summary>
        /// Defines the RangeMinX property.
        /// </summary>
        public static readonly DependencyProperty RangeMinXProperty = DependencyProperty.Register
        (
            "RangeMinX",
            typeof(double),
            typeof(IntensityGridSeries),
            new PropertyMetadata(
                0.0,
                new PropertyChangedCallback(OnRangeMinXChanged),
                null
            )
        );

        /// <summary>
        /// Defines the RangeMaxY property.
        /// </summary>
        public static readonly DependencyProperty RangeMaxYProperty = DependencyProperty.Register
        (
            "RangeMaxY",
            typeof(double),
            typeof(IntensityGridSeries),
            new PropertyMetadata(
                100.0,
                new PropertyChangedCallback(OnRangeMaxYChanged),
                null
            )
        );

        /// <summary>
        /// Defines the RangeMinY property.
        /// </summary>
        public static readonly DependencyProperty RangeMinYProperty = DependencyProperty.Register
        (
            "RangeMinY",
            typeof(double),
            typeof(IntensityGridSeries),
            new PropertyMetadata(
                0.0,
                new PropertyChangedCallback(OnRangeMinYChanged),
                null
            )
        );

        /// <summary>
        /// Defines the PixelRendering property.
        /// </summary>
        public static readonly DependencyProperty PixelRenderingProperty = DependencyProperty.Register
        (
            "PixelRendering",
            typeof(bool),
            typeof(IntensityGridSeries),
            new PropertyMetadata(
		        false,
                new PropertyChangedCallback(OnPixelRenderingChanged),
                null
            )
        );
        #endregion // --- dependency properties ---

        #region --- Freezable implementation ---

        /// <summary>
        /// Freezable cloning creates the copy through this method before copying property values.
        /// The parameterless constructor therefore runs Construct, and the title defaults are in
        /// place first.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new IntensityGridSeries();
        }

        #endregion // --- Freezable implementation ---
    }
}
