/*
 * Anything that exposes a string Key identifying it.
 */
namespace Peltabex.Data
{
	public interface IKeyable
	{
		string Key { get; }
	}
}
