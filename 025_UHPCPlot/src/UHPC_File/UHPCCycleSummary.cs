using System;
using UHPC_Plot.Model;

namespace UHPC_Plot.UHPC_File
{
    public class UHPCCycleSummary
    {
        #region Internal Values

        #region Charge Measured Values

        /// <summary>
        /// This is set outside this file and not used within it.
        /// </summary>
        internal int MyFirstPoint;

        internal int MyLastPoint;

        /// <summary>
        /// File Index (base 1) of charge start point. This is the first
        /// point where current exceeds zero, minus 1.
        /// </summary>
        internal int ChargeStartPoint;

        /// <summary>
        /// File Index (base 1) of charge trip point. This is last point where
        /// current Exceeds limits beyond charge direction
        /// </summary>
        internal int ChargeTripPoint;

        /// <summary>
        /// File Index (base 1) of charge end point. This is last point before
        /// current goes to zero
        /// </summary>
        internal int ChargeEndPoint;

        /// <summary>
        /// Capacity (mAh) at start of charge
        /// </summary>
        internal double ChargeStartCapacity;

        /// <summary>
        /// Capacity (mAh) at trip point of charge
        /// </summary>
        internal double ChargeTripCapacity;

        /// <summary>
        /// Capacity (mAh) at end of charge before current goes to zero
        /// </summary>
        internal double ChargeEndCapacity;

        /// <summary>
        /// Time (hours) at start of charge
        /// </summary>
        internal double ChargeStartTime;

        /// <summary>
        /// Time (hours) at trip point of charge
        /// </summary>
        internal double ChargeTripTime;

        /// <summary>
        /// Time (hours) at end of charge before current goes to zero
        /// </summary>
        internal double ChargeEndTime;

        internal double ChargeStartEnergy;

        internal double ChargeTripEnergy;


        internal double DischargeStartEnergy;

        internal double ChargeEndEnergy;


        internal double DischargeEndEnergy;
        internal double DischargeTripEnergy;

        #endregion

        #region Discharge Measured Values

        /// <summary>
        /// File Index (base 1) of start of discharge. This is first
        /// point where current goes below zero, minus 1.
        /// </summary>
        internal int DischargeStartPoint;

        /// <summary>
        /// File Index (base 1) of discharge trip point. If cell requires a rest
        /// period prior to charging this is the first point that current hits
        /// zero, otherwise this is the last point that current exceeds limits
        /// beyond discharge direction.
        /// </summary>
        internal int DischargeTripPoint;

        /// <summary>
        /// File Index (base 1) of discharge end point. If cell requires a rest period
        /// prior to charging this is the last point that current exceeds limits
        /// beyond discharge direction
        /// </summary>
        internal int DischargeEndPoint;

        /// <summary>
        /// Capacity (mAh) at start of discharge
        /// </summary>
        internal double DischargeStartCapacity;

        /// <summary>
        /// Capacity (mAh) at trip point of discharge
        /// </summary>
        internal double DischargeTripCapacity;

        /// <summary>
        /// Capacity (mAh) at end of discharge before current goes to zero
        /// </summary>
        internal double DischargeEndCapacity;

        /// <summary>
        /// Time (hours) at start of discharge
        /// </summary>
        internal double DischargeStartTime;

        /// <summary>
        /// Time (hours) at trip point of discharge
        /// </summary>
        internal double DischargeTripTime;

        /// <summary>
        /// Time (hours) at end of discharge before current goes to zero
        /// </summary>
        internal double DischargeEndTime;

        #endregion

        #region Base Calculation values

        /// <summary>
        /// True if first part of cycle was a discharge, false otherwise.
        /// </summary>
        internal bool StartsOnDischarge;

        /// <summary>
        /// Absolute Value of capacity post charge trip
        /// </summary>
        internal double ChargeOver;

        /// <summary>
        /// Absolute value of discharge post trip
        /// </summary>
        internal double DischargeOver;

        /// <summary>
        /// Capacity (absolute) delivered during charge
        /// </summary>
        internal double ChargeCapacity;

