/*
 * Base class for background loops run by the host. StartAsync links a private cancellation source
 * to the host token and starts the subclass's ExecuteAsync. StopAsync cancels that source and
 * waits for the loop or the host's stop token, whichever ends first.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;

namespace dmsCloudService.HostedServices
{
    public abstract class HostedService : IHostedService
    {
        #region Fields
        
        /// <summary>
        /// One-minute pause that subclasses take after an error.
        /// </summary>
        protected readonly TimeSpan errorDelay = new TimeSpan(0, 1, 0);

        private Task executingTask;
        private CancellationTokenSource cts;
        
        protected abstract Task ExecuteAsync(CancellationToken cancellationToken);

        #endregion

        #region Public Functions

        public Task StartAsync(CancellationToken cancellationToken)
        {
            cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            executingTask = ExecuteAsync(cts.Token);

            // The task is returned only if it already finished, so an exception thrown before its
            // first await surfaces at host startup; a running loop is left to go on in the
            // background.
            if (executingTask.IsCompleted)
            {
                return executingTask;
            }

            return Task.CompletedTask;
        }

        public async Task StopAsync(CancellationToken cancellationToken)
        {
            if (executingTask == null)
            {
                return;
            }

            cts.Cancel();
            // Task.Delay(-1) never ends by itself, so the wait ends when the loop finishes or the
            // stop token fires. The next line then throws if it was the token.
            await Task.WhenAny(executingTask, Task.Delay(-1, cancellationToken)).ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();
        }

        #endregion   
    }
}
