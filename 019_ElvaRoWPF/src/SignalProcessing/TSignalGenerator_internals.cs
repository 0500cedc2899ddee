/*
 * Two field-only structs carry parameters for array work done on threads: ArrayProcessThreadInfo
 * holds a start index and count within an array, and CalcSamplesThreadParams holds the inputs for
 * calculating a range of samples into a target array.
 */
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Threading;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Array process info for a thread
    /// </summary>
    [Description("Array process info for a thread")]
    [StructLayout(LayoutKind.Sequential)]
    internal struct ArrayProcessThreadInfo
    {
        /// <summary>
        /// Start array index
        /// </summary>
        [Description("Start array index")]
        internal int StartIndex;

        /// <summary>
        /// Count to process within the array
        /// </summary>
        [Description("Count to process within the array")]
        internal int Count;
    }

    /// <summary>
    /// Groups a sample index range, its start position in targetSamplesArray, the sample interval,
    /// the arrays of enabled components (each paired with a count field) and a ManualResetEvent
    /// into one value that can be handed to a thread.
    /// </summary>
    internal struct CalcSamplesThreadParams
    {
        internal int startSampleIndex;
        internal int sampleCountToProcess;
        internal int targetArrayStartIndex;

        internal double sampleInterval;
        internal double[] targetSamplesArray;

        internal SineComponent[] enabledSines;
        internal int countEnabledSines;

        internal TriangleComponent[] enabledTriangles;
        internal int countEnabledTriangles;

        internal SquareComponent[] enabledSquares;
        internal int countEnabledSquares;

        internal RandomNoiseComponent[] enabledRands;
        internal int countEnabledRands;

        internal FrequencySineSweepComponent[] enabledFreqSineSweeps;
        internal int countEnabledFreqSineSweeps;

        internal AmplitudeSineSweepComponent[] enabledAmplitudeSineSweeps;
        internal int countEnabledAmplitudeSineSweeps;

        internal ManualResetEvent ResetEvent;
    }
}
