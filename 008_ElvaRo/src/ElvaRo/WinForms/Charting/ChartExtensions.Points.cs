// ChartExtensions' point, rectangle-corner and vector conversions, kept in their own file so that MathRoutines (which calls them)
// builds without the chart's series and view types.
using System;

using ElvaRo.RenderingDefinitions;

using SharpDX;

namespace ElvaRo.WinForms.Charting
    {
    internal static partial class ChartExtensions
        {
        internal static RenderingDefinitions.PointFloat[] ToCorners(this RectangleRD rect, bool closed = false)
            {
            // Corners run top-left, top-right, bottom-right, bottom-left. With closed set, the
            // first corner is repeated at index 4, so a polyline drawn through all points returns
            // to its start.
            RenderingDefinitions.PointFloat[] corners = new RenderingDefinitions.PointFloat[closed ? 5 : 4];
            corners[0] = new RenderingDefinitions.PointFloat(rect.Left, rect.Top);
            corners[1] = new RenderingDefinitions.PointFloat(rect.Right, rect.Top);
            corners[2] = new RenderingDefinitions.PointFloat(rect.Right, rect.Bottom);
            corners[3] = new RenderingDefinitions.PointFloat(rect.Left, rect.Bottom);
            if(closed) { corners[4] = corners[0]; }
            return corners;
            }

        // EqualPosition(RDPoint, RDPoint) (called by PolygonSeries' intersection pass).
        static internal bool EqualPosition(this RenderingDefinitions.PointFloat a, RenderingDefinitions.PointFloat b)
            {
            return a.X == b.X && a.Y == b.Y;
            }

        /// <summary>
        /// The squared distance avoids a square root; compare it with squared thresholds. For
        /// example, (0,0) to (3,4) gives 25.
        /// </summary>
        internal static double SquaredDistance(this RenderingDefinitions.PointFloat point, RenderingDefinitions.PointFloat other) // squared distance between points
            {
            return ((other.X - point.X) * (other.X - point.X)) + ((other.Y - point.Y) * (other.Y - point.Y));
            }

        // Length/DistanceTo/AngleToPoint on the engine point, which the Smith and polar code holds; the
        // WinForms PointFloat has no DistanceTo/AngleToPoint to delegate to.
        internal static float Length(this RenderingDefinitions.PointFloat p)
            {
            return (float)Math.Sqrt((double)p.X * p.X + (double)p.Y * p.Y);
            }

        internal static float DistanceTo(this RenderingDefinitions.PointFloat a, RenderingDefinitions.PointFloat b)
            {
            float dx = b.X - a.X, dy = b.Y - a.Y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
            }

        internal static double AngleToPoint(this RenderingDefinitions.PointFloat from, RenderingDefinitions.PointFloat to, bool positive)
            {
            double angle = Math.Atan2(to.Y - from.Y, to.X - from.X);
            if (positive && angle < 0)
                {
                angle += 2.0 * Math.PI;
                }
            return angle;
            }

        internal static PointFloat ToChartPoint(this RenderingDefinitions.PointFloat point)
            {
            return new PointFloat(point.X, point.Y);
            }

        internal static RenderingDefinitions.PointFloat ToRenderPoint(this PointFloat point)
            {
            return new RenderingDefinitions.PointFloat(point.X, point.Y);
            }

        internal static PointDouble2D ToChartPointDouble(this RenderingDefinitions.PointDouble2D point)
            {
            return new PointDouble2D(point.X, point.Y);
            }

        internal static RenderingDefinitions.PointDouble2D ToRenderPointDouble(this PointDouble2D point)
            {
            return new RenderingDefinitions.PointDouble2D(point.m_X, point.m_Y);
            }

        internal static Vector3 NormalizedCopy(this Vector3 vector)
            {
            // The parameter is a copy of the struct, so the caller's vector keeps its length.
            vector.Normalize();
            return vector;
            }

        internal static RenderingDefinitions.PointFloat3D Vector3ToPoint3DRD(this Vector3 vector)
            {
            return new RenderingDefinitions.PointFloat3D(vector.X, vector.Y, vector.Z);
            }

        internal static Vector3 Point3DRDToVector3(this RenderingDefinitions.PointFloat3D point)
            {
            return new Vector3(point.X, point.Y, point.Z);
            }

        // MathRoutines calls it; the other engine-point helpers it calls are ChartExtensions' own
        // SquaredDistance/ToCorners/NormalizedCopy/Vector3ToPoint3DRD.
        static internal void Rotate(this ref ElvaRo.RenderingDefinitions.PointFloat p, float sin, float cos)
            {
            float x = p.X, y = p.Y;
            p.X = x * cos - y * sin;
            p.Y = x * sin + y * cos;
            }

        // Used by SmithGridLine, AxisSmith and the views (ChartExtensions.RadToDeg/DegToRad and x.RadToDeg()).
        internal static double RadToDeg(this double radians)
            {
            return radians * 180.0 / Math.PI;
            }

        internal static double DegToRad(this double degrees)
            {
            return degrees * Math.PI / 180.0;
            }
        }
    }
