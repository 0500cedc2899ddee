/*
 * Mutable time-stepping fields: current, period-start, first and last times, plus a next index and
 * a count.
 */
using System;

namespace ElvaRo.WPF.Charting.Tools
{
    internal struct TimeStepState
    {
        public DateTime CurrentTime;

        public int NextIndex;

        public DateTime PeriodStart;

        public DateTime FirstTime;

        public DateTime LastTime;

        public int Count;
    }
}
