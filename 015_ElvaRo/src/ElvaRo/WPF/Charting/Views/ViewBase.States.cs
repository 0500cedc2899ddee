// The view's cached-value flags (ViewBase m_cachedValues; FreeAllCachedValues marks them all stale) and its dispose
// state (m_disposeState: FreeDrawData tells FreeDrawDataImpl whether the application is closing). Nothing sets
// m_disposeState yet, so it stays None. DirtyObjectListMode: the one mode View3DBase.CleanDirtyObjectList is called
// with (All); the method is an empty virtual that nothing overrides.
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

	internal enum DirtyObjectListMode
	{
		All = 0
	}
}
