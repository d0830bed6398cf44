/*
 * Event argument types for HyperlinkLabel's link selection, carrying the selected object or URI,
 * each set only by its constructor.
 */
using System;

namespace Peltabex.UI
{
    public class LinkedObjectSelectedEventArgs : EventArgs
    {
        public object LinkedObject { get; private set; }

        public LinkedObjectSelectedEventArgs (object obj)
        {
            LinkedObject = obj;
        }
    }

    public class LinkedUriSelectedEventArgs : EventArgs
    {
        public Uri Uri { get; private set; }

        public LinkedUriSelectedEventArgs (Uri uri)
        {
            Uri = uri;
        }
    }
}
