/*
 * Holds map-layer metadata read from XML. Each layer gets a descriptor holding its name, file,
 * type, encoding and parsed info, and a collection record groups the descriptors. The three info
 * variants each read a fixed sequence of integer elements and then an index list. Because
 * ReadToFollowing only moves forward, the elements must appear in the XML in the same order as the
 * Read calls. Each Read closes the reader it was given.
 */
using ElvaRo.WinForms.Charting;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Utils = global::StringTable;

internal class MapLayerXmlInfoBase
{
	/// <summary>
	/// Stays -1 until a Read call fills it in.
	/// </summary>
	internal int m_iId = -1;
	internal List<int> m_listIndices = new List<int>();

	public MapLayerXmlInfoBase()
	{
	}

	protected int ReadInt( XmlReader reader, string elementName )
	{
		// The return value of ReadToFollowing is ignored, so a missing element shows up as an
		// exception from the content read.
		reader.ReadToFollowing( elementName );
		return reader.ReadElementContentAsInt();
	}

	protected string ReadString( XmlReader reader, string elementName )
	{
		reader.ReadToFollowing( elementName );
		return reader.ReadElementContentAsString();
	}

	protected void ReadIndexList( XmlReader reader )
	{
		reader.ReadToFollowing( Utils.Get( 61325 ) );
		// If the list element is absent, the reader is not on an element and no indices are added.
		if ( reader.NodeType == XmlNodeType.Element )
		{
			// The subtree reader confines the loop to the list element.
			XmlReader subReader = reader.ReadSubtree();
			int index = 1;
			// The first entry is found by its own name, and later entries by a shared prefix plus
			// a running number starting at 1. The loop ends when the next numbered entry is not
			// found.
			subReader.ReadToFollowing( Utils.Get( 61413 ) );
			while ( subReader.NodeType == XmlNodeType.Element )
			{
				m_listIndices.Add( subReader.ReadElementContentAsInt() );
				string elementName = Utils.Get( 61400 ) + index.ToString();
				subReader.ReadToFollowing( elementName );
				index++;
			}
			subReader.Close();
		}
	}
}

internal class MapLayerDescriptor
{
	internal string m_strName;
	internal string m_strFileName;
	internal MapLayerXmlInfoBase m_info;
	internal ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType m_layerType = ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Other;
	/// <summary>
	/// Layers are decoded as UTF-8 unless this is changed.
	/// </summary>
	internal Encoding m_encoding = Encoding.UTF8;

	public MapLayerDescriptor()
	{
	}
}

internal class MapLayerXmlInfoA : MapLayerXmlInfoBase
{
	internal int m_iValueA = -1;
	internal int m_iValueB = -1;
	internal int m_iValueC = -1;
	internal int m_iValueD = -1;

	public MapLayerXmlInfoA()
	{
	}

	internal void Read( XmlReader reader )
	{
		m_iValueA = ReadInt( reader, Utils.Get( 61406 ) );
		m_iId = ReadInt( reader, Utils.Get( 61392 ) );
		m_iValueC = ReadInt( reader, Utils.Get( 61390 ) );
		m_iValueD = ReadInt( reader, Utils.Get( 53307 ) );
		ReadIndexList( reader );
		// Closing the reader means the caller cannot read further from it.
		reader.Close();
	}
}

internal class MapLayerCollectionInfo
{
	internal string m_strName;
	internal string m_strDescription;
	internal int m_iValueA = -1;
	internal int m_iValueB = -1;
	internal List<MapLayerDescriptor> m_listLayers = new List<MapLayerDescriptor>();

	public MapLayerCollectionInfo()
	{
	}
}

internal class MapLayerXmlInfoB : MapLayerXmlInfoBase
{
	internal int m_iValueA = -1;

	public MapLayerXmlInfoB()
	{
	}

	internal void Read( XmlReader reader )
	{
		m_iValueA = ReadInt( reader, Utils.Get( 53291 ) );
		m_iId = ReadInt( reader, Utils.Get( 53293 ) );
		ReadIndexList( reader );
		reader.Close();
	}
}

internal class MapLayerXmlInfoC : MapLayerXmlInfoBase
{
	internal int m_iValueB = -1;
	internal int m_iValueE = -1;
	internal int m_iValueF = -1;
	internal int m_iValueG = -1;

	public MapLayerXmlInfoC()
	{
	}

	internal void Read( XmlReader reader )
	{
		m_iId = ReadInt( reader, Utils.Get( 53275 ) );
		m_iValueB = ReadInt( reader, Utils.Get( 53265 ) );
		m_iValueE = ReadInt( reader, Utils.Get( 53249 ) );
		m_iValueF = ReadInt( reader, Utils.Get( 53368 ) );
		m_iValueG = ReadInt( reader, Utils.Get( 53363 ) );
		ReadIndexList( reader );
		reader.Close();
	}
}
