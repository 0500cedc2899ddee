using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows.Media;
using System.Windows;
using ElvaRo;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF;
using ElvaRo.RenderingDefinitions;

using System.ComponentModel;
using System.Windows.Controls;


namespace ElvaRo.WPF.ChartingMVVM.Maps
{
	[TypeConverter( typeof( TypeConverters.GeneralTypeConverter ) )]
	[Serializable]
	public class BingOptions : ChartNode
	{

		internal string m_strLicenseKey = null;

		public BingOptions()
			: base()
		{
		}

		public BingOptions( TileLayer owner )
			: base( owner )
		{
		}


		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		/// <summary>
		/// Map license key.
		/// </summary>
		[Description( "Map license key." )]
		public string LicenseKey
		{
			get { return m_strLicenseKey; }
			// Every assignment raises a change notification, even when the value is unchanged.
			set
			{
				m_strLicenseKey = value;
				ChildPropertyChanged( this, this, 0, "" );
			}
		}
	}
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
			SetCurrentValue( MapItem.NameProperty, m_strName );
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
			DependencyProperty.Register( StringTable.Get(43890),
			typeof( PointDouble ), typeof( City ),
			new PropertyMetadata( new PointDouble( 0, 0 ), new PropertyChangedCallback( OnPropChanged ) ) );

		/// <summary>
		/// Identifies the <see cref="Population"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty PopulationProperty =
			DependencyProperty.Register( StringTable.Get(43899),
			typeof( uint ), typeof( City ),
			new PropertyMetadata( (uint)0, new PropertyChangedCallback( OnPropChanged ) ) );

		/// <summary>
		/// Identifies the <see cref="Country"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CountryProperty =
			DependencyProperty.Register( StringTable.Get(43886),
			typeof( string ), typeof( City ),
			new PropertyMetadata( null, new PropertyChangedCallback( OnPropChanged ) ) );

		internal static void OnPropChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{

		}

