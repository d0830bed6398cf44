using System;

namespace TinyMessenger
{
    /// <summary>
    /// Unique token to identify a subscriber, used when subscribing/unsubscribing to/from messages.
    /// </summary>
    public sealed class TinyMessageSubscriptionToken : IDisposable
    {
        /// <summary>
        /// Unique identifier.
        /// </summary>
        private readonly Guid _token = Guid.NewGuid();

        /// <summary>
        /// Message type that the subscriber is subscribed to.
        /// </summary>
        public Type MessageType { get; private set; }

        /// <summary>
        /// Hub that the subscriber is registered with.
        /// </summary>
        private readonly ITinyMessengerHub _Hub;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="hub">Hub that the subscriber is registered with.</param>
        /// <param name="messageType">Message type that the subscriber is subscribed to.</param>
        internal TinyMessageSubscriptionToken(ITinyMessengerHub hub, Type messageType)
        {
            if (hub == null) throw new ArgumentNullException("hub");
            if (messageType == null) throw new ArgumentNullException("messageType");
            // Only ITinyMessage types may be subscribed to, so a wrong type fails at construction.
            if (!typeof(ITinyMessage).IsAssignableFrom(messageType)) throw new ArgumentOutOfRangeException("messageType");

            this.MessageType = messageType;
            this._Hub = hub;
        }

        /// <summary>
        /// Dispose, unsubscribe from the hub.
        /// </summary>
        public void Dispose()
        {
            // Disposing the token removes the subscription, so a token must be kept for as long as
            // delivery is wanted.
            this._Hub.Unsubscribe<ITinyMessage>(this);
        }
    }
}
