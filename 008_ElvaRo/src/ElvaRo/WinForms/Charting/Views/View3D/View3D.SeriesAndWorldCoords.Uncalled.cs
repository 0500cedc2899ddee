// Out of the build: the first-commit body of View3D.FillPoints, replaced by 016's (method-level join), kept verbatim.
// It is a rewrite on members declared nowhere (pointLineDataUsesDataBreaking, BitmapProcDC, ArithmeticExtension.FastLog10, EditableSeriesPoint3D,
// a four-argument CoordXYZ); the built method of the same name takes 016's body. Kept out of the build; the README lists this file.
using ElvaRo.WinForms.Charting;
using SharpDX;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.View3D;


namespace ElvaRo.WinForms.Charting.Views.View3D
{
    public partial class View3D
    {
        private CoordXYZ[] FillPoints<T>(SeriesBase3D chartSeries, T[] points) {

            // A null or empty input array returns null, not an empty array. Callers must check for
            // null.
            int length = points != null ? points.Length : 0;
            if (length <= 0 || points == null)
            {
                return null;
            }

            // Assigned axes are only marked as changed here. Afterwards they are cast and
            // dereferenced without a further null check.
            if ( chartSeries.m_XAxis == null || chartSeries.m_YAxis == null || chartSeries.m_ZAxis == null ) {

                chartSeries.PullNodesViewInL();
            }

            CoordXYZ[] coords = new CoordXYZ[length];
            AxisX3D axisX = (AxisX3D)chartSeries.m_XAxis;
            AxisY3D axisY = (AxisY3D)chartSeries.m_YAxis;
            AxisZ3D axisZ = (AxisZ3D)chartSeries.m_ZAxis;
            double width = base.m_dimensions.m_dWidth;
            double height = base.m_dimensions.m_dHeight;
            double depth = base.m_dimensions.m_dDepth;
            double xMin = axisX.m_dMinimum;
            double dMaximum = axisX.m_dMaximum;
            double yMin = axisY.m_dMinimum;
            double num3 = axisY.m_dMaximum;
            double zMin = axisZ.m_dMinimum;
            double num4 = axisZ.m_dMaximum;
            // A zero axis range leaves the scale at 0, so every point lands at the axis origin and
            // no division by zero happens. Example: min 5, max 5 gives scale 0.
            double xScale = 0.0;
            if (dMaximum - xMin != 0.0)
            {
                xScale = width / (dMaximum - xMin);
            }

            double yScale = 0.0;
            if (num3 - yMin != 0.0)
            {
                yScale = height / (num3 - yMin);
            }

            double zScale = 0.0;
            if (num4 - zMin != 0.0)
            {
                zScale = depth / (num4 - zMin);
            }

            // Reversal flags are read into locals, but the mapping below does not use them.
            bool xReversed = axisX.m_bReversed;
            bool yReversed = axisY.m_bReversed;
            bool zReversed = axisZ.m_bReversed;
            bool xLinear = axisX.m_scaleType == ScaleType.Linear;
            bool yLinear = axisY.m_scaleType == ScaleType.Linear;
            bool zLinear = axisZ.m_scaleType == ScaleType.Linear;

            SeriesPoint3D[] seriesPoints = null;
            SeriesPointCompact3D[] compactPoints = null;
            SeriesPointCompactColored3D[] coloredPoints = null;

            // Exactly one of the three typed arrays is non-null. An element type that is none of
            // these leaves all three null, and every slot of coords stays default.
            if ((object)points is SeriesPoint3D[])
            {
                seriesPoints = (object)points as SeriesPoint3D[];
            }
            else if ((object)points is SeriesPointCompact3D[])
            {
                compactPoints = (object)points as SeriesPointCompact3D[];

            }
            else if ((object)points is SeriesPointCompactColored3D[])
            {
                coloredPoints = (object)points as SeriesPointCompactColored3D[];

            }

            bool usesDataBreaking = false;
            bool dataBreakingEnabled = false;
            double dataBreakingValue = 0;

            // Data-breaking settings are read only for point-line series and only when the series
            // reports that it uses data breaking. Otherwise the enabled flag stays false.
            if (chartSeries is PointLineSeries3D)
            {
                PointLineSeries3D series = (chartSeries as PointLineSeries3D);
                usesDataBreaking = series.pointLineDataUsesDataBreaking();
                if (usesDataBreaking)
                {
                    dataBreakingEnabled = series.m_dataBreaking.Enabled;
                    dataBreakingValue = series.m_dataBreaking.m_dValue;
                }
            }

            // Converts every point on the parallel-loop options held by BitmapProcDC. Each index
            // writes only its own slot in coords, so the iterations share no mutable state. The
            // output keeps the input order, so coords[i] always belongs to points[i].
            Parallel.For(0, length, BitmapProcDC.ParallelOptions, index => {
                Vector3 position = default(Vector3);
                if ( seriesPoints != null ) {
                    var point = seriesPoints[index];
                    double x = point.X;
                    double y = point.Y;
                    double z = point.Z;
                    // The first and last points (index 0 and Length-1) always use the offset form
                    // scale*(v-min), plus half the width on a non-linear axis. Interior points on
                    // a non-linear axis use scale*FastLog10(v)+width/2 instead. Example on a
                    // linear X axis with min 0, max 10 and width 200: scale is 20, so x = 5 maps
                    // to 100 at any index.
                    position.X = (float)(index == 0 || index == seriesPoints.Length - 1 ? (xScale * (x - xMin)) + (xLinear ? 0.0 : (width / 2.0)) : (xLinear ? (xScale * (x - xMin)) : ((xScale * ArithmeticExtension.FastLog10(x)) + (width / 2.0))));
                    position.Y = (float)(index == 0 || index == seriesPoints.Length - 1 ? (yScale * (y - yMin)) + (yLinear ? 0.0 : (height / 2.0)) : (yLinear ? (yScale * (y - yMin)) : ((yScale * ArithmeticExtension.FastLog10(y)) + (height / 2.0))));
                    position.Z = (float)(index == 0 || index == seriesPoints.Length - 1 ? (zScale * (z - zMin)) + (zLinear ? 0.0 : (depth / 2.0)) : (zLinear ? (zScale * (z - zMin)) : ((zScale * ArithmeticExtension.FastLog10(z)) + (depth / 2.0))));
                    coords[index] = new CoordXYZ(position.X, position.Y, position.Z, point);
                } else if ( compactPoints != null ) {
                    var point = compactPoints[index];
                    double x = point.X;
                    double y = point.Y;
                    double z = point.Z;
                    // Same mapping as for SeriesPoint3D. The compact point carries no extra data,
                    // so a new SeriesPoint3D is built from its X, Y and Z for the result.
                    position.X = (float)(index == 0 || index == compactPoints.Length - 1 ? (xScale * (x - xMin)) + (xLinear ? 0.0 : (width / 2.0)) : (xLinear ? (xScale * (x - xMin)) : ((xScale * ArithmeticExtension.FastLog10(x)) + (width / 2.0))));
                    position.Y = (float)(index == 0 || index == compactPoints.Length - 1 ? (yScale * (y - yMin)) + (yLinear ? 0.0 : (height / 2.0)) : (yLinear ? (yScale * (y - yMin)) : ((yScale * ArithmeticExtension.FastLog10(y)) + (height / 2.0))));
                    position.Z = (float)(index == 0 || index == compactPoints.Length - 1 ? (zScale * (z - zMin)) + (zLinear ? 0.0 : (depth / 2.0)) : (zLinear ? (zScale * (z - zMin)) : ((zScale * ArithmeticExtension.FastLog10(z)) + (depth / 2.0))));
                    coords[index] = new CoordXYZ(position.X, position.Y, position.Z, new SeriesPoint3D(point.X, point.Y, point.Z));
                } else if ( coloredPoints != null ) {
                    var point = coloredPoints[index];
                    double x = point.X;
                    double y = point.Y;
                    double z = point.Z;
                    // Same mapping again. The colored point keeps its RGBA through the editable
                    // point that is created next.
                    position.X = (float)(index == 0 || index == coloredPoints.Length - 1 ? (xScale * (x - xMin)) + (xLinear ? 0.0 : (width / 2.0)) : (xLinear ? (xScale * (x - xMin)) : ((xScale * ArithmeticExtension.FastLog10(x)) + (width / 2.0))));
                    position.Y = (float)(index == 0 || index == coloredPoints.Length - 1 ? (yScale * (y - yMin)) + (yLinear ? 0.0 : (height / 2.0)) : (yLinear ? (yScale * (y - yMin)) : ((yScale * ArithmeticExtension.FastLog10(y)) + (height / 2.0))));
                    position.Z = (float)(index == 0 || index == coloredPoints.Length - 1 ? (zScale * (z - zMin)) + (zLinear ? 0.0 : (depth / 2.0)) : (zLinear ? (zScale * (z - zMin)) : ((zScale * ArithmeticExtension.FastLog10(z)) + (depth / 2.0))));
                    EditableSeriesPoint3D editablePoint = EditableSeriesPoint3D.Create(new ColorRGBA(point.R, point.G, point.B, point.A), point.X, point.Y, point.Z);
                    // Runs only when data breaking is enabled. If the series uses data breaking, a
                    // Y value not below the break value becomes NaN in the stored point. Otherwise
                    // a Y value not above it becomes NaN. The world position computed above is
                    // left unchanged; only the Y carried with the point changes.
                    if (dataBreakingEnabled) editablePoint.Y = usesDataBreaking ? (double)(!(y < dataBreakingValue) && dataBreakingEnabled ? double.NaN : y) : (double)(!(y > dataBreakingValue) && dataBreakingEnabled ? double.NaN : y);
                    coords[index] = new CoordXYZ(position.X, position.Y, position.Z, editablePoint);
                }
            });

            return coords;
        }

        // FreezeAll: uncalled (it overrode a View3DBase hook declared in no first commit, dropped) and written on
        // SeriesBase3D.IncludeTimesFreezed, declared nowhere; moved here verbatim.
        internal override void FreezeAll() {

            foreach ( SeriesBase3D series3D in GetAll3DSeries() ) {

                series3D.IncludeTimesFreezed();
            }
        }
    }
}
