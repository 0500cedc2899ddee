using ElvaRo.RenderingDefinitions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    class NormalMap_HERE
    {
        #region Members
        /// <summary>
        /// Supplies the layer type, API key, zoom level iLevel and view bounds read by GetProviders
        /// and getCountries.
        /// </summary>
        private TileLayer m_tileLayer = null;
        /// <summary>
        /// Bytes of the last downloaded XML. While this is null, GetProviders always downloads.
        /// </summary>
        private byte[] m_rawData = null;

        /// <summary>
        /// Parsed COUNTRY elements, each an ID with its bounding boxes. This list and the two below
        /// are cleared on every new download.
        /// </summary>
        private List<CultureCode_HERE> m_listCCodes = new List<CultureCode_HERE>(50);
        private List<CountryCode_HERE> m_listCntryCodes = new List<CountryCode_HERE>(50);
        /// <summary>
        /// Parsed TILEPROVIDER entries under the eng language: zoom range, country ID and element
        /// text.
        /// </summary>
        private List<CountriesURLPattern_HERE> m_listCBPatterns = new List<CountriesURLPattern_HERE>(50);

        /// <summary>
        /// View bounds from the last getCountries run, starting as the whole world.
        /// </summary>
        private double m_dLastLong = -180;
        private double m_dLastLat = -90;
        private double m_dLastLongMax = 180;
        private double m_dLastLatMax = 90;

        /// <summary>
        /// URL of the last successful download. A different URL, for example after a change of
        /// layer type or key, forces a new download.
        /// </summary>
        private string m_strUrl = "";
        private DateTime m_previousTime = DateTime.Now;
        #endregion

        #region Constructor
        public NormalMap_HERE(TileLayer tileLayer)
        {
            this.m_tileLayer = tileLayer;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Returns true only when all four values exactly equal the bounds stored by the last
        /// getCountries run, or the whole-world defaults before any run. Because the doubles are
        /// compared with ==, any tiny difference gives false.
        /// </summary>
        public bool doesXMLURLExpired(double testLong, double testLat, double testLongMax, double testLatMax)
        {
            return (testLong == m_dLastLong && testLat == m_dLastLat && testLongMax == m_dLastLongMax && testLatMax == m_dLastLatMax);
        }

        /// <summary>
        /// Clears only the cached result; the downloaded XML and parsed lists are kept, so the next
        /// GetProviders call just filters again.
        /// </summary>
        public void ResetProvidersUrlCache()
        {
            m_ProvidersUrlCache.Clear();
        }

        public List<CountryCode_HERE> GetProviders()
        {
            // A non-empty cache is returned unchanged, even if the zoom or view has changed since.
            // An empty one, including a filter that found nothing, is rebuilt on every call.
            if(m_ProvidersUrlCache.Count > 0)
            {
                return m_ProvidersUrlCache;
            }

            string strXMLURL = null;
            // Only Points and Satellite layers have a metadata request; any other type gets the
            // empty cache back.
            if (m_tileLayer.m_layerType == TileLayer.LayerType.Points)
            {
                strXMLURL = string.Format("https://tile.nlp.nokia.com/maptiler/v2/maptile/newest/normal.day/0/0/0/256/gif?lg=eng&apiKey={0}", m_tileLayer.m_strHEREApiKey);
            }
            else if (m_tileLayer.m_layerType == TileLayer.LayerType.Satellite)
            {
                strXMLURL = string.Format("http://base.maps.api.here.com/maptiler/2.1/maptile/satellite.day/0/0/0/256/jpg?lg=eng&apiKey={0}", m_tileLayer.m_strHEREApiKey);
            }
            else
            {
                return m_ProvidersUrlCache;
            }

            // Example: a last download at 08:00 checked at 20:30 gives 12.5 hours, which is over
            // the limit, so the data is fetched again.
            TimeSpan elapsed = new TimeSpan(DateTime.Now.Ticks - m_previousTime.Ticks);
            if (m_strUrl != strXMLURL || 12 < elapsed.TotalHours || m_rawData == null)
            {
                // The timestamp is set before the download, but m_strUrl is set only after
                // DownloadData returns. A failed download throws out of GetProviders.
                m_previousTime = DateTime.Now;
                using (WebClient client = new WebClient())
                {
                    m_rawData = client.DownloadData(strXMLURL);
                }
                m_strUrl = strXMLURL;
                // New data makes everything built from the old data stale: the three parsed lists
                // and the cached result.
                m_listCCodes.Clear();
                m_ProvidersUrlCache.Clear();
                m_listCntryCodes.Clear();
                m_listCBPatterns.Clear();
            }

            // Parsing runs whenever any of the three lists is still empty, not only after a
            // download.
            if (m_listCCodes.Count <= 0 || m_listCntryCodes.Count <= 0 || m_listCBPatterns.Count <= 0)
            {
                ReadCountriesUrlPatterns();
            }

            // The cache is empty here, because a non-empty one returned early, so it now holds
            // exactly this run's result.
            m_ProvidersUrlCache.AddRange(getCountries());
            return m_ProvidersUrlCache;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Reads the sections with one forward-only reader in the order PROVIDERS, COUNTRIES,
        /// TILEPROVIDERS. ReadToFollowing searches only forward, so a section placed before one
        /// already read is not found. Each section is walked through ReadSubtree, which keeps its
        /// loop inside that element.
        /// </summary>
        private void ReadCountriesUrlPatterns()
        {
            if (m_rawData == null)
            {
                return;
            }

            // Skipping whitespace and comments lets a single Read after an element's attributes
            // land on its first child element, which the child checks below rely on.
            using (MemoryStream strmXML = new MemoryStream(m_rawData))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.CloseInput = true;
                settings.IgnoreComments = true;
                settings.IgnoreWhitespace = true;
                using (XmlReader xmlR = XmlReader.Create(strmXML, settings))
                {
                    //read providers
                    xmlR.Read();
                    if (xmlR.ReadToFollowing("PROVIDERS"))
                    {
                        using (XmlReader xmlRS = xmlR.ReadSubtree())
                        {
                            bool bRead = xmlRS.ReadToDescendant("PROVIDER");
                            while (bRead)
                            {
                                CountryCode_HERE cc = new CountryCode_HERE();
                                if (xmlRS.MoveToAttribute("ID"))
                                {
                                    cc.sCountry = xmlRS.ReadContentAsString();
                                }
                                xmlRS.MoveToElement();
                                xmlRS.Read(); //start because empty chars
                                if (xmlRS.NodeType == XmlNodeType.Element && xmlRS.LocalName == "NAME")
                                {
                                    cc.providerName = xmlRS.ReadElementContentAsString();
                                }
                                if (xmlRS.NodeType == XmlNodeType.Element && xmlRS.LocalName == "COPYRIGHT_NOTICE")
                                {
                                    cc.copyrightNorm = xmlRS.ReadElementContentAsString();
                                }
                                if (xmlRS.NodeType == XmlNodeType.Element && xmlRS.LocalName == "TERMS_OF_USE")
                                {
                                    cc.termsOfUseURI = xmlRS.ReadElementContentAsString();
                                }
                                m_listCntryCodes.Add(cc);
                                bRead = xmlRS.ReadToNextSibling("PROVIDER");
                            }
                        }
                    }

                    //read countries
                    if (xmlR.ReadToFollowing("COUNTRIES"))
                    {
                        using (XmlReader xmlRS = xmlR.ReadSubtree())
                        {
                            // Each COUNTRY gives its ID and a run of consecutive BBOX children,
                            // one rectangle per box. The inner loop stops at the first node that
                            // is not a BBOX element.
                            bool bRead = xmlRS.ReadToDescendant("COUNTRY");
                            while (bRead)
                            {
                                CultureCode_HERE cName = new CultureCode_HERE();
                                cName.pattern = new List<RectangleRD>();

                                if (xmlRS.MoveToAttribute("ID"))
                                {
                                    cName.sCountryName = xmlRS.ReadContentAsString();
                                }
                                xmlRS.MoveToElement();  //return to element, id attribute
                                xmlRS.Read();           //read children
                                while (xmlRS.NodeType == XmlNodeType.Element && xmlRS.LocalName == "BBOX")
                                {
                                    float minLong = 0;
                                    float minLat = 0;
                                    float maxLong = 0;
                                    float maxLat = 0;

                                    if (xmlRS.MoveToAttribute("WEST"))
                                    {
                                        minLong = xmlRS.ReadContentAsFloat();
                                    }
                                    if (xmlRS.MoveToAttribute("SOUTH"))
                                    {
                                        minLat = xmlRS.ReadContentAsFloat();
                                    }
                                    if (xmlRS.MoveToAttribute("EAST"))
                                    {
                                        maxLong = xmlRS.ReadContentAsFloat();
                                    }
                                    if (xmlRS.MoveToAttribute("NORTH"))
                                    {
                                        maxLat = xmlRS.ReadContentAsFloat();
                                    }
                                    // The rectangle takes the south edge as its Y origin and a
                                    // positive height. For example, WEST 5, SOUTH 45, EAST 10,
                                    // NORTH 55 gives (5, 45, 5, 10). A missing attribute counts as
                                    // 0.
                                    cName.pattern.Add(new RectangleRD(minLong, minLat, maxLong - minLong, maxLat - minLat));

                                    xmlRS.MoveToElement();
                                    xmlRS.Read(); //start because empty chars
                                }
                                m_listCCodes.Add(cName);
                                bRead = xmlRS.ReadToNextSibling("COUNTRY");
                            }
                        }
                    }

                    //read tile provider url
                    if (xmlR.ReadToFollowing("TILEPROVIDERS"))
                    {
                        using (XmlReader xmlRS = xmlR.ReadSubtree())
                        {
                            // Steps through LANGUAGE elements until one has the ID eng; the
                            // TILEPROVIDER entries below are then read from inside that element.
                            bool bRead = xmlRS.ReadToDescendant("LANGUAGE");
                            while (bRead)
                            {
                                if (xmlRS.MoveToAttribute("ID"))
                                {
                                    string strLang = xmlRS.ReadContentAsString();
                                    if (strLang != "eng")
                                    {
                                        bRead = xmlRS.ReadToNextSibling("LANGUAGE");
                                        continue;
                                    }
                                    else
                                    {
                                        bRead = false;
                                    }
                                }
                            }

                            xmlRS.MoveToElement();  //return to element, id attribute
                            bool bReadTilePorvider = xmlRS.ReadToDescendant("TILEPROVIDER");

                            while (bReadTilePorvider)
                            {
                                // Each TILEPROVIDER gives a zoom range from MIN_LEVEL and
                                // MAX_LEVEL, a COUNTRY ID and its element text. Missing attributes
                                // leave the defaults.
                                CountriesURLPattern_HERE tileProv = new CountriesURLPattern_HERE();

                                if (xmlRS.MoveToAttribute("MIN_LEVEL"))
                                {
                                    tileProv.MinZoomLevel = xmlRS.ReadContentAsFloat();
                                }
                                if (xmlRS.MoveToAttribute("MAX_LEVEL"))
                                {
                                    tileProv.MaxZoomLevel = xmlRS.ReadContentAsFloat();
                                }
                                if (xmlRS.MoveToAttribute("COUNTRY"))
                                {
                                    tileProv.sCountry = xmlRS.ReadContentAsString();
                                }
                                bReadTilePorvider = xmlRS.MoveToElement();
                                if (xmlRS.NodeType == XmlNodeType.Element)
                                {
                                    tileProv.sTileProv = xmlRS.ReadElementContentAsString();
                                }

                                m_listCBPatterns.Add(tileProv);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Filters in three passes: keep entries valid at the layer's zoom, drop those whose
        /// country lies outside the view, then map the remaining entry texts to provider records by
        /// name.
        /// </summary>
        private List<CountryCode_HERE> getCountries()
        {
            // Two lists kept aligned by index: listTileProv holds each kept entry's country ID and
            // listCountryNames holds its element text. Every removal below is made on both.
            List<string> listTileProv = new List<string>(m_listCCodes.Count);
            List<string> listCountryNames = new List<string>(m_listCntryCodes.Count);

            //sync country data
            int iLe = m_tileLayer.iLevel;
            for (int spl = 0; spl < m_listCBPatterns.Count; spl++)
            {
                // The zoom range is inclusive at both ends, and only the first entry for each text
                // is kept. For example, at iLevel 5 an entry with range 0 to 20 is kept, and a
                // later entry with the same text is skipped.
                if (m_listCBPatterns[spl].MinZoomLevel <= iLe && iLe <= m_listCBPatterns[spl].MaxZoomLevel
                    && !listCountryNames.Contains(m_listCBPatterns[spl].sTileProv))
                {
                    listTileProv.Add(m_listCBPatterns[spl].sCountry);
                    listCountryNames.Add(m_listCBPatterns[spl].sTileProv);
                }
            }


            // The view rectangle is built with a positive-height origin at the minimum latitude,
            // like the country rectangles above, which use the south edge. Both go through the
            // same containment and intersection tests.
            float minX = (float)m_tileLayer.dMiddleViewLongMin;
            float minY = (float)m_tileLayer.dMiddleViewLatMin;
            float maxX = (float)(minX + m_tileLayer.dMiddleViewLongDelta);
            float maxY = (float)(minY + m_tileLayer.dMiddleViewLatDelta);
            m_dLastLong = m_tileLayer.dMiddleViewLongMin;
            m_dLastLat = m_tileLayer.dMiddleViewLatMin;
            m_dLastLongMax = m_dLastLong + m_tileLayer.dMiddleViewLongDelta;
            m_dLastLatMax = m_dLastLat + m_tileLayer.dMiddleViewLatDelta;
            RectangleRD RectVisString = new RectangleRD(minX, minY, maxX - minX, maxY - minY);

            //remove indexes
            for (int iSplitInd = 0; iSplitInd < listTileProv.Count; iSplitInd++)
            {
                CultureCode_HERE cc = getCountryDef(listTileProv[iSplitInd]);

                // An entry whose country ID has no parsed COUNTRY definition is removed. Stepping
                // the index back after RemoveAt stops the next element from being skipped.
                if (string.IsNullOrEmpty(cc.sCountryName))
                {
                    listTileProv.RemoveAt(iSplitInd);
                    listCountryNames.RemoveAt(iSplitInd);
                    iSplitInd--;
                    continue;
                }
                bool bIsInside = false;

                foreach (RectangleRD ccd in cc.pattern)
                {
                    // A country box counts as visible when either rectangle contains the other or
                    // the two intersect.
                    if (RectVisString.ContainsRectangle(ccd) || ccd.ContainsRectangle(RectVisString)
                        || ccd.IntersectWith(RectVisString))
                    {
                        bIsInside = true;
                        break;
                    }
                }




                // Entries with no visible box are removed from both lists, again stepping the
                // index back.
                if (!bIsInside)
                {
                    listTileProv.RemoveAt(iSplitInd);
                    listCountryNames.RemoveAt(iSplitInd);
                    iSplitInd--;
                }
            }

            List<CountryCode_HERE> countryCodees = new List<CountryCode_HERE>(listCountryNames.Count);

            if (0 < listCountryNames.Count)
            {
                for (int spl = 0; spl < listCountryNames.Count; spl++)
                {
                    foreach (CountryCode_HERE cc in m_listCntryCodes)
                    {
                        // Every provider record whose name equals the entry text is added, so one
                        // entry can yield several records or none.
                        if (cc.providerName == listCountryNames[spl])
                        {
                            countryCodees.Add(cc);
                        }
                    }
                }
            }

            return countryCodees;
        }


        /// <summary>
        /// Linear search that returns the first country with a matching ID. If none matches, it
        /// returns a new CultureCode_HERE, which getCountries drops through its null-or-empty name
        /// check.
        /// </summary>
        private CultureCode_HERE getCountryDef(string name)
        {
            //find index
            for (int spl = 0; spl < m_listCCodes.Count; spl++)
            {
                if (m_listCCodes[spl].sCountryName == name)
                {
                    return m_listCCodes[spl];
                }
            }
            return new CultureCode_HERE();
        }

        #endregion

        //stores to collection
        private List<CountryCode_HERE> m_ProvidersUrlCache = new List<CountryCode_HERE>();
    }
}
