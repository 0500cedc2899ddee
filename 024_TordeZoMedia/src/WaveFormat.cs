namespace TordeZo.Media
{
    /// <summary>
    /// Format tag of the fmt chunk of a wav file
    /// </summary>
    public enum WaveFormat : ushort
    {
        /// Uncompressed PCM samples (read as 24 bit)
        Uncompressed24Bit = 0x0001,

        /// IMA ADPCM compressed samples
        ImaAdpcm = 0x0011,

        /// Extensible format with 32 bit float samples
        Uncompressed32Bit = 0xFFFE
    }
}
