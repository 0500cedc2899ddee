namespace ElvaRo.WPF.ChartingMVVM.Axes
{
  using System;
  using System.Windows;
  using System.Windows.Media;
  using System.ComponentModel;
  using System.Runtime.Serialization;
  
  /// <summary>
  /// Axis drag nib represents a dragging area on the end of X or Y axis.
  /// </summary>
  [Serializable]
  [Description("Axis drag nib represents a dragging area on the end of X or Y axis.")]
  public class AxisDragNib : ChartNode
  {
    #region Constructors
    // 
    //   Constructors
    // 
    
    /// <summary>
    /// AxisDragNib class constructor.
    /// </summary>
    public AxisDragNib() : this(null)
    {
    }
    
    /// <summary>
    /// AxisDragNib class constructor.
    /// </summary>
    /// <param name="owner">Axis instance which owns this nib instance</param>
    public AxisDragNib(IChartNode owner) : base(owner)
    {
      Construct();
    }
    
    void Construct()
    //============
    {
      CreateDefaultSize();
      
      // m_colorRD is filled by its field initializer before the constructor body runs. The UI
      // colour is therefore derived from the rendering default, not from the DarkOrange metadata
      // default.
      SetColor(RenderColors.ToColor(m_colorRD));
      
      // SetCurrentValue, unlike SetValue, keeps the value source, so styles and bindings still
      // apply. m_colorUI already holds this colour, so OnColorChanged returns without raising a
      // change.
      SetCurrentValue(AxisDragNib.ColorProperty, m_colorUI);
    } // Construct
    
    /// <summary>
    /// Stores the color and its rendering counterpart.
    /// </summary>
    void SetColor(Color color)
    //=====================
    {
      m_colorUI = color;
      // Both fields are updated together so the rendering colour always matches the UI colour.
      m_colorRD = RenderColors.ToColorRD(m_colorUI);
    }
    
    /// <summary>
    /// Releases unmanaged resources and performs other cleanup operations 
    /// before the object is reclaimed by garbage collection.
    /// This method overrides ChartNode.Dispose method.
    /// </summary>
    protected override void Dispose(bool disposing)
    //=============================================
    {
      if (disposing)
      {
        if (m_size != null)
        {
          m_size.Dispose();
        }
      }
      // The reference is dropped even when not disposing, so the nib never keeps a size after
      // disposal.
      m_size = null;
      base.Dispose (disposing);
    }
    
    void CreateDefaultSize()
    //==========
    {
      if (m_size != null)
      {
        // The previous size is disposed before it is replaced.
        m_size.Dispose();
      }
      
      m_size = new SizeDoubleXY(this, 4, 4);
      SetCurrentValue(AxisDragNib.SizeProperty, m_size);
    } // CreateDefaultSize
    
    [OnDeserialized]
    void OnDeserialized(StreamingContext context)
    //=================================
    {
      // m_colorRD is not serialized, and field initializers do not run on deserialization. It is
      // rebuilt here from the stored UI colour.
      SetColor(m_colorUI);
    } // OnDeserialized
    #endregion //Constructors
    
    
    internal override bool SetOwner(IChartNodeInt owner)
    {
      bool changed;
      
      changed = base.SetOwner(owner);
      
      if (m_size != null)
      {
        // The size node is owned by the nib, not by the axis, so its changes route through the
        // nib. A change of either owner counts in the result.
        changed |= m_size.SetOwner(this);
      }
      
      return changed;
    } // SetOwner
    
    /// <summary>
    /// This method overrides ChartNode.ToString method.
    /// </summary>
    /// <returns>The method returns an empty string</returns>
    public override string ToString()
    //===============================
    {
      return "";
    }
    
    /// <summary>
    /// Notifies about chart node changes.
    /// </summary>
    /// <param name="sender">Object, which owns ChartNode</param>
    /// <param name="propertyData">New property value</param>
    /// <param name="propertyId">Dependency property ID</param>
    /// <param name="propertyName">Name of the changed property</param>
    internal override void NodeChanged(object sender, object propertyData, uint propertyId, string propertyName)
    {
      // The nib always reports itself as the sender, whatever sender is passed in.
      base.NodeChanged(this, propertyData, propertyId, propertyName);
    }
    
    /// <summary>
    /// Called when the Size dependency property has changed.
    /// </summary>
    internal static void OnSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisDragNib nib;
      SizeDoubleXY size;
      
      nib = (AxisDragNib)d;
      size = (SizeDoubleXY)e.NewValue;
      
      // Construct and CreateDefaultSize assign m_size before setting the property, so the callback
      // lands here. Ownership is re-asserted and no redraw is raised.
      if (nib.m_size == size)
      {
        if (nib.m_size != null)
        {
          nib.m_size.SetOwner(nib);
        }
        return;
      }
      
      // Any other value, including null, is cached and a redraw is requested.
      nib.m_size = size;
      if (size != null)
      {
        size.SetOwner(nib);
      }
      nib.RaiseChanged(0, null);
    } // OnSizeChanged
    
    /// <summary>
    /// When dependecy property changed from IChartNode, this method is used to notify parent charts about it.
    /// </summary>
    /// <param name="d">AxisDragNib</param>
    /// <param name="e">DependencyPropertyChangedEventArgs</param>
    internal static void OnReversedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisDragNib nib;
      bool reversed;
      
      nib = (AxisDragNib)d;
      reversed = (bool)e.NewValue;
      
      // Setting the same direction again triggers no redraw.
      if (nib.m_bReversed == reversed)
      {
        return;
      }
      
      nib.m_bReversed = reversed;
      nib.RaiseChanged(0, null);
    } // OnReversedChanged
    
    /// <summary>
    /// This dependencyproperty change notification handler
    /// caches new value locally and notifies restyling.
    /// </summary>
    internal static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisDragNib nib;
      Color color;
      
      nib = (AxisDragNib)d;
      color = (Color)e.NewValue;
      
      // Setting an equal colour returns early and triggers no redraw.
      if (nib.m_colorUI == color)
      {
        return;
      }
      
      nib.SetColor(color);
      nib.RaiseChanged(0, null);
    } // OnColorChanged
    
    /// <summary>
    /// Called when dependency property is being coerced because of basevalue change.
    /// </summary>
    internal static object CoerceSize(DependencyObject d, object baseValue)
    {
      AxisDragNib nib;
      SizeDoubleXY size;
      
      double height;
      double width;
      
      nib = (AxisDragNib)d;
      size = (SizeDoubleXY)baseValue;
      
      if (size == null)
      {
        return null;
      }
      
      height = size.m_dHeight;
      
      if (height < 0)
      {
        height = 0;
      }
      
      width = size.m_dWidth;
      
      if (width < 0)
      {
        width = 0;
      }
      
      // NaN passes the checks above unclamped, yet NaN != NaN, so a NaN dimension still yields a
      // fresh instance. Otherwise a new object is built only when something was clamped, e.g.
      // width -3, height 5 becomes (0, 5); the incoming object is never altered.
      if (height != size.m_dHeight || width != size.m_dWidth)
      {
        size = new SizeDoubleXY(nib, width, height);
      }
      
      return size;
    } // CoerceSize
    #region Public properties
    // 
    //   Public properties
    // 
    
    /// <summary>
    /// Gets or sets nib size. This is a dependency property.
    /// </summary>
    [Description("Gets or sets nib size. This is a dependency property.")]
    public SizeDoubleXY Size
    {
      get {return (SizeDoubleXY)GetValue(AxisDragNib.SizeProperty);}
      set {SetValue(AxisDragNib.SizeProperty, value);}
    }

    /// <summary>
    /// Gets or sets if Nib move is reversed. This is a dependency property.
    /// </summary>
    [Description("Gets or sets if Nib move is reversed. This is a dependency property.")]
    public bool Reversed
    {
      get {return (bool)GetValue(AxisDragNib.ReversedProperty);}
      set {SetValue(AxisDragNib.ReversedProperty, value);}
    }

    /// <summary>
    /// Gets or sets nib color. This is a dependency property.
    /// </summary>
    [Description("Gets or sets nib color. This is a dependency property.")]
    public Color Color
    {
      get {return (Color)GetValue(AxisDragNib.ColorProperty);}
      set {SetValue(AxisDragNib.ColorProperty, value);}
    }
    #endregion //Public properties
    protected override Freezable CreateInstanceCore()
    {
      // Freezable cloning needs a fresh instance. It starts with no owner, a 4 x 4 size and the
      // default rendering colour.
      return new AxisDragNib();
    } // CreateInstanceCore
    // 
    //   Dependency properties
    // 
    
    #region Dependency property registrations
    
    public static readonly DependencyProperty SizeProperty = ChartNode.RegisterDependencyProperty<SizeDoubleXY, AxisDragNib>(
            "Size",
            null,
            new PropertyChangedCallback(OnSizeChanged), 
            new ChartNode.CoerceValueDelegate(AxisDragNib.CoerceSize), null
            );
    
    public static readonly DependencyProperty ReversedProperty = DependencyProperty.Register(
            "Reversed", typeof(bool), 
            typeof(AxisDragNib), 
            new PropertyMetadata(
                  (bool)false, 
                  new PropertyChangedCallback(OnReversedChanged)
                 )
            );
    
    public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            "Color", typeof(Color), 
            typeof(AxisDragNib), 
            new PropertyMetadata(
                  Colors.DarkOrange, 
                  new PropertyChangedCallback(OnColorChanged)
                 )
            );
    #endregion //Dependency property registrations
    #region Member variables
    // 
    //   Member variables
    // 
    
    internal SizeDoubleXY m_size;
    internal bool m_bReversed;
    
    internal Color m_colorUI;
    [NonSerialized]
    internal ElvaRo.RenderingDefinitions.ColorRD m_colorRD = RenderColors.ToColorRD(DefaultColors.DragNibXY);
    #endregion //Member variables
  }
}
