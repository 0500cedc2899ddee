using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UHPC_Plot.UHPC_File
{
    /// <summary>
    /// Joins Valtelin data files into one, for the Merge command. The header of the first file is
    /// kept; the data rows of each later file follow, with its time, cycle number and capacity
    /// shifted to carry on from the end of the file before when MergeControl asks for it.
    /// </summary>
    internal static class UHPCFileMerger
    {
        private const int CycleField = 1;
        private const int TimeField = 3;
        private const int CapacityField = 7;

        internal static void Merge(IList<string> fileNames, string targetFileName, bool modifyTime, bool modifyCycle, bool modifyCapacity)
        {
            double timeOffset = 0, capacityOffset = 0;
            int cycleOffset = 0;
            using (var writer = new StreamWriter(targetFileName, false))
            {
                for (int f = 0; f < fileNames.Count; f++)
                {
                    double lastTime = 0, lastCapacity = 0;
                    int lastCycle = 0;
                    string[] lines = File.ReadAllLines(fileNames[f]);
                    int firstDataLine = FirstDataLine(lines);
                    for (int i = 0; i < lines.Length; i++)
                    {
                        if (i < firstDataLine)
                        {
                            // The header and column names come from the first file only.
                            if (f == 0)
                                writer.WriteLine(lines[i]);
                            continue;
                        }

                        string[] fields = lines[i].Split(',');
                        if (fields.Length <= CapacityField || !int.TryParse(fields[CycleField], out int cycle)
                            || !double.TryParse(fields[TimeField], NumberStyles.Float, CultureInfo.InvariantCulture, out double time)
                            || !double.TryParse(fields[CapacityField], NumberStyles.Float, CultureInfo.InvariantCulture, out double capacity))
                        {
                            writer.WriteLine(lines[i]);
                            continue;
                        }

                        fields[CycleField] = (cycle + cycleOffset).ToString(CultureInfo.InvariantCulture);
                        fields[TimeField] = (time + timeOffset).ToString("R", CultureInfo.InvariantCulture);
                        fields[CapacityField] = (capacity + capacityOffset).ToString("R", CultureInfo.InvariantCulture);
                        writer.WriteLine(string.Join(",", fields));
                        lastCycle = cycle + cycleOffset;
                        lastTime = time + timeOffset;
                        lastCapacity = capacity + capacityOffset;
                    }

                    if (modifyTime)
                        timeOffset = lastTime;
                    if (modifyCycle)
                        cycleOffset = lastCycle;
                    if (modifyCapacity)
                        capacityOffset = lastCapacity;
                }
            }
        }

        /// <summary>
        /// The first row after "[Data]" and the column names; without a "[Data]" line, the row
        /// after the column names on the first line.
        /// </summary>
        private static int FirstDataLine(string[] lines)
        {
            int dataMarker = Array.FindIndex(lines, line => line.Contains("[Data]"));
            return dataMarker < 0 ? 1 : dataMarker + 2;
        }
    }
}
