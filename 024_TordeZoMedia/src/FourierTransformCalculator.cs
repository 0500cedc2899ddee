/*
 * Averages the power spectrum of a time span in a wave file and returns it in calibrated dB, and
 * also supplies an A-weighting curve on the same bin spacing. Calculate parses the file, reads a
 * calibration level from its description, and takes the first-sample time from its originator date
 * and time reference. It then picks an ADPCM or uncompressed samples reader and seeks it to the
 * start time. Frames of 16384 samples, overlapping by half, are multiplied by a Hann window held
 * in a static field, transformed, and their squared magnitudes are summed per bin before
 * averaging.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace TordeZo.Media
{
    /// <summary>
    /// Static class to calculate spectrograms
    /// </summary>
    public static class FourierTransformCalculator
    {
        private const int FftSize = 16384;

        static FourierTransformCalculator()
        {
            // The window depends only on FftSize, so it is computed once and shared by every call.
            fftWindow = CreateWindow(FftSize);
        }

        private static readonly float[] fftWindow;

        /// <summary>
        /// Calculate FFT
        /// </summary>
        /// <param name="fileName">Raw data file name (.raw)</param>
        /// <param name="startTime">Date time of start sample</param>
        /// <param name="endTime">Date time of end sample</param>
        /// <param name="sampleRate">Sample rate</param>
        /// <param name="progress">Object to report progress</param>
        /// <param name="cancellationToken">cancellation token</param>
        /// <returns>Array of frequency data in dB</returns>
        public static float[] Calculate(
            string fileName,
            DateTime startTime,
            DateTime endTime,
            out double sampleRate,
            IProgress<int> progress,
            CancellationToken cancellationToken)
        {
            // Get wav file
            using BinaryReader binaryReader =
                new BinaryReader(File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read));
            WaveFile waveFile = new WaveFile();
            waveFile.Parse(binaryReader);
            sampleRate = waveFile.SampleRate;
            
            // Get calibration level (raw value +3dBFS stored in .NSC sinc dB SPL)
            if (waveFile.Description == null)
            {
                throw new Exception("Missing calibration data");
            }
            // The level is the text between the "kn " marker and "dB SPL". For "kn 94.0 dB SPL"
            // the substring is " 94.0 ", which float.Parse accepts with its surrounding spaces,
            // giving 94 - 3 = 91.
            int gainIndexBegin = waveFile.Description.IndexOf("kn ", StringComparison.InvariantCulture) + 2;
            int gainIndexEnd = waveFile.Description.IndexOf("dB SPL", StringComparison.InvariantCulture) - gainIndexBegin;
            float calibrationLevel = float.Parse(waveFile.Description.Substring(gainIndexBegin, gainIndexEnd), CultureInfo.InvariantCulture) - 3;
            
            // Get and check timestamps
            if (!DateTime.TryParse(waveFile.OriginatorDate, out DateTime wavFileTimestamp))
            {
                throw new Exception($"Error parsing timestamp in wav file \"{fileName}\"");
            }
            // TimeReference counts samples from the originator date, so a value of 48000 at 48000
            // Hz moves the first-sample time forward by one second.
            wavFileTimestamp = wavFileTimestamp.Add(TimeSpan.FromMilliseconds(((double)waveFile.TimeReference / waveFile.SampleRate) * 1000));
            var offsetStart = startTime - wavFileTimestamp;
            // A start up to 10 ms before the first sample is tolerated and treated as the first
            // sample.
            if (offsetStart < TimeSpan.FromMilliseconds(-10))
            {
                throw new Exception("Start time is before first sample");
            }
            if(offsetStart < TimeSpan.Zero)
            {
                offsetStart = TimeSpan.Zero;
            }
            // Get sample count
            if (endTime <= startTime)
            {
                throw new Exception("Start time is after end time");
            }
            TimeSpan measurementDuration = endTime - startTime;
            // Example: 2.5 s at 48000 Hz gives 120000 samples.
            long sampleCount = (long)(measurementDuration.TotalSeconds * waveFile.SampleRate);

            // Decode ADPCM streams parsed from wav file
            long requiredLengthInBytes;
            ISamplesReader reader;
            switch (waveFile.WaveFormat)
            {
                case WaveFormat.ImaAdpcm:
                    if (waveFile.Channels != 1)
                    {
                        binaryReader.Dispose();
                        throw new Exception("Currently only single-channel ADPCM streams are supported");
                    }
                    // Only whole blocks can be read: 120000 samples span ceil(237.6) = 238 blocks,
                    // each BlockAlign bytes long.
                    requiredLengthInBytes = (int)Math.Ceiling((double)sampleCount / 505) * waveFile.BlockAlign;
                    reader = new AdpcmSamplesReader(binaryReader, waveFile.DataPosition, waveFile.SampleRate, waveFile.BlockAlign);
                    break;
                case WaveFormat.Uncompressed24Bit:
                case WaveFormat.Uncompressed32Bit:
                    // BlockAlign covers every channel of one sample frame.
                    requiredLengthInBytes = sampleCount * waveFile.BlockAlign;
                    reader = new UncompressedSamplesReader(
                        binaryReader, 
                        waveFile.DataPosition, 
                        waveFile.WaveFormat, 
                        waveFile.SampleRate, 
                        waveFile.BlockAlign, 
                        waveFile.Channels);
                    break;
                default:
                    throw new Exception("Stream format is currently not supported");
            }
            reader.SeekAndReturnSamples(offsetStart);
            
            // This position is taken after the seek, so for ADPCM it already lies past the block
            // that was decoded to reach the start sample.
            long startPosition = binaryReader.BaseStream.Position;
            long remainingStreamLengthInBytes = waveFile.DataPosition + waveFile.DataLength - binaryReader.BaseStream.Position;
            // Keeps the end bound from passing the end of the data chunk.
            if (requiredLengthInBytes > remainingStreamLengthInBytes)
            {
                requiredLengthInBytes = remainingStreamLengthInBytes;
            }

            long endPosition = binaryReader.BaseStream.Position + requiredLengthInBytes;

            // Calc FFT
            NewFrameRequestedEventArgs audioOutputEventArgsFirstPass = new NewFrameRequestedEventArgs(FftSize);
            // After the first full frame, each pass reads only half a frame. The older half moves
            // down and the new half fills the top, so consecutive frames overlap by 8192 samples.
            NewFrameRequestedEventArgs audioOutputEventArgsNextPasses = new NewFrameRequestedEventArgs(FftSize / 2);
            Complex[] data = new Complex[FftSize];
            float[] interimFrequencyData = new float[FftSize / 2];
            float[] frequencyData = new float[FftSize / 2];
            int calculations = 0;
            
            reader.GetSamples(audioOutputEventArgsFirstPass);
            // The loop is bounded by stream bytes rather than by sampleCount, so the span is
            // covered to block or frame granularity.
            while (binaryReader.BaseStream.Position < endPosition)
            {
                // Fill data
                for (int i = audioOutputEventArgsFirstPass.Samples; i < FftSize; i++)
                {
                    // Zero-pads a short first read up to a full frame.
                    audioOutputEventArgsFirstPass.Buffer[i] = 0;
                }

                // Fill data and apply FFT window
                for (int i = 0; i < FftSize; i++)
                {
                    data[i] = new Complex(audioOutputEventArgsFirstPass.Buffer[i] * fftWindow[i], 0);
                }
                // FFT
                FourierTransform.FFT(data, FourierTransform.Direction.Forward);
                calculations++;
                for (int i = 0; i < FftSize / 2; i++)
                {
                    // Power is summed here across frames and divided by calculations after the
                    // loop. Only the 8192 bins up to half the sample rate are kept.
                    interimFrequencyData[i] += (float)data[i].SquaredMagnitude;
                }

                reader.GetSamples(audioOutputEventArgsNextPasses);
                // A short half-frame ends the loop without being used, so a tail of fewer than
                // 8192 samples is dropped.
                if (audioOutputEventArgsNextPasses.Samples < FftSize / 2)
                {
                    break; // Done
                }

                for (int i = FftSize / 2; i < FftSize; i++)
                {
                    audioOutputEventArgsFirstPass.Buffer[i - FftSize / 2] = audioOutputEventArgsFirstPass.Buffer[i];
                    audioOutputEventArgsFirstPass.Buffer[i] = audioOutputEventArgsNextPasses.Buffer[i - FftSize / 2];
                }

                // Progress is the percentage of the byte range consumed so far. The loop is
                // entered only when endPosition exceeds the current position, which is at least
                // startPosition, so the divisor is positive.
                progress.Report((int) ((binaryReader.BaseStream.Position - startPosition) * 100 / (endPosition - startPosition)));
                if (cancellationToken.IsCancellationRequested)
                {
                    // Cancellation is checked once per frame and yields null, not an exception.
                    return null;
                }
            }

            // Calc dB
            if (calculations == 0)
            {
                // calculations stays zero when the first full-frame read already reaches
                // endPosition.
                throw new Exception("No samples available in the requested time span");
            }
            for (int i = 0; i < FftSize / 2; i++)
            {
                // The average power is scaled by 16 before conversion to dB, and the calibration
                // offset is added. At least one frame has been computed at this point.
                frequencyData[i] = (float)(10 * Math.Log10(interimFrequencyData[i] / calculations * 16)) + calibrationLevel;
            }

            progress.Report(100);
            return frequencyData;
        }

        /// <summary>
        /// Create Hann window function values
        /// </summary>
        /// <param name="windowSize">Size of window and array</param>
        /// <returns>Array with window function values</returns>
        private static float[] CreateWindow(int windowSize)
        {
            float[] window = new float[windowSize];

            // Calculate window function:
            for (int n = 0; n < windowSize; n++)
            {
                // The denominator windowSize - 1 makes the window symmetric, with both ends at 0.
                // For 16384 points, the two middle values at 8191 and 8192 are just under 1.
                window[n] = 0.5f * (1.0f - (float)Math.Cos(2 * Math.PI * n / (windowSize - 1)));
            }

            return window;
        }

        /// <summary>
        /// Calculate A-weighting correction values
        /// </summary>
        /// <param name="dataLength">Length of spectrum</param>
        /// <param name="sampleRate">Sample rate</param>
        /// <returns>Array with A-weighting correction values</returns>
        public static double[] GetAWeighting(int dataLength, double sampleRate)
        {
            // Bin spacing follows FftSize, so dataLength should match the FftSize / 2 bins
            // returned by Calculate. At 48000 Hz each bin is about 2.93 Hz wide.
            long numberOfSamples = FftSize;
            double frequencyResolution = sampleRate / numberOfSamples;

            double[] frequencies = new double[dataLength];
            double[] aWeightings = new double[dataLength];


            for (int i = 0; i < frequencies.Length; i++)
            {
                frequencies[i] = i * frequencyResolution;
            }

            // These are squares of the pole frequencies of the A-weighting response. Subtracting
            // offset adds 2 dB, which brings the curve to about 0 dB at 1 kHz.
            double c1 = Math.Pow(20.6, 2);
            double c2 = Math.Pow(107.7, 2);
            double c3 = Math.Pow(737.9, 2);
            double c4 = Math.Pow(12194.0, 2);
            double offset = -2.0;

            for (int i = 0; i < dataLength; i++)
            {
                double dividend = Math.Pow(frequencies[i], 2);
                double dividendPart1 = c4 * Math.Pow(dividend, 2);
                double dividendPart2 = dividend + c1;
                double dividendPart3 = Math.Sqrt((dividend + c2) * (dividend + c3));
                double dividendPart4 = dividend + c4;

                double divisor = dividendPart2 * dividendPart3 * dividendPart4;

                // Bin 0 has frequency 0, so its numerator is 0 and its result is negative
                // infinity.
                aWeightings[i] = 20 * Math.Log10(dividendPart1 / divisor) - offset;
            }

            return aWeightings;
        }
    }
}
