using System;
using System.IO;
using UHPC_Plot;
using UHPC_Plot.Model;
using UHPC_Plot.Utils;
using Xunit;

namespace UHPCPlot.Tests
{
    /// <summary>
    /// The rules that setting axes and units, normalizing and the settings files rest on.
    /// </summary>
    public class ComputationTests
    {
        [Fact]
        public void SettingsFiles_LieUnderTheUserProfileFolderOfTheSetting()
        {
            string profile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            Assert.Equal(Path.Combine(profile, "Valtelin", "UHPC System"), GlobalVariables.UHPCSystemDirectory);
            Assert.StartsWith(GlobalVariables.UHPCSystemDirectory, GlobalVariables.DefaultUHPCPlotSettingsFilePath);
            Assert.StartsWith(GlobalVariables.UHPCSystemDirectory, GlobalVariables.DefaultUHPCPlotErrorLogFilePath);
        }

        [Theory]
        [InlineData("2.12.0", 2, 13, 0, true)]
        [InlineData("2.13.0", 2, 13, 0, false)]
        [InlineData("Version: 2.5.1.0", 2, 6, 0, true)]
        [InlineData("3", 2, 14, 0, false)]
        [InlineData("no version", 2, 14, 0, false)]
        public void IsLessThanVersion_ComparesTheFirstThreeParts(string text, int major, int minor, int patch, bool expected)
        {
            Assert.Equal(expected, HelperMethods.IsLessThanVersion(text, major, minor, patch));
        }

        [Theory]
        [InlineData("mAh", 1.5, 1500)]
        [InlineData("μAh/g", 0.002, 4000)]
        [InlineData("Wh/kg", 0.01, 20)]
        [InlineData("minutes", 1.5, 90)]
        [InlineData("°F", 100, 212)]
        [InlineData(null, 3.7, 3.7)]
        public void ConvertAxisValue_ConvertsFromTheFileUnits(string unit, double value, double expected)
        {
            Assert.Equal(expected, GlobalVariables.ConvertAxisValue(unit, value, 0.5), 9);
        }

        [Fact]
        public void FileUtils_ReportsTheOutcomeInsteadOfThrowing()
        {
            string folder = Path.Combine(Path.GetTempPath(), "uhpc-files-" + Guid.NewGuid().ToString("N"));
            string path = Path.Combine(folder, "sub", "settings.json");

            Assert.Equal(Enums.FileActionState.SUCCESS, FileUtils.WriteAllText(path, "{}"));
            Assert.Equal(("{}", Enums.FileActionState.OK), FileUtils.ReadAllText(path));
            Assert.Equal(Enums.FileActionState.SUCCESS, FileUtils.Delete(path));
            Assert.Equal(Enums.FileActionState.FILE_NOT_FOUND, FileUtils.ReadAllText(path).state);
            Assert.False(FileUtils.Exists(path).exists);
            Assert.Equal(Enums.FileActionState.NULL_OR_EMPTY_PATH, FileUtils.WriteAllText("", "x"));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void Normalization_AppliesOnlyToItsDataKindAndCopiesApart()
        {
            var settings = new NormalizationConfigurationModel { IsSummary = true, NormalizeYAxis = Enums.NORMALIZATION.REF_CYCLE, ZeroXAxis = Enums.ZEROING.CONSTANT };

            Assert.True(settings.CanNormalize(true, true));
            Assert.False(settings.CanNormalize(false, true));
            Assert.False(settings.CanNormalize(true, false));
            Assert.True(settings.CanZero(true, false));

            NormalizationConfigurationModel copy = settings.Copy();
            copy.NormalizeYAxis = Enums.NORMALIZATION.NONE;
            Assert.Equal(Enums.NORMALIZATION.REF_CYCLE, settings.NormalizeYAxis);

            // NormalizationConfiguration clears the list when the data kind changes; it fills again.
            settings.NormalizationDataList = null;
            Assert.Contains("Charge Capacity", settings.NormalizationDataList);
            Assert.DoesNotContain("Last", settings.NormalizationDataList);
        }
    }
}
