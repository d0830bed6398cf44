/*
 * Turns parsed JSON objects into typed entities: actors and recordings dispatch on the "object"
 * field and return null for any other value, while EntityFromData builds any IEntity by
 * reflection.
 */
using System;
using Newtonsoft.Json.Linq;

namespace Peltabex.Data
{
	/// <summary>
	/// Factory for parsing Peltabex data into typed entities
	/// </summary>
	internal static class Factory
	{
		public static IActor ActorFromData(JObject data)
		{
			var typeName = TypeNameFromJsonData(data);
			switch (typeName)
			{
				case "user":
					return new User(data);
				case "contact":
					return new Contact(data);
				default:
					return null;
			}
		}

		public static IRecording RecordingFromData(JObject data)
		{
			var typeName = data.Value<string>("object");
			switch (typeName)
			{
				case "email":
					return new Email(data);
				case "note":
					return new Note(data);
				default:
					return null;
			}
		}

		public static T EntityFromData<T>(JObject data) where T : IEntity
		{
			// Requires T to have a public constructor taking a JObject; Activator throws
			// otherwise.
			return (T)Activator.CreateInstance(typeof(T), data);
		}

		private static string TypeNameFromJsonData(JObject data)
		{
			return data.Value<string>("object");
		}
	}
}
