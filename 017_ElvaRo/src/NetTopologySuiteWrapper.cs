/*
 * Holds map metadata read from XML: a MapInfo lists LayerInfo entries, each tying a layer file to
 * a title, a layer type, an encoding and a LayerFieldInfo of column indices. The point, line and
 * area subclasses read those indices from named elements in a fixed forward order, then read the
 * data index list, and then close their reader.
 */
using System.Collections.Generic;

internal class LayerFieldInfo {
    /// <summary>
    /// -1 marks an index that has not been read.
    /// </summary>
    internal int NameIndex = -1;
    internal List<int> DataIndices = new List<int>();
    public LayerFieldInfo() {
    }
    /// <summary>
    /// ReadToFollowing only moves forward, so each name must come after the last element read; if
    /// it is not found, the reader sits at its end and the content read throws.
    /// </summary>
    protected int ReadInt(System.Xml.XmlReader reader, string elementName) {
        reader.ReadToFollowing(elementName);
        return reader.ReadElementContentAsInt();
    }
    protected string ReadString(System.Xml.XmlReader reader, string elementName) {
        reader.ReadToFollowing(elementName);
        return reader.ReadElementContentAsString();
    }
    protected void ReadDataIndices(System.Xml.XmlReader reader) {
        reader.ReadToFollowing(jjkxj.mudtt(79700));
        // This is skipped when the container element is absent, which leaves DataIndices empty.
        if (reader.NodeType == System.Xml.XmlNodeType.Element) {
            // A subtree reader stops at the container's end, so the search for later entries
            // cannot reach elements outside it.
            System.Xml.XmlReader subReader = reader.ReadSubtree();
            int number = 1;
            subReader.ReadToFollowing(jjkxj.mudtt(79765));
            while (subReader.NodeType == System.Xml.XmlNodeType.Element) {
                DataIndices.Add(subReader.ReadElementContentAsInt());
                // Later entries are matched by a numbered name: the prefix plus 1, then plus 2,
                // and so on; the loop stops at the first missing number.
                string nextName = jjkxj.mudtt(79848) + number.ToString();
                subReader.ReadToFollowing(nextName);
                number++;
            }
            subReader.Close();
        }
    }
}
internal class LayerInfo {
    internal string FileName;
    internal string Title;
    internal LayerFieldInfo FieldInfo;
    internal ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType LayerType = ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Other;
    internal System.Text.Encoding Encoding = System.Text.Encoding.UTF8;
    public LayerInfo() {
    }
}
internal class AreaFieldInfo : LayerFieldInfo {
    internal int IdIndex = -1;
    internal int ParentIndex = -1;
    internal int CategoryIndex = -1;
    internal int SubCategoryIndex = -1;
    public AreaFieldInfo() {
    }
    internal void Read(System.Xml.XmlReader reader) {
        IdIndex = ReadInt(reader, jjkxj.mudtt(79850));
        NameIndex = ReadInt(reader, jjkxj.mudtt(79400));
        CategoryIndex = ReadInt(reader, jjkxj.mudtt(79394));
        SubCategoryIndex = ReadInt(reader, jjkxj.mudtt(79423));
        ReadDataIndices(reader);
        // Closing the reader here ends the caller's reader too, so each reader serves only one
        // Read.
        reader.Close();
    }
}
internal class MapInfo {
    internal string MapName;
    internal string Description;
    internal int VersionMajor = -1;
    internal int VersionMinor = -1;
    internal List<LayerInfo> Layers = new List<LayerInfo>();
    public MapInfo() {
    }
}
internal class PointFieldInfo : LayerFieldInfo {
    internal int IdIndex = -1;
    public PointFieldInfo() {
    }
    internal void Read(System.Xml.XmlReader reader) {
        IdIndex = ReadInt(reader, jjkxj.mudtt(79375));
        NameIndex = ReadInt(reader, jjkxj.mudtt(79365));
        ReadDataIndices(reader);
        reader.Close();
    }
}
internal class LineFieldInfo : LayerFieldInfo {
    internal int ParentIndex = -1;
    internal int RankIndex = -1;
    internal int TypeIndex = -1;
    internal int SizeIndex = -1;
    public LineFieldInfo() {
    }
    internal void Read(System.Xml.XmlReader reader) {
        NameIndex = ReadInt(reader, jjkxj.mudtt(79391));
        ParentIndex = ReadInt(reader, jjkxj.mudtt(79465));
        RankIndex = ReadInt(reader, jjkxj.mudtt(79481));
        TypeIndex = ReadInt(reader, jjkxj.mudtt(79472));
        SizeIndex = ReadInt(reader, jjkxj.mudtt(79479));
        ReadDataIndices(reader);
        reader.Close();
    }
}
