/*
 * Reads user comments from the api/UserComment endpoint through the shared BaseDataService
 * plumbing. The constructor fills MockItems only when the base's UseMockData is set, with four
 * fixed comments dated relative to the moment of construction. GetItemsLiveAsync scopes the
 * request by a transaction type and a transaction ID, and logs any exception before rethrowing it.
 */
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cyvolin.Services
{
    public class UserCommentService : BaseDataService<UserComment>, IUserCommentService
    {
        public UserCommentService(IRequestProvider requestProvider) : base(requestProvider, "api/UserComment", false, false)
        {
            if (UseMockData)
            {
                // Dates come from DateTimeOffset.Now when the service is built, so the items are
                // one month, five days, two hours and fifty seconds older than construction time,
                // and their texts range from short to long.
                MockItems = new List<UserComment>
                {
                    new UserComment()
                    {
                        Author_ProfilePictureURL = "https://storage.example/pictures/generic-profile-picture.png",
                        CreatedDate = DateTimeOffset.Now.AddMonths(-1),
                        Author = "Alex",
                        Text = "Lorem ipsum dolor sit amet."
                    },
                    new UserComment()
                    {
                        Author_ProfilePictureURL = "https://storage.example/pictures/generic-profile-picture.png",
                        CreatedDate = DateTimeOffset.Now.AddDays(-5),
                        Author = "Jordan",
                        Text = "Lorem ipsum dolor sit amet, consectetur adipiscing elit."
                    },
                    new UserComment()
                    {
                        Author_ProfilePictureURL = "https://storage.example/pictures/generic-profile-picture.png",
                        CreatedDate = DateTimeOffset.Now.AddHours(-2),
                        Author = "Taylor",
                        Text = "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua. Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat. Duis aute irure dolor in reprehenderit in voluptate velit esse cillum dolore eu fugiat nulla pariatur. Excepteur sint occaecat cupidatat non proident, sunt in culpa qui officia deserunt mollit anim id est laborum."
                    },
                    new UserComment()
                    {
                        Author_ProfilePictureURL = "https://storage.example/pictures/generic-profile-picture.png",
                        CreatedDate = DateTimeOffset.Now.AddSeconds(-50),
                        Author = "Morgan",
                        Text = "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua."
                    }
                };
            }
        }

        // #1 Get
        public async Task<List<UserComment>> GetItemsLiveAsync(int systemTransactionTypeID, int transactionID)
        {
            try
            {
                // Sends both values as ordered string parameters, type first and then ID; for type
                // 3 and transaction 42 the array is {"3", "42"}. The order must match what the
                // endpoint expects. The address is the connection string plus ApiUrlBase, with no
                // extra action segment.
                return await base.GetItemsLiveAsync_WithParams(UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase),
                                                               new string[] { systemTransactionTypeID.ToString(), transactionID.ToString() });
            }
            catch (Exception ex)
            {
                // Logged here and then rethrown, so callers still see the failure.
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
