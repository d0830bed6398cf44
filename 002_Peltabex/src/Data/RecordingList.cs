/*
 * Keeps a list of recordings loaded from JSON, turning each object into an IRecording through
 * Factory.RecordingFromData, the same path Task uses for its recording.
 */
using Newtonsoft.Json.Linq;

using Peltabex.Lib;
using PhoneNumbers;
using Splat;

namespace Peltabex.Data
{
    /// <summary>
    /// List of recordings.
    /// </summary>
    public class RecordingList : EntityList<IRecording>
    {
        protected override IRecording BuildEntity(JObject data)
        {
            return Factory.RecordingFromData(data);
        }

        public RecordingList() : base() { }

        public RecordingList(JObject data) : base()
        {
            LoadData(data);
        }
    }
}
