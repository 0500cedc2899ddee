/*
 * Converts chart data values into 3D world coordinates and screen pixel positions for a 3D view,
 * drags a point in data space under the mouse, and keeps cached draw data in step with property
 * changes. Each conversion runs the same chain: data value to axis coordinate from the axis range
 * and the view dimensions, then through the cached world-view matrix in m_camera, then into pixels
 * inside RenderAreaClipRect. The bulk converters work in Parallel.For loops, and each index writes
 * only its own output slot. MovePoint keeps drag state in nvjsc, nvjsd, nvjse, nvjsg and nvjsh
 * between calls. FreeAxesDrawData and FreeWallsDrawData reset nvjsc to Double.MinValue, so the
 * next drag rebuilds that state. OnChildPropertyChanged decides which caches to free from the kind
 * of object that changed and from the change flags, then passes the change to the base class.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Threading;
using System.Windows.Forms;
using System.Linq;
using System.Threading.Tasks;

using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Legends;
using ElvaRo.WinForms.Charting.Markers;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.ReadOutTools;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.ColorPalettes;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.RenderingDefinitions;
using System.ComponentModel;

using SharpDX;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    public partial class View3D : View3DBase
    {
        #region public methods

        /// <summary>
        /// Convert <see cref="SeriesBase3D"/> value range to 3D world coordinate range.
        /// </summary>
        /// <param name="series"><see cref="SeriesBase3D"/> class.</param>
        /// <param name="xValueRange">x value range</param>
        /// <param name="yValueRange">y value range</param>
        /// <param name="zValueRange">z value range</param>
        /// <returns>3D world coordinate range</returns>
        public PointDouble3D ConvertSeriesValueRangesTo3DWorldRanges(SeriesBase3D series, double xValueRange, double yValueRange, double zValueRange)
        {
            // The span is measured between -range/2 and +range/2, and those values reach zero or
            // below. A logarithmic scale on any of the three axes is therefore refused with an
            // exception before any conversion runs.
            if (series.m_XAxis.m_scaleType == ScaleType.Logarithmic ||
                series.m_YAxis.m_scaleType == ScaleType.Logarithmic ||
                series.m_ZAxis.m_scaleType == ScaleType.Logarithmic)
            {
                throw (new Exception("This operation not supported for scales of type ScaleType.Logarithmic."));
            }

            // Converting a span as two symmetric end points makes any constant offset added by the
            // conversion cancel out in the difference. For example, a range of 10 is converted as
            // the values -5 and +5.
            PointDouble3D coord = ConvertSeriesValueTo3DWorldCoord(series, -xValueRange / 2, -yValueRange / 2, -zValueRange / 2);
            PointDouble3D coord2 = ConvertSeriesValueTo3DWorldCoord(series, xValueRange / 2, yValueRange / 2, zValueRange / 2);
            // Math.Abs makes each extent non-negative whichever direction the axis maps values in,
            // so a reversed axis gives the same span as a normal one.
            return new PointDouble3D(Math.Abs(coord.X - coord2.X), Math.Abs(coord.Y - coord2.Y), Math.Abs(coord.Z - coord2.Z));
        }

        /// <summary>
        /// Convert <see cref="SeriesBase3D"/> XYZ value coords to screen coords.
        /// </summary>
        /// <param name="series"><see cref="SeriesBase3D"/> class.</param>
        /// <param name="x">x value</param>
        /// <param name="y">y value</param>
        /// <param name="z">z value</param>
        /// <returns>screen coords</returns>
        public PointInt ConvertSeriesValueToScreenCoord(SeriesBase3D series, double x, double y, double z)
        {
            // A series that has not been bound to axes yet gets them here, so the DataToAxisCoords
            // calls below do not dereference null.
            if (series.m_XAxis == null || series.m_YAxis == null || series.m_ZAxis == null)
            {
                series.InitAxes();
            }                

            // Only the width and height of the clip rectangle are used; the pixel origin comes
            // from the left and top margins in the return statement.
            RectangleRD rect = RenderAreaClipRect;
            float w = rect.Width;
            float h = rect.Height;

            //Our position is normalized between -1, 1
            Vector3 v = Vector3.TransformCoordinate(new Vector3((float)series.m_XAxis.DataToAxisCoords(x, m_dimensions.m_dWidth), 
                                                                        (float)series.m_YAxis.DataToAxisCoords(y, m_dimensions.m_dHeight), 
                                                                        (float)series.m_ZAxis.DataToAxisCoords(z, m_dimensions.m_dDepth)), 
                                                                m_camera.m_cachedWVMatrix);

            // Maps the normalized camera coordinate, where -1 to 1 spans the render area, to
            // pixels. Y is inverted because screen Y grows downward. Example: w = 400, v.X = 0.5
            // gives 300 + m_iMarginLeft; h = 300, v.Y = 0.5 gives 75 + m_iMarginTop.
            return new PointInt(MathRoutines.RoundToInt(w / 2f * v.X + w / 2f + m_iMarginLeft), MathRoutines.RoundToInt(h / 2f + m_iMarginTop - v.Y * h / 2f));
        }

        /// <summary>
        /// Convert chart coordinates to actual 3D coordinates in world space.
        /// This method returns static position in screen coordinates, which corresponds to 3D world coordinates.
        /// Can be for example used to place user interface elements relatively to moving 3D scene.
        /// </summary>
        /// <param name="axisBinding">Binding to primary or secondary axes.</param>
        /// <param name="x">X coordinate in <see cref="SeriesBase3D.AxisX">X axis</see> of <see cref="SeriesBase3D.AxisX3D">3D series</see>.</param>
        /// <param name="y">Y coordinate in <see cref="SeriesBase3D.AxisY">Y axis</see> of <see cref="SeriesBase3D.AxisY3D">3D series</see>.</param>
        /// <param name="z">Z coordinate in <see cref="SeriesBase3D.AxisZ">Z axis</see> of <see cref="SeriesBase3D.AxisZ3D">3D series</see>.</param>
        /// <returns>Unscalable screen coordinates for given 3D world coordinates.</returns>
        internal PointInt ConvertLCCoordsToUnscalableScreenCoords(
            Axis3DBinding axisBinding, 
            double x, 
            double y, 
            double z)
        {
            // Which axis triple to use depends on the binding, and every value other than Primary
            // selects the secondary axes.
            AxisX3D xAxis;
            AxisY3D yAxis;
            AxisZ3D zAxis;
            if (axisBinding == Axis3DBinding.Primary)
            {
                xAxis = m_XAxisPrimary3D;
                yAxis = m_YAxisPrimary3D;
                zAxis = m_ZAxisPrimary3D;
            }
            else
            {
                xAxis = m_XAxisSecondary3D;
                yAxis = m_YAxisSecondary3D;
                zAxis = m_ZAxisSecondary3D;
            }

            // Here the pixel origin is the clip rectangle's own Left and Top rather than the view
            // margins.
            RectangleRD rect = RenderAreaClipRect;
            float screenW = rect.Width;
            float screenH = rect.Height;
            float screenX = rect.Left;
            float screenY = rect.Top;

            // Convert chart coords to axis coords and further to camera space coords.
            Vector3 itemCoordsToCameraSpace = 
                Vector3.TransformCoordinate(
                    new Vector3((float)xAxis.DataToAxisCoords(x, m_dimensions.m_dWidth),
                    (float)yAxis.DataToAxisCoords(y, m_dimensions.m_dHeight),
                    (float)zAxis.DataToAxisCoords(z, m_dimensions.m_dDepth)),
                    m_camera.m_cachedWVMatrix);


            // Convert camera space coords further to screen space coords.
            int screenXCoord = MathRoutines.RoundToInt(screenW / 2f * itemCoordsToCameraSpace.X +
                screenW / 2f + screenX);
            // The Y component is flipped the same way as in ConvertSeriesValueToScreenCoord.
            // Example: screenH = 200, screenY = 10, camera Y = -1 gives 200 + 10 = 210, the bottom
            // edge.
            int screenYCoord = MathRoutines.RoundToInt(screenH / 2f + screenY -
                itemCoordsToCameraSpace.Y * screenH / 2f);

            return new PointInt(screenXCoord, screenYCoord);
        }

        /// <summary>
        /// Bulk projection for point-line style data. Null or empty input returns null. The element
        /// type must be one of four point types; for any other type every iteration returns early,
        /// and the result holds default points. Each parallel iteration writes only points[i], so
        /// the shared array needs no locking.
        /// </summary>
        internal PointInt[] ConvertLCCoordsToUnscalableScreenCoords<T>(SeriesBase3D series, IList<T> pointLineData)
        {
            if (pointLineData == null || pointLineData.Count < 1)
            {
                return null;
            }

            IList<SeriesPoint3D> seriesPoints = null;
            IList<PointLineSeries3D.PointLineSeriesPoint3D> lightningPointsList = null;
            IList<SeriesPointCompact3D> compactPoints = null;
            IList<SeriesPointCompactColored3D> compactColoredPoints = null;

            // The type tests run once, outside the loop, so each parallel iteration only checks
            // which typed reference is non-null instead of testing types per point.
            if (pointLineData is IList<SeriesPoint3D>)
            {
                seriesPoints = pointLineData as IList<SeriesPoint3D>;
            }
            else if (pointLineData is IList<PointLineSeries3D.PointLineSeriesPoint3D>)
            {
                lightningPointsList = pointLineData as IList<PointLineSeries3D.PointLineSeriesPoint3D>;
            }
            else if (pointLineData is IList<SeriesPointCompact3D>)
            {
                compactPoints = pointLineData as IList<SeriesPointCompact3D>;
            }
            else if (pointLineData is IList<SeriesPointCompactColored3D>)
            {
                compactColoredPoints = pointLineData as IList<SeriesPointCompactColored3D>;
            }

            // The output has exactly one entry per input point, in the same order.
            int alen = pointLineData.Count;

            PointInt[] points = new PointInt[alen];
            RectangleRD rect = RenderAreaClipRect;
            float screenW = rect.Width;
            float screenH = rect.Height;
            float screenLeft = rect.Left;
            float screenTop = rect.Top;

            // The series axes are cast to the 3D axis types and used without a null check; unlike
            // the single-point converter, this method does not call InitAxes.
            AxisX3D xAxis = (AxisX3D)series.m_XAxis;
            AxisY3D yAxis = (AxisY3D)series.m_YAxis;
            AxisZ3D zAxis = (AxisZ3D)series.m_ZAxis;
            double widthDim = m_dimensions.m_dWidth;
            double heightDim = m_dimensions.m_dHeight;
            double depthDim = m_dimensions.m_dDepth;
            double xMin = xAxis.m_dMinimum;
            double xMax = xAxis.m_dMaximum;
            double yMin = yAxis.m_dMinimum;
            double yMax = yAxis.m_dMaximum;
            double zMin = zAxis.m_dMinimum;
            double zMax = zAxis.m_dMaximum;
            // Each scale is world units per data unit. Example: width 100 over an x range of 0 to
            // 50 gives 2. A zero-length range leaves the scale at 0, so every point on that axis
            // lands at 0 instead of causing a division by zero.
            double xScale = 0;
            if (xMax - xMin != 0)
            {
                xScale = widthDim / (xMax - xMin);
            }

            double yScale = 0;
            if (yMax - yMin != 0)
            {
                yScale = heightDim / (yMax - yMin);
            }

            double zScale = 0;
            if (zMax - zMin != 0)
            {
                zScale = depthDim / (zMax - zMin);
            }

            bool xReversed = xAxis.m_bReversed;
            bool yReversed = yAxis.m_bReversed;
            bool zReversed = zAxis.m_bReversed;

            // Any scale type other than Linear takes the Log10 branch in the loop below.
            bool xLinear = xAxis.m_scaleType == ScaleType.Linear;
            bool yLinear = yAxis.m_scaleType == ScaleType.Linear;
            bool zLinear = zAxis.m_scaleType == ScaleType.Linear;

            bool dataBreakingEnabled = false;
            bool useDataBreaking = false;
            double dataBreakingValue = 0;

            // Data breaking is read only from PointLineSeries3D, and only when the series reports
            // it applicable. For every other series useDataBreaking stays false.
            if (series is PointLineSeries3D)
            {
                PointLineSeries3D plSeries = series as PointLineSeries3D;
                dataBreakingEnabled = plSeries.IsDataBreakingApplicable();
                if (dataBreakingEnabled)
                {
                    useDataBreaking = plSeries.m_dataBreaking.m_bUse;
                    dataBreakingValue = plSeries.m_dataBreaking.m_dValue;
                }
            }

            // The matrix is read once before the loop, so the projection does not re-read m_camera
            // on every iteration.
            var wvMatrix = m_camera.m_cachedWVMatrix;

            // Iterations are independent: each reads one input point and writes one output slot.
            Parallel.For(0, alen, ParallelSettings.Options, i =>
            {
                double xx;
                double yy;
                double zz;

                if (seriesPoints != null)
                {
                    var point = seriesPoints[i];
                    xx = point.X;
                    yy = point.Y;
                    zz = point.Z;
                }
                else if (lightningPointsList != null)
                {
                    var point = lightningPointsList[i];
                    xx = point.X;
                    yy = point.Y;
                    zz = point.Z;
                }
                else if (compactPoints != null)
                {
                    var point = compactPoints[i];
                    xx = point.X;
                    yy = point.Y;
                    zz = point.Z;
                }
                else if (compactColoredPoints != null)
                {
                    var point = compactColoredPoints[i];
                    xx = point.X;
                    yy = point.Y;
                    zz = point.Z;
                }
                else
                {
                    return;
                }

                Vector3 screenCoord;

                //Break Lines feature
                if (useDataBreaking && (xx == dataBreakingValue || yy == dataBreakingValue || zz == dataBreakingValue))
                {
                    screenCoord = Vector3.TransformCoordinate(new Vector3(float.NaN, float.NaN, float.NaN), wvMatrix);
                }
                else
                {
                    double screenX;
                    double screenY;
                    double screenZ;

                    if (xLinear)
                    {
                        // Linear mapping: (value - min) * scale. Example: xMin 0, scale 2, value
                        // 10 gives 20. When the scale is negative, which happens when max is below
                        // min, the sign is flipped.
                        screenX = (xx - xMin) * xScale;
                        if (xScale < 0)
                        {
                            screenX = -screenX;
                        }

                    }
                    else
                    {
                        // Log mapping works on decades above the minimum. Example: xMin 1, scale
                        // 10, value 10 gives (1 - 0) * 10 = 10. Values at or below zero give NaN
                        // or infinity from Math.Log10.
                        screenX = (Math.Log10(xx) - Math.Log10(xMin)) * xScale;
                        if (xScale < 0)
                        {
                            screenX = -screenX;
                        }
                    }

                    // The Y log branch applies the same sign correction as X. The linear branch
                    // below uses the product as it stands.
                    if (yLinear != true)
                    {
                        screenY = (Math.Log10(yy) - Math.Log10(yMin)) * yScale;

                        if (yScale < 0)
                        {
                            screenY = -screenY;
                        }
                    }
                    else
                    {
                        screenY = (yy - yMin) * yScale;
                    }

                    if (zLinear != true)
                    {
                        screenZ = (Math.Log10(zz) - Math.Log10(zMin)) * zScale;

                        if (zScale < 0)
                        {
                            screenZ = -screenZ;
                        }
                    }
                    else
                    {
                        screenZ = (zz - zMin) * zScale;
                    }

                    // The world position is taken straight from the scaled offsets above and
                    // multiplied by the world-view matrix captured before the loop.
                    Vector3 itemCoordsToCameraSpace =
                        Vector3.TransformCoordinate(
                            new Vector3((float)screenX, (float)screenY, (float)screenZ), wvMatrix);


                    // Convert camera space coords further to screen space coords.
                    screenCoord = new Vector3((float)(screenW / 2.0 * itemCoordsToCameraSpace.X + screenW / 2.0 + screenLeft),
                                    (float)(screenH / 2.0 + screenTop - (itemCoordsToCameraSpace.Y * screenH / 2.0)),
                                    (float)(itemCoordsToCameraSpace.Z));
                }

                // The (int) casts truncate toward zero, unlike the RoundToInt used by the
                // single-point converters. For example, 12.7 becomes 12 and -0.5 becomes 0.
                points[i] = new PointInt((int)screenCoord.X, (int)screenCoord.Y);
            });
            return points;
        }

        /// <summary>
        /// Perform coordinate conversion from with bulk of values.
        /// </summary>
        /// <param name="series">SeriesBase3D</param>
        /// <param name="points">SeriesPointCompact3D[]</param>
        /// <returns></returns>
        public PointInt[] ConvertSeriesPointsToScreenCoords(SeriesBase3D series, SeriesPointCompact3D[] points)
        {
            // Arrays implement IList<T>, so T is inferred as the element type and the generic
            // converter picks the matching branch for it.
            return ConvertLCCoordsToUnscalableScreenCoords(series, points);
        }

        /// <summary>
        /// Perform coordinate conversion from with bulk of values.
        /// </summary>
        /// <param name="series">SeriesBase3D</param>
        /// <param name="points">SeriesPointCompactColored3D[]</param>
        /// <returns></returns>
        public PointInt[] ConvertSeriesPointsToScreenCoords(SeriesBase3D series, SeriesPointCompactColored3D[] points)
        {
            return ConvertLCCoordsToUnscalableScreenCoords(series, points);
        }

        /// <summary>
        /// Perform coordinate conversion from with bulk of values.
        /// </summary>
        /// <param name="series">SeriesBase3D</param>
        /// <param name="points">SeriesPoint3D[]</param>
        /// <returns></returns>
        public PointInt[] ConvertSeriesPointsToScreenCoords(SeriesBase3D series, SeriesPoint3D[] points)
        {
            return ConvertLCCoordsToUnscalableScreenCoords(series, points);
        }

        /// <summary>
        /// The list is passed as IList of PointLineSeriesPoint3D, which the generic converter
        /// matches in its second type test.
        /// </summary>
        internal PointInt[] ConvertSeriesPointsToScreenCoords(SeriesBase3D series, List<PointLineSeries3D.PointLineSeriesPoint3D> points)
        {
            return ConvertLCCoordsToUnscalableScreenCoords(series, points);
        }

        /// <summary>
        /// Convert 3D world coords array to screen coords array.
        /// </summary>
        /// <param name="coordsW"></param>
        /// <returns></returns>
        public PointInt[] Convert3DWorldCoordsToScreenCoords(CoordXYZ[] coordsW)
        {
            // Only a null array returns null; an empty array returns an empty result.
            if (coordsW == null)
            {
                return null;
            }

            int alen = coordsW.Length;

            // Entries whose CoordXYZ is null are skipped in the loop and keep the default point.
            PointInt[] points = new PointInt[alen];
            RectangleRD rect = RenderAreaClipRect;
            float screenW = rect.Width;
            float screenH = rect.Height;
            float screenLeft = rect.Left;
            float screenTop = rect.Top;

            var wvMatrix = m_camera.m_cachedWVMatrix;

            Parallel.For(0, alen, ParallelSettings.Options, i =>
            {
                CoordXYZ point = coordsW[i];
                if (point == null)
                {
                    return;
                }

                // The input is already in world space, so no axis mapping happens here; only the
                // float cast, the matrix and the pixel mapping apply.
                Vector3 itemCoordsToCameraSpace =
                    Vector3.TransformCoordinate(
                        new Vector3((float)point.X, (float)point.Y, (float)point.Z), wvMatrix);

                // Convert camera space coords further to screen space coords.
                Vector3 screenCoord = new Vector3((float)(screenW / 2.0 * itemCoordsToCameraSpace.X + screenW / 2.0 + screenLeft),
                                (float)(screenH / 2.0 + screenTop - (itemCoordsToCameraSpace.Y * screenH / 2.0)),
                                (float)(itemCoordsToCameraSpace.Z));


                points[i] = new PointInt((int)screenCoord.X, (int)screenCoord.Y);

            });

            return points;
        }

        /// <summary>
        /// Convert indexed 3D world coords array to indexed screen coords array.
        /// </summary>
        /// <param name="coordsW"></param>
        /// <returns></returns>
        internal PointWithIndex[] ConvertIndexedWorldCoordsToScreenCoords(PointFloat3DWithIndex[] coordsW)
        {
            // A null array returns null; otherwise the result has the same length and order as the
            // input.
            if (coordsW == null)
            {
                return null;
            }

            int alen = coordsW.Length;

            PointWithIndex[] points = new PointWithIndex[alen];
            RectangleRD rect = RenderAreaClipRect;
            float screenW = rect.Width;
            float screenH = rect.Height;
            float screenLeft = rect.Left;
            float screenTop = rect.Top;

            var wvMatrix = m_camera.m_cachedWVMatrix;

            Parallel.For(0, alen, ParallelSettings.Options, i =>
            {
                PointFloat3DWithIndex point = coordsW[i];

                Vector3 itemCoordsToCameraSpace =
                    Vector3.TransformCoordinate(
                        new Vector3(point.X, point.Y, point.Z), wvMatrix);

                // Convert camera space coords further to screen space coords.
                points[i] = new PointWithIndex((int)(screenW / 2.0 * itemCoordsToCameraSpace.X + screenW / 2.0 + screenLeft),
                                (int)(screenH / 2.0 + screenTop - (itemCoordsToCameraSpace.Y * screenH / 2.0)),
                                point.Index);
            });

            return points;
        }

        /// <summary>
        /// Blocks the calling thread until every handle in the array is signaled. The argument is
        /// typed object and is cast back to ManualResetEvent[].
        /// </summary>
        private void WaitAllEvents(object value)
        {
            ManualResetEvent[] events = value as ManualResetEvent[];
            WaitHandle.WaitAll(events);
        }

        /// <summary>
        /// Convert <see cref="SurfacePoint"/>[,] Y values to 3D world coords.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="series"></param>
        /// <returns></returns>
        internal float[,] ConvertSurfaceYValuesTo3DWorldCoords(SurfacePoint[,] data, SeriesBase3D series)
        {
            // Without an owning chart there is nothing to convert against, so null is returned.
            if (m_chart == null)
            {
                return null;
            }

            // The first dimension of data is read as z (rows) and the second as x (columns),
            // matching the data[z, x] indexing below.
            int rowCount = data.GetLength(0);
            int columnCount = data.GetLength(1);
            AxisY3D yAxis = (AxisY3D)series.m_YAxis;
            double heightDim = m_dimensions.m_dHeight;
            double yMin = yAxis.m_dMinimum;
            // yScale is world height per Y unit, or 0 when the Y range has zero length, so a flat
            // axis puts every value at the offset.
            double yScale = (yAxis.m_dMaximum - yAxis.m_dMinimum) != 0 ? m_dimensions.m_dHeight / (yAxis.m_dMaximum - yAxis.m_dMinimum) : 0;
            bool yLinear = yAxis.m_scaleType == ScaleType.Linear;
            float[,] result = new float[rowCount, columnCount];

            // A reversed Y axis negates both the height and the scale before any values are
            // mapped.
            if (yAxis.m_bReversed)
            {
                heightDim = -heightDim;
                yScale = -yScale;
            }

            // Half the height is added to every mapped value. Example: yMin 0, yMax 10, height 100
            // gives scale 10, and Y = 5 becomes 50 + 50 = 100. With the axis reversed, scale -10
            // gives -50, the sign correction turns it into 50, and the offset -50 gives 0.
            double offset = heightDim / 2;

            // The outer parallel loop runs over rows when there are no more rows than columns, and
            // over columns otherwise. Both branches compute the same value for each cell, and each
            // cell is written by exactly one iteration.
            if (rowCount <= columnCount)
            {

                Parallel.For(0, rowCount, ParallelSettings.Options, z =>
                {
                    for (int x = 0; x < columnCount; x++)
                    {
                        float yy;
                        if (yLinear)
                        {
                            yy = (float)((data[z, x].Y - yMin) * yScale);

                            if (yScale < 0)
                            {
                                yy = -yy;
                            }
                        }
                        else
                        {
                            // The log branch measures decades above yMin; Y values at or below
                            // zero give NaN or infinity.
                            yy = (float)((Math.Log10(data[z, x].Y) - Math.Log10(yMin)) * yScale);

                            if (yScale < 0)
                            {
                                yy = -yy;
                            }
                        }

                        result[z, x] = yy + (float)offset;
                    }
                });
            }
            else
            {
                // Same per-cell computation as the row branch, with the loops swapped.
                Parallel.For(0, columnCount, ParallelSettings.Options, x =>
                {
                    for (int z = 0; z < rowCount; z++)
                    {
                        float yy;
                        if (yLinear)
                        {
                            yy = (float)((data[z, x].Y - yMin) * yScale);

                            if (yScale < 0)
                            {
                                yy = -yy;
                            }
                        }
                        else
                        {
                            yy = (float)((Math.Log10(data[z, x].Y) - Math.Log10(yMin)) * yScale);

                            if (yScale < 0)
                            {
                                yy = -yy;
                            }
                        }

                        result[z, x] = yy + (float)offset;
                    }
                });
            }

            return result;
        }


        /// <summary>
        /// Convert SurfacePoints XYZ values to 3D world coords.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="series"></param>
        /// <returns></returns>
        internal Vector3[][] ConvertSeriesPoints3DTo3DWorldCoords(SurfacePoint[,] data, SeriesBase3D series)
        {
            // A null result is returned when the view has no owning chart, as in the surface Y
            // converter.
            if (m_chart == null)
            {
                return null;
            }

            // Missing axes are initialized before their ranges are read, as in
            // ConvertSeriesValueToScreenCoord.
            if (series.m_XAxis == null || series.m_YAxis == null || series.m_ZAxis == null)
            {
                series.InitAxes();
            }

            var xAxis = series.m_XAxis;
            var yAxis = series.m_YAxis;
            var zAxis = series.m_ZAxis;

            // The scales are world units per data unit on each axis, left at 0 for a zero-length
            // range so the division below is skipped.
            double xScale = 0;
            double yScale = 0;
            double zScale = 0;
            if (xAxis.m_dMaximum - xAxis.m_dMinimum != 0)
            {
                xScale = m_dimensions.m_dWidth / (xAxis.m_dMaximum - xAxis.m_dMinimum);
            }

            if (yAxis.m_dMaximum - yAxis.m_dMinimum != 0)
            {
                yScale = m_dimensions.m_dHeight / (yAxis.m_dMaximum - yAxis.m_dMinimum);
            }

            if (zAxis.m_dMaximum - zAxis.m_dMinimum != 0)
            {
                zScale = m_dimensions.m_dDepth / (zAxis.m_dMaximum - zAxis.m_dMinimum);
            }

            // Rows of data become the outer jagged dimension of the result, and columns become the
            // elements of each row.
            int rowCount = data.GetLength(0);
            int columnCount = data.GetLength(1);
            bool isXReveresed = xAxis.m_bReversed;
            bool isYReveresed = yAxis.m_bReversed;
            bool isZReveresed = zAxis.m_bReversed;

            bool xLinear = xAxis.m_scaleType == ScaleType.Linear;
            bool yLinear = yAxis.m_scaleType == ScaleType.Linear;
            bool zLinear = zAxis.m_scaleType == ScaleType.Linear;

            double widthDim = m_dimensions.m_dWidth;
            double heightDim = m_dimensions.m_dHeight;
            double depthDim = m_dimensions.m_dDepth;

            double xMin = xAxis.m_dMinimum;
            double yMin = yAxis.m_dMinimum;
            double zMin = zAxis.m_dMinimum;

            // Each row array is allocated inside its own parallel iteration, and result[i] is
            // written only by iteration i.
            Vector3[][] result = new Vector3[rowCount][];

            // A reversed axis negates its dimension and its scale. The negated scale is what the
            // per-point sign checks below test.
            if (isXReveresed)
            {
                widthDim = -widthDim;
                xScale = -xScale;
            }

            if (isYReveresed)
            {
                heightDim = -heightDim;
                yScale = -yScale;
            }

            if (isZReveresed)
            {
                depthDim = -depthDim;
                zScale = -zScale;
            }

            // When all three axes are linear, the fast path maps each point with one multiply per
            // component and no branching or logarithms.
            if (xLinear && yLinear && zLinear)
            {
                Parallel.For(0, rowCount, ParallelSettings.Options, i =>
                {
                    Vector3[] row = new Vector3[columnCount];
                    for (int x = 0; x < columnCount; x++)
                    {
                        row[x] = new Vector3(
                                        (float)((data[i, x].X - xMin) * xScale),
                                        (float)((data[i, x].Y - yMin) * yScale),
                                        (float)((data[i, x].Z - zMin) * zScale));
                    }
                    result[i] = row;

                });
            }
            else
            {
                Parallel.For(0, rowCount, ParallelSettings.Options, i =>
                {
                    Vector3[] row = new Vector3[columnCount];
                    for (int x = 0; x < columnCount; x++)
                    {
                        //X-coord
                        float xx;
                        // For the mixed case, each component separately picks the linear or Log10
                        // form and applies the negative-scale sign flip.
                        if (xLinear)
                        {
                            xx = (float)((data[i, x].X - xMin) * xScale);

                            if (xScale < 0)
                            {
                                xx = -xx;
                            }
                        }
                        else
                        {
                            xx = (float)((Math.Log10(data[i, x].X) - Math.Log10(xMin)) * xScale);

                            if (xScale < 0)
                            {
                                xx = -xx;
                            }
                        }

                        //Y-coord
                        float yy;
                        if (yLinear)
                        {
                            yy = (float)((data[i, x].Y - yMin) * yScale);

                            if (yScale < 0)
                            {
                                yy = -yy;
                            }
                        }
                        else
                        {
                            yy = (float)((Math.Log10(data[i, x].Y) - Math.Log10(yMin)) * yScale);

                            if (yScale < 0)
                            {
                                yy = -yy;
                            }
                        }

                        //Z-coord
                        float zz;
                        if (zLinear)
                        {
                            zz = (float)((data[i, x].Z - zMin) * zScale);

                            if (zScale < 0)
                            {
                                zz = -zz;
                            }
                        }
                        else
                        {
                            zz = (float)((Math.Log10(data[i, x].Z) - Math.Log10(zMin)) * zScale);

                            if (zScale < 0)
                            {
                                zz = -zz;
                            }
                        }

                        // The three components are combined into the world-space vector stored for
                        // this grid cell.
                        row[x] = new Vector3(xx, yy, zz);
                    }
                    result[i] = row;
                });
            }

            return result;
        }

        /// <summary>
        /// Move a point on 3D surface.
        /// </summary>
        /// <param name="axisBinding"></param>
        /// <param name="startPoint">Point to be moved.</param>
        /// <param name="destinationScreenCoordinate">Movement destination </param>
        /// <param name="dimension">Sets movement direction on 3D plane surface.</param>
        /// <param name="useDIP">Control own ZoomLevel/DPI awareness for 3D.</param>
        /// <returns>Returns 
        /// <see cref="PointDouble3D"/> 
        ///</returns>
        public PointDouble3D MovePoint(Axis3DBinding axisBinding,
                                        PointDouble3D startPoint,
                                        PointFloatXY destinationScreenCoordinate,
                                        MovementDimension dimension, bool useDIP = true)
        {
            // The binding picks the axis triple the same way as
            // ConvertLCCoordsToUnscalableScreenCoords(axisBinding, ...).
            AxisX3D xAxis;
            AxisY3D yAxis;
            AxisZ3D zAxis;
            if (axisBinding == Axis3DBinding.Primary)
            {
                xAxis = m_XAxisPrimary3D;
                yAxis = m_YAxisPrimary3D;
                zAxis = m_ZAxisPrimary3D;
            }
            else
            {
                xAxis = m_XAxisSecondary3D;
                yAxis = m_YAxisSecondary3D;
                zAxis = m_ZAxisSecondary3D;
            }

            // nvjsc holds the start point that the cached drag state was built for. The state is
            // rebuilt only when a different start point arrives; after FreeAxesDrawData or
            // FreeWallsDrawData, nvjsc is Double.MinValue, so almost any start point triggers a
            // rebuild.
            if (startPoint.X != nvjsc.X
                || startPoint.Y != nvjsc.Y
                || startPoint.Z != nvjsc.Z)
            {
                // The start point is mapped into axis world coordinates, which is the space the
                // camera ray and the planes use.
                float itemX = (float)xAxis.DataToAxisCoords(startPoint.X, m_dimensions.m_dWidth);
                float itemY = (float)yAxis.DataToAxisCoords(startPoint.Y, m_dimensions.m_dHeight);
                float itemZ = (float)zAxis.DataToAxisCoords(startPoint.Z, m_dimensions.m_dDepth);

                Vector3 itemCoords = new Vector3(itemX, itemY, itemZ);
                // The start point is projected to a pixel, and nvjsf is the camera ray through
                // that pixel.
                PointInt unit = ConvertLCCoordsToUnscalableScreenCoords(axisBinding, startPoint.X, startPoint.Y, startPoint.Z);

                nvjsf = GetCameraRayForScreenCoords(new Vector2(unit.X, unit.Y));

                // nvjsg keeps the camera-to-point distance, which the free 3D move uses later for
                // its depth correction.
                nvjsg = Vector3.Distance(itemCoords, m_camera.m_position);

                // The plane nvjse passes through the start point with its normal along the
                // camera-to-point direction, so it faces the camera.
                Vector3 normalA = itemCoords - m_camera.m_position;

                nvjse = new Plane(itemCoords, normalA);

                // nvjsh is where the ray meets that plane, and nvjsd is the same spot in data
                // values; later moves are measured from nvjsd. nvjsc is updated only when the
                // intersection succeeds, so a failed setup is retried on the next call.
                if (nvjse.Intersects(ref nvjsf, out nvjsh))
                {
                    nvjsd.X = xAxis.AxisCoordToAxisValue(nvjsh.X, m_dimensions.m_dWidth);
                    nvjsd.Y = yAxis.AxisCoordToAxisValue(nvjsh.Y, m_dimensions.m_dHeight);
                    nvjsd.Z = zAxis.AxisCoordToAxisValue(nvjsh.Z, m_dimensions.m_dDepth);

                    nvjsc.X = startPoint.X;
                    nvjsc.Y = startPoint.Y;
                    nvjsc.Z = startPoint.Z;
                }
            }

            float mouseX = (float)destinationScreenCoordinate.X;
            float mouseY = (float)destinationScreenCoordinate.Y;

            // With useDIP, the destination is given in device-independent units and is converted
            // to pixels before the ray is built.
            if (useDIP)
            {
                mouseX = DpiHelper.DipToPx(mouseX, true);
                mouseY = DpiHelper.DipToPx(mouseY, true);
            }

            Ray ray = GetCameraRayForScreenCoords(new Vector2(mouseX, mouseY));
            // The result starts as NaN; every branch below overwrites all three components before
            // returning.
            PointDouble3D difVec = new PointDouble3D(double.NaN, double.NaN, double.NaN);

            // The camera-facing plane is the default. Each of the three two-axis combinations
            // replaces it with an axis-aligned plane through nvjsh that holds the third axis
            // constant. A single axis, or all three, keeps the camera-facing plane.
            Plane mPlane = nvjse;
            if (dimension.HasFlag(MovementDimension.X)
                && dimension.HasFlag(MovementDimension.Y)
                && !dimension.HasFlag(MovementDimension.Z))
            {
                //Now we can move point only in X Y coords with Z constant.
                mPlane = new Plane(nvjsh, new Vector3(0, 0, 1));
            }
            else if (dimension.HasFlag(MovementDimension.X)
                && !dimension.HasFlag(MovementDimension.Y)
                      && dimension.HasFlag(MovementDimension.Z))
            {
                // Now we can move point only in X Z coords with Y constant.
                mPlane = new Plane(nvjsh, new Vector3(0, 1, 0));
            }
            else if (!dimension.HasFlag(MovementDimension.X)
                && dimension.HasFlag(MovementDimension.Y)
                        && dimension.HasFlag(MovementDimension.Z))
            {
                // Now we can move point only in Y Z coords with X constant.
                mPlane = new Plane(nvjsh, new Vector3(1, 0, 0));
            }

            // If the mouse ray misses the plane, the point stays where it started.
            if (mPlane.Intersects(ref ray, out Vector3 mouseIntersection))
            {
                // With all three axes free, the hit point is slid along the camera direction so
                // its distance from the camera matches nvjsg. Example: nvjsg 10 and a hit 12 away
                // give a correction of -2 along the direction, pulling the hit 2 units toward the
                // camera.
                if (dimension.HasFlag(MovementDimension.X)
                 && dimension.HasFlag(MovementDimension.Y)
                    && dimension.HasFlag(MovementDimension.Z))
                {
                    //We use depth correction only when moving in 3d.
                    float distFactor = Vector3.Distance(mouseIntersection, m_camera.m_position);
                    Vector3 directionFactor = (mouseIntersection - m_camera.m_position);
                    directionFactor.Normalize();

                    Vector3 corr = (nvjsg - distFactor) * directionFactor;

                    mouseIntersection += corr;
                }

                // The result is the start point plus, for each enabled axis, the data-space
                // difference between the hit and nvjsd. Example: start X 20, nvjsd.X 5, hit maps
                // to 8, so the new X is 23.
                difVec.X = startPoint.X;
                difVec.Y = startPoint.Y;
                difVec.Z = startPoint.Z;

                if (dimension.HasFlag(MovementDimension.X))
                {
                    difVec.X += (xAxis.AxisCoordToAxisValue(mouseIntersection.X, m_dimensions.m_dWidth) - nvjsd.X);
                }

                if (dimension.HasFlag(MovementDimension.Y))
                {
                    difVec.Y += (yAxis.AxisCoordToAxisValue(mouseIntersection.Y, m_dimensions.m_dHeight) - nvjsd.Y);
                }

                if (dimension.HasFlag(MovementDimension.Z))
                {
                    difVec.Z += (zAxis.AxisCoordToAxisValue(mouseIntersection.Z, m_dimensions.m_dDepth) - nvjsd.Z);
                }

                // A non-finite result, such as one produced by a log axis, falls back to the
                // unchanged start point.
                if (double.IsNaN(difVec.X) || double.IsNaN(difVec.Y) || double.IsNaN(difVec.Z)
                    || double.IsInfinity(difVec.X) || double.IsInfinity(difVec.Y) || double.IsInfinity(difVec.Z))
                {
                    difVec.X = startPoint.X;
                    difVec.Y = startPoint.Y;
                    difVec.Z = startPoint.Z;
                }
            }
            else
            {
                // With no intersection, the start point is returned as it was.
                difVec.X = startPoint.X;
                difVec.Y = startPoint.Y;
                difVec.Z = startPoint.Z;
            }

            return difVec;
        }
        #endregion public methods

        #region private and internal methods

        /// <summary>
        /// Handles a property change of a child object of the view.
        /// </summary>
        /// <param name="objX">Object, which caused the change.</param>
        internal override void OnChildPropertyChanged(object objX, object objY, uint changeFlags, string text)
        {
            // Only axis, camera and dimension changes set this flag; it later marks point-line
            // series for a data update.
            bool isRenderNeeded = false;

            if (objX is Axis3DBase)
            {
                // A range or scale-range change also invalidates grid-line bindings and any
                // polygon, mesh model or volume model bound to that axis. Any other axis change
                // frees only the axis draw data.
                if ((changeFlags & (uint)PropertyChangedFlags.RangeChanged) == (uint)PropertyChangedFlags.RangeChanged
                    || (changeFlags & (uint)PropertyChangedFlags.ScaleRangeChanged) == (uint)PropertyChangedFlags.ScaleRangeChanged)
                {
                    RebindAxisForGridLines((Axis3DBase)objX);
                    FreePolygonsDrawData((Axis3DBase)objX);
                    FreeMeshModelsDrawData((Axis3DBase)objX);
                    FreeVolumeModelsDrawData((Axis3DBase)objX);
                }

                FreeDrawData((Axis3DBase)objX);

                isRenderNeeded = true;
            }

            if (objX is SeriesBase3D)
            {
                // The series frees its own draw data only when its data container changed.
                if ((changeFlags & (uint)PropertyChangedFlags.SeriesDataContainerChanged) == (uint)PropertyChangedFlags.SeriesDataContainerChanged)
                {
                    ((SeriesBase3D)objX).FreeDrawData();
                }
            }

            // A wall change frees the draw data of all six walls, not just the wall that changed.
            if (objY is WallBase)
            {
                FreeWallsDrawData();
                m_bLegendBoxModifyFinished = true;
            }

            if (objY is SeriesTitle3D
                || objY is LegendBox3D)
            {
                // The legend is rebuilt only when it exists and is visible.
                if (m_legendBox3D != null && m_legendBox3D.m_bVisible)
                {
                    RefreshLegendBox();
                }
            }

            // A camera change invalidates all view-dependent data, because axes, walls and series
            // buffers were built for the old view.
            if (objX is Camera3D)
            {
                FreeAxesDrawData();
                UpdateSeriesDirectXDataContainers(ReleaseMode.ViewChanged);
                FreeWallsDrawData();
                isRenderNeeded = true;

                // Series data is re-sent to the 3D program only when the flags report a rotation
                // or zoom change.
                if (((ChildPropertyChangedFlags)changeFlags).HasFlag(ChildPropertyChangedFlags.View3DRotationAndOrZoomChanged))
                {
                    UpdateUsedSeriesDataTo3DProgram();
                }
            }

            if (objY is BarViewOptions3D)
            {
                UpdateBarViewedSeriesData(false);
            }

            // Resizing the 3D box invalidates axes, walls, bars, series buffers and zoom levels,
            // and then every surface and point-line series.
            if (objY == m_dimensions)
            {
                FreeAxesDrawData();
                FreeWallsDrawData();
                UpdateBarViewedSeriesData(false);
                UpdateWallsOnDimensionChange();
                UpdateSeriesDirectXDataContainers(ReleaseMode.ViewChanged);
                UpdateAxisZoomLevelOnDimensionChange();
                UpdateWallZoomLevelOnDimensionChange();


                // Surface series rebuild for the new fill mode, while point-line series are only
                // flagged, so their data is refreshed later.
                foreach (SeriesBase3D serieBase in GetAll3DSeries())
                {
                    if (serieBase is SurfaceSeries3DBase)
                    {
                       ((SurfaceSeries3DBase)serieBase).UpdateSeriesWithNewSurfaceFillMode();
                    }
                    else if (serieBase is PointLineSeries3D)
                    {
                        (serieBase as PointLineSeries3D).m_bUpdateSeriesWithNewDataSet = true;
                    }
                }

                isRenderNeeded = true;
            }

            if(objX is Annotation3D)
            {
                Annotation3D annot = (Annotation3D)objX;
                // A text change only updates the annotation label; any other annotation change
                // frees its draw data with ObjectChanged.
                if ((changeFlags & (uint)CommonChildPropertyChangedFlags.StringChanged) == (uint)CommonChildPropertyChangedFlags.StringChanged)
                {
                    UpdateAnnotationLabel(annot, text, this);
                }
                else
                {
                    annot.FreeDrawData(ReleaseMode.ObjectChanged);
                }
            }

            // The legend is also refreshed after any change that leaves an axis zoom level
            // updated, when the legend is visible.
            if (m_legendBox3D != null && m_legendBox3D.m_bVisible && IsAxisZoomLevelUpdated())
            {
                RefreshLegendBox();
            }

            // A connect-state change of a child item refreshes the legend whatever the source
            // object is.
            if ((changeFlags & (uint)CommonChildPropertyChangedFlags.ChildItemConnectStateChanged) == (uint)CommonChildPropertyChangedFlags.ChildItemConnectStateChanged)
            {
                RefreshLegendBox();
            }

            if (objX is Camera3D)
            {
                // m_transform is cleared so it is recomputed for the new camera. The event carries
                // the camera, this view and the chart.
                m_transform = null;
                m_bLegendBoxModifyFinished = true;
                if (nvjom != null)
                {
                    RenderControl.RaiseEvent(nvjom, new object[] { m_camera, this, m_chart });
                }
            }

            if (objY == m_dimensions)
            {
                // The dimensions event carries the new width, height and depth, followed by this
                // view and the chart.
                m_transform = null;
                m_bLegendBoxModifyFinished = true;
            
                if (nvjon != null)
                {
                    RenderControl.RaiseEvent(nvjon, new object[] { m_dimensions.m_dWidth, m_dimensions.m_dHeight, m_dimensions.m_dDepth, this, m_chart });
                }
            }

            if (isRenderNeeded)
            {
                // A null point-line list is treated as empty, so the loop runs only when the list
                // exists.
                var plSeries = m_listPointLineSeries3D;
                foreach (var item in plSeries ?? Enumerable.Empty<PointLineSeries3D>())
                {
                    item.m_bUpdateSeriesWithNewDataSet = true;
                }
            }

            // The base handler receives this view as the source object, not the original objX.
            base.OnChildPropertyChanged(this, objY, changeFlags, text);
        }

        /// <summary>
        /// Release GDI+ and DirectX resources.
        /// </summary>
        /// <param name="mode">Release mode used for the resources</param>
        internal void Release3DResources(ReleaseMode mode)
        {
            // The mode is stored first because FreeDrawData reads m_releaseMode when it releases
            // the series containers and the data cursor.
            m_releaseMode = mode;
            FreeDrawData();
        }

        /// <summary>
        /// Set graphic resources inused to null.
        /// </summary>
        /// 
        internal override void FreeDrawData()
        {
            // The legend box frees its own resources before the shared axes and walls are freed.
            if (m_legendBox3D != null)
            {
                m_legendBox3D.FreeDrawData();
            }

            FreeAxesDrawData();
            FreeWallsDrawData();
            // After freeing, the legend, matrix cache, walls, bars, zoom levels and series
            // containers are rebuilt or released in this fixed order.
            RefreshLegendBox();
            Release3DCachedWVPMatrix();
            UpdateWallsOnDimensionChange();
            UpdateBarViewedSeriesData(false);
            UpdateAxisZoomLevelOnDimensionChange();
            UpdateWallZoomLevelOnDimensionChange();
            UpdateSeriesDirectXDataContainers(m_releaseMode);

            if (nvjsi != null)
            {
                nvjsi.FreeDrawData();
            }

            // nvjru and nvjrv are disposed and set to null, so any later use must create new
            // instances.
            if (nvjru != null)
            {
                nvjru.Dispose();
                nvjru = null;
            }

            if (nvjrv != null)
            {
                nvjrv.Dispose();
                nvjrv = null;
            }

            if (m_dataCursor != null)
            {
                m_dataCursor.FreeDrawData(m_releaseMode);
            }

            // The base class frees its own data last, after every 3D-specific resource.
            base.FreeDrawData();
        }

        /// <summary>
        /// Frees polygons whose X, Y or Z axis is the given axis. A polygon that has no axes yet is
        /// bound to this view's axes first, so the comparison sees its real bindings; this binding
        /// is a side effect of the call.
        /// </summary>
        private void FreePolygonsDrawData(Axis3DBase axis)
        {
            if (m_listPolygons != null)
            {
                foreach (Polygon3D polygon in m_listPolygons)
                {
                    if (polygon != null)
                    {
                        if (polygon.m_XAxis == null || polygon.m_YAxis == null || polygon.m_ZAxis == null)
                        {
                            polygon.AssignAxes(this);
                        }

                        if (polygon.m_XAxis == axis || polygon.m_YAxis == axis || polygon.m_ZAxis == axis)
                        {
                            polygon.FreeDrawData();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pass as FreePolygonsDrawData, applied to mesh models.
        /// </summary>
        private void FreeMeshModelsDrawData(Axis3DBase axis)
        {
            if (m_listMeshModels != null)
            {
                foreach (MeshModel model in m_listMeshModels)
                {
                    if (model != null)
                    {
                        if (model.m_XAxis == null || model.m_YAxis == null || model.m_ZAxis == null)
                        {
                            model.AssignAxes(this);
                        }

                        if (model.m_XAxis == axis || model.m_YAxis == axis || model.m_ZAxis == axis)
                        {
                            model.FreeDrawData();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pass as FreePolygonsDrawData, applied to volume models.
        /// </summary>
        private void FreeVolumeModelsDrawData(Axis3DBase axis)
        {
            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel volume in m_listVolumeModels)
                {
                    if (volume != null)
                    {
                        if (volume.m_XAxis == null || volume.m_YAxis == null || volume.m_ZAxis == null)
                        {
                            volume.AssignAxes(this);
                        }

                        if (volume.m_XAxis == axis || volume.m_YAxis == axis || volume.m_ZAxis == axis)
                        {
                            volume.FreeDrawData();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Frees all six axes; axes that are null are skipped.
        /// </summary>
        internal override void FreeAxesDrawData()
        {
            FreeAxisDrawData(m_XAxisPrimary3D);
            FreeAxisDrawData(m_XAxisSecondary3D);
            FreeAxisDrawData(m_YAxisPrimary3D);
            FreeAxisDrawData(m_YAxisSecondary3D);
            FreeAxisDrawData(m_ZAxisPrimary3D);
            FreeAxisDrawData(m_ZAxisSecondary3D);

            // Resetting nvjsc makes the next MovePoint call rebuild its drag plane against the
            // freed axes.
            nvjsc = new PointDouble3D(Double.MinValue, Double.MinValue, Double.MinValue);
        }

        private void FreeAxisDrawData(Axis3DBase axis)
        {
            if (axis != null)
            {
                axis.FreeDrawData();
            }
        }

        /// <summary>
        /// Each of the six walls is freed if present, and the drag state is reset as in
        /// FreeAxesDrawData.
        /// </summary>
        internal void FreeWallsDrawData()
        {
            if(m_wallBack != null)
            {
                m_wallBack.FreeDrawData();
            }

            if(m_wallFront != null)
            {
                m_wallFront.FreeDrawData();
            }

            if (m_wallLeft != null)
            {
                m_wallLeft.FreeDrawData();
            }

            if (m_wallRight != null)
            {
                m_wallRight.FreeDrawData();
            }

            if (m_wallTop != null)
            {
                m_wallTop.FreeDrawData();
            }

            if (m_wallBottom != null)
            {
                m_wallBottom.FreeDrawData();
            }

            nvjsc = new PointDouble3D(Double.MinValue, Double.MinValue, Double.MinValue);
        }

        /// <summary>
        /// Get all six walls
        /// </summary>
        /// <returns>Wall configuration</returns>
        public List<WallBase> GetWalls()
        {
            // Walls are collected in the order back, front, bottom, top, left, right, and null
            // walls are skipped, so the list holds 0 to 6 items.
            List<WallBase> list = new List<WallBase>();

            if (m_wallBack != null)
            {
                list.Add(m_wallBack);
            }
            if (m_wallFront != null)
            {
                list.Add(m_wallFront);
            }
            if (m_wallBottom != null)
            {
                list.Add(m_wallBottom);
            }
            if (m_wallTop != null)
            {
                list.Add(m_wallTop);
            }
            if (m_wallLeft != null)
            {
                list.Add(m_wallLeft);
            }
            if (m_wallRight != null)
            {
                list.Add(m_wallRight);
            }

            return list;
        }

        /// <summary>
        /// Check if given position is inside current Graph wall area
        /// </summary>
        /// <param name="x">Horizontal position within chart</param>
        /// <param name="y">Vertical position within chart</param>
        /// <param name="useDIP">Control own ZoomLevel/DPI awareness for 3D.</param>
        /// <returns></returns>
        [Description("Finds out if the given position is over graph area")]
        public bool IsPositionOverGraphArea(int x, int y, bool useDIP = false)
        {
            // With useDIP, the coordinates are converted to pixels in place before the test.
            if (useDIP)
            {
                UserInteractiveObject.ConvertDpiToPx(ref x, ref y);
            }

            return PositionOverGraph(new CoordXY(x, y));
        }

        /// <summary>
        /// Used for 3d rendering / overlapping elements checkings.
        /// </summary>
        /// <param name="coord">Chart coordinate</param>
        /// <returns></returns>
        protected override bool PositionOverGraph(CoordXY coord)
        {
            // The chart-relative position is converted to framework pixels before it is compared
            // with the margins.
            PointInt PositionInPx = CoordinateConverter.Ultimate2DRelativeCoordinatesToFramework(new Double2(coord.X, coord.Y), CoordinateConversionMode.Default);

            int PositionX = PositionInPx.X;
            int PositionY = PositionInPx.Y;
            // Points outside the margin-bounded render area are rejected before any ray is cast.
            if (PositionX < m_iMarginLeft || PositionX > RenderControl.Width - m_iMarginRight || PositionY < m_iMarginTop || PositionY > RenderControl.Height - m_iMarginBottom)
            {
                return false;
            }
            Ray mouseLocationRay = GetCameraRayForScreenCoords(new Vector2(PositionX, PositionY));

            Vector3 Location;
            // The graph cube is centered at the origin and spans plus or minus half of each
            // dimension. Example: width 100 means X from -50 to 50.
            float w = (float)(m_dimensions.m_dWidth / 2);
            float h = (float)(m_dimensions.m_dHeight / 2);
            float d = (float)(m_dimensions.m_dDepth / 2);

            // The three plane tests are tried in order XY, XZ, YZ. The first intersection that
            // lies within that face's bounds returns true; if none does, the result is false.
            if (mPlaneXYCube(ref mouseLocationRay, out Location) && -w <= Location.X && Location.X <= w && -h <= Location.Y && Location.Y <= h)
            {
                return true;
            }
            if (mPlaneXZCube(ref mouseLocationRay, out Location) && -w <= Location.X && Location.X <= w && -d <= Location.Z && Location.Z <= d)
            {
                return true;
            }
            if (mPlaneYZCube(ref mouseLocationRay, out Location) && -h <= Location.Y && Location.Y <= h && -d <= Location.Z && Location.Z <= d)
            {
                return true;
            }

            return false;
        }

        #endregion private and internal methods
    }
}
