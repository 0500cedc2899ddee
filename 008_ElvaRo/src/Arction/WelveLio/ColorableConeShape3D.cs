using System;

namespace Arction.WelveLio
{
    /// <summary>
    /// Class for a 3D cone shape.
    /// </summary>
    internal class ColorableConeShape3D : iXMLCompositeEntity
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ColorableConeShape3D()
            : base()
        {
        }


        /// <summary>
        /// Get XML node name.
        /// </summary>
        public override string XMLNodeName { get { return StringTable.Get(49539); } }


        /// <summary>
        /// Get / Set Z-axis offset to center of scale.
        /// </summary>
        public SupportGradientFillStyle m_ZOffsetCenter { get { return (SupportGradientFillStyle)m_entries[StringTable.Get(49544)]; } set { m_entries[StringTable.Get(49552)] = value; } }
        /// <summary>
        /// Get / Set base color.
        /// </summary>
        public String m_colorBase { get { return (String)m_entries[StringTable.Get(49560)]; } set { m_entries[StringTable.Get(49588)] = value; } }
    }
}
