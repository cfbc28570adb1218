/*
 * Routing effect resolved at runtime to the platform effect named
 * eShopOnContainers.EntryLineColorEffect.
 */
using Xamarin.Forms;

namespace JalteTo.Mobile.Core.Effects
{
    public class EntryLineColorEffect : RoutingEffect
    {
        public EntryLineColorEffect() : base($"eShopOnContainers.{nameof(EntryLineColorEffect)}")
        {
        }
    }
}
