using System.Windows.Forms;

namespace Arction.WelveLio
{
    /// <summary>
    /// Serializes iEntityWithTextcontent3D properties.
    /// </summary>
    internal class TextStyleEntity3D : iXMLEntity, iEntityWithTextcontent3D
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TextStyleEntity3D()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TextStyleEntity3D(string UniqueIdentifier)
            : base()
        {
            // The identifier passed in becomes the owner ID, not UniqueIdentifier. It is not
            // passed to base(), unlike the composite entities that hand it to the base
            // constructor. UniqueIdentifier stays unset until it is assigned separately.
            UniqueIdentifierOfOwner = UniqueIdentifier;
        }

        /// <summary>
        /// Get XML node name.
        /// </summary>
        public override string XMLNodeName { get { return StringTable.Get(45159); } }


        /// <summary>
        /// Get / Set text style properties.
        /// </summary>
        public TextStyle3D textStyle { get { return new TextStyle3D(this); } set { value._LoadPropertyValues(this); } }

        
        #region properties
        /// <summary>
        /// Get / Set the constant owner ID.
        /// </summary>
        public string UniqueIdentifierOfOwner { get { return (string)m_entries[StringTable.Get(45153)]; } set { m_entries[StringTable.Get(45162)] = value; } }
        /// <summary>
        /// Get / Set the generated unique ID.
        /// </summary>
        public string UniqueIdentifier { get { return (string)m_entries[StringTable.Get(45183)]; } set { m_entries[StringTable.Get(45060)] = value; } }
        
        #endregion properties
 
    }
}
