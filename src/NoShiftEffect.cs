/*
 * A routing effect that resolves to the platform effect registered under the id
 * fenrarel.NoShiftEffect.
 */
using Xamarin.Forms;

namespace fenrarel
{
    public class NoShiftEffect : RoutingEffect
    {
        public NoShiftEffect() : base("fenrarel.NoShiftEffect")
        {
        }
    }
}
