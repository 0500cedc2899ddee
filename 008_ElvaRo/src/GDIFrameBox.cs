using System;
using System.Drawing.Drawing2D;
using ElvaRo;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Views.View3D;

/// <summary>
/// Draws the frame box of a 3D view.
/// </summary>
internal class GDIFrameBox : GDIUi3DTool
{
	//	*******************************************************************
	//		V A R I A B L E S
	//	*******************************************************************

	#region Variables

	/// <summary>
	/// Object describes the box coordinates.
	/// </summary>
	MeshGroup m_frameboxObj;

	#endregion

	//	*******************************************************************
	//		C O N S T R U C T O R   &   I N I T
	//	*******************************************************************
	#region Constructors

	/// <summary>
	/// Constructor.
	/// </summary>
	public GDIFrameBox()
		: this(null, null)
	{
	}

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="owner"></param>
	/// <param name="objSettings"></param>
	public GDIFrameBox(IChartNode owner, FrameBox objSettings)
		: base(owner, objSettings)
	{
	}

	/// <summary>
	/// Called when object is disposed or finalized. 
	/// </summary>
	/// <param name="disposing">When disposing is True, called from Dispose().</param>
	protected override void Dispose( bool disposing )
	{
		// Only managed disposal frees the mesh. The reference is cleared either way so a later
		// Draw rebuilds it.
		if (disposing)
		{
            if (this.m_frameboxObj != null) this.m_frameboxObj.Dispose();
		}
        this.m_frameboxObj = null;
        
		base.Dispose (disposing);
	}

    #endregion

	//	*******************************************************************
	//		P U B L I C   M E T H O D S
	//	*******************************************************************

	#region Public Methods

	internal override void Draw(IRenderingEngine objThis)
	{
		// The mesh is rebuilt when the redraw flag is set or when nothing is cached yet, for
		// example after FreeDrawData.
		if(m_redrawData || this.m_frameboxObj == null)
		{
			this.DrawInternal(objThis);
		}

		// When the style is Off, DrawInternal leaves the mesh null and nothing is rendered.
		if(this.m_frameboxObj != null)
		{
			objThis.RenderMesh(this.m_frameboxObj);
		}
	}


	/// <summary>
	/// Free drawing hardware allocations.
	/// </summary>
	internal override void FreeDrawData()
	{
        // FreeDrawData drops the cached mesh, so the next Draw builds it again.
        MeshGroup.CleanResources(this.m_frameboxObj);
        this.m_frameboxObj = null;
    }

	/// <summary>
	/// Returns reference to object as string.
	/// </summary>
	/// <returns></returns>
	public override string ToString()
	{
		return "";
	}

	#endregion

	//	*******************************************************************
	//		P R I V A T E   &   P R O T E C T E D   M E T H O D S
	//	*******************************************************************

	#region Private and Protected Methods

	private void DrawInternal(IRenderingEngine objThis)
	{
		// The frame dimensions are read from a View3D owner, so any other owner type is refused
		// before any state changes.
		if(!(this.m_owner is ElvaRo.WinForms.Charting.Views.View3D.View3D))
		{
			throw new ArgumentException("Input visual should be of type ElvaRo.Charting.Views.View3D.View3D");
		}
		// Free the previous visual.
		if (this.m_frameboxObj != null)
		{
            // The old mesh is released before the settings check, so a failed check leaves no mesh
            // cached.
            this.m_frameboxObj.Dispose();
		}
        this.m_frameboxObj = null;
		
		FrameBox tFrameBoxSettings = this.m_objSettings as FrameBox;
		if (tFrameBoxSettings == null)
		{
			throw new ArgumentException("Input visual settings should be of type ElvaRo.Charting.Views.View3D.FrameBox");
		}

		// Clearing the flag with no mesh still lets every Draw call back here, because the mesh
		// stays null; each call returns early while the style is Off.
		if(tFrameBoxSettings.StyleInt == FrameBox.FrameBoxStyle.Off)
		{
			this.ClearRedrawFlag();
			return;
		}
			//		***************************************
			//		D R A W    T H E    V I S U A L
			View3D tView3D = this.m_owner as View3D;
           
			PointFloat3D tTargetLocation;
			SizeFloat3D tSize;
			// The box starts at the origin and spans the view dimensions, for example 100 x 50 x
			// 80 gives a box from (0,0,0) to (100,50,80).
			tTargetLocation = new PointFloat3D(
				0,
				0, 
				0
				);
			tSize = new SizeFloat3D(
					(float)tView3D.m_dimensions.m_dWidth,
					(float)tView3D.m_dimensions.m_dHeight, 
					(float)tView3D.m_dimensions.m_dDepth
					);
			GLMesh tmpGLMesh = new GLMesh(tTargetLocation, tSize);
			MeshGroup tmpMeshGroup = tView3D.ConstructLineRectangle(tmpGLMesh, tFrameBoxSettings.LineColorInt);
			this.m_frameboxObj = tmpMeshGroup;
			
			// Cleared only after the new mesh is stored, so an exception above leaves the flag
			// set.
			this.ClearRedrawFlag();
	}

	#endregion

}
