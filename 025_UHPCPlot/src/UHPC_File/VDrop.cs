/*
 * Holds paired time and voltage samples and derives the set voltage (the first sample) and voltage
 * drops from an early sample down to the last one.
 */
using System;
using System.Collections.Generic;

namespace UHPC_Plot.UHPC_File
{
    public class VDrop
    {
        internal double TheTime(int pt)
        {
            if (pt < Times.Count)
                return Times[pt] - Times[0]; // time relative to the first time
            return -1.0;
        }
        internal double TheVolt(int pt)
        {
            return Voltages[pt];
        }
        internal double VSet() { return Voltages[0]; }
        internal double VDropSet()
        {
            return (Voltages[0] - Voltages[Voltages.Count - 1]);
        }
        internal double VDropActual()
        {
            // A gap of more than one unit between the first two times selects the second sample as
            // the start, otherwise the third; for example, voltages 10, 9, 8, 6 give 3 or 2.
            if (Times.Count > 1 && Times[1] - Times[0] > 1.0) return (Voltages[1] - Voltages[Voltages.Count - 1]);
            if (Voltages.Count > 2) return (Voltages[2] - Voltages[Voltages.Count - 1]); // data is in 1ms, not 1 s intervals
            return 0.0;
        }
        internal List<double> Times = new List<double>();
        internal List<double> Voltages = new List<double>();
    }

}
