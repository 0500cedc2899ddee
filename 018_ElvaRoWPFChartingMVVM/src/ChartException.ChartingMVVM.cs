/*
 * Chart exception whose message is the name of the message type, then a separator, then the
 * details. The related ChartMessageInfo is stored in ExceptionInfo. When gatherInfo is true,
 * system information is added to ExceptionInfo, and chart information too if a chart can be found
 * from the sender.
 */
using System;
using System.ComponentModel;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Chart exception class.
    /// </summary>
    [Serializable]
    [Description("Chart exception class.")]
    public class ChartException : Exception
    {
        private ExceptionInfo m_exceptionInfo;
        /// <summary>
        /// Gets exception information.
        /// </summary>
        public ExceptionInfo ExceptionInfo
        {
            get { return m_exceptionInfo; }
            internal set { m_exceptionInfo = value; }
        }
        /// <summary>
        /// Enum ToString("g") gives the member name. The inner exception comes from
        /// messageInfo.InternalError.
        /// </summary>
        internal ChartException(object sender, ChartMessageInfo messageInfo, bool gatherInfo): base(messageInfo.MessageType.ToString("g") + tastd.anfys(12336) + messageInfo.Details, messageInfo.InternalError)
        {
            m_exceptionInfo.ChartMessageInfo = messageInfo;
            if (gatherInfo)
            {
                GatherExceptionInfo(sender);
            }
        }
        internal ChartException(object sender, MessageType messageType, string details, bool gatherInfo) : base(messageType.ToString("g") + tastd.anfys(12326) + details)
        {
            // The timestamp is local time taken when the exception is built.
            m_exceptionInfo.ChartMessageInfo = new ChartMessageInfo { MessageType = messageType, Details = details, TimeStamp = DateTime.Now };
            if (gatherInfo)
            {
                GatherExceptionInfo(sender);
            }
        }
        // The three-argument form that the throw sites call, without the chart and system details.
        internal ChartException(object sender, MessageType messageType, string details) : this(sender, messageType, details, false)
        {
        }
        /// <summary>
        /// The chart is resolved from the sender: a LightningChart is used directly, and a
        /// ChartNode supplies its m_chart. Any other sender, including null, leaves chart null. In
        /// that case only system information is gathered, and null is passed as the chart.
        /// </summary>
        void GatherExceptionInfo(object sender)
        {
            LightningChart chart = null;
            if (sender is LightningChart)
            {
                chart = sender as LightningChart;
            }
            else if (sender is ChartNode)
            {

                chart = (sender as ChartNode).m_chart;

            }
            if (chart != null)
            {
                var options = ChartTools.GatherDataOptions.GetSystemInfo | ChartTools.GatherDataOptions.GetChartInfo;
                m_exceptionInfo = ChartTools.GatherApplicationInformation(m_exceptionInfo, options, chart);
            }
            else
            {
                var options = ChartTools.GatherDataOptions.GetSystemInfo;
                m_exceptionInfo = ChartTools.GatherApplicationInformation(m_exceptionInfo, options, null);
            }
        }
    }
}
