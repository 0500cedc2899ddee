using System.Windows.Forms;

namespace Arction.WelveLio
{
    /// <summary>
    /// Class for Size3DX Property Serializer class
    /// </summary>
    internal class Size3DXProperty : iXMLEntity
    {
        #region ctors_and_dtor
        /// <summary>
        /// Constructor 
        /// </summary>
        public Size3DXProperty() : base()
        {
        }

        #endregion
        #region Overrides

        /// <summary>
        /// Get XML node name.
        /// </summary>
        public override string XMLNodeName { get { return StringTable.Get(47443); } }
        #endregion
        #region Properties

        /// <summary>
        /// Get / Set X-axis height of the triangular prism
        /// </summary>
        public Point3DF height { get { return (Point3DF)m_entries[StringTable.Get(47457)]; } set { m_entries[StringTable.Get(47471)] = value; } }
        /// <summary>
        ///  Get  / Set X-axis depth of the triangular prism
        /// </summary>
        public Point3DF depth { get { return (Point3DF)m_entries[StringTable.Get(47477)]; } set { m_entries[StringTable.Get(47474)] = value; } }
        /// <summary>
        ///  Get / Set X-axis top face height
        /// </summary>
        public Point3DF topFaceHeight { get { return (Point3DF)m_entries[StringTable.Get(47563)]; } set { m_entries[StringTable.Get(47573)] = value; } }
        /// <summary>
        ///  Get / Set X-axis top face start position
        /// </summary>
        public Point3DF topFacePosX { get { return (Point3DF)m_entries[StringTable.Get(47575)]; } set { m_entries[StringTable.Get(47569)] = value; } }
        /// <summary>
        /// Get / Set X-axis top face size
        /// </summary>
        public string topFaceSizeX { get { return (string)m_entries[StringTable.Get(47571)]; } set { m_entries[StringTable.Get(47599)] = value; } }
        /// <summary>
        /// Get / Set text style properties
        /// </summary>
        public TextStyle3D textStyle { get { return new TextStyle3D(this); } set { value._LoadPropertyValues(this); } }
        /// <summary>
        /// Get / Set the constant owner ID
        /// </summary>
        public string UniqueIdentifierOfOwner { get { return (string)m_entries[StringTable.Get(47611)]; } set { m_entries[StringTable.Get(47500)] = value; } }
        #endregion
    }
}
