/*
 * Holds one map region (name, bounds, center, border point arrays, grouped point triples, hole
 * indexes and string attributes) together with the fill and border line style used to draw it.
 * rbolm loads a region from a BinaryReader in a fixed order: header, borders, triples, holes, then
 * attributes. CheckCount tests each count against the bytes still left in the stream, and
 * ReadExact fills each byte buffer. Drawing data sits in non-serialized fields that FreeDrawData
 * and Dispose release, and OnDeserialized rebuilds the two fields whose initializers do not run on
 * deserialization. Style setters reparent the new style and report the change upward through
 * OnPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.IO;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using System.ComponentModel.Design.Serialization;
using System.CodeDom;
using ElvaRo.WPF.Charting.Maps;

namespace ElvaRo.WPF.Charting.Maps
{
    /// <summary>
    /// Region.
    /// </summary>
    [Serializable, Description("Region.")]
    public class Region : MapItem
    {
        #region Internal variables.
        
        #region Drawing related variables.
        /// <summary>
        /// Filled by ReadRegions with one array per entry, holding three points for each stored
        /// count, so a count of 2 gives six points.
        /// </summary>
        [NonSerialized] internal PointFloat[][] rboxm;
        /// <summary>
        /// Filled by ReadHoleIndexes; it is null when the header's hole count is zero or negative.
        /// </summary>
        [NonSerialized] protected internal int[] m_aHoleIndexes;
        /// <summary>
        /// Filled by ReadBorderPoints with one point array per border and returned by Points; an
        /// entry stays null for a border stored with zero points.
        /// </summary>
        [NonSerialized] internal PointFloat[][] rboxn;
        [NonSerialized, Description("Min X draw coordinate..")] public int DrawMinX;
        [NonSerialized, Description("Max X draw coordinate..")] public int DrawMaxX;
        [NonSerialized, Description("Min Y draw coordinate..")] public int DrawMinY;
        [NonSerialized, Description("Max Y draw coordinate..")] public int DrawMaxY;
        /// <summary>
        /// rboxo, rboxp and rboxr are released and nulled by FreeDrawData, and Dispose nulls them
        /// again after that.
        /// </summary>
        [NonSerialized] internal global::ElvaRo.RenderingEngine.DrawData[] rboxo;
        [NonSerialized] internal global::ElvaRo.RenderingEngine.DrawData[] rboxp;
        [NonSerialized] internal bool[] rboxq;
        [NonSerialized] internal global::ElvaRo.RenderingEngine.DrawData rboxr;
        [NonSerialized] internal RectangleRD[] rboxt;
        [NonSerialized] internal RectangleRD rbkue;
        #endregion

        #region Graphic styles.
        /// <summary>
        /// Line style of contour line.
        /// </summary>
        internal LineStyle m_lineStyleBorder;
        /// <summary>
        /// Fill of object.
        /// </summary>
        internal Fill m_fillArea;	
        #endregion
        #endregion

        #region Public properties.

        /// <summary>
        /// Points of border lines of all areas.
        /// </summary>
        [Description("Points of border lines of all areas.")]
        public PointFloat[][] Points
        {
            get { return rboxn; }
        }

        /// <summary>
        /// Center point of largest area.
        /// </summary>
        [Description("Center point of largest area.")]
        public PointDouble Center
        {
            // Returns the point built by ReadHeader from the last two floats of the header; it
            // holds its default value until data has been read.
            get { return rbobi; }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// A null value is replaced by a fresh default style, so the field is not left null; a
        /// non-null value is reparented to this region.
        /// </summary>
        void SetBorderLineStyle(LineStyle value)
        {
            m_lineStyleBorder = value;
            if (m_lineStyleBorder != null)
                m_lineStyleBorder.SetNewParent(this);
            else CreateBorderLineStyle();
        }    
    
        /// <summary>
        /// Assigning the current instance returns early, so it is not disposed. Otherwise the old
        /// fill is disposed before it is replaced. For null, the field is already null when
        /// CreateFill runs, so CreateFill builds a default without disposing anything a second
        /// time.
        /// </summary>
        void SetFill(Fill value)
        {
            if (m_fillArea == value) return;
            if (m_fillArea != null) m_fillArea.Dispose();
            m_fillArea = value;
            if (m_fillArea != null)
                m_fillArea.SetNewParent(this);
            else
                CreateFill();
        }

        #endregion

        #region Region's constructors.

        /// <summary>
        /// Constructor.
        /// </summary>
        public Region() : base(null, MapLayer.LayerType.Other) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        public Region(MapLayer owner, MapLayer.LayerType lType) : base(owner, lType) { }

        /// <summary>
        /// Constructor.
        /// </summary>		
        public Region(MapLayer owner, MapLayer.LayerType lType, int id) : base(owner, lType, id) { }

        #endregion

        #region Post deserialization handling

        [NonSerialized]
        internal List<PointFloat[]> rboxs = new List<PointFloat[]>();

        [NonSerialized]
        internal bool rboll = true;


        #region Deserialization processing

        /// <summary>
        /// Field initializers do not run when an object is deserialized, so these two
        /// non-serialized fields would otherwise be null and false; this restores their
        /// construction-time values.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
          rboxs = new System.Collections.Generic.List<PointFloat[]>();                
          rboll = true;
        }
        #endregion

        #endregion


        #region IDDObject Members

        /// <summary>
        /// Release resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The child styles are disposed only when disposing is true, but the references are
            // cleared in both cases before the base class runs.
            if (disposing)
            {
                // Draw data is freed first, which also frees the fill's draw data, before the fill
                // itself is disposed.
                FreeDrawData();
                if (m_lineStyleBorder != null) m_lineStyleBorder.Dispose();
                if (m_fillArea != null) m_fillArea.Dispose();
            }

            m_lineStyleBorder = null;
            rboxo = null;
            rboxp = null;
            rboxr = null;
            m_fillArea = null;	
            base.Dispose(disposing);
        }

        /// <summary>
        /// Free DD resources.
        /// </summary>
        internal override void FreeDrawData()
        {
            // Releases both draw-data arrays and the single entry and leaves all three fields
            // null, then lets the fill free its own draw data.
            global::ElvaRo.RenderingEngine.DrawData.Dispose(rboxo);
            rboxo = null;
            global::ElvaRo.RenderingEngine.DrawData.Dispose(rboxp);
            rboxp = null;
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rboxr);
            if (m_fillArea != null)
                m_fillArea.FreeDrawData();
        }
        #endregion

        #region Private methods.
        
        /// <summary>
        /// Construct internals.
        /// </summary>
        protected override void Construct()
        {
            // The base is built first; then a default fill and a default border line style are
            // created with this region as their parent.
            base.Construct();
            CreateFill();
            CreateBorderLineStyle();
        }

        void CreateFill()
        {
            if (m_fillArea != null) m_fillArea.Dispose();
            m_fillArea = new Fill(this);
            // A region's default fill uses a radial gradient.
            m_fillArea.m_enumGradientFillType = GradientFill.Radial;
        }

        void CreateBorderLineStyle()
        {
            m_lineStyleBorder = new LineStyle(this);
        }

        #endregion

        #region Data reading


        [NonSerialized]
        internal PointDouble rbobi;


        /// <summary>
        /// The triples are read with the header's border count, so rboxn and rboxm always get the
        /// same number of entries. A bad count raises InvalidDataException and a short stream
        /// raises EndOfStreamException. Fields assigned by earlier steps keep their new values when
        /// a later step throws.
        /// </summary>
        internal void rbolm(BinaryReader reader)
        {
          int iBorderCount;
          int iHoleCount;
          int iItemCount;
          
          //Read header.
          ReadHeader(reader, out iBorderCount, out iHoleCount, out iItemCount);

          // Each coordinate is stored as a four-byte float.
          const int iBytesInFloat = 4;

          //Read border points.
          ReadBorderPoints(reader, iBorderCount, iBytesInFloat);

          //Read regions.
          ReadRegions(reader, iBorderCount, iBytesInFloat);

          //Read hole indexes.
          ReadHoleIndexes(reader, iHoleCount);          

          //Read attributes.
            m_dictValues.Clear();            
            // Keys and values are read in pairs as length-prefixed strings. A negative item count
            // skips the loop and leaves the attributes empty after Clear.
            for (int i = 0; i < iItemCount; i++)
            {
                string sKey = reader.ReadString();
                string sValue = reader.ReadString();
                m_dictValues.Add(sKey, sValue);
            }
        }

        /// <summary>
        /// The header holds a length-prefixed name, then four floats for the bounds (lon min, lat
        /// min, lon max, lat max), then three Int32 counts for borders, holes and attributes, and
        /// last two floats for the center.
        /// </summary>
        protected void ReadHeader(BinaryReader reader, out int iBorderCount, out int iHoleCount, out int iItemCount)
        {
            //Name
            m_strName = reader.ReadString();

            //Left/Right/Top/Bottom
            m_dLonMin = reader.ReadSingle();
            m_dLatMin = reader.ReadSingle();
            m_dLonMax = reader.ReadSingle();
            m_dLatMax = reader.ReadSingle();

            //Border count.
            iBorderCount = reader.ReadInt32();

            //Hole count.
            iHoleCount = reader.ReadInt32();

            //Item count
            iItemCount = reader.ReadInt32();

            //Center point.
            float x = reader.ReadSingle();
            float y = reader.ReadSingle();
            rbobi = new PointDouble(x, y);
        }

        /// <summary>
        /// Rejects a negative count, a total size above int.MaxValue, and, on a seekable stream, a
        /// size larger than the bytes left. The product is computed as a long, so 300,000,000 items
        /// of 8 bytes give 2,400,000,000, which is rejected instead of wrapping. On a stream that
        /// cannot seek, only the first two checks apply, and ReadExact catches a short stream
        /// later.
        /// </summary>
        static void CheckCount(BinaryReader reader, int iCount, long lBytesPerItem)
        {
            if (iCount < 0)
                throw new InvalidDataException("Negative count in map data.");
            long lBytes = iCount * lBytesPerItem;
            if (lBytes > int.MaxValue)
                throw new InvalidDataException("Count in map data is too large.");
            Stream stream = reader.BaseStream;
            if (stream.CanSeek && lBytes > stream.Length - stream.Position)
                throw new InvalidDataException("Count in map data exceeds the remaining data.");
        }

        /// <summary>
        /// Fills the whole buffer, calling Read until every byte has arrived.
        /// </summary>
        static void ReadExact(BinaryReader reader, byte[] aBuffer)
        {
            // Read may return fewer bytes than asked for, so the offset moves on by what arrived;
            // a return of zero means the stream has ended.
            int iOffset = 0;
            while (iOffset < aBuffer.Length)
            {
                int iRead = reader.Read(aBuffer, iOffset, aBuffer.Length - iOffset);
                if (iRead <= 0)
                    throw new EndOfStreamException();
                iOffset += iRead;
            }
        }

        /// <summary>
        /// Returns the byte offset reached in the buffer of the last border that had points, or 0
        /// when no border had any. For a final border of 3 points, that is 3 × 2 × 4 = 24.
        /// </summary>
        protected unsafe int ReadBorderPoints(BinaryReader reader, int iBorderCount, int iBytesInFloat)
        {
            //Read border points.
            CheckCount(reader, iBorderCount, 4);
            // Each border costs at least its four-byte point count, which is the per-item size
            // given to CheckCount just before this.
            rboxn = new PointFloat[iBorderCount][];
            float xBuffer = 0;
            float yBuffer = 0;
            byte[] aBuffer;
            int iReadCount = 0;
            for (int l = 0; l < iBorderCount; ++l)
            {
                int iPointsCount = reader.ReadInt32();
                // A border with zero points reads no point data and leaves its array entry null.
                if(iPointsCount == 0) continue;

                CheckCount(reader, iPointsCount, (long)iBytesInFloat * 2);
                rboxn[l] = new PointFloat[iPointsCount];

                // Eight bytes per point, so 5 points need a 40-byte buffer.
                aBuffer = new byte[iPointsCount * iBytesInFloat * 2];
                // The whole buffer is read; too few bytes left in the stream raise
                // EndOfStreamException.
                ReadExact(reader, aBuffer);

                // The offset restarts for each border's own buffer. Each float is rebuilt by
                // copying its four bytes in stored order into the float's memory, so the bytes are
                // taken in the host's byte order.
                iReadCount = 0;
                for (int i = 0; i < iPointsCount; ++i)
                {
                    //X.
                    for (int k = 0; k < iBytesInFloat; ++k)
                    {
                        ((byte*)(&xBuffer))[k] = aBuffer[iReadCount + k];
                    }

                    xBuffer = (float)xBuffer;
                    iReadCount += iBytesInFloat;

                    //Y.
                    for (int k = 0; k < iBytesInFloat; ++k)
                    {
                        ((byte*)(&yBuffer))[k] = aBuffer[iReadCount + k];
                    }

                    yBuffer = (float)yBuffer;
                    iReadCount += iBytesInFloat;

                    rboxn[l][i].X = xBuffer;
                    rboxn[l][i].Y = yBuffer;
                }
            }

            return iReadCount;
        }

        /// <summary>
        /// Each entry stores a count followed by that many groups of three X/Y float pairs. Unlike
        /// border points, a zero count gives an empty array rather than null.
        /// </summary>
        protected unsafe void ReadRegions(BinaryReader reader, int iRegionCount, int iBytesInFloat)
        {
            //Region count.
            CheckCount(reader, iRegionCount, 4);
            rboxm = new PointFloat[iRegionCount][];
            for (int l = 0; l < iRegionCount; ++l)
            {
                //Region border points count.
                int iPointsCount = reader.ReadInt32();
                CheckCount(reader, iPointsCount, (long)iBytesInFloat * 2 * 3);
                // Points are stored flat: group m fills indexes m*3 to m*3+2, so a count of 2
                // gives six entries read from a 48-byte buffer.
                rboxm[l] = new PointFloat[iPointsCount * 3];

                //Points.
                byte[] aBuffer = new byte[iPointsCount * iBytesInFloat * 2 * 3];
                int iReadCount = 0;
                ReadExact(reader, aBuffer);
                float xBuffer = 0;
                float yBuffer = 0;
                for (int m = 0; m < iPointsCount; ++m)
                {
                    for (int i = 0; i < 3; ++i)
                    {
                        //X.
                        for (int k = 0; k < iBytesInFloat; ++k)
                        {
                            ((byte*)(&xBuffer))[k] = aBuffer[iReadCount + k];
                        }
                        iReadCount += iBytesInFloat;

                        //Y.
                        for (int k = 0; k < iBytesInFloat; ++k)
                        {
                            ((byte*)(&yBuffer))[k] = aBuffer[iReadCount + k];
                        }
                        iReadCount += iBytesInFloat;

                        rboxm[l][m * 3 + i].X = xBuffer;
                        rboxm[l][m * 3 + i].Y = yBuffer;
                    }
                }
            }
        }

        /// <summary>
        /// Each hole index is a four-byte Int32, and CheckCount runs only when the count is
        /// positive.
        /// </summary>
        protected void ReadHoleIndexes(BinaryReader reader, int iHoleCount)
        {
            //Holes.
            if (0 < iHoleCount)
            {
                CheckCount(reader, iHoleCount, 4);
                m_aHoleIndexes = new int[iHoleCount];
                for (int i = 0; i < iHoleCount; ++i)
                {
                    m_aHoleIndexes[i] = reader.ReadInt32();
                }
            }
            else m_aHoleIndexes = null;        
        }

        #endregion

        #region IChartNode members.

        internal override void OnPropertyChanged(object sender, object node, uint flags, string propertyName)
        {
            // Changes coming from the border line style get flag 1024 added, and the region passes
            // itself on as the sender.
            if (node == m_lineStyleBorder) flags |= 1024u;
            base.OnPropertyChanged(this, node, flags, propertyName);
        }

        internal override bool SetNewParent(IChartNodeInt owner)
        {
            // The |= operator evaluates every call, so the fill and the line style are reparented
            // even when an earlier call has already reported a change.
            bool bStyleChanged = base.SetNewParent(owner);

            if (m_fillArea != null)
                bStyleChanged |= m_fillArea.SetNewParent(this);
            if (m_lineStyleBorder != null)
                bStyleChanged |= m_lineStyleBorder.SetNewParent(this);

            return bStyleChanged;
        }

        #endregion

        #region Public properties.

        /// <summary>
        /// Area border line style.
        /// </summary>
        [Description("Area border line style.")]
        public LineStyle BorderLineStyle
        {
            get
            { return m_lineStyleBorder; }
            // After the style is replaced, the change is reported with flag 16384 and an empty
            // property name.
            set
            { SetBorderLineStyle(value); OnPropertyChanged(this, this, 16384u, ""); }
        }

        /// <summary>
        /// Fill.
        /// </summary>		
        [Description("Fill.")]
        public Fill Fill
        {
            get
            { return m_fillArea; }
            set
            { SetFill(value); OnPropertyChanged(this, this, 16384u, ""); }
        }

        #endregion  
    }

    


}
