/*
 * Credentials are string dictionaries with typed key access, a validity check and copying.
 * ITwoFactorCredentials adds a challenge id and secret, and IAccountSubdomainCredentials adds an
 * account subdomain.
 */
using System.Collections.Generic;

namespace Peltabex.Api
{
	/// <summary>
	/// Session credentials.
	/// </summary>
	public interface ISessionCredentials : IDictionary<string, string>
	{
		string GetKey (string key);
		void SetKey (string key, string value);
		bool IsValid { get; }
		ISessionCredentials Copy ();
		T CloneTo<T>() where T : ISessionCredentials, new();
	}

	public interface ITwoFactorCredentials : ISessionCredentials
	{
		string ChallengeId { get; set; }
		string ChallengeSecret { get; set; }
	}

	public interface IAccountSubdomainCredentials : ISessionCredentials
	{
		string AccountSubdomain { get; set; }
	}
}
