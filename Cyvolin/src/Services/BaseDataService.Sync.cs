/*
 * Finds the local rows of T still waiting for upload and, once the server answers, swaps them for
 * the server's copies. GetItemsNotSyncedAsync reads pending rows over the async connection.
 * UpdateLocalItemsAfterSync deletes the sent rows and stores the returned ones marked synced,
 * using the synchronous connection. Both rely on IsSyncedProperty, which is looked up once for
 * each T, since a static field in a generic class exists per type argument.
 */
using JalteTo.Mobile.Core.Exceptions;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace Cyvolin.Services
{
    public partial class BaseDataService<T>
    {
        /// <summary>
        /// A local row is pending upload while T's IsSynced column is false; a T without that
        /// column has nothing pending.
        /// </summary>
        static readonly PropertyInfo IsSyncedProperty = typeof(T).GetProperty("IsSynced", typeof(bool));

        public virtual async Task<List<T>> GetItemsNotSyncedAsync()
        {
            try
            {
                if (IsSyncedProperty == null)
                    return new List<T>();

                var map = await App.LocalDatabase.ConnectionAsync.GetMappingAsync<T>();
                var column = map.FindColumnWithPropertyName(IsSyncedProperty.Name);
                // The table and column names come from the mapping, so attributes that rename them
                // still match; false is bound as a parameter rather than written into the SQL.
                return await App.LocalDatabase.ConnectionAsync.QueryAsync<T>($"SELECT * FROM \"{map.TableName}\" WHERE \"{column.Name}\" = ?", false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Replaces the sent rows with the server's reply, marked as synced.
        /// </summary>
        public virtual void UpdateLocalItemsAfterSync(List<T> sent, List<T> returned)
        {
            try
            {
                var connection = App.LocalDatabase.Connection;
                // Both loops share one transaction, so a throw while inserting also rolls back the
                // deletes and the pending rows stay in place.
                connection.RunInTransaction(() =>
                {
                    foreach (var item in sent)
                        connection.Delete(item);

                    foreach (var item in returned)
                    {
                        IsSyncedProperty?.SetValue(item, true);
                        connection.InsertOrReplace(item);
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
