using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Maps;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using static ElvaRo.WinForms.Charting.Maps.Resources;

namespace ElvaRo.WinForms.Charting.Maps
{
    /// <summary>
    /// Handles fetching copyright information and selecting the copyrights to draw.
    /// </summary>
    internal class CopyrightManager
    {
        /// <summary>
        /// Reference to parent map.
        /// </summary>
        private Map map;

        /// <summary>
        /// List of all copyrights listed by HERE as currently active.
        /// </summary>
        private List<CopyrightCollection> copyrights = new List<CopyrightCollection>(50);

        /// <summary>
        /// HERE services styling.
        /// </summary>
        internal Resources resources;

        /// <summary>
        /// Copyright JSON received earlier.
        /// </summary>
        private byte[] originalCopyrightJson;

        /// <summary>
        /// Lower bound of the view last time copyrights were looked up.
        /// </summary>
        double[] previousLookup = new double[2] { -180, -90 };
        /// <summary>
        /// Upper bound of the view last time copyrights were looked up.
        /// </summary>
        double[] previousLookupUpperBound = new double[2] { 180, 90 };

        /// <summary>
        /// Url previously used to get HERE copyright info.
        /// </summary>
        private string previousCopyrightUrl = "";

        /// <summary>
        /// Time of the previous copyright info request.
        /// </summary>
        private DateTime lastRequestTime = DateTime.Now;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="map">Map.</param>
        public CopyrightManager(Map map)
        {
            // The field initializer's list is replaced here by an empty one, and an empty cache is
            // what makes UpdateCopyrightInfo go to the network.
            this.map = map;
            copyrights = new List<CopyrightCollection>();
        }

        public List<CopyrightCollection> UpdateCopyrightInfo(List<TileLayer.LayerType> layers)
        {
            string _hereUrl = "";
            string _copyrightInfo = "";

            // Once parsing has produced any record, later calls reuse the cache and never reach
            // the URL or request checks below.
            if (copyrights != null && copyrights.Count > 0)
                return CopyrightsToDraw(layers);

            string apiKey = "";
            // The key comes from the first visible layer with a non-empty key; if none has one,
            // apiKey keeps the last visible layer's value, or "" when no layer is visible.
            for (int i = 0; i < map.m_listTileLayers.Count; i++)
            {
                if (map.m_listTileLayers[i].m_bVisible)
                {
                    apiKey = map.m_listTileLayers[i].m_strHEREApiKey;
                    if (!string.IsNullOrEmpty(apiKey))
                        break;
                }
            }
                

            // Url to obtain HERE copyright info
            _hereUrl = string.Format(Map.MapHttpRequestPrefix + gtbbp.ljpln(55365), apiKey); 

            _copyrightInfo = "";
            // Limited to 24 hours, but that is arbitary, no documented limit
            TimeSpan timeSinceLastRequest = new TimeSpan(DateTime.Now.Ticks - lastRequestTime.Ticks);

            // A download happens when the URL differs from the previous one, when the elapsed-time
            // test passes, or when originalCopyrightJson is null; otherwise _copyrightInfo stays
            // empty.
            if (previousCopyrightUrl != _hereUrl || timeSinceLastRequest.Hours > 23 || originalCopyrightJson == null)
            {
                // The time and URL are recorded before the request, so a failed download still
                // counts as the previous request.
                lastRequestTime = DateTime.Now;
                previousCopyrightUrl = _hereUrl;
                try
                {
                    // The download runs on a thread-pool task and Wait blocks the caller until it
                    // finishes; because the await sits inside Task.Run, its continuation does not
                    // need the caller's synchronization context, so blocking a UI thread here does
                    // not deadlock.
                    Task.Run(async () =>
                    {
                        using (HttpClient client = new HttpClient())
                        {
                            _copyrightInfo = await client.GetStringAsync(new Uri(_hereUrl));
                        }
                    }).Wait();
                }
                catch (Exception)
                {
                    // Wait wraps a network or HTTP error in an AggregateException, which lands
                    // here; the cache is left as it was.
                    return null;
                }
            }

            // The cache is cleared before parsing, so records from an earlier response never mix
            // with new ones. When no download happened, _copyrightInfo is empty, parsing adds
            // nothing and the result is an empty list.
            copyrights.Clear();
            Parse_HERE_Copyright_JSON(_copyrightInfo);

            return CopyrightsToDraw(layers);

        }

