/*
 * A user's reaction to a content item, keyed by transaction type, transaction ID and reaction
 * type. The two enum properties are read-only casts of the stored IDs, kept out of both the SQLite
 * table and JSON.
 */
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Extensions;
using JalteTo.Mobile.Core.Models.Base;
using Newtonsoft.Json;
using SQLite;

namespace Cyvolin.Models
{
    public class UserReaction : BaseModelTable
    {
        public int SystemTransactionTypeID { get; set; }
        [Ignore]
        [JsonIgnore]
        public Enumerations.SystemTransactionType SystemTransactionType
        {
            get { return (Enumerations.SystemTransactionType)SystemTransactionTypeID; }
        }
        public int TransactionID { get; set; }
        public int SystemUserReactionTypeID { get; set; }
        [Ignore]
        [JsonIgnore]
        public Enumerations.SystemUserReactionType SystemUserReactionType
        {
            get { return (Enumerations.SystemUserReactionType)SystemUserReactionTypeID; }
        }

        /// <summary>
        /// The signed-in user's ID is read from settings when the object is built and passed to the
        /// base class.
        /// </summary>
        public UserReaction() : base(App.SettingsService.UserID)
        {

        }
    }
}
