namespace TinyMessenger
{
    /// <summary>
    /// Message proxy definition. Used to intercept the delivery of messages to subscribers.
    /// </summary>
    public interface ITinyMessageProxy
    {
        void Deliver(ITinyMessage message, ITinyMessageSubscription subscription);
    }
}
