/*
 * Line is a map item that owns a LineStyle and per-piece drawing data loaded from a binary map
 * file. prdfn reads, in a fixed order, the name, the bounding box, the line width, a list of point
 * pieces and a set of key/value properties. For each non-empty piece it stores the points in
 * naupi, a midpoint in naupj and a least-squares angle in naupk. The style is created in
 * Construct, re-parented in ChangeParentChartNode and released in Dispose. Property changes pass
 * through ExecPropertyChanged, which tags changes coming from the style with bit 1024.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.Serialization;

using ElvaRo.WinForms.Charting;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WinForms.Charting.Maps
{
    /// <summary>
    /// Line.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("Line.")]
    public class Line : MapItem
    {

        #region ==================================== CONSTRUCTION ====================================


        /// <summary>
        /// Construct
        /// </summary>
        public Line()
            : base(null, MapLayer.LayerType.Other)
        {
        }

        /// <summary>
        /// Construct
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="lType"></param>
        public Line(MapLayer owner, MapLayer.LayerType lType)
            : base(owner, lType)
        {
        }

        /// <summary>
        /// Construct
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="lType"></param>
        /// <param name="id"></param>
        public Line(MapLayer owner, MapLayer.LayerType lType, int id)
            : base(owner, lType, id)
        {
        }

        /// <summary>
        /// Constructor. Used in all public constructors.
        /// </summary>
        protected override void Construct()
        {
            // Base setup runs first, and then the line gets a brand-new LineStyle with this item
            // as its owner, replacing any earlier style reference.
            base.Construct();
            CreateLineStyle();
        }

        /// <summary>
        /// Destroy
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Owned objects are released only on an explicit dispose; the references are cleared
            // on both paths so a finalizer pass drops them too.
            if (disposing)
            {
                DrawData.Dispose(naupl);
                if (m_lineStyle != null)
                {
                    m_lineStyle.Dispose();
                }
            }
            naupl = null;
            m_lineStyle = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Free draw data (drawing point cache)
        /// </summary>
        internal override void FreeDrawData()
        {
            // Only naupl is released here; the point arrays naupi, naupj and naupk are kept, so
            // the line can be drawn again without re-reading the file.
            DrawData.Dispose(naupl);
            naupl = null;
        }

        #endregion

        #region ==================================== Serialization Callbacks ====================================

        /// <summary>
        /// Method(s) that are called by .Net Serializer right after (de)serialization.
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Binary deserialization does not run field initializers, so the non-serialized nauph
            // would come back false; this puts back the true value its initializer gives.
            nauph = true;
        }

        #endregion

        #region ==================================== LineStyle ====================================

        /// <summary>
        /// Line style.
        /// </summary>
        [Description("Line style.")]
        public LineStyle LineStyle
        {
            get
            {
                return m_lineStyle;
            }
            set
            {
                // The style is stored and re-parented first, so the change notification that
                // follows already sees the new style.
                SetLineStyle(value);
                ExecPropertyChanged(this, this, 16384u, "");
            }
        }
        internal LineStyle m_lineStyle;
        private void SetLineStyle(LineStyle lineStyle)
        {
            m_lineStyle = lineStyle;
            if (m_lineStyle != null)
            {
                // A supplied style is moved under this line so that its later change notifications
                // reach this item.
                m_lineStyle.ChangeParentChartNode(this);
                return;
            }
            // Setting null gives a fresh default style only when m_bReferenceValidOpenForUse holds; otherwise the style
            // stays null.
            if (m_bReferenceValidOpenForUse)
            {
                CreateLineStyle();
            }
        }

        private void CreateLineStyle()
        {
            m_lineStyle = new LineStyle(this);
        }

        #endregion

        #region ==================================== Drawing data ====================================

        /// <summary>
        /// naupi holds one point array per piece, in file order; a piece with zero points keeps a
        /// null entry.
        /// </summary>
        [NonSerialized()]
        internal ElvaRo.RenderingDefinitions.PointFloat[][] naupi;
        /// <summary>
        /// naupj holds one midpoint per piece, at the same index as naupi.
        /// </summary>
        [NonSerialized()]
        internal ElvaRo.RenderingDefinitions.PointFloat[] naupj;
        /// <summary>
        /// naupk holds one angle per piece, from MathRoutines.LeastSquareApproxLineAngle on that
        /// piece's points.
        /// </summary>
        [NonSerialized()]
        internal double[] naupk;
        [NonSerialized()]
        internal bool nauph = true;
        [NonSerialized()]
        internal RectangleRD naupg;

        [NonSerialized()]
        internal DrawData[] naupl;
        // Set when the last build culled some of the line's pieces, so the next pass (LightningChart.MapData's map-line pass) rebuilds the stamps
        // (false until a build has run).
        [NonSerialized()]
        internal bool m_HasRenderedStampRawLinesUpdated;

        #endregion

        #region ==================================== Serialization ====================================

        /// <summary>
        /// Expects m_lineStyle to be non-null, because the width is written straight into it. A
        /// negative count throws InvalidDataException, and short data throws EndOfStreamException.
        /// </summary>
        internal unsafe void prdfn(BinaryReader reader)
        {
            m_strName = reader.ReadString();

            // The next four floats are read in the file's order into m_dLonMin, m_dLatMin, m_dLonMax, m_dLatMax;
            // swapping the reads would mix up those fields.
            m_dLonMin = reader.ReadSingle();
            m_dLatMin = reader.ReadSingle();
            m_dLonMax = reader.ReadSingle();
            m_dLatMax = reader.ReadSingle();

            float lineWidthFile = reader.ReadSingle();
            // A stored width of zero is read as 1, so the line never gets a zero width.
            if (lineWidthFile == 0f)
            {
                lineWidthFile = 1;
            }
            this.m_lineStyle.m_dWidth = lineWidthFile;

            int daPointAmount = reader.ReadInt32();

            // The property count comes before the point data, but the key/value pairs themselves
            // follow all the pieces.
            int countProperty = reader.ReadInt32();

            // Each piece needs at least its 4-byte point count, so daPointAmount × 4 bytes must
            // still remain in the stream.
            CheckItemCount(reader, daPointAmount, sizeof(int));

            naupi = new ElvaRo.RenderingDefinitions.PointFloat[daPointAmount][];
            naupj = new ElvaRo.RenderingDefinitions.PointFloat[daPointAmount];
            naupk = new double[daPointAmount];

            float x = 0; float y = 0;
            byte[] sourceArray;
            int destinationIndex = 0;
            int dataSize = sizeof(float);
            float tempNumber2 = 0f;
            float tempNumber3 = 0f;

            for (int i = 0; i < daPointAmount; i++)
            {
                int index_PointAmount = reader.ReadInt32();
                if (index_PointAmount != 0)
                {
                    CheckItemCount(reader, index_PointAmount, dataSize * 2);
                    // Each point takes 8 bytes (X then Y), so 3 points read 24 bytes; checked
                    // raises OverflowException instead of wrapping on a huge count.
                    int readSize = checked(index_PointAmount * dataSize * 2)/* (y+x)*/;
                    naupi[i] = new ElvaRo.RenderingDefinitions.PointFloat[index_PointAmount];
                    sourceArray = reader.ReadBytes(readSize);
                    // ReadBytes returns fewer bytes at the end of the stream rather than throwing,
                    // so a short read is turned into an exception here.
                    if (sourceArray.Length != readSize)
                    {
                        throw new EndOfStreamException();
                    }
                    destinationIndex = 0;
                    for (int j = 0; j < index_PointAmount; j++)
                    {
                        // The four bytes are copied straight into the float's memory, so they are
                        // read in the host's byte order.
                        for (int numIndex = 0; numIndex < dataSize; numIndex++)
                        {
                            *((byte*)&tempNumber2 + numIndex) = sourceArray[destinationIndex + numIndex];
                        }
                        x = (float)tempNumber2;
                        destinationIndex += dataSize;

                        for (int numIndex = 0; numIndex < dataSize; numIndex++)
                        {
                            *((byte*)&tempNumber3 + numIndex) = sourceArray[destinationIndex + numIndex];
                        }
                        y = (float)tempNumber3;
                        destinationIndex += dataSize;
                        naupi[i][j].X = x;
                        naupi[i][j].Y = y;
                    }

                    // For an even count the two middle points are averaged: 4 points give
                    // halfOfPoints 2, so points 2 and 1 are averaged. For an odd count such as 5,
                    // point 2 is used directly.
                    int halfOfPoints = index_PointAmount / 2;
                    if (index_PointAmount % 2 == 0)
                    {
                        x = naupi[i][halfOfPoints].X;
                        y = naupi[i][halfOfPoints].Y;

                        if (0 < halfOfPoints)
                        {
                            halfOfPoints--;
                            x += naupi[i][halfOfPoints].X;
                            x = x / 2f;
                            y += naupi[i][halfOfPoints].Y;
                            y = y / 2f;
                        }
                    }
                    else
                    {
                        x = naupi[i][halfOfPoints].X;
                        y = naupi[i][halfOfPoints].Y;
                    }
                    naupj[i] = new ElvaRo.RenderingDefinitions.PointFloat(x, y);
                    naupk[i] = MathRoutines.LeastSquareApproxLineAngle(naupi[i], false);
                }
            }


            // Earlier properties are dropped, so the item keeps only the pairs read from this
            // record.
            m_dictValues.Clear();
            for (int j = 0; j < countProperty; j++)
            {
                string key = reader.ReadString();
                string value = reader.ReadString();
                m_dictValues.Add(key, value);
            }
        }

        /// <summary>
        /// Rejects negative counts. On seekable streams it also rejects counts whose data could not
        /// fit in the bytes left, for example 1000 items of 4 bytes with only 100 bytes remaining.
        /// The product is taken as long so it cannot overflow int. Non-seekable streams skip the
        /// size check.
        /// </summary>
        private static void CheckItemCount(BinaryReader reader, int count, int bytesPerItem)
        {
            if (count < 0)
            {
                throw new InvalidDataException("Invalid item count in map file.");
            }
            Stream stream = reader.BaseStream;
            if (stream.CanSeek && (long)count * bytesPerItem > stream.Length - stream.Position)
            {
                throw new EndOfStreamException();
            }
        }
        #endregion

        #region ==================================== Хихецы для синхронизации редактирования свойств ====================================

        internal override void ExecPropertyChanged(object sender, object tag, uint childId, string propertyName)
        {
            // A change whose tag is this line's own style gets bit 1024 added, and the sender is
            // always passed on as this line.
            if (tag == m_lineStyle)
            {
                childId |= 1024u;
            }
            base.ExecPropertyChanged(this, tag, childId, propertyName);
        }

        internal override bool ChangeParentChartNode(IChartNodeInt newParent)
        {
            bool flag = base.ChangeParentChartNode(newParent);

            // A missing style is created first, so the call below never runs on null.
            if (m_lineStyle == null)
            {
                m_lineStyle = new LineStyle(this);
            }

            // The non-short-circuit | makes sure the style is always re-parented; the result is
            // true if either call returned true.
            return flag | m_lineStyle.ChangeParentChartNode(this);
        }
        #endregion
    }
}