        /// <summary>
        /// Capacity (absolute) delivered during discharge
        /// </summary>
        internal double DischargeCapacity;

        /// <summary>
        /// Columbic Efficiency on Cycle
        /// </summary>
        internal double CE;

        internal double ChargeOverE;
        internal double DischargeOverE;

        internal double ChargeEnergy;

        internal double DischargeEnergy;

        /// <summary>
        /// Energy Efficiency of Cycle
        /// </summary>
        internal double EE;

        /// <summary>
        /// Capacity shift due to not returning with discharge, Charge portion
        /// </summary>
        internal double ChargeSlippage = 0;

        /// <summary>
        /// Capacity shift due to not returning with charge, Discharge portion
        /// </summary>
        internal double DischargeSlippage = 0;

        /// <summary>
        /// Intracycle Capacity Fade
        /// </summary>
        internal double IntraCycleFade;

        /// <summary>
        /// Charge capacity lost since the previous cycle
        /// </summary>
        internal double ChargeFade;

        /// <summary>
        /// Discharge capacity lost since the previous cycle
        /// </summary>
        internal double DischargeFade;

        /// <summary>
        /// Average Charge Voltage
        /// </summary>
        internal double AverageChargeVoltage;

        /// <summary>
        /// Average Discharge Voltage
        /// </summary>
        internal double AverageDischargeVoltage;

        /// <summary>
        /// Capacity where charge ended (only used at calculation)
        /// </summary>
        internal double ChargeEndPointCapacity;

        /// <summary>
        /// Capacity where discharge ended (only used at calculation)
        /// </summary>
        internal double DischargeEndPointCapacity;
        #endregion

        /// <summary>
        /// File Index (base 1) Cycle Number;
        /// </summary>
        internal int CycleNumber;

        /// <summary>
        /// Time (hours) at cycle start. Cycle can start with either charge
        /// or discharge.
        /// </summary>
        internal double CycleStartTime;

        /// <summary>
        /// Time (hours) at cycle end.
        /// </summary>
        internal double CycleEndTime;

        /// <summary>
        /// This is in hours, because both of its ends are in hours.
        /// </summary>
        internal double CycleTime
        {
            get
            {
                return CycleEndTime - CycleStartTime;
            }
        }

        /// <summary>
        /// The point indices are subtracted directly, so the count excludes one end point.
        /// </summary>
        internal int DischargeCount
        {
            get
            {
                return DischargeEndPoint - DischargeStartPoint;
            }
        }

        internal int ChargeCount
        {
            get
            {
                return ChargeEndPoint - ChargeStartPoint;
            }
        }

        internal double DischargeCapacityRetention;

        #endregion

        /// <summary>
        /// The energy is split the same way as the capacity. The trip-to-end overshoot of the
        /// previous cycle is taken off the first half, and this cycle's own overshoot is taken off
        /// the second half.
        /// </summary>
        internal void CalculateEnergies(UHPCCycleSummary LastCycle)
        {
            // These must be set before the helper runs, because the second half subtracts this
            // cycle's own overshoot.
            ChargeOverE = Math.Abs(ChargeEndEnergy - ChargeTripEnergy);
            DischargeOverE = Math.Abs(DischargeEndEnergy - DischargeTripEnergy);

            if (StartsOnDischarge)
            {
                CalculateEnergiesDischargeCharge(ref LastCycle);
            }
            else
            {
                CalculateEnergiesChargeDischarge(ref LastCycle);
            }

            // A charge energy of zero gives an EE of 0 rather than infinity or NaN.
            if (ChargeEnergy != 0)
            {
                EE = DischargeEnergy / ChargeEnergy;
            }
            else
            {
                EE = 0;
            }
        }

        #region Energy calculation Methods