        /// <summary>
        /// Parse HERE JSON for copyright info.
        /// </summary>
        /// <param name="json">Raw JSON.</param>
        private void Parse_HERE_Copyright_JSON(string json)
        {
            // Null or empty JSON leaves both the cache and the stored resources untouched.
            if (String.IsNullOrEmpty(json)) return;
            //Parse the response
            HereApiResponse hereApiResponse = System.Text.Json.JsonSerializer.Deserialize<HereApiResponse>(json);
            
            // The deserializer returns null for the JSON literal null, which is skipped here.
            if (hereApiResponse != null)
            {
                // Stored for IsCopyrightApplicable; until this runs, no record passes that check.
                this.resources = hereApiResponse.Resources;
                Copyrights copyrights = hereApiResponse.Copyrights;

                if (copyrights != null)
                {
                    //Satellites
                    foreach (var item in copyrights.In)
                    {
                        // Entries without bounding boxes are skipped, as they could never match
                        // the view area.
                        if (item.BoundingBoxes == null) continue;

                        CopyrightCollection cc = new CopyrightCollection();
                        cc.bbox = new List<RectangleRD>();
                        cc.CopyrightText = item.CopyrightText;
                        cc.Label = item.Label;
                        cc.minLevel = item.MinLevel;
                        cc.maxLevel = item.MaxLevel;
                        // Each of the three groups is tagged with its own sorting id, which
                        // ApplyStyles later maps back to a style name.
                        cc.typ = CopyrightSortingId.Satellite;
                        foreach (var bbox in item.BoundingBoxes)
                        {
                            cc.bbox.Add(new RectangleRD(bbox.West, bbox.North, bbox.East - bbox.West, bbox.South - bbox.North));
                        }
                        this.copyrights.Add(cc);
                    }
                    //Base
                    foreach (var item in copyrights.Jp)
                    {
                        if (item.BoundingBoxes == null) continue;

                        CopyrightCollection cc = new CopyrightCollection();
                        cc.bbox = new List<RectangleRD>();
                        cc.CopyrightText = item.CopyrightText;
                        cc.Label = item.Label;
                        cc.minLevel = item.MinLevel;
                        cc.maxLevel = item.MaxLevel;
                        cc.typ = CopyrightSortingId.Topology;
                        foreach (var bbox in item.BoundingBoxes)
                        {
                            cc.bbox.Add(new RectangleRD(bbox.West, bbox.North, bbox.East - bbox.West, bbox.South - bbox.North));
                        }
                        this.copyrights.Add(cc);
                    }
                    //Street
                    foreach (var item in copyrights.Sat)
                    {
                        if (item.BoundingBoxes == null) continue;

                        CopyrightCollection cc = new CopyrightCollection();
                        cc.bbox = new List<RectangleRD>();
                        cc.CopyrightText = item.CopyrightText;
                        cc.Label = item.Label;
                        cc.minLevel = item.MinLevel;
                        cc.maxLevel = item.MaxLevel;
                        cc.typ = CopyrightSortingId.Street;
                        foreach (var bbox in item.BoundingBoxes)
                        {
                            cc.bbox.Add(new RectangleRD(bbox.West, bbox.North, bbox.East - bbox.West, bbox.South - bbox.North));
                        }
                        this.copyrights.Add(cc);
                    }
                }
                
            }
        }

        /// <summary>
        /// Is the provided list of layer types in use by the currently active tile layers and tile providers?
        /// </summary>
        /// <param name="name">Tile layer name.</param>
        /// <param name="styleNames">Raster cut subdivisions of a tile layer type.</param>
        /// <param name="sortingType">Band indicating which style band list provided styleNames corresponds to.</param>
        /// <param name="layers">Currently enabled layers in map.</param>
        /// <returns>Are the provided copyright info's layer+raster type in use by whataver is currently enabled.</returns>
        internal bool ApplyStyles(string name, List<string> styleNames, CopyrightSortingId sortingType, List<TileLayer.LayerType> layers)
        {
            // The initial value matches the Satellite case, so a sorting id without its own case
            // is tested against that style name.
            string type = gtbbp.ljpln(56273);
            switch (sortingType)
            {
                case CopyrightSortingId.Satellite:
                    type = gtbbp.ljpln(56273);
                    break;
                case CopyrightSortingId.Topology:
                    type = gtbbp.ljpln(56084);
                    break;
                case CopyrightSortingId.Street:
                    type = gtbbp.ljpln(56070);
                    break;
            }

            // A style map entry whose list lacks this id's style name never applies, whatever
            // layers are enabled.
            if (!styleNames.Contains(type)) return false;

            for (int i = 0; i < layers.Count; i++)
            {
                // Street and any layer type without its own case share the default branch; the
                // first enabled layer whose expected name equals the entry's key makes the record
                // applicable.
                switch (layers[i])
                {
                    case TileLayer.LayerType.Street:
                    default:
                        if (name == gtbbp.ljpln(56074))
                            return true;
                        break;
                    case TileLayer.LayerType.Satellite:
                        if (name == gtbbp.ljpln(56182))
                            return true;
                        break;
                    case TileLayer.LayerType.StreetNight:
                        if (name == gtbbp.ljpln(56160))
                            return true;
                        break;
                    case TileLayer.LayerType.TerrainDay:
                        if (name == gtbbp.ljpln(56146))
                            return true;
                        break;
                    case TileLayer.LayerType.TerrainNight:
                        if (name == gtbbp.ljpln(56133))
                            return true;
                        break;

                }
            }

            return false; // not relevant, layers that aren't being used.
        }

