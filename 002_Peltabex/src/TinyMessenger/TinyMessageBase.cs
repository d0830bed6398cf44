using System;

namespace TinyMessenger
{
    /// <summary>
    /// Base class for messages that keep a weak reference to their sender.
    /// </summary>
    public abstract class TinyMessageBase : ITinyMessage
    {
        private readonly WeakReference _sender;

        public object Sender => _sender?.Target;

        protected TinyMessageBase(object sender)
        {
            if (sender == null) throw new ArgumentNullException("sender");
            _sender = new WeakReference(sender);
        }
    }

    /// <summary>
    /// A message carrying one piece of content.
    /// </summary>
    public class GenericTinyMessage<TContent> : TinyMessageBase
    {
        public TContent Content { get; protected set; }

        public GenericTinyMessage(object sender, TContent content) : base(sender)
        {
            Content = content;
        }
    }
}
