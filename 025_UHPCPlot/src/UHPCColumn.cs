/*
 * Holds one column of test data, either a summary column or a raw column, and keeps its values in
 * one of three typed lists. A constructor maps the column kind to a data type; for summary columns
 * it also sets a header text. The AddData overloads append a value only when its type matches the
 * column's type and log an error otherwise. DataCount, the list accessors and DoubleDataZeroed
 * then read from the list that matches that type. The type never changes after construction, so a
 * column is built first, then filled, then read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UHPC_Plot.Services;


namespace UHPC_Plot
{
    public class UHPCColumn
    {
        /// <summary>
        /// Set only by the summary-column constructor; a raw column, or a summary column that falls
        /// to the default case, keeps a null header.
        /// </summary>
        internal string Header;

        /// <summary>
        /// Decides which list AddData writes to and which list DataCount counts; if a constructor
        /// reaches its default case this keeps the enum's zero value.
        /// </summary>
        private Enums.ColumnDataType columnDataType;

        /// <summary>
        /// All three lists exist for every column, but only the one matching columnDataType is ever
        /// filled by AddData; the other two stay empty.
        /// </summary>
        public List<DateTime> MyDataDate = new List<DateTime>();
        public List<double> MyDataDouble = new List<double>();
        public List<int> MyDataInteger = new List<int>();

        /// <summary>
        /// Every listed summary kind is stored as DOUBLE, and the header repeats the enum member's
        /// name except for DeltaV. An unlisted kind only writes an error log and still returns an
        /// object, with a null Header and the zero-value type.
        /// </summary>
        internal UHPCColumn(Enums.SumUHPCColumns sumUHPCColumnType)
        {
            switch (sumUHPCColumnType)
            {
                case Enums.SumUHPCColumns.Cycles:
                    Header = "Cycles";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.Times:
                    Header = "Times";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.Qcs:
                    Header = "Qcs";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.Qds:
                    Header = "Qds";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.CEs:
                    Header = "CEs";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.CIEs:
                    Header = "CIEs";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.CIEhrs:
                    Header = "CIEhrs";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.CEndPts:
                    Header = "CEndPts";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.CSlips:
                    Header = "CSlips";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.CEndPtsZeroed:
                    Header = "CEndPtsZeroed";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.DEndPts:
                    Header = "DEndPts";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.DSlips:
                    Header = "DSlips";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.DEndPtsZeroed:
                    Header = "DEndPtsZeroed";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.IntraCycleFades:
                    Header = "IntraCycleFades";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.DischargeCapacityRetention:
                    Header = "DischargeCapacityRetention";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.ChargeFades:
                    Header = "ChargeFades";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.DischargeFades:
                    Header = "DischargeFades";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.VavgChg:
                    Header = "VavgChg";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.VavgDis:
                    Header = "VavgDis";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                // The header is the symbol "ΔV", not the member name, so any lookup of this column
                // by header text must use that symbol.
                case Enums.SumUHPCColumns.DeltaV:
                    Header = "ΔV";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.EEs:
                    Header = "EEs";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.Ecs:
                    Header = "Ecs";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.Eds:
                    Header = "Eds";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.ECP:
                    Header = "ECP";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.EDP:
                    Header = "EDP";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.CDP:
                    Header = "CDP";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.CECP:
                    Header = "CECP";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.DECP:
                    Header = "DECP";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.CSP:
                    Header = "CSP";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.DSP:
                    Header = "DSP";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.CCP:
                    Header = "CCP";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.SumUHPCColumns.CFP:
                    Header = "CFP";
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                default:
                    // Logging does not stop construction, so callers get a column whose AddData
                    // calls may all be rejected.
                    LogService.WriteToErrorLog(Enums.GetDescriptionFromEnumValue(sumUHPCColumnType), "UHPCColumn", "Invalid SumUHPCColumns", "Invalid SumUHPCColumns");
                    break;
            }
        }

        /// <summary>
        /// Raw columns get no Header. Dates maps to DATE, while Cycles, Steps, StepNumber and
        /// StepPosition map to INTEGER, and every other listed kind maps to DOUBLE. Unlisted kinds
        /// are logged in the same way as in the summary constructor.
        /// </summary>
        internal UHPCColumn(Enums.RawUHPCColumns rawUHPCColumnType)
        {
            switch (rawUHPCColumnType)
            {
                case Enums.RawUHPCColumns.Dates:
                    columnDataType = Enums.ColumnDataType.DATE;
                    break;
                case Enums.RawUHPCColumns.Cycles:
                    columnDataType = Enums.ColumnDataType.INTEGER;
                    break;
                case Enums.RawUHPCColumns.Steps:
                    columnDataType = Enums.ColumnDataType.INTEGER;
                    break;
                // DateTimes is a DOUBLE column, unlike Dates, so its values must be added through
                // AddData(double); a DateTime passed in would be rejected and logged.
                case Enums.RawUHPCColumns.DateTimes:
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.RawUHPCColumns.RunTimes:
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.RawUHPCColumns.StepTimes:
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.RawUHPCColumns.Currents:
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.RawUHPCColumns.Voltages:
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.RawUHPCColumns.Capacities:
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.RawUHPCColumns.CrossCapacities:
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.RawUHPCColumns.CrossEnergies:
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.RawUHPCColumns.dVdQs:
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.RawUHPCColumns.dQdVs:
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.RawUHPCColumns.Temperatures:
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.RawUHPCColumns.LocalTemperatures:
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.RawUHPCColumns.ChamberTemperatures:
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.RawUHPCColumns.Energies:
                    columnDataType = Enums.ColumnDataType.DOUBLE;
                    break;
                case Enums.RawUHPCColumns.StepNumber:
                    columnDataType = Enums.ColumnDataType.INTEGER;
                    break;
                case Enums.RawUHPCColumns.StepPosition:
                    columnDataType = Enums.ColumnDataType.INTEGER;
                    break;
                default:
                    LogService.WriteToErrorLog(Enums.GetDescriptionFromEnumValue(rawUHPCColumnType), "UHPCColumn", "Invalid RawUHPCColumns", "Invalid RawUHPCColumns");
                    break;
            }
        }

        /// <summary>
        /// Only a DATE column accepts this value. For any other column the value is dropped after
        /// logging, so that column ends up shorter than the columns that did accept their values.
        /// </summary>
        internal void AddData(DateTime NewData)
        {
            if (columnDataType == Enums.ColumnDataType.DATE)
            {
                MyDataDate.Add(NewData);
            }
            else
            {
                LogService.WriteToErrorLog("UHPCColumn", "AddData", "Invalid data type DATE", "Invalid data type");
            }
        }

        /// <summary>
        /// Only a DOUBLE column accepts this value. For an INTEGER column the int overload is
        /// chosen for int arguments, so an int meant for a DOUBLE column must be passed as a double
        /// to be stored.
        /// </summary>
        internal void AddData(double NewData)
        {
            if (columnDataType == Enums.ColumnDataType.DOUBLE)
            {
                MyDataDouble.Add(NewData);
            }
            else
            {
                LogService.WriteToErrorLog("UHPCColumn", "AddData", "Invalid data type DOUBLE", "Invalid data type");
            }
        }

        /// <summary>
        /// Only an INTEGER column accepts this value. Any mismatch is logged and skipped rather
        /// than converted to the column's own type.
        /// </summary>
        internal void AddData(int NewData)
        {
            if (columnDataType == Enums.ColumnDataType.INTEGER)
            {
                MyDataInteger.Add(NewData);
            }
            else
            {
                LogService.WriteToErrorLog("UHPCColumn", "AddData", "Invalid data type INT", "Invalid data type");
            }
        }

        /// <summary>
        /// Counts only the list matching the column's type, so for a DOUBLE column holding 5 values
        /// this returns 5, even if values of other types were offered and rejected. A type that is
        /// none of the three gives 0.
        /// </summary>
        internal int DataCount
        {
            get
            {
                // The other two lists are empty here anyway, so reading from the wrong one would
                // give 0 rather than an error.
                switch (columnDataType)
                {
                    case Enums.ColumnDataType.DATE:
                        return MyDataDate.Count;
                    case Enums.ColumnDataType.DOUBLE:
                        return MyDataDouble.Count;
                    case Enums.ColumnDataType.INTEGER:
                        return MyDataInteger.Count;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Returns the column's own list, not a copy, so changes made by the caller show up in the
        /// column and in DataCount.
        /// </summary>
        internal List<DateTime> DateData()
        {
            return MyDataDate;
        }

        /// <summary>
        /// Same shared list as the public MyDataDouble field; the zeroed view below reads from it
        /// at the time it is called.
        /// </summary>
        internal List<double> DoubleData()
        {
            return MyDataDouble;
        }

        /// <summary>
        /// Same shared list as the public MyDataInteger field, filled only for INTEGER columns.
        /// </summary>
        internal List<int> IntegerData()
        {
            return MyDataInteger;
        }

        /// <summary>
        /// Builds a new list on every read by shifting all double values down by the smallest one,
        /// so the minimum becomes 0 and all others are non-negative. For example, [3.0, 1.5, 2.0]
        /// has a minimum of 1.5 and gives [1.5, 0, 0.5]. Integer and date data are not used here.
        /// </summary>
        internal List<double> DoubleDataZeroed
        {
            get
            {
                List<double> tempData = new List<double>();

                // Despite its name this is the minimum, not the first value. Enumerable.Min throws
                // InvalidOperationException on an empty list, so this property must not be read on
                // a DOUBLE column with no data, or on any non-DOUBLE column.
                double InitialVal = Enumerable.Min(MyDataDouble);

                // Walks the list from the first item to the last, so the result has the same
                // length and order as MyDataDouble.
                for (int ii = 0; ii <= MyDataDouble.Count - 1; ii++)
                {
                    tempData.Add(MyDataDouble[ii] - InitialVal);
                }

                return tempData;
            }
        }
    }
}
