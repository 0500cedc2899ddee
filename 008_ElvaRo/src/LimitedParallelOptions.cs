/*
 * ParallelOptions whose thread cap follows ParallelSettings.Limit.MaxThreads when that value is
 * positive. The default constructor also installs a scheduler that queues each task on the thread
 * pool and runs tasks inline on request. The copy constructor keeps the source's scheduler and
 * cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

internal class LimitedParallelOptions : ParallelOptions
{
	private sealed class ThreadPoolTaskScheduler : TaskScheduler
	{
		protected override IEnumerable<Task> GetScheduledTasks()
		{
			return null;
		}

		protected override void QueueTask(Task task)
		{
			ThreadPool.QueueUserWorkItem(ExecuteQueuedTask, task);
		}

		protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
		{
			return TryExecuteTask(task);
		}

		private void ExecuteQueuedTask(object state)
		{
			TryExecuteTask((Task)state);
		}
	}

	public LimitedParallelOptions()
	{
		if (ParallelSettings.Limit.MaxThreads > 0)
		{
			MaxDegreeOfParallelism = ParallelSettings.Limit.MaxThreads;
		}
		TaskScheduler = new ThreadPoolTaskScheduler();
	}

	public LimitedParallelOptions(ParallelOptions source)
	{
		CancellationToken = source.CancellationToken;
		TaskScheduler = source.TaskScheduler;
		if (ParallelSettings.Limit.MaxThreads > 0)
		{
			if (source.MaxDegreeOfParallelism > 0)
			{
				// When both caps are positive, the smaller wins: a limit of 1 and a source of 4
				// give 1. With no positive limit, the source value passes through unchanged.
				MaxDegreeOfParallelism = Math.Min(ParallelSettings.Limit.MaxThreads, source.MaxDegreeOfParallelism);
			}
			else
			{
				MaxDegreeOfParallelism = ParallelSettings.Limit.MaxThreads;
			}
		}
		else
		{
			MaxDegreeOfParallelism = source.MaxDegreeOfParallelism;
		}
	}
}
