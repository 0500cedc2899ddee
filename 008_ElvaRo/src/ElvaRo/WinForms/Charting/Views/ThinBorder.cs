using ElvaRo.WinForms.Charting.TypeConverters;
using Media = System.Windows.Media;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting.Views
{
	[Serializable]
	[TypeConverter( typeof( GeneralTypeConverter ) )]
	[Description( "Border rendered around graph area." )]
	public class ThinBorder : ChartNode
	{
		// Hooks that the subclasses override; the base does nothing.
		internal virtual bool IsRenderedBehindSeries() { return false; }

		internal System.Drawing.Color m_ColorUI;
		internal int m_iWidth = 1; // LightningChart.TitlesAndBackground DrawMarginBorder reads the width: the margin border is 1 px wide
		


		#region Dependency Properties
		public static readonly DependencyProperty ColorProperty = DependencyProperty.Register( @"Color", typeof( System.Drawing.Color ), typeof( ThinBorder ), 
			new PropertyMetadata( DefaultColors.GraphBorder, new PropertyChangedCallback( OnColorChanged ) ) );

		

		// OnPropertyChanged notifications
		internal static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			System.Drawing.Color NewValue = (System.Drawing.Color)e.NewValue;
			ThinBorder This = (ThinBorder)d;
			// Returns early when the colour is unchanged so that no render colour is rebuilt and
			// no update is requested.
			if ( This.m_ColorUI == NewValue )
				return;

			// Keeps m_ColorUI and the render colour anaba in step; both must change together.
			ChartTools.AssignColorUI( ref This.m_ColorUI, NewValue, ref This.anaba );
            
			This.InvalidateChart( 0, null );
		}

		// Properties
		[Category( "Chart" )]
		[Description( "Gets or sets Color Values View. This is a dependency property." )]
		public System.Drawing.Color Color
		{
			get
			{
				return (System.Drawing.Color)GetValue( ColorProperty );
			}

			set
			{
				SetValue( ColorProperty, value );
			}

		}
		#endregion


		internal virtual bool anglv()
		{
			return false;
		}

		/// <summary>
		/// Reports the cached m_Visible field rather than reading the dependency property.
		/// </summary>
		internal virtual bool anglw()
		{
			return m_Visible;
		}


		#region Dependency Properties
		public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register( @"Visible", typeof( bool ), typeof( ThinBorder ), 
			new PropertyMetadata( true, new PropertyChangedCallback( OnVisibleChanged ) ) );

		/// <summary>
		/// Cached copy of VisibleProperty read by anglw; it is written only by the constructor and
		/// the change callback.
		/// </summary>
		internal bool m_Visible = true;

		// OnPropertyChanged notifications
		internal static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			bool NewValue = (bool)e.NewValue;
			ThinBorder This = (ThinBorder)d;
			// Skips the update when the value already matches the cached field.
			if ( This.m_Visible == NewValue )
				return;

			This.m_Visible = NewValue;
			This.InvalidateChart( 0, null );
		}

		// Properties
		[Category( "Chart" )]
		[Description( "Gets or sets Visible Values View. This is a dependency property." )]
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
		#endregion


		[NonSerialized]
		internal ElvaRo.RenderingDefinitions.ColorRD anaba = ChartExtensions.ColorToRD( DefaultColors.GraphBorder );


		public ThinBorder()
			: this( null, true )
		{
		}

		public ThinBorder( IChartNode Owner, bool Visible = true )
			: base( Owner )
		{
			m_Visible = Visible;
			SetValue( VisibleProperty, Visible );
			ChartTools.AssignColorUI( ref m_ColorUI, DefaultColors.GraphBorder, ref anaba );
		}

		[OnDeserialized]
		void OnDeserialized( StreamingContext context )
		{
			// Rebuilds the non-serialized render colour from the serialized UI colour, since anaba
			// is skipped by serialization and would otherwise keep its field-initializer default.
			anaba = ChartExtensions.ColorToRD( m_ColorUI );
		}

		public override string ToString()
		{
			return tastd.anfys( 84895 );
		}
	}
}
