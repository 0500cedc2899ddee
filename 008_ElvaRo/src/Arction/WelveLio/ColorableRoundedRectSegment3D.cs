using System.Windows.Forms;

namespace Arction.WelveLio
{//Arction.WelveLio.pweto
    
    /// <summary>
    /// Class for a color changeable 3D roundend rectangle.
    /// </summary>
    internal class ColorableRoundedRectSegment3D : iXMLEntity
    {//ColorableRoundedRectSegment3D

        #region constructors n destructors
        public ColorableRoundedRectSegment3D()
            : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="start">Start point of the segment.</param>
        /// <param name="end">End point of the segment.</param>
        /// <param name="rect_height">Height of the rectangle.</param>
        /// <param name="rect_width">Width of the rectangle.</param>
        public ColorableRoundedRectSegment3D(Point3DF start, Point3DF end, Point3DF rect_height, Point3DF rect_width)
            : base()
        {
            // Parameter order is start, end, height, width, while the properties list height and
            // width first. All four are Point3DF, so swapped arguments compile without error.
            m_startPoint = start;
            m_endPoint = end;
            m_rectHeight = rect_height;
            m_rectWidth = rect_width;
        }

        #endregion constructors n destructors
        
        #region Properties
        /// <summary>
        /// Get XML node name.
        /// </summary>
        public override string XMLNodeName { get { return StringTable.Get(50324); } }


        /// <summary>
        /// Segment geometry is stored as four Point3DF entries in m_entries and read back with a
        /// cast to Point3DF.
        /// </summary>
        public Point3DF m_rectHeight { get { return (Point3DF)m_entries[StringTable.Get(50752)]; } set { m_entries[StringTable.Get(50766)] = value; } }
        public Point3DF m_rectWidth { get { return (Point3DF)m_entries[StringTable.Get(50801)]; } set { m_entries[StringTable.Get(50917)] = value; } }
        public Point3DF m_startPoint { get { return (Point3DF)m_entries[StringTable.Get(50933)]; } set { m_entries[StringTable.Get(50935)] = value; } }
        public Point3DF m_endPoint { get { return (Point3DF)m_entries[StringTable.Get(50929)]; } set { m_entries[StringTable.Get(50931)] = value; } }
        #endregion Properties
    }//ColorableRoundedRectSegment3D
        
}//Arction.WelveLio.pweto
