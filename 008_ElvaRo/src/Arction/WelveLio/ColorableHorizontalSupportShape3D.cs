using System;

namespace Arction.WelveLio
{   
    /// <summary>
    /// Class for a color changeable 3D support-like shape.
    /// </summary>
    internal class ColorableHorizontalSupportShape3D : iXMLEntity
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ColorableHorizontalSupportShape3D()
            : base()
        {
        }
        

        /// <summary>
        /// Constructor.
        /// </summary>
        public ColorableHorizontalSupportShape3D(Point3DF axisLength, Point3DF supportRadius, SupportGradientFillStyle supportStyle)
            : base()
        {
            // This overload writes only the length, support radius and fill style, leaving axis
            // radius and Y support offset unset. Neither constructor sets the colors or
            // GradientFillStyle.
            m_axisLength = axisLength;
            m_supportRadius = supportRadius;
            m_supportStyle = supportStyle;

        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ColorableHorizontalSupportShape3D(Point3DF axisRadius, Point3DF ySupportOffset, Point3DF axisLength, Point3DF supportRadius, SupportGradientFillStyle supportStyle)
            : base()
        {
            // The full overload sets the same three values as the shorter one, plus axis radius
            // and Y support offset, which are written first. Each assignment goes through its
            // setter into m_entries.
            m_axisRadius = axisRadius;
            m_ySupportOffset = ySupportOffset;
            m_axisLength = axisLength;
            m_supportRadius = supportRadius;
            // m_supportStyle takes a SupportGradientFillStyle. The GradientFillStyle property is a
            // separate member of a different enum type and is not set here.
            m_supportStyle = supportStyle;

        }
        /// <summary>
        /// Get XML node name.
        /// </summary>
        public override string XMLNodeName { get { return StringTable.Get(49317); } }


        /// <summary>
        /// Get / Set axis shape length.
        /// </summary>
        public Point3DF m_axisLength { get { return (Point3DF)m_entries[StringTable.Get(49506)]; } set { m_entries[StringTable.Get(49527)] = value; } }
        /// <summary>
        /// Get / Set support radius.
        /// </summary>
        public Point3DF m_supportRadius { get { return (Point3DF)m_entries[StringTable.Get(49533)]; } set { m_entries[StringTable.Get(49530)] = value; } }
        /// <summary>
        /// Get / Set axis radius.
        /// </summary>
        public Point3DF m_axisRadius { get { return (Point3DF)m_entries[StringTable.Get(49411)]; } set { m_entries[StringTable.Get(49661)] = value; } }
        /// <summary>
        /// Get / Set Y-axis support offset.
        /// </summary>
        public Point3DF m_ySupportOffset { get { return (Point3DF)m_entries[StringTable.Get(49663)]; } set { m_entries[StringTable.Get(49657)] = value; } }
        /// <summary>
        /// Get / Set support fill style.
        /// </summary>
        public SupportGradientFillStyle m_supportStyle { get { return (SupportGradientFillStyle)m_entries[StringTable.Get(49659)]; } set { m_entries[StringTable.Get(49868)] = value; } }
        /// <summary>
        /// Get / Set the axis color of the horizontal support-like shape.
        /// </summary>
        public String m_axisColor { get { return (String)m_entries[StringTable.Get(49876)]; } set { m_entries[StringTable.Get(49888)] = value; } }
        /// <summary>
        /// Get / Set the start color of the support-like shape.
        /// </summary>
        public String m_supportColorStart { get { return (String)m_entries[StringTable.Get(49916)]; } set { m_entries[StringTable.Get(49795)] = value; } }
        /// <summary>
        /// Get / Set the end color of the support-like shape.
        /// </summary>
        public String m_supportColorEnd { get { return (String)m_entries[StringTable.Get(49819)]; } set { m_entries[StringTable.Get(49847)] = value; } }
        /// <summary>
        /// Get / Set gradient fill style.
        /// </summary>
        public GradientFillStyle GradientFillStyle { get { return (GradientFillStyle)m_entries[StringTable.Get(49987)]; } set { m_entries[StringTable.Get(50002)] = value; } }
      
    }
}
