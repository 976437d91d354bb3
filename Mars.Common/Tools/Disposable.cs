/*
 * Wraps an action in IDisposable so that leaving a using block runs it. The field is cleared
 * before the action runs, so repeated Dispose calls run it at most once.
 */
namespace Mars.Common.Tools
{
    using System;

    /// <summary>
    /// Runs an action once, on the first Dispose.
    /// </summary>
    public class Disposable : IDisposable
    {
        private Action action;

        public Disposable(Action action)
        {
            this.action = action;
        }

        /// <summary>
        /// Lets subclasses without an action override Dispose(bool) instead.
        /// </summary>
        protected Disposable()
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            var run = this.action;
            this.action = null;
            if (run != null)
            {
                run();
            }
        }
    }
}
