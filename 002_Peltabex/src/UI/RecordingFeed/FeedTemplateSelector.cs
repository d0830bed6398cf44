/*
 * Chooses the feed cell template for each item. A recording with comments gets the comment cell,
 * and any other recording gets the plain cell.
 */
using System;
using Peltabex.Data;
using Peltabex.UI.Recordings;
using Xamarin.Forms;

namespace Peltabex.UI.RecordingFeed
{
    public class FeedTemplateSelector : DataTemplateSelector
    {
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            switch (item)
            {
                case IRecording recording:
                    return recording.HasComments ? RecordingWithCommentCell.Template : RecordingCell.Template;

                default:
                    // Items that are not IRecording have no template and throw
                    // NotSupportedException.
                    throw new NotSupportedException();
            }
        }
    }
}
