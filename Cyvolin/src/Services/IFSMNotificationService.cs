/*
 * Declares access to a notification inbox: listing, fetching one item, marking read, and counting
 * unread items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cyvolin.Models;

namespace Cyvolin.Services
{
    public interface IFSMNotificationService
    {
        Task<List<FSMNotification_Mobile>> GetInboxLiveAsync(int skip, int take = 0);
        
        /// <summary>
        /// Marking one item read takes a detail id, unlike GetItemLiveAsync, which takes a
        /// notification id.
        /// </summary>
        Task<bool> UpdateReadLiveAsync(int fsmNotificationDetailID);

        Task<FSMNotification_Mobile> GetItemLiveAsync(int fsmNotificationID);

        Task<int> GetUnreadCount();

        Task<int> MarkAllAsRead();
    }
}
