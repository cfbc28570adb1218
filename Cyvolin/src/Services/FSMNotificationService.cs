/*
 * Works with the signed-in user's notifications under the api/FSMNotification/Mobile route: a
 * paged inbox, a single detail, marking one or all as read, and counting unread ones. Each call
 * builds its address from the current ApiConnectionString plus an action name and posts through
 * the inherited request provider. The inbox, detail and read-marking calls put the UserID held by
 * the settings service into the body, so they act for whoever is signed in at call time. Every
 * failure is logged and rethrown.
 */
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Cyvolin.Services
{
    public class FSMNotificationService : BaseDataService<FSMNotification_Mobile>, IFSMNotificationService
    {
        public FSMNotificationService(IRequestProvider requestProvider) : base(requestProvider, "api/FSMNotification/Mobile")
        {

        }


        /// <summary>
        /// Skip and take go straight into the body, and take is 0 unless the caller passes a value.
        /// </summary>
        public async Task<List<FSMNotification_Mobile>> GetInboxLiveAsync(int skip, int take = 0)
        {
            try
            {
                FSMNotification_Mobile_Parameter param = new FSMNotification_Mobile_Parameter()
                {
                    Skip = skip,
                    UserID = App.SettingsService.UserID,
                    Take = take
                };
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "Inbox");


                var result = await _requestProvider.PostAsync<List<FSMNotification_Mobile>, FSMNotification_Mobile_Parameter>(uri, param);
                
                return result;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns true only when the server answers with an object whose FSMNotificationDetailID
        /// matches the one sent. A null reply or a different ID gives false, while an exception
        /// propagates instead of yielding false.
        /// </summary>
        public async Task<bool> UpdateReadLiveAsync(int fsmNotificationDetailID)
        {
            try
            {
                // ReadAt is stamped with the device's local clock and offset at the moment of the
                // call.
                FSMNotification_Mobile_Parameter param = new FSMNotification_Mobile_Parameter()
                {
                    UserID = App.SettingsService.UserID,
                    ReadAt = DateTimeOffset.Now,
                    FSMNotificationDetailID = fsmNotificationDetailID
                };

                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "UpdateRead");


                var result = await _requestProvider.PostAsync<FSMNotification_Mobile_Parameter>(uri, param);

                if (result != null && result.FSMNotificationDetailID == fsmNotificationDetailID)
                    return true;
                return false;

            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
        /// <summary>
        /// Overrides the base single-item fetch: it posts the notification ID together with the
        /// current UserID to the Detail action.
        /// </summary>
        public override async Task<FSMNotification_Mobile> GetItemLiveAsync(int fsmNotificationID)
        {

            try
            {
                FSMNotification_Mobile_Parameter param = new FSMNotification_Mobile_Parameter()
                {
                    FSMNotificationID = fsmNotificationID,
                    UserID = App.SettingsService.UserID
                };



                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "Detail");

                var result = await _requestProvider.PostAsync<FSMNotification_Mobile, FSMNotification_Mobile_Parameter>(uri, param);

                return result;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Posts to UnreadCount with no body, so no UserID is sent by this call, and the returned
        /// integer is passed back unchanged.
        /// </summary>
        public async Task<int> GetUnreadCount()
        {
            try
            {
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "UnreadCount");


                var result = await _requestProvider.PostAsync<int>(uri);

                return result;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }

        }

        /// <summary>
        /// Posts to MarkAllAsRead with no body and returns the server's integer reply unchanged.
        /// </summary>
        public async Task<int> MarkAllAsRead()
        {
            try
            {
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "MarkAllAsRead");


                var result = await _requestProvider.PostAsync<int>(uri);

                return result;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }


    }
}
