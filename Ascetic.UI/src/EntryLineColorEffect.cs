/*
 * Attaches the platform effect registered under the id Ascetic.EntryLineColorEffect.
 */
using Xamarin.Forms;

namespace Ascetic.UI
{
    public class EntryLineColorEffect : RoutingEffect
    {
        public EntryLineColorEffect() : base("Ascetic.EntryLineColorEffect")
        {
        }
    }
}
