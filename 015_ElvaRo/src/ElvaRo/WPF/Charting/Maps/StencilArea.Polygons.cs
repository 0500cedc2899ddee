using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.TypeConverters;


namespace ElvaRo.WPF.Charting.Maps
{
    using PointDouble2D = global::ElvaRo.WPF.Charting.PointDouble2D;
	/// <summary>
	/// Stencil area used to mask in/out areas when drawing data.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Stencil area used to mask in/out areas when drawing data.")]
	public class StencilArea : ChartNode
	{
		#region General implementation variables
		internal bool m_bIgnoreHoles = false;
		#endregion

		#region General Serializable implementation variables
		[NonSerialized]
		internal IntensitySeriesStencil m_ownerISS = null;
		internal Int32ObservableCollection m_listMapLayers = null;

		/// <summary>
		/// Gets or sets if ignore holes in the area. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if ignore holes in the area. This is a dependency property.")]
		public bool IgnoreHoles
		{
			get { return (bool)GetValue(IgnoreHolesProperty); }
			set { SetValue(IgnoreHolesProperty, value); }
		}
		#endregion

		#region Dependency properties
		/// <summary> Identifies the <applyref>StencilArea.IgnoreHoles</applyref> dependency property. </summary>
		public static readonly DependencyProperty IgnoreHolesProperty = DependencyProperty.Register("IgnoreHoles", typeof(bool), typeof(StencilArea), new PropertyMetadata(false, IgnoreHolesChanged));
		internal static void IgnoreHolesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			StencilArea listener = (StencilArea)d;
			bool newIgnoreHoles = (bool)e.NewValue;
			// The value is mirrored in m_bIgnoreHoles; an unchanged value returns early so the
			// chart is not invalidated for nothing.
			if (listener.m_bIgnoreHoles == newIgnoreHoles)
			{
				return;
			}

			listener.m_bIgnoreHoles = newIgnoreHoles;
			// The same invalidation flag is used as for a MapLayers change.
			listener.SetProperty(16384u, null);
		}

