// The chart's message handling, which its partial files and ChartNode.HandleChartMessage call:
// HandleChartMessage, the ChartMessage event, ConstructChartMessageEvent and the
// last-message state that the frame end (LanneRen.DrawChartMain.cs) reports again.
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Chart message: information, warnings and errors that the chart handles itself.
        /// </summary>
        [Description("Chart message: information, warnings and errors that the chart handles itself.")]
        public event ChartMessageHandler ChartMessage;

        internal MessageSeverity m_messageSeverityLast;
        internal MessageType m_messageTypeLast;
        internal object m_objLastErrorSource;
        internal DateTime m_dateTimeLastError;

        internal bool GetLastErrorHandled()
        {
            return m_bLastErrorHandled;
        }

        /// <summary>
        /// Stores the message as the last one and passes it to the ChartMessage handlers when its
        /// severity reaches ChartMessageMinimumLevel. With no handler, the frame end passes it on
        /// later. A chart exception is thrown when forceThrow is set, or for a Critical message when
        /// ThrowChartExceptions is on.
        /// </summary>
        internal void HandleChartMessage(MessageSeverity severity, MessageType type, object source, string details = "",
            string stackTrace = null, bool forceThrow = false, Exception exception = null)
        {
            if (stackTrace == null)
                stackTrace = new StackTrace().ToString();
            m_messageSeverityLast = severity;
            m_messageTypeLast = type;
            m_objLastErrorSource = source;
            m_strLastErrorDetails = details;
            m_strLastErrorStackTrace = stackTrace;
            m_dateTimeLastError = DateTime.Now;
            m_bLastErrorHandled = false;

            ChartMessageInfo info = MakeChartMessageInfo(severity, type, type.ToString(), details, stackTrace, this, source, m_dateTimeLastError, exception);
            if (m_chartOptions == null || severity >= m_chartOptions.m_eChartMessageMinimumLevel)
            {
                if (ChartMessage != null)
                {
                    ChartMessage(info);
                    m_bLastErrorHandled = true;
                }
            }
            else
            {
                m_bLastErrorHandled = true;
            }
            if (forceThrow || (severity >= MessageSeverity.Critical && m_chartOptions != null && m_chartOptions.m_bThrowOnError))
            {
                throw new ChartException(this, info, true);
            }
        }

        /// <summary>
        /// Raises ChartMessage with the given message and marks the last message handled.
        /// </summary>
        internal void ConstructChartMessageEvent(MessageSeverity severity, MessageType type, string description, string details,
            string stackTrace, LightningChart chart, object source, DateTime timeStamp, Exception exception = null)
        {
            if (ChartMessage != null)
            {
                ChartMessage(MakeChartMessageInfo(severity, type, description, details, stackTrace, chart, source, timeStamp, exception));
            }
            m_bLastErrorHandled = true;
        }

        private static ChartMessageInfo MakeChartMessageInfo(MessageSeverity severity, MessageType type, string description, string details,
            string stackTrace, LightningChart chart, object source, DateTime timeStamp, Exception exception)
        {
            return new ChartMessageInfo
            {
                MessageSeverity = severity,
                MessageType = type,
                Description = description,
                Details = details,
                StackTrace = stackTrace,
                Chart = chart,
                Source = source,
                TimeStamp = timeStamp,
                InternalError = exception
            };
        }
    }
}
