using System.Windows.Forms;

namespace Arction.WelveLio
{
    /// <summary>
    /// Serializes 3D axis' Ticks label.
    /// </summary>
    internal class Axis3DTicksLabelEntity : iXMLCompositeEntity, ILabelAttributes
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Axis3DTicksLabelEntity()
            : base()
        {
            // m_text reads m_subContents[0], so one text content is loaded even when there is no
            // text. The empty string becomes the initial text.
            iXMLTextContent a = new iXMLTextContent("");
            _LoadSubContents(a);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Axis3DTicksLabelEntity(string text)
            : base()
        {
            // The text is wrapped as the single sub content that m_text reads and writes.
            iXMLTextContent a = new iXMLTextContent(text);
            _LoadSubContents(a);
        }

        /// <summary>
        /// Get XML node name.
        /// </summary>
        public override string XMLNodeName { get { return StringTable.Get(47505); } }

        /// <summary>
        /// Get / Set label text.
        /// </summary>
        public string m_text { get { return ((iXMLTextContent)m_subContents[0]).m_text; } set { ((iXMLTextContent)m_subContents[0]).m_text = value; } }
    }
}
