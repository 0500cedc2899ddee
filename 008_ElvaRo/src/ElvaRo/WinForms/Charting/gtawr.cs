// gtawr: declared nowhere; written from its callers (LightningChart.18), which name it in the
// global namespace: the drawing layer of lines and bands: 0 behind the series, ayfdc in front. Only the members that they use.
internal enum gtawr
{
	ayfdc = 1
}
