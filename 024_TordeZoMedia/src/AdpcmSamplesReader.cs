/*
 * Turns mono ADPCM blocks from a stream into normalized float samples for ISamplesReader callers,
 * counting every block as 505 samples. Each block starts with a 4-byte header that sets the
 * predictor and step index and yields one sample directly. The block's remaining bytes are split
 * into nibbles, queued in pendingNibbles and decoded through the shared decoderState. Nibbles
 * beyond what a request needs stay queued for the next GetSamples call. SeekAndReturnSamples
 * clears them, moves to a block start and decodes forward to the target through GetSamples.
 */
using System.Collections.Generic;
using System.IO;

namespace TordeZo.Media
{
    /// <summary>
    /// Read samples from ADPCM stream
    /// </summary>
    internal class AdpcmSamplesReader : ISamplesReader
    {
        BinaryReader reader;
        Stream stream;
        long dataOffset;
        int samplesPerSecond;
        private readonly short blockBytes; // Block size in bytes
        int bufferSize;
        readonly AdpcmDecoder decoder;
        readonly byte[] blockBuffer;
        private AdpcmDecoder.AdpcmState decoderState;
        /// <summary>
        /// Queue of codes already read from the stream but not yet decoded. It persists between
        /// GetSamples calls and is cleared on each seek.
        /// </summary>
        readonly List<byte> pendingNibbles;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="binaryReader">Reader for ADPCM encoded streams</param>
        /// <param name="offset">Position in stream where data begins</param>
        /// <param name="sampleRate">Sample rate</param>
        /// <param name="blockSize">Block size in bytes</param>
        public AdpcmSamplesReader(BinaryReader binaryReader, long offset, int sampleRate, short blockSize)
        {
            if (sampleRate <= 0 || blockSize < 4)
            {
                throw new InvalidDataException("Invalid wave format header");
            }
            pendingNibbles = new List<byte>();
            reader = binaryReader;
            stream = reader.BaseStream;
            dataOffset = offset;
            samplesPerSecond = sampleRate;
            blockBytes = blockSize;
            // Example: 48000 Hz with 256-byte blocks gives 48000 * 256 / 505 = 24332. Only
            // blockBytes bytes are read at a time, so the buffer is never shorter than that.
            bufferSize = samplesPerSecond * blockBytes / 505;
            int data = bufferSize, chunkSize = data;
            blockBuffer = new byte[System.Math.Max(chunkSize, blockBytes)];

            // This runs before decoder is assigned. It works because a zero offset never reaches
            // GetSamples, which uses decoder.
            SeekAndReturnSamples(System.TimeSpan.Zero);
        
            decoder = new AdpcmDecoder();
        }

        public long SeekAndReturnSamples(System.TimeSpan timeSpan)
        {
            // Nibbles left from before the seek belong to the old position.
            pendingNibbles.Clear();
            decoderState.StepIndex = 0;
            // Reset stream to begin of data
            stream.Position = dataOffset;
            long sampleCount = (long)(timeSpan.TotalSeconds * samplesPerSecond);
            if (sampleCount > 0)
            {
                // Pre fill buffers when starting the stream (for adpcm)
                int startBuffers = (int) System.Math.Ceiling(sampleCount / 505.0);
                // Example: sampleCount 1000 gives startBuffers 2, so the stream moves to the
                // second block and 1000 - 505 - 1 = 494 samples are decoded and discarded. The
                // rest of that block stays queued for the next read.
                stream.Position = dataOffset + (startBuffers - 1) * blockBytes;
                int preFilledSamples = (int)(sampleCount - (startBuffers - 1) * 505) - 1;
                GetSamples(new NewFrameRequestedEventArgs(preFilledSamples));
            }
            return sampleCount;
        }

        public void GetSamples(NewFrameRequestedEventArgs eventArgs)
        {
            int requiredSamples = eventArgs.Samples;

            // Fill sound buffer with samples left from last call
            int getSmp = 0;
            for (; (pendingNibbles.Count > 0) && (getSmp < requiredSamples); getSmp++)
            {
                // Dividing by 2^31 maps the shifted 16-bit value into the range -1 to just under
                // 1.
                eventArgs.Buffer[getSmp] = decoder.DecodeSample(pendingNibbles[0], ref decoderState) / 2147483648f;
                pendingNibbles.RemoveAt(0);
            }

            // Blocks are read only for what the queue could not supply. The loop also stops once
            // the request or the buffer is full.
            int blocks = (int) System.Math.Ceiling((requiredSamples - getSmp) / 505.0);
            for (int block = 0; block < blocks; block++)
            {
                if (getSmp >= requiredSamples || getSmp >= eventArgs.Buffer.Length)
                {
                    break;
                }

                int bytesRead =  reader.Read(blockBuffer, 0, blockBytes);

                // A read shorter than a header means the data has ended. The request then reports
                // only the samples produced so far.
                if (bytesRead < 4)
                {
                    eventArgs.Samples = getSmp;
                    return;
                }

                int index = 0;
                while (index < bytesRead)
                {
                    if (index == 0)
                    {
                        // First time (frame header)
                        decoderState.Predictor = blockBuffer[0] | (blockBuffer[1] << 8);
                        // Shifting left and then right sign-extends the little-endian 16-bit
                        // value, so bytes 0xFF 0xFF become -1 rather than 65535.
                        decoderState.Predictor <<= 16;
                        decoderState.Predictor >>= 16;
                        decoderState.StepIndex = blockBuffer[2];
                        eventArgs.Buffer[getSmp] = (decoderState.Predictor << 16) / 2147483648f;
                        // A nonzero fourth header byte, or a step index above 88, ends the
                        // request. The header sample has been written by then but is not counted.
                        if (blockBuffer[3] != 0)
                        {
                            eventArgs.Samples = getSmp;
                            return; // according flv spec
                        }

                        if (decoderState.StepIndex > 88)
                        {
                            eventArgs.Samples = getSmp;
                            return; // according flv spec
                        }

                        index += 4;
                        getSmp++;
                    }
                    else
                    {
                        // adpcm samples
                        pendingNibbles.Add((byte)(blockBuffer[index] & 0x0f));
                        // The high nibble follows the low one, so each data byte yields two codes,
                        // low first.
                        pendingNibbles.Add((byte)((blockBuffer[index] >> 4) & 0x0f));
                        index += 1;
                    }
                }
                // Fill sound buffer with samples left from Adpcm buffer
                for (; (pendingNibbles.Count > 0) && (getSmp < requiredSamples); getSmp++)
                {
                    eventArgs.Buffer[getSmp] = decoder.DecodeSample(pendingNibbles[0], ref decoderState) / 2147483648f;
                    pendingNibbles.RemoveAt(0);
                }
            }
        
            eventArgs.Samples = getSmp;
        }
    }
}
