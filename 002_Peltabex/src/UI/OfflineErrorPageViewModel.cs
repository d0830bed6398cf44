/*
 * Drives an offline or error screen from a ConnectionStatus model. The title, description and
 * button text are chosen from the current status. The single command retries the connection and,
 * for a deprecated API, first opens the app store page. The model starts from the connection
 * service's current status and is replaced on the main thread when a ConnectionChangedMessage
 * reports no connection; messages that report a connection leave the screen as it is. IsConnecting
 * turns the command's CanExecute off while a retry is running.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Peltabex.Lib;
using Peltabex.Services;
using TinyMessenger;
using Xamarin.Forms;

namespace Peltabex.UI
{
	public class OfflineErrorPageViewModel : ViewModel<ConnectionStatus>
	{
		private bool _isConnecting;

		public OfflineErrorPageViewModel()
		{
			// CanExecute reads IsConnecting, whose setter raises CanExecuteChanged.
			Command = new Command(async () => await Retry(), () => !IsConnecting);

			LoadModel(App.ConnectionService.Status);

			App.MessageHub.Subscribe<ConnectionChangedMessage>(pkg =>
			{
				if (!pkg.IsConnected)
					Device.BeginInvokeOnMainThread(() =>
					{
						LoadModel(pkg.ConnectionStatus);
					});
			});
		}


		public bool IsConnecting
		{
			get
			{
				return _isConnecting;
			}
            private set
            {
                // Notifies only on a real change. ChangeCanExecute makes bound controls query
                // CanExecute again, which reads this value.
                if (_isConnecting != value)
                {
                    _isConnecting = value;
                    OnPropertyChanged(nameof(IsConnecting));
                    ((Command)Command)?.ChangeCanExecute();
                }
            }
        }

        public string Title
		{
			get
			{
				switch (Model)
				{
					case ConnectionStatus.NoNetwork:
						return "Offline";
					case ConnectionStatus.NetworkError:
						return "Network Error";
					case ConnectionStatus.ApiMaintenance:
						return "Routine Maintenance";
					case ConnectionStatus.ApiDeprecated:
						return "Upgrade Required";
					// Any other status falls back to the generic title and description.
					default:
						return "😭";
				}
			}
		}

		public string Description
		{
			get
			{
				switch (Model)
				{
					case ConnectionStatus.NoNetwork:
						return "It looks like you're offline. Check your internet connection and try again.";
					case ConnectionStatus.NetworkError:
						return "We're having trouble communicating with Peltabex. Check your internet connection and try again.";
					case ConnectionStatus.ApiMaintenance:
						return "Peltabex is undergoing routine maintenance. Please try again soon.";
					case ConnectionStatus.ApiDeprecated:
						return "The app version you're using is outdated, please upgrade and try again.";
					default:
						return "Oops. Something isn't working. We've been alerted and will fix this asap.";
				}
			}
		}

		public string ButtonText
		{
			get
			{
				if (Model == ConnectionStatus.ApiDeprecated)
					return $"View in the {App.Env.AppStoreName}";
				else
					return "Retry";
			}
		}


		public ICommand Command { get; }

		private async Task Retry()
		{
			// There is no return here, so after the store page opens the connection attempt below
			// still runs.
			if (Model == ConnectionStatus.ApiDeprecated)
            {
                Device.OpenUri(App.Env.AppStoreUri);
            }

			try
			{
				IsConnecting = true;
				await App.ConnectionService.TryConnect();
			}
			finally
			{
				// Runs even if TryConnect throws, so the command is enabled again after a failed
				// attempt.
				IsConnecting = false;
			}
		}

		public ICommand HelpCommand
		{
			get
			{
				// Each read of HelpCommand builds a new Command instance.
				return new Command(async () =>
				{
					await App.Navigation.ShowFeedbackModal();
				});
			}
		}

		protected override void LoadModel(ConnectionStatus model)
		{
			base.LoadModel(model);
			// Title, Description and ButtonText are computed from Model, so bindings are told to
			// re-read them once the base has stored the new status.
			OnPropertyChanged(nameof(Title), nameof(Description), nameof(ButtonText));
		}
	}
}
