namespace Peltabex.Data
{
	/// <summary>
	/// Builder.
	/// </summary>
	public interface IBuilder
	{
		string ID { get; set; }
		bool Expanded { get; set; }
	}
}
