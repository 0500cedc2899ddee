// Out of the build: first-commit members of ViewXY.Delegates.cs, kept verbatim. Uncalled (the column fillers and the
// luxvt half are used only by the uncalled anape in ViewXY.CoordinateConversion.Uncalled.cs), written on taskb, declared nowhere.
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY {
    public partial class ViewXY {
        private sealed partial class luxvt {
            internal unsafe void FillColumn(int columnIndex) {
                // The column's vertex array is reused when it already holds exactly one vertex per
                // row; it is reallocated only when missing or when the row count changed.
                if (amtlg.anasb[columnIndex] == null || amtlg.anasb[columnIndex].Length != amtlg.amuuf) {
                    amtlg.anasb[columnIndex] = new taskb[amtlg.amuuf];
                }
                // The array is pinned so vertices can be written through a pointer that advances
                // one element per row, in the same order as the rows.
                fixed (taskb* first = amtlg.anasb[columnIndex]) {
                    taskb* vertex = first;
                    for (int row = 0; row < amtlg.amuuf; row++) {
                        IntensityPoint point = amtlg.amuuz[columnIndex, row];
                        // Adding 0.5 before flooring rounds to the nearest whole pixel, for
                        // example 12.4 becomes 12 and 12.5 becomes 13.
                        vertex->amsyz = (float)Math.Floor(anasp + (float)((point.X - amtlg.amyjl) * amtlg.amyjn) + 0.5f);
                        vertex->amsza = (float)Math.Floor(anasq + (float)((point.Y - anasr) * amtlg.anasc) + 0.5f);
                        vertex->amsyy = (float)point.Value;
                        // Only the last column is widened by anass, so the far edge of the grid
                        // reaches its full extent.
                        if (columnIndex == amtlg.amuue - 1) {
                            vertex->amsyz += anass;
                        }
                        // Only the last row is shifted by LightningChart.amxbz.
                        if (row == amtlg.amuuf - 1) {
                            vertex->amsza += LightningChart.amxbz;
                        }
                        // Per-point colors take priority over the shared color. When neither flag
                        // is set, the existing vertex color is left unchanged.
                        if (amtlg.anasd) {
                            vertex->amsyu = ExtensionsClass.ToArgb(amtlg.anase.m_data[columnIndex, row].Color);
                        } else if (amtlg.amuun) {
                            vertex->amsyu = amtlg.anasf;
                        }
                        vertex++;
                    }
                }
            }
        }

        /// <summary>
        /// Fills one column's vertices when the X position must go through the anasg.anezd mapping
        /// instead of a linear offset. Only amsyz is written; amsza is not set here.
        /// </summary>
        private sealed class ScaledXColumnFiller {
            public double Minimum;
            public float Length;
            public double Range;
            public luxvs Context;

            public ScaledXColumnFiller() {
            }

            internal void FillColumn(int columnIndex) {
                if (Context.anasb[columnIndex] == null || Context.anasb[columnIndex].Length != Context.amuuf) {
                    Context.anasb[columnIndex] = new taskb[Context.amuuf];
                }
                for (int row = 0; row < Context.amuuf; row++) {
                    IntensityPoint point = Context.amuuz[columnIndex, row];
                    double x = point.X;
                    Context.anasb[columnIndex][row].amsyy = (float)point.Value;
                    // The mapped value is scaled into pixels from the left margin. For example,
                    // with Minimum 0, Range 10 and Length 200, a mapped value of 5 lands at margin
                    // + 100. A Range of zero gives an infinite or NaN position.
                    Context.anasb[columnIndex][row].amsyz = Context.amtlc.m_iMarginLeft + (float)((Context.anasg.LogClamp(x) - Minimum) * Length / Range);
                    if (Context.anasd) {
                        Context.anasb[columnIndex][row].amsyu = ExtensionsClass.ToArgb(Context.anase.m_data[columnIndex, row].Color);
                    } else if (Context.amuun) {
                        Context.anasb[columnIndex][row].amsyu = Context.anasf;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same scaling as ScaledXColumnFiller, but measured upward from Bottom. It reads
        /// Minimum, Length, Range and Context from Scaled, so Scaled must be filled in first.
        /// </summary>
        private sealed class ScaledYColumnFiller {
            public float Bottom;
            public ScaledXColumnFiller Scaled;

            public ScaledYColumnFiller() {
            }

            internal void FillColumn(int columnIndex) {
                luxvs context = Scaled.Context;
                if (context.anasb[columnIndex] == null || context.anasb[columnIndex].Length != context.amuuf) {
                    context.anasb[columnIndex] = new taskb[context.amuuf];
                }
                for (int row = 0; row < context.amuuf; row++) {
                    IntensityPoint point = context.amuuz[columnIndex, row];
                    double x = point.X;
                    context.anasb[columnIndex][row].amsyy = (float)point.Value;
                    // Screen Y grows downward, so the scaled distance is subtracted from Bottom.
                    context.anasb[columnIndex][row].amsyz = Bottom - (float)((context.anasg.LogClamp(x) - Scaled.Minimum) * Scaled.Length / Scaled.Range);
                    if (context.anasd) {
                        context.anasb[columnIndex][row].amsyu = ExtensionsClass.ToArgb(context.anase.m_data[columnIndex, row].Color);
                    } else if (context.amuun) {
                        context.anasb[columnIndex][row].amsyu = context.anasf;
                    }
                }
            }
        }

        /// <summary>
        /// Places the point's X value on the vertical screen axis by a linear offset from Bottom,
        /// with no rounding and no edge adjustment.
        /// </summary>
        private sealed class LinearYColumnFiller {
            public float Bottom;
            public luxvs Context;

            public LinearYColumnFiller() {
            }

            internal void FillColumn(int columnIndex) {
                if (Context.anasb[columnIndex] == null || Context.anasb[columnIndex].Length != Context.amuuf) {
                    Context.anasb[columnIndex] = new taskb[Context.amuuf];
                }
                for (int row = 0; row < Context.amuuf; row++) {
                    IntensityPoint point = Context.amuuz[columnIndex, row];
                    // For example, with amyjl 0 and amyjn 2, an X value of 10 sits 20 pixels above
                    // Bottom.
                    Context.anasb[columnIndex][row].amsyz = Bottom - (float)((point.X - Context.amyjl) * Context.amyjn);
                    Context.anasb[columnIndex][row].amsyy = (float)point.Value;
                    if (Context.anasd) {
                        Context.anasb[columnIndex][row].amsyu = ExtensionsClass.ToArgb(Context.anase.m_data[columnIndex, row].Color);
                    } else if (Context.amuun) {
                        Context.anasb[columnIndex][row].amsyu = Context.anasf;
                    }
                }
            }
        }
    }
}
