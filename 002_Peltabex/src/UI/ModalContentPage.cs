/*
 * A base page for modal editors that report their outcome through a task. Save and Cancel each run
 * an Allow step, then a Perform step, both of which subclasses override. The task completes with
 * true or false only when both steps return true, and callers await WaitForCompletion to learn the
 * result. Back navigation is routed to Cancel, which asks before discarding a dirty page. An
 * optional toolbar Save button runs the same Save through a command gated by SaveButtonEnabled.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Peltabex.UI
{
	public abstract class ModalContentPage : PeltabexContentPage
	{
		/// <summary>
		/// One completion source per page, so WaitForCompletion resolves once, and TrySetResult
		/// makes later SetComplete calls have no effect.
		/// </summary>
		TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>();

		protected string AbortDirtyEditorMessage { get; set; } = "Are you sure you want to discard your unsaved changes?";
		protected bool IsSaving { get; private set; }

		protected bool EnableDirtyPrompt { get; set; } = true;

		protected ToolbarItem SaveButtonToolbarItem { get; private set; }

		protected Command SaveCommand { get; private set; }

		public bool SaveButton
		{
			get { return SaveButtonToolbarItem != null && ToolbarItems.Contains(SaveButtonToolbarItem); }
			set {
				if (value) CreateSaveButton();
				else RemoveSaveButton();
			}
		}

		public ModalContentPage() : base()
		{
			BackButtonStyle = BackButtonStyle.Cancel;
			PopGestureEnabled = false;
			OverrideBackButtonBehavior = true;

			SaveCommand = new Command(async (obj) => await Save(), (obj) => this.SaveButtonEnabled);
		}

		protected void SetComplete(bool success)
		{
			_tcs.TrySetResult(success);
		}

		public virtual bool IsValid
		{
			get { return true; }
		}

		public virtual bool IsDirty
		{
			get { return false; }
		}

		public Task<bool> WaitForCompletion()
		{
			return _tcs.Task;
		}

		public bool DismissOnSave { get; set; }

		public async Task<bool> Cancel()
		{
			if (!await AllowCancel())
				return false;

			if (!await PerformCancel())
				return false;

			SetComplete(false);
			return true;
		}

		protected virtual Task<bool> AllowCancel()
		{
			if (EnableDirtyPrompt && IsDirty)
				return DisplayAlert(null, AbortDirtyEditorMessage, "Yes", "No");
			else
				return Task.FromResult(true);
		}

		protected virtual Task<bool> PerformCancel()
		{
			return Task.FromResult(true);
		}

		protected override Task<bool> BeforeNavigateBackAsync()
		{
			return Cancel();
		}

		/// <summary>
		/// A save asked for while one is running does nothing, so an edit is saved once.
		/// </summary>
		public async Task<bool> Save()
		{
			if (IsSaving)
				return false;
			IsSaving = true;
			try
			{
				if (!await AllowSave())
					return false;

				if (!await PerformSave())
					return false;

				SetComplete(true);

				// After a successful save, a page inside a ModalNavigationPage pops or closes the
				// modal; any other page pops only if it is still the top of the stack.
				if (DismissOnSave) {
					if (this.Parent is ModalNavigationPage modalNav)
						await modalNav.PopOrDismissAsync();
					else if (this.Navigation.NavigationStack.Last() == this) {
						await this.Navigation.PopAsync();
					}
				}

				return true;
			}
			finally
			{
				IsSaving = false;
			}
		}

		protected virtual Task<bool> AllowSave()
		{
			return Task.FromResult(IsValid);
		}

		protected virtual Task<bool> PerformSave()
		{
			return Task.FromResult(true);
		}

		bool _saveButtonEnabled = true;
		public bool SaveButtonEnabled
		{
			get { return _saveButtonEnabled; }
			set {
				if (_saveButtonEnabled != value) {
					_saveButtonEnabled = value;
					// Re-evaluates the command so the toolbar item's enabled state follows this
					// value.
					SaveCommand?.ChangeCanExecute();
				}
			}
		}

		void CreateSaveButton()
		{
			// Removing first keeps at most one Save item in the toolbar when SaveButton is set to
			// true repeatedly.
			RemoveSaveButton(); // always reset
			this.SaveButtonToolbarItem = new ToolbarItem {
				Text = "Save",
				Command = SaveCommand,
			};
			this.ToolbarItems.Add(this.SaveButtonToolbarItem);
		}

		void RemoveSaveButton()
		{
			if (this.SaveButtonToolbarItem != null) {
				this.ToolbarItems.Remove(this.SaveButtonToolbarItem);
				this.SaveButtonToolbarItem = null;
			}
		}
	}
}
