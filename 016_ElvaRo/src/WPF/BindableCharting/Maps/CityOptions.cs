/*
 * City display settings for a map: the display mode (off, major only or all), the population
 * threshold for a major city, and a collection of population categories that each carry a label
 * font and a point style. Each property-changed callback copies the new value into an internal
 * field and invalidates the chart only when that value differs. The category collection is owned
 * by this object: when it is replaced, the old one is detached and the new one gets this object as
 * owner, and disposing disposes every category. CreateDefaultPopulationCategories builds a
 * six-step set that callers assign themselves.
 */
namespace ElvaRo.WPF.BindableCharting.Maps
{
	using System;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Media;

	using ElvaRo.RenderingDefinitions;
	using ElvaRo.WPF.BindableCharting;
	using ElvaRo.WPF.BindableCharting.TypeConverters;
	using Shape = ElvaRo.WPF.BindableCharting.Shape;
	using GradientFillPoint = ElvaRo.WPF.BindableCharting.GradientFillPoint;
	using Direction = ElvaRo.WPF.BindableCharting.Direction;

	/// <summary>
	/// CityOptions.
	/// </summary>
	[Description("CityOptions.")]
	[Serializable] 
	public class CityOptions : ChartNode
	{
		/// <summary>
		/// Cities type.
		/// </summary>
		[Description("Cities type.")]
		public enum CityType
		{
			/// <summary>
			/// None.
			/// </summary>
			Off,
			/// <summary>
			/// Major city.
			/// </summary>
			Major,
			/// <summary>
			/// All cities.
			/// </summary>
			All,
			/// <summary> The name the chart's map drawing compares against for "no cities" (same value as Off). </summary>
			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			NoCities = Off
		};

		/// <summary>
		/// Gets or sets population categories. This is a dependency property.
		/// </summary>
		[Description("Gets or sets population categories. This is a dependency property.")]
		public PopulationCategoryCollection PopulationCategories
		{
			get
			{
				return GetValue(PopulationCategoriesProperty) as PopulationCategoryCollection;
			}
			set
			{
				SetValue(PopulationCategoriesProperty, value);
			}
		}
		/// <summary>
		/// These fields mirror the dependency properties and are updated only in the callbacks.
		/// Their initial values match the registered defaults (Off and 1000000), so setting a
		/// property to its default changes nothing.
		/// </summary>
		internal CityType m_cityType = CityType.Off;
	/// <summary>
	/// Set by PopulationCategoriesChanged, and null whenever the property is null.
	/// </summary>
	internal PopulationCategoryCollection m_listPopulationCategories;
		internal uint m_uiMajorCityPopulation = 1000000u;

		#region destruction

		/// <summary>
		/// Disposes each non-null category and empties the list, but the collection object itself
		/// stays assigned and subscribed.
		/// </summary>
		private void DisposePopulationCategories()
		{
			if (m_listPopulationCategories != null)
			{
				foreach (PopulationCategory cat in m_listPopulationCategories)
				{
					if (cat != null)
					{
						cat.Dispose();
					}
				}
				m_listPopulationCategories.Clear();
			}
		}

		#endregion destruction

		#region construction
		public CityOptions()
			: base()
		{
			Construct();
		}

		public CityOptions(Map mapData)
			: base(mapData)
		{
			Construct();
		}

		protected override void Dispose(bool disposing)
		{
			// Categories are disposed only on the disposing path, and a null list is skipped.
			if (disposing && m_listPopulationCategories != null)
			{
				DisposePopulationCategories();
			}
			base.Dispose(disposing);
		}
		#endregion construction

		#region public methods

