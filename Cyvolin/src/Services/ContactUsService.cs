/*
 * Binds the base data service to the api/contactus route and adds no members of its own.
 */
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;

namespace Cyvolin.Services
{
    public class ContactUsService : BaseDataService<ContactUs>, IContactUsService
    {
        public ContactUsService(IRequestProvider requestProvider) : base(requestProvider, "api/contactus")
        {

        }
    }
}
