// HERECopyrightReader: TileLayer.GetCopyright creates it (new HERECopyrightReader(this)) and calls AreaMatch, Clear
// and ReadCopyright; TileLayer.OnDeserialized drops it; Map.GetCopyrightForAllLayers reads HEREProvider Name/Text/Link.
// It fetches Map.MapHttpRequestPrefix + its copyright URI with the HERE api key, parses the JSON (the classes nested
// below hold the members read) and filters by zoom/style/view into HEREArea (label, boxes) and HEREScheme (area
// type, copyright text, zoom range). The request is made as the Tile fetch makes its own (WebRequest). Any failure
// gives an empty list. GetStyleName maps the five LayerType members.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using ElvaRo.RenderingDefinitions;
using Newtonsoft.Json;

namespace ElvaRo.WPF.Charting.Maps
{
	internal class HERECopyrightReader
	{
		private TileLayer m_tileLayer = null;
		// Parsed once for the lifetime of this reader (null until a fetch succeeds). m_listSchemes[i] belongs to
		// m_listAreas[i]; its Area is the area type key of the response ("in", "jp" or "sat").
		private List<HEREArea> m_listAreas = null;
		private List<HEREScheme> m_listSchemes = null;
		private Dictionary<string, List<string>> m_styleAreaTypes = null;
		// Providers read for the area below; Clear drops them.
		private List<HEREProvider> m_listProviders = null;
		private double m_dLonMin;
		private double m_dLatMin;
		private double m_dLonMax;
		private double m_dLatMax;

		public HERECopyrightReader(TileLayer tileLayer)
		{
			m_tileLayer = tileLayer;
		}

		/// <summary>
		/// True when providers have been read for the given area.
		/// </summary>
		public bool AreaMatch(double lonMin, double latMin, double lonMax, double latMax)
		{
			return m_listProviders != null && m_dLonMin == lonMin && m_dLatMin == latMin && m_dLonMax == lonMax && m_dLatMax == latMax;
		}

		public void Clear()
		{
			m_listProviders = null;
		}

		/// <summary>
		/// Providers whose area meets the tile layer's current view at its zoom level and style. Never null.
		/// </summary>
		public List<HEREProvider> ReadCopyright()
		{
			if (m_listProviders != null)
			{
				return m_listProviders;
			}

			TileLayer layer = m_tileLayer;
			m_dLonMin = layer.m_dCurLon;
			m_dLatMin = layer.m_dCurLat;
			m_dLonMax = layer.m_dCurLon + layer.m_dCurWidth;
			m_dLatMax = layer.m_dCurLat + layer.m_dCurHeight;
			m_listProviders = new List<HEREProvider>();

			if (m_listAreas == null && !Fetch())
			{
				return m_listProviders;
			}

			List<string> areaTypes = null;
			if (m_styleAreaTypes == null || !m_styleAreaTypes.TryGetValue(GetStyleName(layer.m_layerType), out areaTypes) || areaTypes == null)
			{
				return m_listProviders;
			}

			// The layer is created with its top latitude (Map.RefreshTileLayers), so the view spans down from it.
			RectangleRD view = new RectangleRD((float)layer.m_dCurLon, (float)(layer.m_dCurLat - layer.m_dCurHeight), (float)layer.m_dCurWidth, (float)layer.m_dCurHeight);
			int zoom = layer.m_iZoomLevel;

			for (int i = 0; i < m_listAreas.Count; i++)
			{
				HEREScheme scheme = m_listSchemes[i];
				if (zoom < scheme.ZoomMin || scheme.ZoomMax < zoom || !areaTypes.Contains(scheme.Area))
				{
					continue;
				}
				foreach (RectangleRD rect in m_listAreas[i].GeoRects)
				{
					if (rect.IntersectsWith(view))
					{
						HEREProvider provider = default(HEREProvider);
						provider.Name = m_listAreas[i].Name;
						provider.Text = scheme.ProviderText;
						m_listProviders.Add(provider);
						break;
					}
				}
			}
			return m_listProviders;
		}

