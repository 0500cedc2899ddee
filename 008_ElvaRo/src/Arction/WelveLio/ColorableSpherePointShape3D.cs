using System.Windows.Forms;

namespace Arction.WelveLio
{//Arction.WelveLio.pwetn
   

    /// <summary>
    /// Class for a color changeable 3D sphere.
    /// </summary>
    internal class ColorableSpherePointShape3D : iXMLEntity
    {//ColorableSpherePointShape3D

        #region constructors n destructors
        /// <summary>
        /// The parameterless form leaves the position entry unset.
        /// </summary>
        public ColorableSpherePointShape3D()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ColorableSpherePointShape3D(NormalizedPoint3D position)
            : base()
        {
            // Position is a NormalizedPoint3D rather than a Point3DF like the other shapes, and it
            // is written through its setter into m_entries.
            m_position = position;
        }

        #endregion constructors n destructors
        
        #region Properties
        /// <summary>
        /// Get XML node name.
        /// </summary>
        public override string XMLNodeName { get { return StringTable.Get(50408); } }


        /// <summary>
        /// Get / Set position.
        /// </summary>
        public NormalizedPoint3D m_position { get { return (NormalizedPoint3D)m_entries[StringTable.Get(50431)]; } set { m_entries[StringTable.Get(50308)] = value; } }

        #endregion Properties
    }//ColorableSpherePointShape3D
        
}//Arction.WelveLio.pwetn
