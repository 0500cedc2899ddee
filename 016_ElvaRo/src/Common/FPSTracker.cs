using System.Diagnostics;

namespace ElvaRo.Common
{
    /// <summary>
    /// Frame rate of the last finished frame: FrameStart stamps the start of a frame and
    /// FrameFinish measures it; the tracker starts its first frame when it is created.
    /// </summary>
    internal class FPSTracker
    {
        private readonly Stopwatch m_watch = Stopwatch.StartNew();

        /// <summary>
        /// Frames per second of the last finished frame, 0 before any frame has finished.
        /// </summary>
        public float FPS { get; private set; }

        public void FrameStart()
        {
            m_watch.Restart();
        }

        public void FrameFinish()
        {
            double seconds = m_watch.Elapsed.TotalSeconds;
            FPS = seconds > 0 ? (float)(1.0 / seconds) : 0;
        }
    }
}
