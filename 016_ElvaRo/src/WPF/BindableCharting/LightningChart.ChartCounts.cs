// The chart counters' accessors: GetCreatedChartsCount/GetDisposedChartsCount (ErrorHandlingClasses),
// GetProcessorCountFromAffinity (LanneRen.cs, Maps/TileLayer), UpdateTotalChartCount (LanneRen.cs constructor,
// LightningChart.DisposeAndResize Dispose). Counters: GCF.LanneRen.cs.
using System.Diagnostics;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Returns the stored total. It is kept apart from the created and disposed counters below,
        /// and is set only through UpdateTotalChartCount.
        /// </summary>
        public static int GetTotalChartCount()
        {
            return m_iTotalChartCount;
        }

        internal static int GetProcessorCountFromAffinity()
        {
            // Counts the set bits of the process affinity mask, one per processor the process may
            // run on. For example, a mask of 0b1011 gives 3. A zero mask gives 0.
            int iCount = 0;
            using (Process process = Process.GetCurrentProcess())
            {
                ulong mask = (ulong)process.ProcessorAffinity.ToInt64();
                while (mask > 0)
                {
                    if ((mask & 1) != 0)
                        iCount++;
                    mask = mask >> 1;
                }
            }
            return iCount;
        }

        internal static int GetCreatedChartsCount()
        {
            return m_iCreatedChartsCount;
        }

        internal static int GetDisposedChartsCount()
        {
            return m_iDisposedChartsCount;
        }

        /// <summary>
        /// Stores the count before raising the event, so a handler that calls GetTotalChartCount
        /// sees the new value. The event is raised only when raiseEvent is true and a handler is
        /// subscribed. It passes this chart as the sender.
        /// </summary>
        private void UpdateTotalChartCount(int count, bool raiseEvent)
        {
            m_iTotalChartCount = count;
            if (raiseEvent && TotalChartCountChanged != null)
            {
                TotalChartCountChangedEventArgs args = new TotalChartCountChangedEventArgs();
                args.Count = m_iTotalChartCount;
                TotalChartCountChanged(this, args);
            }
        }
    }
}
