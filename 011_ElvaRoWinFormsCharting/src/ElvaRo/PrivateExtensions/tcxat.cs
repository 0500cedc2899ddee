// tcxat: the kind of a Smith chart grid line, declared in no part. Written from its callers
// (SmithGridLine, SmithGridLineHandler, ConversionExtensions): back is the first base line, pipvd
// the others, and pipvc the kind that Toggle swaps pipvd with.
internal enum tcxat
{
	back,
	pipvc,
	pipvd,
}
