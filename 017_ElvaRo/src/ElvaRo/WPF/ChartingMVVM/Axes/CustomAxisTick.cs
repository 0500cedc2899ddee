/*
 * Represents one custom axis tick: a value, label text, line length, visibility, colour and style.
 * Each is a dependency property mirrored in an internal field. All six change callbacks compare
 * the new value with the mirror, ignore equal values, and otherwise store the value and call
 * mtvhe(0, null). Colour is held twice, as a WPF Color and as a ColorRD. SetColor keeps the two in
 * step, including after deserialization, where the ColorRD is not stored. Constructors fill the
 * fields first and then push them into the properties with SetCurrentValue. A plain collection
 * type holds these ticks.
 */
using System;
using System.Windows;
using System.Windows.Media;

using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.Internal.Dec;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.Axes
{
	#region CustomAxisTick

	/// <summary>
	/// Custom axis tick
	/// </summary>
	[Serializable]
	[System.ComponentModel.Description("Custom axis tick")]
	public class CustomAxisTick : ChartNode
	{
		#region Definitions

		#endregion


		#region Constructors

		/// <summary>
		/// Chains through the owner-only constructor into the three-argument one.
		/// </summary>
		public CustomAxisTick() : this( null )
		{}

		/// <summary>
		/// Passes value 0 and a fixed label string to the three-argument constructor.
		/// </summary>
		public CustomAxisTick( AxisBase owner ) : this( owner, 0, jjkxj.mudtt(83362) )
		{}


		/// <summary>
		/// Fields are set before SetCurrentValue, so any change callback it raises finds the mirror
		/// already equal and returns without calling mtvhe. The colour comes from converting the
		/// initial m_colorRD with jjkrh.mttmc. Visible and Style are not pushed here and keep their
		/// metadata defaults.
		/// </summary>
		public CustomAxisTick( AxisBase owner, double axisValue, string labelText ) : base( owner )
		{
			m_strText = labelText;
			m_dValue = axisValue;
			SetColor( jjkrh.mttmc( m_colorRD ) );

			SetCurrentValue( LabelTextProperty, m_strText );
			SetCurrentValue( AxisValueProperty, m_dValue );
			SetCurrentValue( ColorProperty, m_colorUI );
			SetCurrentValue( LineLengthProperty, m_iLength );
		}


		/// <summary>
		/// Sets every field from its parameters. Unlike the three-argument form, it also pushes
		/// Visible and Style into the properties.
		/// </summary>
		public CustomAxisTick( AxisBase owner, double axisValue, string labelText, int tickLength, bool visible, Color color, CustomTickStyle style ) : base( owner )
		{
			m_strText = jjkxj.mudtt(83390);
			m_bVisible = true;
			m_iLength = 10;
            m_colorRD = ColorRD.White;

			// The parameters replace the preset values. SetColor derives m_colorRD from color.
			m_dValue = axisValue;
			m_strText = labelText;
			m_iLength = tickLength;
			m_bVisible = visible;
			SetColor( color );
			m_style = style;

			// Initialize dependency properties
			SetCurrentValue( LabelTextProperty, m_strText );
			SetCurrentValue( AxisValueProperty, m_dValue );
			SetCurrentValue( ColorProperty, m_colorUI );
			SetCurrentValue( LineLengthProperty, m_iLength );
			SetCurrentValue( VisibleProperty, m_bVisible );
			SetCurrentValue( StyleProperty, m_style );
		}

		#endregion 


		#region Internals

		/// <summary>
		/// Mirrors of the dependency properties, updated by the change callbacks and compared
		/// against to skip unchanged values.
		/// </summary>
		internal double		m_dValue;
		internal string		m_strText = jjkxj.mudtt(83384);
		internal bool		m_bVisible = true;
		/// <summary>
		/// The field starts at 10, while LineLengthProperty defaults to 5; the parameterless and
		/// one-argument constructors chain to the three-argument one, which seeds LineLength from
		/// this field, so both read 10.
		/// </summary>
		internal int		m_iLength = 10;
		internal CustomTickStyle	m_style;

        /// <summary>
        /// Not serialized. OnDeserialized rebuilds it from m_colorUI.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorRD = ColorRD.White;

		/// <summary>
		/// Source colour that SetColor converts with jjkrh.mttis to produce m_colorRD.
		/// </summary>
		private Color				m_colorUI;

		#endregion


		#region Methods

		/// <summary>
		/// Keeps m_colorUI and m_colorRD in step. The colour callback, the constructors and
		/// deserialization all set colour through here.
		/// </summary>
		private void SetColor( Color color )
		{
			m_colorUI = color;
            m_colorRD = jjkrh.mttis( m_colorUI );
		}


		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}


		/// <summary>
		/// Because m_colorRD is NonSerialized, it is recomputed here from m_colorUI once
		/// deserialization finishes.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserialized( System.Runtime.Serialization.StreamingContext context )
		{
			SetColor( m_colorUI );
		}


		/// <summary>
		/// Returns an empty string, not a description of the tick.
		/// </summary>
		public override string ToString()
		{
			return string.Empty;
		}


		/// <summary>
		/// Stores the new style and calls mtvhe(0, null). An unchanged style returns early.
		/// </summary>
		private static void OnStyleChanged( DependencyObject obj, DependencyPropertyChangedEventArgs args )
		{
			CustomAxisTick self = (CustomAxisTick)obj;
			CustomTickStyle e   = (CustomTickStyle)args.NewValue;

			if( self.m_style == e )
				return;

			self.m_style = e;
			self.mtvhe( 0, null );
		}


		/// <summary>
		/// Compares against m_iLength, which both constructors set before pushing LineLength. The
		/// constructors' SetCurrentValue therefore stops here, even though it moves the property
		/// from its default 5 to 10.
		/// </summary>
		internal static void OnLineLengthChanged( DependencyObject obj, DependencyPropertyChangedEventArgs args )
		{
			CustomAxisTick self = (CustomAxisTick)obj;
			int		  e   = (int)args.NewValue;

			if( self.m_iLength == e )
				return;

			self.m_iLength = e;
			self.mtvhe( 0, null );
		}


		internal static void OnVisibleChanged( DependencyObject obj, DependencyPropertyChangedEventArgs args )
		{
			CustomAxisTick self = (CustomAxisTick)obj;
			bool	  e    = (bool)args.NewValue;

			if( self.m_bVisible == e )
				return;

			self.m_bVisible = e;
			self.mtvhe( 0, null );
		}


		/// <summary>
		/// Compares with m_colorUI and updates through SetColor, so the ColorRD copy changes with
		/// it.
		/// </summary>
		internal static void OnColorChanged( DependencyObject obj, DependencyPropertyChangedEventArgs args )
		{
			CustomAxisTick self = (CustomAxisTick)obj;
			Color	  e   = (Color)args.NewValue;
		
			if( self.m_colorUI == e )
				return;
		
			self.SetColor( e );
			self.mtvhe( 0, null );
		}


		/// <summary>
		/// Uses exact double equality, so a different value counts as a change however small the
		/// difference.
		/// </summary>
		internal static void OnAxisValueChanged( DependencyObject obj, DependencyPropertyChangedEventArgs args )
		{
			CustomAxisTick self = (CustomAxisTick)obj;
			double	  e   = (double)args.NewValue;
		
			if( self.m_dValue == e )
				return;
		
			self.m_dValue = e;
			self.mtvhe( 0, null );
		}


		/// <summary>
		/// Strings compare by content. A null label is stored like any other value.
		/// </summary>
		internal static void OnLabelTextChanged( DependencyObject obj, DependencyPropertyChangedEventArgs args )
		{
			CustomAxisTick self = (CustomAxisTick)obj;
			string	  e   = (string)args.NewValue;
		
			if( self.m_strText == e )
				return;
		
			self.m_strText = e;
			self.mtvhe( 0, null );
		}


		/// <summary>
		/// Accepts 0 to 20 inclusive: 20 passes and 21 fails.
		/// </summary>
		private static bool ValidateLineLength( object value )
		{
			int v = (int)value;
			return ( 0 <= v && v <= 20 );		// Limit length 0-20
		}


		/// <summary>
		/// Clamps into the same 0–20 range: -3 becomes 0, 25 becomes 20 and 7 stays 7.
		/// </summary>
		internal static Object CoerceLineLength( DependencyObject obj, Object value )
		{
			CustomAxisTick self = (CustomAxisTick)obj;
			int v = (int)value;
		
			if( v < 0 ) v = 0;
			else if( v > 20 ) v = 20;
		
			return v;
		}

		#endregion


		#region Dependency properties

		/// <summary>
		/// Default 0, matching the value the short constructors pass.
		/// </summary>
		public static readonly DependencyProperty AxisValueProperty =
			DependencyProperty.Register(jjkxj.mudtt(83380), typeof( double ), typeof( CustomAxisTick ),
			new PropertyMetadata( (double)0, OnAxisValueChanged ) );


		public static readonly DependencyProperty LabelTextProperty =
			DependencyProperty.Register(jjkxj.mudtt(83342), typeof( string ), typeof( CustomAxisTick ),
			new PropertyMetadata( jjkxj.mudtt(83352), OnLabelTextChanged ) );
	
		
		/// <summary>
		/// Built by ChartNode.mtucz with default 5 and the change, coerce and validate callbacks.
		/// Both constructors then replace the 5 with m_iLength.
		/// </summary>
		public static readonly DependencyProperty LineLengthProperty =
			ChartNode.mtucz<int, CustomAxisTick>( jjkxj.mudtt(83358), (int)5, OnLineLengthChanged, CoerceLineLength, ValidateLineLength );


		public static readonly DependencyProperty VisibleProperty =
			DependencyProperty.Register(jjkxj.mudtt(83433), typeof( bool ), typeof( CustomAxisTick ),
			new PropertyMetadata( true, OnVisibleChanged ) );


		public static readonly DependencyProperty ColorProperty =
			DependencyProperty.Register(jjkxj.mudtt(83425), typeof( Color ), typeof( CustomAxisTick ),
			new PropertyMetadata( Colors.White, OnColorChanged ) );


		public static readonly DependencyProperty StyleProperty =
			DependencyProperty.Register(jjkxj.mudtt(83431), typeof( CustomTickStyle ), typeof( CustomAxisTick ),
			new PropertyMetadata(CustomTickStyle.TickAndGrid, OnStyleChanged ) );

		#endregion


		#region Properties


		/// <summary>
		/// Gets or sets value at axis. This is a dependency property.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets value at axis. This is a dependency property.")]
		public double AxisValue
		{
			get
			{
				return (double)GetValue( AxisValueProperty );
			}

			set
			{
				// SetValue reaches OnAxisValueChanged only when the effective value actually
				// changes.
				SetValue( AxisValueProperty, value );
			}
		}


		/// <summary>
		/// Gets or sets label text. This is a dependency property.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets label text. This is a dependency property.")]
		public string LabelText
		{
			get
			{
				return (string)GetValue( LabelTextProperty );
			}

			set
			{
				SetValue( LabelTextProperty, value );
			}
		}


		/// <summary>
		/// Gets or sets the line length. This is a dependency property.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets the line length. This is a dependency property.")]
		public int LineLength
		{
			get
			{
				return (int)GetValue( LineLengthProperty );
			}

			set
			{
				SetValue( LineLengthProperty, value );
			}
		}


		/// <summary>
		/// Gets or sets the visibility. This is a dependency property.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets the visibility. This is a dependency property.")]
		public bool Visible
		{
			get
			{
				return (bool)GetValue( VisibleProperty );
			}

			set
			{
				SetValue( VisibleProperty, value );
			}
		}


		/// <summary>
		/// Gets or sets the color. This is a dependency property.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets the color. This is a dependency property.")]
		public Color Color
		{
			get
			{
				return (Color)GetValue( ColorProperty );
			}

			set
			{
				SetValue( ColorProperty, value );
			}
		}


		/// <summary>
		/// Gets or sets the tick style. This is a dependency property.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets the color. This is a dependency property.")]
		public CustomTickStyle Style
		{
			get
			{
				return (CustomTickStyle)GetValue( StyleProperty );
			}

			set
			{
				SetValue( StyleProperty, value );
			}
		}

		#endregion


		#region DependencyObject

		/// <summary>
		/// Freezable requires this override. Copies start from a tick created by the parameterless
		/// constructor.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new CustomAxisTick();
		}

		#endregion
	}


	#endregion


	#region CustomTickCollection

	/// <summary>
	/// Holds CustomAxisTick children and adds nothing to ChildObjectCollection.
	/// </summary>
	public class CustomAxisTickCollection : ChildObjectCollection<CustomAxisTick>
	{
		#region Constructors

		public CustomAxisTickCollection() : base()
		{
		}

		#endregion


		#region Methods
		#endregion
	}


	#endregion
}
