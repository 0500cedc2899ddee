/*
 * Describes a ring shape by location, Z offset to scale, inner and outer radius and height, plus a
 * gradient fill given by a style and start and end colors, and serializes it as an XML entity.
 * Each value is a property over the inherited m_entries table, keyed by strings from StringTable.
 */
using System;
using System.Windows.Forms;

namespace Arction.WelveLio
{//Arction.WelveLio.pweth
   
    /// <summary>
    /// Class for a 3D Ring shape.
    /// </summary>
    internal class RingShapeEntity3D : iXMLEntity
    {//RingShapeEntity3D

        #region constructors n destructors
        /// <summary>
        /// The only constructor sets nothing, so every value must be assigned through the
        /// properties below.
        /// </summary>
        public RingShapeEntity3D()
            : base()
        {
        }

        #endregion constructors n destructors
        
        #region Properties
        /// <summary>
        /// Get XML node name.
        /// </summary>
        public override string XMLNodeName { get { return StringTable.Get(47325); } }


        public Point3DF m_location { get { return (Point3DF)m_entries[StringTable.Get(47330)]; } set { m_entries[StringTable.Get(47343)] = value; } }
        public Point3DF m_scaleZoffset { get { return (Point3DF)m_entries[StringTable.Get(47350)]; } set { m_entries[StringTable.Get(47238)] = value; } }
        public Point3DF m_innerRadius { get { return (Point3DF)m_entries[StringTable.Get(47235)]; } set { m_entries[StringTable.Get(47245)] = value; } }
        public Point3DF m_outerRadius { get { return (Point3DF)m_entries[StringTable.Get(47247)]; } set { m_entries[StringTable.Get(47240)] = value; } }
        public Point3DF m_height { get { return (Point3DF)m_entries[StringTable.Get(47253)]; } set { m_entries[StringTable.Get(47254)] = value; } }
        /// <summary>
        /// The gradient start and end colors are stored as strings, while the fill style is stored
        /// as a GradientFillStyle value.
        /// </summary>
        public String m_gradientColorEnd { get { return (String)m_entries[StringTable.Get(47251)]; } set { m_entries[StringTable.Get(47277)] = value; } }
        public GradientFillStyle GradientFillStyle { get { return (GradientFillStyle)m_entries[StringTable.Get(48083)]; } set { m_entries[StringTable.Get(48118)] = value; } }
        public String m_gradientColorStart { get { return (String)m_entries[StringTable.Get(48000)]; } set { m_entries[StringTable.Get(48047)] = value; } }
           
        #endregion Properties
    }//RingShapeEntity3D
        
}//Arction.WelveLio.pweth
