/*
 * Builds a chart logo whose fill is a bitmap taken from a resource embedded in the executing
 * assembly. The constructor finds the resource by a substring of its name, decodes the stream with
 * BitmapFrame.Create, and switches the inherited annotation fill to bitmap style tied to the given
 * chart.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;

using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Svg;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

internal class AlternateImageLogo : LogoBase
{
    private string m_resourceName;
    public AlternateImageLogo(LightningChart chart)
    {
        var assembly = Assembly.GetExecutingAssembly();
        // The loop does not stop at a match, so the last matching name wins. With no match, the
        // name stays null and GetManifestResourceStream throws.
        foreach (var resourceName in assembly.GetManifestResourceNames())
        {
            if (resourceName.Contains(StringTable.Get(67370)))
                {
                m_resourceName = resourceName;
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
