using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using ElvaRo.WinForms.Charting;
using SharpDX.Direct3D9;
using SharpDX;

using Color = System.Drawing.Color;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
	[Description("3D Bar view options.")]
	[Serializable]
	[TypeConverter(typeof(Charting.TypeConverters.GeneralTypeConverter))]	
	public class BarViewOptions3D : ChartNode
	{
		#region Member Varaibles

		/// <summary>
		/// Spacing, group distance and side margins are in world units, not pixels.
		/// </summary>
		internal double m_dBarSpacing = 0;

		internal BarViewGrouping3D m_enumViewGrouping = BarViewGrouping3D.Manhattan ;
		internal int m_iBarSeriesVisibleCount;
		internal int m_iBarSeriesMaxValueCount;
		internal double m_dBarSeriesTotalWidth;
		internal double m_dBarSeriesTotalBarCount;
		internal double m_dBarSeriesTotalBarGapCount;
		internal double m_dStackSum = 100;
		internal double m_dIndexGroupingFitGroupDistance = 5;
		internal double m_dIndexGroupingFitGroupSideMargins = 10;
		#endregion

		#region Constructors

		/// <summary>	Default constructor.	</summary>
		public BarViewOptions3D() : base() 
		{
		}

		/// <summary>	Constructor.	</summary>
		///
		/// <param name="owner">	Owner node. </param>
		
		public BarViewOptions3D(IChartNode owner) : base(owner) 
		{
		}
		#endregion

		#region Disposing

		/// <summary>	Releases unmanaged resources and performs other cleanup operations before the
		/// 			<see cref="Component"/> is reclaimed by garbage collection. </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);
		}
		#endregion

		#region ToString override
		/// <summary>	Returns an empty string.	</summary>
		/// <returns>	Returns an empty string.	</returns>
		public override string ToString()
		{
			return "";
		}
		#endregion

		#region Public properties

		/// <summary>	Grouping series to view.	</summary>
		[Description("Grouping series to view.")]
		[DefaultValue(BarViewGrouping3D.Manhattan)]
		public BarViewGrouping3D ViewGrouping
		{
			get
			{
				return m_enumViewGrouping;
			}
			set
			{
				m_enumViewGrouping = value;

                // Every setter in this class notifies the owner tree with the same empty change,
                // even when the value has not changed.
                this.ExecPropertyChanged(this, this, 0u, "");
			}
		}

		/// <summary>	Stack sum.	</summary>
		[Description("Stack sum.")]
		[DefaultValue(typeof(double), "100")]
		public double StackSum
		{
			get
			{
				return m_dStackSum;
			}
			set
			{
				// A negative stack sum is clamped to 0. Other values are stored unchanged.
				if (0 > value)
					value = 0;

				m_dStackSum = value;

				this.ExecPropertyChanged(this, this, 0u, "");
			}
		}

		/// <summary>	Space between bars in same group as world values.	</summary>
		[DefaultValue(typeof(double), "0")]
		[Description("Space between bars in same group as world values.")]
		public double BarSpacing
		{
			get
			{
				return m_dBarSpacing;
			}
			set
			{
				m_dBarSpacing = value;

				this.ExecPropertyChanged(this, this, 0u, "");
			}
		}

		/// <summary>	Space between bar groups as world values, when grouping is fitted.	</summary>
		[Description("Space between bar groups as world values, when grouping is fitted.")]
		[DefaultValue(typeof(double), "5")]
		public double IndexGroupingFitGroupDistance
		{
			get
			{
				return m_dIndexGroupingFitGroupDistance;
			}
			set
			{
				m_dIndexGroupingFitGroupDistance = value;

				this.ExecPropertyChanged(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Space between edge and nearest groups as world values, when grouping is fitted.
		/// </summary>
		/// <value>	The index grouping fit group side margins. </value>
		[Description("Space between edge and nearest groups as world values, when grouping is fitted.")]
		[DefaultValue(typeof(double), "10")]
		public double IndexGroupingFitGroupSideMargins
		{
			get
			{
				return m_dIndexGroupingFitGroupSideMargins;
			}
			set
			{
				m_dIndexGroupingFitGroupSideMargins = value;

				this.ExecPropertyChanged(this, this, 0u, "");
			}
		}
		#endregion
	}
}


/// <summary>	Draw item data for 3D Bar series. </summary>
[Description("3D Bar draw item data.")]
internal class BarDrawItem3D
{
	internal Matrix m_worldMatrix =Matrix.Identity;
	internal Matrix m_localMatrix =Matrix.Identity;


	internal string m_strText;
	internal ElvaRo.WinForms.Charting.Titles.SeriesTitle3DBar m_title;
	internal ElvaRo.RenderingEngine.DrawData m_drawData;
	internal BoundingBox m_boundingBox;
	internal double m_dDistanceToCamera=double.MaxValue;
	private Vector3[] m_corners = new Vector3[8];
	internal bool m_bCornersDirty=true;
	internal bool m_bMarked;

	/// <summary>
	/// -1 means the index was not given; only the three-argument constructor sets it.
	/// </summary>
	internal int m_iIndex = -1;								// draw item index
	internal BarDrawItemType3D m_itemType = BarDrawItemType3D.Bar;
	internal ElvaRo.WinForms.Charting.Series3D.BarSeries3D m_series;

	/// <summary>	Constructor.	</summary>
	///
	/// <param name="series">	Owner series. </param>
	/// <param name="itemType">	Draw item type. </param>

	[Description("Constructor.")]
	internal BarDrawItem3D(ElvaRo.WinForms.Charting.Series3D.BarSeries3D series, BarDrawItemType3D itemType)
	{
		m_series = series;
		m_itemType = itemType ;
	}

	/// <summary>	Constructor.	</summary>
	///
	/// <param name="series">	Owner series. </param>
	/// <param name="itemType">	Draw item type. </param>
	/// <param name="index">	Draw item index. </param>

	[Description("Constructor.")]
	internal BarDrawItem3D(ElvaRo.WinForms.Charting.Series3D.BarSeries3D series, BarDrawItemType3D itemType, int index)
	{
		m_series = series;
		m_itemType = itemType ;
		m_iIndex = index ;
	}

	/// <summary>	Calculate distance to camera.	</summary>
	///
	/// <param name="cameraPosition">	Camera position. </param>

	[Description("Calculate distance to camera.")]
	internal void CalculateDistanceToCamera(Vector3 cameraPosition)
	{
		// The distance is reset first so that the minimum over the corners is taken fresh on each
		// call.
		m_dDistanceToCamera = double.MaxValue;

		// The corners are cached. Whoever changes m_boundingBox must set m_bCornersDirty again, or
		// stale corners are used.
		if (m_bCornersDirty)
		{
			// Indices 0–3 are the corners on the minimum-Z face and 4–7 those on the maximum-Z
			// face, each face in the same X/Y order.
			m_corners[0] = new Vector3( m_boundingBox.Maximum.X, m_boundingBox.Maximum.Y, m_boundingBox.Minimum.Z);
			m_corners[1] = new Vector3( m_boundingBox.Maximum.X, m_boundingBox.Minimum.Y, m_boundingBox.Minimum.Z);
			m_corners[2] = new Vector3( m_boundingBox.Minimum.X, m_boundingBox.Minimum.Y, m_boundingBox.Minimum.Z);
			m_corners[3] = new Vector3( m_boundingBox.Minimum.X, m_boundingBox.Maximum.Y, m_boundingBox.Minimum.Z);

			m_corners[4] = new Vector3( m_boundingBox.Maximum.X, m_boundingBox.Maximum.Y, m_boundingBox.Maximum.Z);
			m_corners[5] = new Vector3( m_boundingBox.Maximum.X, m_boundingBox.Minimum.Y, m_boundingBox.Maximum.Z);
			m_corners[6] = new Vector3( m_boundingBox.Minimum.X, m_boundingBox.Minimum.Y, m_boundingBox.Maximum.Z);
			m_corners[7] = new Vector3( m_boundingBox.Minimum.X, m_boundingBox.Maximum.Y, m_boundingBox.Maximum.Z);

			m_bCornersDirty = false;
		}

		for (int i=0 ; i < 8 ; i++)
		{
			// The stored value is the squared distance to the nearest corner. This is enough for
			// sorting by depth and skips a square root. Example: a corner at (3,4,0) with the
			// camera at the origin gives 25, not 5.
			double d = Vector3.DistanceSquared( m_corners[i], cameraPosition ) ;
			if (d < m_dDistanceToCamera)
				m_dDistanceToCamera = d ;
		}
	}
}


namespace ElvaRo.WinForms.Charting.Views.View3D
{
	/// <summary>	Bitmaps used as fills in 3D Surface Grid series meshes. </summary>
	[Description("Bitmap fill for 3D surface mesh.")]
	[Serializable]
	[TypeConverter(typeof(Charting.TypeConverters.GeneralTypeConverter))]
	public partial class BitmapFill3D : ChartNode
	{
		#region Member Varaibles

		internal System.Drawing.Image m_image = null;
		internal int m_iImageAlpha = 0xFF;
		internal bool m_bAntialias = true;
		internal bool m_bMirrorHorizontal;
		internal bool m_bMirrorVertical;

		[field:NonSerialized]
		internal int m_iOverwriteAlphaUpdateID= -1;
		[field:NonSerialized]
		internal ElvaRo.RenderingDefinitions.IBitmapData m_colorTexture;
		#endregion

		#region Constructors

		/// <summary>	Default constructor.	</summary>
		public BitmapFill3D() : base() 
		{
			Initialize();
		}

		/// <summary>	Constructor.	</summary>
		///
		/// <param name="owner">	Owner node. </param>

		public BitmapFill3D(IChartNode owner) : base(owner) 
		{
			Initialize();
		}
		#endregion

		#region Disposing

		/// <summary>	Releases unmanaged resources and performs other cleanup operations before the
		/// 			<see cref="Component"/> is reclaimed by garbage collection. </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing == true)
			{
				// A negative update ID means no alpha overwrite is registered, so there is nothing
				// to release.
				if (0 <= m_iOverwriteAlphaUpdateID)
					ChartExtensions.ReleaseRendererObject(m_Chart, ref m_iOverwriteAlphaUpdateID);
			}
			m_image = null;
			// The ID is reset even when disposing is false, so no later call tries to release it
			// again.
			m_iOverwriteAlphaUpdateID = -1;

			base.Dispose (disposing);
		}
		#endregion

		#region Public methods

		private void SetImage(System.Drawing.Image image)
		{
			m_image = image;

			// Any registered alpha overwrite is released before the new image's texture is built,
			// so the old alpha state is not applied to the new image.
			if (0 <= m_iOverwriteAlphaUpdateID)
				ChartExtensions.ReleaseRendererObject(m_Chart, ref m_iOverwriteAlphaUpdateID);
			// With a null image the previous color texture is left as it is.
			if (null != m_image)
			{
				m_colorTexture = ChartExtensions.ToImageResource(m_image) ;
			}
		}
		private void Initialize()
		{ }
		private void SetImageAlpha(int alpha)
		{
			// The release and the change notification only happen when the value actually changes.
			// No range check is done here, so values outside 0..255 are stored as given.
			if (alpha != m_iImageAlpha)
			{
				m_iImageAlpha = alpha;
				ChartExtensions.ReleaseRendererObject(m_Chart, ref m_iOverwriteAlphaUpdateID);

                this.ExecPropertyChanged(this, this, 0u, "");
			}
		}

		private void SetMirrorHorizontal(bool mirror)
		{
			if(mirror!=m_bMirrorHorizontal)
			{
				m_bMirrorHorizontal=mirror;
				this.ExecPropertyChanged(this, this, 0u, "");
			}
		}

		private void SetMirrorVertical(bool mirror)
		{
			if(mirror!=m_bMirrorVertical)
			{
				m_bMirrorVertical=mirror;
				this.ExecPropertyChanged(this, this, 0u, "");
			}
		}
		#endregion

		#region Internal methods

		/// <summary>	Releases the image resources.	</summary>
		internal void ReleaseImage()
		{
			// The release needs the node reference as well, so it is skipped when that is null.
			if (null != m_Chart && 0 <= m_iOverwriteAlphaUpdateID)
				ChartExtensions.ReleaseRendererObject(m_Chart, ref m_iOverwriteAlphaUpdateID);
		}
		#endregion

		#region Serialization functions

		/// <summary>	Called when [deserialized]. </summary>
		///
		/// <param name="context">	The context. </param>
		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// The update ID is not serialized. It is reset to -1 after deserializing so that no
			// stale registration is released.
			m_iOverwriteAlphaUpdateID = -1;
		}
		#endregion

		#region Overrides

		/// <summary>	Notify.	</summary>
		///
		/// <param name="source">	Source of the change. </param>
		/// <param name="node">	Changed node. </param>
		/// <param name="changeFlags">	Change flags. </param>
		/// <param name="info">	Change information. </param>

		internal override void ExecPropertyChanged(object source, object node, uint changeFlags, string info)
		{
			// Every notification from this fill has flags 32 and 64 added, and this node is passed
			// on as the source whatever the caller gave.
			changeFlags |= 32u;
			changeFlags |= 64u;

			base.ExecPropertyChanged(this, node , changeFlags, info) ;
		}
		#endregion

		#region ToString override
		/// <summary>	Returns an empty string.	</summary>
		/// <returns>	Returns an empty string.	</returns>
		public override string ToString()
		{
			return "";
		}
		#endregion

		#region Public properties

		/// <summary>	Image object.	</summary>
		[Description("Image object.")]
		[DefaultValue(null)]
		public System.Drawing.Image Image
		{
			get
			{
				return m_image;
			}
			set
			{
				SetImage(value);

                // SetImage does not notify, so the setter sends the change notification itself.
                this.ExecPropertyChanged(this, this, 0u, "");
			}
		}

		/// <summary>	Image alpha. 0 is transparent, 255 fully visible (opaque).	</summary>
		[Description("Image alpha. 0 is transparent, 255 fully visible (opaque).")]
		[DefaultValue(255)]
		public int ImageAlpha
		{
			get
			{
				return m_iImageAlpha;
			}
			set
			{
				SetImageAlpha(value);
			}
		}


		/// <summary>	Flip image horizontally.	</summary>
		[DefaultValue(false)]
		[Description("Flip image horizontally.")]
		public bool MirrorHorizontal
		{
			get
			{
				return m_bMirrorHorizontal;
			}
			set
			{
				SetMirrorHorizontal(value);
			}
		}

		/// <summary>	Flip image vertically.	</summary>
		[DefaultValue(false)]
		[Description("Flip image vertically.")]
		public bool MirrorVertical
		{
			get
			{
				return m_bMirrorVertical;
			}
			set
			{
				SetMirrorVertical(value);
			}
		}

		/// <summary>	Antialias.	</summary>
		[Description("Antialias.")]
		[DefaultValue(true)]
		public bool Antialias
		{
			get
			{
				return m_bAntialias;
			}
			set
			{
				m_bAntialias = value;

                this.ExecPropertyChanged(this, this, 0u, "");
			}
		}

		#endregion
	}
}
