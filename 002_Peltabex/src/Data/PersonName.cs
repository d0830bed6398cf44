using System;

namespace Peltabex.Data
{
	/// <summary>
	/// Used by several forms to represent arbitrary names split into 
	/// first and last names. Holds no logic for rendering, validity checking, etc.
	/// </summary>
	public struct PersonName
	{
		public String FirstName { get; private set; }
		public String LastName { get; private set; }

		public static readonly PersonName Empty = new PersonName(string.Empty, string.Empty);
		public PersonName(String firstName, String lastName) : this()
		{
			this.FirstName = firstName;
			this.LastName = lastName;
		}

		public override string ToString()
		{
			// An empty name prints as a single space.
			return this.FirstName + " " + this.LastName;
		}

		/// <summary>
		/// Returns a PersonName instance based on the argumented full name
		/// in first+last format.
		/// </summary>
		public static PersonName Parse(string name)
		{
			if (string.IsNullOrEmpty(name)) return Empty;

			// Repeated spaces are collapsed, e.g. "Ann  Lee" gives tokens "Ann" and "Lee".
			var tokens = name.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			var firstName = "";
			var lastName = "";
			// A blank-only input yields no tokens and falls through to two empty names.
			if (tokens.Length == 1)
			{
				firstName = tokens[0];
			}
			else if (tokens.Length == 2)
			{
				firstName = tokens[0];
				lastName = tokens[1];
			}
			else if (tokens.Length > 2)
			{
				// Everything before the last token becomes the first name, e.g. "Mary Ann Lee"
				// gives first "Mary Ann" and last "Lee".
				lastName = tokens[tokens.Length - 1];
				firstName = string.Join(" ", tokens, 0, tokens.Length - 1);
			}

			return new PersonName(firstName, lastName);
		}

		/// <summary>
		/// Indicates whether the PersonName has a non-empty first name
		/// </summary>
		public bool HasFirstName { get { return !String.IsNullOrWhiteSpace(FirstName); } }

		/// <summary>
		/// Indicates whether the PersonName has a non-empty last name
		/// </summary>
		public bool HasLastName { get { return !String.IsNullOrWhiteSpace(LastName); } }

		/// <summary>
		/// Indicates whether the PersonName has both an empty first and last name
		/// </summary>
		public bool IsEmpty { get { return (!HasFirstName && !HasLastName); } }
	}
}
