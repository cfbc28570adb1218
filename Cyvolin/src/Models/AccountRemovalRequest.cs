/*
 * Carries a request to remove the user's account: the user, an optional reason ID, free text and
 * the creator. The constructor fills both UserID and CreatedBy from App.SettingsService.UserID,
 * logging and rethrowing any failure.
 */
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Models.Base;
using System;

namespace Cyvolin.Models
{
    public class AccountRemovalRequest : BaseModel
    {
        public int UserID { get; set; }
        public int? ReasonID { get; set; }
        public string Content { get; set; }
        public int CreatedBy { get; set; }

        public AccountRemovalRequest()
        {
            try
            {
                UserID = App.SettingsService.UserID;
                CreatedBy = App.SettingsService.UserID;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
