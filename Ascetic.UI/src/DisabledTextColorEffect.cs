/*
 * Attaches the platform effect registered under the id Ascetic.DisabledTextColorEffect.
 */
using Xamarin.Forms;

namespace Ascetic.UI
{
    public class DisabledTextColorEffect : RoutingEffect
    {
        public DisabledTextColorEffect() : base("Ascetic.DisabledTextColorEffect")
        {
        }
    }
}
