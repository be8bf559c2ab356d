// Stand-in for the game server's endpoints: users, sessions, profiles and leaderboards kept in memory, the game config,
// and the users with their devices kept in a file (when given one) that a later start reads back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// A client error answered as {"errorCode": Code, "message": Message} with HTTP Status.
    public sealed class ApiError : Exception
    {
        public int Status { get; }
        public int Code { get; }

        public ApiError(int status, int code, string message) : base(message)
        {
            Status = status;
            Code = code;
        }
    }

    sealed class User
    {
        public string Id, FacebookId, Name = "Guest", Email, AvatarUrl, Country;
        public int HighScore, StarCount;
        public DateTime Registered = DateTime.UtcNow;
        public JsonObject Profile;
    }

    sealed class Api
    {
        // Codes from Assets.Scripts.Data.ErrorCode, plus 100 (unknown user at login).
        const int MissingUserData = 1, InvalidUserSession = 2, MissingUserId = 3, MissingDeviceUniqueId = 5,
            MissingUserName = 8, MissingPlatformUserId = 10, NotImplemented = -10, UserNotRegistered = 210, UnknownUser = 100;

        static readonly JsonSerializerOptions FileOptions = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        readonly object _lock = new object();
        readonly string _file;
        List<User> _users = new List<User>();
        Dictionary<string, string> _deviceToUser = new Dictionary<string, string>();
        readonly Dictionary<string, string> _tokenToUser = new Dictionary<string, string>();
        int _nextId = 1;

        /// What the file keeps: the users and the devices they registered from.
        sealed class Saved
        {
            public int NextId;
            public List<User> Users;
            public Dictionary<string, string> Devices;
        }

        public Api(string file)
        {
            _file = file;
            if (file == null || !File.Exists(file))
                return;
            var saved = JsonSerializer.Deserialize<Saved>(File.ReadAllText(file), FileOptions);
            (_nextId, _users, _deviceToUser) = (saved.NextId, saved.Users, saved.Devices);
        }

        public (int, JsonObject) Handle(string path, Dictionary<string, string> form, string token)
        {
            lock (_lock)
            {
                var answer = Route(path, form, token);
                if (_file != null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_file)));
                    File.WriteAllText(_file, JsonSerializer.Serialize(new Saved { NextId = _nextId, Users = _users, Devices = _deviceToUser }, FileOptions));
                }
                return answer;
            }
        }

        (int, JsonObject) Route(string path, Dictionary<string, string> form, string token)
        {
            switch (path)
            {
                case "/user/checkUserExist": return (200, CheckUserExist(form));
                case "/user/registerUser": return (200, RegisterUser(form));
                case "/user/loginUser": return (200, LoginUser(form));
                case "/user/facebookOverride": return (200, FacebookOverride(Session(token), form));
                case "/user/syncUserData": return (200, SyncUserData(Session(token), form));
                case "/user/updateUserName": return (200, UpdateUserName(Session(token), form));
                case "/user/deleteByUserId": return (200, DeleteByUserId(form));
                case "/ranking/getGeneralLeaderboard": return (200, Leaderboard(Session(token), u => true));
                case "/ranking/getLocalLeaderboard": return (200, LocalLeaderboard(Session(token)));
                case "/ranking/getChapterLeaderboard": return (200, FriendsLeaderboard(Session(token), form));
                case "/data/getGameDataFile": return (200, GameDataFile());
                default: throw new ApiError(404, NotImplemented, "unknown path " + path);
            }
        }

        /// The game config the server announces: the file GAME_CONFIG_FILE names, else the one the game ships.
        static JsonObject GameDataFile() =>
            (JsonObject)JsonNode.Parse(File.ReadAllText(Environment.GetEnvironmentVariable("GAME_CONFIG_FILE") ?? Path.Combine(AppContext.BaseDirectory, "GameConfig.json")));

        JsonObject CheckUserExist(Dictionary<string, string> form)
        {
            string device = Required(form, "deviceUniqueId", MissingDeviceUniqueId);
            if (!_deviceToUser.TryGetValue(device, out var id))
                throw new ApiError(404, UserNotRegistered, "no user for this device");
            return new JsonObject { ["id"] = id };
        }

        JsonObject RegisterUser(Dictionary<string, string> form)
        {
            string device = Required(form, "deviceUniqueId", MissingDeviceUniqueId);
            var user = new User { Id = (_nextId++).ToString() };
            if (form.TryGetValue("userName", out var name) && name != "")
                user.Name = name;
            _users.Add(user);
            _deviceToUser[device] = user.Id;
            return new JsonObject { ["id"] = user.Id };
        }

        JsonObject LoginUser(Dictionary<string, string> form)
        {
            form.TryGetValue("userId", out var id);
            var user = _users.FirstOrDefault(u => u.Id == id) ?? throw new ApiError(400, UnknownUser, "user not found");
            string token = Guid.NewGuid().ToString("N");
            _tokenToUser[token] = user.Id;
            return new JsonObject { ["userId"] = user.Id, ["token"] = token, ["profile"] = Profile(user) };
        }

        /// Links the Facebook id to the caller, or answers the user already linked to it.
        JsonObject FacebookOverride(User caller, Dictionary<string, string> form)
        {
            string facebookId = Required(form, "facebookUserId", MissingPlatformUserId);
            var user = _users.FirstOrDefault(u => u.FacebookId == facebookId) ?? caller;
            user.FacebookId = facebookId;
            if (form.TryGetValue("facebookAvatarUrl", out var avatar) && avatar != "")
                user.AvatarUrl = avatar;
            if (form.TryGetValue("userEmail", out var email) && email != "")
                user.Email = email;
            if (form.TryGetValue("highScore", out var score) && int.TryParse(score, out int highScore))
                user.HighScore = Math.Max(user.HighScore, highScore);
            if (form.TryGetValue("starCount", out var stars) && int.TryParse(stars, out int starCount))
                user.StarCount = Math.Max(user.StarCount, starCount);
            if (form.TryGetValue("deviceId", out var device) && device != "")
                _deviceToUser[device] = user.Id;
            return new JsonObject { ["userId"] = user.Id };
        }

        JsonObject SyncUserData(User user, Dictionary<string, string> form)
        {
            string json = Required(form, "userData", MissingUserData);
            JsonObject data;
            try { data = JsonNode.Parse(json) as JsonObject; }
            catch (JsonException) { data = null; }
            if (data == null)
                throw new ApiError(400, MissingUserData, "userData is not a JSON object");

            user.Profile = data;
            if (Text(data["userName"]) is string name && name != "")
                user.Name = name;
            if (Text(data["userCountryCode"]) is string country && country != "")
                user.Country = country;
            if (data["userProgress"] is JsonObject progress)
            {
                user.HighScore = Number(progress["highScore"]) ?? user.HighScore;
                user.StarCount = Number(progress["starCount"]) ?? user.StarCount;
            }
            return new JsonObject { ["userId"] = user.Id };
        }

        JsonObject UpdateUserName(User user, Dictionary<string, string> form)
        {
            user.Name = Required(form, "newUserName", MissingUserName);
            return new JsonObject { ["userId"] = user.Id, ["userName"] = user.Name };
        }

        /// Answers errorCode 1 (MissingUserData), which the game reads as "deleted", whether or not the user existed.
        JsonObject DeleteByUserId(Dictionary<string, string> form)
        {
            string id = Required(form, "userId", MissingUserId);
            _users.RemoveAll(u => u.Id == id);
            foreach (var key in _deviceToUser.Where(kv => kv.Value == id).Select(kv => kv.Key).ToList())
                _deviceToUser.Remove(key);
            foreach (var key in _tokenToUser.Where(kv => kv.Value == id).Select(kv => kv.Key).ToList())
                _tokenToUser.Remove(key);
            return new JsonObject { ["errorCode"] = MissingUserData, ["message"] = "user data deleted" };
        }

        JsonObject LocalLeaderboard(User caller)
        {
            if (string.IsNullOrEmpty(caller.Country))
                return Leaderboard(caller, u => true);
            return Leaderboard(caller, u => u.Country == caller.Country);
        }

        /// The users whose Facebook ids are in facebookFriendsIds (a JSON-array string): the caller's friends who play.
        JsonObject FriendsLeaderboard(User caller, Dictionary<string, string> form)
        {
            form.TryGetValue("facebookFriendsIds", out var raw);
            var ids = new HashSet<string>((raw ?? "").Replace("\\", "").Trim('[', ']', ' ')
                .Split(',').Select(s => s.Trim().Trim('"').Trim()).Where(s => s != ""));
            return Leaderboard(caller, u => u.FacebookId != null && ids.Contains(u.FacebookId));
        }

        JsonObject Leaderboard(User caller, Func<User, bool> filter)
        {
            var ranking = new JsonArray();
            int rank = 0;
            foreach (var u in _users.Where(filter).OrderByDescending(u => u.HighScore))
            {
                ranking.Add(new JsonObject
                {
                    ["userId"] = u.Id,
                    ["facebookId"] = u.FacebookId ?? "",
                    ["facebookAvatarUrl"] = u.AvatarUrl ?? "",
                    ["userName"] = u.Name ?? "",
                    ["userCountryCode"] = u.Country ?? "",
                    ["generalScore"] = u.HighScore,
                    ["starCount"] = u.StarCount,
                    ["rank"] = ++rank,
                });
            }
            return new JsonObject { ["ranking"] = ranking };
        }

        /// The stored UserData JSON with the server-held fields written over it.
        static JsonObject Profile(User u)
        {
            var p = (JsonObject)u.Profile?.DeepClone() ?? new JsonObject
            {
                ["registrationDate"] = u.Registered.ToString("yyyy-MM-ddTHH:mm:ss"),
                ["consecutiveDailyRewardClaimDay"] = 0,
            };
            p["userId"] = u.Id;
            p["userName"] = u.Name;
            if (u.FacebookId != null) p["facebookUserId"] = u.FacebookId;
            if (u.AvatarUrl != null) p["facebookAvatarUrl"] = u.AvatarUrl;
            if (u.Email != null) p["userEmail"] = u.Email;
            if (u.Country != null) p["userCountryCode"] = u.Country;
            if (!(p["userProgress"] is JsonObject progress))
                p["userProgress"] = progress = new JsonObject { ["tutorialCompleted"] = false, ["badgeCount"] = 0 };
            progress["highScore"] = u.HighScore;
            progress["starCount"] = u.StarCount;
            return p;
        }

        User Session(string token)
        {
            if (token != null && _tokenToUser.TryGetValue(token, out var id))
                return _users.First(u => u.Id == id);
            throw new ApiError(400, InvalidUserSession, "missing or unknown x-access-token");
        }

        static string Required(Dictionary<string, string> form, string key, int code)
        {
            if (form.TryGetValue(key, out var value) && value != "")
                return value;
            throw new ApiError(400, code, "missing " + key);
        }

        static string Text(JsonNode node) =>
            node is JsonValue v && v.TryGetValue(out string s) ? s : null;

        static int? Number(JsonNode node)
        {
            if (node is JsonValue v)
            {
                if (v.TryGetValue(out int i)) return i;
                if (v.TryGetValue(out double d)) return (int)d;
                if (v.TryGetValue(out string s) && int.TryParse(s, out i)) return i;
            }
            return null;
        }
    }
}
