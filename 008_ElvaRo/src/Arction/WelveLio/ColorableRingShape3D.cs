using System;

namespace Arction.WelveLio
{
    /// <summary>
    /// Class for a color changeable 3D Ring shape.
    /// </summary>
    internal class ColorableRingShape3D : iXMLEntity
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ColorableRingShape3D()
            : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ColorableRingShape3D(Point3DF location, Point3DF scaleZoffset, Point3DF innerRadius, Point3DF outerRadius)
            : base()
        {
            // All four arguments are stored through the property setters into m_entries. Inner and
            // outer radius are each a whole Point3DF, and no ordering between them is enforced
            // here.
            m_location = location;
            m_scaleZoffset = scaleZoffset;
            // This constructor leaves the gradient colors and GradientFillStyle unset, and the
            // parameterless one sets nothing at all. The fill style is kept as the enum value and
            // cast back on read.
            m_innerRadius = innerRadius;
            m_outerRadius = outerRadius;
        }

        

        /// <summary>
        /// Get XML node name.
        /// </summary>
        public override string XMLNodeName { get { return StringTable.Get(46545); } }


        /// <summary>
        /// Get / Set location.
        /// </summary>
        public Point3DF m_location { get { return (Point3DF)m_entries[StringTable.Get(46566)]; } set { m_entries[StringTable.Get(46563)] = value; } }
        /// <summary>
        /// Get / Set offset to scale.
        /// </summary>
        public Point3DF m_scaleZoffset { get { return (Point3DF)m_entries[StringTable.Get(46572)]; } set { m_entries[StringTable.Get(46569)] = value; } }
        /// <summary>
        /// Get / Set inner radius.
        /// </summary>
        public Point3DF m_innerRadius { get { return (Point3DF)m_entries[StringTable.Get(47223)]; } set { m_entries[StringTable.Get(47216)] = value; } }
        /// <summary>
        /// Get / Set outer radius.
        /// </summary>
        public Point3DF m_outerRadius { get { return (Point3DF)m_entries[StringTable.Get(47229)]; } set { m_entries[StringTable.Get(47230)] = value; } }
        /// <summary>
        /// Get / Set the end color of the gradient.
        /// </summary>
        public String m_gradientColorEnd { get { return (String)m_entries[StringTable.Get(47227)]; } set { m_entries[StringTable.Get(47113)] = value; } }
        /// <summary>
        /// Get / Set gradient fill style.
        /// </summary>
        public GradientFillStyle GradientFillStyle { get { return (GradientFillStyle)m_entries[StringTable.Get(47135)]; } set { m_entries[StringTable.Get(47145)] = value; } }
        /// <summary>
        /// Get / Set the start color of the gradient.
        /// </summary>
        public String m_gradientColorStart { get { return (String)m_entries[StringTable.Get(47163)]; } set { m_entries[StringTable.Get(47310)] = value; } }
  
    }
}