        /// <summary>
        /// Unlike the capacity path, there is no zero-span guard here, so an empty half can end up
        /// with a negative energy.
        /// </summary>
        private void CalculateEnergiesDischargeCharge(ref UHPCCycleSummary LastCycle)
        {
            double _lastChargeOver = 0;
            double _dischargeEnergyReturned = 0;
            double _chargeEnergyReturned = 0;

            if (LastCycle != null)
            {
                _lastChargeOver = LastCycle.ChargeOverE;
            }

            _dischargeEnergyReturned = Math.Abs(DischargeTripEnergy - DischargeStartEnergy) - _lastChargeOver;
            DischargeEnergy = _dischargeEnergyReturned;
            _chargeEnergyReturned = Math.Abs(ChargeTripEnergy - ChargeStartEnergy) - DischargeOverE;
            ChargeEnergy = _chargeEnergyReturned;
        }

        private void CalculateEnergiesChargeDischarge(ref UHPCCycleSummary LastCycle)
        {
            double _lastDischargeOver = 0;
            double _dischargeEnergyReturned = 0;
            double _chargeEnergyReturned = 0;

            if (LastCycle != null)
            {
                _lastDischargeOver = LastCycle.DischargeOverE;
            }

            _chargeEnergyReturned = Math.Abs(ChargeTripEnergy - ChargeStartEnergy) - _lastDischargeOver;
            ChargeEnergy = _chargeEnergyReturned;
            _dischargeEnergyReturned = Math.Abs(DischargeTripEnergy - DischargeStartEnergy) - ChargeOverE;
            DischargeEnergy = _dischargeEnergyReturned;
        }

        #endregion


        internal void CalculateCapacities(UHPCCycleSummary LastCycle)
        {
            // Overshoot beyond the trip point is kept on this cycle so the next cycle can subtract
            // it from its first half. For example, a trip at 10.0 mAh and an end at 10.3 mAh give
            // ChargeOver 0.3.
            ChargeOver = Math.Abs(ChargeEndCapacity - ChargeTripCapacity);
            DischargeOver = Math.Abs(DischargeEndCapacity - DischargeTripCapacity);

            if (StartsOnDischarge)
            {
                CalculateCapacitiesDischargeCharge(ref LastCycle);
            }
            else
            {
                CalculateCapacitiesChargeDischarge(ref LastCycle);
            }

            // Both slippages are 0 on the first cycle, so the fade within the cycle is 0 there
            // too.
            IntraCycleFade = ChargeSlippage - DischargeSlippage;

            //Fades
            if (LastCycle == null)
            {
                ChargeFade = 0;
                DischargeFade = 0;
            }
            else
            {
                // A positive value means this cycle delivered less capacity than the previous one.
                ChargeFade = LastCycle.ChargeCapacity - ChargeCapacity;
                DischargeFade = LastCycle.DischargeCapacity - DischargeCapacity;
            }

            if (LastCycle != null)
            {
                // This divides with no zero check. A previous discharge of 0 gives infinity or
                // NaN, and Math.Abs keeps the result positive.
                DischargeCapacityRetention = Math.Abs(DischargeCapacity / LastCycle.DischargeCapacity);
            }
            else
            {
                // NaN marks the first cycle, which has nothing to compare against.
                DischargeCapacityRetention = Double.NaN;
            }

            // The setting flips the ratio to charge over discharge. Either way a zero denominator
            // gives a CE of 0 rather than infinity.
            if (CycleConfigurationModel.LoadedConfiguration.UseChargeDischargeCEInstead)
            {
                if (DischargeCapacity != 0)
                {
                    CE = ChargeCapacity / DischargeCapacity;
                }
                else
                {
                    CE = 0;
                }
            }
            else
            {
                if (ChargeCapacity != 0)
                {
                    CE = DischargeCapacity / ChargeCapacity;
                }
                else
                {
                    CE = 0;
                }
            }
        }

        #region Capacity Calculation Methods

