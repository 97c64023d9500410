// Stands in for the game's HTTP server: the routes (by path only), the static media, the accounts
// and the purchase steps. Data files are read at each request, so an edited file is served at once;
// a data file's timestamp is its last write time in Unix milliseconds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Net.Http.Headers;

namespace GameServer
{
    internal partial class Routes
    {
        private const string MEDIA_PREFIX = "/cloudapp004/resources/preschool/assets/";
        private const string VIDEO_PREFIX = "/Housekeeping/";

        private static readonly JsonSerializerOptions _jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private static readonly FileExtensionContentTypeProvider _contentTypes = new FileExtensionContentTypeProvider();

        private readonly string _dataRoot;
        private readonly int _speechPort;

        public readonly GameState State;
        public readonly HashSet<string> Receipts = new HashSet<string>();
        public int Port;

        public Routes(string dataRoot, GameState state, int speechPort)
        {
            _dataRoot = Path.GetFullPath(dataRoot);
            State = state;
            _speechPort = speechPort;
            // The accounts server.json lists exist from the start.
            foreach (var account in Load("server.json")["accounts"].AsArray())
                if (State.FindByName((string)account["name"]) == null)
                    State.Register((string)account["name"], (string)account["password"], (string)account["email"]);
        }

        private string Host
        {
            get { return "http://127.0.0.1:" + Port; }
        }

        private static long Now
        {
            get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
        }

        public async Task Handle(HttpContext ctx)
        {
            var path = ctx.Request.Path.Value ?? string.Empty;
            var media = path.StartsWith(MEDIA_PREFIX, StringComparison.Ordinal) ? "assets/" + path.Substring(MEDIA_PREFIX.Length)
                : path.StartsWith(VIDEO_PREFIX, StringComparison.Ordinal) ? "Housekeeping/" + path.Substring(VIDEO_PREFIX.Length) : null;
            if (media != null)
            {
                await Media(ctx, media);
                return;
            }

            var q = ctx.Request.Query;
            var form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : FormCollection.Empty;
            JsonObject reply;
            lock (State)
            {
                switch (path)
                {
                    case "/service/getSpidInfo.jsp": reply = SpidInfo(q["spid"]); break;
                    case "/service/sync.jsp": reply = Sync(q, form["report"]); break;
                    case "/service/login.jsp": reply = Login(q["Username"], q["Password"]); break;
                    case "/service/register.jsp": reply = Register(q["Username"], q["Password"], q["Email"]); break;
                    case "/service/retrievePassword.jsp": reply = RetrievePassword(q["email"]); break;
                    case "/service/userFeedback.jsp": reply = Feedback(form["report"]); break;
                    case "/service/getFeaturedUserDashboardData2.jsp": reply = Dashboard(q); break;
                    case "/service/getPackagePayment2.jsp": reply = PackagePayment(q["packageId"]); break;
                    case "/service/order.jsp": reply = CreateOrder(q["userId"], q["packageId"], q["paymentOptionId"], q["venderId"]); break;
                    case "/service/PayResult.jsp": reply = PayResult(q["OrderId"]); break;
                    case "/service/closeOrder.jsp": reply = CloseOrder(q["orderId"], form["receiptData"]); break;
                    default: reply = null; break;
                }
            }

            if (reply == null)
            {
                ctx.Response.StatusCode = StatusCodes.Status404NotFound;
                return;
            }
            ctx.Response.ContentType = "application/json; charset=utf-8";
            await ctx.Response.WriteAsync(reply.ToJsonString(_jsonOptions));
        }

        // Full path of a file under the data folder, or null when it is missing or outside.
        private string DataFile(string relativePath)
        {
            var path = Path.GetFullPath(Path.Combine(_dataRoot, relativePath));
            return path.StartsWith(_dataRoot + Path.DirectorySeparatorChar, StringComparison.Ordinal) && File.Exists(path) ? path : null;
        }

        private JsonObject Load(string relativePath)
        {
            var path = DataFile(relativePath);
            return path == null ? null : JsonNode.Parse(File.ReadAllText(path)) as JsonObject;
        }

        private long Timestamp(string relativePath)
        {
            var path = DataFile(relativePath);
            return path == null ? 0 : new DateTimeOffset(File.GetLastWriteTimeUtc(path)).ToUnixTimeMilliseconds();
        }

        // A static file with Range support (206, Content-Range, 416) and an ETag that stays the same
        // while the file is unchanged.
        private Task Media(HttpContext ctx, string relativePath)
        {
            var path = DataFile(relativePath);
            if (path == null)
            {
                ctx.Response.StatusCode = StatusCodes.Status404NotFound;
                return Task.CompletedTask;
            }

            var info = new FileInfo(path);
            var etag = new EntityTagHeaderValue("\"" + info.Length.ToString("x") + "-" + info.LastWriteTimeUtc.Ticks.ToString("x") + "\"");
            string contentType;
            if (!_contentTypes.TryGetContentType(path, out contentType))
                contentType = "application/octet-stream";
            return Results.File(path, contentType, null, info.LastWriteTimeUtc, etag, true).ExecuteAsync(ctx);
        }

        // "failed" in result makes the client treat the reply as a failed request.
        private static JsonObject Failure(string description)
        {
            return new JsonObject { ["result"] = "failed", ["ErrorDescription"] = description };
        }

