/*
 * Holds one channel's waveform generation job: a sample range, the sampling frequency, an output
 * buffer, each component type's array with a matching count field, and a wait handle.
 */
using System.Threading;
using ElvaRo.WPF.SignalProcessing;

/// <summary>
/// Work item for generating the waveform data of one channel.
/// </summary>
internal struct ChannelGenerationTask
{
    internal int ChannelIndex;
    internal int StartSample;
    internal int SampleCount;
    internal double SamplingFrequency;
    internal double[] Data;
    internal SineComponent[] Sines;
    internal int SineCount;
    internal TriangleComponent[] Triangles;
    internal int TriangleCount;
    internal SquareComponent[] Squares;
    internal int SquareCount;
    internal RandomNoiseComponent[] RandomNoises;
    internal int RandomNoiseCount;
    internal FrequencySineSweepComponent[] FrequencySineSweeps;
    internal int FrequencySineSweepCount;
    internal AmplitudeSineSweepComponent[] AmplitudeSineSweeps;
    internal int AmplitudeSineSweepCount;
    /// <summary>
    /// Once set, a ManualResetEvent stays signaled until it is reset, so every thread waiting on it
    /// is released.
    /// </summary>
    internal ManualResetEvent DoneEvent;
}
