using System.Windows.Forms;

namespace Arction.WelveLio
{
    /// <summary>
    /// Serializes ColorableModel properties.
    /// </summary>
    internal class ColorableModelEntity : iXMLCompositeEntity
    {
        /// <summary>
        /// The node name is held per instance, so this one class can serialize under different
        /// element names.
        /// </summary>
        private string m_XMLNodeName;
        /// <summary>
        /// Constructor
        /// </summary>
        public ColorableModelEntity()
            : base()
        {
            this.m_XMLNodeName = StringTable.Get(46534);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="XMLNodeName">XML node name</param>
        public ColorableModelEntity(string XMLNodeName)
        {
            // Whatever is passed, including null, comes back unchanged as XMLNodeName.
            this.m_XMLNodeName = XMLNodeName;
        }

        /// <summary>
        /// Get XML node name.
        /// </summary>
        public override string XMLNodeName { get { return m_XMLNodeName; } }
    }
}
