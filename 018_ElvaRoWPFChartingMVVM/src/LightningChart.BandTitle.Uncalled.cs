// Out of the build: uncalled first-commit members of LightningChart.BandTitle.cs, kept verbatim. CompareAscending/CompareDescending
// have no caller in 017/018 and take SortItem, declared in no part.

namespace ElvaRo.WPF.ChartingMVVM;

public sealed partial class LightningChart
{
    private static int CompareAscending(SortItem first, SortItem second)
    {
        if (first.Position < second.Position) return -1;
        if (first.Position == second.Position) return 0;
        return 1;
    }

    private static int CompareDescending(SortItem first, SortItem second)
    {
        if (first.Position > second.Position) return -1;
        if (first.Position == second.Position) return 0;
        return 1;
    }
}
