using Peltabex.Data;
using Peltabex.Services;

namespace Peltabex.Api
{
	public class AuthResponse
	{
		public static AuthResponse FailureResponse { get; } = new AuthResponse { Status = AuthResponseStatus.Failure };
		public static AuthResponse SuccessResponse { get; } = new AuthResponse { Status = AuthResponseStatus.Success };

		public AuthResponseStatus Status { get; private set; }
		public ISessionCredentials Credentials { get; private set; }
		public TwoFactorChallenge PendingChallenge { get; private set; }
		public Session Session { get; private set; }

		public bool Success => Status == AuthResponseStatus.Success;

		/// <summary>
		/// A valid session wins over a pending challenge. A null session, or one that is neither
		/// valid nor pending, gives Failure while keeping the credentials.
		/// </summary>
		public static AuthResponse Build(ISessionCredentials credentials, Session session = null)
		{
			if (session != null)
			{
				if (SessionService.IsValidSession(session))
				{
					return new AuthResponse
					{
						Status = AuthResponseStatus.Success,
						Session = session,
						Credentials = credentials
					};
				}

				if(session.IsPendingChallenge)
				{
					// if user logged in as a guest and later reauthenticates with an account
					// we need to persist the guest pass to the new credentials
					if(session.GuestPass != null && credentials is GuestPassCredentials guestPassCreds)
					{
						guestPassCreds.GuestPass = session.GuestPass;
					}

					// if user logged in or attempted to login but the account is pending challenge we 
					// need to reauth with 2fa credentials and the challenge id so the server knows who we are
					if (credentials is ITwoFactorCredentials twoFactorCreds)
					{
						// This changes the caller's credentials object in place, so the next
						// sign-in attempt carries the challenge ID.
						twoFactorCreds.ChallengeId = session.Challenge.ID;
					}

					return new AuthResponse
					{
						Status = AuthResponseStatus.SuccessPendingChallenge,
						PendingChallenge = session.Challenge,
						Credentials = credentials
					};
				}
			}

			return new AuthResponse { Status = AuthResponseStatus.Failure, Credentials = credentials };
		}
	}
}
