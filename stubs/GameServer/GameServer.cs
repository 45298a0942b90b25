// Stand-in for the game's server, on 127.0.0.1 through HttpListener: answers the version check and
// the level-entry statistics, keeps each Facebook player's cloud save and level in memory, gives
// friends' levels back and serves profile pictures. Start it with
// `dotnet run --project stubs/GameServer`, or from tests with GameServer.Start(port) and Stop().
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

/// <summary>
/// Endpoints (all GET, answers in plain text unless said otherwise):
/// /version gives "version#force#text"; /level?level=N (an entry to level N) is only printed;
/// /save?id=&amp;level=&amp;data= keeps a cloud save (the game's encrypted save in base64) and level;
/// /load?id= gives the save back, or nothing; /submitlevel?id=&amp;level= keeps a level;
/// /levels?ids=a,b gives the known levels as a JSON object; /picture gives a small PNG.
/// Stored requests answer "success". One line is printed per request.
/// </summary>
public static class GameServer
{
    /// <summary>A 16 x 16 single-colour PNG, the picture of every profile.</summary>
    private static readonly byte[] Picture = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAIAAACQkWg2AAAAFklEQVR42mOomHCCJMQwqmFUw/DVAABcqtAQGiCBSQAAAABJRU5ErkJggg==");

    private static HttpListener listener;
    private static ServerSettings settings;
    private static readonly Dictionary<string, string> saves = new Dictionary<string, string>();
    private static Dictionary<string, int> levels;

    public static void Main()
    {
        Start(ServerSettings.Load().Port);
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>Starts listening with the settings of server.json and a fresh store.</summary>
    public static void Start(int port)
    {
        settings = ServerSettings.Load();
        saves.Clear();
        levels = new Dictionary<string, int>(settings.Levels);
        listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("[GameServer] listening on http://127.0.0.1:" + port);
        new Thread(Serve) { IsBackground = true }.Start(listener);
    }

    public static void Stop()
    {
        listener.Close();
        Console.WriteLine("[GameServer] stopped");
    }

    /// <summary>
    /// Answers one request at a time until Stop closes the listener; a malformed one gets 400, one
    /// whose connection was closed (by the client or by Stop) is dropped.
    /// </summary>
    private static void Serve(object state)
    {
        HttpListener current = (HttpListener)state;
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = current.GetContext();
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
            {
                return;
            }
            try
            {
                Answer(context);
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
            {
                Console.WriteLine("[GameServer] " + context.Request.HttpMethod + " " + Shorten(context.Request.Url.PathAndQuery) + " -> dropped, " + e.Message);
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 400;
                context.Response.Close();
                Console.WriteLine("[GameServer] " + context.Request.HttpMethod + " " + Shorten(context.Request.Url.PathAndQuery) + " -> 400 " + e.Message);
            }
        }
    }

    private static void Answer(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string id = request.QueryString["id"];
        string answer = "success";
        byte[] body = null;
        switch (request.Url.AbsolutePath)
        {
            case "/version":
                answer = settings.Version + "#" + settings.Force + "#" + settings.Text;
                break;
            case "/level":
                break;
            case "/save":
                saves[id] = request.QueryString["data"];
                levels[id] = int.Parse(request.QueryString["level"]);
                break;
            case "/load":
                answer = saves.GetValueOrDefault(id, string.Empty);
                break;
            case "/submitlevel":
                levels[id] = int.Parse(request.QueryString["level"]);
                break;
            case "/levels":
                answer = JsonSerializer.Serialize(request.QueryString["ids"].Split(',').Where(levels.ContainsKey).ToDictionary(f => f, f => levels[f]));
                break;
            case "/picture":
                body = Picture;
                context.Response.ContentType = "image/png";
                answer = "PNG, " + Picture.Length + " bytes";
                break;
            default:
                context.Response.StatusCode = 404;
                answer = "not found";
                break;
        }
        body = body ?? Encoding.UTF8.GetBytes(answer);
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
        Console.WriteLine("[GameServer] " + request.HttpMethod + " " + Shorten(request.Url.PathAndQuery) + " -> " + context.Response.StatusCode + " " + Shorten(answer));
    }

    /// <summary>Long texts (cloud saves) are printed by their start and length.</summary>
    private static string Shorten(string text)
    {
        return text.Length <= 80 ? text : text.Substring(0, 80) + "... (" + text.Length + " chars)";
    }
}
