/*
 * Turns a background image choice into a bitmap, and copies palette steps.
 * GetDynamicBackgroundBitmap maps each built-in choice to a file name fragment and hands it to
 * LoadResourceBitmap, which reads the matching resource embedded in the executing assembly. The
 * Custom choice instead returns the bitmap held by m_CustomDynamicTheme.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Reflection;
using Microsoft.Win32;
using System.Windows.Media.Effects;
namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, System.Windows.Markup.IComponentConnector
	{
        /// <summary>
        /// Returns null for any value not tested below, which is the same result a missing resource
        /// gives.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapFrame GetDynamicBackgroundBitmap(DynamicBackgroundImage backgroundImage)
        {
            if (backgroundImage == DynamicBackgroundImage.BrickWall) { return LoadResourceBitmap("BrickWall.tiff"); }
            // The resource name here differs from the enum member name, so renaming either side
            // breaks the lookup.
            if (backgroundImage == DynamicBackgroundImage.Magma) { return LoadResourceBitmap("Lava.tiff"); }

            if (backgroundImage == DynamicBackgroundImage.TurquoiseHexagon)
                { return LoadResourceBitmap("TurquoiseHexagon.tiff"); }
            if (backgroundImage == DynamicBackgroundImage.Auroras)
                { return LoadResourceBitmap("Auroras.tiff"); }
            if (backgroundImage == DynamicBackgroundImage.BrushedMetal)
                { return LoadResourceBitmap("BrushedMetal.tiff"); }
            if (backgroundImage == DynamicBackgroundImage.Paper)
                { return LoadResourceBitmap("Paper.tiff"); }
            if (backgroundImage == DynamicBackgroundImage.RedCarbon)
                { return LoadResourceBitmap("RedCarbon.tiff"); }
            if (backgroundImage == DynamicBackgroundImage.WorldCyberSpace)
                { return LoadResourceBitmap("WorldCyberSpace.tiff"); }
            // No resource lookup is done for this case, so the result is null if the custom theme
            // holds no image.
            if (backgroundImage == DynamicBackgroundImage.Custom)
                { return m_CustomDynamicTheme.CustomDynamicBackgroundImage; }
            return null; }
        private System.Windows.Media.Imaging.BitmapFrame LoadResourceBitmap(string resourceName)
        {
            // find file by part of its name
            string filePath = "";
            var executingAssembly = Assembly.GetExecutingAssembly();
            foreach (string file in executingAssembly.GetManifestResourceNames())
            {
                // This is a substring match, so the first manifest name in enumeration order that
                // contains the fragment wins. For example, "Paper.tiff" matches a name such as
                // "Some.Namespace.Paper.tiff".
                if (file.Contains(resourceName))
                {
                    filePath = file;
                    break;
                }
            }
            // No matching resource gives null rather than an exception.
            if (string.IsNullOrEmpty(filePath)) { return null; }
            using (System.IO.Stream s = executingAssembly.GetManifestResourceStream(filePath))
            {           
                return System.Windows.Media.Imaging.BitmapFrame.Create(s);
            }
        }
        /// <summary>
        /// The returned step is new, with the same max value as the source. Its color and m_colorUI
        /// are set by passing both fields by reference to ChartTools.SetColorAndUpdateColorWPF.
        /// </summary>
        private PaletteStep CopyPaletteStep(PaletteStep step)
        {
            PaletteStep copy = new PaletteStep();
            copy.m_dMaxValue = step.m_dMaxValue;
            ChartTools.SetColorAndUpdateColorWPF(ref copy.m_color, step.m_color, ref copy.m_colorUI);
            return copy;
        }
    }
}
