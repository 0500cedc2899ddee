using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using SharpDX;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    #region 3D view class

    [Serializable]
    [Description("3D view class.")]
    public partial class View3D : View3DBase
    {
        #region Attributes

        internal AxisX3D m_XAxisPrimary3D;
        internal AxisX3D m_XAxisSecondary3D;
        internal AxisY3D m_YAxisPrimary3D;
        internal AxisY3D m_YAxisSecondary3D;
        internal AxisZ3D m_ZAxisPrimary3D;
        internal AxisZ3D m_ZAxisSecondary3D;

        internal PointLineSeries3DCollection m_listPointLineSeries3D;
        internal BarSeries3DCollection m_listBarSeries3D;
        internal SurfaceMeshSeries3DCollection m_listSurfaceMeshSeries3D;
        internal SurfaceGridSeries3DCollection m_listSurfaceGridSeries3D;
        internal WaterfallSeries3DCollection m_listWaterfallSeries3D;

        internal Annotation3DCollection m_listAnnotations;

        #endregion

        #region Properties

        /// <summary>
        /// Returns the SurfaceMeshSeries3D list attached to the view.
        /// </summary>
        public SurfaceMeshSeries3DCollection SurfaceMeshSeries3D { get; set; }

        /// <summary>
        /// Returns the SurfaceGridSeries3D list attached to the view.
        /// </summary>
        public SurfaceGridSeries3DCollection SurfaceGridSeries3D { get; set; }

        /// <summary>
        /// Returns the WaterfallSeries3D list attached to the view.
        /// </summary>
        public WaterfallSeries3DCollection WaterfallSeries3D { get; set; }

        /// <summary>
        /// Returns the PointLineSeries3D list attached to the view.
        /// </summary>
        public PointLineSeries3DCollection PointLineSeries3D { get; set; }

        /// <summary>
        /// Returns the BarSeries3D list attached to the view.
        /// </summary>
        public BarSeries3DCollection BarSeries3D { get; set; }

        /// <summary>
        /// Returns the Annotation3D list attached to the view.
        /// </summary>
        public Annotation3DCollection Annotations { get; set; }

        #endregion

        /// <summary>
        /// Gets a list of series attached to the given axis.
        /// </summary>
        /// <param name="axis">Axis to check.</param>
        /// <returns>
        /// List of Series that are attached to the given axis.
        /// </returns>
        public List<SeriesBase3D> Get3DSeriesOfAxis(Axis3DBase axis)
        {
            // The methods here fetch the series list by axis; the returned list is new on each
            // call and holds each matching series at most once per collection.
            var list = new List<SeriesBase3D>();

            if (m_listSurfaceGridSeries3D != null)
            {
                foreach (SurfaceGridSeries3D series in m_listSurfaceGridSeries3D)
                {
                    // This saves rendering data before the axis test, so every series in the
                    // collection is prepared even when it does not belong to the axis. The null
                    // check guards only this call: the next statement dereferences the series
                    // anyway, so a null entry still throws.
                    if (series != null)
                        series.SaveDataFor3DRendering(this);

                    // Missing axis references are resolved before the comparison. Otherwise a
                    // series with an unresolved axis would never match and would be left out of
                    // the list.
                    if (series.m_xAxis == null || series.m_yAxis == null || series.m_zAxis == null)
                        series.RefreshAxesReferenceProperties();

                    // Matching is by reference identity, and any one of the three axes is enough.
                    // A series bound to the axis on two dimensions is still added only once.
                    if (series.m_xAxis == axis || series.m_yAxis == axis || series.m_zAxis == axis)
                    {
                        list.Add(series);
                    }
                }
            }
            if (m_listSurfaceMeshSeries3D != null)
            {
                foreach (SurfaceMeshSeries3D series in m_listSurfaceMeshSeries3D)
                {
                    if (series != null)
                        series.SaveDataFor3DRendering(this);

                    if (series.m_xAxis == null || series.m_yAxis == null || series.m_zAxis == null)
                        series.RefreshAxesReferenceProperties();

                    if (series.m_xAxis == axis || series.m_yAxis == axis || series.m_zAxis == axis)
                    {
                        list.Add(series);
                    }
                }
            }
            if (m_listWaterfallSeries3D != null)
            {
                foreach (WaterfallSeries3D series in m_listWaterfallSeries3D)
                {
                    if (series != null)
                        series.SaveDataFor3DRendering(this);

                    if (series.m_xAxis == null || series.m_yAxis == null || series.m_zAxis == null)
                        series.RefreshAxesReferenceProperties();

                    if (series.m_xAxis == axis || series.m_yAxis == axis || series.m_zAxis == axis)
                    {
                        list.Add(series);
                    }
                }
            }
            if (m_listPointLineSeries3D != null)
            {
                foreach (PointLineSeries3D series in m_listPointLineSeries3D)
                {
                    if (series != null)
                        series.SaveDataFor3DRendering(this);

                    if (series.m_xAxis == null || series.m_yAxis == null || series.m_zAxis == null)
                        series.RefreshAxesReferenceProperties();

                    if (series.m_xAxis == axis || series.m_yAxis == axis || series.m_zAxis == axis)
                    {
                        list.Add(series);
                    }
                }
            }
            if (m_listBarSeries3D != null)
            {
                foreach (BarSeries3D series in m_listBarSeries3D)
                {
                    if (series != null)
                        series.SaveDataFor3DRendering(this);

                    if (series.m_xAxis == null || series.m_yAxis == null || series.m_zAxis == null)
                        series.RefreshAxesReferenceProperties();

                    if (series.m_xAxis == axis || series.m_yAxis == axis || series.m_zAxis == axis)
                    {
                        list.Add(series);
                    }
                }
            }

            return list;
        }

        #region DestroyDataFromAxis

        /// <summary>
        /// This frees the draw data of every series and annotation bound to the axis, so they are
        /// rebuilt on the next render. It relies on Get3DSeriesOfAxis, which has already saved
        /// render data and resolved the axes of every series it returns.
        /// </summary>
        private void DestroyDataFromAxis(Axis3DBase axis)
        {
            foreach (SeriesBase3D s in Get3DSeriesOfAxis(axis))
            {
                if (s != null)
                {
                    if (s.m_xAxis == null || s.m_yAxis == null || s.m_zAxis == null)
                        s.SaveDataFor3DRendering(this);

                    // Series returned by Get3DSeriesOfAxis already matched the axis, so this
                    // re-check only matters if saving data above changed the axis references.
                    if (s.m_xAxis == axis || s.m_yAxis == axis || s.m_zAxis == axis)
                        s.FreeDrawData();

                    // Surface series keep separate plane data that depends on the Y axis, so it is
                    // freed only when a Y-dimension axis changes.
                    if (s is SurfaceSeries3DBase && axis.m_dimension == AxisDimension3D.Y)
                        ((SurfaceSeries3DBase) s).FreeSurfacePlaneData();
                }
            }

            // The annotation collection is iterated without a null check, unlike the series
            // collections. It must be assigned before this runs.
            foreach (Annotation3D ann in m_listAnnotations)
            {
                if (ann != null)
                {
                    if (ann.m_xAxis == null || ann.m_yAxis == null || ann.m_zAxis == null)
                        ann.SaveDataFor3DRendering(this);

                    // Annotations free their data with the ordinary font from the singleton
                    // instead of a font of their own.
                    if (ann.m_xAxis == axis || ann.m_yAxis == axis || ann.m_zAxis == axis)
                        ann.FreeDrawData(Singleton.OrdinaryFont);
                }
            }
        }

        /// <summary>
        /// This frees the draw data of the grid walls the axis reports, so grid lines are rebuilt
        /// after the axis changes.
        /// </summary>
        private void DestroyGridData(Axis3DBase axis)
        {
            List<WallBase> list = axis.GetGridWalls();
            foreach (WallBase wall in list)
            {
                wall.FreeDrawData();
            }
        }

        #endregion

        internal Vector3 Convert3DWorldCoordToWorldCoord(double x, double y, double z, SeriesBase3D series)
        {
            if (series.m_xAxis == null || series.m_yAxis == null || series.m_zAxis == null)
                series.RefreshAxesReferenceProperties();

            // When the axes still cannot be resolved, the origin is returned instead of throwing.
            // Callers cannot tell this apart from a real point at the origin.
            if (series.m_xAxis == null || series.m_yAxis == null || series.m_zAxis == null)
                return new Vector3(0, 0, 0);

            return Point3DToCoordW(x,y,z,series.m_xAxis, series.m_yAxis, series.m_zAxis);
        }

        #region ConvertSeriesValueTo3DWorldCoord

        /// <summary>
        /// Converts 3D points to 3D world coordinates.
        /// </summary>
        /// <param name="series">Series to which the coordinates will be converted.</param>
        /// <param name="x">X-value to convert to 3D space.</param>
        /// <param name="y">Y-value to convert to 3D space.</param>
        /// <param name="z">Z-value to convert to 3D space.</param>
        /// <returns>
        /// Point in 3D coordinates.
        /// </returns>
        public PointDouble3D ConvertSeriesValueTo3DWorldCoord(SeriesBase3D series, double x, double y, double z)
        {
            // Only a refresh is attempted here. If it leaves an axis null, the scaling call below
            // throws a NullReferenceException.
            if (series.m_xAxis == null || series.m_yAxis == null || series.m_zAxis == null)
                series.RefreshAxesReferenceProperties();

            return new PointDouble3D(
                                series.m_xAxis.GetScaledValue(x, m_dimensions.m_dWidth),
                                series.m_yAxis.GetScaledValue(y, m_dimensions.m_dHeight),
                                series.m_zAxis.GetScaledValue(z, m_dimensions.m_dDepth));
        }

        /// <summary>
        /// Converts 3D points to 3D world coordinates.
        /// </summary>
        /// <param name="polygon">Polygon whose axes are used for the conversion.</param>
        /// <param name="point">Point that will be converted.</param>
        /// <returns>
        /// Point in 3D coordinates.
        /// </returns>
        internal PointDouble3D ConvertSeriesValueTo3DWorldCoord(Polygon3D polygon, PointDouble3D point)
        {
            // A polygon with an unbound axis yields PointDouble3D.Empty, and no refresh is
            // attempted.
            if (polygon.m_xAxis == null || polygon.m_yAxis == null || polygon.m_zAxis == null)
                return PointDouble3D.Empty;

            return new PointDouble3D(
                polygon.m_xAxis.GetScaledValue(point.X, m_dimensions.m_dWidth),
                polygon.m_yAxis.GetScaledValue(point.Y, m_dimensions.m_dHeight),
                polygon.m_zAxis.GetScaledValue(point.Z, m_dimensions.m_dDepth));
        }

        /// <summary>
        /// Converts 3D points to 3D world coordinates.
        /// </summary>
        /// <param name="axisx">X-axis used for the conversion.</param>
        /// <param name="axisy">Y-axis used for the conversion.</param>
        /// <param name="axisz">Z-axis used for the conversion.</param>
        /// <param name="x">X-value to convert to 3D space.</param>
        /// <param name="y">Y-value to convert to 3D space.</param>
        /// <param name="z">Z-value to convert to 3D space.</param>
        /// <returns>
        /// Point in 3D coordinates.
        /// </returns>
        internal Vector3 ConvertSeriesValueTo3DWorldCoord(AxisX3D axisx, AxisY3D axisy, AxisZ3D axisz, double x, double y,  double z)
        {
            return new Vector3(
                                axisx.GetScaledValue(x, m_dimensions.m_dWidth),
                                axisy.GetScaledValue(y, m_dimensions.m_dHeight),
                                axisz.GetScaledValue(z, m_dimensions.m_dDepth));
        }

        /// <summary>
        /// Converts 3D points to 3D world coordinates.
        /// </summary>
        /// <param name="axisx">X-axis used for the conversion.</param>
        /// <param name="axisy">Y-axis used for the conversion.</param>
        /// <param name="axisz">Z-axis used for the conversion.</param>
        /// <param name="point">Point that will be converted.</param>
        /// <returns>
        /// Point in 3D coordinates.
        /// </returns>
        internal Vector3 ConvertSeriesValueTo3DWorldCoord(AxisX3D axisx, AxisY3D axisy, AxisZ3D axisz, PointDouble3D point)
        {
            return new Vector3(
                                axisx.GetScaledValue(point.X, m_dimensions.m_dWidth),
                                axisy.GetScaledValue(point.Y, m_dimensions.m_dHeight),
                                axisz.GetScaledValue(point.Z, m_dimensions.m_dDepth));
        }


        /// <summary>
        /// Converts 3D points to 3D world coordinates (parallel for more than 20000 points).
        /// </summary>
        /// <param name="series">Series to which the coordinates will be converted.</param>
        /// <param name="points">Points that will be converted.</param>
        /// <returns>
        /// Points in 3D coordinates.
        /// </returns>
        public CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords(SeriesBase3D series, SeriesPointCompact3D[] points)
        {
            return ConvertSeriesPointsTo3DWorldCoords<SeriesPointCompact3D>(series, points);
        }

        /// <summary>
        /// Converts 3D points to 3D world coordinates (parallel for more than 20000 points).
        /// </summary>
        /// <param name="series">Series to which the coordinates will be converted.</param>
        /// <param name="points">Points that will be converted.</param>
        /// <returns>
        /// Points in 3D coordinates.
        /// </returns>
        public CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords(SeriesBase3D series, SeriesPointCompactColored3D[] points)
        {
            return ConvertSeriesPointsTo3DWorldCoords<SeriesPointCompactColored3D>(series, points);
        }

        /// <summary>
        /// Converts 3D points to 3D world coordinates (parallel for more than 20000 points).
        /// </summary>
        /// <param name="series">Series to which the coordinates will be converted.</param>
        /// <param name="points">Points that will be converted.</param>
        /// <returns>
        /// Points in 3D coordinates.
        /// </returns>
        public CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords(SeriesBase3D series, SeriesPoint3D[] points)
        {
            return ConvertSeriesPointsTo3DWorldCoords<SeriesPoint3D>(series, points);
        }

        /// <summary>
        /// Converts 3D points to 3D world coordinates (parallel for more than 20000 points).
        /// </summary>
        /// <param name="series">Series to which the coordinates will be converted.</param>
        /// <param name="points">Points that will be converted.</param>
        /// <returns>
        /// Points in 3D coordinates.
        /// </returns>
        private CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords<T>(SeriesBase3D series, T[] points)
        {
            // The helper carries all per-call state into the parallel worker, so concurrent
            // conversions do not share fields on the view.
            ConvertPointsHelper<T> obj = new ConvertPointsHelper<T>();

            // Null and empty arrays both return null, not an empty array.
            if (points == null || points.Length <= 0)
                return null;

            int size = points.Length;

            if (series.m_xAxis == null || series.m_yAxis == null || series.m_zAxis == null)
                series.RefreshAxesReferenceProperties();

            obj.m_coordsW = new CoordXYZ[size];

            // The casts assume the series axes are the concrete X, Y and Z axis types. A
            // mismatched axis throws InvalidCastException here.
            obj.m_axisx = (AxisX3D)series.m_xAxis;
            obj.m_axisy = (AxisY3D)series.m_yAxis;
            obj.m_axisz = (AxisZ3D)series.m_zAxis;

            obj.m_3Dwidth = m_dimensions.m_dWidth;
            obj.m_3Dheight = m_dimensions.m_dHeight;
            obj.m_3Ddepth = m_dimensions.m_dDepth;

            // The minimum, maximum and scale are read once before the loop, so all points use one
            // consistent snapshot even if the axis changes during the conversion.
            obj.m_dMinX = obj.m_axisx.m_dMinimum;
            double maxX = obj.m_axisx.m_dMaximum;

            obj.m_dMinY = obj.m_axisy.m_dMinimum;
            double maxY = obj.m_axisy.m_dMaximum;

            obj.m_dMinZ = obj.m_axisz.m_dMinimum;
            double maxZ = obj.m_axisz.m_dMaximum;

            obj.m_scaleWidth = 0;

            // A zero-width range leaves the scale at 0, which collapses that dimension instead of
            // dividing by zero. For example, X from 0 to 200 with width 100 gives 0.5 world units
            // per data unit.
            if (maxX - obj.m_dMinX != 0)
                obj.m_scaleWidth = obj.m_3Dwidth / (maxX - obj.m_dMinX);

            obj.m_scaleHeight = 0;

            if (maxY - obj.m_dMinY != 0)
                obj.m_scaleHeight = obj.m_3Dheight / (maxY - obj.m_dMinY);

            obj.m_scaleDepth = 0;

            if (maxZ - obj.m_dMinZ != 0)
                obj.m_scaleDepth = obj.m_3Ddepth / (maxZ - obj.m_dMinZ);

            obj.m_bReverseX = obj.m_axisx.m_bReversed;
            obj.m_bReverseY = obj.m_axisy.m_bReversed;
            obj.m_bReverseZ = obj.m_axisz.m_bReversed;

            obj.m_bLinearX = obj.m_axisx.m_scaleType == ScaleType.Linear;
            obj.m_bLinearY = obj.m_axisy.m_scaleType == ScaleType.Linear;
            obj.m_bLinearZ = obj.m_axisz.m_scaleType == ScaleType.Linear;

            obj.m_spPoints = null;
            obj.m_spPointsCompact = null;
            obj.m_spPointsCompactColored = null;


            // Exactly one of these typed views is set, chosen by the runtime array type. T is
            // limited only by the public overloads.
            if (points is SeriesPoint3D[])
                obj.m_spPoints = points as SeriesPoint3D[];
            if (points is SeriesPointCompact3D[])
                obj.m_spPointsCompact = points as SeriesPointCompact3D[];
            if (points is SeriesPointCompactColored3D[])
                obj.m_spPointsCompactColored = points as SeriesPointCompactColored3D[];

            obj.m_bDataBreak = false;
            obj.m_bDataBreakPositive = false;
            obj.m_dDataBreakValue = 0;


            // Only point-line series have data breaking. Every other series keeps the defaults
            // above, so no point is treated as a break.
            PointLineSeries3D line = series as PointLineSeries3D;
            if(line != null)
            {
                obj.m_bDataBreak = line.isDataBreakingEnabled();
                if (obj.m_bDataBreak)
                {
                    obj.m_bDataBreakPositive = line.m_dataBreaking.m_bPositive;
                    obj.m_dDataBreakValue = line.m_dataBreaking.m_dValue;
                }
            }
            

            // Each index writes only its own slot of the output array, so the iterations need no
            // locking.
            Parallel.For(0, size, Parallel_Manager.ParallelOptions, obj.ConvertSeriesPointsTo3DWorldCoords);

            return obj.m_coordsW;
        }


        #endregion


        #region Convert3DWorldCoordToSeriesValue

        /// <summary>
        /// Converts 3D world coordinates to 3D points.
        /// </summary>
        /// <param name="x">X-value to convert to 3D points.</param>
        /// <param name="y">Y-value to convert to 3D points.</param>
        /// <param name="z">Z-value to convert to 3D points.</param>
        /// <param name="series">Series to which the coordinates will be converted.</param>
        /// <returns>
        /// Point in 3D points.
        /// </returns>
        public PointDouble3D Convert3DWorldCoordToSeriesValue(SeriesBase3D series, double x, double y, double z)
        {
            if (series.m_xAxis == null || series.m_yAxis == null || series.m_zAxis == null)
                series.RefreshAxesReferenceProperties();

            // This is the inverse of ConvertSeriesValueTo3DWorldCoord for the same series and view
            // dimensions. It has the same refresh-only null handling.
            return new PointDouble3D(
                series.m_xAxis.GetUnScaledValue(x, m_dimensions.m_dWidth),
                series.m_yAxis.GetUnScaledValue(y, m_dimensions.m_dHeight),
                series.m_zAxis.GetUnScaledValue(z, m_dimensions.m_dDepth));
        }

        /// <summary>
        /// Converts 3D world coordinates to 3D points.
        /// </summary>
        /// <param name="axisx">X-axis used for the conversion.</param>
        /// <param name="axisy">Y-axis used for the conversion.</param>
        /// <param name="axisz">Z-axis used for the conversion.</param>
        /// <param name="coordW">World coordinate to convert to 3D points.</param>
        /// <returns>
        /// Point in 3D points.
        /// </returns>
        internal PointDouble3D Convert3DWorldCoordToSeriesValue(AxisX3D axisx, AxisY3D axisy, AxisZ3D axisz, Vector3 coordW)
        {
            return new PointDouble3D(
                axisx.GetUnScaledValue(coordW.X, m_dimensions.m_dWidth),
                axisy.GetUnScaledValue(coordW.Y, m_dimensions.m_dHeight),
                axisz.GetUnScaledValue(coordW.Z, m_dimensions.m_dDepth));
        }

        #endregion


        #region ConvertSeriesValueRangesTo3DWorldRanges

        /// <summary>
        /// Converts 3D point ranges (width relative to another width relative to depth) 
        /// to 3D world coordinate ranges based on series and 3D view settings.
        /// </summary>
        /// <param name="series">Series to which the coordinates will be converted.</param>
        /// <param name="xValueRange">X-value to convert to 3D space.</param>
        /// <param name="yValueRange">Y-value to convert to 3D space.</param>
        /// <param name="zValueRange">Z-value to convert to 3D space.</param>
        /// <returns>
        /// Returns 3D world coordinate ranges in (Width, Height, Depth)
        /// </returns>
        public PointDouble3D ConvertSeriesValueRangesTo3DWorldRanges(SeriesBase3D series,
                                        double xValueRange, double yValueRange, double zValueRange)
        {
            // 3D coordinates can not be calculated with logarithmic scale
            if (series.m_xAxis.m_scaleType == ScaleType.Logarithmic ||
                series.m_yAxis.m_scaleType == ScaleType.Logarithmic ||
                series.m_zAxis.m_scaleType == ScaleType.Logarithmic  )
            {
                throw new Exception(LocalizedStrings.GetString(44015));
            }

            // Taking the absolute difference of -range/2 and +range/2 gives a positive extent even
            // on reversed axes. For example, a range of 10 on an axis of 0 to 100 with width 200
            // gives a width of 20.
            PointDouble3D p1 = ConvertSeriesValueTo3DWorldCoord(series, -xValueRange/2 , -yValueRange / 2, -zValueRange / 2);
            PointDouble3D p2 = ConvertSeriesValueTo3DWorldCoord(series, xValueRange/2 , yValueRange / 2, zValueRange / 2);

            return new PointDouble3D(
                                Math.Abs(p1.X-p2.X),
                                Math.Abs(p1.Y-p2.Y),
                                Math.Abs(p1.Z-p2.Z));
        }
        #endregion

        #region ConvertSeriesValueToScreenCoord

        /// <summary>
        /// Converts 3D point to screen point based on series and 3D view settings.
        /// </summary>
        /// <param name="series">Series to which the coordinate will be converted.</param>
        /// <param name="x">X-value to convert to 3D space.</param>
        /// <param name="y">Y-value to convert to 3D space.</param>
        /// <param name="z">Z-value to convert to 3D space.</param>
        /// <returns>
        /// Screen coordinates.
        /// </returns>
        public PointInt ConvertSeriesValueToScreenCoord(SeriesBase3D series, double x, double y, double z)
        {
            if (series.m_xAxis == null || series.m_yAxis == null || series.m_zAxis == null)
                series.RefreshAxesReferenceProperties();

            // Here the offset uses the view margins. The binding overload below uses the graph
            // area's left and top instead.
            RectangleRD rect = graphArea;
            float winWidth = rect.Width;
            float winHeight = rect.Height;


            var p = new Vector3((float)series.m_xAxis.GetScaledValue(x, m_dimensions.m_dWidth),
                                (float)series.m_yAxis.GetScaledValue(y, m_dimensions.m_dHeight),
                                (float)series.m_zAxis.GetScaledValue(z, m_dimensions.m_dDepth));

            // TransformCoordinate divides by w, so p is in normalized device coordinates. X and Y
            // fall between -1 and 1 for points inside the view.
            p = Vector3.TransformCoordinate(p, m_camera.m_matrixProjectionView);

            // NDC is mapped to pixels, with Y flipped because screen Y grows downward. For
            // example, with a width of 800 and a left margin of 10, NDC x=0 maps to pixel 410.
            return new PointInt(
                                MathRoutines.RoundToInt(winWidth / 2 * p.X + (winWidth / 2 + m_iMarginLeft)),
                                MathRoutines.RoundToInt(winHeight / 2 + m_iMarginTop - p.Y * winHeight / 2));
        }

        /// <summary>
        /// Converts 3D point to screen point based on series and 3D view settings.
        /// </summary>
        /// <param name="binding">Axis binding designating which x and y axes to use.</param>
        /// <param name="x">X-value to convert to 3D space.</param>
        /// <param name="y">Y-value to convert to 3D space.</param>
        /// <param name="z">Z-value to convert to 3D space.</param>
        /// <returns>
        /// Screen coordinates.
        /// </returns>
        internal PointInt ConvertSeriesValueToScreenCoord(Axis3DBinding binding, double x, double y, double z)
        {
            AxisZ3D axisz = null;
            AxisX3D axisx;
            AxisY3D axisy;
            // Any binding other than Primary selects the secondary axes.
            if (binding == Axis3DBinding.Primary)
            {
                axisx = m_XAxisPrimary3D;
                axisy = m_YAxisPrimary3D;
                axisz = m_ZAxisPrimary3D;
            }
            else 
            {
                axisx = m_XAxisSecondary3D;
                axisy = m_YAxisSecondary3D;
                axisz = m_ZAxisSecondary3D;
            }
            
            RectangleRD rect = graphArea;
            float winWidth = rect.Width;
            float winHeight = rect.Height;
            float marginLeft = rect.Left;
            float marginTop = rect.Top; 


            var p = new Vector3((float)axisx.GetScaledValue(x, m_dimensions.m_dWidth),
                                (float)axisy.GetScaledValue(y, m_dimensions.m_dHeight),
                                (float)axisz.GetScaledValue(z, m_dimensions.m_dDepth));

            p = Vector3.TransformCoordinate(p, m_camera.m_matrixProjectionView);

            return new PointInt(
                                MathRoutines.RoundToInt(winWidth / 2 * p.X + (winWidth / 2 + marginLeft)),
                                MathRoutines.RoundToInt(winHeight / 2 + marginTop - p.Y * winHeight / 2));
        }

        #endregion


        #region ConvertSeriesPointsToScreenCoords

        /// <summary>
        /// Converts 3D points to screen points (parallel for more than 20000 points).
        /// </summary>
        /// <param name="points">Points that will be converted.</param>
        /// <param name="series">Series to which the points will be converted.</param>
        /// <returns>
        /// Points in screen coordinates.
        /// </returns>
        public PointInt[] ConvertSeriesPointsToScreenCoords(SeriesBase3D series, SeriesPointCompact3D[] points)
        {
            return ConvertSeriesPointsToScreenCoords<SeriesPointCompact3D>(series, points);
        }

        /// <summary>
        /// Converts 3D points to screen points (parallel for more than 20000 points).
        /// </summary>
        /// <param name="points">Points that will be converted.</param>
        /// <param name="series">Series to which the points will be converted.</param>
        /// <returns>
        /// Points in screen coordinates.
        /// </returns>
        public PointInt[] ConvertSeriesPointsToScreenCoords(SeriesBase3D series, SeriesPointCompactColored3D[] points)
        {
            return ConvertSeriesPointsToScreenCoords<SeriesPointCompactColored3D>(series, points);
        }

        /// <summary>
        /// Converts 3D points to screen points (parallel for more than 20000 points).
        /// </summary>
        /// <param name="points">Points that will be converted.</param>
        /// <param name="series">Series to which the points will be converted.</param>
        /// <returns>
        /// Points in screen coordinates.
        /// </returns>
        public PointInt[] ConvertSeriesPointsToScreenCoords(SeriesBase3D series, SeriesPoint3D[] points)
        {
            return ConvertSeriesPointsToScreenCoords<SeriesPoint3D>(series, points);
        }

        /// <summary>
        /// Points with NaN markers get a typed view of their own, so the worker can handle the
        /// gaps.
        /// </summary>
        internal PointInt[] ConvertSeriesPointsToScreenCoords(SeriesBase3D series, List<PointLineSeries3D.PointWithNaN> points)
        {
            return ConvertSeriesPointsToScreenCoords<PointLineSeries3D.PointWithNaN>(series, points);
        }


        internal PointInt[] ConvertSeriesPointsToScreenCoords<T>(SeriesBase3D series, IList<T> points)
        {
            ConvertScreenPointsHelper<T> obj = new ConvertScreenPointsHelper<T>();

            // As with world conversion, null and empty input both return null.
            if (points == null || points.Count < 1)
                return null;

            obj.m_spPoints = null;
            obj.m_spPointsV2 = null;
            obj.m_spPointsCompact = null;
            obj.m_spPointsCompactColored = null;

            // IList<T> type tests select exactly one typed view for the worker. An unsupported T
            // leaves every view null.
            if (points is IList<SeriesPoint3D>)
                obj.m_spPoints = points as IList<SeriesPoint3D>;

            if (points is IList<PointLineSeries3D.PointWithNaN>)
                obj.m_spPointsV2 = points as IList<PointLineSeries3D.PointWithNaN>;

            if (points is IList<SeriesPointCompact3D>)
                obj.m_spPointsCompact = points as IList<SeriesPointCompact3D>;

            if (points is IList<SeriesPointCompactColored3D>)
                obj.m_spPointsCompactColored = points as IList<SeriesPointCompactColored3D>;

            int size = points.Count;
            obj.m_piPoints = new PointInt[size];

            RectangleRD rect = graphArea;
            obj.m_winWidth = rect.Width;
            obj.m_winHeight = rect.Height;
            obj.m_marginLeft = rect.Left;
            obj.m_marginTop = rect.Top;

            if (series.m_xAxis == null || series.m_yAxis == null || series.m_zAxis == null)
                series.RefreshAxesReferenceProperties();

            obj.m_axisX = (AxisX3D)series.m_xAxis;
            AxisY3D axisY = (AxisY3D)series.m_yAxis;
            obj.m_axisZ = (AxisZ3D)series.m_zAxis;

            obj.m_3Dwidth = m_dimensions.m_dWidth;
            obj.m_3Dheight = m_dimensions.m_dHeight;
            obj.m_3Ddepth = m_dimensions.m_dDepth;

            obj.m_dMinX = obj.m_axisX.m_dMinimum;
            double maxX = obj.m_axisX.m_dMaximum;

            obj.m_dMinY = axisY.m_dMinimum;
            double maxY = axisY.m_dMaximum;

            obj.m_dMinZ = obj.m_axisZ.m_dMinimum;
            double maxZ = obj.m_axisZ.m_dMaximum;

            obj.m_scaleWidth = 0;

            if (maxX - obj.m_dMinX != 0)
                obj.m_scaleWidth = obj.m_3Dwidth / (maxX - obj.m_dMinX);

            obj.m_scaleHeight = 0;

            if (maxY - obj.m_dMinY != 0)
                obj.m_scaleHeight = obj.m_3Dheight / (maxY - obj.m_dMinY);

            obj.m_scaleDepth = 0;

            if (maxZ - obj.m_dMinZ != 0)
                obj.m_scaleDepth = obj.m_3Ddepth / (maxZ - obj.m_dMinZ);

            obj.m_bReverseX = obj.m_axisX.m_bReversed;
            obj.m_bReverseY = axisY.m_bReversed;
            obj.m_bReverseZ = obj.m_axisZ.m_bReversed;

            obj.m_bLinearX = obj.m_axisX.m_scaleType == ScaleType.Linear;
            obj.m_bLinearY = axisY.m_scaleType == ScaleType.Linear;
            obj.m_bLinearZ = obj.m_axisZ.m_scaleType == ScaleType.Linear;

            obj.m_bDataBreak = false;
            obj.m_bDataBreakPositive = false;
            obj.m_dDataBreakValue = 0;

            PointLineSeries3D line = series as PointLineSeries3D;
            if(line != null)
            {
                obj.m_bDataBreak = line.isDataBreakingEnabled();
                if (obj.m_bDataBreak)
                {
                    obj.m_bDataBreakPositive = line.m_dataBreaking.m_bPositive;
                    obj.m_dDataBreakValue = line.m_dataBreaking.m_dValue;
                }
            }

            // The camera matrix is copied once, so every point is projected with the same camera
            // even if the view is rotated while the loop runs.
            obj.m_matCam_viewProj = m_camera.m_matrixProjectionView;

            Parallel.For(0, size, Parallel_Manager.ParallelOptions, obj.ConvertSeriesPointsToScreenCoords);

            return obj.m_piPoints;
        }

        #endregion


        #region ConvertSeriesPointsToScreenCoords

        /// <summary>
        /// Converts 3D points to screen points (parallel for more than 20000 points).
        /// </summary>
        /// <param name="coordsW">World coordinates that will be converted.</param>
        /// <returns>
        /// Points in screen coordinates.
        /// </returns>
        public PointInt[] Convert3DWorldCoordsToScreenCoords(CoordXYZ[] coordsW)
        {
            ConvertScreenPointsHelper2 obj = new ConvertScreenPointsHelper2();
            obj.m_coordsW = coordsW;

            // Null input returns null, but an empty array returns an empty result.
            if (obj.m_coordsW == null)
                return null;

            int size = obj.m_coordsW.Length;
            obj.m_piPoints = new PointInt[size];

            RectangleRD rect = graphArea;
            obj.m_winWidth = rect.Width;
            obj.m_winHeight = rect.Height;
            obj.m_marginLeft = rect.Left;
            obj.m_marginTop = rect.Top;

            obj.m_matCam_viewProj = m_camera.m_matrixProjectionView;

            Parallel.For(0, size, Parallel_Manager.ParallelOptions, obj.Convert3DWorldCoordsToScreenCoords);

            return obj.m_piPoints;
        }

        /// <summary>
        /// This is the same projection, but it carries each point's index through so results can be
        /// matched to their source after reordering.
        /// </summary>
        internal PointWithIndex[] Convert3DWorldCoordsToScreenCoords(PointFloat3DWithIndex[] coordsW)
        {
            ConvertScreenPointsHelper2WithIndex obj = new ConvertScreenPointsHelper2WithIndex();
            obj.m_coordsW = coordsW;

            if (obj.m_coordsW == null)
                return null;

            int size = obj.m_coordsW.Length;
            obj.m_piPoints = new PointWithIndex[size]; 

            RectangleRD rect = graphArea;
            obj.m_winWidth = rect.Width;
            obj.m_winHeight = rect.Height;
            obj.m_marginLeft = rect.Left;
            obj.m_marginTop = rect.Top;


            obj.m_matCam_viewProj = m_camera.m_matrixProjectionView;

            Parallel.For(0, size, Parallel_Manager.ParallelOptions, obj.Convert3DWorldCoordsToScreenCoords);

            return obj.m_piPoints;
        }

        /// <summary>
        /// This blocks the calling thread until every handle in the array is signaled.
        /// WaitHandle.WaitAll accepts at most 64 handles and, by the .NET rules, cannot be called
        /// on an STA thread.
        /// </summary>
        private void ManualResetEventWaitingThread(object i)
        {

            ManualResetEvent[] handles = i as ManualResetEvent[];
            WaitHandle.WaitAll(handles);

        }



        #endregion


        #region ConvertSeriesArrayToScreenCoords

        /// <summary>
        /// Converts surface points to screen points (parallel for more than 20000 points).
        /// </summary>
        /// <param name="points">Surface points that will be converted.</param>
        /// <param name="series">Series to which the coordinates will be converted.</param>
        /// <returns>
        /// Points in screen coordinates.
        /// </returns>
        internal float[,] ConvertSeriesArrayToScreenCoords(SurfacePoint[,] points, SeriesBase3D series)
        {
            ConvertScreenPointsHelper3 obj = new ConvertScreenPointsHelper3();
            obj.m_spPoints = points;

            // Without a camera nothing is converted and null is returned, so callers must handle a
            // null grid. The point sizes are read only after this check, so a null points argument
            // is only dereferenced when a camera exists.
            if (m_camera == null)
                return null;

            obj.m_sizeX = obj.m_spPoints.GetLength(0);
            obj.m_sizeZ = obj.m_spPoints.GetLength(1);

            obj.m_axisY = series.m_yAxis;
            obj.m_3Dheight = m_dimensions.m_dHeight;

            obj.m_dMinY = obj.m_axisY.m_dMinimum;
            // When the Y range is zero the scale is 0, so every point maps to the same height and
            // nothing is divided by zero. For example, a range of 0 to 10 with height 100 gives a
            // scale of 10 world units per data unit.
            obj.m_scaleHeight = obj.m_axisY.m_dMaximum - obj.m_axisY.m_dMinimum != 0 ? m_dimensions.m_dHeight / ((double)obj.m_axisY.m_dMaximum - (double)obj.m_axisY.m_dMinimum) : 0d;
            obj.m_bLinearY = obj.m_axisY.m_scaleType == ScaleType.Linear;

            // The result has the same shape as the input grid: [sizeX, sizeZ]. Each cell holds
            // only the scaled Y value, because X and Z world positions come from the grid indices.
            obj.m_piPoints = new float[obj.m_sizeX, obj.m_sizeZ];

            // A reversed Y axis is handled by negating both the height and the scale. The helper
            // can then use one formula for both directions, with no per-point branch.
            if (obj.m_axisY.m_bReversed)
            {
                obj.m_3Dheight = -obj.m_3Dheight;
                obj.m_scaleHeight = -obj.m_scaleHeight;
            }

            // The helper works from the center of the height span, because world coordinates are
            // centered on the origin. With height 100 the center is 50, or -50 when the axis is
            // reversed.
            obj.m_3DheightCenter = obj.m_3Dheight / 2d;

            // The helper runs one task per row of the shorter dimension and loops over the longer
            // one inside each task. For example, a 50x4000 grid gets 50 tasks of 4000 points each,
            // not 4000 tasks of 50, which keeps per-task overhead low.
            if (obj.m_sizeX <= obj.m_sizeZ)
                Parallel.For(0, obj.m_sizeX, Parallel_Manager.ParallelOptions, obj.ConvertSurfacePointsToScreenCoords);
            else Parallel.For(0, obj.m_sizeZ, Parallel_Manager.ParallelOptions, obj.ConvertSurfacePointsToScreenCoordsInverted);

            return obj.m_piPoints;
        }

        /// <summary>
        /// Converts surface points to screen points (parallel for more than 20000 points).
        /// </summary>
        /// <param name="points">Surface points that will be converted.</param>
        /// <param name="series">Series to which the coordinates will be converted.</param>
        /// <returns>
        /// Points in screen coordinates.
        /// </returns>
        internal Vector3[][] ConvertSeriesArrayToScreenCoordsNormals(SurfacePoint[,] points, SeriesBase3D series)
        {
            ConvertScreenPointsHelper4 obj = new ConvertScreenPointsHelper4();
            obj.m_spPoints = points;

            if (m_camera == null)
                return null;

            // Axis references are refreshed only when one is missing. After the refresh they are
            // dereferenced without a further check, so the refresh must set all three.
            if (series.m_xAxis == null || series.m_yAxis == null || series.m_zAxis == null)
                series.RefreshAxesReferenceProperties();

            obj.m_axisx = series.m_xAxis;
            obj.m_axisy = series.m_yAxis;
            obj.m_axisz = series.m_zAxis;

            obj.m_scaleWidth = 0;
            obj.m_scaleHeight = 0;
            obj.m_scaleDepth = 0;
            
            if (obj.m_axisx.m_dMaximum - obj.m_axisx.m_dMinimum != 0)
                obj.m_scaleWidth = m_dimensions.m_dWidth / (obj.m_axisx.m_dMaximum - obj.m_axisx.m_dMinimum);

            if (obj.m_axisy.m_dMaximum - obj.m_axisy.m_dMinimum != 0)
                obj.m_scaleHeight = m_dimensions.m_dHeight / (obj.m_axisy.m_dMaximum - obj.m_axisy.m_dMinimum);

            if (obj.m_axisz.m_dMaximum - obj.m_axisz.m_dMinimum != 0)
                obj.m_scaleDepth = m_dimensions.m_dDepth / (obj.m_axisz.m_dMaximum - obj.m_axisz.m_dMinimum);


            
            int sizeX = obj.m_spPoints.GetLength(0);
            obj.m_sizeZ = obj.m_spPoints.GetLength(1);

            bool bReverseX = obj.m_axisx.m_bReversed;
            bool bReverseY = obj.m_axisy.m_bReversed;
            bool bReverseZ = obj.m_axisz.m_bReversed;

            obj.m_bLinearX = obj.m_axisx.m_scaleType == ScaleType.Linear;
            obj.m_bLinearY = obj.m_axisy.m_scaleType == ScaleType.Linear;
            obj.m_bLinearZ = obj.m_axisz.m_scaleType == ScaleType.Linear;

            obj.m_3Dwidth = m_dimensions.m_dWidth;
            obj.m_3Dheight = m_dimensions.m_dHeight;
            obj.m_3Ddepth = m_dimensions.m_dDepth;

            obj.m_dMinX = obj.m_axisx.m_dMinimum;
            obj.m_dMinY = obj.m_axisy.m_dMinimum;
            obj.m_dMinZ = obj.m_axisz.m_dMinimum;

            // The result is jagged, one row per X index. Each parallel iteration fills its own
            // row, so no two tasks write to the same array.
            obj.m_piPoints = new Vector3[sizeX][];

            // As in the height-only conversion, reversing an axis negates both its extent and its
            // scale. The worker routines therefore need no reversal flags, and the flags stay
            // local to this method.
            if (bReverseX)
            {
                obj.m_3Dwidth = -obj.m_3Dwidth;
                obj.m_scaleWidth = -obj.m_scaleWidth;
            }

            if (bReverseY)
            {
                obj.m_3Dheight = -obj.m_3Dheight;
                obj.m_scaleHeight = -obj.m_scaleHeight;
            }

            if (bReverseZ)
            {
                obj.m_3Ddepth = -obj.m_3Ddepth;
                obj.m_scaleDepth = -obj.m_scaleDepth;
            }


            // The linear routine is used only when all three axes are linear. If any axis is
            // logarithmic, every point goes through the log routine.
            if (obj.m_bLinearX && obj.m_bLinearY &&obj.m_bLinearZ)
                Parallel.For(0, sizeX, Parallel_Manager.ParallelOptions, obj.ConvertSurfacePointsToScreenCoordsNormalsLinear);
            else Parallel.For(0, sizeX, Parallel_Manager.ParallelOptions, obj.ConvertSurfacePointsToScreenCoordsNormalsLog);

            return obj.m_piPoints;
        }

        #endregion

    }

    #endregion
}
