using System.Windows.Forms;

namespace Arction.WelveLio
{
    /// <summary>
    /// Serializes title properties.
    /// </summary>
    internal class TitleEntity : iXMLCompositeEntity
    {

        /// <summary>
        /// Constructor.
        /// </summary>
        public TitleEntity()
            : base()
        {

        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public TitleEntity(string UniqueIdentifier)
            : base(UniqueIdentifier)
        {

        }

        /// <summary>
        /// Get XML node name.
        /// </summary>
        public override string XMLNodeName { get { return StringTable.Get(45144); } }
      
    }
}
