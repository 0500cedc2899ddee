// StencilArea. ProcessStencil/ClearStencil (RefreshDrawData/ClearDrawData) and the draw lists m_listaDDArea/m_listaIsAreaHole = naurp/naurq, which
// LanneRen.IntensitySeries reads; owner = IntensitySeriesStencil.IntensitySeriesBase, map layers = Map.naupq, drawn map areas = ViewXY.natrm, ValuesToCoords =
// ViewXY.LocationToValueCoord.
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.TypeConverters;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xaml;
using System;

namespace ElvaRo.WinForms.Charting.Maps
{
    /// <summary>
    /// Stencil area used to mask in/out areas when drawing data.
    /// </summary>
    [Serializable()]    //NOT TO BE DELETED!
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Stencil area used to mask in/out areas when drawing data.")]
    public class StencilArea : ChartNode
    {
        // Draw state that the chart reads under these names; the comments give the descriptive names.
        [NonSerialized] internal System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData[]> naurp = new System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData[]>(); // m_listaDDArea
        [NonSerialized] internal System.Collections.Generic.List<bool[]> naurq = new System.Collections.Generic.List<bool[]>(); // m_listaIsAreaHole
        /// <summary>
        /// The WPF property for <see cref="IgnoreHoles"/>.
        /// </summary>
        public static readonly DependencyProperty IgnoreHolesProperty = DependencyProperty.Register("IgnoreHoles", typeof(bool), typeof(StencilArea), new PropertyMetadata((bool)(false), new PropertyChangedCallback(IgnoreHoles_Changed)));

        /// <summary>
        /// Skips the redraw when the cached field already holds the new value, so setting the same
        /// value twice raises no change notification.
        /// </summary>
        static void IgnoreHoles_Changed(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            StencilArea area = (StencilArea) obj;

            bool newValue = (bool)args.NewValue;

            if (area.m_bIgnoreHoles == newValue)
                return;

            //Set value
            area.m_bIgnoreHoles = newValue;

            //Make visual changes
            area.InvalidateChart(16384u, null);
        }

        /// <summary>
        /// Gets or sets if ignore holes in the area. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if ignore holes in the area. This is a dependency property.")]
        public bool IgnoreHoles
        {
            get
            {
                return (bool)GetValue(IgnoreHolesProperty);
            }
            set
            {
                SetValue(IgnoreHolesProperty, value);
            }
        }

        internal bool m_bIgnoreHoles;

        /// <summary>
        /// The WPF property for <see cref="MapLayers"/>.
        /// </summary>
        public static readonly DependencyProperty MapLayersProperty = DependencyProperty.Register("MapLayers", typeof(Int32ObservableCollection), typeof(StencilArea), new PropertyMetadata((Int32ObservableCollection)(null), new PropertyChangedCallback(MapLayers_Changed)));

        /// <summary>
        /// Moves ownership from the old collection to the new one: the old collection's owner
        /// reference is cleared so its edits no longer reach this area, and the new one points back
        /// here.
        /// </summary>
        static void MapLayers_Changed(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            StencilArea area = obj as StencilArea;
            Int32ObservableCollection oldValue = args.OldValue as Int32ObservableCollection;
            Int32ObservableCollection newValue = args.NewValue as Int32ObservableCollection;

            // A change notification is raised even when old and new are the same instance, so the
            // stencil is redrawn either way.
            if (newValue != oldValue)
            {
                area.m_listMapLayers = newValue;

                if (oldValue != null)
                    oldValue.m_wrParent.Target = null;
                if (newValue != null)
                    newValue.m_wrParent.Target = area;
            }

            //Make visual changes
            area.InvalidateChart(16384u, null);
        }

        /// <summary>
        /// Gets or sets map layer indexes. This is a dependency property.
        /// </summary>
        [Description("Gets or sets map layer indexes. This is a dependency property.")]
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

        //{{Internal

        [NonSerialized()]
        internal IntensitySeriesStencil m_intensityStencil;
        [NonSerialized()]
        private List<PointDouble2D[]> m_listPolygons;
        [NonSerialized()]
        private List<bool> m_listbPolyClockwise;
        //}}Internal

        internal Int32ObservableCollection m_listMapLayers;

        //{{Constructors

        /// <summary>
        /// Constructor for StencilArea
        /// </summary>
        public StencilArea() : base()
        {
            Init();
        }

