/*
 * Generic async CRUD contract keyed by a string id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cyvolin.Services
{
    public interface IDataStore<T>
    {
        /// <summary>
        /// Add, update and delete report their outcome as a bool; GetItemsAsync takes forceRefresh,
        /// defaulting to false.
        /// </summary>
        Task<bool> AddItemAsync(T item);
        Task<bool> UpdateItemAsync(T item);
        Task<bool> DeleteItemAsync(string id);
        Task<T> GetItemAsync(string id);
        Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false);
    }
}
