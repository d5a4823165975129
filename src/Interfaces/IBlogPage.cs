/*
 * A page contract that asynchronously fetches promotional content of type T.
 */
using System.Threading.Tasks;

namespace fenrarel.Interfaces
{
    public interface IBlogPage<T>
    {
        Task<T> CheckPromotionalUpdates();
    }
}
