namespace ElvaRo.WPF.ChartingMVVM.Axes
{
  using System;
  using System.Windows;
  using System.Windows.Media;
  using System.ComponentModel;
  using System.Runtime.Serialization;
  
  /// <summary>
  /// Axis drag nib represents a dragging area on the both ends of axis.
  /// </summary>
  [Serializable]
  [Description("Axis drag nib represents a dragging area on the both ends of axis.")]
  public class AxisDragNib3D : ChartNode
  {
    #region Constructors
    // 
    //   Constructors
    // 
    
    /// <summary>
    /// AxisDragNib3D class constructor.
    /// </summary>
    public AxisDragNib3D() : this(null)
    {
    }
    
    /// <summary>
    /// AxisDragNib3D class constructor.
    /// </summary>
    /// <param name="owner">Axis instance which owns this nib instance</param>
    public AxisDragNib3D(Axis3DBase owner) : base(owner)
    {
      Construct();
    }
    
    protected void Construct()
    //========================
    {
      // No previous size exists yet, so nothing is disposed. m_size is set before SetCurrentValue
      // so the change callback sees the same object.
      m_size = new SizeDoubleXY(this, 2.0, 1.0);
      
      // m_colorRD already holds the DragNib3D rendering default from its initializer, so the UI
      // colour is derived from it rather than from DarkOrange.
      SetColor(RenderColors.ToColor(m_colorRD));
      
      SetCurrentValue(AxisDragNib3D.SizeProperty, m_size);
      // SetCurrentValue keeps the value source, so styles and bindings still apply. m_colorUI
      // already matches, so no change is raised.
      SetCurrentValue(AxisDragNib3D.ColorProperty, m_colorUI);
    } // Construct
    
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
    
    void SetSize(SizeDoubleXY size)
    //============================
    {
      m_size = size;
      
      if (m_size != null)
      {
        // Negative dimensions are clamped on the given instance itself, not on a copy.
        if (m_size.m_dHeight < 0)
        {
          m_size.m_dHeight = 0;
        }
        
        if (m_size.m_dWidth < 0)
        {
          m_size.m_dWidth = 0;
        }
        
        // The size node is owned by the nib, so its changes route through the nib.
        m_size.SetOwner(this);
      }
      else
      {
        // A null size is replaced by a new 2 x 1 default. Its SetCurrentValue re-enters
        // OnSizeChanged, which sees the same object and only re-asserts ownership. The outer
        // callback then raises the change.
        CreateDefaultSize();
      }
    } // SetSize
    
    /// <summary>
    /// Stores the color and its rendering counterpart.
    /// </summary>
    void SetColor(Color color)
    //=====================
    {
      m_colorUI = color;
      m_colorRD = RenderColors.ToColorRD(m_colorUI);
    }
    
    void CreateDefaultSize()
    //==========
    {
      m_size = new SizeDoubleXY(this, 2.0, 1.0);
      SetCurrentValue(AxisDragNib3D.SizeProperty, m_size);
    } // CreateDefaultSize
    
    [OnDeserialized]
    void OnDeserialized(StreamingContext context)
    //=================================
    {
      // m_colorRD is not serialized, and initializers do not run on deserialization. It is rebuilt
      // from the stored UI colour.
      SetColor(m_colorUI);
    } // OnDeserialized
    #endregion //Constructors
    
    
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
    /// Called when the Size dependency property has changed.
    /// </summary>
    internal static void OnSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisDragNib3D nib;
      SizeDoubleXY size;
      
      nib = (AxisDragNib3D)d;
      size = (SizeDoubleXY)e.NewValue;
      
      // During construction m_size is assigned first, so the callback lands here and raises no
      // redraw. Only ownership is re-asserted.
      if (nib.m_size == size)
      {
        if (nib.m_size != null)
        {
          nib.m_size.SetOwner(nib);
        }
        return;
      }
      
      // SetSize clamps, re-owns and replaces null before the redraw is requested.
      nib.SetSize(size);
      nib.RaiseChanged(0, null);
    } // OnSizeChanged
    
    /// <summary>
    /// When dependecy property changed from IChartNode, this method is used to notify parent charts about it.
    /// </summary>
    /// <param name="d">AxisDragNib3D</param>
    /// <param name="e">DependencyPropertyChangedEventArgs</param>
    internal static void OnReversedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AxisDragNib3D nib;
      bool reversed;
      
      nib = (AxisDragNib3D)d;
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
      AxisDragNib3D nib;
      Color color;
      
      nib = (AxisDragNib3D)d;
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
      AxisDragNib3D nib;
      SizeDoubleXY size;
      
      double height;
      double width;
      
      nib = (AxisDragNib3D)d;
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
      
      // NaN passes the checks above unclamped, yet NaN != NaN, so it still yields a fresh
      // instance. Otherwise a new object is built only when something was clamped, e.g. width 2,
      // height -1 becomes (2, 0).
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
      get {return (SizeDoubleXY)GetValue(AxisDragNib3D.SizeProperty);}
      set {SetValue(AxisDragNib3D.SizeProperty, value);}
    }

    /// <summary>
    /// Gets or sets if Nib move is reversed. This is a dependency property.
    /// </summary>
    [Description("Gets or sets if Nib move is reversed. This is a dependency property.")]
    public bool Reversed
    {
      get {return (bool)GetValue(AxisDragNib3D.ReversedProperty);}
      set {SetValue(AxisDragNib3D.ReversedProperty, value);}
    }

    /// <summary>
    /// Gets or sets nib color. This is a dependency property.
    /// </summary>
    [Description("Gets or sets nib color. This is a dependency property.")]
    public Color Color
    {
      get {return (Color)GetValue(AxisDragNib3D.ColorProperty);}
      set {SetValue(AxisDragNib3D.ColorProperty, value);}
    }
    #endregion //Public properties
    protected override Freezable CreateInstanceCore()
    {
      // Freezable cloning needs a fresh instance. It starts with no owner and a 2 x 1 size.
      return new AxisDragNib3D();
    } // CreateInstanceCore
    // 
    //   Dependency properties
    // 
    
    #region Dependency property registrations
    
    public static readonly DependencyProperty SizeProperty = ChartNode.RegisterDependencyProperty<SizeDoubleXY, AxisDragNib3D>(
            "Size",
            null,
            new PropertyChangedCallback(OnSizeChanged), 
            new ChartNode.CoerceValueDelegate(AxisDragNib3D.CoerceSize), null
            );
    
    public static readonly DependencyProperty ReversedProperty = DependencyProperty.Register(
            "Reversed", typeof(bool), 
            typeof(AxisDragNib3D), 
            new PropertyMetadata(
                  (bool)false, 
                  new PropertyChangedCallback(OnReversedChanged)
                 )
            );
    
    public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            "Color", typeof(Color), 
            typeof(AxisDragNib3D), 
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
    internal ElvaRo.RenderingDefinitions.ColorRD m_colorRD = RenderColors.ToColorRD(DefaultColors.DragNib3D);
    #endregion //Member variables
  }
}
