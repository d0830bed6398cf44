/*
 * List of items sharing a first initial, with a helper that splits items into such groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Peltabex.UI
{
	public class InitialGroup<T> : List<T>
	{
		public static List<InitialGroup<T>> SortIntoInitialGroups(List<T> items, Func<T,string> getter)
		{
			var groups = new Dictionary<string, InitialGroup<T>>();

			foreach (var item in items) {
				var getVal = getter(item);
				// The initial is the first character uppercased, e.g. "apple" and "Avocado" both
				// go to group "A"; items keep their input order within a group.
				var initial = getVal.Substring (0, 1).ToUpper ();

				InitialGroup<T> group;
				if (!groups.TryGetValue(initial, out group)) {
					group = new InitialGroup<T>(initial);
				}
                groups[initial] = group;
				group.Add (item);
			}

			return groups.Values.ToList ();
		}

		public InitialGroup(string firstInitial)
		{
			FirstInitial = firstInitial;
		}

		public string FirstInitial { get; private set; }
	}
}
