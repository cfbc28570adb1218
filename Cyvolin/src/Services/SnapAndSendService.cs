/*
 * Binds the SnapAndSend model to the api/SnapAndSend route through the base data service and adds
 * nothing else.
 */
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	public class SnapAndSendService : BaseDataService<SnapAndSend>, ISnapAndSendService
	{
		public SnapAndSendService(IRequestProvider requestProvider) : base(requestProvider, "api/SnapAndSend", false, false)
		{
		}
	}
}
