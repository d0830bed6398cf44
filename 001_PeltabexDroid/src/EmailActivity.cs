using Android.App;
using Android.App.Roles;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Peltabex.UI;
using System;
using System.IO;
using System.Text;

namespace Peltabex.Droid
{
    [Activity(Label = "Contact Support")]
    class EmailActivity : Activity
    {
        /// <summary>
        /// Holds the attached log path so the file can be removed once the mail app returns,
        /// whatever the result.
        /// </summary>
        string fileToDelete;
        protected override void OnCreate(Bundle savedState)
        {
            base.OnCreate(savedState);
            var email = new Intent(Android.Content.Intent.ActionSend);
            var extras = Intent.Extras;
            var logFile = extras.GetString("logfile");
            fileToDelete = logFile;
            var recipients = extras.GetStringArray("recipients");
            var subject = extras.GetString("subject");
            var body = extras.GetString("body");
            email.PutExtra(Android.Content.Intent.ExtraEmail, recipients);
            email.PutExtra(Android.Content.Intent.ExtraSubject, subject);
            email.PutExtra(Android.Content.Intent.ExtraText, body);
            var file = new Java.IO.File(logFile);
            // The log stays readable by this app alone; the mail app reads it through the content
            // URI of the app's file provider, with the read permission the intent grants.
            file.SetReadable(true, true);
            email.PutExtra(Android.Content.Intent.ExtraStream, Android.Support.V4.Content.FileProvider.GetUriForFile(this, PackageName + ".fileprovider", file));
            email.AddFlags(ActivityFlags.GrantReadUriPermission);
            email.SetType("message/rfc822");

            // Request code 1 is not checked in OnActivityResult; any result deletes the log and
            // closes this activity. A recreated activity (savedState set) has started it already.
            if (savedState == null)
                StartActivityForResult(email, 1);
        }

        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Deletes the log whether the mail was sent or cancelled, then finishes so this
            // activity is not left showing.
            if (!string.IsNullOrEmpty(fileToDelete))
                System.IO.File.Delete(fileToDelete);
            this.Finish();
        }
    }
}
