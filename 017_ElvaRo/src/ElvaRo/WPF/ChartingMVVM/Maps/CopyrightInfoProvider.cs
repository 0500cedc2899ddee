namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading.Tasks;
    using ElvaRo.RenderingDefinitions;

    internal class CopyrightInfoProvider
    {
        internal Resources resources;

        private Map map;
        private List<jjkwo> copyrights = new List<jjkwo>(50);
        private byte[] rawData;
        private double lonMin = -180, latMin = -90, lonMax = 180, latMax = 90;
        private string lastRequestUrl = "";
        private DateTime lastRequestTime = DateTime.Now;

        public CopyrightInfoProvider(Map map)
        {
            this.map = map;
            copyrights = new List<jjkwo>();
        }

        public List<jjkwo> GetCopyrights(List<TileLayer.LayerType> layerTypes)
        {
            CopyrightRequest request = new CopyrightRequest();
            // get info only when needed, minimize fetch requests and the possibility of error
            if (copyrights != null && copyrights.Count > 0)
            {
                // Filtering uses the current map state, so a cached list still follows panning,
                // zooming and layer changes.
                return FilterCopyrights(layerTypes);
            }

            // The key comes from the first visible layer with a non-empty key. If no layer has
            // one, the URL is built with an empty key.
            string apiKey = "";
            for (int i = 0; i < map.m_listTileLayers.Count; i++)
            {
                if (map.m_listTileLayers[i].m_bVisible)
                {
                    apiKey = map.m_listTileLayers[i].m_strHEREApiKey;
                    if (!string.IsNullOrEmpty(apiKey)) break;
                }
            }

            request.Url = string.Format(Map.MapHttpRequestPrefix + jjkxj.mudtt(67542), apiKey);
            request.Response = "";
            
            // only allow fetching info from a particular url once per day to minimize errors and get fastest performance
            TimeSpan iDelta = new TimeSpan(DateTime.Now.Ticks - lastRequestTime.Ticks);
            if ((lastRequestUrl != request.Url || iDelta.Hours > 23 || rawData == null))
            {
                lastRequestTime = DateTime.Now;
                lastRequestUrl = request.Url;   
           
                try
                {
                    // Task.Run runs the fetch off the caller's synchronization context, so
                    // blocking on Wait here does not deadlock a UI thread that the fetch would
                    // otherwise need.
                    Task.Run(request.FetchAsync).Wait();
                }
                catch (Exception)// we cant throw from here, leave silently
                {
                    // Any failure, such as a network error or a non-success HTTP status, yields
                    // null rather than a list, so callers must handle null. The cache stays empty,
                    // so the next call tries again.
                    return null;
                }
            }

            // restore fields
            copyrights.Clear();

            // process this information
            ProcessCopyrightResponse(request.Response);

            // check for matches with styles and return result
            return FilterCopyrights(layerTypes); // here we should have resources and copyrights initialized
        }

        /// <summary>
        /// process copyright information
        /// </summary>
        /// <param name="copyrightText">http response data</param>
        private void ProcessCopyrightResponse(string copyrightText)
        {
            // An empty response adds nothing, leaving the cache empty so a later GetCopyrights
            // call fetches again.
            if (string.IsNullOrEmpty(copyrightText)) return;
            var parsedResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<HereApiResponse>(copyrightText);

            if (parsedResponse == null) return;

            resources = parsedResponse.Resources;
            Copyrights cr = parsedResponse.Copyrights;
            if (cr == null) return;

            // Each of the three regional lists is handled the same way and differs only in the
            // region value stored in each entry. StyleMatches later turns that value back into a
            // region key.
            foreach (CopyrightDetails copyrightDetails in cr.In)
            {
                // Entries without bounding boxes are skipped, since the visibility check needs at
                // least one rectangle.
                if (copyrightDetails.BoundingBoxes == null) continue;
                jjkwo copyright = new jjkwo();

                copyright.mubie = new List<RectangleRD>();

                copyright.mubif = copyrightDetails.CopyrightText;
                copyright.mubig = copyrightDetails.Label;
                copyright.mubii = copyrightDetails.MinLevel;
                copyright.mubih = copyrightDetails.MaxLevel;

                copyright.mubij = jjkwn.mtslb;

                foreach (BoundingBox boundingBox in copyrightDetails.BoundingBoxes)
                {
                    // Each box becomes a rectangle anchored at west/north, with width East minus
                    // West and height South minus North. For example, W=10, N=50, E=20, S=40 gives
                    // (10, 50, 10, -10). The map bounds in FilterCopyrights use the same
                    // convention.
                    copyright.mubie.Add(new RectangleRD(boundingBox.West, boundingBox.North, boundingBox.East - boundingBox.West, boundingBox.South - boundingBox.North));
                }

                copyrights.Add(copyright);
            }

            foreach (CopyrightDetails copyrightDetails in cr.Jp)
            {
                if (copyrightDetails.BoundingBoxes == null) continue;
                jjkwo copyright = new jjkwo();

                copyright.mubie = new List<RectangleRD>();

                copyright.mubif = copyrightDetails.CopyrightText;
                copyright.mubig = copyrightDetails.Label;
                copyright.mubii = copyrightDetails.MinLevel;
                copyright.mubih = copyrightDetails.MaxLevel;

                copyright.mubij = jjkwn.mubic;

                foreach (BoundingBox boundingBox in copyrightDetails.BoundingBoxes)
                {
                    copyright.mubie.Add(new RectangleRD(boundingBox.West, boundingBox.North, boundingBox.East - boundingBox.West, boundingBox.South - boundingBox.North));
                }

                copyrights.Add(copyright);
            }

            foreach (CopyrightDetails copyrightDetails in cr.Sat)
            {
                if (copyrightDetails.BoundingBoxes == null) continue;
                jjkwo copyright = new jjkwo();

                copyright.mubie = new List<RectangleRD>();

                copyright.mubif = copyrightDetails.CopyrightText;
                copyright.mubig = copyrightDetails.Label;
                copyright.mubii = copyrightDetails.MinLevel;
                copyright.mubih = copyrightDetails.MaxLevel;

                copyright.mubij = jjkwn.mubid;

                foreach (BoundingBox boundingBox in copyrightDetails.BoundingBoxes)
                {
                    copyright.mubie.Add(new RectangleRD(boundingBox.West, boundingBox.North, boundingBox.East - boundingBox.West, boundingBox.South - boundingBox.North));
                }

                copyrights.Add(copyright);
            }
        }

        /// <summary>
        /// True only when the style's region list contains the key for the given region and the
        /// style name equals the name tied to one of the given layer types. An empty layerTypes
        /// list always yields false.
        /// </summary>
        internal bool StyleMatches(string styleName, List<string> regionKeys, jjkwn region, List<TileLayer.LayerType> layerTypes)
        {
            string regionKey = jjkxj.mudtt(67199);

            switch (region)
            {
                case jjkwn.mtslb: regionKey = jjkxj.mudtt(67199); break;
                case jjkwn.mubic: regionKey = jjkxj.mudtt(67258); break;
                case jjkwn.mubid: regionKey = jjkxj.mudtt(67261); break;
            }

            if (!regionKeys.Contains(regionKey))
            {
                return false;
            }

            for (int i = 0; i < layerTypes.Count; i++)
            {
                switch (layerTypes[i])
                {
                    case TileLayer.LayerType.Street:
                    // Layer types not listed here fall through to the same style name as Street.
                    default:
                        if (styleName == jjkxj.mudtt(67249)) return true;
                        break;
                    case TileLayer.LayerType.Satellite:
                        if (styleName == jjkxj.mudtt(67213)) return true;
                        break;
                    case TileLayer.LayerType.StreetNight:
                        if (styleName == jjkxj.mudtt(67227)) return true;
                        break;
                    case TileLayer.LayerType.TerrainDay:
                        if (styleName == jjkxj.mudtt(67305)) return true;
                        break;
                    case TileLayer.LayerType.TerrainNight:
                        if (styleName == jjkxj.mudtt(67298)) return true;
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks every style in the Base container's map of style name to region keys. It returns
        /// false when no resources have been parsed yet.
        /// </summary>
        internal bool HasMatchingStyle(jjkwn region, List<TileLayer.LayerType> layerTypes)
        {
            if (resources != null && resources.Base != null)
            {
                foreach (KeyValuePair<string, List<string>> styleEntry in resources.Base.CopyrightMap)
                {
                    if (StyleMatches(styleEntry.Key, styleEntry.Value, region, layerTypes)) return true;
                }
            }

            return false;
        }

        /// <summary>
        /// this method filters copyrights so it contains following objects: objects not outside view and all objects matching current style and layers
        /// </summary>
        internal List<jjkwo> FilterCopyrights(List<TileLayer.LayerType> layerTypes)
        {
            // this is final result
            List<jjkwo> resultCopyrights = new List<jjkwo>(copyrights.Count);

            // get zoom level
            int mapZoomLevel = 0;
            // Zoom level comes from the first visible tile layer. With none visible it stays 0, so
            // only entries whose minimum level is 0 or less can pass.
            if (map.m_listTileLayers != null && map.m_listTileLayers.Count > 0)
            {
                for (int i = 0; i < map.m_listTileLayers.Count; i++)
                {
                    if (map.m_listTileLayers[i].m_bVisible)
                    {
                        mapZoomLevel = map.m_listTileLayers[i].mubux;
                        break;
                    }
                }
            }

            // loop through all copyrights and check if they fit into related styles and zoom level
            for (int i = 0; i < copyrights.Count; i++)
            {
                // Both zoom bounds are inclusive. For example, with MinLevel 3 and MaxLevel 10, an
                // entry is kept at zoom 3 or 10 but dropped at zoom 12.
                if (copyrights[i].mubii <= mapZoomLevel && mapZoomLevel <= copyrights[i].mubih && HasMatchingStyle(copyrights[i].mubij, layerTypes))
                {
                    resultCopyrights.Add(copyrights[i]);
                }
            }

            // filter result: leave only copyrights visible on the map

            // for bounding box check
            float left = (float)map.mtywy.m_dMinimum;
            float right = (float)map.mtywy.m_dMaximum;
            float bottom = (float)map.m_axisY.m_dMinimum;
            float top = (float)map.m_axisY.m_dMaximum;
            lonMin = left; latMin = bottom; lonMax = right; latMax = top;
            RectangleRD mapBounds = new RectangleRD(left, top, right - left, bottom - top);

            for (int i = 0; i < resultCopyrights.Count; i++)
            {
                jjkwo cp = resultCopyrights[i];
                bool isVisible = false;
                foreach (RectangleRD rd in cp.mubie)
                {
                    // check if copyright intersects with map rect, if so - it is visible
                    if (mapBounds.mtsnj(rd) || rd.mtsnj(mapBounds) || rd.mtsnl(mapBounds))
                    {
                        isVisible = true; break;
                    }
                }

                if (!isVisible)
                {
                    // Removing in place and stepping i back keeps the element that moved into slot
                    // i from being skipped.
                    resultCopyrights.RemoveAt(i); i--; continue;
                }
            }

            return resultCopyrights;
        }

        /// <summary>
        /// Holds the URL to read and, after a successful FetchAsync, the response body as a string.
        /// </summary>
        private sealed class CopyrightRequest
        {
            public string Url;
            public string Response;

            internal async Task FetchAsync()
            {
                string res;
                // A new HttpClient is created and disposed for each request.
                using (HttpClient client = new HttpClient())
                {
                    res = await client.GetStringAsync(new Uri(Url));
                }

                // Response is assigned only after the whole body has been read, so a failed
                // request leaves the empty string set by GetCopyrights.
                Response = res;
            }
        }
    }
}
