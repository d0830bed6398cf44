/*
 * An entry that forwards credentials filled by a password manager to an assignable handler.
 */
using System;
using Xamarin.Forms;

namespace Peltabex.UI.Session
{
	public class LoginEntry : Entry
	{
		public Action<string, string> PasswordManagerHandler { get; set; }

		public void HandlePasswordManager(string login, string password)
		{
			PasswordManagerHandler?.Invoke(login, password);
		}
	}
}
