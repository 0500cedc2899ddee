using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Chart exception class.
    /// </summary>
	[Serializable()]
	[System.ComponentModel.Description("Chart exception class.")]
	public class ChartException : System.Exception
	{
		private ExceptionInfo m_ei;

		/// <summary>
		/// Constructor for ChartException.
		/// </summary>
		public ChartException() : base()
		{
		}

		/// <summary>
		/// Constructor for ChartException.
		/// </summary>
		/// <param name="src">Sender.</param>
		/// <param name="message">Error message.</param>
		/// <param name="getDetails">Get exception details.</param>
		internal ChartException(object src, ChartMessageInfo message, bool getDetails) :
			base(message.MessageType.ToString() +
			" - " + message.Details, message.InternalError)
		{
			// ExceptionInfo is always created, so the ExceptionInfo property is non-null for these
			// constructors. Gathering extra details is optional.
			m_ei = new ExceptionInfo();
			m_ei.ChartMessageInfo = message;
			if(getDetails)
			{
				HandleSource(src);
			}
		}

        // The three-argument form (the throw sites that pass no details flag), without the chart and system details.
		internal ChartException(object src, MessageType messageType, string message) : this(src, messageType, message, false)
		{
		}

        /// <summary>
        /// Constructor for ChartException.
        /// </summary>
        /// <param name="src">Sender.</param>
        /// <param name="messageType">Message type.</param>
        /// <param name="message">Error message.</param>
        /// <param name="getDetails">Get exception details.</param>
		internal ChartException(object src, MessageType messageType, string message, bool getDetails) :
			base(messageType.ToString() + " - " + message)
		{
			m_ei = new ExceptionInfo();
			m_ei.ChartMessageInfo = new ChartMessageInfo();
            m_ei.ChartMessageInfo.MessageType = messageType;
            m_ei.ChartMessageInfo.Details = message;            
            // No ChartMessageInfo is supplied here, so the time is stamped at construction.
            m_ei.ChartMessageInfo.TimeStamp = System.DateTime.Now;
			if(getDetails)
			{
				HandleSource(src);
			}
		}

		/// <summary>
		/// Property: ExceptionInfo gives details of the error.
		/// </summary>
		public ExceptionInfo ExceptionInfo
		{
			get
			{
				return m_ei;
			}
            internal set
            {
                m_ei = value;
            }
		}

		private void HandleSource(object src)
		{
			// Only a LightningChart or a ChartNode sender yields a chart. Any other sender,
			// including null, gets system info only.
			LightningChart lc = null;
			if(src is LightningChart)
			{
				lc = src as LightningChart;
			}
			else if(src is ChartNode)
			{
				lc = (src as ChartNode).m_Chart;				
			}

			ChartTools.GatherDataOptions gathering;
			if(lc != null)
			{
				gathering = ChartTools.GatherDataOptions.GetSystemInfo | ChartTools.GatherDataOptions.GetChartInfo;
				// GatherApplicationInformation returns the record to keep, so m_ei is replaced rather than
				// filled in place.
				m_ei =ChartTools.GatherApplicationInformation(m_ei,gathering , lc);
			}
			else
			{
				gathering = ChartTools.GatherDataOptions.GetSystemInfo;
				m_ei = ChartTools.GatherApplicationInformation(m_ei,gathering, null);
			}
		}
	}
}
