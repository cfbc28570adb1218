/*
 * Constant string names for analytics events, one for each kind of content: recipes, beauty tips,
 * promos, events, featured products and gift items.
 */
namespace Cyvolin
{
    public static class AnalyticsEventNames
    {
        public const string Recipe = "Recipe";
        public const string BeautyTip = "BeautyTip";
        public const string Promo = "Promo";
        public const string Event = "Event";
        public const string FeaturedProduct = "FeaturedProduct";
        public const string GiftItem = "GiftItem";
    }
}
