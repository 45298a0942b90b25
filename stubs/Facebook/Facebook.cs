// Stand-in for the Facebook SDK for Unity (Facebook.Unity): a sign-in service. Login signs in the
// local test user of users.json (shipped beside the program) at once; the Graph API answers that
// user, their friends, invitable friends and the app requests sent to them from the same file. The
// file's picture paths are served by the game server the game uses (GAME_SERVER_URL, else
// Config/Network's ServerURL). App requests the game sends are printed; those it deletes stay
// deleted, as on Facebook: their ids are kept in the save folder. As the SDK keeps its access
// token, the login is kept there too and restored by Init. A link share is printed and answered
// posted; only a test, by setting FB.CancelShareForTests from its own code, can have it cancelled.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.MiniJSON;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, DELETE }

    public interface IResult
    {
        /// <summary>The answer as MiniJSON gives JSON: objects, List&lt;object&gt; arrays, strings.</summary>
        IDictionary<string, object> ResultDictionary { get; }

        /// <summary>The user cancelled the dialog.</summary>
        bool Cancelled { get; }

        /// <summary>Why the call failed, or null.</summary>
        string Error { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IGraphResult : IResult { }

    public interface IAppRequestResult : IResult
    {
        IEnumerable<string> To { get; }
    }

    public interface IShareResult : IResult { }

    internal sealed class Result : ILoginResult, IGraphResult, IAppRequestResult, IShareResult
    {
        public IDictionary<string, object> ResultDictionary { get; set; }

        public bool Cancelled { get; set; }

        public string Error { get; set; }

        public IEnumerable<string> To { get; set; }
    }

    public class AccessToken
    {
        /// <summary>The signed-in user's token, or null when nobody is logged in.</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; private set; }

        internal AccessToken(string userId) { UserId = userId; }
    }

    public static class FB
    {
        private static Dictionary<string, object> users;
        /// <summary>The app requests sent to the user that have not been deleted.</summary>
        private static List<Dictionary<string, object>> inbox;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        /// <summary>Reads users.json less the requests deleted before, and restores a kept login.</summary>
        public static void Init()
        {
            users = Json.Deserialize(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "users.json"))) as Dictionary<string, object>;
            string[] deleted = File.Exists(DeletedFile()) ? File.ReadAllLines(DeletedFile()) : new string[0];
            inbox = ((List<object>)users["appRequests"]).Cast<Dictionary<string, object>>().Where(r => !deleted.Contains((string)r["id"])).ToList();
            AccessToken.CurrentAccessToken = File.Exists(TokenFile()) ? new AccessToken(File.ReadAllText(TokenFile())) : null;
            IsInitialized = true;
            Console.WriteLine("[Facebook] initialized, logged in: " + IsLoggedIn);
        }

        /// <summary>Logs the test user in at once; the login is never refused or cancelled.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            string id = (string)User()["id"];
            File.WriteAllText(TokenFile(), id);
            AccessToken.CurrentAccessToken = new AccessToken(id);
            Console.WriteLine("[Facebook] logged in " + id + " (" + User()["name"] + ") with " + string.Join(",", permissions));
            callback(new Result());
        }

        public static void LogOut()
        {
            File.Delete(TokenFile());
            AccessToken.CurrentAccessToken = null;
            Console.WriteLine("[Facebook] logged out");
        }

        /// <summary>
        /// Answers "/me", "/me/friends", "/me/invitable_friends" and "/me/apprequests" (the fields
        /// asked for are ignored: people come with id, name and picture, requests with id and
        /// from.id) and DELETE "/{request id}".
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            string path = query.Split('?')[0].Trim('/');
            Result result = new Result();
            if (method == HttpMethod.DELETE)
            {
                inbox.RemoveAll(r => (string)r["id"] == path);
                File.AppendAllLines(DeletedFile(), new[] { path });
                Console.WriteLine("[Facebook] deleted app request " + path);
            }
            else if (path == "me")
            {
                result.ResultDictionary = Person(User());
            }
            else if (path == "me/friends" || path == "me/invitable_friends")
            {
                string list = path == "me/friends" ? "friends" : "invitableFriends";
                result.ResultDictionary = Data(((List<object>)users[list]).Select(p => Person((Dictionary<string, object>)p)));
            }
            else if (path == "me/apprequests")
            {
                result.ResultDictionary = Data(inbox.Select(Request));
            }
            else
            {
                throw new NotSupportedException("Unsupported query " + query);
            }
            callback(result);
        }

        /// <summary>Sends a request to each id in to: printed, and the callback's To lists them.</summary>
        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            List<string> recipients = to.ToList();
            Console.WriteLine("[Facebook] app request \"" + title + ": " + message + "\" (" + data + ") to " + string.Join(", ", recipients));
            callback(new Result { To = recipients });
        }

        /// <summary>
        /// For tests only, set from a test's own code: while true, link shares are cancelled.
        /// Nothing else sets it.
        /// </summary>
        public static bool CancelShareForTests;

        /// <summary>Shares a link: printed, and answered posted (cancelled only for a test).</summary>
        public static void ShareLink(Uri contentURL, FacebookDelegate<IShareResult> callback)
        {
            Console.WriteLine("[Facebook] share link " + contentURL + (CancelShareForTests ? ": cancelled" : ": posted"));
            callback(new Result { Cancelled = CancelShareForTests });
        }

        /// <summary>The game server's address, as the game's ConfigManager finds it.</summary>
        private static string Server()
        {
            string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            return string.IsNullOrEmpty(server) ? (string)((Dictionary<string, object>)Json.Deserialize(UnityEngine.Resources.Load<UnityEngine.TextAsset>("Config/Network").text))["ServerURL"] : server;
        }

        private static Dictionary<string, object> User() { return (Dictionary<string, object>)users["user"]; }

        private static Dictionary<string, object> Data(IEnumerable<object> items) { return new Dictionary<string, object> { { "data", items.ToList() } }; }

        /// <summary>A person as the Graph API gives one: the picture URL sits in picture.data.url.</summary>
        private static Dictionary<string, object> Person(Dictionary<string, object> p)
        {
            Dictionary<string, object> picture = new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", Server() + p["picture"] } } } };
            return new Dictionary<string, object> { { "id", p["id"] }, { "name", p["name"] }, { "picture", picture } };
        }

        private static object Request(Dictionary<string, object> r)
        {
            return new Dictionary<string, object> { { "id", r["id"] }, { "from", new Dictionary<string, object> { { "id", r["from"] } } } };
        }

        private static string TokenFile() { return Path.Combine(UnityEngine.Application.persistentDataPath, "facebook_token"); }

        private static string DeletedFile() { return Path.Combine(UnityEngine.Application.persistentDataPath, "facebook_deleted_requests"); }
    }
}
