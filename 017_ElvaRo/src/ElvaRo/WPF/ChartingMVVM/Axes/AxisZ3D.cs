/*
 * Defines a 3D Z axis that mirrors its Location and Orientation dependency properties in internal
 * fields. On a real change it calls FreeDrawData followed by mtvhe(0, null). The mirrors start at
 * BottomRight and YZ, the same values the property metadata uses as defaults, so fields and
 * properties agree before any callback has run.
 */
using System;
using System.Windows;

using ElvaRo.WPF.ChartingMVVM.Views.View3D;

namespace ElvaRo.WPF.ChartingMVVM.Axes
{
	#region AxisZ3D

	/// <summary>
	/// 3D Z axis.
	/// </summary>
	[Serializable]
	[System.ComponentModel.Description("3D Z axis.")]
	public class AxisZ3D : Axis3DBase
	{
		#region Dependency properties

		/// <summary>
		/// Registered with default BottomRight. Changes go to OnLocationChanged.
		/// </summary>
		public static readonly DependencyProperty LocationProperty =
			DependencyProperty.Register(jjkxj.mudtt(83293), typeof( AxisZLocation3D ), typeof( AxisZ3D ), 
			new PropertyMetadata( AxisZLocation3D.BottomRight, OnLocationChanged ) );

		/// <summary>
		/// Registered with default YZ. Changes go to OnOrientationChanged.
		/// </summary>
		public static readonly DependencyProperty OrientationProperty =
			DependencyProperty.Register(jjkxj.mudtt(83286), typeof( PlaneZAxis3D ), typeof( AxisZ3D ),
			new PropertyMetadata( PlaneZAxis3D.YZ, OnOrientationChanged ) );

		#endregion

		#region Internals

		/// <summary>
		/// Initialized to the metadata defaults so the early-return comparison in the callbacks
		/// starts from matching values.
		/// </summary>
		internal		AxisZLocation3D	m_location = AxisZLocation3D.BottomRight;
		internal		PlaneZAxis3D	m_orientationPlane = PlaneZAxis3D.YZ;

		#endregion


		#region Constructor

		/// <summary>
		/// Passes no owner and marks the axis as primary. CreateInstanceCore relies on this form.
		/// </summary>
		public AxisZ3D() : base( null, true, AxisDimension3D.Z )
		{}

		/// <summary>
		/// AxisZ3D constructor that defines axis owner and primary definition.
		/// </summary>
		public AxisZ3D( View3DBase owner, bool isPrimary ) : base( owner, isPrimary, AxisDimension3D.Z )
		{}

		#endregion


		#region Methods

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}


		/// <summary>
		/// An equal value returns early. Otherwise m_location is updated before FreeDrawData and
		/// mtvhe(0, null) run, keeping that order.
		/// </summary>
		internal static void OnLocationChanged( DependencyObject obj, DependencyPropertyChangedEventArgs args )
		{
			AxisZ3D		self = (AxisZ3D) obj;
			AxisZLocation3D	e = (AxisZLocation3D) args.NewValue;
		
			if( self.m_location == e )
				return;
		
			self.m_location = e;

			self.FreeDrawData();
			self.mtvhe( 0, null );
		}


		/// <summary>
		/// Same sequence as OnLocationChanged, applied to m_orientationPlane.
		/// </summary>
		internal static void OnOrientationChanged( DependencyObject obj, DependencyPropertyChangedEventArgs args )
		{
			AxisZ3D			self = (AxisZ3D) obj;
			PlaneZAxis3D	e    = (PlaneZAxis3D) args.NewValue;

			if( self.m_orientationPlane == e )
				return;

			self.m_orientationPlane = e;

			self.FreeDrawData();
			self.mtvhe( 0, null );
		}

		#endregion


        #region Properties
        [System.ComponentModel.Description("Gets or sets set location manually. This selection is ignored when AutoLocation is used. This is a dependency property.")]
        public AxisZLocation3D Location
		{
			get
			{
				return (AxisZLocation3D)GetValue( LocationProperty );
			}

			set
			{
				SetValue( LocationProperty, value );
			}
		}

        [System.ComponentModel.Description("Gets or sets orientation plane of the axis bar and ticks. This is a dependency property.")]
        public PlaneZAxis3D Orientation
		{
			get
			{
				return (PlaneZAxis3D) GetValue( OrientationProperty );
			}

			set
			{
				SetValue( OrientationProperty, value );
			}
		}

		#endregion


		#region DependencyObject

		/// <summary>
		/// Freezable requires this override. Copies start from this fresh AxisZ3D.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new AxisZ3D();
		}

		#endregion
	}


	#endregion
}
