namespace Peltabex.Data
{
	/// <summary>
	/// Minimal builder contract so Entity can copy its shared ID and Expanded state without knowing
	/// the concrete builder.
	/// </summary>
	public interface IBuilder
	{
		string ID { get; set; }

		bool Expanded { get; set; }
	}

	/// <summary>
	/// Basic implementation of the IBuilder interface
	/// </summary>
	public class BaseBuilder : IBuilder
	{
		public string ID { get; set; }

		public bool Expanded { get; set; }

		public BaseBuilder()
		{
		}
	}
}
