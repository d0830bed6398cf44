/*
 * Credentials made of an account subdomain and an auth token, stored in the underlying dictionary
 * under the keys account_subdomain and auth_token. Assigning null to either property removes its
 * key. IsValid requires both values to be non-blank.
 */
using System;
using Peltabex.Lib;

namespace Peltabex.Api
{
	public class AuthTokenCredentials : SessionCredentials, IAccountSubdomainCredentials
	{
		public string AccountSubdomain {
			get { return GetKey ("account_subdomain"); }
			set {
				SetIfPresent ("account_subdomain", value);
			}
		}

		public string AuthToken
		{
			get { return GetKey ("auth_token"); }
			set {
				SetIfPresent ("auth_token", value);
			}
		}

		public override bool IsValid {
			get {
				if (String.IsNullOrWhiteSpace (AccountSubdomain)) {
					return false;
				}
				if (String.IsNullOrWhiteSpace (AuthToken)) {
					return false;
				}

				return true;
			}
		}

		public override string ToString ()
		{
			// The token is passed through Truncate(6) before it is written into the text.
			return string.Format ("[AuthTokenCredentials: AccountSubdomain={0}, AuthToken={1}]", AccountSubdomain, AuthToken.Truncate(6));
		}
	}
}
