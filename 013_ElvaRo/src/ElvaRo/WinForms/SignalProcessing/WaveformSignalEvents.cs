using System;

namespace ElvaRo.WinForms.SignalProcessing
{
    /// <summary>
    /// State information for the data generator status monitor command that is called from the worker thread.
    /// </summary>
    public class DataGeneratedEventArgs
    {
        /// <summary>
        /// Timestamp of the first sample in a set.
        /// </summary>
        public double FirstSampleTimeStamp;

        /// <summary>
        /// Signal data from all channels in one timestamp instance.
        /// </summary>
        public double[][] Samples;

        /// <summary>
        /// Status of generation.
        /// </summary>
        public DataGeneratedStatus Status;

        /// <summary>
        /// Generated signal data.
        /// </summary>
        /// <param name="samples">Generated sample data. The first dimesion is channel index.</param>
        /// <param name="firstSampleTimeStamp">Timestamp of the firs sample in the set.</param>
        /// <param name="status">Status of data generation.</param>
        public DataGeneratedEventArgs(double[][] samples, double firstSampleTimeStamp,
                                      DataGeneratedStatus status)
        {
            FirstSampleTimeStamp = firstSampleTimeStamp;
            // The array is stored by reference, with the first index as the channel, so later
            // writes to it by the caller show up here.
            Samples = samples;
            Status = status;
        }
    }

    /// <summary>
    /// Start informaton.
    /// </summary>
    public class StartedEventArgs
    {
        /// <summary>
        /// Bits per sample value.
        /// </summary>
        public int BitsPerSample;

        /// <summary>
        /// How many data channels in the generator.
        /// </summary>
        public int ChannelCount;

        /// <summary>
        /// Samples per second.
        /// </summary>
        public double SamplesPerSecond;

        /// <summary>
        /// Create a start event object.
        /// </summary>
        /// <param name="samplesPerSecond"></param>
        /// <param name="bitsPerSample"></param>
        /// <param name="channelCount"></param>
        public StartedEventArgs(double samplesPerSecond, int bitsPerSample, int channelCount)
        {
            // The sample rate is a double, so rates that are not whole numbers can be passed
            // through.
            BitsPerSample = bitsPerSample;
            ChannelCount = channelCount;
            SamplesPerSecond = samplesPerSecond;
        }
    }

    /// <summary>
    /// Information about a marker
    /// </summary>
    public class MarkerReadEventArgs
    {
        /// <summary>
        /// Marker type.
        /// </summary>
        public int MarkerType;

        /// <summary>
        /// Time stamp in 100 nano secs.
        /// </summary>
        public double TimeStamp;

        /// <param name="markerType">Type code of the marker. </param>
        /// <param name="timeStamp">Absolute time when the marker has been read in ticks. 
        /// One tick is one 100 nano seconds (i.e. 10 000 ticks equals one millisecond).</param>
        public MarkerReadEventArgs(int markerType, double timeStamp)
        {
            MarkerType = markerType;
            // The time is in ticks of 100 ns, so 10 000 ticks is 1 ms and 10 000 000 ticks is 1 s.
            TimeStamp = timeStamp;
        }
    }
}
