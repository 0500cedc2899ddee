using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.ComponentModel;

namespace TordeZo.Media
{
    public class WaveExporter
    {
        /// <summary>
        /// If set to true, the export procedure will stop. Caution: the destination file will not be deleted.
        /// </summary>
        public bool AbortExport = false;

        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Export a .wav file using the given time frame and a defined safety zone.
        /// <param name="sourceFile">Source file path</param>
        /// <param name="from">Start of the desired interval</param>
        /// <param name="to">End of the desired interval</param>
        /// <param name="safetyZoneInMsBefore">The duration in milliseconds with which the given time frame shall be exceeded at the front. If set to null,
        /// security bits will not be added at the front. The left-over of the exceeded period is then just filled with zeroes in order to fill up the
        /// block size because of the compressed applied.</param>
        /// <param name="destinationFile">Target file path</param>
        /// <param name="fillSilenceInMsAfterAt_n">Sets the number of milliseconds to be filled with 0-samples on the verge of the given end if missing.</param>
        /// </summary>
        public void Export(string sourceFile, DateTime from, DateTime to, double safetyZoneInMsBefore, string destinationFile, double fillSilenceInMsAfterAt_n)
        {
            // Read source file
            BinaryReader sourceReader = new BinaryReader(File.Open(sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read));
            WaveFile waveFile = new WaveFile();
            waveFile.Parse(sourceReader);

            // Check masterClock
            DateTime masterClock;
            if (!DateTime.TryParse(waveFile.OriginatorDate, out masterClock))
                throw new Exception(string.Format("Invalid master clock stored in file {0}.", sourceFile));
            // The bext date holds only the calendar day; TimeReference counts samples since
            // midnight, so dividing by SampleRate gives the recording start. Example: 48000 at
            // 16000 Hz adds 3000 ms.
            masterClock = masterClock.Add(TimeSpan.FromMilliseconds((double)waveFile.TimeReference / waveFile.SampleRate * 1000));
            
            // Gap is how far the requested start lies after the first recorded sample; it sets how
            // much source data is skipped.
            TimeSpan gap = from - masterClock;
            // A start up to 10 ms before the recording is tolerated and clamped to the file start;
            // anything earlier cannot be served from this file.
            if (gap < TimeSpan.FromMilliseconds(-10))
                throw new Exception("Audiofile too late.");
            if (gap < TimeSpan.Zero)
                gap = TimeSpan.Zero;

            // Copy header
            sourceReader.BaseStream.Seek(0, SeekOrigin.Begin);
            byte[] header = sourceReader.ReadBytes((int)waveFile.DataPosition);

            // Calculate start position
            switch (waveFile.WaveFormat)
            {
                case WaveFormat.ImaAdpcm:
                    // The 505-samples-per-block arithmetic below is only applied to mono ADPCM
                    // files.
                    if (waveFile.Channels != 1)
                    {
                        sourceReader.Dispose();
                        throw new Exception("Undefined file format!");
                    }

                    // Samples of the source that lie before the requested start.
                    long sampleCountBefore = (long)(gap.TotalSeconds * waveFile.SampleRate);
                    if (sampleCountBefore > 0)
                    {
                        // Each ADPCM block is taken as 505 samples. Example: 1200 samples before
                        // gives 3 blocks, and seeking to block 2 starts in the block that contains
                        // the start point, so decoding can begin on a block boundary.
                        int blockCountBefore = (int)Math.Ceiling(sampleCountBefore / 505d);
                        sourceReader.BaseStream.Position = waveFile.DataPosition + (blockCountBefore - 1) * waveFile.BlockAlign;
                    }
                    break;

                case WaveFormat.Uncompressed24Bit:
                case WaveFormat.Uncompressed32Bit:
                    long sampleCountBeforeUncompressed = (long)(gap.TotalSeconds * waveFile.SampleRate);
                    // Uncompressed frames are BlockAlign bytes each, so the offset is exact to the
                    // sample.
                    sourceReader.BaseStream.Position = waveFile.DataPosition + sampleCountBeforeUncompressed * waveFile.BlockAlign;
                    break;

                default:
                    sourceReader.Dispose();
                    throw new Exception("Unsupported format!");
            }

            // Calculate wave length
            TimeSpan length = to - from;
            if (length <= TimeSpan.Zero)
                throw new Exception("Invalid interval.");

            long dataLength = 0;
            switch (waveFile.WaveFormat)
            {
                case WaveFormat.ImaAdpcm:
                    // Whole blocks are copied, so the length is rounded up to the next block.
                    // Example: 1000 samples need 2 blocks of BlockAlign bytes.
                    long sampleCountAfter = (long)(length.TotalSeconds * waveFile.SampleRate);
                    if (sampleCountAfter > 0)
                    {
                        // How many blocks are required?
                        dataLength = (int)Math.Ceiling(sampleCountAfter / 505d) * waveFile.BlockAlign;
                    }
                    break;

                case WaveFormat.Uncompressed24Bit:
                case WaveFormat.Uncompressed32Bit:
                    // The cast to int limits this length to int range.
                    dataLength = (int)((long)(length.TotalSeconds * waveFile.SampleRate) * waveFile.BlockAlign);
                    break;

                default:
                    throw new Exception("Unsupported format!");
            }
            

            // The output never claims more data than the source data chunk holds after the start.
            if (waveFile.DataLength - (sourceReader.BaseStream.Position - waveFile.DataPosition) < dataLength)
                dataLength = waveFile.DataLength - (sourceReader.BaseStream.Position - waveFile.DataPosition);

            // Alter header         
            if (Encoding.ASCII.GetString(header, 0, 4) != "RIFF")
                throw new ArgumentException("Not a wav file.");
            if (Encoding.ASCII.GetString(header, 8, 4) != "WAVE")
                throw new ArgumentException("Not a wav file - RIFF format not 'WAVE'.");
            // The RIFF size counts everything after its own 8 bytes: the header and the new data.
            BitConverter.GetBytes((int)(header.Length + dataLength - 8)).CopyTo(header, 4);

            // The header copy is walked chunk by chunk after the 12-byte RIFF/WAVE preamble to
            // patch fields in place.
            int pos = 12;
            while (pos < header.Length)
            {
                string chunkID = Encoding.ASCII.GetString(header, pos, 4); pos += 4;
                int chunkSize = BitConverter.ToInt32(header, pos); pos += 4;

                switch (chunkID)
                {
                    case "bext":
                        // Offset 320 skips Description, Originator and OriginatorReference to
                        // OriginatorDate; the time follows 10 bytes later and TimeReference 8
                        // bytes after that.
                        Encoding.ASCII.GetBytes(from.AddMilliseconds(safetyZoneInMsBefore).ToString("yyyy-MM-dd")).CopyTo(header, pos + 256 + 32 + 32);
                        Encoding.ASCII.GetBytes(from.AddMilliseconds(safetyZoneInMsBefore).ToString("HH:mm:ss")).CopyTo(header, pos + 256 + 32 + 32 + 10);

                        TimeSpan tod = from.AddMilliseconds(safetyZoneInMsBefore).TimeOfDay;
                        // TimeReference is rewritten as samples since midnight for the new start.
                        // Example: 00:00:02 at 16000 Hz gives 32000.
                        BitConverter.GetBytes((long)((tod.TotalMilliseconds / 1000d) * waveFile.SampleRate)).CopyTo(header, pos + 256 + 32 + 32 + 10 + 8);

                        pos += chunkSize;
                        break;
                    case "data":
                        byte[] dataSize = BitConverter.GetBytes((int)dataLength);
                        // Steps back onto the size field just read so it is overwritten with the
                        // new data length; the loop then continues on the next position.
                        pos -= 4;
                        dataSize.CopyTo(header, pos); pos += 4;
                        break;

                    default:
                        pos += chunkSize;
                        break;
                }
            }

            // Save the new wav file
            using (BinaryWriter destinationWriter = new BinaryWriter(File.Open(destinationFile, FileMode.Create, FileAccess.ReadWrite, FileShare.Write)))
            {
                destinationWriter.Write(header);

                // Copy actual data
                Stream sourceStream = sourceReader.BaseStream;
                Stream destinationStream = destinationWriter.BaseStream;

                // Copying starts at the position chosen above and stops after dataLength bytes.
                long endPosition = sourceStream.Position + dataLength;

                //Berechnung der Anzahl der Loop-Durchgänge und Byte-Postionen
                double steps = (dataLength * fillSilenceInMsAfterAt_n) / ((to - from).TotalMilliseconds) + 1;

                int i = 0;
                while (sourceStream.Position < endPosition)
                {
                    OnProgressChanged(new ProgressChangedEventArgs(i++, null));
                    // Returning here leaves a partially written destination file.
                    if (AbortExport)
                        return; // And exit method
                    else
                    {
                        // The last pass is shortened so no bytes past endPosition are read.
                        var length2 = Math.Min(steps, endPosition - sourceStream.Position);
                        destinationWriter.Write(sourceReader.ReadBytes((int)length2));
                    }

                }
                // A final event with 100 marks completion.
                OnProgressChanged(new ProgressChangedEventArgs(100, null));
            }

        }

        private void OnProgressChanged(ProgressChangedEventArgs e)
        {
            if (ProgressChanged != null)
                ProgressChanged(this, e);
        }
    }
} 
