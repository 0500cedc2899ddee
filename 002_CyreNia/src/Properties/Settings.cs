using System.Configuration;

namespace CyreNia.Properties
{
    /// <summary>
    /// The user settings: defaults for new axes and charts, recording limits, colours and the last
    /// folders and controller used. Each is stored per user when Save is called.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public double AxisAnalogPositionControl
        {
            get { return (double)this[nameof(AxisAnalogPositionControl)]; }
            set { this[nameof(AxisAnalogPositionControl)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public double AxisAnalogSpeedControl
        {
            get { return (double)this[nameof(AxisAnalogSpeedControl)]; }
            set { this[nameof(AxisAnalogSpeedControl)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string AxisFilePath
        {
            get { return (string)this[nameof(AxisFilePath)]; }
            set { this[nameof(AxisFilePath)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public double AxisGearRatio
        {
            get { return (double)this[nameof(AxisGearRatio)]; }
            set { this[nameof(AxisGearRatio)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public double AxisMaxSpeed
        {
            get { return (double)this[nameof(AxisMaxSpeed)]; }
            set { this[nameof(AxisMaxSpeed)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public double AxisMaxTorque
        {
            get { return (double)this[nameof(AxisMaxTorque)]; }
            set { this[nameof(AxisMaxTorque)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1000")]
        public double AxisPositionMultiple
        {
            get { return (double)this[nameof(AxisPositionMultiple)]; }
            set { this[nameof(AxisPositionMultiple)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("mm")]
        public string AxisUnitName
        {
            get { return (string)this[nameof(AxisUnitName)]; }
            set { this[nameof(AxisUnitName)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public double AxisUnitsPerGearRev
        {
            get { return (double)this[nameof(AxisUnitsPerGearRev)]; }
            set { this[nameof(AxisUnitsPerGearRev)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("50")]
        public double ChartCreatePositionHeight
        {
            get { return (double)this[nameof(ChartCreatePositionHeight)]; }
            set { this[nameof(ChartCreatePositionHeight)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("25")]
        public double ChartCreateSpeedHeight
        {
            get { return (double)this[nameof(ChartCreateSpeedHeight)]; }
            set { this[nameof(ChartCreateSpeedHeight)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("25")]
        public double ChartCreateTorqueHeight
        {
            get { return (double)this[nameof(ChartCreateTorqueHeight)]; }
            set { this[nameof(ChartCreateTorqueHeight)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("10")]
        public double ChartMaxPosition
        {
            get { return (double)this[nameof(ChartMaxPosition)]; }
            set { this[nameof(ChartMaxPosition)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public double ChartMaxSpeed
        {
            get { return (double)this[nameof(ChartMaxSpeed)]; }
            set { this[nameof(ChartMaxSpeed)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public double ChartMaxTorque
        {
            get { return (double)this[nameof(ChartMaxTorque)]; }
            set { this[nameof(ChartMaxTorque)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("-10")]
        public double ChartMinPosition
        {
            get { return (double)this[nameof(ChartMinPosition)]; }
            set { this[nameof(ChartMinPosition)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("-100")]
        public double ChartMinSpeed
        {
            get { return (double)this[nameof(ChartMinSpeed)]; }
            set { this[nameof(ChartMinSpeed)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("-100")]
        public double ChartMinTorque
        {
            get { return (double)this[nameof(ChartMinTorque)]; }
            set { this[nameof(ChartMinTorque)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("36")]
        public int ChartTime
        {
            get { return (int)this[nameof(ChartTime)]; }
            set { this[nameof(ChartTime)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string CollapsedCards
        {
            get { return (string)this[nameof(CollapsedCards)]; }
            set { this[nameof(CollapsedCards)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public double DefaultFrequency
        {
            get { return (double)this[nameof(DefaultFrequency)]; }
            set { this[nameof(DefaultFrequency)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public double DefaultInterval
        {
            get { return (double)this[nameof(DefaultInterval)]; }
            set { this[nameof(DefaultInterval)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string JoyStick
        {
            get { return (string)this[nameof(JoyStick)]; }
            set { this[nameof(JoyStick)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("16")]
        public int K39Filter
        {
            get { return (int)this[nameof(K39Filter)]; }
            set { this[nameof(K39Filter)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool LogConnectionCallers
        {
            get { return (bool)this[nameof(LogConnectionCallers)]; }
            set { this[nameof(LogConnectionCallers)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1000")]
        public double MaxInterval
        {
            get { return (double)this[nameof(MaxInterval)]; }
            set { this[nameof(MaxInterval)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public double MinFrequency
        {
            get { return (double)this[nameof(MinFrequency)]; }
            set { this[nameof(MinFrequency)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("10")]
        public double MinimumInterval
        {
            get { return (double)this[nameof(MinimumInterval)]; }
            set { this[nameof(MinimumInterval)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Red")]
        public global::System.Drawing.Color OverThreshold
        {
            get { return (global::System.Drawing.Color)this[nameof(OverThreshold)]; }
            set { this[nameof(OverThreshold)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ProfileFilePath
        {
            get { return (string)this[nameof(ProfileFilePath)]; }
            set { this[nameof(ProfileFilePath)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ProjectFilePath
        {
            get { return (string)this[nameof(ProjectFilePath)]; }
            set { this[nameof(ProjectFilePath)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("50")]
        public int RecordEditTickFrequency
        {
            get { return (int)this[nameof(RecordEditTickFrequency)]; }
            set { this[nameof(RecordEditTickFrequency)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("50")]
        public int RecordTickFrequency
        {
            get { return (int)this[nameof(RecordTickFrequency)]; }
            set { this[nameof(RecordTickFrequency)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Blue")]
        public global::System.Drawing.Color RecordedGraphPoints
        {
            get { return (global::System.Drawing.Color)this[nameof(RecordedGraphPoints)]; }
            set { this[nameof(RecordedGraphPoints)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string RecentProjects
        {
            get { return (string)this[nameof(RecentProjects)]; }
            set { this[nameof(RecentProjects)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Orange")]
        public global::System.Drawing.Color RecordedGraphPointsSelected
        {
            get { return (global::System.Drawing.Color)this[nameof(RecordedGraphPointsSelected)]; }
            set { this[nameof(RecordedGraphPointsSelected)] = value; }
        }
    }
}
