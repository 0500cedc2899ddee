// ChartTools.GatherDataOptions and GatherData, which ChartException calls.
using System;

namespace ElvaRo.WPF.BindableCharting
{
    internal static partial class ChartTools
    {
        /// <summary>
        /// When gathering application information, only the selected information is gathered.
        /// </summary>
        [Flags]
        public enum GatherDataOptions
        {
            /// <summary>
            /// Gather no application data at all.
            /// </summary>
            None = 0,
            GetSystemInfo = 1,
            GetChartInfo = 2,
            GetProcessInfo = 4,
            GetDxDiagInfo = 8,
            GetHotfixInfo = 16,
            /// <summary>
            /// Gather all application data.
            /// </summary>
            All = 31
        }

        internal static ExceptionInfo GatherData(ExceptionInfo exceptionInfo,
            GatherDataOptions queryOptions, LightningChart chart = null)
        {
            try
            {
                if (queryOptions.HasFlag(GatherDataOptions.GetSystemInfo))
                {
                    exceptionInfo.SystemInfo = new SystemInfo();
                    exceptionInfo.SystemInfo.GatherSystemInfo(false);
                }

                if (queryOptions.HasFlag(GatherDataOptions.GetChartInfo) && chart != null)
                {
                    exceptionInfo.ChartInfo = new ChartInfo();
                    exceptionInfo.ChartInfo.GatherChartInfo(chart);
                }

                exceptionInfo.DataGatheringSuccessful = true;
                return exceptionInfo;
            }
            catch
            {
                exceptionInfo.DataGatheringSuccessful = false;
                return exceptionInfo;
            }
        }
    }
}
