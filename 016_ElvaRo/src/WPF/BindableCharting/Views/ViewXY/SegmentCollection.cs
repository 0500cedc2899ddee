#pragma warning disable 1591

#region referenced namespaces

using System.Windows;
using ElvaRo.WPF.BindableCharting.TypeConverters;

#endregion referenced namespaces

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    /// <summary>
    /// Root collection for all Y axis segments in LanneRen
    /// </summary>
    public class SegmentCollection : ChildObjectCollection<YAxisSegment>
    {
    }
}
