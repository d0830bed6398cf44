namespace Peltabex.Data
{
	/// <summary>
	/// Mutable counterpart of Email; Email.ToBuilder fills it and new Email(builder) copies it
	/// back.
	/// </summary>
	public class EmailBuilder : RecordingBuilder
	{
		/// <summary>
		/// Gets or sets the subject line.
		/// </summary>
		/// <value>The subject line.</value>
		public string SubjectLine { get; set; }

		/// <summary>
		/// Gets or sets the recipient.
		/// </summary>
		/// <value>The recipient.</value>
		public IActor Recipient { get; set; }

		/// <summary>
		/// Gets or sets the sender.
		/// </summary>
		/// <value>The sender.</value>
		public IActor Sender { get; set; }
	}
}
