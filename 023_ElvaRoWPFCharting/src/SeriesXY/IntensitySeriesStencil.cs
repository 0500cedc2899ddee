namespace ElvaRo.WPF.Charting.SeriesXY
{
  using System;
  using System.ComponentModel;
  using ElvaRo.WPF.Charting;
  using ElvaRo.WPF.Charting.Views;
  using ElvaRo.WPF.Charting.Axes;
  using ElvaRo.WPF.Charting.Maps;
  using ElvaRo.WPF.Charting.SeriesXY;
  using ElvaRo.WPF.Charting.TypeConverters;

  /// <summary>
  /// IntensitySeries stencil. Use to mask drawable regions in/out.
  /// </summary>
  [TypeConverter(typeof(GeneralTypeConverter))]
  [Description("IntensitySeries stencil. Use to mask drawable regions in/out.")]
  [Serializable]
  public class IntensitySeriesStencil: ChartNode
  {
    #region fields
    /// <summary>
    /// The owner is not serialized, so after deserialization it stays null until OwnerAdded sets it
    /// again.
    /// </summary>
    [NonSerialized]
    internal IntensitySeriesBase m_owner;
    internal StencilAreaList m_listAdditiveStencilData;
    internal StencilAreaList m_listSubtractiveStencilData;
    #endregion
    #region construction

    /// <summary>
    /// Class constructor.
    /// </summary>
    public IntensitySeriesStencil()
    {
      // Both lists are created here, so a new stencil starts with two empty lists, never null
      // ones.
      this.Construct();
    }

    /// <summary>
    /// intensity series stencil class constructor.
    /// </summary>
    /// <param name="owner">Owner.</param>
    public IntensitySeriesStencil(IntensitySeriesBase owner): base(owner)
    {
      this.m_owner      = owner;
      this.Construct();
    }

    /// <summary>
    /// Dispose the stencil areas.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing == true)
      {
        if (this.m_listAdditiveStencilData != null)
        {
          // The lists own their areas, so disposing the stencil disposes and clears every area.
          this.m_listAdditiveStencilData.DisposeAllAndClear();
        }
        if (this.m_listSubtractiveStencilData != null)
        {
          this.m_listSubtractiveStencilData.DisposeAllAndClear();
        }
      }
      // The owner is cleared even when not disposing, so a finalized stencil holds no owner
      // reference.
      this.m_owner      = null;
      base.Dispose(disposing);
    }

    /// <summary>
    /// Tells every area in both lists to refresh, additive areas first; a null list is skipped.
    /// </summary>
    internal void Invalidate()
    {
      if (this.m_listAdditiveStencilData != null)
      {
        for (int i = 0, j = this.m_listAdditiveStencilData.Count; i < j; i++)
        {
          this.m_listAdditiveStencilData[i].RefreshDrawData();
        }
      }
      if (this.m_listSubtractiveStencilData != null)
      {
        for (int i = 0, j = this.m_listSubtractiveStencilData.Count; i < j; i++)
        {
          this.m_listSubtractiveStencilData[i].RefreshDrawData();
        }
      }
    }

    internal override bool SetNewParent(IChartNodeInt owner)
    {
      bool result = base.SetNewParent(owner);
      // The base call sets m_Parent, so the owner cast must come after it; the cast yields null
      // when the owner node is not an IntensitySeriesBase.
      this.m_owner = (object)this.m_Parent as IntensitySeriesBase;
      if (this.m_listAdditiveStencilData != null)
      {
        for (int i = 0, j = this.m_listAdditiveStencilData.Count; i < j; i++)
        {
          // Each area is re-parented to this stencil, and the result is true if the base or any
          // area reports a change.
          result |= this.m_listAdditiveStencilData[i].SetNewParent(this);
        }
      }
      if (this.m_listSubtractiveStencilData != null)
      {
        for (int i = 0, j = this.m_listSubtractiveStencilData.Count; i < j; i++)
        {
          result |= this.m_listSubtractiveStencilData[i].SetNewParent(this);
        }
      }
      return result;
    }

    #endregion

    #region methods

    /// <summary>
    /// Convert stencil data to string.
    /// </summary>
    public override string ToString()
    {
      // The stencil always converts to an empty string.
      string strData = "";
      return strData;
    }

    /// <summary>
    /// Create the stencil area lists.
    /// </summary>
    protected void Construct()
    {
      this.m_listAdditiveStencilData    = new StencilAreaList();
      this.m_listSubtractiveStencilData = new StencilAreaList();
    }

    #endregion

    #region properties

    /// <summary>
    /// Gets or sets additive stencil areas. Used like positive mask.
    /// </summary>
    [Description("Additive stencil areas. Used like positive mask.")]
    public StencilAreaList AdditiveAreas
    {
      get
      {
        return this.m_listAdditiveStencilData;
      }
      set
      {
        // A null list is accepted and stored as is; readers of the list check for null before
        // using it.
        this.m_listAdditiveStencilData = value;
        if (this.m_listAdditiveStencilData != null)
        {
          foreach (StencilArea area in this.m_listAdditiveStencilData)
          {
            // Every area in the assigned list gets this stencil as owner before the chart is told
            // of the change.
            area.SetNewParent(this);
          }
        }
        this.OnPropertyChanged(this, this, 0, "");
      }
    }

    /// <summary>
    /// Gets or sets subtractive stencil areas. Used like negative mask.
    /// </summary>
    [Description("Subtractive stencil areas. Used like negative mask.")]
    public StencilAreaList SubtractiveAreas
    {
      get
      {
        return this.m_listSubtractiveStencilData;
      }
      set
      {
        this.m_listSubtractiveStencilData = value;
        if (this.m_listSubtractiveStencilData != null)
        {
          foreach (StencilArea area in this.m_listSubtractiveStencilData)
          {
            area.SetNewParent(this);
          }
        }
        this.OnPropertyChanged(this, this, 0, "");
      }
    }
    #endregion


  }
}
