/*
 * Binds ProductProfile to the shared data service under "api/ProductProfile", adding nothing else.
 */
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;

namespace Cyvolin.Services
{
    public class ProductProfileService : BaseDataService<ProductProfile>, IProductProfileService
    {
        public ProductProfileService(IRequestProvider requestProvider) : base(requestProvider, "api/ProductProfile")
        {

        }
    }
}
