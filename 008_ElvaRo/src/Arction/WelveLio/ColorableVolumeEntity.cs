using System.Windows.Forms;

namespace Arction.WelveLio
{
    /// <summary>
    /// Serializes ColorableVolume properties.
    /// </summary>
    internal class ColorableVolumeEntity : iXMLCompositeEntity
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ColorableVolumeEntity()
            : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ColorableVolumeEntity(string UniqueIdentifier)
            : base(UniqueIdentifier)
        {
        }

        /// <summary>
        /// Get XML node name.
        /// </summary>
        public override string XMLNodeName { get { return StringTable.Get(45096); } }
    }
}
