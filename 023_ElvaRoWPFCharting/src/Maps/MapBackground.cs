/*
 * Holds a map background image together with the longitude and latitude bounds it covers, its
 * alpha and its visibility. Each property setter stores its value, then calls rjxjx with
 * MapBackgroundChangedFlag; rjxjx forwards only when rjqpt is set, re-reading the owning Map and
 * calling its rjqzw(false) first. The Image and ImageAlpha setters also pass a held texture index
 * (m_iTextureIndex at or above zero) to xtoyp.rjokw, as does Dispose. Fields marked NonSerialized
 * come back as defaults after deserialization, so OnDeserialized puts the index back to -1.
 */
namespace ElvaRo.WPF.Charting.Maps
{
	using ElvaRo.WPF.Charting.TypeConverters;
	using System;
	using System.ComponentModel;
	using System.Windows.Threading;
	using System.Runtime.CompilerServices;

	/// <summary>
	/// Map background.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Map background.")]
	public class MapBackground : ChartNode
	{
		#region Internal Fields

		/// <summary>
		/// Flag sent with every change notification from the setters; 16384 is 2^14, a single bit.
		/// </summary>
		private const uint MapBackgroundChangedFlag = 16384u;

		[NonSerialized]
		internal xtoux m_renderImage;

		[NonSerialized]
		internal int m_iImageWidth;

		[NonSerialized]
		internal int m_iImageHeight;

		[NonSerialized]
		internal Map m_map;

		#endregion

		#region Fields

		internal System.Windows.Media.Imaging.BitmapFrame m_image = null;
		/// <summary>
		/// Defaults span the full range of longitudes (-180 to 180) and latitudes (-90 to 90).
		/// </summary>
		internal double m_dLongitudeMin = -180;
		internal double m_dLongitudeMax = 180;
		internal double m_dLatitudeMin = -90;
		internal double m_dLatitudeMax = 90;
		/// <summary>
		/// 255 means fully opaque, as the ImageAlpha description states.
		/// </summary>
		internal int m_iImageAlpha = 255;
		internal bool m_bVisible = true;


		/// <summary>
		/// -1 marks that no texture index is held; every use checks for a value of zero or more.
		/// </summary>
		[NonSerialized]
		internal int m_iTextureIndex = -1;
		#endregion

		#region Constructors

		/// <summary>
		/// Constructor for background. Rarely needed. Mainly used internally. Use MapChartBase.Background property.
		/// </summary>
		public MapBackground() : base()
		{
			Construct();
		}

		/// <summary>
		/// Constructor using link to Map Chart class.
		/// </summary>
		/// <param name="owner">Map Chart class.</param>
		public MapBackground(Map owner) : base(owner)
		{
			m_map = owner;

			Construct();
		}

		#endregion

		#region Serialization

		/// <summary>
		/// Internal method.
		/// </summary>
		/// <param name="context"></param>
		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// A NonSerialized int would come back as 0 and look like a held index, so it is put
			// back to -1.
			m_iTextureIndex = -1;
		}
		#endregion Serialization

		#region Methods

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_iTextureIndex >= 0)
				{
					// The index goes by ref, so rjokw can change the field itself.
					xtoyp.rjokw(rjleg, ref m_iTextureIndex);
				}
			}

			// Cleared whether or not disposing is true, so later checks see no index.
			m_iTextureIndex = -1;
			
			m_image = null;

			m_map = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		protected void Construct()
		{
		}

		/// <summary>
		/// Rarely needed.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return "";
		}

		#endregion

		#region Internals

		internal override void rjxjx(object sender, object source, uint flags, string info)
		{
			// While rjqpt is null the notification is dropped and nothing reaches the base.
			if (rjqpt != null)
			{
				m_map = rjqpt as Map;
				m_map.rjqzw(false);

				// This instance is always forwarded as the sender, whatever sender came in.
				base.rjxjx(this, source, flags, info);
			}
		}

		internal override bool rjxjy(IChartNodeInt owner)
		{
			// The result is true if the base returned true or if m_map was null and has just been
			// taken from rjqpt.
			bool a = base.rjxjy(owner);

			if (m_map == null)
			{
				a = true;
				m_map = rjqpt as Map;
			}
			return a;
		}
		#endregion

		#region Properties


		///<summary>
		/// Minimum longitude.
		///</summary>
		[Description("Minimum longitude.")]
		public double LongitudeMin
		{
			get
			{
				return m_dLongitudeMin;
			}
			set
			{
				m_dLongitudeMin = value;
				rjxjx(this, this, MapBackgroundChangedFlag, "");
			}
		}


		///<summary>
		/// Maximum longitude.
		///</summary>
		[Description("Maximum longitude.")]
		public double LongitudeMax
		{
			get
			{
				return m_dLongitudeMax;
			}
			set
			{
				m_dLongitudeMax = value;
				rjxjx(this, this, MapBackgroundChangedFlag, "");
			}
		}

		///<summary>
		/// Minimum latitude.
		///</summary>
		[Description("Minimum latitude.")]
		public double LatitudeMin
		{
			get
			{
				return m_dLatitudeMin;
			}
			set
			{
				m_dLatitudeMin = value;
				rjxjx(this, this, MapBackgroundChangedFlag, "");
			}
		}

		///<summary>
		/// Maximum latitude.
		///</summary>
		[Description("Maximum latitude.")]
		public double LatitudeMax
		{
			get
			{
				return m_dLatitudeMax;
			}
			set
			{
				m_dLatitudeMax = value;
				rjxjx(this, this, MapBackgroundChangedFlag, "");
			}
		}



		///<summary>
		/// Image object.
		///</summary>
		[Description("Image object.")]
		public System.Windows.Media.Imaging.BitmapFrame Image
		{
			get
			{
				return m_image;
			}
			set
			{
				m_image = value;
				if (m_iTextureIndex >= 0)
				{
					xtoyp.rjokw(rjleg, ref m_iTextureIndex);
				}

				if (m_image != null)
				{
					m_renderImage = ChartTools.rjqsj(m_image);
					var size = this.m_renderImage.rjqzs();
					// The int casts truncate, so a width of 511.7 becomes 511.
					this.m_iImageWidth = (int)size.Width;
					this.m_iImageHeight = (int)size.Height;
				}
				// Runs after the old texture index is passed on and the new size is read, and
				// before change listeners are told.
				rjprr(0, null);

				rjxjx(this, this, MapBackgroundChangedFlag, "");

			}
		}
		///<summary>
		/// Image alpha. 0 is transparent, 255 fully visible (opaque).
		///</summary>
		[Description("Image alpha. 0 is transparent, 255 fully visible (opaque).")]
		public int ImageAlpha
		{
			get
			{
				return m_iImageAlpha;
			}
			set
			{
				// An unchanged alpha skips both the texture call and the notification, unlike the
				// other setters.
				if (value != m_iImageAlpha)
				{
					m_iImageAlpha = value;
					if (m_iTextureIndex >= 0)
					{
						xtoyp.rjokw(rjleg, ref m_iTextureIndex);
					}
					rjxjx(this, this, MapBackgroundChangedFlag, "");
				}
			}
		}


		///<summary>
		/// Defines if visible.
		///</summary>
		[Description("Defines if visible.")]
		public bool Visible
		{
			get
			{
				return m_bVisible;
			}
			set
			{
				m_bVisible = value;
				// Notifies even when the value is unchanged.
				rjxjx(this, this, MapBackgroundChangedFlag, "");
			}
		}
		#endregion
	}
}
