using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xunit;

namespace ElvaRo.Core.Tests
{
#pragma warning disable 612
    public class DeflateEncoderTests
    {
        private static byte[] Compress(byte[] input)
        {
            // The block header settings are the encoder's public knobs; the standard deflate
            // block types make its output readable by System.IO.Compression.
            DeflateEncoder.BlockWriter.BlockTypeBits = 2;
            DeflateEncoder.BlockWriter.FixedBlockType = 1;
            DeflateEncoder.BlockWriter.DynamicBlockType = 2;
            var target = new MemoryStream();
            using (var deflate = new DeflateEncoder.DeflateOutputStream(target, true))
            {
                deflate.Write(input, 0, input.Length);
            }
            return target.ToArray();
        }

        private static byte[] Inflate(byte[] compressed)
        {
            var result = new MemoryStream();
            using (var inflate = new DeflateStream(new MemoryStream(compressed), CompressionMode.Decompress))
            {
                inflate.CopyTo(result);
            }
            return result.ToArray();
        }

        [Fact]
        public void OutputStreamInflatesBackWithSystemDeflate()
        {
            byte[] text = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Range(0, 2000).Select(i => "point " + (i % 37) + ";")));
            byte[] compressed = Compress(text);
            Assert.True(compressed.Length < text.Length / 4);
            Assert.Equal(text, Inflate(compressed));
        }

        [Fact]
        public void ShortAndEmptyInputRoundTrip()
        {
            byte[] word = Encoding.ASCII.GetBytes("abc");
            Assert.Equal(word, Inflate(Compress(word)));
            Assert.Empty(Inflate(Compress(new byte[0])));
        }
    }
#pragma warning restore 612
}
