/*
 * Holds the zoom and pan settings shared by round views: zoom padding, wheel zooming, the
 * right-to-left zoom action and rectangle zoom about the centre. Only a padding change makes the
 * owning view recompute its margin effects and raises a property change; the other setters just
 * store the value.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System;

namespace ElvaRo.WPF.Charting.Views.ViewRound
{
	[Serializable]
	[TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	[Description("Zoom, pan options for Smith -and Polar views")]
	public class ZoomPanOptionsRound : ZoomPanOptionsBase
	{
		/// <summary>
		/// Default of 30 units on every side; because Thickness is a value type, each instance's
		/// padding field gets its own copy of it.
		/// </summary>
		[NonSerialized]
		private static Thickness s_defaultZoomPadding=new Thickness(30.0);
		internal Thickness m_ppZoomPadding=s_defaultZoomPadding;
		internal bool m_mouseWheelZooming=true;
		internal RightToLeftZoomActionRound m_rightToLeftZoomAction=RightToLeftZoomActionRound.ZoomToLabelsArea;


		public ZoomPanOptionsRound()
		{
		}

		[Description("Constructor.")]
		public ZoomPanOptionsRound(ViewRoundBase owner) : base(owner)
		{
		}

		[Description("Set subnode owners.")]
		internal override bool SetNewParent(IChartNodeInt owner)
		{
			return base.SetNewParent(owner);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		[OnDeserialized]
		private void OnDeserializedMethod(StreamingContext context)
		{
			// Any padding read from the stream is replaced here by the 30-unit default, and the
			// static default is rebuilt as well.
			s_defaultZoomPadding=new Thickness(30.0);
			m_ppZoomPadding=s_defaultZoomPadding;
		}

		[Description("Padding affecting zooming operations. The space left between the zoom area and the margins.")]
		public Thickness ZoomPadding
		{
			get
			{
				return m_ppZoomPadding;
			}
			set
			{
				m_ppZoomPadding=value;
				// Only a ViewBase owner has margins to recompute; any other parent, or none, goes
				// straight to the notification.
				if(m_Parent is ViewBase)
				{
					(m_Parent as ViewBase).UpdateMarginEffects();
				}
				OnPropertyChanged(this,this,0U,null);
			}
		}
		
		[Description("Device wheel zooming is allowed or not.")]
		public bool WheelZooming
		{
			get
			{
				return m_mouseWheelZooming;
			}
			set
			{
				m_mouseWheelZooming=value;
			}
		}

		[Description("Right-to-left zoom action.")]
		public RightToLeftZoomActionRound RightToLeftZoomAction
		{
			get
			{
				return m_rightToLeftZoomAction;
			}
			set
			{
				m_rightToLeftZoomAction=value;
			}
		}
		
		[Description("Zooms around zooming rectangle center point.")]
		public bool RectangleZoomAboutOrigin
		{
			get
			{
				return m_bRectangleZoomAboutOrigin;
			}
			set
			{
				m_bRectangleZoomAboutOrigin=value;
			}
		}
	}
}
