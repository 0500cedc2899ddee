using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using ElvaRo.WPF.Charting.Series3D;

namespace ElvaRo.WPF.Charting.Views.View3D
{
	/// <summary>	
	/// Zoom, pan and rotation options for View3D
	/// </summary>
	[Serializable]
	[Description("Zoom, pan and rotation options for View3D")]
	public class ZoomPanOptions3DBase : ChartNode
	{
		internal double m_dMultiTouchSensitivity = 1.1;
		internal bool m_bMultiTouchZoomEnabled = true;
		internal bool m_bMultiTouchPanEnabled = true;
		[NonSerialized]
		private static Thickness s_defaultZoomPadding = new Thickness(30);
		/// <summary>
		/// Thickness is a struct, so each instance holds its own copy of the default padding.
		/// </summary>
		internal Thickness m_ppZoomPadding = s_defaultZoomPadding;
		internal DoubleClickAction3D m_leftDoubleClickAction = DoubleClickAction3D.ZoomToDataAndLabelsArea;
		internal double m_dPanSensitivity = 1;
		internal double m_dRotationSensitivity = 1;
		internal double m_dZoomFactor = 1.1;
		internal bool m_bAllowZoom = true;
		[NonSerialized]
		internal View3DBase m_owner;
		/// <summary>
		/// Constructor.
		/// </summary>
		public ZoomPanOptions3DBase() : this(null) { }
		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		public ZoomPanOptions3DBase(View3DBase owner) : base(owner)
		{
			m_owner = owner;
		}
		/// <summary>
		/// Dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			m_owner = null;
			base.Dispose(disposing);
		}
		internal override bool SetNewParent(IChartNodeInt aValue)
		{
			// Keeps m_owner in step with the parent node, set to null when the new owner is not a
			// View3DBase.
			var ret = base.SetNewParent(aValue);
			m_owner = aValue as View3DBase;
			return ret;
		}

		/// <summary>
		/// OnDeserialized handler.
		/// </summary>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext c)
		{
			s_defaultZoomPadding = new Thickness(30);
		}
		/// <summary>
		/// Padding affecting zooming operations.
		/// The space left between the zoom area and the margins.
		/// </summary>
		[Description("Padding affecting zooming operations. The space left between the zoom area and the margins.")]
		public Thickness ZoomPadding
		{
			get
			{
				return m_ppZoomPadding;
			}

			set
			{
				m_ppZoomPadding = value;
				// The performance limit stamp of the parent view is refreshed before the change
				// notification.
				if(m_Parent is ViewBase)
					(m_Parent as ViewBase).UpdateMarginEffects();
				OnPropertyChanged(this, this, 0, null);
			}
		}

		/// <summary>
		/// User interactive device primary button double click action.
		/// </summary>
		[Description("User interactive device primary button double click action.")]
		public DoubleClickAction3D DevicePrimaryButtonDoubleClickAction
		{
			get
			{
				return m_leftDoubleClickAction;
			}

			set
			{
				m_leftDoubleClickAction = value;
			}
		}

		/// <summary>
		/// Pan sensitivity
		/// </summary>
		[Description("Pan sensitivity")]
		public double PanSensitivity
		{
			get
			{
				return m_dPanSensitivity;
			}

			set
			{
				// Negative sensitivity is clamped to 0.
				if(value < 0)
					value = 0;

				m_dPanSensitivity = value;
			}
		}

		/// <summary>
		/// Rotation sensitivity
		/// </summary>
		[Description("Rotation sensitivity")]
		public double RotationSensitivity
		{
			get
			{
				return m_dRotationSensitivity;
			}

			set
			{
				// Negative sensitivity is clamped to 0.
				if(value < 0)
					value = 0;

				m_dRotationSensitivity = value;
			}
		}

		/// <summary>
		/// Zoom factor for zoom in / out by user interactive device wheel.
		/// </summary>
		[Description("Zoom factor for zoom in / out by user interactive device wheel.")]
		public double WheelZoomFactor
		{
			get
			{
				return m_dZoomFactor;
			}

			set
			{
				// Values are kept at or above 0.001 so the factor stays positive.
				if(value < .001)
					value = .001;

				m_dZoomFactor = value;
			}
		}
		/// <summary>
		/// Allow zoom operations with user interactive device wheel.
		/// </summary>
		[Description("Allow zoom operations with user interactive device wheel.")]
		public bool AllowWheelZoom
		{
			get
			{
				return m_bAllowZoom;
			}

			set
			{
				m_bAllowZoom = value;
			}
		}
		/// <summary>
		/// Enable multitouch zooming.
		/// </summary>
		[Description("Enable multitouch zooming.")]
		public bool MultiTouchZoomEnabled
		{
			get
			{
				return this.m_bMultiTouchZoomEnabled;
			}

			set
			{
				this.m_bMultiTouchZoomEnabled = value;
			}
		}
		/// <summary>
		/// Enable multitouch panning.
		/// </summary>
		[Description("Enable multitouch panning.")]
		public bool MultiTouchPanEnabled
		{
			get
			{
				return this.m_bMultiTouchPanEnabled;
			}

			set
			{
				this.m_bMultiTouchPanEnabled = value;
			}
		}
	}
}
