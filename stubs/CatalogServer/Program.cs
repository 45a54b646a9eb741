// Stand-in for the catalogue server: a small working replacement on the SDK's own web server. It
// serves the paths the app calls from one data file (catalog.json), filters and counts from the
// data, makes picture and model addresses absolute with its own address, and serves the blank
// placeholder pictures and model files under files/. An unknown path or id answers 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

public static class CatalogServer
{
    public static void Main(string[] args) { Build(args).Run(); }

    /// <summary>The server, not yet started; args as for the command line (--urls ...).</summary>
    public static WebApplication Build(string[] args)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        WebApplication app = builder.Build();
        string folder = AppContext.BaseDirectory;
        JsonNode data = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "catalog.json")));
        List<JsonNode> brands = data["brands"].AsArray().ToList(), categories = data["categories"].AsArray().ToList();
        List<JsonNode> subcategories = data["subcategories"].AsArray().ToList(), items = data["items"].AsArray().ToList();
        List<JsonNode> banners = data["banners"].AsArray().ToList();

        int Id(JsonNode n, string key = "id") { return (int)n[key]; }
        JsonNode ById(List<JsonNode> list, int id) { return list.FirstOrDefault(n => Id(n) == id); }
        int CategoryOf(JsonNode item) { return Id(ById(subcategories, Id(item, "subcategory_id")), "category_id"); }
        string Absolute(HttpRequest r, JsonNode url) { return r.Scheme + "://" + r.Host + "/" + (string)url; }

        JsonObject Item(HttpRequest r, JsonNode i)
        {
            JsonObject o = i.DeepClone().AsObject();
            o["image_url"] = Absolute(r, i["image_url"]);
            o["android_metadata_url"] = Absolute(r, i["android_metadata_url"]);
            return o;
        }
        IEnumerable<JsonNode> Items(HttpRequest r, IEnumerable<JsonNode> list) { return list.Select(i => (JsonNode)Item(r, i)); }
        JsonObject Subcategory(HttpRequest r, JsonNode s, IEnumerable<JsonNode> from)
        {
            List<JsonNode> own = from.Where(i => Id(i, "subcategory_id") == Id(s)).ToList();
            return new JsonObject { ["id"] = Id(s), ["name"] = (string)s["name"], ["description"] = (string)s["description"], ["item_count"] = own.Count, ["items"] = new JsonArray(Items(r, own).ToArray()) };
        }
        // A category carries the subcategories that hold items of the given set (all of its own without a filter).
        JsonObject Category(HttpRequest r, JsonNode c, List<JsonNode> from, bool filtered)
        {
            JsonNode[] subs = subcategories.Where(s => Id(s, "category_id") == Id(c) && (!filtered || from.Any(i => Id(i, "subcategory_id") == Id(s))))
                .Select(s => (JsonNode)Subcategory(r, s, from)).ToArray();
            return new JsonObject { ["id"] = Id(c), ["name"] = (string)c["name"], ["description"] = (string)c["description"], ["subcategories_count"] = subs.Length, ["subcategories"] = new JsonArray(subs) };
        }
        JsonObject Brand(JsonNode b)
        {
            int count = items.Where(i => Id(i, "brand_id") == Id(b)).Select(CategoryOf).Distinct().Count();
            return new JsonObject { ["id"] = Id(b), ["name"] = (string)b["name"], ["categories_count"] = count };
        }
        IResult Answer(string key, IEnumerable<JsonNode> list) { return Results.Text(new JsonObject { [key] = new JsonArray(list.ToArray()) }.ToJsonString(), "application/json"); }
        List<JsonNode> OfBrand(int b) { return items.Where(i => Id(i, "brand_id") == b).ToList(); }

        app.MapGet("/", () => "catalogue server");
        app.MapGet("/api/banners", (HttpRequest r) => Answer("banners", banners.Select(b => (JsonNode)new JsonObject { ["id"] = Id(b), ["name"] = (string)b["name"], ["image_url"] = Absolute(r, b["image_url"]) })));
        app.MapGet("/api/categories", (HttpRequest r) => Answer("categories", categories.Select(c => (JsonNode)Category(r, c, items, false))));
        app.MapGet("/api/categories/brand_id/{b:int}", (HttpRequest r, int b) => ById(brands, b) == null ? Results.NotFound()
            : Answer("categories", categories.Where(c => OfBrand(b).Any(i => CategoryOf(i) == Id(c))).Select(c => (JsonNode)Category(r, c, OfBrand(b), true))));
        app.MapGet("/api/subcategories", (HttpRequest r, int category_id) => ById(categories, category_id) == null ? Results.NotFound()
            : Answer("subcategories", subcategories.Where(s => Id(s, "category_id") == category_id).Select(s => (JsonNode)Subcategory(r, s, items))));
        app.MapGet("/api/subcategories/category_id/{c:int}/brand_id/{b:int}", (HttpRequest r, int c, int b) => ById(categories, c) == null || ById(brands, b) == null ? Results.NotFound()
            : Answer("subcategories", subcategories.Where(s => Id(s, "category_id") == c && OfBrand(b).Any(i => Id(i, "subcategory_id") == Id(s))).Select(s => (JsonNode)Subcategory(r, s, OfBrand(b)))));
        app.MapGet("/api/brands", () => Answer("brands", brands.Select(b => (JsonNode)Brand(b))));
        app.MapGet("/api/brands/subcategory_id/{s:int}", (int s) => ById(subcategories, s) == null ? Results.NotFound()
            : Answer("brands", brands.Where(b => OfBrand(Id(b)).Any(i => Id(i, "subcategory_id") == s)).Select(b => (JsonNode)Brand(b))));
        app.MapGet("/api/items", (HttpRequest r, int? category_id, int? subcategory_id, int? brand_id) =>
            (category_id != null && ById(categories, category_id.Value) == null) || (subcategory_id != null && ById(subcategories, subcategory_id.Value) == null)
            || (brand_id != null && ById(brands, brand_id.Value) == null) ? Results.NotFound()
            : Answer("items", Items(r, items.Where(i => (category_id == null || CategoryOf(i) == category_id) && (subcategory_id == null || Id(i, "subcategory_id") == subcategory_id)
                && (brand_id == null || Id(i, "brand_id") == brand_id)))));
        app.MapPost("/api/items", (HttpRequest r) =>
        {
            HashSet<string> ids = new HashSet<string>(((string)r.Form["ids"] ?? "").Split(','));
            return Answer("items", Items(r, items.Where(i => ids.Contains(Id(i).ToString()))));
        });
        app.MapGet("/api/banner/{n:int}", (HttpRequest r, int n) => ById(banners, n) == null ? Results.NotFound()
            : Answer("items", Items(r, ById(banners, n)["items"].AsArray().Select(id => ById(items, (int)id)))));
        app.MapGet("/files/{**path}", (string path) =>
        {
            string file = Path.Combine(folder, "files", path);
            return File.Exists(file) ? Results.File(file) : Results.NotFound();
        });
        return app;
    }
}
