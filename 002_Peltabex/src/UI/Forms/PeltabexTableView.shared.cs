/*
 * TableView subclass that adds the settable DisableFooterLine and DisableSelectionStyle flags,
 * both false by default.
 */
using Xamarin.Forms;

namespace Peltabex.UI.Forms
{
    /// <summary>
    /// Peltabex table view.
    /// </summary>
    public class PeltabexTableView : TableView
    {
        public bool DisableFooterLine { get; set; }
        public bool DisableSelectionStyle { get; set; }

        public PeltabexTableView()
        {
        }
    }
}
