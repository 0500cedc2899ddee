/*
 * Holds the error-bar options of an XY chart: whether X and Y errors are shown, their colors, line
 * thicknesses and end length. Every setter stores its value and raises an Appearance trigger. Each
 * color is kept twice, as a serialized Color for the designer and a NonSerialized ColorRD for
 * rendering, and OnDeserialized rebuilds the ColorRD from the Color.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
  /// <summary>
  /// Error bar settings.
  /// </summary>
  [Serializable]
  [TypeConverter( typeof( GeneralTypeConverter ) )]
  [Description( "Error bar settings." )]
  public class ErrorBarSettings : ChartNode
  {
    /// <summary>
    /// Show X error.
    /// </summary>
    [Description( "Show X error." )]
    [DefaultValue( false )]
    public bool ShowXError
    {
      get
      {
        return m_bShowXError;
      }
      set
      {
        m_bShowXError = value;
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Appearance, "" );
      }
    }

    /// <summary>
    /// Show Y error.
    /// </summary>
    [Description( "Show Y error." )]
    [DefaultValue( false )]
    public bool ShowYError
    {
      get
      {
        return m_bShowYError;
      }
      set
      {
        m_bShowYError = value;
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Appearance, "" );
      }
    }

    /// <summary>
    /// X color
    /// </summary>
    [Description( "X color" )]
    [DefaultValue( typeof( System.Drawing.Color ), "Silver" )]
    public Color XColor
    {
      get
      {
        return m_colorXUI;
      }
      set
      {
        // ChartTools.SetColor gets both the UI field and the ColorRD field by reference, so the
        // pair is set in one call.
        ChartTools.SetColor( ref m_colorXUI, value, ref m_colorXRD );
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Appearance, "" );
      }
    }

    /// <summary>
    /// Y color
    /// </summary>
    [Description( "Y color" )]
    [DefaultValue( typeof( System.Drawing.Color ), "Silver" )]
    public Color YColor
    {
      // Returns the GDI+ color of the rendering field, whereas XColor returns the stored UI color.
      get
      {
        return m_colorYRD.GDIPlus;
      }
      set
      {
        ChartTools.SetColor( ref m_colorYUI, value, ref m_colorYRD );
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Appearance, "" );
      }
    }

    /// <summary>
    /// X thickness
    /// </summary>
    [Description( "X thickness" )]
    [DefaultValue( 2 )]
    public int XThickness
    {
      get
      {
        return m_iXThickness;
      }
      set
      {
        // Thickness is at least 1 pixel: 0 or -3 are stored as 1, while 2 and above are kept as
        // given.
        m_iXThickness = ( value > 1 ) ? value : 1;
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Appearance, "" );
      }
    }
    /// <summary>
    /// Y thickness
    /// </summary>
    [Description( "Y thickness" )]
    [DefaultValue( 2 )]
    public int YThickness
    {
      get
      {
        return m_iYThickness;
      }
      set
      {
        m_iYThickness = ( value > 1 ) ? value : 1;
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Appearance, "" );
      }
    }
    /// <summary>
    /// End length
    /// </summary>
    [Description( "End length" )]
    [DefaultValue( 10 )]
    public int EndLength
    {
      get
      {
        return m_iEndLength;
      }
      set
      {
        // EndLength follows the same rule, with 1 as its floor.
        m_iEndLength = ( value > 1 ) ? value : 1;
        UpdateParentsTrigger( this, this, ChartNodeTriggers.Appearance, "" );
      }
    }

    internal bool m_bShowXError;
    internal bool m_bShowYError;
    internal Color m_colorXUI;
    internal Color m_colorYUI;
    internal int m_iXThickness = 2;
    internal int m_iYThickness = 2;
    internal int m_iEndLength = 10;

    /// <summary>
    /// The rendering colors start from DefaultColors.ErrorBars and are not serialized;
    /// OnDeserialized rebuilds them from the UI colors.
    /// </summary>
    [NonSerialized]
    internal ColorRD m_colorXRD = ColorRD.FromArgb( (int)DefaultColors.ErrorBars );
    [NonSerialized]
    internal ColorRD m_colorYRD = ColorRD.FromArgb( (int)DefaultColors.ErrorBars );

    /// <summary>
    /// Chains to the owner constructor with null, so both constructors run the same color setup.
    /// </summary>
    public ErrorBarSettings() : this( null )
    {
    }

    public ErrorBarSettings( IChartNode owner ) : base( owner )
    {
      // The UI colors are read back from the default rendering colors, so each pair starts out
      // equal.
      m_colorXUI = m_colorXRD.GDIPlus;
      m_colorYUI = m_colorYRD.GDIPlus;
    }

    protected override void Dispose( bool disposing )
    {
      base.Dispose( disposing );
    }

    [System.Runtime.Serialization.OnDeserialized]
    private void OnDeserialized( System.Runtime.Serialization.StreamingContext context )
    {
      // Recreates the rendering colors from the deserialized UI colors, which are the only color
      // fields written to the stream.
      m_colorXRD = ColorRD.FromArgb( m_colorXUI );
      m_colorYRD = ColorRD.FromArgb( m_colorYUI );
    }
    /// <summary>
    /// To string.
    /// </summary>
    public override string ToString()
    {
      return "";
    }

  }
}
