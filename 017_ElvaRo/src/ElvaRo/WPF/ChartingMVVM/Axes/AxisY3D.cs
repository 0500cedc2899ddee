/*
 * Defines a 3D Y axis whose Location and Orientation dependency properties are mirrored into
 * internal fields, and a collection of AxisY objects that notifies its owning ViewXY after each
 * collection change. When either axis property changes, its static callback compares the new value
 * with the mirror field and stops if they are equal. Otherwise it stores the value, calls
 * FreeDrawData and then calls mtvhe(0, null). The collection handler runs the base handling first
 * and then calls the view's mtybs and mtybu, in that order.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media.Media3D;
using System.ComponentModel;

using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;

namespace ElvaRo.WPF.ChartingMVVM.Axes
{
	#region AxisY3D

	/// <summary>
	/// 3D Y axis.
	/// </summary>
	[Serializable]
	[Description("3D Y axis.")]
	public class AxisY3D : Axis3DBase
	{
		#region Dependency properties

		/// <summary>
		/// Registered with default FrontLeft. Every effective change, whether from the setter, a
		/// binding or a style, arrives in OnLocationChanged.
		/// </summary>
		public static readonly DependencyProperty LocationProperty =
			DependencyProperty.Register(jjkxj.mudtt(83272), typeof( AxisYLocation3D ), typeof( AxisY3D ), 
			new PropertyMetadata( AxisYLocation3D.FrontLeft, OnLocationChanged ) );

		/// <summary>
		/// Registered with default XY. Changes are routed to OnOrientationChanged.
		/// </summary>
		public static readonly DependencyProperty OrientationProperty =
			DependencyProperty.Register(jjkxj.mudtt(83265), typeof( PlaneYAxis3D ), typeof( AxisY3D ),
			new PropertyMetadata( PlaneYAxis3D.XY, OnOrientationChanged ) );

		#endregion

		#region Internals

		/// <summary>
		/// Mirrors of Location and Orientation, written by the change callbacks. They have no
		/// initializer, so until a callback runs they hold the enum's default value.
		/// </summary>
		internal		AxisYLocation3D		m_location;
		internal		PlaneYAxis3D		m_orientationPlane;

		#endregion


		#region Constructor

		/// <summary>
		/// Passes no owner and marks the axis as primary. CreateInstanceCore uses this form.
		/// </summary>
		public AxisY3D() : base( null, true, AxisDimension3D.Y )
		{}

		/// <summary>
		/// AxisY3D constructor that defines axis owner and primary definition.
		/// </summary>
		public AxisY3D( View3DBase owner, bool isPrimary ) : base( owner, isPrimary, AxisDimension3D.Y )
		{}

		#endregion


		#region Methods

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}


		/// <summary>
		/// Casts obj to AxisY3D, so this callback fits only properties registered on this type. An
		/// equal value returns without touching draw data. Otherwise m_location is updated before
		/// FreeDrawData and mtvhe(0, null) run, so anything they read from it is already current.
		/// </summary>
		internal static void OnLocationChanged( DependencyObject obj, DependencyPropertyChangedEventArgs args )
		{
			AxisY3D		self = (AxisY3D) obj;
			AxisYLocation3D	e = (AxisYLocation3D) args.NewValue;
		
			if( self.m_location == e )
				return;
		
			self.m_location = e;

			self.FreeDrawData();
			self.mtvhe( 0, null );
		}


		/// <summary>
		/// Follows the same sequence as OnLocationChanged, applied to the orientation plane.
		/// </summary>
		internal static void OnOrientationChanged( DependencyObject obj, DependencyPropertyChangedEventArgs args )
		{
			AxisY3D			self = (AxisY3D) obj;
			PlaneYAxis3D	e    = (PlaneYAxis3D) args.NewValue;

			if( self.m_orientationPlane == e )
				return;

			self.m_orientationPlane = e;

			self.FreeDrawData();
			self.mtvhe( 0, null );
		}

		#endregion


        #region Properties
        [Description("Gets or sets set location manually. This selection is ignored when AutoLocation is used. This is a dependency property.")]
        public AxisYLocation3D Location
		{
			get
			{
				return (AxisYLocation3D)GetValue( LocationProperty );
			}

			set
			{
				SetValue( LocationProperty, value );
			}
		}

        [Description("Gets or sets orientation plane of the axis bar and ticks. This is a dependency property.")]
        public PlaneYAxis3D Orientation
		{
			get
			{
				return (PlaneYAxis3D) GetValue( OrientationProperty );
			}

			set
			{
				SetValue( OrientationProperty, value );
			}
		}


		#endregion


		#region DependencyObject

		/// <summary>
		/// Freezable requires this override. Clones start from the instance returned here, so it
		/// must be the same concrete type.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new AxisY3D();
		}

		#endregion
	}


	#endregion


	#region AXisYCollection

	/// <summary>
	/// Linear axis collection contains YAxis objects.
	/// </summary>
	public class AxisYCollection  : ChildObjectCollection<AxisY>
	{
		#region Constructors

		public AxisYCollection() : base()
		{
			mtugp = 1024u;
		}


		#endregion


		#region Methods

		/// <summary>
		/// Reads the owner from mtugn.Target as a ViewXY before the base handling, then calls mtybs
		/// and mtybu on it. If the target is not a ViewXY, the as-cast yields null and those calls
		/// throw a NullReferenceException, so the collection must be owned by a ViewXY whenever it
		/// changes.
		/// </summary>
		internal override void muegq( object sender, NotifyCollectionChangedEventArgs args )
		{
			ViewXY viewXY = mtugn.Target as ViewXY;

			base.muegq( sender, args );

			viewXY.mtybs();
			viewXY.mtybu();
		}


		#endregion
	}

	#endregion
}
