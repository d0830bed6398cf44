/*
 * Drives the SMS code step with a state machine. Each change to ChallengeSecret fires
 * EnteringCode, and once CanSubmit holds the CodePresent entry action fires VerifyCode by itself,
 * with no button press. Entering ValidatingCode sends the credentials through CreateSession; a
 * Failure status returns to Empty with a Wrong Code alert, and a thrown request returns to Empty
 * with the error shown. RequestNewCode stores the new challenge ID without changing state.
 * IsSubmitting and CanEnterSecret are read from the state and refreshed by UpdateSubmissionState.
 */
using Peltabex.Lib;
using System;
using Xamarin.Forms;
using Peltabex.Api;
using Acr.UserDialogs;
using Peltabex.Data;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Stateless;
using System.Windows.Input;
using Peltabex.Services;
using System.Text.RegularExpressions;

namespace Peltabex.UI.Session
{
	public class SmsChallengeViewModel : CredentialsViewModel<ITwoFactorCredentials>
	{
		const int MaxCodeEntry = 4;
		static Regex Validation = new Regex(@"^\d{4}$");

		TwoFactorChallenge _challenge;
		bool _isRequestingCode = false;
		/// <summary>
		/// Empty: no complete code; CodePresent: typing; ValidatingCode: request running. A wrong
		/// code, or a request that fails, returns to Empty.
		/// </summary>
		StateMachine<States, Triggers> _stateMachine = new StateMachine<States, Triggers>(States.Empty);

		public enum States
		{
			Empty,
			CodePresent,
			ValidatingCode
		}

		public enum Triggers
		{
			EnteringCode,
			CodeEntered,
			VerifyCode,
			CodeValidationFailed,
			CodeValidationError
		}

		public States CurrentState => _stateMachine.State;

		public string PhoneNumberDescription
		{
			get
			{
				// Example: the suffix "89" gives "phone number ending with 89"; a null or empty
				// suffix gives the generic wording.
				var suffix = _challenge.PhoneNumberSuffix;

				if (!string.IsNullOrEmpty(suffix))
					return $"phone number ending with {suffix}";

				return "registered phone number";
			}
		}

		public string ChallengeSecret
		{
			get => Model.ChallengeSecret;
			set
			{
				var tmpValue = value ?? "";
				if (tmpValue.Length > MaxCodeEntry)
					tmpValue = tmpValue.Substring(0, MaxCodeEntry);
				Model.ChallengeSecret = tmpValue;
				OnPropertyChanged(nameof(ChallengeSecret));
			}
		}

		public ICommand RequestNewCodeCommand { get; private set; }

		public Action OnEntryReset { get; set; }

		public SmsChallengeViewModel(ITwoFactorCredentials credentials, TwoFactorChallenge challenge) 
				: base(credentials)
		{


			// Each return to Empty refocuses the entry through OnEntryReset, which must be
			// assigned by then. A failed check also clears the code and shows an alert, while an
			// error only refreshes the bindings.
			_stateMachine.Configure(States.Empty)
						 .Permit(Triggers.EnteringCode, States.CodePresent)
						 .OnEntry(() => OnEntryReset())
						 .OnEntryFromAsync(Triggers.CodeValidationFailed, OnCodeValidationFailed)
						 .OnEntryFrom(Triggers.CodeValidationError, UpdateSubmissionState);

			// Re-entry on every keystroke reruns OnEnteringCode, which is where a complete code
			// starts verification.
			_stateMachine.Configure(States.CodePresent)
						 .OnEntryAsync(OnEnteringCode)
						 .PermitReentry(Triggers.EnteringCode)
						 .Permit(Triggers.VerifyCode, States.ValidatingCode);

			// Typing is ignored while the request runs.
			_stateMachine.Configure(States.ValidatingCode)
						 .OnEntryAsync(OnValidatingCode)
						 .Ignore(Triggers.EnteringCode)
						 .Permit(Triggers.CodeValidationFailed, States.Empty)
						 .Permit(Triggers.CodeValidationError, States.Empty);

			_stateMachine.OnTransitioned(obj => 
						 {
							 Logger.Information("State Transition {@Transition}", obj);
						 });
			
			_challenge = challenge;

			RequestNewCodeCommand = new Command(async () => await RequestNewCode());

			PropertyChanged += async (sender, e) => 
			{
				if (e.PropertyName == nameof(ChallengeSecret))
					await _stateMachine.FireAsync(Triggers.EnteringCode);
			};
 		}

		public override bool CanSubmit
		{
			get
			{
				// Example: "12a4" and "123" fail the pattern; "1234" passes only while the machine
				// is in CodePresent and the model is valid.
				return base.CanSubmit && _stateMachine.IsInState(States.CodePresent) && Validation.IsMatch(ChallengeSecret);
			}
		}

		public bool IsSubmitting
		{
			get => _stateMachine.IsInState(States.ValidatingCode);
		}

		public bool CanEnterSecret
		{
			get => !IsSubmitting;
		}
			

		async Task OnValidatingCode()
		{
			UpdateSubmissionState();

			using (UserDialogs.Instance.Loading())
			{
				AuthResponse response;
				try
				{
					response = await App.Session.CreateSession(Model);
				}
				catch (Exception e)
				{
					// A request that fails (offline, say) is shown, and the code can be entered
					// again.
					Logger.TraceException(e);
					await _stateMachine.FireAsync(Triggers.CodeValidationError);
					await App.DisplayExceptionAlert(e);
					return;
				}
				// A status other than Failure fires no trigger, so the machine stays in
				// ValidatingCode.
				if (response.Status == AuthResponseStatus.Failure)
					await _stateMachine.FireAsync(Triggers.CodeValidationFailed);
			}
		}

		Task OnEnteringCode()
		{
			if (CanSubmit)
				return _stateMachine.FireAsync(Triggers.VerifyCode);
			return Task.CompletedTask;
		}

		Task OnCodeValidationFailed()
		{
			// Refreshes the bindings; clearing the code then stores an empty string, which raises
			// ChallengeSecret and fires EnteringCode again.
			UpdateSubmissionState();
			// clear out the challenge code
			ChallengeSecret = null;
			return App.Current.MainPage.DisplayAlert("Wrong Code", null, "Try Again");
		}


		public override Task Submit()
		{
			// VerifyCode is permitted only from CodePresent, the state that CanSubmit requires
			// before SubmitCommand is enabled.
			return _stateMachine.FireAsync(Triggers.VerifyCode);
		}

		async Task RequestNewCode()
		{
			// A tap made while a request is in flight is dropped.
			if (_isRequestingCode)
				return;
			try {
				_isRequestingCode = true;
				AuthResponse response;
				using (UserDialogs.Instance.Loading())
					response = await App.Session.RequestNewChallengeCode(Model);
				// The response carries the new challenge, whose ID goes with the next code.
				Model.ChallengeId = response.PendingChallenge?.ID;
				await App.Current.MainPage.DisplayAlert("New code sent", $"We sent a new code to your {PhoneNumberDescription}.", "OK");
				OnEntryReset?.Invoke();
			}
			catch (Exception e)
			{
				Logger.TraceException(e);
				await App.DisplayExceptionAlert(e);
			}
			finally
			{
				_isRequestingCode = false;
			}
		}

		void UpdateSubmissionState()
		{
			// Both values come from the state, so they are raised on entering ValidatingCode and
			// on each return from it to Empty.
			OnPropertyChanged(nameof(IsSubmitting));
			OnPropertyChanged(nameof(CanEnterSecret));
		}
	}
}
