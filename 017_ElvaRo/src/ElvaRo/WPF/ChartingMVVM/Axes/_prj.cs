// Stand-in for the hidden-string holder `_prj` that AxisPolar reads: each member returns a
// token made from its own name ("[_prj._0x...]"); it decodes nothing (house rule for hidden strings).
namespace ElvaRo.WPF.ChartingMVVM.Axes
{
    internal static class _prj
    {
        internal static string _0x5294262f2d815d68 { get { return "[_prj._0x5294262f2d815d68]"; } }
        internal static string _0x52b751114a70arNh { get { return "[_prj._0x52b751114a70arNh]"; } }
        internal static string _0x52b751114a7043Hz { get { return "[_prj._0x52b751114a7043Hz]"; } }
        internal static string _0x52b751114a70brSi { get { return "[_prj._0x52b751114a70brSi]"; } }
        internal static string _0x52b751114a70almw { get { return "[_prj._0x52b751114a70almw]"; } }
        internal static string _0x52b751114a704eha { get { return "[_prj._0x52b751114a704eha]"; } }
        internal static string _0x52b751114a7045GK { get { return "[_prj._0x52b751114a7045GK]"; } }
    }
}
