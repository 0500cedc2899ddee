/*
 * Finds an image among this assembly's embedded resources, sets it as the bitmap fill of rbokn,
 * inherited from tawfg, binds that fill to the given chart and switches its style to Bitmap.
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
using System;
using ElvaRo.WPF.Charting.OverlayElements;
using ElvaRo.WPF.Charting.Titles;
using System.Windows.Threading;
using System.IO;


internal class tawfe : tawfg
{

    private string m_strResourceName;

    public tawfe(LightningChart chart)
    {
        System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
        // There is no break, so the last matching resource name wins. If nothing matches, the name
        // stays null and GetManifestResourceStream throws ArgumentNullException.
        foreach (string text in assembly.GetManifestResourceNames())
        {
            if (text.Contains(tawgm.rbqwg(58224)))
            {
                this.m_strResourceName = text;
            }
        }
        // The stream is disposed after BitmapFrame.Create has read it.
        using (Stream stream = assembly.GetManifestResourceStream(this.m_strResourceName))
        {
            this.rbokn.m_fill.Bitmap.Image = System.Windows.Media.Imaging.BitmapFrame.Create(stream);
        }
        this.rbokn.m_fill.m_bitmapFill.rbemg = chart;
        this.rbokn.m_fill.Style = RectFillStyle.Bitmap;
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }
}
