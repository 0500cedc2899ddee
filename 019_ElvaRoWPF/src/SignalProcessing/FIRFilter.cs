/*
 * Applies a finite impulse response filter to samples, either one at a time or as arrays. The last
 * tapCount inputs are kept in a circular buffer that both FilterData overloads share, so calls to
 * either overload continue the same history. SetFactors must take effect before any filtering. It
 * installs coefficients only when FilterRoutines reports a valid license whose type is below 1;
 * otherwise it leaves the filter unchanged, and FilterData keeps returning false while no
 * coefficients are set.
 */
using System;
using ElvaRo.Licensing;

namespace ElvaRo.WPF.SignalProcessing
{
	/// <summary>
	/// Finite impulse response (FIR) filter.
	/// </summary>
	public class FIRFilter
	{
		private int tapCount;

		/// <summary>
		/// Counts the samples seen so far, capped at bufferLength, and is compared with tapCount /
		/// 2 to decide CanOutput.
		/// </summary>
		private int sampleCount;

		private int bufferIndex;

		private int bufferLength;

		private double[] buffer;

		private double[] coefficients;

		private double accumulator;

		public bool CanOutput;

		private FilterRoutines filterRoutines = new FilterRoutines();

		public FIRFilter(double[] factors)
		{
			SetFactors(factors);
		}

		public FIRFilter()
		{
		}

		public void SetFactors(double[] factors)
		{
			int licenseType;
			if (filterRoutines.CheckLicense(out licenseType) && licenseType < 1)
			{
				sampleCount = 0;
				bufferIndex = 0;
				tapCount = factors.Length;
				bufferLength = tapCount * 2;
				buffer = new double[bufferLength];
				for (int i = 0; i < bufferLength; i++)
				{
					buffer[i] = 0.0;
				}
				// The caller's array is kept by reference, so GetFactors returns that same array
				// and later edits to it change the filter.
				coefficients = factors;
			}
		}

		/// <summary>
		/// Clears the history but keeps the coefficients, and CanOutput stays as it was until the
		/// next FilterData call. Before any SetFactors has taken effect, bufferLength is 0, so the
		/// loop does nothing.
		/// </summary>
		public void Reset()
		{
			sampleCount = 0;
			bufferIndex = 0;
			for (int i = 0; i < bufferLength; i++)
			{
				buffer[i] = 0.0;
			}
		}

		public double[] GetFactors()
		{
			return coefficients;
		}

		public bool FilterData(double value, out double filteredValue)
		{
			// Without coefficients the output is 0 and false is returned.
			if (coefficients == null)
			{
				filteredValue = 0.0;
				return false;
			}
			accumulator = 0.0;
			buffer[bufferIndex] = value;
			int next = ++bufferIndex;
			if (next >= tapCount)
			{
				bufferIndex = 0;
			}
			// After the new sample is stored and the index advanced, bufferIndex points at the
			// oldest sample. Walking the taps from high to low pairs the oldest sample with
			// coefficients[tapCount - 1] and the newest with coefficients[0]. The tapCount
			// increments bring bufferIndex back to the same slot.
			for (int tap = tapCount - 1; tap >= 0; tap--)
			{
				accumulator += coefficients[tap] * buffer[bufferIndex];
				next = ++bufferIndex;
				if (next >= tapCount)
				{
					bufferIndex = 0;
				}
			}
			if (sampleCount < bufferLength)
			{
				sampleCount++;
			}
			// This uses integer division: with 5 taps the threshold is 2, so CanOutput becomes
			// true from the second sample on.
			CanOutput = (sampleCount >= tapCount / 2);
			filteredValue = accumulator;
			return true;
		}

		public bool FilterData(double[] data, out double[] filteredData, int countout = 0)
		{
			if (coefficients == null)
			{
				filteredData = new double[0];
				return false;
			}
			int count = data.Length;
			double[] output = new double[count];
			int outputCount = 0;
			for (int i = 0; i < count; i++)
			{
				accumulator = 0.0;
				buffer[bufferIndex] = data[i];
				int next = ++bufferIndex;
				if (next >= tapCount)
				{
					bufferIndex = 0;
				}
				for (int tap = tapCount - 1; tap >= 0; tap--)
				{
					try
					{
						accumulator += coefficients[tap] * buffer[bufferIndex];
					}
					catch (Exception)
					{
					}
					next = ++bufferIndex;
					if (next >= tapCount)
					{
						bufferIndex = 0;
					}
				}
				if (sampleCount < bufferLength)
				{
					sampleCount++;
				}
				// Samples before the threshold are dropped, not zero-filled. With 4 taps on a
				// fresh filter, 6 inputs give 5 outputs.
				if (sampleCount >= tapCount / 2)
				{
					output[outputCount++] = accumulator;
				}
			}
			CanOutput = (sampleCount >= tapCount / 2);
			if (outputCount != count)
			{
				Array.Resize(ref output, outputCount);
			}
			// Zeroes at most countout leading entries of the already-trimmed output.
			for (int j = 0; j < countout && j < output.Length; j++)
			{
				output[j] = 0.0;
			}
			filteredData = output;
			return true;
		}

		/// <summary>
		/// Returns half of tapCount - 1, rounded down, so 5 or 6 taps both give 2.
		/// </summary>
		public int GetDelay()
		{
			return (tapCount - 1) / 2;
		}
	}
}
