namespace Peltabex.Data
{
	/// <summary>
	/// Builder class for notes
	/// </summary>
	public class NoteBuilder : RecordingBuilder
	{
		/// <summary>
		/// Adds nothing to RecordingBuilder; it exists so Note has its own builder type parameter.
		/// </summary>
		public NoteBuilder() : base()
		{
		}
	}
}
