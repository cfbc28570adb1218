/*
 * Catalogue tests run end to end on the seeded data: home, beauty tips, recipes, products, likes,
 * comments and picture uploads. Each is driven through Harness taps and checked on the rendered
 * screen and in the server's Store. Open goes through the flyout menu and then taps a list item by
 * its text. Host.Answers is filled before actions that raise a prompt or picker, and AtOnce runs
 * view-model commands in one main-thread turn.
 */
using System.IO;
using System.Linq;
using CyvolinApi;
using Phone;
using Xunit;

namespace Cyvolin.Tests.Jobs
{
    /// <summary>
    /// Jobs 7-14 and 17 of JOBS.md: home, the beauty tip and recipe catalogues, a tip's like, comments,
    /// snap and send, a recipe and a product, each done through the Phone against CyvolinApi.
    /// </summary>
    public class CatalogueTests
    {
        static Harness SignedIn() => new Harness().SignIn();

        static void Open(Harness h, string menuEntry, string item)
        {
            h.Menu(menuEntry);
            h.Tap(item);
        }

        [Fact]
        public void Home_ShowsTheRunningFeaturedProductsPromosAndEvents_AndATapOpensTheProduct()
        {
            using var h = SignedIn();
            var home = h.Screen.Render();

            foreach (var shown in new[] { "Hello Tess", "Our best-selling face cream.", "New: almond butter.",
                                          "Argan Hair Oil", "Oat Flour", "Winter skincare workshop", "Spring cooking class" })
                Assert.Contains(shown, home);
            Assert.DoesNotContain("Summer yogurt (ended).", home);   // featured product past its end date
            Assert.DoesNotContain("Greek Yogurt", home);             // its promo ended too

            h.Tap("Argan Hair Oil");
            Assert.Contains("Cold-pressed organic argan oil", h.Screen.Render());
            Assert.Contains("picture https://storage.brandapp.example/products/argan-hair-oil-bottle.jpg", h.Screen.Render());   // its pictures
        }

        [Fact]
        public void BeautyTips_ListsNewestFirst_AndACategoryNarrowsTheLists()
        {
            using var h = SignedIn();
            h.Menu("Beauty Tips");
            var list = h.Screen.Render();
            // This cuts the render between the New and Popular headings. The order check then sees
            // only the newest list, not the same titles repeated under Popular.
            var fresh = list.Substring(list.IndexOf("New"), list.IndexOf("Popular") - list.IndexOf("New"));
            // The IndexOf positions within that slice must rise strictly, which means the newest
            // tip comes first.
            Assert.True(fresh.IndexOf("Shiny hair") < fresh.IndexOf("Morning glow") && fresh.IndexOf("Morning glow") < fresh.IndexOf("Calm skin"), list);

            h.Tap("Search");
            h.Tap("Hair");
            list = h.Screen.Render();
            Assert.Contains("Shiny hair in 5 minutes", list);
            Assert.DoesNotContain("Morning glow routine", list);

            h.Tap("Clear");
            Assert.Contains("Morning glow routine", h.Screen.Render());
        }

        [Theory]
        [InlineData("Beauty Tips", "Hair", "Morning glow routine")]
        [InlineData("Recipes", "Desserts", "Oat pancakes")]
        public void Lists_ACategoryPickedAndClearedAtOnce_ShowEverythingAgain(string menu, string category, string outside)
        {
            using var h = SignedIn();
            h.Menu(menu);
            // The view model is dynamic because the two menus have different view-model types with
            // these same member names. Selecting and clearing run in one turn, before either load
            // answers, and the list must still end unfiltered.
            h.AtOnce<dynamic>(vm =>
            {
                foreach (var c in vm.CategorySource)
                    if (c.Description == category) vm.CommandCategorySelected.Execute(c);
                vm.CommandClearFilter.Execute(null);
            });
            Assert.Contains(outside, h.Screen.Render());
        }

