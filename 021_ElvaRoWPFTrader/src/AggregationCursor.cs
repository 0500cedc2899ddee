/*
 * Mutable value struct that groups two indexes with four DateTime fields, including a period start
 * and end.
 */
using System;

internal struct AggregationCursor
{
	internal DateTime FirstTime;
	internal int Index;
	internal DateTime PeriodStart;
	internal DateTime PeriodEnd;
	internal int NextIndex;
	internal DateTime NextTime;
}
