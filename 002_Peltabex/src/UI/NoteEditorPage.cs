/*
 * Shows a modal editor for one note's body and keeps Note as a fresh copy, rebuilt through the
 * note's builder on every text change. The page compares that copy with the note it was given to
 * decide whether there are unsaved changes. Saving first rebuilds and validates the note, then
 * sends it to the recordings store only when it differs from the original. A validation failure or
 * an ApiException shows an alert and returns false, so the save does not go through.
 */
using System;
using System.Threading.Tasks;
using Peltabex.Api;
using Peltabex.Data;
using Serilog;
using Xamarin.Forms;
using Peltabex.Lib;
using Peltabex.UI.Forms;

namespace Peltabex.UI
{
	public class NoteEditorPage : ModalContentPage
	{
		private readonly Label _label;
		private readonly Editor _input;
		private readonly Note _originalNote;

		
		public Note Note { get; private set; }


		public NoteEditorPage(Note note)
		{
			// Both fields start as the same instance. RebuildNote later replaces only Note, so
			// _originalNote stays the baseline that IsDirty compares against.
			_originalNote = Note = note;

			SaveButton = true;
			DismissOnSave = true;

			Title = "New Note";

			_label = new Label()
			{
				Text = "Regarding " + note.Subject?.SubjectDescription,
				Margin = new Thickness(12),
				HorizontalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};

			_input = new Editor()
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(8, 0, 8, 8),
				Text = note.Body
			};
			_input.Effects.Add(new EditorWithoutUnderlineEffect());
			_input.TextChanged += (sender, e) => RebuildNote();

			Content = new StackLayout()
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children =
				{
					_label,
					_input
				}
			};
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			_input.FocusOnMainThread();
		}


		public override bool IsDirty => !_originalNote.Equals(Note);

		protected override async Task<bool> AllowSave()
		{
			// Rebuilds before validating so the check sees the editor's latest text, not the copy
			// from the last TextChanged event.
			RebuildNote();

			if (!App.Data.Recordings.ValidateNote(Note))
			{
				await DisplayAlert("Data invalid", "Your data is invalid, please correct it and save again", "Ok");
				return false;
			}

			return true;
		}

		protected override async Task<bool> PerformSave()
		{
			try
			{
				// An unchanged note still counts as saved, but the store is never called.
				if (IsDirty)
					await App.Data.Recordings.SaveNote(Note);
				return true;
			}
			catch (ApiException e)
			{
				Logger.TraceException(e);
				await this.DisplayExceptionAlert(e, "Error saving note");
				return false;
			}
		}

		private void RebuildNote()
		{
			var builder = Note.ToBuilder();
			builder.Body = _input.Text;

			Note = new Note(builder);
		}
	}
}
