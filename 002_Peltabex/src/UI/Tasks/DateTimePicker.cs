/*
 * Modal page with a cancel back button and a save button, holding a DateTime that starts from the
 * value passed in.
 */
using System;
using Peltabex;
using Xamarin.Forms;

namespace Peltabex.UI.Tasks
{
	public class DateTimePicker : ModalContentPage
	{
		DateTime _originalDateTime;
		public DateTime DateTime { get; set; }

		public DateTimePicker(DateTime currentDateTime) : base()
		{
			BackButtonStyle = BackButtonStyle.Cancel;
			SaveButton = true;
			DateTime = _originalDateTime = currentDateTime;
		}
	}
}
