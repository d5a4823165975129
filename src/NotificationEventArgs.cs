/*
 * Event arguments carrying a notification's title and message text, both null until set.
 */
using Newtonsoft.Json;
using System;
using Xamarin.Forms;

namespace fenrarel
{
    public class NotificationEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string Message { get; set; }
    }
}
