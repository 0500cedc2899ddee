/*
 * Variant of tawfg whose only change is to set the text colour of rbokn to red after the base
 * constructor has run.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using ElvaRo.WPF.Charting.Views.ViewSmith;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.WPF.Charting.Views.ViewPie3D;
using ElvaRo.WPF.Charting.Views.ViewRound;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using ElvaRo.WPF.Charting.OverlayElements;
using ElvaRo.WPF.Charting.Titles;
using System.Windows.Threading;


internal class tawff : tawfg
{

    public tawff()
    {
        this.rbokn.m_textStyle.m_color = ElvaRo.RenderingDefinitions.ColorRD.Red;
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }
}
