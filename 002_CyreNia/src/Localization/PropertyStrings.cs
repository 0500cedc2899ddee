using System.Globalization;
using System.Resources;

namespace CyreNia.Localization
{
    /// <summary>
    /// Keys of property grid names and descriptions; they are held with the UIStrings, where the localized attributes look them up.
    /// </summary>
    public static class PropertyStrings
    {
        public static ResourceManager ResourceManager => UIStrings.ResourceManager;

        public static CultureInfo Culture { get; set; }

        public static string AxisPropertiesPropertyAnalogPositionControlDescription => ResourceManager.GetString(nameof(AxisPropertiesPropertyAnalogPositionControlDescription), Culture);
        public static string AxisPropertiesPropertyAnalogPositionControlDisplay => ResourceManager.GetString(nameof(AxisPropertiesPropertyAnalogPositionControlDisplay), Culture);
        public static string AxisPropertiesPropertyAnalogSpeedControlDescription => ResourceManager.GetString(nameof(AxisPropertiesPropertyAnalogSpeedControlDescription), Culture);
        public static string AxisPropertiesPropertyAnalogSpeedControlDisplay => ResourceManager.GetString(nameof(AxisPropertiesPropertyAnalogSpeedControlDisplay), Culture);
        public static string AxisPropertiesPropertyMaxSpeedDescription => ResourceManager.GetString(nameof(AxisPropertiesPropertyMaxSpeedDescription), Culture);
        public static string AxisPropertiesPropertyMaxSpeedDisplay => ResourceManager.GetString(nameof(AxisPropertiesPropertyMaxSpeedDisplay), Culture);
        public static string AxisPropertiesPropertyMaxTorqueDescription => ResourceManager.GetString(nameof(AxisPropertiesPropertyMaxTorqueDescription), Culture);
        public static string AxisPropertiesPropertyMaxTorqueDisplay => ResourceManager.GetString(nameof(AxisPropertiesPropertyMaxTorqueDisplay), Culture);
        public static string AxisPropertiesPropertyPositionMultipleDescription => ResourceManager.GetString(nameof(AxisPropertiesPropertyPositionMultipleDescription), Culture);
        public static string AxisPropertiesPropertyPositionMultipleDisplay => ResourceManager.GetString(nameof(AxisPropertiesPropertyPositionMultipleDisplay), Culture);
        public static string AxisPropertyJoystickAxisDescription => ResourceManager.GetString(nameof(AxisPropertyJoystickAxisDescription), Culture);
        public static string AxisPropertyJoystickAxisDisplay => ResourceManager.GetString(nameof(AxisPropertyJoystickAxisDisplay), Culture);
        public static string AxisPropertyK39FilterDescription => ResourceManager.GetString(nameof(AxisPropertyK39FilterDescription), Culture);
        public static string AxisPropertyK39FilterDisplay => ResourceManager.GetString(nameof(AxisPropertyK39FilterDisplay), Culture);
    }
}
