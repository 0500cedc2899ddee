/*
 * Provides debug assertions that compile away, plus a process-wide thread cap for parallel work.
 * ParallelSettings holds the cap in Limit, and SingleThreaded sets it to 1 or -1. Every
 * LimitedParallelOptions reads the cap once, in its constructor, so a change only affects options
 * built afterwards. Options built from scratch run on a scheduler that queues each task to the
 * thread pool.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Every overload is conditional on LANNEREN_DEBUG, so without that symbol the calls and their
/// argument expressions are removed at compile time; the bodies are empty even when it is defined.
/// </summary>
internal static class DebugAssert
{
    [Conditional("LANNEREN_DEBUG")]
    internal static void Assert(bool condition)
    {
    }

    [Conditional("LANNEREN_DEBUG")]
    internal static void Assert(bool condition, string message)
    {
    }

    [Conditional("LANNEREN_DEBUG")]
    internal static void Assert(bool condition, string message, string detail)
    {
    }

    [Conditional("LANNEREN_DEBUG")]
    internal static void Assert(bool condition, string message, string detailFormat, params object[] args)
    {
    }
}

internal static class ParallelSettings
{
    public static ThreadLimit Limit;
    private static bool s_singleThreaded;
    private static ParallelOptions s_defaultOptions;

    public static bool SingleThreaded
    {
        get { return s_singleThreaded; }
        set
        {
            s_singleThreaded = value;
            Limit.MaxThreads = value ? 1 : -1;
        }
    }

    /// <summary>
    /// DefaultOptions is built here before SingleThreaded is set, while MaxThreads still holds its
    /// zero default, so it never carries a cap.
    /// </summary>
    static ParallelSettings()
    {
        s_defaultOptions = new LimitedParallelOptions();
        SingleThreaded = false;
    }

    public static ParallelOptions DefaultOptions
    {
        get { return s_defaultOptions; }
    }

    public static ParallelOptions CreateOptions()
    {
        return new LimitedParallelOptions();
    }

    public static ParallelOptions CreateOptions(ParallelOptions source)
    {
        return new LimitedParallelOptions(source);
    }

    public struct ThreadLimit
    {
        public int MaxThreads;
    }
}

internal class LimitedParallelOptions : ParallelOptions
{
    /// <summary>
    /// Only a positive cap is applied. With -1 or 0 the inherited default degree stays, and each
    /// instance gets its own scheduler.
    /// </summary>
    public LimitedParallelOptions()
    {
        if (ParallelSettings.Limit.MaxThreads > 0)
        {
            MaxDegreeOfParallelism = ParallelSettings.Limit.MaxThreads;
        }
        TaskScheduler = new ThreadPoolTaskScheduler();
    }

    /// <summary>
    /// Takes the source's token and scheduler rather than a new thread-pool scheduler.
    /// </summary>
    public LimitedParallelOptions(ParallelOptions source)
    {
        CancellationToken = source.CancellationToken;
        TaskScheduler = source.TaskScheduler;
        // With a source degree of -1 (unlimited), the cap applies on its own; for example a cap
        // of 1 with a source of -1 gives 1.
        if (ParallelSettings.Limit.MaxThreads > 0)
        {
            MaxDegreeOfParallelism = source.MaxDegreeOfParallelism > 0
                ? System.Math.Min(ParallelSettings.Limit.MaxThreads, source.MaxDegreeOfParallelism)
                : ParallelSettings.Limit.MaxThreads;
            return;
        }
        // With no positive cap, the source degree is copied unchanged, -1 included.
        MaxDegreeOfParallelism = source.MaxDegreeOfParallelism;
    }

    private sealed class ThreadPoolTaskScheduler : TaskScheduler
    {
        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return null;
        }

        /// <summary>
        /// Each task becomes one thread-pool work item that runs it through TryExecuteTask.
        /// </summary>
        protected override void QueueTask(Task task)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(ExecuteQueuedTask), task);
        }

        /// <summary>
        /// Inline execution is always attempted, whether or not the task was queued before.
        /// </summary>
        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return TryExecuteTask(task);
        }

        private void ExecuteQueuedTask(object state)
        {
            TryExecuteTask((Task)state);
        }
    }
}
