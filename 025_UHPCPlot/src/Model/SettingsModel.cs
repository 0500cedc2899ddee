using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using UHPC_Plot.Services;
using UHPC_Plot.Utils;

namespace UHPC_Plot.Model
{
    /// <summary>
    /// The program's general preferences, persisted as JSON. One shared instance, reached through
    /// LoadedSettings, is read from the settings file on first access.
    /// </summary>
    public class SettingsModel : INotifyPropertyChanged
    {
        private static SettingsModel loadedSettings;
        private bool protocolFileVersionPrompt = true;
        private bool crossCapacityEnergyTooltip = true;
        private bool askOpenFilesOnStartup = false;
        private bool askOpenPreviousSessionOnStartup = true;
        private bool askUserAboutSingleGraphMode = true;
        private bool enableMemoryProtection = true;
        private double minimumFreeMemoryGB = 1.0;
        private bool promptDisconnectStepEndpointsCC = true;
        private bool showSoftwareUpdatesOnStartup = false;
        private string version = "2.18.0";

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// A missing or unreadable file gives the defaults.
        /// </summary>
        public static SettingsModel LoadedSettings
        {
            get
            {
                if (loadedSettings == null)
                {
                    try
                    {
                        (string text, Enums.FileActionState state) = FileUtils.ReadAllText(GlobalVariables.DefaultUHPCSettingsFilePath);
                        loadedSettings = state == Enums.FileActionState.SUCCESS ? JsonConvert.DeserializeObject<SettingsModel>(text) : null;
                    }
                    catch (Exception ex)
                    {
                        LogService.WriteToErrorLog(typeof(SettingsModel).ToString(), nameof(LoadedSettings), ex.Message, ex.StackTrace);
                    }
                    if (loadedSettings == null)
                        loadedSettings = new SettingsModel();
                }
                return loadedSettings;
            }
        }

        public bool ProtocolFileVersionPrompt
        {
            get { return protocolFileVersionPrompt; }
            set { if (value == protocolFileVersionPrompt) return; protocolFileVersionPrompt = value; NotifyPropertyChanged(); }
        }

        public bool CrossCapacityEnergyTooltip
        {
            get { return crossCapacityEnergyTooltip; }
            set { if (value == crossCapacityEnergyTooltip) return; crossCapacityEnergyTooltip = value; NotifyPropertyChanged(); }
        }

        public bool AskOpenFilesOnStartup
        {
            get { return askOpenFilesOnStartup; }
            set { if (value == askOpenFilesOnStartup) return; askOpenFilesOnStartup = value; NotifyPropertyChanged(); }
        }

        public bool AskOpenPreviousSessionOnStartup
        {
            get { return askOpenPreviousSessionOnStartup; }
            set { if (value == askOpenPreviousSessionOnStartup) return; askOpenPreviousSessionOnStartup = value; NotifyPropertyChanged(); }
        }

        public bool AskUserAboutSingleGraphMode
        {
            get { return askUserAboutSingleGraphMode; }
            set { if (value == askUserAboutSingleGraphMode) return; askUserAboutSingleGraphMode = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// When on, files are not opened while free memory is below MinimumFreeMemoryGB.
        /// </summary>
        public bool EnableMemoryProtection
        {
            get { return enableMemoryProtection; }
            set { if (value == enableMemoryProtection) return; enableMemoryProtection = value; NotifyPropertyChanged(); }
        }

        public double MinimumFreeMemoryGB
        {
            get { return minimumFreeMemoryGB; }
            set { if (value == minimumFreeMemoryGB) return; minimumFreeMemoryGB = value; NotifyPropertyChanged(); }
        }

        public bool PromptDisconnectStepEndpointsCC
        {
            get { return promptDisconnectStepEndpointsCC; }
            set { if (value == promptDisconnectStepEndpointsCC) return; promptDisconnectStepEndpointsCC = value; NotifyPropertyChanged(); }
        }

        public bool ShowSoftwareUpdatesOnStartup
        {
            get { return showSoftwareUpdatesOnStartup; }
            set { if (value == showSoftwareUpdatesOnStartup) return; showSoftwareUpdatesOnStartup = value; NotifyPropertyChanged(); }
        }

        public string Version
        {
            get { return version; }
            set { if (value == version) return; version = value; NotifyPropertyChanged(); }
        }

        public void SetAskUserAboutSingleGraphMode(bool value)
        {
            AskUserAboutSingleGraphMode = value;
            SaveSettingsToFile();
        }

        public void SetPromptDisconnectStepEndpointsCC(bool value)
        {
            PromptDisconnectStepEndpointsCC = value;
            SaveSettingsToFile();
        }

        public void SetShowSoftwareUpdatesOnStartup(bool value)
        {
            ShowSoftwareUpdatesOnStartup = value;
            SaveSettingsToFile();
        }

        public void SetVersion(string value)
        {
            Version = value;
            SaveSettingsToFile();
        }

        /// <summary>
        /// Always writes the LoadedSettings instance; a failed write is shown, not thrown.
        /// </summary>
        public void SaveSettingsToFile()
        {
            if (FileUtils.WriteAllText(GlobalVariables.DefaultUHPCSettingsFilePath, JsonConvert.SerializeObject(LoadedSettings)) != Enums.FileActionState.SUCCESS)
            {
                DialogUtils.showModernErrorDialog("Error when saving settings file, ensure " + GlobalVariables.DefaultUHPCSettingsFilePath + " is closed and not in use and try again");
            }
        }

        /// <summary>
        /// Copies every value onto LoadedSettings and saves once.
        /// </summary>
        public void UpdateSettings(SettingsModel newSettings)
        {
            JsonConvert.PopulateObject(JsonConvert.SerializeObject(newSettings), LoadedSettings);
            SaveSettingsToFile();
        }

        public SettingsModel Copy()
        {
            return JsonConvert.DeserializeObject<SettingsModel>(JsonConvert.SerializeObject(this));
        }
    }
}
