// Written from the callers (ViewBase m_cachedValues / m_disposeState, FreeAllCachedValues / FreeDrawData; declared in no part): the
// view's cached-value flags (FreeAllCachedValues marks them all stale) and its dispose state (FreeDrawData tells FreeDrawDataImpl
// whether the application is closing). Nothing sets m_disposeState yet, so it stays None.
using System;

namespace ElvaRo.WPF.Charting.Views
{
	[Flags]
	internal enum CachedValueFlags : uint
	{
		None = 0,
		All = 0xFFFFFFFF
	}

	internal enum DisposeState
	{
		None = 0,
		ApplicationClosing
	}
}
