/*
 * Estimates frames per second from a sliding window of recent frame timestamps. Each RegisterFrame
 * call stamps a frame with a running index and the stopwatch tick count, queues it and drops the
 * oldest samples past the capacity. The rate is the number of frames between the oldest queued
 * sample and the latest, divided by the seconds between them. GetInstance creates one shared
 * instance on first use, and the static GetFramesPerSecond reads from it.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;

internal class FrameRateCounter
{
	public FrameRateCounter()
	{
		this.frames = new global::System.Collections.Generic.Queue<FrameRateCounter.FrameSample>(this.sampleCapacity);
		this.stopwatch = new global::System.Diagnostics.Stopwatch();
		this.stopwatch.Start();
		this.frequency = global::System.Diagnostics.Stopwatch.Frequency;
	}

	public static FrameRateCounter GetInstance()
	{
		if (FrameRateCounter.instance == null)
		{
			FrameRateCounter.instance = new FrameRateCounter();
		}
		FrameRateCounter.instanceRequestCount++;
		return FrameRateCounter.instance;
	}

	public void RegisterFrame()
	{
		// The post-increment gives the first frame index 0, so frameCount always equals the total
		// number of frames registered.
		this.lastFrame = new FrameRateCounter.FrameSample
		{
			Index = this.frameCount++,
			Ticks = this.stopwatch.ElapsedTicks
		};
		this.frames.Enqueue(this.lastFrame);
		// This loop trims the queue down to sampleCapacity rather than removing a single sample,
		// so a lowered SampleCapacity takes effect on the next frame.
		int num = System.Math.Max(this.frames.Count() - this.sampleCapacity, 0);
		for (int i = 0; i < num; i++)
		{
			this.frames.Dequeue();
		}
	}

	public static double GetFramesPerSecond()
	{
		return FrameRateCounter.GetInstance().CalculateFramesPerSecond();
	}

	public double CalculateFramesPerSecond()
	{
		if (this.frames.Count < 2)
		{
			return 0.0;
		}
		FrameRateCounter.FrameSample oldest = this.frames.Peek();
		// For example, a full window of 100 samples with indices 0 to 99 spanning 0.99 seconds
		// gives 99 / 0.99 = 100 frames per second.
		double num = (double)(this.lastFrame.Index - oldest.Index);
		long num2 = this.lastFrame.Ticks - oldest.Ticks;
		return num / (1.0 / (double)this.frequency * (double)num2);
	}

	public int SampleCapacity
	{
		get
		{
			return this.sampleCapacity;
		}
		set
		{
			// Values of 10 or below are ignored, and the previous capacity stays.
			if (value <= 10)
			{
				return;
			}
			this.sampleCapacity = value;
		}
	}

	public long GetQueuedFrameCount()
	{
		return (long)this.frames.Count();
	}

	public long GetTotalFrameCount()
	{
		return this.frameCount;
	}

	public long GetTimerFrequency()
	{
		return this.frequency;
	}

	public long GetSampleCount()
	{
		return (long)this.frames.Count();
	}

	public double GetSampledSeconds()
	{
		if (this.GetSampleCount() < 2L)
		{
			return 0.0;
		}
		return 1.0 / (double)this.frequency * (double)(this.lastFrame.Ticks - this.frames.Peek().Ticks);
	}

	private int sampleCapacity = 100;

	private FrameRateCounter.FrameSample lastFrame;

	private global::System.Collections.Generic.Queue<FrameRateCounter.FrameSample> frames;

	private long frameCount;

	private static int instanceRequestCount;

	private static FrameRateCounter instance;

	private global::System.Diagnostics.Stopwatch stopwatch;

	private long frequency;

	private struct FrameSample
	{
		public long Index;

		public long Ticks;
	}
}
