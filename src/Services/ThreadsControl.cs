using System;
using Xamarin.Forms;

namespace TorvaNia.Base.Services
{
    public static class ThreadsControl
    {
        static int uiThreadId;

        public static void Initialize(int threadId)
        {
            uiThreadId = threadId;
        }

        /// <summary>
        /// Runs the action at once on the UI thread, or queues it there from any other thread.
        /// </summary>
        public static void EnsureUIThread(Action action)
        {
            if (Environment.CurrentManagedThreadId == uiThreadId)
            {
                action();
            }
            else
            {
                Device.BeginInvokeOnMainThread(action);
            }
        }
    }
}
