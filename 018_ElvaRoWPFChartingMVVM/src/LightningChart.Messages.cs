// The chart's message handling, which its partial files call: HandleChartMessage, the ChartMessage event and
// ConstructChartMessageEvent. The custom-message part (showing messages in the views) needs options that this
// chart lacks and is left out.
using System;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Chart message: information, warnings and errors that the chart handles itself.
        /// </summary>
        public event ChartMessageHandler ChartMessage;

        internal MessageType m_lastMessageType;
        internal MessageSeverity m_messageSeverityLast;
        internal MessageType m_messageTypeLast;
        internal object m_objLastErrorSource;
        internal string m_strLastErrorDetails;
        internal string m_strLastErrorStackTrace;
        internal DateTime m_dateTimeLastError;
        internal bool m_bLastErrorHandled;

        internal bool GetLastErrorHandled()
        {
            return m_bLastErrorHandled;
        }

        internal void HandleChartMessage(MessageSeverity severity, MessageType type, object source, string details = "", string stackTrace = null, bool forceThrow = false, Exception internalError = null)
        {
            m_lastMessageType = type;

            // With a subscriber, the message goes out through ConstructChartMessageEvent. Without one,
            // the fields below hold it for later reading. A message of RecoverableError or higher then always
            // throws, because nobody else would see it.
            if (ChartMessage != null)
            {
                ConstructChartMessageEvent(severity, type, type.ToString(), details, stackTrace, this, source, DateTime.Now, internalError);
            }
            else
            {
                m_messageSeverityLast = severity;
                m_messageTypeLast = type;
                m_objLastErrorSource = source;
                m_strLastErrorDetails = details;
                m_strLastErrorStackTrace = stackTrace;
                m_dateTimeLastError = DateTime.Now;
                m_bLastErrorHandled = false;

                if ((int)severity >= (int)MessageSeverity.RecoverableError)
                {
                    forceThrow = true;
                }
            }

            if ((m_chartOptions != null && m_chartOptions.m_bThrowOnError && (int)severity > (int)MessageSeverity.Warning) || forceThrow || severity == MessageSeverity.Critical)
            {
                ChartMessageInfo info = new ChartMessageInfo()
                {
                    MessageSeverity = severity,
                    MessageType = type,
                    Description = type.ToString(),
                    Details = details,
                    Chart = this,
                    Source = source,
                    TimeStamp = DateTime.Now,
                    StackTrace = stackTrace,
                    InternalError = internalError
                };
                throw new ChartException(this, info, true);
            }
        }

        internal void ConstructChartMessageEvent(MessageSeverity severity, MessageType type, string description, string details, string stackTrace, LightningChart chart, object source, DateTime timeStamp, Exception internalError = null)
        {
            if (ChartMessage == null || m_chartOptions == null)
            {
                return;
            }

            // NoMinimumLevel is not a valid severity for reporting: it is raised to Warning.
            if (severity == MessageSeverity.NoMinimumLevel)
            {
                severity = MessageSeverity.Warning;
            }

            // Messages below the configured minimum level are dropped; Critical always passes.
            if ((int)severity < (int)m_chartOptions.m_eChartMessageMinimumLevel && severity != MessageSeverity.Critical)
            {
                return;
            }

            ChartMessageInfo info = new ChartMessageInfo()
            {
                MessageSeverity = severity,
                MessageType = type,
                Description = description,
                Details = details,
                Chart = chart,
                Source = source,
                StackTrace = stackTrace,
                TimeStamp = timeStamp,
                InternalError = internalError
            };
            ChartMessage(info);
            m_bLastErrorHandled = true;
        }
    }
}
