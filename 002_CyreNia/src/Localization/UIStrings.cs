using System.Globalization;
using System.Resources;

namespace CyreNia.Localization
{
    /// <summary>
    /// The texts the windows and messages show, and the property grid names and descriptions.
    /// </summary>
    public static class UIStrings
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager =>
            resourceManager ?? (resourceManager = new ResourceManager("CyreNia.Localization.UIStrings", typeof(UIStrings).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string AboutDialogTitle => ResourceManager.GetString(nameof(AboutDialogTitle), Culture);
        public static string AxisSetupOffsetCcw => ResourceManager.GetString(nameof(AxisSetupOffsetCcw), Culture);
        public static string AxisSetupOffsetCcwInverted => ResourceManager.GetString(nameof(AxisSetupOffsetCcwInverted), Culture);
        public static string AxisSetupOffsetCw => ResourceManager.GetString(nameof(AxisSetupOffsetCw), Culture);
        public static string AxisSetupOffsetCwInverted => ResourceManager.GetString(nameof(AxisSetupOffsetCwInverted), Culture);
        public static string AxisSetupOffsetSensorHelp => ResourceManager.GetString(nameof(AxisSetupOffsetSensorHelp), Culture);
        public static string AxisStatusDisabled => ResourceManager.GetString(nameof(AxisStatusDisabled), Culture);
        public static string AxisStatusInPosition => ResourceManager.GetString(nameof(AxisStatusInPosition), Culture);
        public static string AxisStatusMoving => ResourceManager.GetString(nameof(AxisStatusMoving), Culture);
        public static string AxisStatusNotConnected => ResourceManager.GetString(nameof(AxisStatusNotConnected), Culture);
        public static string AxisStatusOverload => ResourceManager.GetString(nameof(AxisStatusOverload), Culture);
        public static string AxisStatusOverspeed => ResourceManager.GetString(nameof(AxisStatusOverspeed), Culture);
        public static string AxisStatusPositionError => ResourceManager.GetString(nameof(AxisStatusPositionError), Culture);
        public static string AxisStatusUnknown => ResourceManager.GetString(nameof(AxisStatusUnknown), Culture);
        public static string BackupSaved => ResourceManager.GetString(nameof(BackupSaved), Culture);
        public static string ChartTitlePosition => ResourceManager.GetString(nameof(ChartTitlePosition), Culture);
        public static string ChartTitleSpeed => ResourceManager.GetString(nameof(ChartTitleSpeed), Culture);
        public static string ChartTitleTorque => ResourceManager.GetString(nameof(ChartTitleTorque), Culture);
        public static string ConfirmationProjectClose => ResourceManager.GetString(nameof(ConfirmationProjectClose), Culture);
        public static string ConfirmationProjectNew => ResourceManager.GetString(nameof(ConfirmationProjectNew), Culture);
        public static string ConfirmationProjectOpen => ResourceManager.GetString(nameof(ConfirmationProjectOpen), Culture);
        public static string ConfirmationRecordingClose => ResourceManager.GetString(nameof(ConfirmationRecordingClose), Culture);
        public static string ConnectingAxes => ResourceManager.GetString(nameof(ConnectingAxes), Culture);
        public static string ConnectingToAxis => ResourceManager.GetString(nameof(ConnectingToAxis), Culture);
        public static string ConnectingToAxisOf => ResourceManager.GetString(nameof(ConnectingToAxisOf), Culture);
        public static string DefaultAxisPropertyName => ResourceManager.GetString(nameof(DefaultAxisPropertyName), Culture);
        public static string DefaultShowPropertyName => ResourceManager.GetString(nameof(DefaultShowPropertyName), Culture);
        public static string DialogDontAskUntilSaveOrCancel => ResourceManager.GetString(nameof(DialogDontAskUntilSaveOrCancel), Culture);
        public static string OptionsCancel => ResourceManager.GetString(nameof(OptionsCancel), Culture);
        public static string OptionsDontSave => ResourceManager.GetString(nameof(OptionsDontSave), Culture);
        public static string OptionsOk => ResourceManager.GetString(nameof(OptionsOk), Culture);
        public static string OptionsSave => ResourceManager.GetString(nameof(OptionsSave), Culture);
        public static string RecordClearTake => ResourceManager.GetString(nameof(RecordClearTake), Culture);
        public static string RecordConfirmAxisHasRecording => ResourceManager.GetString(nameof(RecordConfirmAxisHasRecording), Culture);
        public static string RecordConfirmClear => ResourceManager.GetString(nameof(RecordConfirmClear), Culture);
        public static string RecordConfirmDiscard => ResourceManager.GetString(nameof(RecordConfirmDiscard), Culture);
        public static string RecordConfirmRecordAgain => ResourceManager.GetString(nameof(RecordConfirmRecordAgain), Culture);
        public static string RecordControllerNotDetected => ResourceManager.GetString(nameof(RecordControllerNotDetected), Culture);
        public static string RecordDiscardTake => ResourceManager.GetString(nameof(RecordDiscardTake), Culture);
        public static string RecordEditDelete => ResourceManager.GetString(nameof(RecordEditDelete), Culture);
        public static string RecordEditInsert => ResourceManager.GetString(nameof(RecordEditInsert), Culture);
        public static string RecordHintAxis => ResourceManager.GetString(nameof(RecordHintAxis), Culture);
        public static string RecordHintControl => ResourceManager.GetString(nameof(RecordHintControl), Culture);
        public static string RecordHintControlAndAxis => ResourceManager.GetString(nameof(RecordHintControlAndAxis), Culture);
        public static string RecordKeepRecording => ResourceManager.GetString(nameof(RecordKeepRecording), Culture);
        public static string RecordKeepTake => ResourceManager.GetString(nameof(RecordKeepTake), Culture);
        public static string RecordRecordAgain => ResourceManager.GetString(nameof(RecordRecordAgain), Culture);
        public static string RecordThisAxis => ResourceManager.GetString(nameof(RecordThisAxis), Culture);
        public static string RecordingAxesSelected => ResourceManager.GetString(nameof(RecordingAxesSelected), Culture);
        public static string RecordingControlTypeAnalogPosition => ResourceManager.GetString(nameof(RecordingControlTypeAnalogPosition), Culture);
        public static string RecordingControlTypeAnalogSpeed => ResourceManager.GetString(nameof(RecordingControlTypeAnalogSpeed), Culture);
        public static string RecordingControlTypeDefault => ResourceManager.GetString(nameof(RecordingControlTypeDefault), Culture);
        public static string RecordingControlTypeJoystickPosition => ResourceManager.GetString(nameof(RecordingControlTypeJoystickPosition), Culture);
        public static string RecordingControlTypeJoystickSpeed => ResourceManager.GetString(nameof(RecordingControlTypeJoystickSpeed), Culture);
        public static string RecordingRangeHelp => ResourceManager.GetString(nameof(RecordingRangeHelp), Culture);
        public static string RecordingStatusPaused => ResourceManager.GetString(nameof(RecordingStatusPaused), Culture);
        public static string RecordingStatusReady => ResourceManager.GetString(nameof(RecordingStatusReady), Culture);
        public static string RecordingStatusRecording => ResourceManager.GetString(nameof(RecordingStatusRecording), Culture);
        public static string RecordingStatusStopped => ResourceManager.GetString(nameof(RecordingStatusStopped), Culture);
    }
}
