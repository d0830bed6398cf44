/*
 * Base for the sign-in steps: it binds a credentials model, exposes a submit command enabled by
 * CanSubmit, and leaves the submit logic to subclasses.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Peltabex.Lib;
using Peltabex.Api;
using System.Threading.Tasks;

namespace Peltabex.UI.Session
{
	public abstract class CredentialsViewModel<T> : ViewModel<T> where T : ISessionCredentials
	{
		public ICommand SubmitCommand { get; private set; }
		public abstract Task Submit();

		public ICommand HelpCommand
		{
			get
			{
				// A new command is built on each read.
				return new Command(async () =>
				{
					await App.Navigation.ShowFeedbackModal();
				});
			}
		}

		public CredentialsViewModel(T credentials) : base(credentials)
		{
			SubmitCommand = new Command(async () => await Submit(), () => CanSubmit);
		}

		protected override void OnPropertyChanged(string propertyName)
		{
			// After each notification the command re-queries CanSubmit, so bound buttons follow
			// the model; the null check covers notices raised before SubmitCommand is assigned.
			base.OnPropertyChanged(propertyName);
			(SubmitCommand as Command)?.ChangeCanExecute();
		}


		public virtual bool CanSubmit
		{
			get
			{
				return this.Model.IsValid;
			}
		}
	}
}
