/*
 * Cancellation flag for a sync run, bracketed by StartSync and EndSync.
 */
using System.Threading.Tasks;

namespace XCalendarApp.Model
{
    public interface ICancelSync
    {
        Task RequestCancel();

        void StartSync();

        void EndSync();

        bool IsCancelled { get; }
    }
}
