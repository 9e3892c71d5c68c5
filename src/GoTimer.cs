/*
 * Tracks a timeout against a Stopwatch. Start or Restart sets the limit, IsExpired turns true once
 * the elapsed time is strictly past it, and Remaining gives the milliseconds left. Start resumes
 * the stopwatch without clearing it, so time already counted still counts against the new timeout,
 * while Restart zeroes the elapsed time first.
 */
using System;
using System.Diagnostics;

namespace GoPxLSdk
{
    internal class GoTimer
    {
        private readonly Stopwatch _watch = new Stopwatch();
        private TimeSpan _timeout;

        /// <summary>
        /// Before any Start, both the timeout and the elapsed time are zero, so this is false.
        /// </summary>
        public bool IsExpired => _watch.Elapsed > _timeout;

        /// <summary>
        /// Goes negative after expiry: a 500 ms timeout checked after 620 ms gives -120.
        /// </summary>
        public long Remaining => (long)_timeout.TotalMilliseconds - _watch.ElapsedMilliseconds;

        public GoTimer()
        {
        }

        public void Start(int timeoutMilliseconds)
        {
            Start(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }

        public void Start(long timeoutMilliseconds)
        {
            Start(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }

        public void Start(double timeoutMilliseconds)
        {
            Start(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }

        public void Start(TimeSpan timeout)
        {
            _timeout = timeout;
            _watch.Start();
        }

        public void Restart(int timeoutMilliseconds)
        {
            Restart(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }

        public void Restart(long timeoutMilliseconds)
        {
            Restart(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }

        public void Restart(double timeoutMilliseconds)
        {
            Restart(TimeSpan.FromMilliseconds(timeoutMilliseconds));
        }

        public void Restart(TimeSpan timeout)
        {
            _timeout = timeout;
            _watch.Restart();
        }

        public void Stop()
        {
            _watch.Stop();
        }

        /// <summary>
        /// Reset also stops the stopwatch, so elapsed time stays at zero until Start or Restart.
        /// </summary>
        public void Reset()
        {
            _watch.Reset();
        }
    }
}