		/// <summary>
		/// Creates a new instance of the Freezable derived class. (Overrides Freezable.CreateInstanceCore.)
		/// </summary>
		/// <returns>The new instance.</returns>
		protected override Freezable CreateInstanceCore()
		{
			return new City();
		}
		#endregion

	}
	[Serializable]
	[Description( "CityOptions." )]
	public class CityOptions : ChartNode
	{
		#region Clear memory

		void ClearPopulationCategoryList()
		{
			if( m_listPopulationCategories != null )
			{
				foreach( PopulationCategory pc in m_listPopulationCategories )
				{
					if( pc != null ) pc.Dispose();
				}
				m_listPopulationCategories.Clear();
			}
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Each category is disposed before the list is cleared, because the collection
				// owns its categories.
				if( m_listPopulationCategories != null ) ClearPopulationCategoryList();
			}

			base.Dispose( disposing );
		}

		#endregion
		#region Member fields

		internal CityType m_cityType = CityType.Off;
		internal PopulationCategoryCollection m_listPopulationCategories = null;
		internal uint m_uiMajorCityPopulation = 1000000;

		#endregion

		#region Constructors

		public CityOptions()
			: base()
		{
			construct();
		}

		public CityOptions( Map mapData )
			: base( mapData )
		{
			construct();
		}

		private void construct()
		{
			PopulationCategories = new PopulationCategoryCollection();
		}

		#endregion
		#region Methods

		/// <summary>
		/// Returns a string describing this object.
		/// </summary>
		/// <returns>Object description as a string.</returns>
		public override string ToString()
		{
			return "";
		}


		/// <summary>
		/// Propagates node owner to all child nodes.
		/// </summary>
		/// <param name="owner">New node owner</param>
		/// <returns>True if modified anything</returns>
		internal override bool SetSubNodeOwners( IChartNodeInt owner )
		{
			bool mod = base.SetSubNodeOwners( owner );

			int pc = ( m_listPopulationCategories != null ? m_listPopulationCategories.Count : 0 );
			for( int i = 0; i < pc; i++ )
			{
				if( m_listPopulationCategories[i] != null )
				{
					mod |= m_listPopulationCategories[i].SetSubNodeOwners( this );
				}
			}
			return mod;
		}

		#endregion
		/// <summary>
		/// Creates default population categories.
		/// </summary>
		/// <returns></returns>
		public static PopulationCategoryCollection CreateDefaultPopulationCategories()
		{
			PopulationCategoryCollection cpc = new PopulationCategoryCollection();

			SharedFont[] fp = new SharedFont[]{
												new SharedFont(StringTable.Get(43158), 8, true, false),
												new SharedFont(StringTable.Get(43158), 8, true, false),
												new SharedFont(StringTable.Get(43158), 9, true, false),
												new SharedFont(StringTable.Get(43158), 10, true, false),
												new SharedFont(StringTable.Get(43158), 11, true, false),
												new SharedFont(StringTable.Get(43158), 12, true, false)
												};

			Color white = Colors.White;
			Color cyan = Colors.Cyan;
			Color green = Colors.Green;
			Color lime = Colors.Lime;
			Color skyBlue = Colors.SkyBlue;
			Color red = Colors.Red;

			PointShapeStyle[] pss = new PointShapeStyle[]{
												new PointShapeStyle(null, Shape.Rectangle, 
															Color.FromArgb(200, white.R, white.G, white.B), Colors.Black, 
															Colors.Black, Color.FromArgb(128, white.R, white.G, white.B),
															3, 3, 0, 45, 1, GradientFillPoint.Edge, Direction.None, null),
												new PointShapeStyle(null, Shape.Rectangle, 
															Color.FromArgb(200, cyan.R, cyan.G, cyan.B), Colors.Black, 
															Colors.Black, Color.FromArgb(128, white.R, white.G, white.B),
															5, 5, 0, 45, 1, GradientFillPoint.Edge, Direction.None, null),
												new PointShapeStyle(null, Shape.Rectangle, 
															Color.FromArgb(200, green.R, green.G, green.B), Colors.Black, 
															Colors.Green, Color.FromArgb(128, white.R, white.G, white.B),
															5, 5, 0, 45, 1, GradientFillPoint.Edge, Direction.None, null),
												new PointShapeStyle(null, Shape.Rectangle, 
															Color.FromArgb(200, lime.R, lime.G, lime.B), Colors.Black, 
															Colors.Blue, Color.FromArgb(128, white.R, white.G, white.B),
															7, 7, 0, 0, 1, GradientFillPoint.Edge, Direction.None, null),
												new PointShapeStyle(null, Shape.Rectangle, 
															Color.FromArgb(200, red.R, red.G, red.B), Colors.Black, 
															Colors.Orange, Color.FromArgb(128, white.R, white.G, white.B),
															9, 9, 0, 0, 1, GradientFillPoint.Edge, Direction.None, null),
												new PointShapeStyle(null, Shape.Rectangle, 
															Color.FromArgb(200, skyBlue.R, skyBlue.G, skyBlue.B), Colors.Black, 
															Colors.Red, Color.FromArgb(128, white.R, white.G, white.B),
															11, 11, 0, 0, 1, GradientFillPoint.Edge, Direction.None, null),
												};
			uint[] p = new uint[]{ 0, 10000, 100000, 500000, 1000000, 10000000 };

			for( int i = 0; i < 6; i++ )
			{
				PopulationCategory pc = new PopulationCategory( null, p[i] );
				pc.m_cityTitle.SetFont( fp[i] );
				// The default point style made by the category is disposed before the shared
				// default style replaces it.
				if( pc.m_pointStyle != null ) pc.m_pointStyle.Dispose();
				pc.SetCurrentValue( PopulationCategory.PointStyleProperty, pss[i] );
				cpc.Add( pc );
			}

			return cpc;
		}

		/// <summary>
		/// Swapping collections detaches the old one from these options and removes its children,
		/// then attaches the new one and reparents its categories. Nothing happens when the same
		/// instance is assigned again.
		/// </summary>
		internal static void OnPopulationCategoryProp( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			CityOptions cityOpts = d as CityOptions;
			PopulationCategoryCollection pcColNew = e.NewValue as PopulationCategoryCollection;
			PopulationCategoryCollection pcColOld = e.OldValue as PopulationCategoryCollection;

			if( pcColOld != pcColNew )
			{
				cityOpts.m_listPopulationCategories = pcColNew;

				if( pcColOld != null )
				{
					pcColOld.Owner.Target = null;
					pcColOld.UnHookCollectionChangedHandler();
				}
				if( pcColNew != null )
				{
					pcColNew.Owner.Target = cityOpts;
					pcColNew.HookCollectionChangedHandler();
					foreach( PopulationCategory pc in pcColNew ) pc.SetSubNodeOwners( cityOpts );
				}
				cityOpts.InvalidateChart( 0, null );
			}
		}

		/// <summary>
		/// Compares the incoming value with the cached field, so re-setting the same threshold
		/// triggers no refresh.
		/// </summary>
		internal static void OnPropMajorCity( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			CityOptions cityOpts = (CityOptions)d;
			uint old = (uint)e.NewValue;
			if( cityOpts.m_uiMajorCityPopulation == old ) return;

			cityOpts.m_uiMajorCityPopulation = old;
			cityOpts.InvalidateChart( 16384, null );
		}

		internal static void OnPropShowCities( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			CityOptions cityOpts = (CityOptions)d;
			CityType old = (CityType)e.NewValue;
			if( cityOpts.m_cityType == old ) return;

			cityOpts.m_cityType = old;
			cityOpts.InvalidateChart( 16384, null );
		}

		#region Dependency Property definitions.

		/// <summary>
		/// Identifies the <see cref="PopulationCategories"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty PopulationCategoriesProperty =
			DependencyProperty.Register( StringTable.Get(43143),
			typeof( PopulationCategoryCollection ), typeof( CityOptions ),
			new PropertyMetadata( null, new PropertyChangedCallback( OnPopulationCategoryProp ) ) );


		/// <summary>
		/// Gets or sets population categories. This is a dependency property.
		/// </summary>
		[Description( "Gets or sets population categories. This is a dependency property." )]
		public PopulationCategoryCollection PopulationCategories
		{
			get { return GetValue( PopulationCategoriesProperty ) as PopulationCategoryCollection; }
			set { SetValue( PopulationCategoriesProperty, value ); }
		}


		/// <summary>
		/// Identifies the <see cref="MajorCityPopulation"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MajorCityPopulationProperty =
			DependencyProperty.Register( StringTable.Get(43196),
			typeof( uint ), typeof( CityOptions ),
			new PropertyMetadata( (uint)1000000, new PropertyChangedCallback( OnPropMajorCity ) ) );


		/// <summary>
		/// Gets or sets major city population. City is considered major if its population is
		/// same or exceeds this value. This is a dependency property.
		/// </summary>
		[Description( "Gets or sets major city population. City is considered major if its population is same or exceeds this value. This is a dependency property." )]
		[DefaultValue( 1000000u )]
		public uint MajorCityPopulation
		{
			get { return (uint)GetValue( MajorCityPopulationProperty ); }
			set { SetValue( MajorCityPopulationProperty, value ); }
		}


		/// <summary>
		/// Identifies the <see cref="ShowCities"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowCitiesProperty =
			DependencyProperty.Register( StringTable.Get(43176),
			typeof( CityType ), typeof( CityOptions ),
			new PropertyMetadata( CityType.Off, new PropertyChangedCallback( OnPropShowCities ) ) );


		/// <summary>
		/// Gets or sets show cities. This is a dependency property.
		/// </summary>
		[Description( "Gets or sets show cities. This is a dependency property." )]
		[DefaultValue( CityType.Off )]
		public CityType ShowCities
		{
			get { return (CityType)GetValue( ShowCitiesProperty ); }
			set { SetValue( ShowCitiesProperty, value ); }
		}

		#endregion
		#region Type Enumerations

		/// <summary>
		/// Cities type.
		/// </summary>
		[Description( "Cities type." )]
		public enum CityType
		{
			Off,
			Major,
			All
		};
	#endregion

		/// <summary>
		/// Creates a new instance of the Freezable derived class. (Overrides Freezable.CreateInstanceCore.)
		/// </summary>
		/// <returns>The new instance.</returns>
		protected override Freezable CreateInstanceCore()
		{
			return new CityOptions();
		}
	}
	#region EventArgs

	/// <summary>
	/// Layer is -1 when no layer applies.
	/// </summary>
	public class MapItemActionEventArgs : ChartEventArgs
	{
		public MapItem MapItem = null;
		public int Layer = -1;
	}


	public class MapChangedEventArgs : ChartEventArgs
	{
		public string OldMapName = "";
		public string NewMapName = "";
	}

	public class LoadErrorEventArgs : ChartEventArgs
	{
		public string ShortError = "";
		public string Description = "";
		public string MapName = "";
	}

	public class ConversionStateChangedEventArgs : ChartEventArgs
	{
		/// <summary>
		/// Counter giving information concerning how many objects are being processed.
		/// This can be used together with ProcessStateChanged event to show progress status bar.
		/// </summary>
		public int ConversionCounter = 0;
		/// <summary>
		/// Status text giving information what is being processed.
		/// </summary>
		public String Status;

		/// <summary>
		/// Conversion progress information.
		/// </summary>
		public MapConverter.ConversionProgress Progress = MapConverter.ConversionProgress.Done;
	}
	#endregion
}
