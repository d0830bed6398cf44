/*
 * A modal feedback form. Its model is filled from the session's user and account. The save button
 * is enabled only while an email and feedback text are present. Saving posts the fields and the
 * app's logs as one multipart request. On appearing, the page focuses the first empty field, or
 * the feedback editor. A failed send shows an alert and returns false.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Acr.UserDialogs;
using Peltabex.Api;
using Peltabex.Data;
using Peltabex.Lib;
using Peltabex.UI.Forms;
using Serilog;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Peltabex.UI
{
    public partial class FeedbackPage : ModalContentPage
    {
        FormEntryCell _nameEntry;
        FormEntryCell _emailEntry;
        FormEntryCell _accountURLEntry;
        Xamarin.Forms.Editor _editor;

        /// <summary>
        /// Null if BindingContext is ever replaced by another type; the members below assume it is
        /// not.
        /// </summary>
        FeedbackPageModel Model => BindingContext as FeedbackPageModel;

        public override bool IsValid => Model.IsValid;

        /// <summary>
        /// Only feedback text counts as unsaved work; edits to name or email alone leave the page
        /// clean.
        /// </summary>
        public override bool IsDirty => !String.IsNullOrWhiteSpace(Model.DraftFeedbackText);
         

        public FeedbackPage()
        {
            SaveButton = true;
            DismissOnSave = true;

            // The model is set before InitializeComponent, so the controls it creates bind to it
            // from the start.
            BindingContext = new FeedbackPageModel
            {
                User = App.Session?.CurrentUser,
                Account = App.Session?.CurrentAccount
            };

            // Only Email and DraftFeedbackText raise PropertyChanged, so they are the only edits
            // that toggle the button; the user's email is set before the handler is attached.
            SaveButtonEnabled = false;
            Model.PropertyChanged += (sender, e) =>
            {
                if (Model.IsValid)
                {
                    SaveButtonEnabled = true;
                }
                else
                {
                    SaveButtonEnabled = false;
                }
            };

            InitializeComponent();
            _nameEntry = this.FindByName<FormEntryCell>("NameEntry");
            _emailEntry = this.FindByName<FormEntryCell>("EmailEntry");
            _accountURLEntry = this.FindByName<FormEntryCell>("AccountURLEntry");
            _editor = this.FindByName<Xamarin.Forms.Editor>("Editor");
        }

        /// <summary>
        /// The loading dialog is disposed when the block ends, before any failure alert appears.
        /// </summary>
        protected override async Task<bool> PerformSave()
        {
            using (UserDialogs.Instance.Loading("Sending Feedback..."))
            {
                if (await Model.Save())
                {
                    return true;
                }
            }

            await UserDialogs.Instance.AlertAsync("Sending Feedback failed, please try again");
            return false;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Awaiting the short delay lets OnAppearing return before focus is requested.
            await Task.Delay(1);
            // For example, a signed-in user with a name and email but no account leaves AccountUrl
            // empty, so the account field is focused.
            if (string.IsNullOrWhiteSpace(Model.Name))
            {
                _nameEntry.Focus();
            }
            else if (string.IsNullOrWhiteSpace(Model.Email))
            {
                _emailEntry.Focus();
            }
            else if (string.IsNullOrWhiteSpace(Model.AccountUrl))
            {
                _accountURLEntry.Focus();
            }
            else
            {
                _editor.FocusOnMainThread();
            }
        } 
    }

    public class FeedbackPageModel : ViewModel
    {
        /// <summary>
        /// Write-only: a non-null user fills Email and Name, and null leaves both as they are.
        /// </summary>
        public User User
        {
            set
            {
                if (value != null)
                {
                    Email = value.EmailAddress;
                    Name = value.FullName;
                }
            }
        }

        public Account Account
        {
            set
            {
                if (value != null)
                {
                    // For example, subdomain acme gives acme.accounts.example.
                    AccountUrl = value.Subdomain + ".accounts.example";
                }
            }
        }

        string _draftFeedbackText;
        public string DraftFeedbackText
        {
            get
            {
                return _draftFeedbackText;
            }
            set
            {
                _draftFeedbackText = value;
                OnPropertyChanged(nameof(DraftFeedbackText));
            }
        }

        string _email;
        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                _email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        public string Name { get; set; }
        public string AccountUrl { get; set; }

        /// <summary>
        /// Name and AccountUrl are optional; an email or text of only whitespace counts as missing.
        /// </summary>
        public bool IsValid =>
            !String.IsNullOrWhiteSpace(Email) &&
            !String.IsNullOrWhiteSpace(DraftFeedbackText);
         

        public async Task<bool> Save()
        {
            var uri = new Uri("https://feedback-relay.example/receive");

            using (var httpClient = BuildClient(uri))
            {      
                // StringContent rejects null, so the optional Name and AccountUrl go as empty.
                var form = new MultipartFormDataContent();
                form.Add(new StringContent(Name ?? ""), "Name");
                form.Add(new StringContent(Email), "Email");
                form.Add(new StringContent(AccountUrl ?? ""), "AccountUrl");
                form.Add(new StringContent(App.Env.Platform), "Platform");
                form.Add(new StringContent(App.Env.FullVersion), "Version");
                form.Add(new StringContent(DraftFeedbackText), "Body");
                form.Add(new StringContent("Mobile Feedback"), "Category");

                var encoding = System.Text.Encoding.UTF8;
                byte[] bytes;
                // The full log text from the resolved log reader is sent as a UTF-8 file part
                // named logs.txt.
                var logs = await App.Current.Resolve<Services.ILogReader>().GetLogs();
                bytes = encoding.GetBytes(logs);
                
                form.Add(new ByteArrayContent(bytes, 0, bytes.Length), "Attachment", "logs.txt");

                await form.ReadAsStringAsync(); 

                try
                {
                    // Success depends on the status code alone. Only ApiException is caught here;
                    // other exceptions from the post reach the caller.
                    var response = await httpClient.PostAsync(uri, form);
                    var asString = response.Content.ReadAsStringAsync().Result;

                    return response.IsSuccessStatusCode;
                }
                catch (ApiException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Builds the app's client for the relay address and asks for JSON replies; the caller
        /// disposes it.
        /// </summary>
        Client BuildClient(Uri uri)
        {
            Logger.Trace("BuildClient");

            var httpClient = new Client("Feedback", uri);
            httpClient.HttpClient.DefaultRequestHeaders
            .Accept
            .Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return httpClient;
        }
    }
}
