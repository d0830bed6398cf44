/*
 * A keyed item that can describe itself as a subject.
 */
namespace Peltabex.Data
{
	public interface ISubject: IKeyable
	{
		string SubjectDescription { get; }
	}
}
