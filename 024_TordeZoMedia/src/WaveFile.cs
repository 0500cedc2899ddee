using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;

namespace TordeZo.Media
{
    public class WaveFile
    {
        /// <summary>
        /// Gets the format of the wave file.
        /// </summary>
        public WaveFormat WaveFormat { get; private set; }

        /// <summary>
        /// Gets the number of channels.
        /// </summary>
        public short Channels { get; private set; }

        /// <summary>
        /// Gets the number of samples per channel per seconds.
        /// </summary>
        public int SampleRate { get; private set; }

        /// <summary>
        /// Gets the average number of bytes per second.
        /// </summary>
        public int AverageBytesPerSecond { get; private set; }

        /// <summary>
        /// Gets the size of a data block. For uncompressed files this equals to BytesPerSample * Channels. For ADPCM the block size is different.
        /// </summary>
        public short BlockAlign { get; private set; }

        /// <summary>
        /// Gets the number of bits per single sample in compressed format.
        /// </summary>
        public short BitsPerSample { get; private set; }

        #region bext chunk

        /// <summary>
        /// Gets a textual description of the content of the wav file.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Gets the name of the creator of the content.
        /// </summary>
        public string Originator { get; private set; }

        /// <summary>
        /// Gets a reserved field.
        /// </summary>
        internal string OriginatorReference { get; private set; }

        /// <summary>
        /// Gets the creation date in the format yyyy-mm-dd.
        /// </summary>
        public string OriginatorDate { get; private set; }

        /// <summary>
        /// Gets the creation date in the format hh:mm:ss.
        /// </summary>
        internal string OriginatorTime { get; private set; }

        /// <summary>
        /// Gets the number of samples since midnight when the first sample of the data was recorded.
        /// </summary>
        public long TimeReference { get; private set; }

        /// <summary>
        /// Gets the version of the Broadcast Wav format.
        /// </summary>
        public short Version { get; private set; }

        /// <summary>
        /// Gets the binary coding of some cues towards the loudness parameters of the file data.
        /// </summary>
        internal byte[] UMID { get; private set; }

        /// <summary>
        /// Gets the EBU_R128 standardized Integrated Loudness Value of the file in LUFS multiplied by 100.
        /// </summary>
        internal short LoudnessValue { get; private set; }

        /// <summary>
        /// Gets the EBU_R128 standardized Loudness Range of the file in LU multiplied by 100.
        /// </summary>
        internal short LoudnessRange { get; private set; }

        /// <summary>
        /// Gets the highest value of the true peak level of the waveform in dBTP times 100.
        /// </summary>
        internal short MaxTruePeakLevel { get; private set; }

        /// <summary>
        /// Gets the highest value of the momentary loudness level of the waveform in LUFS times 100.
        /// </summary>
        internal short MaxMomentaryLoudness { get; private set; }

        /// <summary>
        /// Gets the highest value of the shortterm loudness level of the waveform in LUFS time 100.
        /// </summary>
        internal short MaxShortTermLoudness { get; private set; }

        /// <summary>
        /// Gets a description of the coding processes applied to the audio data.
        /// </summary>
        public string CodingHistory { get; private set; }

        #endregion bext chunk

        /// <summary>
        /// Gets the length of the wav file's data in Bytes.
        /// </summary>
        public long DataLength { get; private set; }

        /// <summary>
        /// Gets the position in the wav file where the data part starts.
        /// </summary>
        public long DataPosition { get; private set; }

        /// <summary>
        /// Parses the file's header.
        /// </summary>
        public void Parse(BinaryReader reader)
        {
            // Parse leaves the reader positioned at the first data byte, which the exporter relies
            // on.
            if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF")                // Chunk ID
                throw new ArgumentException("Not a wav file.");

            reader.ReadUInt32();                                                  // Chunk Size

            if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "WAVE")                // Format
                throw new ArgumentException("Not a wav file - RIFF format not 'WAVE'.");

            Stream stream = reader.BaseStream;

            // Chunks are read in file order; fmt and bext must come before data because parsing
            // stops at the data chunk.
            while (stream.Position < stream.Length)
            {
                string chunkId = Encoding.ASCII.GetString(reader.ReadBytes(4));
                int chunkSize = reader.ReadInt32();

                switch (chunkId)
                {
                    case "fmt ":
                        ParseFmtChunk(reader, chunkSize);
                        break;
                    case "bext":
                        ParseBextChunk(reader, chunkSize);
                        break;
                    case "data":
                        // The data size is the declared chunk size and is not checked against the
                        // actual stream length.
                        DataLength = chunkSize;
                        DataPosition = stream.Position;
                        return;
                    default:
                        // Unknown chunks are skipped by their declared size.
                        stream.Position += chunkSize;
                        break;
                }
            }
        }

