// Stand-in for the hidden-string lookup behind ResourceStrings (qrepn): it decodes nothing.
// axwio hands the resource stream back unread; Get returns a token made from the key, unique per key, and
// ResourceStrings.Get answers with it wherever the map readers ask for one of their hidden texts.
using System.IO;

internal static class qrepn
{
	internal static Stream axwio(Stream stream)
	{
		return stream;
	}

	internal static string Get(int key)
	{
		return "ResourceStrings#" + key;
	}
}
