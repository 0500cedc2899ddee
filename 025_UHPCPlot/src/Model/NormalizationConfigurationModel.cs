using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using static UHPC_Plot.Enums;

namespace UHPC_Plot.Model
{
    /// <summary>
    /// How the values of a graph's axes are normalised and zeroed. The settings belong to the
    /// kind of data, cell data or cycle summary, that they were made for.
    /// </summary>
    public class NormalizationConfigurationModel : INotifyPropertyChanged
    {
        private bool isSummary;
        private List<string> normalizationDataList;
        private string xAxisNormalizationDataType;
        private string yAxisNormalizationDataType;
        private NORMALIZATION normalizeXAxis = NORMALIZATION.NONE;
        private NORMALIZATION normalizeYAxis = NORMALIZATION.NONE;
        private ZEROING zeroXAxis = ZEROING.NONE;
        private ZEROING zeroYAxis = ZEROING.NONE;
        private double normalizationConstantX;
        private double normalizationConstantY;
        private double zeroingConstantX;
        private double zeroingConstantY;
        private int normalizationCycle = 1;
        private bool normalizeXByRefCycleTime;
        private bool normalizeXBySameCycleTime;
        private bool normalizeYByRefCycleTime;
        private bool normalizeYBySameCycleTime;

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool IsSummary
        {
            get { return isSummary; }
            set { if (value == isSummary) return; isSummary = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// The cycle summary columns a value can be normalised by. Set to null, it is filled
        /// again with every cycle summary column on the next read.
        /// </summary>
        [JsonIgnore]
        public List<string> NormalizationDataList
        {
            get
            {
                if (normalizationDataList == null)
                {
                    normalizationDataList = Enum.GetValues(typeof(CycleSummaryAxisType)).Cast<CycleSummaryAxisType>()
                        .Where(value => value != CycleSummaryAxisType.Last)
                        .Select(value => GetDescriptionFromEnumValue(value)).ToList();
                }
                return normalizationDataList;
            }
            set { if (value == normalizationDataList) return; normalizationDataList = value; NotifyPropertyChanged(); }
        }

        public string XAxisNormalizationDataType
        {
            get { return xAxisNormalizationDataType; }
            set { if (value == xAxisNormalizationDataType) return; xAxisNormalizationDataType = value; NotifyPropertyChanged(); }
        }

        public string YAxisNormalizationDataType
        {
            get { return yAxisNormalizationDataType; }
            set { if (value == yAxisNormalizationDataType) return; yAxisNormalizationDataType = value; NotifyPropertyChanged(); }
        }

        public NORMALIZATION NormalizeXAxis
        {
            get { return normalizeXAxis; }
            set { if (value == normalizeXAxis) return; normalizeXAxis = value; NotifyPropertyChanged(); }
        }

        public NORMALIZATION NormalizeYAxis
        {
            get { return normalizeYAxis; }
            set { if (value == normalizeYAxis) return; normalizeYAxis = value; NotifyPropertyChanged(); }
        }

        public ZEROING ZeroXAxis
        {
            get { return zeroXAxis; }
            set { if (value == zeroXAxis) return; zeroXAxis = value; NotifyPropertyChanged(); }
        }

        public ZEROING ZeroYAxis
        {
            get { return zeroYAxis; }
            set { if (value == zeroYAxis) return; zeroYAxis = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// The factor X values are multiplied by when NormalizeXAxis is CONSTANT.
        /// </summary>
        public double NormalizationConstantX
        {
            get { return normalizationConstantX; }
            set { if (value == normalizationConstantX) return; normalizationConstantX = value; NotifyPropertyChanged(); }
        }

        public double NormalizationConstantY
        {
            get { return normalizationConstantY; }
            set { if (value == normalizationConstantY) return; normalizationConstantY = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// The offset added to X values when ZeroXAxis is CONSTANT.
        /// </summary>
        public double ZeroingConstantX
        {
            get { return zeroingConstantX; }
            set { if (value == zeroingConstantX) return; zeroingConstantX = value; NotifyPropertyChanged(); }
        }

        public double ZeroingConstantY
        {
            get { return zeroingConstantY; }
            set { if (value == zeroingConstantY) return; zeroingConstantY = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// The reference cycle, counted from 1.
        /// </summary>
        public int NormalizationCycle
        {
            get { return normalizationCycle; }
            set { if (value == normalizationCycle) return; normalizationCycle = value; NotifyPropertyChanged(); }
        }

        public bool NormalizeXByRefCycleTime
        {
            get { return normalizeXByRefCycleTime; }
            set { if (value == normalizeXByRefCycleTime) return; normalizeXByRefCycleTime = value; NotifyPropertyChanged(); }
        }

        public bool NormalizeXBySameCycleTime
        {
            get { return normalizeXBySameCycleTime; }
            set { if (value == normalizeXBySameCycleTime) return; normalizeXBySameCycleTime = value; NotifyPropertyChanged(); }
        }

        public bool NormalizeYByRefCycleTime
        {
            get { return normalizeYByRefCycleTime; }
            set { if (value == normalizeYByRefCycleTime) return; normalizeYByRefCycleTime = value; NotifyPropertyChanged(); }
        }

        public bool NormalizeYBySameCycleTime
        {
            get { return normalizeYBySameCycleTime; }
            set { if (value == normalizeYBySameCycleTime) return; normalizeYBySameCycleTime = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// Whether the axis is normalised for data of this kind.
        /// </summary>
        public bool CanNormalize(bool summary, bool isYAxis)
        {
            return summary == IsSummary && (isYAxis ? NormalizeYAxis : NormalizeXAxis) != NORMALIZATION.NONE;
        }

        /// <summary>
        /// Whether the axis is zeroed for data of this kind.
        /// </summary>
        public bool CanZero(bool summary, bool isYAxis)
        {
            return summary == IsSummary && (isYAxis ? ZeroYAxis : ZeroXAxis) != ZEROING.NONE;
        }

        public NormalizationConfigurationModel Copy()
        {
            return new NormalizationConfigurationModel
            {
                isSummary = isSummary,
                normalizationDataList = normalizationDataList == null ? null : new List<string>(normalizationDataList),
                xAxisNormalizationDataType = xAxisNormalizationDataType,
                yAxisNormalizationDataType = yAxisNormalizationDataType,
                normalizeXAxis = normalizeXAxis,
                normalizeYAxis = normalizeYAxis,
                zeroXAxis = zeroXAxis,
                zeroYAxis = zeroYAxis,
                normalizationConstantX = normalizationConstantX,
                normalizationConstantY = normalizationConstantY,
                zeroingConstantX = zeroingConstantX,
                zeroingConstantY = zeroingConstantY,
                normalizationCycle = normalizationCycle,
                normalizeXByRefCycleTime = normalizeXByRefCycleTime,
                normalizeXBySameCycleTime = normalizeXBySameCycleTime,
                normalizeYByRefCycleTime = normalizeYByRefCycleTime,
                normalizeYBySameCycleTime = normalizeYBySameCycleTime
            };
        }
    }
}
