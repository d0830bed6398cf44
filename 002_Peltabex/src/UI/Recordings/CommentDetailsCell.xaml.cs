/*
 * Code-behind for a cell whose layout comes from its XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Peltabex.UI.Recordings
{
	public partial class CommentDetailsCell : PeltabexViewCell
	{
		public CommentDetailsCell()
		{
			InitializeComponent();
		}
	}
}
