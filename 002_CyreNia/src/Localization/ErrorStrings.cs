using System.Globalization;
using System.Resources;

namespace CyreNia.Localization
{
    /// <summary>
    /// The texts of error messages.
    /// </summary>
    public static class ErrorStrings
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager =>
            resourceManager ?? (resourceManager = new ResourceManager("CyreNia.Localization.ErrorStrings", typeof(ErrorStrings).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string ConnectionErrorAxis => ResourceManager.GetString(nameof(ConnectionErrorAxis), Culture);
        public static string EditSaveError => ResourceManager.GetString(nameof(EditSaveError), Culture);
        public static string EditStartError => ResourceManager.GetString(nameof(EditStartError), Culture);
        public static string FileReadError => ResourceManager.GetString(nameof(FileReadError), Culture);
        public static string FileWriteError => ResourceManager.GetString(nameof(FileWriteError), Culture);
        public static string FrequencyLessThanMin => ResourceManager.GetString(nameof(FrequencyLessThanMin), Culture);
        public static string HomingOutOfRange => ResourceManager.GetString(nameof(HomingOutOfRange), Culture);
        public static string ImportNoData => ResourceManager.GetString(nameof(ImportNoData), Culture);
        public static string IntervalLessThanMin => ResourceManager.GetString(nameof(IntervalLessThanMin), Culture);
        public static string MarkerIntervalLessThanZero => ResourceManager.GetString(nameof(MarkerIntervalLessThanZero), Culture);
        public static string PositionRangeTooLarge => ResourceManager.GetString(nameof(PositionRangeTooLarge), Culture);
        public static string ProfileInvalidAxis => ResourceManager.GetString(nameof(ProfileInvalidAxis), Culture);
        public static string RecordRangeTooLarge => ResourceManager.GetString(nameof(RecordRangeTooLarge), Culture);
        public static string RecordRangeTooLargeLine => ResourceManager.GetString(nameof(RecordRangeTooLargeLine), Culture);
        public static string RecordStartError => ResourceManager.GetString(nameof(RecordStartError), Culture);
        public static string RecordingError => ResourceManager.GetString(nameof(RecordingError), Culture);
        public static string TestRunMotorNotConnected => ResourceManager.GetString(nameof(TestRunMotorNotConnected), Culture);
        public static string TestRunNoData => ResourceManager.GetString(nameof(TestRunNoData), Culture);
        public static string ValueNegative => ResourceManager.GetString(nameof(ValueNegative), Culture);
    }
}
