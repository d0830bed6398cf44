/*
 * Fetches all users from the "users" endpoint through the shared client, plus a variant that
 * removes the current session user from that list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;

namespace Peltabex.Data.Stores
{
	public class UserStore : AbstractStore
	{
		public static async Task<UserList> GetOtherUserList()
		{
			var users = await GetUserList();

			foreach(var user in users) {
				if (user.ID == App.Session.CurrentUser.ID) {
					users.Remove(user);
					// Leaving the loop right after Remove stops enumeration of the modified list.
					break;
				}
			}

			return users;
		}

		public static async Task<UserList> GetUserList()
		{
			return await Client.GetEntityAsync<UserList>(Client.BuildUri("users"));
		}
	}
}
