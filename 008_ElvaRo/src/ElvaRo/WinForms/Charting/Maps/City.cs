using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF;
using ElvaRo.WinForms.Charting;
using ElvaRo;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows.Media;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting.Maps
{
	[TypeConverter( typeof( TypeConverters.GeneralTypeConverter ) )]
	[Serializable]
	[Description( "City." )]
	public class City : MapItem
	{
		#region Dependency Property definitions.

		/// <summary>
		/// Gets location. This is a dependency property.
		/// </summary>
		[Description( "Gets location. This is a dependency property." )]
		public PointDouble Location
		{
			get { return (PointDouble)GetValue( LocationProperty ); }
		}


		/// <summary>
		/// Gets population. This is a dependency property.
		/// </summary>
		[Description( "Gets population. This is a dependency property." )]
		public uint Population
		{
			get { return (uint)GetValue( PopulationProperty ); }
		}


		/// <summary>
		/// Gets country name. This is a dependency property.
		/// </summary>
		[Description( "Gets country name. This is a dependency property." )]
		public string Country
		{
			get { return GetValue( CountryProperty ) as string; }
		}

		#endregion
		#region Member fields

		internal PointDouble m_pointLocation;
		internal uint m_uiPopulation;
		internal string m_strCountry;

		[NonSerialized]
		internal RectangleRD m_rectSize;
		[NonSerialized]
		internal bool m_bAnchorUpdate = true;

		/// <summary>
		/// Fields marked NonSerialized come back as false after deserialization, so the anchor
		/// update flag is set again here to force a recalculation.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized( StreamingContext context )
		{
			m_bAnchorUpdate = true;
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs city.
		/// When a city is constructed with this constructor,
		/// it cannot be added as owned item to any layer.
		/// 
		/// In order to use the returned city in Map.Data content,
		/// the result must be assigned to layer.AddNode or layer.Content
		/// </summary>
		public City()
			: base( null, MapLayer.LayerType.City )
		{
		}


		/// <summary>
		/// Constructs city.
		/// 
		/// </summary>
		/// <param name="owner">
		/// Layer that will own this city.
		/// </param>
		public City( MapLayer owner )
			: base( owner, MapLayer.LayerType.City )
		{
		}


		/// <summary>
		/// Constructs city.
		/// 
		/// </summary>
		/// <param name="id">City ID</param>
		public City( MapLayer owner, int id )
			: base( owner, MapLayer.LayerType.City, id )
		{
		}


		/// <summary>
		/// Load the city object from the given BnaryReader.
		/// Strean must be positioned at the beginning of city obect data section.
		/// </summary>
		/// <param name="reader">BinaryReader object</param>
		internal void Load( BinaryReader reader )
		{
			m_strName = reader.ReadString();

			m_strCountry = reader.ReadString();
			m_uiPopulation = reader.ReadUInt32();

			m_pointLocation = new PointDouble();
			m_pointLocation.X = reader.ReadSingle();
			m_pointLocation.Y = reader.ReadSingle();
			// A city is a single point, so its bounding box collapses to that location.
			m_dLonMin = m_pointLocation.X;
			m_dLonMax = m_pointLocation.X;
			m_dLatMin = m_pointLocation.Y;
			m_dLatMax = m_pointLocation.Y;


			// Update dependency properties
			this.Name = m_strName ;
			SetCurrentValue( CountryProperty, m_strCountry );
			SetCurrentValue( PopulationProperty, m_uiPopulation );
			SetCurrentValue( LocationProperty, m_pointLocation );


			int cont = reader.ReadInt32();

			// Values from any earlier load are cleared so they are not mixed with the new ones.
			m_dictValues.Clear();

			for( int i = 0; i < cont; i++ )
			{
				string key = reader.ReadString();
				string val = reader.ReadString();

				m_dictValues.Add( key, val );
			}
		}
		#endregion
		#region DependencyProperty
		/// <summary>
		/// Identifies the <see cref="Location"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LocationProperty =
			DependencyProperty.Register( global::gtbbp.ljpln(43890),
			typeof( PointDouble ), typeof( City ),
			new PropertyMetadata( new PointDouble( 0, 0 ), new PropertyChangedCallback( OnPropChanged ) ) );

		/// <summary>
		/// Identifies the <see cref="Population"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty PopulationProperty =
			DependencyProperty.Register( global::gtbbp.ljpln(43899),
			typeof( uint ), typeof( City ),
			new PropertyMetadata( (uint)0, new PropertyChangedCallback( OnPropChanged ) ) );

		/// <summary>
		/// Identifies the <see cref="Country"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CountryProperty =
			DependencyProperty.Register( global::gtbbp.ljpln(43886),
			typeof( string ), typeof( City ),
			new PropertyMetadata( null, new PropertyChangedCallback( OnPropChanged ) ) );

		internal static void OnPropChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{

		}

		#endregion

	}
}
