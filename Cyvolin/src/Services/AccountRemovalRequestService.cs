/*
 * Binds BaseDataService's generic live and local data calls to AccountRemovalRequest items under
 * the api/AccountRemovalRequest route.
 */
using Cyvolin.Models;

namespace Cyvolin.Services
{
    public class AccountRemovalRequestService : BaseDataService<AccountRemovalRequest>, IAccountRemovalRequestService
    {
        public AccountRemovalRequestService(JalteTo.Mobile.Core.Services.IRequestProvider requestProvider)
            : base(requestProvider, "api/AccountRemovalRequest")
        {

        }
    }
}
