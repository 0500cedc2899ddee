using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace UHPC_Plot.Model
{
    /// <summary>
    /// The group statistics options of one graph.
    /// </summary>
    public class GroupStatisticsConfigurationModel : INotifyPropertyChanged
    {
        private GroupStatisticsAnalysisType analysisType = GroupStatisticsAnalysisType.TRENDLINES;
        private GroupStatisticsTrace trace = GroupStatisticsTrace.MEAN;
        private GroupStatisticsEnvelope envelope = GroupStatisticsEnvelope.ONE_STD_DEV;
        private int cycleNumber = 1;
        private double singleFileVariabilityPercent = 0.1;
        private bool showGroupName;

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public GroupStatisticsAnalysisType AnalysisType
        {
            get { return analysisType; }
            set { if (value == analysisType) return; analysisType = value; NotifyPropertyChanged(); }
        }

        public GroupStatisticsTrace Trace
        {
            get { return trace; }
            set { if (value == trace) return; trace = value; NotifyPropertyChanged(); }
        }

        public GroupStatisticsEnvelope Envelope
        {
            get { return envelope; }
            set { if (value == envelope) return; envelope = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// The cycle a box and whisker shows, counted from 1.
        /// </summary>
        public int CycleNumber
        {
            get { return cycleNumber; }
            set { if (value == cycleNumber) return; cycleNumber = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// The box height, in percent of the range, given to a group whose quartiles coincide.
        /// </summary>
        public double SingleFileVariabilityPercent
        {
            get { return singleFileVariabilityPercent; }
            set { if (value == singleFileVariabilityPercent) return; singleFileVariabilityPercent = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// Whether a group's envelope polygon shows the group name as its title (PlotViewModel reads it).
        /// </summary>
        public bool ShowGroupName
        {
            get { return showGroupName; }
            set { if (value == showGroupName) return; showGroupName = value; NotifyPropertyChanged(); }
        }

        public GroupStatisticsConfigurationModel Copy()
        {
            return new GroupStatisticsConfigurationModel
            {
                AnalysisType = AnalysisType,
                Trace = Trace,
                Envelope = Envelope,
                CycleNumber = CycleNumber,
                ShowGroupName = ShowGroupName,
                SingleFileVariabilityPercent = SingleFileVariabilityPercent
            };
        }
    }
}
