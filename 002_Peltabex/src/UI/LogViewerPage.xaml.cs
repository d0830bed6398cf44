/*
 * Shows the app's log in a web view. The log reader's stream becomes HTML-escaped lines, which are
 * loaded into LogView and then scrolled to the bottom so the latest entries show. The first-load
 * hook and the refresh button both run the same LoadLogs path.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Peltabex.Lib;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Peltabex.UI
{
	public partial class LogViewerPage : PeltabexContentPage
	{
		public LogViewerPage()
		{
			InitializeComponent();
		}

		protected override Task LoadDataAsync(bool isFirstAppearance)
		{
			return LoadLogs();
		}

		async void RefeshButton_Clicked(object sender, EventArgs e)
		{
			await LoadLogs();
		}

		async Task LoadLogs()
		{
			var view = LogView;
			var html = await GenerateView();
			await view.LoadSourceAsync(new HtmlSource(html, new Uri("hrhq-util://logs/"), "logs.txt"));
			// Runs after the awaited load, so the script scrolls the new content to its last line.
			LogView.Eval("window.scrollTo(0, document.body.scrollHeight)");
		}

		async Task<string> GenerateView()
		{
			var reader = App.Current.Resolve<Services.ILogReader>();
			var sb = new StringBuilder();
			sb.Append("<!DOCTYPE><html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0, maximum-scale=1.0, user-scalable=no\" />");
			// nowrap keeps each log line on one row, so long lines extend sideways instead of
			// wrapping.
			sb.Append("<style type=\"text/css\">html {-webkit-text-size-adjust: none;} body {font-family: monospace; font-size: 13 !important; white-space:nowrap;}</style>");
			sb.Append("</head><body>");

			// Each log line is added as one HTML line followed by a break, its text escaped so it
			// shows as written.
			using (var stream = await reader.ReadLogsAsync())
			using (var str = new System.IO.StreamReader(stream)) {
				while (!str.EndOfStream) {
					sb.Append(System.Net.WebUtility.HtmlEncode(str.ReadLine()));
					sb.Append("<br />");
				}
			}

			sb.Append("</body></html>");
			return sb.ToString();
		}
	}
}
