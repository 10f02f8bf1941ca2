using FENVIVIK.DRSS.Platform.Messaging;

namespace FENVIVIK.DRSS.Platform.Messaging
{
    /// <summary>
    /// Interface implemented by all classes that are capable of receiving messages,
    /// optionally forwarding them through the link of components they are a part of.
    /// This includes all platform components.
    /// </summary>
    public interface MessageReceiver
    {
        /// <summary>
        /// Receives a Message from either the transport or another component, and forwards it 
        /// through the appropriate link of components based on its contents and the type of
        /// the component.
        /// </summary>
        /// <param name = "msg">
        /// a packaged form of a message being received by the component.
        /// </param>
        void ReceiveMessage(Message msg);
    }
}