        /// <summary>
        /// Discharge comes first, so the previous cycle's charge overshoot is counted in this
        /// discharge and is taken off it. This cycle's discharge overshoot is taken off this
        /// cycle's charge.
        /// </summary>
        private void CalculateCapacitiesDischargeCharge(ref UHPCCycleSummary LastCycle)
        {
            double _lastChargeOver = 0;

            double _dischargeCapacityTemp = 0;
            double _chargeCapacityTemp = 0;

            if (LastCycle != null)
            {
                _lastChargeOver = LastCycle.ChargeOver;
            }

            _dischargeCapacityTemp = Math.Abs(DischargeTripCapacity - DischargeStartCapacity);

            // A zero span is left at zero so that no overshoot is subtracted from a half that did
            // not happen. Without this check the capacity would go negative.
            if (_dischargeCapacityTemp == 0)
            {
                DischargeCapacity = 0;
            }
            else
            {
                DischargeCapacity = _dischargeCapacityTemp - _lastChargeOver;
            }

            _chargeCapacityTemp = Math.Abs(ChargeTripCapacity - ChargeStartCapacity);

            if (_chargeCapacityTemp == 0)
            {
                ChargeCapacity = 0;
            }
            else
            {
                ChargeCapacity = _chargeCapacityTemp - DischargeOver;
            }

            // The first cycle anchors the discharge end at minus the discharge capacity, so the
            // charge end is the charge plus that negative value. Later cycles chain from the
            // previous ChargeEndPointCapacity instead.
            if (LastCycle == null)
            {
                DischargeEndPointCapacity = -DischargeCapacity;
                // Here the discharge end is negative, so adding it takes the discharge off.
                // For example, discharge 5 and charge 6 give a discharge end of -5 and a charge
                // end of 1.
                ChargeEndPointCapacity = ChargeCapacity + DischargeEndPointCapacity;
                ChargeSlippage = 0;
                DischargeSlippage = 0;
            }
            else
            {
                DischargeEndPointCapacity = LastCycle.ChargeEndPointCapacity - DischargeCapacity;
                ChargeEndPointCapacity = ChargeCapacity + DischargeEndPointCapacity;
                // Slippage is how far each end point moved since the previous cycle. For example,
                // a previous charge end of 11 and a new one of 11.2 give a ChargeSlippage of 0.2.
                ChargeSlippage = ChargeEndPointCapacity - LastCycle.ChargeEndPointCapacity;
                DischargeSlippage = DischargeEndPointCapacity - LastCycle.DischargeEndPointCapacity;
            }
        }

        /// <summary>
        /// Charge comes first, so the previous cycle's discharge overshoot is counted in this
        /// charge and is taken off it. This cycle's charge overshoot is taken off this cycle's
        /// discharge.
        /// </summary>
        private void CalculateCapacitiesChargeDischarge(ref UHPCCycleSummary LastCycle)
        {
            double _lastDischargeOver = 0;

            double _chargeCapacityTemp = 0;
            double _dischargeCapacityTemp = 0;

            if (LastCycle != null)
            {
                _lastDischargeOver = LastCycle.DischargeOver;
            }

            _chargeCapacityTemp = Math.Abs(ChargeTripCapacity - ChargeStartCapacity);

            if (_chargeCapacityTemp == 0)
            {
                ChargeCapacity = 0;
            }
            else
            {
                ChargeCapacity = _chargeCapacityTemp - _lastDischargeOver;
            }

            _dischargeCapacityTemp = Math.Abs(DischargeTripCapacity - DischargeStartCapacity);

            if (_dischargeCapacityTemp == 0)
            {
                DischargeCapacity = 0;
            }
            else
            {
                DischargeCapacity = _dischargeCapacityTemp - ChargeOver;
            }

            if (LastCycle == null)
            {
                ChargeEndPointCapacity = ChargeCapacity;
                DischargeEndPointCapacity = ChargeCapacity - DischargeCapacity;
                ChargeSlippage = 0;
                DischargeSlippage = 0;
            }
            else
            {
                // End points build on each other from cycle to cycle, so every cycle must be given
                // the cycle just before it, in order.
                ChargeEndPointCapacity = LastCycle.DischargeEndPointCapacity + ChargeCapacity;
                DischargeEndPointCapacity = ChargeEndPointCapacity - DischargeCapacity;
                ChargeSlippage = ChargeEndPointCapacity - LastCycle.ChargeEndPointCapacity;
                DischargeSlippage = DischargeEndPointCapacity - LastCycle.DischargeEndPointCapacity;
            }
        }

        #endregion
    }
}
