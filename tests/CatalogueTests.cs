/*
 * Runs the catalogue screens against the test API at Server.Api through TestHost scripts. It
 * checks the text tree printed by "show": object names, indented children, and quoted texts such
 * as "Living room (2)", where the bracketed number is an item count. The tests walk the home,
 * category, brand, banner and item screens and the navigation panels. They also cover the offline
 * warning, with a server started mid-test by CatalogServer.Build, and favourites kept in
 * favourites.in and refreshed at the next start. Hosts built with TestHost() and no API cover the
 * case where fetching data fails.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using UnityEngine;
using Xunit;

public class CatalogueTests
{
    [Fact]
    public void HomeShowsBannersCategoriesAndBrandsWithCounts()
    {
        using (TestHost t = new TestHost(Server.Api))
        {
            // After two seconds of loading, each banner has a picture and a Name child, and each
            // category shows its item count. Wall decor must not appear on the home list at all,
            // and the brands tab shows each brand's own total.
            string home = t.Run("wait 2", "show banners", "show CatContent");
            Assert.Contains("Banner0 picture 320x120\n    Name \"Spring sale\"", home);
            Assert.Contains("Banner2 picture 320x120\n    Name \"New floors\"", home);
            Assert.Contains("\"Living room (2)\"", home);
            Assert.Contains("\"Kids room (1)\"", home);
            Assert.DoesNotContain("Wall decor", home);
            string brands = t.Run("click catBrand/BrandsTab", "wait 1", "show BrandContent");
            Assert.Contains("\"Nordhaus (2)\"", brands);
            Assert.Contains("\"Casa Lume (2)\"", brands);
        }
    }

    [Fact]
    public void CategoryLeadsToSubcategoriesAndItemsWithoutWallItems()
    {
        using (TestHost t = new TestHost(Server.Api))
        {
            // The chosen category lists its subcategories with counts. The item grid shows each
            // item with Name, a Price ending in a dollar sign and a 64x64 picture, and must leave
            // out Wall shelf.
            string subs = t.Run("wait 2", "click \"Living room\"", "wait 1", "show SubcatContent");
            Assert.Contains("\"Sofas (1)\"", subs);
            Assert.Contains("\"Tables (3)\"", subs);
            string items = t.Run("click Tables", "wait 1", "show ItemContent");
            Assert.Contains("Birch table\n    Name \"Birch table\"\n    Price \"249$\"\n    Pic picture 64x64", items);
            Assert.Contains("Price \"310$\"", items);
            Assert.DoesNotContain("Wall shelf", items);
        }
    }

    [Fact]
    public void BrandLeadsToItsCategoriesSubcategoriesItemsAndFilter()
    {
        using (TestHost t = new TestHost(Server.Api))
        {
            // Opening a brand narrows every list to that brand. Tables shows 2 here against 3
            // under the whole catalogue, Lighting disappears, and a table of another brand is not
            // shown.
            string cats = t.Run("wait 2", "click catBrand/BrandsTab", "wait 1", "click Woodline", "wait 1", "show CatContent");
            Assert.Contains("\"Living room (1)\"", cats);
            Assert.Contains("\"Flooring (1)\"", cats);
            Assert.DoesNotContain("Lighting", cats);
            Assert.Contains("\"Tables (2)\"", t.Run("click \"Living room\"", "wait 1", "show SubcatContent"));
            string items = t.Run("click Tables", "wait 1", "show choose");
            Assert.Contains("Birch table", items);
            Assert.DoesNotContain("Glass table", items);
            // The filter button names the current brand, and its list also offers the other
            // brands. Choosing the second list entry switches the grid to that brand and closes
            // the window.
            Assert.Contains("brandFilterButton\n    Text \"Woodline\"", items);
            Assert.Contains("\"Nordhaus\"", items);
            string filtered = t.Run("click brandFilterButton", "click \"brandFilterContainer/ListEntry(Clone)#1\"", "wait 1", "show choose");
            Assert.Contains("Glass table", filtered);
            Assert.DoesNotContain("Birch table", filtered);
            Assert.Contains("Text \"Nordhaus\"", filtered);
            Assert.Contains("no active object brandFilterWindow", t.Run("show brandFilterWindow"));
            // The brand already shown only closes the window.
            Assert.Contains("Glass table", t.Run("click brandFilterButton", "click \"brandFilterContainer/ListEntry(Clone)#1\"", "show brandFilterWindow", "wait 1", "show ItemContent"));
            Assert.Contains("no active object brandFilterWindow", t.Run("show brandFilterWindow"));
            // Back to the home screen, the Categories tab lists every brand's subcategories again.
            Assert.Contains("\"Ceiling lamps (1)\"", t.Run("click back", "click catBrand/CatsTab", "wait 1", "click Lighting", "wait 1", "show SubcatContent"));
        }
    }

    [Fact]
    public void BannerShowsItsItems()
    {
        using (TestHost t = new TestHost(Server.Api))
        {
            string items = t.Run("wait 2", "click Banner2", "wait 1", "show ItemContent");
            Assert.Contains("Oak laminate", items);
            Assert.Contains("Glass table", items);
            Assert.DoesNotContain("Oslo sofa", items);
        }
    }

    [Fact]
    public void NavigationMovesUpAndBackAndTogglesThePanels()
    {
        using (TestHost t = new TestHost(Server.Api))
        {
            t.Run("wait 2", "click \"Living room\"", "wait 1");
            // Entering a category hides the cats panel, and moveup brings it back and hides
            // subcats. Reached through a brand, moveup goes from subcategories to categories and
            // then to the brand list.
            Assert.Contains("no active object cats", t.Run("show cats"));
            Assert.Contains("CatContent", t.Run("click moveup", "show cats"));
            Assert.Contains("no active object subcats", t.Run("show subcats"));
            t.Run("click catBrand/BrandsTab", "wait 1", "click Nordhaus", "wait 1", "click \"Living room\"", "wait 1");
            Assert.Contains("cats", t.Run("click moveup", "show cats"));
            Assert.Contains("BrandContent", t.Run("click moveup", "show brands"));
            t.Run("click catBrand/CatsTab", "wait 1", "click \"Living room\"", "wait 1", "click Sofas", "wait 1");
            // Back from an item list returns to the home layout, with cats and banners showing and
            // the back button gone.
            Assert.Contains("back", t.Run("show back"));
            string afterBack = t.Run("click back", "show Canvas");
            Assert.Contains("  cats\n", afterBack);
            Assert.Contains("  banners\n", afterBack);
            Assert.DoesNotContain("  back\n", afterBack);
            // Each bottom-bar button shows its panel, and OpenBrandFilter toggles the window, so a
            // second call closes it. helpNext and helpBack move between the help pages, and
            // helpClose and menuForAbout close what they opened.
            Assert.Contains("[closeItemInfo,close]", t.Run("click bottom/MenuButton", "show Canvas"));
            Assert.Contains("openinfo", t.Run("click bottom/InfoButton", "show Canvas"));
            Assert.Contains("openFavs", t.Run("click bottom/FavsButton", "show Canvas"));
            Assert.Contains("brandFilterWindow", t.Run("call UIController.UIController.OpenBrandFilter", "show brandFilterWindow"));
            Assert.Contains("no active", t.Run("call UIController.UIController.OpenBrandFilter", "show brandFilterWindow"));
            Assert.Contains("Help page 1", t.Run("click bottom/HelpButton", "show Help0"));
            Assert.Contains("Help page 2", t.Run("call UIController.UIController.helpNext", "show Help1"));
            Assert.Contains("Help page 1", t.Run("call UIController.UIController.helpBack", "show Help0"));
            Assert.Contains("no active object Help0", t.Run("call UIController.UIController.helpClose", "show Help0"));
            Assert.Contains("\"About\"", t.Run("click bottom/AboutButton", "show about"));
            Assert.Contains("no active object about", t.Run("click menuForAbout", "show about"));
            Assert.Contains("\"Partnership\"", t.Run("click bottom/PartnershipButton", "show partnership"));
            Assert.Contains("no active object partnership", t.Run("click menuForAbout", "show partnership"));
        }
    }

    [Fact]
    public async Task UnreachableServerShowsTheWarningAndRetryBringsTheDataBack()
    {
        // Binding port 0 lets the OS pick a free loopback port, and stopping the listener leaves
        // nothing on that origin. The host's first requests therefore fail until the server is
        // built on the same origin below.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        string origin = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        using (TestHost t = new TestHost(origin + "/api/"))
        {
            // The warning appears after the failed start, and its Close hides it.
            Assert.Contains("No connection", t.Run("wait 2", "show networkWarningBanner"));
            Assert.Contains("no active", t.Run("click networkWarningBanner/Close", "show networkWarningBanner"));
            // Reachable, but the probe (answered on this machine) fails: the warning comes back.
            Assert.Contains("No connection", t.Run("call UIController.UIController.checkNetworkAvailability", "wait 1", "show networkWarningBanner"));
            // With reachability set to NotReachable, the check shows the warning again.
            t.Run("click networkWarningBanner/Close", "setting reachability NotReachable", "call UIController.UIController.checkNetworkAvailability");
            Assert.Contains("No connection", t.Run("show networkWarningBanner"));
            // The server comes up: Retry fetches the missing banners and categories and hides the warning.
            WebApplication server = CatalogServer.Build(new[] { "--urls", origin });
            server.Start();
            try
            {
                t.Run("setting reachability ReachableViaLocalAreaNetwork", "click networkWarningBanner/Retry", "wait 2");
                Assert.Contains("no active", t.Run("show networkWarningBanner"));
                // Retry fills in the banners that failed at start (three, like Banner0 to Banner2
                // in the home test), fills the categories, and hides the warning.
                Assert.Equal(3, RequestMaker.Instance.banners.Length);
                Assert.Contains("\"Living room (2)\"", t.Run("show CatContent"));
                // Back leaves the brands and banners unset; Retry fetches them again.
                t.Run("click \"Living room\"", "wait 1", "click Sofas", "wait 1", "click back", "setting reachability NotReachable",
                    "call UIController.UIController.checkNetworkAvailability", "setting reachability ReachableViaLocalAreaNetwork",
                    "click networkWarningBanner/Retry", "wait 2");
                Assert.Contains("no active", t.Run("show networkWarningBanner"));
                Assert.Equal(3, RequestMaker.Instance.brands.Length);
                // The log is searched for NullReferenceException because this second Retry runs
                // after Back has left brands and banners unset.
                Assert.DoesNotContain("NullReferenceException", t.Log);
            }
            finally
            {
                await server.StopAsync();
            }
        }
    }

    [Fact]
    public void FavouritesAreSavedShownRemovedAndRefreshedAtTheNextStart()
    {
        using (TestHost t = new TestHost(Server.Api))
        {
            // Adding Oslo sofa from its info panel writes it to favourites.in under the data
            // folder, adds a favourite button and disables Add for that item. Closing the button
            // leaves the file with an empty items array.
            t.Run("wait 2", "click \"Living room\"", "wait 1", "click Sofas", "wait 1", "click \"Oslo sofa/Pic\"", "wait 1", "click ItemInfo/Add", "wait 1");
            string file = Path.Combine(t.Data, "Android/data/app/files/favourites.in");
            Assert.Contains("\"name\":\"Oslo sofa\"", File.ReadAllText(file));
            Assert.Contains("FavButton(Clone) picture 64x64", t.Run("show favContainer"));
            Assert.Contains("Add disabled", t.Run("show ItemInfo/Add"));
            Assert.DoesNotContain("FavButton", t.Run("click \"FavButton(Clone)/Close\"", "wait 1", "show favContainer"));
            Assert.Contains("{\"items\":[]}", File.ReadAllText(file));
        }
        using (TestHost t = new TestHost(Server.Api))
        {
            // At the next start the server's answer replaces the saved copy and drops what it no longer has.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "favourites.in"), "{\"items\":[{\"id\":1,\"name\":\"Old name\"},{\"id\":99,\"name\":\"Gone\"}]}");
            // The file is written before the first wait, so the start-up load reads it. Id 1 takes
            // the server's name and id 99 is dropped, leaving one entry.
            t.Run("wait 2");
            Assert.Single(Favourites.Instance.FavItems);
            Assert.Equal("Oslo sofa", Favourites.Instance.FavItems[0].name);
            // The exact string proves there is a single button whose only child is Close; clicking
            // the button opens the item in the AR item list.
            Assert.Equal("favContainer\n  FavButton(Clone) picture 64x64\n    Close\n", t.Run("show favContainer"));
            Assert.Contains("ARItem Oslo sofa", t.Run("click FavButton(Clone)", "wait 1", "show ARItemsContent"));
        }
    }

    [Fact]
    public void FavouritesStayAndShowWhenTheRefreshFails()
    {
        using (TestHost t = new TestHost())
        {
            // No API is given here, so the refresh fails, yet the saved entry is still shown and
            // the file still holds it.
            string file = Path.Combine(Application.persistentDataPath, "favourites.in");
            File.WriteAllText(file, "{\"items\":[{\"id\":1,\"name\":\"Oslo sofa\"}]}");
            Assert.Contains("FavButton(Clone)", t.Run("wait 2", "show favContainer"));
            Assert.Contains("\"name\":\"Oslo sofa\"", File.ReadAllText(file));
        }
    }

    [Fact]
    public void BackOnTheFirstHelpPageClosesHelp()
    {
        using (TestHost t = new TestHost())
        {
            // helpBack on the first page closes help, and reopening help still lets helpNext reach
            // the second page.
            t.Run("wait 0.1", "click bottom/HelpButton", "call UIController.UIController.helpBack");
            Assert.Null(t.Find("Help0"));
            Assert.Contains("Help page 2", t.Run("click bottom/HelpButton", "call UIController.UIController.helpNext", "show Help1"));
        }
    }

    [Fact]
    public void BuyOpensTheOrderAddress()
    {
        using (TestHost t = new TestHost(Server.Api))
        {
            // Birch table is reached through Banner0, and Buy records that item's address in
            // Application.openedURLs.
            t.Run("wait 2", "click Banner0", "wait 1", "click \"Birch table/Pic\"", "click ItemInfo/Buy");
            Assert.Equal(new[] { "https://shop.example/items/2" }, Application.openedURLs);
        }
    }

    [Fact]
    public void MalformedFavouritesFileStartsWithNoFavourites()
    {
        using (TestHost t = new TestHost(Server.Api))
        {
            // Content that is not JSON leaves the favourites list empty, and no favourite button
            // is shown.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "favourites.in"), "{not json");
            t.Run("wait 2");
            Assert.Empty(Favourites.Instance.FavItems);
            Assert.DoesNotContain("FavButton", t.Run("show favContainer"));
        }
    }

    [Fact]
    public void CategoryWithNoItemsGivesAnEmptyGrid()
    {
        using (TestHost t = new TestHost(Server.Api))
        {
            // Beds has zero items, so its grid has zero size and the pendingItem placeholder stays
            // inactive.
            Assert.Contains("\"Beds (0)\"", t.Run("wait 2", "click \"Kids room\"", "wait 1", "show SubcatContent"));
            Assert.Equal("ItemContent size (0.00, 0.00)\n", t.Run("click Beds", "wait 1", "show ItemContent"));
            Assert.Contains("no active object pendingItem", t.Run("show pendingItem"));
        }
    }
}
