using System;
using System.Windows.Forms;

namespace Arction.WelveLio
{
    /// <summary>
    /// Serializes iEntityWithTextcontent3D properties of Rotated bar.
    /// </summary>
    internal class RotatedBarLabelEntity : iXMLEntity, ILabelAttributes
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public RotatedBarLabelEntity()
            : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public RotatedBarLabelEntity(string text)
            : base()
        {
            // The text is wrapped as the sub content that m_text reads through m_subContents[0].
            // The parameterless constructor loads none.
            iXMLTextContent a = new iXMLTextContent(text);
            _LoadSubContents(a);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public RotatedBarLabelEntity(String text, Single rotation, Single rotationZ)
            : base()
        {
            // Text comes first, then the angles. The text lives in sub contents and the angles in
            // m_entries.
            iXMLTextContent a = new iXMLTextContent(text);
            _LoadSubContents(a);
            // Unlike AxisTicksLabelEntity, the second argument goes to m_rotation rather than a Y
            // rotation, and the third to m_rotationZ. Both Single values are cast to Point3DF, and
            // m_rotationX and m_rotationY stay unset.
            m_rotation = (Point3DF)rotation;
            m_rotationZ = (Point3DF)rotationZ;
        }

        /// <summary>
        /// Get XML node name.
        /// </summary>
        public override string XMLNodeName { get { return StringTable.Get(47622); } }


        /// <summary>
        /// Get / Set rotationX angle.
        /// </summary>
        public Point3DF m_rotationX { get { return (Point3DF)m_entries[StringTable.Get(47783)]; } set { m_entries[StringTable.Get(47776)] = value; } }

        /// <summary>
        /// Get / Set rotationY angle.
        /// </summary>
        public Point3DF m_rotationY { get { return (Point3DF)m_entries[StringTable.Get(47789)]; } set { m_entries[StringTable.Get(47790)] = value; } }

        /// <summary>
        /// Get / Set rotation angle.
        /// </summary>
        public Point3DF m_rotation { get { return (Point3DF)m_entries[StringTable.Get(47787)]; } set { m_entries[StringTable.Get(47797)] = value; } }

        /// <summary>
        /// Get / Set rotationZ angle.
        /// </summary>
        public Point3DF m_rotationZ { get { return (Point3DF)m_entries[StringTable.Get(47799)]; } set { m_entries[StringTable.Get(47793)] = value; } }

        /// <summary>
        /// Get / Set alignedRight.
        /// </summary>
        public SupportGradientFillStyle alignRight { get { return (SupportGradientFillStyle)m_entries[StringTable.Get(47795)]; } set { m_entries[StringTable.Get(47800)] = value; } }

        /// <summary>
        /// Get / Set height.
        /// </summary>
        public Point3DF m_height { get { return (Point3DF)m_entries[StringTable.Get(47937)]; } set { m_entries[StringTable.Get(47946)] = value; } }
        /// <summary>
        /// Get / Set width.
        /// </summary>
        public string m_width { get { return (string)m_entries[StringTable.Get(47967)]; } set { m_entries[StringTable.Get(47970)] = value; } }
        /// <summary>
        /// Get / Set text.
        /// </summary>
        public string m_text { get { return ((iXMLTextContent)m_subContents[0]).m_text; } set { ((iXMLTextContent)m_subContents[0]).m_text = value; } }
      
    }
}
