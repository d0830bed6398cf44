using System.Collections.Generic;
using System.Linq;
using Peltabex.Lib;
using Peltabex.UI.Forms;
using Xamarin.Forms;

namespace Peltabex.UI.ContactEditor
{
    /// <summary>
    /// Cell label that offers its options in an action sheet when tapped and shows the chosen one.
    /// With no text it shows the first option, so a new row has a label to tap and to save.
    /// </summary>
    public class PickerCellLabel : CellLabel
    {
        readonly string[] _options;

        public string Title { get; set; }

        public PickerCellLabel(IEnumerable<string> options)
        {
            _options = options.ToArray();
            Text = _options.FirstOrDefault();

            var tapRecognizer = new TapGestureRecognizer();
            tapRecognizer.Tapped += async (sender, e) =>
            {
                var choice = await this.FindParentPage().DisplayActionSheet(Title, "Cancel", null, _options);
                if (_options.Contains(choice))
                    Text = choice;
            };
            GestureRecognizers.Add(tapRecognizer);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == TextProperty.PropertyName && string.IsNullOrEmpty(Text) && _options?.Length > 0)
                Text = _options[0];
        }
    }
}
