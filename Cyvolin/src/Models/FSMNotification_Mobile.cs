/*
 * Represents a notification shown on the device. IsRead and DateRead raise change notifications so
 * a list can update when an item is marked read. The transaction type ID drives both HasAction and
 * the translated label of the action button.
 */
using System;
using System.Collections.Generic;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Models.Base;
using static Cyvolin.Enumerations;
using Xamarin.Forms;

namespace Cyvolin.Models
{
    public class FSMNotification_Mobile : BaseModel
    {
        public int FSMNotificationID { get; set; }
        public string Subject { get; set; }
        public string Content { get; set; }
        public int SenderUserID { get; set; }
        public string Sender_FullName { get; set; }
        public DateTimeOffset NotificationDateTime { get; set; }
        public int FSMNotificationDetailID { get; set; }
        public Guid? FSMNotificationDetailGUID { get; set; }

        private bool _isRead;
        public bool IsRead
        {
            get { return _isRead; }
            set
            {
                _isRead = value;
                OnPropertyChanged(nameof(IsRead));
            }
        }

        private DateTimeOffset? _dateRead;
        public DateTimeOffset? DateRead
        {
            get { return _dateRead; }
            set
            {
                _dateRead = value;
                OnPropertyChanged(nameof(DateRead));
            }
        }
        /// <summary>
        /// Together these name what the notification points to. ItemID is not read anywhere in this
        /// class.
        /// </summary>
        public int? SystemTransactionTypeID { get; set; }
        public int? ItemID { get; set; }

        public bool HasAction
        {
            get
            {
                // A null, zero or negative ID counts as no action.
                return SystemTransactionTypeID.GetValueOrDefault(0) > 0;
            }
        }

        public string ActionButtonText
        {
            get
            {
                // Starts empty and stays empty for a null ID or a type outside the six cases
                // below, so a positive unlisted ID gives HasAction true with no button text.
                var result = "";
                if (SystemTransactionTypeID != null)
                {
                    // Each listed type maps to its own translation key, and the label is whatever
                    // Translator returns for that key.
                    switch ((SystemTransactionType)SystemTransactionTypeID.Value)
                    {
                        case SystemTransactionType.BeautyTip:
                            result = Translator.Translate("ACTION_ViewBeautyTip");
                            break;
                        case SystemTransactionType.Recipe:
                            result = Translator.Translate("ACTION_ViewRecipes");
                            break;
                        case SystemTransactionType.Event:
                            result = Translator.Translate("ACTION_ViewEvent");
                            break;
                        case SystemTransactionType.Product:
                            result = Translator.Translate("ACTION_ViewFeaturedProducts");
                            break;
                        case SystemTransactionType.GiftItem:
                            result = Translator.Translate("ACTION_ViewGifts");
                            break;
                        case SystemTransactionType.Promo:
                            result = Translator.Translate("ACTION_ViewPromo");
                            break;
                    }

                }

                return result;
            }
        }
    }
}
