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
		internal override bool ChangeParentChartNode( IChartNodeInt owner )
		{
			bool mod = base.ChangeParentChartNode( owner );

			int pc = ( m_listPopulationCategories != null ? m_listPopulationCategories.Count : 0 );
			for( int i = 0; i < pc; i++ )
			{
				if( m_listPopulationCategories[i] != null )
				{
					mod |= m_listPopulationCategories[i].ChangeParentChartNode( this );
				}
			}
			return mod;
		}

		#endregion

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
					pcColOld.m_cityOptions.Target = null;
					pcColOld.RemoveAllChildren();
				}
				if( pcColNew != null )
				{
					pcColNew.m_cityOptions.Target = cityOpts;
					pcColNew.AddToPopulationCategoryList();
					foreach( PopulationCategory pc in pcColNew ) pc.ChangeParentChartNode( cityOpts );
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
			DependencyProperty.Register( global::gtbbp.ljpln(43143),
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
			DependencyProperty.Register( global::gtbbp.ljpln(43196),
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
			DependencyProperty.Register( global::gtbbp.ljpln(43176),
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

	}
}
