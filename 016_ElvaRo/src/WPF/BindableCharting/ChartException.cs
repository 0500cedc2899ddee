using System;
using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Chart exception class.
    /// </summary>
    [Serializable]
    [Description("Chart exception class.")]
    public class ChartException : Exception
    {
        ExceptionInfo _ExceptionInfo;
        /// <summary>
        /// A class, which stores information about the exception iself, as well as information about chart system and chart property.
        /// </summary>
        public ExceptionInfo ExceptionInfo
        {
            get => _ExceptionInfo;
            internal set => _ExceptionInfo = value;
        }

        #region Variables

        #endregion

        /// <summary>
        /// Initializes a new instance of the chart exception class.
        /// </summary>
        public ChartException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the exception class with a specified error message.
        /// </summary>
        internal ChartException(Object obj, ChartMessageInfo chartMessageInfo, bool addUsefulDetails)
            : base(chartMessageInfo.MessageType.ToString() + ": " + chartMessageInfo.Details, chartMessageInfo.InternalError)
        {
            // The ExceptionInfo has to exist before GatherAvailableDetails, because GatherData
            // takes it in and returns the object to keep. The message reads "MessageType:
            // Details", and InternalError becomes the inner exception.
            _ExceptionInfo = new ExceptionInfo();
            _ExceptionInfo.ChartMessageInfo = chartMessageInfo;
            if (addUsefulDetails)
            {
                GatherAvailableDetails(obj);
            }
        }

        internal ChartException(Object obj, MessageType messageType, string details, bool addUsefulDetails)
            : base(messageType.ToString() + ". Message: " + details)
        {
            _ExceptionInfo = new ExceptionInfo();
            // This overload has no inner exception. Its message reads "MessageType. Message:
            // details", and the time stamp is local time at construction.
            _ExceptionInfo.ChartMessageInfo = new ChartMessageInfo() { MessageType = messageType, Details = details, TimeStamp = DateTime.Now };
            if (addUsefulDetails)
            {
                GatherAvailableDetails(obj);
            }
        }

        /// <summary>
        /// The form that most throw sites call: without the chart and system details.
        /// </summary>
        internal ChartException(Object obj, MessageType messageType, string details)
            : this(obj, messageType, details, false)
        {
        }

        private void GatherAvailableDetails(Object obj)
        {
            LightningChart chart = null;
            // Only a LightningChart or a ChartNode can supply a chart. Any other object, including
            // null, gets system details only.
            if (obj is LightningChart)
            {
                chart = obj as LightningChart;
            }
            else if (obj is ChartNode)
            {
                // A node that is not attached to a chart gives null here and also falls back to
                // system details only.
                chart = (obj as ChartNode).m_chart;
            }
            if (chart != null)
            {
                ChartTools.GatherDataOptions go = ChartTools.GatherDataOptions.GetSystemInfo | ChartTools.GatherDataOptions.GetChartInfo;
                // GatherData's result replaces the stored ExceptionInfo instead of being merged
                // into it.
                _ExceptionInfo = ChartTools.GatherData(_ExceptionInfo, go, chart);
            }
            else
            {
                ChartTools.GatherDataOptions go = ChartTools.GatherDataOptions.GetSystemInfo;
                _ExceptionInfo = ChartTools.GatherData(_ExceptionInfo, go, null);
            }
        }
    }
}
