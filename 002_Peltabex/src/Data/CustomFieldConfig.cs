/*
 * Describes custom contact fields and the optional rule that limits their values.
 * CustomFieldConfig reads its name, label and "constraint" object from JSON and passes the
 * constraint to ConstraintFactory. The factory returns a ListConstraint for type "list" and the
 * shared NoneConstraint for anything else. On output the constraint is written back only when it
 * limits values, and equality treats a null constraint as Constraint.Empty.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Peltabex.Data
{
    /// <summary>
    /// Mutable carrier for the config fields, filled by CustomFieldConfig.LoadToBuilder and read by
    /// its builder constructor.
    /// </summary>
    public class CustomFieldConfigBuilder : BaseBuilder
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public Constraint Constraint { get; set; }
    }

    public static class ConstraintFactory
    {
        public static Constraint BuildConstraint(JObject data)
        {
            // A null object, a missing "type" key or any type other than "list" falls through to
            // Constraint.Empty.
            var constraintType = "";
            JToken token;
            if (data != null && data.TryGetValue("type", out token))
            {
                constraintType = token.Value<string>();
            }

            switch (constraintType)
            {
                case ListConstraint.TypeString:
                    return new ListConstraint(data);
            }

            return Constraint.Empty;
        }
    }

    public abstract class Constraint
    {
        /// <summary>
        /// One shared NoneConstraint instance serves as the no-rule value.
        /// </summary>
        public static readonly Constraint Empty = new NoneConstraint();
        public abstract ConstraintType Type { get; }

        /// <summary>
        /// Writes nothing by default; ListConstraint overrides this to add its keys.
        /// </summary>
        public virtual void LoadToData(JObject data)
        {}

        public override bool Equals(object obj)
        {
            var constraint = obj as Constraint;
            if (constraint == null)
            {
                return false;
            }

            return Equals(constraint);
        }

        /// <summary>
        /// Constraints of different subclasses count as equal here whenever their Type values
        /// match.
        /// </summary>
        public bool Equals(Constraint other)
        {
            return Type == other.Type;
        }

        public override int GetHashCode()
        {
            // Built from Type alone, as Equals compares Type alone.
            var hash = 17;

            hash = hash * 31 + Type.GetHashCode();

            return hash;
        }
    }

    public class NoneConstraint : Constraint
    {
        public override ConstraintType Type
        {
            get
            {
                return ConstraintType.None;
            }
        }
    }

    public struct ListConstraintValue
    {
        /// <summary>
        /// Both strings are empty, not null.
        /// </summary>
        public static readonly ListConstraintValue Empty = new ListConstraintValue("", "");
        public string Label { get; private set;}
        public string Value { get; private set;}

        public ListConstraintValue(string label, string val)
        {
            Label = label;
            Value = val;
        }

        public void LoadToData(JObject data)
        {
            data["label"] = Label;
            data["value"] = Value;
        }

        /// <summary>
        /// Converting a value to text yields its label only, not the stored value.
        /// </summary>
        public override string ToString()
        {
            return Label;
        }
    }
    
    public class ListConstraint : Constraint
    {
        public const string TypeString = "list";

        public override ConstraintType Type { get; } = ConstraintType.List;
        public List<ListConstraintValue> Values { get; private set; }
        
        /// <summary>
        /// Entries lacking a label or a value are dropped; for example, [{label:"High", value:"h"},
        /// {label:"", value:"l"}] loads one entry. A missing or non-array "value" gives an empty
        /// list.
        /// </summary>
        public ListConstraint(JObject data) 
        {
            Values = new List<ListConstraintValue>();
            var dataValues = (data.GetValue("value") as JArray);
            if (dataValues != null)
            {
                foreach (var item in dataValues)
                {
                    var label = item.Value<string> ("label");
                    var value = item.Value<string> ("value");

                    if (!string.IsNullOrEmpty(label) && !string.IsNullOrEmpty(value))
                        Values.Add(new ListConstraintValue(label, value));
                }
            }
        }

        public override void LoadToData(JObject data)
        {
            // Writes the same "type" and "value" layout that the constructor reads, so saved
            // entries load back unchanged.
            data["type"] = TypeString;
            var values = new JArray();
            foreach (var item in Values)
            {
                var itemData = new JObject();
                item.LoadToData(itemData);
                values.Add(itemData);
            }
            data["value"] = values;
        }

        public override bool Equals(object obj)
        {
            var constraint = obj as ListConstraint;
            if (constraint == null)
            {
                return false;
            }

            return Equals(constraint);
        }

        /// <summary>
        /// ListConstraintValue has no Equals override, so each pair is compared field by field
        /// through the struct's default equality on Label and Value.
        /// </summary>
        public bool Equals(ListConstraint other)
        {
            if (!base.Equals(other))
            {
                return false;
            }

            // Entries are compared in order, so two separately loaded pick-lists with the same
            // entries are equal.
            return System.Linq.Enumerable.SequenceEqual(Values, other.Values);
        }

        public override int GetHashCode()
        {
            var hash = base.GetHashCode();

            // Only the entry count joins the hash, which is enough because equal lists always have
            // the same count.
            hash = hash * 31 + Values.Count;

            return hash;
        }
    }

    public class CustomFieldConfig : Entity<CustomFieldConfigBuilder>, IEquatable<CustomFieldConfig>
    {
        public string Name { get; private set; }
        public string Label { get; private set; }
        public Constraint Constraint { get; private set; }
        /// <summary>
        /// False both for a null constraint and for the none constraint.
        /// </summary>
        public bool Constrained { get { return (Constraint != null) && (Constraint.Type != ConstraintType.None); } }

        public CustomFieldConfig(CustomFieldConfigBuilder builder) {
            LoadFromBuilder(builder);
        }

        #region Conversion
        protected override void LoadFromBuilder(CustomFieldConfigBuilder builder)
        {
            base.LoadFromBuilder(builder);

            Name = builder.Name;
            Label = builder.Label;
            Constraint = builder.Constraint;
        }

        protected override void LoadToBuilder(CustomFieldConfigBuilder builder)
        {
            base.LoadToBuilder(builder);

            builder.Name = Name;
            builder.Label = Label;
            builder.Constraint = Constraint;
        }

        public CustomFieldConfig(JObject data)
        {
            LoadFromData(data);
        }

        #region API
        protected override void LoadFromData(JObject data)
        {
            base.LoadFromData(data);

            JToken token;
            // Every key is optional, and an absent one leaves its property as it was; a present
            // constraint must be a JSON object to reach the factory.
            if (data.TryGetValue("name", out token))
            {
                Name = token.Value<string>();
            }

            if (data.TryGetValue("label", out token))
            {
                Label = token.Value<string>();
            }

            if (data.TryGetValue("constraint", out token))
            {
                Constraint = ConstraintFactory.BuildConstraint(token.Value<JObject>());
            }
        }

        protected override void LoadToData(JObject data)
        {
            base.LoadToData(data);

            data["object"] = "contact_custom_field";
            data["name"] = Name;
            data["label"] = Label;
            // Unconstrained configs omit the "constraint" key, and reading that back leaves
            // Constraint null, which equality treats the same as Constraint.Empty.
            if (Constrained)
            {
                var json = new JObject();
                Constraint.LoadToData(json);
                data["constraint"] = json;
            }
        }

        protected override void DebugAnnotations(List<string> annotations)
        {
            base.DebugAnnotations(annotations);
            annotations.Add("Name=" + Name);
            annotations.Add("Label=" + Label);
            annotations.Add("Constraint=" + Constraint);
        }
        #endregion
        #endregion

        #region Equality

        public bool Equals(CustomFieldConfig other)
        {
            if (other == null)
                return false;

            // Null constraints are swapped for Constraint.Empty on both sides, so a missing
            // constraint equals the none constraint.
            return base.Equals(other) &&
                string.Equals(Name, other.Name) &&
                string.Equals(Label, other.Label) &&
                (Constraint ?? Constraint.Empty).Equals(other.Constraint ?? Constraint.Empty);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            
            var other = obj as CustomFieldConfig;
            if (obj == null)
                return false;

            return Equals(other);
        }
        
        public override int GetHashCode()
        {
            // The name and label hashes are each multiplied by 31 before adding; nulls hash as the
            // empty string and a null constraint as Constraint.Empty, matching Equals.
            var hash = base.GetHashCode() * 31;

            hash += (Name ?? string.Empty).GetHashCode() * 31;
            hash += (Label ?? string.Empty).GetHashCode() * 31;
            hash += (Constraint ?? Constraint.Empty).GetHashCode();

            return hash;
        }
        #endregion
    }

    public class CustomFieldConfigList : EntityList<CustomFieldConfig>
    {
        public CustomFieldConfigList() { }
        public CustomFieldConfigList(JObject data)
        {
            LoadData(data);
        }
    }
}
