using Newtonsoft.Json;
using System;
using UHPC_Plot.Services;
using UHPC_Plot.Utils;

namespace UHPC_Plot.Model
{
    /// <summary>
    /// How the raw rows are split into cycles and how cycles are summarised. One shared instance,
    /// reached through LoadedConfiguration, is read from the cycle configuration file on first
    /// access; a missing file gives charge-then-discharge cycles numbered by the data file.
    /// </summary>
    public class CycleConfigurationModel
    {
        private static CycleConfigurationModel loadedConfiguration;

        public static CycleConfigurationModel LoadedConfiguration
        {
            get
            {
                if (loadedConfiguration == null)
                {
                    try
                    {
                        (string text, Enums.FileActionState state) = FileUtils.ReadAllText(GlobalVariables.DefaultCycleConfigurationFilePath);
                        loadedConfiguration = state == Enums.FileActionState.SUCCESS ? JsonConvert.DeserializeObject<CycleConfigurationModel>(text) : null;
                    }
                    catch (Exception ex)
                    {
                        LogService.WriteToErrorLog(typeof(CycleConfigurationModel).ToString(), nameof(LoadedConfiguration), ex.Message, ex.StackTrace);
                    }
                    if (loadedConfiguration == null)
                        loadedConfiguration = new CycleConfigurationModel();
                }
                return loadedConfiguration;
            }
        }

        /// <summary>
        /// Split cycles from the charge and discharge steps instead of the data file's cycle numbers.
        /// </summary>
        public bool UseCalculatedCycles { get; set; } = false;

        /// <summary>
        /// A cycle is a charge followed by a discharge; a discharge before the first charge is a
        /// half cycle.
        /// </summary>
        public bool UseChargeDischargeCycle { get; set; } = true;

        /// <summary>
        /// A cycle is a discharge followed by a charge; a charge before the first discharge is a
        /// half cycle.
        /// </summary>
        public bool UseDischargeChargeCycleInstead { get; set; } = false;

        /// <summary>
        /// The opening half cycle joins the first full cycle instead of standing alone.
        /// </summary>
        public bool IncludeFirstHalfCycle { get; set; } = false;

        public bool HideFirstCycle { get; set; } = false;

        public bool HideLastCycle { get; set; } = false;

        /// <summary>
        /// Coulombic efficiency is charge over discharge capacity instead of discharge over charge.
        /// </summary>
        public bool UseChargeDischargeCEInstead { get; set; } = false;
    }
}
