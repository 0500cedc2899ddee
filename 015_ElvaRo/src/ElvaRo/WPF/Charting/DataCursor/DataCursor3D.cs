/*
 * Implements the 3D data cursor. For a pointer position it casts a pick ray into the View3D and
 * gathers the visible, tracking-enabled 3D series, polygons and mesh models. It asks each one for
 * its nearest value and keeps the one with the smallest screen distance, using distance from the
 * camera to settle near ties. The winning node and value go into rbpjl and are read by every later
 * step: UpdateLabelIndicators formats the X, Y and Z labels and builds triangle indicators, rbpjw
 * or the ChangeResultContent event fills result rows, and PrepareLabels builds hair-cross lines
 * through the nested AxisLinePoints cache. The Draw methods only render buffers that
 * FindTrackedPoint already prepared, so it must run first. Each Draw method sits between rbpju,
 * which sets up 3D render state, and rbpjv, which reinitialises the engine for XY drawing.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.DataCursor;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.WPF.Charting.Views.View3D;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;

namespace ElvaRo.WPF.Charting.DataCursor
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
	/// <summary>
	/// DataCursor shows information about the closest data value to the mouse cursor.
	/// </summary>
	[Serializable]
	[Description("DataCursor shows information about the closest data value to the mouse cursor.")]
	public class DataCursor3D : DataCursor
	{
		#region Constructors

		/// <summary>
		/// Chains to the owner constructor with null, so the cursor starts without a parent and a
		/// view is resolved later by SetNewParent or FindTrackedPoint.
		/// </summary>
		public DataCursor3D() : this(null) { }

		/// <summary>
		/// InitializeMembers runs after the base constructor because AxisLinePoints reads this
		/// cursor's m_Parent while it is being constructed.
		/// </summary>
		public DataCursor3D(IChartNode owner) : base(owner)
		{
			this.InitializeMembers();
		}
		#endregion

		#region Initialization

		/// <summary>
		/// Re-parents this cursor and caches the new parent in m_view when it is a View3D. It then
		/// makes this cursor the parent of the result table, the tracking point style and the axis
		/// line cache. The return value ORs together whether any of them reported a change.
		/// </summary>
		internal override bool SetNewParent(IChartNodeInt owner)
		{
			bool changed = base.SetNewParent(owner);

			// When the new parent is not a View3D, m_view keeps whatever value it had before.
			if (m_Parent is View3D) this.m_view = (m_Parent as View3D);
			if (this.m_results != null) changed |= this.m_results.SetNewParent(this);
			if (this.m_trackingPointStyle != null) changed |= this.m_trackingPointStyle.SetNewParent(this);
			// Re-parenting rbpjq makes it read its view again from this cursor's parent; see
			// AxisLinePoints.SetNewParent.
			if (this.rbpjq != null) changed |= this.rbpjq.SetNewParent(this);
			return changed;
		}

		/// <summary>
		/// Creates the per-instance helpers and default styles: a dotted line style for hair-cross
		/// lines and a sphere tracking point with detail level 20.
		/// </summary>
		void InitializeMembers()
		{
			this.rbpjl = new tawed();
			this.m_configure = new Configure3D(this);
			// AxisLinePoints takes this cursor's parent as its view, which is null when no owner
			// was given; SetPoint later falls back to the chart's View3D in that case.
			this.rbpjq = new AxisLinePoints(this);
			this.m_lineStyle = new LineStyle(this) { m_enumPattern = LinePattern.Dot };
			this.m_trackingPointStyle = new PointStyleBasic3D(this);
			this.m_trackingPointStyle.m_shape = PointShape3D.Sphere;
			this.m_trackingPointStyle.m_iDetailLevel = 20;
			// One size value is used for X, Y and Z, so the sphere stays uniform at 2 units on
			// every axis.
			double size = 2d;
			this.m_trackingPointStyle.m_size = new SizeDoubleXYZ(size, size, size);
			this.SetDefaults();
		}

		void SetDefaults()
		{
		} 
		#endregion

		#region Fields

		/// <summary>
		/// Style of the marker drawn at the tracked value. PrepareTrackingPoint reads its shape
		/// data and diffuse UI colour, and DrawTrackingPoint reads its material.
		/// </summary>
		internal PointStyleBasic3D m_trackingPointStyle;
		/// <summary>
		/// Per-axis switches for hair-cross lines, arrows and arrow colours, read by PrepareLabels,
		/// UpdateLabelIndicators, DrawLabels and DrawHaircross.
		/// </summary>
		internal Configure3D m_configure;
		/// <summary>
		/// Width of each triangular axis indicator in world units. The base corners sit half of it
		/// on either side of the tip, for example 1.25 either side for the default 2.5.
		/// </summary>
		internal double m_dAxisIndicatorWidth = 2.5;
		/// <summary>
		/// Length of each triangular indicator: added along Z for the X and Y indicators and along
		/// X for the Z indicator. AxisLinePoints also uses it to pull hair-cross end points inward.
		/// </summary>
		internal double m_dAxisIndicatorLength = 5.0;
		internal LineStyle m_lineStyle;
		/// <summary>
		/// Chooses the sign of the indicator offset. Each axis location negates it in its own way,
		/// so the same flag moves front and back, or left and right, indicators in opposite
		/// directions.
		/// </summary>
		internal bool m_bLabelIndicatorInside = true;

		/// <summary>
		/// Not serialized. Holds the current winner (node in rblck, value in rblcz), the formatted
		/// label texts and sizes, and the indicator vertex arrays and draw data. It is rebuilt
		/// after deserialization and recreated in FindTrackedPoint when null.
		/// </summary>
		[NonSerialized]
		internal tawed rbpjl;
		[NonSerialized]
		View3D m_view;
		[NonSerialized]
		float m_projectionDepth = 0.55f;
		[NonSerialized]
		string m_labelFormatX = "0";
		[NonSerialized]
		string m_labelFormatY = "0";
		[NonSerialized]
		string m_labelFormatZ = "0";
		[NonSerialized]
		internal AxisLinePoints rbpjq;
		[NonSerialized]
		int m_effectParameter1;
		[NonSerialized]
		int m_effectParameter2;
		[NonSerialized]
		int m_effectParameter3;
		#endregion

		#region Events

		/// <summary>
		/// The delegate to use for handlers that receive the FormatText event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the FormatText event.")]
		public delegate void ChangeResultContentEventHandler(object sender, View3DDataCursorResultTableFormatEventArgs e);
		/// <summary>
		/// Backing delegate for ChangeResultContent. rbpke invokes it directly and treats null as
		/// having no subscribers.
		/// </summary>
		[NonSerialized]
		ChangeResultContentEventHandler m_changeResultContent;
		/// <summary>
		/// Change result content.
		/// </summary>
		[Description("Change result content.")]
		public event ChangeResultContentEventHandler ChangeResultContent
		{
			// Lock-free add: combines the handler with the latest delegate and retries until no
			// other thread has replaced the field between the read and the swap.
			add
			{
				ChangeResultContentEventHandler current, previous;
				current = this.m_changeResultContent;
				do
				{
					previous = current;
					// CompareExchange returns the field as it was before the call. If that differs
					// from previous, another thread changed it, and the loop retries with the
					// newer value.
					current = Interlocked.CompareExchange<ChangeResultContentEventHandler>(ref this.m_changeResultContent, previous + value, current);
				} while (current != previous);
			}
			// Same compare-and-swap loop as add. Delegate subtraction leaves the delegate
			// unchanged when value was never added.
			remove
			{
				ChangeResultContentEventHandler current, previous;
				current = this.m_changeResultContent;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange<ChangeResultContentEventHandler>(ref this.m_changeResultContent, previous - value, current);
				} while (current != previous);
			}
		}
		#endregion

		#region Properties

		/// <summary>
		/// Axis value indicator length.
		/// </summary>
		[Description("Axis value indicator length.")]
		public double IndicatorLength
		{
			get { return this.m_dAxisIndicatorLength; }
			set
			{
				// The notification is raised only when SetTargetValueIfDifferentFrom reports that
				// it changed the field.
				if (SetTargetValueIfDifferentFrom(ref this.m_dAxisIndicatorLength, value))
				{
					// Sent with flags 0 and an empty property name. The override below forwards it
					// to the base with this cursor as sender.
					this.OnPropertyChanged(this, this, 0, "");
				}
			}
		}
		/// <summary>
		/// Axis value indicator width.
		/// </summary>
		[Description("Axis value indicator width.")]
		public double IndicatorWidth
		{
			get { return this.m_dAxisIndicatorWidth; }
			set
			{
				if (SetTargetValueIfDifferentFrom(ref this.m_dAxisIndicatorWidth, value))
				{
					this.OnPropertyChanged(this, this, 0, "");
				}
			}
		}

		/// <summary>
		/// Indicates whether label indicators should be rendered inside or outside.
		/// </summary>
		[Description("Indicates whether label indicators should be rendered inside or outside.")]
		public bool LabelIndicatorInside
		{
			get { return this.m_bLabelIndicatorInside; }
			set
			{
				if (SetTargetValueIfDifferentFrom(ref this.m_bLabelIndicatorInside, value))
				{
					this.OnPropertyChanged(this, this, 0, "");
				}
			}
		}

		/// <summary>
		/// When enabled, tracks series by following its line. Applicable to LineSeries.
		/// </summary>
		[Description("When enabled, tracks series by following its line. Applicable to LineSeries.")]
		public bool TrackSeries
		{
			get { return this.m_bTrackSeries; }
			set
			{
				if (SetTargetValueIfDifferentFrom(ref this.m_bTrackSeries, value))
				{
					this.OnPropertyChanged(this, this, 0, "");
				}
			}
		}

		/// <summary>
		/// Pixel tolerance for tracking.
		/// </summary>
		[Description("Pixel tolerance for tracking.")]
		public double TrackSeriesPixelTolerance
		{
			get { return this.m_dPixelToleranceForTracking; }
			set
			{
				if (SetTargetValueIfDifferentFrom(ref this.m_dPixelToleranceForTracking, value))
				{
					this.OnPropertyChanged(this, this, 0, "");
				}
			}
		}

		/// <summary>
		/// Tracking point style.
		/// </summary>
		[Description("Tracking point style.")]
		public PointStyleBasic3D TrackingPointStyle
		{
			get { return this.m_trackingPointStyle; }
			set
			{
				// The replacement style is read on the next PrepareTrackingPoint, which rebuilds
				// the point draw data from it.
				if (SetTargetValueIfDifferentFrom(ref this.m_trackingPointStyle, value))
				{
					this.OnPropertyChanged(this, this, 0, "");
				}
			}
		}

		/// <summary>
		/// Line style.
		/// </summary>
		[Description("Line style.")]
		public LineStyle LineStyle
		{
			get { return this.m_lineStyle; }
			set
			{
				// The notification passes this cursor as e, not the style, so m_drawData is not
				// freed here. PrepareLabels still rebuilds the line data from m_lineStyle on every
				// call, so the new style is used on the next cursor move.
				if (SetTargetValueIfDifferentFrom(ref this.m_lineStyle, value))
				{
					this.OnPropertyChanged(this, this, 0, "");
				}
			}
		}

		[Description("Configuration")]
		public Configure3D Configuration
		{
			get { return this.m_configure; }
			set
			{
				// Assigned without a change check, so every set raises a notification, even when
				// the same object is set again.
				this.m_configure = value;
				this.OnPropertyChanged(this, this, 0, "");
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Tears down rbpjl. With disposing true, its rbgkz method runs first; in both cases the
		/// field becomes null, and FindTrackedPoint creates a fresh one on its next call.
		/// </summary>
		internal override void UpdateVisibility(bool disposing)
		{
			if (disposing && this.rbpjl != null)
			{
				this.rbpjl.rbgkz();
			}
			this.rbpjl = null;
		}

		internal override void FreeDrawData(global::ElvaRo.Common.InternalEnums.FreeDrawDataReason level)
		{
			base.FreeDrawData(level);
			// Only an engine change discards rbpjl, whose indicator draw data was made with the
			// previous engine; every other reason is handled by the base alone.
			if (level == global::ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged)
			{
				this.UpdateVisibility(true);
			}
		}

		/// <summary>
		/// Chooses the indicator colour for the winning node. A series gives its highlight colour
		/// and a polygon its diffuse material colour. A mesh gives its first material's diffuse
		/// colour, or its wireframe colour when it has no materials and wireframe is on. Any other
		/// node, or a mesh with neither, stays white.
		/// </summary>
		internal override ColorRD GetColorIndicatorColor(ChartNode node)
		{
			ColorRD color = ColorRD.White;
			SeriesBase3D series = node as SeriesBase3D;
			if (series != null)
			{
				color = series.GetHighlightColor();
			}
			else
			{
				Polygon3D polygon = node as Polygon3D;
				if (polygon != null)
				{
					color = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(polygon.m_material.m_diffuseColorUI);
				}
				else
				{
					MeshModel mesh = node as MeshModel;
					if (mesh != null)
					{
						if (mesh.m_materials != null && mesh.m_materials.Length != 0)
						{
							color = mesh.m_materials[0].m_diffuseColor;
						}
						else if (mesh.m_bRenderWireframe)
						{
							color = mesh.m_colorWireframe;
						}
					}
				}
			}
			return color;
		}

		internal override ColorRD GetSeriesTitleColor(ChartNode node)
		{
			ColorRD color = ColorRD.Black;
			SeriesBase3D series = node as SeriesBase3D;
			if (series != null)
			{
				color = series.GetDefaultColor();
			}
			else
			{
				// Tested after SeriesBase3D, so a BarSeries3D that also derives from SeriesBase3D
				// is already handled by the first branch.
				BarSeries3D barSeries = node as BarSeries3D;
				if (barSeries != null)
				{
					color = barSeries.GetDefaultColor();
				}
				else
				{
					// Polygons, meshes and any other nodes use the base class title colour.
					color = base.GetSeriesTitleColor(node);
				}
			}
			return color;
		}

		/// <summary>
		/// This draws the tracking point at the winning value, projected through the axes of the
		/// winning node. The data buffer is m_trackingPointDrawData.
		/// </summary>
		internal override void PrepareTrackingPoint(IRenderingEngine engine, PointFloat point)
		{
			// If the tracking point is not shown, don't render anything.
			if (!this.m_bShowTrackingPoint) return;

			AxisX3D axisX;
			AxisY3D axisY;
			AxisZ3D axisZ;
			// The winning node's axes turn the stored value rblcz into world coordinates; the
			// point argument plays no part in placement.
			this.GetAxes(this.rbpjl.rblck, out axisX, out axisY, out axisZ);

			SharpDX.Vector3 position = this.m_view.Point3DToCoordW(axisX, axisY, axisZ, this.rbpjl.rblcz);

			// Shape data comes from the style, but color1 is replaced by the material's diffuse UI
			// colour as ARGB, so the marker and its material colour agree.
			PointShapeData rendParams = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(this.m_trackingPointStyle);
			rendParams.color1 = ConversionExtensions.ToArgb(this.m_trackingPointStyle.m_material.m_diffuseColorUI);
			// One vertex at the world position, with its colour and a unit scale vector. The
			// buffer is updated in place through the ref parameter and drawn later by
			// DrawTrackingPoint.
			engine.MakePointDrawData3D(
			  ref this.m_trackingPointDrawData,
			  new SharpDX.Vector3[] { position },
			  new int[] { rendParams.color1 },
			  null,
			  new SharpDX.Vector3[] { new SharpDX.Vector3(1f, 1f, 1f) },
			  rendParams,
			  false);
		}

		/// <summary>
		/// Prepares the engine to draw cursor geometry in the view's 3D space: margins, depth test
		/// and writes, viewport and clip set to the graph area, camera scaling and projection, and
		/// no culling. With useObjectsColor true it installs the view's lights and turns on
		/// lighting and specular; with false, geometry is drawn unlit. DrawTrackingPoint passes
		/// true, while DrawLabels and DrawHaircross pass false.
		/// </summary>
		internal void rbpju(IRenderingEngine engine, bool useObjectsColor)
		{
			// Set margins.
			engine.SetMargins(this.m_view.m_iMarginLeft, this.m_view.m_iMarginTop, this.m_view.m_iMarginRight, this.m_view.m_iMarginBottom);

			engine.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);
			engine.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZWriteEnable, true);

			// Set viewport - default to window's client area basically.
			RectangleRD viewport = this.m_view.graphArea;
			engine.SetViewPort(viewport);
			engine.SetClipRect(viewport);

			// Camera scaling is recalculated before PrepareFor3D and the matrix upload, so the
			// projection set below reflects the current graph area.
			this.m_view.CalcCameraProjectionScaling();

			engine.PrepareFor3D(this.m_view.m_bUseFlatShading);

			// Set view transform
			engine.SetViewAndProjectionMatrix(this.m_view.m_camera.rbmls);
			engine.EnableAntiAlias(true);

			// Set normals mode to default state.
			engine.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, Cull.None);

			if (useObjectsColor)
			{
				global::ElvaRo.WPF.BindableCharting.RDLight3DList lights = LightningChart.CreateLightList(this.m_view);
				engine.SetLighting(lights, this.m_view.m_camera.cameraLocation);
			}
			// The chart's direct-light-only flag is set to the opposite of useObjectsColor. rbpjv
			// does not reset it, so the flag stays set after this pass.
			this.m_Chart.SetUseDirectLightOnly(!useObjectsColor);

			engine.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, useObjectsColor);
			engine.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.Ambient, ColorRD.Black.Color);
			engine.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.Lighting, useObjectsColor);
		}

		/// <summary>
		/// Ends a cursor pass. Every Draw method here calls it last, so the engine is reinitialised
		/// for XY drawing after the 3D state set by rbpju.
		/// </summary>
		internal void rbpjv(IRenderingEngine engine)
		{
			engine.InitializeXYDraw();
		}

		/// <summary>
		/// Adds X, Y and Z result rows for a node under a display name, using the label texts
		/// rblcl, rblcm and rblda that UpdateLabelIndicators formatted. A series uses its
		/// description text. A polygon uses its Tag, then its ToString, then "Polygon n". A mesh
		/// uses its model file name without extension, then its Tag, then "Mesh n". Any other node
		/// type leaves the name null.
		/// </summary>
		internal void rbpjw(ChartNode dataCursorContainer)
		{
			if (dataCursorContainer == null) return;

			SeriesBase3D series = dataCursorContainer as SeriesBase3D;
			string name = null;
			if (series != null)
			{
				name = series.GetDescriptionText();
			}
			else if (dataCursorContainer is Polygon3D)
			{
				Polygon3D polygon = dataCursorContainer as Polygon3D;
				if (null != polygon.Tag)
				{
					name = polygon.Tag.ToString();
				}

				if (string.IsNullOrEmpty(name))
				{
					name = polygon.ToString();
					if (string.IsNullOrEmpty(name))
					{
						// IndexOf gives -1 when the polygon is not in the view's list, which
						// yields "Polygon -1".
						name = $"Polygon {this.m_view.m_listPolygons.IndexOf(polygon)}";
					}
				}
			}
			else if (dataCursorContainer is MeshModel)
			{
				MeshModel mesh = dataCursorContainer as MeshModel;
				// GetFileNameWithoutExtension returns null for a null path and an empty string for
				// an empty one; both fall through to the Tag.
				name = System.IO.Path.GetFileNameWithoutExtension(mesh.m_strModelFileName);
				if (string.IsNullOrEmpty(name))
				{
					if (null != mesh.Tag)
					{
						name = mesh.Tag.ToString();
					}

					if (string.IsNullOrEmpty(name))
					{
						name = $"Mesh {this.m_view.m_listMeshModels.IndexOf(mesh)}";
					}
				}
			}
			// One list is cleared and refilled for each axis, so each AddResult call is given
			// exactly one value.
			List<string> values = new List<string>();
			values.Add(this.rbpjl.rblcl);
			this.AddResult(dataCursorContainer, name, "XAxisValue", values);

			values.Clear();
			values.Add(this.rbpjl.rblcm);
			this.AddResult(dataCursorContainer, name, "YAxisValue", values);

			values.Clear();
			values.Add(this.rbpjl.rblda);
			this.AddResult(dataCursorContainer, name, "ZAxisValue", values);
		}

		/// <summary>
		/// Stores the values used when SetEffectParameters has to load the basic effect; they have
		/// no effect once an effect is loaded.
		/// </summary>
		internal void rbpjx(int value1, int value2, int value3)
		{
			this.m_effectParameter1 = value1; 
			this.m_effectParameter2 = value2; 
			this.m_effectParameter3 = value3;
		}
		/// <summary>
		/// Loads the basic effect with the stored parameters if none is loaded. If an effect is
		/// then loaded, it selects the ObjectColor technique, sets camera, volume and viewport
		/// values with lighting and flat shading off, commits them and sets up the view's shader
		/// lights. If loading failed, nothing is set.
		/// </summary>
		private void SetEffectParameters(IRenderingEngine engine, ColorRD color)
		{
			if (!engine.CurrentEffectLoaded())
			{
				engine.CurrentEffectSet(engine.LoadEffect(EffectFlags.BasicEffect, new int[] { this.m_effectParameter1, this.m_effectParameter2, this.m_effectParameter3, 0 }));
			}

			if (engine.CurrentEffectLoaded())
			{
				engine.CurrentEffectSetTechnique("ObjectColor");
				engine.CurrentEffectSetValue("View", this.m_view.m_camera.rbmls);
				engine.CurrentEffectSetValue("World", this.m_view.m_camera.cameraLocation);
				engine.CurrentEffectSetValue("UseFlatShading", 0);
				engine.CurrentEffectSetValue("LightingOn", 0);
				engine.CurrentEffectSetValue("AmbientObjectColor", ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(color));
				// The volume minimum is minus half of each view dimension, with width feeding X,
				// height feeding Z and depth feeding Y; for example a width of 100 gives
				// VolumeMinX -50.
				engine.CurrentEffectSetValue("VolumeMinX", (float)(-m_view.m_dimensions.m_dWidth / 2));
				engine.CurrentEffectSetValue("VolumeMinZ", (float)(-m_view.m_dimensions.m_dHeight / 2));
				engine.CurrentEffectSetValue("VolumeMinY", (float)(-m_view.m_dimensions.m_dDepth / 2));
				engine.CurrentEffectSetValue("useFaceColors", m_Chart.rbjdq ? 0x01 : 0x00);
				// Passed as reciprocals of the chart's rbixd and rbixc; a value of 800 becomes
				// 0.00125.
				engine.CurrentEffectSetValue("viewportDim", new SharpDX.Vector2((1f / m_Chart.rbixd), (1f / m_Chart.rbixc)));

				engine.CurrentEffectSetValue("epsilon", new SharpDX.Mathematics.Interop.RawColor4(0f, 0f, 0f, 0f));

				engine.CurrentEffectCommitChanges();
				this.m_Chart.SetupShaderLights(this.m_view);
			}
		}

		/// <summary>
		/// Draws the buffer built by PrepareTrackingPoint with lighting on. When GetDirectX returns
		/// 9, the draw is wrapped in one effect pass whose object colour is the material's specular
		/// colour; otherwise only the engine state and SetMaterial apply.
		/// </summary>
		internal override void DrawTrackingPoint(IRenderingEngine engine)
		{
			// Set up rendering params.
			this.rbpju(engine, true);

			RenderingEngineBase.Material material = this.m_trackingPointStyle.m_material.m_material;

			bool isShader = engine.GetDirectX() == 9;
			if (isShader)
			{
				this.SetEffectParameters(engine, material.m_specularColor);
				engine.CurrentEffectBegin();
				engine.CurrentEffectBeginPass(0);
			}

			// SetMaterial runs on both paths; on the effect path it runs inside the open pass.
			engine.SetMaterial(material);
			engine.DrawWithDrawData(this.m_trackingPointDrawData);

			// EndPass and End depend on the same isShader flag as Begin, so they always pair with
			// it.
			if (isShader)
			{
				engine.CurrentEffectEndPass();
				engine.CurrentEffectEnd();
			}

			// Revert params to normal.
			this.rbpjv(engine);
		}

		/// <summary>
		/// Finds the value nearest the screen point among all tracking-enabled, visible 3D series,
		/// polygons and meshes, and stores the winner in rbpjl. It rebuilds labels, result rows and
		/// the needed draw data, then returns the winner's screen point, or NaN when nothing
		/// matched.
		/// </summary>
		internal override PointFloat FindTrackedPoint(IRenderingEngine engine, PointFloat point, bool isAutoTracking)
		{
			// rbpjl may have been set to null by UpdateVisibility, so it is recreated before any
			// winner is stored.
			if (null == this.rbpjl)
			{
				this.rbpjl = new tawed();
			}
			if (null == m_view)
			{
				m_view = m_Chart.View3D;
			}
			// The pick ray and moved-pointer args are passed to HitTestSeries before the search.
			// The nearest-value search below then queries each trackable directly.
			SharpDX.Ray ray = m_view.CreatePickRay(new SharpDX.Vector2(point.X, point.Y));

			var args = new UserInteractiveDeviceEventArgs(
				 UserInteractiveDeviceButton.None, UserInteractiveDeviceButtonState.Pressed,
				 new CoordXY(point.X, point.Y), 0, UserInteractiveDeviceEventType.Moved);
			System.Collections.Generic.List<SeriesBase3D> series = m_view.GetAll3DSeries();
			List<ElvaRo.WPF.Charting.Views.View3D.UserInteractiveObjectHitInfo3D> hits = new List<ElvaRo.WPF.Charting.Views.View3D.UserInteractiveObjectHitInfo3D>();
			m_view.HitTestSeries(series, hits, (int)point.X, (int)point.Y, ray, args);
			List<IDataCursor<PointDouble3D>> trackables = new List<IDataCursor<PointDouble3D>>();

			foreach (SeriesBase3D sb in series)
			{
				// Each series is its own IDataCursor, so the null check only skips null entries in
				// the list.
				IDataCursor<PointDouble3D> cursor = sb;
				if (cursor == null)
					continue;
				if (sb.m_bEnableCursorTracking == true && sb.m_bVisible)
					trackables.Add(cursor);
			}
			foreach (Polygon3D polygon in m_view.m_listPolygons)
			{
				if (polygon == null)
					continue;
				if (polygon.m_bEnableCursorTracking == true && polygon.m_bVisible)
					trackables.Add(polygon);
			}
			foreach (MeshModel mesh in m_view.m_listMeshModels)
			{
				if (mesh == null)
					continue;
				if (mesh.m_bEnableCursorTracking == true && mesh.m_bVisible)
					trackables.Add(mesh);
			}

			// Search state: the smallest screen distance so far, its screen point and value, and
			// the winner's squared distance from the camera. MaxValue in bestDistanceFromCamera
			// means no winner yet.
			float currentMinDistance = float.MaxValue;
			PointFloat bestMatch = PointFloat.NaN;
			this.rbpjl.rblck = null;
			PointDouble3D closest = PointDouble3D.NaN;
			// Trackables whose distance and value exactly equal the winner's; they receive result
			// rows too.
			List<IDataCursor<PointDouble3D>> equals = new List<IDataCursor<PointDouble3D>>(10);

			float bestDistanceFromCamera = float.MaxValue;
			SharpDX.Vector3 cameraPosition = m_view.m_camera.cameraLocation;
			foreach (IDataCursor<PointDouble3D> trackable in trackables)
			{
				// rbrkj returns the trackable's nearest value, with its screen point in v1 and its
				// distance in the last out parameter. A NaN Y means there is no value, and the
				// trackable is skipped.
				PointDouble3D v = trackable.rbrkj(point.ToChartType(), this, out ElvaRo.WPF.Charting.PointFloat v1, out float distance);
				if (double.IsNaN(v.Y))
					continue;

				// A candidate farther on screen than the current best is dropped; ties and closer
				// candidates go on.
				if (distance > currentMinDistance)
					continue;

				// An exact tie in both distance and value is kept as an equal and does not replace
				// the winner.
				if (distance == currentMinDistance && v.X == closest.X && v.Y == closest.Y && v.Z == closest.Z)
				{
					equals.Add(trackable);
					continue;
				}

				AxisX3D axisX;
				AxisY3D axisY;
				AxisZ3D axisZ;

				this.GetAxes(trackable as ChartNode, out axisX, out axisY, out axisZ);
				SharpDX.Vector3 position = this.m_view.Point3DToCoordW(axisX, axisY, axisZ, v);
				// A candidate wins outright when there is no winner yet or it is more than 10
				// closer on screen. For example, with best 25, a candidate at 12 gives 13 > 10 and
				// wins; a candidate at 18 gives 7, so camera distance decides.
				if (bestDistanceFromCamera == float.MaxValue || 10f < currentMinDistance - distance)
				{
					// Normal situation.
					bestMatch = v1.ToRenderingType();
					currentMinDistance = distance;
					closest = v;
					this.rbpjl.rblck = trackable as ChartNode;
					this.rbpjl.rblcz = closest;

					// The winner's squared camera distance is stored for later near-tie
					// comparisons.
					bestDistanceFromCamera = MathRoutines.DistanceOfPointsSquared(position, cameraPosition);
				}
				else
				{
					// Try to select the closest one.
					float distanceFromCamera = MathRoutines.DistanceOfPointsSquared(position, cameraPosition);
					// Within the 10-unit band, the candidate whose value lies nearer the camera
					// wins, and a farther one is ignored. Squared distances compare the same way
					// as true distances, so no square root is needed. A new winner also clears
					// equals, which belonged to the old value.
					if (distanceFromCamera < bestDistanceFromCamera)
					{
						// This series is closer.
						equals.Clear();
						bestMatch = v1.ToRenderingType();
						currentMinDistance = distance;
						closest = v;
						this.rbpjl.rblck = trackable as ChartNode;
						this.rbpjl.rblcz = closest;
						bestDistanceFromCamera = distanceFromCamera;
					}
				}
			}

			// Display value indicator labels.

			this.UpdateLabelIndicators(engine, bestMatch, closest, this.rbpjl.rblck);

			// Results are rebuilt on each move: cleared here, then filled for the winner and for
			// each equal.
			this.ClearCustomResults();

			if (this.rbpjl.rblck != null)
			{
				// rbpke lets ChangeResultContent subscribers supply the row text; the default X, Y
				// and Z rows are added only when it returns false.
				bool handled = this.rbpke(this.rbpjl.rblck, closest.ToRenderingType());

				if (!handled)
				{
					rbpjw(this.rbpjl.rblck);
				}
			}

			// Only equals that are SeriesBase3D get result rows; polygons and meshes in the list
			// are passed over.
			foreach (IDataCursor<PointDouble3D> equal in equals)
			{
				SeriesBase3D series3D = equal as SeriesBase3D;
				if (series3D != null && !this.rbpke(series3D, closest.ToRenderingType()))
				{
					rbpjw(series3D);
				}
			}

			// Draw haircross lines and label indicators.
			if (!float.IsNaN(bestMatch.X))
			{
				// These buffers are prepared only when the winner's screen X is a number. When
				// nothing matched, the hair-cross, tracking point and table buffers keep their
				// earlier contents.
				if (this.m_bShowHaircross)
					this.PrepareLabels(engine, bestMatch);
				if (this.m_bShowTrackingPoint)
					this.PrepareTrackingPoint(engine, bestMatch);
				this.PrepareResultTable(engine, bestMatch);
			}

			return bestMatch;
		}

		#region AxesTriad / AxisIndicators

		/// <summary>
		/// Builds the hair-cross line list. For each visible axis line it adds two segments, cursor
		/// to an axis-bound point and then on to the box edge where that axis sits, named by
		/// AxisLinePoints indices. The indices are turned into world points and stored in one
		/// hairline draw data.
		/// </summary>
		internal override void PrepareLabels(IRenderingEngine engine, PointFloat point)
		{
			// If haircross is not shown, don't render anything.
			if (!this.m_bShowHaircross && !this.m_configure.m_bXAxisLineVisible && !this.m_configure.m_bYAxisLineVisible && !this.m_configure.m_bZAxisLineVisible)
				return;
			// Reset clears the cached flags, so every point is recomputed for the new value and
			// current indicator length.
			PointDouble3D cursorValue = this.rbpjl.rblcz;
			// Re-parenting refreshes the cache's view from this cursor before any point is
			// computed.
			this.rbpjq.SetNewParent(this);
			this.rbpjq.Reset(cursorValue, length: this.m_dAxisIndicatorLength, width: this.m_dAxisIndicatorWidth);

			AxisX3D axisX;
			AxisY3D axisY;
			AxisZ3D axisZ;
			this.GetAxes(this.rbpjl.rblck, out axisX, out axisY, out axisZ);

			// Three axes times four indices gives a capacity of 12. Indices are read in pairs,
			// each pair being one line segment.
			List<int> indices = new List<int>(12);
			List<int> arrowModes = new List<int>(12);
			{
				if (m_configure.m_bXAxisLineVisible)
				{
					int arrowMode = m_configure.m_bXAxisArrowVisible ? 1 : 0;

					// Example, X at BottomFront: cursor (0) to IndexMinY (2) at minimum Y, then
					// from there to IndexMinYMinZ (10) at minimum Y and minimum Z.
					switch (axisX.m_location)
					{
						default:
						case AxisXLocation3D.BottomFront:
							indices.Add(0); indices.Add(2);
							indices.Add(2); indices.Add(10);
							break;
						case AxisXLocation3D.BottomBack:
							indices.Add(0); indices.Add(2);
							indices.Add(2); indices.Add(14);
							break;
						case AxisXLocation3D.TopBack:
							indices.Add(0); indices.Add(1);
							indices.Add(1); indices.Add(13);
							break;
						case AxisXLocation3D.TopFront:
							indices.Add(0); indices.Add(1);
							indices.Add(1); indices.Add(9);
							break;
					}

					// One arrow mode is added per index pushed, which keeps arrowModes aligned
					// with indices position by position.
					for (int i = 0; i < 4; i++)
					{
						arrowModes.Add(arrowMode);
					}
				}

				if (m_configure.m_bYAxisLineVisible)
				{
					int arrowMode = m_configure.m_bYAxisArrowVisible ? 1 : 0;

					switch (axisY.m_location)
					{
						default:
						case AxisYLocation3D.FrontLeft:
							indices.Add(0); indices.Add(5);
							indices.Add(5); indices.Add(7);
							break;
						case AxisYLocation3D.FrontRight:
							indices.Add(0); indices.Add(6);
							indices.Add(6); indices.Add(8);
							break;
						case AxisYLocation3D.BackLeft:
							indices.Add(0); indices.Add(5);
							indices.Add(5); indices.Add(11);
							break;
						case AxisYLocation3D.BackRight:
							indices.Add(0); indices.Add(6);
							indices.Add(6); indices.Add(12);
							break;
					}

					for (int i = 0; i < 4; i++)
					{
						arrowModes.Add(arrowMode);
					}
				}

				if (m_configure.m_bZAxisLineVisible)
				{
					int arrowMode = m_configure.m_bZAxisArrowVisible ? 1 : 0;

					switch (axisZ.m_location)
					{
						default:
						case AxisZLocation3D.BottomRight:
							indices.Add(0); indices.Add(2);
							indices.Add(2); indices.Add(18);
							break;
						case AxisZLocation3D.BottomLeft:
							indices.Add(0); indices.Add(2);
							indices.Add(2); indices.Add(17);
							break;
						case AxisZLocation3D.TopRight:
							indices.Add(0); indices.Add(1);
							indices.Add(1); indices.Add(16);
							break;
						case AxisZLocation3D.TopLeft:
							indices.Add(0); indices.Add(1);
							indices.Add(1); indices.Add(15);
							break;
					}

					for (int i = 0; i < 4; i++)
					{
						arrowModes.Add(arrowMode);
					}
				}
				SharpDX.Vector3[] points = new SharpDX.Vector3[indices.Count];

				// Calculate fills a point only the first time its index appears since Reset, so a
				// shared index such as 0 or 2 keeps the arrow mode of its first use.
				for (int i = 0; i < indices.Count; i++)
				{
					this.rbpjq.Calculate(indices[i], arrowModes[i]);
					points[i] = this.rbpjq.GetPoint(indices[i]);
				}

				// The points form a line list drawn as hairlines with the line style's width,
				// pattern, scale, antialiasing and cached colour, mitered. The result goes into
				// m_drawData, which DrawHaircross draws.
				engine.UpdateLineDrawData3D(ref this.m_drawData, points, true, (float)m_lineStyle.m_dWidth, ElvaRo.RenderingDefinitions.LineOptimization.Hairline, (ElvaRo.RenderingDefinitions.LinePattern)m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing, (ColorRD)m_lineStyle.m_iColorCached, ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
			}
	}

		/// <summary>
		/// Builds one triangle marking the cursor's X on the X axis edge chosen by the axis
		/// location. The tip is at the cursor X, and the two base corners are offset by half the
		/// width along X and by the indicator length along Z. For a reversed axis, min and max are
		/// swapped before use.
		/// </summary>
		private void UpdateXAxisIndicator(IRenderingEngine engine, PointDouble3D cursorValue, ChartNode node, ColorRD color)
		{
			AxisX3D axisX;
			AxisY3D axisY;
			AxisZ3D axisZ;
			this.GetAxes(node, out axisX, out axisY, out axisZ);

			// The three-vertex array is allocated once and reused on later moves.
			if (this.rbpjl.rblcv == null)
				this.rbpjl.rblcv = new ElvaRo.RenderingDefinitions.PointFloat3D[3];

			double min = axisY.m_bReversed ? axisY.m_dMaximum : axisY.m_dMinimum;
			double max = axisY.m_bReversed ? axisY.m_dMinimum : axisY.m_dMaximum;

			double min2 = axisZ.m_bReversed ? axisZ.m_dMaximum : axisZ.m_dMinimum;
			double max2 = axisZ.m_bReversed ? axisZ.m_dMinimum : axisZ.m_dMaximum;

			switch (axisX.m_location)
			{
				case AxisXLocation3D.BottomFront:
					{
						SharpDX.Vector3 position = this.m_view.Point3DToCoordW(axisX, axisY, axisZ, cursorValue.X, min, min2);
						this.rbpjl.rblcv[0] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));

						// With length 5 and inside on, Z moves +5 at front locations and -5 at
						// back ones; outside flips both. Every vertex is pulled toward the camera
						// by m_projectionDepth.
						float indicatorMovement = (float)(m_bLabelIndicatorInside ? m_dAxisIndicatorLength : -m_dAxisIndicatorLength);
						position.X += (float)(m_dAxisIndicatorWidth / 2.0);
						position.Z += indicatorMovement;
						this.rbpjl.rblcv[1] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));
						// Subtracting the full width moves X from +half to -half, which gives the
						// second base corner.
						position.X -= (float)m_dAxisIndicatorWidth;
						this.rbpjl.rblcv[2] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));
					}
					break;
				case AxisXLocation3D.TopFront:
					{
						SharpDX.Vector3 position = this.m_view.Point3DToCoordW(axisX, axisY, axisZ, cursorValue.X, max, min2);
						this.rbpjl.rblcv[0] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));

						float indicatorMovement = (float)(m_bLabelIndicatorInside ? m_dAxisIndicatorLength : -m_dAxisIndicatorLength);
						position.X += (float)(m_dAxisIndicatorWidth / 2.0);
						position.Z += indicatorMovement;
						this.rbpjl.rblcv[1] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));
						position.X -= (float)m_dAxisIndicatorWidth;
						this.rbpjl.rblcv[2] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));
					}
					break;
				case AxisXLocation3D.BottomBack:
					{
						SharpDX.Vector3 position = this.m_view.Point3DToCoordW(axisX, axisY, axisZ, cursorValue.X, min, max2);
						this.rbpjl.rblcv[0] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));

						float indicatorMovement = (float)(m_bLabelIndicatorInside ? -m_dAxisIndicatorLength : m_dAxisIndicatorLength);
						position.X += (float)(m_dAxisIndicatorWidth / 2.0);
						position.Z += indicatorMovement;
						this.rbpjl.rblcv[1] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));
						position.X -= (float)m_dAxisIndicatorWidth;
						this.rbpjl.rblcv[2] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));
					}
					break;
				case AxisXLocation3D.TopBack:
					{
						SharpDX.Vector3 position = this.m_view.Point3DToCoordW(axisX, axisY, axisZ, cursorValue.X, max, max2);
						this.rbpjl.rblcv[0] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));

						float indicatorMovement = (float)(m_bLabelIndicatorInside ? -m_dAxisIndicatorLength : m_dAxisIndicatorLength);
						position.X += (float)(m_dAxisIndicatorWidth / 2.0);
						position.Z += indicatorMovement;
						this.rbpjl.rblcv[1] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));
						position.X -= (float)m_dAxisIndicatorWidth;
						this.rbpjl.rblcv[2] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));
					}
					break;
			}

			// The three vertices form a single triangle in the given colour. DrawLabels draws
			// rblco only when the X arrow is visible.
			engine.MakeTriangleStripDrawData(ref this.rbpjl.rblco, this.rbpjl.rblcv, color.Color);
		}
		/// <summary>
		/// Same triangle for the Y value: the tip is at the cursor Y on the Y axis edge picked by
		/// location, and the base is offset along Y and Z. An unknown location is handled as
		/// FrontLeft.
		/// </summary>
		private void UpdateYAxisIndicator(IRenderingEngine engine, PointDouble3D cursorValue, ChartNode node, ColorRD color)
		{
			AxisX3D axisX;
			AxisY3D axisY;
			AxisZ3D axisZ;
			this.GetAxes(node, out axisX, out axisY, out axisZ);

			if (this.rbpjl.rblcw == null)
				this.rbpjl.rblcw = new ElvaRo.RenderingDefinitions.PointFloat3D[3];

			double min = axisX.m_bReversed ? axisX.m_dMaximum : axisX.m_dMinimum;
			double max = axisX.m_bReversed ? axisX.m_dMinimum : axisX.m_dMaximum;

			double min2 = axisZ.m_bReversed ? axisZ.m_dMaximum : axisZ.m_dMinimum;
			double max2 = axisZ.m_bReversed ? axisZ.m_dMinimum : axisZ.m_dMaximum;

			switch (axisY.m_location)
			{
				default:
				case AxisYLocation3D.FrontLeft:
					{
						SharpDX.Vector3 position = this.m_view.Point3DToCoordW(axisX, axisY, axisZ, min, cursorValue.Y, min2);
						this.rbpjl.rblcw[0] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));

						float indicatorMovement = (float)(m_bLabelIndicatorInside ? m_dAxisIndicatorLength : -m_dAxisIndicatorLength);
						position.Y += (float)(m_dAxisIndicatorWidth / 2.0);
						position.Z += indicatorMovement;
						this.rbpjl.rblcw[1] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));
						// The third vertex is built from the already projected vertices instead of
						// moving the position again: tip X, tip Y minus half the width, and the
						// second vertex's Z.
						this.rbpjl.rblcw[2].X = this.rbpjl.rblcw[0].X;
						this.rbpjl.rblcw[2].Y = this.rbpjl.rblcw[0].Y - (float)(m_dAxisIndicatorWidth / 2.0);
						this.rbpjl.rblcw[2].Z = this.rbpjl.rblcw[1].Z;
					}
					break;
				case AxisYLocation3D.FrontRight:
					{
						SharpDX.Vector3 position = this.m_view.Point3DToCoordW(axisX, axisY, axisZ, max, cursorValue.Y, min2);
						this.rbpjl.rblcw[0] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));

						float indicatorMovement = (float)(m_bLabelIndicatorInside ? m_dAxisIndicatorLength : -m_dAxisIndicatorLength);
						position.Y += (float)(m_dAxisIndicatorWidth / 2.0);
						position.Z += indicatorMovement;
						this.rbpjl.rblcw[1] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));
						this.rbpjl.rblcw[2].X = this.rbpjl.rblcw[0].X;
						this.rbpjl.rblcw[2].Y = this.rbpjl.rblcw[0].Y - (float)(m_dAxisIndicatorWidth / 2.0);
						this.rbpjl.rblcw[2].Z = this.rbpjl.rblcw[1].Z;
					}
					break;
				case AxisYLocation3D.BackLeft:
					{
						SharpDX.Vector3 position = this.m_view.Point3DToCoordW(axisX, axisY, axisZ, min, cursorValue.Y, max2);
						this.rbpjl.rblcw[0] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));

						float indicatorMovement = (float)(m_bLabelIndicatorInside ? -m_dAxisIndicatorLength : m_dAxisIndicatorLength);
						position.Y += (float)(m_dAxisIndicatorWidth / 2.0);
						position.Z += indicatorMovement;
						this.rbpjl.rblcw[1] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));
						this.rbpjl.rblcw[2].X = this.rbpjl.rblcw[0].X;
						this.rbpjl.rblcw[2].Y = this.rbpjl.rblcw[0].Y - (float)(m_dAxisIndicatorWidth / 2.0);
						this.rbpjl.rblcw[2].Z = this.rbpjl.rblcw[1].Z;
					}
					break;
				case AxisYLocation3D.BackRight:
					{
						SharpDX.Vector3 position = this.m_view.Point3DToCoordW(axisX, axisY, axisZ, max, cursorValue.Y, max2);
						this.rbpjl.rblcw[0] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));

						float indicatorMovement = (float)(m_bLabelIndicatorInside ? -m_dAxisIndicatorLength : m_dAxisIndicatorLength);
						position.Y += (float)(m_dAxisIndicatorWidth / 2.0);
						position.Z += indicatorMovement;
						this.rbpjl.rblcw[1] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));
						this.rbpjl.rblcw[2].X = this.rbpjl.rblcw[0].X;
						this.rbpjl.rblcw[2].Y = this.rbpjl.rblcw[0].Y - (float)(m_dAxisIndicatorWidth / 2.0);
						this.rbpjl.rblcw[2].Z = this.rbpjl.rblcw[1].Z;
					}
					break;
			}


			engine.MakeTriangleStripDrawData(ref this.rbpjl.rblcp, this.rbpjl.rblcw, color.Color);
		}
		/// <summary>
		/// Triangle for the Z value: the tip is at the cursor Z on the chosen edge. The base
		/// extends along X by the length and spreads along Z by the width. Right-side locations
		/// negate the length when inside is on; an unknown location is handled as BottomRight.
		/// </summary>
		private void UpdateZAxisIndicator(IRenderingEngine engine, PointDouble3D cursorValue, ChartNode node, ColorRD color)
		{
			AxisX3D axisX;
			AxisY3D axisY;
			AxisZ3D axisZ;
			this.GetAxes(node, out axisX, out axisY, out axisZ);

			if (this.rbpjl.rblde == null)
				this.rbpjl.rblde = new ElvaRo.RenderingDefinitions.PointFloat3D[3];

			double min = axisX.m_bReversed ? axisX.m_dMaximum : axisX.m_dMinimum;
			double max = axisX.m_bReversed ? axisX.m_dMinimum : axisX.m_dMaximum;

			double min2 = axisY.m_bReversed ? axisY.m_dMaximum : axisY.m_dMinimum;
			double max2 = axisY.m_bReversed ? axisY.m_dMinimum : axisY.m_dMaximum;

			switch (axisZ.m_location)
			{
				default:
				case AxisZLocation3D.BottomRight:
					{
						SharpDX.Vector3 position = this.m_view.Point3DToCoordW(axisX, axisY, axisZ, max, min2, cursorValue.Z);
						this.rbpjl.rblde[0] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));

						float indicatorMovement = (float)(m_bLabelIndicatorInside ? -m_dAxisIndicatorLength : m_dAxisIndicatorLength);
						position.X += indicatorMovement;
						// Starts at minus half the width, then adds the full width for the other
						// corner; a width of 2.5 gives -1.25 and +1.25 about the tip Z.
						position.Z -= (float)m_dAxisIndicatorWidth / 2f;
						this.rbpjl.rblde[1] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));
						position.Z += (float)m_dAxisIndicatorWidth;
						this.rbpjl.rblde[2] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));
					}
					break;
				case AxisZLocation3D.BottomLeft:
					{
						SharpDX.Vector3 position = this.m_view.Point3DToCoordW(axisX, axisY, axisZ, min, min2, cursorValue.Z);
						this.rbpjl.rblde[0] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));

						float indicatorMovement = (float)(m_bLabelIndicatorInside ? m_dAxisIndicatorLength : -m_dAxisIndicatorLength);
						position.X += indicatorMovement;
						position.Z -= (float)m_dAxisIndicatorWidth / 2f;
						this.rbpjl.rblde[1] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));
						position.Z += (float)m_dAxisIndicatorWidth;
						this.rbpjl.rblde[2] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));
					}
					break;
				case AxisZLocation3D.TopRight:
					{
						SharpDX.Vector3 position = this.m_view.Point3DToCoordW(axisX, axisY, axisZ, max, max2, cursorValue.Z);
						this.rbpjl.rblde[0] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));

						float indicatorMovement = (float)(m_bLabelIndicatorInside ? -m_dAxisIndicatorLength : m_dAxisIndicatorLength);
						position.X += indicatorMovement;
						position.Z -= (float)m_dAxisIndicatorWidth / 2f;
						this.rbpjl.rblde[1] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));
						position.Z += (float)m_dAxisIndicatorWidth;
						this.rbpjl.rblde[2] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));
					}
					break;
				case AxisZLocation3D.TopLeft:
					{
						SharpDX.Vector3 position = this.m_view.Point3DToCoordW(axisX, axisY, axisZ, min, max2, cursorValue.Z);
						this.rbpjl.rblde[0] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));

						float indicatorMovement = (float)(m_bLabelIndicatorInside ? m_dAxisIndicatorLength : -m_dAxisIndicatorLength);
						position.X += indicatorMovement;
						position.Z -= (float)m_dAxisIndicatorWidth / 2f;
						this.rbpjl.rblde[1] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));
						position.Z += (float)m_dAxisIndicatorWidth;
						this.rbpjl.rblde[2] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(this.m_view.MoveTowardsCamera(position, this.m_projectionDepth));
					}
					break;
			}

			engine.MakeTriangleStripDrawData(ref this.rbpjl.rbldb, this.rbpjl.rblde, color.Color);
		}

		#endregion

		/// <summary>
		/// Returns the three 3D axes a node is drawn against: a series' axes, a polygon's used axes
		/// or a mesh's axes. Any other node, including null, yields three nulls, and an axis of a
		/// different type becomes null through the as cast.
		/// </summary>
		private void GetAxes(ChartNode node, out AxisX3D axisX, out AxisY3D axisY, out AxisZ3D axisZ)
		{
			axisX = null;
			axisY = null;
			axisZ = null;

			SeriesBase3D series = node as SeriesBase3D;
			if (series != null)
			{
				axisX = series.m_axisX as AxisX3D;
				axisY = series.m_axisY as AxisY3D;
				axisZ = series.m_axisZ as AxisZ3D;
				return;
			}
			Polygon3D polygon = node as Polygon3D;
			if (polygon != null)
			{
				axisX = polygon.m_axisXUsed as AxisX3D;
				axisY = polygon.m_axisYUsed as AxisY3D;
				axisZ = polygon.m_axisZUsed as AxisZ3D;
				return;
			}
			MeshModel mesh = node as MeshModel;
			if (mesh != null)
			{
				axisX = mesh.m_xAxis as AxisX3D;
				axisY = mesh.m_yAxis as AxisY3D;
				axisZ = mesh.m_zAxis as AxisZ3D;
				return;
			}
		}
		/// <summary>
		/// Formats one axis value and measures it. With auto-format on, the format is recalculated
		/// from a hundredth of the major division magnitude, or the previous format is kept when
		/// that step is zero, NaN or infinite. Otherwise the axis' time or number format is used.
		/// The chosen format is written back through format for the next call.
		/// </summary>
		private void FormatAxisLabel(IRenderingEngine engine, float screenCoordinate, Axis3DBase axis, double value, ref string format, ref string text, ref RectangleRD textRect)
		{
			string labelFormat = "0";


			// Example: a major division magnitude of 5 gives a step of 0.05, and
			// CalculateAutolabelsFormat derives the format for that step starting from the axis
			// minimum.
			double step = axis.m_dMajorDivMagnitude / 100.0;

			if (axis.m_bAutoFormatLabels)
			{
				if (step == 0 || double.IsNaN(step) || double.IsInfinity(step))
					labelFormat = format;
				else
				{
					// First, re-format label formats.
					double magnitude = 0.0;
					axis.CalculateAutolabelsFormat(step, ref labelFormat, ref magnitude, axis.m_dMinimum);
				}
			}
			else
			{
				if (axis.IsLabelTimeFormat())
				{
					labelFormat = axis.m_strLabelsTimeFormat;
				}
				else
				{
					labelFormat = axis.m_strLabelsNumberFormat;
				}
			}
			format = labelFormat;

			text = axis.FormatAxisValue(value, labelFormat, labelFormat, true);

			// Measured with the cursor's label font. The caller keeps the rectangle in rbpjl next
			// to the text.
			textRect = engine.MeasureString(text, this.m_labelFontRD);
		}

		/// <summary>
		/// Returns early unless labels are shown and the node is a series, polygon or mesh that has
		/// all three axes. Otherwise it formats the three label texts into rbpjl, picks each
		/// indicator colour from the node or the configured arrow background, and rebuilds the
		/// three indicator triangles.
		/// </summary>
		private void UpdateLabelIndicators(IRenderingEngine engine, PointFloat screenPoint, PointDouble3D cursorValue, ChartNode node)
		{
			SeriesBase3D series = node as SeriesBase3D;
			Polygon3D polygon = node as Polygon3D;
			MeshModel mesh = node as MeshModel;
			if (m_bShowLabels == false || (series == null && polygon == null && mesh == null))
				return;
			AxisX3D axisX;
			AxisY3D axisY;
			AxisZ3D axisZ;

			this.GetAxes(node, out axisX, out axisY, out axisZ);

			if (axisX == null || axisY == null || axisZ == null)
				return;

			// X.
			this.FormatAxisLabel(engine, screenPoint.X, axisX, cursorValue.X, ref this.m_labelFormatX, ref this.rbpjl.rblcl, ref this.rbpjl.rblcs);
			// Y.
			this.FormatAxisLabel(engine, screenPoint.X, axisY, cursorValue.Y, ref this.m_labelFormatY, ref this.rbpjl.rblcm, ref this.rbpjl.rblct);
			// Z.
			this.FormatAxisLabel(engine, screenPoint.X, axisZ, cursorValue.Z, ref this.m_labelFormatZ, ref this.rbpjl.rblda, ref this.rbpjl.rbldd);

			ColorRD colorX;
			if (m_configure.m_bXAxisArrowUseSeriesColor)
				colorX = GetColorIndicatorColor(node);
			else
				colorX = m_configure.m_XAxisArrowBackground;

			ColorRD colorY;
			if (m_configure.m_bYAxisArrowUseSeriesColor)
				colorY = GetColorIndicatorColor(node);
			else
				colorY = m_configure.m_YAxisArrowBackground;

			ColorRD colorZ;
			if (m_configure.m_bZAxisArrowUseSeriesColor)
				colorZ = GetColorIndicatorColor(node);
			else
				colorZ = m_configure.m_ZAxisArrowBackground;

			this.UpdateXAxisIndicator(engine, cursorValue, node, colorX);
			this.UpdateYAxisIndicator(engine, cursorValue, node, colorY);
			this.UpdateZAxisIndicator(engine, cursorValue, node, colorZ);
		}

		/// <summary>
		/// Draws the triangles built by UpdateLabelIndicators for each axis whose arrow is visible,
		/// unlit, then restores XY drawing. When all three arrows are hidden, no render state is
		/// touched.
		/// </summary>
		internal override void DrawLabels(IRenderingEngine engine)
		{
			if (!m_configure.m_bXAxisArrowVisible && !m_configure.m_bYAxisArrowVisible && !m_configure.m_bZAxisArrowVisible)
				return;
			rbpju(engine, false);

			if (m_configure.m_bXAxisArrowVisible)
				engine.DrawWithDrawData(this.rbpjl.rblco);
			if (m_configure.m_bYAxisArrowVisible)
				engine.DrawWithDrawData(this.rbpjl.rblcp);
			if (m_configure.m_bZAxisArrowVisible)
				engine.DrawWithDrawData(this.rbpjl.rbldb);

			// Revert params to normal.
			rbpjv(engine);
		}
		/// <summary>
		/// Draws the lines from PrepareLabels when any axis line is visible; render state is set
		/// and restored either way.
		/// </summary>
		internal override void DrawHaircross(IRenderingEngine engine)
		{
			rbpju(engine, false);
			if (m_configure.m_bXAxisLineVisible || m_configure.m_bYAxisLineVisible || m_configure.m_bZAxisLineVisible)
				engine.DrawWithDrawData(this.m_drawData);
			// Revert params to normal.
			rbpjv(engine);
		}
		/// <summary>
		/// Raises ChangeResultContent with the value and node. When a handler exists and returns
		/// normally, its ResultContent is appended as a row and true is returned. With no handler,
		/// or when a handler throws, the custom rows are cleared and false is returned, so the
		/// caller adds the default rows.
		/// </summary>
		internal bool rbpke(ChartNode node, ElvaRo.RenderingDefinitions.PointDouble3D value)
		{
			if (this.m_changeResultContent != null)
			{
				View3DDataCursorResultTableFormatEventArgs args = new View3DDataCursorResultTableFormatEventArgs();
				args.X = value.X;
				args.Y = value.Y;
				args.Z = value.Z;
				args.Series = node;

				try
				{
					// Any exception from a handler is caught here, and control falls through to
					// the clearing path.
					this.m_changeResultContent(this, args);
					this.m_results.m_textRows.Add(new Tuple<ChartNode, string>(node, args.ResultContent));
					return true;
				}
				catch
				{

				}
			}
			// Clear the old custom content.
			this.m_results.m_textRows.Clear();
			return false;
		}
		#endregion

		#region Clean Up

		/// <inheritdoc/>
		protected override void Dispose(bool disposing)
		{
			// Owned helpers are disposed only on explicit disposal; in both cases the references
			// are dropped before the base runs.
			if (disposing)
			{
				if (null != this.m_lineStyle)
					this.m_lineStyle.Dispose();
				this.m_configure?.Dispose();
				this.rbpjq?.Dispose();
				this.m_trackingPointStyle?.Dispose();
			}

			this.m_trackingPointStyle = null;
			this.rbpjq = null;
			this.m_configure = null;
			this.m_lineStyle = null;

			base.Dispose(disposing);
		}

		#endregion

		#region Overrides

		/// <inheritdoc/>
		internal override void OnPropertyChanged(object sender, object e, uint _flags, string _propertyName)
		{
			// A change raised by the line style itself frees the hair-cross draw data, so the next
			// PrepareLabels makes it again.
			if (e == this.m_lineStyle)
			{
				ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(this.m_drawData);
				this.m_drawData = null;
			}

			// Send the event upward...
			base.OnPropertyChanged(this, e, _flags, _propertyName);
		}
		/// <inheritdoc/>
		public override string ToString()
		{
			return "";
		}

		#endregion

		#region Serialization

		/// <summary>
		/// Fields marked NonSerialized come back as defaults, so they are rebuilt to the same
		/// values the constructor sets. Configure3D is made only when none was deserialized.
		/// </summary>
		[OnDeserialized]
		private void OnDeserializedMethod(StreamingContext context)
		{
			this.rbpjl = new tawed();
			if (this.m_configure == null)
				this.m_configure = new Configure3D(this);
			this.rbpjq = new AxisLinePoints(this);

			// Same values as the field initializers, which do not run when the formatter rebuilds
			// the object.
			this.m_projectionDepth = 0.55f;

			this.m_labelFormatX = "0";
			this.m_labelFormatY = "0";
			this.m_labelFormatZ = "0";
		}
		#endregion

		/// <summary>
		/// Caches world positions of hair-cross points for one cursor value: the cursor itself, its
		/// projections onto the axis bounds, and points on box edges and corners, each named by an
		/// Index constant. Reset starts a new value, Calculate computes a point at most once until
		/// the next Reset, and GetPoint reads the result.
		/// </summary>
		internal class AxisLinePoints : ChartNode
		{
			#region Members

			/// <summary>
			/// Indices run from 0 to 18; the arrays hold IndexMaxXMinY + 1 = 19 entries.
			/// </summary>
			internal const int IndexCursor = 0;
			internal const int IndexMaxY = 1;
			internal const int IndexMinY = 2;
			internal const int IndexMinZ = 3;
			internal const int IndexMaxZ = 4;
			internal const int IndexMinX = 5;
			internal const int IndexMaxX = 6;
			internal const int IndexMinXMinZ = 7;
			internal const int IndexMaxXMinZ = 8;
			internal const int IndexMaxYMinZ = 9;
			internal const int IndexMinYMinZ = 10;
			internal const int IndexMinXMaxZ = 11;
			internal const int IndexMaxXMaxZ = 12;
			internal const int IndexMaxYMaxZ = 13;
			internal const int IndexMinYMaxZ = 14;
			internal const int IndexMinXMaxY = 15;
			internal const int IndexMaxXMaxY = 16;
			internal const int IndexMinXMinY = 17;
			internal const int IndexMaxXMinY = 18;
			[NonSerialized]
			internal SharpDX.Vector3[] m_points;
			[NonSerialized]
			internal bool[] m_calculated;
			[NonSerialized]
			private View3D m_view;
			[NonSerialized]
			PointDouble3D m_cursorValue;
			double m_width;
			/// <summary>
			/// Indicator length from Reset; Calculate uses it as the inset for edge and corner
			/// points.
			/// </summary>
			double m_length;

			#endregion Members

			#region Serialization

			[OnDeserialized]
			private void OnDeserializedMethod(StreamingContext context)
			{
				// The arrays are not serialized, so they are recreated with 19 entries and every
				// point starts uncalculated.
				int length = IndexMaxXMinY + 1;
				m_points = new SharpDX.Vector3[length];
				m_calculated = new bool[length];
			}
			#endregion Serialization

			#region Constructors

			/// <summary>
			/// Default Constructor.
			/// </summary>
			public AxisLinePoints(IChartNode owner) : base(owner)
			{
				// The view is the parent of the owning cursor; the cast requires the owner to be a
				// DataCursor3D.
				this.m_view = (((DataCursor3D)m_Parent).m_Parent as View3D);
				int length = IndexMaxXMinY + 1;
				m_points = new SharpDX.Vector3[length];
				m_calculated = new bool[length];
			}

			#endregion Constructors
			internal override bool SetNewParent(IChartNodeInt owner)
			{
				bool changed = base.SetNewParent(owner);
				// After re-parenting, the view is read again from the owning cursor's current
				// parent.
				this.SetView(((DataCursor3D)m_Parent).m_Parent as View3D);
				return changed;
			}

			void SetView(View3D view)
			{
				this.m_view = view;
			}

			/// <summary>
			/// Stores the new cursor value and sizes and marks every point uncalculated, so the
			/// next Calculate calls recompute them.
			/// </summary>
			internal void Reset(PointDouble3D cursorValue, double length, double width)
			{
				this.m_cursorValue = cursorValue;
				this.m_length = length;
				this.m_width = width;
				for (int i = 0; i < m_calculated.Length; i++)
				{
					m_calculated[i] = false;
				}
			}
			/// <summary>
			/// Computes the point for an index unless it was already calculated since Reset;
			/// reversed axes swap min and max. Edge points 7 to 14 are shifted along Z and corner
			/// points 15 to 18 along X by indicatorSize. That size equals the length only when
			/// labels are inside, labels are shown and arrowMode is 1; otherwise it is 0.
			/// </summary>
			internal void Calculate(int index, int arrowMode)
			{
				if (true != m_calculated[index])
				{
					// The line needs to be calculated.

					DataCursor3D cursor = ((DataCursor3D)this.m_Parent);
					// arrowMode 0 turns the inset off, 1 turns it on, and any other value keeps
					// the default of on.
					bool isPositiveIndicator = true;
					if (arrowMode == 0)
					{
						isPositiveIndicator = false;
					}
					else if (arrowMode == 1)
					{
						isPositiveIndicator = true;
					}

					// Example with length 5, inside, labels shown and mode 1: index 10 moves +5 in
					// Z, index 14 moves -5 in Z, index 17 moves +5 in X and index 18 moves -5 in
					// X.
					double indicatorSize = (cursor.m_bLabelIndicatorInside && cursor.m_bShowLabels) && isPositiveIndicator ? this.m_length : 0;
					AxisX3D axisX;
					AxisY3D axisY;
					AxisZ3D axisZ;
					cursor.GetAxes(cursor.rbpjl.rblck, out axisX, out axisY, out axisZ);
					double minX = axisX.m_bReversed ? axisX.m_dMaximum : axisX.m_dMinimum;
					double maxX = axisX.m_bReversed ? axisX.m_dMinimum : axisX.m_dMaximum;

					double minY = axisY.m_bReversed ? axisY.m_dMaximum : axisY.m_dMinimum;
					double maxY = axisY.m_bReversed ? axisY.m_dMinimum : axisY.m_dMaximum;

					double minZ = axisZ.m_bReversed ? axisZ.m_dMaximum : axisZ.m_dMinimum;
					double maxZ = axisZ.m_bReversed ? axisZ.m_dMinimum : axisZ.m_dMaximum;

					switch (index)
					{
						case 0: this.SetPoint(index, this.m_cursorValue); break;
						case 1: this.SetPoint(index, this.m_cursorValue.X, maxY, this.m_cursorValue.Z); break;
						case 2: this.SetPoint(index, this.m_cursorValue.X, minY, this.m_cursorValue.Z); break;

						case 3: this.SetPoint(index, this.m_cursorValue.X, this.m_cursorValue.Y, minZ); break;
						case 4: this.SetPoint(index, this.m_cursorValue.X, this.m_cursorValue.Y, maxZ); break;

						case 5: this.SetPoint(index, minX, this.m_cursorValue.Y, this.m_cursorValue.Z); break;
						case 6: this.SetPoint(index, maxX, this.m_cursorValue.Y, this.m_cursorValue.Z); break;

						case 7: this.SetPoint(index, minX, this.m_cursorValue.Y, minZ, offsetZ: indicatorSize); break;
						case 8: this.SetPoint(index, maxX, this.m_cursorValue.Y, minZ, offsetZ: indicatorSize); break;
						case 9: this.SetPoint(index, this.m_cursorValue.X, maxY, minZ, offsetZ: indicatorSize); break;
						case 10: this.SetPoint(index, this.m_cursorValue.X, minY, minZ, offsetZ: indicatorSize); break;
						case 11: this.SetPoint(index, minX, this.m_cursorValue.Y, maxZ, offsetZ: -indicatorSize); break;
						case 12: this.SetPoint(index, maxX, this.m_cursorValue.Y, maxZ, offsetZ: -indicatorSize); break;
						case 13: this.SetPoint(index, this.m_cursorValue.X, maxY, maxZ, offsetZ: -indicatorSize); break;
						case 14: this.SetPoint(index, this.m_cursorValue.X, minY, maxZ, offsetZ: -indicatorSize); break;

						case 15: this.SetPoint(index, minX, maxY, this.m_cursorValue.Z, offsetX: indicatorSize); break;
						case 16: this.SetPoint(index, maxX, maxY, this.m_cursorValue.Z, offsetX: -indicatorSize); break;
						case 17: this.SetPoint(index, minX, minY, this.m_cursorValue.Z, offsetX: indicatorSize); break;
						case 18: this.SetPoint(index, maxX, minY, this.m_cursorValue.Z, offsetX: -indicatorSize); break;
					}
				}
			}

			/// <summary>
			/// Converts an axis value to world coordinates through the winner's axes and pulls it
			/// toward the camera by the cursor's projection depth. It then adds the offsets, which
			/// are therefore in world units rather than axis units, and marks the index as
			/// calculated.
			/// </summary>
			void SetPoint(int index, double x, double y, double z, double offsetX = 0, double offsetY = 0, double offsetZ = 0)
			{
				DataCursor3D cursor = ((DataCursor3D)this.m_Parent);
				// Falls back to the chart's View3D when no view could be taken from the cursor's
				// parent.
				if (null == m_view)
				{
					m_view = this.m_Chart.View3D;
				}

				AxisX3D axisX;
				AxisY3D axisY;
				AxisZ3D axisZ;
				cursor.GetAxes(cursor.rbpjl.rblck, out axisX, out axisY, out axisZ);
				SharpDX.Vector3 position = this.m_view.Point3DToCoordW(axisX, axisY, axisZ, x, y, z);

				position = this.m_view.MoveTowardsCamera(position, cursor.m_projectionDepth);
				position.X = position.X + (float)offsetX;
				position.Y = position.Y + (float)offsetY;
				position.Z = position.Z + (float)offsetZ;

				this.m_points[index] = position;
				this.m_calculated[index] = true;
			}
			void SetPoint(int index, PointDouble3D value)
			{
				SetPoint(index, value.X, value.Y, value.Z);
			}
			/// <summary>
			/// Returns the cached vector without checking IsCalculated, so callers run Calculate
			/// for the index first, as PrepareLabels does.
			/// </summary>
			internal SharpDX.Vector3 GetPoint(int index)
			{
				return this.m_points[index];
			}
			internal bool IsCalculated(int index)
			{
				return this.m_calculated[index];
			}
		}
	}
}
