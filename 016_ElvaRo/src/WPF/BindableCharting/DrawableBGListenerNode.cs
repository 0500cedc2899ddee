// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/DrawableBGListenerNode.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
namespace ElvaRo.WPF.BindableCharting
{
  internal abstract class DrawableBGListenerNode : BGListenerNode, IDrawable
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
}
