using System;

namespace ElvaRo.WPF.Charting
{
	// The chart's message handling, which ChartNode.OnChartMessage and the chart's own files call
	// (also under the names rbikp, mtucv, RaiseMessage and ShowMessage), with its last-message store
	// (GetLastErrorHandled, read by ExceptionInfo) and RaiseChartMessage (frame end).
	public sealed partial class LightningChart
	{
		/// <summary>
		/// Chart message: information, warnings and errors that the chart handles itself.
		/// </summary>
		public event ChartMessageHandler ChartMessage;

		// The last message, which the frame end (LanneRen.cs) passes on again while no handler has
		// taken it.
		internal MessageSeverity m_messageSeverityLast;
		internal object m_objLastErrorSource;
		internal string m_strLastErrorDetails;
		internal string m_strLastErrorStackTrace;
		internal DateTime m_dateTimeLastError;
		internal bool m_bLastErrorHandled;

		internal bool GetLastErrorHandled()
		{
			return m_bLastErrorHandled;
		}

		/// <summary>
		/// Raises ChartMessage with the given message and marks the last message handled.
		/// </summary>
		private void RaiseChartMessage(MessageSeverity severity, MessageType type, string description, string details,
			string stackTrace, LightningChart chart, object source, DateTime timeStamp, Exception internalError = null)
		{
			if (ChartMessage != null)
			{
				ChartMessage(new ChartMessageInfo
				{
					Chart = chart,
					Source = source,
					MessageSeverity = severity,
					MessageType = type,
					Description = description,
					Details = details,
					TimeStamp = timeStamp,
					StackTrace = stackTrace,
					InternalError = internalError
				});
			}
			m_bLastErrorHandled = true;
		}

		/// <summary>
		/// Stores the message type as the last one and passes the message to the ChartMessage
		/// handlers when its severity reaches ChartMessageMinimumLevel. A chart exception is thrown
		/// when rethrow is set, or for a critical message when ThrowChartExceptions is on.
		/// </summary>
		internal void OnChartMessage(MessageSeverity severity, MessageType type, object source, string details = "",
			string stackTrace = null, bool rethrow = false, Exception exception = null, bool useDispatcher = false)
		{
			if (stackTrace == null)
			{
				stackTrace = new System.Diagnostics.StackTrace().ToString();
			}
			m_lastMessageType = type;
			m_messageSeverityLast = severity;
			m_objLastErrorSource = source;
			m_strLastErrorDetails = details;
			m_strLastErrorStackTrace = stackTrace;
			m_dateTimeLastError = DateTime.Now;
			m_bLastErrorHandled = false;
			ChartMessageInfo info = new ChartMessageInfo
			{
				Chart = this,
				Source = source,
				MessageSeverity = severity,
				MessageType = type,
				Description = type.ToString(),
				Details = details,
				TimeStamp = m_dateTimeLastError,
				StackTrace = stackTrace,
				InternalError = exception
			};
			if (m_chartOptions == null || severity >= m_chartOptions.m_eChartMessageMinimumLevel)
			{
				if (ChartMessage != null)
				{
					// With useDispatcher the handlers run on the chart's dispatcher thread (AnnotationXY passes it).
					if (useDispatcher)
					{
						Dispatcher.Invoke(ChartMessage, info);
					}
					else
					{
						ChartMessage(info);
					}
					m_bLastErrorHandled = true;
				}
			}
			else
			{
				m_bLastErrorHandled = true;
			}
			if (rethrow || (severity >= MessageSeverity.Critical && m_chartOptions != null && m_chartOptions.m_bThrowOnError))
			{
				throw new ChartException(this, info, true);
			}
		}
	}
}
