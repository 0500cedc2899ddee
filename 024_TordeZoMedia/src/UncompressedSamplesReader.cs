/*
 * Reads interleaved PCM samples from a wave data chunk as normalized floats. 24-bit integers are
 * shifted into the top bytes of an int and scaled, while 32-bit data is read directly as floats. A
 * seek converts a time into a byte offset from the data start and returns the interleaved sample
 * count that the player uses as its position.
 */
using System.IO;

namespace TordeZo.Media
{
    /// <summary>
    /// Reader for uncompressed samples
    /// </summary>
    internal class UncompressedSamplesReader : ISamplesReader
    {
        private readonly BinaryReader reader;
        private readonly Stream stream;
        private readonly long dataOffset;
        private readonly WaveFormat format;
        private readonly int rate;
        private readonly short blockSize;
        private readonly int channelCount;   // Samples frame count; e.g. 2 for two channels
        private readonly int bytesPerSecond;
        private readonly byte[] byteBuffer;
        /// <summary>
        /// blockAlign / channels, for example 6 / 2 = 3 for 24-bit stereo.
        /// </summary>
        private readonly int bytesPerSample;   // Bytes per sample

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="binaryReader">Reader for uncompressed samples</param>
        /// <param name="offset">Position in stream where data begins</param>
        /// <param name="waveFormat">Uncompressed wave format</param>
        /// <param name="sampleRate">Sample rate</param>
        /// <param name="blockAlign">Block align from wav file</param>
        /// <param name="channels">Number of audio channels</param>
        public UncompressedSamplesReader(BinaryReader binaryReader, long offset, WaveFormat waveFormat, int sampleRate, short blockAlign, int channels)
        {
            if (sampleRate <= 0 || blockAlign <= 0 || channels <= 0 || blockAlign % channels != 0)
            {
                throw new InvalidDataException("Invalid wave format header");
            }
            reader = binaryReader;
            stream = reader.BaseStream;
            dataOffset = offset;
            format = waveFormat;
            rate = sampleRate;
            blockSize = blockAlign;
            channelCount = channels;
            bytesPerSample = blockSize / channelCount;
            bytesPerSecond = rate * blockSize;
            int data = bytesPerSecond, chunkSize = data;
            // Holds one second of data, for example 48000 * 6 = 288000 bytes. A single 24-bit
            // request must fit in it, since Read is asked for eventArgs.Samples * bytesPerSample
            // bytes.
            byteBuffer = new byte[chunkSize];

            SeekAndReturnSamples(System.TimeSpan.Zero);
        }

        public long SeekAndReturnSamples(System.TimeSpan timeSpan)
        {
            // Example: 1.5 s at 48000 Hz is 72000 frames. For stereo 24-bit the stream moves
            // 432000 bytes past the data start, and 144000 is returned.
            long sampleCount = (long)(timeSpan.TotalSeconds * rate);
            stream.Position = dataOffset + sampleCount * channelCount * bytesPerSample;
            return sampleCount * channelCount;
        }

        public void GetSamples(NewFrameRequestedEventArgs eventArgs)
        {
            switch (format)
            {
                case WaveFormat.Uncompressed24Bit:
                    // Samples here counts interleaved channel values, not frames.
                    int requiredSize = eventArgs.Samples * bytesPerSample;
                    int bytesRead = reader.Read(byteBuffer, 0, requiredSize);
                    eventArgs.Samples = bytesRead / bytesPerSample;

                    if (bytesRead == 0)
                    {
                        return;
                    }

                    int buffer = 0; 
                    for (int i = 0; i < bytesRead; i += bytesPerSample)
                    {
                        // Convert sample from signed int 24 to normalized float
                        int sample = 0;
                        for (int j = 1; j <= bytesPerSample; j++)
                        {
                            // * binds tighter than <<, so three bytes land at bits 8, 16 and 24
                            // and the top byte carries the sign. For example, bytes 00 00 80 give
                            // int.MinValue, which scales to -1.0.
                            sample += byteBuffer[i + j - 1] << 8 * j;
                        }
                        eventArgs.Buffer[buffer] = sample / 2147483648f;
                        buffer++;
                    }
                    break;
                case WaveFormat.Uncompressed32Bit:
                    // Skip empty samples in the end of file
                    long remainingLength = stream.Length - stream.Position;
                    // The limit is the end of the stream, not the end of the data chunk.
                    if (remainingLength < eventArgs.Samples * bytesPerSample)
                    {
                        eventArgs.Samples = (int) (remainingLength / bytesPerSample);
                    }
                
                    for (int i = 0; i < eventArgs.Samples; i++)
                    {
                        eventArgs.Buffer[i] = reader.ReadSingle();
                    }
                    break;
                default:
                    // Only the two uncompressed formats are decoded. The constructor accepts any
                    // format value, so any other format fails here on the first read.
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }

}