        /// <summary>
        /// Determine which copyright objects are relevant given the provided layer types.
        /// </summary>
        /// <param name="layers"></param>
        /// <returns></returns>
        internal bool IsCopyrightApplicable(CopyrightSortingId id, List<TileLayer.LayerType> layers)
        {
            if (this.resources != null && this.resources.Base != null)
                foreach (var copyrightContainer in this.resources.Base.CopyrightMap)
                {
                    // One matching entry in the base style map is enough to make the sorting id
                    // applicable.
                    if (ApplyStyles(copyrightContainer.Key, copyrightContainer.Value, id, layers))
                        return true;
                }
            return false;
        }

        /// <summary>
        /// Get copyrights that should appear in the current view.
        /// </summary>
        /// <param name="layers">Layers currently visible/enabled.</param>
        /// <returns></returns>
        internal List<CopyrightCollection> CopyrightsToDraw(List<TileLayer.LayerType> layers)
        {
            List<CopyrightCollection> drawnCollections = new List<CopyrightCollection>(copyrights.Count);
            // The zoom comes from the first visible tile layer's minimum zoom level; with no
            // visible layer it stays 0.
            int zoomLevel = 0;
            if (map.m_listTileLayers != null && map.m_listTileLayers.Count > 0)
                for (int i = 0; i < map.m_listTileLayers.Count; i++)
                {
                    if (map.m_listTileLayers[i].m_bVisible)
                    {
                        zoomLevel = map.m_listTileLayers[i].m_iZoomLevelMin;
                        break;
                    }
                }

            for (int i = 0; i < copyrights.Count; i++)
            {
                // The level range is inclusive: a record with minLevel 3 and maxLevel 10 is kept
                // at zoom 3 and at zoom 10 but not at 11.
                if (copyrights[i].minLevel <= zoomLevel && zoomLevel <= copyrights[i].maxLevel && IsCopyrightApplicable(copyrights[i].typ, layers))
                    drawnCollections.Add(copyrights[i]);
            }

            float minX, maxX, minY, maxY;
            // Axis bounds are narrowed to float before the view rectangle is built from them.
            minX = (float)map.m_axisX.m_dMinimum;
            maxX = (float)map.m_axisX.m_dMaximum;
            minY = (float)map.m_axisY.m_dMinimum;
            maxY = (float)map.m_axisY.m_dMaximum;

            previousLookup[0] = minX;
            previousLookup[1] = minY;

            previousLookupUpperBound[0] = maxX;
            previousLookupUpperBound[1] = maxY;

            // Same convention as the parsed boxes: origin at (minX, maxY) with a negative height
            // of minY - maxY.
            RectangleRD viewArea = new RectangleRD(minX, maxY, maxX - minX, minY - maxY);
            
            for (int i = 0; i < drawnCollections.Count; i++)
            {
                CopyrightCollection collection = drawnCollections[i];

                bool keep = false;

                foreach (var rect in collection.bbox)
                {
                    // A record is kept as soon as any one of its boxes passes one of the three
                    // tests against the view.
                    if (viewArea.IntersectsWith(rect) ||
                        rect.IntersectsWith(viewArea) ||
                        rect.ContainsRectangle(viewArea))
                    {
                        keep = true;
                        break;
                    }
                }

                if (!keep)
                {
                    drawnCollections.RemoveAt(i);
                    // Stepping back after RemoveAt re-examines index i, which now holds the next
                    // collection; without it that collection would be skipped.
                    i--;
                }
            }

            return drawnCollections;
        }
    }
}
