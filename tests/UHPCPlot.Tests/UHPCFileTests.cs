using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using UHPC_Plot;
using UHPC_Plot.Model;
using UHPC_Plot.UHPC_File;
using Xunit;

namespace UHPCPlot.Tests
{
    /// <summary>
    /// Reads UHPC files that the tests write, the way MainWindow.LoadFiles does, and checks the
    /// cycles and cycle summary worked out from them.
    /// </summary>
    public class UHPCFileTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "uhpc-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string systemDirectory = GlobalVariables.UHPCSystemDirectory;

        public UHPCFileTests()
        {
            Directory.CreateDirectory(folder);
            GlobalVariables.UHPCSystemDirectory = Path.Combine(folder, "UHPC System");
            ResetConfiguration();
        }

        public void Dispose()
        {
            GlobalVariables.UHPCSystemDirectory = systemDirectory;
            ResetConfiguration();
            UHPCFile.MaxDataPoints = 100000;
            MainWindow.yesToAllTrimData = false;
            MainWindow.INSTANCE.ContainsChamberTemperature = false;
            Directory.Delete(folder, true);
        }

        private static void ResetConfiguration()
        {
            var c = CycleConfigurationModel.LoadedConfiguration;
            c.UseCalculatedCycles = false;
            c.UseChargeDischargeCycle = true;
            c.UseDischargeChargeCycleInstead = false;
            c.IncludeFirstHalfCycle = false;
            c.UseChargeDischargeCEInstead = false;
        }

        // One row: cycle, step type, time (h), current, potential, capacity and progress flag.
        internal static string Row(int cycle, int step, double time, double current, double volts, double capacity, int progress = 0, string date = "2026-01-01 10:00:00")
        {
            string f(double d) => d.ToString(CultureInfo.InvariantCulture);
            return $"{date},{cycle},{step},{f(time)},0,{f(current)},{f(volts)},{f(capacity)},25,24,{f(capacity * 3.7)},0,0,1,{progress}";
        }

        internal const string Columns = "Date,Cycle,Step Type,Time,Step Time,Current,Potential,Capacity,Circuit Temperature,Temperature,Energy,A,B,Loop,Progress";

        // Two cycles of charge then discharge; each step ends on a repeated last point, and cycle 1
        // rests between its charge and discharge.
        internal static List<string> TwoCycles(int firstCycle = 1, double timeOffset = 0) => new List<string>
        {
            Row(firstCycle, 1, timeOffset + 0, 0.1, 3.0, 0.0), Row(firstCycle, 1, timeOffset + 1, 0.1, 3.5, 0.5),
            Row(firstCycle, 1, timeOffset + 2, 0.1, 4.0, 1.0), Row(firstCycle, 1, timeOffset + 2.01, 0.1, 4.0, 1.0),
            Row(firstCycle, 0, timeOffset + 2.5, 0, 3.9, 1.0),
            Row(firstCycle, 2, timeOffset + 3, -0.1, 3.9, 0.9), Row(firstCycle, 2, timeOffset + 4, -0.1, 3.5, 0.5),
            Row(firstCycle, 2, timeOffset + 5, -0.1, 3.0, 0.2), Row(firstCycle, 2, timeOffset + 5.01, -0.1, 3.0, 0.2),
            Row(firstCycle + 1, 1, timeOffset + 6, 0.1, 3.1, 0.2), Row(firstCycle + 1, 1, timeOffset + 7, 0.1, 3.6, 0.6),
            Row(firstCycle + 1, 1, timeOffset + 8, 0.1, 4.0, 1.1), Row(firstCycle + 1, 1, timeOffset + 8.01, 0.1, 4.0, 1.1),
            Row(firstCycle + 1, 2, timeOffset + 9, -0.1, 3.9, 1.0), Row(firstCycle + 1, 2, timeOffset + 10, -0.1, 3.5, 0.6),
            Row(firstCycle + 1, 2, timeOffset + 11, -0.1, 3.0, 0.3), Row(firstCycle + 1, 2, timeOffset + 11.01, -0.1, 3.0, 0.3),
        };

