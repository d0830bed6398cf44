/*
 * Named events reported to analytics, grouped into app lifecycle, API connectivity, session,
 * welcome-screen help, and actions on contacts, tasks, notes, emails and comments.
 */
namespace Peltabex.Services
{
	/// <summary>
	/// Analytics event.
	/// </summary>
	public enum AnalyticsEvent
	{
		DeveloperModeEnabled,
		DeveloperModeDisabled,
		AppStart,
		AppSuspend,
		AppResume,

		ApiOnline,
		ApiOffline,

		CreateSession,
		DestroySession,
		AuthenticationFailure,

		WelcomeSignIn,
		WelcomeSignUp,
		WelcomeLearnMore,
		RequestAccountHelp,
		RequestCredentialsHelp,

		ContactView,
		ContactUpdate,
		ContactCreate,

		TaskView,
		TaskCreate,
		TaskUpdate,
		TaskDelete,
		TaskComplete,
		TaskUncomplete,

		NoteView,
		NoteCreate,

		EmailView,

		CommentCreate
	}
}
