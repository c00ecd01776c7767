using System;
using System.Collections.Concurrent;

namespace DallaVo.Execution
{
    /// <summary>
    /// Runs actions queued from any thread on the main thread, in its Update.
    /// </summary>
    public class ExecutionManager : Manager
    {
        private readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

        public void EnqueueExecution(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            queue.Enqueue(action);
        }

        private void Update()
        {
            // Only what was queued before this frame runs now; actions queued meanwhile wait for the next frame.
            for (int count = queue.Count; count > 0 && queue.TryDequeue(out var action); count--)
            {
                action();
            }
        }
    }
}
