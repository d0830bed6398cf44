/*
 * Immutable pairing of session credentials with the source that asked for authentication; ToString
 * prints both values.
 */
using Peltabex.Data;

namespace Peltabex.Api
{
	public class AuthRequest
	{
		public ISessionCredentials Credentials { get; }
		public AuthRequestSource Source { get; }

		public AuthRequest(ISessionCredentials creds, AuthRequestSource source)
		{
			Credentials = creds;
			Source = source;
		}

		public override string ToString()
		{
			return $"[AuthRequest: Credentials={Credentials}, Source={Source}]";
		}

	}
}
