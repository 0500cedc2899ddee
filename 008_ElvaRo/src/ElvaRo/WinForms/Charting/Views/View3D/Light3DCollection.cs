// Light3DCollection: joined from 018_ElvaRoWPFChartingMVVM/src/Views/View3D/Light3D.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting;
using ElvaRo;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Windows.Media;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    public class Light3DCollection : ChildObjectCollection<Light3D>
    {
        
     }
}
