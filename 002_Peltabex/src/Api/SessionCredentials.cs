using System;
using System.Collections.Generic;
using System.Linq;

namespace Peltabex.Api
{
	/// <summary>
	/// Abstract base class for credentials used when establishing or resuming a session.
	/// </summary>
	public abstract class SessionCredentials : Dictionary<string, string>, ISessionCredentials
	{
		/// <summary>
		/// Gets a value indicating whether these credentials contain all of the
		/// necessary components to establish a session.
		/// </summary>
		/// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
		public virtual bool IsValid {
			get {
				// Default rule: valid if any value is non-blank; an empty set is invalid.
				// Subclasses replace this with field-specific checks.
				return this.Values.Any (arg => !String.IsNullOrWhiteSpace(arg));
			}
		}

		public ISessionCredentials Copy() {
			// A new instance of the same type with its own entries, so a change to either one
			// leaves the other as it was.
			var copy = (SessionCredentials)Activator.CreateInstance (GetType ());
			foreach (var pair in this) {
				copy.Add (pair.Key, pair.Value);
			}
			return copy;
		}

		/// <summary>
		/// Gets the key.
		/// </summary>
		/// <returns>The key.</returns>
		/// <param name="key">Key.</param>
		public string GetKey(string key) {
			string result;
			// A missing key yields null instead of throwing.
			TryGetValue (key, out result);
			return result;
		}

		/// <summary>
		/// Sets the key.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public void SetKey(string key, string value) {
			SetIfPresent (key, value);
		}

		/// <summary>
		/// Sets the if present.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		protected void SetIfPresent(string key, string value) {
			// Assigning null deletes the key, so a null value is never stored and GetKey returns
			// null for both cases.
			if (value == null) {
				Remove (key);
			} else {
				this[key] = value;
			}
		}

		/// <summary>
		/// Copies every entry into a new credentials type, for example when switching from sign-in
		/// to token credentials; duplicate keys cannot arise because the target starts empty.
		/// </summary>
		public T CloneTo<T>() where T : ISessionCredentials, new() {
			T x = new T ();
			foreach (var pair in this) {
				x.Add (pair);
			}
			return x;
		}
	}
}
