using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Evnenor.MobileCore
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Starts the task on the thread pool if it was created unstarted, awaits it and swallows
        /// its failure, so a fire-and-forget body cannot bring the app down.
        /// </summary>
        public static async Task RunSafe(this Task task)
        {
            try
            {
                if (task.Status == TaskStatus.Created)
                    task.Start();

                await task;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
        }
    }
}
