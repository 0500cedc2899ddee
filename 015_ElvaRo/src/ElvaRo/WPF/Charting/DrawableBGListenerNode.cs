namespace ElvaRo.WPF.Charting
{
  internal abstract class DrawableBGListenerNode : UiSettingsChartNode, IDrawable
  {
    internal abstract void Draw(ElvaRo.RenderingEngine.IRenderingEngine engine);

    #region implementation of IDrawable
    /// <summary>
    /// Forwards interface calls to the internal abstract Draw, so subclasses override only that.
    /// </summary>
    void IDrawable.Draw(ElvaRo.RenderingEngine.IRenderingEngine engine) 
    {
      Draw (engine);
    }
    #endregion

    /// <summary>
    /// Starts with null parent and settings.
    /// </summary>
    internal DrawableBGListenerNode() : this(null, null)
    {
    }

    internal DrawableBGListenerNode(IChartNode Parent, IUiSettings settings): base(Parent, settings)
    {
    }
  }

  /// <summary>
  /// An item that draws itself with the rendering engine (RenderableUiSettingsNode
  /// implements the same single member as lnfcc.wgokw).
  /// </summary>
  internal interface IDrawable
  {
    void Draw(ElvaRo.RenderingEngine.IRenderingEngine engine);
  }
}
