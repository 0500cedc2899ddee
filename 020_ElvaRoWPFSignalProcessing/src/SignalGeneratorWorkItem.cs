/*
 * Bundles the inputs for one unit of signal generation: an index range, channel index, sampling
 * frequency, sample buffer, and six kinds of component array, each paired with a count.
 */
#pragma warning disable 1591

namespace ElvaRo.WPF.SignalProcessing
{
	internal struct SignalGeneratorWorkItem
	{
		internal int StartIndex;

		internal int EndIndex;

		internal int ChannelIndex;

		internal double SamplingFrequency;

		/// <summary>
		/// An array reference, so every copy of this struct shares one buffer.
		/// </summary>
		internal double[] Samples;

		internal ElvaRo.WPF.SignalProcessing.SineComponent[] SineComponents;

		internal int SineComponentCount;

		internal ElvaRo.WPF.SignalProcessing.TriangleComponent[] TriangleComponents;

		internal int TriangleComponentCount;

		internal ElvaRo.WPF.SignalProcessing.SquareComponent[] SquareComponents;

		internal int SquareComponentCount;

		internal ElvaRo.WPF.SignalProcessing.RandomNoiseComponent[] RandomNoiseComponents;

		internal int RandomNoiseComponentCount;

		internal ElvaRo.WPF.SignalProcessing.FrequencySineSweepComponent[] FrequencySineSweepComponents;

		internal int FrequencySineSweepComponentCount;

		internal ElvaRo.WPF.SignalProcessing.AmplitudeSineSweepComponent[] AmplitudeSineSweepComponents;

		internal int AmplitudeSineSweepComponentCount;

		/// <summary>
		/// Copies of this struct share one event, which stays signaled once set until reset.
		/// </summary>
		internal System.Threading.ManualResetEvent DoneEvent;
	}
}
#pragma warning restore
