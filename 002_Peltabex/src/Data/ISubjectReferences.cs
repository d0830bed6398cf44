/*
 * Something that points at a list of subjects.
 */
using System.Collections.Generic;

namespace Peltabex.Data
{
	public interface ISubjectReferences
	{
		List<ISubject> Subjects { get; }
	}
}
