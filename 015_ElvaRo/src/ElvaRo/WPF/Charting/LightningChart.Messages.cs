using System;

namespace ElvaRo.WPF.Charting
{
	// The chart's message handling, which ChartNode.OnChartMessage and the chart's own pieces call
	// (also under the names rbikp, mtucv, RaiseMessage and ShowMessage, now pointed here) and none of
	// them declares. Written from those callers, as 016 BindableCharting's HandleChartMessage.
	public sealed partial class LightningChart
	{
		/// <summary>
		/// Chart message: information, warnings and errors that the chart handles itself.
		/// </summary>
		public event ChartMessageHandler ChartMessage;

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
			ChartMessageInfo info = new ChartMessageInfo
			{
				Chart = this,
				Source = source,
				MessageSeverity = severity,
				MessageType = type,
				Description = type.ToString(),
				Details = details,
				TimeStamp = DateTime.Now,
				StackTrace = stackTrace,
				InternalError = exception
			};
			if ((m_chartOptions == null || severity >= m_chartOptions.m_eChartMessageMinimumLevel) && ChartMessage != null)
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
			}
			if (rethrow || (severity >= MessageSeverity.Critical && m_chartOptions != null && m_chartOptions.m_bThrowOnError))
			{
				throw new ChartException(this, info, true);
			}
		}
	}
}
