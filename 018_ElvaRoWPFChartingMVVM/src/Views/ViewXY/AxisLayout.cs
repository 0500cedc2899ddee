using System;
using ElvaRo.Common.InternalExtensions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
  #region class AxisLayout

  /// <summary> Axis layout. </summary>
  [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
  [Serializable]
  [Description("Axis layout.")]
  public class AxisLayout : ChartNode, IChartNodeInt
  {
    #region private functions

    private void ResetValues(bool value)
    {
      // The field still holds the old value at this point, so the auto margins are invalidated
      // only on a real change and only when the view allows updates.
      if ((true == m_chart.IsValidRef(false)) && (m_bAutoAdjustMargins != value))
        m_chart.ReleaseAssets(false);
      m_bAutoAdjustMargins = value;
    }

    private void InitializeSegments()
    {
      // Setting Segments fires the change callback, which makes this new collection the segment
      // list. That replaces the list created by the field initializer.
      Segments = new SegmentCollection();
      // Covers the case where the callback has not filled the list, so that the field and the
      // property still refer to the same collection.
      if (null == m_listYAxisSegments)
      {
        m_listYAxisSegments = new SegmentCollection();
        SetCurrentValue(SegmentsProperty, m_listYAxisSegments);
      }
      // A new layout always starts with exactly one segment.
      m_listYAxisSegments.Add(new YAxisSegment(this));
    }

    #endregion

    [System.Runtime.Serialization.OnDeserialized()]
    protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
    {
      // These runtime layout rectangles are not serialized, so they are null after deserialization
      // and must be recreated here.
      rcToIgnore = new RectangleRD();
      m_rcAutoAdjustedMargins = new RectangleRD();
    }

    #region fields

    /// <summary> Y-axis index to be used when Y-grid strips are filled </summary>
    internal int m_iYGridAxisIndex;
    /// <summary> X-axis index to be used when X-grid strips are filled </summary>
    internal int m_iXGridAxisIndex;
    /// <summary> Axis grid strips. </summary>
    internal XYAxisGridStrips m_axisGridStrips;
    /// <summary> Grid visibility order. </summary>
    internal GridVisibilityOrder m_gridVisibilityOrder;
    /// <summary> Autoplace Xaxis Title. </summary>
    internal bool m_bXAxisTitleAutoplacement = true;
    /// <summary> Autoplace Yaxis Title. </summary>
    internal bool m_bYAxisTitleAutoplacement = true;
    /// <summary> Automatically adjust margins for axes (True/False) </summary>
    internal bool m_bAutoAdjustMargins = true;
    /// <summary> AutoAdjustAxisGap: Pixel amount gap between axes area and axes labels in auto adjust margins mode </summary>
    internal double m_dAutoAdjustAxisGap = 5;
    /// <summary> To where axes are placed automatically. </summary>
    internal YAxisAutoPlacement m_YAxisAutoPlacement = YAxisAutoPlacement.AllLeft;
    /// <summary> To where axes are placed automatically. </summary>
    internal XAxisAutoPlacement m_XAxisAutoPlacement = XAxisAutoPlacement.AllBottom;
    /// <summary> Grouping of Y axes (stacked vs layered). </summary>
    internal YAxesLayout m_YAxesLayout = YAxesLayout.Layered;
    /// <summary> Gap between stacked segments. </summary>
    internal int m_iSegmentsGap = 20;
    /// <summary> If gap is enlarged if there's not enough vertical area to give equal space to all segments. </summary>
    internal bool m_bAutoShrinkSegmentsGap = true;
    /// <summary>
    /// Computed layout state only. It is rebuilt in OnDeserialized rather than stored.
    /// </summary>
    [NonSerialized]
    internal RectangleRD rcToIgnore;
    /// <summary> Automatic margins. </summary>
    [NonSerialized]
    internal RectangleRD m_rcAutoAdjustedMargins;
    /// <summary> List of segments in case of stacked Y-axis. </summary>
    internal SegmentCollection m_listYAxisSegments = new SegmentCollection();

    #endregion

    #region properties

    #region public properties

    /// <summary> Gets or sets if place x-axis title automatically. If enabled overwrites x-axis' Title and Units two properties: VerticalAlign and DistanceToAxis. This is a dependency property. </summary>
    [Description("Gets or sets if place x-axis title automatically. If enabled overwrites x-axis' Title and Units two properties: VerticalAlign and DistanceToAxis. This is a dependency property.")]
    [DefaultValue(true)]
    public bool XAxisTitleAutoPlacement
    {
      get { return (bool)GetValue(XAxisTitleAutoPlacementProperty); }
      set { SetValue(XAxisTitleAutoPlacementProperty, value); }
    }
    /// <summary> Gets or sets if place y-axis title automatically. If enabled overwrites y-axis' Title and Units two properties: HorizontalAlign and DistanceToAxis. This is a dependency property. </summary>
    [DefaultValue(true)]
    [Description("Gets or sets if place y-axis title automatically. If enabled overwrites y-axis' Title and Units two properties: HorizontalAlign and DistanceToAxis. This is a dependency property.")]
    public bool YAxisTitleAutoPlacement
    {
      get { return (bool)GetValue(YAxisTitleAutoPlacementProperty); }
      set { SetValue(YAxisTitleAutoPlacementProperty, value); }
    }
    /// <summary> Gets or sets if calculate margins automatically. This is a dependency property. </summary>
    [Description("Gets or sets if calculate margins automatically. This is a dependency property.")]
    [DefaultValue(true)]
    public bool AutoAdjustMargins
    {
      get { return (bool)GetValue(AutoAdjustMarginsProperty); }
      set { SetValue(AutoAdjustMarginsProperty, value); }
    }
    /// <summary> Gets or sets auto adjust axis gap. This is a dependency property. </summary>
    [Description("Gets or sets auto adjust axis gap. This is a dependency property.")]
    [DefaultValue(5d)]
    public double AutoAdjustAxisGap
    {
      get { return (double)GetValue(AutoAdjustAxisGapProperty); }
      set { SetValue(AutoAdjustAxisGapProperty, value); }
    }
    /// <summary> Gets or sets Y axes auto placement. This is a dependency property. </summary>
    [Description("Gets or sets Y axes auto placement. This is a dependency property.")]
    [DefaultValue(YAxisAutoPlacement.AllLeft)]
    public YAxisAutoPlacement YAxisAutoPlacement
    {
      get { return (YAxisAutoPlacement)GetValue(YAxisAutoPlacementProperty); }
      set { SetValue(YAxisAutoPlacementProperty, value); }
    }
    /// <summary> Gets or sets X axes auto placement. This is a dependency property. </summary>
    [Description("Gets or sets X axes auto placement. This is a dependency property.")]
    [DefaultValue(XAxisAutoPlacement.AllBottom)]
    public XAxisAutoPlacement XAxisAutoPlacement
    {
      get { return (XAxisAutoPlacement)GetValue(XAxisAutoPlacementProperty); }
      set { SetValue(XAxisAutoPlacementProperty, value); }
    }
    /// <summary> Gets or sets Y axis mode, when there's several Y axes defined. This is a dependency property. </summary>
    [Description("Gets or sets Y axis mode, when there's several Y axes defined. This is a dependency property. ")]
    [DefaultValue(YAxesLayout.Layered)]
    public YAxesLayout YAxesLayout
    {
      get { return (YAxesLayout)GetValue(YAxesLayoutProperty); }
      set { SetValue(YAxesLayoutProperty, value); }
    }
    /// <summary> Gets or sets the distance between the axes in pixels if YAxesLayout is Stacked. This is a dependency property. </summary>
    [Description("Gets or sets gap between Y axes. This is a dependency property.")]
    [DefaultValue(20)]
    public int StackedYAxesGap
    {
      // StackedYAxesGap and SegmentsGap are two names for the same dependency property. Setting
      // either one changes both, and both go through the same 0–200 clamp.
      get { return (int)GetValue(SegmentsGapProperty); }
      set { SetValue(SegmentsGapProperty, value); }
    }
    /// <summary> Gets or sets whether the space between the axes is automatically narrowed so that the updated axes fit the screen if YAxesLayout is Stacked. This is a dependency property. </summary>
    [Description("Gets or sets if automatically shrink stacked Y axes gap so that all Y axes can fit in graph. This is a dependency property.")]
    [DefaultValue(true)]
    public bool AutoShrinkYAxesGap
    {
      // AutoShrinkYAxesGap and AutoShrinkSegmentsGap share one dependency property.
      get { return (bool)GetValue(AutoShrinkSegmentsGapProperty); }
      set { SetValue(AutoShrinkSegmentsGapProperty, value); }
    }
    /// <summary> Gets or sets Y-grid fill axis index. This is a dependency property. </summary>
    [Description("Gets or sets Y-grid fill axis index. This is a dependency property.")]
    [DefaultValue(0)]
    public int YGridStripAxisIndexLayered
    {
      get { return (int)GetValue(YGridStripAxisIndexLayeredProperty); }
      set { SetValue(YGridStripAxisIndexLayeredProperty, value); }
    }
    /// <summary> Gets or sets X-grid fill axis index. This is a dependency property. </summary>
    [Description("Gets or sets X-grid fill axis index. This is a dependency property.")]
    [DefaultValue(0)]
    public int XGridStripAxisIndex
    {
      get { return (int)GetValue(XGridStripAxisIndexProperty); }
      set { SetValue(XGridStripAxisIndexProperty, value); }
    }
    /// <summary> Gets or sets axis grid strip. This is a dependency property. </summary>
    [Description("Gets or sets axis grid strip. This is a dependency property.")]
    [DefaultValue(XYAxisGridStrips.None)]
    public XYAxisGridStrips AxisGridStrips
    {
      get { return (XYAxisGridStrips)GetValue(AxisGridStripsProperty); }
      set { SetValue(AxisGridStripsProperty, value); }
    }
    /// <summary> Gets or sets grid visibility order. This is a dependency property. </summary>
    [Description("Gets or sets grid visibility order. This is a dependency property.")]
    [DefaultValue(GridVisibilityOrder.BehindSeries)]
    public GridVisibilityOrder GridVisibilityOrder
    {
      get { return (GridVisibilityOrder)GetValue(GridVisibilityOrderProperty); }
      set { SetValue(GridVisibilityOrderProperty, value); }
    }
    /// <summary> Gets or sets the distance between the bands. This is a dependency property. </summary>
    [Description("Gets or sets gap between segments. This is a dependency property.")]
    [DefaultValue(20)]
    public int SegmentsGap
    {
      get { return (int)GetValue(SegmentsGapProperty); }
      set { SetValue(SegmentsGapProperty, value); }
    }
    /// <summary> Gets or sets whether the space between the segments is automatically narrowed so that the updated axes fit the screen. This is a dependency property. </summary>
    [Description("Gets or sets if automatically shrink stacked segments gap so that all Y axes can fit in graph. This is a dependency property.")]
    [DefaultValue(true)]
    public bool AutoShrinkSegmentsGap
    {
      get { return (bool)GetValue(AutoShrinkSegmentsGapProperty); }
      set { SetValue(AutoShrinkSegmentsGapProperty, value); }
    }
    #region SegmentsProperty
    /// <summary>Gets or sets Segments list. This is a dependency property.</summary>
    [Category("Chart")]
    [Description("Gets or sets Segments list. This is a dependency property.")]
    public SegmentCollection Segments
    {
      get { return GetValue(SegmentsProperty) as SegmentCollection; }
      set { SetValue(SegmentsProperty, value); }
    }
    private static void s_SegmentsPropertyHasChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      AxisLayout al = sender as AxisLayout;
      SegmentCollection newValue = e.NewValue as SegmentCollection;
      SegmentCollection oldValue = e.OldValue as SegmentCollection;
      if (newValue != oldValue)
      {
        // The field is switched to the new collection before the old one is detached, so every
        // later call sees the new list. A null value leaves the list null, and AutoSetGaps then
        // returns false.
        al.m_listYAxisSegments = newValue;
        if (null != oldValue)
        {
          // Detaches the old collection so it no longer refers back to this layout and no longer
          // inherits its defaults.
          oldValue.Owner.Target = null;
          oldValue.UnHookCollectionChangedHandler();
        }
        if (null != newValue)
        {
          // The new collection and each of its segments are attached to this layout before the
          // axis draw data is dropped.
          newValue.Owner.Target = al;
          newValue.HookCollectionChangedHandler();
          foreach (YAxisSegment axisSeries in newValue)
            axisSeries.SetSubNodeOwners(al);
        }
        if (null != al.m_owner)
          (al.m_owner as ViewXY).FreeAxesDrawData();
        al.InvalidateChart();
      }

    }
    #endregion


    #endregion

    #endregion

    #region constructors

    /// <summary> Create a new instance of AxisLayout without an owner reference.</summary>
    public AxisLayout()
    {
      InitializeSegments();

    }

    /// <summary> Create a new instance of AxisLayout holding a reference to the owner view. </summary>
    /// <param name="owner">Owner (ViewBase). Needed to access chart update functions.</param>
    public AxisLayout(ViewXY owner)
      : base(owner)
    {
      InitializeSegments();
    }

    #endregion

    #region public methods

    /// <summary>To free unmanaged resources this class holds.</summary>
    protected override void Dispose(bool disposing)
    {
      // The segment collection is disposed only on an explicit Dispose, not from a finalizer.
      if (disposing)
      {
        if (null != m_listYAxisSegments)
          m_listYAxisSegments.DisposeAllAndClear();
      }

      base.Dispose(disposing);
    }

    public override string ToString()
    {
      return string.Empty;
    }
    #endregion

    #region methods employed by the library, make public if absolutely needed

    /// <summary> Adjust gaps between axes so they fit. </summary>
    /// <returns>True if gaps were changed. False if no change.</returns>
    internal bool AutoSetGaps(ViewXY owner)
    {
      if (null == owner) return false;
      // The owner view may not be linked yet, so this links it from the passed owner. If it is
      // still missing after that, nothing can be laid out.
      if (null == m_chart) SetSubNodeOwners(owner);
      if (null == m_chart)
        return false;
      if (null == m_listYAxisSegments) return false;
      // Holds the index of the last segment, not the count. An empty collection gives -1, and the
      // method returns false without touching any segment.
      int iSegmentsCount = m_listYAxisSegments.Count - 1;
      if (iSegmentsCount < 0) return false;

      bool bSomethingChanged = false;
      // Sums the segments' relative heights as weights. Segments whose weight is zero or less are
      // not counted as non-empty, so no gap is reserved for them.
      double dTotalHeight = 0;
      int iNonEmptySegmentsCount = 0;
      for (int i = 0; i <= iSegmentsCount; i++)
      {
        double dHeight = m_listYAxisSegments[i].m_dHeight;
        dTotalHeight += dHeight;
        if (dHeight > 0)
          iNonEmptySegmentsCount++;
      }
      // The pixel height shared among the segments: the view height minus the top and bottom
      // margins, one gap between each pair of non-empty segments, and 2 pixels for the one-pixel
      // insets at the top and bottom. For example, 600 - 30 - 50 - (3 - 1) * 20 - 2 = 478.
      double m_dAvailableHeights = m_chart.m_iClientSizeH - owner.m_iMarginTop - owner.m_iMarginBottom - (iNonEmptySegmentsCount - 1) * m_iSegmentsGap - 2;
      // The legend box margin arrays are indexed per segment, so they must have at least as many
      // entries as there are segments.
      if (owner.m_bAutoSpaceLegendBoxes)
      {
        for (int i = 0; i <= iSegmentsCount; i++)
        {
          m_dAvailableHeights -= m_chart.m_legendBoxLayoutCalculator.m_afMaxGraphTopLegendBoxHeights[i];
          m_dAvailableHeights -= m_chart.m_legendBoxLayoutCalculator.m_afMaxGraphBottomLegendBoxHeights[i];
        }
      }
      // Clamped so that a view too small for its margins and gaps gives zero-height segments
      // rather than negative ones.
      if (m_dAvailableHeights < 0) m_dAvailableHeights = 0;
      // The first segment starts one pixel below the top margin. This matches the 2 pixels
      // reserved above.
      int iTop = owner.m_iMarginTop + 1;
      int m_iHeight = 0;
      // Every segment but the last is sized here. The last one takes whatever height remains, so
      // rounding errors don't pile up into a gap above the bottom margin.
      for (int i = 0; i < iSegmentsCount; i++)
      {
        if (owner.m_bAutoSpaceLegendBoxes)
        {
          iTop += (int)m_chart.m_legendBoxLayoutCalculator.m_afMaxGraphTopLegendBoxHeights[i];
        }
        bSomethingChanged |= m_listYAxisSegments[i].m_iTop != iTop;
        m_listYAxisSegments[i].m_iTop = iTop;

        // Proportional share, rounded to the nearest pixel. With weights 1, 1 and 2 (total 4) and
        // 478 pixels, the first gets (int)(0.25 * 478 + 0.5) = 120.
        m_iHeight = (int)(m_listYAxisSegments[i].m_dHeight / dTotalHeight * m_dAvailableHeights + 0.5);
        bSomethingChanged |= m_listYAxisSegments[i].m_iPixelHeight != m_iHeight;
        m_listYAxisSegments[i].m_iPixelHeight = m_iHeight;
        // Only a segment with height adds its height and a gap to the running top. This matches
        // the non-empty count used for the gaps at the top of the method.
        if (0 < m_listYAxisSegments[i].m_iPixelHeight)
        {
          iTop += m_listYAxisSegments[i].m_iPixelHeight;
          iTop += m_iSegmentsGap;
        }
        if (owner.m_bAutoSpaceLegendBoxes)
        {
          iTop += (int)m_chart.m_legendBoxLayoutCalculator.m_afMaxGraphBottomLegendBoxHeights[i];
        }
      }
      if (owner.m_bAutoSpaceLegendBoxes)
      {
        iTop += (int)m_chart.m_legendBoxLayoutCalculator.m_afMaxGraphTopLegendBoxHeights[iSegmentsCount];
      }
      // Continuing the example, the segments start at 31 and 171, and the last starts at 311.
      bSomethingChanged |= m_listYAxisSegments[iSegmentsCount].m_iTop != iTop;
      m_listYAxisSegments[iSegmentsCount].m_iTop = iTop;
      // The last segment reaches down to one pixel above the bottom margin, but only if its Height
      // is positive. In the example, 600 - 50 - 311 - 1 = 238, which equals 478 - 120 - 120.
      m_iHeight = m_listYAxisSegments[iSegmentsCount].Height > 0 ? m_chart.m_iClientSizeH - owner.m_iMarginBottom - iTop - 1 : 0;
      if (owner.m_bAutoSpaceLegendBoxes)
      {
        m_iHeight -= (int)m_chart.m_legendBoxLayoutCalculator.m_afMaxGraphBottomLegendBoxHeights[iSegmentsCount];
      }
      bSomethingChanged |= m_listYAxisSegments[iSegmentsCount].m_iPixelHeight != m_iHeight;
      m_listYAxisSegments[iSegmentsCount].m_iPixelHeight = m_iHeight;

      // Legend margins or a small view can push the remaining height below zero, so it is clamped
      // here. The change flag above was computed before this clamp.
      if (m_listYAxisSegments[iSegmentsCount].m_iPixelHeight < 0)
        m_listYAxisSegments[iSegmentsCount].m_iPixelHeight = 0;
      return bSomethingChanged;
    }


    /// <summary> This function is called when object gets a reference to parent object.</summary>
    internal override bool SetSubNodeOwners(IChartNodeInt parent)
    {
      // Passes initialization on to every segment and skips null entries. The result is true if
      // the base or any segment reports a change.
      bool bSomethingChanged = base.SetSubNodeOwners(parent);
      if (null != m_listYAxisSegments)
        foreach (YAxisSegment segment in m_listYAxisSegments)
          if (null != segment)
            bSomethingChanged |= segment.SetSubNodeOwners(this);
      return bSomethingChanged;
    }

    /// <summary> Creates a new instance of this freezable. </summary>
    protected override Freezable CreateInstanceCore()
    {
      // A Freezable clone starts from a fresh instance with no owner and one default segment.
      return new AxisLayout();
    }
    #endregion

    #region static callbacks

    #region XAxisTitleAutoPlacement
    /// <summary>XAxisTitleAutoPlacement value has changed</summary>
    internal static void HasChanged_XAxisTitleAutoPlacement(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      AxisLayout sender = (AxisLayout)o;
      bool newValue = (bool)e.NewValue;
      // Each change callback copies the value into a field for fast internal reads. Returning on
      // an equal value avoids a redundant refresh of the chart.
      if (sender.m_bXAxisTitleAutoplacement == newValue) return;
      sender.m_bXAxisTitleAutoplacement = newValue;
      // Title placement affects the margins, so the auto margins are flagged for recalculation.
      sender.InvalidateChart((uint)InvalidateChartFlags.Layout);
    }
    #endregion

    #region YAxisTitleAutoPlacement
    /// <summary>YAxisTitleAutoPlacement value has changed</summary>
    internal static void HasChanged_YAxisTitleAutoPlacement(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      AxisLayout sender = (AxisLayout)o;
      bool newValue = (bool)e.NewValue;
      if (sender.m_bYAxisTitleAutoplacement == newValue) return;
      sender.m_bYAxisTitleAutoplacement = newValue;
      sender.InvalidateChart((uint)InvalidateChartFlags.Layout);
    }
    #endregion

    #region AutoAdjustMargins
    /// <summary>AutoAdjustMargins value has changed</summary>
    internal static void HasChanged_AutoAdjustMargins(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      AxisLayout sender = (AxisLayout)o;
      bool newValue = (bool)e.NewValue;
      if (sender.m_bAutoAdjustMargins == newValue) return;
      sender.ResetValues(newValue);
      sender.InvalidateChart((uint)InvalidateChartFlags.Layout);
    }
    #endregion

    #region AutoAdjustAxisGap
    /// <summary>AutoAdjustAxisGap value has changed</summary>
    internal static void HasChanged_AutoAdjustAxisGap(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      AxisLayout sender = (AxisLayout)o;
      double newValue = (double)e.NewValue;
      if (sender.m_dAutoAdjustAxisGap == newValue) return;
      sender.m_dAutoAdjustAxisGap = newValue;
      sender.InvalidateChart((uint)InvalidateChartFlags.Layout);
    }
    #endregion

    #region YAxisAutoPlacement
    /// <summary>YAxisAutoPlacement value has changed</summary>
    internal static void HasChanged_YAxisAutoPlacement(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      AxisLayout sender = (AxisLayout)o;
      YAxisAutoPlacement newValue = (YAxisAutoPlacement)e.NewValue;
      if (sender.m_YAxisAutoPlacement == newValue) return;
      sender.m_YAxisAutoPlacement = newValue;
      sender.InvalidateChart((uint)InvalidateChartFlags.Layout);
    }
    #endregion

    #region XAxisAutoPlacement
    /// <summary>XAxisAutoPlacement value has changed</summary>
    internal static void HasChanged_XAxisAutoPlacement(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      AxisLayout sender = (AxisLayout)o;
      XAxisAutoPlacement newValue = (XAxisAutoPlacement)e.NewValue;
      if (sender.m_XAxisAutoPlacement == newValue) return;
      sender.m_XAxisAutoPlacement = newValue;
      sender.InvalidateChart((uint)InvalidateChartFlags.Layout);
    }
    #endregion

    #region YAxesLayout
    /// <summary>YAxesLayout value has changed</summary>
    internal static void HasChanged_YAxesLayout(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      AxisLayout sender = (AxisLayout)o;
      YAxesLayout newValue = (YAxesLayout)e.NewValue;
      if (sender.m_YAxesLayout == newValue) return;
      sender.m_YAxesLayout = newValue;
      ViewXY v = sender.m_owner as ViewXY;
      // Stacked and Segmented layouts can't be combined with a fixed aspect ratio. Only a non-Free
      // ratio on an existing view triggers the revert.
      if ((sender.m_YAxesLayout == YAxesLayout.Stacked || sender.m_YAxesLayout == YAxesLayout.Segmented)
        && (null != v && null != v.m_zoomPanOptions && null != v.m_zoomPanOptions.m_aspectRatio
        && v.m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off))
      {
        sender.m_chart.HandleChartMessage(
          MessageSeverity.Warning,
          MessageType.InvalidPropertySetting,
          sender,
          "ViewXY.AxisLayout.YAxesLayout can not be assigned the value 'Stacked' or 'Segmented' when ViewXY aspect ratio is other than 'Free'. Resetting to 'Layered'.\r\n" +
          "Current ViewXY aspect ratio: " + v.m_zoomPanOptions.m_aspectRatio.m_aspectRatio + ".",
          "", false, null);
        // The field is set before SetCurrentValue. When the callback re-enters with Layered, it
        // then matches the field and returns early, so the warning is not posted twice.
        sender.m_YAxesLayout = YAxesLayout.Layered;
        // SetCurrentValue changes the effective value without replacing a binding or local value
        // set on the property.
        sender.SetCurrentValue(AxisLayout.YAxesLayoutProperty, YAxesLayout.Layered);
        return;
      }
      // Axis and series draw data are dropped only after the layout has been accepted. A rejected value returns
      // above without refreshing the view.
      if (null != v)
      {
        v.FreeAxesDrawData();
        v.FreeAllSeriesDrawData(false);
      }
      sender.InvalidateChart();
    }
    #endregion

    #region SegmentsGap
    /// <summary>SegmentsGap value has changed</summary>
    internal static void HasChanged_SegmentsGap(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      AxisLayout sender = (AxisLayout)o;
      int newValue = (int)e.NewValue;
      if (sender.m_iSegmentsGap == newValue) return;
      sender.m_iSegmentsGap = newValue;
      // Series and axis draw data are dropped, only when an owner view exists.
      if (null != sender.m_owner)
      {
        (sender.m_owner as ViewXY).FreeAllSeriesDrawData(false);
        (sender.m_owner as ViewXY).FreeAxesDrawData();
      }
      sender.InvalidateChart();
    }
    /// <summary>SegmentsGap coerce callback</summary>
    internal static object Coerce_SegmentsGap(DependencyObject o, object value)
    {
      // Keeps the gap within 0 to 200 pixels. For example, -5 becomes 0 and 350 becomes 200,
      // before the change callback sees the value.
      int val = (int)value;
      if (val < 0) val = 0;
      else if (val > 200) val = 200;
      return val;
    }
    #endregion

    #region AutoShrinkSegmentsGap
    /// <summary>AutoShrinkSegmentsGap value has changed</summary>
    internal static void HasChanged_AutoShrinkSegmentsGap(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      AxisLayout sender = (AxisLayout)o;
      bool newValue = (bool)e.NewValue;
      if (sender.m_bAutoShrinkSegmentsGap == newValue) return;
      sender.m_bAutoShrinkSegmentsGap = newValue;
      sender.InvalidateChart((uint)InvalidateChartFlags.Layout);
    }
    #endregion

    #region YGridStripAxisIndexLayered
    /// <summary>YGridStripAxisIndexLayered value has changed</summary>
    internal static void HasChanged_YGridStripAxisIndexLayered(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      AxisLayout sender = (AxisLayout)o;
      int newValue = (int)e.NewValue;
      if (sender.m_iYGridAxisIndex == newValue) return;
      sender.m_iYGridAxisIndex = newValue;
      if (null != sender.m_owner)
        (sender.m_owner as ViewXY).FreeAxesDrawData();
      sender.InvalidateChart();
    }
    #endregion

    #region XGridStripAxisIndex
    /// <summary>X-axis index has changed</summary>
    internal static void HasChanged_XGridStripAxisIndex(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      AxisLayout sender = (AxisLayout)o;
      int newValue = (int)e.NewValue;
      if (sender.m_iXGridAxisIndex == newValue) return;
      sender.m_iXGridAxisIndex = newValue;
      if (null != sender.m_owner)
        (sender.m_owner as ViewXY).FreeAxesDrawData();
      sender.InvalidateChart();
    }
    #endregion

    #region AxisGridStrips
    /// <summary>AxisGridStrips value has changed</summary>
    internal static void HasChanged_AxisGridStrips(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      AxisLayout sender = (AxisLayout)o;
      XYAxisGridStrips newValue = (XYAxisGridStrips)e.NewValue;
      if (sender.m_axisGridStrips == newValue) return;
      sender.m_axisGridStrips = newValue;
      if (null != sender.m_owner)
        (sender.m_owner as ViewXY).FreeAxesDrawData();
      sender.InvalidateChart();
    }
    #endregion

    #region GridVisibilityOrder
    /// <summary>GridVisibilityOrder value has changed</summary>
    internal static void HasChanged_GridVisibilityOrder(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      AxisLayout sender = (AxisLayout)o;
      GridVisibilityOrder newValue = (GridVisibilityOrder)e.NewValue;
      if (sender.m_gridVisibilityOrder == newValue) return;
      sender.m_gridVisibilityOrder = newValue;
      if (null != sender.m_owner)
        (sender.m_owner as ViewXY).FreeAxesDrawData();
      sender.InvalidateChart();
    }
    #endregion
    #endregion

    #region dependency properties

    /// <summary>Identifies the XAxisTitleAutoPlacement dependency property.</summary>
    public static readonly DependencyProperty XAxisTitleAutoPlacementProperty = DependencyProperty.Register(nameof(XAxisTitleAutoPlacement), typeof(bool), typeof(AxisLayout), new PropertyMetadata(true, new PropertyChangedCallback(HasChanged_XAxisTitleAutoPlacement)));
    /// <summary>Identifies the YAxisTitleAutoPlacement dependency property.</summary>
    public static readonly DependencyProperty YAxisTitleAutoPlacementProperty = DependencyProperty.Register(nameof(YAxisTitleAutoPlacement), typeof(bool), typeof(AxisLayout), new PropertyMetadata(true, new PropertyChangedCallback(HasChanged_YAxisTitleAutoPlacement)));
    /// <summary>Identifies the AutoAdjustMargins dependency property.</summary>
    public static readonly DependencyProperty AutoAdjustMarginsProperty = DependencyProperty.Register(nameof(AutoAdjustMargins), typeof(bool), typeof(AxisLayout), new PropertyMetadata(true, new PropertyChangedCallback(HasChanged_AutoAdjustMargins)));
    /// <summary>Identifies the AutoAdjustAxisGap dependency property.</summary>
    public static readonly DependencyProperty AutoAdjustAxisGapProperty = DependencyProperty.Register(nameof(AutoAdjustAxisGap), typeof(double), typeof(AxisLayout), new PropertyMetadata(5d, new PropertyChangedCallback(HasChanged_AutoAdjustAxisGap)));
    /// <summary>Identifies the YAxisAutoPlacement dependency property.</summary>
    public static readonly DependencyProperty YAxisAutoPlacementProperty = DependencyProperty.Register(nameof(YAxisAutoPlacement), typeof(YAxisAutoPlacement), typeof(AxisLayout), new PropertyMetadata(YAxisAutoPlacement.AllLeft, new PropertyChangedCallback(HasChanged_YAxisAutoPlacement)));
    /// <summary>Identifies the XAxisAutoPlacement dependency property.</summary>
    public static readonly DependencyProperty XAxisAutoPlacementProperty = DependencyProperty.Register(nameof(XAxisAutoPlacement), typeof(XAxisAutoPlacement), typeof(AxisLayout), new PropertyMetadata(XAxisAutoPlacement.AllBottom, new PropertyChangedCallback(HasChanged_XAxisAutoPlacement)));
    /// <summary>Identifies the YAxesLayout dependency property.</summary>
    public static readonly DependencyProperty YAxesLayoutProperty = DependencyProperty.Register(nameof(YAxesLayout), typeof(YAxesLayout), typeof(AxisLayout), new PropertyMetadata(YAxesLayout.Layered, new PropertyChangedCallback(HasChanged_YAxesLayout)));
    /// <summary>Identifies the SegmentsGap dependency property.</summary>
    public static readonly DependencyProperty SegmentsGapProperty = ChartNode.RegisterDependencyProperty<int, AxisLayout>(nameof(SegmentsGap), 20, new PropertyChangedCallback(HasChanged_SegmentsGap), new ChartNode.CoerceValueDelegate(Coerce_SegmentsGap), null);
    /// <summary>Identifies the AutoShrinkSegmentsGap dependency property.</summary>
    public static readonly DependencyProperty AutoShrinkSegmentsGapProperty = DependencyProperty.Register(nameof(AutoShrinkSegmentsGap), typeof(bool), typeof(AxisLayout), new PropertyMetadata(true, new PropertyChangedCallback(HasChanged_AutoShrinkSegmentsGap)));
    /// <summary>Identifies the YGridStripAxisIndexLayered dependency property.</summary>
    public static readonly DependencyProperty YGridStripAxisIndexLayeredProperty = DependencyProperty.Register(nameof(YGridStripAxisIndexLayered), typeof(int), typeof(AxisLayout), new PropertyMetadata(0, new PropertyChangedCallback(HasChanged_YGridStripAxisIndexLayered)));
    /// <summary>Identifies the XGridStripAxisIndex dependency property.</summary>
    public static readonly DependencyProperty XGridStripAxisIndexProperty = DependencyProperty.Register(nameof(XGridStripAxisIndex), typeof(int), typeof(AxisLayout), new PropertyMetadata(0, new PropertyChangedCallback(HasChanged_XGridStripAxisIndex)));
    /// <summary>Identifies the AxisGridStrips dependency property.</summary>
    public static readonly DependencyProperty AxisGridStripsProperty = DependencyProperty.Register(nameof(AxisGridStrips), typeof(XYAxisGridStrips), typeof(AxisLayout), new PropertyMetadata(XYAxisGridStrips.None, new PropertyChangedCallback(HasChanged_AxisGridStrips)));
    /// <summary>Identifies the GridVisibilityOrder dependency property.</summary>
    public static readonly DependencyProperty GridVisibilityOrderProperty = DependencyProperty.Register(nameof(GridVisibilityOrder), typeof(GridVisibilityOrder), typeof(AxisLayout), new PropertyMetadata(GridVisibilityOrder.BehindSeries, new PropertyChangedCallback(HasChanged_GridVisibilityOrder)));
    /// <summary>Identifies the Segments dependency property.</summary>
    public static readonly DependencyProperty SegmentsProperty = DependencyProperty.Register(nameof(Segments), typeof(SegmentCollection), typeof(AxisLayout), new PropertyMetadata(null, new PropertyChangedCallback(s_SegmentsPropertyHasChanged)));

    #endregion
  }
  #endregion








  #region BandCollection

  public class BandCollection : ChildObjectCollection<SeriesXY.Band>
  {
    #region constructors

    public BandCollection()
      : base()
    {
    }

    #endregion
  }

  #endregion

  #region BarSeriesCollection

  public class BarSeriesCollection : ChildObjectCollection<SeriesXY.BarSeries>
  {
    #region constructors

    public BarSeriesCollection()
      : base() { }

    #endregion

  }

  #endregion
}
