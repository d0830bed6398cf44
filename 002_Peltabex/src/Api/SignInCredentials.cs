/*
 * Sign-in credentials made of an account subdomain, an email and a password, plus an optional
 * two-factor challenge id and secret. Each is stored under its snake_case dictionary key, and
 * assigning null removes that key.
 */
using System;
using Peltabex.Lib;

namespace Peltabex.Api
{
	/// <summary>
	/// Sign in credentials.
	/// </summary>
	public class SignInCredentials : SessionCredentials, IAccountSubdomainCredentials, ITwoFactorCredentials
	{
		public string AccountSubdomain {
			get { return GetKey ("account_subdomain"); }
			set {
				SetIfPresent ("account_subdomain", value);
			}
		}

		public string Email {
			get { return GetKey ("email"); }
			set {
				SetIfPresent ("email", value);
			}
		}

		public string Password {
			get { return GetKey ("password"); }
			set {
				SetIfPresent ("password", value);
			}
		}

		public string ChallengeId {
			get { return GetKey ("challenge_id"); }
			set {
				SetIfPresent ("challenge_id", value);
			}
		}

		public string ChallengeSecret {
			get { return GetKey ("challenge_secret"); }
			set {
				SetIfPresent ("challenge_secret", value);
			}
		}

		/// <summary>
		/// The subdomain, email and password must all be non-blank. A challenge id also needs a
		/// non-blank secret, while a secret without an id still passes.
		/// </summary>
		public override bool IsValid {
			get {
				if (String.IsNullOrWhiteSpace (AccountSubdomain)) {
					return false;
				}

				if (String.IsNullOrWhiteSpace (Email)) {
					return false;
				}

				if (String.IsNullOrWhiteSpace (Password)) {
					return false;
				}

				if (!String.IsNullOrWhiteSpace (ChallengeId) && String.IsNullOrWhiteSpace (ChallengeSecret)) {
					return false;
				}

				return true;
			}
		}

		public override string ToString ()
		{
			// The password and the challenge secret go through Mask(6), and the other fields print
			// as stored.
			return string.Format ("[SignInCredentials: AccountSubdomain={0}, Email={1}, Password={2}, ChallengeId={3}, ChallengeSecret={4}]", AccountSubdomain, Email, this.Password.Mask(6), ChallengeId, this.ChallengeSecret.Mask(6));
		}
	}
}
