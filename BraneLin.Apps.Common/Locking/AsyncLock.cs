/*
 * A mutual-exclusion lock that works across await: LockAsync waits on a one-slot semaphore and
 * returns a token whose Dispose frees the slot, so a using block holds the lock for its scope. It
 * is not reentrant, and awaiting LockAsync again before disposing waits forever.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BraneLin.Apps.Common.Locking
{
    public sealed class AsyncLock
    {
        private readonly SemaphoreSlim m_semaphore = new SemaphoreSlim(1, 1);

        private sealed class Releaser : IDisposable
        {
            private readonly AsyncLock m_toRelease;

            internal Releaser(AsyncLock toRelease)
            {
                m_toRelease = toRelease;
            }

            public void Dispose()
            {
                m_toRelease.m_semaphore.Release();
            }
        }

        public async Task<IDisposable> LockAsync()
        {
            await m_semaphore.WaitAsync();
            return new Releaser(this);
        }
    }
}
