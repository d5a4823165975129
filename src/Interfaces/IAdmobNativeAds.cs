/*
 * A platform service contract that shows a native ad for the given unit ID.
 */
using System.Threading.Tasks;

namespace fenrarel.Interfaces
{
    public interface IAdmobNativeAds
    {
        Task Display(string adId);
    }
}
