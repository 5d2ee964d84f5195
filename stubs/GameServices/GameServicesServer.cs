// Stand-in for the game's web services (not the real servers): the products API (event tracker, feedback), the gallery API (objects) and the game API (login, register, JSON documents), all in memory on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace GameServices
{
    /// <summary>
    /// What the server was sent and keeps; tests read it through GameServicesServer.GetStore. Lock on the store
    /// object while reading it from a test.
    /// </summary>
    public class GameServicesStore
    {
        /// <summary>Each posted tracker body with "product_id" added.</summary>
        public List<JsonObject> TrackedEvents { get; } = new();
        /// <summary>Each posted feedback body with "product_id" added.</summary>
        public List<JsonObject> Feedback { get; } = new();
        /// <summary>Gallery objects by id: id, identifier, group, name, metadata, file, created_at.</summary>
        public SortedDictionary<int, JsonObject> Objects { get; } = new();
        /// <summary>File bytes of each gallery object, by id.</summary>
        public Dictionary<int, byte[]> ObjectFiles { get; } = new();
        /// <summary>Game API JSON documents by path (e.g. "/api/players/1").</summary>
        public Dictionary<string, JsonNode> Documents { get; } = new();
        /// <summary>Registered users: login name to password.</summary>
        public Dictionary<string, string> Users { get; } = new();
        /// <summary>Issued bearer tokens to login name.</summary>
        public Dictionary<string, string> Tokens { get; } = new();
        internal int nextObjectId = 1;
    }

    public static class GameServicesServer
    {
        /// <summary>
        /// Builds the app bound to http://127.0.0.1:{port} and starts it (port 0 takes a free one; app.Urls then
        /// holds the address). Stop it with app.StopAsync() / DisposeAsync().
        /// </summary>
        public static WebApplication Start(int port)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ApplicationName = typeof(GameServicesServer).Assembly.GetName().Name });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            builder.Services.AddSingleton(new GameServicesStore());
            var app = builder.Build();
            map(app, app.Services.GetRequiredService<GameServicesStore>());
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        public static GameServicesStore GetStore(this WebApplication _app) => _app.Services.GetRequiredService<GameServicesStore>();

        static void map(WebApplication app, GameServicesStore store)
        {
            // Products API
            app.MapPost("/api/v1/products/{id:int}/track", (int id, HttpRequest req) => record(store, store.TrackedEvents, id, req));
            app.MapPost("/api/v1/products/{id:int}/feedback", (int id, HttpRequest req) => record(store, store.Feedback, id, req));

            // Gallery API
            app.MapPost("/api/v1/objects", async (HttpRequest req) =>
            {
                if (!req.HasFormContentType)
                {
                    return error(400, "Multipart form data expected.");
                }

                var form = await req.ReadFormAsync();
                var file = form.Files["file"];
                JsonObject metadata;
                try
                {
                    metadata = JsonNode.Parse(string.IsNullOrEmpty(form["metadata"]) ? "{}" : form["metadata"].ToString()) as JsonObject;
                }
                catch (JsonException)
                {
                    metadata = null;
                }

                if (string.IsNullOrEmpty(form["identifier"]) || string.IsNullOrEmpty(form["group"]) || file == null || metadata == null)
                {
                    return error(422, "identifier, group, file and JSON metadata are required.");
                }

                var bytes = new MemoryStream();
                await file.CopyToAsync(bytes);
                lock (store)
                {
                    int id = store.nextObjectId++;
                    var obj = new JsonObject
                    {
                        ["id"] = id,
                        ["identifier"] = form["identifier"].ToString(),
                        ["group"] = form["group"].ToString(),
                        ["name"] = form["name"].ToString(),
                        ["metadata"] = metadata,
                        ["file"] = new JsonObject { ["name"] = file.FileName, ["mime_type"] = file.ContentType, ["size"] = bytes.Length },
                        ["created_at"] = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture),
                    };
                    store.Objects[id] = obj;
                    store.ObjectFiles[id] = bytes.ToArray();
                    return json(201, new JsonObject { ["data"] = obj.DeepClone() });
                }
            });

            app.MapGet("/api/v1/objects", (HttpRequest req) =>
            {
                var q = req.Query;
                var metadataFilters = q["filter[metadata]"].Where(f => !string.IsNullOrEmpty(f)).Select(f => f.Split('|', 2)).ToList();
                lock (store)
                {
                    IEnumerable<JsonObject> found = store.Objects.Values
                        .Where(o => string.IsNullOrEmpty(q["filter[identifier]"]) || (string)o["identifier"] == q["filter[identifier]"])
                        .Where(o => string.IsNullOrEmpty(q["filter[group]"]) || (string)o["group"] == q["filter[group]"])
                        .Where(o => metadataFilters.All(f => o["metadata"][f[0]]?.ToString() == (f.Length > 1 ? f[1] : "")));

                    // Ids grow with creation time, so they break ties between objects made in the same tick.
                    string sort = q["sort"];
                    if (sort == "-created_at")
                    {
                        found = found.OrderByDescending(o => (string)o["created_at"], StringComparer.Ordinal).ThenByDescending(o => (int)o["id"]);
                    }
                    else if (sort == "created_at")
                    {
                        found = found.OrderBy(o => (string)o["created_at"], StringComparer.Ordinal).ThenBy(o => (int)o["id"]);
                    }

                    if (int.TryParse(q["per_page"], out int perPage) && perPage >= 0)
                    {
                        found = found.Take(perPage);
                    }

                    return json(200, new JsonObject { ["data"] = new JsonArray(found.Select(o => o.DeepClone()).ToArray()) });
                }
            });

            app.MapDelete("/api/v1/objects/{id:int}", (int id) =>
            {
                lock (store)
                {
                    if (!store.Objects.Remove(id, out var obj))
                    {
                        return error(404, $"Object {id} not found.");
                    }

                    store.ObjectFiles.Remove(id);
                    return json(200, new JsonObject { ["data"] = obj });
                }
            });

            app.MapPost("/api/v1/objects/{id:int}/update/confirm-admin-choice", (int id) =>
            {
                lock (store)
                {
                    if (!store.Objects.TryGetValue(id, out var obj))
                    {
                        return error(404, $"Object {id} not found.");
                    }

                    // The editor-choice list asks for filter[metadata]=admin_choice|1.
                    obj["metadata"]["admin_choice"] = 1;
                    return json(200, new JsonObject { ["data"] = obj.DeepClone() });
                }
            });

            // Game API: login and register answer {"token": ...}; other routes keep JSON documents by path.
            app.MapPost("/api/register", async (HttpRequest req) =>
            {
                var (user, password) = credentials(await readJson(req));
                if (user == null || password == null)
                {
                    return error(422, "username (or email) and password are required.");
                }

                lock (store)
                {
                    if (store.Users.ContainsKey(user))
                    {
                        return error(422, $"User {user} already exists.");
                    }

                    store.Users[user] = password;
                    return json(200, issueToken(store, user));
                }
            });

            app.MapPost("/api/login", async (HttpRequest req) =>
            {
                var (user, password) = credentials(await readJson(req));
                lock (store)
                {
                    if (user == null || !store.Users.TryGetValue(user, out var known) || known != password)
                    {
                        return error(401, "Invalid credentials.");
                    }

                    return json(200, issueToken(store, user));
                }
            });

            // Reads are open; writes need a bearer token from login/register, and a token that is sent must be valid.
            app.MapMethods("/api/{**path}", new[] { "GET", "POST", "PUT", "DELETE" }, async (HttpRequest req) =>
            {
                string auth = req.Headers.Authorization;
                bool isWrite = req.Method != "GET";
                lock (store)
                {
                    if ((isWrite || auth != null) && (auth == null || !auth.StartsWith("Bearer ") || !store.Tokens.ContainsKey(auth.Substring(7))))
                    {
                        return Results.Text("Unauthorized: missing or invalid bearer token.", "text/plain", statusCode: 401);
                    }
                }

                string path = req.Path.Value.TrimEnd('/');
                JsonNode body = null;
                if (req.Method == "POST" || req.Method == "PUT")
                {
                    body = await readJson(req);
                    if (body == null)
                    {
                        return error(400, "Body must be JSON.");
                    }
                }

                lock (store)
                {
                    switch (req.Method)
                    {
                        case "GET":
                            return store.Documents.TryGetValue(path, out var doc) ? json(200, doc.DeepClone()) : error(404, $"Nothing stored at {path}.");
                        case "DELETE":
                            return store.Documents.Remove(path, out var removed) ? json(200, removed) : error(404, $"Nothing stored at {path}.");
                        default:
                            store.Documents[path] = body;
                            return json(200, body.DeepClone());
                    }
                }
            });
        }

        static async Task<IResult> record(GameServicesStore store, List<JsonObject> list, int productId, HttpRequest req)
        {
            if (await readJson(req) is not JsonObject body)
            {
                return error(400, "Body must be a JSON object.");
            }

            lock (store)
            {
                body["id"] = list.Count + 1;
                body["product_id"] = productId;
                list.Add(body);
                return json(201, new JsonObject { ["data"] = body.DeepClone() });
            }
        }

        /// <summary>Empty body reads as {}; anything not JSON reads as null.</summary>
        static async Task<JsonNode> readJson(HttpRequest req)
        {
            string text = await new StreamReader(req.Body).ReadToEndAsync();
            try
            {
                return string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static (string, string) credentials(JsonNode body)
        {
            var user = body?["username"] ?? body?["email"];
            return (user?.GetValueKind() == JsonValueKind.String ? (string)user : null,
                    body?["password"]?.GetValueKind() == JsonValueKind.String ? (string)body["password"] : null);
        }

        static JsonObject issueToken(GameServicesStore store, string user)
        {
            string token = Guid.NewGuid().ToString("N");
            store.Tokens[token] = user;
            return new JsonObject { ["token"] = token, ["user"] = new JsonObject { ["username"] = user } };
        }

        static IResult json(int status, JsonNode body) => Results.Text(body?.ToJsonString() ?? "null", "application/json", statusCode: status);

        static IResult error(int status, string message) => json(status, new JsonObject { ["message"] = message });
    }
}
