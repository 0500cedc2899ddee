/*
 * Holds the program's enumerations in one static class, together with two reflection helpers that
 * convert an enum member to and from the text of its Description attribute.
 * GetDescriptionFromEnumValue reads the attribute on the member named by the value, falling back
 * to the name. GetEnumValueFromDescription scans the enum's fields for an exact text match and
 * throws if none is found. Several enums declare alias members that share a value with an earlier
 * member, so one number can carry two names. Several enums end with a Last member, but its value
 * differs from enum to enum.
 */
using System;
using System.ComponentModel;

namespace UHPC_Plot
{
    public static class Enums
    {
        /// <summary>
        /// Checks the fields of T in declaration order and returns the first whose Description text
        /// equals the argument exactly. The comparison is ordinal and case sensitive. Members
        /// without a Description can never be returned, so VQ or DataMode always throw here.
        /// Example: GetEnumValueFromDescription&lt;CapacityUnits&gt;("mAh/g") returns
        /// CapacityUnits.mAhg, but "uAh" throws, because the text for uAh uses the μ sign. A null
        /// description matches nothing and also throws.
        /// </summary>
        public static T GetEnumValueFromDescription<T>(string description) where T : Enum
        {
            foreach (var field in typeof(T).GetFields())
            {
                // The pattern test skips fields that carry no Description, including the enum's
                // hidden instance field that holds its underlying value.
                if (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attribute && attribute.Description.Equals(description))
                {
                    // Enum members are static fields, so GetValue takes no instance; the boxed
                    // result is then unboxed to T.
                    return (T)field.GetValue(null);
                }
            }

            // Reached when nothing matches, so callers that pass user or file text must catch
            // ArgumentException.
            throw new ArgumentException($"No enum value with description '{description}' found.");
        }

        /// <summary>
        /// Works in the opposite direction to GetEnumValueFromDescription and never throws for a
        /// defined or undefined value. Example: xDetails.MinCapacity gives "Zeroed-Capacity", which
        /// the other helper maps back to MinCapacity.
        /// </summary>
        public static string GetDescriptionFromEnumValue(Enum value)
        {
            // ToString yields the member name for a defined value, or a number for an undefined
            // one. For a number, GetMember finds nothing, so the fallback below returns the
            // digits.
            System.Reflection.MemberInfo[] memInfo = value.GetType().GetMember(value.ToString());
            if (memInfo != null && memInfo.Length > 0)
            {
                // Inherited attributes are not searched, and only the first Description found is
                // used.
                object[] attributes = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attributes != null && attributes.Length > 0)
                {
                    return ((DescriptionAttribute)attributes[0]).Description;
                }
            }
            // Used when the member has no Description. For example, VQ.dVdQ gives "dVdQ", and
            // (CycleSummaryAxisType)4 gives "4".
            return value.ToString();
        }
        public enum ColumnDataType
        {
            DATE,
            DOUBLE,
            INTEGER
        }

        /// <summary>
        /// Values 0 to 6 are fixed explicitly, so they stay stable if members are reordered. Moli
        /// shares value 4 with Elravex, so the two compare equal, and printing either may show
        /// either name.
        /// </summary>
        internal enum UHPCFileType
        {
            NotUHPC = 0,
            DalUHPC10 = 1,
            DalStorage = 2,
            Valtelin10 = 3,
            Elravex = 4,
            MaccorOld = 5,
            NoHeader = 6
            // The name UHPCFile uses for the Location-headed files that ReadMoliFile reads.
            , Moli = Elravex
        }

        /// <summary>
        /// Cycle is 0 and the rest follow as 1 to 5. Last equals RunTime (5), so a loop up to and
        /// including Last visits every member once.
        /// </summary>
        public enum VQ
        {
            Cycle = 0,
            V,
            Q,
            dVdQ,
            dQdV,
            RunTime,
            Last = RunTime
        }

        /// <summary>
        /// Members run from 0 to 10, and Last is the same value as VQ (10), not one past it.
        /// </summary>
        public enum PresetVQ
        {
            QDV0 = 0,
            dQdV_Q_Cycle,
            dQdV_Q_Cycle_QcZero,
            dQdV_V_Cycle,
            dVdQ_Cycle,
            dVdQ_Cycle_QcZero,
            VDrop,
            dQdV_Q,
            dQdV_V,
            dVdQ,
            VQ,
            Last = VQ

        }

