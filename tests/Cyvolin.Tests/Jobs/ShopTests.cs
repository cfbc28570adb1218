/*
 * Checks the shop screens (featured products, promos, events and gifts) by driving the phone
 * harness as a user would, then reading the rendered screen, the Harness's Shown output and the
 * server store. Most tests sign in with the seeded account and open one flyout entry through Open.
 * They then tap, type and toggle, and compare what the page lists before a filter, with it and
 * after clearing it. The paging test adds its own events to the store before signing in, so that
 * the first load already sees them.
 */
using System.Linq;
using Xunit;

namespace Cyvolin.Tests.Jobs
{
    /// <summary>Jobs 15, 16, 18, 19: featured products, promos, events, gifts, through the phone.</summary>
    public class ShopTests
    {
        /// <summary>
        /// The single characters that the search and clear buttons are tapped by; Tap matches them
        /// like any other label.
        /// </summary>
        const string Search = "\U000F0349", Clear = "\U000F0156";

        /// <summary>Signs in with the seeded account and opens a flyout entry.</summary>
        static Harness Open(string menu)
        {
            var h = new Harness().SignIn();
            h.Menu(menu);
            return h;
        }

        [Fact]
        public void FeaturedProducts_CurrentOnes_FilteredByCategory()
        {
            using var h = Open("Featured Products");
            var page = h.Screen.Render();
            Assert.Contains("Aloe Face Cream", page);
            Assert.Contains("Almond Butter", page);
            Assert.DoesNotContain("Greek Yogurt", page);         // its feature has ended

            // Opens the search form, whose "Search" field narrows the category choices.
            h.Tap(Search);
            h.Type("Search", "pan");
            // Typing "pan" must narrow the category list enough that "Skin care" is no longer
            // offered.
            Assert.DoesNotContain("Skin care", h.Screen.Render());
            // Picking the category applies it: only products in that category stay listed.
            h.Tap("Pantry");
            page = h.Screen.Render();
            Assert.Contains("Almond Butter", page);
            Assert.DoesNotContain("Aloe Face Cream", page);

            // Clearing the filter must bring back every current featured product, including one
            // from the other category.
            h.Tap(Clear);
            Assert.Contains("Aloe Face Cream", h.Screen.Render());
        }

        [Theory]
        [InlineData("Outlet", "City Market", "Argan Hair Oil")]
        [InlineData("Product Category", "Skin care", "Aloe Face Cream")]
        public void Promos_FilteredByOutletOrCategory(string searchBy, string pick, string only)
        {
            using var h = Open("Promos");
            string[] all = { "Aloe Face Cream", "Argan Hair Oil", "Oat Flour" };
            var page = h.Screen.Render();
            Assert.All(all, p => Assert.Contains(p, page));
            Assert.DoesNotContain("Greek Yogurt", page);          // its promo has ended

            h.Tap(Search);
            // Switches the search mode to the criterion under test, so the next tap picks an
            // outlet or a category.
            h.Screen.Toggle(h.Screen.Find(searchBy));
            h.Tap(pick);
            page = h.Screen.Render();
            Assert.Contains(pick, page);                          // the filter shown, with its clear button
            // Each product must be listed exactly when it is the expected one. For "City Market",
            // only Argan Hair Oil stays, while Aloe Face Cream and Oat Flour disappear.
            Assert.All(all, p => Assert.Equal(p == only, page.Contains(p)));

            h.Tap(Clear);
            page = h.Screen.Render();
            Assert.All(all, p => Assert.Contains(p, page));
        }

        [Fact]
        public void Event_Detail_OpensItsMap_OnlyWithCoordinates()
        {
            using var h = Open("Events");
            h.Tap("Winter skincare workshop");
            var page = h.Screen.Render();
            Assert.Contains("City Hall", page);
            Assert.Contains("Last year's workshop", page);        // its link; the picture is not a link
            h.Tap("Address");
            // Tapping the address asks the phone to open a map at the event's latitude and
            // longitude, labelled with the place name.
            Assert.Contains("opens map: 51.5074,-0.1278 City Hall", h.Shown);

            h.Screen.Back();
            h.Tap("Autumn tasting");
            Assert.Contains("5 Harbour Road", h.Screen.Render());
            // Find gives 0 when nothing matches, which this assertion relies on: without
            // coordinates the address is not a button.
            Assert.Equal(0, h.Screen.Find("button \"Address\""));  // no coordinates, no map
        }

        [Fact]
        public void Events_LongerThanAPage_LoadTheRest()
        {
            using var h = new Harness();
            // Forty extra events, one a day apart, with ids 101 to 140. Together with the seeded
            // ones they fill more than one page of 30.
            for (int i = 1; i <= 40; i++)
            {
                var start = new System.DateTimeOffset(2028, 1, 1, 10, 0, 0, System.TimeSpan.Zero).AddDays(i);
                h.Store.Events.Add(new System.Text.Json.Nodes.JsonObject { ["EventID"] = 100 + i, ["GUID"] = System.Guid.NewGuid(), ["Name"] = $"Meetup {i}",
                    ["StartDate"] = start, ["EndDate"] = start, ["StartDateTimeUTC"] = start });
            }
            // Sign-in comes after seeding, so the events list loads with all the added events
            // present.
            h.SignIn();
            h.Menu("Events");
            Assert.Contains("Autumn tasting", h.Screen.Render());                 // the oldest, past the first page of 30
        }

        [Fact]
        public void Gift_Detail_ContactUsAboutIt()
        {
            using var h = Open("Gifts");
            h.Tap("Travel kit");
            Assert.Contains("Mini cream, oil and a pouch.", h.Screen.Render());

            h.Tap("Contact Us");
            h.Screen.Type(h.Screen.Find("entry"), "Redeem");
            h.Screen.Type(h.Screen.Find("editor"), "I would like the travel kit.");
            h.Tap("Submit");
            // Submitting must store exactly one contact record.
            var contact = Assert.Single(h.Store.Contacts);
            // The record carries the id of the gift that was open and the signed-in user's id, so
            // the message is tied to both.
            Assert.Equal(2, (int)contact["GiftItemID"]);
            Assert.Equal(1, (int)contact["UserID"]);
            Assert.Contains("Travel kit", h.Screen.Render());    // back on the gift
        }
    }
}
