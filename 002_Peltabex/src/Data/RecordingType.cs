using System;

namespace Peltabex.Data
{
	/// <summary>
	/// Type of recording.
	/// </summary>
	public enum RecordingType
	{
		/// <summary>
		/// Zero value, so an unset or unparsed type lands here.
		/// </summary>
		Recording, // default value - may mean unknown
		Email,
		Note
	}
}