		/// <summary>
		/// Gets or sets major city population. City is considered major if its population is same or exceeds this value. This is a dependency property.
		/// </summary>
		[Description("Gets or sets major city population. City is considered major if its population is same or exceeds this value. This is a dependency property.")]
		public uint MajorCityPopulation
		{
			get
			{
				return (uint)GetValue(MajorCityPopulationProperty);
			}
			set
			{
				SetValue(MajorCityPopulationProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets show cities. This is a dependency property.
		/// </summary>
		[Description("Gets or sets show cities. This is a dependency property.")]
		public CityOptions.CityType ShowCities
		{
			get
			{
				return (CityType)GetValue(ShowCitiesProperty);
			}
			set
			{
				SetValue(ShowCitiesProperty, value);
			}
		}
		#endregion public methods

		#region  overrides
		/// <summary>
		/// The collection is assigned through the property so that the change callback sets the
		/// field, the owner and the subscription. The new collection is empty; the default
		/// categories appear only if CreateDefaultPopulationCategories is assigned.
		/// </summary>
		private void Construct()
		{
			PopulationCategories = new PopulationCategoryCollection();
		}

		public override string ToString()
		{
			// Returns an empty string instead of the type name.
			return "";
		}

		internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
		{
			// The results are OR-ed, so the method returns true if the base or any category
			// reports a change. Null entries are skipped, and a null list gives a count of zero.
			bool rearange = base.SetSubNodeOwners(ownerNode);
			int catCount = m_listPopulationCategories != null ? m_listPopulationCategories.Count : 0;
			for (int i = 0; i < catCount; i++)
			{
				if (m_listPopulationCategories[i] != null)
				{
					rearange |= m_listPopulationCategories[i].SetSubNodeOwners(this);
				}
			}
			return rearange;
		}
		#endregion

		#region static
		/// <summary>
		/// Minimum populations are 0, 10000, 100000, 500000, 1000000 and 10000000, and index i
		/// takes fonts[i] and cityPointStyles[i], so font size grows from 8 to 12 as population
		/// rises. The categories get a null owner until the collection is assigned to a
		/// CityOptions.
		/// </summary>
		public static PopulationCategoryCollection CreateDefaultPopulationCategories()
		{
			PopulationCategoryCollection coll = new PopulationCategoryCollection();
			SharedFont[] fonts = new SharedFont[6];
			fonts[0] = new SharedFont("GenericSansSerif", 8f, true, false);
			fonts[1] = new SharedFont("GenericSansSerif", 8f, true, false);
			fonts[2] = new SharedFont("GenericSansSerif", 9f, true, false);
			fonts[3] = new SharedFont("GenericSansSerif", 10f, true, false);
			fonts[4] = new SharedFont("GenericSansSerif", 11f, true, false);
			fonts[5] = new SharedFont("GenericSansSerif", 12f, true, false);
		
			Color white = Colors.White;
			Color cyan = Colors.Cyan;
			Color green = Colors.Green;
			Color lime = Colors.Lime;
			Color skyBlue = Colors.SkyBlue;
			Color red = Colors.Red;

			PointShapeStyle[] cityPointStyles = new PointShapeStyle[6];
			cityPointStyles[0] = new PointShapeStyle(null, Shape.Rectangle, Color.FromArgb(200, white.R, white.G, white.B), Colors.Black, Colors.Black, Color.FromArgb(128, white.R, white.G, white.B), 3f, 3f, 0f, 45f, 1f, GradientFillPoint.Edge, Direction.None, null);
			cityPointStyles[1] = new PointShapeStyle(null, Shape.Rectangle, Color.FromArgb(200, cyan.R, cyan.G, cyan.B), Colors.Black, Colors.Black, Color.FromArgb(128, white.R, white.G, white.B), 5f, 5f, 0f, 45f, 1f, GradientFillPoint.Edge, Direction.None, null);
			cityPointStyles[2] = new PointShapeStyle(null, Shape.Rectangle, Color.FromArgb(200, green.R, green.G, green.B), Colors.Black, Colors.Green, Color.FromArgb(128, white.R, white.G, white.B), 5f, 5f, 0f, 45f, 1f, GradientFillPoint.Edge, Direction.None, null);
			cityPointStyles[3] = new PointShapeStyle(null, Shape.Rectangle, Color.FromArgb(200, lime.R, lime.G, lime.B), Colors.Black, Colors.Blue, Color.FromArgb(128, white.R, white.G, white.B), 7f, 7f, 0f, 0f, 1f, GradientFillPoint.Edge, Direction.None, null);
			cityPointStyles[4] = new PointShapeStyle(null, Shape.Rectangle, Color.FromArgb(200, red.R, red.G, red.B), Colors.Black, Colors.Orange, Color.FromArgb(128, white.R, white.G, white.B), 9f, 9f, 0f, 0f, 1f, GradientFillPoint.Edge, Direction.None, null);
			cityPointStyles[5] = new PointShapeStyle(null, Shape.Rectangle, Color.FromArgb(200, skyBlue.R, skyBlue.G, skyBlue.B), Colors.Black, Colors.Red, Color.FromArgb(128, white.R, white.G, white.B), 11f, 11f, 0f, 0f, 1f, GradientFillPoint.Edge, Direction.None, null);

			uint[] minPopulations = new uint[6] { 0u, 10000u, 100000u, 500000u, 1000000u, 10000000u };
			// The bound of 6 must match the lengths of all three arrays.
			for(int i = 0; i < 6; i++)
			{
				PopulationCategory cat = new PopulationCategory(null, minPopulations[i]);
				cat.m_cityTitle.SetFont(fonts[i]);
				// The category's own default point style is disposed before it is replaced with
				// the shared style built above.
				if (cat.m_pointStyle != null)
				{
					cat.m_pointStyle.Dispose();
				}
				cat.SetCurrentValue(PopulationCategory.PointStyleProperty, cityPointStyles[i]);
				coll.Add(cat);
			}
			return coll;
		}
		#endregion

		#region dependency properties
		#region PopulationCategoriesProperty

		public static readonly DependencyProperty PopulationCategoriesProperty =
			DependencyProperty.Register(
				"PopulationCategories",
				typeof(PopulationCategoryCollection),
				typeof(CityOptions),
				new PropertyMetadata(
					null, 
					new PropertyChangedCallback(PopulationCategoriesChanged)
				)
			);
		#endregion PopulationCategoriesProperty

		#region MajorCityPopulationProperty

		public static readonly DependencyProperty MajorCityPopulationProperty =
			DependencyProperty.Register(
				"MajorCityPopulation",
				typeof(uint),
				typeof(CityOptions),
				new PropertyMetadata(
					1000000u, 
					new PropertyChangedCallback(MajorCityPopulationChanged)
				)
			);
		#endregion MajorCityPopulationProperty

		#region ShowCitiesProperty
		public static readonly DependencyProperty ShowCitiesProperty =
			DependencyProperty.Register(
				"ShowCities",
				typeof(CityType),
				typeof(CityOptions),
				new PropertyMetadata(
					CityType.Off, 
					new PropertyChangedCallback(ShowCitiesChanged)
				)
			);
		#endregion ShowCitiesProperty

		#region PopulationCategoriesProperty
		internal static void PopulationCategoriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CityOptions o = d as CityOptions;
			PopulationCategoryCollection newValue = e.NewValue as PopulationCategoryCollection;
			PopulationCategoryCollection oldValue = e.OldValue as PopulationCategoryCollection;
			// This is a reference comparison, so assigning the same collection again does nothing.
			if (oldValue != newValue)
			{
				o.m_listPopulationCategories = newValue;
				if (oldValue != null)
				{
					// Clearing the weak owner and unsubscribing stops edits to the old collection
					// from reaching this object. Its categories are not disposed here.
					oldValue.m_ownerWeakReference.Target = null;
					oldValue.UnsubscribeFromCollectionChanged();
				}
				if (newValue != null)
				{
					// The weak reference lets the collection reach its owner without keeping it
					// alive. Each category is also given this object as its owner.
					newValue.m_ownerWeakReference.Target = o;
					newValue.SubscribeToCollectionChanged();
					foreach (PopulationCategory cat in newValue)
					{
						cat.SetSubNodeOwners(o);
					}
				}
				// The chart is invalidated even when the new collection is null.
				o.InvalidateChart(0u, null);
			}
		}
		#endregion PopulationCategoriesProperty

		#region MajorCityPopulationProperty
		internal static void MajorCityPopulationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CityOptions cityOptions = (CityOptions)d;
			uint newValue = (uint)e.NewValue;
			// The comparison uses the mirror field rather than e.OldValue. For example, setting
			// 500000 stores it and invalidates the chart, and setting 1000000 afterwards does the
			// same once more.
			if (cityOptions.m_uiMajorCityPopulation != newValue)
			{
				cityOptions.m_uiMajorCityPopulation = newValue;
				cityOptions.InvalidateChart(16384u, null);
			}
		}
		#endregion MajorCityPopulationProperty

		#region ShowCitiesProperty

		internal static void ShowCitiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CityOptions cityOptions = (CityOptions)d;
			CityType newValue = (CityType)e.NewValue;
			// NoCities has the same value as Off, so switching between those two never counts as a
			// change.
			if (cityOptions.m_cityType != newValue)
			{
				cityOptions.m_cityType = newValue;
				cityOptions.InvalidateChart(16384u, null);
			}
		}
		#endregion ShowCitiesProperty
		#endregion dependency properties

		protected override Freezable CreateInstanceCore()
		{
			// Clones start from the parameterless constructor, which also creates a fresh empty
			// category collection.
			return new CityOptions();
		}
	}
}
