using System.Windows.Forms;

namespace Arction.WelveLio
{
    /// <summary>
    /// Class Size3D Property Serializer class
    /// </summary>
    internal class Size3DProperty : iXMLEntity, iEntityWithTextcontent3D
    {
        #region ctors_and_dtor
        /// <summary>
        /// Constructor
        /// </summary>
        public Size3DProperty()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="textStyle">Text style</param>
        public Size3DProperty(TextStyle3D textStyle)
            : base()
        {
            // Assigning textStyle calls its _LoadPropertyValues with this entity, so a null
            // textStyle throws NullReferenceException here.
            this.textStyle = textStyle;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="UniqueIdentifier">Owner ID</param>
        public Size3DProperty(string UniqueIdentifier)
            : base()
        {
            // The identifier is kept as the owner ID; base() is called without it.
            UniqueIdentifierOfOwner = UniqueIdentifier;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Size3DProperty(Point3DF pivotPoint, Point3DF showOutLine, TextStyle3D textStyle)
            : base()
        {
            // The text style is applied first, so if _LoadPropertyValues writes the pivot or
            // outline entries, the two assignments after it win.
            this.textStyle = textStyle;
            m_pivotPoint = pivotPoint;
            m_showOutLine = showOutLine;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Size3DProperty(Point3DF pivotPoint, Point3DF showOutLine, string UniqueIdentifier)
            : base()
        {
            // Same as the text style overload, except that it records the owner ID instead of
            // loading a style. No constructor sets x or y.
            UniqueIdentifierOfOwner = UniqueIdentifier;
            m_pivotPoint = pivotPoint;
            m_showOutLine = showOutLine;
        }
        #endregion

        #region overrides
        /// <summary>
        /// Get XML node name.
        /// </summary>
        public override string XMLNodeName { get { return StringTable.Get(49728); } }

        #endregion
        #region properties
        /// <summary>
        /// Get / Set Size3D X-axis value.
        /// </summary>
        public Point3DF x { get { return (Point3DF)m_entries[StringTable.Get(49740)]; } set { m_entries[StringTable.Get(49738)] = value; } }
        /// <summary>
        /// Get / Set Size3D Y-axis value.
        /// </summary>
        public Point3DF y { get { return (Point3DF)m_entries[StringTable.Get(49744)]; } set { m_entries[StringTable.Get(49775)] = value; } }
        /// <summary>
        /// Get / Set rotation's pivot point
        /// </summary>
        public Point3DF m_pivotPoint { get { return (Point3DF)m_entries[StringTable.Get(49786)]; } set { m_entries[StringTable.Get(49668)] = value; } }
        /// <summary>
        /// Get / Set outline value
        /// </summary>
        public Point3DF m_showOutLine { get { return (Point3DF)m_entries[StringTable.Get(49670)]; } set { m_entries[StringTable.Get(49664)] = value; } }
        /// <summary>
        /// Get / Set text style properties
        /// </summary>
        public TextStyle3D textStyle { get { return new TextStyle3D(this); } set { value._LoadPropertyValues(this); } }
        /// <summary>
        /// Get / Set the constant owner ID
        /// </summary>
        public string UniqueIdentifierOfOwner { get { return (string)m_entries[StringTable.Get(49666)]; } set { m_entries[StringTable.Get(49687)] = value; } }
         #endregion
    }
}
