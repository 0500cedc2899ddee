/*
 * Process-wide threading switch. SingleThreaded sets the limit to 1, or to -1 for no cap, and
 * LimitedParallelOptions reads that limit when it is built.
 */
using System.Threading.Tasks;

internal static class ParallelSettings
{
	public struct ThreadLimit
	{
		public int MaxThreads;
	}

	public static ThreadLimit Limit;

	private static bool singleThreaded;

	private static ParallelOptions defaultOptions;

	public static bool SingleThreaded
	{
		get
		{
			return singleThreaded;
		}
		set
		{
			singleThreaded = value;
			Limit.MaxThreads = ((!value) ? (-1) : 1);
		}
	}

	static ParallelSettings()
	{
		// DefaultOptions is built before SingleThreaded is assigned, while MaxThreads still holds
		// 0. So it has no cap, and later SingleThreaded changes never reach it. CreateOptions
		// reads the current setting.
		defaultOptions = new LimitedParallelOptions();
		SingleThreaded = false;
	}

	public static ParallelOptions DefaultOptions
	{
		get
		{
			return defaultOptions;
		}
	}

	public static ParallelOptions CreateOptions()
	{
		return new LimitedParallelOptions();
	}

	public static ParallelOptions CopyOptions(ParallelOptions source)
	{
		return new LimitedParallelOptions(source);
	}
}
