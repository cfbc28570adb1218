/*
 * Fetches beauty tips from the server endpoints under the api/BeautyTip route. When the inherited
 * UseMockData flag is set at construction, it also fills the inherited MockItems list with five
 * sample tips. Both query methods build their address from the app-wide ApiConnectionString, the
 * inherited ApiUrlBase and an action name, so the connection setting is read afresh on every call.
 * GetRange posts a RequestParameter body through the inherited request provider, while
 * GetRangeByProduct puts the product ID in the path and hands off to the base class helper. Every
 * failure is logged and then rethrown, so callers still see the exception.
 */
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;
using Cyvolin.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cyvolin.Services
{
    /// <summary>
    /// Typed data service for BeautyTip. Passing "api/BeautyTip" to the base constructor sets the
    /// route segment that both methods read back as ApiUrlBase. Inherited members such as
    /// MockItems, UseMockData and _requestProvider are shared with the base class.
    /// </summary>
    public class BeautyTipService : BaseDataService<BeautyTip>, IBeautyTipService
    {
        #region Constructor

        /// <summary>
        /// The base constructor runs first, so requestProvider and the route are in place before
        /// the mock check. UseMockData is tested only here, once per instance, so turning it on
        /// later does not fill MockItems for an instance already built. With the flag off,
        /// MockItems is left as the base class set it.
        /// </summary>
        public BeautyTipService(IRequestProvider requestProvider) : base(requestProvider, 
            "api/BeautyTip") {
            if (UseMockData)
            {
                // Four media entries, each with a fresh Guid, so their IDs differ every time the
                // service is constructed. This single list instance is given to all seven steps
                // below, so changing it through one step changes it for every step.
                var mockMedias = new List<BeautyTipMedia>() {
                    new BeautyTipMedia() {
                        GUID = Guid.NewGuid(), MediaURL = "https://wl-brightside.cf.tsp.li/resize/728x/jpg/b22/f39/bd96885d5da5ac5e6122a214f2.jpg"
                    },
                    new BeautyTipMedia() {
                        GUID = Guid.NewGuid(), MediaURL = "https://wl-brightside.cf.tsp.li/resize/728x/jpg/3a6/96f/d95456597eadba6b155a677f23.jpg"
                    },
                    new BeautyTipMedia() {
                        GUID = Guid.NewGuid(), MediaURL = "https://wl-brightside.cf.tsp.li/resize/728x/jpg/3bc/2ad/281f225489aa241944ed591667.jpg"
                    },
                    new BeautyTipMedia() {
                        GUID = Guid.NewGuid(), MediaURL = "https://wl-brightside.cf.tsp.li/resize/728x/jpg/da6/a8d/b377d65003bbfa79a2d9d277b5.jpg"
                    }
                };
                // Seven steps numbered 1 to 7 in list order. This same list instance is attached
                // to all five tips, so the tips share their steps too, and editing one tip's steps
                // edits them for all.
                var mockSteps = new List<BeautyTipStep>()
                {
                    new BeautyTipStep() {BeautyTipMedias = mockMedias, StepNo = 1, Name = "Bye Bye Static", Text = "When you have static hair that is fresh, clean and bouncy, you don't want to add oil to calm it down because it will change the texture. Go into your laundry cabinet and pull out one of your Bounce static-free sheets that we use for our clothes in the dryer. Rub it on your hands, clothes and then in your hair and, voila, no static."},
                    new BeautyTipStep() {BeautyTipMedias = mockMedias,StepNo = 2, Name = "The Versatility of Vaseline", Text = "I have a giant tub of Vaseline, and my friends have made fun of me. But Vaseline can be used in so many ways! It's not just for chapped lips; you can use it as a brow bone highlight, tame unruly brows, make lips appear fuller (my favorite use), and even add it to your favorite color to give your eyeshadow a glossy texture – the possibilities are endless!"},
                    new BeautyTipStep() {BeautyTipMedias = mockMedias,StepNo = 3, Name = "The Classic Duo: Pimples and Toothpaste", Text = "Everyone has done this at one point or another, and that's why it's worth revisiting in this list! I haven't used this trick since I was a teenager—thank goodness I don't get acne anymore—but mine was bad growing up, like BAD. Here's a refresher for anyone who needs one: Apply a little squeeze of toothpaste on the pimple before sleeping, and you will get rid of it, usually, overnight. It should be a plain white toothpaste, although I do like the cooling feeling of mint. This practice can be a good alternative on occasions when you don't have a proper spot treatment at hand or when you are out of your usual acne cream – but remember that it shouldn't be your everyday go-to fix. I mean, it IS toothpaste."},
                    new BeautyTipStep() {BeautyTipMedias = mockMedias, StepNo = 4, Name = "Shave with Conditioner", Text = "I have been doing this since I was old enough to shave (actually my mother never let me shave and Indian girls are hairy AF, so I've been secretly doing this since I was 10). If you're out of shaving cream or just don't want to deal with buying another product, lather your legs with conditioner instead of soap. The conditioner will soften the hair on your legs making it easier to shave. It will also leave your skin feeling extra silky smooth."},
                    new BeautyTipStep() {BeautyTipMedias = mockMedias, StepNo = 5, Name = "Apply Sunscreen Daily", Text = "Since I have vitiligo, this is nonnegotiable for me. I wear sunscreen every damn day whether it's sunny, raining, snowing, whatever. An easy way to remember adding sunscreen to your daily routine is to have SPF in your makeup and body lotion. I use iT Cosmetics CC Cream with SPF 50 and Aveeno Daily Lotion with SPF 30. That way you don't even have to think about it."},
                    new BeautyTipStep() {BeautyTipMedias = mockMedias, StepNo = 6, Name = "Tweeze with Care", Text = "Before you tweeze, make sure you soften your skin by soaking a cotton ball in warm water or cream. When you start tweezing, do it in the direction of your hair's growth. Then, follow up with some Rose Hip Oil. It helps with the redness and feels gentle on your skin. Add this trick to your beauty tips, please, you'll love me!"},
                    new BeautyTipStep() {BeautyTipMedias = mockMedias, StepNo = 7, Name = "Cut Back on Pedicures", Text = "Legit. My pedicures usually last two months or so. I just file down instead of cut. Save money on your beauty routine by taking care of your feet on a daily basis. Get yourself a pumice stone and scrub those feet down in the shower every morning. When you are done showering remember to moisturize. Moisturizing your feet will increase the amount of time you can go without a pedicure and will keep your toes healthy and fungus free."}
                };
                // Five tips that differ only in Name, Guid and DateCreated. The creation times
                // fall one day apart, newest first, all at a +4 hour offset, which gives a
                // ready-made order for date sorting. Counts such as TotalComments 14 and
                // UniqueViews 1234 are identical on every item.
                MockItems = new List<BeautyTip>()
                {
                    new BeautyTip {BeautyTipSteps = mockSteps, Name= "Beauty Tip 1", TotalComments = 14, UniqueViews = 1234, TotalLikes = 72, CameraCount = 3, Description = "Don't you just love a good tip? I'm talking like any tip – anything that is going to help me struggle through life a little less, I am all ears for it! This practice heavily implies to everything and anything that has to do with beauty. Beauty tips for the win! Of course, we all have tips and tricks that we swear by when it comes to our beauty regimens – like a turmeric and honey mask once a week is a must; or, coconut oil in your hair for the win! Whatever it is, if it works, then stick to it! Here are seven general beauty tips that I swear by. They're quick and easy, and will make life so much better – promise!", MediaURL = "https://browngirlmagazine.com/wp-content/uploads/2018/07/feature-image.png", Author = "Dana", GUID = Guid.NewGuid(), DateCreated = new DateTimeOffset(2020, 6, 24, 0, 0, 0, TimeSpan.FromHours(4)) },
                    new BeautyTip {BeautyTipSteps = mockSteps,Name= "Beauty Tip 2", TotalComments = 14, UniqueViews = 1234, TotalLikes = 72, CameraCount = 3, Description = "Don't you just love a good tip? I'm talking like any tip – anything that is going to help me struggle through life a little less, I am all ears for it! This practice heavily implies to everything and anything that has to do with beauty. Beauty tips for the win! Of course, we all have tips and tricks that we swear by when it comes to our beauty regimens – like a turmeric and honey mask once a week is a must; or, coconut oil in your hair for the win! Whatever it is, if it works, then stick to it! Here are seven general beauty tips that I swear by. They're quick and easy, and will make life so much better – promise!", MediaURL = "https://browngirlmagazine.com/wp-content/uploads/2018/07/feature-image.png", Author = "Dana", GUID = Guid.NewGuid(), DateCreated = new DateTimeOffset(2020, 6, 23, 0, 0, 0, TimeSpan.FromHours(4)) },
                    new BeautyTip {BeautyTipSteps = mockSteps,Name= "Beauty Tip 3", TotalComments = 14, UniqueViews = 1234, TotalLikes = 72, CameraCount = 3, Description = "Don't you just love a good tip? I'm talking like any tip – anything that is going to help me struggle through life a little less, I am all ears for it! This practice heavily implies to everything and anything that has to do with beauty. Beauty tips for the win! Of course, we all have tips and tricks that we swear by when it comes to our beauty regimens – like a turmeric and honey mask once a week is a must; or, coconut oil in your hair for the win! Whatever it is, if it works, then stick to it! Here are seven general beauty tips that I swear by. They're quick and easy, and will make life so much better – promise!", MediaURL = "https://browngirlmagazine.com/wp-content/uploads/2018/07/feature-image.png", Author = "Dana", GUID = Guid.NewGuid(), DateCreated = new DateTimeOffset(2020, 6, 22, 0, 0, 0, TimeSpan.FromHours(4)) },
                    new BeautyTip {BeautyTipSteps = mockSteps,Name= "Beauty Tip 4", TotalComments = 14, UniqueViews = 1234, TotalLikes = 72, CameraCount = 3, Description = "Don't you just love a good tip? I'm talking like any tip – anything that is going to help me struggle through life a little less, I am all ears for it! This practice heavily implies to everything and anything that has to do with beauty. Beauty tips for the win! Of course, we all have tips and tricks that we swear by when it comes to our beauty regimens – like a turmeric and honey mask once a week is a must; or, coconut oil in your hair for the win! Whatever it is, if it works, then stick to it! Here are seven general beauty tips that I swear by. They're quick and easy, and will make life so much better – promise!", MediaURL = "https://browngirlmagazine.com/wp-content/uploads/2018/07/feature-image.png", Author = "Dana", GUID = Guid.NewGuid(), DateCreated = new DateTimeOffset(2020, 6, 21, 0, 0, 0, TimeSpan.FromHours(4)) },
                    new BeautyTip {BeautyTipSteps = mockSteps,Name= "Beauty Tip 5", TotalComments = 14, UniqueViews = 1234, TotalLikes = 72, CameraCount = 3, Description = "Don't you just love a good tip? I'm talking like any tip – anything that is going to help me struggle through life a little less, I am all ears for it! This practice heavily implies to everything and anything that has to do with beauty. Beauty tips for the win! Of course, we all have tips and tricks that we swear by when it comes to our beauty regimens – like a turmeric and honey mask once a week is a must; or, coconut oil in your hair for the win! Whatever it is, if it works, then stick to it! Here are seven general beauty tips that I swear by. They're quick and easy, and will make life so much better – promise!", MediaURL = "https://browngirlmagazine.com/wp-content/uploads/2018/07/feature-image.png", Author = "Dana", GUID = Guid.NewGuid(), DateCreated = new DateTimeOffset(2020, 6, 20, 0, 0, 0, TimeSpan.FromHours(4)) },
                };
            }

        }
        #endregion

        #region Methods

        /// <summary>
        /// Requests a page of tips filtered by an optional type, an optional category and the
        /// preferred-only flag, starting after skip items. Parameters left at their defaults are
        /// not set on the body, so Type and CategoryID keep whatever defaults RequestParameter
        /// gives them. This method never consults MockItems; it always posts to the server.
        /// </summary>
        public async Task<List<BeautyTip>> GetRange(Enumerations.BeautyTip_GetRange_Type? type = null, Category category = null, bool preferredProductsOnly = false, int skip = 0)
        {
            try
            {
                // A fresh parameter object is built per call, so no filter from an earlier call
                // carries over.
                RequestParameter param = new RequestParameter();

                // The guard matters because casting a null nullable enum to byte throws. The
                // enum's values are expected to fit in 0 to 255, since the byte cast keeps only
                // the low eight bits in an unchecked context; a value of 2, for example, is sent
                // as 2.
                if (type.HasValue)
                    param.Type = (byte)type;

                // Only the category's ID is sent, and a null category leaves CategoryID unset
                // instead of throwing.
                if (category != null)
                    param.CategoryID = category.CategoryID;

                // These two fields are always sent, even at their defaults of false and 0.
                param.PreferredOnly = preferredProductsOnly;
                param.Skip = skip;

                // The action name is joined after the connection string and the route, giving an
                // address that ends in api/BeautyTip/GetRange with the route passed in the
                // constructor.
                string uri = UriHelper.CombineUri(
                   App.SettingsService.ApiConnectionString,
                   ApiUrlBase,
                   "GetRange");


                // Posts the parameter as the request body and returns the deserialized list as it
                // arrives; whether an empty reply yields null or an empty list depends on the
                // request provider.
                var result = await _requestProvider.PostAsync<List<BeautyTip>, RequestParameter>(uri, param);

                return result;
            }
            catch (Exception ex)
            {
                // Logs before rethrowing, so the error is recorded even if the caller later
                // swallows it.
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Fetches the tips linked to one product. The ID is formatted into the final path segment,
        /// so product 42 gives an address ending in GetRangeByProduct/42. No range check is made,
        /// so 0 or a negative ID is sent unchanged.
        /// </summary>
        public async Task<List<BeautyTip>> GetRangeByProduct(int productID)
        {
            try
            {
                var result = await GetItemsLiveAsync_WithParams(UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "GetRangeByProduct", $"{productID}"));
                return result;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
        #endregion
    }
}
