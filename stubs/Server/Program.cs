// Stand-in for the portal's web API (a WordPress site with its own wp-json/v1 routes), which can't
// be had here. Every answer is computed from data.json and from what the app's requests have built
// in memory for the life of the process: subscriptions, read and cleared notifications, contact
// messages. Start: dotnet run --project stubs/Server -- --urls http://127.0.0.1:PORT
using System.Text.Json;
using System.Text.Json.Nodes;

namespace DallaLio.Server
{
    public static class PortalServer
    {
        public static void Main(string[] args) => Create(args).Run();

        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.ClearProviders();
            var app = builder.Build();
            var portal = new Portal(JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))));

            app.MapGet("/wp-json/v1/taxonomies", (string lang) => Ok(portal.Taxonomies(lang)));
            app.MapGet("/wp-json/wp/v2/events_schemes/categories", () => Ok(portal.CategoryTree(0, null, false)));
            app.MapGet("/wp-json/v1/pages/{id:int}", (int id, string lang) =>
                portal.Page(id, lang) is JsonObject page ? Ok(page) : Refuse(404, "Page not found"));
            app.MapGet("/wp-json/v1/events-schemes/{id:int}/related", (int id) =>
                portal.Related(id) is JsonArray related ? Ok(related) : Refuse(404, "Event or scheme not found"));
            app.MapGet("/wp-json/v1/subscribers/{id}", (string id, string format) =>
                Ok(format == "complete" ? portal.CompleteSubscriptions(id) : portal.Subscriptions(id)));
            app.MapPost("/wp-json/v1/subscribers", async (HttpRequest request) =>
            {
                var body = await Body(request);
                var refusal = portal.Subscribe(Field(body, "subscriber_id"), Field(body, "type"), Field(body, "id"));
                return refusal == null ? Ok("Subscribed successfully") : Refuse(400, refusal);
            });
            app.MapDelete("/wp-json/v1/subscribers", async (HttpRequest request) =>
            {
                var body = await Body(request);
                return portal.Unsubscribe(Field(body, "subscriber_id"), Field(body, "type"), Field(body, "id"))
                    ? Ok("Unsubscribed successfully") : Refuse(404, "Subscription not found");
            });
            app.MapDelete("/wp-json/v1/subscribers/{id}/all", (string id) => Ok(portal.UnsubscribeAll(id) + " subscriptions removed"));
            app.MapGet("/wp-json/v1/subscribers/{id}/notifications", (string id) => Ok(portal.Notifications(id)));
            app.MapGet("/wp-json/v1/subscribers/{id}/unread-count", (string id) =>
                Ok(portal.Notifications(id).Count(n => (string)n["is_read"] == "0").ToString()));
            app.MapPost("/wp-json/v1/read-Allnotification", async (HttpRequest request) =>
                Ok(portal.MarkRead(Field(await Body(request), "subscriber_id")) + " notifications read"));
            app.MapPost("/wp-json/v1/subscribers/{id}/clear", (string id) => Ok(portal.Clear(id) + " notifications cleared"));
            app.MapPost("/wp-json/v1/contact", async (HttpRequest request) =>
            {
                var body = await Body(request);
                var fields = new[] { "fullname", "email", "message_type", "subject", "message" };
                if (fields.Any(f => string.IsNullOrWhiteSpace(Field(body, f))))
                    return Refuse(400, "Every field of the form is needed");
                portal.Contacts.Add(fields.ToDictionary(f => f, f => Field(body, f)));
                return Ok("Thank you " + Field(body, "fullname") + ", your message has been received.");
            });
            app.MapGet("/wp-json/v1/contact", () => Ok(JsonSerializer.SerializeToNode(portal.Contacts)));
            return app;
        }

        static IResult Ok(object data) => Results.Json(new { status = "success", data });

        static IResult Refuse(int code, string message) => Results.Json(new { status = "error", data = message }, statusCode: code);

        static async Task<JsonObject> Body(HttpRequest request)
        {
            try { return JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync()) as JsonObject ?? new JsonObject(); }
            catch (JsonException) { return new JsonObject(); }
        }

        static string Field(JsonObject body, string name) => body[name]?.ToString();
    }

    /// <summary>
    /// The portal's data and the state the app's requests build.
    /// </summary>
    class Portal
    {
        static readonly string[] Types = { "category", "event_scheme", "area_interest" };
        readonly JsonNode data;
        readonly Dictionary<string, List<(string Type, string Id)>> subscriptions = new();
        readonly Dictionary<string, HashSet<int>> read = new(), cleared = new();
        public readonly List<Dictionary<string, string>> Contacts = new();

        public Portal(JsonNode data) => this.data = data;

        IEnumerable<JsonNode> All(string name) => data[name].AsArray();

        static string Text(JsonNode node, string lang) => node == null ? null : (string)(node[lang] ?? node["en"]);

        static JsonNode Localized(JsonNode node, string lang) => node == null ? null : (node[lang] ?? node["en"]).DeepClone();

        static int Id(JsonNode node) => (int)node["id"];

        static bool Has(JsonNode post, string list, int id) => post[list].AsArray().Any(x => (int)x == id);

        JsonObject Interest(JsonNode interest, string lang) => new()
        {
            ["id"] = Id(interest), ["name"] = Text(interest["name"], lang), ["image"] = (string)interest["image"]
        };

        JsonObject Post(JsonNode post, string lang)
        {
            var result = new JsonObject
            {
                ["id"] = Id(post),
                ["title"] = Text(post["title"], lang),
                ["content"] = Text(post["content"], lang),
                ["status"] = Text(post["status"], lang),
                ["notes"] = Text(post["notes"], lang),
                ["co_financing"] = Text(post["co_financing"], lang),
                ["budget"] = Localized(post["budget"], lang),
                ["interest"] = new JsonArray(All("interests").Where(i => Has(post, "interests", Id(i))).Select(i => (JsonNode)Interest(i, lang)).ToArray())
            };
            foreach (var name in new[] { "video_url", "featured_image", "image_url", "email", "telephone", "address", "url" })
                result[name] = post[name]?.DeepClone();
            return result;
        }

        JsonArray Posts(Func<JsonNode, bool> which, string lang) =>
            new(All("posts").Where(which).Select(p => (JsonNode)Post(p, lang)).ToArray());

        public JsonArray CategoryTree(int parent, string lang, bool withPosts) =>
            new(All("categories").Where(c => (int)c["parent"] == parent).Select(c =>
            {
                var node = new JsonObject
                {
                    ["id"] = Id(c), ["name"] = Text(c["name"], lang ?? "en"), ["image"] = (string)c["image"],
                    ["children"] = CategoryTree(Id(c), lang, withPosts)
                };
                if (withPosts)
                    node["posts"] = Posts(p => Has(p, "categories", Id(c)), lang);
                return (JsonNode)node;
            }).ToArray());

        public JsonObject Taxonomies(string lang) => new()
        {
            ["main_category"] = CategoryTree(0, lang ?? "en", true),
            ["interest"] = new JsonArray(All("interests").Select(i =>
            {
                var node = Interest(i, lang ?? "en");
                node["children"] = new JsonArray();
                node["posts"] = Posts(p => Has(p, "interests", Id(i)), lang ?? "en");
                return (JsonNode)node;
            }).ToArray())
        };

        public JsonObject Page(int id, string lang)
        {
            var page = All("pages").FirstOrDefault(p => Id(p) == id);
            if (page == null)
                return null;
            lang ??= "en";
            return new JsonObject
            {
                ["id"] = id,
                ["title"] = Text(page["title"], lang),
                ["content"] = Text(page["content"], lang),
                ["slider"] = page["slider"].DeepClone(),
                ["icons"] = new JsonArray(page["icons"].AsArray().Select(i => (JsonNode)new JsonObject
                {
                    ["image"] = (string)i["image"], ["title"] = Text(i["title"], lang),
                    ["subtitle"] = Text(i["subtitle"], lang), ["link"] = (string)i["link"]
                }).ToArray())
            };
        }

        public JsonArray Related(int id)
        {
            var post = All("posts").FirstOrDefault(p => Id(p) == id);
            if (post == null)
                return null;
            return Posts(p => Id(p) != id && (p["interests"].AsArray().Any(i => Has(post, "interests", (int)i))
                || p["categories"].AsArray().Any(c => Has(post, "categories", (int)c))), "en");
        }

        /// <summary>
        /// The subscriber's entry of a state map, made empty on first use.
        /// </summary>
        static T Entry<T>(Dictionary<string, T> map, string subscriber) where T : new()
        {
            lock (map)
            {
                if (!map.TryGetValue(subscriber, out var entry))
                    map[subscriber] = entry = new();
                return entry;
            }
        }

        List<(string Type, string Id)> Of(string subscriber) => Entry(subscriptions, subscriber);

        public JsonObject Subscriptions(string subscriber)
        {
            var result = new JsonObject();
            foreach (var type in Types)
                result[type] = new JsonArray(Of(subscriber).Where(s => s.Type == type).Select(s => (JsonNode)s.Id).ToArray());
            return result;
        }

        JsonNode Item(string type, string id) => int.TryParse(id, out var n) ? type switch
        {
            "category" => All("categories").FirstOrDefault(c => Id(c) == n),
            "event_scheme" => All("posts").FirstOrDefault(p => Id(p) == n),
            "area_interest" => All("interests").FirstOrDefault(i => Id(i) == n),
            _ => null
        } : null;

        public JsonArray CompleteSubscriptions(string subscriber) =>
            new(Of(subscriber).Select((s, index) =>
            {
                var item = Item(s.Type, s.Id);
                return (JsonNode)new JsonObject
                {
                    ["id"] = index + 1, ["object_id"] = int.Parse(s.Id), ["object_type"] = s.Type,
                    ["title"] = Text(item["name"] ?? item["title"], "en"),
                    ["image"] = (string)(item["image"] ?? item["featured_image"]) is { Length: > 0 } image ? image : null
                };
            }).ToArray());

        public string Subscribe(string subscriber, string type, string id)
        {
            if (string.IsNullOrEmpty(subscriber))
                return "A subscriber id is needed";
            if (!Types.Contains(type) || Item(type, id) == null)
                return "There is no " + (type ?? "item") + " " + id + " to subscribe to";
            var list = Of(subscriber);
            lock (list)
            {
                if (list.Contains((type, id)))
                    return "Already subscribed";
                list.Add((type, id));
            }
            return null;
        }

        public bool Unsubscribe(string subscriber, string type, string id)
        {
            var list = Of(subscriber ?? "");
            lock (list)
                return list.Remove((type, id));
        }

        public int UnsubscribeAll(string subscriber)
        {
            var list = Of(subscriber);
            lock (list)
            {
                var count = list.Count;
                list.Clear();
                return count;
            }
        }

        public List<JsonObject> Notifications(string subscriber)
        {
            var tags = Of(subscriber).Select(s => s.Type + "_" + s.Id).Append("user_").ToHashSet();
            var readSet = Entry(read, subscriber);
            var clearedSet = Entry(cleared, subscriber);
            return All("notifications")
                .Where(n => tags.Contains((string)n["tag"]) && !clearedSet.Contains(Id(n)))
                .OrderByDescending(n => (string)n["date"])
                .Select(n => new JsonObject
                {
                    ["id"] = Id(n), ["post_title"] = (string)n["title"], ["meta_value"] = (string)n["message"],
                    ["date"] = (string)n["date"], ["is_read"] = readSet.Contains(Id(n)) ? "1" : "0"
                }).ToList();
        }

        public int MarkRead(string subscriber)
        {
            var ids = Notifications(subscriber ?? "").Select(n => (int)n["id"]).ToList();
            Entry(read, subscriber ?? "").UnionWith(ids);
            return ids.Count;
        }

        public int Clear(string subscriber)
        {
            var ids = Notifications(subscriber).Select(n => (int)n["id"]).ToList();
            Entry(cleared, subscriber).UnionWith(ids);
            return ids.Count;
        }
    }
}
