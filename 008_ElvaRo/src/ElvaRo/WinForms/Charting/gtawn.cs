// gtawn: declared nowhere; written from its callers (LanneRen.3), which name it in the
// global namespace: how the render loop sleeps between frames. Only the members that they use.
internal enum gtawn
{
	nhujy,
	nhujz
}
