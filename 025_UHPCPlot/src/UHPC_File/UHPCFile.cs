/*
 * Reads a cycler data file into column lists, groups its rows into charge/discharge cycles,
 * derives per-cycle summary values and writes comma-separated exports. ReadUHPCFile picks the
 * format from the first lines. ReadValtelinFile then fills RawColumns row by row and passes each
 * row to AddToCycleLists, which groups rows by the file's cycle number, and to
 * AddToCycleListsAssisted, which cuts cycles where the charge/discharge state changes. TrimData
 * may thin the rows and rebuild both index lists. SplitIntoCycles then builds CycleList, and
 * CalculateAverageVoltages, ExtractSummaryData and FindVDrops must follow it in that order, since
 * each reads what the earlier steps left.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UHPC_Plot.Model;
using UHPC_Plot.Services;
using UHPC_Plot.Utils;
using File = System.IO.File;
using Path = System.IO.Path;

namespace UHPC_Plot.UHPC_File {
  /// <summary>
  /// Holds one loaded file: its raw per-row columns, the two cycle groupings of those rows, the
  /// per-cycle summaries and the voltage-drop segments. Every notifying property setter returns
  /// early when the value is unchanged, so PropertyChanged fires only on a real change.
  /// </summary>
  public class UHPCFile : INotifyPropertyChanged {
    /// <summary>
    /// CreateRawColumns builds entry i with the column enum value i, so code reads a column as
    /// RawColumns[(int)Enums.RawUHPCColumns.X]. Any enum value used that way has to be below 19, or
    /// the lookup throws.
    /// </summary>
    public UHPCColumn[] RawColumns = new UHPCColumn[19];
    /// <summary>
    /// Filled in the constructor and rebuilt by ExtractSummaryData with the same fixed count of 32,
    /// indexed by (int)Enums.SumUHPCColumns.
    /// </summary>
    public UHPCColumn[] SumColumns = new UHPCColumn[32];
    public List<SortedDictionary<int, Enums.ChargeDischargeCycleState>> CycleColumnIndices = new List<SortedDictionary<int, Enums.ChargeDischargeCycleState>>();
    /// <summary>
    /// One sorted dictionary per calculated cycle, mapping a raw row index to that row's
    /// charge/discharge state. AddToCycleListsAssisted opens a new dictionary whenever
    /// IsStartingNewCycle says so. Because the keys are sorted, First() and Last() in
    /// SplitIntoCycles give the cycle's lowest and highest row.
    /// </summary>
    public List<SortedDictionary<int, Enums.ChargeDischargeCycleState>> AssistedCycleColumnIndices = new List<SortedDictionary<int, Enums.ChargeDischargeCycleState>>();
    /// <summary>
    /// List position is the file's cycle number minus one. AddToCycleLists pads with empty
    /// dictionaries, so a cycle number that never appears leaves an empty entry. SplitIntoCycles
    /// skips that entry but still counts it toward the numbering.
    /// </summary>
    public List<SortedDictionary<int, Enums.ChargeDischargeCycleState>> UnAssistedCycleColumnIndices = new List<SortedDictionary<int, Enums.ChargeDischargeCycleState>>();

    /// <summary>
    ///   The raw data is in chronological order, one row per time point. We need to split the data up into cycles, where each
    ///   cycle is a charge followed by a discharge.
    /// </summary>
    internal List<UHPCCycleSummary> CycleList = new List<UHPCCycleSummary>();
    internal bool Visible = true;
    /// <summary>
    /// Read from the header's "Area (cm2)" line; GetCapacityScaleFactor divides by it for per-area
    /// units and falls back when it is 0.
    /// </summary>
    internal double MyArea = 0;
    /// <summary>
    /// Starts at 1000 until a "Mass (g)" header line overwrites it. With this default, the per-gram
    /// scale factor for "(mAh/g)" comes out as 1000 / 1000 = 1.
    /// </summary>
    private double MyMass = 1000;

    [SuppressMessage("ReSharper", "FieldCanBeMadeReadOnly.Local")]
    private UHPCFileModel _fileModel = new UHPCFileModel();

    private long fileSizeBytes;
    private string cycleFilter = string.Empty;
    internal string FileLabel;

    /// <summary>
    /// FindVDrops appends to this list without clearing it, and WriteVDrop writes one column pair
    /// per entry.
    /// </summary>
    private List<VDrop> VDrops = new List<VDrop>();

    /// <summary>
    /// ReadValtelinFile acts on a "Version: " header line only while this is still the empty
    /// string.
    /// </summary>
    private string Version = string.Empty;
    /// <summary>
    /// Copied from the loaded configuration when the object is created. It chooses which index list
    /// SplitIntoCycles turns into cycles, and it decides whether a load can end as
    /// CycleCounterIssue.
    /// </summary>
    public bool UseValtelinCycles = CycleConfigurationModel.LoadedConfiguration.UseCalculatedCycles;
    /// <summary>
    /// Set from the header version text. In InterpretCycles, for Valtelin10 files, it makes the
    /// charge and discharge start values come from the row just before the first step row.
    /// </summary>
    private bool NoLastPointVersion;
    /// <summary>
    /// Set to true whenever getCalculatedCycleState returns one of the two half-cycle states.
    /// </summary>
    private bool containedHalfChargeDischarge;
    private DateTime startTime;
    /// <summary>
    /// Set by ReadUHPCFile from the first lines, or by ReadMoliFile from its first Location line.
    /// It decides which reader runs and whether the start-point adjustment in InterpretCycles
    /// applies.
    /// </summary>
    private Enums.UHPCFileType MyFileType;

    /// <summary>
    /// Static, so one limit is shared by every loaded file. It is both the row count that triggers
    /// the trim prompt and the target that TrimData aims for.
    /// </summary>
    public static int MaxDataPoints = 100000;
    /// <summary>
    /// ReadMoliFile resets this to 0 before it reads.
    /// </summary>
    internal int ReferenceCount = 0;
    internal string CellID;

    /// <summary>
    /// Both column arrays are filled here so no entry is null before a reader or TrimData indexes
    /// them.
    /// </summary>
    internal UHPCFile() {
      CreateRawColumns();
      CreateSumColumns();
    }

    internal delegate void CheckChangedEventHandler(UHPCFile H);

    internal event CheckChangedEventHandler? CheckChanged;

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// CallerMemberName fills in the calling property's name, so each setter raises PropertyChanged
    /// for itself without passing a string.
    /// </summary>
    private void NotifyPropertyChanged([CallerMemberName] string? propertyName = "") => PropertyChanged?.Invoke(this, new(propertyName));

    #region FILE PROPERTIES

    /// <summary>
    /// Used as a divisor for per-gram capacity units; see GetCapacityScaleFactor for how 0 is
    /// handled.
    /// </summary>
    public double Mass {
      get => this.MyMass;
      set {
        if (value == this.MyMass) {
          return;
        }

        this.MyMass = value;
        this.NotifyPropertyChanged();
      }
    }

    public DateTime StartTime {
      get => this.startTime;
      set {
        if (value == this.startTime) {
          return;
        }

        this.startTime = value;
        this.NotifyPropertyChanged();
      }
    }

    public long FileSizeBytes {
      get => this.fileSizeBytes;
      set {
        if (value == this.fileSizeBytes) {
          return;
        }

        this.fileSizeBytes = value;
        this.NotifyPropertyChanged();
      }
    }

    /// <summary>
    ///   Model for handling data bindings from the list of files to the GUI
    /// </summary>
    public UHPCFileModel FileModel {
      get => this._fileModel;
      set {
        // Only replacing the model with a different instance notifies; changes made inside the
        // same model object do not pass through here.
        if (ReferenceEquals(value, this._fileModel)) {
          return;
        }

        this._fileModel = value;
        this.NotifyPropertyChanged();
      }
    }

    /// <summary>
    ///   Cycle filter is in the format "C1,C2,C3,C5:C10:2. The colon indicates a range and the number at the end of the cycle
    ///   filter indicates starting at cycle 1, then every 2 cycles
    /// </summary>
    public string CycleFilter {
      get => this.cycleFilter;
      set {
        if (this.cycleFilter == value) {
          return;
        }

        this.cycleFilter = value;
        this.NotifyPropertyChanged();
      }
    }
    #endregion

    #region Get Properties
    /// <summary>
    /// Reads through FileModel, so the checked state lives in the bound model, not in this class.
    /// </summary>
    public bool IsChecked() => this.FileModel.IsChecked;

    /// <summary> The filenname without the path or extension </summary>
    public string getFileName() => this.FileModel.FileName;

    /// <summary> The filenname including the path but not including extension </summary>
    public string getFullFileName() => this.FileModel.FullFileName;

    public Color getColor() => this.FileModel.Color;
    #endregion

    #region Create Columns
    /// <summary>
    ///   Create raw columns
    /// </summary>
    private void CreateRawColumns() {
      // The loop runs over the array length and casts each position to the column enum, keeping
      // array position and column kind equal.
      for (int colName = 0; colName < this.RawColumns.Length; colName++) {
        this.RawColumns[colName] = new((Enums.RawUHPCColumns)colName);
      }
    }

    /// <summary>
    ///   Create sum columns
    /// </summary>
    private void CreateSumColumns() {
      // Same scheme as the raw columns: position i holds the summary column for enum value i.
      for (int colName = 0; colName < this.SumColumns.Length; colName++) {
        this.SumColumns[colName] = new((Enums.SumUHPCColumns)colName);
      }
    }
    #endregion

    /// <summary>
    ///   Trim the data down to roughly <c> MaxDataPoints </c> data points, always keeping the points flagged in the test progress column
    /// </summary>
    public void TrimData() {
      // TrimData works in three passes: pick the row indexes to keep, rebuild both cycle index
      // lists against the new row positions, then copy every raw column down to the kept rows.
      List<int> trimmedIndexes = new();
      List<double> trimmedDoubles = new();
      List<int> trimmedIntegers = new();
      List<DateTime> trimmedDates = new();

      // Both lists are cleared because their keys are about to be renumbered to positions in the
      // trimmed data. CycleList is left alone here; SplitIntoCycles clears and rebuilds it
      // afterwards.
      this.UnAssistedCycleColumnIndices.Clear();
      this.AssistedCycleColumnIndices.Clear();

      int originCount = this.RawColumns[(int)Enums.RawUHPCColumns.Time].MyDataDouble.Count;
      int interval = 0;

      // Example: 250,000 rows give 2.5, floored to interval 2. The counter then keeps rows 2, 5, 8
      // and so on, one row in three, about 83,000 rows. At or below MaxDataPoints the fraction is
      // at most 1, the interval stays 0, and every row is kept.
      double fraction = (double)originCount / MaxDataPoints;
      if (fraction > 1) {
        interval = (int)Math.Floor(fraction);
      }

      int intervalCounter = 0;
      for (int i = 0; i < this.RawColumns[(int)Enums.RawUHPCColumns.Time].MyDataDouble.Count; i++) {
        // A row whose ContinueOrEndTest value is 1 to 6 is always kept, and the counter restarts
        // from it. This means the spacing is counted from the last flagged row, and the result can
        // go above MaxDataPoints when many rows are flagged.
        if (this.RawColumns.Length > 15 &&
            (this.RawColumns[(int)Enums.RawUHPCColumns.ContinueOrEndTest].IntegerData()[i] is 1 or 2 or 3 or 4 or 5 or 6)) {
          intervalCounter = 0;
          trimmedIndexes.Add(i);
          continue;
        }

        if (intervalCounter >= interval) {
          trimmedIndexes.Add(i);
          intervalCounter = 0;
        }
        else {
          intervalCounter++;
        }
      }

      // rawColumnIndex is the row's position in the trimmed data, not its original index, so the
      // rebuilt cycle lists point at rows that will exist once the columns are cut down below.
      int rawColumnIndex = 0;
      // Only states other than NONE are carried forward, so rest rows between a charge and a
      // discharge do not hide the transition that starts a new cycle.
      Enums.ChargeDischargeCycleState prevCycleState = Enums.ChargeDischargeCycleState.NONE;
      foreach (int index in trimmedIndexes) {
        int stepTypeNum = this.RawColumns[(int)Enums.RawUHPCColumns.StepType].IntegerData()[index];

        Enums.ChargeDischargeCycleState cycleState = getCalculatedCycleState(stepTypeNum, prevCycleState);

        // The step type and cycle number are read from the untrimmed columns through the original
        // index, which works only because the columns are replaced after this loop.
        this.AddToCycleLists(cycleState, this.RawColumns[(int)Enums.RawUHPCColumns.CycleIndex].IntegerData()[index], rawColumnIndex);
        this.AddToCycleListsAssisted(cycleState, rawColumnIndex, prevCycleState);
        if (cycleState != Enums.ChargeDischargeCycleState.NONE) {
          prevCycleState = cycleState;
        }

        rawColumnIndex++;
      }

      // Each column keeps its data in separate double, integer and date lists, and most columns
      // fill only one of them. The Count > i checks skip the empty lists, so each rebuilt list
      // keeps only the entries that existed.
      for (int colName = 0; colName < this.RawColumns.Length; colName++) {
        trimmedDoubles = new();
        trimmedIntegers = new();
        trimmedDates = new();

        foreach (int i in trimmedIndexes) {
          if (this.RawColumns[colName].MyDataDouble.Count > i) {
            trimmedDoubles.Add(this.RawColumns[colName].MyDataDouble[i]);
          }

          if (this.RawColumns[colName].IntegerData().Count > i) {
            trimmedIntegers.Add(this.RawColumns[colName].IntegerData()[i]);
          }

          if (this.RawColumns[colName].MyDataDate.Count > i) {
            trimmedDates.Add(this.RawColumns[colName].MyDataDate[i]);
          }
        }

        // The trimmed lists replace the column's lists outright; the untrimmed data is no longer
        // reachable through the column afterwards.
        this.RawColumns[colName].MyDataDouble = trimmedDoubles;
        this.RawColumns[colName].MyDataDate = trimmedDates;
        this.RawColumns[colName].MyDataInteger = trimmedIntegers;
      }
    }

    private Enums.ChargeDischargeCycleState getCalculatedCycleState(int stepTypeNum, Enums.ChargeDischargeCycleState previousCycleState) {
      // Half-cycle states are given only at the very start of the data or while a half cycle is
      // still running. Example with UseChargeDischargeCycle: step types 2, 2, 1, 2 give
      // HALF_CYCLE_DISCHARGE, HALF_CYCLE_DISCHARGE, CHARGE, DISCHARGE. Once a full CHARGE has been
      // seen, a discharge can no longer be a half cycle.
      if (previousCycleState == Enums.ChargeDischargeCycleState.NONE ||
          previousCycleState == Enums.ChargeDischargeCycleState.HALF_CYCLE_DISCHARGE) {
        if (CycleConfigurationModel.LoadedConfiguration.UseChargeDischargeCycle && this.IsStepTypeNumDischarge(stepTypeNum)) {
          this.containedHalfChargeDischarge = true;
          return Enums.ChargeDischargeCycleState.HALF_CYCLE_DISCHARGE;
        }
      }

      // The mirror case for discharge-first cycling: leading charge rows become HALF_CYCLE_CHARGE
      // until the first discharge row arrives.
      if (previousCycleState == Enums.ChargeDischargeCycleState.NONE ||
          previousCycleState == Enums.ChargeDischargeCycleState.HALF_CYCLE_CHARGE) {
        if (CycleConfigurationModel.LoadedConfiguration.UseDischargeChargeCycleInstead && this.IsStepTypeNumCharge(stepTypeNum)) {
          this.containedHalfChargeDischarge = true;
          return Enums.ChargeDischargeCycleState.HALF_CYCLE_CHARGE;
        }
      }

      // Outside the half-cycle cases, step types 1, 3, 7 and 8 count as charge and 2, 4, 9 and 10
      // as discharge. Any other value, such as 0, gives NONE.
      if (this.IsStepTypeNumCharge(stepTypeNum)) {
        return Enums.ChargeDischargeCycleState.CHARGE;
      }

      return this.IsStepTypeNumDischarge(stepTypeNum) ? Enums.ChargeDischargeCycleState.DISCHARGE : Enums.ChargeDischargeCycleState.NONE;
    }

    /// <summary>
    ///   Write the discharge capacities
    /// </summary>
    /// <param name="DumpDir">Directory</param>
    /// <param name="Suffix">File to use</param>
    /// <param name="ScaleFactor">Capacity scale factor</param>
    internal void WriteDischargeCapacities(string DumpDir, string Suffix, double ScaleFactor) {
      // Only Capacity and Potential feed the output; the Time column is used only for its length,
      // as a bound on valid row indexes.
      double[] mah = this.RawColumns[(int)Enums.RawUHPCColumns.Capacity].DoubleData().ToArray();
      List<double> v = this.RawColumns[(int)Enums.RawUHPCColumns.Potential].DoubleData();
      double[] ah = this.RawColumns[(int)Enums.RawUHPCColumns.Time].DoubleData().ToArray();

      // Nothing is written, not even a header, when there are no cycles.
      if (this.CycleList.Count > 0) {
        string fileToWriteTo = DumpDir + @"\" + this.getFileName() + Suffix;

        List<string> row = new();
        int maxLength = -1;
        int discStart = 0;
        int discEnd = 0;

        // Every cycle adds a Capacity/Voltage header pair, and the number of data rows is set by
        // the cycle with the largest DischargeCount.
        for (int i = 0; i <= this.CycleList.Count - 1; i++) {
          if (this.CycleList[i].DischargeCount > maxLength) {
            maxLength = this.CycleList[i].DischargeCount;
          }

          row.Add("Capacity");
          row.Add("Voltage");
        }

        // The file is overwritten (append = false). It is named from the directory, a backslash,
        // the file name and Suffix.
        using (StreamWriter sr = new(fileToWriteTo, false)) {
          sr.WriteLine(string.Join(",", row.ToArray()));
          for (int i = 0; i <= maxLength - 1; i++) {
            row.Clear();
            for (int j = 0; j <= this.CycleList.Count - 1; j++) {
              discStart = this.CycleList[j].DischargeStartPoint;
              discEnd = this.CycleList[j].DischargeEndPoint;
              // A cycle whose discharge is shorter than row i, or whose discharge runs past the
              // end of the data, gets two empty cells, so all cycles stay aligned column by
              // column.
              if (discStart + i < ah.Count()) {
                if (discStart + i > discEnd) {
                  row.Add("");
                  row.Add("");
                }
                else {
                  // Capacity is given as the amount discharged since the discharge start. Example:
                  // mah[start] = 2.0 and mah[start + 3] = 1.5 with ScaleFactor 1000 give 500 on
                  // row 3.
                  row.Add(((mah[discStart] - mah[discStart + i]) * ScaleFactor).ToString());
                  row.Add(v[discStart + i].ToString());
                }
              }
              else {
                row.Add("");
                row.Add("");
              }
            }

            sr.WriteLine(string.Join(",", row.ToArray()));
          }
        }
      }
    }

    /// <summary>
    ///   Each of the raw data colums have different lengths because different cycles have different lengths, so write each
    ///   column to a file
    /// </summary>
    /// <param name="DumpDir">Directory</param>
    /// <param name="Suffix">File Name</param>
    /// <param name="Q">Data type, Capacity</param>
    /// <param name="V">Data type, Potential</param>
    /// <param name="dVdQ">Data type, dV/dQ</param>
    /// <param name="dQdV">Data type, dQ/dV</param>
    /// <param name="capacityScaleFactor">Capacity scale factor</param>
    /// <param name="capacityUnits">Capacity Units</param>
    internal void WriteVQFile(string DumpDir, string Suffix, bool Q, bool V, bool dVdQ, bool dQdV, double capacityScaleFactor, string capacityUnits) {
      // Capacity is scaled into the requested units once up front. The derivative lists are built
      // over every row, and the writer then skips rows with step type 0.
      string fileToWriteTo = DumpDir + @"\" + this.getFileName() + Suffix;
      List<string> row = new();
      double dv = 0, dq = 0;
      List<double> qMAHCycle = new();
      List<double> dVdQCycle = new();
      double[] qMAH = this.RawColumns[(int)Enums.RawUHPCColumns.Capacity].DoubleData().ToArray();
      List<double> v = this.RawColumns[(int)Enums.RawUHPCColumns.Potential].DoubleData();
      double[] ah = this.RawColumns[(int)Enums.RawUHPCColumns.Time].DoubleData().ToArray();
      int[] stepType = this.RawColumns[(int)Enums.RawUHPCColumns.StepType].IntegerData().ToArray();

      // With Q set, the first output list holds each capacity multiplied by capacityScaleFactor,
      // one entry per row.
      if (Q) {
        for (int i = 0; i <= qMAH.Count() - 1; i++) {
          qMAHCycle.Add(qMAH[i] * capacityScaleFactor);
        }
      }

      // With both Q and V, the second output list starts as a copy of the potentials, so voltage
      // becomes the second written value. Any derivative values chosen are appended after those
      // entries.
      if (Q & V) {
        dVdQCycle = new List<double>(v);
      }

      // With V but no Q, the first output list is the potential list returned by DoubleData
      // itself, not a copy of it.
      if (!Q & V) {
        qMAHCycle = v;
      }

      // A leading 0 keeps entry i in line with row i. Each later entry is the absolute voltage
      // change over the scaled capacity change. Example: capacities 0.100 and 0.101 Ah with scale
      // 1000 give dq = 1, and voltages 3.50 and 3.52 give 0.02. A zero capacity step stores 0
      // instead.
      if (dVdQ) {
        dVdQCycle.Add(0);
        for (int i = 1; i <= ah.Count() - 1; i++) {
          dq = (qMAH[i] - qMAH[i - 1]) * capacityScaleFactor;
          dv = Math.Abs(v[i] - v[i - 1]);
          if (Math.Abs(dq) > 0) {
            try {
              dVdQCycle.Add(dv / dq);
            }
            catch (Exception) {
              dVdQCycle.Add(0);
            }
          }
          else {
            dVdQCycle.Add(0);
          }
        }
      }

      // The inverse ratio, scaled capacity change over absolute voltage change. A step with no
      // voltage change stores 0.
      if (dQdV) {
        dVdQCycle.Add(0);
        for (int i = 1; i <= ah.Count() - 1; i++) {
          dq = (qMAH[i] - qMAH[i - 1]) * capacityScaleFactor;
          dv = Math.Abs(v[i] - v[i - 1]);
          if (dv > 0) {
            try {
              dVdQCycle.Add(dq / dv);
            }
            catch (Exception) {
              dVdQCycle.Add(0);
            }
          }
          else {
            dVdQCycle.Add(0);
          }
        }
      }

      // The header names every chosen quantity. Each data line is built from the entries at row i
      // in the two prepared lists, one value from each.
      try {
        using (StreamWriter sr = new(fileToWriteTo, false)) {
          if (Q) {
            row.Add("Capacity" + capacityUnits);
          }

          if (V) {
            row.Add("Potential(V)");
          }

          if (dVdQ) {
            row.Add("dV/dQ");
          }

          if (dQdV) {
            row.Add("dQ/dV");
          }

          sr.WriteLine(string.Join(",", row.ToArray()));
          for (int i = 0; i <= ah.Count() - 1; i++) {
            // Rows with step type 0 are left out of the output.
            if (stepType[i] is not 0) {
              sr.WriteLine(qMAHCycle[i] + "," + dVdQCycle[i]);
            }
          }
        }
      }
      catch (Exception) {
        // Any failure while opening or writing the file shows a dialog naming the path and ends
        // the method; nothing is rethrown.
        new ModernDialog { Content = "Unable to save " + fileToWriteTo + ".  Perhaps this file is open somewhere?" }.ShowDialog();
      }
    }

    /// <summary>
    ///   Each of the raw data colums have different lengths because different cycles have different lengths, so write each
    ///   column to a file
    /// </summary>
    /// <param name="DumpDir">Directory</param>
    /// <param name="Suffix">File Extension</param>
    /// <param name="Q">Capacity</param>
    /// <param name="V">Potential</param>
    /// <param name="dVdQ">dV/dQ</param>
    /// <param name="dQdV">dQ/dV</param>
    /// <param name="capacityScaleFactor">Capacity scale factor</param>
    ///  <param name="capacityUnits">Capacity units</param>
    internal void WriteVQCycleFile(string DumpDir, string Suffix, bool Q, bool V, bool dVdQ, bool dQdV, bool ZeroQc, bool ZeroQd,
                                   double capacityScaleFactor, string capacityUnits) {
      // Prepares the same two value lists as WriteVQFile, then lays the rows of each cycle side by
      // side: one column group per cycle, with row i of a group holding raw row (cycle start + i).
      string fileToWriteTo = DumpDir + @"\" + this.getFileName() + Suffix;
      List<string> row = new();
      double dv = 0, dq = 0, chargeStartCapacity = 0, dischargeStartCapacity = 0;
      List<double> qMAHCycle = new();
      List<double> dVdQCycle = new();
      double[] qMAH = this.RawColumns[(int)Enums.RawUHPCColumns.Capacity].DoubleData().ToArray();
      List<double> v = this.RawColumns[(int)Enums.RawUHPCColumns.Potential].DoubleData();
      double[] ah = this.RawColumns[(int)Enums.RawUHPCColumns.Time].DoubleData().ToArray();
      int s, l, maxCycleLength;
      int rawCycleIndex = 0;

      if (Q) {
        for (int i = 0; i <= qMAH.Count() - 1; i++) {
          qMAHCycle.Add(qMAH[i] * capacityScaleFactor);
        }
      }

      // As in WriteVQFile, voltage fills the second list when both Q and V are chosen, and any
      // derivative values are appended after it.
      if (Q & V) {
        dVdQCycle = new List<double>(v);
      }

      if (!Q & V) {
        qMAHCycle = v;
      }

      if (dVdQ) {
        dVdQCycle.Add(0);
        for (int i = 1; i <= ah.Count() - 1; i++) {
          dq = (qMAH[i] - qMAH[i - 1]) * capacityScaleFactor;
          dv = Math.Abs(v[i] - v[i - 1]);
          if (Math.Abs(dq) > 0) {
            try {
              dVdQCycle.Add(dv / dq);
            }
            catch (Exception) {
              dVdQCycle.Add(0);
            }
          }
          else {
            dVdQCycle.Add(0);
          }
        }
      }

      if (dQdV) {
        dVdQCycle.Add(0);
        for (int i = 1; i <= ah.Count() - 1; i++) {
          dq = (qMAH[i] - qMAH[i - 1]) * capacityScaleFactor;
          dv = Math.Abs(v[i] - v[i - 1]);
          if (dv > 0) {
            try {
              dVdQCycle.Add(dq / dv);
            }
            catch (Exception) {
              dVdQCycle.Add(0);
            }
          }
          else {
            dVdQCycle.Add(0);
          }
        }
      }

      // Starting at -1 means that with no cycles the later loop runs once and writes a single
      // empty line under an empty header.
      maxCycleLength = -1;

      // The length is based on the cycle with the largest number of points
      for (int i = 0; i <= this.CycleList.Count - 1; i++) {
        if (Q) {
          row.Add((ZeroQc ? "Zeroed Capacity" : "Capacity") + capacityUnits);
        }

        if (V) {
          row.Add("Potential(V)");
        }

        if (dVdQ) {
          row.Add("dV/dQ");
        }

        if (dQdV) {
          row.Add("dQ/dV");
        }

        // The height of the table is the largest ChargeCount + DischargeCount over all cycles. The
        // write loop below runs from 0 through that value inclusive.
        if (this.CycleList[i].ChargeCount + this.CycleList[i].DischargeCount > maxCycleLength) {
          maxCycleLength = this.CycleList[i].ChargeCount + this.CycleList[i].DischargeCount;
        }
      }

      using StreamWriter sr = new(fileToWriteTo, false);
      sr.WriteLine(string.Join(",", row.ToArray()));
      // This file is written without a try/catch, unlike WriteVQFile, so an I/O failure here
      // passes up to the caller.
      for (int i = 0; i <= maxCycleLength; i++) {
        row.Clear();
        for (int j = 0; j <= this.CycleList.Count - 1; j++) {
          chargeStartCapacity = this.CycleList[j].ChargeStartCapacity * capacityScaleFactor;
          dischargeStartCapacity = this.CycleList[j].ChargeEndCapacity * capacityScaleFactor;
          // A cycle spans from its earlier start (charge or discharge) to its later end. Example:
          // charge rows 100–179 and discharge rows 180–260 give s = 100 and l = 260. The capacity
          // at the span's start is the ZeroQc baseline, and the capacity at its end is the ZeroQd
          // baseline.
          if (this.CycleList[j].DischargeStartPoint < this.CycleList[j].ChargeStartPoint) {
            s = this.CycleList[j].DischargeStartPoint;
            chargeStartCapacity = this.CycleList[j].DischargeStartCapacity * capacityScaleFactor;
          }
          else {
            s = this.CycleList[j].ChargeStartPoint;
            chargeStartCapacity = this.CycleList[j].ChargeStartCapacity * capacityScaleFactor;
          }

          if (this.CycleList[j].DischargeEndPoint > this.CycleList[j].ChargeEndPoint) {
            l = this.CycleList[j].DischargeEndPoint;
            dischargeStartCapacity = this.CycleList[j].DischargeEndCapacity * capacityScaleFactor;
          }
          else {
            l = this.CycleList[j].ChargeEndPoint;
            dischargeStartCapacity = this.CycleList[j].ChargeEndCapacity * capacityScaleFactor;
          }

          // Rows past a cycle's end get empty cells, so a shorter cycle leaves its column group
          // blank at the bottom.
          rawCycleIndex = s + i;
          if (rawCycleIndex <= l) {
            // ZeroQc is checked first, so when both flags are set the values are zeroed to the
            // cycle's first capacity.
            if (ZeroQc) {
              row.Add((qMAHCycle[rawCycleIndex] - chargeStartCapacity).ToString());
            }
            else if (ZeroQd) {
              row.Add((qMAHCycle[rawCycleIndex] - dischargeStartCapacity).ToString());
            }
            else {
              row.Add(qMAHCycle[rawCycleIndex].ToString());
            }

            // The second cell of the group comes from the second prepared list: voltage when Q and
            // V are both set, otherwise whatever derivative values were added.
            row.Add(dVdQCycle[rawCycleIndex].ToString());
          }
          else {
            row.Add("");
            row.Add("");
          }
        }

        sr.WriteLine(string.Join(",", row.ToArray()));
      }
    }

    /// <summary>
    ///   Find VDrops
    /// </summary>
    internal void FindVDrops() {
      // Collects runs of rest rows (step type 0) into VDrop segments. A file with no cycle numbers
      // is skipped entirely.
      if (this.RawColumns[(int)Enums.RawUHPCColumns.CycleIndex].IntegerData().Count == 0) {
        return;
      }

      List<double> v = this.RawColumns[(int)Enums.RawUHPCColumns.Potential].DoubleData();
      double[] t = this.RawColumns[(int)Enums.RawUHPCColumns.Time].DoubleData().ToArray();
      int[] stepType = this.RawColumns[(int)Enums.RawUHPCColumns.StepType].IntegerData().ToArray();
      // The first row gets special handling because the loop starts at 1 and only opens a segment
      // when the previous row was not a rest.
      int pastStepType = stepType[0];

      // If the data starts in rest, the first segment begins at row 0 with no earlier point before
      // it.
      if (pastStepType is 0) {
        this.VDrops.Add(new());
        this.VDrops[this.VDrops.Count - 1].Times.Add(t[0]);
        this.VDrops[this.VDrops.Count - 1].Voltages.Add(v[0]);
      }

      // Example: step types 1, 1, 0, 0, 1 at times 10 to 14 give one segment with times 11, 12 and
      // 13. The segment starts with the last row before the rest, followed by each rest row.
      for (int i = 1; i <= t.Count() - 1; i++) {
        int currStepType = stepType[i];
        if (currStepType is 0) {
          // A new segment opens only on the switch into rest; consecutive rest rows extend the
          // most recent segment.
          if (pastStepType != 0) {
            this.VDrops.Add(new());
            this.VDrops[this.VDrops.Count - 1].Times.Add(t[i - 1]);
            this.VDrops[this.VDrops.Count - 1].Voltages.Add(v[i - 1]);
          }

          this.VDrops[this.VDrops.Count - 1].Times.Add(t[i]);
          this.VDrops[this.VDrops.Count - 1].Voltages.Add(v[i]);
        }

        pastStepType = currStepType;
      }
    }

    /// <summary>
    ///   Write the voltage drops to a file
    /// </summary>
    /// <param name="DumpDir">Directory</param>
    /// <param name="Suffix">File Extension</param>
    internal void WriteVDrop(string DumpDir, string Suffix) {
      // Writes nothing when no segments were found.
      if (this.VDrops.Count > 0) {
        string fileToWriteTo = DumpDir + @"\" + this.getFileName() + Suffix;
        List<string> row = new();
        int maxLength = -1;
        double theTime = 0;

        // The first three columns list the segments down the rows, one per row: its number, then
        // the absolute values of VDropSet and VDropActual. After these, each segment gets its own
        // Time/Voltage column pair running across the file.
        row.Add("Pt");
        row.Add("V-drop_Set");
        row.Add("V-drop_Actual");

        for (int i = 0; i <= this.VDrops.Count - 1; i++) {
          if (this.VDrops[i].Voltages.Count > maxLength) {
            maxLength = this.VDrops[i].Voltages.Count;
          }

          row.Add("Time");
          row.Add("Voltage");
        }

        // The row count is the larger of the longest segment's point count and the segment count
        // minus one.
        maxLength = Math.Max(maxLength, this.VDrops.Count - 1);

        using StreamWriter sr = new(fileToWriteTo, false);
        sr.WriteLine(string.Join(",", row.ToArray()));
        for (int i = 0; i <= maxLength - 1; i++) {
          row.Clear();
          // Rows beyond the last segment leave the three summary cells empty but still carry
          // time/voltage values for the longer segments.
          if (i <= this.VDrops.Count - 1) {
            row.Add((i + 1).ToString());
            row.Add(Math.Abs(this.VDrops[i].VDropSet()).ToString());
            row.Add(Math.Abs(this.VDrops[i].VDropActual()).ToString());
          }
          else {
            row.Add("");
            row.Add("");
            row.Add("");
          }

          for (int j = 0; j <= this.VDrops.Count - 1; j++) {
            theTime = this.VDrops[j].TheTime(i);
            // A negative value from TheTime is treated as "no point at this row" and gives empty
            // cells.
            if (theTime > -1) {
              row.Add(theTime.ToString());
              row.Add(this.VDrops[j].TheVolt(i).ToString());
            }
            else {
              row.Add("");
              row.Add("");
            }
          }

          sr.WriteLine(string.Join(",", row.ToArray()));
        }
      }
    }

    #region LOAD FILE
    /// <summary>
    ///   Initial load of VALTELIN file, switching to the appropriate function for whichever files are detected
    /// </summary>
    /// <param name="FName"></param>
    /// <param name="bgw"></param>
    /// <returns></returns>
    internal Enums.FileLoadStatus ReadUHPCFile(string FName, BackgroundWorker bgw) {
      // The model's file name fields are set before any check, so they hold this path even when
      // the load ends as Incorrect.
      bool ReadStatus = false;
      this.FileModel.FullFileName = FName;
      this.FileModel.FileName = Path.GetFileNameWithoutExtension(FName);

      // Only Item1 of the tuple from FileUtils.Exists is checked; a missing file returns Incorrect
      // before any read.
      if (FileUtils.Exists(FName).Item1) {
        try {
          // A failure to read the size is not fatal; the size is set to 0 and loading goes on.
          this.FileSizeBytes = new FileInfo(FName).Length;
        }
        catch {
          this.FileSizeBytes = 0;
        }

        // FileShare.ReadWrite lets the file be opened while another program still has it open for
        // writing.
        using (FileStream FS = new(FName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
          using (StreamReader SR = new(FS)) {
            try {
              // The first line picks the format: "[Summary]" followed by a Valtelin or Cell line,
              // a Location or "File : " line, or otherwise a file with no header. An empty file
              // gives a null line, which throws and is reported as Incorrect.
              string str = SR.ReadLine();
              if (str.Contains("[Summary]")) {
                str = SR.ReadLine();
                // After a "[Summary]" first line, the second line has to name a Valtelin UHPC/HPC
                // file or contain "Cell:"; anything else is rejected.
                if (str.Contains("Valtelin UHPC data file") || str.Contains("Valtelin HPC data file")) {
                  this.MyFileType = Enums.UHPCFileType.Valtelin10;
                }
                else if (str.Contains("Cell:")) {
                  this.MyFileType = Enums.UHPCFileType.DalUHPC10;
                }
                else {
                  return Enums.FileLoadStatus.Incorrect;
                }
              }
              else if (str.Contains("Location") || str.Contains("File : ")) {
                this.MyFileType = Enums.UHPCFileType.Moli;
              }
              else {
                // Basic v basic original Valtelin data file, a bit messy
                this.MyFileType = Enums.UHPCFileType.NoHeader;
              }
            }
            catch (Exception) {
              return Enums.FileLoadStatus.Incorrect;
            }
          }
        }
      }
      else {
        return Enums.FileLoadStatus.Incorrect;
      }

      // The file is opened again so the reader starts at the first line. Only the Valtelin10 and
      // NoHeader types are parsed here; every other type leaves ReadStatus false and ends as
      // Incorrect.
      using (FileStream FS = new(FName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
        using (StreamReader SR = new(FS)) {
          // A Valtelin10 file is read past its header up to "[Data]". A NoHeader file is read as
          // if it began directly with the column-name line.
          if (this.MyFileType == Enums.UHPCFileType.Valtelin10) {
            // Most up-to-date valtelin data file type
            ReadStatus = this.ReadValtelinFile(FName, SR, bgw, true);
          }
          else if (this.MyFileType == Enums.UHPCFileType.NoHeader) {
            // Basic but parsable Valtelin file here
            ReadStatus = this.ReadValtelinFile(FName, SR, bgw, false);
          }
        }
      }

      if (ReadStatus) {
        // A successful parse that gave no rows is still reported as Incorrect.
        if (this.RawColumns[0].DataCount == 0) {
          return Enums.FileLoadStatus.Incorrect;
        }

        if (this.RawColumns[0].DataCount > MaxDataPoints) {
          // The static Yes To All and No To All flags carry the answer to later files in the same
          // session, so the dialog is skipped once either is set.
          if (MainWindow.yesToAllTrimData) {
            this.TrimData();
          }
          else if (!MainWindow.noToAllTrimData) {
            // Dispatcher.Invoke runs the dialog on the UI thread and waits for it, so the trim
            // decision is made before cycles are split below.
            Application.Current.Dispatcher.Invoke(new Action(() => {
                                                      try {
                                                        TextBlock trimMessage = new() {
                                                          Text = "The file: " + this.getFileName() +
                                                                 " size is large and will slow down the application.  Would you like to trim the data points?",
                                                          TextWrapping = TextWrapping.Wrap,
                                                        };

                                                        ModernDialog dialog = new() { Content = trimMessage };
                                                        Button YesToAllButton = DialogUtils.CreateDialogButton(dialog, "Yes To All", true);
                                                        YesToAllButton.Click += (ss, e) => {
                                                                                  MainWindow.yesToAllTrimData = true;
                                                                                };
                                                        Button NoToAllButton = DialogUtils.CreateDialogButton(dialog, "No To All", true);
                                                        NoToAllButton.Click += (ss, e) => {
                                                                                 MainWindow.noToAllTrimData = true;
                                                                               };
                                                        dialog.Buttons = new[] { dialog.OkButton, YesToAllButton, dialog.NoButton, NoToAllButton };
                                                        dialog.ShowDialog();

                                                        // OK and Yes To All both trim. Yes To All also sets
                                                        // the flag inside its Click handler, which this
                                                        // check reads after the dialog closes. An exception
                                                        // in the dialog is logged, and the load goes on
                                                        // untrimmed.
                                                        if ((dialog.DialogResult.HasValue && dialog.DialogResult.Value) || MainWindow.yesToAllTrimData) {
                                                          this.TrimData();
                                                        }
                                                      }
                                                      catch (Exception ex) {
                                                        LogService.WriteToErrorLog(this.GetType().ToString(), nameof(this.ReadUHPCFile), ex.Message, ex.StackTrace);
                                                      }
                                                    }));
          }
        }

        // This order matters. SplitIntoCycles builds CycleList and fills each cycle's start, trip
        // and end points. The average voltages need those points, and ExtractSummaryData copies
        // the averages into the summary columns. FindVDrops reads only the raw columns.
        this.SplitIntoCycles();
        this.CalculateAverageVoltages();
        this.ExtractSummaryData();
        this.FindVDrops();
        // With calculated cycles in use, the result is always OK. Otherwise CycleCounterIssue is
        // returned when the file's own cycle numbers look unusable (see
        // IsCycleAssistanceRequired).
        return this.UseValtelinCycles || !this.IsCycleAssistanceRequired() ? Enums.FileLoadStatus.OK : Enums.FileLoadStatus.CycleCounterIssue;
      }

      return Enums.FileLoadStatus.Incorrect;
    }
    #endregion

    #region SPLIT INTO CYCLES
    /// <summary>
    ///   Split data up into cycles that start with the cycle start point and stop at the last charge point
    /// </summary>
    public void SplitIntoCycles() {
      // Cleared first, so calling this again after a trim or a configuration change rebuilds the
      // cycles instead of adding to them.
      this.CycleList.Clear();

      // Cycle numbers follow list positions, so an empty group is skipped but still uses up a
      // number. Example: groups of sizes 5, 0, 7 become cycles 1 and 3.
      if (this.UseValtelinCycles) {
        int cycleNumber = 1;
        foreach (SortedDictionary<int, Enums.ChargeDischargeCycleState> AssistedCycle in this.AssistedCycleColumnIndices) {
          UHPCCycleSummary oneCycle = new();
          if (AssistedCycle.Count > 0) {
            // A SortedDictionary keeps its keys ordered, so First and Last are the lowest and
            // highest raw row indexes in the group.
            oneCycle.MyFirstPoint = AssistedCycle.First().Key;
            oneCycle.MyLastPoint = AssistedCycle.Last().Key;
            oneCycle.CycleNumber = cycleNumber;
            this.CycleList.Add(oneCycle);
          }

          cycleNumber++;
        }
      }
      else {
        int cycleNumber = 1;
        foreach (SortedDictionary<int, Enums.ChargeDischargeCycleState> UnAssistedCycle in this.UnAssistedCycleColumnIndices) {
          UHPCCycleSummary oneCycle = new();
          if (UnAssistedCycle.Count > 0) {
            oneCycle.MyFirstPoint = UnAssistedCycle.First().Key;
            oneCycle.MyLastPoint = UnAssistedCycle.Last().Key;
            oneCycle.CycleNumber = cycleNumber;
            this.CycleList.Add(oneCycle);
          }

          cycleNumber++;
        }
      }

      // InterpretCycles needs MyFirstPoint and MyLastPoint set above. The cross values are then
      // recomputed from the raw columns, independent of the grouping.
      this.InterpretCycles();
      this.TidyCrossCapacitiesAndEnergies();
    }

    private bool IsStartingNewCycle(Enums.ChargeDischargeCycleState cycleState, Enums.ChargeDischargeCycleState prevCycleState) {
      // A rest or unclassified row never starts a cycle. The caller passes the last state that was
      // not NONE as prevCycleState.
      if (cycleState == Enums.ChargeDischargeCycleState.NONE) {
        return false;
      }

      // In discharge-first mode a cycle starts at a discharge that follows a charge. Following a
      // leading half charge, the first discharge starts a new cycle only when
      // IncludeFirstHalfCycle is off, so the half charge stands as its own group. When it is on,
      // the half charge becomes part of the first cycle.
      if (CycleConfigurationModel.LoadedConfiguration.UseDischargeChargeCycleInstead) {
        if (prevCycleState == Enums.ChargeDischargeCycleState.HALF_CYCLE_CHARGE && !CycleConfigurationModel.LoadedConfiguration.IncludeFirstHalfCycle) {
          return cycleState == Enums.ChargeDischargeCycleState.DISCHARGE &&
                 prevCycleState == Enums.ChargeDischargeCycleState.HALF_CYCLE_CHARGE;
        }

        return cycleState == Enums.ChargeDischargeCycleState.DISCHARGE && prevCycleState == Enums.ChargeDischargeCycleState.CHARGE;
      }

      // Charge-first mode mirrors this. Example, states HALF_CYCLE_DISCHARGE,
      // HALF_CYCLE_DISCHARGE, CHARGE, DISCHARGE, CHARGE: with IncludeFirstHalfCycle off they form
      // groups {0,1}, {2,3}, {4}. With it on they form {0..3} and {4}.
      if (prevCycleState == Enums.ChargeDischargeCycleState.HALF_CYCLE_DISCHARGE && !CycleConfigurationModel.LoadedConfiguration.IncludeFirstHalfCycle) {
        return cycleState == Enums.ChargeDischargeCycleState.CHARGE &&
               prevCycleState == Enums.ChargeDischargeCycleState.HALF_CYCLE_DISCHARGE;
      }

      return cycleState == Enums.ChargeDischargeCycleState.CHARGE && prevCycleState == Enums.ChargeDischargeCycleState.DISCHARGE;
    }

    /// <summary>
    /// Charge step types for cycle grouping and cross values. InterpretCycles uses a narrower set
    /// (1, 7, 8) when locating charge points.
    /// </summary>
    private bool IsStepTypeNumCharge(int stepTypeNum) => stepTypeNum is 1 or 3 or 7 or 8;

    /// <summary>
    /// Discharge step types for cycle grouping and cross values. InterpretCycles uses 2, 9 and 10
    /// when locating discharge points.
    /// </summary>
    private bool IsStepTypeNumDischarge(int stepTypeNum) => stepTypeNum is 2 or 4 or 9 or 10;

    /// <summary>
    ///   Check whether UnCycleColumnIndices contains all steps, indicating the valtelin reader didn't split it into cycles. If
    ///   this is the case, we need to trigger a prompt for auto split cycle alignment to occur
    /// </summary>
    /// <returns>
    /// </returns>
    private bool IsCycleAssistanceRequired() {
      if (this.RawColumns[(int)Enums.RawUHPCColumns.CycleIndex].IntegerData().Count == 0) {
        return false;
      }

      // True when the file numbers fewer than two cycles while the state-based split finds more
      // than two. Example: every row marked cycle 1 with five calculated cycles gives true;
      // exactly two calculated cycles gives false.
      return this.UnAssistedCycleColumnIndices.Count < 2 && this.AssistedCycleColumnIndices.Count > 2;
    }

    /// <summary>
    ///   Method to calculate cross capacities and energies for both charge and discharges.
    /// </summary>
    private void TidyCrossCapacitiesAndEnergies() {
      // Rewrites CapacityCross and EnergyCross as the absolute change since the start of the
      // current charge or discharge run. Example: capacity 1.20 at the discharge start and 0.95
      // later gives 0.25. Both columns need at least as many entries as Capacity, which the reader
      // provides by adding one per row.
      List<double> capacity = this.RawColumns[(int)Enums.RawUHPCColumns.Capacity].DoubleData();
      List<double> energy = this.RawColumns[(int)Enums.RawUHPCColumns.Energy].DoubleData();
      List<int> cycleNumbers = this.RawColumns[(int)Enums.RawUHPCColumns.CycleIndex].IntegerData();
      List<int> step = this.RawColumns[(int)Enums.RawUHPCColumns.StepType].IntegerData();
      int cycleNumber = 0;
      double startCapacity = 0, startEnergy = 0;
      bool isCharge = false, isDischarge = false;

      // The baseline resets on the first row, on every change of cycle number, and on every switch
      // between a charge step and a discharge step. Rows with other step types keep the current
      // baseline.
      for (int i = 0; i < capacity.Count; i++) {
        if (i == 0) {
          cycleNumber = cycleNumbers[i];
          startCapacity = capacity[i];
          startEnergy = energy[i];
        }
        else if (cycleNumbers[i] != cycleNumber) {
          startCapacity = capacity[i];
          startEnergy = energy[i];
          cycleNumber = cycleNumbers[i];
          isCharge = false;
          isDischarge = false;
        }

        if (isCharge && this.IsStepTypeNumDischarge(step[i])) {
          startCapacity = capacity[i];
          startEnergy = energy[i];
          isCharge = false;
          isDischarge = true;
        }
        else if (isDischarge && this.IsStepTypeNumCharge(step[i])) {
          startCapacity = capacity[i];
          startEnergy = energy[i];
          isCharge = true;
          isDischarge = false;
        }
        else if (!isDischarge && !isCharge && this.IsStepTypeNumCharge(step[i])) {
          startCapacity = capacity[i];
          startEnergy = energy[i];
          isCharge = true;
        }
        else if (!isDischarge && !isCharge && this.IsStepTypeNumDischarge(step[i])) {
          startCapacity = capacity[i];
          startEnergy = energy[i];
          isDischarge = true;
        }

        // The values are written through the lists returned by DoubleData, by index, so the
        // columns keep their length.
        this.RawColumns[(int)Enums.RawUHPCColumns.CapacityCross].DoubleData()[i] = Math.Abs(capacity[i] - startCapacity);
        this.RawColumns[(int)Enums.RawUHPCColumns.EnergyCross].DoubleData()[i] = Math.Abs(energy[i] - startEnergy);
      }
    }

    /// <summary>
    /// Method to evaluate and interpret cycles at their respective step as charge or discharge til cycle completion and move on to another cycle.
    /// For each cycle the charge start, trip and end points and the discharge start, trip and end points are located, then the
    /// capacities and energies of the cycle are calculated.
    /// </summary>
    private void InterpretCycles() {
      // Arrays are copied once so the per-cycle searches below index plain arrays. Every search is
      // bounded by the row range that SplitIntoCycles set for the cycle.
      int firstLocation, lastLocation;
      int[] stepType = this.RawColumns[(int)Enums.RawUHPCColumns.StepType].IntegerData().ToArray();
      double[] t = this.RawColumns[(int)Enums.RawUHPCColumns.Time].DoubleData().ToArray();
      double[] ah = this.RawColumns[(int)Enums.RawUHPCColumns.Capacity].DoubleData().ToArray();
      double[] wh = this.RawColumns[(int)Enums.RawUHPCColumns.Energy].DoubleData().ToArray();
      UHPCCycleSummary prevCycle;

      foreach (UHPCCycleSummary cycle in this.CycleList) {
        // Start and end times come straight from the first and last row of the group, whatever
        // their step type.
        firstLocation = cycle.MyFirstPoint;
        lastLocation = cycle.MyLastPoint;
        cycle.CycleStartTime = t[firstLocation];
        cycle.CycleEndTime = t[lastLocation];

        // We need the first charge point. Loop forward
        bool found = false;
        // The first row of the cycle with step type 1, 7 or 8 becomes the charge start. If there
        // is none, the charge start fields keep whatever values UHPCCycleSummary gives them.
        for (int p = firstLocation; p <= lastLocation; p++) {
          int stepTypeNum = stepType[p];
          if (stepTypeNum is 1 or 7 or 8) {
            cycle.ChargeStartPoint = p;
            cycle.ChargeStartTime = t[p];
            cycle.ChargeStartCapacity = ah[p];
            cycle.ChargeStartEnergy = wh[p];

            // For Valtelin10 files of the listed legacy versions, the start time, capacity and
            // energy come from the row just before, while the point itself stays p. The p > 1
            // guard keeps this away from the first two rows.
            if (this.MyFileType == Enums.UHPCFileType.Valtelin10 && this.NoLastPointVersion && p > 1) {
              cycle.ChargeStartPoint = p;
              cycle.ChargeStartTime = t[p - 1];
              cycle.ChargeStartCapacity = ah[p - 1];
              cycle.ChargeStartEnergy = wh[p - 1];
            }

            found = true;
          }

          if (found) {
            break;
          }
        }

        // We need the charge trip and end points. Loop backwards
        found = false;
        // The backward search runs down to row 0, not just to the cycle's first row. A cycle with
        // no charge rows therefore takes its charge end from the last charge row of an earlier
        // cycle.
        for (int p = lastLocation; p >= 0; p--) {
          int stepTypeNum = stepType[p];
          if (stepTypeNum is 1 or 7 or 8) {
            cycle.ChargeEndPoint = p;
            cycle.ChargeEndTime = t[p];
            cycle.ChargeEndCapacity = ah[p];
            cycle.ChargeEndEnergy = wh[p];

            // The trip point is the row just before the end point, or the end point itself when
            // that is row 0.
            int prevP = p > 0 ? p - 1 : p;
            cycle.ChargeTripPoint = prevP;
            cycle.ChargeTripTime = t[prevP];
            cycle.ChargeTripCapacity = ah[prevP];
            cycle.ChargeTripEnergy = wh[prevP];
            found = true;
          }

          if (found) {
            break;
          }
        }

        // We need the first discharge point. Loop forward
        found = false;
        // Defaults to the cycle's last row, so a cycle without discharge rows still has a valid
        // index. In that case only the point is set; the time, capacity and energy fields are left
        // as they were.
        cycle.DischargeStartPoint = lastLocation;
        for (int p = firstLocation; p <= lastLocation; p++) {
          int stepTypeNum = stepType[p];
          if (stepTypeNum is 2 or 9 or 10) {
            cycle.DischargeStartPoint = p;
            cycle.DischargeStartTime = t[p];
            cycle.DischargeStartCapacity = ah[p];
            cycle.DischargeStartEnergy = wh[p];

            if (this.MyFileType == Enums.UHPCFileType.Valtelin10 && this.NoLastPointVersion && p > 1) {
              cycle.DischargeStartPoint = p;
              cycle.DischargeStartTime = t[p - 1];
              cycle.DischargeStartCapacity = ah[p - 1];
              cycle.DischargeStartEnergy = wh[p - 1];
            }

            found = true;
          }

          if (found) {
            break;
          }
        }

        found = false;
        // Same backward search for the discharge end and trip, also able to reach rows of earlier
        // cycles.
        for (int p = lastLocation; p >= 0; p--) {
          int stepTypeNum = stepType[p];
          if (stepTypeNum is 2 or 9 or 10) {
            cycle.DischargeEndPoint = p;
            cycle.DischargeEndTime = t[p];
            cycle.DischargeEndCapacity = ah[p];
            cycle.DischargeEndEnergy = wh[p];

            int prevP = p > 0 ? p - 1 : p;
            cycle.DischargeTripPoint = prevP;
            cycle.DischargeTripTime = t[prevP];
            cycle.DischargeTripCapacity = ah[prevP];
            cycle.DischargeTripEnergy = wh[prevP];
            found = true;
          }

          if (found) {
            break;
          }
        }

        // True when the first charge row comes after the first discharge row.
        cycle.StartsOnDischarge = cycle.ChargeStartPoint > cycle.DischargeStartPoint ? true : false;
      }

      // Capacities and energies are worked out in list order with the previous cycle passed in;
      // the first cycle gets null.
      prevCycle = null;
      foreach (UHPCCycleSummary cycle in this.CycleList) {
        cycle.CalculateCapacities(prevCycle);
        cycle.CalculateEnergies(prevCycle);
        prevCycle = cycle;
      }
    }

    /// <summary>
    ///   Extracting the cycle data from the newly populated cycle list
    /// </summary>
    public void ExtractSummaryData() {
      // Every summary column is recreated, so repeated calls replace the data instead of
      // appending. Each loop pass below adds exactly one value per column, one for each cycle.
      for (int i = 0; i < 32; i++) {
        this.SumColumns[i] = new((Enums.SumUHPCColumns)i);
      }

      foreach (UHPCCycleSummary cycle in this.CycleList) {
        this.SumColumns[(int)Enums.SumUHPCColumns.CycleNumber].AddData((double)cycle.CycleNumber);
        // Date_and_Time gets the later of the charge and discharge end times, as a number taken
        // from the Time column.
        this.SumColumns[(int)Enums.SumUHPCColumns.Date_and_Time].AddData(Math.Max(cycle.DischargeEndTime, cycle.ChargeEndTime));
        this.SumColumns[(int)Enums.SumUHPCColumns.ChargeCapacity].AddData(cycle.ChargeCapacity);
        this.SumColumns[(int)Enums.SumUHPCColumns.DischargeCapacity].AddData(cycle.DischargeCapacity);
        this.SumColumns[(int)Enums.SumUHPCColumns.ChargeEnergy].AddData(cycle.ChargeEnergy);
        this.SumColumns[(int)Enums.SumUHPCColumns.DischargeEnergy].AddData(cycle.DischargeEnergy);
        this.SumColumns[(int)Enums.SumUHPCColumns.EnergyEfficiency].AddData(cycle.EE);
        this.SumColumns[(int)Enums.SumUHPCColumns.ChargingEfficiency].AddData(cycle.CE);
        // Current_Density gets 1 − CE. CurrentDensityDiv10 divides that by CycleTime and stores 0
        // when CycleTime is not positive.
        this.SumColumns[(int)Enums.SumUHPCColumns.Current_Density].AddData(1 - cycle.CE);
        if (cycle.CycleTime > 0) {
          this.SumColumns[(int)Enums.SumUHPCColumns.CurrentDensityDiv10].AddData((1 - cycle.CE) / cycle.CycleTime);
        }
        else {
          this.SumColumns[(int)Enums.SumUHPCColumns.CurrentDensityDiv10].AddData(0);
        }

        this.SumColumns[(int)Enums.SumUHPCColumns.ChargeEndPoint].AddData(cycle.ChargeEndPointCapacity);
        // Slippage is measured against the second cycle's end point when there are at least two
        // cycles. With a single cycle it is measured against itself, which gives 0.
        if (this.CycleList.Count > 1) {
          this.SumColumns[(int)Enums.SumUHPCColumns.ChargeEndPointSlippage].AddData(cycle.ChargeEndPointCapacity - this.CycleList[1].ChargeEndPointCapacity);
        }
        else {
          this.SumColumns[(int)Enums.SumUHPCColumns.ChargeEndPointSlippage].AddData(cycle.ChargeEndPointCapacity - this.CycleList[0].ChargeEndPointCapacity);
        }

        this.SumColumns[(int)Enums.SumUHPCColumns.ChargingEfficiencySlippage].AddData(cycle.ChargeSlippage);
        this.SumColumns[(int)Enums.SumUHPCColumns.DischargeEndPoint].AddData(cycle.DischargeEndPointCapacity);
        if (this.CycleList.Count > 1) {
          this.SumColumns[(int)Enums.SumUHPCColumns.DischargeEndPointSlippage].AddData(cycle.DischargeEndPointCapacity -
                                                                                       this.CycleList[1].DischargeEndPointCapacity);
        }
        else {
          this.SumColumns[(int)Enums.SumUHPCColumns.DischargeEndPointSlippage].AddData(cycle.DischargeEndPointCapacity -
                                                                                       this.CycleList[0].DischargeEndPointCapacity);
        }

        this.SumColumns[(int)Enums.SumUHPCColumns.DischargingEfficiencySlippage].AddData(cycle.DischargeSlippage);
        this.SumColumns[(int)Enums.SumUHPCColumns.IntraCycleFade].AddData(cycle.IntraCycleFade);
        this.SumColumns[(int)Enums.SumUHPCColumns.DischargeCapacityRetention].AddData(cycle.DischargeCapacityRetention);
        this.SumColumns[(int)Enums.SumUHPCColumns.ChargeFade].AddData(cycle.ChargeFade);
        this.SumColumns[(int)Enums.SumUHPCColumns.DischargeFade].AddData(cycle.DischargeFade);
        this.SumColumns[(int)Enums.SumUHPCColumns.AverageChargeVoltage].AddData(cycle.AverageChargeVoltage);
        this.SumColumns[(int)Enums.SumUHPCColumns.AverageDischargeVoltage].AddData(cycle.AverageDischargeVoltage);
        // VoltageEfficiency is stored as the difference of the two average voltages, not as a
        // ratio.
        this.SumColumns[(int)Enums.SumUHPCColumns.VoltageEfficiency].AddData(cycle.AverageChargeVoltage - cycle.AverageDischargeVoltage);
      }

      // Then the percentages. We have to do this once after the complete list of cycles has been made otherwise we don't know the first element
      // in the lists
      CycleSummaryData percentages = new(this, this.CycleList.Count, 1);
      // The percentage lists replace the column data directly instead of going through AddData.
      this.SumColumns[(int)Enums.SumUHPCColumns.PercentEnergyForCharging].MyDataDouble = percentages.PercentChargeEnergies;
      this.SumColumns[(int)Enums.SumUHPCColumns.PercentEnergyForDischarging].MyDataDouble = percentages.PercentDischargeEnergies;
      this.SumColumns[(int)Enums.SumUHPCColumns.PercentCapacityOnCharging].MyDataDouble = percentages.PercentChargeCapacities;
      this.SumColumns[(int)Enums.SumUHPCColumns.PercentCapacityOnDischarging].MyDataDouble = percentages.PercentDischargeCapacities;
      this.SumColumns[(int)Enums.SumUHPCColumns.PercentChargeEndPoint].MyDataDouble = percentages.PercentChargeEndPoints;
      this.SumColumns[(int)Enums.SumUHPCColumns.PercentDischargeEndPoint].MyDataDouble = percentages.PercentDischargeEndPoints;
      this.SumColumns[(int)Enums.SumUHPCColumns.PercentChargeSlippage].MyDataDouble = percentages.PercentChargeSlippages;
      this.SumColumns[(int)Enums.SumUHPCColumns.PercentDischargeSlippage].MyDataDouble = percentages.PercentDischargeSlippages;
      this.SumColumns[(int)Enums.SumUHPCColumns.PercentCapacityFade].MyDataDouble = percentages.PercentCapacityFades;
    }

    // ReSharper disable once InconsistentNaming
    internal void CalculateAverageVoltages() {
      // Despite their names, vOld and v hold capacities and t and dt hold voltages. Each phase's
      // average is the trapezoid integral of voltage over capacity divided by the capacity span.
      // Example: capacities 0, 1, 2 with voltages 3.0, 3.2, 3.4 give (3.1 + 3.3) / 2 = 3.2.
      double vOld = 0, v = 0, vAvg = 0, t = 0, dt = 0;
      double[] capacityList = this.RawColumns[(int)Enums.RawUHPCColumns.Capacity].DoubleData().ToArray();
      double[] voltageList = this.RawColumns[(int)Enums.RawUHPCColumns.Potential].DoubleData().ToArray();
      for (int i = 0; i <= this.CycleList.Count - 1; i++) {
        UHPCCycleSummary cycle = this.CycleList[i];

        vOld = 0;
        v = 0;
        vAvg = 0;
        t = 0;
        dt = 0;
        // The charge integral runs from the charge start to the charge trip point. Rows where
        // capacity does not change add nothing.
        for (int j = cycle.ChargeStartPoint + 1; j <= cycle.ChargeTripPoint; j++) {
          vOld = capacityList[j - 1];
          v = capacityList[j];
          if (v != vOld) {
            t = voltageList[j - 1];
            dt = voltageList[j];
            vAvg += (t + dt) / 2 * (v - vOld);
          }
        }

        // When the charge points are missing (-1), the span is set to zero and the stored average
        // is left as it was.
        if (cycle.ChargeStartPoint > -1 && cycle.ChargeEndPoint > -1) {
          vOld = capacityList[cycle.ChargeStartPoint];
          v = capacityList[cycle.ChargeTripPoint];
        }
        else {
          vOld = 0;
          v = 0;
        }

        // Math.Abs makes the result positive whichever way the capacity moved.
        if (vOld != v) {
          cycle.AverageChargeVoltage = Math.Abs(vAvg / (v - vOld));
        }

        vOld = 0;
        v = 0;
        vAvg = 0;
        t = 0;
        dt = 0;

        // The same integral over the discharge rows, from the discharge start to the discharge
        // trip point.
        for (int j = cycle.DischargeStartPoint + 1; j <= cycle.DischargeTripPoint; j++) {
          vOld = capacityList[j - 1];
          v = capacityList[j];
          if (v != vOld) {
            t = voltageList[j - 1];
            dt = voltageList[j];
            vAvg += (t + dt) / 2 * (v - vOld);
          }
        }

        if (cycle.DischargeStartPoint > -1 && cycle.DischargeTripPoint > -1) {
          vOld = capacityList[cycle.DischargeStartPoint];
          v = capacityList[cycle.DischargeTripPoint];
        }
        else {
          vOld = 0;
          v = 0;
        }

        // Skipped when the span is zero, for example when discharge start and trip are the same
        // row.
        if (vOld != v) {
          cycle.AverageDischargeVoltage = Math.Abs(vAvg / (v - vOld));
        }
      }
    }
    #endregion

    /// <summary>
    ///   Get the X axis title depending on the file Type
    /// </summary>
    /// <param name="forSummary">
    /// </param>
    /// <param name="xCol">
    /// </param>
    /// <returns>
    /// </returns>
    public static string getXAxisTitle(bool forSummary, Enums.xDetails xCol) {
      // The xDetails value is reused by its number as a CycleSummaryAxisType, so the two enums
      // have to share numbering for summary titles to match. A number that is not defined gives
      // "Unknown Summary Axis".
      if (forSummary) {
        return Enum.IsDefined(typeof(Enums.CycleSummaryAxisType), (int)xCol)
                 ? Enums.GetDescriptionFromEnumValue(
                                                     (Enums.CycleSummaryAxisType)xCol)
                 : "Unknown Summary Axis";
      }

      // For raw plots the title is the description of the xDetails value itself.
      return Enums.GetDescriptionFromEnumValue(xCol);
    }

    /// <summary>
    ///   Get the Y axis title depending on the file Type
    /// </summary>
    /// <param name="forSummary">
    /// </param>
    /// <param name="yCol">
    /// </param>
    /// <returns>
    /// </returns>
    public static string yAxisTitle(bool forSummary, Enums.yDetails yCol) {
      if (forSummary) {
        return Enum.IsDefined(
                              typeof(Enums.CycleSummaryAxisType), (int)yCol) ? Enums.GetDescriptionFromEnumValue(
                                                                                                                 (Enums.CycleSummaryAxisType)yCol)
                 : "Unknown Summary Axis";
      }

      return Enums.GetDescriptionFromEnumValue(yCol);
    }

    /// <summary>
    ///   Detect whether a string is ASCII (UTF8) or not
    /// </summary>
    /// <param name="strParam">
    /// </param>
    /// <returns>
    /// </returns>
    private bool IsASCII(string strParam) {
      // Returns false at the first character with code 128 or above; an empty string counts as
      // ASCII. The date-parse failure path uses it to choose which error message to record.
      foreach (char c in strParam.ToCharArray()) {
        if (c >= 128) {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    ///   Check whether we're working with versions without LastPoint data
    /// </summary>
    /// <param name="versionNumber">
    /// </param>
    /// <returns>
    /// </returns>
    private bool LegacyNoLastPoint(string versionNumber) {
      if (versionNumber.Contains("1.9.1.0")) {
        return true;
      }

      if (versionNumber.Contains("1.9.1.1")) {
        return true;
      }

      if (versionNumber.Contains("1.9.1.2")) {
        return true;
      }

      if (versionNumber.Contains("1.9.1.3")) {
        return true;
      }

      if (versionNumber.Contains("1.9.1.4")) {
        return true;
      }

      if (versionNumber.Contains("1.9.1.5")) {
        return true;
      }

      if (versionNumber.Contains("1.9.1.6")) {
        return true;
      }

      if (versionNumber.Contains("1.9.1.7")) {
        return true;
      }

      if (versionNumber.Contains("1.9.1.8")) {
        return true;
      }

      if (versionNumber.Contains("1.9.1.9")) {
        return true;
      }

      return versionNumber.Contains("1.9.2.0");
    }

    /// <summary>
    ///   Indicate whether we're dealing with a file that needs energy calculations fixing
    /// </summary>
    /// <param name="versionNumber">
    /// </param>
    /// <returns>
    /// </returns>
    private bool LegacyFixEnergyCalculations(string versionNumber) {
      // Also a substring match on the whole header line. A true result switches ReadValtelinFile
      // to the recalculated energy mode.
      if (versionNumber.Contains("2.0.1.6")) {
        return true;
      }

      if (versionNumber.Contains("2.0.1.7")) {
        return true;
      }

      if (versionNumber.Contains("2.0.1.8")) {
        return true;
      }

      return versionNumber.Contains("2.0.1.9");
    }

    /// <summary>
    ///   Create dictionary of column indices from the data columns names
    /// </summary>
    /// <param name="dataColumnIndices"></param>
    /// <param name="columnNamesLine"></param>
    private void BuildDataColumnIndexDictionary(Dictionary<string, int> dataColumnIndices, string columnNamesLine) {
      // Only the exact name "Chamber Temperature" is recorded, with its field position. A second
      // column with that same name would make Dictionary.Add throw.
      string[] columns = columnNamesLine.Split(',');
      for (int i = 0; i < columns.Length; i++) {
        if (columns[i] == "Chamber Temperature") {
          dataColumnIndices.Add("Chamber Temperature", i);
          // The flag is on the shared main window and is never reset here, so once any file has
          // the column it stays true for files loaded later.
          MainWindow.INSTANCE.ContainsChamberTemperature = true;
        }
      }
    }

    /// <summary>
    ///   Read Valtelin files
    /// </summary>
    /// <param name="F">Filename</param>
    /// <param name="SR">Streamreader</param>
    /// <param name="bgw">Background worker</param>
    /// <param name="hasHeader">Whether or not file has a header</param>
    /// <returns>
    /// </returns>
    internal bool ReadValtelinFile(string F, StreamReader SR, BackgroundWorker bgw, bool hasHeader) {
      // Reads rows into the raw columns while keeping both cycle index lists up to date, then
      // rebases capacity to a running total starting at 0. Any exception shows a dialog, logs, and
      // returns false. A cancellation returns false without a message.
      string firstLine = "";
      string[] separator = null;
      double potential = 0, capacity = 0, energy = 0, previousCapacity = 0, deltaV = 0, deltaQ = 0;
      int stepNumber = 0;
      bool WasZeroCurrent = false;
      double energyOffset = 0;
      int previousLoopNumber = -1;
      Queue<(double voltage, double capacity)> LastMinuteCapacityQueue = new();
      string parseErrMsg = string.Empty;
      Dictionary<string, int> dataColumnIndices = new();

      bool VersionCompareResult = false;
      bool FixedEnergyVersion = false;
      Enums.ChargeDischargeCycleState prevCycleState = Enums.ChargeDischargeCycleState.NONE;

      try {
        if (hasHeader) {
          // The header loop stops at the "[Data]" line. A file that ends first makes ReadLine
          // return null, the Contains call throws, and the catch below reports the load as failed.
          while (!firstLine.Contains("[Data]")) {
            if (bgw.CancellationPending) {
              return false;
            }

            firstLine = SR.ReadLine();
            // Commas are stripped before conversion. Example: "Mass (g): 1,234.5" gives 1234.5,
            // parsed with the current culture.
            if (firstLine.Contains("Mass (g)")) {
              separator = firstLine.Split(':');
              this.Mass = Convert.ToDouble(separator[1].Replace(",", ""));
            }

            if (firstLine.Contains("Area (cm2)")) {
              separator = firstLine.Split(':');
              this.MyArea = Convert.ToDouble(separator[1].Replace(",", ""));
            }

            if (firstLine.Contains("Started:")) {
              try {
                int substringIndex = "Started:".Length;
                this.StartTime = DateTime.Parse(firstLine.Substring(substringIndex));
              }
              catch (Exception ex) {
                LogService.WriteToErrorLog(this.GetType().ToString(), nameof(this.ReadValtelinFile), "Start time error " + ex.Message, ex.StackTrace);
              }
            }

            // A version below 2.6.0, a legacy no-last-point version or a legacy energy version all
            // switch to the shared legacy column index table, and the header line is then not used
            // to build one.
            if (string.Equals(this.Version, string.Empty) && firstLine.Contains("Version: ")) {
              firstLine = firstLine.Replace(",", "");
              if (HelperMethods.IsLessThanVersion(firstLine, 2, 6, 0)) {
                FixedEnergyVersion = true;
              }

              this.NoLastPointVersion = this.LegacyNoLastPoint(firstLine);
              VersionCompareResult = this.LegacyFixEnergyCalculations(firstLine);
              if (FixedEnergyVersion || this.NoLastPointVersion || VersionCompareResult) {
                dataColumnIndices = GlobalVariables.legacyColumnIndex;
              }
            }
          }
        }

        // In a headered file this is the line after "[Data]"; in a NoHeader file it is the file's
        // first line. Either way it is treated as the column-name line.
        firstLine = SR.ReadLine();
        if (dataColumnIndices.Count == 0) {
          this.BuildDataColumnIndexDictionary(dataColumnIndices, firstLine);
        }

        // The result is thrown away. A stream longer than int.MaxValue bytes makes int.Parse
        // throw, which the catch turns into a failed load.
        int _ = int.Parse(SR.BaseStream.Length.ToString());

        for (; !SR.EndOfStream;) {
          if (bgw.CancellationPending) {
            return false;
          }

          firstLine = SR.ReadLine();
          // Lines containing "NaN" and blank lines are dropped. A row needs more than nine fields
          // and a non-empty first field without "Date", so repeated header lines are skipped.
          if (!firstLine.Contains("NaN") && !string.Equals(firstLine, "")) {
            separator = firstLine.Split(',');
            separator[0] = separator[0].Replace(",", "");
            // Field layout: 0 date, 1 cycle number, 2 step type, 3 time, 4 step time, 5 current, 6
            // potential, 7 capacity, 8 and 9 temperatures, 10 energy, 13 loop number, 14 progress
            // flag. Field 13 is read for every accepted row, so a row of 10 to 13 fields throws
            // and ends the load.
            if (separator.Count() > 9 && !string.IsNullOrEmpty(separator[0]) && !separator[0].Contains("Date")) {
              int CycleNumber = Convert.ToInt32(separator[1]);
              stepNumber = Convert.ToInt32(separator[2].Replace(",", ""));
              potential = Convert.ToDouble(separator[6].Replace(",", ""));
              capacity = Convert.ToDouble(separator[7].Replace(",", ""));
              int progString = 0;
              int loopNumber = Convert.ToInt32(separator[13].Replace(",", ""));
              if (separator.Count() > 14) {
                progString = Convert.ToInt32(separator[14].Replace(",", ""));
              }

              if (separator.Count() > 10) {
                energy = Convert.ToDouble(separator[10].Replace(",", ""));
              }

              //this is a temporary workaround.
              if (stepNumber is 1) {
                // A step 1 row with negative current is stored as step 2. On the first such row
                // after a row with non-negative current, the last stored step type is also changed
                // to 2. A positive current clears the flag; a zero current leaves it as it is.
                if (Convert.ToDouble(separator[5]) < 0) {
                  stepNumber = 2;
                  if (!WasZeroCurrent) {
                    List<int> oldSteps = this.RawColumns[(int)Enums.RawUHPCColumns.StepType].IntegerData();
                    oldSteps[oldSteps.Count - 1] = 2;
                    WasZeroCurrent = true;
                  }
                }
                else if (Convert.ToDouble(separator[5]) > 0) {
                  WasZeroCurrent = false;
                }
              }

              // With HideResumeDataPoint set, a progress-6 row is not stored at all. The queue is
              // still reset to its values, so the next row's derivatives are measured from it.
              if (ChartSettings.LoadedSettings.HideResumeDataPoint && progString is 6) // hide resume data point
              {
                LastMinuteCapacityQueue.Clear();
                LastMinuteCapacityQueue.Enqueue((potential, capacity));
              }
              else {
                DateTime date;
                try {
                  // DateTime.Parse with the current culture is tried first. A non-ASCII date goes
                  // straight to the default DateTime; otherwise seven fixed formats are tried with
                  // the invariant culture. Only the first failure message is kept, and it is
                  // logged once after the loop.
                  date = DateTime.Parse(separator[0]);
                }
                catch (Exception ex) {
                  if (!this.IsASCII(separator[0])) {
                    if (string.IsNullOrEmpty(parseErrMsg)) {
                      parseErrMsg = "Failed to parse dateTime format for file, non-ASCII date provided:" + separator[0] +
                                    ", Error msg: " + ex.Message + "/r/nStackTrace: " + ex.StackTrace;
                    }

                    date = new();
                  }
                  else if (!DateTime.TryParseExact(
                                                   separator[0], "yyyy-MM-dd HH:mm:ss tt", CultureInfo.InvariantCulture, DateTimeStyles.None,
                                                   out date) && !DateTime.TryParseExact(
                                                                                        separator[0], "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture,
                                                                                        DateTimeStyles.None,
                                                                                        out date) && !DateTime.TryParseExact(
                                                                                                                             separator[0], "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture,
                                                                                                                             DateTimeStyles.None,
                                                                                                                             out date)
                                               && !DateTime.TryParseExact(
                                                                          separator[0], "MM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None,
                                                                          out date)
                                               && !DateTime.TryParseExact(
                                                                          separator[0], "dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None,
                                                                          out date) && !DateTime.TryParseExact(
                                                                                                               separator[0], "MM.dd.yyyy HH:mm:ss",
                                                                                                               CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                                               && !DateTime.TryParseExact(
                                                                          separator[0], "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None,
                                                                          out date)) {
                    if (string.IsNullOrEmpty(parseErrMsg)) {
                      parseErrMsg = "Failed to parse dateTime format for file: " + separator[0] + ", Error msg: " + ex.Message + "/r/nStackTrace: " +
                                    ex.StackTrace;
                    }

                    date = new();
                  }
                }

                // CycleIndex is appended before the cycle bookkeeping, so its DataCount − 1 is
                // this row's index, the one both cycle lists record.
                this.RawColumns[(int)Enums.RawUHPCColumns.DateAndTime].AddData(date);
                this.RawColumns[(int)Enums.RawUHPCColumns.CycleIndex].AddData(CycleNumber);
                Enums.ChargeDischargeCycleState cycleState = this.getCalculatedCycleState(stepNumber, prevCycleState);

                // The carried state skips NONE rows, the same rule TrimData uses when it rebuilds
                // the lists, so both produce the same grouping for the same rows.
                this.AddToCycleLists(cycleState, CycleNumber, this.RawColumns[(int)Enums.RawUHPCColumns.CycleIndex].DataCount - 1);
                this.AddToCycleListsAssisted(cycleState, this.RawColumns[(int)Enums.RawUHPCColumns.CycleIndex].DataCount - 1, prevCycleState);
                if (cycleState != Enums.ChargeDischargeCycleState.NONE) {
                  prevCycleState = cycleState;
                }

                this.RawColumns[(int)Enums.RawUHPCColumns.StepType].AddData(stepNumber);
                this.RawColumns[(int)Enums.RawUHPCColumns.Time].AddData(Convert.ToDouble(separator[3]));
                this.RawColumns[(int)Enums.RawUHPCColumns.StepTime].AddData(Convert.ToDouble(separator[4]));
                this.RawColumns[(int)Enums.RawUHPCColumns.Current].AddData(Convert.ToDouble(separator[5]));
                this.RawColumns[(int)Enums.RawUHPCColumns.Potential].AddData(potential);
                this.RawColumns[(int)Enums.RawUHPCColumns.NextTemp].AddData(Convert.ToDouble(separator[8]));
                this.RawColumns[(int)Enums.RawUHPCColumns.Temperature].AddData(Convert.ToDouble(separator[9]));
                // When the chamber column is missing, -255 is stored so this column stays as long
                // as the others.
                if (MainWindow.INSTANCE.ContainsChamberTemperature && dataColumnIndices.ContainsKey("Chamber Temperature") &&
                    separator.Length > dataColumnIndices["Chamber Temperature"]) {
                  this.RawColumns[(int)Enums.RawUHPCColumns.ChamberTemperature].AddData(Convert.ToDouble(separator[dataColumnIndices["Chamber Temperature"]]));
                }
                else {
                  this.RawColumns[(int)Enums.RawUHPCColumns.ChamberTemperature].AddData(-255d);
                }

                // Rest rows keep the last non-rest capacity in Capacity, while CapacityCross keeps
                // the raw value. Example: a charge row at 1.5 followed by a rest row reading 0
                // stores 1.5 and 0.
                if (stepNumber is 0) {
                  this.RawColumns[(int)Enums.RawUHPCColumns.Capacity].AddData(previousCapacity);
                  this.RawColumns[(int)Enums.RawUHPCColumns.CapacityCross].AddData(capacity);
                }
                else {
                  this.RawColumns[(int)Enums.RawUHPCColumns.Capacity].AddData(capacity);
                  this.RawColumns[(int)Enums.RawUHPCColumns.CapacityCross].AddData(capacity);
                }

                if (VersionCompareResult) {
                  // Energy is rebuilt as the previous row's raw energy plus capacity change times
                  // potential. Example: raw 4.0 before, capacity 1.2 against 1.0, potential 3.7
                  // gives 4.74. Here previousCapacity is the last non-rest capacity.
                  this.RawColumns[(int)Enums.RawUHPCColumns.Energy].AddData(energyOffset + (capacity - previousCapacity) * potential);
                  this.RawColumns[(int)Enums.RawUHPCColumns.EnergyCross].AddData(energyOffset + (capacity - previousCapacity) * potential);
                  energyOffset = energy;
                }
                else if (FixedEnergyVersion) {
                  // Calculate energy offset.  When a resume occured the energy value can sometimes not be able to accurately join the
                  // two joined experiment functions, so the energy is offset from the start of each loop.

                  if (previousLoopNumber != loopNumber) {
                    energyOffset = energy;
                  }

                  // Example: a loop whose first row reads 10.0 and a later row 12.5 stores 0 and
                  // 2.5, so energy restarts from 0 at every new loop number.
                  this.RawColumns[(int)Enums.RawUHPCColumns.Energy].AddData(energy - energyOffset);
                  this.RawColumns[(int)Enums.RawUHPCColumns.EnergyCross].AddData(energy - energyOffset);
                }
                else {
                  this.RawColumns[(int)Enums.RawUHPCColumns.Energy].AddData(energy);
                  this.RawColumns[(int)Enums.RawUHPCColumns.EnergyCross].AddData(energy);
                }

                previousLoopNumber = loopNumber;

                if (progString is 1 or 6) {
                  // 1 is the start of a new experiment; 6 corrupts the dV/dQ, so clear out the last minute queue
                  LastMinuteCapacityQueue.Clear();
                  LastMinuteCapacityQueue.Enqueue((potential, capacity));
                  this.RawColumns[(int)Enums.RawUHPCColumns.dVdu].AddData(double.NaN);
                  this.RawColumns[(int)Enums.RawUHPCColumns.dQdu].AddData(double.NaN);
                }
                else if (progString is 3 || LastMinuteCapacityQueue.Count is 0) {
                  this.RawColumns[(int)Enums.RawUHPCColumns.dVdu].AddData(double.NaN);
                  this.RawColumns[(int)Enums.RawUHPCColumns.dQdu].AddData(double.NaN);
                }
                else {
                  // Approximate the derivatives against the oldest queued point
                  (double voltage, double capacity) qu = LastMinuteCapacityQueue.Dequeue();
                  LastMinuteCapacityQueue.Enqueue((potential, capacity));

                  // The queue holds one point, so this compares with the last stored row. Example:
                  // (3.50 V, 1.00) then (3.52 V, 1.01) give dVdu = 0.02 / 0.01 = 2 and dQdu = 0.01
                  // / 0.02 = 0.5. A zero denominator stores 0.
                  deltaV = potential - qu.voltage;
                  deltaQ = capacity - qu.capacity;
                  if (deltaQ != 0) {
                    this.RawColumns[(int)Enums.RawUHPCColumns.dVdu].AddData(Convert.ToDouble(deltaV / Math.Abs(deltaQ)));
                  }
                  else {
                    this.RawColumns[(int)Enums.RawUHPCColumns.dVdu].AddData(Convert.ToDouble(0d));
                  }

                  if (deltaV != 0) {
                    this.RawColumns[(int)Enums.RawUHPCColumns.dQdu].AddData(Convert.ToDouble(deltaQ / Math.Abs(deltaV)));
                  }
                  else {
                    this.RawColumns[(int)Enums.RawUHPCColumns.dQdu].AddData(Convert.ToDouble(0d));
                  }
                }

                this.RawColumns[(int)Enums.RawUHPCColumns.ContinueOrEndTest].AddData(progString);
                this.RawColumns[(int)Enums.RawUHPCColumns.StepNumber].AddData(loopNumber);

                // Only rows with a step type above zero update the carried capacity, so a rest row
                // never becomes the baseline for the next row.
                if (stepNumber > 0) {
                  previousCapacity = capacity;
                }
              }
            }
          }
        }

        // At most one date error is logged per file, however many rows failed.
        if (!string.IsNullOrEmpty(parseErrMsg)) {
          LogService.WriteToErrorLog(this.GetType().ToString(), nameof(this.ReadValtelinFile), parseErrMsg, string.Empty);
        }

        List<double> times = this.RawColumns[(int)Enums.RawUHPCColumns.Time].DoubleData();
        List<double> currents = this.RawColumns[(int)Enums.RawUHPCColumns.Current].DoubleData();
        List<double> capacities = this.RawColumns[(int)Enums.RawUHPCColumns.Capacity].DoubleData();

        List<double> runningTotalCapacity = new();
        List<int> stepTypes = this.RawColumns[(int)Enums.RawUHPCColumns.StepType].IntegerData();
        runningTotalCapacity.Add(0);
        double sgn = 1;

        // Capacity becomes a running sum of row-to-row changes starting at 0. Example: raw 5.0,
        // 5.2, 5.5 become 0, 0.2, 0.5. Because sgn stays 1 here, the sign step leaves the values
        // as they are.
        for (int i = 1; i <= currents.Count - 1; i++) {
          deltaQ = capacities[i] - capacities[i - 1];

          if (currents[i] > 0 && stepTypes[i] == stepTypes[i - 1]) {
            currents[i] = sgn * currents[i];
            deltaQ = sgn * deltaQ;
          }

          runningTotalCapacity.Add(runningTotalCapacity[i - 1] + deltaQ);
        }

        // Capacities are overwritten through the list DoubleData returned, and TimeDays is Time
        // divided by 24, one entry per row.
        for (int i = 0; i <= times.Count - 1; i++) {
          capacities[i] = runningTotalCapacity[i];
          this.RawColumns[(int)Enums.RawUHPCColumns.TimeDays].AddData(times[i] / 24);
        }

        return true;
      }
      catch (Exception ex) {
        // The error dialog runs synchronously on the UI thread; the exception is logged
        // afterwards, and the method reports failure.
        Application.Current.Dispatcher.Invoke(new Action(() => {
                                                    try {
                                                      TextBlock tx = new() { Text = "Unable to load " + F + ".  Please check the raw data file.", TextWrapping = TextWrapping.Wrap };
                                                      new ModernDialog { Content = tx }.ShowDialog();
                                                    }
                                                    catch (Exception ex2) {
                                                      LogService.WriteToErrorLog(this.GetType().ToString(), nameof(this.ReadValtelinFile) + "2", ex2.Message, ex2.StackTrace);
                                                    }
                                                  }));

        LogService.WriteToErrorLog(this.GetType().ToString(), nameof(this.ReadValtelinFile), ex.Message, ex.StackTrace);
        return false;
      }
    }

    /// <summary>
    /// Add the raw column index to the cycle given by the cycle number in the data file.
    /// </summary>
    /// <param name="cycleState"></param>
    /// <param name="CycleNumber"></param>
    /// <param name="RawColumnIndex"></param>
    private void AddToCycleLists(Enums.ChargeDischargeCycleState cycleState, int CycleNumber, int RawColumnIndex) {
      // The list grows until it has a slot for CycleNumber. A cycle number of 0 or less gives
      // index −1 and throws.
      while (this.UnAssistedCycleColumnIndices.Count() < CycleNumber) {
        this.UnAssistedCycleColumnIndices.Add(new());
      }

      // Row indexes must not repeat in one cycle, since SortedDictionary.Add throws on a duplicate
      // key. Both callers pass indexes that only increase.
      this.UnAssistedCycleColumnIndices[CycleNumber - 1].Add(RawColumnIndex, cycleState);
    }

    /// <summary>
    /// Add the raw column index to the calculated cycles, starting a new cycle whenever the charge/discharge state says so.
    /// </summary>
    /// <param name="cycleState"></param>
    /// <param name="RawColumnIndex"></param>
    /// <param name="prevCycleState"></param>
    private void AddToCycleListsAssisted(Enums.ChargeDischargeCycleState cycleState, int RawColumnIndex, Enums.ChargeDischargeCycleState prevCycleState) {
      // The first row always opens a group, even a rest row, so every later row has a group to
      // join.
      if (this.AssistedCycleColumnIndices.Count == 0 || this.IsStartingNewCycle(cycleState, prevCycleState)) {
        this.AssistedCycleColumnIndices.Add(new());
      }

      this.AssistedCycleColumnIndices.Last().Add(RawColumnIndex, cycleState);
    }

    /// <summary>
    /// File reader for moli files. The header gives the cell ID and the file type, followed by data sections
    /// whose number of points is read from the section header.
    /// </summary>
    /// <param name="SR"></param>
    /// <returns></returns>
    internal bool ReadMoliFile(StreamReader SR) {
      // Parses a space- or tab-separated layout into local step, current, time and potential
      // lists. The StreamReader passed in is disposed when this method returns.
      string A = null;
      double sigma = 0;
      int points = 0;
      string[] vals = null;
      List<int> fixedSteps = new();
      List<double> fixedCurrents = new();
      List<double>[] fixedPotentials = null;
      List<double> fixedTimes = new();
      long I;

      bool VersionFlag = true;
      this.ReferenceCount = 0;

      using (SR) {
        A = SR.ReadLine();
        // A first line ending in "Currents Changed" loses its last 17 characters before the cell
        // ID is cut from the end.
        if (A.Contains("Currents Changed")) {
          // Remove data that says currents changed from the string
          A = A.Substring(0, A.Length - 17);
        }

        // The cell ID is the last seven characters of the first line; a shorter line makes
        // Substring throw.
        this.CellID = A.Substring(A.Length - 7);
        while (!SR.EndOfStream) {
          A = SR.ReadLine();

          // The file type is determined from the first Location line only
          if (!SR.EndOfStream) {
            // Only the first Location line sets the type: "00000000" gives Moli and "Maccor" gives
            // MaccorOld. If neither appears, the type stays what it was.
            if (A.Contains("Location")) {
              if (VersionFlag) {
                if (A.Contains("00000000")) {
                  this.MyFileType = Enums.UHPCFileType.Moli;
                }
                else if (A.Contains("Maccor")) {
                  this.MyFileType = Enums.UHPCFileType.MaccorOld;
                }

                VersionFlag = false;
              }
            }

            // Any line that is a constant-current description or has no "Points=" is passed over.
            // A section header gives its point count from its last seven characters, and the line
            // after it is read and discarded.
            if (A.Contains("Valtype=current Constval=") || !A.Contains(@"Points=")) {
              continue;
            }

            points = int.Parse(A.Substring(A.Length - 7));
            A = SR.ReadLine();
          }

          // Up to the last section's point count of data lines are read. At the end of the stream
          // the loop stops early.
          for (I = 1; I <= points; I++) {
            if (SR.EndOfStream) {
              break;
            }

            // Moli rows: field 0 step, field 1 current, fields from 2 on potentials. Every time
            // entry is sigma, which stays 0. The potential lists are sized from the first row that
            // has more than two fields.
            if (this.MyFileType == Enums.UHPCFileType.Moli) {
              vals = string.Join(" ", SR.ReadLine().Split(' ')).Split(' ');
              fixedSteps.Add(Convert.ToInt32(vals[0]));
              fixedCurrents.Add(Convert.ToDouble(vals[1]));
              fixedTimes.Add(sigma);

              if (vals.Count() <= 2) {
                continue;
              }

              // Rows with only step and current skip the potential lists, so those lists can end
              // up shorter than the step list.
              if (fixedPotentials == null) {
                fixedPotentials = new List<double>[vals.Count()];
                for (int k = 0; k <= fixedPotentials.Count() - 1; k++) {
                  fixedPotentials[k] = new();
                }
              }

              for (int t = 2; t <= vals.Count() - 1; t++) {
                fixedPotentials[t].Add(Convert.ToDouble(vals[t]));
              }
            }
            else if (this.MyFileType == Enums.UHPCFileType.MaccorOld) {
              // MaccorOld rows are tab-separated: step, time, current.
              vals = SR.ReadLine().Split('\t');
              fixedSteps.Add(Convert.ToInt32(vals[0]));
              fixedTimes.Add(Convert.ToDouble(vals[1]));
              fixedCurrents.Add(Convert.ToDouble(vals[2]));
            }
          }
        }

        // Returns true whenever parsing finishes; a parse exception is not caught here and passes
        // up to the caller.
        return true;
      }
    }

    /// <summary>
    /// Get the scale factor that converts capacities in Ah to the requested capacity units, using the mass or area of the
    /// cell where the units require it.
    /// </summary>
    /// <param name="CapacityUnits"></param>
    /// <returns></returns>
    public double GetCapacityScaleFactor(string CapacityUnits) {
      // The unit string has to match exactly, parentheses included. Example: "(mAh/g)" with Mass
      // 0.02 gives 1000 / 0.02 = 50,000, and with the default Mass of 1000 it gives 1.
      switch (CapacityUnits) {
        case @"(Ah)":
          return 1;
        case @"(mAh)":
          return 1000;

        case @"(Ah/g)":
          // With a zero mass or area, the error is logged and the factor without the division is
          // returned: 1 for Ah-based units, 1000 for mAh-based ones.
          if (this.Mass is 0) {
            LogService.WriteToErrorLog(
                                       this.GetType().ToString(), "CapacityScaleFactor", "Mass cannot be 0",
                                       @"Mass is 0, defaulting to 1 for file: " + this.getFileName());
            return 1;
          }

          return 1 / this.Mass;

        case @"(mAh/g)":
          if (this.Mass is 0) {
            LogService.WriteToErrorLog(
                                       this.GetType().ToString(), "CapacityScaleFactor", "Mass cannot be 0",
                                       @"Mass is 0, defaulting to 1 for file: " + this.getFileName());
            return 1000;
          }

          return 1000 / this.Mass;

        case @"(Ah/cm2)":
          if (this.MyArea is 0) {
            LogService.WriteToErrorLog(
                                       this.GetType().ToString(), "CapacityScaleFactor", "Area cannot be 0",
                                       @"Area is 0, defaulting to 1 for file: " + this.getFileName());
            return 1;
          }

          return 1 / this.MyArea;

        case @"(mAh/cm2)":
          if (this.MyArea is 0) {
            LogService.WriteToErrorLog(
                                       this.GetType().ToString(), "CapacityScaleFactor", "Area cannot be 0",
                                       @"Area is 0, defaulting to 1 for file: " + this.getFileName());
            return 1000;
          }

          return 1000 / this.MyArea;
        // An unknown unit string is logged and leaves capacities unscaled.
        default:
          LogService.WriteToErrorLog(
                                     this.GetType().ToString(), "CapacityScaleFactor",
                                     "Mismatched Units for Capacity scale factor, defaulting to 1 scale factor",
                                     CapacityUnits + @" type not found, please contact VALTELIN for support.");
          return 1;
      }
    }

    /// <summary>
    /// Drag-and-drop display state; it notifies only on change, and its backing field is declared
    /// at the end of the class.
    /// </summary>
    public bool IsDropTargetAbove {
      get => this._isDropTargetAbove;
      set {
        if (this._isDropTargetAbove == value) {
          return;
        }

        this._isDropTargetAbove = value;
        this.NotifyPropertyChanged();
      }
    }

    private bool _isBeingDraggedOver;

    /// <summary>
    /// Drag-and-drop display state; like IsDropTargetAbove, it raises PropertyChanged only when the
    /// value actually changes.
    /// </summary>
    public bool IsBeingDraggedOver {
      get => this._isBeingDraggedOver;
      set {
        if (this._isBeingDraggedOver != value) {
          this._isBeingDraggedOver = value;
          this.NotifyPropertyChanged();
        }
      }
    }


    private bool _isDropTargetAbove;
  }
}
