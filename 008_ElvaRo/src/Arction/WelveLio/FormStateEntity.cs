using System.Windows.Forms;

namespace Arction.WelveLio
{
    /// <summary>
    /// Serializes Form properties.
    /// </summary>
    internal class FormStateEntity : iXMLEntity
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public FormStateEntity()
            : base()
        {

        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public FormStateEntity(string UniqueIdentifier)
            : base(UniqueIdentifier)
        {

        }

        /// <summary>
        /// Get XML node name.
        /// </summary>
        public override string XMLNodeName { get { return StringTable.Get(45143); } }
    }
}
