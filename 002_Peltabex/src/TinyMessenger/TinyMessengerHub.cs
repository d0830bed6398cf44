/*
 * A synchronous in-process message hub. Subscribe wraps a delivery action and filter in a typed
 * Subscription, pairs it with a proxy in a Registration, and stores it under a lock. Publish
 * copies the matching registrations under the lock, then hands the message to each proxy outside
 * it. The default proxy just calls Deliver. PublishAsync runs the same Publish on a thread-pool
 * task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TinyMessenger
{
    /// <summary>
    /// Default proxy: delivers straight to the subscription.
    /// </summary>
    public sealed class DefaultTinyMessageProxy : ITinyMessageProxy
    {
        /// <summary>
        /// Shared single instance; the private constructor prevents others. Every overload without
        /// a proxy argument uses it.
        /// </summary>
        public static DefaultTinyMessageProxy Instance { get; } = new DefaultTinyMessageProxy();

        private DefaultTinyMessageProxy() { }

        public void Deliver(ITinyMessage message, ITinyMessageSubscription subscription)
        {
            subscription.Deliver(message);
        }
    }

    /// <summary>
    /// Messenger hub: publishes synchronously to every subscription of the message's type. Delivery
    /// actions are held strongly; a subscription lives until its token is unsubscribed or disposed.
    /// </summary>
    public sealed class TinyMessengerHub : ITinyMessengerHub
    {
        /// <summary>
        /// Lets subscriptions for different message types share one list. The type test in both
        /// methods means a message of another type is neither matched nor delivered.
        /// </summary>
        private class Subscription<TMessage> : ITinyMessageSubscription where TMessage : class, ITinyMessage
        {
            private readonly Action<TMessage> _deliveryAction;
            private readonly Func<TMessage, bool> _messageFilter;

            public TinyMessageSubscriptionToken SubscriptionToken { get; }

            public Subscription(TinyMessageSubscriptionToken token, Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter)
            {
                SubscriptionToken = token;
                _deliveryAction = deliveryAction ?? throw new ArgumentNullException(nameof(deliveryAction));
                _messageFilter = messageFilter ?? throw new ArgumentNullException(nameof(messageFilter));
            }

            /// <summary>
            /// The filter runs only after the type test passes, so a filter never sees a message of
            /// another type.
            /// </summary>
            public bool ShouldAttemptDelivery(ITinyMessage message) => message is TMessage m && _messageFilter(m);

            public void Deliver(ITinyMessage message)
            {
                if (message is TMessage m)
                    _deliveryAction(m);
            }
        }

        private class Registration
        {
            public ITinyMessageProxy Proxy;
            public ITinyMessageSubscription Subscription;
        }

        private readonly object _lock = new object();
        private readonly List<Registration> _subscriptions = new List<Registration>();

        /// <summary>
        /// Overloads without a filter pass one that accepts every message.
        /// </summary>
        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : class, ITinyMessage
            => Subscribe(deliveryAction, m => true, true, DefaultTinyMessageProxy.Instance);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, ITinyMessageProxy proxy) where TMessage : class, ITinyMessage
            => Subscribe(deliveryAction, m => true, true, proxy);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, bool useStrongReferences) where TMessage : class, ITinyMessage
            => Subscribe(deliveryAction, m => true, useStrongReferences, DefaultTinyMessageProxy.Instance);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, bool useStrongReferences, ITinyMessageProxy proxy) where TMessage : class, ITinyMessage
            => Subscribe(deliveryAction, m => true, useStrongReferences, proxy);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter) where TMessage : class, ITinyMessage
            => Subscribe(deliveryAction, messageFilter, true, DefaultTinyMessageProxy.Instance);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter, ITinyMessageProxy proxy) where TMessage : class, ITinyMessage
            => Subscribe(deliveryAction, messageFilter, true, proxy);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter, bool useStrongReferences) where TMessage : class, ITinyMessage
            => Subscribe(deliveryAction, messageFilter, useStrongReferences, DefaultTinyMessageProxy.Instance);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter, bool useStrongReferences, ITinyMessageProxy proxy) where TMessage : class, ITinyMessage
        {
            // A null delivery action or filter is rejected by the Subscription constructor before
            // the lock, so a failing call adds nothing to the list.
            if (proxy == null) throw new ArgumentNullException(nameof(proxy));
            // Unsubscribe later finds the registration by comparing against this token.
            var token = new TinyMessageSubscriptionToken(this, typeof(TMessage));
            var registration = new Registration { Proxy = proxy, Subscription = new Subscription<TMessage>(token, deliveryAction, messageFilter) };
            lock (_lock)
                _subscriptions.Add(registration);
            return token;
        }

        /// <summary>
        /// The TMessage argument plays no part in the match. Every registration whose token equals
        /// the given one is removed, and an unknown token removes nothing.
        /// </summary>
        public void Unsubscribe<TMessage>(TinyMessageSubscriptionToken subscriptionToken) where TMessage : class, ITinyMessage
        {
            if (subscriptionToken == null) throw new ArgumentNullException(nameof(subscriptionToken));
            lock (_lock)
                _subscriptions.RemoveAll(r => r.Subscription.SubscriptionToken == subscriptionToken);
        }

        public void Publish<TMessage>(TMessage message) where TMessage : class, ITinyMessage
        {
            if (message == null) throw new ArgumentNullException(nameof(message));
            List<Registration> current;
            lock (_lock)
                current = _subscriptions.Where(r => r.Subscription.ShouldAttemptDelivery(message)).ToList();

            // Delivery is in subscription order on the caller's thread. An exception from a
            // handler stops the remaining deliveries and reaches the publisher.
            foreach (var registration in current)
                registration.Proxy.Deliver(message, registration.Subscription);
        }

        public void PublishAsync<TMessage>(TMessage message) where TMessage : class, ITinyMessage
            => PublishAsync(message, null);

        public void PublishAsync<TMessage>(TMessage message, AsyncCallback callback) where TMessage : class, ITinyMessage
        {
            // Task implements IAsyncResult, so the callback receives the finished task. Any
            // exception from Publish, including one for a null message, is seen only through that
            // task.
            var task = Task.Run(() => Publish(message));
            if (callback != null)
                task.ContinueWith(t => callback(t));
        }
    }
}
