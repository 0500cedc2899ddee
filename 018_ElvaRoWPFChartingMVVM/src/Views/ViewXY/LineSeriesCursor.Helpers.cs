// Written from the one caller (018 LineSeriesCursor, first commit: `using ec = ElvaRo.ErrorCheck.ErrorChecking;` and
// `using gi = ElvaRo.Debugging;`), declared in no part. At the same statements 016's LineSeriesCursor tests
// `m_owner != null` and throws the plain text "ViewXY.XAxes.Error.SetCursorAxisIndex": OwnerIsDefined answers the
// same test (its flag is false at every call), Lit hands its text back unchanged.
namespace ElvaRo.ErrorCheck
{
	internal static class ErrorChecking
	{
		internal static bool OwnerIsDefined(object owner, bool flag)
		{
			return owner != null;
		}
	}
}

namespace ElvaRo.Debugging
{
	internal static class DEXRT
	{
		internal static string Lit(string text)
		{
			return text;
		}
	}
}