        internal string WriteFile(string name, IEnumerable<string> rows, bool header = true, string columns = Columns)
        {
            var lines = new List<string>();
            if (header)
            {
                lines.AddRange(new[] { "[Summary]", "Valtelin UHPC data file", "Mass (g): 0.5", "Area (cm2): 2",
                                       "Started: 2026-01-01 10:00:00", "Version: 2.7.0", "[Data]" });
            }
            lines.Add(columns);
            lines.AddRange(rows);
            string path = Path.Combine(folder, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        internal static (UHPCFile file, Enums.FileLoadStatus status) Read(string path)
        {
            var file = new UHPCFile();
            var status = file.ReadUHPCFile(path, new BackgroundWorker { WorkerSupportsCancellation = true });
            return (file, status);
        }

        private static double Sum(UHPCFile file, Enums.SumUHPCColumns column, int cycle) => file.SumColumns[(int)column].DoubleData()[cycle];

        [Fact]
        public void OpenFile_SplitsTheFileCyclesAndSummarisesThem()
        {
            var (file, status) = Read(WriteFile("cell.csv", TwoCycles()));

            Assert.Equal(Enums.FileLoadStatus.OK, status);
            Assert.Equal("cell", file.getFileName());
            Assert.Equal(0.5, file.Mass);
            Assert.Equal(new DateTime(2026, 1, 1, 10, 0, 0), file.StartTime);
            Assert.Equal(17, file.RawColumns[(int)Enums.RawUHPCColumns.Time].DataCount);
            Assert.Equal(new[] { 1, 2 }, file.CycleList.Select(c => c.CycleNumber));

            UHPCCycleSummary first = file.CycleList[0], second = file.CycleList[1];
            Assert.Equal(1.0, first.ChargeCapacity, 9);
            Assert.Equal(0.7, first.DischargeCapacity, 9);
            Assert.Equal(0.9, second.ChargeCapacity, 9);
            Assert.Equal(0.7, second.DischargeCapacity, 9);
            Assert.Equal(0.2, second.ChargeSlippage, 9);
            Assert.Equal(0.1, second.ChargeFade, 9);
            // Trapezoids of (3.0 + 3.5) / 2 and (3.5 + 4.0) / 2 over 0.5 Ah each, up to the trip point.
            Assert.Equal(3.5, first.AverageChargeVoltage, 9);

            Assert.Equal(2.0, Sum(file, Enums.SumUHPCColumns.CycleNumber, 1));
            Assert.Equal(0.7, Sum(file, Enums.SumUHPCColumns.ChargingEfficiency, 0), 9);
            Assert.Equal(0.7 / 0.9, Sum(file, Enums.SumUHPCColumns.CEs, 1), 9);
            Assert.Equal(0.3, Sum(file, Enums.SumUHPCColumns.Current_Density, 0), 9);
            Assert.Equal(90.0, Sum(file, Enums.SumUHPCColumns.PercentCapacityOnCharging, 1), 9);
            Assert.Equal(0.0, Sum(file, Enums.SumUHPCColumns.PercentCapacityFade, 1), 9);
            Assert.True(double.IsNaN(Sum(file, Enums.SumUHPCColumns.DischargeCapacityRetention, 0)));
        }

        [Fact]
        public void OpenFile_KeepsRestRowsAtTheLastCapacityAndFillsCrossCapacities()
        {
            var (file, _) = Read(WriteFile("cell.csv", TwoCycles()));

            List<double> capacity = file.RawColumns[(int)Enums.RawUHPCColumns.Capacity].DoubleData();
            List<double> cross = file.RawColumns[(int)Enums.RawUHPCColumns.CapacityCross].DoubleData();
            Assert.Equal(1.0, capacity[4], 9);
            // The discharge of cycle 1 starts at 0.9, so its last row crossed 0.7.
            Assert.Equal(0.7, cross[8], 9);
            Assert.Equal(-255d, file.RawColumns[(int)Enums.RawUHPCColumns.ChamberTemperature].DoubleData()[0]);
            Assert.Equal(2.01 / 24, file.RawColumns[(int)Enums.RawUHPCColumns.TimeDays].DoubleData()[3], 9);
        }

        [Fact]
        public void OpenFile_ReadsDayFirstDatesThatTheCultureCannotParse()
        {
            List<string> rows = TwoCycles();
            rows[1] = Row(1, 1, 1, 0.1, 3.5, 0.5, date: "13/01/2026 10:30:00");
            var (file, status) = Read(WriteFile("dates.csv", rows));

            Assert.Equal(Enums.FileLoadStatus.OK, status);
            Assert.Equal(new DateTime(2026, 1, 13, 10, 30, 0), file.RawColumns[(int)Enums.RawUHPCColumns.DateAndTime].DateData()[1]);
        }

        [Fact]
        public void OpenFile_ReadsFilesWithoutHeaderAndRejectsUnknownOnes()
        {
            var (noHeader, status) = Read(WriteFile("plain.csv", TwoCycles(), header: false));
            Assert.Equal(Enums.FileLoadStatus.OK, status);
            Assert.Equal(2, noHeader.CycleList.Count);
            Assert.Equal(1000, noHeader.Mass);

            string unknown = Path.Combine(folder, "unknown.csv");
            File.WriteAllLines(unknown, new[] { "[Summary]", "Some other cycler" });
            Assert.Equal(Enums.FileLoadStatus.Incorrect, Read(unknown).status);

            string empty = Path.Combine(folder, "empty.csv");
            File.WriteAllText(empty, string.Empty);
            Assert.Equal(Enums.FileLoadStatus.Incorrect, Read(empty).status);
            Assert.Equal(Enums.FileLoadStatus.Incorrect, Read(Path.Combine(folder, "missing.csv")).status);
            Assert.Equal(Enums.FileLoadStatus.Incorrect, Read(WriteFile("nodata.csv", new string[0])).status);
        }

        [Fact]
        public void OpenFile_AsksForCycleAssistanceWhenTheFileKeepsOneCycleNumber()
        {
            List<string> rows = TwoCycles().Concat(TwoCycles(3, 12)).Select(r => OneCycle(r)).ToList();
            var (file, status) = Read(WriteFile("onecycle.csv", rows));

            Assert.Equal(Enums.FileLoadStatus.CycleCounterIssue, status);
            Assert.Single(file.CycleList);

            // The answer MainWindow gives when the user accepts the prompt.
            file.UseValtelinCycles = true;
            file.SplitIntoCycles();
            file.CalculateAverageVoltages();
            file.ExtractSummaryData();
            Assert.Equal(4, file.CycleList.Count);
            Assert.Equal(0.9, file.CycleList[3].ChargeCapacity, 9);

            // Every row is put in cycle 1.
            string OneCycle(string row) => string.Join(",", row.Split(',').Select((v, i) => i == 1 ? "1" : v));
        }

        [Fact]
        public void CalculatedCycles_KeepAnOpeningHalfCycleApartUnlessConfiguredToJoinIt()
        {
            var rows = new List<string> { Row(1, 2, 0, -0.1, 3.5, 0.3), Row(1, 2, 0.5, -0.1, 3.2, 0.1) };
            rows.AddRange(TwoCycles(1, 1).Skip(0));
            CycleConfigurationModel.LoadedConfiguration.UseCalculatedCycles = true;

            var (apart, _) = Read(WriteFile("half.csv", rows));
            Assert.Equal(3, apart.CycleList.Count);
            Assert.Equal(new[] { 0, 1 }, apart.AssistedCycleColumnIndices[0].Keys);

            CycleConfigurationModel.LoadedConfiguration.IncludeFirstHalfCycle = true;
            var (joined, _) = Read(WriteFile("half2.csv", rows));
            Assert.Equal(2, joined.CycleList.Count);
            Assert.Equal(Enums.ChargeDischargeCycleState.HALF_CYCLE_DISCHARGE, joined.AssistedCycleColumnIndices[0][0]);
        }

        [Fact]
        public void OpenFile_TurnsChargeStepsWithNegativeCurrentIntoDischarge()
        {
            List<string> rows = TwoCycles();
            rows[5] = Row(1, 1, 3, -0.1, 3.9, 0.9);
            rows[6] = Row(1, 1, 4, -0.1, 3.5, 0.5);
            var (file, _) = Read(WriteFile("negative.csv", rows));

            // The first such row relabels the row stored before it, here the rest row.
            List<int> steps = file.RawColumns[(int)Enums.RawUHPCColumns.StepType].IntegerData();
            Assert.Equal(new[] { 1, 2, 2, 2, 2, 2, 1 }, steps.Skip(3).Take(7));
        }

        [Fact]
        public void OpenFile_LeavesOutResumePointsAndReadsChamberTemperature()
        {
            List<string> rows = TwoCycles().Select(r => r + ",30").ToList();
            rows.Insert(2, Row(1, 1, 1.5, 0.1, 3.7, 0.7, progress: 6) + ",31");
            var (file, status) = Read(WriteFile("resume.csv", rows, columns: Columns + ",Chamber Temperature"));

            Assert.Equal(Enums.FileLoadStatus.OK, status);
            Assert.Equal(17, file.RawColumns[(int)Enums.RawUHPCColumns.Time].DataCount);
            Assert.True(MainWindow.INSTANCE.ContainsChamberTemperature);
            Assert.Equal(30d, file.RawColumns[(int)Enums.RawUHPCColumns.ChamberTemperature].DoubleData()[2]);
        }

        [Fact]
        public void OpenFile_StoresThePlaceholderForARowWithoutItsChamberTemperature()
        {
            List<string> rows = TwoCycles().Select(r => r + ",30").ToList();
            rows[2] = TwoCycles()[2];
            var (file, status) = Read(WriteFile("short.csv", rows, columns: Columns + ",Chamber Temperature"));

            Assert.Equal(Enums.FileLoadStatus.OK, status);
            Assert.Equal(-255d, file.RawColumns[(int)Enums.RawUHPCColumns.ChamberTemperature].DoubleData()[2]);
        }

        [Fact]
        public void CycleSummary_FirstCycleStartingOnDischargeEndsTheChargeAtChargeMinusDischarge()
        {
            var cycle = new UHPCCycleSummary { StartsOnDischarge = true, DischargeTripCapacity = 5, DischargeEndCapacity = 5, ChargeTripCapacity = 6, ChargeEndCapacity = 6 };
            cycle.CalculateCapacities(null);

            Assert.Equal(-5, cycle.DischargeEndPointCapacity, 9);
            Assert.Equal(1, cycle.ChargeEndPointCapacity, 9);
        }

        [Fact]
        public void OpenFile_TrimsLargeFilesButKeepsFlaggedRows()
        {
            UHPCFile.MaxDataPoints = 5;
            MainWindow.yesToAllTrimData = true;
            List<string> rows = TwoCycles();
            rows[2] = Row(1, 1, 2, 0.1, 4.0, 1.0, progress: 3);
            var (file, status) = Read(WriteFile("large.csv", rows));

            Assert.Equal(Enums.FileLoadStatus.OK, status);
            // 17 rows over 5 give an interval of 3: the flagged row 2 is kept and restarts the count.
            Assert.Equal(new[] { 2.0, 4, 7, 10 }, file.RawColumns[(int)Enums.RawUHPCColumns.Time].DoubleData());
            Assert.Equal(file.RawColumns[(int)Enums.RawUHPCColumns.Time].DataCount, file.RawColumns[(int)Enums.RawUHPCColumns.CycleIndex].DataCount);
            Assert.Equal(file.RawColumns[(int)Enums.RawUHPCColumns.Time].DataCount, file.AssistedCycleColumnIndices.Sum(c => c.Count));
        }

        [Fact]
        public void CapacityScaleFactor_DividesByMassAndFallsBackWithoutIt()
        {
            var (file, _) = Read(WriteFile("cell.csv", TwoCycles()));

            Assert.Equal(1000, file.GetCapacityScaleFactor("(mAh)"));
            Assert.Equal(2000, file.GetCapacityScaleFactor("(mAh/g)"));
            Assert.Equal(0.5, file.GetCapacityScaleFactor("(Ah/cm2)"));
            file.Mass = 0;
            Assert.Equal(1000, file.GetCapacityScaleFactor("(mAh/g)"));
            Assert.Equal(1, file.GetCapacityScaleFactor("(kAh)"));
        }

        [Fact]
        public void ExportProcessedData_WritesCapacityVoltageAndVoltageDrops()
        {
            var (file, _) = Read(WriteFile("cell.csv", TwoCycles()));

            file.WriteVQFile(folder, "_VQ.csv", true, true, false, false, 1000, "(mAh)");
            string[] vq = File.ReadAllLines(folder + @"\" + "cell_VQ.csv");
            Assert.Equal("Capacity(mAh),Potential(V)", vq[0]);
            // Rest rows are left out.
            Assert.Equal(17, vq.Length);
            Assert.Equal("500,3.5", vq[2]);

            file.WriteVDrop(folder, "_VDrop.csv");
            string[] drop = File.ReadAllLines(folder + @"\" + "cell_VDrop.csv");
            Assert.Equal("Pt,V-drop_Set,V-drop_Actual,Time,Voltage", drop[0]);
            Assert.StartsWith("1,0.1", drop[1]);

            file.WriteVQCycleFile(folder, "_VQ_Cycles.csv", true, true, false, false, false, false, 1000, "(mAh)");
            string[] cycles = File.ReadAllLines(folder + @"\" + "cell_VQ_Cycles.csv");
            file.WriteDischargeCapacities(folder, "_DischargeCapacities.csv", 1000);
            string[] discharge = File.ReadAllLines(folder + @"\" + "cell_DischargeCapacities.csv");
            // One column pair a cycle, side by side; the discharge capacity counts from the
            // discharge start.
            Assert.Equal("Capacity(mAh),Potential(V),Capacity(mAh),Potential(V)", cycles[0]);
            Assert.Equal("500,3.5,600,3.6", cycles[2]);
            Assert.Equal("400,3.5,400,3.5", discharge[2]);
            foreach (string suffix in new[] { "_VQ.csv", "_VDrop.csv", "_VQ_Cycles.csv", "_DischargeCapacities.csv" })
                File.Delete(folder + @"\" + "cell" + suffix);
        }

        [Fact]
        public void Merge_CarriesCycleTimeAndCapacityOnFromTheFileBefore()
        {
            string first = WriteFile("a.csv", TwoCycles());
            string second = WriteFile("b.csv", TwoCycles());
            string merged = Path.Combine(folder, "merged.csv");

            UHPCFileMerger.Merge(new[] { first, second }, merged, true, true, true);
            var (file, status) = Read(merged);

            Assert.Equal(Enums.FileLoadStatus.OK, status);
            Assert.Equal(new[] { 1, 2, 3, 4 }, file.CycleList.Select(c => c.CycleNumber));
            Assert.Equal(11.01 + 11.01, file.RawColumns[(int)Enums.RawUHPCColumns.Time].DoubleData().Last(), 9);
            Assert.Equal(0.9, file.CycleList[3].ChargeCapacity, 9);
            Assert.Equal(1, File.ReadLines(merged).Count(l => l == "[Data]"));

            UHPCFileMerger.Merge(new[] { first, second }, merged, false, false, false);
            Assert.Equal(2, Read(merged).file.CycleList.Count);
        }
    }
}
