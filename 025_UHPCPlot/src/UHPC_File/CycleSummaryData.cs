using System;
using System.Collections.Generic;

namespace UHPC_Plot.UHPC_File
{
    /// <summary>
    /// The cycle summary values of a file as percentages of a reference cycle's values. They can
    /// only be worked out once every cycle is known. A reference value of 0 gives 0, as a zero
    /// denominator does for the coulombic efficiency.
    /// </summary>
    internal class CycleSummaryData
    {
        internal List<double> PercentChargeEnergies = new List<double>();
        internal List<double> PercentDischargeEnergies = new List<double>();
        internal List<double> PercentChargeCapacities = new List<double>();
        internal List<double> PercentDischargeCapacities = new List<double>();
        internal List<double> PercentChargeEndPoints = new List<double>();
        internal List<double> PercentDischargeEndPoints = new List<double>();
        internal List<double> PercentChargeSlippages = new List<double>();
        internal List<double> PercentDischargeSlippages = new List<double>();

        /// <summary>
        /// The discharge capacity lost since the reference cycle, in percent of its discharge
        /// capacity.
        /// </summary>
        internal List<double> PercentCapacityFades = new List<double>();

        /// <param name="file">The file whose CycleList is summarised</param>
        /// <param name="cycleCount">How many cycles, from the first, get percentages</param>
        /// <param name="referenceCycle">The reference cycle, counted from 1</param>
        internal CycleSummaryData(UHPCFile file, int cycleCount, int referenceCycle)
        {
            if (cycleCount == 0 || file.CycleList.Count < referenceCycle)
            {
                return;
            }

            UHPCCycleSummary reference = file.CycleList[referenceCycle - 1];
            for (int i = 0; i < Math.Min(cycleCount, file.CycleList.Count); i++)
            {
                UHPCCycleSummary cycle = file.CycleList[i];
                PercentChargeEnergies.Add(Percent(cycle.ChargeEnergy, reference.ChargeEnergy));
                PercentDischargeEnergies.Add(Percent(cycle.DischargeEnergy, reference.DischargeEnergy));
                PercentChargeCapacities.Add(Percent(cycle.ChargeCapacity, reference.ChargeCapacity));
                PercentDischargeCapacities.Add(Percent(cycle.DischargeCapacity, reference.DischargeCapacity));
                PercentChargeEndPoints.Add(Percent(cycle.ChargeEndPointCapacity, reference.ChargeEndPointCapacity));
                PercentDischargeEndPoints.Add(Percent(cycle.DischargeEndPointCapacity, reference.DischargeEndPointCapacity));
                PercentChargeSlippages.Add(Percent(cycle.ChargeSlippage, reference.ChargeCapacity));
                PercentDischargeSlippages.Add(Percent(cycle.DischargeSlippage, reference.DischargeCapacity));
                PercentCapacityFades.Add(Percent(reference.DischargeCapacity - cycle.DischargeCapacity, reference.DischargeCapacity));
            }
        }

        private static double Percent(double value, double reference)
        {
            return reference == 0 ? 0 : value / reference * 100;
        }
    }
}
