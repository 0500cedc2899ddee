/*
 * Chart logo shown as annotation text, whose color is set to red when the logo is built.
 */
using ElvaRo.WPF.ChartingMVVM;

internal class TextLogo : LogoBase
{
    public TextLogo()
    {
        m_annotation.m_textStyle.m_color = ElvaRo.RenderingDefinitions.ColorRD.Red;
    }
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }

}
