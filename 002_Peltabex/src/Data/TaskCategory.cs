/*
 * Describes a task category with a name and a hex colour. It is built from a TaskCategoryBuilder
 * or from JSON and written back the same two ways over the Entity base fields. A category with no
 * ID counts as none; the shared None instance is one, and Task stores such categories as null.
 * Equality and hashing add name and colour to the base fields.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Peltabex.Data
{
    /// <summary>
    /// Peltabex task category.
    /// </summary>
    public class TaskCategory : Entity<TaskCategoryBuilder>, IEquatable<TaskCategory>
    {
        // Properties
        public string Name { get; private set; }
        public string HexColor { get; private set; }
        /// <summary>
        /// True for any category whose ID is null or empty, not only for the None instance.
        /// </summary>
        public bool IsNone { get { return string.IsNullOrEmpty(ID); } }

        /// <summary>
        /// Built through the private constructor, so it has no ID and IsNone is true.
        /// </summary>
        public static readonly TaskCategory None = new TaskCategory
        {
            HexColor = "FFFFFF",
            Name = "None"
        };

        // Ctor
        private TaskCategory() { }

        public TaskCategory(TaskCategoryBuilder builder)
        {
            LoadFromBuilder(builder);
        }

        protected override void LoadFromBuilder(TaskCategoryBuilder builder)
        {
            base.LoadFromBuilder(builder);
            Name = builder.Name;
            HexColor = builder.HexColor;
        }

        protected override void LoadToBuilder(TaskCategoryBuilder builder)
        {
            base.LoadToBuilder(builder);
            builder.Name = Name;
            builder.HexColor = HexColor;
        }

        // Factory
        public TaskCategory(JObject data)
        {
            LoadFromData(data);
        }

        /// <summary>
        /// Reads name and hex_color only when present, keeping earlier values otherwise.
        /// </summary>
        protected override void LoadFromData(JObject data)
        {
            base.LoadFromData(data);

            JToken obj;
            if (data.TryGetValue("name", out obj))
            {
                Name = obj.Value<string>();
            }
            if (data.TryGetValue("hex_color", out obj))
            {
                HexColor = obj.Value<string>();
            }
        }

        /// <summary>
        /// Writes an object tag of task_category with name and hex_color, the keys that
        /// LoadFromData reads.
        /// </summary>
        protected override void LoadToData(JObject data)
        {
            base.LoadToData(data);
            data["object"] = "task_category";
            data["name"] = Name;
            data["hex_color"] = HexColor;
        }

        protected override void DebugAnnotations(List<string> annotations)
        {
            base.DebugAnnotations(annotations);
            annotations.Add("Name=" + Name);
            annotations.Add("HexColor=" + HexColor);
        }

        // IEquatable
        public bool Equals(TaskCategory other)
        {
            if (other == null)
            {
                return false;
            }

            return
                base.Equals(other) &&
                string.Equals(Name, other.Name) &&
                string.Equals(HexColor, other.HexColor);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var objTask = obj as TaskCategory;
            if (obj == null)
            {
                return false;
            }

            return Equals(objTask);
        }

        /// <summary>
        /// Seeds with the base hash, then adds the name and colour hashes with null treated as
        /// empty; unchecked lets the sum wrap on overflow.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return 
                    (base.GetHashCode() * 31) +
                    (Name ?? string.Empty).GetHashCode() * 31 +
                    (HexColor ?? string.Empty).GetHashCode();
            }
        }
    }
}
