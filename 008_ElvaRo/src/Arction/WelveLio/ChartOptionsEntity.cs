using System.Windows.Forms;

namespace Arction.WelveLio
{
    /// <summary>
    /// Serializes LightningChart start options.
    /// </summary>
    internal class ChartOptionsEntity : iXMLEntity
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ChartOptionsEntity()
            : base()
        {

        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ChartOptionsEntity(string UniqueIdentifier)
            : base(UniqueIdentifier)
        {

        }

        /// <summary>
        /// Get XML node name.
        /// </summary>
        public override string XMLNodeName { get { return StringTable.Get(45141); } }
    }
}
