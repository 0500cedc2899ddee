/*
 * Declares two value types: SharedData groups sample settings, phase, a cached signal buffer,
 * per-kind component arrays each paired with a count, and a ManualResetEvent; SweepMinMax holds an
 * integer range.
 */
using ElvaRo.WPF.SignalProcessing;
using System.Threading;

namespace SignalGeneratorAppDemo.Code.Calculator.Struct
{
    /// <summary>
    /// Shared data.
    /// </summary>
    internal struct SharedData
    {
        internal int SampleRate;
        internal int SampleLength;
        internal int BtnLoading;
        internal double Phase;
        internal double[] cachedSignalData;
        internal SineComponent[] Sine;
        /// <summary>
        /// Nothing in the struct ties this count to the length of Sine.
        /// </summary>
        internal int countSine;
        internal TriangleComponent[] Triangle;
        internal int countTriangle;
        internal SquareComponent[] Square;
        internal int countSquare;
        internal RandomNoiseComponent[] Noise;
        internal int countNoise;
        internal FrequencySineSweepComponent[] SweepFrequency;
        internal int countSweepFrequency;
        internal AmplitudeSineSweepComponent[] SweepAmplitude;
        internal int countSweepAmplitude;
        /// <summary>
        /// Copies of this struct share the arrays and this event, but not the scalar fields.
        /// </summary>
        internal ManualResetEvent AllThreadsEndEvent;
    }

    internal struct SweepMinMax
    {
        public int Min;
        public int Max;
    }
}