        [Fact]
        public void BeautyTip_LikeThenUnlike_CountFollowsAndStaysOnTheServer()
        {
            using var h = SignedIn();
            Open(h, "Beauty Tips", "Morning glow routine");
            Assert.Contains("Three minutes to a fresh face.", h.Screen.Render());
            Assert.Contains("Aloe Face Cream", h.Screen.Render());   // the tip's product

            h.Tap("button \"0\"");                                   // like
            // A like is one Reaction row. Un-liking flags that row IsDeleted instead of removing
            // it, as the All check below shows.
            Assert.Single(h.Store.Reactions, r => !Store.G<bool>(r, "IsDeleted"));
            h.Screen.Back();
            // Reopening the tip loads it again, so the count 1 must come from the server.
            h.Tap("Morning glow routine");
            Assert.True(h.Screen.Find("button \"1\"") > 0, h.Screen.Render());

            h.Tap("button \"1\"");                                   // un-like
            Assert.True(h.Screen.Find("button \"0\"") > 0, h.Screen.Render());
            Assert.All(h.Store.Reactions, r => Assert.True(Store.G<bool>(r, "IsDeleted")));
        }

        [Fact]
        public void Comment_AddedEditedDeleted_AndTheCountFollows()
        {
            using var h = SignedIn();
            Open(h, "Recipes", "Oat pancakes");
            // Its index is kept because the button is found by a count label that changes, and it
            // is reused after going back.
            int comment = h.Screen.Find("button \"0\"") + 1;         // like, then comment
            h.Screen.Tap(comment);

            h.Type("Write a comment", "Lovely recipe");
            h.Screen.Tap(h.Screen.Find("Write a comment") + 1);     // send
            Assert.Equal("Lovely recipe", Store.G<string>(h.Store.Comments.Single(), "Text"));
            Assert.Contains("Lovely recipe", h.Screen.Render());

            // The Edit swipe action loads the comment into the entry. Sending then updates the
            // same row, as Single shows.
            h.Tap("swipe \"Edit\"");
            h.Type("Write a comment", "Lovely, quick recipe");
            h.Screen.Tap(h.Screen.Find("Write a comment") + 1);
            Assert.Equal("Lovely, quick recipe", Store.G<string>(h.Store.Comments.Single(), "Text"));

            h.Screen.Tap(1);                                         // back to the recipe
            // Back on the recipe, the comment button sits at the same index and now shows 1.
            Assert.Equal(comment, h.Screen.Find("button \"1\""));
            h.Screen.Tap(comment);

            // The queued Yes confirms the delete prompt.
            Host.Answers.Enqueue("Yes");
            h.Tap("swipe \"Delete\"");
            // Deleting flags the row, which stays in Comments.
            Assert.True(Store.G<bool>(h.Store.Comments.Single(), "IsDeleted"));
            Assert.DoesNotContain("Lovely, quick recipe", h.Screen.Render());

            h.Type("Write a comment", "Made it again");                      // a send after a delete
            h.Screen.Tap(h.Screen.Find("Write a comment") + 1);
            // The deleted row stays flagged beside the new one, so Comments holds 2 while the
            // recipe's count returns to 1.
            Assert.Equal(2, h.Store.Comments.Count);
            h.Screen.Tap(1);
            Assert.Equal(comment, h.Screen.Find("button \"1\""));
        }

        [Fact]
        public void SnapAndSend_ThePictureTakenIsStoredForTheRecipe()
        {
            using var h = SignedIn();
            var picture = Path.Combine(h.DataDir, "photo.jpg");
            // The bytes are written into the phone's data folder, so the camera answer below names
            // a real file whose content is compared at the end.
            File.WriteAllBytes(picture, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 });
            Open(h, "Recipes", "Oat pancakes");

