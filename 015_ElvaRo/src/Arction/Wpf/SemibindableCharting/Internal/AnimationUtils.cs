/*
 * Eases an integer value toward one of two targets. The constructor seeds the start, end and
 * current values with the same number and sets the step fraction through Reset. Each Iterate call
 * then moves the value a fixed fraction of the remaining distance.
 */
using System;

namespace Arction.Wpf.SemibindableCharting.Internal
{
    class AnimationUtils : IDisposable
    {
        /// <summary>
        /// Is object disposed
        /// </summary>
        [NonSerialized]
        private bool disposed = false;

        /// <summary>
        /// Reports whether Dispose has run, since Dispose only sets this flag.
        /// </summary>
        public bool disposing
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this.disposed;
            }
        }

        public bool isEnabled;
        public int durationMs;
        public int framerate;
        public int threshold;
        public int startVal;
        public int endVal;
        public int val;
        public float t;

        public AnimationUtils(int durationMs, int framerate, int endVal)
        {
            this.durationMs = durationMs;
            this.startVal = endVal;
            this.framerate = framerate;
            this.endVal = endVal;
            this.val = endVal;
            Reset();
        }

        public int Iterate(float newendv)
        {
            // Picks startVal when newendv exceeds threshold, otherwise endVal; for example, val
            // 100, target 0 and t 0.005 give 99.5, truncated to 99.
            val = Math.Abs((int)Lerp(val, newendv > threshold ? startVal : endVal, t));
            return val;
        }

        public void Reset()
        {
            // A positive duration of 200 gives a step of 0.005; a zero or negative duration is
            // copied into t unchanged.
            if (durationMs > 0)
                t = 1f / durationMs;
            else
                t = durationMs;
        }

        float Lerp(float a, float b, float t)
        {
            return a + t * (b - a);
        }

        #region IDisposable implementation

        /// <summary>
        /// Dispose object.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Dispose object.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            this.disposed = true;
        }

        #endregion //IDisposable implementation

    }
}
