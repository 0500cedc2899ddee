using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Titles;
using SharpDX;
using Color = System.Windows.Media.Color;
using Matrix = SharpDX.Matrix;

namespace ElvaRo.WPF.Charting.Views.ViewPie3D;

/// <summary>
/// Pie slice.
/// </summary>
[Serializable]
[Description("Pie slice.")]
public class PieSlice : HighlightingItemBase, ILegendBoxObjectContainer
{
	// Fields that this class reads and writes and that none of its files declared.
	internal bool m_bHighlightStateJustChanged;

    /// <summary>
    /// True if visible in Legend box, false otherwise.
    /// </summary>
    internal bool m_bShowInLegendBox = true;

    /// <summary>
    /// Slice's title.
    /// </summary>
	/// <exclude/>
	internal SeriesTitle3D m_title;

    /// <summary>
    /// Value's position on the pie 3d.
    /// </summary>
	/// <exclude/>
	internal AlignmentPie3DTitle m_titleAlign;

    /// <summary>
    /// The owner of the item.
    /// </summary>
	[NonSerialized()]
    private ViewPie3D m_pie3d;

    /// <summary>
    /// Slice's color.
    /// </summary>
	[NonSerialized()]
	internal ColorRD m_color = ColorRD.Green;
    /// <summary>
    /// Slice's color.
    /// </summary>
	/// <exclude/>
	internal Color m_colorPieUI;

    /// <summary>
    /// Slice's value.
    /// </summary>
	/// <exclude/>
	internal double m_dValue;


    /// <summary>
    /// Explodes a slice off the center.
    /// </summary>
	/// <exclude/>
	internal bool m_bExplode;

    /// <summary>
    /// Distance from mouse to first touch with a pie 3D.
    /// </summary>
	internal float m_fMouseCollisionDistance = -1;

    /// <summary>
    /// Focal center of the pie 3D.
    /// </summary>
	[NonSerialized()]
	internal Vector3 m_vecFocalCenter = new Vector3(0, 0, 0);
    /// <summary>
    /// Pivot point of the pie 3D.
    /// </summary>
	[NonSerialized()]
	internal Vector3 m_vecPivotPoint = new Vector3(0, 0, 0);

    /// <summary>
    /// Slice's title's movable pivot point.
    /// </summary>
	[NonSerialized()]
	internal Vector3 m_vecTitlePivotPoint = new Vector3(0, 0, 0);

    /// <summary>
    /// Slice's point over the pivot outline on the mouse ray.
    /// </summary>
	[NonSerialized()]
	internal Vector3 m_outlinePoint;

    /// <exclude/>
    [NonSerialized()]
    internal LegendBoxObject m_legendBoxObject = null;
    /// <exclude/>
    [NonSerialized()]
    internal ElvaRo.RenderingEngine.DrawData m_slicePrimitive;

    /// <exclude/>
    [NonSerialized()]
    internal double m_dAngleStart;
    /// <exclude/>
    [NonSerialized()]
    internal double m_dAngleEnd;

    /// <exclude/>
    internal bool m_bBlinkOnMouseOver;

    /// <exclude/>
    [NonSerialized()]
    internal bool m_bUpdateMesh = true;

    /// <exclude/>
    [NonSerialized()]
    internal PieDrawData m_drawData;
    /// <exclude/>
    [NonSerialized()]
    internal bool m_bMouseOver;
    /// <exclude/>
    [NonSerialized()]
    internal ElvaRo.RenderingEngine.DrawData m_ddLegendIcon;
    /// <exclude/>
    [NonSerialized()]
    private Ray ray;

