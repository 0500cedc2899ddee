/*
 * Marker that ObjectDumper attaches to each object it visits, recording the seed of that dump run.
 */
using System;

internal class DumpSeedAttribute : Attribute
{
	public int Seed;

	public int VisitCount = 1;

	public DumpSeedAttribute(int seed)
	{
		Seed = seed;
	}
}
