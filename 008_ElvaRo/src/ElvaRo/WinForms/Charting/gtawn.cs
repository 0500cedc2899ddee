// gtawn: how the render loop sleeps between frames (LanneRen.3 names it in the global namespace).
// Only the members used.
internal enum gtawn
{
	nhujy,
	nhujz
}
