/// <summary>
/// Value struct that holds two ints, First and Second, with no checks or ordering between them.
/// </summary>
internal struct IndexPair
{
	public int First;

	public int Second;
}
