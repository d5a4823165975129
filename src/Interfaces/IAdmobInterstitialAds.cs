/*
 * A platform service contract that shows an interstitial ad for the given unit ID.
 */
using System.Threading.Tasks;

namespace fenrarel.Interfaces
{
    public interface IAdmobInterstitialAds
    {
        Task Display(string adId);
    }
}
