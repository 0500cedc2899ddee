using System;
using System.Windows.Forms;

namespace Arction.WelveLio
{
    /// <summary>
    /// Serializes Axis Ticks label.
    /// </summary>
    internal class AxisTicksLabelEntity : iXMLEntity, ILabelAttributes
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public AxisTicksLabelEntity()
            : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public AxisTicksLabelEntity(string text)
            : base()
        {
            // The text becomes the sub content that m_text reads through m_subContents[0]. The
            // parameterless constructor loads no sub content.
            iXMLTextContent a = new iXMLTextContent(text);
            _LoadSubContents(a);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public AxisTicksLabelEntity(String text, Single angleY, Single angleZ)
            : base()
        {
            // The text is loaded before the rotations. The two steps write to separate stores: sub
            // contents and m_entries.
            iXMLTextContent a = new iXMLTextContent(text);
            _LoadSubContents(a);
            // The Single angles are converted to Point3DF with an explicit cast. angleY goes to
            // rotationY and angleZ to rotationZ, while m_rotation and m_rotationX stay unset.
            rotationY = (Point3DF)angleY;
            rotationZ = (Point3DF)angleZ;
        }

        /// <summary>
        /// Get XML node name.
        /// </summary>
        public override string XMLNodeName { get { return StringTable.Get(47516); } }

        /// <summary>
        /// Get / Set rotation.
        /// </summary>
        public Point3DF m_rotation { get { return (Point3DF)m_entries[StringTable.Get(47515)]; } set { m_entries[StringTable.Get(47524)] = value; } }

        /// <summary>
        /// Get / Set rotationX angle.
        /// </summary>
        public Point3DF m_rotationX { get { return (Point3DF)m_entries[StringTable.Get(47521)]; } set { m_entries[StringTable.Get(47522)] = value; } }

        /// <summary>
        /// Get / Set rotationY.
        /// </summary>
        public Point3DF rotationY { get { return (Point3DF)m_entries[StringTable.Get(47535)]; } set { m_entries[StringTable.Get(47529)] = value; } }

        /// <summary>
        /// Get / Set rotationZ.
        /// </summary>
        public Point3DF rotationZ { get { return (Point3DF)m_entries[StringTable.Get(47531)]; } set { m_entries[StringTable.Get(47541)] = value; } }

        /// <summary>
        /// Get / Set alignedRight.
        /// </summary>
        public SupportGradientFillStyle alignRight { get { return (SupportGradientFillStyle)m_entries[StringTable.Get(47543)]; } set { m_entries[StringTable.Get(47548)] = value; } }

        /// <summary>
        /// Get / Set height.
        /// </summary>
        public Point3DF m_height { get { return (Point3DF)m_entries[StringTable.Get(47685)]; } set { m_entries[StringTable.Get(47691)] = value; } }

        /// <summary>
        /// Get / Set width.
        /// </summary>
        public string m_width { get { return (string)m_entries[StringTable.Get(47724)]; } set { m_entries[StringTable.Get(47731)] = value; } }
        
        /// <summary>
        /// Get / Set label text.
        /// </summary>
        public string m_text { get { return ((iXMLTextContent)m_subContents[0]).m_text; } set { ((iXMLTextContent)m_subContents[0]).m_text = value; } }
       
    }
}
