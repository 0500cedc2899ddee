/*
 * Plain holder for level Y values, end time stamps and line collections.
 */
using ElvaRo.WPF.Charting.SeriesXY;

internal class Level
{
    internal double[] YLevel;
    internal double[] EndTimeStamp;
    internal LineCollection[] HFVPLines;
}