		// Style of the response's resources that each layer type draws (LayerType has the night and terrain-day/-night
		// members).
		private static string GetStyleName(TileLayer.LayerType layerType)
		{
			switch (layerType)
			{
				case TileLayer.LayerType.Satellite:
					return "satellite.day";
				case TileLayer.LayerType.StreetNight:
					return "explore.night";
				case TileLayer.LayerType.TerrainDay:
					return "topo.day";
				case TileLayer.LayerType.TerrainNight:
					return "topo.night";
				default:
					return "explore.day";
			}
		}

		private bool Fetch()
		{
			string strURI = string.Format(Map.MapHttpRequestPrefix + "/mia/v3/copyright?apiKey={0}", m_tileLayer.m_strHEREApiKey);
			try
			{
				string strJSONSource;
				HttpWebRequest request = WebRequest.Create(new Uri(strURI)) as HttpWebRequest;
				using (WebResponse response = request.GetResponse())
				using (StreamReader reader = new StreamReader(response.GetResponseStream()))
				{
					strJSONSource = reader.ReadToEnd();
				}

				HereApiResponse hereApiResponse = JsonConvert.DeserializeObject<HereApiResponse>(strJSONSource);
				if (hereApiResponse == null || hereApiResponse.Copyrights == null)
				{
					return false;
				}

				List<HEREArea> areas = new List<HEREArea>();
				List<HEREScheme> schemes = new List<HEREScheme>();
				AddAreas(hereApiResponse.Copyrights.In, "in", areas, schemes);
				AddAreas(hereApiResponse.Copyrights.Jp, "jp", areas, schemes);
				AddAreas(hereApiResponse.Copyrights.Sat, "sat", areas, schemes);

				m_listAreas = areas;
				m_listSchemes = schemes;
				m_styleAreaTypes = hereApiResponse.Resources != null && hereApiResponse.Resources.Base != null ? hereApiResponse.Resources.Base.CopyrightMap : null;
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private static void AddAreas(List<CopyrightDetails> items, string areaType, List<HEREArea> areas, List<HEREScheme> schemes)
		{
			if (items == null)
			{
				return;
			}
			foreach (CopyrightDetails item in items)
			{
				if (item.BoundingBoxes == null)
				{
					continue;
				}
				HEREArea area = default(HEREArea);
				area.Name = item.Label;
				area.GeoRects = new List<RectangleRD>();
				foreach (BoundingBox box in item.BoundingBoxes)
				{
					// Longitude to the right, latitude upwards: (west, south) is the rectangle's X/Y.
					area.GeoRects.Add(new RectangleRD(box.West, box.South, box.East - box.West, box.North - box.South));
				}
				HEREScheme scheme = default(HEREScheme);
				scheme.Area = areaType;
				scheme.ProviderText = item.CopyrightText;
				scheme.ZoomMin = item.MinLevel;
				scheme.ZoomMax = item.MaxLevel;
				areas.Add(area);
				schemes.Add(scheme);
			}
		}

		internal class HereApiResponse
		{
			[JsonProperty("copyrights")]
			public Copyrights Copyrights { get; set; }

			[JsonProperty("resources")]
			public Resources Resources { get; set; }
		}

		internal class Copyrights
		{
			[JsonProperty("in")]
			public List<CopyrightDetails> In { get; set; }

			[JsonProperty("jp")]
			public List<CopyrightDetails> Jp { get; set; }

			[JsonProperty("sat")]
			public List<CopyrightDetails> Sat { get; set; }
		}

		internal class CopyrightDetails
		{
			public List<BoundingBox> BoundingBoxes { get; set; }
			public string CopyrightText { get; set; }
			public string Label { get; set; }
			public int MaxLevel { get; set; }
			public int MinLevel { get; set; }
		}

		internal class BoundingBox
		{
			public float East { get; set; }
			public float North { get; set; }
			public float South { get; set; }
			public float West { get; set; }
		}

		internal class Resources
		{
			[JsonProperty("base")]
			public StyleContainer Base { get; set; }
		}

		// Style name -> the area type keys whose copyrights it shows.
		internal class StyleContainer
		{
			[JsonProperty("styles")]
			public Dictionary<string, List<string>> CopyrightMap { get; set; }
		}
	}
}
