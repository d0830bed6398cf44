/*
 * Something that points at a single subject.
 */
namespace Peltabex.Data
{
	public interface ISubjectReference
	{
		ISubject Subject { get; }
	}
}
