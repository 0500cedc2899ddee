/*
 * Carries one PointLineSeries with search fields: a found flag, two indexes and an X/Y value pair,
 * copied on assignment as a struct.
 */
using ElvaRo.WPF.Charting.SeriesXY;
using System.Runtime.CompilerServices;
using System;

namespace ElvaRo.WPF.Charting.Tools
{
    internal struct SeriesSearchState
    {
        public PointLineSeries Series;

        public bool Found;

        public int Index;

        public double ValueX;

        public double ValueY;

        public int NearestIndex;
    }
}
