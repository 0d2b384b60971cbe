/*
 * Wraps a named mutex, shared by every ResourceLock with that name across processes, and records
 * the owning thread. Only that thread can release the lock, and a second Acquire by the owner
 * fails instead of nesting.
 */
using System;
using System.Threading;

namespace Agilent.Api {
    public class ResourceLock {
        private Thread _AcquiredBy;
        private Mutex _AcquiredByMutex;
        private Mutex _Mutex;

        public ResourceLock(string name) {
            _AcquiredBy = null;
            _AcquiredByMutex = new Mutex();
            _Mutex = new Mutex(false, name);
        }

        public bool Acquire(TimeSpan timeout) {
            bool returnValue = _Mutex.WaitOne(timeout, false);
            if (returnValue) {
                _AcquiredByMutex.WaitOne();
                if (_AcquiredBy == null) {
                    _AcquiredBy = Thread.CurrentThread;
                }
                else {
                    // The owner re-entered the recursive mutex; undo that extra hold and report
                    // failure.
                    _Mutex.ReleaseMutex();
                    returnValue = false;
                }

                _AcquiredByMutex.ReleaseMutex();
            }

            return returnValue;
        }

        public void Release() {
            _AcquiredByMutex.WaitOne();
            // A Release from any other thread does nothing.
            if (_AcquiredBy == Thread.CurrentThread) {
                _Mutex.ReleaseMutex();
                _AcquiredBy = null;
            }

            _AcquiredByMutex.ReleaseMutex();
        }
    }
}
