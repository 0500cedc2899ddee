/*
 * Builds ParallelOptions whose degree of parallelism follows LCMultiThreading.s_Input when that
 * value is positive. The default constructor attaches a new scheduler that posts each task to the
 * .NET thread pool and lets tasks run inline. The parent constructor reuses the parent's token and
 * scheduler and never raises the parent's limit.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
namespace ElvaRo
{
	internal class LCMultiThreadingOptions : ParallelOptions
	{
		public LCMultiThreadingOptions()
		{
			if (LCMultiThreading.s_Input.MaxDegreeOfParallelism > 0)
			{
				MaxDegreeOfParallelism = LCMultiThreading.s_Input.MaxDegreeOfParallelism;
			}

			// Each options object gets its own scheduler instance.
			TaskScheduler = new LCMultiThreadingTaskScheduler();
		}

		public LCMultiThreadingOptions(ParallelOptions parentOptions)
		{
			CancellationToken = parentOptions.CancellationToken;
			TaskScheduler = parentOptions.TaskScheduler;
			if (LCMultiThreading.s_Input.MaxDegreeOfParallelism > 0)
			{
				// The result never exceeds the parent's limit. Example: limit 1 with a parent of 4
				// gives 1. A parent value of -1 keeps this limit.
				MaxDegreeOfParallelism = parentOptions.MaxDegreeOfParallelism > 0
					? Math.Min(LCMultiThreading.s_Input.MaxDegreeOfParallelism, parentOptions.MaxDegreeOfParallelism)
					: LCMultiThreading.s_Input.MaxDegreeOfParallelism;
			}
			else
			{
				// With no positive limit set, the parent's value is copied unchanged, including
				// -1.
				MaxDegreeOfParallelism = parentOptions.MaxDegreeOfParallelism;
			}
		}

		private sealed class LCMultiThreadingTaskScheduler : TaskScheduler
		{
			protected override IEnumerable<Task> GetScheduledTasks()
			{
				return null;
			}

			protected override void QueueTask(Task task)
			{
				// Each queued task becomes one thread-pool work item, which runs it through
				// ThreadProc.
				ThreadPool.QueueUserWorkItem(this.ThreadProc, task);
			}

			protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
			{
				// Inline execution is always attempted, whether or not the task was queued before.
				return TryExecuteTask(task);
			}

			private void ThreadProc(object obj)
			{
				TryExecuteTask((Task)obj);
			}
		}
	}
}
