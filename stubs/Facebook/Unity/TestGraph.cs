// Stand-in for the Facebook Graph API: answers the game's queries from the stand-in's own test account
// (a test user, three friends who play, two who do not). Pictures are fetched from the game server stand-in
// (GAME_SERVER_URL) when one is running, as no outside host is reachable.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    internal static class TestGraph
    {
        public const string UserId = "100000000000001";
        public const string UserName = "Tess Tester";
        public const string Email = "tess.tester@example.com";

        private static readonly string[][] FriendsWhoPlay =
        {
            new[] { "100000000000002", "Robin Player" },
            new[] { "100000000000003", "Kim Stacker" },
            new[] { "100000000000004", "Alex Dropper" },
        };

        private static readonly string[] InvitableFriendTokens = { "invitable-token-1", "invitable-token-2" };

        private static int _nextObjectId = 1;

        public static void Reset() => _nextObjectId = 1;

        public static string NewId() => (9000000000 + _nextObjectId++).ToString();

        public static Result Answer(string query, HttpMethod method, IDictionary<string, string> formData)
        {
            var token = AccessToken.CurrentAccessToken;
            if (token == null)
                return Result.Failed("An active access token must be used to query information about the current user.");

            var split = query.TrimStart('/').Split('?');
            var path = split[0];
            var parameters = ParseQuery(split.Length > 1 ? split[1] : string.Empty);
            var segments = path.Split('/');
            var permissions = new HashSet<string>(token.Permissions);

            // Any single-segment DELETE succeeds without checking that the object exists, whereas
            // the Graph API errors on unknown ids.
            if (method == HttpMethod.DELETE && segments.Length == 1)
                return Result.Ok(new Dictionary<string, object> { { "success", true } });
            if (method == HttpMethod.POST && segments.Length == 2 && segments[0] == "me" && segments[1].Contains(":"))
            {
                if (!permissions.Contains("publish_actions"))
                    return Result.Failed("(#200) Requires extended permission: publish_actions");
                return Result.Ok(new Dictionary<string, object> { { "id", NewId() } });
            }
            if (method != HttpMethod.GET)
                return Result.Failed("(#100) Unsupported " + method + " request.");

            if (path == "me")
                return Result.Ok(Me(Fields(parameters), permissions));
            if (path == "me/friends")
            {
                if (!permissions.Contains("user_friends")) return Result.Ok(List(new List<object>()));
                return Result.Ok(List(FriendsWhoPlay.Select(f => (object)new Dictionary<string, object>
                {
                    { "id", f[0] },
                    { "name", f[1] },
                    { "picture", Picture(f[0]) },
                }).ToList()));
            }
            if (path == "me/invitable_friends")
                return Result.Ok(List(InvitableFriendTokens.Select(t => (object)new Dictionary<string, object> { { "id", t } }).ToList()));
            if (path == "me/permissions")
                return Result.Ok(List(permissions.Select(p => (object)new Dictionary<string, object> { { "permission", p }, { "status", "granted" } }).ToList()));
            if (path == "me/apprequests")
                return Result.Ok(List(new List<object>()));
            // In the Graph API, /{id}/picture without redirect=false answers with the image
            // itself. Here the raw result is the picture JSON, and Texture is a blank texture of
            // the requested size, at least 1 by 1, while data.width and data.height stay 50.
            if (segments.Length == 2 && segments[1] == "picture")
            {
                var id = segments[0] == "me" ? UserId : segments[0];
                if (id != UserId && FriendsWhoPlay.All(f => f[0] != id))
                    return Result.Failed("(#803) Some of the aliases you requested do not exist: " + id);
                int.TryParse(parameters.TryGetValue("width", out var w) ? w : "50", out var width);
                int.TryParse(parameters.TryGetValue("height", out var h) ? h : "50", out var height);
                var result = Result.Ok(Picture(id));
                result.Texture = new Texture2D(Math.Max(width, 1), Math.Max(height, 1));
                return result;
            }
            return Result.Failed("(#803) Some of the aliases you requested do not exist: " + path);
        }

        private static Dictionary<string, object> Me(HashSet<string> fields, HashSet<string> permissions)
        {
            var all = new Dictionary<string, object>
            {
                { "id", UserId },
                { "name", UserName },
                { "first_name", "Tess" },
                { "gender", "female" },
                { "email", Email },
                { "currency", new Dictionary<string, object> { { "user_currency", "USD" }, { "currency_offset", 100 } } },
                { "third_party_id", "test-third-party-id-1" },
                { "age_range", new Dictionary<string, object> { { "min", 21 } } },
                { "locale", "en_US" },
                { "picture", Picture(UserId) },
            };
            if (!permissions.Contains("email")) all.Remove("email");
            if (fields.Count == 0) fields = new HashSet<string> { "name" };
            return all.Where(p => p.Key == "id" || fields.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value);
        }

        private static Dictionary<string, object> Picture(string id) => new Dictionary<string, object>
        {
            { "data", new Dictionary<string, object>
                {
                    { "url", Environment.GetEnvironmentVariable("GAME_SERVER_URL") is string server ? server + "/avatar/" + id + ".png" : "https://graph.example.test/" + id + "/picture.png" },
                    { "is_silhouette", false },
                    { "width", 50 },
                    { "height", 50 },
                }
            }
        };

        private static Dictionary<string, object> List(List<object> data) => new Dictionary<string, object>
        {
            { "data", data },
            { "summary", new Dictionary<string, object> { { "total_count", data.Count } } },
        };

        private static Dictionary<string, string> ParseQuery(string query)
        {
            var result = new Dictionary<string, string>();
            foreach (var pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var index = pair.IndexOf('=');
                if (index < 0) result[pair] = string.Empty;
                else result[pair.Substring(0, index)] = Uri.UnescapeDataString(pair.Substring(index + 1));
            }
            return result;
        }

        private static HashSet<string> Fields(Dictionary<string, string> parameters)
        {
            var names = new HashSet<string>();
            if (!parameters.TryGetValue("fields", out var fields)) return names;
            int depth = 0, start = 0;
            // Field expansions and modifiers such as picture{url} or picture.width(100) are cut to
            // their base name. The whole default object is then returned, where the Graph API
            // would return only the requested subfields and size.
            for (int i = 0; i <= fields.Length; i++)
            {
                var c = i < fields.Length ? fields[i] : ',';
                if (c == '{' || c == '(') depth++;
                else if (c == '}' || c == ')') depth--;
                else if (c == ',' && depth == 0)
                {
                    var name = fields.Substring(start, i - start).Trim();
                    var end = name.IndexOfAny(new[] { '{', '.', '(' });
                    names.Add(end < 0 ? name : name.Substring(0, end));
                    start = i + 1;
                }
            }
            return names;
        }
    }
}
