namespace Arction.WelveLio
{
    /// <summary>
    /// Class for a color changeable 3D "Arrow head" shape.
    /// </summary>
    internal class ColorableArrowShape3D : iXMLEntity
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ColorableArrowShape3D()
            : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ColorableArrowShape3D(Point3DF coneRadius, Point3DF coneHeight, Point3DF axisLength, Point3DF axisRadius)
            : base()
        {
            // Parameter order is cone radius, cone height, axis length, axis radius. All four
            // share the Point3DF type, so a call with swapped arguments compiles silently. The
            // parameterless constructor sets none of them.
            m_coneRadius = coneRadius;
            m_coneHeight = coneHeight;
            m_axisLength = axisLength;
            m_axisRadius = axisRadius;
        }

        /// <summary>
        /// Get XML node name.
        /// </summary>
        public override string XMLNodeName { get { return StringTable.Get(50026); } }


        /// <summary>
        /// Get / Set arrow base radius.
        /// </summary>
        public Point3DF m_coneRadius { get { return (Point3DF)m_entries[StringTable.Get(49983)]; } set { m_entries[StringTable.Get(49976)] = value; } }
        /// <summary>
        /// Get / Set arrow height.
        /// </summary>
        public Point3DF m_coneHeight { get { return (Point3DF)m_entries[StringTable.Get(50117)]; } set { m_entries[StringTable.Get(50118)] = value; } }
        /// <summary>
        /// Get / Set arrow shape length.
        /// </summary>
        public Point3DF m_axisLength { get { return (Point3DF)m_entries[StringTable.Get(50115)]; } set { m_entries[StringTable.Get(50124)] = value; } }
        /// <summary>
        ///  Get / Set arrow shape radius.
        /// </summary>
        public Point3DF m_axisRadius { get { return (Point3DF)m_entries[StringTable.Get(50121)]; } set { m_entries[StringTable.Get(50122)] = value; } }
        
    }
}
