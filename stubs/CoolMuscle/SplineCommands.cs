// Stand-in for the CoolMuscle motor library's spline command set (a device): streamed splines and the
// splines stored in the motor's EEP memory.
using System.Collections.Generic;

namespace CoolMuscle.Communication
{
    public class SplineCommands
    {
        private readonly MotorConnection motor;
        private readonly List<int[]> eepSplines = new List<int[]>();

        internal SplineCommands(MotorConnection motor)
        {
            this.motor = motor;
        }

        /// <summary>Streams positions, one each interval in milliseconds.</summary>
        public void StreamSpline(int[] positions, int interval, int dataCaptureInterval)
        {
            motor.SplineStreaming = positions.Length > 0;
        }

        public void StreamSplineStop() => motor.SplineStreaming = false;

        public void EEPSplines_Clear() => eepSplines.Clear();

        public void EEPSplines_Add(int[] positions, int interval) => eepSplines.Add(positions);

        /// <summary>Transfers the added splines to the motor memory, reporting the percent done.</summary>
        public void EEPSplines_WriteToEEP()
        {
            motor.TransmitPercent = 0;
            motor.TransmitPercent = 100;
        }

        /// <summary>Runs stored spline number index (from 1).</summary>
        public void EEPSplines_Execute(ushort index, int interval)
        {
            motor.SplineStreaming = index >= 1 && index <= eepSplines.Count && eepSplines[index - 1].Length > 0;
        }
    }
}
