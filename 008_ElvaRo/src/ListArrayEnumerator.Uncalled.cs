// Moved verbatim from ListArrayEnumerator.cs, kept out of the build: nothing in any part uses CapacityCollection, and its
// base CapacityCollectionBase is declared in no part. The README lists this file.

internal class CapacityCollection : CapacityCollectionBase
{
    public CapacityCollection(int size) : base(size)
    {
    }
}
