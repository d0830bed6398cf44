/*
 * String dictionary for URL query parameters. RejectEmptyValues drops pairs whose value is null or
 * empty, and ToString joins the rest as escaped key=value pairs for Client.BuildUri.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;

namespace Peltabex.Api
{
	public class QueryParams : Dictionary<string, string>
	{
		public void RejectEmptyValues()
		{
			// Keys are collected first because removing entries from a Dictionary while
			// enumerating it throws.
			var emptyKeys = new List<string>(Count);

			foreach (var kvp in this)
			{
				if (String.IsNullOrEmpty(kvp.Value))
				{
					emptyKeys.Add(kvp.Key);
				}
			}

			foreach (var key in emptyKeys)
			{
				Remove(key);
			}
		}

		public override string ToString()
		{
			if (Count == 0)
			{
				return "";
			}

			var builder = new StringBuilder();

			foreach (KeyValuePair<string, string> kvp in this)
			{
				if (builder.Length > 0)
				{
					builder.Append("&");
				}

				builder.Append(Uri.EscapeDataString(kvp.Key));
				builder.Append("=");
				builder.Append(Uri.EscapeDataString(kvp.Value));
			}

			return builder.ToString();
		}
	}
}
