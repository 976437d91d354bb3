/*
 * Receives the activate, capture and shutdown signals that MessageListener maps.
 */
namespace Mars.inPhoto.Core.Messaging
{
    public interface IMessageHandler
    {
        void Activate();

        void Capture();

        void Shutdown();
    }
}
