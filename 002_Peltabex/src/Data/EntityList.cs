using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Peltabex.Data
{
	/// <summary>
	/// An EntityList is a collection of entities that may have more items than a single retrieval returns. It adds
	/// additional features and data to support progressive retrieval of pages from the data service.
	/// </summary>
	public class EntityList<T> : ObservableCollection<T>, IEntity, IEquatable<EntityList<T>>
		where T : IEntity
	{
		/// <summary>
		/// Used to indicate that there are more pages in the result set and that the client should send another request.
		/// </summary>
		public bool HasMore { get; protected set; }

		#region Loading from Data

		public EntityList() : base(new List<T>())
		{
		}

		/// <summary>
		/// Loads the state of an EntityList<T /> from JSON data.
		/// </summary>
		/// <param name="data">Data.</param>
		public virtual void LoadData(JObject data)
		{
			JToken temp;
			// HasMore keeps its prior value when the key is absent, so a later page without the
			// flag does not clear it.
			if (data.TryGetValue("has_more", out temp))
			{
				this.HasMore = temp.Value<bool>();
			}

			// Throws if "objects" is missing, since LoadObjects reads Count from the array without
			// a null check.
			var objects = data.Value<JArray>("objects");
			LoadObjects(objects);
		}

		/// <summary>
		/// Loads an array of serialized entities.
		/// </summary>
		/// <param name="objects">Objects.</param>
		public virtual void LoadObjects(JArray objects)
		{
			for (int i = 0; i < objects.Count; i++)
			{
				// The cast throws if an array item is not a JSON object.
				var data = (JObject)objects[i];
				var entity = this.BuildEntity(data);
				if (entity != null)
				{
					// Adds to Items directly, which skips the ObservableCollection change
					// notifications for each item.
					this.Items.Add(entity);
				}
			}
		}

		#endregion

		#region Saving to Data

		/// <summary>
		/// Loads the serialized data for this EntityList<T /> into the supplied JSON node.
		/// </summary>
		/// <param name="data">Data.</param>
		protected virtual void Serialize(JObject data)
		{
			data["has_more"] = this.HasMore;
			JArray items = new JArray();
			foreach (var entity in this.Items)
			{
				// Each item is serialized with its default argument, which is the expanded form
				// for Entity types.
				items.Add(entity.ToJsonData());
			}
			data["objects"] = items;
		}

		/// <summary>
		/// Returns the serialized data in JSON immediate format.
		/// </summary>
		/// <param name="expanded">If set to <c>true</c> expanded.</param>
		public virtual JObject ToJsonData(bool expanded = true)
		{
			var data = new JObject();
			// want it to grab all entities expanded
			this.Serialize(data);
			return data;
		}

		/// <summary>
		/// Returns the stringified data in JSON immediate format.
		/// </summary>
		/// <returns>The json string.</returns>
		public virtual string ToJsonString()
		{
			return this.ToJsonData().ToString();
		}

		#endregion

		/// <summary>
		/// Subclasses override to perform custom type building from argumented base serialized data from JSON format.
		/// </summary>
		/// <param name="data">Base serialized data in JSON format.</param>
		protected virtual T BuildEntity(JObject data)
		{
			// Uses reflection, so T must have a public constructor taking a single JObject or
			// creation throws at runtime.
			return Factory.EntityFromData<T>(data);
		}

		public override string ToString()
		{
			var itemStringData = new StringBuilder();
			foreach (var item in this.Items)
			{
				if (itemStringData.Length > 0) itemStringData.Append(", ");
				itemStringData.Append(item.ToString());
			}
			return string.Format("[{0}: HasMore={1} Items=[{2}]]", GetType().Name, this.HasMore, itemStringData);
		}

		#region Equality

		public bool Equals(EntityList<T> other)
		{
			if (other == null) return false;

			if (this.Count != other.Count) return false;
			if (this.HasMore != other.HasMore) return false;
			for (var i = 0; i < this.Count; i++)
			{
				// Order matters: the same items in a different order are unequal.
				if (!object.Equals(this[i], other[i])) return false;
			}
			return true;
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			var other = obj as EntityList<T>;
			if (other == null) return false;
			return this.Equals(other);
		}

		public override int GetHashCode()
		{
			var hash = 0;
			foreach (var item in this.Items)
			{
				// Folds items in order, e.g. hashes 5 then 7 give 5*31+7 = 162, so reordering
				// changes the hash.
				hash = hash * 31 + item.GetHashCode();
			}

			return hash * 31
				+ this.Items.Count * 31
				+ this.HasMore.GetHashCode();
		}

		#endregion
	}
}
