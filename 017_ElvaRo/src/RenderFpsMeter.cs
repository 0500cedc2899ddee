/*
 * Reports a render rate that EndFrame sets to the average of two estimates. One is the rate
 * implied by the time from BeginFrame to EndFrame. The other is the rate over the last two
 * intervals between EndFrame calls. Until the first EndFrame, FramesPerSecond returns initialFps.
 */
using System.Diagnostics;

internal class RenderFpsMeter
{
	public RenderFpsMeter()
	{
		this.stopwatch = new global::System.Diagnostics.Stopwatch();
		this.stopwatch.Start();
		this.fps = this.initialFps;
		// Seeds the interval history so that the first EndFrame already has two earlier stamps to
		// measure from.
		this.recentFrameTicks[0] = 0L;
		this.recentFrameTicks[1] = this.stopwatch.ElapsedTicks;
	}

	public void BeginFrame()
	{
		this.frameStartTicks = this.stopwatch.ElapsedTicks;
	}

	public void EndFrame()
	{
		this.frameEndTicks = this.stopwatch.ElapsedTicks;
		this.fps = this.CalculateAverageFps();
	}

	[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
	public float FramesPerSecond
	{
		get
		{
			return this.fps;
		}
	}

	private float CalculateFrameFps()
	{
		float result;
		try
		{
			result = 1f / (1f / global::System.Diagnostics.Stopwatch.Frequency * (float)(this.frameEndTicks - this.frameStartTicks));
		}
		catch
		{
			result = this.fps;
		}
		return result;
	}

	private float CalculateIntervalFps()
	{
		long elapsedTicks = this.stopwatch.ElapsedTicks;
		// For example, stamps at 0 and 0.05 seconds with the current time at 0.1 seconds give 2 /
		// 0.1 = 20 fps. If either interval reaches intervalLimitTicks, the previous fps is kept
		// instead.
		float result = (this.recentFrameTicks[1] - this.recentFrameTicks[0] < this.intervalLimitTicks && elapsedTicks - this.recentFrameTicks[1] < this.intervalLimitTicks) ? (2f / (1f / global::System.Diagnostics.Stopwatch.Frequency * (float)(elapsedTicks - this.recentFrameTicks[0]))) : this.fps;
		this.recentFrameTicks = new long[]
		{
			this.recentFrameTicks[1],
			elapsedTicks
		};
		return result;
	}

	private float CalculateAverageFps()
	{
		// For example, a frame that took 0.01 seconds (100 fps) combined with an interval rate of
		// 20 fps gives 60.
		return (this.CalculateFrameFps() + this.CalculateIntervalFps()) / 2f;
	}

	/// <summary>
	/// Stopwatch.Frequency ticks make one second, so an interval of one second or longer counts as
	/// too long.
	/// </summary>
	internal int intervalLimitTicks = (int)((double)global::System.Diagnostics.Stopwatch.Frequency / 1.0);

	internal int initialFps = 15;

	private long[] recentFrameTicks = new long[2];

	private global::System.Diagnostics.Stopwatch stopwatch;

	private long frameStartTicks;

	private long frameEndTicks;

	private float fps;
}
