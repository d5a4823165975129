/*
 * Manages notifications: setup, scheduling (which returns an int ID), and receiving, which
 * subscribers observe through the NotificationReceived event.
 */
using System;
namespace fenrarel.Interfaces
{
    public interface INotificationManager
    {
        event EventHandler NotificationReceived;

        void Initialize();

        int ScheduleNotification(string title, string message);

        void ReceiveNotification(string title, string message);
    }
}
