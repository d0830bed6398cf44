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
            // Marks the log readable before its file URI is handed to another app; the second
            // argument limits it to the owner.
            file.SetReadable(true, true);
            email.PutExtra(Android.Content.Intent.ExtraStream, Android.Net.Uri.FromFile(file));
            email.SetType("message/rfc822");

            // Request code 1 is not checked in OnActivityResult; any result deletes the log and
            // closes this activity.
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
