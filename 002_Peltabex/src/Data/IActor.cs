/*
 * Keyed subject entity that has a display name and an avatar URL.
 */
namespace Peltabex.Data
{
	public interface IActor: IEntity, ISubject, IKeyable
	{
		string DisplayName { get; }
		string AvatarUrl { get; }
	}
}
