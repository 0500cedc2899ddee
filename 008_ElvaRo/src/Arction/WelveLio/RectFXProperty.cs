using System;

namespace Arction.WelveLio
{
    /// <summary>
    /// Class of RectFX Property Serializer class
    /// </summary>
    internal class RectFXProperty : iXMLEntity, iEntityWithTextcontent3D
    {
        #region ctors_and_dtor
        /// <summary>
        /// Constructor 
        /// </summary>
        public RectFXProperty()
            : base()
        {
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="textStyle">Text style</param>
        public RectFXProperty(TextStyle3D textStyle)
            : base()
        {
            // The setter calls textStyle._LoadPropertyValues(this), so passing null throws
            // NullReferenceException.
            this.textStyle = textStyle;
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="trStart">X-axis top right start position</param>
        /// <param name="trSize">X-axis top right size</param>
        /// <param name="textStyle">Text style</param>
        public RectFXProperty(Point3DF trStart, Point3DF trSize, TextStyle3D textStyle)
            : base()
        {
            // The text style goes first, so the top right start and size assigned next take
            // precedence over anything _LoadPropertyValues writes to those entries. Only the top
            // right pair is set; the top left pair and the region color stay unset.
            this.textStyle = textStyle;
            m_topRightPointX = trStart;
            m_topRightSizeX = trSize;
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="UniqueIdentifier">Owner ID</param>
        public RectFXProperty(string UniqueIdentifier)
            : base()
        {
            // In the owner ID form, the identifier is stored under the owner entry and base() is
            // called without it.
            UniqueIdentifierOfOwner = UniqueIdentifier;
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="trStart">X-axis top right start position</param>
        /// <param name="trSize">X-axis top right size</param>
        /// <param name="UniqueIdentifier">Owner ID</param>
        public RectFXProperty(Point3DF trStart, Point3DF trSize, string UniqueIdentifier)
            : base()
        {
            // The owner ID is written before the two positions. This overload and the text style
            // one differ only in whether they set the owner ID or the text style.
            UniqueIdentifierOfOwner = UniqueIdentifier;
            m_topRightPointX = trStart;
            m_topRightSizeX = trSize;
        }
        
       #endregion
       #region overrides

        /// <summary>
        /// Get XML node name.
        /// </summary>
        public override string XMLNodeName { get { return StringTable.Get(49688); } }
        #endregion
        #region properties

        /// <summary>
        /// Get / Set X-axis top left start position
        /// </summary>
        public Point3DF m_topLeftPointX { get { return (Point3DF)m_entries[StringTable.Get(49700)]; } set { m_entries[StringTable.Get(49698)] = value; } }
        /// <summary>
        /// Get / Set X-axis top left size 
        /// </summary>
        public Point3DF m_topLeftSizeX { get { return (Point3DF)m_entries[StringTable.Get(49863)]; } set { m_entries[StringTable.Get(50029)] = value; } }
        /// <summary>
        /// Get / Set X-axis top right start position
        /// </summary>
        public Point3DF m_topRightPointX { get { return (Point3DF)m_entries[StringTable.Get(50033)]; } set { m_entries[StringTable.Get(50035)] = value; } }
        /// <summary>
        /// Get / Set X-axis top right size 
        /// </summary>
        public Point3DF m_topRightSizeX { get { return (Point3DF)m_entries[StringTable.Get(50045)]; } set { m_entries[StringTable.Get(50047)] = value; } }
        /// <summary>
        /// Get / Set color of region
        /// </summary>
        public String m_gradientColorMiddle { get { return (String)m_entries[StringTable.Get(50041)]; } set { m_entries[StringTable.Get(49941)] = value; } }
        /// <summary>
        /// Get / Set text style properties
        /// </summary>
        public TextStyle3D textStyle { get { return new TextStyle3D(this); } set { value._LoadPropertyValues(this); } }
        /// <summary>
        /// Get / Set the constant owner ID
        /// </summary>
        public string UniqueIdentifierOfOwner { get { return (string)m_entries[StringTable.Get(49953)]; } set { m_entries[StringTable.Get(49962)] = value; } }
             
        #endregion
    }
}
