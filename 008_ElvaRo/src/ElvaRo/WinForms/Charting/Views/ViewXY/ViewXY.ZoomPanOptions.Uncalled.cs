// ViewXY.ZoomPanOptions: members that nothing in any part calls, on names declared nowhere, moved verbatim from ViewXY.ZoomPanOptions.cs
// (the decompiled closure class of a Parallel.For row loop; its owner method is a rewrite that no longer uses it, and its fields nncto/nnctl/nnctm/nnctn are declared nowhere). Kept out of the build; the README lists this file.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using global::System.Linq;
using System.Runtime.Serialization;
using global::System.Runtime.CompilerServices;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
public partial class ViewXY : View2D
{
 private sealed partial class itxdf
 {
  internal void othkc(int index)
  {
   // The buffer for this row is reused while its length still equals the point count; otherwise it
   // is reallocated, so a changed count always yields a correctly sized array before the loop
   // writes into it.
   if (nncto.mdjnd[index] == null || nncto.mdjnd[index].Length != nncto.mdjne)
    nncto.mdjnd[index] = new global::gtati[nncto.mdjne];
   for (int i = 0; i < nncto.mdjne; i++)
   {
    double value = nncto.mdjnf[index, i].Y;
    // Per-point colors take precedence; the single fixed color is applied only when per-point
    // colors are off and the fixed color is enabled. If neither flag is set, the existing color is
    // left unchanged.
    if (nncto.mdjnp)
     nncto.mdjnd[index][i].Color = nncto.mdjnq.m_data[index, i].Color.ToArgb();
    else if (nncto.mdjnr)
     nncto.mdjnd[index][i].Color = nncto.mdjns;
    // Maps the Y value through the axis transform, subtracts the range start and scales it into
    // the segment, offset by the segment origin. With a range start of 10, a scale of 200 and a
    // divisor of 100, a value of 60 lands 100 units past the origin.
    nncto.mdjnd[index][i].Y = nncto.mdjnj + (float)((nncto.mdjnu.nnmeo(value) - nnctl) * nnctm / nnctn);
    // Only one end point of the row gets the extra offset: the first point normally, the last
    // point when the order is reversed.
    if ((!nncto.mdjno && i == 0) || (nncto.mdjno && i == nncto.mdjne - 1))
     nncto.mdjnd[index][i].Y += LightningChart.lmtgd;
   }
  }
 }
// --- moved members end ---
}
}
