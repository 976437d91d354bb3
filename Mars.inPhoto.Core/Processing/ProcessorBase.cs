/*
 * Base for frame processors: each implements Process on a shared ProcessorContext, and Mode and
 * IsEnabled are read and written under one lock. SyncRoot exposes that lock object so subclasses
 * can guard their own state with it. CameraPlayingStarted is an empty hook that subclasses
 * override to reset themselves.
 */
namespace Mars.inPhoto.Core.Processing
{
    public abstract class ProcessorBase
    {
        private readonly object syncRoot = new object();
        private bool isEnabled = true;
        /// <summary>
        /// New processors start enabled and in preview mode.
        /// </summary>
        private ProcessorMode mode = ProcessorMode.Preview;

        public abstract void Process(ProcessorContext context);

        protected object SyncRoot
        {
            get
            {
                return this.syncRoot;
            }
        }

        public ProcessorMode Mode
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.mode;
                }
            }

            set
            {
                lock (this.syncRoot)
                {
                    this.mode = value;
                }
            }
        }

        public virtual bool IsEnabled
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.isEnabled;
                }
            }

            set
            {
                lock (this.syncRoot)
                {
                    this.isEnabled = value;
                }
            }
        }

        internal virtual void CameraPlayingStarted()
        {
        }
    }
}
