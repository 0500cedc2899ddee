// gtawn: how the render loop sleeps between frames (LanneRen.RenderFrame names it in the global namespace).
// Only the members used.
internal enum gtawn
{
	nhujy,
	nhujz
}
