/*
 * Builds the exception the chart raises, either from an existing message record or from a message
 * type plus details text. In both cases the Message is the type name, a separator and the details.
 * Each constructor first stores the message record in its ExceptionInfo. Only when getSystemInfo
 * is set does it enrich that info through SetOptionalChartInfo, which asks ChartTools.GatherData
 * for system data, and also for chart data when the owner resolves to a chart.
 */
using System;
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	#region ChartException class

	/// <summary>
	/// Chart exception class.
	/// </summary>
	[Serializable]
	[Description("Chart exception class.")]
	public class ChartException : Exception
	{
        #region Fields
        //~~~

        private ExceptionInfo m_ei;

		#endregion

        #region Methods
        //~~~

        internal ChartException(
			object rsOwner,
			ChartMessageInfo aChartMessageInfo,
			bool getSystemInfo) :
			base(EnumTools.GetName<MessageType>(aChartMessageInfo.MessageType) +
			LightningChart.TEXT_MESSAGEINFO_DETAILS +
			aChartMessageInfo.Details,
			aChartMessageInfo.InternalError)
		{
			m_ei = new ExceptionInfo();
			m_ei.ChartMessageInfo = aChartMessageInfo;
			if (getSystemInfo)
				SetOptionalChartInfo(rsOwner);
		}
		internal ChartException(
			object rsOwner,
			MessageType aMessageType,
			string sDetails,
			bool getSystemInfo) :
			base(EnumTools.GetName<MessageType>(aMessageType) +
			LightningChart.TEXT_MESSAGEINFO_DETAILS +
			sDetails)
		{
			// With no record to reuse, this constructor builds one and stamps it with the local
			// time at construction.
			m_ei = new ExceptionInfo();
			m_ei.ChartMessageInfo = new ChartMessageInfo();
			m_ei.ChartMessageInfo.MessageType = aMessageType;
			m_ei.ChartMessageInfo.Details = sDetails;
			m_ei.ChartMessageInfo.TimeStamp = System.DateTime.Now;
			if (getSystemInfo)
				SetOptionalChartInfo(rsOwner);
		}

		//-

		private void SetOptionalChartInfo(object rsOwner)
		{
			// The owner may be the chart itself or any ChartNode, whose m_chart is used. Any other
			// object, including null, yields no chart, and only system info is gathered.
			LightningChart ownerObj = null;
			if (rsOwner is LightningChart)
				ownerObj = rsOwner as LightningChart;
			else if (rsOwner is ChartNode)
				ownerObj = (rsOwner as ChartNode).m_chart;

			if (null != ownerObj)
            {
				ChartTools.GatherDataOptions wSysInfo;
				wSysInfo = ChartTools.GatherDataOptions.GetSystemInfo | ChartTools.GatherDataOptions.GetChartInfo;
				m_ei = ChartTools.GatherData(m_ei, wSysInfo, ownerObj);
			}
			else
            {
				ChartTools.GatherDataOptions wSysInfo;
				wSysInfo = ChartTools.GatherDataOptions.GetSystemInfo;
				m_ei = ChartTools.GatherData(m_ei, wSysInfo, null);
			}
		}

        #endregion

        #region Public Properties & Events
        //~~

        /// <summary>
        /// Exception info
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

        #endregion
    }

    #endregion
}
