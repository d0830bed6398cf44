namespace TinyMessenger
{
    /// <summary>
    /// Represents an active subscription to a message.
    /// </summary>
    public interface ITinyMessageSubscription
    {
        /// <summary>
        /// Token returned to the subscriber to reference this subscription.
        /// </summary>
        TinyMessageSubscriptionToken SubscriptionToken { get; }

        /// <summary>
        /// Whether delivery should be attempted.
        /// </summary>
        bool ShouldAttemptDelivery(ITinyMessage message);

        /// <summary>
        /// Deliver the message.
        /// </summary>
        void Deliver(ITinyMessage message);
    }
}
