/*
 * Credentials built from a guest pass, with an optional two-factor challenge id and secret, each
 * kept under its own dictionary key. IsGuestPassUri accepts a link only when its scheme is
 * peltabex and its host is gp. ParseGuestPassUri turns such a link into credentials by using its
 * path as the pass, and returns null for any other link.
 */
using System;
using Peltabex.Lib;

namespace Peltabex.Api
{
	/// <summary>
	/// Guest pass credentials.
	/// </summary>
	public class GuestPassCredentials : SessionCredentials, ITwoFactorCredentials
	{
		private const string GuestPassUriScheme = "peltabex";
		private const string GuestPassUriHost = "gp";

		public string GuestPass {
			get { return GetKey ("guest_pass"); }
			set {
				SetIfPresent ("guest_pass", value);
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

		public override bool IsValid {
			get {
				if (String.IsNullOrWhiteSpace (GuestPass)) {
					return false;
				}

				// A challenge id with no secret fails validation, but a secret with no id does
				// not.
				if (!String.IsNullOrWhiteSpace (ChallengeId) && String.IsNullOrWhiteSpace (ChallengeSecret)) {
					return false;
				}

				return true;
			}
		}

		public static bool IsGuestPassUri (Uri uri)
		{
			if (uri == null) {
				return false;
			}

			if (uri.Scheme != GuestPassUriScheme) {
				return false;
			}

			if (uri.Host != GuestPassUriHost) {
				return false;
			}

			return true;
		}

		public static GuestPassCredentials ParseGuestPassUri (Uri uri)
		{
			if (!IsGuestPassUri (uri)) {
				return null;
			}

			var gp = uri.AbsolutePath?.Trim (new char[] { '/' });
			return new GuestPassCredentials () {
				GuestPass = gp,
			};
		}



		public override string ToString ()
		{
			return string.Format ("[GuestPassCredentials: GuestPass={0}, ChallengeId={1}, ChallengeSecret={2}]", GuestPass.Truncate(6), ChallengeId, ChallengeSecret.Mask(6));
		}
	}
}
