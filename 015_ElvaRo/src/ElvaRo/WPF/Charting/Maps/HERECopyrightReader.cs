using ElvaRo.RenderingDefinitions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElvaRo.WPF.Charting.Maps
{
    internal class HERECopyrightReader
    {
        private Map m_map = null;
        /// <summary>
        /// Cache of parsed areas; while it holds any entry, ReadCopyright skips the download and
        /// filters these.
        /// </summary>
        private List<HEREArea> m_listAreas = new List<HEREArea>(50);
        /// <summary>
        /// Resources block of the last parsed response; IsValidAreaType reads its style-to-area
        /// map, and it is null before parsing or when deserialization yields nothing.
        /// </summary>
        internal Resources m_resources = null;

        private double m_dLastLonMin = -180;
        private double m_dLastLatMin = -90;
        private double m_dLastLonMax = 180;
        private double m_dLastLatMax = 90;
        /// <summary>
        /// Together with the fetch time below, decides whether ReadCopyright downloads again for
        /// the same request URI.
        /// </summary>
        private string m_strLastURI = "";
        private byte[] m_aLastCopyrightInfo = null;
        private DateTime m_dtLastCopyrightFetch = DateTime.Now;

        public HERECopyrightReader(Map map)
        {
            m_map = map;
            // Replaces the presized list from the field initializer with an empty one.
            m_listAreas = new List<HEREArea>();
        }

        public List<HEREArea> ReadCopyright(List<TileLayer.LayerType> layerTypes)
        {
            if (m_listAreas != null && 0 < m_listAreas.Count)
            {
                return GetCopyrightFromData(layerTypes);
            }
            else
            {
                string apikey = "";
                // Takes the key of the first visible layer that has a non-empty key; if a later
                // visible layer has an empty key, the key stays empty.
                for (int i = 0; i < m_map.m_listTileLayers.Count; i++)
                {
                    if (m_map.m_listTileLayers[i].m_bVisible)
                    {
                        apikey = m_map.m_listTileLayers[i].m_strHEREApiKey;
                        if (!string.IsNullOrEmpty(apikey))
                            break;
                    }
                }

                string strURI = string.Format(Map.MapHttpRequestPrefix + "/mia/v3/copyright?apiKey={0}", apikey);
                string strJSONSource = "";

                TimeSpan tsDiff = new TimeSpan(DateTime.Now.Ticks - m_dtLastCopyrightFetch.Ticks);
                if ((m_strLastURI == strURI && tsDiff.Hours < 24) == false || (m_aLastCopyrightInfo == null))
                {
                    m_dtLastCopyrightFetch = DateTime.Now;
                    m_strLastURI = strURI;
                    try
                    {
                        // The HTTP call runs on a thread-pool task and Wait blocks the caller
                        // until it finishes, so this method returns synchronously.
                        var task = Task.Run(async () =>
                        {
                            using (var wc = new System.Net.Http.HttpClient())
                            {
                                strJSONSource = await wc.GetStringAsync(new Uri(strURI));
                            }
                        });
                        task.Wait();

                    }
                    catch (Exception)
                    {
                        // Any failure, including one wrapped by Wait, returns null rather than an
                        // empty list, and the cached areas stay as they were.
                        return null;
                    }
                }

                // If no download happened, the JSON string is empty, so the list stays empty after
                // parsing and the filter returns no areas.
                m_listAreas.Clear();
                ParseCopyrightJSON(strJSONSource);

                return GetCopyrightFromData(layerTypes);
            }
        }

        private void ParseCopyrightJSON(string jsonCopyrightInfo)
        {
            if (string.IsNullOrEmpty(jsonCopyrightInfo))
                return;

            HereApiResponse hereApiResponse = JsonConvert.DeserializeObject<HereApiResponse>(jsonCopyrightInfo);

            // Set before the null check so that a failed deserialization also clears resources,
            // which makes IsValidAreaType reject every area.
            m_resources = hereApiResponse?.Resources;

            if (hereApiResponse != null)
            {
                Copyrights copyrights = hereApiResponse.Copyrights;
                if (copyrights != null)
                {
                    foreach (CopyrightDetails item in copyrights.In)
                    {
                        if (item.BoundingBoxes != null)
                        {
                            // HEREArea is a value, so each fully filled area is copied into the
                            // list by Add. Entries without bounding boxes are skipped.
                            HEREArea area = default(HEREArea);
                            area.BoundingBoxes = new List<RectangleRD>();
                            area.CopyrightText = item.CopyrightText;
                            area.Label = item.Label;
                            area.MinLevel = item.MinLevel;
                            area.MaxLevel = item.MaxLevel;
                            area.AreaType = AreaType.In;
                            foreach (BoundingBox dim in item.BoundingBoxes)
                            {
                                // Boxes are stored with north as the top and a negative height.
                                // For example, west 10, north 50, east 20, south 40 gives (10, 50,
                                // 10, -10).
                                area.BoundingBoxes.Add(new RectangleRD(dim.West, dim.North, dim.East - dim.West, dim.South - dim.North));
                            }
                            m_listAreas.Add(area);
                        }
                    }
                    foreach (CopyrightDetails item in copyrights.Jp)
                    {
                        if (item.BoundingBoxes != null)
                        {
                            HEREArea area = default(HEREArea);
                            area.BoundingBoxes = new List<RectangleRD>();
                            area.CopyrightText = item.CopyrightText;
                            area.Label = item.Label;
                            area.MinLevel = item.MinLevel;
                            area.MaxLevel = item.MaxLevel;
                            area.AreaType = AreaType.Jp;
                            foreach (BoundingBox dim in item.BoundingBoxes)
                            {
                                area.BoundingBoxes.Add(new RectangleRD(dim.West, dim.North, dim.East - dim.West, dim.South - dim.North));
                            }
                            m_listAreas.Add(area);
                        }
                    }
                    foreach (CopyrightDetails item in copyrights.Sat)
                    {
                        if (item.BoundingBoxes != null)
                        {
                            HEREArea area = default(HEREArea);
                            area.BoundingBoxes = new List<RectangleRD>();
                            area.CopyrightText = item.CopyrightText;
                            area.Label = item.Label;
                            area.MinLevel = item.MinLevel;
                            area.MaxLevel = item.MaxLevel;
                            area.AreaType = AreaType.Sat;
                            foreach (BoundingBox dim in item.BoundingBoxes)
                            {
                                area.BoundingBoxes.Add(new RectangleRD(dim.West, dim.North, dim.East - dim.West, dim.South - dim.North));
                            }
                            m_listAreas.Add(area);
                        }
                    }
                }
            }
        }

        internal bool HasValidLayerType(string styleName, List<string> copyrightAreas, AreaType areaType, List<TileLayer.LayerType> layerTypes)
        {
            string strAreaType = "in";
            switch (areaType)
            {
                case AreaType.In:
                    strAreaType = "in"; break;
                case AreaType.Jp:
                    strAreaType = "jp"; break;
                case AreaType.Sat:
                    strAreaType = "sat"; break;
                default:
                    break;
            }

            // A style whose area list lacks this type's code rejects the area before any layer
            // type is checked.
            if (!copyrightAreas.Contains(strAreaType))
                return false;

            for (int i = 0; i < layerTypes.Count; i++)
            {
                switch (layerTypes[i])
                {
                    case TileLayer.LayerType.Street:
                        if (styleName == "explore.day") return true;
                        break;
                    case TileLayer.LayerType.Satellite:
                        if (styleName == "satellite.day") return true;
                        break;
                    case TileLayer.LayerType.StreetNight:
                        if (styleName == "explore.night") return true;
                        break;
                    case TileLayer.LayerType.TerrainDay:
                        if (styleName == "topo.day") return true;
                        break;
                    case TileLayer.LayerType.TerrainNight:
                        if (styleName == "topo.night") return true;
                        break;
                    // Any layer type not listed above is matched against the street day style.
                    default:
                        if (styleName == "explore.day") return true;
                        break;
                }
            }

            // Also reached when layerTypes is empty.
            return false;
        }


        internal bool IsValidAreaType(AreaType areaType, List<TileLayer.LayerType> layerTypes)
        {
            if (m_resources != null && m_resources.Base != null)
            {
                foreach (var m in m_resources.Base.CopyrightMap)
                {
                    if (HasValidLayerType(m.Key, m.Value, areaType, layerTypes))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Filters the cached areas in two passes: first by zoom and area type, then by overlap
        /// with the current axis bounds.
        /// </summary>
        internal List<HEREArea> GetCopyrightFromData(List<TileLayer.LayerType> layerTypes)
        {
            List<HEREArea> listAreas = new List<HEREArea>(m_listAreas.Count);

            // Zoom of the first visible tile layer; it stays 0 when no layer is visible, so only
            // areas whose MinLevel is 0 or below pass.
            int iZoom = 0;
            if (m_map.m_listTileLayers != null && 0 < m_map.m_listTileLayers.Count)
            {
                for (int i = 0; i < m_map.m_listTileLayers.Count; i++)
                {
                    if (m_map.m_listTileLayers[i].m_bVisible)
                    {
                        iZoom = m_map.m_listTileLayers[i].m_iZoomLevel;
                        break;
                    }
                }
            }

            for (int i = 0; i < m_listAreas.Count; i++)
            {
                // Both ends of the zoom range are inclusive.
                if (m_listAreas[i].MinLevel <= iZoom && iZoom <= m_listAreas[i].MaxLevel && IsValidAreaType(m_listAreas[i].AreaType, layerTypes))
                {
                    listAreas.Add(m_listAreas[i]);
                }
            }

            // The X axis holds longitude and the Y axis latitude. The values are cast to float
            // before building the view rectangle.
            float xMin = (float)m_map.m_axisX.m_dMinimum;
            float xMax = (float)m_map.m_axisX.m_dMaximum;
            float yMin = (float)m_map.m_axisY.m_dMinimum;
            float yMax = (float)m_map.m_axisY.m_dMaximum;

            m_dLastLonMin = xMin;
            m_dLastLatMin = yMin;
            m_dLastLonMax = xMax;
            m_dLastLatMax = yMax;

            // Uses the same top-left and negative-height form as the parsed boxes. For example,
            // lon -10..10 and lat 40..60 gives (-10, 60, 20, -20).
            RectangleRD rdePath = new RectangleRD(xMin, yMax, xMax - xMin, yMin - yMax);

            for (int i = 0; i < listAreas.Count; i++)
            {
                HEREArea area = listAreas[i];
                bool bIntersect = false;
                foreach (RectangleRD rectangleRD in area.BoundingBoxes)
                {
                    // An area is kept when any of its boxes contains the view, lies inside it, or
                    // intersects it, using the Y-reversed tests that match this negative-height
                    // form.
                    if (rdePath.Contains_YReversed(rectangleRD) || rectangleRD.Contains_YReversed(rdePath) || rectangleRD.IntersectsWith_YReversed(rdePath))
                    {
                        bIntersect = true;
                        break;
                    }
                }
                if (!bIntersect)
                {
                    listAreas.RemoveAt(i);
                    // Stepping the index back after RemoveAt keeps the element that moved into
                    // slot i from being skipped.
                    --i;
                }
            }
            return listAreas;
        }
    }
}
