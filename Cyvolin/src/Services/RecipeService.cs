/*
 * Fetches recipes from the server and, in mock mode, builds a sample set of recipes with steps and
 * images. The constructor hands the "api/Recipe" route to the base class and fills MockItems only
 * when UseMockData is true. GetRange assembles a RequestParameter from an optional type, category,
 * preference flag and skip count, then posts it to the GetRange action. GetRangeByProduct instead
 * puts the product ID into the URL and fetches through the base class's
 * GetItemsLiveAsync_WithParams. Both methods log any failure through ExceptionHandler and then
 * rethrow it to the caller.
 */
using System;
using System.Collections.Generic;
using Cyvolin.Models;
using JalteTo.Mobile.Core;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Services;

namespace Cyvolin.Services
{
    /// <summary>
    /// Builds on BaseDataService for Recipe items and adds two filtered queries; the route, request
    /// provider and mock list come from the base class.
    /// </summary>
    public class RecipeService : BaseDataService<Models.Recipe>, IRecipeService
    {
        /// <summary>
        /// Mock objects are created per service instance, so every new instance builds its own
        /// lists with fresh GUIDs.
        /// </summary>
        public RecipeService(IRequestProvider requestProvider) : base(requestProvider, "api/Recipe")
        {
            // When UseMockData is false the whole block is skipped, and MockItems keeps whatever
            // the base class gave it.
            if (UseMockData)
            {
                // Four images in a single list object. That same object is handed to all seven
                // mock steps below, so adding or removing an image through any one step changes
                // every step.
                var recipeMedias = new List<RecipeMedia>()
                {
                    new RecipeMedia
                    {
                        // GUIDs are generated at construction, so they differ between runs and
                        // between service instances and cannot serve as fixed identifiers.
                        GUID = Guid.NewGuid(),
                        MediaURL = "https://wl-brightside.cf.tsp.li/resize/728x/jpg/b22/f39/bd96885d5da5ac5e6122a214f2.jpg",
                    },
                    new RecipeMedia
                    {
                        GUID = Guid.NewGuid(),
                        MediaURL = "https://wl-brightside.cf.tsp.li/resize/728x/jpg/3a6/96f/d95456597eadba6b155a677f23.jpg",
                    },
                    new RecipeMedia
                    {
                        GUID = Guid.NewGuid(),
                        MediaURL = "https://wl-brightside.cf.tsp.li/resize/728x/jpg/3bc/2ad/281f225489aa241944ed591667.jpg",
                    },
                    new RecipeMedia
                    {
                        GUID = Guid.NewGuid(),
                        MediaURL = "https://wl-brightside.cf.tsp.li/resize/728x/jpg/da6/a8d/b377d65003bbfa79a2d9d277b5.jpg",
                    }
                };

                // Seven steps with StepNo running 1 to 7 in list order. Like the media list, this
                // one list instance becomes the RecipeSteps of all five mock recipes.
                var recipeSteps = new List<RecipeStep>()
                {
                    new RecipeStep
                    {
                        // Each step holds a reference to the shared recipeMedias list, not its own
                        // copy.
                        RecipeMedias = recipeMedias,
                        StepNo = 1,
                        Name = "Bye Bye Static",
                        Text = "When you have static hair that is fresh, clean and bouncy, you don't want to add oil to calm it down because it will change the texture. Go into your laundry cabinet and pull out one of your Bounce static-free sheets that we use for our clothes in the dryer. Rub it on your hands, clothes and then in your hair and, voila, no static.",
                    },
                    new RecipeStep
                    {
                        RecipeMedias = recipeMedias,
                        StepNo = 2,
                        Name = "The Versatility of Vaseline",
                        Text = "I have a giant tub of Vaseline, and my friends have made fun of me. But Vaseline can be used in so many ways! It's not just for chapped lips; you can use it as a brow bone highlight, tame unruly brows, make lips appear fuller (my favorite use), and even add it to your favorite color to give your eyeshadow a glossy texture – the possibilities are endless!",
                    },
                    new RecipeStep
                    {
                        RecipeMedias = recipeMedias,
                        StepNo = 3,
                        Name = "The Classic Duo: Pimples and Toothpaste",
                        Text = "Everyone has done this at one point or another, and that's why it's worth revisiting in this list! I haven't used this trick since I was a teenager—thank goodness I don't get acne anymore—but mine was bad growing up, like BAD. Here's a refresher for anyone who needs one: Apply a little squeeze of toothpaste on the pimple before sleeping, and you will get rid of it, usually, overnight. It should be a plain white toothpaste, although I do like the cooling feeling of mint. This practice can be a good alternative on occasions when you don't have a proper spot treatment at hand or when you are out of your usual acne cream – but remember that it shouldn't be your everyday go-to fix. I mean, it IS toothpaste.",
                    },
                    new RecipeStep
                    {
                        RecipeMedias = recipeMedias,
                        StepNo = 4,
                        Name = "Shave with Conditioner",
                        Text = "I have been doing this since I was old enough to shave (actually my mother never let me shave and Indian girls are hairy AF, so I've been secretly doing this since I was 10). If you're out of shaving cream or just don't want to deal with buying another product, lather your legs with conditioner instead of soap. The conditioner will soften the hair on your legs making it easier to shave. It will also leave your skin feeling extra silky smooth.",
                    },
                    new RecipeStep
                    {
                        RecipeMedias = recipeMedias,
                        StepNo = 5,
                        Name = "Apply Sunscreen Daily",
                        Text = "Since I have vitiligo, this is nonnegotiable for me. I wear sunscreen every damn day whether it's sunny, raining, snowing, whatever. An easy way to remember adding sunscreen to your daily routine is to have SPF in your makeup and body lotion. I use iT Cosmetics CC Cream with SPF 50 and Aveeno Daily Lotion with SPF 30. That way you don't even have to think about it.",
                    },
                    new RecipeStep
                    {
                        RecipeMedias = recipeMedias,
                        StepNo = 6,
                        Name = "Tweeze with Care",
                        Text = "Before you tweeze, make sure you soften your skin by soaking a cotton ball in warm water or cream. When you start tweezing, do it in the direction of your hair's growth. Then, follow up with some Rose Hip Oil. It helps with the redness and feels gentle on your skin. Add this trick to your beauty tips, please, you'll love me!",
                    },
                    new RecipeStep
                    {
                        RecipeMedias = recipeMedias,
                        StepNo = 7,
                        Name = "Cut Back on Pedicures",
                        Text = "Legit. My pedicures usually last two months or so. I just file down instead of cut. Save money on your beauty routine by taking care of your feet on a daily basis. Get yourself a pumice stone and scrub those feet down in the shower every morning. When you are done showering remember to moisturize. Moisturizing your feet will increase the amount of time you can go without a pedicure and will keep your toes healthy and fungus free.",
                    }
                };

                // Five recipes that share their description, author, image, counters and steps;
                // only the name, GUID and creation date differ. Creation dates fall exactly one
                // day apart with the same UTC offset, and Recipe 1 is the newest. Sorting by
                // DateCreated descending therefore keeps the order Recipe 1 to Recipe 5.
                MockItems = new List<Recipe>()
                {
                    new Recipe()
                    {
                        // The shared list is assigned, not copied, so editing a step reached
                        // through one recipe changes it in all five.
                        RecipeSteps = recipeSteps,
                        Name = "Recipe 1",
                        TotalComments = 14,
                        UniqueViews = 1234,
                        TotalLikes = 72,
                        CameraCount = 3,
                        Description = "Don't you just love a good tip? I'm talking like any tip – anything that is going to help me struggle through life a little less, I am all ears for it! This practice heavily implies to everything and anything that has to do with beauty. Beauty tips for the win! Of course, we all have tips and tricks that we swear by when it comes to our beauty regimens – like a turmeric and honey mask once a week is a must; or, coconut oil in your hair for the win! Whatever it is, if it works, then stick to it! Here are seven general beauty tips that I swear by. They're quick and easy, and will make life so much better – promise!",
                        MediaURL = "https://browngirlmagazine.com/wp-content/uploads/2018/07/feature-image.png",
                        Author = "Sample Writer",
                        GUID = Guid.NewGuid(),
                        DateCreated = new DateTimeOffset(2020, 6, 24, 0, 0, 0, TimeSpan.FromHours(4)),
                    },
                    new Recipe()
                    {
                        RecipeSteps = recipeSteps,
                        Name = "Recipe 2",
                        TotalComments = 14,
                        UniqueViews = 1234,
                        TotalLikes = 72,
                        CameraCount = 3,
                        Description = "Don't you just love a good tip? I'm talking like any tip – anything that is going to help me struggle through life a little less, I am all ears for it! This practice heavily implies to everything and anything that has to do with beauty. Beauty tips for the win! Of course, we all have tips and tricks that we swear by when it comes to our beauty regimens – like a turmeric and honey mask once a week is a must; or, coconut oil in your hair for the win! Whatever it is, if it works, then stick to it! Here are seven general beauty tips that I swear by. They're quick and easy, and will make life so much better – promise!",
                        MediaURL = "https://browngirlmagazine.com/wp-content/uploads/2018/07/feature-image.png",
                        Author = "Sample Writer",
                        GUID = Guid.NewGuid(),
                        DateCreated = new DateTimeOffset(2020, 6, 23, 0, 0, 0, TimeSpan.FromHours(4)),
                    },
                    new Recipe()
                    {
                        RecipeSteps = recipeSteps,
                        Name = "Recipe 3",
                        TotalComments = 14,
                        UniqueViews = 1234,
                        TotalLikes = 72,
                        CameraCount = 3,
                        Description = "Don't you just love a good tip? I'm talking like any tip – anything that is going to help me struggle through life a little less, I am all ears for it! This practice heavily implies to everything and anything that has to do with beauty. Beauty tips for the win! Of course, we all have tips and tricks that we swear by when it comes to our beauty regimens – like a turmeric and honey mask once a week is a must; or, coconut oil in your hair for the win! Whatever it is, if it works, then stick to it! Here are seven general beauty tips that I swear by. They're quick and easy, and will make life so much better – promise!",
                        MediaURL = "https://browngirlmagazine.com/wp-content/uploads/2018/07/feature-image.png",
                        Author = "Sample Writer",
                        GUID = Guid.NewGuid(),
                        DateCreated = new DateTimeOffset(2020, 6, 22, 0, 0, 0, TimeSpan.FromHours(4)),
                    },
                    new Recipe()
                    {
                        RecipeSteps = recipeSteps,
                        Name = "Recipe 4",
                        TotalComments = 14,
                        UniqueViews = 1234,
                        TotalLikes = 72,
                        CameraCount = 3,
                        Description = "Don't you just love a good tip? I'm talking like any tip – anything that is going to help me struggle through life a little less, I am all ears for it! This practice heavily implies to everything and anything that has to do with beauty. Beauty tips for the win! Of course, we all have tips and tricks that we swear by when it comes to our beauty regimens – like a turmeric and honey mask once a week is a must; or, coconut oil in your hair for the win! Whatever it is, if it works, then stick to it! Here are seven general beauty tips that I swear by. They're quick and easy, and will make life so much better – promise!",
                        MediaURL = "https://browngirlmagazine.com/wp-content/uploads/2018/07/feature-image.png",
                        Author = "Sample Writer",
                        GUID = Guid.NewGuid(),
                        DateCreated = new DateTimeOffset(2020, 6, 21, 0, 0, 0, TimeSpan.FromHours(4)),
                    },
                    new Recipe()
                    {
                        RecipeSteps = recipeSteps,
                        Name = "Recipe 5",
                        TotalComments = 14,
                        UniqueViews = 1234,
                        TotalLikes = 72,
                        CameraCount = 3,
                        Description = "Don't you just love a good tip? I'm talking like any tip – anything that is going to help me struggle through life a little less, I am all ears for it! This practice heavily implies to everything and anything that has to do with beauty. Beauty tips for the win! Of course, we all have tips and tricks that we swear by when it comes to our beauty regimens – like a turmeric and honey mask once a week is a must; or, coconut oil in your hair for the win! Whatever it is, if it works, then stick to it! Here are seven general beauty tips that I swear by. They're quick and easy, and will make life so much better – promise!",
                        MediaURL = "https://browngirlmagazine.com/wp-content/uploads/2018/07/feature-image.png",
                        Author = "Sample Writer",
                        GUID = Guid.NewGuid(),
                        DateCreated = new DateTimeOffset(2020, 6, 20, 0, 0, 0, TimeSpan.FromHours(4)),
                    },
                };
            }            
        }

