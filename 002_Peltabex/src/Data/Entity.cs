using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Peltabex.Data
{
	/// <summary>
	/// An Entity is the base root-type of model classes in Peltabex. It represents a data model discrete object that can
	/// have a relatively free-form hierarchical structure and composition of other entities.
	///
	/// Entities can be constructed from, expressed in, and built to builders, often these builder types are specialized
	/// for the particular Entity type and introduce more mutability, although Peltabex does not require that the data model
	/// be immutable.
	/// </summary>
	public abstract class Entity<T> : IEntity, IEquatable<Entity<T>>
		where T : IBuilder, new()
	{
		/// <summary>
		/// Server-side unique identifier for an entity
		/// </summary>
		/// <value>The identifier.</value>
		public string ID { get; private set; }

		/// <summary>
		/// Used as a server hint, indicates that an Entity should be returned from the server with implicit expansion to reference in model,
		/// </summary>
		/// <value>The expanded.</value>
		public bool Expanded { get; private set; }

		/// <summary>
		/// Returns a builder for this entity that reflects this entity's property set with the ability to modify any of the 
		/// settable traits of the entity, its composition of other entities, and reflect changes back to the entity by 
		/// building. It is the only way to modify mutable properties on an entity.
		/// </summary>
		/// <returns>The builder.</returns>
		public T ToBuilder()
		{
			// Requires the new() constraint on T; subclasses fill their own fields by overriding
			// LoadToBuilder and calling base first.
			var builder = new T();
			this.LoadToBuilder(builder);
			return builder;
		}

		/// <summary>
		/// Loads the state of the entity from a builder.
		/// </summary>
		/// <param name="builder">Builder.</param>
		protected virtual void LoadFromBuilder(T builder)
		{
			this.ID = builder.ID;
			this.Expanded = builder.Expanded;
		}

		/// <summary>
		/// Loads the entity into a builder.
		/// </summary>
		/// <param name="builder">Builder.</param>
		protected virtual void LoadToBuilder(T builder)
		{
			builder.ID = this.ID;
			builder.Expanded = this.Expanded;
		}

		/// <summary>
		/// Loads the state of an entity from JSON data.
		/// </summary>
		/// <param name="data">Data.</param>
		protected virtual void LoadFromData(JObject data)
		{
			if (data == null)
			{
				// A null payload leaves ID null and Expanded false; derived loaders also check for
				// null after calling base.
				return; // noop
			}

			this.ID = data.Value<string>("id");

			JToken temp;
			if (data.TryGetValue("expanded", out temp))
			{
				// Expanded keeps its previous value when the key is absent, so reloading into an
				// existing entity does not reset it.
				this.Expanded = temp.Value<bool>();
			}
		}

		/// <summary>
		/// Loads into JSON serialized data.
		/// </summary>
		/// <param name="data">Data.</param>
		protected virtual void LoadToData(JObject data)
		{
			this.LoadIdToData(data);

			// Only true is written; a false value is expressed by omitting the key, matching the
			// loader's default.
			if (this.Expanded)
			{
				data["expanded"] = this.Expanded;
			}
		}

		/// <summary>
		/// Loads the identifier into JSON serialized data.
		/// </summary>
		/// <param name="data">Data.</param>
		protected virtual void LoadIdToData(JObject data)
		{
			// New, unsaved entities have no ID, so the key is omitted rather than sent as null or
			// empty.
			if (!string.IsNullOrEmpty(this.ID))
			{
				data["id"] = this.ID;
			}
		}

		/// <summary>
		/// Returns the serialized contents of the JSON data.
		/// </summary>
		/// <param name="expanded">If set to <c>true</c> expanded.</param>
		public virtual JObject ToJsonData(bool expanded = true)
		{
			var data = new JObject();

			// Non-expanded output contains only the id, used when embedding a reference to another
			// entity.
			if (expanded)
			{
				this.LoadToData(data);
			}
			else
			{
				this.LoadIdToData(data);
			}

			return data;
		}

		/// <summary>
		/// Serializes the entity to a JSON string
		/// </summary>
		/// <returns>The json string.</returns>
		public virtual string ToJsonString()
		{
			return this.ToJsonData().ToString();
		}

		public override string ToString()
		{
			var annotations = new List<String>();
			DebugAnnotations(annotations);
			return string.Format("[{0}: {1}]", GetType().Name, string.Join(", ", annotations));
		}

		protected virtual void DebugAnnotations(List<String> annotations)
		{
			annotations.Add("ID=" + this.ID);
			annotations.Add("Expanded=" + this.Expanded);
		}

		public bool Equals(Entity<T> other)
		{
			if (other == null) return false;

			// Equality covers only ID and Expanded; subclasses add their own fields on top of
			// this.
			return string.Equals(this.ID, other.ID)
				&& object.Equals(this.Expanded, other.Expanded);
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			Entity<T> other = obj as Entity<T>;
			if (other == null) return false;
			return this.Equals(other);
		}

		public override int GetHashCode()
		{
			// Hash mirrors Equals: a null ID hashes like an empty one, e.g. 899 +
			// "".GetHashCode()*31 + 0 for a new entity.
			return 899
				+ (this.ID ?? string.Empty).GetHashCode() * 31
				+ this.Expanded.GetHashCode();
		}
	}
}
