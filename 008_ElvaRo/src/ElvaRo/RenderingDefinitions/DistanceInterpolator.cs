/*
 * Eases an integer value toward a near or far target as depth changes, one step per Update call.
 * The constructor stores the defaults and derives Slope from FarDefault. Each Update then moves
 * Current toward Far when z is beyond Near, otherwise toward NearDefault.
 */
using System;
using System.Diagnostics;

using ElvaRo.RenderingDefinitions;



namespace ElvaRo.RenderingDefinitions
{
    internal class DistanceInterpolator : IDisposable
    {
        [NonSerialized]
        private bool disposed = false;

        public bool Active;
        public int Level;
        public int Near;
        public int Far;
        public int NearDefault;
        public int FarDefault;
        public int Current;
        public float Slope;
        /// <summary>
        /// Near is not set here and starts at 0. Far starts at defaultValue, not far0.
        /// </summary>
        public DistanceInterpolator(int far0, int near0, int defaultValue)
        {
            this.FarDefault = far0;
            this.Far = defaultValue;
            this.NearDefault = near0;
            this.Current = defaultValue;
            this.UpdateSlope();
        }
        /// <summary>
        /// Each call moves Current by the fraction Slope of the remaining distance. For example,
        /// Current 0, target 100 and Slope 0.1 give 10, then 19 on the next call. The result is
        /// truncated to int and made non-negative.
        /// </summary>
        public int Update(float z)
        {
            this.Current = Math.Abs((int)this.Lerp(this.Current, z > this.Near ? this.Far : this.NearDefault, this.Slope));
            return this.Current;
        }
        /// <summary>
        /// Slope is 1/FarDefault when FarDefault is positive, so FarDefault 4 gives 0.25. Otherwise
        /// Slope takes FarDefault's own value, and a zero Slope keeps Current from moving.
        /// </summary>
        public void UpdateSlope()
        {
            if (this.FarDefault > 0)
                this.Slope = 1.0f / this.FarDefault;
            else
                this.Slope = this.FarDefault;
        }
        private float Lerp(float start, float end, float percentage)
        {
            return start + percentage * (end - start);
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }
        /// <summary>
        /// Only sets the disposed flag, because the class holds nothing else to release.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            this.disposed = true;
        }

        public bool IsDisposed
        {
            [DebuggerStepThrough]
            get { return this.disposed; }
        }

	}
}
