// Out of the build: first-commit members of ConfigureSmith.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name); written on AttrChangeInfo, declared nowhere.
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo;

namespace ElvaRo.WPF.ChartingMVVM.DataCursor
{
    /// <summary>
    /// Result table showing information about the closest data value.
    /// </summary>
    [DescriptionAttribute("Result table showing information about the closest data value.")]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Serializable]
    public class ConfigureSmith : ChartNode
    {
        #region OnInternalPropertyChanged

        internal void OnInternalPropertyChanged(AttrChangeInfo refInfo)
        {
        }

        #endregion
    }
}
