using System;
using System.Runtime.Serialization;
using System.IO;
using System.Windows;
using System.ComponentModel;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.BindableCharting.Maps {
	/// <summary>
	/// Line.
	/// </summary>
	[
	Serializable(),
	TypeConverter(typeof(GeneralTypeConverter))
	]
	[Description("Line.")]
	public class Line : MapItem {
		/// <summary>
		/// Line style. This is a dependency property.
		/// </summary>
		[Description("Gets or sets line style. This is a dependency property.")]
		public LineStyle LineStyle {
			get {
				return (LineStyle)GetValue(LineStyleProperty);
			}
			set {
				SetValue(LineStyleProperty, value);
			}
		}
		/// <summary>
		/// The DependencyProperty for the LineStyle property.
		/// </summary>
		public static readonly DependencyProperty LineStyleProperty =
				DependencyProperty.Register(StringTable.Get(38471), typeof(LineStyle), typeof(Line),
				new PropertyMetadata(null,
					new PropertyChangedCallback(OnLineStyleChanged)));

		/// <summary>
		/// Mirror of LineStyleProperty; OnLineStyleChanged keeps it in step, so code can read the
		/// style without a GetValue call.
		/// </summary>
		internal LineStyle m_lineStyle;

		void SetLineStyle(LineStyle lineStyle) {
			this.m_lineStyle = lineStyle;
			// A null style is never kept: a fresh default one takes its place, so m_lineStyle is
			// non-null after this returns.
			if (this.m_lineStyle != null)
				lineStyle.SetSubNodeOwners(this);
			else
				this.CreateDefaultLineStyle();
		}

		#region temporary data
		/// <summary>
		/// Array of polyline(-s).
		/// </summary>
		[NonSerialized]
		internal PointFloat[][] m_aaLinePoints = null;
		/// <summary>
		/// Array of centrolabel of polyline(-s).
		/// </summary>
		[NonSerialized]
		internal PointFloat[] m_polylineLabelPoints = null;
		/// <summary>
		/// Array of length of polyline(-s).
		/// </summary>
		[NonSerialized]
		internal double[] m_polylineLengths = null;
		#endregion
		[NonSerialized]
		internal RectangleRD m_boundingRect;
		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData[] m_ddDrawData = null;
		[NonSerialized]
		internal bool m_dataChanged = true;
		#region Constructors
		/// <summary>
		/// Default constructor.
		/// </summary>
		public Line()
			: base(null, MapLayer.LayerType.Other) {
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		public Line(MapLayer owner, MapLayer.LayerType lType)
			: base(owner, lType) {
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		public Line(MapLayer owner, MapLayer.LayerType lType, int id)
			: base(owner, lType, id) {
		}
		protected override void Construct() {
			base.Construct();
			// Runs during construction so every Line has a style before ReadData writes the width
			// into it.
			this.CreateDefaultLineStyle();
		}
		#endregion
		protected override void Dispose(bool disposing) {
			if (disposing) {
				global::ElvaRo.RenderingEngine.DrawData.Dispose(this.m_ddDrawData);
				if (this.m_lineStyle != null)
					this.m_lineStyle.Dispose();
			}
			// Cleared even when not disposing so the released draw data and style are not reached
			// through this object again.
			this.m_ddDrawData = null;
			this.m_lineStyle = null;
			base.Dispose(disposing);
		}
		internal override void FreeDrawData() {
			global::ElvaRo.RenderingEngine.DrawData.Dispose(this.m_ddDrawData);
			this.m_ddDrawData = null;
		}
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context) {
			// The draw cache is not serialized, so a deserialized line must be marked changed to
			// rebuild it.
			this.m_dataChanged = true;
		}
		void CreateDefaultLineStyle() {
			this.m_lineStyle =
				new LineStyle(this);
			// SetCurrentValue keeps any binding on LineStyle, where a plain set would replace it.
			SetCurrentValue(LineStyleProperty, this.m_lineStyle);
		}
		unsafe internal void ReadData(BinaryReader reader) {
			m_strName = reader.ReadString();
			SetCurrentValue(MapItem.NameProperty, this.m_strName);
			// Four floats in stream order; the order must match the writer of the map data.
			this.m_dLonMin = reader.ReadSingle();
			this.m_dLatMin = reader.ReadSingle();
			this.m_dLonMax = reader.ReadSingle();
			this.m_dLatMax = reader.ReadSingle();
			float fLineWidth = reader.ReadSingle();
			// A stored width of 0 becomes 1, so a line is never given zero width.
			if (fLineWidth == 0)
				fLineWidth = 1;
			this.m_lineStyle.m_dWidth = fLineWidth;
			this.m_lineStyle.SetCurrentValue(LineStyle.WidthProperty, (double)fLineWidth);

			int nPolylinECount = reader.ReadInt32();
			int nSrcMapDataCount = reader.ReadInt32();
			// Each polyline takes at least its four-byte point count, so more polylines than
			// remaining bytes / 4 means corrupt data; this check comes before the arrays are sized
			// from the count.
			if (nPolylinECount < 0 || nSrcMapDataCount < 0
				|| nPolylinECount > RemainingBytes(reader) / sizeof(int))
				throw new InvalidDataException("Invalid line data.");
			this.m_aaLinePoints = new PointFloat[nPolylinECount][];
			this.m_polylineLabelPoints = new PointFloat[nPolylinECount];
			this.m_polylineLengths = new double[nPolylinECount];
			float fX = 0.0f;
			float fY = 0.0f;
			byte[] byArrBuffer;
			int i = 0;
			int nSizeOfFloat = 4;
			float fDataX = 0.0f;
			float fDataY = 0.0f;
			for (int t = 0; t < nPolylinECount; t++) {
				int nCountOfPoints = reader.ReadInt32();
				// Rejects negative counts, counts whose byte size would overflow int, and counts
				// needing more bytes than remain. Example: 1000 points need 1000 * 4 * 2 = 8000
				// bytes.
				if (nCountOfPoints < 0
					|| nCountOfPoints > int.MaxValue / (nSizeOfFloat * 2)
					|| (long)nCountOfPoints * nSizeOfFloat * 2 > RemainingBytes(reader))
					throw new InvalidDataException("Invalid line data.");
				// A zero-point polyline leaves its array slot null and its label point and length
				// at default values.
				if (nCountOfPoints != 0) {
					this.m_aaLinePoints[t] = new PointFloat[nCountOfPoints];
					int nBufferLen = nCountOfPoints * nSizeOfFloat * 2;
					byArrBuffer = reader.ReadBytes(nBufferLen);
					// ReadBytes returns fewer bytes at end of stream rather than throwing, so the
					// short read is turned into an exception here.
					if (byArrBuffer.Length != nBufferLen)
						throw new EndOfStreamException();
					i = 0;
					for (int p = 0; p < nCountOfPoints; p++) {
						// Each point is two consecutive 4-byte floats, X then Y, read in the
						// machine's byte order.
						fixed (byte* pDataX = &byArrBuffer[i]) {
							fDataX = *(float*)pDataX;
						}
						i += nSizeOfFloat;
						fixed (byte* pDataY = &byArrBuffer[i]) {
							fDataY = *(float*)pDataY;
						}
						i += nSizeOfFloat;
						this.m_aaLinePoints[t][p].X = fDataX;
						this.m_aaLinePoints[t][p].Y = fDataY;
					}
					// Label point is the middle vertex. With an odd count such as 5, m = 2 gives
					// vertex 2. With an even count such as 4, it is the average of vertices 1 and
					// 2.
					int m = nCountOfPoints / 2;
					if ((nCountOfPoints % 2) == 0) {
						fX = this.m_aaLinePoints[t][m].X;
						fY = this.m_aaLinePoints[t][m].Y;
						// With an even count m is at least 1 here, since a count of 0 is skipped
						// above.
						if (0 < m) {
							m--;
							fX += this.m_aaLinePoints[t][m].X;
							fX /= 2.0f;
							fY += this.m_aaLinePoints[t][m].Y;
							fY /= 2.0f;
						}
					} else {
						fX = this.m_aaLinePoints[t][m].X;
						fY = this.m_aaLinePoints[t][m].Y;
					}
					this.m_polylineLabelPoints[t] = new PointFloat(fX, fY);
					this.m_polylineLengths[t] = MathRoutines.LeastSquareApproxLineAngle(this.m_aaLinePoints[t], false);
				}
			}
			// Attributes are replaced, not merged. Add throws on a duplicate key, so the stream
			// must hold unique keys.
			this.m_dictValues.Clear();
			for (int j = 0; j < nSrcMapDataCount; j++) {
				string strKey = reader.ReadString();
				string strValue = reader.ReadString();
				this.m_dictValues.Add(strKey, strValue);
			}
		}
		private static long RemainingBytes(BinaryReader reader) {
			Stream stream = reader.BaseStream;
			// Unseekable streams cannot report their size, so the bound checks are skipped and
			// only short reads are caught.
			if (!stream.CanSeek)
				return long.MaxValue;
			return Math.Max(0L, stream.Length - stream.Position);
		}
		internal override void ChildPropertyChanged(object sender, object source, uint flags, string info) {
			// Changes coming from this line's own style get flag 1024 added before they go to the
			// base class.
			if (source == this.m_lineStyle)
				flags |= 1024u;
			base.ChildPropertyChanged(this, source, flags, info);
		}
		internal override bool SetSubNodeOwners(IChartNodeInt parent) {
			bool result = base.SetSubNodeOwners(parent);
			// Rebuilds the style if it is missing, so the call below always has an object to
			// attach to.
			if (this.m_lineStyle == null)
				m_lineStyle = new LineStyle(this);
			return
				result
				| this.m_lineStyle.SetSubNodeOwners(this);
		}
		internal static void OnLineStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			Line line = (Line)d;
			LineStyle newValue = (LineStyle)e.NewValue;
			// Returns early when the mirror already holds the value, including when
			// SetCurrentValue set it from inside this class, so no extra change notice is raised.
			if (line.m_lineStyle == newValue)
				return;
			line.SetLineStyle(newValue);
			line.InvalidateChart(16384u, null);
        }
        /// <summary>
        /// Returns a CloneCore which is a non-frozencopy of the current object's property values.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore() {
			return new Line();
        }
    }
}
