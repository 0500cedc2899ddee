/*
 * Builds ParallelOptions whose MaxDegreeOfParallelism is capped by the value in
 * SM.m_ParallelSettings, which applies only when it is positive. The parameterless constructor
 * also installs a private scheduler that runs tasks inline when asked. The copying constructor
 * instead keeps the template's scheduler and cancellation token and takes the smaller of the two
 * positive limits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace ElvaRo
{
    // This class provides a more efficient way of specifying an inline-scheduler rather than using TaskScheduler.FromCurrentSynchronizationContext()
    internal class LimitingParallelOptions :  ParallelOptions
    {
        private sealed class AlwaysInlineScheduler : TaskScheduler

        {
            protected override IEnumerable<Task> GetScheduledTasks () => null;

            protected override void QueueTask ( Task task ) => ThreadPool.QueueUserWorkItem ( s => TryExecuteTask ( (Task)s ), task );

            /// <summary>
            /// Inline execution is always attempted, whether or not the task was queued before;
            /// queued tasks go to the thread pool.
            /// </summary>
            protected override Boolean TryExecuteTaskInline ( Task task, Boolean taskWasPreviouslyQueued ) => TryExecuteTask ( task );

        }


        public LimitingParallelOptions()
        {
			if(SM.m_ParallelSettings.MaxDegreeOfParallelism > 0)this.MaxDegreeOfParallelism = SM.m_ParallelSettings.MaxDegreeOfParallelism;
			this.TaskScheduler = new AlwaysInlineScheduler ( );
        }

		public LimitingParallelOptions(ParallelOptions template)
		{
			this.CancellationToken = template.CancellationToken;
			this.TaskScheduler = template.TaskScheduler;
			// Example: a setting of 4 with a template of 8 gives 4; a setting of 4 with a template
			// of -1 (unlimited) gives 4; a setting of 0 leaves the template's value.
			if(SM.m_ParallelSettings.MaxDegreeOfParallelism > 0)this.MaxDegreeOfParallelism = template.MaxDegreeOfParallelism > 0 ? Math.Min(SM.m_ParallelSettings.MaxDegreeOfParallelism, template.MaxDegreeOfParallelism) : SM.m_ParallelSettings.MaxDegreeOfParallelism;
			else this.MaxDegreeOfParallelism = template.MaxDegreeOfParallelism;
        }
    }
}
