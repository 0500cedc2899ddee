using ElvaRo.RenderingDefinitions.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting.Maps
{
    /// <summary>
    /// Map item whose outlines, triangles, holes and attributes are loaded by Import. Geometry and
    /// draw caches are not serialized, so a deserialized region has none of them.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("Region.")]
    public class Region : MapItem
    {
        /// <summary>
        /// One array per border, three consecutive vertices per triangle.
        /// </summary>
        [NonSerialized]
        internal PointFloat[][] m_aTrianglePoints = null;
        [NonSerialized]
        protected internal int[] m_aHoleIndexes = null;
        [NonSerialized]
        internal PointFloat[][] m_borderPoints = null;
        [NonSerialized]
        [Description("Min X draw coordinate..")]
        public int DrawMinX = 0;
        [NonSerialized]
        [Description("Max X draw coordinate..")]
        public int DrawMaxX = 0;
        [NonSerialized]
        [Description("Min Y draw coordinate..")]
        public int DrawMinY = 0;
        [NonSerialized]
        [Description("Max Y draw coordinate..")]
        public int DrawMaxY = 0;
        [NonSerialized]
        internal DrawData[] m_ddDrawDataBorders = null;
        internal DrawData[] naurj { get { return m_ddDrawDataBorders; } set { m_ddDrawDataBorders = value; } }
        [NonSerialized]
        internal DrawData[] m_ddDrawDataArea = null;
        internal DrawData[] naurk { get { return m_ddDrawDataArea; } set { m_ddDrawDataArea = value; } }
        [NonSerialized]
        internal bool[] m_drawDataAreaIsHole = null;
        internal bool[] naurl { get { return m_drawDataAreaIsHole; } set { m_drawDataAreaIsHole = value; } }
        [NonSerialized]
        internal DrawData m_ddDrawDataAreaCombined = null;
        [NonSerialized]
        internal List<PointFloat[]> m_listADrawBorderCoords = new List<PointFloat[]>();
        [NonSerialized]
        internal bool m_bInvalidateNameTextRectangle = true;
        [NonSerialized]
        internal RectangleRD[] m_rectVisualBoundingBox = null;
        [NonSerialized]
        internal RectangleRD m_rectText = default(RectangleRD);

        internal LineStyle m_lineStyleBorder = null;
        internal Fill m_fillArea = null;
        /// <summary>
        /// Returns the internal arrays directly. An entry is null where its border had zero points.
        /// </summary>
        [Description("Points of border lines of all areas.")]
        public PointFloat[][] Points
        {
            get
            {
                return m_borderPoints;
            }
        }

        [NonSerialized]
        internal PointDouble m_center;
        [Description("Center point of largest area.")]
        public PointDouble Center
        {
            get
            {
                return m_center;
            }
        }

        /// <summary>
        /// A null style is replaced by a new default one, so the border style is not left null.
        /// </summary>
        private void SetBorderLineStyle(LineStyle value)
        {
            m_lineStyleBorder = value;
            if (m_lineStyleBorder != null)
            {
                m_lineStyleBorder.ChangeParentChartNode(this);
            }
            else
            {
                CreateLineStyleBorder();
            }
        }

        /// <summary>
        /// The same-instance check keeps the fill that is being kept from being disposed. Otherwise
        /// the old fill is disposed before it is replaced.
        /// </summary>
        private void SetFill(Fill value)
        {
            if (m_fillArea == value)
            {
                return;
            }
            if (m_fillArea != null)
            {
                m_fillArea.Dispose();
            }
            m_fillArea = value;
            if (m_fillArea != null)
            {
                m_fillArea.ChangeParentChartNode(this);
            }
            else
            {
                CreateFillArea();
            }
        }

        public Region()
            : this(null, MapLayer.LayerType.Other)
        {
        }

        public Region(MapLayer owner, MapLayer.LayerType lType)
            : base(owner, lType)
        {
        }

        public Region(MapLayer owner, MapLayer.LayerType lType, int id)
            : base(owner, lType, id)
        {
        }

        /// <summary>
        /// Non-serialized fields come back null or default. The coordinate list is recreated, and
        /// the text rectangle is flagged for recomputation.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            this.m_listADrawBorderCoords = new List<PointFloat[]>();
            this.m_bInvalidateNameTextRectangle = true;
        }

        /// <summary>
        /// Draw data, fill and border are disposed only when disposing is true. The references are
        /// dropped in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                FreeDrawData();
                if (m_lineStyleBorder != null)
                {
                    m_lineStyleBorder.Dispose();
                }

                if (m_fillArea != null)
                {
                    m_fillArea.Dispose();
                }
            }

            m_lineStyleBorder = null;
            m_ddDrawDataBorders = null;
            m_ddDrawDataArea = null;
            m_ddDrawDataAreaCombined = null;
            m_fillArea = null;
            base.Dispose(disposing);
        }

        internal override void FreeDrawData()
        {
            m_ddDrawDataBorders.DisposeAll();
            m_ddDrawDataBorders = null;

            m_ddDrawDataArea.DisposeAll();
            m_ddDrawDataArea = null;

            DrawData.DisposeAndNull(ref m_ddDrawDataAreaCombined);

            if (m_fillArea != null)
            {
                m_fillArea.DisposeBrushes();
            }
        }

        protected override void Construct()
        {
            base.Construct();
            CreateFillArea();
            CreateLineStyleBorder();
        }

        private void CreateFillArea()
        {
            if (m_fillArea != null)
            {
                m_fillArea.Dispose();
            }
            // A new fill defaults to a radial gradient (the WinForms Fill keeps it in its field).
            m_fillArea = new Fill(this) { m_enumGradientFillType = GradientFill.Radial };
            // This triggers FillChanged, which returns early because the instance is already
            // m_fillArea, so there is no recursion.
            SetCurrentValue(Region.FillProperty, m_fillArea);
        }

        private void CreateLineStyleBorder()
        {
            m_lineStyleBorder = new LineStyle(this);
            SetCurrentValue(Region.BorderLineStyleProperty, m_lineStyleBorder);
        }

        /// <summary>
        /// Stream layout, in order: header, borders, one triangle set per border, hole indexes,
        /// then key/value string pairs. Reading any part out of order shifts everything after it.
        /// </summary>
        internal void Import(System.IO.BinaryReader reader)
        {
            int iBorderCount;
            int iHoleCount;
            int iItemCount;
            ReadHeader(reader, out iBorderCount, out iHoleCount, out iItemCount);
            // A point is two 4-byte floats, 8 bytes in all.
            int m_iBytesInFloat = 4;
            ReadBorderPoints(reader, iBorderCount, m_iBytesInFloat);
            ReadRegions(reader, iBorderCount, m_iBytesInFloat);
            ReadHoleIndexes(reader, iHoleCount);
            //Read items
            m_dictValues.Clear();
            for (int i = 0; i < iItemCount; i++)
            {
                string strKey = reader.ReadString();
                string strValue = reader.ReadString();
                m_dictValues.Add(strKey, strValue);
            }

        }

        /// <summary>
        /// Layout: a length-prefixed name, four floats (min longitude, min latitude, max longitude,
        /// max latitude), three Int32 counts, then the center X and Y as floats.
        /// </summary>
        protected void ReadHeader(System.IO.BinaryReader reader, out int iBorderCount, out int iHoleCount, out int iItemCount)
        {
            this.m_strName = reader.ReadString();

            m_dLonMin = reader.ReadSingle();
            m_dLatMin = reader.ReadSingle();
            m_dLonMax = reader.ReadSingle();
            m_dLatMax = reader.ReadSingle();

            //Read point counts
            iBorderCount = reader.ReadInt32();
            iHoleCount = reader.ReadInt32();
            iItemCount = reader.ReadInt32();

            //Read centerpoint
            float px = reader.ReadSingle();
            float py = reader.ReadSingle();
            m_center = new PointDouble(px, py);
            this.Name = this.m_strName;
        }

        /// <summary>
        /// Each border is an Int32 point count followed by count × 8 bytes of X,Y pairs, e.g. 3
        /// points take 24 bytes. A zero count reads no bytes and leaves that entry null. Bytes are
        /// copied into the float in machine byte order.
        /// </summary>
        protected unsafe int ReadBorderPoints(System.IO.BinaryReader reader, int iBorderCount, int iBytesInFloat)
        {
            m_borderPoints = new PointFloat[iBorderCount][];
            float pX = 0;
            float pY = 0;
            byte[] arBytes;
            int counter = 0;

            float fBuffer = 0;
            float fBuffer1 = 0;

            for (int i = 0; i < iBorderCount; i++)
            {
                int length = reader.ReadInt32();
                if (length != 0)
                {
                    m_borderPoints[i] = new PointFloat[length];
                    arBytes = reader.ReadBytes(length * iBytesInFloat * 2);
                    // ReadBytes returns fewer bytes at end of stream instead of throwing.
                    if (arBytes.Length != length * iBytesInFloat * 2)
                        throw new System.IO.EndOfStreamException();
                    counter = 0;
                    for (int j = 0; j < length; j++)
                    {
                        // Make the floats
                        for (int k = 0; k < iBytesInFloat; k++)
                        {
                            ((byte*)&fBuffer)[k] = arBytes[counter + k];
                        }
                        pX = fBuffer;
                        counter += iBytesInFloat;
                        for (int k = 0; k < iBytesInFloat; k++)
                        {
                            ((byte*)&fBuffer1)[k] = arBytes[counter + k];
                        }
                        pY = fBuffer1;
                        counter += iBytesInFloat;
                        //Store the vertex
                        m_borderPoints[i][j].X = pX;
                        m_borderPoints[i][j].Y = pY;
                    }
                }
            }
            // This is the offset reached inside the last non-empty border, not a total across
            // borders.
            return counter;
        }

        /// <summary>
        /// Each set is an Int32 triangle count followed by count × 3 vertices × 8 bytes, e.g. 2
        /// triangles give 6 points from 48 bytes. A zero count gives an empty array, not null.
        /// </summary>
        protected unsafe void ReadRegions(System.IO.BinaryReader reader, int iRegionCount, int iBytesInFloat)
        {
            m_aTrianglePoints = new PointFloat[iRegionCount][];
            for (int i = 0; i < iRegionCount; i++)
            {
                //Get length
                int length = reader.ReadInt32();
                m_aTrianglePoints[i] = new PointFloat[length * 3];
                byte[] arBytes = reader.ReadBytes(length * iBytesInFloat * 2 * 3);
                int counter = 0;
                if (arBytes.Length != length * iBytesInFloat * 2 * 3)
                    throw new System.IO.EndOfStreamException();

                float fBuffer = 0;
                float fBuffer1 = 0;

                //Read points
                for (int j = 0; j < length; j++)
                {
                    for (int l = 0; l < 3; l++)
                    {
                        // Make the first float
                        for (int k = 0; k < iBytesInFloat; k++)
                        {
                            ((byte*)&fBuffer)[k] = arBytes[counter + k];
                        }
                        counter += iBytesInFloat;
                        // Make the second float
                        for (int k = 0; k < iBytesInFloat; k++)
                        {
                            ((byte*)&fBuffer1)[k] = arBytes[counter + k];
                        }
                        counter += iBytesInFloat;
                        //Store the vertex
                        m_aTrianglePoints[i][j * 3 + l].X = fBuffer;
                        m_aTrianglePoints[i][j * 3 + l].Y = fBuffer1;                        
                    }
                }
            }
        }

        protected void ReadHoleIndexes(System.IO.BinaryReader reader, int iHoleCount)
        {
            // A zero or negative count reads nothing and leaves the field null.
            if (0 < iHoleCount)
            {
                m_aHoleIndexes = new int[iHoleCount];
                for (int i = 0; i < iHoleCount; i++)
                {
                    m_aHoleIndexes[i] = reader.ReadInt32();
                }
            }
            else
            {
                m_aHoleIndexes = null;
            }
        }

        internal override void ExecPropertyChanged(object relayer, object source, uint flags, string param)
        {
            if (source == m_lineStyleBorder)
            {
                // Changes coming from the border style get flag 1024 added to whatever flags the
                // child sent. The relayer passed upward is always this region.
                flags |= 1024u;
            }

            base.ExecPropertyChanged(this, source, flags, param);
        }


        internal override bool ChangeParentChartNode(IChartNodeInt ownerNode)
        {
            // Uses |= rather than ||, so the fill and the border are always re-owned. The result
            // is true if any of the three calls reports true.
            bool ret = base.ChangeParentChartNode(ownerNode);
            if (m_fillArea != null)
            {
                ret |= m_fillArea.ChangeParentChartNode(this);
            }
            if (m_lineStyleBorder != null)
            {
                ret |= m_lineStyleBorder.ChangeParentChartNode(this);
            }
            return ret;
        }

        internal static void BorderLineStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Region Reg = (Region)d;
            LineStyle value = (LineStyle)e.NewValue;
            // The equality check lets CreateLineStyleBorder write back through SetCurrentValue
            // without re-entering SetBorderLineStyle.
            if (Reg.m_lineStyleBorder == value)
            {
                return;
            }
            Reg.SetBorderLineStyle(value);
            Reg.InvalidateChart(16384u, null);
        }

        internal static void FillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Region Reg = (Region)d;
            Fill fillItemArea = (Fill)e.NewValue;
            if (Reg.m_fillArea == fillItemArea)
            {
                return;
            }
            Reg.SetFill(fillItemArea);
            Reg.InvalidateChart(16384u, null);
        }

        public static readonly DependencyProperty BorderLineStyleProperty = DependencyProperty.Register("BorderLineStyle", typeof(LineStyle), typeof(Region), new PropertyMetadata(null, BorderLineStyleChanged));
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Fill), typeof(Region), new PropertyMetadata(null, FillChanged));


        [Description("Gets or sets area border line style. This is a dependency property.")]
        public LineStyle BorderLineStyle
        {
            get
            {
                return (LineStyle)this.GetValue(BorderLineStyleProperty);
            }
            set
            {
                SetValue(BorderLineStyleProperty, value);
            }
        }

        [Description("Gets or sets fill. This is a dependency property.")]
        public Fill Fill
        {
            get
            {
                return (Fill)this.GetValue(FillProperty);
            }
            set
            {
                SetValue(FillProperty, value);
            }
        }

    }
}
