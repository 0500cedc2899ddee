// gtaws: the caller type that UserInteractiveObject.ProcessUserInteraction takes, declared in no
// part. Written from its callers: the default value makes the object count as under the pointer,
// apois as not under it, and apoit (what the views and scroll bars pass) lets the object test the
// pointer position itself.
internal enum gtaws
{
	apois = 1,
	apoit = 2,
}
