using System.Windows.Forms;

namespace Arction.WelveLio
{
    /// <summary>
    /// Class for a 3D Hexahedron shape.
    /// </summary>
    internal class ColorableHexahedronShape3D : iXMLEntity
    {

        /// <summary>
        /// Constructor.
        /// </summary>
        public ColorableHexahedronShape3D()
            : base()
        {
        }
        

        /// <summary>
        /// Get XML node name.
        /// </summary>
        public override string XMLNodeName { get { return StringTable.Get(50128); } }


        /// <summary>
        /// Get / Set normalized vertices.
        /// </summary>
        public NormalizedRectCorners3D corners { get { return (NormalizedRectCorners3D)m_entries[StringTable.Get(50136)]; } set { m_entries[StringTable.Get(50138)] = value; } }
        /// <summary>
        /// Get / Set edges drawing style.
        /// </summary>
        public BoxEdgeStyle edgeDrawingStyle { get { return (BoxEdgeStyle)m_entries[StringTable.Get(50148)]; } set { m_entries[StringTable.Get(50153)] = value; } }
       
    }
}
