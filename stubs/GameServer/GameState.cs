// Stands in for the game's HTTP server: its own state (users, ownership, lesson results, orders,
// feedback). Kept in memory; when a state folder is given it is also saved to state.json there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class GameState
    {
        private static readonly JsonSerializerOptions _options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        public class User
        {
            public string Id, Name, Password, Email;
            public Dictionary<string, Ownership> Owned = new Dictionary<string, Ownership>();
            public long OwnedTimestamp;
            public List<LessonResult> Results = new List<LessonResult>();
            public long ResultsTimestamp;
        }

        public class Ownership
        {
            public long Expires, ActivationDate;
        }

        // One report as the client sent it (base64 of the UTF-8 JSON), with the time it arrived.
        public class LessonResult
        {
            public string Guid, Data;
            public long Received;

            public JsonObject Decode()
            {
                return JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(Data))) as JsonObject;
            }
        }

        public class Order
        {
            public string Id, UserId, PackageId;
            public int ValidDays;
            public bool Closed;
        }

        // The newest app version published and the oldest one still allowed to run (0: none published).
        public int LatestAppVersion, MinAppVersion;
        public int NextUserId = 1001;
        public Dictionary<string, User> Users = new Dictionary<string, User>();
        public Dictionary<string, Order> Orders = new Dictionary<string, Order>();
        public List<string> Feedback = new List<string>();

        private string _path;

        public static GameState Open(string folder)
        {
            var path = string.IsNullOrEmpty(folder) ? null : Path.Combine(folder, "state.json");
            var state = path != null && File.Exists(path)
                ? JsonSerializer.Deserialize<GameState>(File.ReadAllText(path), _options)
                : new GameState();
            state._path = path;
            return state;
        }

        public void Save()
        {
            if (_path == null)
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, JsonSerializer.Serialize(this, _options));
        }

        public User FindUser(string id)
        {
            User user;
            return id != null && Users.TryGetValue(id, out user) ? user : null;
        }

        public User FindByName(string name)
        {
            return Users.Values.FirstOrDefault(u => u.Name == name);
        }

        public User Register(string name, string password, string email)
        {
            var user = new User { Id = (NextUserId++).ToString(), Name = name, Password = password, Email = email };
            Users.Add(user.Id, user);
            Save();
            return user;
        }

        // Keeps each report whose guid is not stored yet, so a report sent again after a failed
        // sync counts once.
        public void AddResults(User user, IEnumerable<string> encodedReports, long now)
        {
            foreach (var data in encodedReports)
            {
                var result = new LessonResult { Data = data, Received = now };
                result.Guid = (string)result.Decode()["guid"];
                if (user.Results.Any(r => r.Guid == result.Guid))
                    continue;
                user.Results.Add(result);
                user.ResultsTimestamp = now;
            }
            Save();
        }
    }
}