        private void ParseFmtChunk(BinaryReader reader, int dataLength)
        {
            // 16 bytes is the size of the common fields read below.
            if (dataLength < 16)
                throw new ArgumentException("Not a wav file - missing format Chunk.");

            long chunkStart = reader.BaseStream.Position;
            WaveFormat = (WaveFormat)reader.ReadUInt16();
            Channels = reader.ReadInt16();
            SampleRate = reader.ReadInt32();
            AverageBytesPerSecond = reader.ReadInt32();
            BlockAlign = reader.ReadInt16();
            BitsPerSample = reader.ReadInt16();

            // Extension fields are only consumed for formats listed here; any extra bytes in the
            // fmt chunk beyond what is read are skipped by the declared chunk size afterwards.
            switch (WaveFormat)
            {
                case WaveFormat.ImaAdpcm:
                    reader.ReadInt16(); // extra info size
                    // The exporter assumes 505 samples per block and does not use this value.
                    reader.ReadInt16(); // samples per block (1014 for MediaFoundationADPCM encoder)
                    break;

                case WaveFormat.Uncompressed32Bit:
                    reader.ReadInt16(); // extra info size
                    reader.ReadInt16(); // valid bits
                    reader.ReadInt32(); // channel mask
                    // Read only to advance the reader; the sub-format is not stored.
                    Guid extensionSubFormat = new Guid(reader.ReadBytes(16)); // guid
                    break;
            }

            reader.BaseStream.Position = chunkStart + dataLength;
        }

        private void ParseBextChunk(BinaryReader reader, int dataLength)
        {
            // The fixed part of a bext chunk is 602 bytes; anything beyond it is coding history.
            if (dataLength < 602)                                                              // 256 + 32 + 32 + 10 + 8 + 8 + 2 + 64 + 2 + 2 + 2 + 2 + 2 + 180 = 602
                throw new ArgumentException("Some information missing in file.");

            Description = Encoding.ASCII.GetString(reader.ReadBytes(256)).Trim('\0');
            Originator = Encoding.ASCII.GetString(reader.ReadBytes(32)).Trim('\0');
            OriginatorReference = Encoding.ASCII.GetString(reader.ReadBytes(32)).Trim('\0');
            // Date and time are kept untrimmed as fixed-width text.
            OriginatorDate = Encoding.ASCII.GetString(reader.ReadBytes(10));
            OriginatorTime = Encoding.ASCII.GetString(reader.ReadBytes(8));
            TimeReference = reader.ReadInt64();
            Version = reader.ReadInt16();

            // Every version branch consumes 254 bytes after Version so the reader ends at the
            // coding history; an unknown version consumes nothing and leaves the reader offset.
            switch (Version)
            {
                case 0:
                    reader.ReadBytes(254);
                    break;

                case 1:
                    UMID = reader.ReadBytes(64);
                    // The reserved area after the UMID is skipped.
                    reader.ReadBytes(190);
                    break;

                case 2:
                    UMID = reader.ReadBytes(64);
                    LoudnessValue = reader.ReadInt16();
                    LoudnessRange = reader.ReadInt16();
                    MaxTruePeakLevel = reader.ReadInt16();
                    MaxMomentaryLoudness = reader.ReadInt16();
                    MaxShortTermLoudness = reader.ReadInt16();
                    // The remaining reserved bytes complete the 254-byte block.
                    reader.ReadBytes(180);
                    break;
            }

            // Coding history takes the bytes between the fixed part and the declared chunk size.
            if (dataLength > 602)
                CodingHistory = Encoding.ASCII.GetString(reader.ReadBytes(dataLength - 602)).Trim('\0');
        }

        /// <summary>
        /// Calculates the length of the data part.
        /// </summary>
        public double DataLengthInSeconds()
        {
            switch (WaveFormat)
            {
                case WaveFormat.ImaAdpcm:

                    // Blocks times 505 samples per block, divided by rate. Example: 100 blocks at
                    // 16000 Hz give about 3.16 s.
                    return ((double)DataLength / BlockAlign) * 505d / SampleRate;

                case WaveFormat.Uncompressed24Bit:
                case WaveFormat.Uncompressed32Bit:

                    // Bytes over frame size gives frames per channel; dividing by rate gives
                    // seconds.
                    return (double)DataLength / BlockAlign / SampleRate;

                default:
                    throw new Exception("Unsupported format!");
            }
        }
    }
}