        /// <summary>
        /// Constructor for StencilArea
        /// </summary>
        /// <param name="owner">StencilArea owner intensity series object.</param>
        public StencilArea(IntensitySeriesStencil owner) : base(owner)
        {
            //Store owner
            m_intensityStencil = owner;

            Init();
        }

        /// <summary>
        /// Dispose stencil area.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClearStencil();
            }

            m_intensityStencil = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Init for all constructors.
        /// </summary>
        private void Init()
        {
            // The field is set before the property so that MapLayers_Changed finds the same
            // instance in m_listMapLayers and links its owner back to this area.
            m_listMapLayers = new Int32ObservableCollection();
            SetCurrentValue(StencilArea.MapLayersProperty, m_listMapLayers);

            naurp = new List<ElvaRo.RenderingEngine.DrawData[]>();
            naurq = new List<bool[]>();

            m_listPolygons = new List<PointDouble2D[]>();
            m_listbPolyClockwise = new List<bool>();
        }

        /// <summary>
        /// The stencil and polygon lists are not serialized, so they are rebuilt empty after
        /// deserialization; polygons added before serializing are lost and must be added again.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            naurp = new List<ElvaRo.RenderingEngine.DrawData[]>();
            naurq = new List<bool[]>();

            m_listPolygons = new List<PointDouble2D[]>();
            m_listbPolyClockwise = new List<bool>();
        }

        /// <summary>
        /// Add map layer index.
        /// </summary>
        /// <param name="mapLayer"></param>
        public void AddMapLayerIndex(int mapLayer)
        {
            // Duplicate layer indexes are ignored, but the stencil is always rebuilt, even when
            // nothing was added.
            if (m_listMapLayers.IndexOf(mapLayer) == -1)
                m_listMapLayers.Add(mapLayer);

            ProcessStencil();
        }

        /// <summary>
        /// Process Stencil
        /// </summary>
        internal void ProcessStencil()
        {
            //Clear possible
            ClearStencil();

            //
            LightningChart lanneRen = null;
            Map map = null;

            if (m_intensityStencil != null && m_intensityStencil.IntensitySeriesBase != null && ChartExtensions.IsValid(m_intensityStencil.IntensitySeriesBase.m_Chart, false))
            {
                lanneRen = m_intensityStencil.IntensitySeriesBase.m_Chart;
                if (lanneRen.m_viewXY != null)
                    map = lanneRen.m_viewXY.m_map;
            }

            //
            if (lanneRen == null || map == null || lanneRen.m_rd == null)
                return;

            //MAP
            if (map.naupq != null)
            {
                var mapLayers = map.naupq;
                // Each stored index is used directly to index the map's layers and the drawn map
                // areas, so every index must be within range of both.
                int mapLayersCount = m_listMapLayers.Count;

                for (int iCounter = 0; iCounter < mapLayersCount; iCounter++)
                {
                    int mapLayerIndex = m_listMapLayers[iCounter];

                    if (mapLayers[mapLayerIndex].m_bVisible)
                    {
                        if (lanneRen.m_viewXY.natrm != null)
                        {
                            var itemsMap = lanneRen.m_viewXY.natrm[mapLayerIndex];
                            if (itemsMap != null && 1 <= itemsMap.Length)
                            {
                                int itemsMapCount = itemsMap.Length;
                                for (int iCounter2 = 0; iCounter2 < itemsMapCount; iCounter2++)
                                {
                                    //REGION
                                    if (itemsMap[iCounter2] is Region regionItem && regionItem.m_ddDrawDataArea != null)
                                    {
                                        int len = regionItem.m_ddDrawDataArea.Length;

                                        if (len >= 1)
                                        {
                                            // The region's area draw data becomes stencil draw data in a
                                            // fresh array, so the region's own draw data stays for the map.
                                            ElvaRo.RenderingEngine.DrawData[] tempDD = new ElvaRo.RenderingEngine.DrawData[len];
                                            lanneRen.m_rd.UpdateMapStencilAreaDrawData(ref regionItem.m_ddDrawDataArea, ref tempDD);

                                            //Add item; naurp and naurq are kept parallel.
                                            naurp.Add(tempDD);
                                            naurq.Add(regionItem.m_drawDataAreaIsHole);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            //GENERAL INTENSITY SERIES STENCIL
            if (m_listPolygons.Count > 0)
            {
                AxisX ax = null;
                AxisY ay = null;

                if (m_Parent is ElvaRo.WinForms.Charting.SeriesXY.IntensitySeriesStencil)
                {
                    var isx = (m_Parent as ElvaRo.WinForms.Charting.SeriesXY.IntensitySeriesStencil).m_Parent as ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY;
                    if (isx != null)
                    {
                        ax = isx.m_axisX;
                        ay = isx.m_axisY;
                    }
                }

                if (ax != null && ay != null)
                {
                    float screenTop = 0f;
                    float screenHeight = 0f;
                    ay.GetGraphSegmentTopAndHeight(out screenTop, out screenHeight);

                    int countMap = m_listPolygons.Count;

                    //
                    var arc = new ElvaRo.RenderingEngine.DrawData[countMap];
                    var arbClockwise = new bool[countMap];

                    // When exactly one axis is reversed, the image is mirrored and screen winding
                    // is the opposite of user winding. The border data is therefore built with the
                    // flipped flag, while the stored flag keeps the original user-space winding.
                    bool ali = ax.m_bReversed ^ ay.m_bReversed;

                    for (int iCounter = 0; iCounter < countMap; iCounter++)
                    {
                        bool bClock = m_listbPolyClockwise[iCounter];

                        ElvaRo.RenderingDefinitions.PointFloat[] arPointsScreen = null;

                        lanneRen.m_viewXY.LocationToValueCoord(0, m_listPolygons[iCounter],
                            screenTop, screenHeight, ax.m_dMinimum, ax.m_dMaximum, ax, ay, ref arPointsScreen);

                        lanneRen.m_rd.MakeTriangleDrawData(ref arc[iCounter], arPointsScreen, ColorRD.White, bClock ^ ali);

                        arbClockwise[iCounter] = bClock;
                    }

                    //
                    naurp.Add(arc);
                    naurq.Add(arbClockwise);
                }
            }
        }

        /// <summary>
        /// Add polygon area.
        /// </summary>
        /// <param name="aPoints"></param>
        public void AddPolygon(PointDouble2D[] aPoints)
        {
            var pC = new MapConverter(true);
            List<PointDouble2D> pointsD = new List<PointDouble2D>(aPoints.Length);
            pC.Triangulate(aPoints, pointsD, out bool clockwise);

            m_listPolygons.Add(pointsD.ToArray());
            m_listbPolyClockwise.Add(clockwise);
        }

        /// <summary>
        /// Add polygon areas.
        /// </summary>
        /// <param name="aaPoints"></param>
        public void AddPolygons(PointDouble2D[][] aaPoints)
        {
            int arrayLength = aaPoints.Length;
            for (int iCounter = 0; iCounter < arrayLength; iCounter++)
                AddPolygon(aaPoints[iCounter]);
        }

        /// <summary>
        /// Add polygon area.
        /// </summary>
        /// <param name="aPoints"></param>
        public void AddPolygon(PointFloat[] aPoints)
        {
            var pC = new MapConverter(true);
            List<PointDouble2D> pointsD = new List<PointDouble2D>(aPoints.Length);
            
            int length = aPoints.Length;
            PointDouble2D[] pointsFF = new PointDouble2D[length];

            for (int iC = 0; iC < length; iC++)
            {
                pointsFF[iC] = new PointDouble2D(aPoints[iC].X, aPoints[iC].Y);
            }

            pC.Triangulate(pointsFF, pointsD, out bool clockwise);

            m_listPolygons.Add(pointsD.ToArray());
            m_listbPolyClockwise.Add(clockwise);
        }

        /// <summary>
        /// Add polygon areas.
        /// </summary>
        /// <param name="aaPoints"></param>
        public void AddPolygons(PointFloat[][] aaPoints)
        {
            int arrayLength = aaPoints.Length;
            for (int iCounter = 0; iCounter < arrayLength; iCounter++)
                AddPolygon(aaPoints[iCounter]);
        }

        /// <summary>
        /// Clear data.
        /// </summary>
        public void ClearData()
        {
            m_listMapLayers.Clear();
        }

        /// <summary>
        /// Clear stencil data.
        /// </summary>
        internal void ClearStencil()
        {
            //Free
            ElvaRo.RenderingEngine.DrawData.Dispose(naurp);

            //Clear
            naurp.Clear();
            naurq.Clear();
        }

        /// <summary>
        /// Stencil area ToString.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }

        internal override bool ChangeParentChartNode(IChartNodeInt owner)
        {
            bool result = base.ChangeParentChartNode(owner);
            m_intensityStencil = owner as IntensitySeriesStencil;
            return result;
        }


    }
}
