/*
 * Async-compatible mutual exclusion: LockAsync awaits a SemaphoreSlim that has a single slot and
 * returns a Releaser whose Dispose frees the slot, so callers hold the lock with using (await
 * x.LockAsync()). The lock is not reentrant, and disposing the same Releaser twice overfills the
 * semaphore and throws.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace XCalendarApp.Common.Locking
{
    /// <summary>
    /// Provides a mutex that can be used from within async methods.
    /// https://msdn.microsoft.com/en-us/magazine/mt814809.aspx
    /// </summary>
    public sealed class AsyncLock
    {
        private readonly SemaphoreSlim m_semaphore = new SemaphoreSlim(1, 1);

        public async Task<IDisposable> LockAsync()
        {
            await m_semaphore.WaitAsync();
            return new Releaser(this);
        }

        private sealed class Releaser : IDisposable
        {
            private readonly AsyncLock m_toRelease;

            internal Releaser(AsyncLock toRelease) { m_toRelease = toRelease; }

            public void Dispose()
            {
                m_toRelease.m_semaphore.Release();
            }
        }
    }
}
