/*
 * Abstract base for 2D chart views. It owns the graph background fill, the zoom/pan state and the
 * zoom bitmaps, and works out the margins rectangle. Both constructors set up a default fill and
 * then call the abstract CreateZoomPanOptions. Draw data is released in layers: fill, series, axes
 * and zoom bitmaps, then the base class.
 */
using System;
using System.Windows;
using System.Drawing;
using System.ComponentModel;

using ElvaRo.WPF.Charting.Titles;
using ElvaRo.RenderingDefinitions;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WPF.Charting.Views
{
	/// <summary>
	/// XY graph view. Allows super-fast data visualization in XY graph.
	/// </summary>
	[Serializable]
	[Description("XY graph view. Allows super-fast data visualization in XY graph.")]
	public abstract class View2D : ViewBase
	{
		#region Constructor / Destructor
		public View2D()
		{
			// CreateZoomPanOptions is virtual and called from here, so the derived override runs
			// before the derived constructor body.
			Initialize();
		}

		public View2D(LightningChart owner)
			: base(owner)
		{
			Initialize();
		}
		#endregion

		#region Initialize
		void Initialize()
		{
			InitializeGraphFill();
			CreateZoomPanOptions();
		}
		void InitializeGraphFill()
		{
			// Any existing fill is disposed first, so calling this again does not leave the old
			// brush resources in place.
			if (m_fillGraph != null)
				m_fillGraph.Dispose();

			m_fillGraph = new Fill(this);
			ChartTools.SetColorAndUpdateColorRD(ref m_fillGraph.m_colorUI, DefaultColors.GraphBackground, ref m_fillGraph.m_color);
			ChartTools.SetColorAndUpdateColorRD(ref m_fillGraph.m_colorGradientUI, DefaultColors.GraphBackgroundGradient, ref m_fillGraph.m_colorGradient);
			m_fillGraph.m_enumGradientFillType = GradientFill.Linear;
		}
		#endregion

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_bitmapForm != null)
					m_bitmapForm.Dispose();

				if (m_fillGraph != null)
					m_fillGraph.Dispose();

				FreeZoomDrawData();
			}
			m_bitmapForm = null;
			m_fillGraph = null;
			base.Dispose(disposing);
		}
		#endregion

		#region Other Methods
		internal override void ResetZoomPanState()
		{
			// Only Finishing is reset to None; any other state is left as it is.
			if (ZoomPanStateInternal == ZoomPanState.Finishing)
				ZoomPanStateInternal = ZoomPanState.None;
		}

		/// <summary>Set background fill.</summary>
		protected void SetGraphBackground(Fill value)
		{
			// Assigning the same instance returns early so that the fill is not disposed while
			// still in use. The old fill is disposed, and the new one, which may be null, is
			// re-parented to this view.
			if (value == m_fillGraph)
				return;

			if (m_fillGraph != null)
				m_fillGraph.Dispose();

			m_fillGraph = value;

			if (m_fillGraph != null)
				m_fillGraph.SetNewParent(this);
		}

		/// <summary>
		/// Gets a rectangle defining the area inside margins in DIPs.
		/// </summary>
		[Description("Gets a rectangle defining the area inside margins in DIPs.")]
		public Rect GetMarginsRect(bool useDIP = true)
		{
			Rect marginsRect;
			marginsRect = new Rect();
			// In DIP mode each margin is divided by m_Chart.rbjaj (horizontal) or rbjak (vertical)
			// and truncated. Example: left margin 60 with rbjaj 1.5 gives X = 40. Width and height
			// are clamped at 0.
			if (useDIP)
			{
				if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
				{
					marginsRect.X = (int)(m_iMarginLeft / m_Chart.rbjaj);
					marginsRect.Y = (int)(m_iMarginTop / m_Chart.rbjak);
					marginsRect.Height = Math.Max((int)((m_Chart.rbixc - m_iMarginTop - m_iMarginBottom) / m_Chart.rbjak), 0);
					marginsRect.Width = Math.Max((int)((m_Chart.rbixd - m_iMarginLeft - m_iMarginRight) / m_Chart.rbjaj), 0);
				}
				else
				{
					// Without a valid chart only the position is known. It is scaled by the global
					// DPI factors, and the size stays at 0.
					marginsRect = new Rect((int)(m_iMarginLeft / DpiHelper.DpiXFactor), (int)(m_iMarginTop / DpiHelper.DpiYFactor), 0, 0);
				}
			}
			else
			{
				// Pixel mode uses the margins as they are. Without a valid chart the size stays at
				// 0.
				marginsRect.X = m_iMarginLeft;
				marginsRect.Y = m_iMarginTop;
				if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
				{
					marginsRect.Height = Math.Max(m_Chart.rbixc - m_iMarginTop - m_iMarginBottom, 0);
					marginsRect.Width = Math.Max(m_Chart.rbixd - m_iMarginLeft - m_iMarginRight, 0);
				}
			}
			return marginsRect;
		}

		/// <summary>
		/// Pixel-unit RectangleRD version of GetMarginsRect(false).
		/// </summary>
		internal RectangleRD GetMarginsRectangle()
		{
			RectangleRD rc;
			rc = new RectangleRD();
			rc.X = m_iMarginLeft;
			rc.Y = m_iMarginTop;
			if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
			{
				rc.Height = Math.Max(m_Chart.rbixc - m_iMarginTop - m_iMarginBottom, 0);
				rc.Width = Math.Max(m_Chart.rbixd - m_iMarginLeft - m_iMarginRight, 0);
			}
			return rc;
		}

		#region Internal Methods
		internal override void FreeDrawData()
		{
			// Free brush resource's in graph fill property.
			if (m_fillGraph != null)
				m_fillGraph.FreeDrawData();

			// Series draw data is freed in engine-change mode when the engine is being replaced.
			FreeAllSeriesDrawData(m_freeDrawDataReason == ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged);
			FreeAxesDrawData();
			FreeZoomDrawData();

			base.FreeDrawData();
		}

		protected virtual void FreeZoomDrawData()
		{
			// Each bitmap is disposed and then set to null, so calling this again does no harm.
			ElvaRo.RenderingEngine.DrawData.Dispose(m_zoomBitmapOld);
			m_zoomBitmapOld = null;
			ElvaRo.RenderingEngine.DrawData.Dispose(m_zoomBitmapNew);
			m_zoomBitmapNew = null;
		}

		/// <summary>
		/// Drops the cached bitmap and marks the view as resizing.
		/// </summary>
		internal virtual void BeginResize()
		{
			if (m_bitmapForm != null)
			{
				m_bitmapForm.Dispose();
				m_bitmapForm = null;
			}
			m_bResizing = true;
		}

		internal override bool SetNewParent(IChartNodeInt _owner)
		{
			bool result = base.SetNewParent(_owner);

			if (m_fillGraph != null)
				result |= m_fillGraph.SetNewParent(this);

			return result;
		}
		/// <summary>
		/// Only the bitmap texture of the fill is released; the fill itself stays.
		/// </summary>
		internal virtual void FreeAllBitmapFillTextures()
		{
			if (m_fillGraph != null && m_fillGraph.m_bitmapFill != null)
				m_fillGraph.m_bitmapFill.DisposeTexture();
		}

		internal virtual void InvalidateGraphBitmapFill()
		{
			if ((m_fillGraph != null) && (m_fillGraph.m_bitmapFill != null))
				m_fillGraph.m_bitmapFill.DisposeTexture();
		} 
		#endregion
		#endregion


		#region Public Properties
		/// <summary>
		/// Graph background
		/// </summary>
		[Category("Chart")]
		[Description("Graph background")]
		public Fill GraphBackground
		{
			get
			{
				return m_fillGraph;
			}
			set
			{
				SetGraphBackground(value);
				OnPropertyChanged(this, this, 0u, "");
			}
		}
		#endregion
		#region Inner Classes
		public enum ObjectType
		{
			Axis,
			Series,
			LegendBox,
			Sectors
		} 
		#endregion
		#region Internal Members

		internal Fill m_fillGraph;

		internal enum ZoomPanState
		{
			None,
			Panning,
			ZoomAnimating,
			RectangleZooming,
			WheelZooming,
			RightButtonZooming,
			Finishing,
			Cancelled
		}
		private ZoomPanState m_ZoomPanStateInternal;
		internal ZoomPanState ZoomPanStateInternal
		{
			get
			{
				return m_ZoomPanStateInternal;
			}
			set
			{
				if (m_ZoomPanStateInternal != value)
				{
					// Leaving ZoomAnimating frees the zoom bitmaps, whatever the next state is.
					if (m_ZoomPanStateInternal == ZoomPanState.ZoomAnimating)
						FreeZoomDrawData();
					m_ZoomPanStateInternal = value;
				}
			}
		}
		internal Bitmap m_bitmapForm;
		internal bool m_bResizing;
		internal bool m_bLastRenderGDI;
		[NonSerialized] internal RectangleRD m_rectZoom;
		[NonSerialized] internal RectangleRD m_rectZoomOut;
		[NonSerialized] internal ElvaRo.RenderingEngine.DrawData m_ddZoomRect;
		[NonSerialized] internal ElvaRo.RenderingEngine.DrawData m_ddZoomRectCross;
		[NonSerialized]
		internal RectangleRD m_graphRectangle;
		[NonSerialized]
		internal RectangleRD m_oldGraphRectangle;
		[NonSerialized]
		internal ElvaRo.RenderingEngine.DrawData m_zoomBitmapOld;
		[NonSerialized]
		internal ElvaRo.RenderingEngine.DrawData m_zoomBitmapNew;
		protected abstract void CreateZoomPanOptions();
		#endregion
	}
}
