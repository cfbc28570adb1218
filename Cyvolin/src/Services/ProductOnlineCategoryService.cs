/*
 * Binds ProductOnlineCategory to the shared data service under "api/ProductOnlineCategory", adding
 * no members of its own.
 */
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;

namespace Cyvolin.Services
{
    public class ProductOnlineCategoryService : BaseDataService<ProductOnlineCategory>, IProductOnlineCategoryService
    {
        public ProductOnlineCategoryService(IRequestProvider requestProvider) : base(requestProvider, "api/ProductOnlineCategory")
        {

        }
    }
}
