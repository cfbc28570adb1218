/*
 * Integer-backed enums that give meaning to the numeric IDs carried by the models. The models
 * store plain ints and cast them to these enums when read, so each member's number is part of the
 * data format and must not be renumbered.
 */
namespace Cyvolin
{
    public static class Enumerations
    {
        /// <summary>
        /// Shares the numbers 1 and 2 with BeautyTip and Recipe in SystemTransactionType.
        /// </summary>
        public enum CategoryType
        {
            BeautyTip = 1,
            Recipe = 2
        }
        /// <summary>
        /// UserComment and UserReaction cast their SystemTransactionTypeID to this enum. An ID that
        /// was never set reads as None (0).
        /// </summary>
        public enum SystemTransactionType
        {
            None = 0,
            BeautyTip = 1,
            Recipe = 2,
            Event = 3,
            Product = 4,
            GiftItem = 5,
            Promo = 6
        }
        public enum BeautyTip_GetRange_Type
        {
            New = 1,
            Popular = 2,
            RecentlyViewed = 3,
            Favorites = 4
        }
        public enum Recipe_GetRange_Type
        {
            New = 1,
            Popular = 2,
            RecentlyViewed = 3,
            Favorites = 4
        }
        public enum SystemUserReactionType
        {
            Like = 1
        }
        public enum SystemReasonType
        {
            AccountRemovalRequest = 1
        }
        /// <summary>
        /// User filters its UserProducProfileMapping list by these numbers to build
        /// DisplayPreferences and DisplayAllergens.
        /// </summary>
        public enum SystemProductProfileType
        {
            Preference = 1,
            Allergen = 2
        }
        public enum SystemMediaType
        {
            None = 0,
            Image = 1,
            Video = 2,
            URL = 3,
            Facebook_URL = 4,
            YouTube_URL = 5,
            Instagram_URL = 6
        }
        public enum SystemLoginType
        {
            Email = 1,
            Mobile = 2,
            Facebook = 3,
            Google = 4,
            Apple = 5
        }
        /// <summary>
        /// User.DisplayGender casts SystemGenderID to this enum. Any other number, including the
        /// default 0, is shown as N/A.
        /// </summary>
        public enum SystemGender
        {
            Male = 1,
            Female = 2,
            Other = 3
        }
    }
}
