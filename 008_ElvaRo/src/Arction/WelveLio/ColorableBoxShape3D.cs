/*
 * Describes a box shape by four Point3DF corners and serializes it as an XML entity. Each corner
 * is a property backed by the inherited m_entries table, keyed by strings fetched from
 * StringTable, and the node name comes from the same table.
 */
using System.Windows.Forms;
namespace Arction.WelveLio
{//Arction.WelveLio.pwesx
   
    /// <summary>
    /// Class for a 3D Box (arbitrary size)
    /// </summary>
    internal class ColorableBoxShape3D : iXMLEntity
    {//ColorableBoxShape3D

        #region constructors n destructors
        /// <summary>
        /// Leaves every corner unset; callers assign them through the properties afterwards.
        /// </summary>
        public ColorableBoxShape3D()
            : base()
        {
            
        }

        /// <summary>
        /// Sets all four corners through their setters, so each value lands in m_entries.
        /// </summary>
        public ColorableBoxShape3D(Point3DF corner1, Point3DF corner2, Point3DF corner3, Point3DF corner4)
            : base()
        {
            m_corner1 = corner1;
            m_corner2 = corner2;
            m_corner3 = corner3;
            m_corner4 = corner4;
        }

        #endregion 
   
        #region Properties
        /// <summary>
        /// Get XML node name.
        /// </summary>
        public override string XMLNodeName { get { return StringTable.Get(498); } }

        /// <summary>
        /// Each getter casts the stored entry back to Point3DF.
        /// </summary>
        public Point3DF m_corner1 { get { return (Point3DF)m_entries[StringTable.Get(394)]; } set { m_entries[StringTable.Get(407)] = value; } }
        public Point3DF m_corner2 { get { return (Point3DF)m_entries[StringTable.Get(400)]; } set { m_entries[StringTable.Get(413)] = value; } }
        public Point3DF m_corner3 { get { return (Point3DF)m_entries[StringTable.Get(430)]; } set { m_entries[StringTable.Get(427)] = value; } }
        public Point3DF m_corner4 { get { return (Point3DF)m_entries[StringTable.Get(436)]; } set { m_entries[StringTable.Get(3023)] = value; } }
        #endregion
    }//ColorableBoxShape3D
        
}//Arction.WelveLio.pwesx
