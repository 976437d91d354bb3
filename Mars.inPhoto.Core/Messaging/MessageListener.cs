/*
 * Bridges named signals to an IMessageHandler. A running instance creates one semaphore per
 * signal, and another process can use SendActivate to reach it.
 */
namespace Mars.inPhoto.Core.Messaging
{
    using Mars.Common;
    using Mars.inPhoto.Core.Messaging.Twain;

    /// <summary>
    /// Maps the named signals "&lt;product&gt;.Activate", ".Capture" and ".Shutdown" to the handler.
    /// </summary>
    [ServiceMeta(Shared = true)]
    public class MessageListener : SignalListenerBase, IService
    {
        public static readonly string ActivateSignal = AppInfo.ProductName + ".Activate";
        public static readonly string CaptureSignal = AppInfo.ProductName + ".Capture";
        public static readonly string ShutdownSignal = AppInfo.ProductName + ".Shutdown";

        private readonly IMessageHandler handler;

        public MessageListener(IMessageHandler handler)
            : base("MessageListener")
        {
            this.handler = handler;
        }

        /// <summary>
        /// True when a running instance listens and got the signal.
        /// </summary>
        public static bool SendActivate()
        {
            // A listener without a handler is enough here, because the handler is only
            // dereferenced in CreateSemaphores.
            return new MessageListener(null).SendSignal(ActivateSignal);
        }

        protected override bool CreateSemaphores()
        {
            // The && chain stops at the first semaphore that cannot be created and returns false,
            // so the remaining signals are left unregistered.
            return this.CreateSemaphore(ActivateSignal, this.handler.Activate)
                   && this.CreateSemaphore(CaptureSignal, this.handler.Capture)
                   && this.CreateSemaphore(ShutdownSignal, this.handler.Shutdown);
        }
    }
}
