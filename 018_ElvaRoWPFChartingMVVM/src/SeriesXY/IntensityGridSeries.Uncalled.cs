// Out of the build: first-commit members of IntensityGridSeries.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
	public partial class IntensityGridSeries
	{
        private unsafe void FillColorIndices(
            byte[]                      ucByteArray,
            float                       fMinValue,
            float                       fMaxValue,
            float                       fColorScale,
            int                         iSizeX,
            int                         iSizeY)
        {
            // Nothing is written while the series has no owner.
            if (m_chart == null)
            {
                return;
            }

            // Maps the value range onto 0..fColorScale. Example: min 0, max 50, scale 255 gives a
            // factor of 5.1, so a value of 10 becomes index 51.
            float                       fNormalizationFactor = fColorScale / (fMaxValue - fMinValue);

            if (ancmb != null)
            {
                // Index written for values at or above the maximum; capped at fColorScale so
                // rounding of the factor cannot push it past the top of the palette.
                int                     iClippedValue = (int)((fMaxValue - fMinValue) * fNormalizationFactor);
                if (fColorScale < iClippedValue) iClippedValue = (int)fColorScale;

                // With ColumnsRows order each jagged row holds one X column of iSizeY values, so
                // writes stride by iSizeX through the output; with the other order each jagged row
                // is one output row and is written contiguously.
                if (ancnm == IntensityGridValuesDataOrder.ColumnsRows)
                {
                    for (int m = 0; m < iSizeX; m++)
                    {
                        // The buffer is pinned inside the loop so the raw int stores stay valid
                        // while the garbage collector could otherwise move the array.
                        fixed (byte*    b = ucByteArray)
                        {
                            fixed (double*  d = ancmb[m])
                            {
                                double*     t = d;
                                for (int i = 0; i < iSizeY; i++)
                                {
                                    float       value = (float)(*(t++));
                                    // Each cell takes 4 bytes in the buffer and holds an int
                                    // palette index, laid out row by row with X varying fastest.
                                    // Example: iSizeX 10, i 2, m 3 gives byte offset 4 * 23 = 92.
                                    int         iIndex = 4 * (i * iSizeX + m);
                                    if (fMaxValue <= value)
                                    {
                                        *((int*)(b + iIndex)) = iClippedValue;

                                    }
                                    else if(value <= fMinValue)
                                    {
                                        *((int*)(b + iIndex)) = 0;
                                    }
                                    else
                                    {
                                        value -= fMinValue;
                                        value *= fNormalizationFactor;
                                        if (fColorScale < value) value = fColorScale;      // cutting excessive value for display, although keeping it raw for HitTest

                                        *((int*)(b + iIndex)) = (int)value;
                                    }
                                }
                            }
                        }

                    }
                }
                else
                {
                    for (int i = 0; i < iSizeY; i++)
                    {
                        fixed (byte*    b = ucByteArray)
                        {
                            int         iIndex = 4 * i * iSizeX;
                            fixed (double*  d = ancmb[i])
                            {
                                double*     t = d;
                                for (int m = 0; m < iSizeX; m++)
                                {
                                    float       value = (float)(*(t++));
                                    if (fMaxValue <= value)
                                    {
                                        *((int*)(b + iIndex + 4 * m)) = iClippedValue;

                                    }
                                    else if(value <= fMinValue)
                                    {
                                        *((int*)(b + iIndex + 4 * m)) = 0;
                                    }
                                    else
                                    {
                                        value -= fMinValue;
                                        value *= fNormalizationFactor;
                                        if (fColorScale < value) value = fColorScale;      // cutting excessive value for display, although keeping it raw for HitTest

                                        *((int*)(b + iIndex + 4 * m)) = (int)value;
                                    }
                                }
                            }
                        }

                    }
                }
            }
            else
            {
                // Without the raw value arrays the grid points are read; values are clamped into
                // [min, max] first, so out-of-range points get the end colours.
                for (int i = 0; i < iSizeX; i++)
                {
                    fixed (byte* b = ucByteArray)
                    {
                        for (int m = 0; m < iSizeY; m++)
                        {
                            float       fValue = (float)m_data[i, m].Value;
                            int         iIndex = 4 * (m * iSizeX + i);
                            if (fValue > fMaxValue)
                            {
                                fValue = fMaxValue;
                            }
                            else if (fValue < fMinValue)
                            {
                                fValue = fMinValue;
                            }

                            float iColor = (fValue - fMinValue) * fNormalizationFactor;
                            if (iColor > fColorScale)
                            {
                                iColor = fColorScale;
                            }
                            *((int*)(b + iIndex)) = (int)iColor;
                        }
                    }
                }
            }
        }
	}
}
