/*
 * Two small argument holders: one pairs a delegate with the parameter array to invoke it with, the
 * other pairs a text with a rectangle and an optional flag.
 */
using System;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Internal
{
  #region delegate_args
  class delegate_args {
    public Delegate methodToInvoke;
    public Object[] methodParameters;

    /// <summary>
    /// Both values are stored as given; the parameter array is kept by reference, not copied.
    /// </summary>
    public delegate_args(Delegate methodToInvoke, Object[] methodParameters) {
      this.methodToInvoke = methodToInvoke;
      this.methodParameters = methodParameters;
    }
  }
  #endregion

  #region text_rect_args
  class text_rect_args {
    public string text;
    [NonSerialized]
    public RectangleRD rect;
    public bool flag;

    public text_rect_args(string text, RectangleRD rect, bool flag = false) {
      this.text = text;
      this.rect = rect;
      this.flag = flag;
    }
  }
  #endregion
}
