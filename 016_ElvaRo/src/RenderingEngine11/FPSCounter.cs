using System.Collections.Generic;
using System.Diagnostics;

namespace ElvaRo.RenderingEngine11
{
    /// <summary>
    /// Frame rate over the last QueueLen frames: AddFrame stamps each finished frame, and GetFPS
    /// gives the frames per second between the oldest and the newest stamp.
    /// </summary>
    internal class FPSCounter
    {
        private readonly Queue<long> m_frameTicks = new Queue<long>();

        public int QueueLen { get; set; } = 100;

        public void AddFrame()
        {
            m_frameTicks.Enqueue(Stopwatch.GetTimestamp());
            while (m_frameTicks.Count > QueueLen && m_frameTicks.Count > 1)
            {
                m_frameTicks.Dequeue();
            }
        }

        /// <summary>
        /// 0 until two frames have been added.
        /// </summary>
        public double GetFPS()
        {
            if (m_frameTicks.Count < 2)
            {
                return 0;
            }
            long first = m_frameTicks.Peek();
            long last = 0;
            foreach (long ticks in m_frameTicks)
            {
                last = ticks;
            }
            double seconds = (double)(last - first) / Stopwatch.Frequency;
            return seconds > 0 ? (m_frameTicks.Count - 1) / seconds : 0;
        }
    }
}
