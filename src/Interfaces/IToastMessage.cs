/*
 * A platform contract that shows a toast message for either a long or a short duration.
 */
namespace fenrarel.Interfaces
{
    public interface IToastMessage
    {
        void LongAlert(string message);
        void ShortAlert(string message);
    }
}
