using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;

namespace UHPC_Plot
{
    /// <summary>
    /// Paths, filters and axis lookups shared by the whole program. Every file the program keeps
    /// lies under one folder in the user's profile, named by the UHPCSystemFolder setting.
    /// </summary>
    internal static class GlobalVariables
    {
        /// <summary>
        /// The folder under the user's profile that holds the settings, logs and plot
        /// configurations.
        /// </summary>
        internal static string UHPCSystemDirectory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
            (ConfigurationManager.AppSettings["UHPCSystemFolder"] ?? @"Valtelin\UHPC System").Replace('\\', Path.DirectorySeparatorChar));

        public static string DefaultConfigurationDirectory => Path.Combine(UHPCSystemDirectory, "Configuration");
        public static string DefaultUHPCErrorLogFileDirectory => Path.Combine(UHPCSystemDirectory, "Error Logs");
        public static string DefaultUHPCPlotErrorLogFilePath => Path.Combine(DefaultUHPCErrorLogFileDirectory, "UHPC Plot Error Log.txt");
        public static string DefaultUHPCPlotSettingsFilePath => Path.Combine(DefaultConfigurationDirectory, "UHPC Plot Chart Settings.json");
        public static string DefaultUHPCSettingsFilePath => Path.Combine(DefaultConfigurationDirectory, "UHPC Plot Settings.json");
        public static string DefaultCycleConfigurationFilePath => Path.Combine(DefaultConfigurationDirectory, "UHPC Plot Cycle Configuration.json");
        public static string UHPCCompanyDetailsFilePath => Path.Combine(DefaultConfigurationDirectory, "Company Details.json");
        public static string PlotConfigurationsDirectory => Path.Combine(UHPCSystemDirectory, "Plot Configurations");

        /// <summary>
        /// The SMTP host that MailService sends through, from the MailServerAddress setting.
        /// </summary>
        public static string MailServerAddress => ConfigurationManager.AppSettings["MailServerAddress"] ?? "localhost";

        public const string CSVFilesFilter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*";

        /// <summary>
        /// Data column positions of the Valtelin files written before column names were read from
        /// the header: 0 date, 1 cycle, 2 step type, 3 time, 4 step time, 5 current, 6 potential,
        /// 7 capacity, 8 circuit and 9 cell temperature, 10 energy, 13 loop and 14 progress flag.
        /// They hold no chamber temperature.
        /// </summary>
        public static Dictionary<string, int> legacyColumnIndex = new Dictionary<string, int>
        {
            { "Date", 0 }, { "Cycle", 1 }, { "Step Type", 2 }, { "Time", 3 }, { "Step Time", 4 },
            { "Current", 5 }, { "Potential", 6 }, { "Capacity", 7 }, { "Circuit Temperature", 8 },
            { "Temperature", 9 }, { "Energy", 10 }, { "Loop", 13 }, { "Progress", 14 }
        };

        /// <summary>
        /// Axis names saved in user views by releases before 2.12.0, mapped to the current names.
        /// </summary>
        public static Dictionary<string, string> legacyUserMapAxisDescriptionsPreV2_12_0 = CurrentAxisDescriptions();

        /// <summary>
        /// Axis names saved in user views by 2.12 releases, mapped to the 2.13 names: "u" unit
        /// prefixes became "μ" and every current name maps to itself.
        /// </summary>
        public static Dictionary<string, string> legacyUserMapAxisDescriptionsV2_12_X = CurrentAxisDescriptions();

        private static Dictionary<string, string> CurrentAxisDescriptions()
        {
            var names = Enum.GetValues(typeof(Enums.xDetails)).Cast<Enum>()
                .Concat(Enum.GetValues(typeof(Enums.CycleSummaryAxisType)).Cast<Enum>())
                .Select(Enums.GetDescriptionFromEnumValue)
                .Where(name => name != "Last")
                .Distinct();
            return names.ToDictionary(name => name, name => name);
        }

        /// <summary>
        /// No column (null, as a graph's normalisation column is until it is chosen) gives Last,
        /// which holds no data: GetCycleData looks that column up for every cycle summary point.
        /// </summary>
        public static Enums.CycleSummaryAxisType getCycleSummaryEnumValueFromString(string description)
        {
            if (description == null)
                return Enums.CycleSummaryAxisType.Last;
            return Enums.GetEnumValueFromDescription<Enums.CycleSummaryAxisType>(description);
        }

        public static Enums.xDetails getxDetailsValue(string description)
        {
            return Enums.GetEnumValueFromDescription<Enums.xDetails>(description);
        }

        public static Enums.yDetails getyDetailsValue(string description)
        {
            return Enums.GetEnumValueFromDescription<Enums.yDetails>(description);
        }

        /// <summary>
        /// The tooltip of an axis button: the axis name and what its values are.
        /// </summary>
        public static string GetToolTip(string axis)
        {
            switch (axis)
            {
                case "Cumulative Capacity":
                    return "Cumulative Capacity: capacity counted from the start of the test";
                case "Zeroed-Capacity":
                    return "Zeroed-Capacity: capacity less the smallest capacity of the file";
                case "Cross Capacity":
                    return "Cross Capacity: capacity since the current charge or discharge began";
                case "Cross Energy":
                    return "Cross Energy: energy since the current charge or discharge began";
                case "Coulombic Inefficiency":
                    return "Coulombic Inefficiency: 1 - Coulombic Efficiency";
                case "ΔV":
                    return "ΔV: average charge voltage less average discharge voltage";
                default:
                    return axis;
            }
        }

        /// <summary>
        /// Converts a value in the file's own unit (Ah, A, Wh, hours, V, °C, V/Ah, Ah/V) to the
        /// unit shown on the axis. Per-gram units divide by the mass in grams; Wh/kg by the mass in
        /// kilograms. A null, empty or unknown unit leaves the value as it is.
        /// </summary>
        public static double ConvertAxisValue(string axisUnit, double value, double mass)
        {
            double perGram = mass == 0 ? 1 : mass;
            switch (axisUnit)
            {
                case "mAh":
                case "mA":
                case "mWh":
                case "mV":
                case "mAh/V":
                case "mV/Ah":
                    return value * 1000;
                case "μAh":
                case "μA":
                    return value * 1000000;
                case "Ah/g":
                case "A/g":
                case "Wh/g":
                case "(Ah/g)/V":
                    return value / perGram;
                case "mAh/g":
                case "mA/g":
                case "(mAh/g)/V":
                    return value * 1000 / perGram;
                case "μAh/g":
                case "μA/g":
                    return value * 1000000 / perGram;
                case "Wh/kg":
                    return value / (perGram / 1000);
                case "V/(Ah/g)":
                    return value * perGram;
                case "mV/(Ah/g)":
                    return value * 1000 * perGram;
                case "minutes":
                    return value * 60;
                case "seconds":
                    return value * 3600;
                case "°F":
                    return value * 9 / 5 + 32;
                default:
                    return value;
            }
        }
    }
}
