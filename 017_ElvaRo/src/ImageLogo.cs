/*
 * Builds a chart logo whose fill is a bitmap read from a resource embedded in the executing
 * assembly. The constructor finds the resource by a name substring, decodes it with
 * BitmapFrame.Create, and sets the inherited annotation fill to bitmap style bound to the chart.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;

using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Svg;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;

using System.Windows.Controls;
using System.Windows.Media.Imaging;

internal class ImageLogo : LogoBase
{
    private string m_resourceName;
    public ImageLogo(LightningChart chart)
    {
        var assembly = Assembly.GetExecutingAssembly();
        foreach (var resourceName in assembly.GetManifestResourceNames())
        {
            if (resourceName.Contains(StringTable.Get(66782)))
            {
                m_resourceName = resourceName;
                // The first matching name wins. With no match, the name stays null and
                // GetManifestResourceStream throws.
                break;
            }
        } 		
        using (var stream = assembly.GetManifestResourceStream(m_resourceName))
        {
            m_annotation.m_fill.Bitmap.Image =BitmapFrame.Create(stream);	
            m_annotation.m_fill.m_bitmapFill.m_chart = chart;
            m_annotation.m_fill.Style = RectFillStyle.Bitmap;
            
        }
    }
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }
}
