namespace TinyMessenger
{
    /// <summary>
    /// A message to be published/delivered by TinyMessenger.
    /// </summary>
    public interface ITinyMessage
    {
        /// <summary>
        /// The sender of the message, or null if not supported by the message implementation.
        /// </summary>
        object Sender { get; }
    }
}