        /// <summary>
        /// Last is a separate member with value 28, one past DischargeCapacityRetention (27). It is
        /// therefore the member count, not the last valid entry.
        /// </summary>
        public enum QcQd
        {
            Qc = 0,
            Qd,
            QcPercent,
            QdPercent,
            CE,
            CIE,
            CIEHr,
            SlipC,
            CEndPt,
            SlipCPercent,
            CEndPtPercent,
            SlipD,
            DEndPt,
            SlipDPercent,
            DEndPtPercent,
            DeltaV,
            VavgC,
            VAvgD,
            Ec,
            Ed,
            EcPercent,
            EdPercent,
            EE,
            IntraCycleFade,
            ZeroedCendPt,
            ZeroedDendPt,
            CapacityFadePercent,
            DischargeCapacityRetention,
            Last,
        }

        public enum ExportDataReferenceType
        {
            CYCLE,
            TIME,
            BOTH
        }

        /// <summary>
        /// ChargeEndPt is pinned to 5, so no member has value 4. The members after it count on from
        /// 6 to Last at 25. A loop from 0 to Last therefore meets 4, which has no name or
        /// Description.
        /// </summary>
        internal enum CycleSummaryAxisType
        {
            [Description("Charge Capacity")]
            ChargeCap = 0,
            [Description("Discharge Capacity")]
            DischargeCap,
            [Description("Coulombic Efficiency")]
            CE,
            [Description("Coulombic Inefficiency")]
            CIE,
            [Description("Charge Endpoint Capacity")]
            ChargeEndPt = 5,
            [Description("Charge Slippage")]
            ChargeSlippage,
            [Description("Discharge Endpoint Capacity")]
            DischargeEndPt,
            [Description("Discharge Slippage")]
            DischargeSlippage,
            [Description("Charge Capacity Fade")]
            ChargeFade,
            [Description("Discharge Capacity Fade")]
            DischargeFade,
            [Description("Average Charge Voltage")]
            AverageChargeV,
            [Description("Average Discharge Voltage")]
            AverageDischargeV,
            [Description("ΔV")]
            DeltaV,
            [Description("Charge Energy")]
            ChargeE,
            [Description("Discharge Energy")]
            DischargeE,
            [Description("Energy Efficiency")]
            EE,
            [Description("Cycle Number")]
            Cyclenumber,
            [Description("Run Time")]
            RunTime,
            [Description("Intra Cycle Capacity Fade")]
            IntraCycleFade,
            [Description("Charge Capacity Throughput")]
            ChargeCapacityThroughput,
            [Description("Discharge Capacity Throughput")]
            DischargeCapacityThroughput,
            [Description("Charge Energy Throughput")]
            ChargeEnergyThroughput,
            [Description("Discharge Energy Throughput")]
            DischargeEnergyThroughput,
            [Description("Discharge Capacity Retention")]
            DischargeCapacityRetention,
            [Description("Last")]
            Last
        }
        /// <summary>
        /// Dates is 0 and CrossEnergies is 18, so Last is 19, the number of distinct columns. The
        /// aliases listed after Last take their targets' values through their initialisers, not 20
        /// and up, so they add no new columns. StepNumber has no alias.
        /// </summary>
        internal enum RawUHPCColumns
        {
            Dates = 0,
            Cycles,
            Steps,
            DateTimes,
            RunTimes,
            StepTimes,
            Currents,
            Voltages,
            Capacities,
            CrossCapacities,
            dVdQs,
            dQdVs,
            Temperatures,
            LocalTemperatures,
            Energies,
            StepPosition,
            ChamberTemperatures,
            StepNumber,
            CrossEnergies,
            Last
            // The names UHPCFile uses for the same columns.
            , DateAndTime = Dates, CycleIndex = Cycles, StepType = Steps, TimeDays = DateTimes, Time = RunTimes,
            StepTime = StepTimes, Current = Currents, Potential = Voltages, Capacity = Capacities,
            CapacityCross = CrossCapacities, dVdu = dVdQs, dQdu = dQdVs, Temperature = Temperatures,
            NextTemp = LocalTemperatures, Energy = Energies, ContinueOrEndTest = StepPosition,
            ChamberTemperature = ChamberTemperatures, EnergyCross = CrossEnergies
        }

