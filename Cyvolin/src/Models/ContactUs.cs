/*
 * Holds a contact message tied to the current user. The constructor stamps UserID from the app
 * settings, and Title, Content and ItemDescription raise change notifications so bound inputs stay
 * in sync.
 */
using System;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Models.Base;

namespace Cyvolin.Models
{
    public class ContactUs : BaseModel
    {

        private string _title;
        private string _content;
        private string _itemDescription;

        public int UserID { get; set; }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }
        public string Content
        {
            get { return _content; }
            set
            {
                _content = value;
                OnPropertyChanged(nameof(Content));

            }
        }

        /// <summary>
        /// Both are nullable, and nothing here requires either one to be set or forbids both.
        /// </summary>
        public int? ProductID { get; set; }
        public int? GiftItemID { get; set; }

        public string ItemDescription
        {
            get { return _itemDescription; }
            set
            {
                _itemDescription = value;
                OnPropertyChanged(nameof(ItemDescription));
            }
        }
        public ContactUs()
        {

            try
            {
                // UserID is read once at construction, so a later change to the settings user does
                // not reach an existing instance.
                UserID = App.SettingsService.UserID;
            }
            catch (Exception ex)
            {
                // A failure is logged and then rethrown, so construction itself fails.
                ExceptionHandler.LogException(ex);
                throw ex;
            }

        }

    }
}
