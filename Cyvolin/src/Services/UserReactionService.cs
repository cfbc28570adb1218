/*
 * Exposes api/UserReaction through BaseDataService with no members of its own; all behaviour comes
 * from the base class.
 */
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;

namespace Cyvolin.Services
{
public class UserReactionService : BaseDataService<UserReaction>, IUserReactionService
    {
        public UserReactionService(IRequestProvider requestProvider) : base(requestProvider, "api/UserReaction", false, false)
        {
        }
    }
}
