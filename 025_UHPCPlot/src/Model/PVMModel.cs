using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace UHPC_Plot.Model
{
    /// <summary>
    /// The saved state of one graph: the cell data filters, units, axis limits and group
    /// statistics.
    /// </summary>
    public class PVMModel : INotifyPropertyChanged
    {
        private bool showCharge = true;
        private bool showDisCharge = true;
        private bool showRest = true;
        private bool showBoth;
        private bool showGroupStatistics;
        private string xAxisUnit;
        private string yAxisUnit;
        private AxesMinMax axesMinMaxValue = new AxesMinMax();
        private GroupStatisticsConfigurationModel groupStatisticsConfig = new GroupStatisticsConfigurationModel();
        private Dictionary<int, bool> collapsedGroups = new Dictionary<int, bool>();

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool ShowCharge
        {
            get { return showCharge; }
            set { if (value == showCharge) return; showCharge = value; NotifyPropertyChanged(); }
        }

        public bool ShowDisCharge
        {
            get { return showDisCharge; }
            set { if (value == showDisCharge) return; showDisCharge = value; NotifyPropertyChanged(); }
        }

        public bool ShowRest
        {
            get { return showRest; }
            set { if (value == showRest) return; showRest = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// Set by layouts saved when charge and discharge were one choice; loading such a layout
        /// turns both on.
        /// </summary>
        public bool ShowBoth
        {
            get { return showBoth; }
            set { if (value == showBoth) return; showBoth = value; NotifyPropertyChanged(); }
        }

        public bool ShowGroupStatistics
        {
            get { return showGroupStatistics; }
            set { if (value == showGroupStatistics) return; showGroupStatistics = value; NotifyPropertyChanged(); }
        }

        public string XAxisUnit
        {
            get { return xAxisUnit; }
            set { if (value == xAxisUnit) return; xAxisUnit = value; NotifyPropertyChanged(); }
        }

        public string YAxisUnit
        {
            get { return yAxisUnit; }
            set { if (value == yAxisUnit) return; yAxisUnit = value; NotifyPropertyChanged(); }
        }

        public AxesMinMax axesMinMax
        {
            get { return axesMinMaxValue; }
            set { if (value == axesMinMaxValue) return; axesMinMaxValue = value; NotifyPropertyChanged(); }
        }

        public GroupStatisticsConfigurationModel GroupStatisticsConfig
        {
            get { return groupStatisticsConfig; }
            set { if (value == groupStatisticsConfig) return; groupStatisticsConfig = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// Groups left out of the group statistics, by group id.
        /// </summary>
        public Dictionary<int, bool> CollapsedGroups
        {
            get { return collapsedGroups; }
            set { if (value == collapsedGroups) return; collapsedGroups = value; NotifyPropertyChanged(); }
        }
    }
}
