/*
 * Builds and keeps the rendering data for one wall of a 3D chart: a thick slab placed just outside
 * the view's width/height/depth volume on the side given by its WallType. UpdateIndexBuffer
 * releases the old DrawData and sizes and places the slab, stretching top/bottom and front/back
 * walls over neighbouring walls that are visible and not auto-hidden. It then asks
 * GenerateGridLines (overridden per wall kind) for grid-line vertices and builds the slab mesh
 * plus major and minor grid-line buffers for the primary and secondary grid axes. For each of the
 * six wall types, GenerateWallRenderingData draws five box faces as plain triangles and turns the
 * face touching the chart volume into coloured strips between grid positions. m_bRebuildMeshNeeded
 * is the shared dirty flag: setters, material changes, reparenting and buffer release set it, and
 * only a completed rebuild clears it.
 */
namespace ElvaRo.WPF.Charting.Views.View3D
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;

	using System.Windows.Markup;

	using ElvaRo.WPF.Charting;
	using ElvaRo.WPF.Charting.Axes;
	using ElvaRo.WPF.Charting.Annotations;

	using ElvaRo.RenderingDefinitions;
	using PointDouble3D = ElvaRo.WPF.Charting.PointDouble3D;

	using SharpDX;
	using Point = System.Windows.Point;
	using System.Windows.Controls;
	using Size = System.Windows.Size;



	/// <summary>
	/// Wall base class.
	/// </summary>
	[Serializable]
	[Description( "Wall base class." )]
	public class WallBase : UserInteractiveObject
	{
		#region Rendering index buffer
		/// <summary>
		/// Solid slab geometry, holding the five plain faces plus the grid strips of the inner
		/// face; rebuilt by UpdateIndexBuffer and released there and in DereferenceRdBuffers. Being
		/// NonSerialized, it is null after deserialization until the next rebuild.
		/// </summary>
		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData m_rdWallShape;
		/// <summary>
		/// Major grid lines of the primary grid axis, or null when that axis, its major grid or its
		/// vertices are missing or hidden.
		/// </summary>
		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData m_rdWallGridDim1;
		/// <summary>
		/// Major grid lines of the secondary grid axis; null under the same conditions as the
		/// primary set.
		/// </summary>
		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData m_rdWallGridDim2;
		/// <summary>
		/// Minor grid lines of the primary grid axis; built only while the major grid of the same
		/// axis is visible too.
		/// </summary>
		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData m_rdWallGridDim1Second;
		/// <summary>
		/// Minor grid lines of the secondary grid axis; built only while that axis's major grid is
		/// also visible.
		/// </summary>
		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData m_rdWallGridDim2Second;

		/// <summary>
		/// World-space centre of the slab, recomputed on every rebuild from the wall type, the view
		/// dimensions and the neighbouring walls.
		/// </summary>
		[NonSerialized]
		internal Vector3 m_vPositionWall;

		/// <summary>
		/// Final slab extent (X, Y, Z) after stretching over neighbour walls; unlike the fields
		/// around it, this one is serialized.
		/// </summary>
		internal PointDouble3D m_pnBoxSize;

		#endregion

		#region Constant definitions
		/// <summary>
		/// Offset handed to View3D.ShiftVertices for major grid-line vertices; it is twice the
		/// minor-line offset, so the two line sets receive different shifts.
		/// </summary>
		protected const float m_cfMajorGridShiftTowardsCamera = 0.5f;
		protected const float m_cfMinorGridShiftTowardsCamera = 0.25f;
		#endregion

		/// <summary>
		/// Set to Single.MaxValue by the parameterless constructor and again after deserialization.
		/// </summary>
		[NonSerialized]
		internal float m_fLastUpdateDistance = Single.MaxValue;
		/// <summary>
		/// Dirty flag for the mesh. Property setters, material changes, SetNewParent and
		/// DereferenceRdBuffers set it. Only the end of UpdateIndexBuffer clears it, so an early
		/// return (wall invisible, no assets broker) or an exception leaves it unchanged.
		/// </summary>
		[NonSerialized]
		internal bool m_bRebuildMeshNeeded = true;
		/// <summary>
		/// Outward unit normal of the wall, used by CalculateAutoHide. It stays at +Y until
		/// UpdateClassInstance derives it from the wall type, which happens only once an axis owner
		/// exists.
		/// </summary>
		[NonSerialized]
		internal Vector3 m_vWallNormal = new Vector3( 0, 1, 0 );

		/// <summary>
		/// Axis-aligned box around the whole stretched slab. It is reset to an empty box at the
		/// start of each rebuild, so an invisible wall has a zero-size box that
		/// IntersectionCheckWall rejects.
		/// </summary>
		[NonSerialized]
		internal BoundingBox m_boxBound;
		/// <summary>
		/// Together with m_bRepeatGridSecond, selects which of four parity formulas GetStripColor
		/// uses when colouring the strips.
		/// </summary>
		[NonSerialized]
		internal bool m_bRepeatGridFirst;
		[NonSerialized]
		internal bool m_bRepeatGridSecond;
		/// <summary>
		/// Ray cached by RayIntersects, because IsPositionOver receives only screen coordinates and
		/// tests against this stored ray.
		/// </summary>
		[NonSerialized]
		private SharpDX.Ray m_rayUser;

		/// <summary>
		/// Chooses the side of the volume the slab sits on, its outward normal, and which face of
		/// the slab gets the grid strips.
		/// </summary>
		internal WallType m_wallType;
		/// <summary>
		/// Material whose colour fills the plain slab faces and the uncoloured strip cells;
		/// SetMaterial never leaves it null.
		/// </summary>
		internal Material3D m_material;

		/// <summary>
		/// When false, CalculateAutoHide always reports false, so the wall stays shown from every
		/// camera angle.
		/// </summary>
		internal bool m_bAutoHide = true;
		internal bool m_bFullTransparent = false;

		/// <summary>
		/// Slab size along the wall's normal axis; the Thickness setter raises values below 1 to 1.
		/// </summary>
		internal double m_dThickness = 2;

		/// <summary>
		/// Serializable copies of the two strip colours; after deserialization the NonSerialized
		/// ColorRD copies are rebuilt from these, so the two pairs must be kept in step.
		/// </summary>
		internal System.Windows.Media.Color m_colorWallGridDim1UI;
		internal System.Windows.Media.Color m_colorWallGridDim2UI;

		/// <summary>
		/// Limits which dimensions get strips in GenerateWallRenderingData: UnitsNone allows both,
		/// Custom1 only the first and Custom2 only the second. With any other value neither
		/// dimension gets strips, and the face becomes one cell.
		/// </summary>
		internal CustomDoublePoints m_wallGridStrips = CustomDoublePoints.UnitsNone;

		/// <summary>
		/// Rendering-side strip colours, turned into ARGB integers for the strip vertices; these
		/// are NonSerialized and are restored from the UI copies.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_colorWallGridDim1 = DefaultColors.WallGridStrip1.ToColorRD();
		[NonSerialized]
		internal ColorRD m_colorWallGridDim2 = DefaultColors.WallGridStrip2.ToColorRD();


		/// <summary>
		/// Constructor
		/// </summary>
		public WallBase(IChartNode owner, WallType type)
			: base( owner )
		{
			// Only the wall type is stored here; the normal is derived later in
			// UpdateClassInstance.
			m_wallType = type;
		}

		/// <summary>
		/// Empty constructor
		/// </summary>
		public WallBase()
		{
			m_fLastUpdateDistance = Single.MaxValue;
		}

		/// <summary>
		/// Construction of instance variables.
		/// </summary>
		protected virtual void Construct()
		{
			// Resets instance state to defaults and replaces any existing material with a new
			// default one.
			m_bFullTransparent = false;

			ConstructMaterial();

			m_bUserInteraction = false;
			// Derives the serializable UI colours from the ColorRD defaults, so that both copies
			// agree before any serialization.
			m_colorWallGridDim1UI = m_colorWallGridDim1.ToMediaColor();
			m_colorWallGridDim2UI = m_colorWallGridDim2.ToMediaColor();
			
			// Must come after the fields above are set; it only touches the normal, and only when
			// an axis owner is present.
			UpdateClassInstance();
		}

		private void UpdateClassInstance()
		{
			// Without an owner the normal keeps its +Y default. DefineNormalVector throws
			// ArgumentException for a type outside the six known ones.
			if ( m_axisOwner != null )
				m_vWallNormal = DefineNormalVector( m_wallType );
		}

		private void ConstructMaterial()
		{
			// The new material is created with this wall as its owner and then given the default
			// wall colour.
			m_material = new Material3D( this );
			m_material.SetColor( DefaultColors.Walls );
		}



		/// <summary>
		/// Dispose method. Frees all resources taken by this object.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The material is disposed only on the managed (disposing) path, but its reference is
			// cleared on both paths before the base class runs.
			if ( disposing )
				if ( this.m_material != null )
					m_material.Dispose();

			m_material = null;
			base.Dispose( disposing );
		}


		// Class construction after binary deserialization.
		[System.Runtime.Serialization.OnDeserialized()]
		private void Construct(System.Runtime.Serialization.StreamingContext context)
		{
			// Serialization skips NonSerialized fields, so their defaults are restored here and a
			// mesh rebuild is forced.
			m_fLastUpdateDistance = Single.MaxValue;
			m_bRebuildMeshNeeded = true;
			m_vWallNormal = new Vector3( 0, 1, 0 );

			// Render colours are rebuilt from the serialized UI colours, which are the only strip
			// colours stored in the stream.
			m_colorWallGridDim1 = this.m_colorWallGridDim1UI.ToColorRD();
			m_colorWallGridDim2 = this.m_colorWallGridDim2UI.ToColorRD();

			UpdateClassInstance();
		}

		
	
		

		#region Property accessors

		/// <summary>
		/// A null value gets a fresh default material instead, so later reads of m_material.m_color
		/// during mesh generation always find an object.
		/// </summary>
		private void SetMaterial( Material3D value )
		{
			m_material = value;
			if (m_material != null)
				m_material.PrepareForRendering(this);
			else
				ConstructMaterial();
		}
		#endregion
		
		#region Public methods
		
	

		/// <summary>
		/// Gets the world coordiante 
		/// enumeration that this wall represents.
		/// </summary>
		public WallType GetWallType()
		{
			return m_wallType;
		}

		#endregion
		
		#region Internal methods

		/// <summary>
		/// Dereferences rendering data
		/// </summary>
		internal void DereferenceRdBuffers()
		{
			// Releases every grid and shape buffer and raises the dirty flag, so the next
			// UpdateIndexBuffer call recreates them.
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_rdWallShape);
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_rdWallGridDim1);
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_rdWallGridDim2);
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_rdWallGridDim1Second);
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_rdWallGridDim2Second);

			m_rdWallShape = null;
			m_rdWallGridDim1 = null;
			m_rdWallGridDim2 = null;
			m_rdWallGridDim1Second = null;
			m_rdWallGridDim2Second = null;

			m_bRebuildMeshNeeded = true;
		}

		/// <summary>
		/// Updates the index buffer used for rendering this wall.
		/// </summary>
		internal void UpdateIndexBuffer()
		{
			// Any exception thrown inside is caught below. Buffers created before the failure
			// remain, and the dirty flag keeps its previous value because its reset is never
			// reached.
			try
			{
				// The empty box makes hit tests fail until GenerateWallRenderingData sets a real
				// box, and it stays empty if the method returns early.
				m_boxBound = new BoundingBox();

				// The old buffers are released before the visibility check, so a wall that has
				// just been hidden ends with no buffers at all.
				global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_rdWallShape);
				global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_rdWallGridDim1);
				global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_rdWallGridDim1Second);
				global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_rdWallGridDim2);
				global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_rdWallGridDim2Second);

				m_rdWallShape = null;
				m_rdWallGridDim1 = null;
				m_rdWallGridDim2 = null;
				m_rdWallGridDim2Second = null;
				m_rdWallGridDim1Second = null;

				// Returning here skips clearing m_bRebuildMeshNeeded, so the rebuild is tried
				// again once the wall is visible and an assets broker exists.
				if ( !m_bVisible || m_renderingAssetsBroker == null )
					return;

				// The owner is used as a View3D without a null check; the volume dimensions below
				// come from its m_dimensions.
				View3D view3d = this.m_axisOwner as View3D;
				float fWidth = (float)view3d.m_dimensions.m_dWidth;
				float fHeight = (float)view3d.m_dimensions.m_dHeight;
				float fDepth = (float)view3d.m_dimensions.m_dDepth;

				//
				// Calculate the sizes that this wall will be drawn by.
				//
				float fX = 1;
				float fY = 1;
				float fZ = 1;

				if ( m_bVisible )
				{
					#region Calculation of wall positioning and sizing
					// Each case makes the slab span the full volume on two axes and m_dThickness
					// on the normal axis, centred half a thickness outside the volume face.
					// Example: depth 100 and thickness 2 for Front give a centre z of -50 - 1 =
					// -51, so the slab covers z -52..-50 and touches the volume at -50.
					switch ( m_wallType )
					{
								#region Front
						case WallType.Front:
							{
								fX = fWidth;
								fY = fHeight;
								fZ = (float)m_dThickness;
								m_vPositionWall = new Vector3( 0, 0, ( -fDepth / 2 ) - ( fZ / 2 ) );

							}
							break;
								#endregion

								#region Back
						case WallType.Back:
							{
								fX = fWidth;
								fY = fHeight;
								fZ = (float)m_dThickness;
								m_vPositionWall = new Vector3( 0, 0, ( fDepth / 2 ) + ( fZ / 2 ) );
							}
							break;
								#endregion

								#region Left
						case WallType.Left:
							{
								fX = (float)m_dThickness;
								fY = fHeight;
								fZ = fDepth;
								// Example: width 200 and thickness 2 give a centre x of -101, so
								// the slab covers x -102..-100.
								m_vPositionWall = new Vector3( ( -fWidth / 2 ) - ( fX / 2 ), 0, 0 );
							}
							break;
								#endregion

								#region Right
						case WallType.Right:
							{
								fX = (float)m_dThickness;
								fY = fHeight;
								fZ = fDepth;
								m_vPositionWall = new Vector3( ( fWidth / 2 ) + ( fX / 2 ), 0, 0 );
							}
							break;
								#endregion

								#region Top
						case WallType.Top:
							{
								fX = fWidth;
								fY = (float)m_dThickness;
								fZ = fDepth;
								m_vPositionWall = new Vector3( 0, ( fHeight / 2 ) + ( fY / 2 ), 0 );
							}
							break;
								#endregion

								#region Bottom
						case WallType.Bottom:
							{
								fX = fWidth;
								fY = (float)m_dThickness;
								fZ = fDepth;
								m_vPositionWall = new Vector3( 0, ( -fHeight / 2 ) - ( fY / 2 ), 0 );
							}
							break;
								#endregion

					}
					#endregion
					#region Wall-to-wall spacing for bottom/top wall
					//
					// Drawing top/bottom wall, spacing to wall-enderpoints has to be calculated (Top/Bottom Thickness!=0) && visible 
					//
					if ( m_wallType == WallType.Bottom || m_wallType == WallType.Top )
					{
						// Floor and ceiling grow so their edges cover each neighbouring wall that
						// is visible and not auto-hidden; the extents start at the slab's own half
						// sizes. The auto-hide tests use the current camera position, so this size
						// depends on where the camera is.
						float fMinZ = -fZ / 2;
						float fMaxZ = fZ / 2;
						float fMinX = -fX / 2;
						float fMaxX = fX / 2;

						if ( view3d.m_wallFront != null && view3d.m_wallFront.m_bVisible && !view3d.m_wallFront.CalculateAutoHide( view3d.m_camera.m_vCamera ) )
							fMinZ = fMinZ - (float)view3d.m_wallFront.m_dThickness;
						if ( view3d.m_wallBack != null && view3d.m_wallBack.m_bVisible && !view3d.m_wallBack.CalculateAutoHide( view3d.m_camera.m_vCamera ) )
							fMaxZ = fMaxZ + (float)view3d.m_wallBack.m_dThickness;
						// Size and centre are recomputed from the widened extents, and the centre
						// shifts when only one side grows. Example: depth 100, a visible front
						// wall 2 thick and a visible back wall 3 thick give fMinZ -52, fMaxZ 53,
						// fZ 105 and a centre z of 0.5.
						fZ = fMaxZ - fMinZ;
						m_vPositionWall.Z = ( fMaxZ + fMinZ ) / 2;

						if ( view3d.m_wallLeft != null && view3d.m_wallLeft.m_bVisible && !view3d.m_wallLeft.CalculateAutoHide( view3d.m_camera.m_vCamera ) )
							fMinX = fMinX - (float)view3d.m_wallLeft.m_dThickness;
						if ( view3d.m_wallRight != null && view3d.m_wallRight.m_bVisible && !view3d.m_wallRight.CalculateAutoHide( view3d.m_camera.m_vCamera ) )
							fMaxX = fMaxX + (float)view3d.m_wallRight.m_dThickness;
						// Example: width 200, a visible left wall 2 thick and a hidden right wall
						// give fMinX -102, fMaxX 100, fX 202 and a centre x of -1.
						fX = fMaxX - fMinX;
						m_vPositionWall.X = ( fMaxX + fMinX ) / 2;
					}
					#endregion
					#region Wall-to-wall spacing for front/back wall
					//
					// Drawing front/back wall, spacing to left/right wall endpoints must be calculated (Left|Right Thickness!=0) && visible
					//
					if ( m_wallType == WallType.Front || m_wallType == WallType.Back )
					{
						// Front and back walls grow only in X to cover the left and right walls;
						// their height is not extended over the floor or ceiling, which instead
						// grow in Z to cover them.
						float fMinX = -fX / 2;
						float fMaxX = fX / 2;

						if ( view3d.m_wallLeft != null && view3d.m_wallLeft.m_bVisible && !view3d.m_wallLeft.CalculateAutoHide( view3d.m_camera.m_vCamera ) )
							fMinX = fMinX - (float)view3d.m_wallLeft.m_dThickness;
						if ( view3d.m_wallRight != null && view3d.m_wallRight.m_bVisible && !view3d.m_wallRight.CalculateAutoHide( view3d.m_camera.m_vCamera ) )
							fMaxX = fMaxX + (float)view3d.m_wallRight.m_dThickness;
						fX = fMaxX - fMinX;
						m_vPositionWall.X = ( fMaxX + fMinX ) / 2;
					}
					#endregion

					// The stored size reflects the stretched extents, not the raw volume
					// dimensions.
					m_pnBoxSize = new PointDouble3D( fX, fY, fZ );

					int[] catIndex;
					int[] extIndex;
					Vector3[] posVertArrayX;
					Vector3[] posVertArrayY;
					Vector3[] posVertArrayXL;
					Vector3[] posVertArrayYL;
					// Out arguments bind by position: the third and fourth parameters fill the
					// primary major and minor arrays, the fifth and sixth fill the secondary major
					// and minor arrays. The base implementation leaves all six null, which yields
					// no grid lines and a single strip cell.
					GenerateGridLines( out catIndex, out extIndex, out posVertArrayX, out posVertArrayXL, out posVertArrayY, out posVertArrayYL );

					// Built before ShiftVertices replaces the arrays below, so the strip
					// boundaries come from the unshifted grid positions.
					m_rdWallShape = GenerateWallRenderingData( fX, fY, fZ, m_vPositionWall, this.m_material.m_color, posVertArrayX, posVertArrayY );

					// The axes are picked by the wall's subclass and its grid-axis settings;
					// either one may be null, and then its lines are skipped.
					Axis3DBase axisPrimary = GetPrimaryGridAxis();
					Axis3DBase axisSecondary = GetSecondaryGridAxis();
					if ( axisPrimary != null && axisPrimary.m_bVisible )
					{
						// Major lines need a visible axis, a visible major grid and vertex data
						// from GenerateGridLines.
						if ( axisPrimary.m_majorGrid != null && axisPrimary.m_majorGrid.m_bVisible && posVertArrayX != null )
						{
							posVertArrayX = view3d.ShiftVertices( posVertArrayX, m_cfMajorGridShiftTowardsCamera );
							// With custom ticks, catIndex filters the vertex pairs down to
							// visible, in-range Default or Grid ticks, and each line takes its
							// tick's colour from CreateCustomColors. Otherwise every pair is drawn
							// in the major grid colour.
							if ( axisPrimary.m_bCustomTicksEnabled == true )
							{
								m_rdWallGridDim1 = m_renderingAssetsBroker.m_rd.CreateDefaultLinesRenderingData( CreateCustomVertices( axisPrimary, posVertArrayX, catIndex ), true,
																											  1.0f,
																											  LightingEnabledFlag.Lighting, (GridStripPatternType) axisPrimary.m_majorGrid.m_enumPattern,
																											  axisPrimary.m_majorGrid.m_iPatternScale, GridLineType.Default, CreateCustomColors( axisPrimary ), MirroredAxisRendering.Enabled );
							
							}
							else
							{
								m_rdWallGridDim1 = m_renderingAssetsBroker.m_rd.CreateDefaultLinesRenderingData( posVertArrayX, true, 1.0f,
																											  LightingEnabledFlag.Lighting, (GridStripPatternType) axisPrimary.m_majorGrid.m_enumPattern,
																											  axisPrimary.m_majorGrid.m_iPatternScale, GridLineType.Default,
																											  axisPrimary.m_majorGrid.m_color, MirroredAxisRendering.Enabled );
							}
						}
						// Minor lines also require the major grid to be visible, so hiding the
						// major grid hides the minor lines as well.
						if ( axisPrimary.m_minorGrid != null && axisPrimary.m_minorGrid.m_bVisible && axisPrimary.m_majorGrid != null && axisPrimary.m_majorGrid.m_bVisible && posVertArrayXL != null )
						{
							// Minor lines use the smaller offset constant, so they are shifted
							// less than the major lines.
							posVertArrayXL = view3d.ShiftVertices( posVertArrayXL, m_cfMinorGridShiftTowardsCamera );
							m_rdWallGridDim1Second = m_renderingAssetsBroker.m_rd.CreateDefaultLinesRenderingData( posVertArrayXL, true, 1.0f,
																											  LightingEnabledFlag.Lighting, (GridStripPatternType) axisPrimary.m_minorGrid.m_enumPattern,
																											  axisPrimary.m_minorGrid.m_iPatternScale, GridLineType.Default,
																											  axisPrimary.m_minorGrid.m_color, MirroredAxisRendering.Enabled );
						}
					}
					// Same sequence for the secondary axis, with extIndex as the custom-tick
					// filter.
					if ( axisSecondary != null && axisSecondary.m_bVisible )
					{
						if ( axisSecondary.m_majorGrid != null && axisSecondary.m_majorGrid.m_bVisible && posVertArrayY != null )
						{
							posVertArrayY = view3d.ShiftVertices( posVertArrayY, m_cfMajorGridShiftTowardsCamera );
							if ( axisSecondary.m_bCustomTicksEnabled == true )
							{
								m_rdWallGridDim2 = m_renderingAssetsBroker.m_rd.CreateDefaultLinesRenderingData( CreateCustomVertices( axisSecondary, posVertArrayY, extIndex ), true
																											  , 1.0f, LightingEnabledFlag.Lighting, (GridStripPatternType) axisSecondary.m_majorGrid.m_enumPattern,
																											  axisSecondary.m_majorGrid.m_iPatternScale, GridLineType.Default, CreateCustomColors( axisSecondary ), MirroredAxisRendering.Enabled );
							}
							else
							{
								m_rdWallGridDim2 = m_renderingAssetsBroker.m_rd.CreateDefaultLinesRenderingData( posVertArrayY, true
																											  , 1.0f, LightingEnabledFlag.Lighting, (GridStripPatternType) axisSecondary.m_majorGrid.m_enumPattern,
																											  axisSecondary.m_majorGrid.m_iPatternScale, GridLineType.Default,
																											  axisSecondary.m_majorGrid.m_color, MirroredAxisRendering.Enabled );

							}
						}
						if ( axisSecondary.m_minorGrid != null && axisSecondary.m_minorGrid.m_bVisible && axisSecondary.m_majorGrid != null && axisSecondary.m_majorGrid.m_bVisible && posVertArrayYL != null )
						{
							posVertArrayYL = view3d.ShiftVertices( posVertArrayYL, m_cfMinorGridShiftTowardsCamera );
							m_rdWallGridDim2Second = m_renderingAssetsBroker.m_rd.CreateDefaultLinesRenderingData( posVertArrayYL, true
																											  , 1.0f, LightingEnabledFlag.Lighting, (GridStripPatternType) axisSecondary.m_minorGrid.m_enumPattern,
																											  axisSecondary.m_minorGrid.m_iPatternScale, GridLineType.Default,
																											  axisSecondary.m_minorGrid.m_color, MirroredAxisRendering.Enabled );
						}
					}
				}
				// Reached only after every buffer has been built without an exception.
				m_bRebuildMeshNeeded = false;
			}
			catch ( Exception ex )
			{
				string s = ex.Message;
			}
		}

		/// <summary>
		/// Appends the eight corners of the current bounding box to the caller's list. After a
		/// rebuild of an invisible wall the box is empty, so eight zero vectors are added.
		/// </summary>
		internal void AddVerticesToBoundBoxList<T>( ref T vertexArray ) where T : IList<Vector3>
		{
			foreach ( Vector3 v in m_boxBound.GetCorners() )
				vertexArray.Add( v );
		}

		/// <summary>
		/// posVertArray holds one vertex pair per entry of indices, and indices maps each pair to a
		/// position in the axis's sorted custom tick list. The cursor index moves separately from
		/// i. It advances a pair when a pair is copied or when a visible tick has a style other
		/// than Default or Grid. It does not move for hidden ticks or for out-of-range Default or
		/// Grid ticks. Example with three visible ticks (Grid in range, another style, Grid in
		/// range): pairs 0 and 2 are copied and pair 1 is skipped, giving 4 vertices.
		/// </summary>
		internal Vector3[] CreateCustomVertices( Axis3DBase axis, Vector3[] posVertArray, int[] indices )
		{
			if ( axis.m_bCustomTicksEnabled == true )
			{
				IList<CustomAxisTick> list = axis.m_listSortedCustomAxisTicks;
				if ( list.Count != axis.m_listSortedCustomAxisTicks.Count )
				{
					axis.ConstructCustomTicksArray();
					list = axis.m_listSortedCustomAxisTicks;
				}
				// With no custom ticks there is nothing to draw, so an empty array is returned.
				if ( list.Count < 1 )
					return new Vector3[ 0 ];
				int size = indices.Length;
				// Sized for the worst case of two vertices per index and trimmed below to the
				// number actually copied.
				Vector3[] customVertexArray = new Vector3[ size * 2 ];
				int index = 0;
				int j = 0;
				for ( int i = 0; i < size; i++ )
				{
					int tickIndex = indices[ i ];
					if ( list[ tickIndex ].m_bVisible == true )
					{
						if ( list[ tickIndex ].m_style == CustomTickStyle.Default || list[ tickIndex ].m_style == CustomTickStyle.Grid )
						{
							double axisValue = list[ tickIndex ].m_dValue;
							if ( axis.m_dMinimum <= axisValue && axisValue <= axis.m_dMaximum )
							{
								customVertexArray[ j++ ] = posVertArray[ index++ ];
								customVertexArray[ j++ ] = posVertArray[ index++ ];
							}
						}
						else
							index += 2;
					}
				}
				if ( j != size * 2 )
					Array.Resize( ref customVertexArray, j );
				return customVertexArray;
			}
			else
			{
				return new Vector3[ 0 ];
			}
		}

		/// <summary>
		/// Reads m_listSortedCustomGrids and emits the same colour twice for each visible entry
		/// inside [minimum, maximum], once per line endpoint. Example: four entries, three visible
		/// and one of them out of range, give two entries and four colours, trimmed from eight.
		/// With custom ticks disabled, it returns size*2 default colours without trimming.
		/// </summary>
		internal ColorRD[] CreateCustomColors( Axis3DBase axis )
		{
			IList<CustomAxisTick> list = axis.m_listSortedCustomGrids;
			int size = list.Count;
			ColorRD[] customColorArr = new ColorRD[ size * 2 ];

			if ( axis.m_bCustomTicksEnabled == true )
			{
				int j = 0;
				for ( int i = 0; i < size; i++ )
				{
					if ( list[ i ].m_bVisible == true )
					{
						var axisValue = list[ i ].m_dValue;
						if ( axis.m_dMinimum <= axisValue && axisValue <= axis.m_dMaximum )
						{
							customColorArr[ j++ ] = list[ i ].m_color;
							customColorArr[ j ] = customColorArr[ j - 1 ];
							j++;
						}
					}
				}
				if ( j != size * 2 )
					Array.Resize( ref customColorArr, j );
			}
			return customColorArr;
		}

		/// <summary>
		/// WallXY and WallXZ map their m_xGridAxis to the view's primary or secondary X axis, and
		/// WallYZ maps m_yGridAxis to a Y axis. Returns null when the owner is not a View3D, for
		/// other wall types, or when the setting is neither Primary nor Secondary.
		/// </summary>
		internal Axis3DBase GetPrimaryGridAxis()
		{
			var view = this.m_axisOwner as View3D;
			if ( view == null )
				return null;

			if ( this is WallXY )
			{
				WallXY w = this as WallXY;
				if ( w.m_xGridAxis == GridAxis.Primary )
					return view.m_XAxisPrimary3D;
				if ( w.m_xGridAxis == GridAxis.Secondary )
					return view.m_XAxisSecondary3D;
			}
			else if ( this is WallXZ )
			{
				if ( this is WallXZ )
				{
					WallXZ w = this as WallXZ;
					if ( w.m_xGridAxis == GridAxis.Primary )
						return view.m_XAxisPrimary3D;
					if ( w.m_xGridAxis == GridAxis.Secondary )
						return view.m_XAxisSecondary3D;
				}
			}
			else if ( this is WallYZ )
			{
				WallYZ w = this as WallYZ;
				if ( w.m_yGridAxis == GridAxis.Primary )
					return view.m_YAxisPrimary3D;
				if ( w.m_yGridAxis == GridAxis.Secondary )
					return view.m_YAxisSecondary3D;
			}
			return null;
		}

		/// <summary>
		/// Second grid dimension: WallXY uses m_yGridAxis to choose a Y axis, while WallXZ and
		/// WallYZ use m_zGridAxis to choose a Z axis. Null under the same conditions as
		/// GetPrimaryGridAxis.
		/// </summary>
		internal Axis3DBase GetSecondaryGridAxis()
		{
			var view = this.m_axisOwner as View3D;
			if ( view == null )
				return null;

			if ( this is WallXY )
			{
				WallXY w = this as WallXY;
				if ( w.m_yGridAxis == GridAxis.Primary )
					return view.m_YAxisPrimary3D;
				if ( w.m_yGridAxis == GridAxis.Secondary )
					return view.m_YAxisSecondary3D;
			}
			else if ( this is WallXZ )
			{
				if ( this is WallXZ )
				{
					WallXZ w = this as WallXZ;
					if ( w.m_zGridAxis == GridAxis.Primary )
						return view.m_ZAxisPrimary3D;
					if ( w.m_zGridAxis == GridAxis.Secondary )
						return view.m_ZAxisSecondary3D;
				}
			}
			else if ( this is WallYZ )
			{
				WallYZ w = this as WallYZ;
				if ( w.m_zGridAxis == GridAxis.Primary )
					return view.m_ZAxisPrimary3D;
				if ( w.m_zGridAxis == GridAxis.Secondary )
					return view.m_ZAxisSecondary3D;
			}
			return null;
		}

		/// <summary>
		/// Takes the first vertex of each line pair (even indices) and reads the coordinate along
		/// the axis direction, ordered for strip building. For an X axis the order is kept unless
		/// reversed; for Y and Z axes it is reversed unless the axis is reversed. Example: pair
		/// starts with X 10, 20, 30 on a normal X axis give [10, 20, 30]; the same values as Y on a
		/// normal Y axis give [30, 20, 10]. A null or other axis returns zeros, and an odd last
		/// vertex is dropped.
		/// </summary>
		private float[] GetUpDownEndPoints( Vector3[] vertices, Axis3DBase axis )
		{
			if ( vertices == null )
				return null;

			var size = vertices.Length / 2;
			var ret = new float[ size ];



			if ( axis is AxisX3D )
			{
				if ( axis.m_bReversed == true )
				{
					var j = 0;
					for ( var i = size - 1; i >= 0; i-- )
						ret[ j++ ] = vertices[ i * 2 ].X;
				}
				else
				{
					for ( var i = 0; i < size; i++ )
						ret[ i ] = vertices[ i * 2 ].X;
				}
			}
			else if ( axis is AxisY3D )
			{
				if ( axis.m_bReversed == true )
				{
					for ( var i = 0; i < size; i++ )
						ret[ i ] = vertices[ i * 2 ].Y;
				}
				else
				{
					var j = 0;
					for ( var i = size - 1; i >= 0; i-- )
						ret[ j++ ] = vertices[ i * 2 ].Y;
				}
			}
			else if ( axis is AxisZ3D )
			{
				if ( axis.m_bReversed == true )
				{
					for ( var i = 0; i < size; i++ )
						ret[ i ] = vertices[ i * 2 ].Z;
				}
				else
				{
					var j = 0;
					for ( var i = size - 1; i >= 0; i-- )
						ret[ j++ ] = vertices[ i * 2 ].Z;
				}
			}

			return ret;
		}



		/// <summary>
		/// Constructs the render data for a wall.
		/// </summary>
		private global::ElvaRo.RenderingEngine.DrawData GenerateWallRenderingData( float fWidth, float fHeight, float fDepth, Vector3 vWorldWallCenter, ColorRD btMaterial, Vector3[] gridX, Vector3[] gridY )
		{
			// Each flag names the slab face that gets strips instead of plain triangles, and
			// exactly one is true for each of the six wall types. A Back wall strips its -Z face,
			// a Front wall its +Z face, a Right wall its -X face, a Left wall its +X face, a
			// Bottom wall its +Y face and a Top wall its -Y face. Each of these is the face
			// touching the chart volume.
			bool bDrawingEssentialWallFront = this.m_wallType == WallType.Back;
			bool bDrawingEssentialWallBack = this.m_wallType == WallType.Front;
			bool bDrawingEssentialWallRight = this.m_wallType == WallType.Right;
			bool bDrawingEssentialWallLeft = this.m_wallType == WallType.Left;
			bool bDrawingEssentialWallBottom = this.m_wallType == WallType.Bottom;
			bool bDrawingEssentialWallTop = this.m_wallType == WallType.Top;

			Axis3DBase xAxis = GetPrimaryGridAxis();
			Axis3DBase yAxis = GetSecondaryGridAxis();

			int gridXLength = 0;
			int gridYLength = 0;
			float[] gridXArr = GetUpDownEndPoints( gridX, xAxis );
			float[] gridYArr = GetUpDownEndPoints( gridY, yAxis );

			// Grid positions count toward strips only when m_wallGridStrips allows that dimension;
			// otherwise the length stays 0 and that dimension has one cell.
			if ( gridXArr != null )
			{
				if ( m_wallGridStrips == CustomDoublePoints.UnitsNone || m_wallGridStrips == CustomDoublePoints.Custom1 )
					gridXLength = gridXArr.Length;
			}
			if ( gridYArr != null )
			{
				if ( m_wallGridStrips == CustomDoublePoints.UnitsNone || m_wallGridStrips == CustomDoublePoints.Custom2 )
					gridYLength = gridYArr.Length;
			}

			// N grid positions divide the face into N+1 strips. Example: positions 10 and 20 on a
			// face from -50 to 50 give [-50,10], [10,20] and [20,50].
			int gridXLen = gridXLength + 1;
			int gridYLen = gridYLength + 1;
			GridPoints[] gridXPoints = new GridPoints[ gridXLen ];
			GridPoints[] gridYPoints = new GridPoints[ gridYLen ];
			PointFloat3DNormal[] lineVertices = null;

			//
			// Allocate space for the 5 axis aligned rectangles of the box that are not drawn as grid strips.
			//
			PointFloat3DNormal[] indexBufferData = new PointFloat3DNormal[ ( int ) ( 5 * ( 2 * 3 ) ) ];

			// Calc box sides, where a is at top/left/front and b is at bottom/right/back of volume.
			Vector3 wA = new Vector3( vWorldWallCenter.X - ( fWidth / 2 ), vWorldWallCenter.Y + ( fHeight / 2 ), vWorldWallCenter.Z - ( fDepth / 2 ) );
			Vector3 wB = new Vector3( vWorldWallCenter.X + ( fWidth / 2 ), vWorldWallCenter.Y + ( fHeight / 2 ), vWorldWallCenter.Z - ( fDepth / 2 ) );
			Vector3 wC = new Vector3( vWorldWallCenter.X + ( fWidth / 2 ), vWorldWallCenter.Y - ( fHeight / 2 ), vWorldWallCenter.Z - ( fDepth / 2 ) );
			Vector3 wD = new Vector3( vWorldWallCenter.X - ( fWidth / 2 ), vWorldWallCenter.Y - ( fHeight / 2 ), vWorldWallCenter.Z - ( fDepth / 2 ) );


			// wE..wH repeat the four corners wA..wD on the +Z side, in the same top-left,
			// top-right, bottom-right, bottom-left order.
			Vector3 wE = new Vector3( vWorldWallCenter.X - ( fWidth / 2 ), vWorldWallCenter.Y + ( fHeight / 2 ), vWorldWallCenter.Z + ( fDepth / 2 ) );
			Vector3 wF = new Vector3( vWorldWallCenter.X + ( fWidth / 2 ), vWorldWallCenter.Y + ( fHeight / 2 ), vWorldWallCenter.Z + ( fDepth / 2 ) );
			Vector3 wG = new Vector3( vWorldWallCenter.X + ( fWidth / 2 ), vWorldWallCenter.Y - ( fHeight / 2 ), vWorldWallCenter.Z + ( fDepth / 2 ) );
			Vector3 wH = new Vector3( vWorldWallCenter.X - ( fWidth / 2 ), vWorldWallCenter.Y - ( fHeight / 2 ), vWorldWallCenter.Z + ( fDepth / 2 ) );

			Vector3 pU1 = new Vector3();
			Vector3 pU2 = new Vector3();
			Vector3 pU3 = new Vector3();
			Vector3 pU4 = new Vector3();
			// The box covers the whole stretched slab and is what IntersectionCheckWall tests
			// against.
			m_boxBound = new BoundingBox( new Vector3( vWorldWallCenter.X - ( fWidth / 2 ), vWorldWallCenter.Y - ( fHeight / 2 ), vWorldWallCenter.Z - ( fDepth / 2 ) ),
										  new Vector3( vWorldWallCenter.X + ( fWidth / 2 ), vWorldWallCenter.Y + ( fHeight / 2 ), vWorldWallCenter.Z + ( fDepth / 2 ) ) );

			// Write cursor into indexBufferData; each plain face adds six vertices, so it reaches
			// 30 after the five plain faces.
			int iDummy = 0;
			int nColor = btMaterial.ToArgb();
			//
			// Back wall?
			//
			if ( !bDrawingEssentialWallFront )
			{
				// Two triangles, A-B-D and B-C-D, cover the -Z face.
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wA.X;
				indexBufferData[ iDummy ].Y = wA.Y;
				indexBufferData[ iDummy++ ].Z = wA.Z;
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wB.X;
				indexBufferData[ iDummy ].Y = wB.Y;
				indexBufferData[ iDummy++ ].Z = wB.Z;
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wD.X;
				indexBufferData[ iDummy ].Y = wD.Y;
				indexBufferData[ iDummy++ ].Z = wD.Z;

				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wB.X;
				indexBufferData[ iDummy ].Y = wB.Y;
				indexBufferData[ iDummy++ ].Z = wB.Z;
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wC.X;
				indexBufferData[ iDummy ].Y = wC.Y;
				indexBufferData[ iDummy++ ].Z = wC.Z;
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wD.X;
				indexBufferData[ iDummy ].Y = wD.Y;
				indexBufferData[ iDummy++ ].Z = wD.Z;
			}
			else
			{
				// The corners are relabelled so that pU1..pU4 name the strip face's corners for
				// the range-building code below.
				pU4 = wA;
				pU3 = wB;
				pU2 = wC;
				pU1 = wD;

				// X strips run from the face edge to the first grid position, then between
				// consecutive positions, then from the last position to the far edge. With no
				// positions the array has one element: the final assignment overwrites the first,
				// so that strip spans the whole face from pU4.X to pU2.X.
				gridXPoints[ 0 ].begin = pU4.X;
				gridXPoints[ 0 ].end = gridXLength > 0 ? gridXArr[ 0 ] : pU3.X;
				for ( int i = 1; i < gridXLen - 1; i++ )
				{
					gridXPoints[ i ].begin = gridXArr[ i - 1 ];
					gridXPoints[ i ].end = gridXArr[ i ];
				}
				gridXPoints[ gridXLen - 1 ].begin = gridXLength > 0 ? gridXArr[ gridXLength - 1 ] : pU4.X;
				gridXPoints[ gridXLen - 1 ].end = pU2.X;

				// Y strips run from the top edge (pU4.Y) down to the bottom edge (pU1.Y), which
				// matches the descending Y order GetUpDownEndPoints returns for a non-reversed Y
				// axis.
				gridYPoints[ 0 ].begin = pU4.Y;
				gridYPoints[ 0 ].end = gridYLength > 0 ? gridYArr[ 0 ] : pU1.Y;
				for ( int j = 1; j < gridYLen - 1; j++ )
				{
					gridYPoints[ j ].begin = gridYArr[ j - 1 ];
					gridYPoints[ j ].end = gridYArr[ j ];
				}
				gridYPoints[ gridYLen - 1 ].begin = gridYLength > 0 ? gridYArr[ gridYLength - 1 ] : pU4.Y;
				gridYPoints[ gridYLen - 1 ].end = pU1.Y;

				// The strips lie in the XY plane at the face's Z; the last argument false keeps
				// the unshifted parity for the second dimension.
				lineVertices = GenerateGridRenderingDataXY( gridXPoints, gridYPoints, pU4.Z, false, false );
			}

			//
			// Front wall?
			//
			if ( !bDrawingEssentialWallBack )
			{
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wF.X;
				indexBufferData[ iDummy ].Y = wF.Y;
				indexBufferData[ iDummy++ ].Z = wF.Z;
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wE.X;
				indexBufferData[ iDummy ].Y = wE.Y;
				indexBufferData[ iDummy++ ].Z = wE.Z;
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wG.X;
				indexBufferData[ iDummy ].Y = wG.Y;
				indexBufferData[ iDummy++ ].Z = wG.Z;

				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wE.X;
				indexBufferData[ iDummy ].Y = wE.Y;
				indexBufferData[ iDummy++ ].Z = wE.Z;
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wH.X;
				indexBufferData[ iDummy ].Y = wH.Y;
				indexBufferData[ iDummy++ ].Z = wH.Z;
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wG.X;
				indexBufferData[ iDummy ].Y = wG.Y;
				indexBufferData[ iDummy++ ].Z = wG.Z;
			}
			else
			{
				// For a Front wall the strips go on the +Z face; here the Y ranges start at the
				// bottom (wH) and end at the top (wE).
				pU1 = wE;
				pU2 = wF;
				pU3 = wG;
				pU4 = wH;

				gridXPoints[ 0 ].begin = pU4.X;
				gridXPoints[ 0 ].end = gridXLength > 0 ? gridXArr[ 0 ] : pU3.X;
				for ( int i = 1; i < gridXLen - 1; i++ )
				{
					gridXPoints[ i ].begin = gridXArr[ i - 1 ];
					gridXPoints[ i ].end = gridXArr[ i ];
				}
				gridXPoints[ gridXLen - 1 ].begin = gridXLength > 0 ? gridXArr[ gridXLength - 1 ] : pU4.X;
				gridXPoints[ gridXLen - 1 ].end = pU2.X;

				// Reverses the Y positions so they match the bottom-to-top ranges; a descending
				// list from GetUpDownEndPoints becomes ascending.
				float[] gridYPoints1 = new float[ gridYLength ];
				var j1 = 0;
				for ( var i = gridYLength - 1; i >= 0; i-- )
					gridYPoints1[ j1++ ] = gridYArr[ i ];
				gridYPoints[ 0 ].begin = pU4.Y;
				gridYPoints[ 0 ].end = gridYLength > 0 ? gridYPoints1[ 0 ] : pU1.Y;
				for ( int j = 1; j < gridYLen - 1; j++ )
				{
					gridYPoints[ j ].begin = gridYPoints1[ j - 1 ];
					gridYPoints[ j ].end = gridYPoints1[ j ];
				}
				gridYPoints[ gridYLen - 1 ].begin = gridYLength > 0 ? gridYPoints1[ gridYLength - 1 ] : pU4.Y;
				gridYPoints[ gridYLen - 1 ].end = pU1.Y;

				// The final true offsets the colour parity of the second dimension when it has
				// more than one strip.
				lineVertices = GenerateGridRenderingDataXY( gridXPoints, gridYPoints, pU4.Z, false, true );
			}

			//
			// Right wall?
			//
			if ( !bDrawingEssentialWallRight )
			{
				// Two triangles, E-A-H and A-D-H, cover the -X face.
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wE.X;
				indexBufferData[ iDummy ].Y = wE.Y;
				indexBufferData[ iDummy++ ].Z = wE.Z;
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wA.X;
				indexBufferData[ iDummy ].Y = wA.Y;
				indexBufferData[ iDummy++ ].Z = wA.Z;
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wH.X;
				indexBufferData[ iDummy ].Y = wH.Y;
				indexBufferData[ iDummy++ ].Z = wH.Z;

				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wA.X;
				indexBufferData[ iDummy ].Y = wA.Y;
				indexBufferData[ iDummy++ ].Z = wA.Z;
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wD.X;
				indexBufferData[ iDummy ].Y = wD.Y;
				indexBufferData[ iDummy++ ].Z = wD.Z;
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wH.X;
				indexBufferData[ iDummy ].Y = wH.Y;
				indexBufferData[ iDummy++ ].Z = wH.Z;
			}
			else
			{
				// For a Right wall the strips go on the -X face. The first ranges are along Y from
				// the top (wA) to the bottom (wH); the second are along Z from wA's Z to wE's Z,
				// using reversed positions.
				pU4 = wA;
				pU3 = wE;
				pU1 = wD;
				pU2 = wH;

				gridXPoints[ 0 ].begin = pU4.Y;
				gridXPoints[ 0 ].end = gridXLength > 0 ? gridXArr[ 0 ] : pU3.Y;
				for ( int i = 1; i < gridXLen - 1; i++ )
				{
					gridXPoints[ i ].begin = gridXArr[ i - 1 ];
					gridXPoints[ i ].end = gridXArr[ i ];
				}
				gridXPoints[ gridXLen - 1 ].begin = gridXLength > 0 ? gridXArr[ gridXLength - 1 ] : pU4.Y;
				gridXPoints[ gridXLen - 1 ].end = pU2.Y;

				float[] gridYPoints1 = new float[ gridYLength ];
				var j1 = 0;
				for ( var i = gridYLength - 1; i >= 0; i-- )
					gridYPoints1[ j1++ ] = gridYArr[ i ];
				gridYPoints[ 0 ].begin = pU4.Z;
				gridYPoints[ 0 ].end = gridYLength > 0 ? gridYPoints1[ 0 ] : pU3.Z;
				for ( int j = 1; j < gridYLen - 1; j++ )
				{
					gridYPoints[ j ].begin = gridYPoints1[ j - 1 ];
					gridYPoints[ j ].end = gridYPoints1[ j ];
				}
				gridYPoints[ gridYLen - 1 ].begin = gridYLength > 0 ? gridYPoints1[ gridYLength - 1 ] : pU4.Z;
				gridYPoints[ gridYLen - 1 ].end = pU3.Z;

				// In GenerateGridRenderingDataYZ the first array becomes Y coordinates and the
				// second becomes Z, whatever its parameter names say.
				lineVertices = GenerateGridRenderingDataYZ( gridXPoints, gridYPoints, pU4.X, false, true );
			}

			//
			// Left wall?
			//
			if ( !bDrawingEssentialWallLeft )
			{
				// Two triangles, B-F-C and F-G-C, cover the +X face.
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wB.X;
				indexBufferData[ iDummy ].Y = wB.Y;
				indexBufferData[ iDummy++ ].Z = wB.Z;
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wF.X;
				indexBufferData[ iDummy ].Y = wF.Y;
				indexBufferData[ iDummy++ ].Z = wF.Z;
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wC.X;
				indexBufferData[ iDummy ].Y = wC.Y;
				indexBufferData[ iDummy++ ].Z = wC.Z;

				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wF.X;
				indexBufferData[ iDummy ].Y = wF.Y;
				indexBufferData[ iDummy++ ].Z = wF.Z;
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wG.X;
				indexBufferData[ iDummy ].Y = wG.Y;
				indexBufferData[ iDummy++ ].Z = wG.Z;
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wC.X;
				indexBufferData[ iDummy ].Y = wC.Y;
				indexBufferData[ iDummy++ ].Z = wC.Z;
			}
			else
			{
				// For a Left wall the strips go on the +X face. Y ranges run from wF's top to wG's
				// bottom, and Z ranges run from wG's Z to wB's Z in unreversed order.
				pU1 = wF;
				pU2 = wB;
				pU3 = wC;
				pU4 = wG;

				gridXPoints[ 0 ].begin = pU1.Y;
				gridXPoints[ 0 ].end = gridXLength > 0 ? gridXArr[ 0 ] : pU4.Y;
				for ( int i = 1; i < gridXLen - 1; i++ )
				{
					gridXPoints[ i ].begin = gridXArr[ i - 1 ];
					gridXPoints[ i ].end = gridXArr[ i ];
				}
				gridXPoints[ gridXLen - 1 ].begin = gridXLength > 0 ? gridXArr[ gridXLength - 1 ] : pU1.Y;
				gridXPoints[ gridXLen - 1 ].end = pU4.Y;

				gridYPoints[ 0 ].begin = pU4.Z;
				gridYPoints[ 0 ].end = gridYLength > 0 ? gridYArr[ 0 ] : pU2.Z;
				for ( int j = 1; j < gridYLen - 1; j++ )
				{
					gridYPoints[ j ].begin = gridYArr[ j - 1 ];
					gridYPoints[ j ].end = gridYArr[ j ];
				}
				gridYPoints[ gridYLen - 1 ].begin = gridYLength > 0 ? gridYArr[ gridYLength - 1 ] : pU4.Z;
				gridYPoints[ gridYLen - 1 ].end = pU2.Z;

				lineVertices = GenerateGridRenderingDataYZ( gridXPoints, gridYPoints, pU4.X, false, false );
			}

			//
			// Bottom wall?
			//
			if ( !bDrawingEssentialWallBottom )
			{
				// Two triangles, E-F-A and F-B-A, cover the +Y face.
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wE.X;
				indexBufferData[ iDummy ].Y = wE.Y;
				indexBufferData[ iDummy++ ].Z = wE.Z;
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wF.X;
				indexBufferData[ iDummy ].Y = wF.Y;
				indexBufferData[ iDummy++ ].Z = wF.Z;
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wA.X;
				indexBufferData[ iDummy ].Y = wA.Y;
				indexBufferData[ iDummy++ ].Z = wA.Z;

				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wF.X;
				indexBufferData[ iDummy ].Y = wF.Y;
				indexBufferData[ iDummy++ ].Z = wF.Z;
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wB.X;
				indexBufferData[ iDummy ].Y = wB.Y;
				indexBufferData[ iDummy++ ].Z = wB.Z;
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wA.X;
				indexBufferData[ iDummy ].Y = wA.Y;
				indexBufferData[ iDummy++ ].Z = wA.Z;
			}
			else
			{
				// For a Bottom wall the strips go on the +Y face. X ranges run from wE's X to wB's
				// X, and Z ranges run from wE's Z to wA's Z.
				pU4 = wE;
				pU3 = wF;
				pU2 = wB;
				pU1 = wA;

				gridXPoints[ 0 ].begin = pU4.X;
				gridXPoints[ 0 ].end = gridXLength > 0 ? gridXArr[ 0 ] : pU2.X;
				for ( int i = 1; i < gridXLen - 1; i++ )
				{
					gridXPoints[ i ].begin = gridXArr[ i - 1 ];
					gridXPoints[ i ].end = gridXArr[ i ];
				}
				gridXPoints[ gridXLen - 1 ].begin = gridXLength > 0 ? gridXArr[ gridXLength - 1 ] : pU4.X;
				gridXPoints[ gridXLen - 1 ].end = pU2.X;

				gridYPoints[ 0 ].begin = pU4.Z;
				gridYPoints[ 0 ].end = gridYLength > 0 ? gridYArr[ 0 ] : pU1.Z;
				for ( int j = 1; j < gridYLen - 1; j++ )
				{
					gridYPoints[ j ].begin = gridYArr[ j - 1 ];
					gridYPoints[ j ].end = gridYArr[ j ];
				}
				gridYPoints[ gridYLen - 1 ].begin = gridYLength > 0 ? gridYArr[ gridYLength - 1 ] : pU4.Z;
				gridYPoints[ gridYLen - 1 ].end = pU1.Z;

				lineVertices = GenerateGridRenderingDataXZ( gridXPoints, gridYPoints, pU4.Y, false, false );
			}

			//
			// Top wall?
			//
			if ( !bDrawingEssentialWallTop )
			{
				// Two triangles, D-C-H and C-G-H, cover the -Y face.
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wD.X;
				indexBufferData[ iDummy ].Y = wD.Y;
				indexBufferData[ iDummy++ ].Z = wD.Z;
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wC.X;
				indexBufferData[ iDummy ].Y = wC.Y;
				indexBufferData[ iDummy++ ].Z = wC.Z;
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wH.X;
				indexBufferData[ iDummy ].Y = wH.Y;
				indexBufferData[ iDummy++ ].Z = wH.Z;

				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wC.X;
				indexBufferData[ iDummy ].Y = wC.Y;
				indexBufferData[ iDummy++ ].Z = wC.Z;
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wG.X;
				indexBufferData[ iDummy ].Y = wG.Y;
				indexBufferData[ iDummy++ ].Z = wG.Z;
				indexBufferData[ iDummy ].Color = nColor;
				indexBufferData[ iDummy ].X = wH.X;
				indexBufferData[ iDummy ].Y = wH.Y;
				indexBufferData[ iDummy++ ].Z = wH.Z;
			}
			else
			{
				// For a Top wall the strips go on the -Y face. X ranges run from wD to wC, and Z
				// ranges run from wD's Z to wG's Z using reversed positions.
				pU3 = wD;
				pU4 = wC;
				pU2 = wG;
				pU1 = wH;

				gridXPoints[ 0 ].begin = pU3.X;
				gridXPoints[ 0 ].end = gridXLength > 0 ? gridXArr[ 0 ] : pU4.X;
				for ( int i = 1; i < gridXLen - 1; i++ )
				{
					gridXPoints[ i ].begin = gridXArr[ i - 1 ];
					gridXPoints[ i ].end = gridXArr[ i ];
				}
				gridXPoints[ gridXLen - 1 ].begin = gridXLength > 0 ? gridXArr[ gridXLength - 1 ] : pU3.X;
				gridXPoints[ gridXLen - 1 ].end = pU4.X;

				float[] gridYPoints1 = new float[ gridYLength ];
				var j1 = 0;
				for ( var i = gridYLength - 1; i >= 0; i-- )
					gridYPoints1[ j1++ ] = gridYArr[ i ];
				gridYPoints[ 0 ].begin = pU3.Z;
				gridYPoints[ 0 ].end = gridYLength > 0 ? gridYPoints1[ 0 ] : pU2.Z;
				for ( int j = 1; j < gridYLen - 1; j++ )
				{
					gridYPoints[ j ].begin = gridYPoints1[ j - 1 ];
					gridYPoints[ j ].end = gridYPoints1[ j ];
				}
				gridYPoints[ gridYLen - 1 ].begin = gridYLength > 0 ? gridYPoints1[ gridYLength - 1 ] : pU3.Z;
				gridYPoints[ gridYLen - 1 ].end = pU2.Z;

				lineVertices = GenerateGridRenderingDataXZ( gridXPoints, gridYPoints, pU4.Y, false, true );
			}
			// Hands over the 30 plain-face vertices and the strip vertices together, so the slab
			// body and its coloured inner face form one DrawData.
			return m_renderingAssetsBroker.m_rd.CreateDefaultTriangleRenderingData( indexBufferData, lineVertices );
		}

		/// <summary>
		/// Each pair of an X strip i and a Y strip j becomes a rectangle of two triangles, A-B-D
		/// and B-C-D, at planeCoordinate, so the array holds lenX*lenY*6 vertices; for example 3 by
		/// 2 strips give 36. Only the Z component of the normal is set, and every vertex's colour
		/// comes from GetStripColor.
		/// </summary>
		private PointFloat3DNormal[] GenerateGridRenderingDataXY( GridPoints[] gridX, GridPoints[] gridY, float planeCoordinate, bool repeatFirstDim, bool repeatSecondDim )
		{
			int lenX = gridX.Length;
			int lenY = gridY.Length;
			int cA = this.m_material.m_color.ToArgb();
			int cC1 = m_colorWallGridDim1.ToArgb();
			int cC2 = m_colorWallGridDim2.ToArgb();
			// cC3 is a gradient between the two strip colours and is used for cells that both
			// dimensions would colour.
			int cC3 = this.m_colorWallGridDim1.CalculateGradient( m_colorWallGridDim2, 50 ).ARGB;
			int nColor = 0;
			PointFloat3DNormal[] normalArr = new PointFloat3DNormal[ ( lenX ) * ( lenY ) * 6 ];
			int dummy = 0;
			// A repeat flag offsets the parity of its dimension only when that dimension has more
			// than one strip.
			int x0 = ( repeatFirstDim && lenX > 1 ) ? 1 : 0;
			int y0 = ( repeatSecondDim && lenY > 1 ) ? 1 : 0;
			for ( int i = 0; i < lenX; i++ )
			{
				for ( int j = 0; j < lenY; j++ )
				{
					nColor = GetStripColor( cA, cC1, cC2, cC3, x0, y0, i, j );
					Vector3 A = new Vector3( gridX[ i ].begin, gridY[ j ].begin, planeCoordinate );
					Vector3 B = new Vector3( gridX[ i ].end, gridY[ j ].begin, planeCoordinate );
					Vector3 D = new Vector3( gridX[ i ].begin, gridY[ j ].end, planeCoordinate );
					Vector3 C = new Vector3( gridX[ i ].end, gridY[ j ].end, planeCoordinate );
					normalArr[ dummy ].X = A.X;
					normalArr[ dummy ].Y = A.Y;
					normalArr[ dummy ].Z = A.Z;
					normalArr[ dummy ].NZ = NormalVectorValue();
					normalArr[ dummy++ ].Color = nColor;
					normalArr[ dummy ].X = B.X;
					normalArr[ dummy ].Y = B.Y;
					normalArr[ dummy ].Z = B.Z;
					normalArr[ dummy ].NZ = NormalVectorValue();
					normalArr[ dummy++ ].Color = nColor;
					normalArr[ dummy ].X = D.X;
					normalArr[ dummy ].Y = D.Y;
					normalArr[ dummy ].Z = D.Z;
					normalArr[ dummy ].NZ = NormalVectorValue();
					normalArr[ dummy++ ].Color = nColor;
					normalArr[ dummy ].X = B.X;
					normalArr[ dummy ].Y = B.Y;
					normalArr[ dummy ].Z = B.Z;
					normalArr[ dummy ].NZ = NormalVectorValue();
					normalArr[ dummy++ ].Color = nColor;
					normalArr[ dummy ].X = C.X;
					normalArr[ dummy ].Y = C.Y;
					normalArr[ dummy ].Z = C.Z;
					normalArr[ dummy ].NZ = NormalVectorValue();
					normalArr[ dummy++ ].Color = nColor;
					normalArr[ dummy ].X = D.X;
					normalArr[ dummy ].Y = D.Y;
					normalArr[ dummy ].Z = D.Z;
					normalArr[ dummy ].NZ = NormalVectorValue();
					normalArr[ dummy++ ].Color = nColor;
				}
			}
			return normalArr;
		}

		/// <summary>
		/// Vector normal value
		/// [ 1.0 |-1.0 ] according to orientation.
		/// </summary>
		private float NormalVectorValue()
		{
			// Returns +1 only for Front walls and -1 for every other type, including Back, Left
			// and Right, which also use this value.
			float result = -1;
			if ( m_wallType == WallType.Front )
				result = 1;

			return result;
		}

		/// <summary>
		/// The first array supplies Y ranges and the second supplies Z ranges; the normal goes into
		/// NX via NormalVectorValue, which gives -1 for both Left and Right walls.
		/// </summary>
		private PointFloat3DNormal[] GenerateGridRenderingDataYZ( GridPoints[] gridZ, GridPoints[] gridX, float planeCoordinate, bool repeatFirstDim, bool repeatSecondDim )
		{
			int lenX = gridX.Length;
			int lenZ = gridZ.Length;
			int cA = this.m_material.m_color.ToArgb();
			int cC1 = m_colorWallGridDim1.ToArgb();
			int cC2 = m_colorWallGridDim2.ToArgb();
			int cC3 = this.m_colorWallGridDim1.CalculateGradient( m_colorWallGridDim2, 50 ).ARGB;
			int nColor = 0;
			PointFloat3DNormal[] normalArr = new PointFloat3DNormal[ ( lenX ) * ( lenZ ) * 6 ];
			int dummy = 0;
			int x0;
			int z0;
			// x0 is tied to the first array's length and z0 to the second's, matching the i and j
			// loops below.
			if ( repeatFirstDim && lenZ > 1 )
				x0 = 1;
			else
				x0 = 0;
			if ( repeatSecondDim && lenX > 1 )
				z0 = 1;
			else
				z0 = 0;

			for ( int i = 0; i < lenZ; i++ )
			{
				for ( int j = 0; j < lenX; j++ )
				{
					nColor = GetStripColor( cA, cC1, cC2, cC3, x0, z0, i, j );
					Vector3 A = new Vector3( planeCoordinate, gridZ[ i ].begin, gridX[ j ].begin );
					Vector3 B = new Vector3( planeCoordinate, gridZ[ i ].end, gridX[ j ].begin );
					Vector3 D = new Vector3( planeCoordinate, gridZ[ i ].begin, gridX[ j ].end );
					Vector3 C = new Vector3( planeCoordinate, gridZ[ i ].end, gridX[ j ].end );
					normalArr[ dummy ].X = A.X;
					normalArr[ dummy ].Y = A.Y;
					normalArr[ dummy ].Z = A.Z;
					normalArr[ dummy ].NX = NormalVectorValue();
					normalArr[ dummy++ ].Color = nColor;
					normalArr[ dummy ].X = B.X;
					normalArr[ dummy ].Y = B.Y;
					normalArr[ dummy ].Z = B.Z;
					normalArr[ dummy ].NX = NormalVectorValue();
					normalArr[ dummy++ ].Color = nColor;
					normalArr[ dummy ].X = D.X;
					normalArr[ dummy ].Y = D.Y;
					normalArr[ dummy ].Z = D.Z;
					normalArr[ dummy ].NX = NormalVectorValue();
					normalArr[ dummy++ ].Color = nColor;
					normalArr[ dummy ].X = B.X;
					normalArr[ dummy ].Y = B.Y;
					normalArr[ dummy ].Z = B.Z;
					normalArr[ dummy ].NX = NormalVectorValue();
					normalArr[ dummy++ ].Color = nColor;
					normalArr[ dummy ].X = C.X;
					normalArr[ dummy ].Y = C.Y;
					normalArr[ dummy ].Z = C.Z;
					normalArr[ dummy ].NX = NormalVectorValue();
					normalArr[ dummy++ ].Color = nColor;
					normalArr[ dummy ].X = D.X;
					normalArr[ dummy ].Y = D.Y;
					normalArr[ dummy ].Z = D.Z;
					normalArr[ dummy ].NX = NormalVectorValue();
					normalArr[ dummy++ ].Color = nColor;
				}
			}
			return normalArr;
		}


		/// <summary>
		/// Builds the strip rectangles in the XZ plane at height planeCoordinate, with NY set to
		/// +1, or -1 for a Top wall. The triangles A-B-C and B-D-C cover the same rectangle as in
		/// the XY version, with C and D swapped in their labels.
		/// </summary>
		private PointFloat3DNormal[] GenerateGridRenderingDataXZ( GridPoints[] gridX, GridPoints[] gridY, float planeCoordinate, bool repeatFirstDim, bool repeatSecondDim )
		{
			int lenX = gridX.Length;
			int lenY = gridY.Length;
			int cA = this.m_material.m_color.ToArgb();
			int cC1 = m_colorWallGridDim1.ToArgb();
			int cC2 = m_colorWallGridDim2.ToArgb();
			int cC3 = this.m_colorWallGridDim1.CalculateGradient( m_colorWallGridDim2, 50 ).ARGB;
			int nColor = 0;
			PointFloat3DNormal[] normalArr = new PointFloat3DNormal[ ( lenX ) * ( lenY ) * 6 ];
			int nDummy = 0;
			int x0;
			int y0;
			if ( repeatFirstDim && lenX > 1 )
				x0 = 1;
			else
				x0 = 0;
			if ( repeatSecondDim && lenY > 1 )
				y0 = 1;
			else
				y0 = 0;

			float normal = 1;
			if ( m_wallType == WallType.Top )
				normal = -1;

			for ( int i = 0; i < lenX; i++ )
			{
				for ( int j = 0; j < lenY; j++ )
				{
					nColor = GetStripColor( cA, cC1, cC2, cC3, x0, y0, i, j );
					Vector3 A = new Vector3( gridX[ i ].begin, planeCoordinate, gridY[ j ].begin );
					Vector3 B = new Vector3( gridX[ i ].end, planeCoordinate, gridY[ j ].begin );
					Vector3 C = new Vector3( gridX[ i ].begin, planeCoordinate, gridY[ j ].end );
					Vector3 D = new Vector3( gridX[ i ].end, planeCoordinate, gridY[ j ].end );
					normalArr[ nDummy ].X = A.X;
					normalArr[ nDummy ].Y = A.Y;
					normalArr[ nDummy ].Z = A.Z;
					normalArr[ nDummy ].NY = normal;
					normalArr[ nDummy++ ].Color = nColor;
					normalArr[ nDummy ].X = B.X;
					normalArr[ nDummy ].Y = B.Y;
					normalArr[ nDummy ].Z = B.Z;
					normalArr[ nDummy ].NY = normal;
					normalArr[ nDummy++ ].Color = nColor;
					normalArr[ nDummy ].X = C.X;
					normalArr[ nDummy ].Y = C.Y;
					normalArr[ nDummy ].Z = C.Z;
					normalArr[ nDummy ].NY = normal;
					normalArr[ nDummy++ ].Color = nColor;
					normalArr[ nDummy ].X = B.X;
					normalArr[ nDummy ].Y = B.Y;
					normalArr[ nDummy ].Z = B.Z;
					normalArr[ nDummy ].NY = normal;
					normalArr[ nDummy++ ].Color = nColor;
					normalArr[ nDummy ].X = D.X;
					normalArr[ nDummy ].Y = D.Y;
					normalArr[ nDummy ].Z = D.Z;
					normalArr[ nDummy ].NY = normal;
					normalArr[ nDummy++ ].Color = nColor;
					normalArr[ nDummy ].X = C.X;
					normalArr[ nDummy ].Y = C.Y;
					normalArr[ nDummy ].Z = C.Z;
					normalArr[ nDummy ].NY = normal;
					normalArr[ nDummy++ ].Color = nColor;
				}
			}
			return normalArr;
		}

		/// <summary>
		/// Calculates current strip color.
		/// </summary>
		/// <returns>Color value in argb representation.</returns>
		private int GetStripColor( int cA, int cC1, int cC2, int cC3, int x0, int y0, int i, int j )
		{
			// Checkerboard: a cell gets cC1 when its first-dimension parity differs from x0, cC2
			// when its second-dimension parity differs from y0, the blend cC3 when both differ,
			// and the wall colour cA when neither does. A repeat flag adds 1 to that dimension's
			// index before the parity test, which flips its pattern. Example with both flags false
			// and x0 = y0 = 0: cell (0,0) gets cA, (1,0) cC1, (0,1) cC2 and (1,1) cC3.
			int color = 0;
			if ( m_bRepeatGridFirst == true && m_bRepeatGridSecond == false )
			{
				if ( ( i + 1 ) % 2 != x0 && j % 2 != y0 )
					color = cC3;
				else if ( ( i + 1 ) % 2 != x0 )
					color = cC1;
				else if ( j % 2 != y0 )
					color = cC2;
				else
					color = cA;
			}
			else if ( m_bRepeatGridFirst == false && m_bRepeatGridSecond == true )
			{
				if ( i % 2 != x0 && ( j + 1 ) % 2 != y0 )
					color = cC3;
				else if ( i % 2 != x0 )
					color = cC1;
				else if ( ( j + 1 ) % 2 != y0 )
					color = cC2;
				else
					color = cA;
			}
			else if ( m_bRepeatGridFirst == true && m_bRepeatGridSecond == true )
			{
				if ( ( i + 1 ) % 2 != x0 && ( j + 1 ) % 2 != y0 )
					color = cC3;
				else if ( ( i + 1 ) % 2 != x0 )
					color = cC1;
				else if ( ( j + 1 ) % 2 != y0 )
					color = cC2;
				else
					color = cA;
			}
			else
			{
				if ( i % 2 != x0 && j % 2 != y0 )
					color = cC3;
				else if ( i % 2 != x0 )
					color = cC1;
				else if ( j % 2 != y0 )
					color = cC2;
				else
					color = cA;
			}
			return color;
		}

		/// <summary>
		/// Calculates world plane autohide based on camera location.
		/// </summary>
		internal bool AutoHideWallOn( Axis3DBase axis, int values, CustomDoublePoints wallGridStrips )
		{
			// values is the number of strip values; it is also used as an index, so gridStrips
			// must hold at least that many entries, and at least two in the multi-value path. With
			// no values it just returns the axis's stored m_bAutoHide.
			bool required = false;
			double minValue = 0;
			if ( values < 1 )
				return axis.m_bAutoHide;
			else if ( values < 2 )
			{
				// With one value, the spacing comes from the axis's stored m_dDistance, and the
				// first tick comes from the custom ticks or the major tick values.
				minValue = axis.m_dDistance;
				double firstValue = 0;
				if ( axis.m_bCustomTicksEnabled == true )
					firstValue = axis.m_listSortedCustomAxisTicks[ 0 ].m_dValue;
				else
					firstValue = axis.m_aTickValuesMajor0[ 0 ];
				// Folds the first tick into one period of two spacings, ending with value between
				// d and 2d, or reset to 0 near an even multiple. Example with d = 10: a first tick
				// of 20 folds to 20, is within d/10 of 2d, becomes 0, and gives required = false.
				// A first tick of 10 stays 10, exceeds d/4, and gives required = true.
				double equation = ( minValue * 2 );
				double value = Math.Abs( firstValue % equation );
				if ( minValue < Math.Abs( equation - value ) )
					value = Math.Abs( equation - value );

				if ( axis.m_scaleType == AxisScaleType.Normal )
				{
					if ( Math.Abs( equation - value ) < minValue / 10 )
						value = 0;
					if ( ( minValue / 4 ) < value )
						required = true;
				}
				else
				{
					// On a logarithmic scale the tolerances widen to half a spacing.
					if ( Math.Abs( equation - value ) < minValue / 2 )
						value = 0;
					if ( ( minValue / 2 ) < value )
						required = true;
				}



				// This single-value path stores required itself, not its negation, and returns
				// before m_dDistance is overwritten.
				axis.m_bAutoHide = required;
				return required;
			}
			else
			{
				// Strips are evaluated only when this wall shows strips for every dimension or for
				// the dimension passed in. Otherwise required stays false and minValue stays 0, so
				// the axis ends with m_bAutoHide true and a distance of 0.
				if ( this.m_wallGridStrips == CustomDoublePoints.UnitsNone || this.m_wallGridStrips == wallGridStrips )
				{
					double[] gridStrips = null;
					if ( axis.m_bCustomTicksEnabled == true )
					{
						// Custom ticks contribute their deduplicated values, including hidden
						// ones; otherwise the major tick values are used as they are.
						gridStrips = FetchCustomTickValues( axis.m_listSortedCustomGrids );
					}
					else
					{
						gridStrips = axis.m_aTickValuesMajor0;
					}
					bool cross = false;
					double firstValue = 0;
					bool reverse = axis.m_bReversed;
					bool xAxis = axis is AxisX3D;
					if ( axis.m_scaleType == AxisScaleType.Normal )
					{
						// The tick at the drawing start edge is taken as the first value: index 0
						// for a normal X axis or a reversed Y/Z axis, and the last index
						// otherwise. An exact 0 is replaced by its neighbour and marks cross.
						if ( xAxis )
						{
							if ( reverse )
							{
								firstValue = gridStrips[ values - 1 ];
								if ( firstValue == 0 )
								{
									firstValue = gridStrips[ values - 2 ];
									cross = true;
								}
							}
							else
							{
								firstValue = gridStrips[ 0 ];
								if ( firstValue == 0 )
								{
									firstValue = gridStrips[ 1 ];
									cross = true;
								}
							}
						}
						else
						{
							if ( reverse )
							{
								firstValue = gridStrips[ 0 ];
								if ( firstValue == 0 )
								{
									firstValue = gridStrips[ 1 ];
									cross = true;
								}
							}
							else
							{
								firstValue = gridStrips[ values - 1 ];
								if ( firstValue == 0 )
								{
									firstValue = gridStrips[ values - 2 ];
									cross = true;
								}
							}
						}
						// The spacing is taken from the first two strip values, so evenly spaced
						// values are assumed.
						minValue = gridStrips[ 1 ] - gridStrips[ 0 ];



						double equation = ( minValue * 2 );
						double value = Math.Abs( firstValue % equation );
						if ( minValue < Math.Abs( equation - value ) )
							value = Math.Abs( equation - value );
						if ( Math.Abs( equation - value ) < minValue / 10 )
							value = 0;
						// The same fold-and-tolerance test as the single-value path, but a cross
						// (the first value was 0) always gives required = false.
						if ( ( minValue / 4 ) < value )
						{
							if ( cross == true )
								required = false;
							else
								required = true;
						}

					}
					else
					{
						double firstValueP1 = 0;
						double firstValueP2 = 0;
						if ( xAxis )
						{
							if ( reverse )
							{
								firstValueP1 = gridStrips[ values - 2 ];
								firstValueP2 = gridStrips[ values - 1 ];
							}
							else
							{
								firstValueP1 = gridStrips[ 0 ];
								firstValueP2 = gridStrips[ 1 ];
							}
						}
						else
						{
							if ( reverse )
							{
								firstValueP1 = gridStrips[ 0 ];
								firstValueP2 = gridStrips[ 1 ];
							}
							else
							{
								firstValueP1 = gridStrips[ values - 2 ];
								firstValueP2 = gridStrips[ values - 1 ];
							}
						}


						// Logarithmic axes work in log units: two adjacent end values give the
						// start and the spacing. Example with base 10 and strips 1, 10, 100 on a
						// normal Y axis: p1 = 1 and p2 = 2, so d = 1 and value = 1, which exceeds
						// d/2 and gives required = true.
						double p2 = Math.Log( firstValueP2, axis.m_dLogBase );
						double p1 = Math.Log( firstValueP1, axis.m_dLogBase );

						firstValue = p1;
						minValue = ( p2 - p1 );
						double equation = ( minValue * 2 );
						double value = Math.Abs( firstValue % equation );
						if ( minValue < Math.Abs( equation - value ) )
							value = Math.Abs( equation - value );
						if ( Math.Abs( equation - value ) < minValue / 2 )
							value = 0;
						if ( ( minValue / 2 ) < value )
							required = true;
					}
				}
			}
			// In the multi-value and fallthrough paths, the axis stores the negation of required
			// together with the spacing just found.
			axis.m_bAutoHide = !required;
			axis.m_dDistance = minValue;
			return required;
		}

		internal bool RayIntersects( UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType type, SharpDX.Ray ray, AxisSelectionTypes axisSelect )
		{
			// Caches the ray for IsPositionOver, then delegates hit handling to the base class.
			m_rayUser = ray;
			return base.RayIntersects( e, type, axisSelect, true, false, false );
		}

		public override bool IsPositionOver( int x, int y, bool useDIP = false )
		{
			float fDummyDist;
			// Not a hit without a View3D owner or a renderer. The DIP conversion adjusts x and y,
			// but the hit test itself uses only the cached ray.
			if ( !( m_axisOwner is View3D ) || m_renderingAssetsBroker == null || m_renderingAssetsBroker.m_rd == null )
				return false;

			if ( useDIP == true )
				UserInteractiveObject.DipToPixel( ref x, ref y );

			return IntersectionCheckWall( x, y, m_rayUser, out fDummyDist );
		}

		internal bool IntersectionCheckWall( int X, int Y, SharpDX.Ray ray, out float distance )
		{
			distance = Single.MaxValue;
			// A zero-size box means the wall has not been built or is invisible, so the result is
			// false with distance Single.MaxValue.
			if ( ( m_boxBound.Maximum - m_boxBound.Minimum ).LengthSquared() == 0 )
				return false;

			Vector3 vInt = new Vector3();
			// SharpDX's ray-box test gives the hit point. The distance is computed even when the
			// result is false, so callers should check the result first.
			var result = ray.Intersects( ref m_boxBound, out vInt );
			distance = Vector3.Distance( ray.Position, vInt );
			return result;
		}

		/// <summary>
		/// Defines axis aligned grid lines for the world cube.
		/// </summary>
		internal virtual void GenerateGridLines( out int[] catIndex, out int[] extIndex, out Vector3[] posVertArraX, out Vector3[] posVertArraY, out Vector3[] posVertArraXL, out Vector3[] posVertArraYL )
		{
			// The base wall defines no grid; all outputs are null, so UpdateIndexBuffer builds no
			// grid-line buffers and the strip face stays one cell.
			catIndex = null;
			extIndex = null;
			posVertArraX = null;
			posVertArraY = null;
			posVertArraXL = null;
			posVertArraYL = null;
		}

		protected void UpdateCustomTickIndex( int[] aCatDimIndex, ref int catIndex, double value, CustomAxisTickList list )
		{
			// Records the list index of the first visible tick whose value exactly equals value,
			// then advances catIndex. If the array is already full the index is dropped, and with
			// no match nothing changes.
			for ( int i = 0; i < list.Count; i++ )
			{
				CustomAxisTick element = list[ i ];
				if ( element.m_bVisible == true && element.m_dValue == value )
				{
					if ( catIndex < aCatDimIndex.Length )
						aCatDimIndex[ catIndex++ ] = i;

					return;
				}
			}
		}

		/// <summary>
		/// Determines if the wall needs to be autohidden.
		/// </summary>
		internal bool CalculateAutoHide( Vector3 rCameraPosition )
		{
			// True means the wall should be hidden because the camera is on its outer side. In
			// perspective the vector runs from the centre of the volume face to the camera and is
			// dotted with the outward normal. Example: a Front wall has normal (0,0,-1), so with
			// depth 100 a camera at (0,0,-300) gives a dot of 250 and the wall is hidden, while a
			// camera at (0,0,300) gives -350 and it stays.
			if ( m_bAutoHide )
			{
				Vector3 vHit = new Vector3();
				Vector3 vNormal = this.m_vWallNormal;
				Vector3 Ray = new Vector3();
				bool testResult = false;

				// With no axis owner the result stays false.
				if ( this.m_axisOwner != null )
				{
					View3D view3d = this.m_axisOwner as View3D;
					float fWidth = (float)view3d.m_dimensions.m_dWidth;
					float fHeight = (float)view3d.m_dimensions.m_dHeight;
					float fDepth = (float)view3d.m_dimensions.m_dDepth;

					if ( view3d.Camera.m_eProjection == ProjectionType.Perspective )
					{
						switch ( m_wallType )
						{
							case WallType.Front:
								vHit = new Vector3( 0, 0, -fDepth / 2 );
								break;
							case WallType.Back:
								vHit = new Vector3( 0, 0, fDepth / 2 );
								break;
							case WallType.Left:
								vHit = new Vector3( -fWidth / 2, 0, 0 );
								break;
							case WallType.Right:
								vHit = new Vector3( fWidth / 2, 0, 0 );
								break;
							case WallType.Top:
								vHit = new Vector3( 0, fHeight / 2, 0 );
								break;
							case WallType.Bottom:
								vHit = new Vector3( 0, -fHeight / 2, 0 );
								break;
						}
						Ray = rCameraPosition - vHit;
					}
					else if ( view3d.Camera.m_eProjection == ProjectionType.Orthographic || view3d.Camera.m_eProjection == ProjectionType.OrthographicLegacy )
					{
						// Orthographic projections compare the normal, transformed by the camera's
						// inverse view matrix, against the fixed direction (0,0,-1), independent
						// of the camera position.
						Ray = new Vector3( 0, 0, -1 );
						vNormal = Vector3.TransformNormal( vNormal, view3d.m_camera.m_matInverseView );
					}
					else
						throw new ChartException( this, MessageType.MissingImplementation, "Unknown projection type!", true );

					testResult = ( ( Vector3.Dot( Ray, vNormal ) > 0.0 ) == true );
				}
				return testResult;
			}
			return false;
		}

		/// <summary>
		/// Outward unit normal per wall type, pointing away from the chart volume; any other type
		/// throws ArgumentException.
		/// </summary>
		private static Vector3 DefineNormalVector( WallType wallType )
		{
			Vector3 vNormalFactor;

			switch ( wallType )
			{
				case WallType.Front:
					vNormalFactor = new Vector3( 0, 0, -1 );
					break;
				case WallType.Back:
					vNormalFactor = new Vector3( 0, 0, 1 );
					break;
				case WallType.Left:
					vNormalFactor = new Vector3( -1, 0, 0 );
					break;
				case WallType.Right:
					vNormalFactor = new Vector3( 1, 0, 0 );
					break;
				case WallType.Top:
					vNormalFactor = new Vector3( 0, 1, 0 );
					break;
				case WallType.Bottom:
					vNormalFactor = new Vector3( 0, -1, 0 );
					break;
				default:
					throw new ArgumentException( "Unknown wall type." );
			}

			return vNormalFactor;
		}

		/// <summary>
		/// Occurs when the world has been invalidated, and must 
		/// now update its child instances and later self.
		/// </summary>
		internal override void OnPropertyChanged( object sender, object child, uint type, string description )
		{

			// Material colour is baked into the vertex data, so a change to the material child
			// marks the mesh for rebuild before the change is forwarded with this wall as sender.
			if ( child == this.m_material )
				m_bRebuildMeshNeeded = true;
			base.OnPropertyChanged( this, child, type, description );
		}


		/// <summary>
		/// Validate the resource base.
		/// </summary>
		internal override bool SetNewParent( IChartNodeInt sender )
		{
			// Base invalidation also marks the mesh dirty; the material's PrepareForRendering
			// result widens the returned value but does not set the dirty flag.
			bool bInvalidate = base.SetNewParent( sender );
			m_bRebuildMeshNeeded |= bInvalidate;

			if ( m_material != null )
				bInvalidate |= m_material.PrepareForRendering( this );

			return bInvalidate;
		}


		/// <summary>
		/// Converts Wall to string representation.
		/// </summary>
		public override string ToString()
		{
			return "";
		}


		/// <summary>
		/// Returns the unique strip values of the axis.
		/// </summary>
		internal double[] FetchAxisTickValues( Axis3DBase axis )
		{
			// Removes duplicate major tick values while keeping first-occurrence order; for
			// example [0, 10, 10, 20] becomes [0, 10, 20].
			List<Double> result = new List<Double>();
			foreach ( double value in axis.m_aTickValuesMajor0 )
				if ( !result.Contains( value ) )
					result.Add( value );

			return result.ToArray();
		}

		/// <summary>
		/// Returns the custom ticks values as double array.
		/// </summary>
		internal double[] FetchCustomTickValues( CustomAxisTickList list )
		{
			// Deduplicates the values of every element in the list, hidden ones included, keeping
			// first-occurrence order.
			List<Double> result = new List<Double>();
			foreach ( var element in list )
				if ( !result.Contains( element.m_dValue ) )
					result.Add( element.m_dValue );

			return result.ToArray();
		}

		/// <summary>
		/// Added method for external access
		/// </summary>
		public System.Windows.Media.Color GetGridStripColor1()
		{
			return this.m_colorWallGridDim1UI;
		}
		/// <summary>
		/// Added method for external access
		/// </summary>
		public System.Windows.Media.Color GetGridStripColor2()
		{
			return this.m_colorWallGridDim2UI;
		}
		/// <summary>
		/// Added method for external access
		/// </summary>
		public void SetGridStripColor1( System.Windows.Media.Color color )
		{
			// Updates both colour copies so that serialization and rendering agree, and marks the
			// rebuild because strip colours are baked into the vertices.
			this.m_colorWallGridDim1UI = color;
			this.m_colorWallGridDim1 = this.m_colorWallGridDim1UI.ToColorRD();
			this.m_bRebuildMeshNeeded = true;
			OnPropertyChanged( this, this, 0, "" );
		}
		/// <summary>
		/// Added method for external access
		/// </summary>
		public void SetGridStripColor2( System.Windows.Media.Color color )
		{
			// Same as SetGridStripColor1, for the second strip dimension.
			this.m_colorWallGridDim2UI = color;
			this.m_colorWallGridDim2 = this.m_colorWallGridDim2UI.ToColorRD();
			this.m_bRebuildMeshNeeded = true;
			OnPropertyChanged( this, this, 0, "" );
		}
		#endregion


		#region Property accessors
		/// <summary>
		/// Enables or disables rendering of the wall.
		/// </summary>
		[Description( "Is the wall visible or not." )]
		public bool Visible
		{
			get
			{
				return this.m_bVisible;
			}
			set
			{
				// UpdateIndexBuffer reads this flag and drops all buffers and the bounding box
				// while it is false.
				this.m_bVisible = value;
				OnPropertyChanged( this, this, 0, "" );
			}
		}

		/// <summary>
		/// Enables or disables Autohide for this wall.
		/// </summary>
		[Description( "Hides the wall if it gets between the camera and chart contents." )]
		public bool AutoHide
		{
			get
			{
				return this.m_bAutoHide;
			}
			set
			{
				// Besides this wall, the flag affects how far the floor, ceiling, front and back
				// walls stretch, because they consult their neighbours' CalculateAutoHide.
				this.m_bAutoHide = value;
				OnPropertyChanged( this, this, 0, "" );
			}
		}

		/// <summary>
		/// Thickness of the wall.
		/// </summary>
		[Description( "Thickness of the wall." )]
		public double Thickness
		{
			get
			{
				return m_dThickness;
			}
			set
			{
				// Values below 1 are raised to 1; for example 0.5 becomes 1.
				if ( value < 1 )
				{
					value = 1;
				}
				m_bRebuildMeshNeeded = true;
				m_dThickness = value;
				OnPropertyChanged( this, this, 0, "" );

			}
		}

		/// <summary>
		/// Full transparency of the wall.
		/// </summary>
		[Description( "Transparency of wall" )]
		public bool FullTransparent
		{
			get
			{
				return m_bFullTransparent;
			}
			set
			{
				// Stored and reset by Construct; setting it marks the mesh for rebuild.
				m_bRebuildMeshNeeded = true;
				m_bFullTransparent = value;
				OnPropertyChanged( this, this, 0, "" );

			}
		}

		/// <summary>
		/// Wall material.
		/// </summary>
		[Description( "Wall material." )]
		public Material3D Material
		{
			get
			{
				return this.m_material;
			}
			set
			{
				// A null material is replaced by a default one inside SetMaterial before the
				// change is announced.
				this.SetMaterial( value );
				OnPropertyChanged( this, this, 0, "" );
			}
		}
		#endregion

		/// <summary>
		/// Begin and end coordinate of one strip along a single axis; an array of these describes
		/// all strips of one dimension, in drawing order.
		/// </summary>
		private struct GridPoints
		{
			[Description( "Begin data." )]
			public float begin;
			[Description( "End data." )]
			public float end;
		}
	}
}
