namespace Peltabex.Services
{
	/// <summary>
	/// Secret keeper maintains a lockbox that stores key value pairs.
	/// </summary>
	public interface ILockbox
	{
		string Get(string key);
		/// <summary>
		/// Returns whether the store accepted the value.
		/// </summary>
		bool Set(string key, string val);
		bool Delete(string key);
	}
}