    /// <summary>
    /// Constructor.
    /// </summary>
    public PieSlice()
        : base()
    {
        ConstructorImplementation();
        // The default constructor has no colour argument, so the UI colour is derived from the
        // green default.
        m_colorPieUI = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_color);
    }

    /// <summary>
    /// Constructor.
    /// </summary>
	/// <exclude/>
	public PieSlice(string title, Color color, double value, ViewPie3D owner, bool addToOwner)
        : base(owner)
    {
        ConstructorImplementation();
        m_title.m_strTitleText = title;
        m_dValue = value;
        m_pie3d = owner;

        // The slice is appended to the owner's Values only when asked and an owner exists.
        if (addToOwner && m_pie3d != null)
        {
            m_pie3d.Values.Add(this);
        }

        // SetColor keeps the UI colour and the renderer colour in step.
        ChartTools.SetColorAndUpdateColorRD(ref m_colorPieUI, color, ref m_color);
    }

    /// <exclude/>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Free primitives.
            if (m_legendBoxObject != null) m_legendBoxObject.Dispose();
            if (m_title != null) m_title.Dispose();
            ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_slicePrimitive);
            // m_drawData is expected to be set here; the constructors and deserialization always
            // create it.
            m_drawData.FreeDrawData();
            ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddLegendIcon);
        }

        m_pie3d = null;
        m_title = null;
        m_legendBoxObject = null;
        base.Dispose(disposing);
    }

    /// <exclude />
    internal override void rbriy(ChartNode node)
    {
        // Removal from the view's slice list happens only once this slice is disposed.
        if (IsDisposed && m_Parent != null && m_Parent.Chart != null && m_Parent.Chart.m_viewPie3D.m_listPieItems != null)
        {
            m_Parent.Chart.m_viewPie3D.m_listPieItems.Remove((PieSlice)node);
        }
    }



    /// <summary>
    /// Order matters: the title exists before draw data and the legend object that reference this
    /// slice.
    /// </summary>
    private void ConstructorImplementation()
    {
        CreateTitle();
        m_drawData = new PieDrawData(this);
        m_legendBoxObject = new LegendBoxObject(this);
    }



    /// <exclude/>
    public static implicit operator LegendBoxObject(PieSlice s)
    {
        // A null slice throws here rather than converting to null.
        return s.m_legendBoxObject;
    }


    LegendBoxObject ILegendBoxObjectContainer.getLegendBoxObject()
    {
        return m_legendBoxObject;
    }


    private void CreateTitle()
    {
        this.m_title = new SeriesTitle3D(this, FontUsage.PieSliceTitle);
        this.m_title.m_strTitleText = LocalizationManager.GetString(43751);

        // Title defaults to white text, visible, with localized placeholder text.
        ChartTools.SetColorAndUpdateColorWPF(ref this.m_title.m_color, ColorRD.White, ref this.m_title.m_colorUI);
        this.m_title.m_bVisible = true;
    }


    /// <summary>
    /// Recalculate pie marker position.
    /// </summary>
    /// <param name="pieAngleStart">angle of where to begin (in radians).</param>
    /// <param name="pieAngleEnd">angle of where to end (in radians).</param>
    /// <param name="pieOuterRadius">outer pie radius.</param>
    /// <param name="pieHeight">total pie height (if not flat).</param>
    /// <param name="pieRational">limit for the pie radius.</param>
    internal void RecalculatePie(double pieAngleStart, double pieAngleEnd, double pieOuterRadius, double pieHeight, double pieRational)
    {

        // Caching
        m_dAngleStart = pieAngleStart;
        m_dAngleEnd = pieAngleEnd;
        // Clearing the flag marks the mesh as current for these angles.
        m_bUpdateMesh = false;

        // Release prims.
		ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_slicePrimitive);

        // Recalculate donut inner radius.
        float innerRadius = (float)pieOuterRadius / 2;
        // Radius is half the outer radius, capped at half of pieRational; for example, outer 10
        // and rational 8 give min(5, 4) = 4.
        innerRadius = Math.Min(innerRadius, (float)pieRational / 2);
        float height = (float)pieHeight;

        // One sampling point per degree of arc; a quarter slice (π/2) gives 90, and any sliver
        // gets at least 1.
        int pieArcTotalSamplingPoints = (int)((m_dAngleEnd - m_dAngleStart) / (2 * Math.PI) * 360);

        if (pieArcTotalSamplingPoints < 1)
        {
            pieArcTotalSamplingPoints = 1;
        }

        // Rounding radius is half the given percentage of the height; height 2 at 50 % gives 0.5.
        float roundingRadius = (float)(height * m_pie3d.m_dRoundingPercentage / 200);
        // Rotation to the slice's bisector, so offsets built along +X point through the middle of
        // the slice.
        Matrix rotate = Matrix.RotationY((float)(m_dAngleStart + m_dAngleEnd) / 2f);
        float donutRadius = (float)(innerRadius * m_pie3d.m_dDonutInnerPercent / 100);
        // Half the ring width, so donutRadius + donutSpacing is the ring centre; radius 4 with a
        // 50 % hole gives hole 2, spacing 1, centre 3.
        float donutSpacing = (innerRadius - donutRadius) / 2;

        float explodeOffset;
        if (m_bExplode)
        {
            // The explode offset is a percentage of the radius, applied outward along the
            // bisector.
            explodeOffset = (float)(innerRadius * m_pie3d.m_dExplodePercent / 100);
            m_vecFocalCenter = new Vector3(explodeOffset, 0, 0);
            Vector3.TransformCoordinate(ref m_vecFocalCenter, ref rotate, out m_vecFocalCenter);

            // The title sits 1.2 times the radius out, plus any explode offset.
            m_vecTitlePivotPoint = new Vector3(explodeOffset + innerRadius * 1.2f, 0, 0);
            Vector3.TransformCoordinate(ref m_vecTitlePivotPoint, ref rotate, out m_vecTitlePivotPoint);

            if (m_pie3d.m_enumPieStyle == PieStyle3D.Donut)
            {
                m_vecPivotPoint = new Vector3(explodeOffset + donutRadius + donutSpacing, 0, 0);
                Vector3.TransformCoordinate(ref m_vecPivotPoint, ref rotate, out m_vecPivotPoint);
            }
            else
            {
                m_vecPivotPoint = new Vector3(explodeOffset + innerRadius / 2, 0, 0);
                Vector3.TransformCoordinate(ref m_vecPivotPoint, ref rotate, out m_vecPivotPoint);
            }
        }
        else
        {
            m_vecTitlePivotPoint = new Vector3(innerRadius * 1.2f, 0, 0);
            Vector3.TransformCoordinate(ref m_vecTitlePivotPoint, ref rotate, out m_vecTitlePivotPoint);

            if (m_pie3d.m_enumPieStyle == PieStyle3D.Donut)
            {
                m_vecPivotPoint = new Vector3(donutRadius + donutSpacing, 0, 0);
                Vector3.TransformCoordinate(ref m_vecPivotPoint, ref rotate, out m_vecPivotPoint);
            }
            else
            {
                m_vecPivotPoint = new Vector3(innerRadius / 2, 0, 0);
                Vector3.TransformCoordinate(ref m_vecPivotPoint, ref rotate, out m_vecPivotPoint);
            }
        }
        m_drawData.FreeDrawData();
        switch (m_pie3d.m_enumPieStyle)
        {
            case PieStyle3D.Pie:
                {
                    // Cross-section samples grow with rounding; 0.5 gives 0.5 * 4 + 2 = 4.
                    int pieArcTotalSamplingPoints2 = (int)(roundingRadius * 4f) + 2;
                    m_drawData.m_ddDrawData = m_Chart.m_rd.MakePieSliceDrawData3D(innerRadius, height, roundingRadius, pieArcTotalSamplingPoints, pieArcTotalSamplingPoints2, pieAngleStart, pieAngleEnd, new Vector3(0f, 0f, 0f), m_color, out m_drawData.m_pointCenter, out m_drawData.m_directionStart, out m_drawData.m_directionEnd);
                    break;
                }
            case PieStyle3D.Donut:
                {
                    // Make sure we don't fill the inside black hole.
                    roundingRadius = Math.Min(roundingRadius, donutSpacing);
                    int pieArcTotalSamplingPoints2 = (int)(roundingRadius * 4f) + 2;
                    m_drawData.m_ddDrawData = m_Chart.m_rd.MakePieSliceDrawData3DTorus(innerRadius, donutRadius, height, roundingRadius, pieArcTotalSamplingPoints, pieArcTotalSamplingPoints2, pieAngleStart, pieAngleEnd, new Vector3(0f, 0f, 0f), m_color, out m_drawData.m_pointCenter, out m_drawData.m_directionStart, out m_drawData.m_directionEnd);
                    break;
                }
        }
    }



    /// <exclude/>
    internal virtual bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType type, Ray ray, global::ElvaRo.Common.InternalEnums.PositionOverStatus detail)
    {
        // The ray is stored for use by the hit test that the base call leads to.
        this.ray = ray;
        return base.InteractiveDeviceStateChanged(e, type, detail, true, false, false);
    }


    /// <summary>
    /// Determines whether the specified point is over this series.
    /// </summary>
    /// <param name="x">The x virtual screen coordinate.</param>
    /// <param name="y">The y virtual screen coordinate.</param>
    /// <param name="useDIP">Flag indicating whether the coordinates are in DIP.</param>
    /// <returns>
    /// True if the specified point is over this series; otherwise, false.
    /// </returns>
    /// <exclude />
    public override bool IsPositionOver(int x, int y, bool useDIP = false)
    {
        if (this.m_Chart == null || this.m_Chart.rbiwc == null)
        {
            return false;
        }

        // The out distance is not used by this overload; only the hit result is returned.
        float mouseCollisionDistance = 0f;
        if (useDIP)
        {
            UserInteractiveObject.ConvertIntPairToPx(ref x, ref y);
        }

        // Coordinates are in pixels at this point, since the DIP case has been converted above.
        Ray sliceRay = this.m_Chart.rbiwc.CreatePickRay(new Vector2(x, y));

        return IsPositionOver(x, y, sliceRay, out mouseCollisionDistance);
    }



    /// <exclude />
    internal virtual bool IsPositionOver(int x, int y, Ray ray, out float distanceToMouse)
    {
        // Reset to -1 first, so a failed or skipped test leaves "no hit" on both the out value and
        // the field.
        distanceToMouse = -1;
        m_fMouseCollisionDistance = distanceToMouse;

        if (!m_bUserInteraction || m_Chart == null || m_Chart.m_rd == null)
        {
            return false;
        }

        float distance;
        distance = m_Chart.m_rd.IsMouseOver3DPieSlice(m_bExplode, m_vecFocalCenter, m_drawData.m_ddDrawData, ref ray, m_pie3d.m_camera.cameraLocation, out m_outlinePoint, out m_fMouseCollisionDistance);
        // float.MaxValue from the intersection means no hit.
        if (distance < float.MaxValue)
        {
            distanceToMouse = distance;
            return true;
        }
        return false;
    }



    [OnDeserialized]
    private void OnDeserializedMethod(StreamingContext context)
    {
        // All NonSerialized state is rebuilt after load, and the mesh is flagged for regeneration.
        m_legendBoxObject = new LegendBoxObject(this);
        m_bUpdateMesh = true;
        m_drawData = new PieDrawData(this);
        m_vecFocalCenter = new Vector3(0, 0, 0);
        m_vecPivotPoint = new Vector3(0, 0, 0);
        m_vecTitlePivotPoint = new Vector3(0, 0, 0);
        // Renderer colours are NonSerialized; they are restored from the serialized UI colours.
        m_color = m_colorPieUI.ToColorRD();
        m_title.m_color = m_title.m_colorUI.ToColorRD();
    }




    /// <summary>
    /// Set subnode owners.
    /// </summary>
    /// <exclude/>
    [Description("Set subnode owners.")]
    internal override bool SetNewParent(IChartNodeInt internalOwner)
    {
        bool bChanged = false;

        bChanged = base.SetNewParent(internalOwner);

        if (m_drawData == null) m_drawData = new PieDrawData(this);

        // The first call with a foreign owner only records the view and returns true; title
        // propagation happens on a later call.
        if (m_pie3d == null && internalOwner != this)
        {
            m_pie3d = (ViewPie3D)internalOwner;
            return true;
        }
        else
        {
            if (m_title != null) bChanged |= m_title.SetNewParent(this);
            // Any subnode change forces the mesh to be rebuilt.
            m_bUpdateMesh |= bChanged;
            return bChanged;
        }
    }


    private void SetTitleI(SeriesTitle3D title)
    {
        m_title = title;
        if (m_title != null)
        {
            m_title.SetNewParent(this);
        }
        else
        {
            // A null title is replaced by a fresh default title rather than left null.
            CreateTitle();
        }
    }


    private void SetValue(double value)
    {
        m_dValue = value;
        m_bUpdateMesh = true;
        if (m_pie3d != null)
        {
            // A value change alters every slice's angles, so the owner recomputes all slices, not
            // just this one.
            m_pie3d.FreePieDrawData();
        }
    }


    /// <summary>
    /// Returns the string that represents the current object.
    /// </summary>
    /// <returns>A string that represents the current object.</returns>
    public override string ToString()
    {
        return "";
    }


    /// <summary>
    /// Pie slice title.
    /// </summary>
	[Description("Pie slice title.")]
    public SeriesTitle3D Title
    {
        get
        {
            return m_title;
        }
        set
        {
            SetTitleI(value);
            OnPropertyChanged(this, this, (uint)GlobalFlags.DataReset, "");
        }
    }


    /// <summary>
    /// Name alignment.
    /// </summary>
	[Description("Name alignment.")]
    public AlignmentPie3DTitle TitleAlignment
    {
        get
        {
            return m_titleAlign;
        }
        set
        {
            m_titleAlign = value;
            OnPropertyChanged(this, this, (uint)GlobalFlags.DataReset, "");
        }
    }


    /// <summary>
    /// Pie slice color.
    /// </summary>
	[Description("Pie slice color.")]
    public Color Color
    {
        get
        {
            return m_colorPieUI;
        }
        set
        {
            ChartTools.SetColorAndUpdateColorRD(ref m_colorPieUI, value, ref m_color);
            OnPropertyChanged(this, this, (uint)GlobalFlags.DataReset, "");
        }
    }


    /// <summary>
    /// Pie slice value.
    /// </summary>
	[Description("Pie slice value.")]
    public double Value
    {
        get
        {
            return m_dValue;
        }
        set
        {
            SetValue(value);
            OnPropertyChanged(this, this, (uint)GlobalFlags.DataReset, "");
        }
    }


    /// <summary>
    /// Expand slice a bit further from center.
    /// </summary>
	[Description("Expand slice a bit further from center.")]
    public bool Explode
    {
        get
        {
            return m_bExplode;
        }
        set
        {
            m_bExplode = value;
            OnPropertyChanged(this, this, (uint)GlobalFlags.DataReset, "");
        }
    }



    /// <summary>
    /// Blinks the series color when user interactive device is over it.
    /// </summary>
	[Description("Blinks the series color when user interactive device is over it.")]
    public bool BlinkOnOver
    {
        get
        {
            // Get value.
            return this.m_bBlinkOnMouseOver;

        }
        set
        {
            // Set value.
            this.m_bBlinkOnMouseOver = value;
            OnPropertyChanged(this, this, (uint)GlobalFlags.ViewUpdate, "");
        }
    }



    /// <summary>
    /// Enlists the series title text in Legend box of the chart.
    /// </summary>
	[Description("Enlists the series title text in Legend box of the chart.")]
	public bool ShowInLegendBox
	{
		get
		{
			return m_bShowInLegendBox;
		}
		set
		{
			m_bShowInLegendBox = value;
			// Only the legend box needs updating; the slice mesh is unaffected.
			OnPropertyChanged(this, this, (uint)GlobalFlags.LegendBoxUpdate, "");
		}
    }
}
