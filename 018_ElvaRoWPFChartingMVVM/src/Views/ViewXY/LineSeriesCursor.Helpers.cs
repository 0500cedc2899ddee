// Helpers for LineSeriesCursor (`using ec = ElvaRo.ErrorCheck.ErrorChecking;` and `using gi = ElvaRo.Debugging;`).
// The cursor tests `m_owner != null` and throws the plain text "ViewXY.XAxes.Error.SetCursorAxisIndex":
// OwnerIsDefined answers that test (its flag is false at every call), Lit hands its text back unchanged.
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
