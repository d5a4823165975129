/*
 * The JSON shape of the saved notification topic subscriptions that Helper reads and rewrites.
 */
using System.Collections.Generic;

namespace fenrarel.Models
{
    public class GoogleFirebaseSubscription
    {
        /// <summary>
        /// This is null when the stored JSON lacks the list, and Helper checks for that case.
        /// </summary>
        public List<GoogleFirebaseSubscriptionTopic> Topic { get; set; }
    }

    public class GoogleFirebaseSubscriptionTopic
    {
        public string ID { get; set; }
        public string Name { get; set; }
    }
}
