/*
 * Represents one map line item whose geometry is loaded from a binary stream by rbolm: a name, a
 * bounding box, a width, then point parts and key/value pairs. For every non-empty part it stores
 * the points in rboro, a middle point in rborp and an angle in rborq. rbmjj holds draw data, which
 * FreeDrawData and Dispose release. The owned LineStyle is created whenever it is missing and
 * re-parented to this line. Its change notifications are forwarded with an extra flag.
 */
namespace ElvaRo.WPF.Charting.Maps
{
	/// <summary>
	/// Line.
	/// </summary>
	[System.Serializable]
	[System.ComponentModel.Description("Line.")]
	public class Line : ElvaRo.WPF.Charting.Maps.MapItem
	{
		// Style options.
		/// <summary>
		/// Line style.
		/// </summary>
		internal ElvaRo.WPF.Charting.LineStyle m_lineStyle;

		/// <summary>
		/// Line style.
		/// </summary>
		[System.ComponentModel.Description("Line style.")]
		public ElvaRo.WPF.Charting.LineStyle LineStyle
		{
			get
			{
				return this.m_lineStyle;
			}

			set
			{
				// A null value makes SetLineStyle create a default style, so the property is not
				// left null; the notification is sent only after the style is in place.
				this.SetLineStyle(value);
				this.OnPropertyChanged(this, this, 16384U, "");
			}
		}

		/// <summary>
		/// Line constructor.
		/// </summary>
		public Line() : base(null, ElvaRo.WPF.Charting.Maps.MapLayer.LayerType.Other)
		{
		}

		/// <summary>
		/// Line constructor.
		/// </summary>
		/// <param name="owner">Owner</param>
		/// <param name="lType">Layer type, determines chart item type.</param>
		public Line(ElvaRo.WPF.Charting.Maps.MapLayer owner, ElvaRo.WPF.Charting.Maps.MapLayer.LayerType lType) : base(owner, lType)
		{
		}

		/// <summary>
		/// Line constructor.
		/// </summary>
		/// <param name="owner">Owner</param>
		/// <param name="lType">Layer type, determines chart item type.</param>
		/// <param name="id">Item Id</param>
		public Line(ElvaRo.WPF.Charting.Maps.MapLayer owner, ElvaRo.WPF.Charting.Maps.MapLayer.LayerType lType, int id) : base(owner, lType, id)
		{
		}

		protected override void Construct()
		{
			// The base part is built first, then a default line style owned by this line.
			base.Construct();
			this.CreateLineStyle();
		}

		protected override void Dispose(bool disposing)
		{
			// Draw data and the style are released only when disposing, but the references are
			// cleared in both paths.
			if (disposing)
			{
				global::ElvaRo.RenderingEngine.DrawData.Dispose(this.rbmjj);
				if (this.m_lineStyle != null)
				{
					this.m_lineStyle.Dispose();
				}
			}

			this.rbmjj = null;
			this.m_lineStyle = null;
			base.Dispose(disposing);
		}

		internal override void FreeDrawData()
		{
			// Only the cached draw data is released; the geometry arrays rboro, rborp and rborq
			// are kept.
			global::ElvaRo.RenderingEngine.DrawData.Dispose(this.rbmjj);
			this.rbmjj = null;
		}

		/// <summary>
		/// Geometry filled by rbolm, one entry per part: the part's points, its middle point and
		/// its angle. None of it is serialized.
		/// </summary>
		[System.NonSerialized]
		internal global::ElvaRo.RenderingDefinitions.PointFloat[][] rboro;
		[System.NonSerialized]
		internal global::ElvaRo.RenderingDefinitions.PointFloat[] rborp;
		[System.NonSerialized]
		internal double[] rborq;
		[System.NonSerialized]
		internal ElvaRo.RenderingDefinitions.RectangleRD rbkue;
		[System.NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData[] rbmjj;

		[System.NonSerialized]
		internal bool rboll = true;

		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// Deserialization does not run field initializers, so the true value given at the
			// declaration is set again here.
			this.rboll = true;
		}

		private void SetLineStyle(ElvaRo.WPF.Charting.LineStyle lineStyle)
		{
			this.m_lineStyle = lineStyle;
			if (this.m_lineStyle != null)
			{
				// An assigned style is re-parented to this line so that its notifications reach
				// it.
				this.m_lineStyle.SetNewParent(this);
			}
			else
			{
				this.CreateLineStyle();
			}
		}

		private void CreateLineStyle()
		{
			this.m_lineStyle = new ElvaRo.WPF.Charting.LineStyle(this);
		}

