// Part of the web API replacement: the data, kept in memory and seeded from data.json.
using System.Text.Json.Nodes;

namespace DALVANIX.Server
{
    public class Store
    {
        public readonly object Lock = new object();
        public JsonObject Data { get; }

        /// <summary>Signed-in sessions: token to MemberID.</summary>
        public Dictionary<string, string> Tokens { get; } = new Dictionary<string, string>();

        /// <summary>The last SMS code sent to each telephone number.</summary>
        public Dictionary<string, string> SmsCodes { get; } = new Dictionary<string, string>();

        public Store(JsonObject data) { Data = data; }

        public static Store Load(string path) => new Store((JsonObject)JsonNode.Parse(File.ReadAllText(path)));

        public JsonArray this[string name] => (JsonArray)Data[name];

        /// <summary>"version,force", as GetLastVersion answers.</summary>
        public string LastVersion
        {
            get => (string)Data["lastVersion"];
            set => Data["lastVersion"] = value;
        }

        public JsonObject Find(string collection, string idField, string id) =>
            this[collection].OfType<JsonObject>().FirstOrDefault(o => Text(o, idField) == id && !string.IsNullOrEmpty(id));

        public JsonObject MemberOf(string token) =>
            token != null && Tokens.TryGetValue(token, out var id) ? Find("members", "MemberID", id) : null;

        public string SignIn(JsonObject member)
        {
            var token = Guid.NewGuid().ToString("N");
            Tokens[token] = Text(member, "MemberID");
            return token;
        }

        public static string Text(JsonNode node, string field) => node?[field]?.ToString();

        public static int Number(JsonNode node, string field) => int.TryParse(Text(node, field), out var n) ? n : 0;

        public static string NewId() => Guid.NewGuid().ToString();

        /// <summary>Now, to the second, as the app's dates are.</summary>
        public static string Now() => DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
    }
}
