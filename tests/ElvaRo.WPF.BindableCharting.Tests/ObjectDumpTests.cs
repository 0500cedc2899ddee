using System;
using ElvaRo.WPF.BindableCharting.Maps;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using Xunit;

namespace ElvaRo.WPF.BindableCharting.Tests
{
    // The object dump: GeneralTypeConverter (the TypeConverter of the chart's objects) turns an object
    // into a byte[] through TreeBinarySerializer and back.
    public class ObjectDumpTests
    {
        [Fact]
        public void ConvertToBytesAndBackRestoresTheObject()
        {
            var header = new MapHeader { m_strName = "World", m_strDescription = "Countries", m_strFileName = "world.md" };
            var converter = new GeneralTypeConverter();

            var bytes = (byte[])converter.ConvertTo(null, null, header, typeof(byte[]));
            var copy = converter.ConvertFrom(null, null, bytes) as MapHeader;

            Assert.NotNull(copy);
            Assert.NotSame(header, copy);
            Assert.Equal("World", copy.Name);
            Assert.Equal("Countries", copy.Description);
            Assert.Equal("world.md", copy.FileName);
        }

        [Fact]
        public void NullIsDumpedAsNullAndNotAsBytes()
        {
            var set = new Serialization.TreeBinarySerializer().Serialize(null);

            Assert.True(set.Null);
            Assert.Null(set.BinDump);
            Assert.Null(new GeneralTypeConverter().ConvertFrom(null, null, null));
        }
    }
}
