// Stand-in for the CoolMuscle spline library's CMSpline: a Catmull-Rom spline through spline markers,
// sampled once a millisecond (the rate the program draws it at).
using System;

namespace CoolMuscle.Spline
{
    public static class CMSpline
    {
        /// <summary>
        /// Draws a Catmull-Rom curve through the markers, which lie time milliseconds apart, and returns
        /// one value per millisecond from the first marker to the last. The end markers are repeated as
        /// their own outer neighbours.
        /// </summary>
        public static double[] DrawCatmullRom(double[] markers, int time)
        {
            if (markers == null) throw new ArgumentNullException(nameof(markers));
            if (time <= 0) throw new ArgumentOutOfRangeException(nameof(time));
            if (markers.Length == 0) return new double[0];
            if (markers.Length == 1) return new[] { markers[0] };

            int segments = markers.Length - 1;
            var points = new double[segments * time + 1];
            for (int s = 0; s < segments; s++)
            {
                double p0 = markers[Math.Max(s - 1, 0)];
                double p1 = markers[s];
                double p2 = markers[s + 1];
                double p3 = markers[Math.Min(s + 2, markers.Length - 1)];
                for (int i = 0; i < time; i++)
                {
                    double t = (double)i / time;
                    double t2 = t * t;
                    double t3 = t2 * t;
                    points[s * time + i] = 0.5 * (2 * p1 + (-p0 + p2) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * t2 + (-p0 + 3 * p1 - 3 * p2 + p3) * t3);
                }
            }
            points[points.Length - 1] = markers[markers.Length - 1];
            return points;
        }
    }
}
