using System;
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
	#region Exception class.
	[Serializable]
	[DescriptionAttribute("Chart exception class.")]
	public class ChartException : Exception
	{
		public ChartException()
		{
		}

		private ExceptionInfo m_exceptionInfo;

		public ExceptionInfo ExceptionInfo
		{
			get
			{
				return m_exceptionInfo;
			}
            internal set
            {
                m_exceptionInfo = value;
            }
		}

		/// <summary>
		/// The message is the message type in general format, then a space, then the details; the
		/// internal error becomes InnerException.
		/// </summary>
		internal ChartException(object sender, ChartMessageInfo messageInfo, bool gatherInfo)
			: base(messageInfo.MessageType.ToString("g") + " " + messageInfo.Details, messageInfo.InternalError)
		{
			m_exceptionInfo = new ExceptionInfo();
			m_exceptionInfo.ChartMessageInfo = messageInfo;
			if (gatherInfo)
				GatherInfo(sender);
		}

		/// <summary>
		/// Builds message info stamped with local time; the message reads "&lt;type&gt;. Details:
		/// &lt;details&gt;".
		/// </summary>
		internal ChartException(object sender, MessageType messageType, string details, bool gatherInfo)
			: base(messageType.ToString("g") + ". Details: " + details)
		{
			m_exceptionInfo = new ExceptionInfo();
			m_exceptionInfo.ChartMessageInfo = new ChartMessageInfo { MessageType = messageType, Details = details, TimeStamp = DateTime.Now };
		   if (gatherInfo)
				GatherInfo(sender);
		}
		/// <summary>
		/// The form most throw sites call: without the chart and system details.
		/// </summary>
		internal ChartException(object sender, MessageType messageType, string details)
			: this(sender, messageType, details, false)
		{
		}
		/// <summary>
		/// Finds the owning chart from either a chart or a chart node. Chart information is
		/// gathered only when a chart is found; otherwise only system information is gathered.
		/// </summary>
		private void GatherInfo(object sender)
		{
			LightningChart chart = null;
			if (sender is LightningChart)
				chart = sender as LightningChart;
			else if (sender is ChartNode)
				chart = (sender as ChartNode).m_Chart;
			if (chart != null)
			{
                ChartTools.GatherDataOptions options = ChartTools.GatherDataOptions.GetSystemInfo | ChartTools.GatherDataOptions.GetChartInfo;
				// rjqro returns the info object to use, and it replaces the current one.
				m_exceptionInfo = ChartTools.GatherApplicationInformation(m_exceptionInfo, options, chart);
			}
			else
			{
                var options = ChartTools.GatherDataOptions.GetSystemInfo;
				m_exceptionInfo = ChartTools.GatherApplicationInformation(m_exceptionInfo, options, null);
			}
		}
	}
	#endregion
}
