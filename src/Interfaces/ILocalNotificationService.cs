/*
 * Schedules a local notification at a set time, or cancels one by its ID.
 */
using System;
namespace fenrarel.Interfaces
{
    public interface ILocalNotificationService
    {
        void LocalNotification(string title, string body, int id, DateTime notifyTime);
        void Cancel(int id);
    }
}
