using System.Windows.Forms;

namespace Arction.WelveLio
{
    /// <summary>
    /// Serializes LightningChart properties.
    /// </summary>
    internal class ChartViewEntity : iXMLCompositeEntity
    {

        /// <summary>
        /// Constructor.
        /// </summary>
        public ChartViewEntity()
            : base()
        {

        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ChartViewEntity(string UniqueIdentifier)
            : base(UniqueIdentifier)
        {

        }

        /// <summary>
        /// Get XML node name.
        /// </summary>
        public override string XMLNodeName { get { return StringTable.Get(45137); } }
    }
}
