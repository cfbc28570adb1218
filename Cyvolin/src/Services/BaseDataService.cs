/*
 * Generic data access shared by the app's services: each T is read from a REST route under
 * ApiUrlBase, cached in the app's SQLite table for T, and pending local items can be pushed back.
 * Reads go local, live, or refresh-then-local, where GetItemsAsync uses DownloadItemsAsync to
 * replace the local table with server data. Writes post to the server and, when IsLocalData is
 * set, pass the sent and returned items to UpdateLocalItemsAfterSync. UploadAllPendingAsync
 * gathers items from GetItemsNotSyncedAsync and posts them to the Range route. UseMockData makes
 * the live calls return MockItems instead of calling the server, and nearly every method logs a
 * failure and rethrows it.
 */
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Cyvolin.Services
{
    public partial class BaseDataService<T> where T : new()
    {
        /// <summary>
        /// Public so that derived services can build their own routes and post directly, as the
        /// notification installation service does.
        /// </summary>
        public readonly IRequestProvider _requestProvider;
        /// <summary>
        /// Route segment appended to App.SettingsService.ApiConnectionString for the default live
        /// calls.
        /// </summary>
        public readonly string ApiUrlBase;
        /// <summary>
        /// When true, successful live writes are followed by reconciling the local table with the
        /// server's returned items.
        /// </summary>
        public readonly bool IsLocalData;
        /// <summary>
        /// List handed back by the mock paths; it stays null unless a derived class assigns it.
        /// </summary>
        public List<T> MockItems;
        /// <summary>
        /// The true initializer is always overwritten by the constructor, whose useMockData
        /// argument defaults to false.
        /// </summary>
        public bool UseMockData = true;

        public BaseDataService(IRequestProvider requestProvider, string apiUrlBase, bool isLocalData = false, bool useMockData = false)
        {
            _requestProvider = requestProvider;
            ApiUrlBase = apiUrlBase;
            IsLocalData = isLocalData;
            UseMockData = useMockData;
        }

        //Check WHERE documentation here: https://docs.microsoft.com/en-us/dotnet/api/system.linq.expressions.expression-1?redirectedfrom=MSDN&view=netcore-3.1 
        public virtual async Task<List<T>> GetItemsAsync(bool forceRefresh = false, Expression<Func<T, bool>> whereClauses = null)
        {
            try
            {
                // A refresh happens only when it is requested and a connection exists; offline,
                // the call quietly returns whatever is already stored locally.
                if (forceRefresh && Functions.IsInternetAvailable(false))
                {
                    await DownloadItemsAsync(true);
                }

                // The filter is applied only to the local table after any refresh, so it never
                // narrows what is downloaded.
                return await GetItemsLocalAsync(whereClauses);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        //Check WHERE documentation here: https://docs.microsoft.com/en-us/dotnet/api/system.linq.expressions.expression-1?redirectedfrom=MSDN&view=netcore-3.1 
        public virtual async Task<List<T>> GetItemsLocalAsync(Expression<Func<T, bool>> whereClauses = null)
        {
            try
            {
                // sqlite-net translates the Where expression into SQL, so only expressions it can
                // translate are usable as filters.
                var table = App.LocalDatabase.ConnectionAsync.Table<T>();
                if (whereClauses != null)
                    table = table.Where(whereClauses);


                return await table.ToListAsync();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        //Check WHERE documentation here: https://docs.microsoft.com/en-us/dotnet/api/system.linq.expressions.expression-1?redirectedfrom=MSDN&view=netcore-3.1 
        public virtual List<T> GetItemsLocal(Expression<Func<T, bool>> whereClauses = null)
        {
            try
            {
                // Same query as GetItemsLocalAsync, but on the synchronous connection, so it
                // blocks the calling thread until the rows are read.
                var table = App.LocalDatabase.Connection.Table<T>();
                if (whereClauses != null)
                    table = table.Where(whereClauses);

                return table.ToList();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public virtual async Task<List<T>> GetItemsLiveAsync()
        {
            try
            {
                // Mock mode waits one second to imitate network latency and then returns MockItems
                // unchanged.
                if (UseMockData)
                {
                    await Task.Delay(1000);
                    return MockItems;
                }

                // For example, an ApiUrlBase of api/AccountRemovalRequest gives a GET on the
                // connection string combined with that route.
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase ?? "");

                var result = await _requestProvider.GetAsync<List<T>>(uri, true);
                return result;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public virtual async Task<List<T>> GetItemsLiveAsync_WithParams(string uri, params string[] parameters)
        {
            try
            {
                // Convenience overload that always requires the auth token.
                return await GetItemsLiveAsync_WithParams(uri, true, parameters);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public virtual async Task<List<T>> GetItemsLiveAsync_WithParams(string uri, bool isTokenRequired, params string[] parameters)
        {
            try
            {
                if (UseMockData)
                {
                    await Task.Delay(1000);
                    return MockItems;
                }

                // Each parameter becomes a path segment and an empty one becomes the literal null;
                // for example, a uri of x with parameters 5 and an empty string yields x/5/null.
                // The caller's uri must already include the connection string, and each parameter
                // must be non-null because its Length is read.
                foreach (string param in parameters)
                {
                    if (param.Length > 0)
                        uri = JalteTo.Mobile.Core.Helpers.UriHelper.CombineUri(uri, param);
                    else
                        uri = JalteTo.Mobile.Core.Helpers.UriHelper.CombineUri(uri, "null");
                }

                var result = await _requestProvider.GetAsync<List<T>>(uri, isTokenRequired);
                return result;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// A null download leaves the local table untouched, while an empty list with clearExisting
        /// set empties the table.
        /// </summary>
        public virtual async Task<List<T>> DownloadItemsAsync(bool clearExisting = true)
        {
            try
            {
                // Download items
                var liveData = await GetItemsLiveAsync();

                // Store items locally if not null
                if (liveData != null)
                    await InsertRangeLocalAsync(liveData, clearExisting);


                // Return the latest data
                return liveData;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public virtual T GetItemLocal(Guid guid)
        {
            try
            {
                // Looks the row up by primary key; sqlite-net returns null when no row matches.
                return App.LocalDatabase.Connection.Find<T>(guid);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public virtual async Task<T> GetItemLiveAsync(int id)
        {
            try
            {
                // Unlike the other mock paths this one skips the delay and returns the first mock
                // item.
                if (UseMockData) return MockItems.FirstOrDefault();

                // The id becomes the last path segment; for example, id 42 gives the connection
                // string, ApiUrlBase and then 42.
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase ?? "", $"{id}");

                var result = await _requestProvider.GetAsync<T>(uri, true);

                return result;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public virtual async Task<T> GetItemLiveAsync_WithParams(string uri, params string[] parameters)
        {
            try
            {
                if (UseMockData)
                {
                    await Task.Delay(1000);
                    return MockItems.FirstOrDefault();
                }

                // Builds path segments by the same rule as GetItemsLiveAsync_WithParams, with
                // empty parameters written as null.
                foreach (string param in parameters)
                {
                    if (param.Length > 0)
                        uri = JalteTo.Mobile.Core.Helpers.UriHelper.CombineUri(uri, param);
                    else
                        uri = JalteTo.Mobile.Core.Helpers.UriHelper.CombineUri(uri, "null");
                }

                var result = await _requestProvider.GetAsync<T>(uri, true);
                return result;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public virtual async Task InsertRangeLocalAsync(List<T> items, bool clearExisting = false)
        {
            try
            {
                // Dropping, recreating and inserting run in one transaction, so a failure rolls
                // back and the table keeps its old rows.
                await App.LocalDatabase.ConnectionAsync.RunInTransactionAsync((tran) =>
                {
                    if (clearExisting)
                    {
                        tran.DropTable<T>();
                        tran.CreateTable<T>();
                    }

                    // Rows are plainly inserted, so without clearExisting a primary key already
                    // present fails the insert and rolls the whole transaction back.
                    tran.InsertAll(items, true);
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public virtual async Task InsertOrReplaceItemLocalAsync(T item)
        {
            try
            {
                // Replaces any stored row that has the same primary key, so repeated saves of one
                // item do not fail.
                await App.LocalDatabase.ConnectionAsync.InsertOrReplaceAsync(item);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public virtual async Task InsertItemLocalAsync(T item)
        {
            try
            {
                // Plain insert, so an item whose primary key already exists raises an error that
                // is logged and rethrown.
                await App.LocalDatabase.ConnectionAsync.InsertAsync(item);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public virtual async Task<T> InsertOrUpdateItemLiveAsync(T item)
        {
            try
            {
                // Mock mode echoes the given item back as though the server had accepted it.
                if (UseMockData)
                {
                    await Task.Delay(1000);
                    return item;
                }

                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase ?? "");

                var liveResult = await _requestProvider.PostAsync<T>(uri, item, "", true);

                // The sent item and the server's copy are paired so the local record can be
                // reconciled, but only for locally stored types.
                if (liveResult != null && IsLocalData)
                    UpdateLocalItemsAfterSync(new List<T>() { item }, new List<T>() { liveResult });

                return liveResult;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public virtual async Task<List<T>> InsertRangeLiveAsync(List<T> items)
        {
            try
            {
                // Unlike the other routes, ApiUrlBase is joined with /Range without a null
                // fallback.
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase + "/Range");

                var liveResult = await _requestProvider.PostAsync<List<T>>(uri, items, "", true);

                // Reconciliation runs only on a non-empty reply; an empty or null reply is
                // returned without touching local data.
                if (liveResult != null && liveResult.Count > 0 && IsLocalData)
                {
                    UpdateLocalItemsAfterSync(items, liveResult);

                    return liveResult;
                }

                return liveResult;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public virtual async Task DeleteAllLocalAsync()
        {
            try
            {
                // Drops and recreates T's table in one transaction, leaving an empty table with
                // the current schema.
                await App.LocalDatabase.ConnectionAsync.RunInTransactionAsync((tran) =>
                {
                    tran.DropTable<T>();
                    tran.CreateTable<T>();
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public virtual async Task<List<T>> UploadAllPendingAsync()
        {
            try
            {
                // Only upload if internet is available
                if (Functions.IsInternetAvailable(false))
                {
                    List<T> pendingItems = await GetItemsNotSyncedAsync();

                    // Null or empty pending lists are returned as they are, and no request is
                    // sent.
                    if (pendingItems != null && pendingItems.Count > 0)
                    {
                        List<T> returnResult = await InsertRangeLiveAsync(pendingItems);

                        return returnResult;
                    }
                    else
                    {
                        return pendingItems;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Async void: nothing can await it, so a failure is logged here and not rethrown.
        /// </summary>
        public virtual async void UploadAllPending()
        {
            try
            {
                await UploadAllPendingAsync();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }
    }
}
