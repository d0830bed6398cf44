using Newtonsoft.Json.Linq;

namespace Peltabex.Data
{
	/// <summary>
	/// A general purpose value container.
	/// </summary>
	public interface IField
	{
		void LoadToData (JObject data);
		bool IsEmpty { get; }
		string ValidationError { get; }
	}
}
