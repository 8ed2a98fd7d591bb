using System;
using System.Threading;
using Serilog;

namespace lanbenia.techbase.threading
{
    /// <summary>
    /// Worker threads whose exceptions are logged instead of ending the process.
    /// </summary>
    public static class SafeCallThread
    {
        /// <summary>
        /// Creates a background thread (not started) that runs the action, catching and logging any exception it throws.
        /// </summary>
        public static Thread Create(Action action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            return new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception exception)
                {
                    Log.Error(exception, "Thread {ThreadName} ended with an exception: {Message}", Thread.CurrentThread.Name, exception.Message);
                }
            })
            {
                IsBackground = true,
                Name = action.Method.Name
            };
        }

        /// <summary>
        /// Starts the thread made by <see cref="Create"/>.
        /// </summary>
        public static void Run(Thread thread)
        {
            thread.Start();
        }
    }
}
