/*
 * Reads level-of-detail and tile-size settings from XML into small objects that share one base
 * class. Each ReadInfo reads integer elements in a fixed sequence with ReadToFollowing, which only
 * moves forward, so the elements must appear in that order. It then collects the numbered LODMax
 * values under LODMax0 into m_listAdditionalLODMax and closes the reader it was given. The
 * subclasses differ in which elements they read, and -1 in a field means it was never read.
 */
using System.Collections.Generic;
using System.Windows.Threading;
using System.Windows;
using System.Xml;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
   internal class BingMapInfo
   {
      internal int m_iMinLODMax = -1;
      internal List<int> m_listAdditionalLODMax = new List<int>();
      public BingMapInfo()
      {
      }

      /// <summary>
      /// A missing element leaves the reader at the end of the input, and ReadElementContentAsInt
      /// then throws rather than returning a default.
      /// </summary>
      protected int ReadElementContentAsInt(XmlReader reader, string sElementName)
      {
         reader.ReadToFollowing(sElementName);
         return reader.ReadElementContentAsInt();
      }
      protected string ReadElementContentAsString(XmlReader reader, string sElementName)
      {
         reader.ReadToFollowing(sElementName);
         return reader.ReadElementContentAsString();
      }
      protected void ReadSubLODUrlsAsInt(XmlReader reader)
      {
         // LODMax0 is optional. If it is absent, the reader ends past the last node, NodeType is
         // not Element, and the list stays empty.
         reader.ReadToFollowing("LODMax0");
         if (reader.NodeType == XmlNodeType.Element)
         {
            XmlReader subReader = reader.ReadSubtree();
            int i = 1;
            // Values come from elements named LODMax, LODMax1, LODMax2 and so on, one per pass,
            // until a name is not found. Example: children LODMax, LODMax1 and LODMax3 give two
            // values, because the search for LODMax2 runs to the end.
            subReader.ReadToFollowing("LODMax");
            while (subReader.NodeType == XmlNodeType.Element)
            {
               m_listAdditionalLODMax.Add(subReader.ReadElementContentAsInt());
               string sElementName = "LODMax" + i;
               subReader.ReadToFollowing(sElementName);
               i++;
            }
            // Closing the subtree reader leaves the outer reader on the end tag of LODMax0.
            subReader.Close(); subReader = null;
         }
      }
   }

   internal class BingMapLevelInfo : BingMapInfo
   {
      internal int m_iMinLOD = -1;
      internal int m_iMaxLOD = -1;
      internal int m_iTileWidth = -1;
      internal int m_iTileHeight = -1;
      public BingMapLevelInfo()
      {
      }

      internal void ReadInfo(XmlReader reader)
      {
         m_iMinLOD = ReadElementContentAsInt(reader, tastd.anfys(35588));
         m_iMinLODMax = ReadElementContentAsInt(reader, tastd.anfys(35643));
         m_iTileWidth = ReadElementContentAsInt(reader, tastd.anfys(35629));
         m_iTileHeight = ReadElementContentAsInt(reader, tastd.anfys(35666));
         ReadSubLODUrlsAsInt(reader);
         // The caller's reader is closed here, so it cannot be reused after ReadInfo.
         reader.Close();
      }
   }

   internal class BingMapSimpleInfo : BingMapInfo
   {
      internal int m_iMinLOD = -1;
      public BingMapSimpleInfo()
      {
      }

      internal void ReadInfo(XmlReader reader)
      {
         m_iMinLOD = ReadElementContentAsInt(reader, tastd.anfys(35703));
         m_iMinLODMax = ReadElementContentAsInt(reader, tastd.anfys(35711));
         ReadSubLODUrlsAsInt(reader);
         reader.Close();
      }
   }

   internal class BingMapTileInfo : BingMapInfo
   {
      internal int m_iMaxLOD = -1;
      internal int m_iTileWidth = -1;
      internal int m_iTileHeight = -1;
      internal int m_iTileCount = -1;
      public BingMapTileInfo()
      {
      }

      internal void ReadInfo(XmlReader reader)
      {
         m_iMinLODMax = ReadElementContentAsInt(reader, tastd.anfys(35681));
         m_iMaxLOD = ReadElementContentAsInt(reader, tastd.anfys(34960));
         m_iTileWidth = ReadElementContentAsInt(reader, tastd.anfys(34944));
         m_iTileHeight = ReadElementContentAsInt(reader, tastd.anfys(34959));
         m_iTileCount = ReadElementContentAsInt(reader, tastd.anfys(34998));
         ReadSubLODUrlsAsInt(reader);
         reader.Close();
      }
   }
}