        /// <summary>
        /// Every argument is optional. A call with no arguments sends only PreferredOnly false and
        /// Skip 0, and leaves Type and CategoryID as a new RequestParameter initializes them.
        /// </summary>
        public async Task<List<Recipe>> GetRange(Enumerations.Recipe_GetRange_Type? type = null, Category category = null, bool preferredProductsOnly = false, int skip = 0)
        {
            try
            {
                // Fields are assigned one at a time after construction, so Type and CategoryID can
                // be skipped entirely when their inputs are absent.
                RequestParameter param = new RequestParameter();
                // A null type leaves Type untouched. Otherwise the enum's numeric value is cast to
                // byte; for example, a type whose value is 1 is posted as Type = 1.
                if (type != null)
                    param.Type = (byte)type;
                // Checking for null before reading CategoryID avoids a NullReferenceException when
                // no category is given.
                if (category != null)
                    param.CategoryID = category.CategoryID;
                // PreferredOnly and Skip are always sent, even when they hold false and 0.
                param.PreferredOnly = preferredProductsOnly;
                // The skip count is passed through without any range check, so the value the
                // caller gives is exactly the value that is posted.
                param.Skip = skip;

                // The URI is the configured connection string, the recipe route and the GetRange
                // action, joined by UriHelper; the setting is read on each call.
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "GetRange");
                // The deserialized list is returned exactly as the provider produced it, with no
                // client-side filtering, sorting or fallback to MockItems in this method.
                var result = await _requestProvider.PostAsync<List<Recipe>, RequestParameter>(uri, param, "", true);
                return result;
            }
            catch (Exception ex)
            {
                // The exception is logged before the rethrow, so it is recorded even if the caller
                // ignores it.
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Unlike GetRange, this method posts no body. The product is identified only through the
        /// URL, where its ID becomes the segment after GetRangeByProduct; for example, productID 42
        /// adds the segment 42.
        /// </summary>
        public async Task<List<Recipe>> GetRangeByProduct(int productID)
        {
            try
            {
                // ApiUrlBase ?? "" stops CombineUri from receiving null when the base route is
                // unset. Calling through base runs the BaseDataService implementation directly,
                // bypassing any override of GetItemsLiveAsync_WithParams in a subclass.
                var result = await base.GetItemsLiveAsync_WithParams(UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase ?? "", "GetRangeByProduct", $"{productID}"));
                return result;
            }
            catch (Exception ex)
            {
                // Uses the same log-then-rethrow handling as GetRange, so a failure surfaces to
                // the caller after it has been recorded.
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