        /// <summary>
        /// Cycles is 0 and DischargeCapacityRetention is 31, so Last is 32. Every alias after it
        /// reuses an existing value, so Enum.GetNames returns more names than there are columns.
        /// Lookups by number should use the value, not the name.
        /// </summary>
        internal enum SumUHPCColumns
        {
            Cycles = 0,
            Times,
            Qcs,
            Qds,
            CEs,
            CIEs,
            CIEhrs,
            CEndPts,
            CSlips,
            CEndPtsZeroed,
            DEndPts,
            DSlips,
            DEndPtsZeroed,
            IntraCycleFades,
            VavgChg,
            VavgDis,
            DeltaV,
            EEs,
            Ecs,
            Eds,
            ECP,
            EDP,
            CDP,
            CECP,
            DECP,
            CSP,
            DSP,
            CCP,
            CFP,
            ChargeFades,
            DischargeFades,
            DischargeCapacityRetention,
            Last
            // The names UHPCFile uses for the same columns.
            , CycleNumber = Cycles, Date_and_Time = Times, ChargeCapacity = Qcs, DischargeCapacity = Qds,
            ChargingEfficiency = CEs, Current_Density = CIEs, CurrentDensityDiv10 = CIEhrs,
            ChargeEndPoint = CEndPts, ChargingEfficiencySlippage = CSlips, ChargeEndPointSlippage = CEndPtsZeroed,
            DischargeEndPoint = DEndPts, DischargingEfficiencySlippage = DSlips, DischargeEndPointSlippage = DEndPtsZeroed,
            IntraCycleFade = IntraCycleFades, AverageChargeVoltage = VavgChg, AverageDischargeVoltage = VavgDis,
            VoltageEfficiency = DeltaV, EnergyEfficiency = EEs, ChargeEnergy = Ecs, DischargeEnergy = Eds,
            PercentEnergyForCharging = ECP, PercentEnergyForDischarging = EDP, PercentCapacityOnDischarging = CDP,
            PercentChargeEndPoint = CECP, PercentDischargeEndPoint = DECP, PercentChargeSlippage = CSP,
            PercentDischargeSlippage = DSP, PercentCapacityOnCharging = CCP, PercentCapacityFade = CFP,
            ChargeFade = ChargeFades, DischargeFade = DischargeFades
        }

        /// <summary>
        /// OK is 0, so it is also the default value of an uninitialised FileLoadStatus.
        /// </summary>
        public enum FileLoadStatus
        {
            OK,
            Incorrect,
            CycleCounterIssue,
        }

        internal enum GraphTypes
        {
            SummaryGraph,
            DetailGraph
        }

        public enum axisType
        {
            X,
            Y
        }

        /// <summary>
        /// Members, values and Description texts are the same as in yDetails, position for
        /// position. An int cast from one to the other therefore keeps its meaning, and Last is 15
        /// in both.
        /// </summary>
        public enum xDetails
        {
            [Description("Run Time")]
            RunTime,
            [Description("Temperature")]
            Temperature,
            [Description("Current")]
            Current,
            [Description("Voltage")]
            Voltage,
            [Description("Cumulative Capacity")]
            Capacity,
            [Description("Cross Capacity")]
            CrossCapacity,
            [Description("dVdQ")]
            dVdQ,
            [Description("dQdV")]
            dQdV,
            [Description("Zeroed-Capacity")]
            MinCapacity,
            [Description("Energy")]
            Energy,
            [Description("Circuit Temperature")]
            LocalTemperature,
            [Description("Chamber Temperature")]
            ChamberTemperature,
            [Description("Step Time")]
            StepTime,
            [Description("Cumulative Energy")]
            CumulativeEnergy,
            [Description("Cross Energy")]
            CrossEnergy,
            [Description("Last")]
            Last
        }

        public enum yDetails
        {
            [Description("Run Time")]
            RunTime,
            [Description("Temperature")]
            Temperature,
            [Description("Current")]
            Current,
            [Description("Voltage")]
            Voltage,
            [Description("Cumulative Capacity")]
            Capacity,
            [Description("Cross Capacity")]
            CrossCapacity,
            [Description("dVdQ")]
            dVdQ,
            [Description("dQdV")]
            dQdV,
            [Description("Zeroed-Capacity")]
            MinCapacity,
            [Description("Energy")]
            Energy,
            [Description("Circuit Temperature")]
            LocalTemperature,
            [Description("Chamber Temperature")]
            ChamberTemperature,
            [Description("Step Time")]
            StepTime,
            [Description("Cumulative Energy")]
            CumulativeEnergy,
            [Description("Cross Energy")]
            CrossEnergy,
            [Description("Last")]
            Last
        }

        /// <summary>
        /// The three success names share value 0. A test against any of them matches the others.
        /// </summary>
        public enum FileActionState
        {
            SUCCESS,
            FILE_NOT_FOUND,
            ALREADY_EXISTS,
            UNAUTHORIZED_ACCESS,
            DIRECTORY_NOT_FOUND,
            NULL_OR_EMPTY_PATH,
            UNKNOWN_EXCEPTION,
            // The names ChartSettings and LoadConfiguration test for a read that succeeded.
            OK = SUCCESS,
            ERROR_NONE = SUCCESS,
        }

        /// <summary>
        /// NONE is 0 and is the default for a new field of this type.
        /// </summary>
        public enum ChargeDischargeCycleState
        {
            NONE,
            HALF_CYCLE_CHARGE,
            CHARGE,
            HALF_CYCLE_DISCHARGE,
            DISCHARGE,
        }

