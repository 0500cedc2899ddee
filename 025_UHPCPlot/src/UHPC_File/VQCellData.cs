/*
 * Builds per-point voltage and capacity series from a UHPCFile for plotting. It fills one cycle
 * number per point from the file's cycle index lists, then reads voltage, capacity and runtimes
 * from raw columns and scales capacity. It then derives dVdQ and dQdV by differences between each
 * pair of neighbouring points.
 */
using System;
using System.Collections.Generic;

namespace UHPC_Plot.UHPC_File
{
    public class VQCellData
    {
        public int maxIndex;

        public List<double> CycleNumber = new List<double>();

        public List<double> V = new List<double>();

        public List<double> Q = new List<double>();

        public List<double> dVdQ = new List<double>();

        public List<double> dQdV = new List<double>();

        public List<double> Runtimes = new List<double>();

        public VQCellData(UHPCFile file, double scaleFactor)
        {
            double _deltaQ = 0;
            double _deltaV = 0;
            List<double> _capacities;

            // One cycle number entry for every point in each cycle
            for (int cycle = 1; cycle <= file.CycleColumnIndices.Count; cycle++)
            {
                int pointsInCycle = file.CycleColumnIndices[cycle - 1].Count;
                for (int point = 0; point < pointsInCycle; point++)
                {
                    CycleNumber.Add(cycle);
                }
            }

            _capacities = file.RawColumns[8].DoubleData();
            V = file.RawColumns[7].DoubleData();
            Runtimes = file.RawColumns[4].DoubleData();

            maxIndex = Runtimes.Count - 1;

            // With no runtimes the derivative lists stay empty, though CycleNumber may already
            // hold entries.
            if (maxIndex < 0)
            {
                return;
            }

            // The first point has no predecessor, so both derivatives start at 0 and keep every
            // list aligned by index.
            Q.Add(_capacities[0] * scaleFactor);
            dVdQ.Add(0);
            dQdV.Add(0);

            // Capacity and voltage lists must hold at least as many entries as Runtimes.
            for (int i = 1; i <= maxIndex; i++)
            {
                Q.Add(_capacities[i] * scaleFactor);

                _deltaQ = Q[i] - Q[i - 1];
                // Only the capacity step keeps its sign, so both derivatives take the sign of dQ.
                // For example, Q going from 10 to 12 and V from 3.0 to 3.1 gives dVdQ 0.05 and
                // dQdV 20. A zero step gives 0 instead of dividing by zero.
                _deltaV = Math.Abs(V[i] - V[i - 1]);

                dVdQ.Add(_deltaQ != 0 ? _deltaV / _deltaQ : 0);
                dQdV.Add(_deltaV != 0 ? _deltaQ / _deltaV : 0);
            }
        }
    }
}