		/// <summary> Identifies the <applyref>StencilArea.MapLayers</applyref> dependency property. </summary>
		public static readonly DependencyProperty MapLayersProperty = DependencyProperty.Register("MapLayers", typeof(Int32ObservableCollection), typeof(StencilArea), new PropertyMetadata(null, MapLayersChanged));
		/// <summary>
		/// Gets or sets map layer indexes. This is a dependency property.
		/// </summary>
		[Description("Gets or sets map layer indexes. This is a dependency property.")]
		public Int32ObservableCollection MapLayers
		{
			get { return (Int32ObservableCollection)GetValue(MapLayersProperty); }
			set { SetValue(MapLayersProperty, value); }
		}
		internal static void MapLayersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			StencilArea listener = d as StencilArea;
			Int32ObservableCollection oldArray = e.OldValue as Int32ObservableCollection;
			Int32ObservableCollection newArray = e.NewValue as Int32ObservableCollection;
			// The owner link moves from the old collection to the new one, so the old collection
			// stops reporting changes to this area.
			if (newArray != oldArray)
			{
				listener.m_listMapLayers = newArray;
				if (oldArray != null)
				{
					oldArray.m_ownerWeakReference.Target = null;
				}
				if (newArray != null)
				{
					newArray.m_ownerWeakReference.Target = listener;
				}

			}
			// The chart is invalidated even when the same collection is set again.
			listener.SetProperty(16384u, null);
		}
		#endregion

		#region Dependency collections
		#endregion

		#region Other
		#endregion

		#region Construction and destruction
		/// <summary>
		/// Initializes a new instance of the <see cref="StencilArea" /> class.
		/// </summary>
		public StencilArea()
		{
			Construct();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StencilArea" /> class.
		/// </summary>
		/// <param name="owner">IntensitySeriesStencil.</param>
		public StencilArea(IntensitySeriesStencil owner) : base(owner)
		{
			m_ownerISS = owner;
			Construct();
		}

		/// <summary>
		/// Disposes
		/// </summary>
		/// <param name="disposing">If is in disposing state.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Draw data is disposed only on an explicit dispose; the owner link is cleared in
				// both cases.
				ClearDrawData();
			}
			m_ownerISS = null;
			base.Dispose(disposing);
		}

		private void Construct()
		{
			m_listMapLayers = new Int32ObservableCollection();
			// SetCurrentValue fills the property without replacing a local value or binding, and
			// MapLayersChanged then takes ownership of the list.
			this.SetCurrentValue(MapLayersProperty, m_listMapLayers);

			m_listaDDArea = new System.Collections.Generic.List<DrawData[]>();
			m_listaIsAreaHole = new System.Collections.Generic.List<bool[]>();
			m_listPolygonData = new PointDouble2DArrayList();
			m_listPolygonHoleData = new boolList();
		}

		/// <summary>
		/// Called when the Object has been deserialized.
		/// </summary>
		/// <param name="context">The streaming context.</param>
		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			//DrawData were unserialized.
			m_listaDDArea = new System.Collections.Generic.List<DrawData[]>();
			m_listaIsAreaHole = new System.Collections.Generic.List<bool[]>();
			m_listPolygonData = new PointDouble2DArrayList();
			m_listPolygonHoleData = new boolList();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Add map layer index to this stensil area.
		/// </summary>
		/// <param name="mapLayer">Index of map layer which regions will be used in this object.</param>
		public void AddMapLayerIndex(int mapLayer)
		{
			// A layer index that is already present is not added twice, but draw data is rebuilt
			// either way.
			if (m_listMapLayers.IndexOf(mapLayer) == -1)
			{
				m_listMapLayers.Add(mapLayer);
			}

			RefreshDrawData();
		}

		/// <summary>
		/// Refresh DrawData's based on current layout.
		/// </summary>
		internal void RefreshDrawData()
		{
			//Expected to be called from multiple locations.
			ClearDrawData();

			LightningChart lcharts = null;
			Map map = null;
			if (m_ownerISS != null && m_ownerISS.m_owner != null)
			{
				if (m_ownerISS.m_owner.m_Chart.IsValidRef(false))
				{
					lcharts = m_ownerISS.m_owner.m_Chart;
					if (m_ownerISS.m_owner.m_Chart.m_viewXY != null)
					{
						map = m_ownerISS.m_owner.m_Chart.m_viewXY.m_map;
					}
				}
			}
			// With no owner chain, valid chart, map or renderer, the stencil stays empty because
			// the draw data was already cleared above.
			if (map == null || lcharts == null || lcharts.m_rd == null)
			{
				return;
			}

			if (map.m_aLayers != null)
			{
				MapLayer[] aLayers = map.m_aLayers;

				int ct = this.m_listMapLayers.Count;
				for (int i = 0; i < ct; i++)
				{
					int layerIndex = this.m_listMapLayers[i];
					// Layer indexes are used directly to index the map's layers and the drawn
					// areas, so an index outside the layer array throws here.
					MapLayer layer = aLayers[layerIndex];

					// Hidden layers add no stencil area.
					if (!layer.m_bVisible)
					{
						continue;
					}

					if (lcharts.m_viewXY.m_aaDrawMapAreas != null)
					{
						MapItem[] regions = lcharts.m_viewXY.m_aaDrawMapAreas[layerIndex];

						if (regions != null && regions.Length >= 1)
						{
							int regionsLength = regions.Length;

							for (int j = 0; j < regionsLength; j++)
							{
								Region region = regions[j] as Region;
								if (region != null)
								{
									if (region.rboxp != null)
									{
										int len = region.rboxp.Length;
										if (len >= 1)
										{
											DrawData[] tempDD = new DrawData[len];
											// Each region's area draw data is turned into stencil
											// draw data in a fresh array of the same length, so
											// the region's own draw data is left in place for
											// normal map drawing.
											m_Chart.m_rd.UpdateMapStencilAreaDrawData(ref region.rboxp, ref tempDD);
											this.m_listaDDArea.Add(tempDD);
											// The hole flags are stored at the same index as the
											// draw data array, so m_listaDDArea[k] and
											// m_listaIsAreaHole[k] always describe the same area.
											this.m_listaIsAreaHole.Add(region.rboxq);
										}
									}
								}
							}
						}
					}


				}
			}
      




			if (m_listPolygonData != null && 0 < m_listPolygonData.Count)
			{
				AxisX ax = null;
				AxisY ay = null;

				if (this.m_Parent is IntensitySeriesStencil)
				{
					SeriesBaseXY parent = (((IntensitySeriesStencil)this.m_Parent).m_Parent as SeriesBaseXY);
					if (parent != null)
					{
						ax = parent.m_axisX;
						ay = parent.m_axisY;
					}
				}


				if (ax != null && ay != null)
				{
					float originY = 0;
					float height = 0;
					ay.GetGraphSegmentTopAndHeight(out originY, out height);

					int ct = m_listPolygonData.Count;
					ElvaRo.RenderingEngine.DrawData[] tempDD = new ElvaRo.RenderingEngine.DrawData[ct];
					bool[] isArea = new bool[ct];

					// When exactly one axis is reversed the screen winding of every triangle
					// flips, so this XOR against the hole flag keeps holes and filled areas drawn
					// with the right orientation.
					bool alLine = (ax.m_bReversed ^ ay.m_bReversed);

					for (int j = 0; j < ct; j++)
					{
						// Assumes m_listPolygonHoleData has at least as many entries as
						// m_listPolygonData; the Add methods append to both together to keep them
						// aligned.
						bool isHole = m_listPolygonHoleData[j];
						ElvaRo.RenderingDefinitions.PointFloat[] tempPoints = null;
						// Polygon points are axis values; they become screen coordinates using the
						// current axis range, so they track zoom and pan only when draw data is
						// rebuilt.
						lcharts.m_viewXY.rjsih(0, m_listPolygonData[j].ToArray(), originY, height, ax.m_dMinimum, ax.m_dMaximum, ax, ay, ref tempPoints);
						lcharts.m_rd.MakeTriangleDrawData(ref tempDD[j], tempPoints, ElvaRo.RenderingDefinitions.ColorRD.White, (isHole ^ alLine));
						isArea[j] = isHole;
					}

					// All user polygons go in as one entry, while map regions add one entry each.
					this.m_listaDDArea.Add(tempDD);
					this.m_listaIsAreaHole.Add(isArea);

				}
			}


		}
		/// <summary>
		/// Draw data of the stencil areas.
		/// </summary>
		[NonSerialized]
		internal System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData[]> m_listaDDArea = new System.Collections.Generic.List<DrawData[]>();
		[NonSerialized]
		internal System.Collections.Generic.List<bool[]> m_listaIsAreaHole = new System.Collections.Generic.List<bool[]>();
		private boolList m_listPolygonHoleData = new boolList();
		/// <summary>
		/// Gets or sets if polygons are holes.
		/// </summary>
		public boolList ListPolygonHoleData
		{
			get { return m_listPolygonHoleData; }
			set { m_listPolygonHoleData = value; }
		}
		PointDouble2DArrayList m_listPolygonData = new PointDouble2DArrayList();
		/// <summary>
		/// Set polygon item (internally automatically triangulated). Remember that it uses current axis values to suit it for the screen space.
		/// </summary>
		public PointDouble2DArrayList ListPolygonData
		{
			get { return m_listPolygonData; }
			// Assigning appends already-triangulated polygons instead of replacing the current
			// ones.
			set { this.AddPolygons(value); }
		}
		/// <summary>
		/// Add polygon item (internally automatically triangulated). Remember that it uses current axis values to suit it for the screen space.
		/// </summary>
		/// <param name="aPoints">Polygon item which has triangulated internally. Remember that it uses current axis values to suit it for the screen space.</param>
		public void AddPolygon(PointDouble2D[] aPoints)
		{
			MapConverter converter = new MapConverter(true);
			PointDouble2DList list = new PointDouble2DList();
			bool isHole = false;
			// Triangulation also reports whether the outline is a hole, and that flag is stored at
			// the same index as the triangles.
			converter.TriangulatePolygon(aPoints, list, out isHole);
			this.m_listPolygonData.Add(list);
			this.m_listPolygonHoleData.Add(isHole);
		}
		/// <summary>
		/// Add polygon items (internally automatically triangulated). Remember that it uses current axis values to suit it for the screen space.
		/// </summary>
		/// <param name="aaPoints">Polygon items which has triangulated internally. Remember that it uses current axis values to suit it for the screen space.</param>
		public void AddPolygons(PointDouble2D[][] aaPoints)
		{
			int len = aaPoints.Length;
			for (int i = 0; i < len; i++)
			{
				AddPolygon(aaPoints[i]);
			}
		}

		/// <summary>
		/// Add polygon items (already triangulated!). Remember that it uses current axis values to suit it for the screen space.
		/// </summary>
		/// <param name="aaPoints">Polygon items which has been triangulated already. Remember that it uses current axis values to suit it for the screen space.</param>
		public void AddPolygons(PointDouble2DArrayList aaPoints)
		{
			int len = aaPoints.Count;
			for (int i = 0; i < len; i++)
			{
				this.m_listPolygonData.Add(aaPoints[i]);
				// Triangulated polygons carry no hole flag: a flag already set at this index through
				// ListPolygonHoleData is kept, otherwise the polygon is not a hole.
				if (this.m_listPolygonHoleData.Count < this.m_listPolygonData.Count)
				{
					this.m_listPolygonHoleData.Add(false);
				}
			}
		}
		/// <summary>
		/// Add polygon item (internally automatically triangulated). Remember that it uses current axis values to suit it for the screen space.
		/// </summary>
		/// <param name="aPoints">Polygon item which has to be triangulated. Remember that it uses current axis values to suit it for the screen space.</param>
		public void AddPolygon(PointFloat[] aPoints)
		{
			MapConverter converter = new MapConverter(true);
			PointDouble2DList list = new PointDouble2DList();
			bool isHole = false;

			int len = aPoints.Length;
			PointDouble2D[] list2 = new PointDouble2D[len];
			for (int i = 0; i < len; i++)
			{
				// Float coordinates are widened to double so the same triangulation path as the
				// double overload can be used.
				list2[i] = new PointDouble2D(aPoints[i].X, aPoints[i].Y, null);
			}

			converter.TriangulatePolygon(list2, list, out isHole);
			this.m_listPolygonData.Add(list);
			this.m_listPolygonHoleData.Add(isHole);
		}
		/// <summary>
		/// Add polygon items (internally automatically triangulated). Remember that it uses current axis values to suit it for the screen space.
		/// </summary>
		/// <param name="aaPoints">Polygon items which has to be triangulated. Remember that it uses current axis values to suit it for the screen space.</param>
		public void AddPolygons(PointFloat[][] aaPoints)
		{
			int len = aaPoints.Length;
			for (int i = 0; i < len; i++)
			{
				AddPolygon(aaPoints[i]);
			}
		}

		/// <summary>
		/// Clear data from this StencilArea.
		/// </summary>
		public void ClearData()
		{
			// Only the layer indexes are cleared; polygon data and draw data stay until the next
			// refresh.
			this.m_listMapLayers.Clear();
		}

		internal void ClearDrawData()
		{
			ElvaRo.RenderingEngine.DrawData.Dispose(m_listaDDArea);
			if (this.m_listaDDArea != null)
			{
				this.m_listaDDArea.Clear();
			}
			if (this.m_listaIsAreaHole != null)
			{
				this.m_listaIsAreaHole.Clear();
			}
		}

		/// <summary>
		/// Returns the String that represents the current Object.
		/// </summary>
		/// <returns>A String that represents the current Object.</returns>
		public override String ToString()
		{
			return "";
		}

		/// <summary>
		/// Method sets owners for this node.
		/// </summary>
		/// <param name="ownerNode">Owner for this node.</param>
		/// <returns>If owners previously have been set.</returns>
		internal override bool SetNewParent(IChartNodeInt ownerNode)
		{
			bool alreadyOwnedNodes = base.SetNewParent(ownerNode);

			// The cast gives null when the owner is not an IntensitySeriesStencil; RefreshDrawData
			// then returns with no areas.
			m_ownerISS = ownerNode as IntensitySeriesStencil;

			// Draw data is rebuilt only if it is empty, so assigning the owner again does not redo
			// the work.
			if (this.m_listaDDArea.Count == 0)
			{
				//Refreshes drawing data.
				RefreshDrawData();
			}

			return alreadyOwnedNodes;
		}

		/// <summary>
		/// Creates a new instance of the StencilArea class.
		/// </summary>
		/// <returns>The new StencilArea.</returns>
		protected override System.Windows.Freezable CreateInstanceCore()
		{
			return new StencilArea();
		}
		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <param name="sourceFreezable">The source.</param>
		protected override void ClonePrivates(System.Windows.Freezable sourceFreezable)
		{
			base.ClonePrivates(sourceFreezable);

			// The clone shares the source's owner reference, since Freezable cloning does not
			// carry private fields over.
			m_ownerISS = (sourceFreezable as StencilArea).m_ownerISS;
		}

		#endregion
	}
}
