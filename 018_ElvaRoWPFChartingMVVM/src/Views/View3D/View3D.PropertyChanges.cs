/*
 * Reacts to changes of the 3D view's dependency properties and keeps the view's own fields, owner
 * links and redraw state in step with them. Each static callback casts the sender to View3D,
 * checks the new value against what the view already holds, and hands it to a matching switch or
 * validate method. For collection properties it detaches the old collection, attaches the new one
 * and passes ownership down to each item. Nearly every accepted change ends with InvalidateChart,
 * and the data cursor is kept in a single field that the set and get methods share.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.RenderingDefinitions;
using System.Linq;
using ElvaRo.WPF.ChartingMVVM.Titles;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	/// <summary>
	/// 3D view.
	/// </summary>		
	public partial class View3D : View3DBase
	{

		/// <summary>
		/// GetType() returns the runtime type, so a subclass reports its own class name rather than
		/// "View3D".
		/// </summary>
		public override string ToString()
		{
			return GetType().Name;
		}
		#region Methods

		/// <summary>
		/// Assigns the field directly; replacing a cursor with disposal of the old one and owner
		/// wiring is handled by m_dataCursorSet.
		/// </summary>
		internal override void CreateDataCursor()
		{
			m_dataCursor = new DataCursor3D(this);
		}

		/// <summary>
		/// Installs a cursor in place of the current one; passing null clears the field.
		/// </summary>
		internal void m_dataCursorSet(DataCursor3D dataCursor)
		{
			// The old cursor is disposed only if it is a different object, so setting the same
			// cursor twice keeps it alive.
			if (m_dataCursor != null && m_dataCursor != dataCursor)
				m_dataCursor.Dispose();
			m_dataCursor = dataCursor;
			// The new cursor's sub-nodes are pointed at this view only after the field is set, and
			// a null cursor skips this step.
			if (m_dataCursor != null)
				m_dataCursor.SetSubNodeOwners(this);
		}

		/// <summary>
		/// Returns the DataCursor3D through its base DataCursor type, or null if none has been set.
		/// </summary>
		internal override DataCursor.DataCursor GetDataCursor()
		{
			return m_dataCursor;
		}

		/// <summary>
		/// Passes the tracking flag on to the cursor if one exists; both callers in this file pass
		/// false after a view-options swap.
		/// </summary>
		private void ViewOptionsChanged(bool trackingEnabled)
		{
			if (m_dataCursor != null)
				m_dataCursor.UpdateTrackingState(trackingEnabled);
		}
		#endregion Methods



		#region Properties

		/// <summary>
		/// Compares against the stored m_XAxisPrimary3D, not e.OldValue, so an axis the view
		/// already holds causes no revalidation or redraw.
		/// </summary>
		static void OnXAxisPrimaryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)d;
			AxisX3D axis = (AxisX3D)e.NewValue;
			if (instance.m_XAxisPrimary3D == axis)
				return;
			// The cast accepts null, so a null axis still reaches ValidateXAxisYPrimary.
			instance.ValidateXAxisYPrimary(axis);
			// The redraw runs only after validation has taken in the new axis.
			instance.InvalidateChart(0u, null);

		}

		/// <summary>
		/// Follows the same pattern as the primary X axis, but checks and validates the secondary
		/// field.
		/// </summary>
		static void OnXAxisSecondary3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)d;
			AxisX3D axis = (AxisX3D)e.NewValue;
			if (instance.m_XAxisSecondary3D == axis)
				return;
			instance.ValidateXAxisYSecondary(axis);
			instance.InvalidateChart(0u, null);
		}

		/// <summary>
		/// Y-axis counterpart of the X-axis callbacks, going through ValidateYAxisYPrimary.
		/// </summary>
		static void OnYAxisPrimary3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)d;
			AxisY3D axis = (AxisY3D)e.NewValue;
			if (instance.m_YAxisPrimary3D == axis)
				return;
			instance.ValidateYAxisYPrimary(axis);
			instance.InvalidateChart(0u, null);

		}

		/// <summary>
		/// Secondary Y axis: same early return on an unchanged field, then validation and redraw.
		/// </summary>
		static void OnYAxisSecondary3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)d;
			AxisY3D axis = (AxisY3D)e.NewValue;
			if (instance.m_YAxisSecondary3D == axis)
				return;
			instance.ValidateYAxisYSecondary(axis);
			instance.InvalidateChart(0u, null);
		}

		/// <summary>
		/// Z axes are not validated here; AxisZ3DHandleSwitched takes the new axis instead.
		/// </summary>
		static void OnZAxisPrimary3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)d;
			AxisZ3D axis = (AxisZ3D)e.NewValue;
			if (instance.m_ZAxisPrimary3D == axis)
				return;
			instance.AxisZ3DHandleSwitched(axis);
			instance.InvalidateChart(0u, null);

		}

		/// <summary>
		/// Secondary Z axis, handled by AxisZ3DSecondaryHandleSwitched.
		/// </summary>
		static void OnZAxisSecondary3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)d;
			AxisZ3D axis = (AxisZ3D)e.NewValue;
			if (instance.m_ZAxisSecondary3D == axis)
				return;
			instance.AxisZ3DSecondaryHandleSwitched(axis);
			instance.InvalidateChart(0u, null);

		}

		/// <summary>
		/// Wall callbacks return early only when the wall is unchanged and not null. For example,
		/// with m_wallLeft null and a new value of null, WallLeftSwitched(null) and InvalidateChart
		/// still run.
		/// </summary>
		static void OnWallOnLeftChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)d;
			WallYZ wall = (WallYZ)e.NewValue;
			if (instance.m_wallLeft == wall && wall != null)
				return;
			instance.WallLeftSwitched(wall);
			instance.InvalidateChart(0u, null);
		}

		/// <summary>
		/// Right YZ wall, with the same null-passes-through guard as the left wall.
		/// </summary>
		static void OnWallOnRightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)d;
			WallYZ wall = (WallYZ)e.NewValue;
			if (instance.m_wallRight == wall && wall != null)
				return;
			instance.WallRightSwitched(wall);
			instance.InvalidateChart(0u, null);

		}

		/// <summary>
		/// Back XY wall, handled by WallBackSwitched.
		/// </summary>
		static void OnWallXYBackChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)d;
			WallXY wall = (WallXY)e.NewValue;
			if (instance.m_wallBack == wall && wall != null)
				return;
			instance.WallBackSwitched(wall);
			instance.InvalidateChart(0u, null);

		}

		/// <summary>
		/// Front XY wall, handled by WallFrontSwitched.
		/// </summary>
		static void OnWallXYFrontChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)d;
			WallXY wall = (WallXY)e.NewValue;
			if (instance.m_wallFront == wall && wall != null)
				return;
			instance.WallFrontSwitched(wall);
			instance.InvalidateChart(0u, null);

		}

		/// <summary>
		/// Top XZ wall, handled by WallTopSwitched.
		/// </summary>
		static void OnWallXZTopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)d;
			WallXZ wall = (WallXZ)e.NewValue;
			if (instance.m_wallTop == wall && wall != null)
				return;
			instance.WallTopSwitched(wall);
			instance.InvalidateChart(0u, null);

		}

		/// <summary>
		/// Bottom XZ wall, handled by WallBottomSwitched.
		/// </summary>
		static void OnWallOnBottomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)d;
			WallXZ wall = (WallXZ)e.NewValue;
			if (instance.m_wallBottom == wall && wall != null)
				return;
			instance.WallBottomSwitched(wall);
			instance.InvalidateChart(0u, null);

		}

		// Only its one caller below uses this, so it has the smallest form: the callback only stores the flag and
		// invalidates, and the clip is applied at render time (LanneRen.View3DRendering :159 hands the view's flag to the shader every
		// frame), so nothing is left for it to do.
		internal void m_clipOutsideRangeModified()
		{
		}

		/// <summary>
		/// Unboxes the new value as bool; the callback has no null case because the property holds
		/// a value type.
		/// </summary>
		static void OnClipDrawingOnAxesRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)d;
			bool clipOutsideRange = (bool)e.NewValue;
			// The field is written only when the flag actually changes, so repeating the same
			// value does not redraw.
			if (instance.m_bClipDrawingOnAxesRange == clipOutsideRange)
				return;
			instance.m_bClipDrawingOnAxesRange = clipOutsideRange;
			instance.m_clipOutsideRangeModified();
			instance.InvalidateChart(0u, null);
		}



		/// <summary>
		/// Unlike the other callbacks, this one calls no InvalidateChart itself and only stores the
		/// box through FrameBoxInternal.
		/// </summary>
		static void OnFrameBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)d;
			FrameBox seriesCollection = (FrameBox)e.NewValue;
			// Reference equality against the stored box; the local name seriesCollection holds a
			// FrameBox.
			if (instance.FrameBoxInternal == seriesCollection)
				return;
			instance.FrameBoxInternal = seriesCollection;
		}

		/// <summary>
		/// Uses 'as' casts, so a value of another type is treated as null and the old collection is
		/// simply detached.
		/// </summary>
		static void s_OnSurfaceMesh3DSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = d as View3D;
			Series3D.SurfaceMeshSeries3DCollection newSeriesCollection = e.NewValue as Series3D.SurfaceMeshSeries3DCollection;
			Series3D.SurfaceMeshSeries3DCollection oldSeriesCollection = e.OldValue as Series3D.SurfaceMeshSeries3DCollection;
			// Old and new are compared by reference; reassigning the same collection does nothing
			// and causes no redraw.
			if (oldSeriesCollection != newSeriesCollection)
			{
				// The view's field points at the new collection before the old one is released.
				instance.m_listSurfaceMeshSeries3D = newSeriesCollection;
				if (oldSeriesCollection != null)
				{
					// Clearing the owner and unhooking the change handler stop the old collection
					// from reaching this view afterwards.
					oldSeriesCollection.Owner.Target = null;

					oldSeriesCollection.UnHookCollectionChangedHandler();

				}
				if (newSeriesCollection != null)
				{
					// The owner is set and the handler hooked before items are walked, so items
					// added later are caught by the handler and existing ones by the loop.
					newSeriesCollection.Owner.Target = instance;

					newSeriesCollection.HookCollectionChangedHandler();

					// Each series already in the collection gets this view as owner of its
					// sub-nodes.
					foreach (SurfaceMeshSeries3D series in newSeriesCollection)
						series.SetSubNodeOwners(instance);
				}
				// The redraw follows the whole swap, so rendering sees the new collection fully
				// wired.
				instance.InvalidateChart(0u, null);
			}
		}

		/// <summary>
		/// Surface grid series use the same detach, attach and redraw sequence as surface mesh
		/// series.
		/// </summary>
		static void s_OnSurfaceGrid3DSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = d as View3D;
			Series3D.SurfaceGridSeries3DCollection newSeriesCollection = e.NewValue as Series3D.SurfaceGridSeries3DCollection;
			Series3D.SurfaceGridSeries3DCollection oldSeriesCollection = e.OldValue as Series3D.SurfaceGridSeries3DCollection;
			if (oldSeriesCollection != newSeriesCollection)
			{
				instance.m_listSurfaceGridSeries3D = newSeriesCollection;
				if (oldSeriesCollection != null)
				{
					oldSeriesCollection.Owner.Target = null;

					oldSeriesCollection.UnHookCollectionChangedHandler();

				}
				if (newSeriesCollection != null)
				{
					newSeriesCollection.Owner.Target = instance;

					newSeriesCollection.HookCollectionChangedHandler();

					foreach (SurfaceGridSeries3D series in newSeriesCollection)
						series.SetSubNodeOwners(instance);
				}
				instance.InvalidateChart(0u, null);
			}
		}

		/// <summary>
		/// Waterfall series follow the same collection swap sequence.
		/// </summary>
		static void s_OnWaterfallSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = d as View3D;
			Series3D.WaterfallSeries3DCollection newSeriesCollection = e.NewValue as Series3D.WaterfallSeries3DCollection;
			Series3D.WaterfallSeries3DCollection oldSeriesCollection = e.OldValue as Series3D.WaterfallSeries3DCollection;
			if (oldSeriesCollection != newSeriesCollection)
			{
				instance.m_listWaterfallSeries3D = newSeriesCollection;
				if (oldSeriesCollection != null)
				{
					oldSeriesCollection.Owner.Target = null;
					oldSeriesCollection.UnHookCollectionChangedHandler();

				}
				if (newSeriesCollection != null)
				{
					newSeriesCollection.Owner.Target = instance;
					newSeriesCollection.HookCollectionChangedHandler();
					foreach (WaterfallSeries3D series in newSeriesCollection)
						series.SetSubNodeOwners(instance);
				}
				instance.InvalidateChart(0u, null);
			}
		}


		/// <summary>
		/// Point-line series follow the swap sequence, but the guard also requires the sender to
		/// cast to View3D.
		/// </summary>
		static void s_OnPointLineSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = d as View3D;
			Series3D.PointLineSeries3DCollection newSeriesCollection = e.NewValue as Series3D.PointLineSeries3DCollection;
			Series3D.PointLineSeries3DCollection oldSeriesCollection = e.OldValue as Series3D.PointLineSeries3DCollection;
			// Both conditions must hold; a sender that is not a View3D leaves everything
			// untouched.
			if (oldSeriesCollection != newSeriesCollection && instance != null)
			{
				instance.m_listPointLineSeries3D = newSeriesCollection;
				if (oldSeriesCollection != null)
				{
					oldSeriesCollection.Owner.Target = null;
					oldSeriesCollection.UnHookCollectionChangedHandler();
				}
				if (newSeriesCollection != null)
				{
					newSeriesCollection.Owner.Target = instance;
					newSeriesCollection.HookCollectionChangedHandler();
					foreach (PointLineSeries3D series in newSeriesCollection)
						series.SetSubNodeOwners(instance);
				}
				instance.InvalidateChart(0u, null);
			}
		}

		/// <summary>
		/// Bar series collection swap; each bar series gets this view as sub-node owner.
		/// </summary>
		static void s_OnBarSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = d as View3D;
			Series3D.BarSeries3DCollection newSeriesCollection = e.NewValue as Series3D.BarSeries3DCollection;
			Series3D.BarSeries3DCollection oldSeriesCollection = e.OldValue as Series3D.BarSeries3DCollection;
			if (oldSeriesCollection != newSeriesCollection)
			{
				instance.m_listBarSeries3D = newSeriesCollection;
				if (oldSeriesCollection != null)
				{
					oldSeriesCollection.Owner.Target = null;
					oldSeriesCollection.UnHookCollectionChangedHandler();

				}
				if (newSeriesCollection != null)
				{
					newSeriesCollection.Owner.Target = instance;
					newSeriesCollection.HookCollectionChangedHandler();
					foreach (BarSeries3D series in newSeriesCollection)
						series.SetSubNodeOwners(instance);
				}
				instance.InvalidateChart(0u, null);
			}
		}

		/// <summary>
		/// Mesh models use the same ownership hand-over, stored in m_listMeshModels.
		/// </summary>
		static void OnMeshModelsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = d as View3D;
			MeshModelCollection newModelCollection = e.NewValue as MeshModelCollection;
			MeshModelCollection oldModelCollection = e.OldValue as MeshModelCollection;
			if (oldModelCollection != newModelCollection)
			{
				instance.m_listMeshModels = newModelCollection;
				if (oldModelCollection != null)
				{
					oldModelCollection.Owner.Target = null;
					oldModelCollection.UnHookCollectionChangedHandler();

				}
				if (newModelCollection != null)
				{
					newModelCollection.Owner.Target = instance;
					newModelCollection.HookCollectionChangedHandler();
					foreach (MeshModel model in newModelCollection)
						model.SetSubNodeOwners(instance);
				}
				instance.InvalidateChart(0u, null);
			}
		}

		/// <summary>
		/// Rectangle collection swap in the same sequence, stored in m_listRectangles.
		/// </summary>
		static void s_OnRectanglesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = d as View3D;
			Rectangle3DCollection newRectangleCollection = e.NewValue as Rectangle3DCollection;
			Rectangle3DCollection oldRectangleCollection = e.OldValue as Rectangle3DCollection;
			if (oldRectangleCollection != newRectangleCollection)
			{
				instance.m_listRectangles = newRectangleCollection;
				if (oldRectangleCollection != null)
				{
					oldRectangleCollection.Owner.Target = null;
					oldRectangleCollection.UnHookCollectionChangedHandler();

				}
				if (newRectangleCollection != null)
				{
					newRectangleCollection.Owner.Target = instance;
					newRectangleCollection.HookCollectionChangedHandler();
					foreach (Rectangle3D rectangle in newRectangleCollection)
						rectangle.SetSubNodeOwners(instance);
				}
				instance.InvalidateChart(0u, null);
			}
		}

		/// <summary>
		/// Annotation collection swap; each Annotation3D is re-owned by this view.
		/// </summary>
		static void OnAnnotationsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = d as View3D;
			Annotation3DCollection newAnnotationCollection = e.NewValue as Annotation3DCollection;
			Annotation3DCollection oldAnnotationCollection = e.OldValue as Annotation3DCollection;
			if (oldAnnotationCollection != newAnnotationCollection)
			{
				instance.m_listAnnotations = newAnnotationCollection;
				if (oldAnnotationCollection != null)
				{
					oldAnnotationCollection.Owner.Target = null;
					oldAnnotationCollection.UnHookCollectionChangedHandler();

				}
				if (newAnnotationCollection != null)
				{
					newAnnotationCollection.Owner.Target = instance;
					newAnnotationCollection.HookCollectionChangedHandler();
					foreach (ElvaRo.WPF.ChartingMVVM.Annotations.Annotation3D annotationThreeD in newAnnotationCollection)
						annotationThreeD.SetSubNodeOwners(instance);
				}
				instance.InvalidateChart(0u, null);
			}
		}

		/// <summary>
		/// Polygon collection swap; the old collection is held in a local named oldParticipants.
		/// </summary>
		static void OnPolygonsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = d as View3D;
			Polygon3DCollection newcollection = e.NewValue as Polygon3DCollection;
			Polygon3DCollection oldParticipants = e.OldValue as Polygon3DCollection;
			if (oldParticipants != newcollection)
			{
				instance.m_listPolygons = newcollection;
				if (oldParticipants != null)
				{
					oldParticipants.Owner.Target = null;
					oldParticipants.UnHookCollectionChangedHandler();

				}
				if (newcollection != null)
				{
					newcollection.Owner.Target = instance;
					newcollection.HookCollectionChangedHandler();
					foreach (Polygon3D polygonThree in newcollection)
						polygonThree.SetSubNodeOwners(instance);
				}
				instance.InvalidateChart(0u, null);
			}
		}

		/// <summary>
		/// Internal rather than private; lights follow the same collection swap as the other
		/// callbacks.
		/// </summary>
		internal static void OnLightsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = d as View3D;
			Light3DCollection newCollection = e.NewValue as Light3DCollection;
			Light3DCollection oldCollection = e.OldValue as Light3DCollection;
			if (oldCollection != newCollection)
			{
				instance.m_listLights = newCollection;
				if (oldCollection != null)
				{
					oldCollection.Owner.Target = null;
					oldCollection.UnHookCollectionChangedHandler();

				}
				if (newCollection != null)
				{
					newCollection.Owner.Target = instance;
					newCollection.HookCollectionChangedHandler();
					foreach (Light3D polygonThree in newCollection)
						polygonThree.SetSubNodeOwners(instance);
				}
				// This flag is set to true after the new lights are attached and before the redraw
				// is queued.
				instance.m_frameBox11UpToDate = true;
				instance.InvalidateChart(0u, null);
			}
		}

		/// <summary>
		/// Guard on the stored m_barViewOptions. A change switches the options, updates cursor
		/// tracking and then redraws, in that order.
		/// </summary>
		static void OnBarViewOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)d;
			BarViewOptions3D displayOptions = (BarViewOptions3D)e.NewValue;
			if (instance.m_barViewOptions == displayOptions)
				return;
			instance.BarViewOptionsSwitched(displayOptions);
			// Tells the data cursor to update its tracking state with false after the options
			// object changes.
			instance.ViewOptionsChanged(false);
			instance.InvalidateChart(0u, null);
		}
		/// <summary>
		/// Orientation arrows follow the same three steps as bar view options.
		/// </summary>
		static void OnOrientationArrowsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)d;
			OrientationArrowsOptions3D displayOptions = (OrientationArrowsOptions3D)e.NewValue;
			if (instance.m_orientationArrowsOptions == displayOptions)
				return;
			instance.OrientationArrowsOptionsSwitched(displayOptions);
			instance.ViewOptionsChanged(false);
			instance.InvalidateChart(0u, null);
		}

		/// <summary>
		/// Like the walls, an incoming null always passes the guard and reaches LegendBoxSwitched.
		/// </summary>
		static void OnLegendBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)d;
			LegendBox3D legendBox = (LegendBox3D)e.NewValue;
			if (instance.m_legendBox3D == legendBox && legendBox != null)
				return;
			instance.LegendBoxSwitched(legendBox);
			instance.InvalidateChart(0u, null);
		}

		/// <summary>
		/// Internal. Zoom/pan options return early only when the same non-null object is set again;
		/// null is always passed on to ZoomPanOptionsSwitched.
		/// </summary>
		internal static void s_OnZoomPanOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)d;
			ZoomPanOptions3D zoomBand = (ZoomPanOptions3D)e.NewValue;
			if (instance.m_zoomPanOptions == zoomBand && zoomBand != null)
				return;
			instance.ZoomPanOptionsSwitched(zoomBand);
			instance.InvalidateChart(0u, null);

		}
		#endregion Properties
	}
}
