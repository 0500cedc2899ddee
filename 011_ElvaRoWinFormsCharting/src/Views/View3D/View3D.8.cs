/*
 * Declares the event delegate types for camera and dimension changes and exposes the view's 3D
 * content and option objects as properties. The annotation, polygon and volume model list setters
 * share one pattern: store the list, register each non-null item with this view, put an empty list
 * in place of null, then call InitDynamicListener. The option object setters pass the value to a
 * matching Set helper before calling InitDynamicListener. FrameBox alone stores its value
 * directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SharpDX;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Drawing;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.Annotations;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
	public partial class View3D : 
		View3DBase
	{
		/// <summary>
		/// Delegate for CameraViewChanged event.
		/// </summary>
		[Description ("Delegate for CameraViewChanged event.")]
		public delegate void CameraViewChangedHandler(Camera3D newCameraViewPoint,  View3D view, LightningChart chart);

		/// <summary>
		/// Delegate for DimensionsChanged event.
		/// </summary>
		[Description ("Delegate for DimensionsChanged event")]
		public delegate void DimensionsChangedHandler(double newWidth, double newHeight, double newDepth, View3D view, LightningChart chart);


		/// <summary>
		/// List of 3D annotations.
		/// </summary>
		[Description("List of 3D annotations.")]
		public List<Annotation3D> Annotations 
		{
			get 
			{ 
				return m_listAnnotations;
			}
			set 
			{ 
				// The list is kept as given, not copied, so later changes by the caller reach the
				// view's list. Items added afterwards do not go through the registration loop
				// below.
				m_listAnnotations = value;
				if(m_listAnnotations != null)
				{
					foreach(Annotation3D annotation in m_listAnnotations)
					{
						// Null entries are skipped but stay in the list, so code that walks
						// Annotations must still expect nulls.
						if(annotation != null)
						{
							annotation.Register(this);
						}
					}
				}
				else
				{
					// A null assignment becomes an empty list, so after any assignment the getter
					// returns a non-null list.
					m_listAnnotations = new List<Annotation3D>();
				}
				// The annotation and polygon setters pass null as the second argument. The other
				// setters in this class pass this.
				InitDynamicListener(this, null, 0, "");
			}
		}

		/// <summary>
		/// List of 3D polygons.
		/// </summary>
		[Description("List of 3D polygons.")]
		public List<Polygon3D> Polygons
		{
			get
			{ 
				return m_listPolygons;
			}
			set 
			{ 
				m_listPolygons = value;
				if(m_listPolygons != null)
				{
					foreach(Polygon3D polygon in m_listPolygons)
					{
						if(polygon != null)
						{
							// Each non-null polygon is registered with this view, the same as
							// annotations. A list holding the same polygon twice registers it
							// twice.
							polygon.Register(this);
						}
					}
				}
				else
				{
					// As with annotations, null is replaced so the getter never returns null after
					// a set.
					m_listPolygons = new List<Polygon3D>();
				}
				InitDynamicListener(this, null, 0, "");
			}
		}

		/// <summary>
		/// Bar view options 3D.
		/// </summary>
		[Category("ChartSeries3D"), Description("Bar view options 3D.")]
		public BarViewOptions3D BarViewOptions
		{
			get{return m_barViewOptions;}
			set
			{
				SetBarViewOptions(value);
				// Among these setters, only BarViewOptions and OrientationArrows call
				// SetViewModified(false) after their Set helper.
				SetViewModified(false);
				InitDynamicListener(this, this, 0, "");
			}
		}

		/// <summary>
		/// Orientation arrows options.
		/// </summary>
		[Description("Orientation arrows options.")]
		public OrientationArrowsOptions3D OrientationArrows
		{
			get{return m_orientationArrowsOptions;}
			set
			{
				SetOrientationArrows(value); 
				SetViewModified(false);
				InitDynamicListener(this, this, 0, "");
			}
		}
		/// <summary>
		/// Legend box for 3D view.
		/// </summary>
		[Category("LegendBox3D"), Description ("Legend box for 3D view.")]
		public LegendBox3D LegendBox
		{
			get{return m_legendBox3D;}
			set
			{
				SetLegendBox(value);
				InitDynamicListener(this, this, 0, "");
			}
		}

		/// <summary>
		/// Zoom, pan and rotation options.
		/// </summary>
		[Description("Zoom, pan and rotation options.")]
		public ZoomPanOptions3D ZoomPanOptions
		{
			get{return m_zoomPanOptions;}
			set
			{
				SetZoomPanOptions(value);
				InitDynamicListener(this, this, 0, "");
			}
		}

		/// <summary>
		/// Framebox that shows the graph area, in extension to walls.
		/// </summary>
		[Description("Framebox that shows the graph area, in extension to walls.")]
		public FrameBox FrameBox
		{
			get{return m_frameBox;}
			set
			{
				// Unlike the other option properties, this stores the reference directly, with no
				// Set helper, no registration and no InitDynamicListener call, and null is kept as
				// is.
				m_frameBox = value;
			}
		}

		/// <summary>
		/// VolumeModel list
		/// </summary>
		[Category("ChartSeries3D"), Description("VolumeModel list")]
		public List<VolumeModel> VolumeModels
		{
			get 
			{
				return m_listVolumeModels;
			}
			set 
			{
				m_listVolumeModels = value;
				if(m_listVolumeModels != null)
				{
					foreach(VolumeModel volumeModel in m_listVolumeModels)
					{
						if(volumeModel != null)
						{
							volumeModel.Register(this);
						}
					}
				}
				else
				{
					m_listVolumeModels = new List<VolumeModel>();
				}
				// This list setter passes this as the second argument, unlike the annotation and
				// polygon setters, which pass null.
				InitDynamicListener(this, this, 0, "");
			}
		}

      
      /// <summary>
      /// Data cursor shows series data value at or near mouse position.
      /// </summary>
      [Category("Chart"), Description("Data cursor shows series data value at or near mouse position.")]
      public DataCursor3D DataCursor
      {
         get { return m_dataCursor; }
         set
         {
            // As in the other option setters, the Set helper runs first and InitDynamicListener
            // follows.
            SetDataCursor(value);
            InitDynamicListener(this, this, 0, "");
         }
      }

	}
}
