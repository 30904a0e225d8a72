using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace TerraScape.Utilities
{
    public static class TaskHelper
    {
        private struct Delay
        {
            public float dueTime;
            public TaskCompletionSource<bool> completion;
        }

        private static readonly object delayLock = new object();
        private static readonly List<Delay> delays = new List<Delay>();
        private static CancellationTokenSource applicationTokenSource = new CancellationTokenSource();

        static TaskHelper()
        {
            EngineLoop.BeforeUpdate += CompleteDueDelays;
        }

        /// <summary>
        /// A task that completes after the given seconds of real time, counted by the frame loop.
        /// </summary>
        public static Task DelayTask(float seconds)
        {
            if (seconds <= 0f)
            {
                return Task.CompletedTask;
            }

            TaskCompletionSource<bool> completion = new TaskCompletionSource<bool>();
            lock (delayLock)
            {
                delays.Add(new Delay { dueTime = Time.realtimeSinceStartup + seconds, completion = completion });
            }
            return completion.Task;
        }

        /// <summary>
        /// Waits for the task unless the given source or the application's source is cancelled first; then it throws OperationCanceledException.
        /// </summary>
        public static async Task WaitOrCancel(this Task task, CancellationTokenSource cancellationTokenSource = null)
        {
            CancellationToken applicationToken = applicationTokenSource.Token;
            using (CancellationTokenSource linkedSource = cancellationTokenSource != null
                ? CancellationTokenSource.CreateLinkedTokenSource(applicationToken, cancellationTokenSource.Token)
                : CancellationTokenSource.CreateLinkedTokenSource(applicationToken))
            {
                CancellationToken token = linkedSource.Token;
                token.ThrowIfCancellationRequested();

                TaskCompletionSource<bool> cancelled = new TaskCompletionSource<bool>();
                using (token.Register(() => cancelled.TrySetResult(true)))
                {
                    Task finished = await Task.WhenAny(task, cancelled.Task);
                    if (finished != task)
                    {
                        throw new OperationCanceledException(token);
                    }
                }
            }

            await task;
        }

        /// <summary>
        /// Awaits the task and logs any exception it ends with; cancellations are not logged.
        /// </summary>
        public static async Task LogExceptions(this Task task)
        {
            try
            {
                await task;
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        /// <summary>
        /// Cancels every task that waits through WaitOrCancel.
        /// </summary>
        public static void CancelAllTokenSources()
        {
            CancellationTokenSource cancelledSource = applicationTokenSource;
            applicationTokenSource = new CancellationTokenSource();
            cancelledSource.Cancel();
        }

        private static void CompleteDueDelays()
        {
            List<TaskCompletionSource<bool>> due = null;
            lock (delayLock)
            {
                float now = Time.realtimeSinceStartup;
                for (int i = delays.Count - 1; i >= 0; i--)
                {
                    if (delays[i].dueTime <= now)
                    {
                        if (due == null)
                        {
                            due = new List<TaskCompletionSource<bool>>();
                        }
                        due.Add(delays[i].completion);
                        delays.RemoveAt(i);
                    }
                }
            }

            if (due != null)
            {
                for (int i = due.Count - 1; i >= 0; i--)
                {
                    due[i].TrySetResult(true);
                }
            }
        }
    }
}
