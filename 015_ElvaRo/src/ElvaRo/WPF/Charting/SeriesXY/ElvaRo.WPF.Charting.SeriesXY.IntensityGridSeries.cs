/*
 * Draws an intensity grid over the rectangle given by m_dXMin..m_dXMax and m_dYMin..m_dYMax, in
 * one of two modes chosen by PixelRendering. In pixel mode, rbnmd fills a buffer of one 32-bit int
 * per cell. The values come from colour arrays, from palette-scaled values or from a single tone.
 * It then uploads the buffer as a texture and builds a rectangle draw item. Otherwise rbnmf
 * spreads node X and Y over the ranges and the base series draws. rbmkd is the draw entry for both
 * modes and records screen bounds per draw index. The data-cursor method maps a mouse point to a
 * cell and stores column, row, cell size and in-cell fractions, which UpdateCursorValue then reads
 * to get the value and colour there.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.DataCursor;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using ElvaRo.WPF.Charting.Primitives;

namespace ElvaRo.WPF.Charting.SeriesXY
{
    /// <summary>
    /// Fields marked NonSerialized below are not restored by serialization; OnDeserialized
    /// re-creates only the bounds list, the one of them with an initializer.
    /// </summary>
    [Serializable]
    [Description("Intensity grid series.")]
    public class IntensityGridSeries : IntensitySeriesBase, IDataCursor<PointDouble2D>
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal float rbnnv;
        internal float rbnnw;

        // Fields that this class reads and writes and that none of its files declared.
        internal float m_fCursoredCellWidth;
        /// <summary>
        /// Both cursored cell sizes are in screen pixels: one cell in pixel mode, the spacing
        /// between two grid nodes in interpolated mode.
        /// </summary>
        internal float m_fCursoredCellHeight;
        /// <summary>
        /// Set by PixelRendering when the mode changes; rbnmd rebuilds the texture while it is set
        /// and clears it.
        /// </summary>
        internal bool rbnoz;
        /// <summary>
        /// Id of the texture last built by rbnmd, or -1 when none is cached.
        /// </summary>
        internal int m_iLastTexture;
        /// <summary>
        /// Orientation of the cached texture: true when its buffer is column-major and it was sized
        /// sizeY by sizeX.
        /// </summary>
        internal bool rbnpb;

        [NonSerialized]
        internal bool rbnlt;
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData rbnlu;
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData rbnlv;
        [NonSerialized]
        internal global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi rbnlw;
        [NonSerialized]
        internal global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi rbnlx;
        [NonSerialized]
        internal float m_fPixelMapMinValue;
        [NonSerialized]
        internal float m_fPixelMapMaxValue;
        [NonSerialized]
        private byte[] m_aPixels;
        [NonSerialized]
        internal RectangleRD rbnmc;
        [NonSerialized]
        internal System.Collections.Generic.List<RectangleRD> rbnmb = new System.Collections.Generic.List<RectangleRD>();
        /// <summary>
        /// Ranges default to 0..100 on both axes. In interpolated mode rbnmf spreads node
        /// coordinates across them, and in pixel mode they give the texture rectangle edges.
        /// </summary>
        internal double m_dXMin;
        internal double m_dXMax = 100.0;
        internal double m_dYMin;
        internal double m_dYMax = 100.0;
        internal bool m_bPixelRendering;

        /// <summary>
        /// Runs Construct only, leaving owner and axes unset.
        /// </summary>
        public IntensityGridSeries()
        {
            Construct();
        }

        public IntensityGridSeries(Views.ViewXY.ViewXY owner, AxisX axisX, AxisY axisY)
            : base(owner)
        {
            // Axes and parent are in place before Construct runs.
            m_axisY = axisY;
            m_axisX = axisX;
            SetNewParent(owner);
            Construct();
        }

        protected override void Construct()
        {
            base.Construct();
            // The default title text is assigned after base.Construct, so it replaces whatever the
            // base set.
            m_title.m_strTitleText = tawgm.rbqwg(46704);
        }

        internal override void FreeDrawData(bool freeAll = false)
        {
            // Releases both draw slots and resets m_iLastTexture so the next pixel draw builds a new
            // texture.
            if (freeAll)
            {
                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rbnlu);
                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rbnlv);
                if (rbnlw != null)
                    rbnlw.Dispose();
                if (rbnlw != null)
                    rbnlw.Dispose();
                if (rbnlx != null)
                    rbnlx.Dispose();
                m_iLastTexture = -1;
            }
            base.FreeDrawData(freeAll);
        }

        /// <summary>
        /// Removes a disposed series from the view's intensity grid series list; a live series, or
        /// one without the full parent chain, is left as it is. The node is cast, so it must be an
        /// IntensityGridSeries.
        /// </summary>
        internal override void rbriy(ChartNode node)
        {
            if (IsDisposed && m_Parent != null && m_Parent.Chart != null && m_Parent.Chart.m_viewXY.m_listIntensityGridSeries != null)
                m_Parent.Chart.m_viewXY.m_listIntensityGridSeries.Remove((IntensityGridSeries)node);
        }

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Field initializers do not run on deserialization, so this list would be null;
            // UpdateBounds skips storing index-0 bounds while it is.
            rbnmb = new System.Collections.Generic.List<RectangleRD>();
        }

        /// <summary>
        /// Each pair is put in ascending order before storing: minX 10 with maxX 2 stores 2 and 10.
        /// In interpolated mode node coordinates follow at once; in pixel mode the texture
        /// rectangle picks up the new ranges on the next draw.
        /// </summary>
        public void SetRangesXY(double minX, double maxX, double minY, double maxY)
        {
            if (minX > maxX)
            {
                double temp = maxX;
                maxX = minX;
                minX = temp;
            }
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
            if (!m_bPixelRendering)
                rbnmf();
            OnPropertyChanged(this, this, 32U, "");
        }

        /// <summary>
        /// Ranges come from the stored fields whatever the data; value extremes are scanned from
        /// m_data only. Without m_data the result is false with both values 0. A grid with no cells
        /// returns true with minValue double.MaxValue and maxValue double.MinValue, since the scan
        /// loop never runs.
        /// </summary>
        public override bool GetMinimumsAndMaximums(out double minX, out double maxX, out double minY, out double maxY, out double minValue, out double maxValue)
        {
            minX = m_dXMin;
            maxX = m_dXMax;
            minY = m_dYMin;
            maxY = m_dYMax;
            minValue = 0.0;
            maxValue = 0.0;
            if (m_data == null)
                return false;
            int columns = m_data.GetLength(0);
            int rows = m_data.GetLength(1);
            minValue = double.MaxValue;
            maxValue = double.MinValue;
            for (int x = 0; x < columns; ++x)
            {
                for (int y = 0; y < rows; ++y)
                {
                    IntensityPoint intensityPoint = m_data[x, y];
                    if (intensityPoint.Value > maxValue)
                        maxValue = intensityPoint.Value;
                    if (intensityPoint.Value < minValue)
                        minValue = intensityPoint.Value;
                }
            }
            return true;
        }

        /// <summary>
        /// Pixel mode goes to rbnmd, which keeps its texture between draws. Interpolated mode drops
        /// the draw data for this draw index and the cached texture id, recomputes node positions
        /// if PixelRendering was just assigned, then lets the base class draw. Bounds are recorded
        /// in both modes, and rbnlt is cleared last so one assignment triggers one recompute.
        /// </summary>
        internal override void rbmkd(double positionX, double positionY, int drawIndex, float offsetX, float offsetY)
        {
            if (m_bPixelRendering)
            {
                rbnmd(positionX, positionY, drawIndex, offsetX, offsetY);
            }
            else
            {
                m_iLastTexture = -1;
                if (drawIndex == 0)
                    global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rbnlu);
                else
                    global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rbnlv);
                if (rbnlt)
                    rbnmf();
                base.rbmkd(positionX, positionY, drawIndex, offsetX, offsetY);
            }
            UpdateBounds(offsetX, offsetY, positionX, positionY, drawIndex);
            rbnlt = false;
        }

        protected override void Dispose(bool disposing)
        {
            // The slots are released only when disposing, but the references are cleared on both
            // paths, and m_iLastTexture is reset so any texture id is treated as gone.
            if (disposing)
            {
                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rbnlu);
                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rbnlv);
            }
            rbnlu = null;
            rbnlv = null;
            m_iLastTexture = -1;
            base.Dispose(disposing);
        }

        internal unsafe void rbnmd(double positionX, double positionY, int drawIndex, float offsetX, float offsetY)
        {
            // Nothing is drawn when there is no data source at all, when any supplied source has
            // no cells, or when the chart, renderer or XY view is missing.
            if (m_data == null && m_aFastValuesData == null && m_aFastColorsData == null || m_data != null && m_data.Length == 0 || (m_aFastValuesData != null && m_aFastValuesData.Length == 0 || m_aFastColorsData != null && m_aFastColorsData.Length == 0) || (m_Chart == null || m_Chart.m_rd == null || m_Chart.m_viewXY == null))
                return;
            // textureId and swapDimensions start from the cached id and orientation, so a draw
            // without rebuild reuses both; existingTextureId then equals the cached id, which
            // keeps the final dispose step from running.
            int textureId = m_iLastTexture;
            bool swapDimensions = rbnpb;
            int existingTextureId = textureId;
            // The texture is rebuilt only when rbnoz is set or no texture id is cached yet.
            // FreeDrawData, Dispose and interpolated drawing all reset m_iLastTexture to -1 to force a
            // rebuild.
            if (rbnoz || textureId < 0)
            {
                rbnoz = false;
                int sizeX = m_iSizeX;
                int sizeY = m_iSizeY;
                // Example: sizeX 3 and sizeY 2 give 24 bytes, one 32-bit ARGB int per cell.
                int byteCount = 4 * sizeY * sizeX;
                if (m_aPixels == null || m_aPixels.Length != byteCount)
                    m_aPixels = new byte[byteCount];
                // Three fill styles: colours given per cell, palette-scaled values, or one tone
                // for every cell.
                if (m_fillStyle == IntensityFillStyle.FromSurfacePoints)
                {
                    if (m_aFastColorsData != null)
                    {
                        if (rbnow == IntensityGridValuesDataOrder.ColumnsRows)
                        {
                            // In ColumnsRows order each m_aFastColorsData[column] is copied whole into one
                            // contiguous block at byte 4·sizeY·column. The buffer is then
                            // column-major, so the texture is sized sizeY by sizeX and
                            // swapDimensions is set.
                            Parallel.For(0, sizeX, global::ElvaRo.LCMultiThreading.Options, column =>
                            {
                                // The buffer is pinned inside each iteration and each iteration
                                // writes its own block, so parallel iterations never overlap; with
                                // sizeY 2, column 1 starts at byte 8.
                                fixed (byte* pixelPtr = m_aPixels)
                                    Marshal.Copy(m_aFastColorsData[column], 0, new IntPtr(pixelPtr + 4 * (sizeY * column)), sizeY);
                            });
                            swapDimensions = true;
                        }
                        else
                        {
                            // RowsColumns order copies the array for each row to byte 4·sizeX·row,
                            // giving a row-major buffer sized sizeX by sizeY.
                            Parallel.For(0, sizeY, global::ElvaRo.LCMultiThreading.Options, row =>
                            {
                                fixed (byte* pixelPtr = m_aPixels)
                                    Marshal.Copy(m_aFastColorsData[row], 0, new IntPtr(pixelPtr + 4 * (sizeX * row)), sizeX);
                            });
                            swapDimensions = false;
                        }
                    }
                    else
                    {
                        // Without colour arrays, each m_data cell colour is converted to an ARGB
                        // int and written row-major at 4·(row·sizeX + column); with sizeX 3,
                        // column 2 of row 1 lands at byte 20.
                        Parallel.For(0, sizeX, global::ElvaRo.LCMultiThreading.Options, column =>
                        {
                            fixed (byte* pixelPtr = m_aPixels)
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
                    // The first and last palette step maximums bound the value range that
                    // FillPalettedPixels maps onto ints from 0 to maxColorValue.
                    m_fPixelMapMinValue = (float)m_palette.rblhf[0].m_dMaxValue;
                    m_fPixelMapMaxValue = (float)m_palette.rblhf[m_palette.rblhf.Count - 1].m_dMaxValue;
                    float maxColorValue = 16777215f;
                    FillPalettedPixels(m_aPixels, m_fPixelMapMinValue, m_fPixelMapMaxValue, maxColorValue, sizeX, sizeY);
                    swapDimensions = false;
                }
                else if (m_fillStyle == IntensityFillStyle.Toned)
                {
                    fixed (byte* pixelPtr = m_aPixels)
                    {
                        // Toned style writes the same ARGB value to every cell and keeps
                        // swapDimensions as cached.
                        int toneColor = rbnnx.ToArgb();
                        for (int offset = 0; offset < byteCount; offset += 4)
                            *(int*)(pixelPtr + offset) = toneColor;
                    }
                }
                // The renderer gets this draw index's slot and the texture width and height,
                // swapped for a column-major buffer; its out value decides below whether to refill
                // or create.
                if (drawIndex == 0)
                {
                    if (swapDimensions)
                        m_Chart.m_rd.UpdateIntensityGridPixelTexture(rbnlu, out existingTextureId, sizeY, sizeX);
                    else
                        m_Chart.m_rd.UpdateIntensityGridPixelTexture(rbnlu, out existingTextureId, sizeX, sizeY);
                }
                else if (swapDimensions)
                    m_Chart.m_rd.UpdateIntensityGridPixelTexture(rbnlv, out existingTextureId, sizeY, sizeX);
                else
                    m_Chart.m_rd.UpdateIntensityGridPixelTexture(rbnlv, out existingTextureId, sizeX, sizeY);
                // A non-negative id from rbrdi means an existing texture is refilled in place.
                // Otherwise a new texture is created and its id cached in m_iLastTexture together with the
                // orientation.
                if (0 <= existingTextureId)
                {
                    if (swapDimensions)
                        m_Chart.m_rd.SetTextureBytes(existingTextureId, m_aPixels, sizeY, sizeX);
                    else
                        m_Chart.m_rd.SetTextureBytes(existingTextureId, m_aPixels, sizeX, sizeY);
                    textureId = existingTextureId;
                }
                else
                    textureId = swapDimensions ? m_Chart.m_rd.CreateTexture(m_aPixels, sizeY, sizeX) : m_Chart.m_rd.CreateTexture(m_aPixels, sizeX, sizeY);
                // Caching id and orientation lets the next draw skip the rebuild and still pass
                // the matching orientation to the rectangle draw data.
                m_iLastTexture = textureId;
                rbnpb = swapDimensions;
            }
            // Rectangle geometry is built only when both axes exist and the X axis has an active
            // page setting and range; both X edges are mapped through that same active range.
            if (m_axisX != null && m_axisY != null && (m_axisX.m_activePageSettings != null && m_axisX.m_activeAxisRange != null))
            {
                // Edges are rounded to the nearest pixel with floor(x + 0.5), so 12.5 becomes 13
                // and 12.4 becomes 12. LightningChart.m_fTriangleEdgeInc is then added to the right and bottom edges,
                // or to the left or top edge when that axis is reversed.
                float left = (float)Math.Floor(m_axisX.ValueToCoordInSegment(positionX, m_axisX.m_activeAxisRange.LogMinimum, m_axisX.m_activeAxisRange.LogMaximum, m_dXMin, m_axisX.m_activePageSettings.XFactor, m_axisX.m_activeAxisRange.DrawRectangle.Width, m_axisX.m_activeAxisRange.DrawRectangle.Left, m_axisX.m_activeAxisRange.DrawRectangle.Right) + 0.5);
                float right = (float)Math.Floor(m_axisX.ValueToCoordInSegment(positionX, m_axisX.m_activeAxisRange.LogMinimum, m_axisX.m_activeAxisRange.LogMaximum, m_dXMax, m_axisX.m_activePageSettings.XFactor, m_axisX.m_activeAxisRange.DrawRectangle.Width, m_axisX.m_activeAxisRange.DrawRectangle.Left, m_axisX.m_activeAxisRange.DrawRectangle.Right) + 0.5);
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
                // Axis reversal flags and the orientation go with the edges so the renderer can
                // map the texture, and the result goes into this draw index's slot.
                if (drawIndex == 0)
                    m_Chart.m_rd.MakeRectangleTextureDrawData(ref rbnlu, textureId, left, right, bottom, top, m_axisX.m_bReversed, m_axisY.m_bReversed, swapDimensions);
                else
                    m_Chart.m_rd.MakeRectangleTextureDrawData(ref rbnlv, textureId, left, right, bottom, top, m_axisX.m_bReversed, m_axisY.m_bReversed, swapDimensions);
            }
            // Only a texture created during this call is disposed here. When the cached id was
            // reused, existingTextureId is non-negative and this is skipped.
            if (0 <= textureId && existingTextureId < 0)
                GetRenderingEngine().DisposeTexture(textureId);
            // Marks this draw index as drawn; RangeMaxX sets these flags again.
            rbnem[drawIndex] = false;
        }

        /// <summary>
        /// Writes one int per cell, row-major at 4·(row·sizeX + column), from m_aFastValuesData
        /// when present and from m_data values otherwise. scale maps the span maxValue − minValue
        /// onto 0..maxColorValue: with min 0, max 100 and maxColorValue 16777215, a value of 25
        /// becomes 4194303. Does nothing without a chart.
        /// </summary>
        private unsafe void FillPalettedPixels(byte[] pixels, float minValue, float maxValue, float maxColorValue, int sizeX, int sizeY)
        {
            if (m_Chart == null)
                return;
            float scale = maxColorValue / (maxValue - minValue);
            if (m_aFastValuesData != null)
            {
                // maxColor is the int written for values at or above maxValue, capped at
                // maxColorValue.
                int maxColor = (int)((maxValue - minValue) * scale);
                if (maxColorValue < maxColor)
                    maxColor = (int)maxColorValue;
                // In both data orders the output is written row-major at 4·(row·sizeX + column).
                // Only the read order of m_aFastValuesData differs: one array per column or one per row.
                if (rbnow == IntensityGridValuesDataOrder.ColumnsRows)
                    Parallel.For(0, sizeX, global::ElvaRo.LCMultiThreading.Options, column =>
                    {
                        fixed (byte* pixelPtr = pixels)
                        {
                            fixed (double* columnPtr = m_aFastValuesData[column])
                            {
                                double* valuePtr = columnPtr;
                                for (int row = 0; row < sizeY; ++row)
                                {
                                    float value = (float)*valuePtr++;
                                    int offset = 4 * (row * sizeX + column);
                                    // Values at or above maxValue take maxColor, values at or
                                    // below minValue take 0, and values in between are scaled and
                                    // capped.
                                    if (maxValue <= value)
                                        *(int*)(pixelPtr + offset) = maxColor;
                                    else if (value <= minValue)
                                    {
                                        *(int*)(pixelPtr + offset) = 0;
                                    }
                                    else
                                    {
                                        float colorValue = (value - minValue) * scale;
                                        if (maxColorValue < colorValue)
                                            colorValue = maxColorValue;
                                        *(int*)(pixelPtr + offset) = (int)colorValue;
                                    }
                                }
                            }
                        }
                    });
                else
                    Parallel.For(0, sizeY, global::ElvaRo.LCMultiThreading.Options, row =>
                    {
                        fixed (byte* pixelPtr = pixels)
                        {
                            // Each row's output block starts at 4·row·sizeX, and each column steps
                            // 4 bytes further.
                            int rowOffset = 4 * row * sizeX;
                            fixed (double* rowPtr = m_aFastValuesData[row])
                            {
                                double* valuePtr = rowPtr;
                                for (int column = 0; column < sizeX; ++column)
                                {
                                    float value = (float)*valuePtr++;
                                    if (maxValue <= value)
                                        *(int*)(pixelPtr + rowOffset + 4 * column) = maxColor;
                                    else if (value <= minValue)
                                    {
                                        *(int*)(pixelPtr + rowOffset + 4 * column) = 0;
                                    }
                                    else
                                    {
                                        float colorValue = (value - minValue) * scale;
                                        if (maxColorValue < colorValue)
                                            colorValue = maxColorValue;
                                        *(int*)(pixelPtr + rowOffset + 4 * column) = (int)colorValue;
                                    }
                                }
                            }
                        }
                    });
            }
            else
                Parallel.For(0, sizeX, global::ElvaRo.LCMultiThreading.Options, column =>
                {
                    fixed (byte* pixelPtr = pixels)
                    {
                        for (int row = 0; row < sizeY; ++row)
                        {
                            // Here values are clamped to the range before scaling, so values
                            // outside it map to 0 or to the capped top.
                            float value = (float)m_data[column, row].Value;
                            int offset = 4 * (row * sizeX + column);
                            if (value > maxValue)
                                value = maxValue;
                            else if (value < minValue)
                                value = minValue;
                            float colorValue = (value - minValue) * scale;
                            if (colorValue > maxColorValue)
                                colorValue = maxColorValue;
                            *(int*)(pixelPtr + offset) = (int)colorValue;
                        }
                    }
                });
        }

        /// <summary>
        /// Sets each m_data node's X and Y evenly across the ranges, with the end nodes on the
        /// range edges: with 5 columns over 0..100, column 2 gets X 50. A single column or row sits
        /// at the minimum.
        /// </summary>
        internal void rbnmf()
        {
            if (m_data == null)
                return;
            int columns = m_data.GetLength(0);
            int rows = m_data.GetLength(1);
            for (int y = 0; y < rows; ++y)
            {
                for (int x = 0; x < columns; ++x)
                {
                    if (columns > 1)
                        m_data[x, y].X = m_dXMin + (double)x * (m_dXMax - m_dXMin) / (double)(columns - 1);
                    else
                        m_data[x, y].X = m_dXMin;
                    if (rows > 1)
                        m_data[x, y].Y = m_dYMin + (double)y * (m_dYMax - m_dYMin) / (double)(rows - 1);
                    else
                        m_data[x, y].Y = m_dYMin;
                }
            }
        }

        /// <summary>
        /// Converts the two range corners to screen points through rjsie, then takes min and max on
        /// each axis so the rectangle has non-negative size even on reversed axes. Skipped without
        /// chart, view or either axis.
        /// </summary>
        private void UpdateBounds(float offsetX, float offsetY, double positionX, double positionY, int drawIndex)
        {
            if (m_Chart == null || m_Chart.m_viewXY == null || (m_axisX == null || m_axisY == null))
                return;
            PointFloat minPoint = m_Chart.m_viewXY.rjsie(m_dXMin, m_dYMin, offsetX, offsetY, m_axisX, m_axisY);
            PointFloat maxPoint = m_Chart.m_viewXY.rjsie(m_dXMax, m_dYMax, offsetX, offsetY, m_axisX, m_axisY);
            float left = minPoint.X;
            if (maxPoint.X < left)
                left = maxPoint.X;
            float right = minPoint.X;
            if (maxPoint.X > right)
                right = maxPoint.X;
            float top = minPoint.Y;
            if (maxPoint.Y < top)
                top = maxPoint.Y;
            float bottom = minPoint.Y;
            if (maxPoint.Y > bottom)
                bottom = maxPoint.Y;
            RectangleRD rectangleRd = new RectangleRD(left, top, right - left, bottom - top);
            // Draw index 0 is appended when the list is shorter than the X axis visible range
            // index plus one, and replaces the entry at that index otherwise; other draw indexes
            // overwrite rbnmc.
            if (drawIndex == 0)
            {
                if (rbnmb == null)
                    return;
                System.Collections.Generic.List<RectangleRD> rectangles = rbnmb;
                if (rectangles.Count < m_axisX.m_iVisibleRangeIndex0 + 1)
                    rectangles.Add(rectangleRd);
                else
                    rectangles[m_axisX.m_iVisibleRangeIndex0] = rectangleRd;
            }
            else
                rbnmc = rectangleRd;
        }

        /// <summary>
        /// Reads the value and colour at the cell the data cursor chose. Nothing happens until both
        /// cursored indices are non-negative.
        /// </summary>
        private void UpdateCursorValue()
        {
            if (m_iCursoredCol < 0 || m_iCursoredRow < 0)
                return;
            if (m_bPixelRendering)
            {
                // Fast arrays are indexed [column][row] for ColumnsRows and [row][column] for
                // RowsColumns, and m_data is read with the same pair.
                int firstIndex = m_iCursoredCol;
                int secondIndex = m_iCursoredRow;
                if (rbnow == IntensityGridValuesDataOrder.RowsColumns)
                {
                    firstIndex = m_iCursoredRow;
                    secondIndex = m_iCursoredCol;
                }
                if (m_aFastValuesData != null)
                {
                    // With fast values, FromSurfacePoints style reads only the colour array and
                    // other styles read only the value.
                    if (m_fillStyle == IntensityFillStyle.FromSurfacePoints)
                    {
                        if (m_aFastColorsData != null)
                            m_colorCursored = (ColorRD)m_aFastColorsData[firstIndex][secondIndex];
                    }
                    else
                        m_dCursoredValue = m_aFastValuesData[firstIndex][secondIndex];
                }
                else
                {
                    // Without fast values, m_data gives both value and colour; with neither, only
                    // the colour array is read.
                    if (m_data != null)
                    {
                        m_dCursoredValue = m_data[firstIndex, secondIndex].Value;
                        m_colorCursored = (ColorRD)m_data[firstIndex, secondIndex].Color;
                    }
                    else
                    {
                        if (m_aFastColorsData == null)
                            return;
                        m_colorCursored = (ColorRD)m_aFastColorsData[firstIndex][secondIndex];
                        return;
                    }
                }
            }
            else
            {
                // Interpolated mode blends the nodes around the cursor. The default corners are
                // (column, row+1) and (column+1, row), and the offsets are the in-cell fractions
                // times cell size. A reversed axis swaps its pair of corners and mirrors the
                // fraction, so 0.25 becomes 0.75.
                int x1 = m_iCursoredCol;
                int y1 = m_iCursoredRow + 1;
                int x2 = m_iCursoredCol + 1;
                int y2 = m_iCursoredRow;
                float cellWidth = m_fCursoredCellWidth;
                float cellHeight = m_fCursoredCellHeight;
                float offsetX = m_fCursoredCellWidth * rbnnv;
                float offsetY = m_fCursoredCellHeight * rbnnw;
                if (m_axisX.m_bReversed)
                {
                    x1 = m_iCursoredCol + 1;
                    x2 = m_iCursoredCol;
                    offsetX = m_fCursoredCellWidth * (1f - rbnnv);
                }
                if (m_axisY.m_bReversed)
                {
                    y1 = m_iCursoredRow;
                    y2 = m_iCursoredRow + 1;
                    offsetY = m_fCursoredCellHeight * (1f - rbnnw);
                }
                // Corners past the last node are clamped to it, so a cursor in the last column or
                // row still reads valid indices.
                if (m_iSizeX <= x1)
                    x1 = m_iSizeX - 1;
                if (m_iSizeY <= y1)
                    y1 = m_iSizeY - 1;
                if (m_iSizeX <= x2)
                    x2 = m_iSizeX - 1;
                if (m_iSizeY <= y2)
                    y2 = m_iSizeY - 1;
                double weight1;
                double weight2;
                double weight3;
                int ix1;
                int ix2;
                int ix3;
                int iy1;
                int iy2;
                int iy3;
                // Three weights and node indices come back; a negative first index sets the value
                // to NaN and leaves the cursored colour as it was.
                ChartTools.CalculateBarycentricCoordinates(x1, y1, x2, y2, 0.0f, 0.0f, 0.0f, cellHeight, cellWidth, cellHeight, cellWidth, 0.0f, offsetX, offsetY, out weight1, out weight2, out weight3, out ix1, out ix2, out ix3, out iy1, out iy2, out iy3);
                if (0 <= ix1)
                {
                    // Value and colour are weighted sums of the three nodes; weights 0.5, 0.25 and
                    // 0.25 on values 10, 20 and 40 give 20.
                    m_dCursoredValue = weight1 * m_data[ix1, iy1].Value + weight2 * m_data[ix2, iy2].Value + weight3 * m_data[ix3, iy3].Value;
                    m_colorCursored = weight1 * global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_data[ix1, iy1].Color) + weight2 * global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_data[ix2, iy2].Color) + weight3 * global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_data[ix3, iy3].Color);
                }
                else
                    m_dCursoredValue = double.NaN;
            }
        }

        /// <summary>
        /// Data-cursor lookup. It returns NaN point and coordinates when no cell applies. Otherwise
        /// it stores cursored column, row and cell size, sets cursorPoint, returns the axis values
        /// there and refreshes the cursored value.
        /// </summary>
        PointDouble2D IDataCursor<PointDouble2D>.rbrkj(PointFloat mouse, DataCursor.DataCursor cursor, out PointFloat cursorPoint, out float distance)
        {
            distance = float.MaxValue;
            PointFloat noPoint = new PointFloat(float.NaN, float.NaN);
            PointDouble2D pointDouble2D = new PointDouble2D(double.NaN, double.NaN);
            cursorPoint = noPoint;
            if (m_renderingPoints == null && !m_bPixelRendering)
                return pointDouble2D;
            if (GetCoordFromClickedPoint(mouse, out ClipArea _))
                return pointDouble2D;
            int segmentIndex = m_axisX.GetRangeIndexAt(mouse.X);
            if (segmentIndex < 0)
                return pointDouble2D;
            if (!CoordinateInRangeExactly(mouse.X, segmentIndex, out AxisRange segment))
                return pointDouble2D;
            // mouse is passed by ref and may be limited to a stacked Y segment before the cell
            // lookup.
            GetGrapAreaAndLimitPosOnYStackSegmentIfNecessary(segment, ref mouse);
            RectangleRD bounds = segment.DrawRectangle;
            int sizeX = m_iSizeX;
            int sizeY = m_iSizeY;
            bool reversedX = m_axisX.m_bReversed;
            bool reversedY = m_axisY.m_bReversed;
            // m_bColorInterpolation records whether the cursor is free (true) or snapped to a data point (false).
            m_bColorInterpolation = !cursor.m_bSnapToNearestDataPoint;
            if (m_bPixelRendering)
            {
                float xMinCoord = m_axisX.ValueToCoordPx(m_dXMin, false, segment);
                float xMaxCoord = m_axisX.ValueToCoordPx(m_dXMax, false, segment);
                float yMinCoord = m_axisY.ValueToCoordNonDPI(m_dYMin);
                float yMaxCoord = m_axisY.ValueToCoordNonDPI(m_dYMax);
                // The lookup gives up when both X edges lie left of the segment, both lie right of
                // it, or both Y edges lie above or below it.
                if (xMinCoord <= bounds.X && xMaxCoord <= bounds.X || bounds.Right <= xMinCoord && bounds.Right <= xMaxCoord || (bounds.Bottom <= yMinCoord && bounds.Bottom <= yMaxCoord || yMinCoord <= bounds.Y && yMaxCoord <= bounds.Y))
                    return pointDouble2D;
                // On segment index 1 both X coordinates shift by the graph width: added when X is
                // reversed, subtracted otherwise.
                if (segmentIndex == 1)
                {
                    float shift = m_Chart.RenderAreaWidth;
                    if (reversedX)
                    {
                        xMinCoord += shift;
                        xMaxCoord += shift;
                    }
                    else
                    {
                        xMinCoord -= shift;
                        xMaxCoord -= shift;
                    }
                }
                // Column is the distance from the min edge times sizeX over the span, truncated
                // and clamped to 0..sizeX−1. Example: xMin 100, xMax 300 and sizeX 10 give cell
                // width 20; mouse at 155 gives column 2 and cursorPoint.X 150, the cell centre.
                // Reversed X measures leftward from xMinCoord.
                if (reversedX)
                {
                    m_fCursoredCellWidth = (xMinCoord - xMaxCoord) / m_iSizeX;
                    m_iCursoredCol = (int)((xMinCoord - mouse.X) * sizeX / (xMinCoord - xMaxCoord));
                    if (sizeX <= m_iCursoredCol)
                        m_iCursoredCol = sizeX - 1;
                    if (m_iCursoredCol < 0)
                        m_iCursoredCol = 0;
                    cursorPoint.X = xMinCoord - m_fCursoredCellWidth * m_iCursoredCol - m_fCursoredCellWidth / 2f;
                }
                else
                {
                    m_fCursoredCellWidth = (xMaxCoord - xMinCoord) / m_iSizeX;
                    m_iCursoredCol = (int)((mouse.X - xMinCoord) * sizeX / (xMaxCoord - xMinCoord));
                    if (sizeX <= m_iCursoredCol)
                        m_iCursoredCol = sizeX - 1;
                    if (m_iCursoredCol < 0)
                        m_iCursoredCol = 0;
                    cursorPoint.X = xMinCoord + m_fCursoredCellWidth * m_iCursoredCol + m_fCursoredCellWidth / 2f;
                }
                // Rows count from the yMin edge, upward on screen normally and downward when Y is
                // reversed; cursorPoint.Y is the row centre.
                if (reversedY)
                {
                    m_fCursoredCellHeight = (yMaxCoord - yMinCoord) / m_iSizeY;
                    m_iCursoredRow = (int)((mouse.Y - yMinCoord) * sizeY / (yMaxCoord - yMinCoord));
                    if (sizeY <= m_iCursoredRow)
                        m_iCursoredRow = sizeY - 1;
                    if (m_iCursoredRow < 0)
                        m_iCursoredRow = 0;
                    cursorPoint.Y = yMinCoord + m_fCursoredCellHeight * m_iCursoredRow + m_fCursoredCellHeight / 2f;
                }
                else
                {
                    m_fCursoredCellHeight = (yMinCoord - yMaxCoord) / m_iSizeY;
                    m_iCursoredRow = (int)((yMinCoord - mouse.Y) * sizeY / (yMinCoord - yMaxCoord));
                    if (sizeY <= m_iCursoredRow)
                        m_iCursoredRow = sizeY - 1;
                    if (m_iCursoredRow < 0)
                        m_iCursoredRow = 0;
                    cursorPoint.Y = yMinCoord - m_fCursoredCellHeight * m_iCursoredRow - m_fCursoredCellHeight / 2f;
                }
                if (m_iCursoredCol == sizeX)
                    cursorPoint.X -= m_fCursoredCellWidth;
                if (m_iCursoredRow == sizeY)
                    cursorPoint.Y += m_fCursoredCellHeight;
                // Both branches return the axis values at the cell centre, so pixel mode reports
                // the centre whatever the snap setting.
                if (cursor.m_bSnapToNearestDataPoint)
                {
                    double value;
                    m_axisX.CoordToValuePx((int)cursorPoint.X, out value, false);
                    pointDouble2D.X = value;
                    m_axisY.CoordToValueNonDPI(cursorPoint.Y, out value);
                    pointDouble2D.Y = value;
                }
                else
                {
                    double value;
                    m_axisX.CoordToValuePx((int)cursorPoint.X, out value, false);
                    pointDouble2D.X = value;
                    m_axisY.CoordToValueNonDPI(cursorPoint.Y, out value);
                    pointDouble2D.Y = value;
                }
            }
            else
            {
                // In interpolated mode m_renderingPoints holds screen positions of grid nodes. Horizontal
                // extents come from the first and last column of row 0, vertical extents from the
                // first and last row of column 0.
                float left = reversedX ? m_renderingPoints[sizeX - 1][0].X : m_renderingPoints[0][0].X;
                float right = reversedX ? m_renderingPoints[0][0].X : m_renderingPoints[sizeX - 1][0].X;
                float top = reversedY ? m_renderingPoints[0][0].Y : m_renderingPoints[0][sizeY - 1].Y;
                float bottom = reversedY ? m_renderingPoints[0][sizeY - 1].Y : m_renderingPoints[0][0].Y;
                if (left <= bounds.X && right <= bounds.X || (bounds.Right <= left && bounds.Right <= right || (bounds.Bottom <= top && bounds.Bottom <= bottom || top <= bounds.Y && bottom <= bounds.Y)))
                    return pointDouble2D;
                // Nodes sit on the edges, so the extent spans sizeX − 1 intervals: left 100, right
                // 300 and sizeX 11 give an interval of 20, and mouse 155 gives column 2.
                m_iCursoredCol = reversedX ? (int)((right - mouse.X) * (sizeX - 1) / (right - left)) : (int)((mouse.X - left) * (sizeX - 1) / (right - left));
                m_iCursoredRow = reversedY ? (int)((mouse.Y - top) * (sizeY - 1) / (bottom - top)) : (int)((bottom - mouse.Y) * (sizeY - 1) / (bottom - top));
                if (m_iCursoredCol < 0)
                    m_iCursoredCol = 0;
                if (m_iCursoredRow < 0)
                    m_iCursoredRow = 0;
                if (sizeX <= m_iCursoredCol)
                    m_iCursoredCol = sizeX - 1;
                if (sizeY <= m_iCursoredRow)
                    m_iCursoredRow = sizeY - 1;
                m_fCursoredCellWidth = (right - left) / (m_iSizeX - 1);
                m_fCursoredCellHeight = (bottom - top) / (m_iSizeY - 1);
                double cellX;
                // The node position is converted to axis values and back, so cursorPoint lands on
                // the pixel the axes give for that node.
                if (reversedX)
                    m_axisX.CoordToValuePx((int)(right - m_iCursoredCol * m_fCursoredCellWidth), out cellX, false);
                else
                    m_axisX.CoordToValuePx((int)(m_iCursoredCol * m_fCursoredCellWidth + left), out cellX, false);
                double cellY;
                if (reversedY)
                    m_axisY.CoordToValueNonDPI(top + m_iCursoredRow * m_fCursoredCellHeight, out cellY);
                else
                    m_axisY.CoordToValueNonDPI(bottom - m_iCursoredRow * m_fCursoredCellHeight, out cellY);
                cursorPoint.X = m_axisX.ValueToCoordPx(cellX, false, null);
                cursorPoint.Y = m_axisY.ValueToCoordNonDPI(cellY);
                // Snapping returns the values of the node itself.
                if (cursor.m_bSnapToNearestDataPoint)
                {
                    double value;
                    m_axisX.CoordToValuePx((int)cursorPoint.X, out value, false);
                    pointDouble2D.X = value;
                    m_axisY.CoordToValueNonDPI(cursorPoint.Y, out value);
                    pointDouble2D.Y = value;
                }
                else
                {
                    // Fraction inside the cell from 0 up to 1: continuing the example, 55 mod 20
                    // is 15, giving 0.75, which UpdateCursorValue uses for blending.
                    if (reversedX)
                        rbnnv = (right - mouse.X) % m_fCursoredCellWidth / m_fCursoredCellWidth;
                    else
                        rbnnv = (mouse.X - left) % m_fCursoredCellWidth / m_fCursoredCellWidth;
                    if (reversedY)
                        rbnnw = (mouse.Y - top) % m_fCursoredCellHeight / m_fCursoredCellHeight;
                    else
                        rbnnw = (bottom - mouse.Y) % m_fCursoredCellHeight / m_fCursoredCellHeight;
                    // The cursor point follows the mouse clamped to the grid extents, and the
                    // returned values are taken there.
                    float clampedX = mouse.X;
                    float clampedY = mouse.Y;
                    if (mouse.X < left)
                        clampedX = left;
                    if (mouse.Y < top)
                        clampedY = top;
                    if (right < mouse.X)
                        clampedX = right;
                    if (bottom < mouse.Y)
                        clampedY = bottom;
                    cursorPoint.X = clampedX;
                    cursorPoint.Y = clampedY;
                    double value;
                    m_axisX.CoordToValuePx((int)cursorPoint.X, out value, false);
                    pointDouble2D.X = value;
                    m_axisY.CoordToValueNonDPI(cursorPoint.Y, out value);
                    pointDouble2D.Y = value;
                }
            }
            // Runs on every path that reaches here, using the indices, sizes and fractions just
            // stored.
            UpdateCursorValue();
            return pointDouble2D;
        }

        /// <summary>
        /// Stored as given, with no swap against the minimum as SetRangesXY does. Without m_data
        /// only the field changes: no node update and no notification. Unlike the other range
        /// setters, it also flags both draw indexes for redraw.
        /// </summary>
        [Description("Maximum X range value.")]
        public double RangeMaxX
        {
            get
            {
                return m_dXMax;
            }
            set
            {
                m_dXMax = value;
                if (m_data == null)
                    return;
                if (!m_bPixelRendering)
                    rbnmf();
                rbnem[0] = true;
                rbnem[1] = true;
                OnPropertyChanged(this, this, 32U, "");
            }
        }

        /// <summary>
        /// Same steps as RangeMaxX, without setting redraw flags.
        /// </summary>
        [Description("Minimum X range value.")]
        public double RangeMinX
        {
            get
            {
                return m_dXMin;
            }
            set
            {
                m_dXMin = value;
                if (m_data == null)
                    return;
                if (!m_bPixelRendering)
                    rbnmf();
                OnPropertyChanged(this, this, 32U, "");
            }
        }

        /// <summary>
        /// Same steps as RangeMinX, for the Y maximum.
        /// </summary>
        [Description("Maximum Y range value.")]
        public double RangeMaxY
        {
            get
            {
                return m_dYMax;
            }
            set
            {
                m_dYMax = value;
                if (m_data == null)
                    return;
                if (!m_bPixelRendering)
                    rbnmf();
                OnPropertyChanged(this, this, 32U, "");
            }
        }

        /// <summary>
        /// Same steps as RangeMinX, for the Y minimum.
        /// </summary>
        [Description("Minimum Y range value.")]
        public double RangeMinY
        {
            get
            {
                return m_dYMin;
            }
            set
            {
                m_dYMin = value;
                if (m_data == null)
                    return;
                if (!m_bPixelRendering)
                    rbnmf();
                OnPropertyChanged(this, this, 32U, "");
            }
        }

        /// <summary>
        /// rbnoz is set only on an actual change, forcing one texture rebuild on the next pixel
        /// draw. rbnlt is set on every assignment, so the next interpolated draw recomputes node
        /// positions even when the mode is unchanged.
        /// </summary>
        [Description("Render as non-interpolated bitmap, data point in the middle of each cell")]
        public bool PixelRendering
        {
            get
            {
                return m_bPixelRendering;
            }
            set
            {
                rbnoz = value != m_bPixelRendering;
                m_bPixelRendering = value;
                rbnlt = true;
                OnPropertyChanged(this, this, 32U, "");
            }
        }

        /// <summary>
        /// Pixel mode places cells by index, so node coordinates are spread over the ranges only in
        /// interpolated mode.
        /// </summary>
        public override void CreateNewDataArray(int sizeX, int sizeY)
        {
            base.CreateNewDataArray(sizeX, sizeY);
            if (m_bPixelRendering)
                return;
            rbnmf();
        }

        /// <summary>
        /// A data array given as a whole gets its node X and Y spread over the ranges, as a new array does in CreateNewDataArray.
        /// </summary>
        internal override void SetData(IntensityPoint[,] data)
        {
            base.SetData(data);
            if (m_bPixelRendering)
                return;
            rbnmf();
        }
    }
}