        private JsonObject SpidInfo(string spid)
        {
            var server = Load("server.json");
            if (spid != (string)server["spid"])
                return Failure("Unknown SPID " + spid);

            return new JsonObject
            {
                ["result"] = "success",
                ["serverTime"] = Now,
                ["Languages"] = server["languages"].DeepClone(),
                ["serverInfo"] = new JsonObject
                {
                    ["Id"] = "1", ["Name"] = (string)server["name"], ["Partner"] = "", ["isDefault"] = "true",
                    ["defaultUserLanguage"] = (string)server["defaultUserLanguage"],
                    ["apiHost"] = Host, ["mediaHost"] = Host, ["videoHost"] = Host,
                    // The speech code connects to new Uri("http://" + qasarHost).
                    ["qasarHost"] = "127.0.0.1:" + _speechPort, ["qasarURL"] = ""
                }
            };
        }

        // Login and register errors the client reads: ErrorCode 1 no such user, 2 wrong password.
        private static JsonObject LoginError(int code, string description)
        {
            return new JsonObject { ["Result"] = "Error", ["ErrorCode"] = code, ["ErrorDescription"] = description };
        }

        private static JsonObject Session(GameState.User user)
        {
            return new JsonObject
            {
                ["Result"] = "Success", ["ErrorCode"] = 0, ["ErrorDescription"] = "", ["UserId"] = user.Id, ["NickName"] = user.Name,
                ["SessionId"] = Guid.NewGuid().ToString("N"), ["signinId"] = Guid.NewGuid().ToString("N")
            };
        }

        private JsonObject Login(string name, string password)
        {
            var user = State.FindByName(name);
            if (user == null)
                return LoginError(1, "No such user");
            return user.Password == password ? Session(user) : LoginError(2, "Wrong password");
        }

        private JsonObject Register(string name, string password, string email)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(password))
                return LoginError(3, "User name and password are required");
            if (State.FindByName(name) != null)
                return LoginError(4, "User already exists");
            return Session(State.Register(name, password, string.IsNullOrEmpty(email) ? null : email));
        }

        // Success only for a registered email (or a user name that is one). No "result" key on
        // error, so the reply still parses and the client reads ErrorCode and info.
        private JsonObject RetrievePassword(string email)
        {
            var known = State.Users.Values.Any(u => string.Equals(u.Email ?? u.Name, email, StringComparison.OrdinalIgnoreCase));
            if (string.IsNullOrEmpty(email) || !known)
                return new JsonObject { ["ErrorCode"] = 1, ["info"] = "No user is registered with this email" };
            return new JsonObject { ["result"] = "success", ["ErrorCode"] = 0, ["info"] = "Password reset instructions were sent to " + email };
        }

        // An unreadable report fails the request (500).
        private JsonObject Feedback(string report)
        {
            var replies = new JsonArray();
            foreach (var feedback in JsonNode.Parse(report)["userFeedbacks"].AsArray())
            {
                State.Feedback.Add(feedback.ToJsonString());
                replies.Add(new JsonObject { ["errorCode"] = 0, ["errorDescr"] = "" });
            }
            State.Save();
            return new JsonObject { ["userFeedbacks"] = replies };
        }

        private JsonObject PackagePayment(string packageId)
        {
            var payment = Load("payments.json")[packageId ?? string.Empty];
            return new JsonObject
            {
                ["PaymentTypes"] = payment == null ? new JsonArray() : payment["PaymentTypes"].DeepClone(),
                // The client reads the name under this key, trailing space included.
                ["packageName "] = payment == null ? "" : (string)payment["packageName"],
                ["packagePhoto"] = payment == null ? "" : (string)payment["packagePhoto"]
            };
        }

        private JsonObject CreateOrder(string userId, string packageId, string optionId, string vendorId)
        {
            var payment = Load("payments.json")[packageId ?? string.Empty];
            var period = payment == null ? null : payment["PaymentTypes"].AsArray()
                .SelectMany(t => t["ValidityPeriods"].AsArray())
                .FirstOrDefault(p => (string)p["optionId"] == optionId && p["Vendors"].AsArray().Any(v => (string)v["venderId"] == vendorId));
            if (State.FindUser(userId) == null || period == null)
                return Failure("Unknown user or payment option");

            var order = new GameState.Order
            {
                Id = Guid.NewGuid().ToString(), UserId = userId, PackageId = packageId, ValidDays = (int)Number(period["validDays"])
            };
            State.Orders.Add(order.Id, order);
            State.Save();
            return new JsonObject { ["orderId"] = order.Id };
        }

        // The client's word alone pays nothing: without the store's receipt the answer is "Fail".
        private JsonObject PayResult(string orderId)
        {
            var known = orderId != null && State.Orders.ContainsKey(orderId);
            var description = known ? "The store has not confirmed this payment" : "Unknown order";
            return new JsonObject { ["Result"] = "Fail", ["ErrorDescription"] = description };
        }

        private JsonObject CloseOrder(string orderId, string receiptData)
        {
            GameState.Order order;
            if (orderId == null || !State.Orders.TryGetValue(orderId, out order) || order.Closed)
                return new JsonObject { ["Result"] = "Fail", ["ErrorDescription"] = "Unknown or closed order" };
            if (receiptData == null || !Receipts.Remove(receiptData))
                return new JsonObject { ["Result"] = "Fail", ["ErrorDescription"] = "The store receipt is not valid" };

            // The client compares expires with its own DateTime.Now.ToBinary().
            var user = State.FindUser(order.UserId);
            user.Owned[order.PackageId] = new GameState.Ownership
            {
                Expires = DateTime.Now.AddDays(order.ValidDays).ToBinary(), ActivationDate = DateTime.Now.ToBinary()
            };
            user.OwnedTimestamp = Now;
            order.Closed = true;
            State.Save();
            return new JsonObject { ["Result"] = "Success", ["ErrorDescription"] = "" };
        }

        // A JSON number or a numeric string; anything else is 0.
        private static long Number(JsonNode node)
        {
            long value;
            return node != null && long.TryParse(node.ToString(), out value) ? value : 0;
        }
    }
}
