using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Peltabex.Data
{
	public class Note : Recording<NoteBuilder>
	{
		/// <summary>
		/// Returns the type of recording
		/// </summary>
		public override RecordingType Type
		{
			get { return RecordingType.Note; }
		}

		/// <summary>
		/// Returns the type as a user-friendly string
		/// </summary>
		public override string FriendlyTypeName
		{
			get { return "Note"; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Peltabex.Data.Note"/> class.
		/// </summary>
		/// <param name="builder">Builder.</param>
		public Note(NoteBuilder builder)
		{
			this.LoadFromBuilder(builder);
		}

		public Note(JObject data)
		{
			this.LoadFromData(data);
		}

		protected override void LoadToData(JObject data)
		{
			base.LoadToData(data);
			// Set after base so the type tag is always "note" regardless of what the base wrote.
			data["object"] = "note";
		}

		/// <summary>
		/// Returns a general key describing the recording type and ID
		/// </summary>
		/// <value>The key.</value>
		public override string Key { get { return "Note:" + this.ID; } }

		/// <summary>
		/// Returns the list of subjects linked to the recording
		/// </summary>
		/// <value>The subjects.</value>
		public override List<ISubject> Subjects
		{
			get
			{
				var subjs = new List<ISubject>();
				if (this.Contact != null)
				{
					subjs.Add(this.Contact);
				}
				if (this.Collection != null)
				{
					subjs.Add(this.Collection);
				}

				return subjs;
			}
		}
	}
}
