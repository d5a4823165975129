/*
 * A contract that posts a notification with a title and a message.
 */
namespace fenrarel.Interfaces
{
    public interface INotification
    {
        void CreateNotification(string title, string message);
    }
}
