using Peltabex.Data;

namespace Peltabex.UI.Recordings
{
    /// <summary>
    /// What RecordingBodyTemplate renders: an email's subject line and the recording's HTML body.
    /// </summary>
    public class RecordingBodyModel
    {
        public RecordingBodyModel(IRecording recording)
        {
            Recording = recording;
        }

        public IRecording Recording { get; private set; }

        public string Subject => (Recording as Email)?.SubjectLine;

        public string Body => Recording.Body;
    }
}
