using System;
using System.IO;
using System.Text;
using Android.App;
using Android.Content;
using Org.Json;
using Java.Security;
using Peltabex.Services;
using Serilog;

namespace Peltabex.Droid
{
	/// <summary>
	/// Stores string secrets as raw secret-key entries in a keystore file private to the app,
	/// rewriting the whole file after every change.
	/// </summary>
	public class Lockbox : ILockbox
	{
		KeyStore ks;
		KeyStore.PasswordProtection prot;
		static readonly object fileLock = new object();
		static readonly char[] Password = "KEYSTORE_PASSWORD_PLACEHOLDER".ToCharArray();

		readonly ILogger Logger;

		public Lockbox(ILogger logger)
		{
			Logger = logger;
			Logger.Debug("Initializing: " + FileName);

			ks = KeyStore.GetInstance(KeyStore.DefaultType);
			// The password shown here is just a placeholder value, as we're serializing
			// secret key material to be stored directly in a secure application-scoped location
			// The serialized material is not portable and cannot be recovered without running code
			// within the scope of this app.
			prot = new KeyStore.PasswordProtection(Password);

			// Create a new file inside the app data
			try
			{
				// The same lock guards Save, so no load overlaps a write of the file from another
				// instance.
				lock (fileLock)
				{
					using (var input = Android.App.Application.Context.OpenFileInput(FileName))
					{
						ks.Load(input, Password);
					}
				}
			}
			catch (Java.IO.FileNotFoundException)
			{
				ks.Load(null, Password);
			}
			catch (Java.IO.EOFException)
			{
				ks.Load(null, Password);
			}
		}

		public bool Delete(string key)
		{
			Logger.Debug("Delete {Key}", key);
			// Both the package-prefixed and the bare key are removed, so entries stored under
			// either name are cleared.
			ks.DeleteEntry(PrefixKey(key));
			ks.DeleteEntry(key);
			Save();
			return true;
		}

		public string Get(string key)
		{
			Logger.Debug("Get {Key}", key);
			// The prefixed name is tried first and the bare name only as a fallback; Set only ever
			// writes the prefixed name.
			var value = ks.GetEntry(PrefixKey(key), prot) as KeyStore.SecretKeyEntry;
			if(value == null)
			{
				value = ks.GetEntry(key, prot) as KeyStore.SecretKeyEntry;
			}
			if (value != null)
            {
				var encodedV = value.SecretKey.GetEncoded();
				// The stored bytes are the UTF-8 form of the value, so decoding returns the string
				// given to Set; a missing key gives null.
				return System.Text.Encoding.UTF8.GetString(encodedV);
			}
			return null;
		}

		public bool Set(string key, string val)
		{
			Logger.Debug("Set {Key}", key);
			var value = new SecretValue(val);
			var entry = new KeyStore.SecretKeyEntry(value);
			ks.SetEntry(PrefixKey(key), entry, prot);
			// Each Set rewrites the whole keystore file, so its cost grows with the number of
			// stored entries.
			Save();
			return true;
		}

		void Save()
		{
			lock (fileLock)
			{
				// Private mode truncates and replaces the file on each save.
				using (var output = Android.App.Application.Context.OpenFileOutput(FileName, FileCreationMode.Private))
				{
					ks.Store(output, Password);
				}
			}
		}

		string FileName => "com.garverio.lockbox";

		/// <summary>
		/// For example key "token" in package "a.b" becomes "a.b/token".
		/// </summary>
		string PrefixKey(string key) => Android.App.Application.Context.PackageName + "/" + key;

		/// <summary>
		/// Class used to serialize all secret material in a scope accessible to the application
		/// NOTE: This class assumes that the secret key material is already protected during
		/// transport and that only authorized clients are accessing the data. It is up to the
		/// application to ensure this class has the proper permissions within its scope to use it
		/// and that procedures are in place to prevent runtime tampering.
		/// </summary>
		class SecretValue : Java.Lang.Object, Javax.Crypto.ISecretKey
		{
			byte[] bytes;

			public SecretValue(string val)
			{
				bytes = System.Text.Encoding.UTF8.GetBytes(val);
			}
			#region ISecretKey implementation

			/// <summary>
			/// Returns the array itself, not a copy.
			/// </summary>
			public byte[] GetEncoded() => bytes;

			public string Algorithm => "RAW";
			public string Format => "RAW";

			#endregion
		}
	}

}
