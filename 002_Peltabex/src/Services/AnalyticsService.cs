/*
 * Turns application messages into analytics events. The constructor subscribes to a fixed set of
 * message types on the hub, and each handler maps its message to one AnalyticsEvent value,
 * sometimes adding a small property dictionary built from the message. Both Track overloads pass
 * the event's enum name to the analytics provider, which is reached only through Track.
 */
using Peltabex.Data.Stores;
using Peltabex.Lib;
using Serilog;
using System.Collections.Generic;
using TinyMessenger;

namespace Peltabex.Services
{
    public class AnalyticsService
    {
        private Dictionary<string, string> _defaultProperties;
        private ITinyMessengerHub MessengeHub { get; }
        private IAnalyticsProvider AnalyticsProvider { get; }

        public AnalyticsService(ITinyMessengerHub messageHub, IAnalyticsProvider analyticsProvider)
        {
            Log.Logger.Information("Staritng Analytics Service");

            MessengeHub = messageHub;
            AnalyticsProvider = analyticsProvider;

            // Subscriptions are made in the constructor, so a message published before this
            // service is created is not tracked here.
            MessengeHub.Subscribe<AppStartMessage>(obj =>
            {
                Track(AnalyticsEvent.AppStart);
            });

            MessengeHub.Subscribe<AppResumeMessage>(obj =>
            {
                Track(AnalyticsEvent.AppResume);
            });

            MessengeHub.Subscribe<AppSuspendedMessage>(obj =>
            {
                Track(AnalyticsEvent.AppSuspend);
            });

            // A connection change maps to ApiOnline or ApiOffline. Only the offline case records
            // the ConnectionStatus, such as NetworkError, as a property.
            MessengeHub.Subscribe<ConnectionChangedMessage>(obj =>
            {
                if(obj.IsConnected)
                {
                    Track(AnalyticsEvent.ApiOnline);
                }
                else
                {
                    Track(AnalyticsEvent.ApiOffline, new Dictionary<string, string>()
                    {
                        { "ConnectionStatus", obj.ConnectionStatus.ToString() },
                    });
                }
            });

            // The session's Source is recorded by its enum name under the key Source;
            // authentication failures below use the same key.
            MessengeHub.Subscribe<SessionLoadedMessage>(obj =>
            {
                Track(AnalyticsEvent.CreateSession, new Dictionary<string, string>()
                {
                    { "Source", obj.Source.ToString() },
                });
            });

            MessengeHub.Subscribe<SessionDestroyedMessage>(obj =>
            {
                Track(AnalyticsEvent.DestroySession);
            });

            MessengeHub.Subscribe<AuthenticationFailureMessage>(obj =>
            {
                Track(AnalyticsEvent.AuthenticationFailure, new Dictionary<string, string>()
                {
                    { "Source", obj.Source.ToString() },
                });
            });

            // Contact create and update events carry the contact's type name under the key Type.
            MessengeHub.Subscribe<ContactCreatedMessage>(obj =>
            {
                Track(AnalyticsEvent.ContactCreate, new Dictionary<string, string>()
                {
                    { "Type", obj.Content.Type.ToString() }
                });
            });

            MessengeHub.Subscribe<ContactChangedMessage>(obj =>
            {
                Track(AnalyticsEvent.ContactUpdate, new Dictionary<string, string>()
                {
                    { "Type", obj.Content.Type.ToString() }
                });
            });

            MessengeHub.Subscribe<TaskCreatedMessage>(obj =>
            {
                Track(AnalyticsEvent.TaskCreate);
            });

            MessengeHub.Subscribe<TaskChangedMessage>(obj =>
            {
                Track(AnalyticsEvent.TaskUpdate);
            });

            MessengeHub.Subscribe<TaskDeletedMessage>(obj =>
            {
                Track(AnalyticsEvent.TaskDelete);
            });

            // One message type covers both directions: the task's Completed flag picks
            // TaskComplete or TaskUncomplete.
            MessengeHub.Subscribe<TaskCompletionChangedMessage>(obj =>
            {
                if(obj.Content.Completed)
                {
                    Track(AnalyticsEvent.TaskComplete);
                }
                else
                {
                    Track(AnalyticsEvent.TaskUncomplete);
                }
            });

            messageHub.Subscribe<CommentCreatedMessage>(obj =>
            {
                Track(AnalyticsEvent.CommentCreate);
            });

            messageHub.Subscribe<NoteCreatedMessage>(obj =>
            {
                Track(AnalyticsEvent.NoteCreate);
            });
        }

        /// <summary>
        /// The event name sent to the provider is the enum member's name from ToString, so
        /// AnalyticsEvent.TaskCreate is sent as TaskCreate. This overload passes null properties.
        /// </summary>
        public void Track(AnalyticsEvent e)
        {
            AnalyticsProvider.TrackEvent(e.ToString(), null);
        }

        /// <summary>
        /// Properties are passed through as given, so a null dictionary behaves like the overload
        /// without properties.
        /// </summary>
        public void Track(AnalyticsEvent e, Dictionary<string, string> properties)
        {
            AnalyticsProvider.TrackEvent(e.ToString(), properties);
        }
    }
}