		internal unsafe void rbolm(System.IO.BinaryReader reader)
		{
			// Fields are read in a fixed order: name, minimum longitude and latitude, maximum
			// longitude and latitude, width, part count, value count, then the parts and the
			// pairs.
			this.m_strName = reader.ReadString();
			this.m_dLonMin = reader.ReadSingle();
			this.m_dLatMin = reader.ReadSingle();
			this.m_dLonMax = reader.ReadSingle();
			this.m_dLatMax = reader.ReadSingle();
			float dWidth = reader.ReadSingle(); // Line width.
			// A stored width of 0 is replaced by 1.
			if (dWidth == 0)
			{
				dWidth = 1.0f;
			}

			this.m_lineStyle.m_dWidth = dWidth;
			// Counts are checked against the bytes left: each part needs at least a 4-byte count,
			// and each pair at least 2 bytes.
			int nPoints = ReadCount(reader, sizeof(int)); // Number of parts
			int nValues = ReadCount(reader, 2); // Number of values
			this.rboro = new global::ElvaRo.RenderingDefinitions.PointFloat[nPoints][];
			this.rborp = new global::ElvaRo.RenderingDefinitions.PointFloat[nPoints];
			this.rborq = new double[nPoints];
			float x = 0, y = 0;
			byte[] b;
			int p = 0;
			const int ff = sizeof(float);
			float PointX = 0.0f;
			float PointY = 0.0f;
			for (int i = 0; i < nPoints; i++)
			{
				// Each point takes two 4-byte floats, so a part of n points reads n * 8 bytes in
				// one block.
				int n = ReadCount(reader, ff * 2);
				// A part with no points keeps a null point array, a default middle point and an
				// angle of 0.
				if (n != 0)
				{
					this.rboro[i] = new global::ElvaRo.RenderingDefinitions.PointFloat[n];
					int nn = n * ff * 2;
					b = new byte[nn];
					reader.Read(b, 0, nn);
					p = 0;
					for (int j = 0; j < n; j++)
					{
						// The 4 bytes are copied straight into the float, so they are taken in the
						// machine's byte order.
						for (int k = 0; k < ff; k++)
						{
							((byte*) (&PointX))[k] = b[p + k];
						}

						x = PointX;
						p += ff;
						for (int k = 0; k < ff; k++)
						{
							((byte*) (&PointY))[k] = b[p + k];
						}

						y = PointY;
						p += ff;
						this.rboro[i][j].X = x;
						this.rboro[i][j].Y = y;
					}

					// For odd n the middle point is the centre element; for even n it is the
					// average of the two centre elements. With n = 3 it takes point 1, and with n
					// = 4 it averages points 1 and 2.
					int dArrPosOff = n / 2;
					if (n % 2 == 0)
					{
						x = this.rboro[i][dArrPosOff].X;
						y = this.rboro[i][dArrPosOff].Y;
						if (0 < dArrPosOff)
						{
							dArrPosOff = dArrPosOff - 1;
							x = x + this.rboro[i][dArrPosOff].X;
							x = x / 2.0f;
							y = y + this.rboro[i][dArrPosOff].Y;
							y = y / 2.0f;
						}
					}
					else
					{
						x = this.rboro[i][dArrPosOff].X;
						y = this.rboro[i][dArrPosOff].Y;
					}

					this.rborp[i] = new ElvaRo.RenderingDefinitions.PointFloat(x, y);
					this.rborq[i] = MathRoutines.LeastSquareApproxLineAngle(this.rboro[i].ToChartType(), false);
				}
			}

			// Old pairs are cleared first, so a reload replaces them; a key repeated in the stream
			// makes Dictionary.Add throw.
			this.m_dictValues.Clear();
			for (int i = 0; i < nValues; i++)
			{
				string sKey = reader.ReadString();
				string sVal = reader.ReadString();
				this.m_dictValues.Add(sKey, sVal);
			}
		}

		private static int ReadCount(System.IO.BinaryReader reader, int itemSize)
		{
			int count = reader.ReadInt32();
			System.IO.Stream stream = reader.BaseStream;
			// Example: with 20 bytes left and itemSize 8, any count above 2 is rejected. On a
			// stream that cannot seek, only negative counts are caught.
			if (count < 0 || (stream.CanSeek && count > (stream.Length - stream.Position) / itemSize))
			{
				throw new System.IO.InvalidDataException("Invalid item count in map data.");
			}

			return count;
		}

		internal override void OnPropertyChanged(object sender, object source, uint flags, string propertyName)
		{
			// Flag 1024 is added to changes raised by the owned line style, and the line itself is
			// passed on as the sender.
			if (source == (object) this.m_lineStyle)
			{
				flags |= 1024U;
			}

			base.OnPropertyChanged(this, source, flags, propertyName);
		}

		internal override bool SetNewParent(global::ElvaRo.WPF.Charting.IChartNodeInt owner)
		{
			bool bChanged = base.SetNewParent(owner);
			// A missing style is created before re-parenting, so the line is never left without
			// one.
			if (this.m_lineStyle == null)
			{
				this.m_lineStyle = new ElvaRo.WPF.Charting.LineStyle(this);
			}

			// The non-short-circuit | makes the style re-parent even when the base already
			// reported a change; the result is true if either one changed.
			bChanged = bChanged | this.m_lineStyle.SetNewParent(this);
			return bChanged;
		}
	}
}
