/*
 * A city map item holding a name, country, population and one point location, which Import reads
 * from a binary stream into internal fields and then pushes into read-only dependency properties.
 * Because a city is a single point, its longitude and latitude bounds collapse to that point. The
 * text rectangle fields are not serialized, so after deserialization the name text rectangle is
 * flagged to be recomputed.
 */
namespace ElvaRo.WPF.BindableCharting.Maps
{
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Runtime.Serialization;
		using System.Windows;
	using ElvaRo.WPF.BindableCharting;
	using ElvaRo.RenderingDefinitions;	

	/// <summary>
	/// City.
	/// </summary>
	[Description("City.")]
	[TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	[Serializable]
	public class City : MapItem
	{
		/// <summary>
		/// Gets location. This is a dependency property.
		/// </summary>
		[Description("Gets location. This is a dependency property.")]
		public PointDouble Location
		{
			get
			{
				// There is no setter, so Import is the only code here that changes these values,
				// and it does so through SetCurrentValue.
				return (PointDouble)GetValue(LocationProperty);
			}
		}
		internal PointDouble m_pointLocation;

		/// <summary>
		/// Gets population. This is a dependency property.
		/// </summary>
		[Description("Gets population. This is a dependency property.")]
		public uint Population
		{
			get
			{
				return (uint)GetValue(PopulationProperty);
			}
		}
		internal uint m_uiPopulation;

		/// <summary>
		/// Gets country name. This is a dependency property.
		/// </summary>
		[Description("Gets country name. This is a dependency property.")]
		public string Country
		{
			get
			{
				return (string)GetValue(CountryProperty);
			}
		}
		internal string m_strCountry;

		#region construction

		public City()
			: base(null, MapLayer.LayerType.City)
		{
		}

		public City(MapLayer owner)
			: base(owner, MapLayer.LayerType.City)
		{
		}

		public City(MapLayer owner, int id)
			: base(owner, MapLayer.LayerType.City, id)
		{
		}

		/// <summary>
		/// The fields are read in a fixed order: name, country, UInt32 population, X and Y as
		/// singles widened to double, then an Int32 count and that many key/value string pairs. The
		/// writer must use exactly this order, and a stream that ends early makes BinaryReader
		/// throw EndOfStreamException.
		/// </summary>
		internal void Import(BinaryReader reader)
		{
			m_strName = reader.ReadString();
			m_strCountry = reader.ReadString();
			m_uiPopulation = reader.ReadUInt32();
			m_pointLocation = new PointDouble();
			m_pointLocation.X = reader.ReadSingle();
			m_pointLocation.Y = reader.ReadSingle();
			// The minimum and maximum of each axis are equal. For example, X=24.9 and Y=60.2 give
			// longitude bounds 24.9..24.9 and latitude bounds 60.2..60.2.
			m_dLonMin = m_pointLocation.X;
			m_dLonMax = m_pointLocation.X;
			m_dLatMin = m_pointLocation.Y;
			m_dLatMax = m_pointLocation.Y;

			// ValueChanged is empty, so these calls only make the values readable through the
			// properties, and SetCurrentValue leaves any existing binding in place.
			SetCurrentValue(MapItem.NameProperty, m_strName);
			SetCurrentValue(CountryProperty, m_strCountry);
			SetCurrentValue(PopulationProperty, m_uiPopulation);
			SetCurrentValue(LocationProperty, m_pointLocation);
			int valueCount = reader.ReadInt32();
			// Earlier entries are cleared so that a repeated Import replaces the values instead of
			// merging them.
			m_dictValues.Clear();
			for (int i = 0; i < valueCount; i++)
			{
				string key = reader.ReadString();
				string val = reader.ReadString();
				m_dictValues.Add(key, val);
			}
		}

		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Deserialization does not run field initializers, so this flag would otherwise be
			// false and the stale rectangle would be kept.
			m_bInvalidateNameTextRectangle = true;
		}
		#endregion construction

		#region dependency properties
		#region LocationProperty
		public static readonly DependencyProperty LocationProperty =
			DependencyProperty.Register(
				"Location",
				typeof(PointDouble),
				typeof(City),
				new PropertyMetadata(
					new PointDouble(0d, 0d),
					new PropertyChangedCallback(ValueChanged) 
				)
			);
		#endregion LocationProperty

		#region PopulationProperty

		public static readonly DependencyProperty PopulationProperty =
			DependencyProperty.Register(
				"Population",
				typeof(uint),
				typeof(City),
				new PropertyMetadata(
					0u,
					new PropertyChangedCallback(ValueChanged) 
				)
			);
		#endregion PopulationProperty

		#region CountryProperty

		public static readonly DependencyProperty CountryProperty =
			DependencyProperty.Register(
				"Country",
				typeof(string),
				typeof(City),
				new PropertyMetadata(
					null,
					new PropertyChangedCallback(ValueChanged) 
				)
			);
		#endregion CountryProperty

	
		internal static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		[NonSerialized]
		internal RectangleRD m_rectText;
		[NonSerialized]
		internal bool m_bInvalidateNameTextRectangle = true;
		#endregion dependency properties

		#region overrides

		protected override Freezable CreateInstanceCore()
		{
			return new City();
		}
		#endregion overrides
	}
}
