using System;

namespace TordeZo.Media
{
    /// <summary>
    /// Reads the samples of a wav file's data chunk as normalized floats
    /// </summary>
    internal interface ISamplesReader
    {
        /// <summary>
        /// Moves the reader to the given time and returns the number of samples before it
        /// </summary>
        long SeekAndReturnSamples(TimeSpan timeSpan);

        /// <summary>
        /// Fills the buffer of the event args; Samples is set to the number of samples read
        /// </summary>
        void GetSamples(NewFrameRequestedEventArgs eventArgs);
    }
}
