using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Maps;

using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    /// <summary>
    /// Stencil area used to mask in/out areas when drawing data.
    /// </summary>
    [System.SerializableAttribute()]
    [DescriptionAttribute("Stencil area used to mask in/out areas when drawing data.")]
    public class StencilArea : ChartNode
    {
        internal Boolean m_bIgnoreHoles;
        [NonSerializedAttribute]
        internal IntensitySeriesStencil m_ownerIntensitySeriesStencil;
        internal Int32ObservableCollection m_listMapLayers;
        //A list of 2D Point collection arrays
        [NonSerializedAttribute] internal List<PolygonDrawData[]> m_listPolygonDataDD = new List<PolygonDrawData[]>();
        /// <summary>
        /// Parallel to m_listPolygonDataDD: entry i holds the hole flags for the polygon array at
        /// the same index.
        /// </summary>
        [NonSerializedAttribute] internal List<bool[]> m_listPolygonHoleDataDD = new List<bool[]>();
        /// <summary>
        /// Parallel to m_listPolygonData: index i flags whether polygon i is a hole, so both lists
        /// must always grow together.
        /// </summary>
        private boolList m_listPolygonHoleData = new boolList();
        private PointDouble2DArrayList m_listPolygonData = new PointDouble2DArrayList();

        /// <summary>
        /// Gets or sets array containing in/out positions (bool) for polygon hole data added in AddPolygon() functions
        /// </summary>
        public boolList ListPolygonHoleData
        {
            get { return this.m_listPolygonHoleData; }
            set { this.m_listPolygonHoleData = value; }
        }

        /// <summary>
        /// Gets or sets a 2D Point collection arrays added in AddPolygon functions
        /// </summary>
        public PointDouble2DArrayList ListPolygonData
        {
            get { return this.m_listPolygonData; }
            // The setter appends the given polygons to the current list rather than replacing it.
            set { AddPolygons(value); }
        }

        /// <summary>
        /// Initialize the StencilArea object.
        /// </summary>
        public StencilArea()
        {
            _InitStencilArea();
        }

        /// <summary>
        /// Initialize a new instance of StencilArea class with specified arguments.
        /// </summary>
        /// <param name="owner">Owner IntensitySeriesStencil</param>
        public StencilArea(IntensitySeriesStencil owner)
            : base(owner)
        {
            m_ownerIntensitySeriesStencil = owner;
            _InitStencilArea();
        }

        /// <summary>
        /// Free unmanaged resources.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _DestroyRenderingData();
            }
            m_ownerIntensitySeriesStencil = null;
            base.Dispose(disposing);
        }

        private void _InitStencilArea()
        {
            m_listMapLayers = new Int32ObservableCollection();
            this.SetCurrentValue(MapLayersProperty, m_listMapLayers);
            m_listPolygonDataDD = new List<PolygonDrawData[]>();
            m_listPolygonHoleDataDD = new List<bool[]>();
            m_listPolygonData = new PointDouble2DArrayList();
            m_listPolygonHoleData = new boolList();
        }

        /// <summary>
        /// Draw data and the user polygon lists are rebuilt after deserialization, so added
        /// polygons do not survive a round trip and must be added again.
        /// </summary>
        [System.Runtime.Serialization.OnDeserializedAttribute]
        void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            //Reinit
            m_listPolygonDataDD = new List<PolygonDrawData[]>();
            m_listPolygonHoleDataDD = new List<bool[]>();
            m_listPolygonData = new PointDouble2DArrayList();
            m_listPolygonHoleData = new boolList();
        }

        /// <summary>
        /// Adds a map layer to the stencil area. Adding all map layers creates a 'ignore all' stencil mask.
        /// </summary>
        public void AddMapLayerIndex(int mapLayer)
        {
            // Duplicate layer indexes are ignored, but the stencil data is still recollected
            // either way.
            if (-1 == m_listMapLayers.IndexOf(mapLayer))
            {
                m_listMapLayers.Add(mapLayer);
            }
            RecollectStencilData();
        }

        /// <summary>
        /// Rebuilds all draw data from scratch: visible map layer regions first, then one combined
        /// array for the user polygons. Returns with empty lists when the chart, its XY view, the
        /// map or the render device is unavailable.
        /// </summary>
        internal void RecollectStencilData()
        {
            // Old draw data is freed first so that repeated calls never leak or duplicate entries.
            _DestroyRenderingData();

            LightningChart control = null;
            Map map = null;

            if (m_ownerIntensitySeriesStencil != null && m_ownerIntensitySeriesStencil.m_ownerChart != null)
            {
                if (lcZoo.IsLCConsistent(m_ownerIntensitySeriesStencil.m_ownerChart.m_lcRef, false))
                {
                    control = m_ownerIntensitySeriesStencil.m_ownerChart.m_lcRef;

                    if (m_ownerIntensitySeriesStencil.m_ownerChart.m_lcRef.m_viewXY != null)
                    {
                        map = m_ownerIntensitySeriesStencil.m_ownerChart.m_lcRef.m_viewXY.m_map;
                    }
                }
            }

            if (map == null || control == null || control.m_rd == null) return;

            //Collect map polygons
            if (map.m_MapLayers != null)
            {
                var mapLayers = map.m_MapLayers;
                // Each stored index is used directly against the map layer list and the map item
                // table, so it has to lie within both.
                for (int j = m_listMapLayers.Count, lc1 = 0; lc1 < j; lc1++)
                {
                    int mapLayer = m_listMapLayers[lc1];
                    // Hidden layers contribute nothing to the mask.
                    if (mapLayers[mapLayer].m_bVisible)
                    {
                        if (control.m_viewXY.m_MapItems != null)
                        {
                            MapItem[] mapItems = control.m_viewXY.m_MapItems[mapLayer];
                            if (mapItems != null && 1 <= mapItems.Length)
                            {
                                for (int k = mapItems.Length, lc2 = 0; lc2 < k; ++lc2)
                                {
                                    Region region = mapItems[lc2] as Region;
                                    // Only Region items carry polygon outlines; other map item
                                    // types are skipped.
                                    if (region != null && region.m_pts2D != null)
                                    {
                                        int lengthOfPoints = region.m_pts2D.Length;
                                        if (1 <= lengthOfPoints)
                                        {
                                            PolygonDrawData[] pts = new PolygonDrawData[lengthOfPoints];
                                            // The conversion writes into a preallocated array
                                            // whose length equals the region's point count.
                                            this.m_lcRef.m_rd.ConvertRegionPoints(ref region.m_pts2D, ref pts);
                                            m_listPolygonDataDD.Add(pts);
                                            m_listPolygonHoleDataDD.Add(region.m_bHoles);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            //Collect added polygons
            if (m_listPolygonData != null && 0 < m_listPolygonData.Count)
            {
                AxisX axisX = null;
                AxisY axisY = null;
                if (base.m_parent is IntensitySeriesStencil)
                {
                    SeriesBaseXY seriesXY = (base.m_parent as IntensitySeriesStencil).m_parent as SeriesBaseXY;
                    if (seriesXY != null)
                    {
                        axisX = seriesXY.m_axisX;
                        axisY = seriesXY.m_axisY;
                    }
                }

                // User polygons can only be placed when the parent series has both axes; otherwise
                // they are skipped without any error.
                if (axisX != null && axisY != null)
                {
                    float yPos;
                    float height;
                    axisY.GetGraphSegmentTopAndHeight(out yPos, out height);

                    int lcPolCount = m_listPolygonData.Count;
                    PolygonDrawData[] pts = new PolygonDrawData[lcPolCount];
                    bool[] holes = new bool[lcPolCount];
                    // When exactly one axis is reversed, the on-screen winding flips, so the hole
                    // flag passed to the renderer is inverted to keep inside and outside correct.
                    // The stored hole flag keeps the original value.
                    bool bReverse = axisX.m_bReversed != axisY.m_bReversed;

                    for (int lc = 0; lc < lcPolCount; ++lc)
                    {
                        // Relies on m_listPolygonHoleData having at least as many entries as
                        // m_listPolygonData.
                        bool oneIsHole = m_listPolygonHoleData[lc];
                        PointFloat[] points = null;
                        // The polygon points are mapped into graph pixel space over the full X
                        // axis range and the Y segment's top and height.
                        control.m_viewXY.CalcGraphCoordsForSegment(0, m_listPolygonData[lc].ToArray(), yPos, height, axisX.m_dMinimum, axisX.m_dMaximum, axisX, axisY, ref points);
                        control.m_rd.CreatePolygonDrawData(ref pts[lc], points, ColorRD.White, oneIsHole ^ bReverse);
                        holes[lc] = oneIsHole;
                    }
                    m_listPolygonDataDD.Add(pts);
                    m_listPolygonHoleDataDD.Add(holes);
                }
            }
        }
        /// <summary>
        /// Gets or sets if ignore holes in the area. This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Gets or sets if ignore holes in the area. This is a dependency property.")]
        public Boolean IgnoreHoles
        {
            get
            {
                return (Boolean)GetValue(IgnoreHolesProperty);
            }
            set
            {
                SetValue(IgnoreHolesProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets map layer indexes. This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Gets or sets map layer indexes. This is a dependency property.")]
        public Int32ObservableCollection MapLayers
        {
            get
            {
                return (Int32ObservableCollection)GetValue(MapLayersProperty);
            }
            set
            {
                SetValue(MapLayersProperty, value);
            }
        }

        /// <summary>
        /// Adds data points to be used as the polygon where masking is applied.
        /// </summary>
        /// <param name='aPoints'>
        /// Array of points describing the polygon area.
        /// </param>
        public void AddPolygon(PointDouble2D[] aPoints)
        {
            MapConverter mapConverter = new MapConverter(true);
            PointDouble2DList listPoints = new PointDouble2DList();
            Boolean bIsHole = false;

            // The converter reports whether the outline counts as a hole, and that flag is stored
            // at the same index as the points.
            mapConverter.ConvertPointsLCMap(aPoints, listPoints, out bIsHole);
            m_listPolygonData.Add(listPoints);
            m_listPolygonHoleData.Add(bIsHole);
        }

        /// <summary>
        /// Adds data points to be used as the polygons where masking is applied.
        /// </summary>
        /// <param name='aaPoints'>
        /// 2D array of points describing the polygon area. Each first level index points to an array containing a polygon's points.
        /// </param>
        public void AddPolygons(PointDouble2D[][] aaPoints)
        {
            int lengthArr = aaPoints.Length;
            for (int iArr = 0; iArr < lengthArr; ++iArr)
            {
                AddPolygon(aaPoints[iArr]);
            }
        }

        /// <summary>
        /// Adds data points to be used as the polygons where masking is applied.
        /// </summary>
        /// <param name='aaPoints'>
        /// 2D array of points describing the polygon area. Each first level index points to an array containing a polygon's points.
        /// </param>
        public void AddPolygons(PointDouble2DArrayList aaPoints)
        {
            int lengthArr = aaPoints.Count;
            for (int iArr = 0; iArr < lengthArr; ++iArr)
            {
                m_listPolygonData.Add(aaPoints[iArr]);
                // Converted polygons carry no hole flag: a flag already set at this index through
                // ListPolygonHoleData is kept, otherwise the polygon is not a hole.
                if (m_listPolygonHoleData.Count < m_listPolygonData.Count)
                {
                    m_listPolygonHoleData.Add(false);
                }
            }
        }

        /// <summary>
        /// Adds data points to be used as the polygon where masking is applied.
        /// </summary>
        /// <param name='aPoints'>
        /// Array of points describing the polygon area.
        /// </param>
        public void AddPolygon(PointFloat[] aPoints)
        {
            MapConverter mapConverter = new MapConverter(true);
            PointDouble2DList listPoints = new PointDouble2DList();
            Boolean bIsHole = false;

            int lengthPoints = aPoints.Length;
            PointDouble2D[] aPointsDouble = new PointDouble2D[lengthPoints];
            for (int iPoint = 0; iPoint < lengthPoints; ++iPoint)
            {
                aPointsDouble[iPoint] = new PointDouble2D(aPoints[iPoint].X, aPoints[iPoint].Y);
            }
            mapConverter.ConvertPointsLCMap(aPointsDouble, listPoints, out bIsHole);
            m_listPolygonData.Add(listPoints);
            m_listPolygonHoleData.Add(bIsHole);
        }

        /// <summary>
        /// Adds data points to be used as the polygons where masking is applied.
        /// </summary>
        /// <param name='aaPoints'>
        /// 2D array of points describing the polygon area. Each first level index points to an array containing a polygon's points.
        /// </param>
        public void AddPolygons(PointFloat[][] aaPoints)
        {
            int lengthArr = aaPoints.Length;
            for (int iArr = 0; iArr < lengthArr; ++iArr)
            {
                AddPolygon(aaPoints[iArr]);
            }
        }

        /// <summary>
        /// Clear data coordinates and map layer index collection
        /// </summary>
        public void ClearData()
        {
            // Only the map layer indexes are cleared; user polygons and draw data stay until the
            // next recollect or dispose.
            m_listMapLayers.Clear();
        }

        internal void _DestroyRenderingData()
        {
            PolygonDrawData.DestroyArrays(m_listPolygonDataDD);
            if (m_listPolygonDataDD != null) m_listPolygonDataDD.Clear();
            if (m_listPolygonHoleDataDD != null) m_listPolygonHoleDataDD.Clear();
        }

        /// <summary>
        /// Returns a String that represents the current Object.
        /// </summary>
        /// <returns>A String that represents the current Object.</returns>
        public override String ToString()
        {
            return "";
        }

        internal override Boolean _SetParent(IChartNodeInt value)
        {
            var result = base._SetParent(value);
            m_ownerIntensitySeriesStencil = (value as IntensitySeriesStencil);
            // Stencil data is collected once, on the first parent assignment; later parent changes
            // leave already-built data in place.
            if (m_listPolygonDataDD.Count == 0)
                RecollectStencilData();
            return result;
        }

        internal static void IgnoreHoles_Changed(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            StencilArea stencilArea = (StencilArea)element;
            Boolean newValue = (Boolean)args.NewValue;

            if (stencilArea.m_bIgnoreHoles != newValue)
            {
                stencilArea.m_bIgnoreHoles = newValue;
                // Any change to the flag marks the chart's render state dirty.
                stencilArea._RaiseRenderDirtyFlagOnInvalidate(16384u, null);
            }
        }

        internal static void Int32List_Changed(DependencyObject element, DependencyPropertyChangedEventArgs objArgs)
        {
            StencilArea stencilArea = element as StencilArea;
            Int32ObservableCollection valueOld = objArgs.OldValue as Int32ObservableCollection;
            Int32ObservableCollection valueNew = objArgs.NewValue as Int32ObservableCollection;

            // Ownership moves to the new collection: the old one loses its back reference to this
            // area so it stops raising updates here.
            if (valueNew != valueOld)
            {
                stencilArea.m_listMapLayers = valueNew;

                if (valueOld != null)
                {
                    valueOld.m_owner.Target = null;
                }
                if (valueNew != null)
                {
                    valueNew.m_owner.Target = stencilArea;
                }
            }
            // This runs even when the instance did not change, so assigning the same collection
            // again still triggers a redraw.
            stencilArea._RaiseRenderDirtyFlagOnInvalidate(16384u, null);
        }

        /// <summary>
        /// WPF Dependency Property.
        /// </summary>
        public static readonly DependencyProperty IgnoreHolesProperty =
            DependencyProperty.Register(
                "IgnoreHoles",
                typeof(Boolean),
                typeof(ElvaRo.WPF.ChartingMVVM.Maps.StencilArea),
                new PropertyMetadata(
                    false,
                    new PropertyChangedCallback(ElvaRo.WPF.ChartingMVVM.Maps.StencilArea.IgnoreHoles_Changed)));

        /// <summary>
        /// WPF Dependency Property.
        /// </summary>
        public static readonly DependencyProperty MapLayersProperty =
            DependencyProperty.Register(
                "MapLayers",
                typeof(ElvaRo.WPF.ChartingMVVM.Maps.Int32ObservableCollection),
                typeof(ElvaRo.WPF.ChartingMVVM.Maps.StencilArea),
                new PropertyMetadata(
                    null,
                    new PropertyChangedCallback(ElvaRo.WPF.ChartingMVVM.Maps.StencilArea.Int32List_Changed)));

        #region Freezable Members
        /// <summary>
        /// Creates an instance of StencilArea.
        /// </summary>
        /// <returns>
        /// Returns a new instance of StencilArea.
        /// </returns>
        protected override Freezable CreateInstanceCore()
        {
            return new Maps.StencilArea();
        }

        /// <summary>
        /// Clones private members from Freezable source.
        /// </summary>
        /// <param name="sourceFreezable">Freezable source.</param>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);

            // The clone shares the owner reference; its draw data and polygon lists start out
            // empty.
            this.m_ownerIntensitySeriesStencil = ((StencilArea)sourceFreezable).m_ownerIntensitySeriesStencil;
        }

        #endregion
    }
}
