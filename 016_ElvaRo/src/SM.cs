/*
 * Keeps a process-wide parallelism setting and hands out ParallelOptions that apply it. Setting
 * LimitParallelism stores 1 (true) or -1 (false) in m_ParallelSettings. Each
 * LimitingParallelOptions reads that value when it is constructed, so options built earlier keep
 * the limit they had.
 */
using SharpDX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace ElvaRo
{
    internal static class SM
    {
        public struct ParallelSettings
        {
            public int MaxDegreeOfParallelism;
        }

        public static ParallelSettings m_ParallelSettings;

        private static bool m_bLimitParallelism;
        public static bool LimitParallelism
        {
            get { return m_bLimitParallelism; }
            set
            {
                m_bLimitParallelism = value;
                m_ParallelSettings.MaxDegreeOfParallelism = value ? 1 : -1;
            }
        }

        private static ParallelOptions m_DefaultParalllelOptions;

        /// <summary>
        /// The default options are built before LimitParallelism is set, while
        /// MaxDegreeOfParallelism is still 0, so the &gt; 0 check fails and no limit is applied.
        /// They are built only once and do not follow later changes to LimitParallelism.
        /// </summary>
        static SM()
        {
            m_DefaultParalllelOptions = new LimitingParallelOptions();
            LimitParallelism = false;
        }

        public static System.Threading.Tasks.ParallelOptions DefaultParallelOptions
        {
            get { return m_DefaultParalllelOptions; }
        }

        /// <summary>
        /// Builds fresh options, so the current LimitParallelism value applies, unlike
        /// DefaultParallelOptions.
        /// </summary>
        public static ParallelOptions GPO()
        {
            return new LimitingParallelOptions();
        }

        public static ParallelOptions GPO(ParallelOptions template)
        {
            return new LimitingParallelOptions(template);
        }
    }


    internal class LimitingParallelOptions : System.Threading.Tasks.ParallelOptions
    {
        public LimitingParallelOptions()
        {
            if (SM.m_ParallelSettings.MaxDegreeOfParallelism > 0)
            {
                MaxDegreeOfParallelism = SM.m_ParallelSettings.MaxDegreeOfParallelism;
            }
            base.TaskScheduler = new AlwaysInlineScheduler();
        }

        /// <summary>
        /// Takes the template's token and scheduler rather than AlwaysInlineScheduler, and the
        /// stricter positive limit wins. Examples: a global 1 with a template 4 gives 1, a global 1
        /// with a template -1 gives 1, and a global -1 with a template 4 gives 4.
        /// </summary>
        public LimitingParallelOptions(ParallelOptions template)
        {
            CancellationToken = template.CancellationToken;
            TaskScheduler = template.TaskScheduler;

            if (SM.m_ParallelSettings.MaxDegreeOfParallelism > 0)
            {
                if (template.MaxDegreeOfParallelism > 0)
                    MaxDegreeOfParallelism = Math.Min(SM.m_ParallelSettings.MaxDegreeOfParallelism, template.MaxDegreeOfParallelism);
                else
                    MaxDegreeOfParallelism = SM.m_ParallelSettings.MaxDegreeOfParallelism;
            }
            else
            {
                MaxDegreeOfParallelism = template.MaxDegreeOfParallelism;
            }
        }

        /// <summary>
        /// Queued tasks run on the thread pool. When the framework offers to run a task inline, it
        /// always runs it, whether or not the task was queued before. GetScheduledTasks returns
        /// null, which TaskScheduler treats as not supporting task enumeration.
        /// </summary>
        private sealed class AlwaysInlineScheduler : TaskScheduler
        {
            protected override IEnumerable<Task> GetScheduledTasks() { return null; }
            protected override void QueueTask(Task task)
            {

                ThreadPool.QueueUserWorkItem(s => TryExecuteTask((Task)s), task);
            }
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                return TryExecuteTask(task);
            }
        }
        
    }
}
