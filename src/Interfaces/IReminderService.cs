/*
 * A contract that schedules a reminder with a title and message for a given time.
 */
using System;
namespace fenrarel.Interfaces
{
    public interface IReminderService
    {
        void Remind(DateTime dateTime, string title, string message);
    }
}
