/*
 * Describes a four-sided box by four Point3DF corners plus start, middle and end gradient colors
 * held as strings, and serializes it as a composite XML entity. Every value sits in the inherited
 * m_entries table under a key looked up in StringTable, and the node name also comes from that
 * table.
 */
using System;
using System.Windows.Forms;
namespace Arction.WelveLio
{//Arction.WelveLio.pwesy
   
    /// <summary>
    /// Class for a 4-sided box.
    /// </summary>
    internal class ColorableNonRectBoxShape3D : iXMLCompositeEntity
    {//ColorableNonRectBoxShape3D

        #region  constructors n destructors
        /// <summary>
        /// Sets no corners or colors; all are filled in later through the properties.
        /// </summary>
        public ColorableNonRectBoxShape3D()
            : base()
        {
        }

        /// <summary>
        /// Fills only the four corners; the three gradient colors stay unset until they are
        /// assigned separately.
        /// </summary>
        public ColorableNonRectBoxShape3D(Point3DF corner1, Point3DF corner2, Point3DF corner3, Point3DF corner4)
            : base()
        {
            m_corner1 = corner1;
            m_corner2 = corner2;
            m_corner3 = corner3;
            m_corner4 = corner4;
        }

        #endregion constructors n destructors
   
        #region Properties
        /// <summary>
        /// Get XML node name.
        /// </summary>
        public override string XMLNodeName { get { return StringTable.Get(3016); } }

        public Point3DF m_corner3 { get { return (Point3DF)m_entries[StringTable.Get(3068)]; } set { m_entries[StringTable.Get(2967)] = value; } }
        public Point3DF m_corner4 { get { return (Point3DF)m_entries[StringTable.Get(2973)]; } set { m_entries[StringTable.Get(2970)] = value; } }
        public Point3DF m_corner1 { get { return (Point3DF)m_entries[StringTable.Get(2979)]; } set { m_entries[StringTable.Get(2989)] = value; } }
        public Point3DF m_corner2 { get { return (Point3DF)m_entries[StringTable.Get(2991)]; } set { m_entries[StringTable.Get(2985)] = value; } }

        /// <summary>
        /// Colors are kept as plain strings, so this class does not check their format.
        /// </summary>
        public String m_gradientColorEnd { get { return (String)m_entries[StringTable.Get(2987)]; } set { m_entries[StringTable.Get(3005)] = value; } }
        public String m_gradientColorMiddle { get { return (String)m_entries[StringTable.Get(3143)]; } set { m_entries[StringTable.Get(3147)] = value; } }
        public String m_gradientColorStart { get { return (String)m_entries[StringTable.Get(3167)]; } set { m_entries[StringTable.Get(3180)] = value; } }

        #endregion Properties
    }//ColorableNonRectBoxShape3D
        
}//Arction.WelveLio.pwesy
