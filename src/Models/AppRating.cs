/*
 * Holds the rate-prompt counters that Helper saves to rateme.json and reads back on each launch.
 */
using System;

namespace fenrarel.Models
{
    public class AppRating
    {
        public int TotalOpen { get; set; }
        public int CurrentOpenCount { get; set; }
        public DateTime LastRatingDate { get; set; }
        public bool LastAttemptPassed { get; set; }
        public int NoOfTimesReviewed { get; set; }
        public int ReminderInterval { get; set; }

        /// <summary>
        /// Starts at 1, matching the value Helper resets it to.
        /// </summary>
        public int TempOpenCount { get; set; } = 1;
    }
}