            h.Tap("toolbar");                                        // the camera
            Host.Answers.Enqueue("1");                               // take a picture
            // The second answer is the file path that the camera returns.
            Host.Answers.Enqueue(picture);
            h.Screen.Tap(1);
            h.Type("Write a comment (optional)", "My pancakes");
            h.Tap("Accept");

            var snap = h.Store.Snaps.Single();
            Assert.Equal("Oat pancakes", Store.G<string>(snap, "Title"));
            Assert.Equal("My pancakes", Store.G<string>(snap, "Comments"));
            // The upload must reach the server byte for byte.
            Assert.Equal(File.ReadAllBytes(picture), h.Store.Pictures.Values.Single());
        }

        [Fact]
        public void Recipe_ShowsItsStepsAndProducts_LikeIsStored_AndAProductOpensItsPage()
        {
            using var h = SignedIn();
            Open(h, "Recipes", "Almond energy bites");
            var recipe = h.Screen.Render();
            foreach (var shown in new[] { "No-bake snack in ten minutes.", "Blend", "Roll into balls and chill.", "Almond Butter", "Oat Flour" })
                Assert.Contains(shown, recipe);

            // One Reaction row, in the same Reactions store that the tip likes use.
            h.Tap("button \"0\"");                                   // the recipe's Like button
            Assert.Single(h.Store.Reactions);

            h.Screen.Tap(h.Screen.Find("Oat Flour"));                // the product's tile
            Assert.IsType<Cyvolin.Views.ProductView>(h.Screen.CurrentPage);
            Assert.Contains("Stone-ground gluten-free oat flour.", h.Screen.Render());
        }

        [Fact]
        public void Recipes_PreferredProductsOnly_LeavesOutTheOthers()
        {
            using var h = SignedIn();
            h.Menu("Recipes");
            Assert.Contains("Yogurt parfait", h.Screen.Render());

            // The switch keeps only recipes that use products among the user's preferences.
            h.Screen.Toggle(h.Screen.Find("switch off"));
            var list = h.Screen.Render();
            Assert.Contains("Oat pancakes", list);
            Assert.DoesNotContain("Yogurt parfait", list);   // none of its products is in the tester's preferences
        }

        [Fact]
        public void Image_AStepPictureOpensFullScreen_AndCloses()
        {
            using var h = SignedIn();
            Open(h, "Recipes", "Oat pancakes");
            h.Tap("tap");                                     // the first step's picture
            Assert.IsType<Cyvolin.Views.ImageView>(h.Screen.CurrentPage);
            Assert.Contains("picture https://storage.brandapp.example/recipes/mix.jpg", h.Screen.Render());

            h.Screen.Tap(1);                                  // close
            Assert.Contains("Fluffy gluten-free pancakes.", h.Screen.Render());
        }

        [Fact]
        public void Product_ShowsItsTryMeItemsAndOutlets_AndATryMeItemOpens()
        {
            using var h = SignedIn();
            h.Tap("Our best-selling face cream.");
            var page = h.Screen.Render();
            Assert.Contains("Aloe Face Cream", page);
            Assert.Contains("Skin care", page);
            Assert.Contains("External Links", page);
            // The outlet's line shows its address without a scheme, and Shown records it opened
            // with https added.
            h.Tap("www.brandapp.example/shop/aloe-face-cream");
            Assert.Contains("https://www.brandapp.example/shop/aloe-face-cream", h.Shown);

            // The Promos tab lists the outlets, and Try Me lists only the tips tied to this
            // product.
            h.Tap("Promos");
            Assert.Contains("Harbour Pharmacy", h.Screen.Render());
            h.Tap("Try Me");
            var tryMe = h.Screen.Render();
            Assert.Contains("Morning glow routine", tryMe);
            Assert.DoesNotContain("Shiny hair", tryMe);              // a tip of another product

            h.Tap("Calm skin at night");
            Assert.Contains("An evening routine for sensitive skin.", h.Screen.Render());
        }
    }
}
