using System.Threading.Tasks;

namespace XCalendarApp.Common.Extensions
{
    //Hack to work around ServiceAuthorizationManager deadlocks
    public static class TaskExtensions
    {
        /// <summary>
        /// Blocks the calling thread until the task ends. A faulted task throws AggregateException
        /// from Wait.
        /// </summary>
        public static T WaitAndGetResult<T>(this Task<T> tsk)
        {
            tsk.Wait();
            return tsk.Result;
        }
    }
}
