/*
 * Outcome of an authentication attempt, including success still awaiting a challenge.
 */
namespace Peltabex.Api
{
	public enum AuthResponseStatus {
		Success,
		SuccessPendingChallenge,
		Failure
	}
}
