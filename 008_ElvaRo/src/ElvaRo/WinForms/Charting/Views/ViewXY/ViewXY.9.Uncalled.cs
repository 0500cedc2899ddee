// ViewXY.9: a member that nothing in any part calls, on names declared nowhere, moved verbatim from ViewXY.9.cs (kept out of the build; the README lists this file).
// Session 9 (G45): HandlePaddingChange (protected virtual, no override, no caller) calls CalculateGraphRectangleCornerCoordinates / InitDataRangesAndZoomRanges,
// declared in no part; 016 ViewXY has no padding hook of this form.
using System;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    public partial class ViewXY : View2D
    {
        protected virtual void HandlePaddingChange()
        {
            CalculateGraphRectangleCornerCoordinates(false);
            InitDataRangesAndZoomRanges();
            CalcMarginEffects();
        }
    }
}