        public enum ColorMode
        {
            Normal,
            ColourBlind
        }

        public enum FeatureState
        {
            [Description("Enable")]
            Enable,
            [Description("Prompt")]
            Prompt,
            [Description("Disable")]
            Disable,
        }

        public enum ShowEndpointData
        {
            [Description("All Endpoints")]
            ALL_ENDPOINTS,
            [Description("Last Endpoint Only")]
            LAST_ENDPOINT_ONLY,
            [Description("Interpolated Endpoint Only")]
            INTERPOLATED_ENDPOINT_ONLY,
        }

        /// <summary>
        /// NONE is declared last with value 3, so the default value of a CellDataType is Charge,
        /// not NONE.
        /// </summary>
        public enum CellDataType
        {
            Charge,
            Discharge,
            Both,
            NONE,
        }


        /// <summary>
        /// The Description holds the unit symbol shown to users. The member name is an
        /// identifier-safe spelling, so the two differ for WhKg and Whg.
        /// </summary>
        internal enum EnergyUnits
        {
            [Description("Wh")]
            Wh,
            [Description("mWh")]
            mWh,
            [Description("Wh/kg")]
            WhKg,
            [Description("Wh/g")]
            Whg
        }



        internal enum TimeUnits
        {
            [Description("hours")]
            hours,
            [Description("minutes")]
            minutes,
            [Description("seconds")]
            seconds
        }

        /// <summary>
        /// In the micro units, the Description uses the μ sign while the member name uses u. A text
        /// lookup must therefore pass the μ form.
        /// </summary>
        internal enum CapacityUnits
        {
            [Description("Ah")]
            Ah,
            [Description("mAh")]
            mAh,
            [Description("μAh")]
            uAh,
            [Description("Ah/g")]
            Ahg,
            [Description("mAh/g")]
            mAhg,
            [Description("μAh/g")]
            uAhg,
        }

        /// <summary>
        /// Follows the same naming scheme as CapacityUnits, with the μ sign only in the Description
        /// text.
        /// </summary>
        internal enum CurrentUnits
        {
            [Description("A")]
            A,
            [Description("mA")]
            mA,
            [Description("μA")]
            uA,
            [Description("A/g")]
            Ag,
            [Description("mA/g")]
            mAg,
            [Description("μA/g")]
            uAg
        }

        /// <summary>
        /// The Description text carries the parentheses that the member names cannot.
        /// </summary>
        internal enum DVDQUnits
        {
            [Description("V/Ah")]
            vAh,
            [Description("mV/Ah")]
            mVAh,
            [Description("V/(Ah/g)")]
            vAhg,
            [Description("mV/(Ah/g)")]
            mVAhg
        }

        internal enum DQDVUnits
        {
            [Description("Ah/V")]
            ahV,
            [Description("mAh/V")]
            mAhV,
            [Description("(Ah/g)/V")]
            ahgV,
            [Description("(mAh/g)/V")]
            mAhgV
        }

        /// <summary>
        /// The Description includes the degree sign, so lookups must pass "°C" or "°F" exactly.
        /// </summary>
        internal enum TempUnits
        {
            [Description("°C")]
            DegC,
            [Description("°F")]
            DegF
        }
        /// <summary>
        /// Has no Descriptions, so only its names can be turned into text. Its numbers match
        /// CapacityUnits only for Ah and mAh. DataMode.Ahg is 2, while CapacityUnits.Ahg is 3, so
        /// an int cast maps DataMode.Ahg to CapacityUnits.uAh.
        /// </summary>
        internal enum DataMode
        {
            Ah,
            mAh,
            Ahg,
            mAhg
        }

        /// <summary>
        /// How an axis is normalised: not at all, divided by a constant, or divided by a reference
        /// cycle's value or by the same cycle's value of the chosen column.
        /// </summary>
        public enum NORMALIZATION
        {
            /// <summary>
            /// NONE, the first member, is 0 and so is the default setting.
            /// </summary>
            NONE,
            CONSTANT,
            REF_CYCLE,
            SAME_CYCLE
        }

        /// <summary>
        /// How an axis is zeroed: not at all, by a constant offset, or by a reference cycle's value.
        /// </summary>
        public enum ZEROING
        {
            /// <summary>
            /// Shares NONE, CONSTANT and REF_CYCLE, with the same values 0 to 2, with
            /// NORMALIZATION, but has no SAME_CYCLE member.
            /// </summary>
            NONE,
            CONSTANT,
            REF_CYCLE
        }

        /// <summary>
        /// The Description texts equal the member names, so both helpers round-trip them unchanged.
        /// </summary>
        internal enum VoltageUnits
        {
            [Description("V")]
            V,
            [Description("mV")]
            mV
        }
    }
}
